/*
 * Dash that strikes enemies it brushes during movement and, optionally, every neighbour on
 * landing. While the action runs, Update samples the hexes distanceHitCheck units to the
 * executer's world right and left and gives each opposing fighter found there one skill attack
 * carrying pushedCells. With endWhenMovementEnds, the hit-ground event runs HitAction, which
 * attacks opposing fighters in in-grid neighbouring hexes not already struck and then starts the
 * return. Hits received end the dash only while it is interruptible, and AI floor-skill
 * positioning is delegated to m_teleportAction.
 */
using System;
using System.Collections.Generic;
using Zalrinix.Hexagons;
using UnityEngine;

public class DashActionWithCyclone : DashAction
{
    [SerializeField] private bool                endWhenMovementEnds;
    public int                                   pushedCells                      = 2;
    [SerializeField] private float               distanceHitCheck                 = 1f;
    [SerializeField] private TeleportAction m_teleportAction;

    /// <summary>
    /// Filled by Update and checked by HitAction so no enemy is struck twice in one dash; cleared
    /// at each start.
    /// </summary>
    private List<AbstractFighter> enemiedPushed		= new List<AbstractFighter>();
    /// <summary>
    /// Buffer rebuilt each frame with at most two distinct cells.
    /// </summary>
    private List<GFFGridCell>     targetsGridCell	= new List<GFFGridCell>();

    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);
        enemiedPushed.Clear();
            
        if (endWhenMovementEnds)
        {
            Executer.GetComponent<AnimationNotifier>().RegistreHitGroundCallback(() =>
            {
	            if(this == null)
	            {
		            return;
	            }
                HitAction();
            });
        }
    }

    private void HitAction()
    {
        HexCoord     origin   = Executer.GetPoint();
        GFFGrid      grid     = CombatManager.Instance.Grid;
        Executer.MyCombatStatistics.attacksDone++;
        
        foreach (var coord in origin.Neighbors())
        {
	        bool inGrid = grid.IsInsideGrid(coord);
            if (!inGrid)
            {
                continue;
            }

            GFFGridCell      cell  = grid.GetCell(coord);
            AbstractFighter firstEnemy = cell.GetFighterIfAny(!Executer.IsPlayer, null, true);

            if (firstEnemy != null)
            {
                if (enemiedPushed.Contains(firstEnemy))
                {
                    continue;
                }
                
                AbstractFighter.AttackResult  result           = Executer.fightingState.GenerateAttackResult(Executer, firstEnemy, 1, AttackTypes.SKILL);
                result.pushedCells = pushedCells;
                // pushedCells is set first; CheckAttackResultTable takes the result by ref and may
                // change it before damage is applied.
                Executer.CheckAttackResultTable(ref result);
                firstEnemy.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
            }
        }
        
        ReturnToPosition();
    }
    
    protected override void Update()
    {
        base.Update();

        if (!HasFinished())
        {
            HexCoord     origin   = Executer.GetPoint();
            targetsGridCell.Clear();
            GFFGridCell firstCell = CombatManager.Instance.Grid.GetCell(Executer.GetPoint(Vector3.right * distanceHitCheck));
            GFFGridCell secondCell = CombatManager.Instance.Grid.GetCell(Executer.GetPoint(Vector3.left * distanceHitCheck));

            if (firstCell != null)
            {
                targetsGridCell.Add(firstCell);
            }
            
            // When both samples fall in the same hex, that cell is checked once.
            if (secondCell != null && secondCell != firstCell)
            {
                targetsGridCell.Add(secondCell);
            }

            for (int i = 0; i < targetsGridCell.Count; i++)
            {
                var enemy = targetsGridCell[i].GetFighterIfAny(!Executer.IsPlayer);
                if (enemy != null && !enemiedPushed.Contains(enemy))
                {
	                enemiedPushed.Add(enemy);


	                // The enemy is recorded before this check, so an uninterruptible one is not
	                // retried, and returning here skips any remaining sampled cell this frame.
	                if(!enemy.CanBeInterrupted())
	                {
		                return;
	                }

                    AbstractFighter.AttackResult  result           = Executer.fightingState.GenerateAttackResult(Executer, enemy, 1, AttackTypes.SKILL);
                    result.pushedCells = pushedCells;
                    Executer.CheckAttackResultTable(ref result);
                    enemy.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
                    enemy.Fx.OnHitBlocked(false);
                }
            }
        }
    }

    override protected void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
	    // While moving in either phase, or with interruption disabled, received hits do not end
	    // the dash.
	    if(CanBeInterrupted())
	    {
		    base.Executer_OnAttackReceived(_other, _attackType, _totalDamage);
	    }
    }
    
    public override Vector3 GetAISkillPositionForFloorSkills(
	    AbstractFighter executer,
	    AbstractFighter triggerTarget,
	    ActiveSkillSO skill,
	    SkillAIEvaluationTrigger trigger,
	    out string error)
    {
	    // AI floor-skill positioning reuses the teleport action's logic.
	    return m_teleportAction.GetAISkillPositionForFloorSkills(executer, triggerTarget, skill, trigger, out error);
    }
}

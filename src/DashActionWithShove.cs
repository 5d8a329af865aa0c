/*
 * Each frame Update samples the hexes distanceHitCheck units to the executer's world right and
 * left and strikes each opposing fighter newly found there once per dash. For a struck enemy it
 * asks the grid for a destination pushedCells away, grounding the enemy when the lookup returns
 * its own hex and pushing it otherwise. The skill-hit path attacks Target only from an adjacent
 * validTargetPoint and always calls ReturnToPosition, leaving the base return to end the action,
 * while the hit-ground path calls EndAction directly.
 */
using System;
using System.Collections.Generic;
using Zalrinix.Hexagons;
using UnityEngine;

/// <summary>
/// Dash that shoves enemies it brushes past sideways, and on the skill hit strikes and pushes the
/// target and returns; with endWhenMovementEnds it instead ends when the fighter lands.
/// </summary>
public class DashActionWithShove : DashAction
{
	[SerializeField] private bool                endWhenMovementEnds;
	public int                                   pushedCells = 2;
	[SerializeField] private float               distanceHitCheck = 1f;

	/// <summary>
	/// Cleared at each start, so enemies struck in an earlier dash can be struck again.
	/// </summary>
	private List<AbstractFighter> enemiedPushed		= new List<AbstractFighter>();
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
				// This path never calls ReturnToPosition.
				EndAction();
			});
		}
		else
		{
			Executer.GetComponent<AnimationNotifier>().RegistreSkillHitCallback(() =>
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
		Executer.MyCombatStatistics.attacksDone++;
		// Adjacency is measured from the destination hex, not from where the fighter stands now.
		int dist = HexCoord.Distance(validTargetPoint, Target.GetPoint());
		if (dist == 1)
		{
			if(this == null)
			{
				return;
			}

			AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
			// pushedCells is set before CheckAttackResultTable, which may change it through the
			// ref.
			result.pushedCells = pushedCells;
			Executer.CheckAttackResultTable(ref result);
			Target.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true, Target.GetHitAnimation(result));
			if(result.pushedCells > 0)
			{
				Target.ChangeStateToPush(result);
				// This listener only removes itself; nothing here waits for the push to finish.
				Target.Fsm.OnStateChange += Target_Fsm_OnStateChange;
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
					enemy.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true, enemy.GetHitAnimation(result));
					enemy.Fx.OnHitBlocked(false);

					if(result.pushedCells > 0)
					{
						HexCoord hexCoord = enemy.MyGrid.GetValidTargetPointInStraightOrPerpendicularLine(enemy, Executer, enemy.GetPoint(), result.pushedCells, 60);

						// A lookup result equal to the enemy's own hex is treated as having
						// nowhere to go.
						if(hexCoord == enemy.GetPoint())
						{
							enemy.ChangeStatusToGround();
						}
						else
						{
							enemy.ChangeStateToPush(result, 60);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Removes the listener once the target leaves PushedState or goes from EndStepState to
	/// IdleState.
	/// </summary>
	private void Target_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
	{
		if (_oldState.GetType() == typeof(AbstractFighter.PushedState))
		{
			AbstractFighter	target	= _oldState.owner as AbstractFighter;
			target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
		} 
		else if(_oldState.GetType() == typeof(AbstractFighter.EndStepState)  && _newState.GetType() == typeof(AbstractFighter.IdleState))
		{
			AbstractFighter	target	= _oldState.owner as AbstractFighter;
			target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
		}
	}
}

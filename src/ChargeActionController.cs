/*
 * Skill that strikes the target on the animation's hit event and can push it. The hit is built
 * through the executer's attack-result table with the push distance taken from Action.value, and
 * its damage is scaled by damageMultiplier. The action ends right after the hit if no push
 * results, once the pushed target's state machine leaves the pushed state or goes from end-step to
 * idle, or when the executer is attacked. EvaluateWeightForAI ranks the skill by target life, push
 * resistance, facing and obstacles behind the target.
 */
using System;
using UnityEngine;

/// <summary>
/// Rush;q con daďż˝o antes del impulso.
/// </summary>
public class ChargeActionController : ActionController
{

    /// <summary>
    /// Scales the attack-result damage; e.g. 40 × 0.5 applies 20.
    /// </summary>
    public float damageMultiplier = 0.5f;
    
    /// <summary>
    /// Used by EvaluateWeightForAI: below lifeUmbral2 weighs 2, below lifeUmbral1 weighs 1;
    /// lifeUmbral1 must exceed lifeUmbral2 for the three tiers to appear.
    /// </summary>
    public float lifeUmbral1ForSkillAI = 0.5f;
    public float lifeUmbral2ForSkillAI = 0.2f;

    public override void StartExecutingAction(System.Action _callback)
    {
        PlayActionAnim(false);
        Executer.MyCombatStatistics.attacksDone++;
        Executer.OnAttackReceived += Executer_OnAttackReceived;
        Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());    

        AnimationNotifier animNotifier = Executer.GetComponent<AnimationNotifier>(); //Get notifier component
        animNotifier.RegistreSkillHitCallback(() => //Register Hit calback
        {
            if (this == null)
            {
                return;
            }
            AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
            // Set before CheckAttackResultTable, which receives the result by reference and may
            // change it before the push check below.
            result.pushedCells = (int)Action.value;
            Executer.CheckAttackResultTable(ref result);
            Target.ApplyDamage(Executer, result.attackType, result.damage * damageMultiplier, false, true, Target.GetHitAnimation(result), DamageTypes.NONE);
            if (result.pushedCells > 0)
            {
                Target.ChangeStateToPush(result);
                // The action stays open until the target's state machine reports that the push is
                // over.
                Target.Fsm.OnStateChange += Target_Fsm_OnStateChange;
            }
            else
            {
                EndAction();
            }

        });
    }

    /// <summary>
    /// Unsubscribes from the fighter that owns the old state before ending the action.
    /// </summary>
    private void Target_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_oldState.GetType() == typeof(AbstractFighter.PushedState))
        {
            AbstractFighter f = _oldState.owner as AbstractFighter;
            f.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            EndAction();
        }
        else if (_oldState.GetType() == typeof(AbstractFighter.EndStepState) && _newState.GetType() == typeof(AbstractFighter.IdleState))
        {
            AbstractFighter f = _oldState.owner as AbstractFighter;
            f.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            EndAction();
        }
    }

    private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        EndAction();
    }
    
    /// <summary>
    /// Checks run in order and the first match returns: target life under 10% gives int.MaxValue
    /// before any push check; a push multiplier at or below 0.01 or no valid attack gives
    /// int.MinValue; a target at the executer's back gives 2; a non-normal cell behind the target
    /// gives 2; otherwise life thresholds decide. Example: life 0.3 with default thresholds gives
    /// 1.
    /// </summary>
    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        int result = 0;

        // Calculate the skills resistance for the target
        float pushingResistance = _target.MyStats.GetStat(StatType.PUSH_MULTIPLIER).GetTotalValue();
        bool canExecutePush = pushingResistance > 0.01f && _executer.CanAttackTo(_target);

        //If the life of the target is below than x% use it
        if (_target.MyLifeModule.GetPercentage() < 0.1f)
        {
            return int.MaxValue;
        }

        if (!canExecutePush)
        {
            return int.MinValue;
        }

        //If the enemy is at my back use the skill
        if (_executer.IsBack(_target))
        {
            result = 2; //Some fighters have items that increase Piercing chance if they hit a fighter from the back. The skill is also good to turn.
        }

        //If there is an obstacle behind the target use it
        if (result != 2)
        {
            Vector3 direction = _target.transform.position - _executer.transform.position;
            direction = direction.normalized;
            Quaternion lookRotaion = Quaternion.LookRotation(direction);
            // Cells one and two hexes beyond the target along the executer-to-target heading;
            // cells outside the grid are skipped.
            Zalrinix.Hexagons.HexCoord firstValidCell = GFFGrid.GetHexForwardPoint(lookRotaion.eulerAngles.y, _target.GetPoint(), 0f, 1f);
            Zalrinix.Hexagons.HexCoord secondValidCell = GFFGrid.GetHexForwardPoint(lookRotaion.eulerAngles.y, _target.GetPoint(), 0f, 2f);

            GFFGrid grid = CombatManager.Instance.Grid;
            if (grid.IsInsideGrid(firstValidCell))
            {
                var c = grid.GetCell(firstValidCell);
                if (c.celltype != GFFGridCell.CellTypes.NORMAL)
                {
                    result = 2;
                }
            }

            if (result != 2 && grid.IsInsideGrid(secondValidCell))
            {
                var c = grid.GetCell(secondValidCell);
                if (c.celltype != GFFGridCell.CellTypes.NORMAL)
                {
                    result = 2;
                }
            }

            //Calculate the weight of the skill depences of the percentage of life of the fighter
            if (result != 2)
            {
                float lifePercentage = _target.MyLifeModule.GetPercentage();
                if (lifePercentage < lifeUmbral2ForSkillAI)
                {
                    result = 2;
                }
                else if (lifePercentage < lifeUmbral1ForSkillAI)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
        }
        return result;
    }

    protected override void EndAction()
    {
        // Unsubscribes only while the action is still running, before the base call finishes it.
        if (!HasFinished())
        {
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
        }
        base.EndAction();
    }

    public override bool CanBeInterrupted()
    {
        // Stays interruptible for the whole skill, so being attacked can end it at any point.
        return true;
    }
}

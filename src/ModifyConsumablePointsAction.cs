using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using static FSM;

public class ModifyConsumablePointsAction : ActionController {

    public FighterStatModifierSO.SerializableFighterStatModifier statModifier;

    private bool statRegistered;
    private AbstractFighter turnOwnerBecauseInterruption;
    protected bool attackDone;
    private bool movementDone;
    private Coroutine goToSelectingTargetCoroutine;
    
    public override void StartExecutingAction(System.Action _callback) {
        base.StartExecutingAction(_callback);

        // The action value overwrites the serialized base value each run, so the inspector value
        // is never used.
        statModifier.baseValue = Action.value;

        bool isMyTurn = Executer.IsMyTurn();
        bool interrupted = CombatManager.Instance.TurnsManager.Interrupted;

        // The points are granted immediately only on the executer's own, uninterrupted turn;
        // otherwise only the stat modifier is registered.
        if (isMyTurn && !interrupted) {
            Executer.ModifyConsumableStatPoints(statModifier.GetStatType(), (int)statModifier.baseValue);
            Executer.InterruptStep(Executer, "Consumable Points Modified by " + base.name);

            // Delayed to the end of the frame so the interrupt step is processed before the state
            // changes.
            goToSelectingTargetCoroutine = StartCoroutine(DelayedGoToSelectingTarget());
        }

        Register();

        ActionController.TryPlayAnimHelper(this, false);

        Executer.OnMovementEnded += Executer_MovementEnded;

        TurnsManager.OnTurnStepEnds += HandleOnTurnStepEnds;
        Executer.OnAttack += Executer_OnAttack;
    }

    protected override void EndAction() {

        if (!HasFinished()) {
            //set to unmodified amount of points.
            Refresh(false); 
        }

        if (goToSelectingTargetCoroutine != null) {
            StopCoroutine(goToSelectingTargetCoroutine);
        }

        Executer.OnMovementEnded -= Executer_MovementEnded;
        Executer.OnAttack -= Executer_OnAttack;

        TurnsManager.OnTurnStepEnds -= HandleOnTurnStepEnds;
        
        base.EndAction();
    } 

    //movement done flag to check if the action finishes on stepEnds event
    private void Executer_MovementEnded(bool _thereAreEnemiesInRange, AbstractFighter _who) {
        if (Executer == CombatManager.Instance.TurnsManager.StepTarget) {
            movementDone = true;
        }
    }

    private AbstractFighter.AttackResult Executer_OnAttack(AbstractFighter.AttackResult _attackResult) {
        return _attackResult;
    }

    //registering here the modify action since the fighter token will has been generated in the HUD previously.
    private void TurnsManager_OnTurnStepStarts(ITurnTarget _target) {
        if (_target == Executer) {
            Register();
        }
    }

    //something wrong happens since TurnsManager is call more than once on the same frame.
    //check the attack or movement flag in order to finish the action or reregister the stat and restart the action for another turn.
    private void HandleOnTurnStepEnds(ITurnTarget _target) {
        // The action ends on the executer's step end only after it has moved, for movement points,
        // or attacked, for attack points; any other stat type never ends here.
        if ((AbstractFighter)_target == Executer) {

            bool isActionDone = false;
            // If the attack has been done when endTurnStep is consumed..
            if (statModifier.GetStatType() == StatType.MOVEMENT_POINTS && movementDone) {
                isActionDone = true;

            } else if (statModifier.GetStatType() == StatType.ATTACK_POINTS && attackDone) {
                isActionDone = true;
            } else if (statModifier.GetStatType() != StatType.MOVEMENT_POINTS && statModifier.GetStatType() != StatType.ATTACK_POINTS) {
            }

            if (isActionDone) {
                if (statRegistered) {
                    Executer.MyStats.UnregisterStatModifier(statModifier);
                }
                EndAction();
            }
        }
    }

    private void Register() {
        statRegistered = true;
        Executer.MyStats.RegisterStatModifier(statModifier);
        
    }

    /// <summary>
    /// prevent exceptions of the feedback, if not a single exception lasts till the combat goes on.
    /// </summary>
    public override string GetReadableEffect(bool _positive) {
        return _positive ? "1" : "0";
    }

    /// <summary>
    /// Refused with int.MinValue while the same skill is already active on the target.
    /// </summary>
    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {
        int weight = 0;

        List<ActionController> allActiveSkills = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);

        if (allActiveSkills != null && allActiveSkills.Count > 0) {
            weight = int.MinValue;
        }

        return weight;
    }

    /// <summary>
    /// Force the fighter to goes to its movement phase, almost like pressing the movement button.
    /// </summary>
    private IEnumerator DelayedGoToSelectingTarget() {
        
        yield return new WaitForEndOfFrame();
        Executer.ChangeStateSelectingTarget();
    }
}

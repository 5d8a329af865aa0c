/*
 * Dash that pushes its target on the skill-hit event and stays active until the push is over.
 * HitAction attacks Target only when validTargetPoint is adjacent, using damageMultiplier for
 * damage and Action.value, truncated to an int, as the push distance; when the result still has
 * cells to push, Target enters the push state and its state machine is watched. With
 * endActionWhenReturnToPosition cleared, the base return no longer ends the action, and Update
 * ends it once the push has ended and the return completed, or when Target is dead.
 */
using System;
using Zalrinix.Hexagons;
using UnityEngine;

public class DashActionWithPush : DashAction
{
	public ChargeActionController	chargeAction;
	private bool					pushEnded = false;
	public float					damageMultiplier = 0.5f;

    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);
        endActionWhenReturnToPosition = false;
        pushEnded = false;
        Executer.GetComponent<AnimationNotifier>().RegistreSkillHitCallback(() =>
        {
	        if(this == null)
	        {
		        return;
	        }
	        HitAction();
        });
    }
    
    private void HitAction()
    {
	    Executer.MyCombatStatistics.attacksDone++;
	    
	    int		dist		= HexCoord.Distance(validTargetPoint, Target.GetPoint());
	    // A target that is not adjacent gets no push, so only the return is awaited.
	    pushEnded = dist != 1;
	    if (dist == 1)
	    {
		    if(this == null)
		    {
				return;
		    }
		    AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
		    // Example: an Action.value of 2.7 gives 2 cells before CheckAttackResultTable, which
		    // may change it.
		    result.pushedCells = (int)Action.value;
		    Executer.CheckAttackResultTable(ref result);   
		    Target.ApplyDamage(Executer, result.attackType, result.damage * damageMultiplier, false, true, Target.GetHitAnimation(result));
		    if(result.pushedCells > 0)
		    {
			    Target.ChangeStateToPush(result);
			    Target.Fsm.OnStateChange += Target_Fsm_OnStateChange;
		    }
		    else
		    {
			    pushEnded = true;
		    }
	    }
	    
        ReturnToPosition();
    }

    protected override void Update()
    {
	    base.Update();
	    // If the target is never adjacent, no push happens, so the return or the target's death ends
	    // the action here.
	    if ((pushEnded && returnToPositionCompleted) || Target.IsDead())
	    {
		    this.EndAction();
	    }
    }

    private void Target_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
	    // Leaving PushedState, or going from EndStepState to IdleState, counts as the push being
	    // over; the handler then unsubscribes from that fighter.
	    if (_oldState.GetType() == typeof(AbstractFighter.PushedState))
	    {
		    AbstractFighter	target	= _oldState.owner as AbstractFighter;
		    target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;

		    pushEnded	= true;
	    } 
	    else if(_oldState.GetType() == typeof(AbstractFighter.EndStepState)  && _newState.GetType() == typeof(AbstractFighter.IdleState))
	    {
		    AbstractFighter	target	= _oldState.owner as AbstractFighter;
		    target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;

		    pushEnded	= true;
	    }
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
	    // AI weighting is taken from chargeAction.
	    return chargeAction.EvaluateWeightForAI(_executer, _target, _triggerTarget, _position, _activeSkill, _trigger);
    }

}

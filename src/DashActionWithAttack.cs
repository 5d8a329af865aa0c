/*
 * Dash that, on the animation's skill-hit event, deals one skill hit scaled by Action.value to
 * Target only when validTargetPoint is adjacent to it, then starts the return, which ends the
 * action.
 */
using System;
using Zalrinix.Hexagons;
using UnityEngine;

public class DashActionWithAttack : DashAction
{
    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);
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
	    if (dist == 1)
	    {
		    AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
		    Target.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
	    }
	    
	    ReturnToPosition();
    }
}

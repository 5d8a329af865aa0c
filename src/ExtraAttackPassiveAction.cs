/*
 * Changes the executer's attacks from the second successive attack on: a counter becomes a block
 * with damage modifier, push and flee points zeroed, and damage is scaled by Action.value. The
 * conversion runs first, so a converted attack also has its damage scaled.
 */
using UnityEngine;
using AttackResult = AbstractFighter.AttackResult;

public class ExtraAttackPassiveAction : PassiveActionController
{
	public override void StartExecutingAction(System.Action _callback)
	{
		base.StartExecutingAction(_callback);
		Executer.OnPreAttack += HandleOnPreAttack;
	}

	protected override void EndAction ()
	{
		if(!HasFinished())
		{
			Executer.OnPreAttack -= HandleOnPreAttack;
		}
		base.EndAction();
	}

	AttackResult HandleOnPreAttack (AttackResult _attackResult)
	{
        // Example: counter 2 on a counter attack with 10 damage and value 0.5 gives a block
        // dealing 5.
        if (_attackResult.succesiveAttacksCounter > 1 && _attackResult.attackType == AttackTypes.COUNTER)
        {
            _attackResult.attackType = AttackTypes.BLOCK;
            _attackResult.damageModifier = 0;
            _attackResult.pushedCells = 0;
            _attackResult.fleePoints = 0;
        }

        if (_attackResult.succesiveAttacksCounter > 1)
        {
            _attackResult.damage *= Action.value;
        }
        return _attackResult;
	}
}

/*
 * Hooks an empty handler to the executer's OnAttackReceived at start and unhooks it in EndAction.
 */
using UnityEngine;

public class CounterAttackPassiveAction : PassiveActionController
{
	public override void StartExecutingAction(System.Action _callback)
	{
		base.StartExecutingAction(_callback);
		Executer.OnAttackReceived += HandleOnAttackReceived;
	}

	protected override void EndAction ()
	{
		// Unhooking is skipped once the action reports that it has finished.
		if(!HasFinished())
		{
			Executer.OnAttackReceived -= HandleOnAttackReceived;
		}
		base.EndAction();
	}

	void HandleOnAttackReceived (AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
	{
	}
}

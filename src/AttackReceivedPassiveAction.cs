/*
 * Shows the skill icon on the executer's own damage label when an attack it receives passes both
 * the attack-type filter and the filter on the attacking fighter's type.
 */
using UnityEngine;

public class AttackReceivedPassiveAction : PassiveActionController
{
	public AttackTypes attackTypeFilter = AttackTypes.ANY;
	public FighterTypes attackerTypeFilter = FighterTypes.ALL;

	public override void StartExecutingAction(System.Action _callback)
	{
		base.StartExecutingAction(_callback);
		Executer.OnAttackReceived += Executer_OnAttackReceived;
	}

	/// <summary>
	/// Unhooks the handler from the executer when the component is disabled.
	/// </summary>
	void OnDisable () 
	{
		Executer.OnAttackReceived -= Executer_OnAttackReceived;
	}

	private void Executer_OnAttackReceived (AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
	{
		if(attackTypeFilter == AttackTypes.ANY || attackTypeFilter == _attackType)
		{
			// Here the filter is compared with the attacker, passed in as _other.
			if(attackerTypeFilter == FighterTypes.ALL || attackerTypeFilter == _other.type)
			{
				GFFLabelManager.Instance.SetNextImageForLabel(Executer.transform, PassiveSkillSO.spriteIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
			}
		}
	}
}

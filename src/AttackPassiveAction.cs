/*
 * Shows the skill icon on the damage label of a fighter hit by the executer, when the attack type
 * and the target's fighter type pass the filters. The handler is chained into Executer.OnAttack
 * and returns the attack result unchanged.
 */
using UnityEngine;



    public class AttackPassiveAction : PassiveActionController
    {
        public AttackTypes attackTypeFilter = AttackTypes.ANY;
        public FighterTypes attackerTypeFilter = FighterTypes.ALL;

        public override void StartExecutingAction(System.Action _callback)
        {
            base.StartExecutingAction(_callback);
            Executer.OnAttack += Executer_OnAttackDone;
        }

	/// <summary>
	/// Unhooks the handler from the executer when the component is disabled.
	/// </summary>
	void OnDisable () 
	{
		Executer.OnAttack -= Executer_OnAttackDone;
	}

	private AbstractFighter.AttackResult Executer_OnAttackDone (AbstractFighter.AttackResult _attackResult)
	{
		if(attackTypeFilter == AttackTypes.ANY || attackTypeFilter == _attackResult.attackType)
		{
			// The fighter-type filter is compared with the target's type here, not the attacker's.
			if(attackerTypeFilter == FighterTypes.ALL || _attackResult.target.type == attackerTypeFilter)
			{
				GFFLabelManager.Instance.SetNextImageForLabel(_attackResult.target.transform, PassiveSkillSO.spriteIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
			}
		}
		return _attackResult;
	}
    }

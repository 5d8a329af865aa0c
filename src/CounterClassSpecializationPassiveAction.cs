/*
 * Registers a defense multiplier for the executer against one fighter type at start, and registers
 * the negated value in EndAction. At combat start it hooks every opposing fighter's OnPreAttack,
 * so that a block or counter with the executer as attacker and a target of that type shows the
 * skill icon on the executer's damage label.
 */
using UnityEngine;
using AttackResult = AbstractFighter.AttackResult;

public class CounterClassSpecializationPassiveAction : PassiveActionController
{
	public FighterTypes increaseDefenseAgainst = FighterTypes.DUAL_WEAPON;

	public override void StartExecutingAction(System.Action _callback)
	{
		base.StartExecutingAction(_callback);
		Executer.RegisterDefenseMultiplierForType(increaseDefenseAgainst, Action.value);
		CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
	}

	void CombatManager_OnCombatStarted (CombatManager _combatManager)
	{
		foreach (var enemy in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
		{
			enemy.OnPreAttack += Enemy_OnEnemyPreAttack;
		}
	}

    void OnDestroy()
    {
        CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
    }

	protected override void EndAction ()
	{
		if(!HasFinished())
		{
			// Passes -Action.value, the negation of the amount registered at start.
			Executer.RegisterDefenseMultiplierForType(increaseDefenseAgainst, -Action.value);
			foreach (var enemy in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
			{
				enemy.OnPreAttack -= Enemy_OnEnemyPreAttack;
			}
		}
		base.EndAction();
	}

	AttackResult Enemy_OnEnemyPreAttack (AttackResult _attackResult)
	{
		// In block or counter results the executer appears as the attacker, so the enemy being
		// countered is the target.
		if(_attackResult.attackType == AttackTypes.BLOCK || _attackResult.attackType == AttackTypes.COUNTER)
		{
			if(_attackResult.attacker == Executer && _attackResult.target.type == increaseDefenseAgainst)
			{
				GFFLabelManager.Instance.SetNextImageForLabel(Executer.transform, PassiveSkillSO.spriteIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
			}
		}
		return _attackResult;
	}
}

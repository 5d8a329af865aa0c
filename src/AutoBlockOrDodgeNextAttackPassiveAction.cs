/*
 * Counts attacks aimed at the executer and, once the count reaches the truncated Action.value,
 * turns the next eligible attack into a block or dodge with push, flee points and damage modifier
 * zeroed, then resets the count. At combat start it hooks into every opposing fighter's OnAttack
 * and the executer's own OnAttack and OnCounterReceived; the last death state unhooks them. The UI
 * feedback shows the remaining attacks minus one, or a ready icon with no text when one attack is
 * left. The static AutoBlockTriggered event reports each conversion together with the changed
 * result.
 */
using AttackResult = AbstractFighter.AttackResult;
using System;
using UnityEngine;

public class AutoBlockOrDodgeNextAttackPassiveAction : PassiveActionController
{
	public static event Action<AutoBlockOrDodgeNextAttackPassiveAction, AttackResult> AutoBlockTriggered;

	[SerializeField] bool m_dodge = false;
	[SerializeField] Sprite m_skillReadyIcon;
	/// <summary>
	/// Counted attacks since the last automatic block; reset to 0 when one triggers.
	/// </summary>
	int m_attacksReceived = 0;
	AbstractFighter targetToDamageWhenSkillEnds = null;

	public override void StartExecutingAction(Action _callback)
	{		
		CombatManager.OnCombatStarted += OnCombatStarted;
		CombatManager.Instance.OnLastDeathState += OnLastDeathState;
		Refresh(true);
	}

    void OnDestroy()
    {
		CombatManager.OnCombatStarted -= OnCombatStarted;
	}

	void SubscribeToEnemiesAttacks(bool _subscribe)
	{
		if(Executer == null) return;

		foreach (var enemy in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
		{
			if(enemy == null) continue;
			// Removing before adding keeps a single subscription per enemy if this runs more than
			// once.
			enemy.OnAttack -= HandleEnemyAttack;
			if(_subscribe)
			{
				enemy.OnAttack += HandleEnemyAttack;
			}
		}
	}

	int GetAttacksLeft()
	{
		// Action.value is truncated; with 3 and 1 attack received, 2 are left. Clamping keeps the
		// result at 0 or above.
		int	numAttacksIncrease = (int) Action.value;
		int attacksLeft = numAttacksIncrease - m_attacksReceived;
		attacksLeft = Mathf.Clamp(attacksLeft, 0, int.MaxValue);
		return attacksLeft;
	}

	public override string GetReadableEffect(bool _positive)
	{
		float value = 0;
		if (_positive)
			value = GetAttacksLeft();
		else
			value = 0;

		return value.ToString();
	}

	protected override void Refresh(bool _positiveChange)
	{
		base.Refresh(_positiveChange);
		if (m_assignedUIFeedback != null)
		{
			int attacksLeft = GetAttacksLeft();

			// With value 3 and no attacks yet the text reads 2; after two attacks one is left and
			// the ready icon shows.
			if (attacksLeft == 1)
			{
				m_assignedUIFeedback.icon.sprite = m_skillReadyIcon;
				m_assignedUIFeedback.valueText.text = string.Empty;
			}
			else
			{
				Sprite spriteIcon = PassiveSkillSO.spriteIcon;
				m_assignedUIFeedback.icon.sprite = spriteIcon;
				m_assignedUIFeedback.valueText.text = (attacksLeft - 1).ToString();
			}
		}
	}

	private void ReverseAttackResult(ref AttackResult _attackResult)
	{
		var tmp = _attackResult.attacker;
		_attackResult.attacker = _attackResult.target;
		_attackResult.target = tmp;
	}

	public bool ModifyNextReceivedAttack(ref AttackResult _attackResult)
	{
		//Do nothing if the attack result is a wall, trap or cliff
		//Wall and trap: no one receives damage
		//Cliff: we check it so we don't count cliff as an extra attack.
		var dodge = _attackResult.attackType == AttackTypes.DODGE;
		if (_attackResult.attackType == AttackTypes.WALL || _attackResult.attackType == AttackTypes.TRAP || _attackResult.attackType == AttackTypes.CLIFF || dodge)
		{
			return false;
		}
		// Skill attacks are counted too, even though they cannot be turned into a block.
		m_attacksReceived++;

		bool viableForBlock = _attackResult.attackType != AttackTypes.SKILL;

		int attacksLeft = GetAttacksLeft();
		// With value 3, the third counted non-skill attack is converted. If a skill attack reaches
		// the limit, the count stays clamped at 0 left, so the next non-skill attack is converted.
		if (viableForBlock && attacksLeft <= 0)
		{
			m_attacksReceived = 0;
			_attackResult.attackType = m_dodge ? AttackTypes.DODGE : AttackTypes.BLOCK;
			_attackResult.pushedCells = 0;
			_attackResult.fleePoints = 0;
			_attackResult.damageModifier = 0;
			GFFLabelManager.Instance.SetNextImageForLabel(Executer.transform, m_skillReadyIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
			if (AutoBlockTriggered != null)
			{
				AbstractFighter protectedFighter = (_attackResult.target == Executer) ? _attackResult.attacker : _attackResult.target;
				AutoBlockTriggered.Invoke(this, _attackResult);
			}
		}
		Refresh(true);
		// Returns whether the attack was not a skill; callers combine this with the resulting type
		// to decide whether to swap attacker and target.
		return viableForBlock;
	}

	private AttackResult HandleEnemyAttack(AttackResult _attackResult)
	{
		// Enemy attacks on the executer that are already blocks or counters are left alone; a new
		// block has its attacker and target swapped.
		if (_attackResult.target == Executer && _attackResult.attackType != AttackTypes.BLOCK && _attackResult.attackType != AttackTypes.COUNTER)
		{
			bool reverse = ModifyNextReceivedAttack(ref _attackResult);
			if (reverse && _attackResult.attackType == AttackTypes.BLOCK)
				ReverseAttackResult(ref _attackResult);
		}
		return _attackResult;
	}

	private AttackResult HandleExecuterAttack(AttackResult _attackResult)
	{
		// The executer's own counter or block results are counted, and swapped when they end up as
		// a dodge.
		if (_attackResult.attackType == AttackTypes.COUNTER || _attackResult.attackType == AttackTypes.BLOCK)
		{
			if (_attackResult.attacker == Executer)
			{
				bool reverse = ModifyNextReceivedAttack(ref _attackResult);
				if (reverse && _attackResult.attackType == AttackTypes.DODGE)
					ReverseAttackResult(ref _attackResult);
			}
		}
		return _attackResult;
	}


	/// <summary>
	/// Counters aimed at the executer are counted the same way as enemy attacks.
	/// </summary>
	private AttackResult ExecuterOnOnCounterReceived(AttackResult attackResult)
	{
		if (attackResult.target == Executer)
		{
			bool reverse = ModifyNextReceivedAttack(ref attackResult);
			if (reverse && attackResult.attackType == AttackTypes.BLOCK)
				ReverseAttackResult(ref attackResult);
		}

		return attackResult;
	}

	private void OnCombatStarted(CombatManager combatManager)
	{
		// Hooks are made at combat start so that every enemy fighter present at that point is
		// reached.
		Executer.OnAttack += HandleExecuterAttack;
		Executer.OnCounterReceived += ExecuterOnOnCounterReceived;
		
		
		SubscribeToEnemiesAttacks(true);
	}

	private void OnLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMoreRounds)
	{
		Executer.OnAttack -= HandleExecuterAttack;
		Executer.OnCounterReceived -= ExecuterOnOnCounterReceived;
		SubscribeToEnemiesAttacks(false);
	}
}

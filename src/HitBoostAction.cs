/*
 * Counts hits the executer lands on enemies, or with boostOnDamageReceived hits it takes, ignoring
 * wall and trap results, and applies a stat factor of 1 + count * value through ModifyStat,
 * clamped to 0..clampMaxValue. Subscriptions are made when combat starts and removed in
 * RemoveAction. Each increase passes the reciprocal of the previous factor before applying the new
 * one.
 */
using UnityEngine;


    public class HitBoostAction : PassiveActionController
    {
        public FighterStatSO stat;
        public bool boostOnDamageReceived;
        /// <summary>
        /// Upper clamp for the factor; with a value of 0.2 and the default 3 it is reached at 10
        /// hits.
        /// </summary>
        public float clampMaxValue = 3;
        int attacksCounter;

        public override void StartExecutingAction(System.Action _callback)
        {
            base.StartExecutingAction(_callback);
        CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
        }

        void OnDestroy()
        {
            CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
        }

        void CombatManager_OnCombatStarted (CombatManager _combatManager)
		{
		if(!boostOnDamageReceived)
			{
				foreach (var enemy in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
				{
					// Removing before adding keeps one subscription per enemy if combat starts
					// again.
					enemy.OnAttackReceived -= HandleOnAttackReceivedInEnemies;
					enemy.OnAttackReceived += HandleOnAttackReceivedInEnemies;
				}
			}
			else
			{
				Executer.OnAttackReceived -= HandleOnAttackReceived;
				Executer.OnAttackReceived += HandleOnAttackReceived;

			}
		}

		protected override void RemoveAction (bool _manual, bool _autoDestroy = true)
		{
			base.RemoveAction (_manual, _autoDestroy);
		CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
		if(!boostOnDamageReceived)
			{
				foreach (var enemy in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
				{
					enemy.OnAttackReceived -= HandleOnAttackReceivedInEnemies;
				}
			}
			else
			{
				Executer.OnAttackReceived -= HandleOnAttackReceived;

			}
		}

		void HandleOnAttackReceived (AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
		{
			if(_attackType != AttackTypes.WALL && _attackType != AttackTypes.TRAP)
			{
				IncreaseAttacks();

				Refresh(true);
			}
		}

		void HandleOnAttackReceivedInEnemies (AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
		{
			// _other is the attacker, so only hits made by the executer count.
			if(_attackType != AttackTypes.WALL && _attackType != AttackTypes.TRAP && _other == Executer)
			{
				IncreaseAttacks();

				Refresh(true);
			}
		}

		void IncreaseAttacks ()
		{
			// From the second hit on, the previous factor (count - 1) is undone first; with value
			// 0.2 and a count of 3, 1/1.4 is passed and then 1.6.
			attacksCounter++;
			float oldValue;
			if(attacksCounter > 1)
			{
				oldValue = GetNewValue(-1);
				Executer.MyStats.ModifyStat(stat.statType, (1/oldValue), false, false);
			}

			float newValue = GetNewValue(0);
			// A factor of 1 or less is not applied, for example with a value of 0 or below.
			if(newValue > 1)
				Executer.MyStats.ModifyStat(stat.statType, newValue, false, false);
		}

		public override string GetReadableEffect (bool _positive)
		{
			return (GetNewValue(0) -1 ).ToString();
		}

		float GetNewValue(int _offset)
		{
			int counter = 0;
			if(!boostOnDamageReceived)
			{
				// Both branches read the same counter.
				counter = attacksCounter;
			}
			else{
				counter = attacksCounter;
			}

			// An offset of -1 at a count of 0 is raised to 0, so the result never falls below 1 +
			// 0 * value from this case.
			if(counter == 0 && _offset == -1)
			{
				_offset = 0;
			}
			

			float newValue = 1+(counter+_offset) * Action.value;
			// Clamping keeps the factor between 0 and clampMaxValue.
			newValue = Mathf.Clamp(newValue, 0, clampMaxValue);
			return newValue;
		}
}

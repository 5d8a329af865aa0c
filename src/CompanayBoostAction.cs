/*
 * Applies a factor to a stat of the executer through ModifyStat, growing with the number of
 * fighters returned for its side, and recalculates it when fighters join, leave or are killed.
 * Each recalculation first passes the reciprocal of the factor now applied and then the new one;
 * RemoveAction passes the reciprocal of the last factor. Subclasses change only how the factor is
 * computed, by overriding GetFinalValue.
 */
using UnityEngine;


    public class CompanayBoostAction : PassiveActionController
    {
        public FighterStatSO stat;
        public bool alliesIncreaseEffect;
        /// <summary>
        /// Factor currently applied to the stat; 0 before the first calculation, which means there
        /// is nothing to undo.
        /// </summary>
        protected float finalValue;


        public override void StartExecutingAction(System.Action _callback)
        {
            base.StartExecutingAction(_callback);
		CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
		CombatManager.Instance.OnFighterRemoved += HandleOnFighterRemoved;
		AbstractFighter.OnKilled += HandleOnKilled;

		CalculateBoostBasedOnAllues();
        }

		void OnDestroy()
		{
			AbstractFighter.OnKilled -= HandleOnKilled;
		}

		protected override void RemoveAction (bool _manual, bool _autoDestroy = true)
		{
			base.RemoveAction (_manual, _autoDestroy);
			CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
			CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
			// Undoes the last applied factor by passing its reciprocal.
			if(finalValue!=0)
				Executer.MyStats.ModifyStat(stat.statType, (1/finalValue),false,false);
		}

		void OnDisable()
		{
			if (CombatManager.Instance != null)
			{
				CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
				CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
			}

			AbstractFighter.OnKilled -= HandleOnKilled;
		}
	void HandleOnFighterRemoved (AbstractFighter _fighter, bool _isPlayer)
		{	
			if(_fighter != Executer)
        	{
				
				// With alliesIncreaseEffect the change is reported as an increase when the removed
				// fighter is on the other side from the executer; otherwise when it is on the same
				// side.
				bool increase = false;
				if(alliesIncreaseEffect)
				{
					increase = _fighter.IsPlayer != Executer.IsPlayer;
				}
				else{
					increase = _fighter.IsPlayer == Executer.IsPlayer;
				}
				CalculateBoostBasedOnAllues();
        		Refresh(increase);
			}
		}

		void HandleOnFighterAdded (AbstractFighter _fighter, bool _isPlayer)
		{
			if(_fighter != Executer)
			{
				CalculateBoostBasedOnAllues();
        		// A fighter joining is reported as an increase only when alliesIncreaseEffect is
        		// set.
        		Refresh(alliesIncreaseEffect);
			}
		}
    
    void HandleOnKilled(AbstractFighter _fighter)
    {
        if (_fighter != Executer)
        {
            bool increase = false;
            if (alliesIncreaseEffect)
            {
                increase = _fighter.IsPlayer != Executer.IsPlayer;
            }
            else {
                increase = _fighter.IsPlayer == Executer.IsPlayer;
            }
            CalculateBoostBasedOnAllues();
            Refresh(increase);
        }
    }

    /// <summary>
    /// Example: 1.2 applied and 1.4 newly computed: 1/1.2 is passed first, then 1.4.
    /// </summary>
    protected virtual void CalculateBoostBasedOnAllues()
        {
			if (finalValue!=0) { 
				Executer.MyStats.ModifyStat(stat.statType, (1 / finalValue), false, false);
			}
			finalValue = GetFinalValue();
            Executer.MyStats.ModifyStat(stat.statType, finalValue,false,false);
			
        }

		public override string GetReadableEffect (bool _positive)
		{
		// Shown as a delta: a factor of 1.3 reads 0.3.
		return (GetFinalValue() - 1).ToString();
		}

	protected virtual float GetFinalValue ()
		{
			// Executer is passed as the second argument. With a value of 0.1 and 3 fighters
			// returned the factor is 1.3; with none it is 1.
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters(Executer.IsPlayer, Executer);
			float finalValue = 0;
			if(fighters.Length > 0)
			{
                finalValue = 1 + Action.value * fighters.Length;
			}
			else{
				finalValue = 1;
			}
			return finalValue;
		}
}

/*
 * Applies a stat factor through ModifyStat each time a non-banner fighter of the chosen side is
 * killed, with a factor of 1 + (value - 1) * deaths. Before each new factor the reciprocal of the
 * previous one is passed, so only the current total stays applied.
 */
using UnityEngine;

    public class FighterDiesBoostAction : PassiveActionController
    {
        public FighterStatSO stat;
        public bool boostWhenAllyDie;
        /// <summary>
        /// Number of qualifying deaths so far; it only grows.
        /// </summary>
        int deadCounter;

        public override void StartExecutingAction(System.Action _callback)
        {
            base.StartExecutingAction(_callback);
            AbstractFighter.OnKilled += AbstractFighter_OnKilled;
        }

    void OnDestroy()
    {
        AbstractFighter.OnKilled -= AbstractFighter_OnKilled;
    }

    void AbstractFighter_OnKilled(AbstractFighter _killedFighter)
    {
        bool boost = false;

        if(boostWhenAllyDie)
        {
			// Banners never count; boostWhenAllyDie picks the executer's own side, otherwise the
			// opposing side.
			boost = _killedFighter.IsBanner == false && _killedFighter.IsPlayer == Executer.IsPlayer;
        }
        else{
			boost = _killedFighter.IsBanner == false && _killedFighter.IsPlayer != Executer.IsPlayer;
        }
        
		if(!boost)
			return;

		deadCounter++;
        
        if(deadCounter > 0)
        {
            // On the first death the old factor is GetBoostValue(0) = 1, so passing 1/1 leaves the
            // stat as it is.
            float oldBoost = GetBoostValue(deadCounter - 1);

			if (oldBoost != 0)
			{ 
				Executer.MyStats.ModifyStat(stat.statType, (1/ oldBoost), false, false);
			}

            float currentFinalBoost = GetBoostValue(deadCounter);
            Executer.MyStats.ModifyStat(stat.statType, currentFinalBoost, false, false);
            Refresh(true);
        }
    }

    float GetBoostValue(int _quantity)
    {
        if (_quantity < 0)
            _quantity = 0;

		// With value 1.1 and 2 deaths the factor is 1.2; a third death passes 1/1.2 and then 1.3.
		return 1+(Action.value-1) * _quantity;
    }

    public override string GetReadableEffect(bool _positive)
    {
        float effect = GetBoostValue(deadCounter);
		float r = 0;

		// Shown as a delta, so 1.2 reads 0.2.
		if (effect != 0)
		{
			r = effect - 1;
		}

        return r.ToString();
    }
}

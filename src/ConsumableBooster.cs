/*
 * Definition for timed booster consumables, adding a duration and a booster type and building the
 * localized description from the value formatted per booster type.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ConsumableBooster : ConsumableItemDefinition {
    public float duration;
    public BoosterType boosterType;

    public ConsumableBooster() {
        
    }
    
    public ConsumableBooster(ConsumableItemDefinition _consumableDef) : base(_consumableDef)
    {
    }

    /// <summary>
    /// HEALING shows the value as a rounded percentage (0.25 gives "25%"), XP shows the excess over
    /// 1 (1.5 gives "50%"), TRAINING shows nothing and any other type gives null.
    /// </summary>
    public override string GetFormattedValue() {
        string strValue = null;

        switch (this.boosterType) {
            case BoosterType.HEALING:
                strValue = string.Format("{0}%", Mathf.RoundToInt (this.value * 100));
                break;
			
            case BoosterType.TRAINING:
                strValue = string.Empty;
                break;
			
            case BoosterType.XP:
                strValue = string.Format("{0}%", ((this.value - 1) * 100));
                break;
        }

        return strValue;
    }

    /// <summary>
    /// TRAINING passes only the duration to the localization key; other types pass the formatted
    /// value, then the duration.
    /// </summary>
    public override string GetLocalizedDescription() {
        string strValue = null;

        string durationStr = this.GetFormmatedDuration ();

        if (this.boosterType != BoosterType.TRAINING) {
            string valueStr = this.GetFormattedValue ();
            
            strValue = RebornLocalization.Get (this.itemDescriptionKey, valueStr, durationStr);
        } else {
            strValue = RebornLocalization.Get (this.itemDescriptionKey, durationStr);
        }
        
        return strValue;
    }

    public string GetFormmatedDuration() {
        return string.Format ("{0}", this.duration);
    }
}

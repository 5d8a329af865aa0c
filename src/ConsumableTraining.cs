/*
 * Definition for training consumables; its description fills the localization key with the value
 * prefixed by a plus sign, e.g. 1 gives "+1".
 */
using System;
using UnityEngine;

[Serializable]
public class ConsumableTraining : ConsumableItemDefinition
{
    public ConsumableTraining()
    {
    }

    public ConsumableTraining(ConsumableItemDefinition _itemDefinition) : base(_itemDefinition)
    {
    }

    public override string GetLocalizedDescription()
    {
        string valueStr = this.GetFormattedValue();
        return RebornLocalization.Get(this.itemDescriptionKey, valueStr);
    }

    public override string GetFormattedValue()
    {
        string strValue = null;
        
        strValue = string.Format("+{0}", this.value);
        
        return strValue;
    }
    
}

/*
 * Definition for XP consumables; its description fills the localization key with the value printed
 * as is, e.g. 1.5 gives "1.5".
 */
using System;
using UnityEngine;

[Serializable]
public class ConsumableXP : ConsumableItemDefinition
{
    public ConsumableXP()
    {
    }

    public ConsumableXP(ConsumableItemDefinition _itemDefinition) : base(_itemDefinition)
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
        
        strValue = string.Format("{0}", this.value);
        
        return strValue;
    }
    
}

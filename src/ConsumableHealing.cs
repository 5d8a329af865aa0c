/*
 * Definition for healing consumables; its description fills the localization key with the value
 * shown as a rounded percentage, e.g. 0.3 gives "30%".
 */
using System;
using UnityEngine;

[Serializable]
public class ConsumableHealing : ConsumableItemDefinition
{
    public ConsumableHealing()
    {
    }

    public ConsumableHealing(ConsumableItemDefinition _itemDefinition) : base(_itemDefinition)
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
        strValue = string.Format("{0}%", Mathf.RoundToInt(this.value * 100f));
        return strValue;
    }
}

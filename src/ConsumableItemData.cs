/*
 * Serializable item data for consumables, adding nothing to GenericItemData.
 */
using System;
using UnityEngine;

[Serializable]
public class ConsumableItemData : GenericItemData
{
    public ConsumableItemData()
    {
    }

    public ConsumableItemData(string _objPath) : base(_objPath)
    {
    }
}

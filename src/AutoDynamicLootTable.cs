/*
 * Base for loot tables that rebuild their candidates from a prefab list on each preparation.
 * PrepareItemList loads that list, keeps the items that pass the rarity, tag and caller filter
 * checks, and asks the subclass's Evaluate, which writes each item's chance onto its
 * AutoDynamicLootItem. CalculateFinalChance reads that stored value back. An optional nothing
 * entry is appended with a fixed weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AutoDynamicLootTable<T> : GenericLootTable<AutoDynamicLootItem> where T : GenericItemPrefab
{
    public CurveScriptableObject generalCurve;
    public float nothingWeight;
    public AutoDynamicLootItem nothingItem;
    public float lowerCurveClamp = 5f;
    public float upperCurveClamp = 3f;
    public bool allowNullItems = true;

    public abstract bool Evaluate(T _item, float _lootMetaLevel);
    protected abstract T[] LoadList();

    public override AutoDynamicLootItem RandomItem(RandomItemOptions _options, float _var, Predicate<GenericLootInfo> _filter = null, bool reduceChance = true)
    {
        var result = base.RandomItem(_options, _var, _filter, reduceChance);

        // With allowNullItems off, a null draw is retried one level lower until the level drops
        // below -1. Starting at 0, draws happen at 0, -1 and -2, and the result can still be null.
        while (result == null && !allowNullItems && _var >= -1)
        {
            _var--;
            result = base.RandomItem(_options, _var, _filter, reduceChance);
        }

        return result;
    }

    protected override List<AutoDynamicLootItem> PrepareItemList(RandomItemOptions _options, float _lootMetaLevel, System.Predicate<GenericLootInfo> _filter = null)
    {
        itemList.Clear();

        var items = LoadList();

        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];

            AutoDynamicLootItem lootInfo = item.GetComponent<AutoDynamicLootItem>();

            // Rarity only restricts the item when both the requested rarity and the item's rarity
            // are set. If either one is NONE, the item passes.
            var containsRarity = lootInfo != null && (_options.rarity != Rarity.NONE && lootInfo.GetRarity() != Rarity.NONE
            ? lootInfo.GetRarity() == _options.rarity : true);

            var compatibleWithTag = lootInfo != null && lootInfo.CompatibleWithTag(_options.itemsTag, _options.tagOnly);

            var matchesFilter = containsRarity && compatibleWithTag && (_filter != null ? _filter(lootInfo) : true);

            // A missing loot info makes matchesFilter false, so Evaluate is only reached for items
            // that have one.
            if (matchesFilter && Evaluate(item, _lootMetaLevel))
            {
                itemList.Add(lootInfo);
            }
        }

        // The nothing entry skips the rarity, tag, filter and curve checks, and its chance is
        // always nothingWeight.
        if (nothingItem != null)
        {
            nothingItem.baseLootWeight = nothingWeight;
            nothingItem.finalChance = nothingWeight;
            itemList.Add(nothingItem);
        }

        return itemList;
    }

    /// <summary>
    /// Returns the chance computed by Evaluate; the variable is not used
    /// </summary>
    /// <param name="_item"></param>
    /// <param name="_variable"></param>
    /// <returns></returns>
    public override float CalculateFinalChance(AutoDynamicLootItem _item, float _variable = -1)
    {
        return _item.finalChance;
    }
}

/*
 * Static table that fills its item list from every StaticLootItem asset in a Resources folder,
 * then leaves selection to StaticLootTable.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoStaticLootTable : StaticLootTable
{
    public string folder;

    public override StaticLootItem RandomItem(RandomItemOptions _options, float _var = -1, System.Predicate<GenericLootInfo> _filter = null, bool reduceChance = true)
    {
        return base.RandomItem(_options, _var, _filter, reduceChance);
    }

    protected override List<StaticLootItem> PrepareItemList(RandomItemOptions _options, float _lootMetaLevel, System.Predicate<GenericLootInfo> _filter = null)
    {
        itemList.Clear();

        // The assets are reloaded from the folder on every preparation rather than cached.
        var node = Resources.LoadAll<StaticLootItem>(folder);
        itemList.AddRange(node);

        return base.PrepareItemList(_options, _lootMetaLevel, _filter);
    }
}

/*
 * Draws helmets from the manager's helmet list for a loot level, optionally limited to one fighter
 * type. It loads its configured asset from Resources and narrows candidates through a filter
 * wrapped around the caller's. The remaining candidates are scored by level distance through the
 * shared curve.
 */
using UnityEngine;

public class AutoHelmetLootTable : AutoDynamicLootTable<EquipableItemPrefab>
{
    public FighterTypes fighterType = FighterTypes.ALL;

    public static AutoHelmetLootTable Load()
    {
        return Resources.Load<AutoHelmetLootTable>("LootTables/AutoLootTableHelmets");
    }

    protected override EquipableItemPrefab[] LoadList()
    {
        return GFFEquipableItemManager.Instance.helmetsList;
    }

    public override AutoDynamicLootItem RandomItem(RandomItemOptions _options, float _var, System.Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {

        // Items named Nothing always pass. Other items must be helmets usable by fighterType, or
        // fighterType must be ALL, and they must also pass the caller's filter, which is checked
        // last.
        return base.RandomItem(_options, _var, x =>
        {
            // The prefab component is read from the loot info's own GameObject.
            EquipableItemPrefab item = x.GetComponent<EquipableItemPrefab>();

            var isHelmet = item.equipmentInfo.type == EquipableType.HELMET;


            var filterMatch = true;

            if (item.GetItemDefinition().itemName != "Nothing")
            {

                filterMatch = isHelmet && (fighterType == FighterTypes.ALL ||
                item.equipmentInfo.canBeUsedBy == fighterType) && (_filter == null || _filter(x));
            }

            return filterMatch;
        }, _reduceChance);

    }

    /// <summary>
    /// Evaluates an item based on the RNG system and the curve.
    /// </summary>
    /// <param name="_item"></param>
    /// <param name="_variable"></param>
    /// <returns></returns>
    public override bool Evaluate(EquipableItemPrefab _item, float _variable)
    {
        AutoDynamicLootItem lootInfo = _item.GetComponent<AutoDynamicLootItem>();

        // Uses the same level-distance scoring as the equipable tables, with the upper clamp for
        // items above the request and the lower clamp for items below it.
        float itemLootMetalevel = _item.equipmentInfo.lootMetalevel;

        float varDiff = itemLootMetalevel - _variable;

        float lerpValue;

        if (varDiff > 0f)
        {
            lerpValue = varDiff / upperCurveClamp;
        }
        else
        {
            lerpValue = varDiff / lowerCurveClamp;
        }

        lerpValue = Mathf.Clamp(lerpValue, generalCurve.curve.keys[0].time, generalCurve.curve.keys[generalCurve.curve.length - 1].time);

        float normalized = generalCurve.curve.Evaluate(lerpValue);
        lootInfo.finalChance = normalized * lootInfo.baseLootWeight;

        return normalized > 0;
    }
}

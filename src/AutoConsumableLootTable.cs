/*
 * Draws consumables for a loot level, limited to the consumable types selected in a flag mask.
 * LoadList takes the manager's full consumable list and keeps the items whose type is set in
 * consumableTypes. Evaluate then scores each candidate by how far its loot level sits from the
 * requested one, mapped through the shared curve, and stores the result on the item's
 * AutoDynamicLootItem.
 */
using UnityEngine;

public class AutoConsumableLootTable : AutoDynamicLootTable<ConsumableItemPrefab>
{
    [EnumFlag]
    public ConsumableType consumableTypes;

    public static AutoConsumableLootTable Load()
    {
        return Resources.Load<AutoConsumableLootTable>("LootTables/Consumables/AutoConsumableLootTable");
    }

    protected override ConsumableItemPrefab[] LoadList()
    {
        var listToReturn = new System.Collections.Generic.List<ConsumableItemPrefab>();
        GFFConsumableItemManager consumableItemManager = GFFConsumableItemManager.Instance;
        ConsumableItemPrefab[] consumableList = consumableItemManager.consumableList;

        // Loop trough the whole range
        for (int i = 0, max = consumableList.Length; i < max; i++)
        {
            var item = consumableList[i];
            var consumableType = item.GetConsumableItemDefinition().type;

            // The list is rebuilt on every call, so mask changes apply to the next draw.
            if (Blackboard.HasConumableTypeInFlagedEnum(consumableType, consumableTypes))
            {
                listToReturn.Add(item);
            }
        }

        return listToReturn.ToArray();
    }

    public override AutoDynamicLootItem RandomItem(RandomItemOptions _options, float _var, System.Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {

        return base.RandomItem(_options, _var, _filter, _reduceChance);
    }

    /// <summary>
    /// Evaluates an item based on the RNG system and the curve.
    /// </summary>
    /// <param name="_item"></param>
    /// <param name="_variable"></param>
    /// <returns></returns>
    public override bool Evaluate(ConsumableItemPrefab _item, float _variable)
    {
        AutoDynamicLootItem lootInfo = _item.GetComponent<AutoDynamicLootItem>();

        float itemLootMetalevel = _item.GetConsumableItemDefinition().lootMetalevel;

        float varDiff = itemLootMetalevel - _variable;

        float lerpValue;

        // Items above the requested level are scaled by upperCurveClamp and items below it by
        // lowerCurveClamp. With the defaults 3 and 5, an item at level 6 for a request of 3 gives
        // 1, and an item at level 1 for a request of 6 gives -1.
        if (varDiff > 0f)
        {
            lerpValue = varDiff / upperCurveClamp;
        }
        else
        {
            lerpValue = varDiff / lowerCurveClamp;
        }

        // Clamping to the first and last key times keeps distant levels inside the curve's keyed
        // range.
        lerpValue = Mathf.Clamp(lerpValue, generalCurve.curve.keys[0].time, generalCurve.curve.keys[generalCurve.curve.length - 1].time);

        float normalized = generalCurve.curve.Evaluate(lerpValue);
        lootInfo.finalChance = normalized * lootInfo.baseLootWeight;

        // Only a positive curve value admits the item, whatever its base weight.
        return normalized > 0;
    }
}

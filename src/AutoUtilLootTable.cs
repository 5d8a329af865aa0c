/*
 * Draws utility equipment from either the UTIL1 or the UTIL2 list, chosen by utilsType, optionally
 * limited to one fighter type. Scoring is inherited from the equipable table.
 */
using UnityEngine;

/// <summary>
/// Loot table for utility items with dynamic rarity and lootmetalevel randomization:
/// </summary>
public class AutoUtilLootTable : AutoEquipableLootTable
{
    public EquipableType utilsType;
    public FighterTypes fighterType = FighterTypes.ALL;

    protected override EquipableItemPrefab[] LoadList()
    {
        if (utilsType == EquipableType.UTIL1)
        {
            return GFFEquipableItemManager.Instance.utils1List;
        }
        else if (utilsType == EquipableType.UTIL2)
        {
            return GFFEquipableItemManager.Instance.utils2List;
        }

        // Any other utilsType yields no candidates, so only the nothing entry, if one is assigned,
        // can be drawn.
        return new EquipableItemPrefab[0];
    }

    public override AutoDynamicLootItem RandomItem(RandomItemOptions _options, float _var, System.Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {

        // Items named Nothing always pass. Other items need a fighterType match, or fighterType
        // ALL, and they must also pass the caller's filter.
        return base.RandomItem(_options, _var, x =>
        {
            EquipableItemPrefab item = x.GetComponent<EquipableItemPrefab>();
            var filterMatch = true;

            if (item.GetItemDefinition().itemName != "Nothing")
            {
                filterMatch = (fighterType == FighterTypes.ALL ||
                item.equipmentInfo.canBeUsedBy == fighterType) && (_filter == null || _filter(x));
            }

            return filterMatch;
        }, _reduceChance);

    }
}

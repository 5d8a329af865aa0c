/*
 * Draws weapons from the manager's weapon list, optionally limited to one fighter type. Scoring is
 * inherited from the equipable table.
 */
using UnityEngine;

/// <summary>
/// Loot table for weapons with dynamic rarity and lootmetalevel randomization:
/// </summary>
public class AutoWeaponLootTable : AutoEquipableLootTable
{
    public FighterTypes fighterType;

    protected override EquipableItemPrefab[] LoadList()
    {
        return GFFEquipableItemManager.Instance.weaponsList;
    }

    public override AutoDynamicLootItem RandomItem(RandomItemOptions _options, float _var, System.Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {

        // Items named Nothing always pass. Other items need a fighterType match, or fighterType
        // ALL, plus the caller's filter.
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

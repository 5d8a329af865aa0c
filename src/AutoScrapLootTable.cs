/*
 * Equipable table whose candidates come from the manager's scrap list.
 */
using UnityEngine;

public class AutoScrapLootTable : AutoEquipableLootTable
{
    protected override EquipableItemPrefab[] LoadList()
    {
        return GFFEquipableItemManager.Instance.scrapList;
    }
}

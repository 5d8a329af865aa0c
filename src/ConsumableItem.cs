/*
 * Pairs a consumable prefab, looked up by object path through GFFConsumableItemManager, with its
 * item data, which is either created fresh from the path or taken as given.
 */
using UnityEngine;

public class ConsumableItem : CodeItem<ConsumableItemData, ConsumableItemPrefab>
{
    public override void Initialize(string _objPath)
    {
        this.itemPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(_objPath);
        this.itemData = new ConsumableItemData(_objPath);
    }

    public override void Initialize(ConsumableItemData _itemData)
    {
        this.itemPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(_itemData.objPath);
        this.itemData = _itemData;
    }
}

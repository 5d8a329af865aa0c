/*
 * A MonoBehaviour for equipment that resolves its prefab data by object path through the equipment
 * manager. Its static helper prices an item for selling.
 */
using UnityEngine;

public class EquipableItem : CodeItem<EquipableItemData, EquipableItemPrefab> {

    public override void Initialize (string _objPath) {
        itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_objPath);
        itemData = new EquipableItemData(_objPath);
    }

    public override void Initialize (EquipableItemData _itemData) {
        itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_itemData.objPath);
        itemData = _itemData;
    }

    public static int GetItemSellValue(EquipableItemData _itemData, EquipableItemPrefab _itemSO) {
        ForgeWeaponSO weaponSO = GFFEquipableItemManager.Instance.GetWeaponScriptable();
        if (weaponSO != null) {
            // The human-readable forge level (level + 1) picks the multiplier. For a sellPrice of
            // 100 and a multiplier of 1.5 the result is 150, truncated to an int. Without a weapon
            // scriptable the value is 0.
            float forgeMultiplier = weaponSO.GetSellPriceMultiplier(_itemData.GetForgeLevel(true));
            return (int)(_itemSO.equipmentInfo.sellPrice * forgeMultiplier);
        }
        return 0;
    }
}

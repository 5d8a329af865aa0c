/*
 * Shows its badge only when some armory item the fighter can equip would improve the fighter; the
 * check can be limited to one slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class BetterWeaponAvailableBadge : MonoBehaviour 
{

    public void Initialize(FighterData _fighter, FighterStats _fighterStats, SlotType _slot = SlotType.Generic)
    {
        bool isBetterIncreased = false;

        List<EquipableItemData> equipableItemDatas = GameFSM.gameData.armory.GetAllItems();
        // Stops at the first improving item, so an empty armory leaves the badge hidden.
        for (int i = 0; i < equipableItemDatas.Count && !isBetterIncreased; i++)
        {
            EquipableItemData eqItem = equipableItemDatas[i];
            EquipableItemPrefab itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(eqItem.objPath);

            if (!_fighter.CanEquip(itemPrefab))
            {
                continue;
            }

            // Solo si le interesa comparar el slot
            if ((_slot != SlotType.Generic) &&
                (itemPrefab.equipmentInfo.slotType != _slot))
            {
                continue;
            }

            var increased = FighterManager.Instance.IsFighterBetterEquipped(_fighter, _fighterStats, itemPrefab.equipmentInfo, eqItem);
            // Any positive comparison result counts as an improvement; zero or a negative result
            // does not.
            bool isIncreased = increased > 0;

            if (isIncreased)
            {
                isBetterIncreased = true;
                break;
            }
        }

        if (isBetterIncreased)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Adds equipment to the armory, or registers it as a forge wildcard, and checks beforehand whether
 * the armory slot type of the item has room. CanApplyReward returns a localized armory-full
 * message naming the item, or null when it fits. While the static flag is on, it reserves armory
 * space through the game data. The static toggle sets that flag and clears the reservations made
 * so far.
 */
using UnityEngine;

public class EquipableReward : RewardSO {
    private static readonly string ARMORY_FULL_ERROR_KEY = "ARMORY_FULL_ERROR";
    
    public EquipableItemPrefab itemPrefab;
    /// <summary>
    /// Static, so it is shared by every EquipableReward asset.
    /// </summary>
    private static bool reserveSpace;

    public override void ApplyReward(RewardCollection _reward, string _context,bool _isSavings = false)
    {
        if (itemPrefab != null)
        {
            Inventory<EquipableItemData> itemInventory = GameFSM.gameData.armory;

            for (int i = 0; i < _reward.quantity; i++)
            {
                EquipableItemData itemData = new EquipableItemData(itemPrefab.infoPrefabPath);

                // Forge wildcards go through AddForgeWildcard with no armory space check, so every
                // unit of the quantity is added. Other items stop at the first unit whose slot
                // type is full.
                if (itemPrefab.equipmentInfo.isForgeWildCard)
                {
                    GameFSM.gameData.AddForgeWildcard(itemData, itemPrefab.equipmentInfo.slotType, true);
                }
                else if (itemInventory.HasEnoughSpace(itemPrefab.equipmentInfo.slotType, 1))
                {
                    GameFSM.gameData.AddArmoryItem(itemData,itemPrefab.equipmentInfo.slotType,true);
                }
                else
                    break;
            }
        }
    }

    public override string GetResourcesPath()
    {
        return itemPrefab.infoPrefabPath;
    }

    public override string CanApplyReward(RewardCollection _reward, bool _force)
    {
        string msg = null;

        // Wildcards never report a full armory and never reserve space.
        if (itemPrefab.equipmentInfo.isForgeWildCard)
            return msg;

        Inventory<EquipableItemData> itemInventory = GameFSM.gameData.armory;
        // Free space is counted only in the slot type of this item, not across the whole armory.
        int freeSpace = itemInventory.GetFreeSlotsCount(itemPrefab.equipmentInfo.slotType);
        bool hasSpace = false;
        // An unforced check needs room for the whole quantity, and a forced check needs only one
        // free slot.
        if (!_force)
        {
           hasSpace = freeSpace >= _reward.quantity;
        }
        else
        {
            hasSpace = freeSpace > 0;
        }
        if (!hasSpace)
        {
            msg = RebornLocalization.Get(ARMORY_FULL_ERROR_KEY, itemPrefab.equipmentInfo.GetLocalizedName());
        }

        if (reserveSpace)
        {
            // Reserves up to the free space even when an error message is returned. With 1 free
            // slot and a quantity of 4, one slot is reserved.
            int quantityToReserve = Mathf.Min(freeSpace, _reward.quantity);
            for (int i = 0; i < quantityToReserve; i++)
            {
                GameFSM.gameData.ReserveSpaceForArmoryItem();
            }
        }

        return msg;
    }

    public static void ToggleReserveSpaceWhenCanApplyReward(bool _toggle)
    {
        EquipableReward.reserveSpace = _toggle;
        // Any change of the flag discards the armory reservations already made.
        GameFSM.gameData.ClearArmoryReservedSlots();
    }

    public override AudioClip GetAudioClip()
    {
        return null;
    }
}

/*
 * Adds consumable items to the generic slots of the consumable inventory, and checks beforehand
 * whether those slots can take a reward. CanApplyReward returns a localized storehouse-full
 * message, or null when there is room. While the static reservation flag is on, it also asks the
 * game data to reserve slots. ToggleReserveSpaceWhenCanApplyReward sets that flag and clears any
 * earlier consumable reservations.
 */
using UnityEngine;

public class ConsumableReward : RewardSO {
    private static readonly string STOREHOUSE_FULL_ERROR_KEY = "STOREHOUSE_FULL_ERROR";

    public ConsumableItemPrefab itemPrefab;
    /// <summary>
    /// Static, so one toggle covers every ConsumableReward asset at once.
    /// </summary>
    private static bool reserveSpace;

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        if (itemPrefab != null)
        {
            Inventory<ConsumableItemData> itemInventory = GameFSM.gameData.inventoryConsumable;

            // Adds one item per unit of quantity and stops at the first unit with no free generic
            // slot. For example, a quantity of 5 with 3 free slots adds 3 items and drops the
            // other 2 without an error.
            for (int i = 0; i < _reward.quantity; i++)
            {
                ConsumableItemData itemData = new ConsumableItemData(itemPrefab.infoPrefabPath);
                if (itemInventory.HasEnoughSpace(SlotType.Generic,1))
                {
                    GameFSM.gameData.AddConsumableItem(itemData,true);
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
        Inventory<ConsumableItemData> itemInventory = GameFSM.gameData.inventoryConsumable;
        int freeSpace = itemInventory.GetFreeSlotsCount(SlotType.Generic);
        bool hasSpace = false;
        // An unforced check needs room for the whole quantity, while a forced check accepts any
        // free slot. With 2 free slots and a quantity of 5, the unforced check fails and the
        // forced one passes.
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
            string localized = RebornLocalization.Get(itemPrefab.GetConsumableItemDefinition().itemKey);
            msg = RebornLocalization.Get(STOREHOUSE_FULL_ERROR_KEY, localized);
        }

        if (reserveSpace)
        {
            // Reservation runs even when the check above failed, and is capped by the free slots.
            // With 3 free slots and a quantity of 5, it reserves 3.
            int quantityToReserve = Mathf.Min(freeSpace, _reward.quantity);
            for (int i = 0; i < quantityToReserve; i++)
            {
                GameFSM.gameData.ReserveSpaceForConsumableItem();
            }
        }

        return msg;
    }

    public static void ToggleReserveSpaceWhenCanApplyReward(bool _toggle)
    {
        ConsumableReward.reserveSpace = _toggle;
        // Turning the flag either way drops the slots already reserved.
        GameFSM.gameData.ClearConsumableReservedSlots();
    }

    public override AudioClip GetAudioClip()
    {
        return null;
    }
}

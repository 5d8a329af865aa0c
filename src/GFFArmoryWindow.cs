/*
 * Runs the armory inventory window. Opening it with a building resets the scroll, stores that
 * building's armory and maximum capacity, and shows or hides the recover buttons. LoadGrid fills
 * the grid for category 0 (owned and overflow items) or category 1 (recoverable items); it reuses
 * entries in slots, swaps placeholders for filled slots and pads the rest with empty or locked
 * placeholders. Selling and recovering run as coroutines that remove the slot, insert a
 * placeholder, refresh the capacity label, save the game and refresh the icons at the end of the
 * frame. Indexes in slots double as sibling positions in the grid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class GFFArmoryWindow : GFFGridWindow
{
    public GFFEmptySlot emptyPrefab;
    public GFFSlotArmory filledTemplate;
    public Text capacity;
    public Text armoryLevel;
    public int itemsToShowThumbnailInOpen;
    public Transform scrollRect;
    /// <summary>
    /// Holds the grid contents in display order: filled GFFSlotArmory entries first, then
    /// GFFEmptySlot placeholders.
    /// </summary>
    public List<GFFSlotUI> slots = new List<GFFSlotUI>();
    public delegate void VoidDelegate();
    public event VoidDelegate OnArmoryOpen;
    private Building myBuilding;
    private Armory armory;
    private GenericItemData myItem;
    /// <summary>
    /// The number of slots category 0 pads up to, taken from the armory's maximum level capacity,
    /// so slots for higher levels appear locked.
    /// </summary>
    private int lastLevelIdx = 0;


    public virtual void Open(Building _building)
    {
        EventTracker.Instance.UIInteraction("View", name, "Window");
        scrollRect.parent.GetComponent<ScrollRect>().normalizedPosition = new Vector2(1f, 1f);
        myBuilding = _building;
        armory = myBuilding.GetComponent<Armory>();
        lastLevelIdx = 0;
        lastLevelIdx = armory.GetMaxLevelCapacity();
        // Both recover buttons show only while there are recoverable items.
        buttons[0].gameObject.SetActive(GameFSM.gameData.armory.recoverItems.Count > 0);
        buttons[1].gameObject.SetActive(GameFSM.gameData.armory.recoverItems.Count > 0);
        if (armoryLevel != null)
        {
            armoryLevel.text = RebornLocalization.Get("_LEVEL") + " " + myBuilding.GetLevel();
            armoryLevel.ArabicFix();
        }

        base.Open();


        GFFEquipableItemManager.volatileItems.Clear(); 

        if(OnArmoryOpen != null)
        {
            OnArmoryOpen();
        }

    }

    public override void Open()
    {
        // Reopens the window with the building passed most recently to Open(Building).
        Open(myBuilding); 
    }

    public override void Close(bool _withAnimation = true)
    {
        // The argument is ignored: base.Close always receives true. The recover list in game data
        // is then cleared.
        base.Close(true);

        GameFSM.gameData.ClearArmoryRecoverItems(); 
        
    }


    public override void LoadGrid(int _category)
    {
        var w = new Stopwatch();
        w.Start();

        List<EquipableItemData> items = null;
        int required = 0;
        int itemsTotal = 0;
        switch (_category)
        {
            case 0:
                items = GameFSM.gameData.armory.GetAllItems(false);
                // itemsTotal counts only regular items. Padding starts there, so filled overflow
                // slots in that range are passed over by the placeholder type checks.
                itemsTotal = items.Count;
                items.AddRange(GameFSM.gameData.armory.GetAllOverflowItems());
                required = lastLevelIdx;
                break;
            case 1:
                items = GameFSM.gameData.armory.GetAllRecoverItems();
                itemsTotal = items.Count;
                // The recover view pads four placeholders past its items: 3 items give 7 slots.
                required = items.Count + 4;
                break;
        }

        RefreshCapacityText();

        // Sorts the items by quality, highest first, before they are assigned to slots.
        items = GetListSort(items);
       
        // The template is activated only so that clones start active; it is hidden again after the
        // loop.
        filledTemplate.gameObject.SetActive(true);

        int itemsCount = items.Count;
        int slotsCount = slots.Count;

        GFFSlotArmory slot = null;
        EquipableItemData itemData = null;
     
        for (int i = 0; i < itemsCount; i++)
        {


            // Existing entries are reused: a filled slot is reinitialized in place, and a
            // placeholder is destroyed and replaced by a new filled slot at the same index and
            // sibling position. Indexes past the list get new filled slots appended.
            if (i < slotsCount)
            {
                if (slots[i].GetType() == typeof(GFFSlotArmory))
                {
                    slot = (GFFSlotArmory)slots[i];
                }
                else if (slots[i].GetType() == typeof(GFFEmptySlot))
                {
                    slot = Instantiate(filledTemplate);
                    slot.transform.SetParent(gridTransform, false);
                    slot.transform.SetSiblingIndex(i);
                    GFFEmptySlot emptySlot = (GFFEmptySlot)slots[i];
                    Destroy(emptySlot.gameObject);
                    slots[i] = slot;
                }
            }
            else
            {
                slot = Instantiate(filledTemplate);
                slot.transform.SetParent(gridTransform, false);
                slot.transform.SetSiblingIndex(i);
                slots.Add(slot);
                slotsCount++;
            }

            if (slot == null) continue;

            itemData = items[i];

            // Any category other than 0 marks the slot as a recover slot, so its button recovers
            // instead of selling.
            slot.Initialize(itemData, this, _category != 0 ? true: false);

            // Only the first itemsToShowThumbnailInOpen slots load their icons right away.
            if (i < itemsToShowThumbnailInOpen && slot.icon.enabled == true)
            {
                slot.ShowIcon();
            }
        }

        // Filled slots past the item count are destroyed. The index steps back after each removal
        // so the entry that shifts into place is checked too. Placeholders are kept for reuse.
        for (int i = itemsCount; i < slotsCount; i++)
        {
            if (slots[i].GetType() == typeof(GFFSlotArmory))
            {
                Destroy(slots[i].gameObject);
                slots.RemoveAt(i);
                i--;
                slotsCount--;
            }
        }

        filledTemplate.gameObject.SetActive(false);

        if(_category == 1)
        {
            // The recover view pads up to required and also resets every existing placeholder past
            // itemsTotal, even beyond required.
            for (int i = itemsTotal; i < required || i < slotsCount; i++)
            {
                // Existing empty slots past itemsTotal are reset; only missing ones are
                // created.
                if (i >= slotsCount)
                {
                    GFFEmptySlot emptySlot = Instantiate(emptyPrefab);
                    emptySlot.transform.SetParent(gridTransform, false);
                    emptySlot.Initialize(false, string.Empty);
                    slots.Add(emptySlot);
                }
                else if (slots[i] is GFFEmptySlot)
                {
                    ((GFFEmptySlot)slots[i]).Initialize(false, string.Empty);
                }
            }
        }
        else
        {
            // level starts at the building's level and only climbs, so for each padded index it is
            // the first level whose total capacity exceeds that index. For example, at building
            // level 2 with capacity 20 at level 2 and 25 at level 3, index 22 lands on level 3 and
            // is shown locked, labelled with level 3.
            int level = myBuilding.GetLevel();
            for (int i = itemsTotal; i < required; i++)
            {
                if (i >= slotsCount)
                {
                    GFFEmptySlot emptySlot = Instantiate(emptyPrefab);
                    emptySlot.transform.SetParent(gridTransform, false);

                    if (_category == 0)
                    {

                        while (i >= armory.GetLevelTotalCapacity(level))
                        {
                            level++;
                        }
                    }

                    // The label text is set even for unlocked slots, but LockStatus hides it then.
                    emptySlot.Initialize(_category == 0 && level > myBuilding.GetLevel(), RebornLocalization.Get("UNLOCKED_AT") + " " + level);

                    slots.Add(emptySlot);
                }
                else if (slots[i] is GFFEmptySlot)
                {
                    while (i >= armory.GetLevelTotalCapacity(level))
                    {
                        level++;
                    }
                    ((GFFEmptySlot)slots[i]).Initialize(_category == 0 && level > myBuilding.GetLevel(), RebornLocalization.Get("UNLOCKED_AT") + " " + level);
                }
            }
        }
    }


    /// <summary>
    /// Resets only filled slots, which removes their sell and recover handlers; nothing is
    /// destroyed.
    /// </summary>
    public override void CleanGrid()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            GFFSlotArmory _slot = slots[i] as GFFSlotArmory;
            if (_slot != null)
            {
                _slot.Reset();
            }
        }

        
    }




    private void RefreshCapacityText()
    {
        // The count includes overflow items, so it can go past the capacity; in that case the
        // label turns red.
        int _currentCount = GameFSM.gameData.armory.GetAllItems(false).Count + GameFSM.gameData.armory.GetAllOverflowItems().Count;

        int _maxCount = armory.GetLevelTotalCapacity(myBuilding.GetLevel());

        // The label is the localized prefix from the CustomLocalization key, followed by count/max
        // such as 12/10.
        capacity.text = (string.Format("{0}{1}/{2}", RebornLocalization.Get(capacity.GetComponent<CustomLocalization>().key), _currentCount, _maxCount));
        capacity.ArabicFix();

        if (_currentCount > _maxCount)
        {
            capacity.color = Color.red;
        }
        else
        {
            capacity.color = Color.white;
        }
    }


    public void OnClickSell(GFFSlotUI _sold)
    {
        // StartCoroutine with a method name passes one argument, here the slot being sold.
        StartCoroutine("OnClickSellCourutine", _sold);
    }

    public IEnumerator OnClickSellCourutine(GFFSlotUI _sold)
    {

        EventTracker.Instance.UIInteraction("Button", "Sell", "Item");
        int _inventoryCount = GameFSM.gameData.armory.GetAllItems(false).Count + GameFSM.gameData.armory.GetAllOverflowItems().Count;

        // The sell handler removes the item from game data before calling this, so the count
        // already leaves it out. Below capacity, a new placeholder goes in before the first
        // existing placeholder, at its sibling position.
        if (_inventoryCount < armory.GetItemCapacity(myBuilding.GetLevel()))
        {
            GFFEmptySlot emptySlot = Instantiate(emptyPrefab);
            emptySlot.transform.SetParent(gridTransform, false);

            foreach (GFFSlotUI slot in slots)
            {
                if (slot.GetType() == typeof(GFFEmptySlot))
                {
                    emptySlot.transform.SetSiblingIndex(slot.transform.GetSiblingIndex());
                    emptySlot.Initialize(false, string.Empty);
                    slots.Insert(slots.IndexOf(slot), emptySlot);
                    break;
                }
            }
        }

        slots.Remove(_sold);
        Destroy(_sold.gameObject);

        RefreshCapacityText();

        // The recover buttons are shown again whenever the recover list is not empty.
        if (GameFSM.gameData.armory.recoverItems.Count != 0)
        {
            buttons[0].gameObject.SetActive(true);
            buttons[1].gameObject.SetActive(true);
        } 
       
        SaveGameManager.Instance.SaveGame();

        // Destroy takes effect at the end of the frame, so the thumbnail refresh waits until then.
        yield return new WaitForEndOfFrame();

        RefreshItemsThumbnails();
    }

    public void OnClickRecover(GFFSlotUI _sold)
    {
        StartCoroutine("OnClickRecoverCourutine", _sold);
    }

    public IEnumerator OnClickRecoverCourutine(GFFSlotUI _sold)
    {

        EventTracker.Instance.UIInteraction("Button", "Recover", "Item");

        // Recovery has already moved the item out of the recover list. With fewer than 12 left, a
        // placeholder is inserted before the first existing one, or at the end if there is none.
        int availableRecoverItems = GameFSM.gameData.armory.GetAllRecoverItems().Count;

        if (availableRecoverItems < 12)
        {
            GFFEmptySlot emptySlot = Instantiate(emptyPrefab);
            emptySlot.transform.SetParent(gridTransform, false);

            bool emptySlotAdded = false;
            int index = -1;
            int sibling = -1;

            foreach (GFFSlotUI slot in slots)
            {
                if (slot.GetType() == typeof(GFFEmptySlot))
                {
                    sibling = slot.transform.GetSiblingIndex();
                    index = slots.IndexOf(slot);
                    emptySlotAdded = true;
                    break;
                }
            }

            if (!emptySlotAdded)
            {
                emptySlot.transform.SetAsLastSibling();
                slots.Add(emptySlot);
            }
            else
            {
                emptySlot.transform.SetSiblingIndex(sibling);
                slots.Insert(index, emptySlot);
            }

            emptySlot.Initialize(false, string.Empty);

        }

        slots.Remove(_sold);
        Destroy(_sold.gameObject);

        RefreshCapacityText();

        // Once no recoverable items remain, the handler for button 0 runs as if it had been
        // clicked, and both recover buttons are hidden.
        if(GameFSM.gameData.armory.recoverItems.Count == 0)
        {
            ButtonClickedHandler(GetButton(0).gameObject);
            buttons[0].gameObject.SetActive(false);
            buttons[1].gameObject.SetActive(false);
        }

        SaveGameManager.Instance.SaveGame();

        yield return new WaitForEndOfFrame();

        RefreshItemsThumbnails();
    }


    /// <summary>
    /// Sorts the list in place, highest weapon quality first, judged at each item's forge level,
    /// using pairwise swaps. orderList is the same list object as the argument, so the caller's
    /// list is reordered too. A pair is not compared when either item's prefab lookup returns null.
    /// </summary>
    public List<EquipableItemData> GetListSort(List<EquipableItemData> _list)
    {
        List<EquipableItemData> orderList = new List<EquipableItemData>();
        orderList = _list;

        for (int i = 0; i < orderList.Count; i++)
        {
            for (int j = i + 1; j < orderList.Count; j++)
            {
                EquipableItemData val1 = orderList[i];
                EquipableItemData val2 = orderList[j];

                EquipableItemPrefab item1 = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(val1.objPath);
                EquipableItemPrefab item2 = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(val2.objPath);
                

                if(item1 == null || item2 == null)
                {
                    continue;
                }

                if (item2.equipmentInfo.GetWeaponQuality(val2.GetForgeLevel(false)) > item1.equipmentInfo.GetWeaponQuality(val1.GetForgeLevel(false)))
                {
                    EquipableItemData temp = val1;
                    orderList[i] = orderList[j];
                    orderList[j] = temp;
                }
            }
        }


        return orderList;
    }


    /// <summary>
    /// Makes the auto-hide component on each filled slot's icon re-check its visibility.
    /// </summary>
    public void RefreshItemsThumbnails()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].gameObject.GetComponent<GFFSlotArmory>() != null)
            {
                slots[i].GetComponent<GFFSlotArmory>().icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();
            }
        }
    }
}

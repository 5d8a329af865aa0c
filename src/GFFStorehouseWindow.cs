/*
 * Shows the player's consumable items in a grid, followed by empty or level-locked placeholder
 * slots. Category 0 lists regular and overflow items, and category 1 lists recoverable items.
 * Open(Building) caches the building and its Storehouse and computes the slot target before
 * base.Open runs. LoadGrid, the capacity text and the sell handler all depend on that cached
 * state. While the window is enabled, it listens to slot and booster events so that placeholders,
 * thumbnails, the capacity text and the saved game stay in step. Closing the window clears the
 * recover items from game data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFStorehouseWindow : GFFGridWindow
{
    //Use it to notify things when the storehouse is opened
    public delegate void VoidDelegate();
    /// <summary>
    /// Raised at the very end of Open(Building), after base.Open has run.
    /// </summary>
    public event VoidDelegate OnStorehouseWindowOpen;
    
    [SerializeField] public GFFEmptySlot emptyPrefab;
    [SerializeField] public GFFConsumableStorehouseSlotBase filledTemplate;
    [SerializeField] public Text capacity;
    [SerializeField] public Text storehouseLevel;
    /// <summary>
    /// Only this many filled slots, taken from the start of the sorted list, get ShowIcon when the
    /// grid loads.
    /// </summary>
    [SerializeField] public int itemsToShowThumbnailInOpen;
    /// <summary>
    /// Holds every slot under gridTransform, filled and placeholder, in the same order as their
    /// siblings. CleanGrid destroys them, and Open(Building) replaces the list.
    /// </summary>
    public List<GFFSlotUI> slots;
    [SerializeField] public Transform scrollRect;

    [SerializeField] public GFFStorehouseConflictWindow boosterConflictWindow;

    private Building myBuilding;
    private Storehouse storeHouse;
    private GenericItemData myItem;
    /// <summary>
    /// Set from storeHouse.GetMaxLevelCapacity in Open(Building). It serves as the total slot
    /// target for category 0.
    /// </summary>
    private int lastLevelIdx;

    public void Init()
    {
    }

    private void OnDestroy()
    {
        
    }
    
    protected override void OnEnable()
    {

        // Subscriptions follow the enabled state, and UnBindEvents in OnDisable removes exactly
        // the same four handlers.
        BindEvents();

        base.OnEnable();
    }
    
    protected  override void OnDisable()
    {
        
        UnBindEvents();


        base.OnDisable();
    }

    protected void BindEvents()
    {
        GFFConsumableStorehouseSlotBase.OnBoosterConflictSelected += OpenConflictWindow;
        GFFConsumableStorehouseSlotBase.OnConsumableSold += GFFConsumableStorehouseSlotBase_OnConsumableSold;
        GFFConsumableStorehouseSlotBase.OnConsumableRecovered += GFFConsumableStorehouseSlotBase_OnConsumableRecovered;
        BoosterManager.OnBoosterActive += BoosterManager_OnBoosterActive;
    }

    protected void UnBindEvents()
    {
        GFFConsumableStorehouseSlotBase.OnBoosterConflictSelected -= OpenConflictWindow;
        GFFConsumableStorehouseSlotBase.OnConsumableSold -= GFFConsumableStorehouseSlotBase_OnConsumableSold;
        GFFConsumableStorehouseSlotBase.OnConsumableRecovered -= GFFConsumableStorehouseSlotBase_OnConsumableRecovered;
        BoosterManager.OnBoosterActive -= BoosterManager_OnBoosterActive;
    }
    
    /// <summary>
    /// Reopens the window for the building cached by the last Open(Building) call, so that call
    /// must have happened at least once.
    /// </summary>
    public override void Open()
    {
        Open(myBuilding);
    }

    public override void LoadGrid(int _category)
    {
        // The grid is always rebuilt from nothing, so slots left over from the other category
        // never mix in.
        CleanGrid();
        
        List<ConsumableItemData> _items = null;
        int _minNumberOfSlots = 0;
        int _filledSlots = 0;
        bool _isCoveredSlots = false;
        
        switch (_category)
        {
            case 0:
                
                _items = GameFSM.gameData.inventoryConsumable.GetAllItems(false);
                // _filledSlots counts only the regular items, taken before the overflow items are
                // appended. With 8 regular items, 2 overflow items and lastLevelIdx 20, the grid
                // gets 10 filled slots and 12 placeholders.
                _filledSlots = _items.Count;
                
                _items.AddRange(GameFSM.gameData.inventoryConsumable.GetAllOverflowItems());
                _minNumberOfSlots = lastLevelIdx;
                _isCoveredSlots = false;
                
                break;
            case 1:
                
                _items = GameFSM.gameData.inventoryConsumable.GetAllRecoverItems();
                _filledSlots = _items.Count;
                // With 3 recover items, this makes 3 filled slots and 4 empty placeholders.
                _minNumberOfSlots = _items.Count + 4;//4 means pagination count
                _isCoveredSlots = true;
                
                break;
        }
        
        RefreshCapacityText();
        // Sorting happens before the slots are created, so the grid order matches the sorted
        // order. Items whose prefab lookup returns null are dropped here.
        _items = GetListTypeSort(_items);

        // Instantiate copies the template's active state, so the template is switched on for
        // cloning and switched off again after the loop.
        filledTemplate.gameObject.SetActive(true);
        
        int _filledSlotsCounter = 0;
        
        foreach (ConsumableItemData _cid in _items)
        {
            
            GFFConsumableStorehouseSlotBase _newSlot = Instantiate(filledTemplate);
            
            _newSlot.transform.SetParent(gridTransform, false);
            
            _newSlot.Initialize(_cid, _isCoveredSlots);

            if (_filledSlotsCounter < itemsToShowThumbnailInOpen)
            {
                _newSlot.ShowIcon();
                _filledSlotsCounter++;
            }

            slots.Add(_newSlot);
        }

        // Both recover buttons are visible only while there are recover items.
        buttons[0].gameObject.SetActive(GameFSM.gameData.inventoryConsumable.recoverItems.Count > 0);
        buttons[1].gameObject.SetActive(GameFSM.gameData.inventoryConsumable.recoverItems.Count > 0);
        
        RefreshItemsThumbnails();
        ResetScrollRect();
        filledTemplate.gameObject.SetActive(false);

        if (_category == 1)
        {
            for (int i = _filledSlots; i < _minNumberOfSlots; i++)
            {
                GFFEmptySlot _newSlot = Instantiate(emptyPrefab);

                _newSlot.transform.SetParent(gridTransform, false);

                _newSlot.Initialize(false, "");

                slots.Add(_newSlot);
            }
        }
        else
        {
            // _lockedAtlevel starts at the current building level and only grows as i grows. Say
            // level 2 holds 10 slots and level 3 holds 15. Index 5 stays at level 2 and is
            // unlocked, while index 12 moves to level 3 and becomes locked with the label
            // "UNLOCKED_AT 3".
            int _lockedAtlevel = myBuilding.GetLevel();
            for (int i = _filledSlots; i < _minNumberOfSlots; i++)
            {
                GFFEmptySlot _newSlot = Instantiate(emptyPrefab);

                _newSlot.transform.SetParent(gridTransform, false);

                if (_category == 0)
                {
                    while (i >= (storeHouse.GetLevelTotalCapacity(_lockedAtlevel))) _lockedAtlevel++;
                }
                
                // The lock flag applies only to category 0, so other categories get plain
                // placeholders here.
                _newSlot.Initialize(_category == 0 && _lockedAtlevel > myBuilding.GetLevel(), RebornLocalization.Get("UNLOCKED_AT") + " " + _lockedAtlevel);

                slots.Add(_newSlot);
            }
        }
    }

    public override void CleanGrid()
    {
        // Slots are removed from the front until the list is empty. For filled slots, the icon is
        // removed explicitly before the slot's GameObject is destroyed.
        while (slots.Count > 0)
        {
            // Comparing with GetType matches only this exact class, not subclasses.
            if (slots[0].GetType() == typeof(GFFConsumableStorehouseSlotBase))
            {
                ((GFFConsumableStorehouseSlotBase) slots[0]).icon.Remove();
            }

            Destroy(slots[0].gameObject);
            slots.RemoveAt(0);
        }
    }
    
    protected void GFFConsumableStorehouseSlotBase_OnConsumableRecovered(GFFSlotUI _recovered)
    {
        // The capacity text is refreshed, and the game is saved, after every recovery.
        RefreshCapacityText();
        
        if (GameFSM.gameData.inventoryConsumable.recoverItems.Count <= 0)
        {
            //Calls to LoadGrid(0) are necessary to remove recover buttons and
            //ensure that the lastSlot (as "add new place" or "augmenter place") is positioned correctly
            LoadGrid(0);
        }
        else
        {
            RefreshItemsThumbnails();
            ResetScrollRect();    
        }

        SaveGameManager.Instance.SaveGame();
    }

    protected void GFFConsumableStorehouseSlotBase_OnConsumableSold(GFFSlotUI _sold)
    {
        // Regular and overflow items are counted together, after the sale has taken effect.
        int _filledSlots =
            GameFSM.gameData.inventoryConsumable.GetAllItems(false).Count +
            GameFSM.gameData.inventoryConsumable.GetAllOverflowItems().Count;
        
        //Checks if theres no empty slot and we can still have more capacity, if so we add a new empty slot
        if (_filledSlots < storeHouse.GetItemCapacity(myBuilding.GetLevel()))
        {
            // One placeholder is added for the freed space. It takes the sibling position of the
            // first existing empty slot, so all placeholders stay after the filled slots. If there
            // is no empty slot yet, it is appended at the end.
            GFFEmptySlot _newSlot = Instantiate(emptyPrefab);
            
            _newSlot.transform.SetParent(gridTransform, false);
            
            foreach(GFFSlotUI _item in slots)
            {
                if (_item.GetType() == typeof(GFFEmptySlot))
                {
                    _newSlot.transform.SetSiblingIndex(_item.transform.GetSiblingIndex());
                    _newSlot.Initialize(false, "");
                    slots.Insert(slots.IndexOf(_item), _newSlot);
                    break;
                }
            }

            if (!slots.Contains(_newSlot))
            {
                _newSlot.Initialize(false, "");
                slots.Add(_newSlot);
            }
        }
        
        // The sold slot is only taken out of the list here; it is not destroyed by this method.
        slots.Remove(_sold);
        
        RefreshItemsThumbnails();
        RefreshCapacityText();
        // Assigning the current value back leaves the scroll position unchanged, unlike
        // ResetScrollRect, which jumps to the top.
        scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition =
            scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition;

        // The recover buttons can be switched on here but are never hidden by a sale.
        if (GameFSM.gameData.inventoryConsumable.recoverItems.Count != 0)
        {
            buttons[0].gameObject.SetActive(true);
            buttons[1].gameObject.SetActive(true);
        }
        
        SaveGameManager.Instance.SaveGame();
    }

    protected void BoosterManager_OnBoosterActive(BoosterType obj)
    {
        RefreshCapacityText();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // Runs after the base close, so recoverable items do not carry over to the next time the
        // window opens.
        GameFSM.gameData.ClearConsumableRecoverItems();
    }

    public virtual void Open(Building _building)
    {
        // Clears the previous slots before the list is replaced, so their GameObjects are not left
        // behind in the grid.
        CleanGrid();
        
        EventTracker.Instance.UIInteraction("View", name, "Window");
        
        scrollRect.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        
        // These must be set before base.Open, because grid loading and the capacity text read both
        // fields.
        myBuilding = _building;
        storeHouse = myBuilding.GetComponent<Storehouse>();

        lastLevelIdx = 0;

        slots = new List<GFFSlotUI>();
        
        lastLevelIdx = storeHouse.GetMaxLevelCapacity();

        // The level label is optional; when it is not assigned, it is skipped.
        if (storehouseLevel != null)
        {
            storehouseLevel.text = RebornLocalization.Get("_LEVEL") + " " + myBuilding.GetLevel();
            storehouseLevel.ArabicFix();
        }

        base.Open();

        OnStorehouseWindowOpen?.Invoke();
    }

    protected List<ConsumableItemData> GetListTypeSort(List<ConsumableItemData> _list)
    {
        List<ConsumableItemData> _list2 = new List<ConsumableItemData>();

        List<ConsumableItemData> _typeBooster = new List<ConsumableItemData>();
        List<ConsumableItemData> _typeUtility = new List<ConsumableItemData>();

        if (_list != null && _list.Count > 0)
        {
            foreach (ConsumableItemData item in _list)
            {
                ConsumableItemPrefab _consumablePrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
                if (_consumablePrefab != null)
                {
                    if (_consumablePrefab.GetConsumableItemDefinition().type == ConsumableType.BOOSTER)
                    {
                        _typeBooster.Add(item);
                    }
                    else
                    {
                        _typeUtility.Add(item);
                    }
                }
            }

            _typeBooster = GetListRaritySort(_typeBooster);
            _typeUtility = GetListRaritySort(_typeUtility);

            _list2 = Enumerable.Concat(_typeBooster, _typeUtility).ToList();
            
        }

        return _list2;
    }

    protected List<ConsumableItemData> GetListRaritySort(List<ConsumableItemData> _list)
    {
        List<ConsumableItemData> _list2 = new List<ConsumableItemData>();

        _list2 = _list;

        for (int i = 0; i < _list2.Count; i++)
        {
            for (int j = i + 1; j < _list2.Count; j++)
            {
                ConsumableItemData itemA = _list2[i];
                ConsumableItemData itemB = _list2[j];

                ConsumableItemPrefab _prefabA = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(itemA.objPath);
                ConsumableItemPrefab _prefabB = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(itemB.objPath);
                
                if(_prefabA == null || _prefabB == null)
                    continue;
                
                if (_prefabB.GetConsumableItemDefinition().rarity > _prefabA.GetConsumableItemDefinition().rarity)
                {
                    ConsumableItemData aux = itemA;
                    _list2[i] = _list2[j];
                    _list2[j] = aux;
                }
                else if (_prefabB.GetConsumableItemDefinition().rarity == _prefabA.GetConsumableItemDefinition().rarity)
                {
                    // Only item A's type is checked, which holds up because GetListTypeSort passes
                    // lists of a single type group.
                    if (_prefabA.GetConsumableItemDefinition().type == ConsumableType.BOOSTER)
                    {
                        ConsumableBooster _primaryDef = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(_prefabA.infoPrefabPath).consumableDef;
                        ConsumableBooster _secondaryDef = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(_prefabB.infoPrefabPath).consumableDef;

                        if (_secondaryDef.duration > _primaryDef.duration)
                        {
                            ConsumableItemData aux = itemA;
                            _list2[i] = _list2[j];
                            _list2[j] = aux;
                        }
                        else if (_secondaryDef.duration == _primaryDef.duration)
                        {
                            if (_secondaryDef.value > _primaryDef.value)
                            {
                                ConsumableItemData aux = itemA;
                                _list2[i] = _list2[j];
                                _list2[j] = aux;
                            }
                        }
                        //if rarity, durations, and sell prices are the same, then order does not matter
                    }
                    else if (_prefabB.GetConsumableItemDefinition().value < _prefabA.GetConsumableItemDefinition().value)
                    {
                        ConsumableItemData aux = itemA;
                        _list2[i] = _list2[j];
                        _list2[j] = aux;
                    }
                }
            }
        }

        return _list2;
    }

    protected void RefreshItemsThumbnails()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].gameObject.GetComponent<GFFConsumableStorehouseSlotBase>() != null)
            {
                slots[i].GetComponent<GFFConsumableStorehouseSlotBase>().icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();
            }
        }
    }

    protected void ResetScrollRect()
    {
        //Refreshing content positions. We set it to 1 to show the first itens first (the itens are being added upwards)
        scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    protected void RefreshCapacityText()
    {
        int _filledSlots =
            GameFSM.gameData.inventoryConsumable.GetAllItems(false).Count +
            GameFSM.gameData.inventoryConsumable.GetAllOverflowItems().Count;

        int _levelCapacity = storeHouse.GetLevelTotalCapacity(myBuilding.GetLevel());
        
        capacity.text = string.Format("{0} {1}/{2}", RebornLocalization.Get(capacity.GetComponent<CustomLocalization>().key),
            _filledSlots, _levelCapacity);

        capacity.ArabicFix();

        if (_filledSlots > _levelCapacity)
        {
            capacity.color = Color.red;
        }
        else
        {
            capacity.color = Color.white;
        }
    }

    protected void OpenConflictWindow(ConsumableBoosterPrefab booster)
    {
        // The conflict window's GameObject is activated before Open is called on it.
        boosterConflictWindow.gameObject.SetActive(true);
        boosterConflictWindow.Open(booster);
    }
}

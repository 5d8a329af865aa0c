using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main inventory class
/// </summary>
/// <typeparam name="T"></typeparam>
[System.Serializable]
public class Inventory<T> where T : GenericItemData
{

    /// <summary>
    /// Both events fire only when an item actually lands somewhere or is taken out; a failed add or
    /// a missing item raises nothing.
    /// </summary>
    public event DelegateItem OnItemAdded;
    public event DelegateItem OnItemRemoved;

    /// <summary>
    /// Overflow
    /// </summary>
    public bool overflowEnabled;
    public List<ItemSlot<T>> standardInventory = new List<ItemSlot<T>>();
    public List<ItemSlot<T>> overflowItems = new List<ItemSlot<T>>();
    public List<ItemSlot<T>> recoverItems = new List<ItemSlot<T>>();
    public List<ItemSlot<T>> reservedSlots = new List<ItemSlot<T>>();

    /// <summary>
    /// Delegate for event triggering
    /// </summary>
    /// <param name="_item"></param>
    public delegate void DelegateItem(ItemSlot<T> _item);

    /// <summary>
    /// Initializes the inventory with generic slots
    /// </summary>
    /// <param name="_genericSlots">The amount of generic slots your inventory will have</param>
    /// <param name="_enableOverflow">If set to true overflow will be enabled</param>
    public void Init(int _genericSlots, bool _enableOverflow)
    {
        // A single Generic pool; Generic slots accept any slot type, so this inventory takes every
        // item.
        var d = new Dictionary<SlotType, int>();
        d.Add(SlotType.Generic, _genericSlots);
        Init(d, _enableOverflow);
    }

    /// <summary>
    /// Initializes the inventory with the given slots
    /// </summary>
    /// <param name="_startingSlots">Dictionary of different SlotTypes and the amount of those slots</param>
    /// <param name="_enableOverflow">If set to true overflow will be enabled</param>
    public void Init(Dictionary<SlotType, int> _startingSlots, bool _enableOverflow)
    {
        //// Initialize the inventory if it is null or it's empty
        //
        if (standardInventory == null || standardInventory.Count == 0)
        {
            // Slots are only built when the list is empty, so calling Init again on a filled
            // inventory keeps its slots and only updates the overflow flag.
            standardInventory = new List<ItemSlot<T>>();

            // For each key (SlotType) and object (int) on the dictionary, adds as many slots as specified
            foreach (KeyValuePair<SlotType, int> pair in _startingSlots)
            {
                for (int i = 0; i < pair.Value; i++)
                {
                    standardInventory.Add(new ItemSlot<T>(pair.Key));
                }
            }
        }

        //// Overflow
        //
        if (overflowItems == null)
        {
            // Both lists are rebuilt only when overflowItems is null; a null recoverItems with a
            // non-null overflowItems stays null.
            overflowItems = new List<ItemSlot<T>>();
            recoverItems = new List<ItemSlot<T>>();
        }

        //// Slots
        //
        if (reservedSlots == null)
        {
            reservedSlots = new List<ItemSlot<T>>();
        }

        // Actual bool
        overflowEnabled = _enableOverflow;
    }

    /// <summary>
    /// Find an item in a collection
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_collection"></param>
    /// <returns></returns>
    public T FindItemInCollection(string _id, List<ItemSlot<T>> _collection)
    {
        // Empty slots keep itemData null, so the null check must come before reading the id.
        var slot = _collection.Find(x => x.itemData != null && x.itemData.id == _id);
        if (slot != null)
        {
            return slot.itemData;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Find an ItemSlot in a collection
    /// </summary>
    /// <param name="_item"></param>
    /// <param name="_collection"></param>
    /// <returns></returns>
    public ItemSlot<T> FindSlotInCollection(T _item, List<ItemSlot<T>> _collection)
    {
        // Matches by reference, not by id, so a different instance with the same id is not found.
        return _collection.Find(x => x.itemData != null && x.itemData == _item);
    }

    public ItemSlot<T> FindSlotInCollection(string _id, List<ItemSlot<T>> _collection)
    {
        return _collection.Find(x => x.itemData != null && x.itemData.id == _id);
    }

    public List<T> GetAllItemsFromCollection(List<ItemSlot<T>> _collection)
    {
        var list = new List<T>();

        // The foreach walks a copy; empty slots are dropped from the overflow and recover
        // lists only, and only with overflow on.
        foreach (var item in new List<ItemSlot<T>>(_collection))
        {
            if (item.itemData != null)
            {
                list.Add(item.itemData);
            }
            else
            {
                if (overflowEnabled)
                {

                    if (_collection == recoverItems || _collection == overflowItems)
                    {
                        _collection.Remove(item);
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Adds an item to the standard inventory or overflow
    /// If the item added is new pass it a true on the _new parameter so it shows the notification when the player gets it.
    /// </summary>
    /// <param name="_item">Item to be added</param>
    /// <param name="_isNew">When set to true notifications will show up when adding the item.</param>
    /// <returns>true if added successfully to the inventory</returns>
    public bool AddItem(T _item, bool _isNew = false)
    {
        // Slot type comes from the item's prefab path; for equipables this needs the equipable
        // manager to know that path.
        return AddItem(_item, GetSlotType(_item.objPath), _isNew);
    }

    public bool AddItem(T _item, SlotType _slot, bool _isNew = false)
    {
        //// Flags to know where the item was inserted at
        //   to later invoke the event
        bool added = false;
        ItemSlot<T> addedSlot = null;

        if (_isNew)
        {
            if (_item is EquipableItemData)
            {
                // New items are also recorded in the manager's volatileItems list, even when the
                // add below then fails.
                GFFEquipableItemManager.volatileItems.Add(_item as GenericItemData);
            }
            else if (_item is ConsumableItemData)
            {
                GFFConsumableItemManager.volatileItems.Add(_item as GenericItemData);
            }
        }
        //// Standard inventory
        //
        addedSlot = SearchFreeSlot(_slot);
        // A free slot of the matching type or a Generic one comes first; overflow is used only
        // when none is left.
        added = addedSlot != null;
        if (added)
        {
            addedSlot.itemData = _item;
        }

        //// Overflow
        //
        if (!added && overflowEnabled)
        {
            // Overflow has no size limit, so with overflow on this add always succeeds.
            addedSlot = new ItemSlot<T>(_slot, _item);
            overflowItems.Add(addedSlot);
            added = true;
        }

        if (added && OnItemAdded != null)
        {
            OnItemAdded(addedSlot);
        }

        return added;
    }

    /// <summary>
    /// Searches in the slot array for a slot with the specified SlotType and no other item assigned
    /// </summary>
    /// <param name="_slot"></param>
    /// <returns></returns>
    private ItemSlot<T> SearchFreeSlot(SlotType _slot)
    {
        ItemSlot<T> _freeSlot = null;
        // Search on the inventory for a slot of X type or Generic with no item on it. If found, insert the item on that slot
        //
        foreach (var slot in standardInventory)
        {
            if (slot.itemData == null)
            {
                // Takes the first empty slot in list order, so a Generic slot listed before a
                // typed one can be used up by a typed item.
                if (slot.type == _slot || slot.type == SlotType.Generic)
                {
                    _freeSlot = slot;
                    break;
                }
            }
        }

        return _freeSlot;
    }

    /// <summary>
    /// Get all the items
    /// </summary>
    /// <param name="_includeOverflow"> When set to true overflow items will also be included </param>
    /// <returns>a list of every T item</returns>
    public List<T> GetAllItems(bool _includeOverflow = false)
    {
        var items = GetAllItemsFromCollection(standardInventory);

        // Overflow items are left out when overflow is off, even if the list still holds some.
        if (_includeOverflow && overflowEnabled)
        {
            items.AddRange(GetAllItemsFromCollection(overflowItems));
        }

        return items;
    }

    public List<T> FilterItems(Predicate<T> _filter, bool _includeOverflow = true)
    {
        var items = new List<T>();

        foreach (var item in standardInventory)
        {
            if (item.itemData != null)
            {
                if (_filter(item.itemData))
                {
                    items.Add(item.itemData);
                }
            }
        }



        // Unlike GetAllItems, this reads overflow whether or not overflow is enabled.
        if (_includeOverflow)
        {
            foreach (var item in overflowItems)
            {
                if (item.itemData != null)
                {
                    if (_filter(item.itemData))
                    {
                        items.Add(item.itemData);
                    }
                }

            }
        }



        return items;
    }

    /// <summary>
    /// Finds an item by ID
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public T FindItem(string _id)
    {
        var item = FindItemInCollection(_id, standardInventory);

        if (overflowEnabled && item == null)
        {
            item = FindItemInCollection(_id, overflowItems);
        }

        return item;
    }

    /// <summary>
    /// Finds an item by objPath
    /// </summary>
    /// <param name="_objPath"></param>
    /// <returns></returns>
    public List<T> FindItemsOfPrefab(string _objPath)
    {
        List<T> items = new List<T>();
        foreach (var slot in standardInventory)
        {
            if (slot.itemData != null && slot.itemData.objPath == _objPath)
            {
                items.Add(slot.itemData);
                // Overflow is not searched.
            }
        }

        return items;
    }

    /// <summary>
    /// Removes an item from an inventory slot and adds it to the recover list if it can be recovered.
    /// </summary>
    /// <param name="_slot">Slot holding the item</param>
    /// <param name="_canBeRecovered">If set to true the item is added to the recover list</param>
    protected void RemoveFromStandardInventory(ItemSlot<T> _slot, bool _canBeRecovered = true)
    {
        if (_canBeRecovered)
        {
            // A new slot is recorded, so the emptied slot below does not clear the recovered copy.
            recoverItems.Add(new ItemSlot<T>(_slot.type, _slot.itemData));
        }

        // Remove item from the slot
        _slot.itemData = null;

        if (overflowEnabled)
        {
            // Must follow the clearing: the freed slot is refilled from overflow right away.
            TryResolveOverflow(_slot);
        }
    }

    public void RemoveItem(T _item, bool _canBeRecovered = true)
    {
        var slot = FindSlot(_item);
        bool removed = false;

        if (slot != null)
        {
            var removedSlot = new ItemSlot<T>(slot.type, slot.itemData);
            RemoveFromStandardInventory(slot, _canBeRecovered);
            slot = removedSlot;
            removed = true;
        }
        else if (overflowEnabled)
        {
            // Overflow is searched only when the item is not in a standard slot.
            slot = FindSlotInCollection(_item, overflowItems);

            if (slot != null)
            {
                if (_canBeRecovered)
                {
                    recoverItems.Add(new ItemSlot<T>(slot.type, slot.itemData));
                }
                overflowItems.Remove(slot);
                removed = true;
            }
        }

        if (removed && OnItemRemoved != null)
        {
            OnItemRemoved(slot);
        }
    }

    /// <summary>
    /// Always keeps a recoverable copy; unlike the item overload there is no opt-out.
    /// </summary>
    public void RemoveItem(string _id)
    {
        var slot = FindSlot(_id);
        bool removed = false;

        if (slot != null)
        {
            var removedSlot = new ItemSlot<T>(slot.type, slot.itemData);
            RemoveFromStandardInventory(slot);
            slot = removedSlot;
            removed = true;
        }
        else if (overflowEnabled)
        {
            slot = FindSlotInCollection(_id, overflowItems);

            if (slot != null)
            {
                recoverItems.Add(new ItemSlot<T>(slot.type, slot.itemData));
                overflowItems.Remove(slot);
                removed = true;
            }
        }

        if (removed && OnItemRemoved != null)
        {
            OnItemRemoved(slot);
        }

    }

    /// <summary>
    /// Adds the desired amount of slots with the Generic type automatically
    /// </summary>
    /// <param name="_quantity"></param>
    public void AddSlots(int _quantity)
    {
        for (int i = 0; i < _quantity; i++)
        {
            standardInventory.Add(new ItemSlot<T>(SlotType.Generic));
        }
    }

    /// <summary>
    /// Adds the desired amount of slots with the specified type
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_quantity"></param>
    public void AddSlots(SlotType _type, int _quantity)
    {
        for (int i = 0; i < _quantity; i++)
        {
            standardInventory.Add(new ItemSlot<T>(_type));
        }
    }

    /// <summary>
    /// Returns the slot where this item is equipped
    /// </summary>
    /// <param name="_item"></param>
    /// <returns> returns the slot where the item is, null if not found</returns>
    public ItemSlot<T> FindSlot(T _item)
    {
        return FindSlotInCollection(_item, standardInventory);
    }

    public ItemSlot<T> FindSlot(string _id)
    {
        return FindSlotInCollection(_id, standardInventory);
    }

    public SlotType GetSlotType(string _path)
    {
        SlotType slot = SlotType.Generic;

        // Only equipable inventories ask the manager; every other type uses Generic.
        if (typeof(T).IsSubclassOf(typeof(EquipableItemData)) || (typeof(T)).Equals(typeof(EquipableItemData)))
        {
            //Para prefab
            slot = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_path).GetItemDefinition().slotType;
        }

        return slot;
    }

    /// <summary>
    /// Find all items of a specific slot type
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public List<T> FindItemsBySlotType(SlotType _type)
    {
        List<T> a = new List<T>();
        for (int i = 0; i < standardInventory.Count; i++)
        {
            // Asking for Generic returns the items of every slot, whatever its type.
            if (_type == SlotType.Generic || standardInventory[i].type == _type)
            {
                if (standardInventory[i].itemData != null)
                {
                    a.Add(standardInventory[i].itemData);
                }
            }
        }
        return a;
    }

    public List<ItemSlot<T>> GetSlotsByType(SlotType _type, bool onlyEmpty = false, List<ItemSlot<T>> _collection = null)
    {
        if (_collection == null)
        {
            _collection = standardInventory;
        }

        List<ItemSlot<T>> freeSlots;

        if (onlyEmpty)
        {
            // Generic slots count as matching any type, so they show up for every requested type.
            freeSlots = _collection.FindAll(slot => (_type == slot.type || slot.type == SlotType.Generic) && slot.itemData == null);
        }
        else
        {
            freeSlots = _collection.FindAll(slot => _type == slot.type || slot.type == SlotType.Generic);
        }

        return freeSlots;
    }

    /// <summary>
    /// Counts the free slots of the given type or Generic, minus the reserved ones
    /// </summary>
    /// <param name="_slot"></param>
    /// <returns></returns>
    public int GetFreeSlotsCount(SlotType _slot)
    {
        // Counter
        int i = 0;

        // Returns all the free slots from the standard inventory
        foreach (ItemSlot<T> slot in standardInventory)
        {
            if (slot.itemData == null)
            {
                if (slot.type == _slot || slot.type == SlotType.Generic)
                {
                    // Generic slots are counted for every type, so the same free Generic slot may
                    // be counted by several callers.
                    i += 1;
                }
            }
        }

        if (reservedSlots == null)
        {
            reservedSlots = new List<ItemSlot<T>>();
        }

        // Remove all reserved slots
        foreach (ItemSlot<T> slot in reservedSlots)
        {
            if (slot.itemData == null)
            {
                if (slot.type == _slot || slot.type == SlotType.Generic)
                {
                    // Each empty reserved slot of this type or Generic lowers the count; the
                    // result can go below zero.
                    i -= 1;
                }
            }
        }

        return i;
    }

    /// <summary>
    /// Checks how many open slots there are and returns true if there's enough open slots
    /// </summary>
    /// <param name="_slot"></param>
    /// <param name="_quantity">How many empty slots do you want to find</param>
    public bool HasEnoughSpace(SlotType _slot, int _quantity = 1)
    {
        int num = GetFreeSlotsCount(_slot);

        if (num >= _quantity)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the items inside the overflow
    /// </summary>
    /// <returns></returns>
    public List<T> GetAllOverflowItems()
    {
        return GetAllItemsFromCollection(overflowItems);
    }

    /// <summary>
    /// Checks if there are any items on the overflow that are compatible with this slot type
    /// 
    /// If yes puts it on that slot and removes it from here, if not it removes the empty slot
    /// </summary>
    /// <param name="_slot"></param>
    protected void TryResolveOverflow(ItemSlot<T> _slot)
    {
        List<ItemSlot<T>> matchingSlots;

        if (_slot.type == SlotType.Generic)
        {
            // A freed Generic slot may take any overflow item, whatever its type.
            matchingSlots = overflowItems;
        }
        else
        {
            // Picks overflow entries of the freed slot's type, plus overflow entries marked
            // Generic.
            matchingSlots = GetSlotsByType(_slot.type, false, overflowItems);
        }

        if (matchingSlots.Count > 0)
        {
            // The loop walks a copy, so removing from overflow inside it is safe even when
            // matchingSlots is overflowItems itself.
            foreach (var item in new List<ItemSlot<T>>(matchingSlots))
            {
                if (item.itemData != null)
                {
                    // Only the first item with data moves in; empty entries met before it are
                    // dropped from overflow.
                    _slot.itemData = item.itemData;
                    overflowItems.Remove(item);
                    break;
                }
                else
                {
                    overflowItems.Remove(item);
                }
            }

        }

    }

    /// <summary>
    /// Reorder GFF item!!
    /// </summary>
    /// <param name="_id"></param>
    public void RecoverItem(string _id)
    {
        if (overflowEnabled)
        {
            var slot = FindRecoverSlot(_id);
            // Re-adding goes through AddItem, so it can land in overflow again and raises
            // OnItemAdded; it is not marked new.
            AddItem(slot.itemData, false);
            recoverItems.Remove(slot);
        }
    }

    public List<T> GetAllRecoverItems()
    {
        return GetAllItemsFromCollection(recoverItems);
    }

    public void ClearRecoverItems()
    {
        recoverItems.Clear();
    }

    protected ItemSlot<T> FindRecoverSlot(string _id)
    {
        return FindSlotInCollection(_id, recoverItems);
    }

    public void ReserveSlot(SlotType _slot)
    {
        if (reservedSlots == null)
        {
            reservedSlots = new List<ItemSlot<T>>();
        }

        // A reservation is an empty placeholder slot; it only lowers free-slot counts and never
        // holds an item.
        reservedSlots.Add(new ItemSlot<T>(_slot));
    }

    public void ClearAllReservedSlots()
    {
        if (reservedSlots != null)
        {
            reservedSlots.Clear();
        }
    }
}

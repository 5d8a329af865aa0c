/*
 * Base for forge windows that list items in a scrolling grid of reusable slots. Open gathers the
 * given items, optionally with the fighters' equipped items. It sorts them, classifies each with
 * CheckForgeStatus and inserts them in a fixed order: wildcards, forgeable, fighters' items,
 * locked, then those needing a higher forge level. The field index counts slots filled during one
 * Open; slots beyond it are destroyed afterwards. Subclasses decide what a slot click does through
 * OnSelectedItemClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Used to specify explicit display rules for a given forge
/// </summary>
public abstract class GFFForgeItemBaseWindow : GFFWindow
{

    public enum ItemForgeStatus
    {
        CAN_BE_FORGED = 0,
        ITEM_MAX_LEVEL = 1,
        NOT_ENOUGH_FORGE_LEVEL = 2,
        LOCKED = 3,
        DISCARD = 4,
        WILDCARD = 5
    }
    //where to store and truncate the slot pool
    public GFFForgeItemBase template;

    /// <summary>
    /// Pool of instantiated slots, reused in order from the start on every Open.
    /// </summary>
    public List<GFFForgeItemBase> slots = new List<GFFForgeItemBase>();

    public List<EquipableItemData> fightersItems = new List<EquipableItemData>();

    public RebornButton backButton;
    public RebornButton closeAllButton;
    public GFFForgeWindow forgeWindow;

    /// <summary>
    /// Number of items classified as forgeable or at max level; wildcards are not counted.
    /// </summary>
    public int avaibleWeapons;

    public Transform scrollRect;

    /// <summary>
    /// Only the first this-many slots get their icon loaded immediately.
    /// </summary>
    public int itemsToShowThumbnailInOpen;

    /// <summary>
    /// Next slot position to fill; it is reset at the start of Open and advanced by
    /// InsertItemsInGrid.
    /// </summary>
    int index = 0;

    public abstract void OnSelectedItemClick(GFFForgeItemBase _item, EquipableItemData _itemData);

    protected virtual void Open(List<EquipableItemData> _items, GFFForgeWindow _source, List<CityFighter> _fighters, bool _selectFightersWeapons, bool _lockedItemsCanForge, params EquipableItemData[] _otherItems)
    {
        base.Open();
        // Restarting at 0 makes the new contents overwrite the pool from the first slot.
        index = 0;

        System.Diagnostics.Stopwatch _stopWatch = new System.Diagnostics.Stopwatch();
        _stopWatch.Start();

        if (backButton != null)
            backButton.OnClickEvent += OnBackButtonClickedHandler;

        closeAllButton.OnClickEvent += OnCloseAllClickHadler;
        // A normalized position of (1,1) scrolls the list back to the top.
        scrollRect.parent.GetComponent<ScrollRect>().normalizedPosition = Vector2.one;
        
        // Must be set before GetListSort and CheckForgeStatus run, since both read forgeWindow.
        this.forgeWindow = _source;

        List<EquipableItemData> allFightersSecondariesItems = new List<EquipableItemData>();

        
        

        foreach (CityFighter _fighter in _fighters)
        {
            List<EquipableItemData> fighterItems = new List<EquipableItemData>();
            fighterItems = _fighter.Data.GetAllItems();

            foreach (EquipableItemData item in fighterItems)
            {
               allFightersSecondariesItems.Add(item);

            }
        }

        if (allFightersSecondariesItems.Count > 0)
        {
            for(int i = 0; i< allFightersSecondariesItems.Count; i++)
            {
                if (_selectFightersWeapons)
                {
                    
                        // Appends to the caller's list, so the caller sees the fighters' items
                        // added.
                        _items.Add(allFightersSecondariesItems[i]);
                }
            }
        }
        if (!_selectFightersWeapons)
        {
            // When fighters' items are not selectable, they are sorted separately and shown after
            // the forgeable ones.
            allFightersSecondariesItems = GetListSort(allFightersSecondariesItems);


        }
        // GetListSort reorders the list in place and returns the same instance.
        _items = GetListSort(_items);
        List<EquipableItemData> canBeForged = new List<EquipableItemData>();
        List<EquipableItemData> canBeForgedWildCard = new List<EquipableItemData>();
        List<EquipableItemData> max = new List<EquipableItemData>();
        List<EquipableItemData> notEnoughForgeLevel = new List<EquipableItemData>();
        List<EquipableItemData> locked = new List<EquipableItemData>();


        
        for (int i = 0; i < _items.Count; i++)
        {
            EquipableItemPrefab uselessEquipablePrefab;
            ItemForgeStatus status = CheckForgeStatus(_items[i], out uselessEquipablePrefab, _otherItems);

            switch (status)
            {
                case ItemForgeStatus.CAN_BE_FORGED:
                    canBeForged.Add(_items[i]);
                    break;
                // Items at max level are still listed as forgeable.
                case ItemForgeStatus.ITEM_MAX_LEVEL:
                    canBeForged.Add(_items[i]);
                    break;
                case ItemForgeStatus.NOT_ENOUGH_FORGE_LEVEL:
                    notEnoughForgeLevel.Add(_items[i]);
                    break;
                case ItemForgeStatus.LOCKED:
                    locked.Add(_items[i]);
                    break;
                case ItemForgeStatus.DISCARD:
                    break;
                case ItemForgeStatus.WILDCARD:
                    canBeForgedWildCard.Add(_items[i]);
                    break;
            }
        }

        // The template is active while cloning, so new slots start active; it is hidden again at
        // the end.
        template.gameObject.SetActive(true);

        this.avaibleWeapons = canBeForged.Count;

        foreach (EquipableItemData item in canBeForgedWildCard)
        {
            InsertItemsInGrid(item, true, true, false, false);
        }
        foreach (EquipableItemData item in canBeForged)
        {

            // With fighter selection on, equipped items sit among the forgeable ones and carry the
            // owner's name as text.
            if (allFightersSecondariesItems.Contains(item))
            {
                InsertItemsInGrid(item, true, true, true, false, GetNameOfOwner(item,_fighters));
            }
            else 
            {
                InsertItemsInGrid(item, true, true, false, false);
            }

        }

        if (!_selectFightersWeapons)
        {
            foreach (EquipableItemData item in allFightersSecondariesItems)
            {
                InsertItemsInGrid(item,true ,false, true, false, GetNameOfOwner(item,_fighters));
            }
        }
        

        foreach (EquipableItemData item in locked)
        {
            InsertItemsInGrid(item, true, false, false, true, "_LOCKED_ITEM_ERROR");
        }
        
        foreach (EquipableItemData item in notEnoughForgeLevel)
        {
            InsertItemsInGrid(item, true, false, false, false, "FORGE_LEVEL_ERROR_ITEM");
        }

        // Destroys leftover slots from a previous, longer list, working from the end.
        while (index < slots.Count)
        {
            Destroy(slots[slots.Count - 1].gameObject);

            slots.RemoveAt(slots.Count - 1);

        }
        template.gameObject.SetActive(false);

        allFightersSecondariesItems.Clear();
        
    }

    /// <summary>
    /// Returns the name of the first fighter holding the item, or "none".
    /// </summary>
    public string GetNameOfOwner(EquipableItemData _item , List<CityFighter> _fighters)
    {
        foreach (CityFighter _fighter in _fighters)
        {
            List<EquipableItemData> fighterItems = new List<EquipableItemData>();
            
            fighterItems = _fighter.Data.GetAllItems();
            if(fighterItems.Contains(_item))
            {
                return _fighter.Data.name;
            }
        }
        return "none";
    }

    public bool checkItemInsideList(EquipableItemData item, List<GFFItemSlotBase> listOfItems)
    {

        for (int i = 0; i < listOfItems.Count; i++)
        {
            if (listOfItems[i].Item == item)
            {
                return true;
            }
        }

        return false;

    }



    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        if (backButton != null)
            backButton.OnClickEvent -= OnBackButtonClickedHandler;
        closeAllButton.OnClickEvent -= OnCloseAllClickHadler;
    }

    protected virtual void OnCloseAllClickHadler(GameObject _target)
    {
        forgeWindow.Close();

        GFFWindow.CloseAll();
    }

    protected virtual void OnBackButtonClickedHandler(GameObject _target)
    {
        Close();
    }

    public virtual void CleanGrid()
    {

        for (int i = 0; i < slots.Count; i++)
        {
            GFFForgeItemBase slot = slots[i];
            slot.Reset();
        }

    }


    /// <summary>
    /// Exchange sort in descending order of weapon quality, with items that have no prefab left out
    /// of comparisons. For example, qualities [1,3,2] become [3,1,2] and then [3,2,1]. When a
    /// tutorial list is set, tutorial items move ahead of the others, and two tutorial items are
    /// never swapped.
    /// </summary>
    public List<EquipableItemData> GetListSort(List<EquipableItemData> _list)
    {
        List<EquipableItemData> resultList = new List<EquipableItemData>();
        resultList = _list;
        for (int i = 0; i < resultList.Count; i++)
        {
            for (int k = i + 1; k < resultList.Count; k++)
            {
                EquipableItemData item1 = resultList[i];
                EquipableItemData item2 = resultList[k];

                EquipableItemPrefab weapon1 = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item1.objPath);
                EquipableItemPrefab weapon2 = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item2.objPath);

                if (weapon1 == null || weapon2 == null) continue;

                        //Sorting from stars amount
                int qualityItem1 = weapon1.equipmentInfo.GetWeaponQuality(item1.GetForgeLevel(false));
                int qualityItem2 = weapon2.equipmentInfo.GetWeaponQuality(item2.GetForgeLevel(false));
                if(forgeWindow != null && forgeWindow.tutorialSecondaryItems.Length > 0)
                {
                    
                    bool isInTutorial1 = System.Array.Exists(forgeWindow.tutorialSecondaryItems, x => x == item1);
                    bool isInTutorial2 = System.Array.Exists(forgeWindow.tutorialSecondaryItems, x => x == item2);

                    if(!isInTutorial1 && isInTutorial2){
                            EquipableItemData tempItem = item1;
                            resultList[i] = resultList[k];
                            resultList[k] = tempItem;
                    } else if( !isInTutorial1 && !isInTutorial2 && qualityItem2 > qualityItem1){
                            EquipableItemData tempItem = item1;
                            resultList[i] = resultList[k];
                            resultList[k] = tempItem;
                    }
                } 
                else if (qualityItem2 > qualityItem1){
                        EquipableItemData tempItem = item1;
                        resultList[i] = resultList[k];
                        resultList[k] = tempItem;
                }

            }
        }
        return resultList;
    }

    /// <summary>
    /// Reuses the slot at index or clones the template under the template's parent. A reused slot
    /// keeps its earlier click subscriptions unless CleanGrid has reset it first.
    /// </summary>
    public void InsertItemsInGrid(EquipableItemData _item, bool _canSelected, bool _canForge, bool _equiped = false, bool _showLockedStyle = false, string _error = null)
    {
        GFFForgeItemBase _newSlot = null;

        if (index >= slots.Count)
        {
            _newSlot = Instantiate(template, template.transform.parent, false);
            slots.Add(_newSlot);
        }
        else
        {
            {
                _newSlot = slots[index].GetComponent<GFFForgeItemBase>();
            }
        }
        string _data = string.Format("{0} {1}", _item.objPath, _error);
        
        // The argument order differs from this method's: _canForge goes into canBeForged and
        // _canSelected into _isSelectable.
        _newSlot.Initialize(_item, this, _canForge, _canSelected, _equiped, _showLockedStyle, _error);

        if (index < itemsToShowThumbnailInOpen && _newSlot.icon.enabled)
        {
            _newSlot.ShowIcon();
        }

        index++;
    }


    /// <summary>
    /// Requires the base window's instancedBackground to carry a RebornButton.
    /// </summary>
    public void DeActivateBackground()
    {
        instancedBackground.GetComponent<RebornButton>().interactable = false;
    }
    public void ActivateBackground()
    {
        instancedBackground.GetComponent<RebornButton>().interactable = true;
    }

    /// <summary>
    /// _loadedPrefab is assigned before the null check, so callers get null together with DISCARD.
    /// </summary>
    protected virtual ItemForgeStatus CheckForgeStatus(EquipableItemData _item, out EquipableItemPrefab _loadedPrefab, params EquipableItemData[] _otherItems)
    {
        ItemForgeStatus status = ItemForgeStatus.CAN_BE_FORGED;
        EquipableItemPrefab _weaponPrefabInfo = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        _loadedPrefab = _weaponPrefabInfo;
        if (_weaponPrefabInfo == null)
        {
            return ItemForgeStatus.DISCARD;
        }

        if (_weaponPrefabInfo.equipmentInfo.isForgeWildCard)
        {
            return ItemForgeStatus.WILDCARD;
        }

        // Below 50, the building's max level gates items by loot meta level; for example, a max of
        // 30 with a meta level of 35 gives NOT_ENOUGH_FORGE_LEVEL. At 50 or above, only the item's
        // own maxForgeLevel is checked.
        int _maxForgeLevelLD = forgeWindow.forgeBuilding.GetForgeMaxLevel();

        if (_maxForgeLevelLD < 50)
        {
            if (_weaponPrefabInfo.equipmentInfo.lootMetalevel > _maxForgeLevelLD)
            {
                status = ItemForgeStatus.NOT_ENOUGH_FORGE_LEVEL;
            }
        }
        else if ((_item.GetForgeLevel(false)) >= _weaponPrefabInfo.equipmentInfo.maxForgeLevel)
        {
            status = ItemForgeStatus.ITEM_MAX_LEVEL;
        }

        return status;
    }
}

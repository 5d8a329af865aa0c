using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the secondary selected items to forge the primary item.
/// </summary>
public class GFFForgeSecondaryItemsWindow : GFFForgeItemBaseWindow
{
    /// <summary>
    /// Delegate for OnBackClicDelegate event.
    /// </summary>
    /// <param name="_forgedItems">The list of forged items.</param>
    public delegate void OnBackClicDelegate(List<EquipableItemData> _forgedItems);
    /// <summary>
    /// The event of clic in the back button and notify the list of items forged.
    /// </summary>
    public event OnBackClicDelegate OnClickBackInForgedWindow;
    /// <summary>
    /// The OnMaxWeaponLevelReached action.
    /// </summary>
    public static event Action OnMaxWeaponLevelReached;
    /// <summary>
    /// The main item to level up.
    /// </summary>
    public EquipableItemData mainItem;
    /// <summary>
    /// List of selectedItems in this window and notify gho items are forged.
    /// </summary>
    public List<EquipableItemData> selectedItems = new List<EquipableItemData>();
    /// <summary>
    /// List of selected slots, to avoid search in the grid if any item is forged.
    /// </summary>
    public List<GFFForgeSecondaryItem> selectedItemsForged = new List<GFFForgeSecondaryItem>();
    /// <summary>
    /// The info bar.
    /// </summary>
    public GFFForgeItemForgedWindowInfoBar bar;
    /// <summary>
    /// The forge building reference.
    /// </summary>
    private Forge forgeBuilding;

    /// <summary>
    /// Opens the window.
    /// </summary>
    /// <param name="_items">The itemList to show and forge.</param>
    /// <param name="_source">The source of the open forge window.</param>
    /// <param name="_fighters">The _fighters list.</param>
    /// <param name="_mainItem">The mainItem to level up.</param>
    public void Open(List<EquipableItemData> _items, GFFForgeWindow _source, List<CityFighter> _fighters, EquipableItemData _mainItem)
    {
        CleanGrid();
        // The main item is passed as the only other item, so CheckForgeStatus below can read it at
        // index 0.
        base.Open(_items, _source, _fighters, false, false, new EquipableItemData[] { _mainItem });

        // With no earlier selection the bar stays hidden; otherwise the earlier picks are marked
        // again on the new grid.
        if (this.selectedItemsForged.Count == 0)
        {
            this.bar.HideInfoBar();
        }
        else
        {
            SelectItemsPreviouslySelected(this.selectedItemsForged);
        }

        // Close removes this handler, so each Open must be paired with a Close or the handler runs
        // more than once.
        this.bar.nextButton.OnClickEvent += this.OnBackButtonClickedHandler;
        this.mainItem = _mainItem;
        this.forgeBuilding = _source.forgeBuilding;
    }

    /// <summary>
    /// Opens the window.
    /// </summary>
    /// <param name="_items">The itemList to show and forge.</param>
    /// <param name="_source">The source of the open forge window.</param>
    /// <param name="_fighters">The _fighters list.</param>
    /// <param name="_mainItem">The mainItem to level up.</param>
    /// <param name="_tutorialSecondary">The tutorial items added to the list.</param>
    public void Open(List<EquipableItemData> _items, GFFForgeWindow _source, List<CityFighter> _fighters, EquipableItemData _mainItem, EquipableItemData[] _tutorialSecondary)
    {
        CleanGrid();
        List<EquipableItemData> _tutList = new List<EquipableItemData>();
        _tutList.AddRange(_items);
        _tutList.AddRange(_tutorialSecondary);
        base.Open(_tutList, _source, _fighters, false, false, new EquipableItemData[] { _mainItem });

        if (this.selectedItemsForged.Count == 0)
        {
            this.bar.HideInfoBar();
        }

        this.bar.nextButton.OnClickEvent += this.OnBackButtonClickedHandler;
        this.mainItem = _mainItem;
        this.forgeBuilding = _source.forgeBuilding;
    }
    
    /// <summary>
    /// Closes the menu.
    /// </summary>
    /// <param name="_withAnimation">The withATimation.</param>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // Unsubscribe close.
        this.backButton.OnClickEvent -= OnBackButtonClickedHandler;
        this.closeAllButton.OnClickEvent -= OnCloseAllClickHadler;
        this.bar.nextButton.OnClickEvent -= OnBackButtonClickedHandler;
    }

    /// <summary>
    /// Event of item clic in grid.
    /// </summary>
    /// <param name="_item">The item slot clicked</param>
    /// <param name="_itemData">The itemData stored in slot.</param>
    public override void OnSelectedItemClick(GFFForgeItemBase _item, EquipableItemData _itemData)
    {
        GFFForgeSecondaryItem _forgeItem = _item.gameObject.GetComponent<GFFForgeSecondaryItem>();
        
        // At most four secondary items are kept; when four are chosen, a click can only unselect.
        if (selectedItems.Count < 4)
        {
            if (!selectedItems.Contains(_itemData))
            {
                selectedItems.Add(_itemData);

                // A new item that would go past the maximum level is taken back and a warning is
                // shown, unless it is the only one chosen, so a single item is always accepted.
                if (forgeBuilding.WillForgeAtMaxLevel(mainItem, selectedItems) && selectedItems.Count > 1)
                {
                    selectedItems.Remove(_itemData);
                    if (OnMaxWeaponLevelReached != null) OnMaxWeaponLevelReached();
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_MAX_LEVEL_WITH_SELECTED_WEAPONS"), false);
                }
                else
                {
                    selectedItemsForged.Add(_forgeItem);
                    _forgeItem.selected.SetActive(true);
                }
            }
            else
            {
                RemoveForgeItemFromList(_forgeItem, _itemData);
            }
        }
        else
        {
            if (selectedItems.Contains(_itemData))
            {
                RemoveForgeItemFromList(_forgeItem, _itemData);
            }
        }
        // The bar is refreshed after every click, then hidden again if the selection is now empty.
        bar.UpdateInfoBar(mainItem, selectedItems, forgeBuilding);
        if (selectedItems.Count == 0)
        {
            bar.HideInfoBar();
        }
    }

    /// <summary>
    /// Event of clic on back forged window button.
    /// </summary>
    /// <param name="_target">The ui target who launched the event.</param>
    protected override void OnBackButtonClickedHandler(GameObject _target)
    {
        base.OnBackButtonClickedHandler(_target);
        // The event has no null check, so a listener must be subscribed before the back button is
        // used.
        OnClickBackInForgedWindow(selectedItems);
    }

    /// <summary>
    /// Remove an item.
    /// </summary>
    /// <param name="_item">The item in slot view.</param>
    /// <param name="_itemData">The itemData stored in slot.</param>
    public void RemoveForgeItemFromList(GFFForgeSecondaryItem _item, EquipableItemData _itemData)
    {
        // The slot is removed, then one more entry with the same item data, which covers a slot
        // from an earlier grid that refers to the same item.
        selectedItemsForged.Remove(_item);
        for (int i = 0; i < selectedItemsForged.Count; i++)
        {
            if(selectedItemsForged[i].Item == _itemData)
            {
                selectedItemsForged.Remove(selectedItemsForged[i]);
                break;
            }
        }
        selectedItems.Remove(_itemData);
        _item.selected.SetActive(false);
    }

    /// <summary>
    /// Cleans the slots grid.
    /// </summary>
    public override void CleanGrid()
    {
        base.CleanGrid();
        // Only the item data list is cleared; selectedItemsForged survives so Open can mark the
        // earlier picks again.
        selectedItems.Clear();
    }

    /// <summary>
    /// Checks, and return the forge status of a equipableitem.
    /// </summary>
    /// <param name="_item">The item to look the status.</param>
    /// <param name="_otherItems">The items to look the status.</param>
    protected override ItemForgeStatus CheckForgeStatus(EquipableItemData _item, out EquipableItemPrefab _loadedPrefab, EquipableItemData[] _otherItems)
    {
        var result = base.CheckForgeStatus(_item, out _loadedPrefab, _otherItems);

        // The main item, at index 0, can never be used up on itself.
        if (_item == _otherItems[0])
        {
            result = ItemForgeStatus.DISCARD;
        }
        else if (_item.locked)
        {
            result = ItemForgeStatus.LOCKED;
        }
        return result;
    }

    /// <summary>
    /// Selects the items that was selected the last time openned the window.
    /// </summary>
    /// <param name="_selectedItems">The selecteditems.</param>
    public void SelectItemsPreviouslySelected(List<GFFForgeSecondaryItem> _selectedItems)
    {
        for (int i = 0; i < this.selectedItemsForged.Count; i++)
        {
            for (int j = 0; j < this.slots.Count; j++)
            {
                GFFForgeSecondaryItem _item = this.slots[j].GetComponent<GFFForgeSecondaryItem>();
                // Slots are matched by item id because the grid was rebuilt and the earlier slot
                // objects are not the ones shown now.
                if (_item.Item.id == this.selectedItemsForged[i].Item.id)
                {
                    this.selectedItems.Add(_item.Item);
                    _item.selected.SetActive(true);
                    break;
                }
            }
        }
    }
}

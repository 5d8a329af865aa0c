using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Forge window of the first selection, Select a Item to forge in main slot.
/// </summary>
public class GFFForgeMainItemWindow : GFFForgeItemBaseWindow
{
    /// <summary>
    /// Delegate for OnItemClicDelegate event.
    /// </summary>
    /// <param name="_itemData">The item selected.</param>
    public delegate void OnItemClicDelegate(EquipableItemData _itemData);
    /// <summary>
    /// The event of clic in a item on the item grid.
    /// </summary>
    public event OnItemClicDelegate OnClickMainItem;
    /// <summary>
    /// The item selected.
    /// </summary>
    private EquipableItemData selectedItemData;

    /// <summary>
    /// Opens the window.
    /// </summary>
    /// <param name="_items">The itemList to show.</param>
    /// <param name="_source">The source of the open.</param>
    /// <param name="_forgedItemsSelected">The _forgedItemsSelected array.</param>
    /// <param name="_fighters">The _fighters list.</param>
    public void Open(List<EquipableItemData> _items, GFFForgeWindow _source, EquipableItemData[] _forgedItemsSelected, List<CityFighter> _fighters)
    {
        CleanGrid();
        base.Open(_items, _source, _fighters, true, true, _forgedItemsSelected);
    }

    /// <summary>
    /// Opens the window.
    /// </summary>
    /// <param name="_items">The itemList to show.</param>
    /// <param name="_source">The source of the open.</param>
    /// <param name="_forgedItemsSelected">The _forgedItemsSelected array.</param>
    /// <param name="_fighters">The _fighters list.</param>
    /// <param name="_tutorialItem">The tutorial item to insert in the grid.</param>
    public void Open(List<EquipableItemData> _items, GFFForgeWindow _source, EquipableItemData[] _forgedItemsSelected, List<CityFighter> _fighters, EquipableItemData _tutorialItem)
    {
        // The tutorial item joins the regular items the base open puts into the grid.
        CleanGrid();
        _items.Insert(0, _tutorialItem);
        base.Open(_items, _source, _fighters, true, true, _forgedItemsSelected);
    }

    /// <summary>
    /// Event of item clic in grid.
    /// </summary>
    /// <param name="_item">The item slot clicked</param>
    /// <param name="_itemData">The itemData stored in slot.</param>
    public override void OnSelectedItemClick(GFFForgeItemBase _item, EquipableItemData _itemData)
    {
        this.selectedItemData = _itemData;
        // Selection notifies listeners and then closes the window; the event has no null check, so
        // a listener must be subscribed before any click.
        OnClickMainItem(selectedItemData);
        this.Close();
    }

    /// <summary>
    /// Cleans the slots grid.
    /// </summary>
    public override void CleanGrid()
    {
        base.CleanGrid();
        // The remembered selection is cleared along with the grid so a reopened window starts with
        // nothing chosen.
        this.selectedItemData = null;
    }

    /// <summary>
    /// Closes the menu.
    /// </summary>
    /// <param name="_withAnimation">The withATimation.</param>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // Unsubscribe close.
        this.closeAllButton.OnClickEvent -= OnCloseAllClickHadler;
    }

    /// <summary>
    /// Checks, and return the forge status of a equipableitem.
    /// </summary>
    /// <param name="_item">The item to look the status.</param>
    /// <param name="_otherItems">The items to look the status.</param>
    protected override ItemForgeStatus CheckForgeStatus(EquipableItemData _item, out EquipableItemPrefab _loadedPrefab, EquipableItemData[] _otherItems)
    {
        EquipableItemPrefab itemInfo = null;
        var result = base.CheckForgeStatus(_item, out _loadedPrefab, _otherItems);
        
        // With no prefab loaded there is nothing to check by type, so the base result is returned
        // as it is.
        if (_loadedPrefab == null)
        {
            return result;
        }
        else
        {
            itemInfo = _loadedPrefab;
        }

        // Scrap and forge wildcards can never be the main item, whatever the base status was.
        if (itemInfo.equipmentInfo.type == EquipableType.SCRAP || itemInfo.equipmentInfo.type == EquipableType.FORGEWILDCARD)
        {
            result = ItemForgeStatus.DISCARD;
        }
        else
        {
            // An item already in the given selected list is discarded, or shown as locked if it is
            // locked.
            for (int i = 0; i < _otherItems.Length; i++)
            {
                if (_item == _otherItems[i])
                {
                    if (_item.locked)
                        result = ItemForgeStatus.LOCKED;
                    else
                        result = ItemForgeStatus.DISCARD;
                }
            }
        }
        return result;
    }
}

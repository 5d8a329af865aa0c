/*
 * A filled armory slot. Initialize binds an item, wires its button to sell or recover depending on
 * the view, and shows the sell price; locked items, spectators and forge wildcards get no button.
 * Selling removes the item from game data, lets the window replace the slot, then adds the gold.
 * Recovering charges the same amount of gold first and stops if that fails. Reset removes both
 * handlers, while each Initialize adds one without removing any.
 */
using UnityEngine;
using UnityEngine.UI;


public class GFFSlotArmory : GFFItemSlotBase
{
	public Text price;
	public RebornButton sell;
	private GFFArmoryWindow armoryWindow;
	public Image locked;


	public void Initialize(EquipableItemData _item, GFFArmoryWindow _armoryWindow, bool isRecover)
	{
		base.Initialize(_item);

		// When no prefab info is set by the base initialization, nothing else is set up here,
		// including the window reference and the button handler.
		if (itemInfoPrefab == null)
		{

			return;
		}

		armoryWindow = _armoryWindow;

		if (!_item.locked)
		{
			locked.gameObject.SetActive(false);

            if (isRecover)
            {
                sell.OnClickEvent += HandleOnClickRecover;
            }
            else
            {
                sell.OnClickEvent += HandleOnClickSell;
            }            
            
			sell.gameObject.SetActive(true);
			price.text = EquipableItem.GetItemSellValue(_item, itemInfoPrefab).ToString();
		}
		else
		{
			locked.gameObject.SetActive(true);
			sell.gameObject.SetActive(false);
		}

		// Spectators and forge wildcards never get a sell or recover button, whatever the lock
		// state.
		if (GameFSM.Instance.isSpectator)
		{
			sell.gameObject.SetActive(false);
		}

		if (itemInfoPrefab.equipmentInfo.isForgeWildCard)
		{
			sell.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Removes the icon visibility callbacks when the slot is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		icon.onShow -= ShowIcon;
		icon.onHide -= RemoveCoroutine;
	}

    public override void Reset()
    {
        base.Reset();

        sell.OnClickEvent -= HandleOnClickRecover;
        sell.OnClickEvent -= HandleOnClickSell;
    }



    public void HandleOnClickSell(GameObject _source)
    {
        int _sellValue = EquipableItem.GetItemSellValue(Item, itemInfoPrefab);

        // The item leaves game data before the window handler runs, so the window's capacity check
        // already leaves it out.
        GameFSM.gameData.RemoveArmoryItem(Item.id);

        armoryWindow.OnClickSell(this);

        GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, _sellValue, null, false, true, true);
        EventTracker.Instance.AddResource(ResourceTypes.GOLD, _sellValue, EventTracker.ResourcesEventsTypes.Sell, "Weapon");
        EventTracker.Instance.ItemActioned("Item Sold", itemInfoPrefab.equipmentInfo.itemName, itemInfoPrefab.equipmentInfo.type.ToString());
    }

    public void HandleOnClickRecover(GameObject _source)
    {
        int _sellValue = EquipableItem.GetItemSellValue(Item, itemInfoPrefab);

        // Recovering costs the item's sell value in gold; a negative quantity from TrySubstract
        // means the charge failed, and nothing changes.
        if (GFFResourcesManager.Instance.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, _sellValue), null).quantity < 0)
        {
            return;
        }

        GameFSM.gameData.RecoverArmoryItem(Item.id);

        armoryWindow.OnClickRecover(this);

    }
}

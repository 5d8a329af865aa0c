using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Endless scroll of an offer's fixed items. Its rows ask it for the item at their index and for
/// a snapshot of the item's model.
/// </summary>
public class GameOfferItemsScroll : MonoBehaviour
{
	public UIScrollRect scroller;
	public FeaturedSpecialItemInfo itemTemplate;

	private List<EquipableItemData> items = new List<EquipableItemData>();

	public void Initialize(ChestReward.ChestRewardInfo _content)
	{
		items.Clear();
		foreach (ChestReward.ItemOrLootTable fixedItem in _content.fixedItems)
		{
			items.Add(new EquipableItemData(fixedItem.itemOrPath));
		}

		gameObject.SetActive(true);

		// Rows are cloned from the template, so they get the manager from it.
		if (itemTemplate != null)
		{
			itemTemplate.SetManager(this);
		}

		scroller.SetNumberOfItems(items.Count);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The item shown at a scroll index, or null outside the list.
	/// </summary>
	public EquipableItemData GetItemDataByIndex(int _index)
	{
		if (_index < 0 || _index >= items.Count)
			return null;

		return items[_index];
	}

	/// <summary>
	/// Renders the item's model into the thumbnail, sized to the thumbnail on screen.
	/// </summary>
	public void TakeSnaptshot(EquipableItemData _item, Thumbnail _thumbnail)
	{
		if (_item == null || _thumbnail == null)
			return;

		GFFEquipableItemManager.Instance.CreateItemAsync(_item, (EquipableItem obj) =>
		{
			if (null != obj)
			{
				// The HUD camera is created on first need because pixel-size conversion requires
				// it.
				if (ThumbnailManager.Instance.hudCamera == null)
					ThumbnailManager.Instance.Initialize();

				Vector2 realSize = ObjectRenderer.GetRectTransformSizeInPixels(ThumbnailManager.Instance.hudCamera, _thumbnail.GetComponent<RectTransform>());
				_thumbnail.TakeSnapshot(_item.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, realSize);
			}
		});
	}
}

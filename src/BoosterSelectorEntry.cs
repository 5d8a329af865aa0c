/*
 * One row in the booster selector list. Initialize builds the item's data from its prefab path and
 * looks up the item prefab. It hides the row when that prefab is missing, or when the item's
 * booster flag differs from the window's mode and all consumables aren't being shown. Otherwise it
 * fills in the rarity colour, name and description and starts an asynchronous icon load. Clicking
 * the row's button flips its added state and reports it to the owning window, which keeps the
 * chosen list. ShowIcon and OnDestroy each cancel any running icon load first, so a row runs at
 * most one load at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterSelectorEntry : MonoBehaviour
{
	public RebornButton addConsumable;

	public Thumbnail icon;

	public Image bg;

	public Text description;

	public Text name;

	public GameObject added;

	private BoosterSelectorWindow window;

	private ConsumableItemData consumable;

	private bool isAdded;

	private SmartCoroutine itemCoroutine;

	/// <summary>
	/// With _allConsumables true, both boosters and non-boosters stay visible. The click handler is
	/// hooked only after both hide checks pass.
	/// </summary>
	public void Initialize(ConsumableItemPrefab _item, bool _openeedAsBooster, BoosterSelectorWindow _window, bool _allConsumables = false)
	{
		window = _window;
		consumable = new ConsumableItemData(_item.infoPrefabPath);
		ConsumableItemPrefab itemPrefabObjectData = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(consumable.objPath);
		if (itemPrefabObjectData == null)
		{
			base.gameObject.SetActive(false);
			return;
		}
		ConsumableItemDefinition consumableItemDefinition = itemPrefabObjectData.GetConsumableItemDefinition();
		// The prefab is checked for null above before its definition is used here.
		bool isBooster = consumableItemDefinition.IsBooster();
		if (isBooster != _openeedAsBooster && !_allConsumables)
		{
			base.gameObject.SetActive(false);
			return;
		}
		addConsumable.OnClickEvent += AddConsumable_OnClickEvent;
		if (itemPrefabObjectData == null)
		{
			base.gameObject.SetActive(false);
			return;
		}
		ShowIcon();
		Color colorForRarity = GFFConsumableItemManager.Instance.GetColorForRarity(itemPrefabObjectData.GetConsumableItemDefinition().rarity);
		bg.color = colorForRarity;
		// The shown name is the last segment of the object path; for example,
		// "Items/Boosters/Speed" gives "Speed".
		string[] pathParts = consumable.objPath.Split('/');
		name.text = pathParts[pathParts.Length - 1];
		description.text = consumableItemDefinition.GetLocalizedDescription();
		RebornLocalizationExt.ArabicFix(description);
	}

	public void ShowIcon()
	{
		RemoveCoroutine();
		// The callback snapshots the spawned item into the thumbnail and then destroys the
		// temporary object. 2D items pass their sprite's texture, while other items are rendered
		// under a key made of the object path plus "_Inventory".
		itemCoroutine = GFFConsumableItemManager.Instance.CreateItemAsync(consumable, delegate(ConsumableItem obj)
		{
			if (!(obj == null))
			{
				if (obj.itemPrefab.GetConsumableItemDefinition().is2D)
				{
					icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, 1f);
					Object.Destroy(obj.gameObject);
				}
				else
				{
					icon.TakeSnapshot(consumable.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, default(Vector2), false, null);
					Object.Destroy(obj.gameObject);
				}
			}
		}, true, string.Empty);
	}

	public void RemoveCoroutine()
	{
		if (itemCoroutine != null)
		{
			itemCoroutine.Kill();
		}
		itemCoroutine = null;
	}

	/// <summary>
	/// Each click toggles the state. The window adds the item when it gets true and removes it when
	/// it gets false, so it has to receive every toggle in order.
	/// </summary>
	private void AddConsumable_OnClickEvent(GameObject _source)
	{
		if (isAdded)
		{
			isAdded = false;
		}
		else
		{
			isAdded = true;
		}
		added.SetActive(isAdded);
		window.OnClickOnItem(isAdded, consumable);
	}

	/// <summary>
	/// Unhooking here stops the button's event from keeping a handler for this destroyed entry.
	/// </summary>
	public void OnDestroy()
	{
		RemoveCoroutine();
		addConsumable.OnClickEvent -= AddConsumable_OnClickEvent;
	}
}

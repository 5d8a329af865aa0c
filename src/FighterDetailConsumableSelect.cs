/*
 * Shows one inventory consumable as a tappable slot for a given fighter, and uses it on tap.
 * Initialize must run first. It resolves the item's prefab once, fills the value text, colour and
 * type icon, and copies type, loot meta level and rarity into the sort keys the overlay reads. A
 * tap uses the item only when the prefab returns no error code; otherwise it shows the localized
 * error. While enabled, the slot listens for any consumable being used and greys itself out when a
 * same-type item can no longer be used by its fighter.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterDetailConsumableSelect : GFFConsumableSlotBase
{
	public delegate void OnItemInfo(ConsumableItemData _item);
	public static event OnItemInfo onItemInfo;

	/// <summary>
	/// Sort keys filled by Initialize from the item definition. The overlay compares them in this
	/// order: Type, then LootMetaLevel, then Rarity.
	/// </summary>
	public int Type { get; private set; }
	public int LootMetaLevel { get; private set; }
	public int Rarity { get; private set; }

	public RebornButton btn;
	public Image consumableTypeSprite;
	private ConsumableItemPrefab itemPrefab;
	private SlotType slot;
	private bool isEquipable;
	private CityFighter fighter;

	void OnEnable()
	{
		infoButton.OnClickEvent += HandleInfoButtonClicked;
		ConsumableItemPrefab.OnConsumableUsed += ConsumableItemPrefab_OnConsumableUsed;
	}

	void OnDisable()
	{
		infoButton.OnClickEvent -= HandleInfoButtonClicked;
		ConsumableItemPrefab.OnConsumableUsed -= ConsumableItemPrefab_OnConsumableUsed;
	}

	public void Initialize(ConsumableItemData _item, CityFighter _fighter, FighterStats _fighterStats, FighterData _fighterData, bool _isEquipable)
	{
		base.Initialize (_item);
		Item = _item;
		fighter = _fighter;
		isEquipable = _isEquipable;
		itemPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
		ConsumableItemDefinition itemDef = itemPrefab.GetConsumableItemDefinition();
		Color color = itemDef.valueColor;
		value.text = itemDef.GetFormattedValue();
		value.color =  color;
		consumableTypeSprite.overrideSprite = GetConsumableTypeSprite ();
		Type = (int)itemDef.type;
		LootMetaLevel = itemDef.lootMetalevel;
		this.Rarity =  (int)itemDef.rarity;
		btn.OnClickEvent += OnTouch;

		if (!isEquipable) {
			// Unusable consumables stay in the list but are greyed, with no text.
			DisableConsumable (string.Empty, Color.gray);
		}
	}

	public void Close()
	{
		icon.Remove(false);
	}

	private void OnTouch(GameObject _source)
	{
		// A null or empty error code means usable. Any other value is a localization key for the
		// error message.
		string errorCode = itemPrefab.CanBeUsed (fighter);
		if (string.IsNullOrEmpty (errorCode)) {
			gameObject.SetActive (false);
			fighter.Data.UseConsumable (fighter, itemPrefab, Item);
		} else {
			ErrorMessageManager.Instance.ShowError (RebornLocalization.Get(errorCode), true);
		}
	}

	public override void HandleInfoButtonClicked (GameObject _source)
	{
		if (onItemInfo != null) onItemInfo (Item);
	}

	void ConsumableItemPrefab_OnConsumableUsed (ConsumableType _consumableType, CityFighter _fighter)
	{
		// Only consumables of the same type affect this slot. The check runs against this slot's
		// own fighter, not the fighter passed with the event, and nothing here enables the slot
		// again.
		if (_consumableType == itemPrefab.GetConsumableItemDefinition().type) {

			string errorCode = itemPrefab.CanBeUsed (fighter);
			isEquipable  = string.IsNullOrEmpty (errorCode);

			if (!isEquipable) {
				DisableConsumable (string.Empty, Color.gray);
			}
		}
	}

	protected Sprite GetConsumableTypeSprite(){
		return itemInfoPrefab.consumableIcon;
	}

}

/*
 * Shows one armory item as a selectable row for a fighter's equipment slot and toggles its
 * equipped state on tap. Initialize wires the row to OnTouch, or to an error handler when the item
 * is neither equipable nor equipped, and computes the power arrow. Every selectable row subscribes
 * to the static onSelectItem event. A tap on one row therefore broadcasts the chosen item, or null
 * on unequip, and the subscribed rows update their equipped mark and arrow. Close removes that
 * subscription and is called before a row is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterDetailItemSelect : GFFItemSlotBase
{
	public delegate void OnItemInfo(EquipableItemData _item);
	public static event OnItemInfo onItemInfo;
	public delegate void OnSelectItem(EquipableItemData _item, SlotType _slot);
	public static event OnSelectItem onSelectItem;

    public Image arrowImg;
	public GameObject arrowParent;
	public RebornButton btn;
	public GameObject equippedText;
	public Image classImg;

	/// <summary>
	/// The equipped state is stored as the visibility of equippedText, so there is no separate
	/// field to keep in sync.
	/// </summary>
	public bool isEquipped 
	{
		get { return equippedText.activeSelf; }
		set {
			if(isEquipped != value)
			{
				equippedText.SetActive(value);
			}
		}
	}

	private bool isEquipable;
	private FighterData fighterData;
	private FighterStats fighterStats;
	private EquipableItemDefinition itemPrefab;
	private SlotType slot;
	public int PowerDiff { get; private set; }

	public void Initialize (EquipableItemData _item, SlotType _slot, EquipableItemDefinition _previousItem, int _previousItemLvl, FighterStats _fighterStats, bool _isEquipable, float _prevPower, bool _isEquipped, FighterData _fighterData)
	{
		base.Initialize (_item);
		this.isEquipped = _isEquipped;
		slot = _slot;
		isEquipable = _isEquipable;
		this.Item = _item;
		fighterData = _fighterData;
		fighterStats = _fighterStats;
		
		// Rows the fighter cannot equip stay clickable only to show a rank error, and they do not
		// receive selection broadcasts.
		if (!isEquipable && !isEquipped) {
			btn.OnClickEvent += OnTouchDisabled;
		} else {
			btn.OnClickEvent += OnTouch;
			onSelectItem += OnEquippItemHandler;
		}

		if (itemInfoPrefab.equipmentInfo.HasMoreThanOneStat()) {
			isEspecial.gameObject.SetActive (true);
		} else {
			isEspecial.gameObject.SetActive (false);
		}

		RefreshArrow ();

		if (!isEquipable && !isEquipped) {
			arrowParent.SetActive (false);
			DisableWeapon ("FIGHTER_WEAPON_RANK_INFO", Color.red);
		}
	}

	public void Close()
	{
		icon.Remove(false);
		onSelectItem -= OnEquippItemHandler;
	}

	private void OnEquippItemHandler(EquipableItemData _otherItem, SlotType _slot) {
		// A null item, meaning unequip, leaves this row's mark unchanged. A non-null item marks
		// only the row with the same id.
		if (_otherItem != null) {
			isEquipped = _otherItem.id == Item.id;
		}
		RefreshArrow ();
	}

	private void RefreshArrow()
	{
		// The sign of the difference chooses the arrow. Positive shows a green arrow with no
		// rotation, negative a red arrow rotated 180 degrees, and zero hides it. The overlay also
		// sorts rows by this value.
		PowerDiff = FighterManager.Instance.IsFighterBetterEquipped(fighterData, fighterStats, itemInfoPrefab.equipmentInfo, Item);
		if (PowerDiff > 0) {
			arrowImg.gameObject.SetActive (true);
			arrowImg.color = Color.green;
			arrowImg.transform.localEulerAngles = Vector3.zero;
		} else if (PowerDiff < 0) {
			arrowImg.gameObject.SetActive (true);
			arrowImg.color = Color.red;
			arrowImg.transform.localEulerAngles = new Vector3(0, 0, 180);
		}
		else if (PowerDiff == 0) {
			arrowImg.gameObject.SetActive (false);
		}
	}

	private void OnTouch (GameObject _source)
	{
		// The toggle happens before the broadcast, so a subscribed row also receives its own
		// event.
		isEquipped = !isEquipped;
		if (onSelectItem != null) { 
			if(isEquipped){
				onSelectItem(Item, slot);
			}
			else{
				onSelectItem(null, slot);
			}
		}
		EquipableItemPrefab itemPref = null;
		itemPref = GFFEquipableItemManager.Instance.GetItemPrefabObjectData (Item.objPath);
		// Equipability is checked again after every tap. If the check fails, the row is converted
		// to the disabled form: the click handlers are swapped and the row stops listening to
		// broadcasts.
		isEquipable = ( itemPref != null && fighterData.CanEquip(itemPref));
		if(!isEquipable)
		{
			arrowParent.SetActive(false);
			DisableWeapon("FIGHTER_WEAPON_RANK_INFO", Color.red);
			btn.OnClickEvent += OnTouchDisabled;
			btn.OnClickEvent -= OnTouch;
			onSelectItem -= OnEquippItemHandler;
		}
	}
	
	private void OnTouchDisabled (GameObject _source)
	{
		ErrorMessageManager.Instance.ShowError (RebornLocalization.Get("FIGHTER_WEAPON_ERROR_RANK"), false);
	}

	public override void HandleInfoButtonClicked (GameObject _source)
	{
		if (onItemInfo != null)	onItemInfo (Item);
	}
	
}

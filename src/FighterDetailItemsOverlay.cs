/*
 * Lists the armory items that fit one equipment slot of a fighter, in a scrollable overlay.
 * Calling Open again for the slot already shown closes the overlay. Calling it for another slot
 * replaces the rows, and onOpenClose reports the old slot closed before the new one opens.
 * AddItems filters the armory by fighter type and slot, adds the currently equipped item and
 * splits the list by CanEquip. It builds rows from a template, sorts the usable rows by power
 * difference and appends the rest. Slot and fighter type are stored before AddItems because
 * FilterItems reads them as fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterDetailItemsOverlay : MonoBehaviour
{
	public delegate void OnOpenCloseEvent(bool _isOpened, SlotType _slot);
	public static OnOpenCloseEvent onOpenClose;
	public delegate void EquipableTypeHandler(EquipableType _type);
	public static event EquipableTypeHandler OnWeaponsViewed;

	public FighterDetailItemSelect defaultItem;
    public RebornButton closeBtn;
    public Text itemTypeTxt;
	public ScrollFitter scrollFitter;
	public int thumbnailsToShowOnOpen;
	public Transform scrollRect;

	private SlotType slot;
	private FighterTypes fighterType;
    private RectTransform tr;
	public List<FighterDetailItemSelect> itemsList = new List<FighterDetailItemSelect>();
	/// <summary>
	/// Number of rows given a thumbnail during the current opening; Open resets it to zero.
	/// </summary>
	private int cont;

	void OnEnable()
	{
		closeBtn.OnClickEvent += OnCloseTouch;
	}

	void OnDisable()
	{
		closeBtn.OnClickEvent -= OnCloseTouch;
	}

	public void Open(FighterTypes _fighterType, SlotType _slot, EquipableItemData _previousItem, FighterStats _fighterStats, FighterData _fighterData, float _currentPower)
	{
		Initialize();
		cont = 0;
		scrollRect.localPosition = new Vector3 (0, 0, 0);
		// If the overlay is already open, the same slot closes it and returns, while a different
		// slot discards the old rows and then refills.
		if (gameObject.activeSelf) {
			if (slot == _slot) {
				Close(true);
				return;
			} else {
				RemoveItems();
				if (onOpenClose != null) onOpenClose(false, slot);
			}
		} else {
			gameObject.SetActive(true);
		}
		
		// These fields must be set before AddItems, because FilterItems runs as the armory
		// predicate and reads them.
		fighterType = _fighterType;
		this.slot = _slot;
		if (onOpenClose != null) onOpenClose(true, slot);   
		itemTypeTxt.text = RebornLocalization.Get("SELECT_ITEM");
		RebornLocalizationExt.ArabicFix(itemTypeTxt);
		AddItems(_slot, _previousItem , _fighterStats, _fighterData, _currentPower);
	}


	public void Close(bool _animate)
	{
		if (!gameObject.activeSelf)
			return;
		RemoveItems();
		Initialize();
		gameObject.SetActive(false);
		if (onOpenClose != null) onOpenClose(false, slot);
	}

	private void Initialize()
	{
		if (tr != null)
			return;
		tr = this.transform as RectTransform;
	}

	private void AddItems (SlotType _slot, EquipableItemData _previousItem, FighterStats _fighterStats, FighterData _fighterData, float _currentPower)
	{
		EquipableItemDefinition _previousItemPrefab = null;
		int _previousItemLvl = 0;
		string _previousItemId = string.Empty;
		List<EquipableItemData> currentData = GameFSM.gameData.armory.FilterItems (FilterItems, true);
		// The equipped item is added after filtering, so it is listed even if the filter rejects
		// it. Its id later keeps it in the usable group and marks its row as equipped.
		if(_previousItem != null)
		{			
			EquipableItemPrefab itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData (_previousItem.objPath);
			_previousItemPrefab =  itemPrefab.equipmentInfo;
			_previousItemLvl = _previousItem.GetForgeLevel(false);
			_previousItemId = _previousItem.id;
			currentData.Add (_previousItem);
		}

		// With no filtered items and no equipped item, the overlay shows an error and closes
		// itself straight after opening.
		if (currentData.Count == 0) {
			ErrorMessageManager.Instance.ShowError (RebornLocalization.Get("NO_COMPATIBLE_ITEMS_ERROR"), true);
			Close(false);
			return;
		}
		
		EquipableItemPrefab firstItem = GFFEquipableItemManager.Instance.GetItemPrefabObjectData (currentData[0].objPath);

		// The handler is copied to a local before the null check. Its argument is the type of the
		// first filtered item, or of the equipped item when the filter found nothing.
		EquipableTypeHandler handler = OnWeaponsViewed;
		if (handler != null) handler (firstItem.equipmentInfo.type);

		List<EquipableItemData> equippables = new List<EquipableItemData> ();
		List<EquipableItemData> nonEquippables = new List<EquipableItemData> ();

		foreach (EquipableItemData itemData in currentData) {
			EquipableItemPrefab itemPrefab = null;
			itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(itemData.objPath);
			// The equipped item counts as usable even when CanEquip rejects it.
			if(_fighterData.CanEquip(itemPrefab) || _previousItemId == itemData.id){
				equippables.Add (itemData);
			}
			else{
				nonEquippables.Add (itemData);
			}
		}

		defaultItem.gameObject.SetActive (true);

		foreach (EquipableItemData itemData in equippables) {
			InsertItem(itemData, _slot, _previousItemPrefab, _previousItemLvl, _fighterStats, true, _previousItemId, _currentPower, _fighterData);
		}

		// Sorts descending by PowerDiff, so rows at +5, 0 and -2 end up in that order. Unusable
		// rows are inserted after the sort and follow in armory order.
		itemsList.Sort (delegate(FighterDetailItemSelect x, FighterDetailItemSelect y) {
			return (y.PowerDiff - x.PowerDiff);
		});

		foreach (EquipableItemData itemData in nonEquippables) {
			InsertItem(itemData, _slot, _previousItemPrefab, _previousItemLvl, _fighterStats, false, _previousItemId, _currentPower, _fighterData);
		}

		defaultItem.gameObject.SetActive (false);
		
		for (int i = 0; i < itemsList.Count; i++) {
			FighterDetailItemSelect item = itemsList[i];
			item.transform.SetParent (scrollRect, false);
		}
		
		// The bounds are refreshed only after every row has been parented into the scroll content.
		scrollFitter.UpdateBounds ();
	}

	private void RemoveItems ()
	{
		foreach (FighterDetailItemSelect item in itemsList)
		{
			item.Close ();
			Destroy (item.gameObject);
		}
		itemsList = new List<FighterDetailItemSelect> ();
	}


	private bool FilterItems (EquipableItemData _itemData)
	{
		bool _validItem = false;
		EquipableItemPrefab _itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData (_itemData.objPath);
		EquipableType _slotType = EquipableType.NONE;
		// Items meant for another fighter type are rejected outright, and FighterTypes.ALL fits
		// every type.
		if (_itemPrefab.equipmentInfo.canBeUsedBy == fighterType || _itemPrefab.equipmentInfo.canBeUsedBy == FighterTypes.ALL) {
			switch (slot) {
			case SlotType.Head: 
				_slotType = EquipableType.HELMET;
				break;
			case SlotType.LeftWeapon:
			case SlotType.RightWeapon: 
				// Both weapon slots share this mapping, except for sword and shield, where the
				// left slot takes a SHIELD and the right slot a ONEHAND.
				switch (fighterType) {
				case FighterTypes.DUAL_WEAPON: 
						_slotType = EquipableType.DUAL;
						break;
				case FighterTypes.SPEAR: 
						_slotType = EquipableType.SPEAR;
						break;
				case FighterTypes.SWORD_SHIELD: 
						_slotType = (slot == SlotType.LeftWeapon) ? EquipableType.SHIELD : EquipableType.ONEHAND;
						break;
				case FighterTypes.TWO_HANDED: 
						_slotType = EquipableType.TWOHANDS;
						break;
				}
				break;
			case SlotType.Utility1: 
				_slotType = EquipableType.UTIL1;
				break;
			case SlotType.Utility2: 
				_slotType = EquipableType.UTIL2;
				break;
			}
			// A slot or fighter type with no mapping keeps NONE, so it matches only items whose
			// type is NONE.
			_validItem = (_itemPrefab.equipmentInfo.type == _slotType);
		}
		return _validItem;
	}
	
	public void InsertItem (EquipableItemData _item, SlotType _slot, EquipableItemDefinition _prevItemDefinition, int _prevItemLvl, FighterStats _fighterStats, bool _canEquip, string _prevItemId, float _currentPower, FighterData _fighterData)
	{
		FighterDetailItemSelect itemObj = GameObject.Instantiate (defaultItem);

		itemObj.name = _item.objPath;
		itemObj.Initialize (_item, _slot, _prevItemDefinition, _prevItemLvl, _fighterStats, _canEquip, _currentPower, _prevItemId == _item.id, _fighterData);
		itemObj.icon.enabled = false;
		itemObj.icon.enabled = true;
		// Only the first thumbnailsToShowOnOpen rows, in insertion order, call ShowIcon, and
		// usable rows are inserted first.
		if (this.cont < this.thumbnailsToShowOnOpen) {
			this.cont++;
			if(itemObj.icon.enabled) itemObj.ShowIcon();
		}
		itemsList.Add (itemObj);
	}

	void OnCloseTouch (GameObject _source)
	{
		Close(true);
	}

}

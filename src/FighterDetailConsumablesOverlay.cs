/*
 * Lists the player's consumables for one fighter in a scrollable overlay. Open activates the
 * panel, can clear rows left from a previous fighter, and calls AddItems. On the opening call
 * AddItems refuses and closes when the inventory is empty or holds only boosters. Boosters are
 * skipped and the rest are split by whether the fighter can use them. Usable rows are cloned from
 * a template and sorted, unusable rows are appended, and every row is reparented under the scroll
 * content. Close destroys the rows, hides the panel and raises the static onOpenClose callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FighterDetailConsumablesOverlay : MonoBehaviour
{
	public delegate void OnOpenCloseEvent();
	public static OnOpenCloseEvent onOpenClose;

	public FighterDetailConsumableSelect defaultItem;
    public RebornButton closeBtn;
    public ScrollFitter scrollFitter;
    public int thumbnailsToShowOnOpen;
    public Transform scrollRect;
    public Text itemTypeTxt;

    private RectTransform tr;
	public List<FighterDetailConsumableSelect> itemsList = new List<FighterDetailConsumableSelect>();
	/// <summary>
	/// Counts rows that have received a thumbnail, capped by thumbnailsToShowOnOpen in InsertItem.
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

	
	void OnCloseTouch (GameObject _source)
	{
		Close();
	}

	public bool Open (CityFighter _fighter, bool changingFighter = false)
	{
		gameObject.SetActive (true);
		// Without this flag, rows already in itemsList are kept and the new rows are added
		// alongside them.
		if (changingFighter) {
			RemoveItems ();
		}
		Initialize ();
		scrollRect.localPosition = new Vector3 (0,0,0);
		itemTypeTxt.text = RebornLocalization.Get ("SELECT_ITEM");
		RebornLocalizationExt.ArabicFix (itemTypeTxt);
        
		// Returns false when AddItems has closed the overlay for lack of usable consumables.
		return AddItems (_fighter, _fighter.GladiatorStats, _fighter.Data, true);

	}

	public bool AddItems (CityFighter _fighter, FighterStats _fighterStats, FighterData _fighterData, bool init = false)
	{
		List<ConsumableItemData> allItems = GameFSM.gameData.inventoryConsumable.GetAllItems(true);

		// The error applies only when init is true. It fires when the inventory is empty, or when
		// it is non-empty but CheckBoostersInAllItemsList finds that every item is a booster.
		if ((allItems.Count == 0 && init != false) || (allItems.Count > 0 && init !=false && CheckBoostersInAllItemsList(allItems)) ) {
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NO_CONSUMABLES_ERROR"), true);
			Close();
			return false;
		}

		List<ConsumableItemData> equippables = new List<ConsumableItemData>();
		List<ConsumableItemData> nonEquippables = new List<ConsumableItemData>();

		foreach (ConsumableItemData data in allItems) {

			ConsumableItemPrefab itemPrefab = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableItemPrefab>(data.objPath);

			if(itemPrefab.GetConsumableItemDefinition().type == ConsumableType.BOOSTER) continue;
			string errorCode = itemPrefab.CanBeUsed (_fighter);

			if (string.IsNullOrEmpty (errorCode)) {
				equippables.Add (data);
			} else {
				nonEquippables.Add (data);
			}
		}

		// The template is activated so clones made from it start active, and it is hidden again
		// once insertion is done.
		defaultItem.gameObject.SetActive (true);

		foreach (ConsumableItemData data in equippables) {
			InsertItem (data, _fighter, _fighterStats, _fighterData, true);
		}

		// Sorts ascending by Type, then LootMetaLevel, then Rarity. For example, two Type 1 items
		// at level 2 with rarities 3 and 1 put rarity 1 first. Unusable rows are inserted after
		// this sort, so they follow the sorted rows in inventory order.
		itemsList.Sort (delegate(FighterDetailConsumableSelect x, FighterDetailConsumableSelect y) {
			if(x.Type == y.Type){
				if(x.LootMetaLevel.Equals(y.LootMetaLevel)){
					return x.Rarity - y.Rarity;
				}
				else{
					return x.LootMetaLevel - y.LootMetaLevel;
				}
			}
			else{
				return x.Type - y.Type;
			}
		});

		foreach (ConsumableItemData data in nonEquippables) {
			InsertItem (data, _fighter, _fighterStats, _fighterData, false);
		}

		defaultItem.gameObject.SetActive (false);

		// Passing false for worldPositionStays keeps each row's local layout values under the
		// scroll content.
		for (int i = 0; i < itemsList.Count; i++) {
			FighterDetailConsumableSelect item = itemsList [i];
			item.transform.SetParent (scrollRect, false);
		}

		return true;
	}

	private void Initialize () 
	{
		if (tr != null)
			return;
		tr = this.transform as RectTransform;
	}

	public void Close ()
	{
		// Closing an inactive overlay does nothing, so onOpenClose is not raised for an overlay
		// that is already hidden.
		if (!gameObject.activeSelf)
			return;
        
		RemoveItems();
		Initialize();
		gameObject.SetActive(false);
		if (onOpenClose != null) onOpenClose();
	}
    
    
	private void InsertItem(ConsumableItemData _item, CityFighter _fighter, FighterStats _fighterStats, FighterData _fighterData, bool isEquipable)
    {
        FighterDetailConsumableSelect itemObj = GameObject.Instantiate(defaultItem);

        itemObj.name = _item.objPath;
        itemObj.Initialize(_item, _fighter, _fighterStats, _fighterData, isEquipable);
        itemObj.icon.enabled = false;
        itemObj.icon.enabled = true;
        // Only the first thumbnailsToShowOnOpen rows, in insertion order, call ShowIcon, and
        // usable rows are inserted before unusable ones.
        if (this.cont < this.thumbnailsToShowOnOpen)
        {
            this.cont++;
            if (itemObj.icon.enabled) itemObj.ShowIcon();
        }
        itemsList.Add(itemObj);
    }

	private void RemoveItems()
	{
		foreach (FighterDetailConsumableSelect _item in itemsList) {
			_item.Close();
			Destroy(_item.gameObject);
		}
		// The rows were destroyed above, and the list is replaced with a new one rather than
		// cleared.
		itemsList = new List<FighterDetailConsumableSelect>();
	}

	private bool CheckBoostersInAllItemsList(List<ConsumableItemData> allItems){
		// Starts true and flips on the first non-booster item, so an empty list also yields true.
		bool boostersInList = true;
		foreach (ConsumableItemData data in allItems) {
			
			ConsumableItemPrefab itemPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(data.objPath);

			if(itemPrefab.GetConsumableItemDefinition().type != ConsumableType.BOOSTER){
				boostersInList = false;
			}
		}
		return boostersInList;
	}
}

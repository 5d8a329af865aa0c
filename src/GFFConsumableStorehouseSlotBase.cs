/*
 * A storehouse slot for one consumable, with a mode chosen in Initialize. In normal mode the slot
 * sells the item for hard coin, and boosters can also be used. In recovery mode the same price is
 * paid to buy the item back. Button handlers are wired in OnEnable and unwired in OnDisable. Using
 * a booster whose type is already active marks the slot selected and raises
 * OnBoosterConflictSelected; when the conflict window closes, CheckIfItemIsSelected removes the
 * item or clears the mark. Sold, used and recovered slots deactivate themselves and notify
 * listeners through static events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFConsumableStorehouseSlotBase : GFFSlotUI {
    /// <summary>
    /// This localization key is shown as an error when the try-use button of a non-booster is
    /// clicked.
    /// </summary>
    public const string ERROR_TRY_USE_CONSUMABLE = "_ERROR_TRY_USECONSUMABLE";

    /// <summary>
    /// The events are static, so listeners hear every slot instance. Selling and using a booster
    /// both raise OnConsumableSold.
    /// </summary>
    public static  event Action<ConsumableBoosterPrefab>  OnBoosterConflictSelected;
    public static event Action<GFFSlotUI> OnConsumableSold;
    public static event Action<GFFSlotUI> OnConsumableRecovered;
    public ConsumableItemData Item { get; protected set; }

    public Text value;
    public Text level;
    public Image background;
    public Image border;
    public Thumbnail icon;
    public RebornButton infoButton;
    public Material blackAndWhiteMaterial;
    public MaskableGraphic[] imagesToChangeMaterial;
    public GameObject content;

    public Sprite emptySlot;
    public Sprite itemSelectedBorder;

    public GameObject[] gameObjectsToDeactivateWhenNoMainStat;

    public bool showThumbnailAlways = false;

    public RebornButton useButton;
    public RebornButton sellButton;
    public RebornButton sellBoosterButton;
    public RebornButton tryUseConsumableButton;
    public Image consumableTypeSprite;
    public Image boosterBackGroundImage;

    public Text cosumanbleAmount;
    public Text cosumanblePrice;
    public Text cosumanbleBoosterPrice;
    public GameObject BoosterTimeSection;
    public GameObject BoosterButtonSection;
    public GameObject ConsumableButtonSection;

    public Text boosterTime;

    /// <summary>
    /// Set by Initialize, it decides whether either sell button sells or recovers, and which button
    /// section a booster shows.
    /// </summary>
    protected bool isRecovery;
    protected ConsumableItemPrefab itemInfoPrefab;
    SmartCoroutine itemCoroutine;
    /// <summary>
    /// True only from a conflicting UseBooster until the conflict window closes.
    /// </summary>
    protected bool IsSelected = false;

    /// <summary>
    /// Subscriptions follow the active state. A slot that deactivates itself after selling, using
    /// or recovering stops receiving clicks and conflict-window results.
    /// </summary>
    private void OnEnable() {
        infoButton.OnClickEvent += HandleInfoButtonClicked;
        useButton.OnClickEvent += UseButton_OnClickEvent;
        sellButton.OnClickEvent += SellButton_OnClickEvent;
        sellBoosterButton.OnClickEvent += SellBoosterButton_OnClickEvent;
        tryUseConsumableButton.OnClickEvent += TryUseConsumableButton_OnClickEvent;

        GFFStorehouseConflictWindow.OnConflictWindowClosed += CheckIfItemIsSelected;
    }

    private void OnDisable() {
        infoButton.OnClickEvent -= HandleInfoButtonClicked;
        useButton.OnClickEvent -= UseButton_OnClickEvent;
        sellButton.OnClickEvent -= SellButton_OnClickEvent;
        sellBoosterButton.OnClickEvent -= SellBoosterButton_OnClickEvent;
        tryUseConsumableButton.OnClickEvent -= TryUseConsumableButton_OnClickEvent;

        GFFStorehouseConflictWindow.OnConflictWindowClosed -= CheckIfItemIsSelected;

    }

    /// <summary>
    /// Both sell buttons behave identically. This one sits in the booster button section and the
    /// other in the consumable section.
    /// </summary>
    private void SellBoosterButton_OnClickEvent(GameObject _source) {
        if (!isRecovery) {
            SellConsumible();
        } else {
            RecoverConsumible();
        }
    }

    private void SellButton_OnClickEvent(GameObject _source) {
        if (!isRecovery) {
            SellConsumible();
        } else {
            RecoverConsumible();
        }
    }

    private void TryUseConsumableButton_OnClickEvent(GameObject _source) {
        ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(ERROR_TRY_USE_CONSUMABLE), true);
    }

    /// <summary>
    /// Every enabled slot receives the conflict window's result, and only the slot marked in
    /// UseBooster acts on a confirmed use. For example, with three boosters listed, only the
    /// selected one is removed. All others, or any slot on a cancel, just clear the mark.
    /// </summary>
    private void CheckIfItemIsSelected(bool boosterUse) {
        if (boosterUse && IsSelected) {
            // This passes false, as the direct booster use does, while selling passes true.
            GameFSM.gameData.RemoveConsumableItem(Item, false);
            if (OnConsumableSold != null) {
                OnConsumableSold(this);
            }
            gameObject.SetActive(false);
        } else {
            IsSelected = false;
        }
    }

    public virtual void Initialize(ConsumableItemData _item, bool _isRecovery) {
        content.SetActive(true);
        // The mode is stored before ConfigureSlot reads it and before any button click can use it.
        isRecovery = _isRecovery;
        border.sprite = itemSelectedBorder;

        Item = _item;
        itemInfoPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        // An unknown object path hides the slot and skips both the icon subscriptions and
        // ConfigureSlot.
        if (itemInfoPrefab == null) {
            gameObject.SetActive(false);
            return;
        }

        if (icon.GetComponent<ScrollAutoHideElement>() != null) {
            icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();
        }

        // These are removed only in OnDestroy, not in OnDisable, so they stay attached while the
        // slot is inactive.
        icon.onShow += ShowIcon;
        icon.onHide += RemoveCoroutine;

        // Runs last because it needs Item and itemInfoPrefab to be set.
        ConfigureSlot(isRecovery);
    }

    public virtual void HandleInfoButtonClicked(GameObject _source) {
        CityHud.Instance.itemDetailInfoWindow.Open(Item);
    }

    void OnDestroy() {
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
    }

    public void ShowIcon(){
        RemoveCoroutine();
        itemCoroutine = GFFConsumableItemManager.Instance.CreateItemAsync(Item, (ConsumableItem obj) => {
            if (obj == null) {
                return;
            }

            if (obj.itemPrefab.GetConsumableItemDefinition().is2D) {
                icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture);
                Destroy(obj.gameObject);
            }
            else{
                icon.TakeSnapshot(Item.objPath + "_Inventory" , obj.gameObject);
            }
            
        });
    }

    public void RemoveCoroutine(){
        if (itemCoroutine != null) {
            itemCoroutine.Kill();
        }

        itemCoroutine = null;
    }

    protected void ConfigureSlot(bool isRecovery) {

        Color borderColor = GFFConsumableItemManager.Instance.GetColorForRarity(itemInfoPrefab.GetConsumableItemDefinition().rarity);
        border.color = borderColor;
        infoButton.GetComponent<Image>().color = borderColor;

        ConsumableItemDefinition def = itemInfoPrefab.GetConsumableItemDefinition();
        // A booster in normal mode shows the booster section (use and sell buttons). In recovery
        // mode it shows the consumable section, whose sell button then recovers. Non-boosters
        // always get the consumable section and the try-use button.
        if (def.type == ConsumableType.BOOSTER) {
            ConsumableBoosterPrefab boosterPrefab = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(itemInfoPrefab.infoPrefabPath);
            if (!isRecovery) {
                BoosterButtonSection.SetActive(true);
                ConsumableButtonSection.SetActive(false);
            }
            else {
                BoosterButtonSection.SetActive(false); 
                ConsumableButtonSection.SetActive(true);
            }
            boosterBackGroundImage.gameObject.SetActive(true);
            // GetComponentInChildren also checks the object itself first, so this may tint the
            // background image itself. The tint is the rarity colour at 0.35 alpha.
            boosterBackGroundImage.GetComponentInChildren<Image>().color = new Color(borderColor.r, borderColor.g, borderColor.b, 0.35f);
            BoosterTimeSection.SetActive(true);
            BoosterTimeSection.SetActive(true);
            tryUseConsumableButton.gameObject.SetActive(false);
            // The label is the formatted duration followed by the letter H.
            boosterTime.text = string.Format("{0}{1}",boosterPrefab.GetBoosterItemDefinition().GetFormmatedDuration(),"H");
        }else {
            boosterBackGroundImage.gameObject.SetActive(false);
            ConsumableButtonSection.SetActive(true);
            BoosterButtonSection.SetActive(false);
            tryUseConsumableButton.gameObject.SetActive(true);
            BoosterTimeSection.SetActive(false);
        }
        
        // Both price labels show the same GetCosumablePrice value. SellConsumible credits that
        // value and RecoverConsumible charges it.
        cosumanbleBoosterPrice.text = GFFConsumableItemManager.Instance.GetCosumablePrice(Item).ToString();
        cosumanblePrice.text = GFFConsumableItemManager.Instance.GetCosumablePrice(Item).ToString();
        Color valueColor = def.valueColor;
        cosumanbleAmount.text = def.GetFormattedValue();
        cosumanbleAmount.color = valueColor;
        consumableTypeSprite.overrideSprite = GetConsumableTypeSprite();

        // Spectators lose both sell buttons and the try-use button. The use and info buttons stay.
        if (GameFSM.Instance.isSpectator) {
            sellButton.gameObject.SetActive(false);
            sellBoosterButton.gameObject.SetActive(false);
            tryUseConsumableButton.gameObject.SetActive(false);

        }
    }

    private void UseButton_OnClickEvent(GameObject _source) {
        UseBooster();
    }

    protected Sprite GetConsumableTypeSprite() {
        return itemInfoPrefab.consumableIcon;
    }

    /// <summary>
    /// The booster prefab is looked up again by its info path. If a booster of the same type is
    /// active, the decision is deferred to the conflict window. Otherwise the booster is applied
    /// with no fighter, removed from game data, reported through OnConsumableSold and its slot
    /// deactivated.
    /// </summary>
    protected virtual void UseBooster() {
        ConsumableBoosterPrefab itemBoosterPrefab = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(itemInfoPrefab.infoPrefabPath);
        if (BoosterManager.Instance.CheckIfBoostersAreActive(itemBoosterPrefab.consumableDef.boosterType)) {
            IsSelected = true;
            if (OnBoosterConflictSelected != null) {
                OnBoosterConflictSelected(itemBoosterPrefab);
            }
        } else {
            itemBoosterPrefab.UseConsumable(null);
            GameFSM.gameData.RemoveConsumableItem(Item, false);
            if (OnConsumableSold != null) {
                OnConsumableSold(this);
            }
            gameObject.SetActive(false);
        }
    }
    
    public virtual void DisableConsumable(string _error, Color _color) {
        // Every graphic listed in imagesToChangeMaterial gets the black-and-white material.
        foreach (MaskableGraphic gr in imagesToChangeMaterial) {
            gr.material = blackAndWhiteMaterial;
        }

        if (!string.IsNullOrEmpty(_error)) {
        }
    }

    /// <summary>
    /// Only the border, info button, content and references are reset. Section and label states set
    /// by ConfigureSlot stay until the next Initialize.
    /// </summary>
    public void CleanItem() {
        Color color = Color.white;
        border.color = color;
        infoButton.GetComponent<Image>().color = color;

        content.SetActive(false);
        border.sprite = emptySlot;

        Item = null;
        itemInfoPrefab = null;
    }

    protected void SellConsumible() {
        // The price is read while Item is still present, because the item is removed a few lines
        // later. For example, a price of 30 credits 30 hard coin before removal.
        int sellAmount = GFFConsumableItemManager.Instance.GetCosumablePrice(Item);
        // This prefab is fetched only to supply the item name and type for the tracking event.
        ConsumableItemPrefab consumablePrefab = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableItemPrefab>(Item.objPath);
        GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, sellAmount, null, true, true, true);
        GameFSM.gameData.RemoveConsumableItem(Item, true);
        EventTracker.Instance.AddResource(ResourceTypes.HARD_COIN, sellAmount, EventTracker.ResourcesEventsTypes.Sell, "Consumable");
        EventTracker.Instance.ItemActioned("Storehouse", consumablePrefab.GetConsumableItemDefinition().itemName, consumablePrefab.GetConsumableItemDefinition().type.ToString());
        if (OnConsumableSold != null) {
            OnConsumableSold(this);
        }
        gameObject.SetActive(false);
        
    }

    protected void RecoverConsumible() {
        int recoverAmount = GFFConsumableItemManager.Instance.GetCosumablePrice(Item);
        // A negative quantity in the subtraction result counts as failure. Nothing is recovered
        // and the slot stays as it is.
        if (GFFResourcesManager.Instance.TrySubstract(new GFFResourcesCollection(ResourceTypes.HARD_COIN, recoverAmount), null).quantity < 0) {
            return;
        }
        GameFSM.gameData.RecoverConsumableItem(Item.id);
        // Unlike selling, the slot is deactivated before its event is raised.
        gameObject.SetActive(false);
        if (OnConsumableRecovered != null) {
            OnConsumableRecovered(this);
        }
    }
       
}

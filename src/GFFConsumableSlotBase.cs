/*
 * A UI slot showing one consumable. Initialize binds the item data, resolves its prefab by object
 * path and tints the border, type circle, level box and info button by rarity. It hooks the
 * Thumbnail's show and hide events so the icon is spawned and snapshotted only while visible.
 * ShowIcon and RemoveCoroutine manage that single asynchronous spawn. DisableConsumable greys the
 * slot and can show an error key, and CleanItem turns the slot back into an empty placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFConsumableSlotBase : GFFSlotUI {

    public ConsumableItemData Item { get; protected set; }

    public Text value;
    public Text level;
    public Text rang;
    public Text disabledText;

    public Image isEspecial;
    public Image statImg;
    public Image background;
    public Image border;
    public Image cross;
    public Image typeCircle;
    public Image type;
    public Image levelBox;

    public Thumbnail icon;
    public RebornButton infoButton;
    public Material blackAndWhiteMaterial;
    public MaskableGraphic[] imagesToChangeMaterial;
    public GameObject content;

    public Sprite emptySlot;
    public Sprite itemSelectedBorder;

    public GameObject[] gameObjectsToDeactivateWhenNoMainStat;

    public bool showThumbnailAlways = false;

    protected ConsumableItemPrefab itemInfoPrefab;
    /// <summary>
    /// The pending asynchronous item creation. At most one is kept, because ShowIcon cancels the
    /// previous one first.
    /// </summary>
    SmartCoroutine itemCoroutine;

    private void OnEnable() {

    }

    public virtual void Initialize(ConsumableItemData _item) {
        content.SetActive(true);

        if (cross != null) {
            cross.gameObject.SetActive(false);
        }

        // CleanItem swaps the border sprite to emptySlot, so it is restored here for a filled
        // slot.
        border.sprite = itemSelectedBorder;

        Item = _item;
        itemInfoPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        // An object path with no prefab hides the whole slot and returns before the icon events
        // are subscribed.
        if (itemInfoPrefab == null) {
            gameObject.SetActive(false);
            return;
        }

        Color borderColor = GFFConsumableItemManager.Instance.GetColorForRarity(itemInfoPrefab.GetConsumableItemDefinition().rarity);
        border.color = borderColor;
        typeCircle.color = borderColor;
        levelBox.color = borderColor;
        infoButton.GetComponent<Image>().color = borderColor;

        if (icon.GetComponent<ScrollAutoHideElement>() != null) {
            icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();
        }

        // With showThumbnailAlways set, the snapshot is requested at once instead of waiting for
        // the first onShow.
        if (showThumbnailAlways && icon.enabled) {
            ShowIcon();
        }

        // These handlers are removed in OnDestroy. onShow rebuilds the snapshot and onHide cancels
        // any spawn still running.
        icon.onShow += ShowIcon;
        icon.onHide += RemoveCoroutine;
    }

    public virtual void HandleInfoButtonClicked(GameObject _source) {
        
    }

    private void OnDisable() {
        
    }

    void OnDestroy() {
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
    }

    public void ShowIcon() {
        RemoveCoroutine();
        // The callback ignores a null result. A 2D item is snapshotted from its sprite texture and
        // the spawned instance is destroyed. A 3D item is snapshotted under the key objPath +
        // "_Inventory" with the spawned object passed along, so it is not destroyed here.
        itemCoroutine = GFFConsumableItemManager.Instance.CreateItemAsync(Item, (ConsumableItem obj) => {
            if (obj == null) {
                return;
            }

            if (obj.itemPrefab.GetConsumableItemDefinition().is2D) {
                icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture);
                Destroy(obj.gameObject);
            } else {
                icon.TakeSnapshot(Item.objPath + "_Inventory", obj.gameObject);
            }

        });
    }

    public void RemoveCoroutine() {
        if (itemCoroutine != null) {
            itemCoroutine.Kill();
        }

        // Clearing the reference lets the next ShowIcon start fresh without killing an
        // already-killed coroutine.
        itemCoroutine = null;
    }

    public virtual void DisableConsumable(string _error, Color _color) {
        foreach (MaskableGraphic gr in imagesToChangeMaterial) {
            gr.material = blackAndWhiteMaterial;
        }

        value.color = _color;
        statImg.color = Color.gray;

        isEspecial.gameObject.SetActive(false);
        level.gameObject.SetActive(false);

        // A null or empty error leaves disabledText as it was. Otherwise it is shown in the given
        // colour, with its localization key set to the error.
        if (!string.IsNullOrEmpty(_error)) {
            disabledText.gameObject.SetActive(true);
            disabledText.color = _color;
            disabledText.GetComponent<CustomLocalization>().SetKey(_error);
        }
    }

    /// <summary>
    /// The slot keeps its GameObject active but hides content, shows the cross if present and drops
    /// both item references.
    /// </summary>
    public void CleanItem() {
        statImg.sprite = null;
        value.text = string.Empty;
        isEspecial.gameObject.SetActive(false);
        Color color = Color.white;
        border.color = color;
        infoButton.GetComponent<Image>().color = color;


        content.SetActive(false);
        if (cross != null) {
            cross.gameObject.SetActive(true);
        }
        border.sprite = emptySlot;

        Item = null;
        itemInfoPrefab = null;
    }

    public void OnClikItemError(GameObject _source) {
    }

    public void OnClickItemEquiped(GameObject _source) {
    }

    public string GetStatToShow(ConsumableItemData _item, FighterStatModifierSO.SerializableFighterStatModifier _stat, bool _showPercentage)
    {
        return string.Empty;

    }


}

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component that controls the behaviuor of the item to forge slot that is used in the forge.
/// </summary>
public class GFFForgeItemSlot : MonoBehaviour
{
    /// <summary>
    /// The value to show.
    /// </summary>
    public Text value;
    /// <summary>
    /// The especial image icon.
    /// </summary>
    public Image isEspecial;
    /// <summary>
    /// The stat image icon.
    /// </summary>
    public Image statImg;
    /// <summary>
    /// The background image icon.
    /// </summary>
    public Image background;
    /// <summary>
    /// The border icon that represents the rarity of the item.
    /// </summary>
    public Image border;
    /// <summary>
    /// The cross icon.
    /// </summary>
    public Image cross;
    /// <summary>
    /// The icon of the item.
    /// </summary>
    public Thumbnail icon;
    /// <summary>
    /// The button to show the item details.
    /// </summary>
    public RebornButton infoButton;
    /// <summary>
    /// The content of the itemSlot.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// The empty slot image.
    /// </summary>
    public Sprite emptySlot;
    /// <summary>
    /// The itemselectedBorder image.
    /// </summary>
    public Sprite itemSelectedBorder;
    /// <summary>
    /// The itemInfo object.
    /// </summary>
    private EquipableItemPrefab itemInfoPrefab;
    /// <summary>
    /// The coroutine to construct the icon.
    /// </summary>
    private SmartCoroutine itemCoroutine;
    /// <summary>
    /// The item stored in this slot.
    /// </summary>
    protected EquipableItemData item;

    /// <summary>
    /// Initializes the slot with the item data.
    /// </summary>
    /// <param name="_item">The item data reference to show in slot.</param>
    public virtual void Initialize(EquipableItemData _item)
    {
        // Undoes what CleanItem set, so a slot can go from empty to filled and back.
        content.SetActive(true);
        cross.gameObject.SetActive(false);
        border.sprite = itemSelectedBorder;

        this.item = _item;
        // We load itemPrefab for future comprobations.
        this.itemInfoPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        //UpdateValueAndImages.
        FighterStatModifierSO.SerializableFighterStatModifier mainStat = this.itemInfoPrefab.equipmentInfo.GetMainStat();
        statImg.sprite = mainStat.statModifier.fighterStat.sprite;
        value.text = mainStat.GetValue(0).ToString();
        // The special marker appears only when the equipment has more than one stat.
        isEspecial.gameObject.SetActive(this.itemInfoPrefab.equipmentInfo.HasMoreThanOneStat());
        background.color = Color.white;
        Color statColor = GFFEquipableItemManager.Instance.GetColorForRarity(this.itemInfoPrefab.equipmentInfo.rarity);
        border.color = statColor;
        this.infoButton.GetComponent<Image>().color = statColor;

        // Subscribe InfoButton event.
        this.infoButton.OnClickEvent += HandleInfoButtonClicked;

        // If the icon is already visible its onShow will not fire for this item, so the icon is
        // built right away.
        if (icon.enabled)
        {
            ShowIcon();
        }

        // The icon is rebuilt each time it is shown and its loading is stopped each time it is
        // hidden.
        this.icon.onShow += ShowIcon;
        this.icon.onHide += RemoveCoroutine;
    }

    /// <summary>
    /// Handles the event of info button of this slot been clicked.
    /// </summary>
    /// <param name="_source">The source of the click. Unused.</param>
    private void HandleInfoButtonClicked(GameObject _source)
    {
        CityHud.Instance.FighterWindow.OpenItemView(this.item);
    }

    /// <summary>
    /// Removes the event registers.
    /// </summary>
    private void OnDisable()
    {
        this.infoButton.OnClickEvent -= HandleInfoButtonClicked;
    }

    /// <summary>
    /// Removes the event register.
    /// </summary>
    private void OnDestroy()
    {
        // The icon events are removed only on destroy, not on disable, so icon show and hide still
        // reach this slot while disabled.
        this.icon.onShow -= ShowIcon;
        this.icon.onHide -= RemoveCoroutine;
    }

    /// <summary>
    /// Shows the icon item based on the itemInfo.
    /// </summary>
    private void ShowIcon()
    {
        // Any pending load is stopped first so an older item's icon cannot finish after a newer
        // one.
        RemoveCoroutine();
        this.itemCoroutine = GFFEquipableItemManager.Instance.CreateItemAsync(
            item,
            obj =>
            {
                // A null result means the item could not be created, and the icon is left as it
                // is.
                if (obj == null)
                {
                    return;
                }

                if (obj.itemPrefab.equipmentInfo.is2D)
                {
                    // 2D items use their sprite texture directly, and the created object is
                    // destroyed since only its texture is needed.
                    this.icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture);
                    Destroy(obj.gameObject);
                }
                else
                {
                    // 3D items are snapshotted from the live object, with a key made of the object
                    // path plus "_Inventory".
                    this.icon.TakeSnapshot(item.objPath + "_Inventory", obj.gameObject);
                }
            },
            true,
            string.Empty);
    }

    /// <summary>
    /// Removes the Coroutine if exists.
    /// </summary>
    private void RemoveCoroutine()
    {
        if (itemCoroutine != null) itemCoroutine.Kill();
        itemCoroutine = null;
    }

    /// <summary>
    /// Cleans item properties to publish empty slot.
    /// </summary>
    public void CleanItem()
    {
        // Resets everything Initialize set, so the slot shows the empty sprite and cross.
        statImg.sprite = null;
        value.text = "";
        isEspecial.gameObject.SetActive(false);
        background.color = Color.white;
        Color statColor = Color.white;
        border.color = statColor;
        this.infoButton.GetComponent<Image>().color = statColor;
        content.SetActive(false);
        cross.gameObject.SetActive(true);
        border.sprite = emptySlot;
    }
}

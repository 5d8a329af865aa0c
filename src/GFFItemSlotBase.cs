/*
 * Displays one equipable item in a slot. Initialize looks up the item's prefab data and fills
 * rank, level, class, main stat and forge level. It tints the frame by rarity and wires the
 * thumbnail's show and hide callbacks, so the 3D or 2D icon is built asynchronously only while
 * visible. DisableWeapon greys the slot out with a message, Reset undoes that, and CleanItem
 * returns it to an empty-slot look. The info button opens the detail window for the current Item.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFItemSlotBase : GFFSlotUI
{
    
    public EquipableItemData Item { get; protected set; }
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

    public Image forgeIcon;
    public Text forgeLevel;

    public GameObject[] gameObjectsToDeactivateWhenNoMainStat;

    public GameObject levelGameobject;
    public GameObject rankGameobject;

    public bool showThumbnailAlways;

    protected EquipableItemPrefab itemInfoPrefab;
    /// <summary>
    /// The pending async icon creation, killed before a new one starts or when the thumbnail hides.
    /// </summary>
    SmartCoroutine itemCoroutine;
    

    /// <summary>
    /// Paired with OnDisable so the info button handler is attached only while the slot is active.
    /// </summary>
    protected virtual void OnEnable()
    {
        infoButton.OnClickEvent += HandleInfoButtonClicked;
    }

    public virtual void Initialize(EquipableItemData _item)
    {
        content.SetActive(true);
        if (cross != null) cross.gameObject.SetActive(false);
        border.sprite = itemSelectedBorder;
        Item = _item;
        // An item whose prefab cannot be found is deleted from the armory and the slot is hidden.
        // None of the later setup runs for it.
        itemInfoPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        if (itemInfoPrefab == null)
        {
            GameFSM.gameData.RemoveArmoryItem(_item.id);
            this.gameObject.SetActive(false);
            return;
        }

        FighterStatModifierSO.SerializableFighterStatModifier mainstat = itemInfoPrefab.equipmentInfo.GetMainStat();


        // The stored minimum rank is zero-based, so it is shown plus one.
        rang.text = (itemInfoPrefab.equipmentInfo.minimumRankForEquip + 1).ToString();
        level.text = itemInfoPrefab.equipmentInfo.GetRelativeLevel().ToString();
        type.sprite = FighterManager.Instance.GetClassSprite(itemInfoPrefab.equipmentInfo.canBeUsedBy);

        // Without a main stat, the stat widgets are hidden. The stat text, special marker and
        // forge label are then left as they were.
        if (mainstat != null)
        {
            for (int i = 0; i < gameObjectsToDeactivateWhenNoMainStat.Length; i++) gameObjectsToDeactivateWhenNoMainStat[i].SetActive(true);
            statImg.sprite = mainstat.statModifier.fighterStat.sprite;

            //ahora para el porcentaje de valor devemos mirar el nivel del item
            value.text = GetStatToShow(Item, mainstat, !mainstat.isAdditive);
            isEspecial.gameObject.SetActive(itemInfoPrefab.equipmentInfo.HasMoreThanOneStat());

            if (forgeLevel != null)
            {
                int forgelevel = Item.GetForgeLevel(false);
                int maxForge = itemInfoPrefab.equipmentInfo.maxForgeLevel;
                // Compares the forge level against the prefab's maximum to show "MAX" instead of a
                // ratio such as "2/5".
                if (forgelevel == maxForge)
                {
                    forgeLevel.text = "MAX";
                }
                else
                {
                    forgeLevel.text = string.Format("{0}/{1}", Item.GetForgeLevel(false), itemInfoPrefab.equipmentInfo.maxForgeLevel);
                }
            }
        }
        else
        {
            for (int i = 0; i < gameObjectsToDeactivateWhenNoMainStat.Length; i++) gameObjectsToDeactivateWhenNoMainStat[i].SetActive(false);
        }
        Color color;
        color = GFFEquipableItemManager.Instance.GetColorForRarity(itemInfoPrefab.equipmentInfo.rarity);

        border.color = color;
        typeCircle.color = color;
        levelBox.color = color;
        infoButton.GetComponent<Image>().color = color;
        // Forces the auto-hide helper, when present, to re-evaluate visibility for the new item.
        if (icon.GetComponent<ScrollAutoHideElement>() != null) icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();

        if (showThumbnailAlways && icon.enabled)
        {
            ShowIcon();
        }



        // Forge wildcards hide both level and rank, but only when both objects are assigned.
        if (itemInfoPrefab.equipmentInfo.isForgeWildCard)
        {
            if (levelGameobject != null && rankGameobject != null)
            {
                levelGameobject.SetActive(false);
                rankGameobject.SetActive(false);
            }
        }
        else
        {
            if (levelGameobject != null && rankGameobject != null)
            {
                levelGameobject.SetActive(true);
                rankGameobject.SetActive(true);
            }
        }





        // Each Initialize adds another pair of handlers; OnDestroy removes one pair.
        icon.onShow += ShowIcon;
        icon.onHide += RemoveCoroutine;
    }

    public virtual void HandleInfoButtonClicked(GameObject _source)
    {
        CityHud.Instance.itemDetailInfoWindow.Open(Item);
    }

    void OnDisable()
    {
        infoButton.OnClickEvent -= HandleInfoButtonClicked;
    }

    void OnDestroy()
    {
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
    }

    /// <summary>
    /// Metodo que le paso al thumnail par que me genere el icono a mostrar
    /// </summary>
    public void ShowIcon()
    {
        // Cancels any earlier creation so a stale item's icon cannot overwrite the current one. A
        // null result is ignored.
        RemoveCoroutine();
        itemCoroutine = GFFEquipableItemManager.Instance.CreateItemAsync(Item, (obj) =>
        {
            if (obj == null)
            {
                return;
            }
            if (obj.itemPrefab.equipmentInfo.is2D)
            {
                // A 2D item is captured from its sprite's texture, and the temporary object is
                // destroyed right after.
                icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, 1f);
                Destroy(obj.gameObject);
            }
            else
            {
                // A 3D item is snapshotted under a key built from its object path plus
                // "_Inventory".
                icon.TakeSnapshot(Item.objPath + "_Inventory", obj.gameObject, "DEFAULT");
            }
        });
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
    /// Reverts DisableWeapon: it clears the greyscale material and shows the value, stat icon and
    /// forge widgets again.
    /// </summary>
    public virtual void Reset()
    {
        for (int i = 0; i < imagesToChangeMaterial.Length; i++)
        {
            imagesToChangeMaterial[i].material = null;
        }
        value.gameObject.SetActive(true);
        statImg.gameObject.SetActive(true);

        if (disabledText != null) disabledText.gameObject.SetActive(false);
        if (forgeLevel != null)
        {
            forgeIcon.gameObject.SetActive(true);
            forgeLevel.gameObject.SetActive(true);
        }
    }

    public virtual void DisableWeapon(string _error, Color _color)
    {
        for (int i = 0; i < imagesToChangeMaterial.Length; i++)
        {
            imagesToChangeMaterial[i].material = blackAndWhiteMaterial;
        }
        value.gameObject.SetActive(false);
        isEspecial.gameObject.SetActive(false);
        statImg.gameObject.SetActive(false);

        disabledText.gameObject.SetActive(true);
        disabledText.color = _color;
        // The message is given as a localization key, not as display text.
        disabledText.GetComponent<CustomLocalization>().SetKey(_error);
        if (forgeLevel != null)
        {
            forgeIcon.gameObject.SetActive(false);
            forgeLevel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The slot's content is hidden and the cross and empty-slot border are shown. Item and prefab
    /// data are cleared, so later calls that read Item need a new Initialize.
    /// </summary>
    public void CleanItem()
    {
        statImg.sprite = null;
        value.text = string.Empty;
        isEspecial.gameObject.SetActive(false);
        Color color = Color.white;
        border.color = color;
        infoButton.GetComponent<Image>().color = color;
        content.SetActive(false);

        if (cross != null) cross.gameObject.SetActive(true);

        border.sprite = emptySlot;
        Item = null;
        itemInfoPrefab = null;
    }

    public void OnClikItemError(GameObject _source)
    {
        ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_LEVEL_ERROR"));
    }

    public void OnClickItemEquiped(GameObject _source)
    {
        ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_EQUIP_ERROR"));
    }

    /// <summary>
    /// The value depends on the item's forge level. A multiplicative stat of 1.25 gives (int)(0.25
    /// * 100) = 25, shown as "25 %". An additive 12.7 is truncated to "12".
    /// </summary>
    public string GetStatToShow(EquipableItemData _item, FighterStatModifierSO.SerializableFighterStatModifier _stat, bool _showPercentage )
    {
        float valueToShow = _stat.GetValue(_item.GetForgeLevel(false));
        string toShow = string.Empty;
        if(_showPercentage)
        {
            int valuePro = (int)((valueToShow-1) * 100);
            toShow = string.Format("{0} %", valuePro);          
        }
        else
        {
            toShow = ((int)valueToShow).ToString();
        }
        return  toShow;
    }   

}

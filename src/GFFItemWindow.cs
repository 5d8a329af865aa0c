/*
 * Shows one item in a detail window, either an equipable item or a consumable, by fading one of
 * two canvas groups in and the other out. The Open overloads store the item and look up its prefab
 * data through the item managers. They then fill in the name, description, rarity stars, stat rows
 * and forge bars. The prefab data is cached in itemPrefab, which the stat, animation and star
 * methods read, so Open or SetBasicInformation has to run before them. 3D models load
 * asynchronously and are rendered into itemImg's texture, while 2D items load a texture from
 * Resources. Close undoes all of this, destroying stat rows and the spawned model, and then raises
 * OnCloseItemWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class GFFItemWindow : GFFWindow {
    /// <summary>
    /// The window passes its own GameObject as _source when it closes.
    /// </summary>
    public delegate void OnCloseDelegate(GameObject _source);

    /// <summary>
    /// Raised as the last step of Close, after the window has been deactivated; with no listeners
    /// it is skipped.
    /// </summary>
    public event OnCloseDelegate OnCloseItemWindow;

    #region ITEM
    [Header("ITEMS")]
    public CanvasGroup itemsCanvasGroup;
    public RenderTextureImage itemImg;
    public Text itemNameTxt;
    public Text levelTxt;
    public Text rank;
    public Image fighterClassImg;
    public Image specialItemImg;
    /// <summary>
    /// Pixel width of the rarity star strip, indexed by the rarity enum's integer value. Both star
    /// methods read starsBaseWidth[rarity], so the array needs an entry for every rarity value, or
    /// the lookup throws IndexOutOfRangeException.
    /// </summary>
    public int[] starsBaseWidth = new int[5];
    public StatDetail defaultStatDetail;
    public StatDetail maxStatDetail;
    public GameObject descriptionGrp;
    public Text descriptionTxt;
    public ScrollFitter scrollFitter;
    public RarityStars rarityStars;
    public GFFForgeExperienceBar expBar;
    public GFFForgeItemDetailBar forgeBar;
    /// <summary>
    /// Holds the rows cloned by SetStats and SetMaxStats (both append to it) and is scanned by
    /// SetNewStatsWitAnimation. Close destroys the rows and replaces the list.
    /// </summary>
    public List<StatDetail> statsList = new List<StatDetail>();
    /// <summary>
    /// Overwritten with the prefab's stat list each time SetNewStatsWitAnimation runs.
    /// </summary>
    public List<FighterStatModifierSO.SerializableFighterStatModifier> stats = new List<FighterStatModifierSO.SerializableFighterStatModifier>();
    public ForgeWeaponSO scriptableWeaponsData;

    public GameObject maxLevelGroup;
    public RebornButton locked;
    public Image lockedImage;
    public Sprite lockedSprite;
    public Sprite unlockedSprite;

    public GameObject forgeInfoGroup;
    public GameObject generalInfoGroup;
    public GameObject flagGameObject;
    public GameObject levelGameObject;
    /// <summary>
    /// Handle of a pending model load. It is set by InstantiateAndRenderItem, cleared by the load
    /// callback, and killed by RemoveItem if it is still running.
    /// </summary>
    SmartCoroutine itemCoroutine;
    FighterWindow parent;
    EquipableItemData item;
    EquipableItemPrefab itemPrefab;
    /// <summary>
    /// The spawned 3D model, stored by the load callback and destroyed by RemoveItem.
    /// </summary>
    public GameObject ItemGO { get; private set; }
    /// <summary>
    /// Buttons disabled by BlockAllButtons, waiting to be re-enabled and cleared by RestoreButtons.
    /// </summary>
    List<RebornButton> cachedBtns = new List<RebornButton>();
    #endregion

    #region Base events
    /// <summary>
    /// The base close runs first, and the rest undoes what Open set up. The click handler is
    /// removed because every Open adds it again; without this, each extra Open would add one more
    /// OnLockedClick call per click.
    /// </summary>
    public override void Close(bool _withAnimation = true) {
        base.Close(_withAnimation);

        locked.OnClickEvent -= OnLockedClick;
        foreach(var x in statsList) {
            Destroy(x.gameObject);
        }

        // A fresh list is assigned so that the destroyed rows are dropped before the next Open
        // appends new ones.
        statsList = new List<StatDetail>();
        RemoveItem();
        forgeBar.Clean();
        // Releases the shared renderer that InstantiateAndRenderItem used for the 3D preview.
        ObjectRenderer.Instance.Close(true);
        gameObject.SetActive(false);
        if(OnCloseItemWindow != null)
            OnCloseItemWindow(gameObject);
    }
    #endregion
    #region Component manipulation
    public void ToggleMaxStats(bool _option) {
        maxLevelGroup.SetActive(_option);
    }

    /// <summary>
    /// Both checks let this run when no load is pending and no model exists, as happens with 2D
    /// items.
    /// </summary>
    public void RemoveItem() {
        if(itemCoroutine != null)
            itemCoroutine.Kill();
        if(this.ItemGO != null)
            GameObject.Destroy(this.ItemGO);
    }

    /// <summary>
    /// Spawns a floating "+diff" copy of _text parented to it. Over 2.5 s the copy rises 0.55
    /// units, fades out and grows to scale 1.3, and then it is destroyed. All buttons stay blocked
    /// until the move tween ends. Nothing happens for a diff of zero or less. Example: a row
    /// showing 10 with a new value of 14 gets a green "+4".
    /// </summary>
    void StatAnimation(Text _text, int _diff) {
        _diff = Mathf.RoundToInt(_diff);
        if(_diff > 0) {
            BlockAllButtons();
            Color desiredColor = Color.clear;
            Vector3 desiredMove = Vector3.zero;
            string desiredText = string.Empty;

            if(_diff > 0) {
                desiredColor = Color.green;
                desiredMove = Vector3.up;
                desiredText = "+" + _diff.ToString();
            }

            var newText = Instantiate(_text);
            newText.text = desiredText;
            newText.color = desiredColor;
            // SetParent with false keeps the copy's local values, so its world position is then
            // set to the source's position so it starts exactly on top of it.
            newText.transform.SetParent(_text.transform, false);
            newText.transform.position = _text.transform.position;

            float time = 2.5f;
            // SetRelative makes the 0.55 upward move relative to the start point. The fade and
            // scale tweens use the same duration, so this single OnComplete is where the copy is
            // removed and the buttons come back.
            newText.transform.DOMove(desiredMove * 0.55f, time).SetRelative().SetEase(Ease.OutQuad).OnComplete(
                delegate () {
                    Destroy(newText.gameObject);
                    RestoreButtons();
                }
            );
            newText.DOFade(0, time).SetEase(Ease.InSine);
            newText.transform.DOScale(1.3f, time).SetEase(Ease.InSine);
        }
    }

    /// <summary>
    /// Disables every active RebornButton found in the scene and remembers it. The list is appended
    /// to rather than reset, so overlapping animations keep adding to it until RestoreButtons
    /// empties it.
    /// </summary>
    public void BlockAllButtons() {
        var allButtons = FindObjectsOfType<RebornButton>();
        if (cachedBtns == null)
            cachedBtns = new List<RebornButton>();

        foreach (var button in allButtons) {
            button.interactable = false;
            cachedBtns.Add(button);
        }
    }

    /// <summary>
    /// Every remembered button is made interactable again, skipping any destroyed since (Unity
    /// null), and the list is then emptied.
    /// </summary>
    public void RestoreButtons() {
        if (cachedBtns != null && cachedBtns.Count > 0) {
            foreach (var button in cachedBtns) {
                if(button != null)
                    button.interactable = true;
            }
            cachedBtns.Clear();
        }
    }

    #endregion

    #region Core logic
    /// <summary>
    /// Hooked to the lock button by Open. It flips the lock state on the item data and swaps the
    /// icon to match the new state.
    /// </summary>
    public void OnLockedClick(GameObject _source) {
        if (item.locked) {
            item.UnlockItem();
            lockedImage.sprite = unlockedSprite;
        } else {
            item.LockItem();
            lockedImage.sprite = lockedSprite;
        }
    }

    /// <summary>
    /// Only alpha changes; both groups stay in the hierarchy.
    /// </summary>
    void ShowWindow(bool item) {
        itemsCanvasGroup.alpha = item ? 1 : 0;
        consumablesCanvasGroup.alpha = item ? 0 : 1;
    }
    #region window typos

    #region ITEM
    /// <summary>
    /// Equipable view. Scrap and forge wildcard items get only basic info, with no stat, forge or
    /// general groups, and wildcards also hide the flag, level and lock. Other items show stats at
    /// the current forge level, or the max-level layout when the forge level equals maxForgeLevel.
    /// Spectators never see the lock button.
    /// </summary>
    public void Open(EquipableItemData _item) {
        base.Open();
        ShowWindow(true);
        
        item = _item;
        // Removed again in Close; keeping the add and the remove paired stops handlers from piling
        // up.
        locked.OnClickEvent += OnLockedClick;

        if (item.locked) {
            lockedImage.sprite = lockedSprite;
        } else {
            lockedImage.sprite = unlockedSprite;
        }

        itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
        if (itemPrefab.equipmentInfo.type == EquipableType.SCRAP || itemPrefab.equipmentInfo.type == EquipableType.FORGEWILDCARD) {
            // Passing false makes SetBasicInformation build the max-level rows and show
            // maxLevelGroup, which the next call hides again for these item types.
            SetBasicInformation(item, false);
            ToggleMaxStats(false);
            forgeInfoGroup.SetActive(false);
            generalInfoGroup.SetActive(false);
            if (itemPrefab.equipmentInfo.isForgeWildCard) {
                flagGameObject.SetActive(false);
                levelGameObject.SetActive(false);
                lockedImage.gameObject.SetActive(false);
            }
            else {
                lockedImage.gameObject.SetActive(true);
                flagGameObject.SetActive(true);
                levelGameObject.SetActive(true);
            }
        }
        else {
            ToggleMaxStats(true);
            forgeInfoGroup.SetActive(true);
            generalInfoGroup.SetActive(true);
            lockedImage.gameObject.SetActive(true);
            flagGameObject.SetActive(true);
            levelGameObject.SetActive(true);
            if (item.GetForgeLevel(false) != itemPrefab.equipmentInfo.maxForgeLevel) {
                SetBasicInformation(item, false);
                SetStats(item, item.GetForgeLevel(false), defaultStatDetail);
                expBar.Initialize(item, scriptableWeaponsData);
                forgeBar.Initialize(item, itemPrefab);
            }
            else {
                SetWindowForMaxLevel(item);
            }
        }

        if (GameFSM.Instance.isSpectator) {
            locked.gameObject.SetActive(false);
        } else {
            locked.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// View shown after forging: stats are first drawn at _oldLevel, then animated up to the item's
    /// current level. Unlike the other Open, this one does not handle scrap or wildcard items or the
    /// spectator lock; it always shows the forge, general info, flag, level and lock groups.
    /// </summary>
    public void Open(EquipableItemData _item, int _oldLevel, List<EquipableItemData> _secondary) {
        base.Open();
        ShowWindow(true);
        item = _item;
        locked.OnClickEvent += OnLockedClick;
        if (item.locked) {
            lockedImage.sprite = lockedSprite;
        } else {
            lockedImage.sprite = unlockedSprite;
        }

        itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
        forgeInfoGroup.SetActive(true);
        generalInfoGroup.SetActive(true);
        lockedImage.gameObject.SetActive(true);
        locked.gameObject.SetActive(true);
        flagGameObject.SetActive(true);
        levelGameObject.SetActive(true);
        if (item.GetForgeLevel(false) != itemPrefab.equipmentInfo.maxForgeLevel) {
            SetBasicInformation(item, false);
            // Rows are first built with the _oldLevel values, so SetNewStatsWitAnimation can read
            // them back from the row text and animate up to the current level.
            SetStats(item, _oldLevel, defaultStatDetail);
            SetNewStatsWitAnimation(item);
            expBar.Initialize(item, _oldLevel, _secondary, scriptableWeaponsData);
            forgeBar.Initialize(item, itemPrefab);
        }
        else {
            SetWindowForMaxLevelWithAnim(item, _oldLevel);
        }
    }

    /// <summary>
    /// Max-level layout. Passing true to SetBasicInformation skips the max-level rows,
    /// ToggleMaxStats(false) hides their group, and the experience bar uses its max-level
    /// initializer.
    /// </summary>
    public void SetWindowForMaxLevel(EquipableItemData _item) {
        SetBasicInformation(_item, true);
        SetStats(_item, _item.GetForgeLevel(false), defaultStatDetail);

        expBar.InitializeAtMaxLevel(_item, scriptableWeaponsData);
        forgeBar.Initialize(_item, itemPrefab);

        ToggleMaxStats(false);
    }

    /// <summary>
    /// Same as SetWindowForMaxLevel, except the rows start at _oldLevel values and animate up to
    /// the current level.
    /// </summary>
    public void SetWindowForMaxLevelWithAnim(EquipableItemData _item, int _oldLevel) {
        SetBasicInformation(_item, true);
        SetStats(_item, _oldLevel, defaultStatDetail);
        SetNewStatsWitAnimation(_item);

        expBar.InitializeAtMaxLevel(_item, scriptableWeaponsData);
        forgeBar.Initialize(_item, itemPrefab);

        ToggleMaxStats(false);
    }

    /// <summary>
    /// Fills the header for an equipable item and refreshes itemPrefab for later calls. With
    /// _isMaxLevel false it also adds the max-level stat rows. It then replaces the preview: a 2D
    /// item loads its texture straight from Resources, and a 3D item is spawned asynchronously and
    /// rendered to a texture.
    /// </summary>
    public void SetBasicInformation(EquipableItemData _item, bool _isMaxLevel) {
        gameObject.SetActive(true);
        
        //	Get update information
        itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
        //		Name and image
        itemNameTxt.text = RebornLocalization.Get(itemPrefab.equipmentInfo.itemKey);
        RebornLocalizationExt.ArabicFix(itemNameTxt);
        fighterClassImg.sprite = FighterManager.Instance.GetClassSprite(itemPrefab.equipmentInfo.canBeUsedBy);

        //		Modifiers
        levelTxt.text = "LVL " + itemPrefab.equipmentInfo.GetRelativeLevel().ToString();
        descriptionTxt.text = RebornLocalization.Get(itemPrefab.equipmentInfo.itemDescriptionKey);
        RebornLocalizationExt.ArabicFix(descriptionTxt);
        // The description group is hidden when localization yields an empty string.
        descriptionGrp.SetActive(!string.IsNullOrEmpty(descriptionTxt.text));

        specialItemImg.gameObject.SetActive(_item.IsSpecial());
        SetEquipableRarityStars(rarityStars);
        // The stored rank is shown one higher, so a minimumRankForEquip of 0 displays as "1".
        rank.text = (itemPrefab.equipmentInfo.minimumRankForEquip + 1).ToString();

        if (_isMaxLevel) {
            ToggleMaxStats(false);
        }
        else {
            SetMaxStats(_item, itemPrefab.equipmentInfo.maxForgeLevel, maxStatDetail);
        }

        // Recomputes the scroll bounds after the description and rows above have changed size.
        scrollFitter.UpdateBounds();

        //		Destroy old one
        itemImg.Remove(true);

        if (itemPrefab.equipmentInfo.is2D) {
            //			set texture
            itemImg.SetTexture(Resources.Load(itemPrefab.equipmentInfo.model.path) as Texture);
            itemImg.transform.localScale = Vector3.one;
        } else {
            itemImg.transform.localScale = Vector3.one;
            //		Instantiate a new one
            InstantiateAndRenderItem(_item, (GameObject go, Texture tex) => {
                // GetComponent finds the OrbitalObject here because InstantiateAndRenderItem adds
                // it before invoking this callback.
                go.GetComponent<OrbitalObject>().Btn = itemImg.GetComponent<DragButton>();

                //				set texture
                itemImg.SetTexture(tex);
            });
        }
    }

    

    /// <summary>
    /// Adds one row per stat that differs from its default, filling in icon, type and the value at
    /// _level. The last argument is true for non-additive stats. The template is shown while
    /// cloning so the clones start active, then hidden. Rows are appended to statsList, and only
    /// Close clears it.
    /// </summary>
    public void SetStats(EquipableItemData _item, int _level, StatDetail _template) {
        _template.gameObject.SetActive(true);
        foreach (var stat in itemPrefab.equipmentInfo.stats) {
            if (!stat.IsDifferentFromDefault())
                continue;

            Sprite icon = stat.statModifier.fighterStat.sprite;
            StatType type = stat.GetStatType();
            StatDetail clone = Instantiate(_template);
            clone.name = type.ToString();
            clone.transform.SetParent(_template.transform.parent, false);

            float value = stat.GetValue(_level);

            clone.Initialize(icon, type, value, !stat.isAdditive);

            statsList.Add(clone);
        }
        _template.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the same rows as SetStats for the max-level column and turns maxLevelGroup on. Its
    /// rows go into the same statsList, so SetNewStatsWitAnimation scans them too.
    /// </summary>
    public void SetMaxStats(EquipableItemData _item, int _level, StatDetail _template) {
        maxLevelGroup.SetActive(true);
        _template.gameObject.SetActive(true);
        foreach (var stat in itemPrefab.equipmentInfo.stats) {
            if (!stat.IsDifferentFromDefault())
                continue;

            Sprite icon = stat.statModifier.fighterStat.sprite;
            StatType type = stat.GetStatType();
            StatDetail clone = Instantiate(_template);
            clone.name = type.ToString();
            clone.transform.SetParent(_template.transform.parent, false);

            float value = stat.GetValue(_level);

            clone.Initialize(icon, type, value, !stat.isAdditive);

            statsList.Add(clone);
        }
        _template.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts an async model load with ShowPlane on. The callback returns early if the window was
    /// destroyed (Unity's null check on this), if the item is null, or if nothing was loaded; in
    /// those cases ShowPlane stays on. Otherwise it stores the model and adds an auto-rotating
    /// OrbitalObject. It then renders the model into a texture sized to itemImg and passes the
    /// model and texture to _callback.
    /// </summary>
    public void InstantiateAndRenderItem(EquipableItemData _item, Action<GameObject, Texture> _callback) {
        ObjectRenderer.Instance.ShowPlane = true;

        itemCoroutine = GFFEquipableItemManager.Instance.CreateItemAsync(
            _item, (EquipableItem obj) => {
                if (this == null) {
                    return;
                }

                if (_item == null) {
                    return;
                }
                if (obj == null) {
                    return;
                }

                ItemGO = obj.gameObject;

                OrbitalObject orbi = obj.gameObject.AddComponent<OrbitalObject>();

                orbi.autoRotation = true;
                ObjectRenderer.Instance.ShowPlane = false;

                RectTransform rt = itemImg.GetComponent<RectTransform>();

                // Gets the pixel size of itemImg as seen through the HUD camera, so the render
                // texture matches the image on screen.
                Vector2 wndSize = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, rt);

                Texture tex = ObjectRenderer.Instance.OpenInstantiated(obj.gameObject, "DEFAULT_3D", (int)wndSize.x, (int)wndSize.y, 15, 1f, 30, true, false);

                orbi.ToggleRotateAroundCenter();
                _callback(obj.gameObject, tex);

                // Cleared so that a later RemoveItem does not kill a finished load.
                itemCoroutine = null;
            }, true, string.Empty);
        // The load starts only after its handle is stored, so the callback's reset of
        // itemCoroutine always comes after this assignment.
        itemCoroutine.Start();
    }

    /// <summary>
    /// For each non-default stat, compares its value at the current forge level with the number in
    /// every row of the same type. Where a row shows less, it plays StatAnimation with the
    /// difference and writes the new value. Every row's text, minus a trailing "%", must parse as
    /// an int, or int.Parse throws FormatException. Example: row "12%" with a new value of 15 gives
    /// "+3", and the text becomes "15".
    /// </summary>
    public void SetNewStatsWitAnimation(EquipableItemData _item) {
        stats = itemPrefab.equipmentInfo.stats;

        foreach (var stat in stats) {
            if (!stat.IsDifferentFromDefault())
                continue;
            //		modify equipment with increment
            int newValue = (int)stat.GetValue(_item.GetForgeLevel(false));
            for (int i = 0; i < statsList.Count; i++) {
                int oldValue = 0;
                if (statsList[i].valueTxt.text.Contains("%")) {
                    string tmpString = statsList[i].valueTxt.text.Substring(0, statsList[i].valueTxt.text.Length - 1);
                    oldValue = int.Parse(tmpString);
                }
                else {
                    oldValue = int.Parse(statsList[i].valueTxt.text);
                }

                if (stat.GetStatType() == statsList[i].statType && oldValue < newValue) {
                    StatAnimation(statsList[i].valueTxt, newValue - oldValue);
                    statsList[i].valueTxt.text = newValue.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Sets the star count from the prefab's rarity and resizes the strip to starsBaseWidth[rarity]
    /// wide by 68 high; for example, rarity 2 takes its width from starsBaseWidth[2].
    /// </summary>
    public void SetEquipableRarityStars(RarityStars _rarityStars) {
        _rarityStars.SetRarity(itemPrefab.equipmentInfo.rarity);
        int rarity = (int)itemPrefab.equipmentInfo.rarity;
        int widthAcum = 0;
        widthAcum = starsBaseWidth[rarity];
        _rarityStars.GetComponent<RectTransform>().sizeDelta = new Vector2(widthAcum, 68);
    }
    #endregion
    #region CONSUMABLE
    /// <summary>
    /// Consumable view. Only the consumable fields and the shared preview are filled; equipable
    /// stat rows are left as they are.
    /// </summary>
    public void Open(ConsumableItemData _item) {
        base.Open();
        ShowWindow(false);
        itemConsumable = _item;
        itemPrefabConsumable = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(itemConsumable.objPath);
        SetBasicInformation(itemConsumable, false);
    }

    public void SetBasicInformation(ConsumableItemData _item, bool _isMaxLevel) {
        gameObject.SetActive(true);

        //	Get update information
        itemPrefabConsumable = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        ConsumableItemDefinition itemData = itemPrefabConsumable.GetConsumableItemDefinition();
        consumableNameTxt.text = RebornLocalization.Get(itemData.itemKey);
        RebornLocalizationExt.ArabicFix(consumableNameTxt);

        //		Modifiers
        consumableDescTxT.text = itemData.GetLocalizedDescription();
        RebornLocalizationExt.ArabicFix(consumableDescTxT);

        // Reads itemPrefabConsumable, which was refreshed just above.
        SetConsumableRarityStars(rarityStarsConsumable);
        scrollFitter.UpdateBounds();

        //		Destroy old one
        itemImg.Remove(true);

        if (itemData.is2D) {
            //			set texture
            itemImg.SetTexture(Resources.Load(itemData.model.path) as Texture);
            itemImg.transform.localScale = Vector3.one;
        }
        else {
            itemImg.transform.localScale = Vector3.one;
            //		Instantiate a new one
            InstantiateAndRenderItem(_item, (GameObject go, Texture tex) => {
                go.GetComponent<OrbitalObject>().Btn = itemImg.GetComponent<DragButton>();

                //				set texture
                itemImg.SetTexture(tex);
            });
        }
    }
    /// <summary>
    /// Uses the same width rule as the equipable stars, with the rarity read from the consumable
    /// definition.
    /// </summary>
    public void SetConsumableRarityStars(RarityStars _rarityStars) {
        ConsumableItemDefinition itemData = itemPrefabConsumable.GetConsumableItemDefinition();
        _rarityStars.SetRarity(itemData.rarity);
        int rarity = (int)itemData.rarity;
        int widthAcum = 0;
        widthAcum = starsBaseWidth[rarity];
        _rarityStars.GetComponent<RectTransform>().sizeDelta = new Vector2(widthAcum, 68);
    }
    /// <summary>
    /// Same load and render flow as the equipable overload, using the consumable manager. The one
    /// difference is that the model rotates around its pivot rather than its center.
    /// </summary>
    public void InstantiateAndRenderItem(ConsumableItemData _item, Action<GameObject, Texture> _callback) {
        ObjectRenderer.Instance.ShowPlane = true;

        itemCoroutine = GFFConsumableItemManager.Instance.CreateItemAsync(
            _item, (ConsumableItem obj) => {
                if (this == null) {
                    return;
                }

                if (_item == null) {
                    return;
                }
                if (obj == null) {
                    return;
                }

                ItemGO = obj.gameObject;

                OrbitalObject orbi = obj.gameObject.AddComponent<OrbitalObject>();

                orbi.autoRotation = true;
                ObjectRenderer.Instance.ShowPlane = false;

                RectTransform rt = itemImg.GetComponent<RectTransform>();

                Vector2 wndSize = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, rt);

                Texture tex = ObjectRenderer.Instance.OpenInstantiated(obj.gameObject, "DEFAULT_3D", (int)wndSize.x, (int)wndSize.y, 15, 1f, 30, true, false);

                orbi.ToggleRotateAroundPivot();
                _callback(obj.gameObject, tex);

                itemCoroutine = null;
            }, true, string.Empty);
        itemCoroutine.Start();
    }
    #endregion
    /// <summary>
    /// ShowWindow fades consumablesCanvasGroup opposite to itemsCanvasGroup.
    /// </summary>
    [Header("CONSUMABLES")]
    public CanvasGroup consumablesCanvasGroup;
    public RarityStars rarityStarsConsumable;
    public Text consumableNameTxt;
    public Text consumableDescTxT;
    /// <summary>
    /// The current consumable and its prefab data, set by Open(ConsumableItemData); the prefab data
    /// is also refreshed by SetBasicInformation.
    /// </summary>
    ConsumableItemData itemConsumable;
    ConsumableItemPrefab itemPrefabConsumable;

    #endregion
    #endregion
}

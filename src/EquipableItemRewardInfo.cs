/*
 * Fills one reward card for an equipable item. It shows the level, the rank, the localized name,
 * the main stat, rarity dimming, the fighter class icon and an optional quantity, and hides some
 * objects when the item is a forge wildcard. SetThumbnail creates the item asynchronously. For a
 * 2D item, the card uses the sprite's texture directly and destroys the created object. Otherwise
 * it takes a snapshot of the created object at the thumbnail's pixel size.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquipableItemRewardInfo : ChestRewardInfo
{
    // -------------------------------------------------------------------
    //  Editor Exposed variables
    // -------------------------------------------------------------------
    public Image[] rarityImgs                       = null; //! Images used to show the rarity of this item (also used as background).
    public StatDetail mainStatDetail                = null; //! StatDetail that shows the main Bonus that this item provides.
    public Image fighterTypeIcon                    = null; //! Icon that identifies the useBy value on the equipable Item.
    public Text rank;
    public Text level;
    /// <summary>
    /// Each listed object is turned off for a forge wildcard and turned on otherwise.
    /// </summary>
    public List<GameObject> forgeWildCardsObjectsToDisabled = new List<GameObject>(); //! Object to disable if if a WildCard is shown

    //======================================================================
    // MONOBEHAVIOUR METHODS
    //======================================================================

    protected override void Awake()
    {
        base.Awake();
        ObjectRenderer.GetRectTransformSizeInPixels(ThumbnailManager.Instance.hudCamera, thumbnail.transform as RectTransform);
    }
    //======================================================================
    // METHODS
    //======================================================================

    //------------------------------------------------------------------
    /// <summary>
    /// Initialize the Reward Info.
    /// </summary>
    public override void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors)
    {
        base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);

        EquipableReward equipableReward = _reward.rewardType as EquipableReward;
        EquipableItemDefinition itemDef = equipableReward.itemPrefab.GetItemDefinition() as EquipableItemDefinition;

        // Every listed object is set on each Initialize, so a reused card that previously showed a
        // wildcard is restored.
        bool showWildcards = true;

        if (itemDef.isForgeWildCard)
        {
            showWildcards = false;
        }

        for (int i = 0; i < forgeWildCardsObjectsToDisabled.Count; ++i)
        {
            forgeWildCardsObjectsToDisabled[i].SetActive(showWildcards);
        }
        level.text = itemDef.GetRelativeLevel().ToString();
        // The rank is shown one-based: a minimumRankForEquip of 0 displays "1".
        rank.text = (itemDef.minimumRankForEquip + 1).ToString();

        nameTxt.text = itemDef.GetLocalizedName();
        RebornLocalizationExt.ArabicFix(nameTxt);

        // Set the stat detail
        this.mainStatDetail.Initialize(itemDef);

        // Set the item Rarity
        for (int i = (int)itemDef.rarity + 1; i < this.rarityImgs.Length; i++)
        {
            this.rarityImgs[i].Alpha(0.2f);
        }

        // Set the fighter type icon
        this.fighterTypeIcon.sprite = FighterManager.Instance.GetClassSprite(itemDef.canBeUsedBy);

        if(value != null) {
            // The value label is used as a quantity badge here, "x" plus the count, shown only
            // above one and hidden otherwise.
            if(_reward.quantity > 1) {
                value.text = "x" + _reward.quantity.ToString();
            } else {
                value.gameObject.SetActive(false);
            }
        }
    }

    protected override void SetThumbnail()
    {
        base.SetThumbnail();
        EquipableReward equipableReward = this.Reward.rewardType as EquipableReward;
        EquipableItemData itemData = new EquipableItemData(equipableReward.itemPrefab.infoPrefabPath);

        Vector2 size = ObjectRenderer.GetRectTransformSizeInPixels(ThumbnailManager.Instance.hudCamera, thumbnail.transform as RectTransform);

        itemCoroutine = GFFEquipableItemManager.Instance.CreateItemAsync(itemData, (obj) =>
        {
            // For 2D items, the created object is only a source for its sprite texture, so it is
            // destroyed after the snapshot. The 3D branch keeps the object and passes it to
            // TakeSnapshot along with its path and the EquipableRewardInfo thumbnail ID.
            if (obj.itemPrefab.equipmentInfo.is2D)
            {
                thumbnail.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, 1f);
                GameObject.Destroy(obj.gameObject);
            }
            else
            {
                thumbnail.TakeSnapshot(itemData.objPath, obj.gameObject, EquipableRewardInfo.THUMBNAIL_ID, false, size);
            }
        });
    }
} // class EquipableItemRewardInfo

/*
 * Fills one reward card for a consumable item from the reward's definition: localized name,
 * formatted value and color, a quantity badge, the icon, and a booster duration when the item is a
 * booster. SetThumbnail builds the consumable item asynchronously. When it is ready, it takes a
 * snapshot of it into the card's thumbnail at the thumbnail's pixel size, under a fixed thumbnail
 * ID. The base class provides the shared fields used here, such as nameTxt, value and thumbnail,
 * and the itemCoroutine that holds the pending creation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConsumableRewardInfo : ChestRewardInfo
{
    // -------------------------------------------------------------------
    //  Editor Exposed variables
    // -------------------------------------------------------------------
    public Text boostersDurationLabel          = null;
    public GameObject boosterIcon              = null;
    public Image consumableImage               = null;
    public Text quantity                       = null;

    // -------------------------------------------------------------------
    //  Constants
    // ---------------------------------------------------------------------
    static string THUMBNAIL_ID = "DEFAULT"; //! ID used to get a saved thumbnail for each object shown in the thumbnail.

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
	/// Sets the TextMeshes and Images with the proper Member Vars values.
    /// </summary>
    public override void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors)
    {
        // The base class runs first, so the shared fields and the Reward it stores are ready
        // before the consumable-specific fields are filled.
        base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);

        // The casts assume the reward's type is a ConsumableReward whose prefab definition is a
        // ConsumableItemDefinition. A different type would yield null and fail on the next member
        // access.
        ConsumableReward consumableReward = _reward.rewardType as ConsumableReward;
        ConsumableItemDefinition consumableItemDefinition = consumableReward.itemPrefab.GetItemDefinition() as ConsumableItemDefinition;
        // The name, value and quantity labels are optional in the prefab and are skipped when
        // unassigned; the image and booster fields below are used without a check.
        if(nameTxt != null) {
            nameTxt.text = RebornLocalization.Get(consumableItemDefinition.itemKey);
            RebornLocalizationExt.ArabicFix(nameTxt);
        }

        if (value != null) {
            value.text = consumableItemDefinition.GetFormattedValue();
            value.color = consumableItemDefinition.valueColor;
        }

        if(quantity != null) {
            // Only quantities above one get a badge, for example "x3". A quantity of one or less
            // hides the label instead of showing "x1".
            if(_reward.quantity > 1) {
                quantity.text = string.Format("x{0}", _reward.quantity.ToString());
            } else {
                quantity.gameObject.SetActive(false);
            }
        }


        consumableImage.sprite = consumableReward.itemPrefab.consumableIcon;
        if (consumableItemDefinition.IsBooster())
        {
            boostersDurationLabel.gameObject.SetActive(true);
            boosterIcon.SetActive(true);

            ConsumableBooster consumableBooster = consumableItemDefinition as ConsumableBooster;
            // The booster's formatted duration is followed by a literal "H" suffix.
            boostersDurationLabel.text = string.Format("{0}{1}", consumableBooster.GetFormmatedDuration(), "H");
        }
        else
        {
            boostersDurationLabel.gameObject.SetActive(false);
            boosterIcon.SetActive(false);
        }
    }

    protected override void SetThumbnail()
    {
        base.SetThumbnail();
        ConsumableReward consumableReward = this.Reward.rewardType as ConsumableReward;
        ConsumableItemData itemData = new ConsumableItemData(consumableReward.itemPrefab.infoPrefabPath);
        // The thumbnail's on-screen pixel size is taken before the asynchronous creation, so the
        // snapshot is rendered at that size.
        Vector2 size = ObjectRenderer.GetRectTransformSizeInPixels(ThumbnailManager.Instance.hudCamera, thumbnail.transform as RectTransform);
        // The returned coroutine is kept in itemCoroutine while the item loads; the snapshot
        // happens only in the completion callback.
        itemCoroutine = GFFConsumableItemManager.Instance.CreateItemAsync(itemData, (obj) =>
        {
            thumbnail.TakeSnapshot(itemData.objPath, obj.gameObject, ConsumableRewardInfo.THUMBNAIL_ID, false, size);
        });
    }
} // class ConsumableRewardInfo

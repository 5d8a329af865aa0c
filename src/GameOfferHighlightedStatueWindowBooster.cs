/*
 * Fills a booster panel from an offer's first guaranteed booster. It sets a snapshot, a title made
 * of the quantity and localized name, the duration, the value and the type icon. It also colours
 * two gradients by rarity and shows an optional gem amount. The prefab lookups happen first and
 * the snapshot runs asynchronously. Objects created for snapshots stay alive in garbage until
 * Close destroys them with DestroyImmediate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferHighlightedStatueWindowBooster : MonoBehaviour
{
    private const string BOOSTER_NAME_KEY = "";

    /// <summary>
    /// Both colour arrays are indexed by the integer value of Rarity. They need an entry at every
    /// rarity used, including R5, which NONE falls back to.
    /// </summary>
    [SerializeField] private Color[] bottomColorForGradientByRarity;
    [SerializeField] private Color[] topColorForGradientByRarity;
    [SerializeField] private Thumbnail boosterThumbnail;

    [SerializeField] private GradientV2 boosterGradient;
    [SerializeField] private GradientV2 boosterArrowsGradient;

    [SerializeField] private Image boosterTypeImage;

    [SerializeField] private Text boosterValue;
    [SerializeField] private Text boosteDuration;
    [SerializeField] private Text boosterTitle;
    [SerializeField] private Text gemsQuantityText;

    [SerializeField] private Color healthTextColor;
    [SerializeField] private Color xpTextColor;

    [SerializeField] private Sprite healthBooster;
    [SerializeField] private Sprite xpBooster;
    [SerializeField] private Sprite trainingBooster;

    List<GameObject> garbage = new List<GameObject>();
    public void Initialize(ChestReward.ChestRewardInfo _offer)
    {
        // Only the first booster is used, so guaranteeBoosters must hold at least one entry or
        // this throws.
        ChestReward.ItemOrLootTable booster = _offer.guaranteeBoosters[0];
        // The rarity comes from this item prefab lookup, while the texts and type come from the
        // separate booster prefab lookup below.
        ConsumableItemPrefab ciPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(booster.itemOrPath);

        //create booster and get data
        ConsumableItemData consumableItem = new ConsumableItemData(booster.itemOrPath);
        TakeSnaptshot(consumableItem, boosterThumbnail);

        //get booster prefab
        ConsumableBoosterPrefab boosterPrefab = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(booster.itemOrPath);

        Rarity rarity = Rarity.NONE;

        //get booster rarity for the gradients
        rarity = ciPrefab.GetConsumableItemDefinition().rarity;

        //set booster title
        boosterTitle.text = string.Format("x{0} {1}",booster.quantityOrRolls.ToString(), RebornLocalization.Get(boosterPrefab.consumableDef.itemKey));

        //formtat text if arabic
        boosterTitle.ArabicFix();

        //set booster duration
        boosteDuration.text = string.Format("{0}H", boosterPrefab.consumableDef.duration);

        //set booster value
        boosterValue.text = boosterPrefab.consumableDef.GetFormattedValue();

        //set booster sprite
        BoosterType type = boosterPrefab.consumableDef.boosterType;

        // Booster types outside these three keep the previous sprite and value visibility. The
        // value text has already been written either way.
        switch (type)
        {
            case BoosterType.HEALING:

                boosterTypeImage.sprite = healthBooster;

                boosterValue.color = healthTextColor;
                boosterValue.gameObject.SetActive(true);


                break;
            case BoosterType.TRAINING:

                boosterTypeImage.sprite = trainingBooster;
                boosterValue.gameObject.SetActive(false);


                break;
            case BoosterType.XP:

                boosterTypeImage.sprite = xpBooster;

                boosterValue.color = xpTextColor;
                boosterValue.gameObject.SetActive(true);

                break;
        }



        // Both gradients take the same pair of colours for the booster's rarity.
        SetGradientColors(boosterGradient, rarity);
        SetGradientColors(boosterArrowsGradient, rarity);

        //set gems quantity
        int gemsQuantity = _offer.hardCoinsContent;

        // The gems text is optional; when it is not assigned, the gem amount is not shown. For
        // example, 50 shows "+50".
        if(gemsQuantityText!=null)
        {
            gemsQuantityText.text = string.Format("+{0}", gemsQuantity.ToString());
        }

    }

    public void Close()
    {
        for (int i = 0; i < garbage.Count; i++)
        {
            // DestroyImmediate removes the snapshot objects within this call rather than at the
            // end of the frame.
            DestroyImmediate(garbage[i]);
        }

        garbage.Clear();
    }


    void TakeSnaptshot(ConsumableItemData _item, Thumbnail _thumbail)
    {
       GFFConsumableItemManager.Instance.CreateItemAsync(_item, (ConsumableItem obj) =>
       {
           if (null != obj)
           {
               if (ThumbnailManager.Instance.hudCamera == null)
                   ThumbnailManager.Instance.Initialize();

               
               Vector2 realSize = ObjectRenderer.GetRectTransformSizeInPixels(ThumbnailManager.Instance.hudCamera, _thumbail.GetComponent<RectTransform>());
               _thumbail.TakeSnapshot(_item.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, realSize); 
               // Unlike the column view, the created booster is kept after the snapshot and only
               // destroyed by Close.
               garbage.Add(obj.gameObject);
           }
       });
   }

    void SetGradientColors(GradientV2 _gradient, Rarity _rarity)
    {
        // NONE is mapped to R5 so the colour arrays are never indexed with NONE.
        if (_rarity == Rarity.NONE) _rarity = Rarity.R5;

        _gradient.vertex1 = bottomColorForGradientByRarity[((int)_rarity)];
        _gradient.vertex2 = topColorForGradientByRarity[((int)_rarity)];
        _gradient.enabled = true;
    }
}

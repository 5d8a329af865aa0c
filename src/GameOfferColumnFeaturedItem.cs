/*
 * Fills one column of an offer with a single consumable reward. It sets the thumbnail, the
 * quantity, the rarity stars, the type icons and the value text. For boosters it also shows a
 * duration section. Initialize resolves the consumable prefab from the reward's path and starts an
 * asynchronous snapshot. It then branches on booster versus plain consumable to choose sprites,
 * colours and value text for each type. The snapshot callback renders the created item into the
 * thumbnail and destroys it straight away.
 */
using Reborn;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferColumnFeaturedItem : MonoBehaviour
{
    [SerializeField] private Thumbnail itemThumbnail;
    [SerializeField] public Image[] rarityStars;

    [SerializeField] public Color starColorOn = new Color();
    [SerializeField] private Color starColorOff = new Color();


    [SerializeField] public Color healthColor = new Color();
    [SerializeField] public Color xpColor = new Color();
  

    [SerializeField] private Sprite boosterSprite;
    [SerializeField] private Sprite consumableSprite;

    [SerializeField] private Sprite healingSprite;
    [SerializeField] private Sprite xpSprite;
    [SerializeField] private Sprite trainingSprite;

    [SerializeField] private Image itemTypeImage;
    [SerializeField] private Image consumableTypeImage;


    [SerializeField] private Text itemQuantityText;
    [SerializeField] private Text boosterDuration;
    [SerializeField] private Text itemValueText;

    [SerializeField] private GameObject TimeSection;


    public void Initialize(ChestReward.ItemOrLootTable _item)
    {
        // The item data is built from the reward's path, and its objPath is the key for every
        // prefab lookup below.
        ConsumableItemData consumableItem = new ConsumableItemData(_item.itemOrPath);
        ConsumableItemPrefab ciPrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(consumableItem.objPath);

        //if item is a booster
        if (ciPrefab.GetConsumableItemDefinition().IsBooster())
        {
        }


        Rarity rarity = ciPrefab.GetConsumableItemDefinition().rarity;


        // The snapshot finishes asynchronously; the texts and sprites below are set at once
        // without waiting for it.
        TakeSnaptshot(consumableItem, itemThumbnail);

        // For example, quantityOrRolls 3 shows "x3".
        itemQuantityText.text = string.Format("x{0}", _item.quantityOrRolls.ToString());


        // All stars are first set to starColorOff. Then indexes 0 through the rarity's hash code
        // are set to starColorOn. For example, a rarity whose hash code is 2 sets stars 0, 1 and
        // 2 to on. rarityStars needs at least that many entries, or the second loop throws.
        for (int i = 0; i < rarityStars.Length; i++)
            rarityStars[i].color = starColorOff;

        for (int i = 0; i < rarity.GetHashCode() + 1; i++)
            rarityStars[i].color = starColorOn;

        if (ciPrefab.GetConsumableItemDefinition().IsBooster())
        {
            ConsumableBoosterPrefab bPrefab = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(consumableItem.objPath);

            itemTypeImage.sprite = boosterSprite;

            TimeSection.SetActive(true);
            // For example, a duration of 24 shows "24H".
            boosterDuration.text = string.Format("{0}H",bPrefab.consumableDef.duration.ToString());

            // Only HEALING, TRAINING and XP are handled. Any other booster type keeps the previous
            // type sprite and value-text visibility.
            switch (bPrefab.consumableDef.boosterType)
            {
                case BoosterType.HEALING:

                    consumableTypeImage.sprite=healingSprite;

                    itemValueText.color = healthColor;
                    itemValueText.gameObject.SetActive(true);
                    break;
                case BoosterType.TRAINING:

                    consumableTypeImage.sprite = trainingSprite;

                    itemValueText.gameObject.SetActive(false);
                    break;
                case BoosterType.XP:

                    consumableTypeImage.sprite = xpSprite;

                    itemValueText.color = xpColor;
                    itemValueText.gameObject.SetActive(true);
                    break;
            }

            // The value text is written for every booster type, even for TRAINING where it was
            // just hidden.
            itemValueText.text = bPrefab.consumableDef.GetFormattedValue();

        }
        else
        {
            ConsumableItemPrefab cPrefab = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableItemPrefab>(consumableItem.objPath);

            switch (cPrefab.GetConsumableItemDefinition().type)
            {
                case ConsumableType.HEALING:

                    consumableTypeImage.sprite = healingSprite;

                    itemValueText.color = healthColor;
                    itemValueText.gameObject.SetActive(true);

                    // Healing values are scaled by 100 and shown with a percent sign, so 0.25
                    // shows "25 %".
                    itemValueText.text = string.Format("{0} %",(cPrefab.GetConsumableItemDefinition().value* 100).ToString());


                    break;
                case ConsumableType.TRAINING:
                    consumableTypeImage.sprite = trainingSprite;
                    itemValueText.gameObject.SetActive(false);
                    break;
                case ConsumableType.XP:
                    consumableTypeImage.sprite = xpSprite;

                    itemValueText.color = xpColor;
                    itemValueText.gameObject.SetActive(true);

                    // XP values use the same scaling without the sign, so 0.5 shows "50".
                    itemValueText.text = string.Format("{0}", (cPrefab.GetConsumableItemDefinition().value * 100).ToString());
                    break;
            }


            // Plain consumables always get the consumable icon and no duration section, whatever
            // their type.
            itemTypeImage.sprite = consumableSprite;
            TimeSection.SetActive(false);

        }

    }

    void TakeSnaptshot(ConsumableItemData _item, Thumbnail _thumbail)
    {
        GFFConsumableItemManager.Instance.CreateItemAsync(_item, (ConsumableItem obj) =>
        {
            if (null != obj)
            {
                // The camera is created lazily because measuring the thumbnail's pixel size needs
                // it.
                if (ThumbnailManager.Instance.hudCamera == null)
                    ThumbnailManager.Instance.Initialize();


                Vector2 realSize = ObjectRenderer.GetRectTransformSizeInPixels(ThumbnailManager.Instance.hudCamera, _thumbail.GetComponent<RectTransform>());
                _thumbail.TakeSnapshot(_item.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, realSize);
                // The created item only exists for the render, so the column keeps just the
                // captured image.
                Destroy(obj.gameObject);
            }
        });
    }

}

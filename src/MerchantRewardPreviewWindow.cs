/*
 * Modal preview for one merchant chest. Open stores the generator, the offer flag and a purchase
 * callback, fills the labels, loads the chest model asynchronously into a render texture, and sets
 * up the buy button with the chest cost or as free. A press comes back through
 * OnHandledClickButton, which either routes to the gem shop or the hard-coin top-up window, or
 * deducts the cost and calls ShowRewards; the top-up window reports back through
 * OnClickBuyHardWindow. ShowRewards fires the callback, logs the spend, closes every window and
 * hands a newly generated reward to the city HUD.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MerchantRewardPreviewWindow : GFFWindow
{
    /// <summary>
    /// Sprite placed on every guarantee row icon; only the tint changes with rarity.
    /// </summary>
    public Sprite TESTSPRITE;
    public GFFMultiResourceButton buyButton;
    public MerchantRewardGenerator chestRewardGenerator;

    public Text chestLevelValue;
    public Text chestItemsValue;

    public Image rarityChancesImage;

    public CustomLocalization chestNameKey;
    public CustomLocalization rarityChancesText;
    public GuaranteeItemsInModule guaranteeItemsTemplate;

    [Serializable]
    public class ChestRarityInfo
    {
        public string infoKey;
        public Sprite icon;
    }

    /// <summary>
    /// Indexed by the generator's GetChestRarity value, so it needs an entry for each rarity value
    /// in use.
    /// </summary>
    public ChestRarityInfo[] rarityChancesInfo; 

    private GameObject chestInstance;

    private Action onChestBoughtCallback;

    private bool isInOffer;

    /// <summary>
    /// Clones made by SetGuaranteeItems; destroyed and cleared in Close so reopening does not stack
    /// rows.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    public RenderTextureImage chestRenderTexture;

    private readonly string BUY_WITH_HARD_COINS_MESSAGE = "_BUY_CHEST_TO_CHEST";
    private readonly string RENDER_TO_TEXTURE_CONFIG = "PREVIEW_CHEST";

    public void Open(MerchantRewardGenerator _chestRewardGenerator, bool _isInOffer, Action _chestBoughtCallback)
    {
        base.Open();
        onChestBoughtCallback = _chestBoughtCallback;
        isInOffer = _isInOffer;
        this.chestRewardGenerator = _chestRewardGenerator;
        SetChestInfo();
        ShowChest();

        GFFResourcesCollection[] cost = chestRewardGenerator.GetChestCost();
        // Only the first cost entry is tracked; GetChestCost builds single-entry arrays for the
        // kinds it handles.
        int quantity = cost[0].quantity;

        if (_isInOffer) {
            // In an offer the chest is free, so zero is reported as spent.
            quantity = 0;
        }

        EventTracker.Instance.OpenMerchantPreviewWindow(cost[0].type.ToString(), quantity, chestRewardGenerator.GetChestNameKey ());

        if (!_isInOffer) {
            buyButton.Initialize(cost, 0f, OnHandledClickButton, "BUY", null);
        } else {
            buyButton.InitializeAsFree(OnHandledClickButton, "BUY");
        }

        buyButton.gameObject.SetActive(true);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // Dropped so that a later ShowRewards on this window does not call the previous opener's
        // callback.
        onChestBoughtCallback = null;
        if (chestInstance != null) {
            // If the model is still loading, chestInstance is null here; the load callback in
            // ShowChest then discards the object because the window is no longer active.
            Destroy (chestInstance.gameObject);
        }

        for (int i = 0; i < garbage.Count; i++) {
            Destroy (garbage [i]);
        }
        garbage.Clear ();

        ObjectRenderer.Instance.Close(true);
    }

    public void OnHandledClickButton(bool _payed)
    {
        GFFResourcesCollection[] cost = chestRewardGenerator.GetChestCost();
        
        // A false result means the player could not pay: hard-coin chests open the gems shop
        // unless the tutorial is active, other kinds open the top-up window listing the missing
        // amounts.
        if (!_payed) {
            if (chestRewardGenerator.kindOfChest == MerchantRewardGenerator.KindOfChest.HARDCOINS) {
                if (!GameFSM.Instance.IsTutorialActive ()) {
                    ShopManager.Instance.OpenShopWindows (ShopOpenModes.GEMS, "Merchant_Preview_Window", null, null);
                }
            } else {
                ResourcesCollection <ResourceTypes>[] differenceInResources = GFFResourcesManager.Instance.GetResourcesDiff (cost);
                GFFBuyHardWindow.Instance.Open (BUY_WITH_HARD_COINS_MESSAGE, OnClickBuyHardWindow, null, differenceInResources);
            }
        } else {
            if (!isInOffer) {
                // Offers deduct nothing; paid chests subtract the cost before the rewards are
                // shown.
                GFFResourcesManager.Instance.TrySubstract (cost, null);
            }

            ShowRewards();
        }
    }

    public void OnClickBuyHardWindow(bool _payed)
    {
        if(_payed)
        {
            GFFResourcesCollection[] cost = chestRewardGenerator.GetChestCost();
            GFFResourcesManager.Instance.TrySubstract (cost, null);

            // Logs the hard coins spent in the top-up window under a lower-case label such as
            // Merchant_Chest_challenge_low.
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, GFFBuyHardWindow.Instance.hardButton.TotalHardCost, EventTracker.ResourcesEventsTypes.Merchant,"Merchant_Chest_"+ chestRewardGenerator.kindOfChest.ToString().ToLower() +"_"+ chestRewardGenerator.chestQuality.ToString().ToLower());
            ShowRewards();
        }
    }

    public void SetChestInfo()
    {
        ChestReward.ChestRewardInfo chestRewardInfo = chestRewardGenerator.GetChestRewardInfo();
        chestNameKey.SetKey(chestRewardGenerator.GetChestNameKey());
        // The level is shown one-based, so internal level 0 displays as 1.
        chestLevelValue.text = (chestRewardGenerator.GetChestLevel() + 1).ToString();
        chestItemsValue.text = String.Format("x{0}", chestRewardGenerator.GetNumberOfItemsInRewardChest (chestRewardInfo).ToString());
        rarityChancesImage.sprite = rarityChancesInfo[chestRewardGenerator.GetChestRarity()].icon;
        rarityChancesText.SetKey(rarityChancesInfo[chestRewardGenerator.GetChestRarity()].infoKey);
        SetGuaranteeItems (chestRewardInfo);
    }

    private void SetGuaranteeItems (ChestReward.ChestRewardInfo _chestRewardInfo)
    {
        for (int i = 0; i < _chestRewardInfo.guaranteeEquipable.Count; i++) {
            // The template is activated only while cloning so each clone starts active, then
            // hidden again so that only the clones appear.
            guaranteeItemsTemplate.gameObject.SetActive (true);
            GuaranteeItemsInModule guaranteeItem = Instantiate (guaranteeItemsTemplate);
            guaranteeItem.transform.SetParent (guaranteeItemsTemplate.transform.parent, false);
            guaranteeItem.icon.sprite = TESTSPRITE;
            guaranteeItem.icon.color = GFFEquipableItemManager.Instance.GetColorForRarity (_chestRewardInfo.guaranteeEquipable[i].rarity);
            guaranteeItem.value.text = string.Format ("x{0}", _chestRewardInfo.guaranteeEquipable[i].quantityOrRolls);
            garbage.Add (guaranteeItem.gameObject);
            guaranteeItemsTemplate.gameObject.SetActive (false);
        }
    }

    public void ShowRewards()
    {
        // Must run before Close, which clears the callback.
        if(onChestBoughtCallback != null)
            onChestBoughtCallback();

        if (!isInOffer) {
            EventTracker.Instance.RemoveResources(chestRewardGenerator.GetChestCost(), EventTracker.ResourcesEventsTypes.Merchant, "Merchant_Chest_" + chestRewardGenerator.kindOfChest.ToString().ToLower() +"_"+ chestRewardGenerator.chestQuality.ToString().ToLower());
        }

        if (chestRewardGenerator.kindOfChest != MerchantRewardGenerator.KindOfChest.HARDCOINS) {
            // Only token chests record an open time, stamped with the server time; hard-coin
            // chests skip it.
            GameFSM.gameData.AddOpenChest (chestRewardGenerator.GetChestNameKey(), TimeManager.Instance.GetServerTime() );
        }

        // Close does not clear chestRewardGenerator, so the reward below can still be generated
        // after the window is closed.
        Close();

        GFFWindow.CloseAll();

        string chestPrefabPath = chestRewardGenerator.GetChestModelPath();

		// The reward is generated here, at purchase time, not when the preview opened.
		CityHud.Instance.OpenMerchantsRewardsWindow(chestRewardGenerator.GenerateMerchantReward(), chestPrefabPath);
    }

    public void ShowChest() {
        StartCoroutine(CityHud.Instance.merchantWindow.CreateChestAsync(chestRewardGenerator.GetChestModelPath(), (GameObject obj) => {

            // The load finishes later; if the window was destroyed (Unity's null check) or hidden
            // meanwhile, the model is discarded rather than kept.
            if(this == null )
            {
                Destroy(obj);
                return;
            }
            else if (!gameObject.activeSelf)
            {
                Destroy(obj);
                return;
            }

            chestInstance = obj;

            RectTransform rectTransform = chestRenderTexture.GetComponent<RectTransform>();
            
            // The render texture matches the on-screen pixel size of the target rect as seen by
            // the HUD camera.
            Vector2 pixelsSize = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, rectTransform);

            var previewTexture = ObjectRenderer.Instance.OpenInstantiated(chestInstance.gameObject, RENDER_TO_TEXTURE_CONFIG, (int)pixelsSize.x, (int) pixelsSize.y, 
                15, 1, 30, true, false);

            chestRenderTexture.SetTexture(previewTexture);
        }));
    }
}

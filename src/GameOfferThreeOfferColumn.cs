/*
 * Builds one column of a three-offer shop window and turns its purchase into a delivered reward.
 * Initialize must run first: it stores the offer data, generates the reward once, binds the in-app
 * item to the buy button and fills the featured, highlighted and remaining-content views. OnEnable
 * and OnDisable attach the click and purchase-success handlers to that button. A click records the
 * offer in ShopOffersManager; a successful purchase marks the offer consumed, hands the stored
 * reward to the window that fits the current scene, and closes the three-offers layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameOfferThreeOfferColumn : MonoBehaviour
{
    #region FIELDS ----------------------------------------
    [SerializeField] private ChestRewardGenerator rewardGenerator;
    [SerializeField] private GladiatorHeroesShopItemButton buyButton;
    [SerializeField] private GameOfferColumnFeaturedItem featuredItem;
    [SerializeField] private GameOfferColumnHighlightedItems highlightedItems;
    [SerializeField] private GameOfferWindowContentWithScroll randomContent;
    private ChestReward.ChestRewardInfo offer;
    private string offerId;
    private string offerConsumeId;
    private bool isStarterPack;
    /// <summary>
    /// Replaced in Initialize by CreateReward, so a purchase delivers the registry generated when
    /// the column was set up, not one rolled at purchase time.
    /// </summary>
    private RewardsRegistry reward = new RewardsRegistry();
    /// <summary>
    /// Filled by highlightedItems and then read by randomContent so entries already shown there are
    /// left out of the scrolling list; nothing in this class clears it, so repeated Initialize
    /// calls add to the same list.
    /// </summary>
    private List<ChestReward.ItemOrLootTable> alredyShow = new List<ChestReward.ItemOrLootTable>();
    #endregion
    
    #region METHODS ----------------------------------------
    /// <summary>
    /// CreateReward reads offer and offerId, so those fields are assigned before it is called.
    /// </summary>
    public void Initialize(ChestReward.ChestRewardInfo _offer, string _inAppId, string _offerId, string _offerConsumeId, bool _isStarterPack)
    {
        offer = _offer;
        offerId = _offerId;
        offerConsumeId = _offerConsumeId;
        isStarterPack = _isStarterPack;
        reward = CreateReward();
        buyButton.shopItem = ShopManager.Instance.GetItemFromId(_inAppId);
        buyButton.Init();
        // Only the first highlighted entry is featured, so the offer needs at least one
        // highlighted item.
        featuredItem.Initialize(_offer.highlightedItem[0]);
        // Passed by ref so the entries highlightedItems adds are visible here and become the
        // exclusions for randomContent on the next line.
        highlightedItems.Initialize(_offer, ref alredyShow);
        randomContent.Initialize(_offer, alredyShow);
    }

    /// <summary>
    /// Subscribes through buyButton, so it must be assigned in the inspector; OnDisable removes the
    /// same handlers so a disabled column gets no clicks or purchase callbacks.
    /// </summary>
    public void OnEnable()
    {
        buyButton.buyButton.OnClickEvent += OnClickBuyButton;
        buyButton.OnPurchaseSuccesfull += OnPurchaseSuccesfull;
    }
    
    public void OnDisable()
    {
        buyButton.buyButton.OnClickEvent -= OnClickBuyButton;
        buyButton.OnPurchaseSuccesfull -= OnPurchaseSuccesfull;

    }

    public void Close()
    {
        highlightedItems.Close();
        randomContent.Close();
    }

    /// <summary>
    /// Generates chest contents for the offer at the player's tweaked metalevel, merges them into a
    /// fresh registry with the chest path, and flags the result as a paid gift whose analytics id
    /// is offerId.
    /// </summary>
    public RewardsRegistry CreateReward()
    {
        var rewardToFill = new RewardsRegistry();
        var metalevel = 0;
        // With no GameFSM instance the metalevel falls back to a fixed 50 instead of reading game
        // data.
        if (GameFSM.Instance != null)
        {
            metalevel = GameFSM.gameData.GetFightersTweakedMetalevel();
        }
        else
        {
            metalevel = 50;
        }
        var path = "MerchantChest/Merchant_SpecialOffer_Chest_Prefab";
        var chestReward = new RewardsRegistry();
        chestReward = rewardGenerator.GenerateReward(offer, metalevel, path, false, true);
        rewardToFill.chestPath = path;
        
        rewardToFill.Merge(chestReward);
        rewardToFill.isAGift = true;
        rewardToFill.sendAnalitycs = true;
        rewardToFill.analitycsId = offerId;
        rewardToFill.isPayment = true;
        
        return rewardToFill;
    }

    /// <summary>
    /// Stores offer id, contents and consume id in ShopOffersManager and tracks the attempt before
    /// the purchase itself completes.
    /// </summary>
    private void OnClickBuyButton(GameObject _source)
    {
        ShopOffersManager.Instance.SetBoughtOfferId(offerId);
        ShopOffersManager.Instance.SetBoughtOfferContent(offer);
        ShopOffersManager.Instance.SetConsumeOfferId(offerConsumeId);
        EventTracker.Instance.TryingToBuyInApp(offerId);
    }
    
    /// <summary>
    /// The starter pack is tracked by a single flag on game data; any other offer is tracked by
    /// adding offerConsumeId to the consumed list.
    /// </summary>
    private void OnPurchaseSuccesfull()
    {
        var state = GameFSM.Instance.ActualGameStateBasedOnCurrentScene();
        if (isStarterPack)
        {
            GameFSM.gameData.isStarterPackConsumed = true;
        }
        else
        {
            GameFSM.gameData.AddOfferToConsumedOffer(offerConsumeId);
        }        
        // City opens the pending rewards window and WorldMap the map rewards window, each closing
        // the shop first.
        if (state == GameFSM.GameStates.City)
        {
            GladiatorShopWindows.Instance.Close(null);
            CityHud.Instance.OpenPendingRewardsWindow(reward);
        }
        else if (state == GameFSM.GameStates.WorldMap)
        {
            GladiatorShopWindows.Instance.Close(null);
            MapHud.Instance.worldMapRewardsWindow.Open(reward);
        }
        else
        {
            // In any other scene the hard coins are taken out of the reward and added to resources
            // at once, and the rest is stored as a pending reward.
            var gemsIncrease = reward.GetNumberOfHardCoinsAndRemoveFromReward();
            GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, gemsIncrease, null, true, true, true);
            GameFSM.gameData.StorePendingReward(reward);
            GladiatorShopWindows.Instance.Close(null);
        }
        GladiatorShopWindows.Instance.offerWindow.threeOffersLayout.Close(true);
    }

    /// <summary>
    /// Same flow as OnPurchaseSuccesfull with the shop item as argument; in the City branch it also
    /// stores the reward as pending before opening the rewards window.
    /// </summary>
    private void OnPurchaseEditorSuccesfull(BravoShopItem _item)
    {
        var state = GameFSM.Instance.ActualGameStateBasedOnCurrentScene();
        if (isStarterPack)
        {
            GameFSM.gameData.isStarterPackConsumed = true;
        }
        else
        {
            GameFSM.gameData.AddOfferToConsumedOffer(offerConsumeId);
        }
        if (state == GameFSM.GameStates.City)
        {
            GladiatorShopWindows.Instance.Close(null);
            GameFSM.gameData.StorePendingReward(reward);
            CityHud.Instance.OpenPendingRewardsWindow(reward);
        }
        else if (state == GameFSM.GameStates.WorldMap)
        {
            GladiatorShopWindows.Instance.Close(null);
            MapHud.Instance.worldMapRewardsWindow.Open(reward);
        }
        else
        {
            var gemsIncrease = reward.GetNumberOfHardCoinsAndRemoveFromReward();
            GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, gemsIncrease, null, true, true, true);
            GameFSM.gameData.StorePendingReward(reward);
            GladiatorShopWindows.Instance.Close(null);
        }
        GladiatorShopWindows.Instance.offerWindow.threeOffersLayout.Close(true);
    }

    #endregion
} 

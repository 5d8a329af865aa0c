/*
 * Drives a single-purchase game offer window. Open binds the offer, sets up the buy button from
 * the offer's first in-app id and starts a once-per-second countdown that closes the window at the
 * server-side expiry. Buttons are wired in OnEnable and unwired in OnDisable, so handlers only
 * react while the window is active. A successful purchase builds the reward from whatever content
 * SetContentToCreateReward last stored, marks the offer consumed, closes the window and then
 * routes the reward by the current game state. Subclasses call the protected helpers during Open
 * to pick a highlighted statue and booster, and both helpers record their picks in itemsShown,
 * which Close empties.
 */
using Reborn.TaskManaging;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowLayoutBase : MonoBehaviour
{
    public delegate void OnClose();

    [SerializeField] private ChestRewardGenerator rewardGenerator;
    [SerializeField] private Text titleText;
    [SerializeField] private Text timerText;
    [SerializeField] private GameObject timer;
    [SerializeField] public GladiatorHeroesShopItemButton buyButton;
    [SerializeField] private RebornButton closeButton;

    /// <summary>
    /// Read by Close to decide whether the whole shop window set closes or only its offer window.
    /// </summary>
    private bool openFromStore;

    public event OnClose OnCloseWindow;

    /// <summary>
    /// Content that the next CreateReward generates from; replaced by SetContentToCreateReward.
    /// </summary>
    protected ChestReward.ChestRewardInfo contentToCreateReward = new ChestReward.ChestRewardInfo();
    /// <summary>
    /// Reward from the last purchase, kept in a field so AddHardCoinsAndStoreTheReward can strip
    /// its hard coins after routing.
    /// </summary>
    protected RewardsRegistry reward = new RewardsRegistry();

    protected GameOffer currentOffer;
    protected ChestReward.ChestRewardInfo offerContent = new ChestReward.ChestRewardInfo();
    /// <summary>
    /// Analytics id, normally the offer id plus an index suffix; read by the buy click and copied
    /// into the generated reward.
    /// </summary>
    protected string offerIdToAnalitycs;
    /// <summary>
    /// Entries already chosen for highlighted display; subclasses hand it to their content views
    /// and Close clears it.
    /// </summary>
    protected List<ChestReward.ItemOrLootTable> itemsShown = new List<ChestReward.ItemOrLootTable>();


    /// <summary>
    /// Subscribes here and unsubscribes in OnDisable so a hidden window ignores button and purchase
    /// events; overrides must call the base to keep this pairing.
    /// </summary>
    protected virtual void OnEnable()
    {
        buyButton.buyButton.OnClickEvent += OnClickBuyButton;
        closeButton.OnClickEvent += OnCliCkCloseButton;
        buyButton.OnPurchaseSuccesfull += OnPurchaseSuccesfull;
    }

    protected virtual void OnDisable()
    {
        buyButton.buyButton.OnClickEvent -= OnClickBuyButton;
        closeButton.OnClickEvent -= OnCliCkCloseButton;
        buyButton.OnPurchaseSuccesfull -= OnPurchaseSuccesfull;
    }

    public virtual void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false)
    {
        gameObject.SetActive(true);
        offerIdToAnalitycs = _offer.properties.id;
        currentOffer = _offer;
        offerContent = new ChestReward.ChestRewardInfo();
        offerContent = currentOffer.content.offer1;
        // Replaces the bare id set above with "<id>_1" and makes offer1 the content to reward, the
        // default that multi-offer subclasses may change afterwards.
        SetContentToCreateReward(currentOffer.content.offer1, 1);
        buyButton.shopItem = ShopManager.Instance.GetItemFromId(currentOffer.properties.inApp1Id);
        buyButton.Init();
        titleText.text = RebornLocalization.Get(_titleKey);
        titleText.ArabicFix();
        openFromStore = _openFromStore;
        // Runs SetTimer now and then every second until Close cancels it; it runs even when the
        // timer object is hidden below, so expiry still closes the window.
        InvokeRepeating("SetTimer", 0, 1);

        if (currentOffer.properties.showDuration)
            timer.SetActive(true);
        else timer.SetActive(false);
    }

    /// <summary>
    /// Clears itemsShown and stops the countdown so a later Open starts fresh. Opened outside the
    /// store, the whole shop window set is closed; from the store, only its offer window closes,
    /// and only if the shop instance exists. OnCloseWindow listeners are notified last.
    /// </summary>
    public virtual void Close(bool _withAnimation = true)
    {
        gameObject.SetActive(false);
        itemsShown.Clear();
        CancelInvoke("SetTimer");
        if (!openFromStore)
            GladiatorShopWindows.Instance.Close();
        else if (GladiatorShopWindows.Instance != null) GladiatorShopWindows.Instance.CloseOfferWindow();

        if (OnCloseWindow != null) OnCloseWindow();
    }

    public void SetContentToCreateReward(ChestReward.ChestRewardInfo content, int index)
    {
        contentToCreateReward = content;
        offerIdToAnalitycs = string.Format("{0}_{1}", currentOffer.properties.id, index.ToString());
    }

    /// <summary>
    /// Generates a reward from contentToCreateReward at the player's tweaked metalevel, falling
    /// back to 50 when no game data is loaded. The result is merged into a fresh registry flagged
    /// as a paid gift that sends analytics under offerIdToAnalitycs.
    /// </summary>
    public RewardsRegistry CreateReward()
    {
        RewardsRegistry theResult = new RewardsRegistry();
        int metalevel = 0;
        if (GameFSM.gameData != null)
            metalevel = GameFSM.gameData.GetFightersTweakedMetalevel();
        else
            metalevel = 50;

        string chestPath = "MerchantChest/Merchant_SpecialOffer_Chest_Prefab";

        RewardsRegistry generatedReward = new RewardsRegistry();
        generatedReward = rewardGenerator.GenerateReward(contentToCreateReward, metalevel, chestPath, false, true);

        generatedReward.isAGift = true;
        theResult.isAGift = true;

        theResult.chestPath = chestPath;
        theResult.Merge(generatedReward);
        theResult.sendAnalitycs = true;
        theResult.analitycsId = offerIdToAnalitycs;
        theResult.isPayment = true;

        return theResult;
    }

    /// <summary>
    /// Returns the index of the highest-ranked guaranteed statue, ranking wood 2 up to equipped 6,
    /// and adds that entry to itemsShown once. For [Marble, Gold, Wood] the ranks are 3, 5, 2, so
    /// index 1 is returned. A path outside the switch keeps the previous entry's rank. Because the
    /// test is strict, ties and unranked entries never displace the current best, so the first
    /// entry wins when none match. Needs at least one statue: with an empty list the access after
    /// the loop throws.
    /// </summary>
    protected int GetBetterStatueIndexAndAddedToProcessList()
    {
        int statueRank = 0;
        int bestRank = 0;
        int indexResult = 0;
        for (int i = 0; i < offerContent.guaranteeStatues.Count; i++)
        {
            switch (offerContent.guaranteeStatues[i].itemOrPath)
            {
                case "Statues/Fighter_Statue_Wood":
                    statueRank = 2;
                    break;
                case "Statues/Fighter_Statue_Marble":
                    statueRank = 3;
                    break;
                case "Statues/Fighter_Statue_Silver":
                    statueRank = 4;
                    break;
                case "Statues/Fighter_Statue_Gold":
                    statueRank = 5;
                    break;
                case "Statues/Fighter_Statue_Equiped":
                    statueRank = 6;
                    break;
                default:
                    break;
            }
            if (statueRank > bestRank)
            {
                bestRank = statueRank;
                indexResult = i;
            }
        }
        if (!itemsShown.Contains(offerContent.guaranteeStatues[indexResult]))
            itemsShown.Add(offerContent.guaranteeStatues[indexResult]);
        return indexResult;
    }

    /// <summary>
    /// Picks the booster to highlight. A candidate replaces the current choice only if its rarity
    /// is at least the chosen rarity and its base loot weight is strictly lower. With A(R1, weight
    /// 10), B(R2, 20) and C(R2, 5), A is taken first, B is skipped because 20 is not below 10, and
    /// C wins. The list itself is left unchanged. The pick is appended to itemsShown without a
    /// duplicate check, and an empty list throws at the index access.
    /// </summary>
    protected ChestReward.ItemOrLootTable GetBetterBoosterAndRemoveFromList(List<ChestReward.ItemOrLootTable> _boosters)
    {
        ChestReward.ItemOrLootTable result = new ChestReward.ItemOrLootTable();

        Rarity boosterRarity = Rarity.R1;
        Rarity bestRarity = Rarity.R1;
        int indexResult = 0;
        float itemLootWeight = float.MaxValue;
        for (int i = 0; i < _boosters.Count; i++)
        {
            // Each booster prefab is looked up by its path and must carry an AutoDynamicLootItem,
            // whose base weight is read below.
            ConsumableBoosterPrefab booster = GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(_boosters[i].itemOrPath); ;

            boosterRarity = booster.GetRarity();


            if (boosterRarity >= bestRarity)
            {
                if (booster.GetComponent<AutoDynamicLootItem>().baseLootWeight < itemLootWeight)
                {
                    bestRarity = boosterRarity;
                    indexResult = i;
                    itemLootWeight = booster.GetComponent<AutoDynamicLootItem>().baseLootWeight;
                }
            }
        }
        result = _boosters[indexResult];
        itemsShown.Add(result);
        return result;
    }

    /// <summary>
    /// Compares the offer's expiry with server time rather than the device clock; at or past expiry
    /// it closes the window, which also cancels this repeating call.
    /// </summary>
    void SetTimer()
    {
        DateTime dt = TimeManager.Instance.GetServerTime();
        TimeSpan timeSpan = currentOffer.properties.expireDate - dt;

        if (timeSpan.TotalSeconds > 0)
        {
            timerText.text = Task<ResourceTypes>.GetSpecialFormatedTime((float)timeSpan.TotalSeconds);
        }
        else
        {
            Close();
        }
    }

    public void OnCliCkCloseButton(GameObject _source)
    {
        Close();
    }

    /// <summary>
    /// Records the offer id, content and consume id on the offers manager before the store purchase
    /// starts, so purchase handling elsewhere can read them.
    /// </summary>
    public void OnClickBuyButton(GameObject _source)
    {
        ShopOffersManager.Instance.SetBoughtOfferId(offerIdToAnalitycs);
        ShopOffersManager.Instance.SetBoughtOfferContent(currentOffer.content.offer1);
        ShopOffersManager.Instance.SetConsumeOfferId(currentOffer.properties.consumeId);
        EventTracker.Instance.TryingToBuyInApp(offerIdToAnalitycs);
    }

    /// <summary>
    /// Builds the reward and marks the offer consumed before Close, then routes the reward. In the
    /// city, if the top window is a gladiator presentation or the city is in its minigame state,
    /// hard coins are granted and the rest is stored as pending; otherwise the city's
    /// pending-rewards window opens. On the world map, the map's rewards window opens. In any other
    /// state, coins are granted and the rest is stored.
    /// </summary>
    public void OnPurchaseSuccesfull()
    {
        var gameState = GameFSM.Instance.ActualGameStateBasedOnCurrentScene();

        reward = CreateReward();

        // Starter packs are tracked by a single flag; every other offer is recorded by its consume
        // id.
        if (this.currentOffer.isStarterPack)
        {
            GameFSM.gameData.isStarterPackConsumed = true;
        }
        else
        {
            GameFSM.gameData.AddOfferToConsumedOffer(this.currentOffer.properties.consumeId);
        }

        Close();

        if (gameState == GameFSM.GameStates.City)
        {
            if (GFFWindow.GetOpenedWindows() > 0)
            {
                if (GFFWindow.GetCurrentOpenedWindow().GetComponent<GladiatorPresentationWindow>() != null ||
                    CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.minigameState)
                {
                    AddHardCoinsAndStoreTheReward();
                    return;
                }
            }
            GladiatorShopWindows.Instance.Close();
            CityHud.Instance.OpenPendingRewardsWindow(reward);
            return;
        }

        if (gameState == GameFSM.GameStates.WorldMap)
        {
            GladiatorShopWindows.Instance.Close();
            MapHud.Instance.worldMapRewardsWindow.Open(reward);
            return;
        }

        AddHardCoinsAndStoreTheReward();
    }

    /// <summary>
    /// Follows the same routing as OnPurchaseSuccesfull and does not read the shop item it
    /// receives. Its city branch also stores the reward as pending before opening the
    /// pending-rewards window.
    /// </summary>
    public void OnPurchaseEditorSuccesfull(BravoShopItem _item)
    {
        var gameState = GameFSM.Instance.ActualGameStateBasedOnCurrentScene();

        reward = CreateReward();

        if (this.currentOffer.isStarterPack)
        {
            GameFSM.gameData.isStarterPackConsumed = true;
        }
        else
        {
            GameFSM.gameData.AddOfferToConsumedOffer(this.currentOffer.properties.consumeId);
        }

        Close();

        if (gameState == GameFSM.GameStates.City)
        {
            if (GFFWindow.GetOpenedWindows() > 0)
            {
                if (GFFWindow.GetCurrentOpenedWindow().GetComponent<GladiatorPresentationWindow>() != null ||
                    CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.minigameState)
                {

                    AddHardCoinsAndStoreTheReward();
                    return;

                }
            }
            GladiatorShopWindows.Instance.Close();
            GameFSM.gameData.StorePendingReward(reward);
            CityHud.Instance.OpenPendingRewardsWindow(reward);
            return;
        }

        if (gameState == GameFSM.GameStates.WorldMap)
        {
            GladiatorShopWindows.Instance.Close();
            MapHud.Instance.worldMapRewardsWindow.Open(reward);
            return;
        }

        AddHardCoinsAndStoreTheReward();
    }


    /// <summary>
    /// Takes the hard coins out of the reward and adds them straight to the player's resources, so
    /// the stored pending reward holds only the rest; then closes the shop windows.
    /// </summary>
    void AddHardCoinsAndStoreTheReward()
    {
        int hardCoinsToAdd = reward.GetNumberOfHardCoinsAndRemoveFromReward();
        GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, hardCoinsToAdd);
        GameFSM.gameData.StorePendingReward(reward);
        GladiatorShopWindows.Instance.Close();
    }
}

/*
 * Runs the post-match window where the player spends keys to open chests, then leaves the combat.
 * Open slides the panels in, builds one rarity card per reward and one key icon per available key,
 * and only then lets the controller open chests. Each chest opening fires HandleOnChestOpened,
 * which shows the reward, removes one rarity card and one key, and, once keys reach zero, offers
 * more keys and shows the exit buttons. Extra keys come from a rewarded video, a hard-coin
 * purchase or a VIP purchase, and each one rebuilds the key icons. Close unsubscribes from the
 * controller and asks it to claim the rewards.
 */
using GladiatorManager.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MultiChestsRewardsWindow : GFFWindow
{
    public RebornButton nextButton;
    public Text nextButtonText;
    public RebornButton checkpointExitButton;
    public RebornButton giveUpButton;
    public RebornButton backToMapButton;
    [SerializeField]
    private GameObject userIsVIPPlate;
    [SerializeField]
    private RebornButton becomeVIPAdvertButton;
    [SerializeField]
    private BravoShopItem subscriptionItem;
    public RectTransform upperTr;
    public RectTransform lowerTr;
    public RarityCard referenceRarityCard;
    public ChestKey referenceKey;
    public ChestKey VIPReferenceKey;
    public RectTransform buyMoreKeysParent;
    public GFFBuyHardButton buyMoreKeys;
    public Text hardCoinsText;
    public RebornButton buyMoreButton;
    public RebornButton watchVideo;
    public ChestRewardInfo resourceRewardInfo;
    public ChestRewardInfo orbRewardInfo;
    public ChestRewardInfo equipableRewardInfo;
    public ChestRewardInfo statueRewardInfo;
    public ChestRewardInfo consumableRewardInfo;
    public ChestRewardInfo tintRewardInfo;
    [SerializeField]
    private MultiChestsAvailableKeysForButtons[] availableKeysButtons = new MultiChestsAvailableKeysForButtons[2];
    /// <summary>
    /// Key icons on screen, kept in creation order; ConsumeKey removes them by index using the
    /// controller's available-key count, so this list must stay in step with that count.
    /// </summary>
    private List<ChestKey> keys = new List<ChestKey>();
    private MultiChestsController multiChestController;
    private Camera hudCamera, mainCamera;
    /// <summary>
    /// Rewards grouped by rarity, used only to build the rarity cards in CreateRarityCards.
    /// </summary>
    private Dictionary<Rarity, List<RewardCollection>> orderedRarityCards = new Dictionary<Rarity, List<RewardCollection>>();
    /// <summary>
    /// Live rarity cards; ConsumeRarityCard removes one per opened chest, and the remaining count
    /// is sent to the key purchase analytics.
    /// </summary>
    private List<RarityCard> rarityCards = new List<RarityCard>();

    /// <summary>
    /// Captured in Open so that each slide-in of the buy-keys panel starts from the same resting
    /// place.
    /// </summary>
    private Vector3 buyMoreKeysParentOriginalPosition;

    /// <summary>
    /// Holds the slide-in tween so ToggleMoreKeysGroup can skip a second slide-in while the first
    /// is still playing.
    /// </summary>
    private Tween keysPanelAnimation;

    /// <summary>
    /// Number of paid key packs bought in this window; it indexes buyKeysHardCoinCost to price the
    /// next pack.
    /// </summary>
    private int buyKeysCount;

    public bool VideoAlreadyWatched { get; private set; }

    /// <summary>
    /// Set when a video is requested and cleared when the rewarded-video callback arrives, so
    /// repeated taps don't request a second video.
    /// </summary>
    private bool watchingVideo;

    protected override void Awake()
    {
        // cacheamos la camara del hud
        base.Awake();

        // If no object carries this tag, hudCamera stays null and reward cards can't be placed on
        // the HUD.
        var canvas = GameObject.FindGameObjectWithTag("HudCamera");
        if (canvas != null)
        {
            hudCamera = canvas.GetComponent<Canvas>().worldCamera;
        }

        mainCamera = Camera.main;

        // Inicializamos la variable
        VideoAlreadyWatched = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Añadimos los listeners
        nextButton.OnClickEvent += OnClaimTouch;
        watchVideo.OnClickEvent += WatchVideoHandler;
        buyMoreButton.OnClickEvent += BuyMoreClickHandler;
        GFFAdsManager.OnRewardedVideo += HandleOnRewardedVideo;
        checkpointExitButton.OnClickEvent += CheckpointExitButton_OnClickEvent;
        giveUpButton.OnClickEvent += GiveUpButton_OnClickEvent;
        backToMapButton.OnClickEvent += BackToMapButton_OnClickEvent;
        becomeVIPAdvertButton.OnClickEvent += OnBecomVIPButtonClicked;
        GFFResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
        ShopManager.Instance.OnGHPurchaseSuccesfull += OnVIPPurchaseSuccesfull;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Eliminamos la suscripción
        nextButton.OnClickEvent -= OnClaimTouch;
        watchVideo.OnClickEvent -= WatchVideoHandler;
        buyMoreButton.OnClickEvent -= BuyMoreClickHandler;
        GFFAdsManager.OnRewardedVideo -= HandleOnRewardedVideo;
        checkpointExitButton.OnClickEvent -= CheckpointExitButton_OnClickEvent;
        giveUpButton.OnClickEvent -= GiveUpButton_OnClickEvent;
        backToMapButton.OnClickEvent -= BackToMapButton_OnClickEvent;
        becomeVIPAdvertButton.OnClickEvent -= OnBecomVIPButtonClicked;

        // The manager instances may already be gone when this runs, so each unsubscribe is skipped
        // if its instance is null.
        if (GFFResourcesManager.Instance != null)
        {
            GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
        }

        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.OnGHPurchaseSuccesfull -= OnVIPPurchaseSuccesfull;
        }
    }

    /// <summary>
    /// Método que se encarga de crear las cartas y las claves
    /// </summary>
    public void Open(MatchResult _result, MultiChestsController _multiChestController)
    {
        base.Open();
        // Hides both templates; CreateRarityCards and CreateKeys turn the templates on only long
        // enough to clone them.
        referenceRarityCard.transform.parent.gameObject.SetActive(false);
        referenceKey.gameObject.SetActive(false);
        multiChestController = _multiChestController;

        // Escondemos y desactivamos
        ToggleMoreKeysGroup(false, false);

        // The resting positions are saved before the panels are pushed off screen, so the tweens
        // can move them back.
        var upperPos = upperTr.localPosition;
        var lowerPos = lowerTr.localPosition;

        // Moves the upper panel up by its own height and the lower panel down by its own height,
        // so each slides in from off screen.
        upperTr.localPosition += new Vector3(0, upperTr.rect.height, 0);
        lowerTr.localPosition -= new Vector3(0, lowerTr.rect.height, 0);
        lowerTr.gameObject.SetActive(false);
        float duration = 0.5f;
        upperTr.DOLocalMove(upperPos, duration).SetEase(Ease.OutCubic);
        // Cards and keys are built only when the lower panel starts moving, and chests can be
        // opened only after the last key has appeared.
        lowerTr.DOLocalMove(lowerPos, duration).SetEase(Ease.OutCubic).OnStart(() =>
        {
            lowerTr.gameObject.SetActive(true);
            CreateRarityCards();
            var availableKeys = multiChestController.AvailableKeys;
            for (int i = 0; i < availableKeysButtons.Length; i++)
            {
                availableKeysButtons[i].Setup(multiChestController.UsedKeys);
            }
            var vipKeyAdd = multiChestController.VIPKeyAdded;
            CreateKeys(availableKeys, vipKeyAdd, () =>
            {
                _multiChestController.ToggleCanOpenChests(true);
            });
        }).OnComplete(() =>
        {
        });

        // Close removes this handler, so each Open must be matched by a Close.
        multiChestController.OnChestOpened += HandleOnChestOpened;

        // The first pack is priced at buyKeysHardCoinCost[0]; BuyMoreKeysHandler raises the index
        // after each purchase.
        buyMoreKeys.Initialize("GET_MORE_KEYS", "MultiChests Buy More Keys", BuyMoreKeysHandler, multiChestController.buyKeysHardCoinCost[0]);
        hardCoinsText.text = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN).ToString();

        buyMoreKeysParentOriginalPosition = buyMoreKeysParent.localPosition;

        // The exit buttons stay hidden while keys remain; HandleOnChestOpened shows them once the
        // keys run out.
        ToggleExitButtons(false);
        ToggleVIPStatus(true);
    }

    /// <summary>
    /// Método que se ejecuta cuando se abre un cofre
    /// </summary>
    private void HandleOnChestOpened(ChestController _chest, RewardCollection _reward, int _keys)
    {
        // Obtenemos el tipo de recompensa y lo guardamos para mostrarlo en la pangtalla
        if (_reward.rewardType.GetType() == typeof(ResourceReward)) { CreateRewardInfoCard<ResourceReward>(_reward, resourceRewardInfo, _chest.transform.position); }
        else if (_reward.rewardType.GetType() == typeof(EquipableReward)) { CreateRewardInfoCard<EquipableReward>(_reward, equipableRewardInfo, _chest.transform.position); }
        else if (_reward.rewardType.GetType() == typeof(OrbReward)) { CreateRewardInfoCard<OrbReward>(_reward, orbRewardInfo, _chest.transform.position); }
        else if (_reward.rewardType.GetType() == typeof(StatueSO)) { CreateRewardInfoCard<StatueSO>(_reward, statueRewardInfo, _chest.transform.position); }
        else if (_reward.rewardType.GetType() == typeof(ConsumableReward)) { CreateRewardInfoCard<ConsumableReward>(_reward, consumableRewardInfo, _chest.transform.position); }
        else if (_reward.rewardType.GetType() == typeof(TintReward)) { CreateRewardInfoCard<TintReward>(_reward, tintRewardInfo, _chest.transform.position); }

        // Consumimos la vara de arriba con la misma rareza
        ConsumeRarityCard(_reward);

        // Consumimos una clave
        ConsumeKey();

        // _keys is the key count passed in by the controller; at zero the player either buys more
        // keys (if chests remain) or leaves.
        if (_keys == 0)
        {
            bool thereAreMoreChests = multiChestController.ThereAreMoreChests();

            if (thereAreMoreChests)
            {
                ToggleMoreKeysGroup(true);
            }

            for (int i = 0; i < availableKeysButtons.Length; i++)
            {
                availableKeysButtons[i].Setup(multiChestController.UsedKeys);
            }

            ToggleExitButtons(true);

            ToggleVIPStatus(false);
        }

        // Shrinks the opened chest to 90% and fades it to grey over 0.15 s to mark it as used.
        _chest.transform.DOScale(_chest.transform.localScale * 0.9f, 0.15f);

        _chest.chestRenderer.GetComponent<Renderer>().material.DOColor(Color.grey, 0.15f);

        _chest.plane.gameObject.SetActive(false);
    }

    private void WatchVideoHandler(GameObject _source)
    {
        if (watchingVideo)
        {
            return;
        }

        // If no video is available the tap does nothing and watchingVideo stays false.
        bool videoIsAvailable = GFFAdsManager.Instance.IsVideoAvailable();

        if (videoIsAvailable)
        {
            GFFAdsManager.Instance.ShowVideo();
            watchingVideo = true;
            EventTracker.Instance.UIInteraction("Button", "Video_Watch", "True");
        }
    }

    /// <summary>
    /// Método que se ejecuta cuando se pregunta al usuario si quiere comprar el kit de llaves
    /// </summary>
    /// <param name="_paid">Si el usuario a aceptado el pago</param>
    private void BuyMoreKeysHandler(bool _paid)
    {
        if (_paid)
        {
            // Prices step through buyKeysHardCoinCost: after the first purchase buyKeysCount is 1,
            // so the next pack costs buyKeysHardCoinCost[1].
            buyKeysCount++;
            ExtraKeysAdquired(false, true);
            // Records whether the video option was still open to the player at the time of the
            // purchase.
            bool videoAd = !VideoAlreadyWatched && GFFAdsManager.Instance.IsVideoAvailable();
            EventTracker.Instance.KeysPurchased(CombatManager.Instance, false, true, rarityCards.Count, videoAd);
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, buyMoreKeys.TotalHardCost, EventTracker.ResourcesEventsTypes.Combat, "Multichest");
            //Update price
            buyMoreKeys.Initialize("GET_MORE_KEYS", "MultiChests Buy More Keys", BuyMoreKeysHandler, multiChestController.buyKeysHardCoinCost[buyKeysCount]);
        }
    }

    /// <summary>
    /// Void que se ejecuta cuando el usuario finaliza el ver un video
    /// </summary>
    private void HandleOnRewardedVideo(bool _success)
    {
        // Cleared on success or failure, so the player can try the video again after a failed
        // attempt.
        watchingVideo = false;

        // Cuando se ha finalizado y no ha visto el video entonces activamos los cofres
        if (_success && !VideoAlreadyWatched)
        {
            ExtraKeysAdquired(true, false);
            // Evaluated before VideoAlreadyWatched is set, so this tracks whether a video could
            // still be used when this one was granted.
            bool videoAd = !VideoAlreadyWatched && GFFAdsManager.Instance.IsVideoAvailable();
            EventTracker.Instance.KeysPurchased(CombatManager.Instance, true, false, rarityCards.Count, videoAd);

            VideoAlreadyWatched = true;
        }
    }

    /// <summary>
    /// Keeps the hard-coin label in step with the balance, including the coins spent on key packs.
    /// </summary>
    private void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
    {
        if (_resource == ResourceTypes.HARD_COIN)
        {
            hardCoinsText.text = _newQuantity.ToString();
        }
    }

    /// <summary>
    /// Método que llama a la tienda del usuario
    /// </summary>
    private void BuyMoreClickHandler(GameObject _source)
    {
        ShopManager.Instance.OpenShopWindows(ShopOpenModes.GEMS, "MultiChests Window", null, null);
    }

    /// <summary>
    /// Método que se encarga de recibir las recompensar del cofre en cuestion
    /// </summary>
    private void OnClaimTouch(GameObject _source)
    {
        // Close runs first, so the controller claims the rewards before the combat exits.
        Close(false);
        if (CombatManager.Instance.IsChainedMatch)
        {
            MatchSnapshot matchSnapshot = CombatManager.Instance.MatchSnapshot;
            int matchSnapshotStageIndex = matchSnapshot.stageIndex;
            LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(matchSnapshot.liveEventId);
            // In a chained match the next step depends on the stage: another stage leads to the
            // next combat only for live-event matches, and with no stage left the match ends; with
            // another stage but no live event, no Exit is called here.
            bool thereIsAnotherStage = CombatManager.Instance.ChainedMatch.ThereIsAnotherStage(matchSnapshotStageIndex, liveEventData.playerHqLevelWhenJoined);
            if (thereIsAnotherStage)
            {
                if (matchSnapshot.IsPartOfLiveEvent())
                {
                    CombatManager.Instance.Exit(CombatManager.EXIT_REASON.CHAINED_MATCH_NEXT_COMBAT);
                }
            }
            else
            {
                CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
            }
        }
        else
        {
            CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
        }

    }

    void CheckpointExitButton_OnClickEvent(GameObject _source)
    {
        Close(false);
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
    }

    void GiveUpButton_OnClickEvent(GameObject _source)
    {
        Close(false);
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.CHAINED_MATCH_GIVE_UP);
    }

    void BackToMapButton_OnClickEvent(GameObject _source)
    {
        Close(false);
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED_BACK_TO_MAP);
    }

    private void OnBecomVIPButtonClicked(GameObject _source)
    {
        ShopManager.Instance.OpenShopWindows(ShopOpenModes.VIP, "Combat Extra Key");
    }

    private void OnVIPPurchaseSuccesfull(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
    {
        // Only a valid purchase of this window's own subscription item grants a key.
        if (_item == subscriptionItem)
        {
            if (_isValid)
            {
                // The key icon is created only when the controller accepts the extra key; with a
                // quantity of 1 and addVipKey true, that single key uses the VIP template.
                var valueAdded = multiChestController.AddKeys(1);
                if (valueAdded)
                {
                    CreateKeys(1, true, () => { multiChestController.ToggleCanOpenChests(true); });
                }

                ToggleVIPStatus(true);
            }
        }
    }

    /// <summary>
    /// Método que se encarga de crear las cartas
    /// </summary>
    private void CreateRarityCards()
    {
        // The dictionary keys are added from R5 down to R1, and each card is built from the group
        // of its rarity.
        var chestsRewards = multiChestController.GetRewards();
        referenceRarityCard.transform.parent.gameObject.SetActive(true);
        orderedRarityCards.Add(Rarity.R5, new List<RewardCollection>());
        orderedRarityCards.Add(Rarity.R4, new List<RewardCollection>());
        orderedRarityCards.Add(Rarity.R3, new List<RewardCollection>());
        orderedRarityCards.Add(Rarity.R2, new List<RewardCollection>());
        orderedRarityCards.Add(Rarity.R1, new List<RewardCollection>());

        foreach (var rewardCollectionM in chestsRewards)
        {
            // Rewards with no rarity, and any rarity below R1, get no card.
            if (rewardCollectionM.reward.rarity == Rarity.NONE)
                continue;

            if (rewardCollectionM.reward.rarity >= Rarity.R1)
            {
                orderedRarityCards[rewardCollectionM.reward.rarity].Add(rewardCollectionM.reward);
            }
        }

        foreach (var rarityCardsContainer in orderedRarityCards)
        {
            foreach (var rewardCollection in rarityCardsContainer.Value)
            {
                var card = Instantiate(referenceRarityCard);
                card.Initialize(rewardCollection);
                card.transform.SetParent(referenceRarityCard.transform.parent, false);
                rarityCards.Add(card);
            }
        }

        // With no cards the whole row is hidden; otherwise only the template is hidden and its
        // clones stay visible.
        if (rarityCards.Count == 0)
        {
            referenceRarityCard.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            referenceRarityCard.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Método que se encarga de destruir una clave
    /// </summary>
    private void ConsumeKey()
    {
        var keysCount = multiChestController.AvailableKeys;   // Será -1 porque se ha restado en el controller
        // Example: three icons on screen and the count now 2 removes keys[2], the last icon; if
        // the count isn't below the number of icons, nothing is removed.
        if (keysCount >= keys.Count)
            return;

        var key = keys[keysCount];
        key.ConsumeKey();
        keys.RemoveAt(keysCount);
    }

    /// <summary>
    /// Método que se encarga de destruir una rarity Card
    /// </summary>
    private void ConsumeRarityCard(RewardCollection _reward)
    {
        // Removes only the first card whose rarity matches the reward, so two rewards of the same
        // rarity consume two cards in turn.
        for (int i = 0; i < rarityCards.Count; i++)
        {
            var rarity = rarityCards[i];
            if (rarity.Rarity == _reward.rarity)
            {
                rarity.Consume(() => { });
                rarityCards.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Método que se encarga de crear las claves
    /// </summary>
    private void CreateKeys(int _quantity, bool addVipKey, System.Action _creationCompleted)
    {
        // The templates are active while being cloned, so their clones start active, and they are
        // hidden again afterwards.
        referenceKey.gameObject.SetActive(true);
        VIPReferenceKey.gameObject.SetActive(true);
        // Only the last key of a batch can be a VIP key, and only when addVipKey is set; with
        // _quantity 3 and addVipKey true, keys 0 and 1 are normal and key 2 is VIP.
        for (int i = 0; i < _quantity; i++)
        {
            bool isVip = false;
            if (i == _quantity - 1)
            {
                if (addVipKey)
                {
                    isVip = true;
                }
            }

            ChestKey newKey = null;
            if (isVip)
            {
                newKey = Instantiate(VIPReferenceKey);
            }
            else
            {
                newKey = Instantiate(referenceKey);
            }

            newKey.transform.SetParent(referenceKey.transform.parent, false);
            var auxIndex = i;
            // i is passed to Appear for each key, and only the last key's callback runs
            // _creationCompleted; with _quantity 0 no key is made and the callback never runs.
            newKey.Appear(i, () => { if (auxIndex == _quantity - 1) { _creationCompleted?.Invoke(); } });

            keys.Add(newKey);
        }

        referenceKey.gameObject.SetActive(false);
        VIPReferenceKey.gameObject.SetActive(false);
    }

    /// <summary>
    /// Método que se encarga de crear el tipo de carta para mostrarla en pantalla
    /// </summary>
    /// <param name="_reward">IEquipable reward</param>
    private void CreateRewardInfoCard<T>(RewardCollection _reward, ChestRewardInfo _infoPrefab, Vector3 _position) where T : RewardSO
    {
        // Any exception in this block is caught, so a card that can't be built or placed doesn't
        // stop the rest of HandleOnChestOpened.
        try
        {
            ChestRewardInfo rewardInfoCard = Instantiate(_infoPrefab);
            rewardInfoCard.gameObject.name = _reward.rewardType.name;
            // Added as the first child of the window's parent, so it is drawn behind its sibling
            // UI elements.
            rewardInfoCard.transform.SetParent(transform.parent, false);
            rewardInfoCard.transform.SetAsFirstSibling();
            rewardInfoCard.Initialize(_reward, true, true);

            // The chest's 3D position is projected into the main camera's viewport and then
            // rebuilt in HUD-camera world space at the near clip plane; the z is then set to the
            // window's z so the card sits on the HUD plane over the chest.
            Vector3 chestPointInCamerViewport = mainCamera.WorldToViewportPoint(_position);
            chestPointInCamerViewport.z = mainCamera.nearClipPlane;
            Vector3 worldPointInHudCamera = hudCamera.ViewportToWorldPoint(chestPointInCamerViewport);
            worldPointInHudCamera.z = transform.position.z;
            rewardInfoCard.transform.position = worldPointInHudCamera;
            rewardInfoCard.GetComponent<MultiChestsRewardInfo>().FlipAnimation();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Método que se encargar de mostrar el menú en el cual se pueden comprar mas llaves
    /// </summary>
    /// <param name="_toggle">Si se muestra o no el menú</param>
    private void ToggleMoreKeysGroup(bool _toggle, bool _withAnimation = true)
    {
        // Without animation the panel is only shown or hidden in place; with animation it stays
        // active and is slid instead.
        if (!_withAnimation)
        {
            buyMoreKeysParent.gameObject.SetActive(_toggle);
        }

        if (_withAnimation)
        {
            if (_toggle)
            {
                if (keysPanelAnimation != null && keysPanelAnimation.IsPlaying())
                {
                    return;
                }

                buyMoreKeysParent.gameObject.SetActive(true);
                // Reset to the saved position so the From tween runs from 900 units to the right
                // back into place, even after an earlier slide-out.
                buyMoreKeysParent.localPosition = buyMoreKeysParentOriginalPosition;
                keysPanelAnimation = DOTween.To(() => buyMoreKeysParent.localPosition, x => buyMoreKeysParent.localPosition = x,
                    buyMoreKeysParent.transform.localPosition + (Vector3.right * 900f), 0.3f).From();

                // The video button is hidden when video ads are off, and greyed out when no video
                // is ready or the one video reward has already been used.
                if (!GFFAdsManager.Instance.IsVideoAdsEnable())
                {
                    watchVideo.gameObject.SetActive(false);
                }
                else
                {
                    watchVideo.gameObject.SetActive(true);
                    if (!GFFAdsManager.Instance.IsVideoAvailable() || VideoAlreadyWatched)
                    {
                        watchVideo.interactable = false;
                    }
                    else
                    {
                        watchVideo.interactable = true;
                    }
                }
            }
            else
            {
                // Sliding out moves the panel 900 units right of where it is now and leaves it
                // active; clearing the reference lets the next slide-in start at once.
                keysPanelAnimation = null;
                DOTween.To(() => buyMoreKeysParent.localPosition, x => buyMoreKeysParent.localPosition = x,
                    buyMoreKeysParent.transform.localPosition + (Vector3.right * 900f), 0.3f);
            }
        }
    }

    /// <summary>
    /// Método que se encarga de invocar acciones cuando se aumenta el número de llaves
    /// </summary>
    private void ExtraKeysAdquired(bool _video, bool _purchased)
    {
        ToggleExitButtons(false);

        // The controller adds the pack first, so the key icons that follow are created from its
        // updated available count.
        multiChestController.AddKeysPack(_video, _purchased);

        CreateKeys(multiChestController.AvailableKeys, false, null);

        ToggleMoreKeysGroup(false);

        ToggleVIPStatus(true);
    }

    public override void Close(bool _withAnimation)
    {
        base.Close(_withAnimation);

        multiChestController.OnChestOpened -= HandleOnChestOpened;

        // Logs a purchase event with both video and purchase set to false when three or fewer keys
        // were used.
        if (multiChestController.UsedKeys <= 3)
        {
            bool videoAd = !VideoAlreadyWatched && GFFAdsManager.Instance.IsVideoAvailable();
            EventTracker.Instance.KeysPurchased(CombatManager.Instance, false, false, rarityCards.Count, videoAd);
        }

        // Reward claiming is left to the controller and runs on every close, whichever button
        // closed the window.
        multiChestController.TryToClaimRewards(true);
    }

    //Toggle next and exit combat buttons
    private void ToggleExitButtons(bool _toggle)
    {
        if (!_toggle)
        {

            nextButton.gameObject.SetActive(false);
            giveUpButton.gameObject.SetActive(false);
            checkpointExitButton.gameObject.SetActive(false);
            backToMapButton.gameObject.SetActive(false);
        }
        else
        {
            // Clan war matches are also MULTIPLAYER, so they are excluded here and get the
            // back-to-map button like other non-PvP matches.
            bool isClanWarMultiplayer = CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER && CombatManager.Instance.BaseMatch.GetType() == typeof(ClanWarMultiplayerEvent);
            bool isPVP = CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER;
            if (CombatManager.Instance.IsChainedMatch)
            {
                int matchSnapshotStageIndex = CombatManager.Instance.MatchSnapshot.stageIndex;
                LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(CombatManager.Instance.MatchSnapshot.liveEventId);
                SerializableChainedMatch.Stage matchSnapshotStage = CombatManager.Instance.ChainedMatch.GetStage(matchSnapshotStageIndex, liveEventData.playerHqLevelWhenJoined);
                // On a checkpoint stage, Next always shows and the checkpoint exit appears only if
                // another stage follows.
                if (matchSnapshotStage.isCheckpoint)
                {
                    //Check if it is the last combat stage
                    if (CombatManager.Instance.ChainedMatch.ThereIsAnotherStage(matchSnapshotStageIndex, liveEventData.playerHqLevelWhenJoined))
                    {
                        checkpointExitButton.gameObject.SetActive(true);
                    }

                    nextButton.gameObject.SetActive(true);
                    nextButtonText.text = RebornLocalization.Get("_NEXT");
                    nextButtonText.ArabicFix();
                }
                else
                {
                    //Check if it is the last combat stage
                    if (CombatManager.Instance.ChainedMatch.GetStagesCount(true, liveEventData.playerHqLevelWhenJoined) - 1 == matchSnapshotStageIndex)
                    {
                        nextButton.gameObject.SetActive(true);
                        nextButtonText.text = RebornLocalization.Get("BUTTON_TO_CITY");
                        nextButtonText.ArabicFix();
                        giveUpButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        nextButton.gameObject.SetActive(true);
                        nextButtonText.text = RebornLocalization.Get("_NEXT");
                        nextButtonText.ArabicFix();
                        giveUpButton.gameObject.SetActive(true);
                    }
                }
            }
            else if ((isPVP && !isClanWarMultiplayer) || GameFSM.Instance.IsTutorialActive())
            {
                nextButton.gameObject.SetActive(true);
                nextButtonText.text = RebornLocalization.Get("BUTTON_TO_CITY");
                nextButtonText.ArabicFix();
                backToMapButton.gameObject.SetActive(false);
            }
            else
            {
                nextButton.gameObject.SetActive(true);
                nextButtonText.text = RebornLocalization.Get("BUTTON_TO_CITY");
                nextButtonText.ArabicFix();
                backToMapButton.gameObject.SetActive(true);
            }
        }
    }

    private void ToggleVIPStatus(bool _toggle)
    {
        // True shows either the VIP plate or the become-VIP advert, depending on whether the
        // player is VIP; false hides both.
        if (_toggle)
        {
            bool isVIP = GameFSM.gameData.GetImVIP();
            if (isVIP)
            {
                userIsVIPPlate.gameObject.SetActive(true);
                becomeVIPAdvertButton.gameObject.SetActive(false);
            }
            else
            {
                userIsVIPPlate.gameObject.SetActive(false);
                becomeVIPAdvertButton.gameObject.SetActive(true);
            }
        }
        else
        {
            userIsVIPPlate.gameObject.SetActive(false);
            becomeVIPAdvertButton.gameObject.SetActive(false);
        }
    }
}

/*
 * Runs the city scene's screen overlay. A single persistent instance builds every window and
 * floating button set from inspector references in Awake and keeps them across scene loads. It
 * then opens the right one when the city reports a selection, a task change, an XP gain or a
 * button press. Leaving the City scene deactivates the root, which runs OnDisable and drops most
 * event handlers; returning reactivates it and calls Start by hand to add them again, and
 * HandleOnEndedInitialization adds the task, shop and bonus handlers once city setup ends. Child 0
 * of this transform holds icons and thumbnails, child 1 holds progress bars, and a cache lets
 * callers move transforms to a front canvas and later return them to their recorded parents.
 */
using DG.Tweening;
using Firebase.Messaging;
using System.Collections.Generic;
using System.Linq;
using Reborn.Localization;
using Reborn.Mobile.Permission;
using Reborn.StringMatch;
using Reborn.TaskManaging;
using Stores;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CityHud : ResourceHud
{
    /// <summary>
    /// Set by the first CityHud to run Awake and cleared in OnDestroy only when that same object is
    /// destroyed; later copies destroy themselves instead of replacing it.
    /// </summary>
    public static CityHud Instance { get; private set; }

    /// <summary>
    /// Unity message sent after a scene loads. Entering "City" with the root inactive reactivates
    /// it and calls Start by hand, because Unity runs Start only once per component. The
    /// OnEndedInitialization handler is removed first so that the Start call, which adds it again,
    /// does not stack a second copy. Any other scene hides the root and clears its HUD children. A
    /// copy that is not Instance forwards the message to Instance so the kept HUD reacts too.
    /// </summary>
    public void OnLevelWasLoaded(int levelIndex)
    {
        Scene scene = SceneManager.GetActiveScene();

        switch (scene.name)
        {
            case "City":
                // The root's activeSelf tells whether the HUD is already set up for the city; a
                // City load while it is active does nothing here.
                if (!transform.root.gameObject.activeSelf)
                {
                    transform.root.gameObject.SetActive(true);
                    CityManager.Instance.OnEndedInitialization -= HandleOnEndedInitialization;
                    Start();
                }
                break;

            default:
                // Acts only while the root is still active, so repeated loads of non-city scenes
                // clear the HUD once.
                if (transform.root.gameObject.activeSelf)
                {
                    transform.root.gameObject.SetActive(false);
                    // Child 0 is where harvest icons, manual task icons and gladiator thumbnails
                    // are parented; child 1 is where progress bars are parented.
                    Transform lastCanvasChild = transform.GetChild(0);
                    Transform canvasChild = transform.GetChild(1);

                    for (int i = 0; i < lastCanvasChild.childCount; i++)
                    {
                        // Each child gets a growing delay of i * 0.016 seconds: child 0 goes at
                        // once and child 3 after 0.048 s, which spreads the destruction over time
                        // instead of one burst.
                        Destroy(lastCanvasChild.GetChild(i).gameObject, i * 0.016f);
                    }

                    for (int i = 0; i < canvasChild.childCount; i++)
                    {
                        canvasChild.GetChild(i).gameObject.SetActive(false);
                    }
                }
                break;
        }

        if (Instance != null && Instance != this)
        {
            Instance.OnLevelWasLoaded(levelIndex);
        }
    }

    /// <summary>
    /// Parent that SetObjectsToCanvasFront moves transforms under.
    /// </summary>
    [SerializeField] private Transform m_hudCanvasFront;
    [SerializeField] public int debug1 = 1;
    [SerializeField] public int debug2 = 1;

    public GameObject resourcesHud;
    public Transform chatHud;
    public RebornButton buildButton;
    public RebornButton mapButton;
    public RebornButton multiplayerButton;
    
    /// <summary>
    /// Boosters
    /// </summary>
    public HUDActiveBoostersComponent activeBoostersComponent;

    /// <summary>
    /// Prefab instantiated by InitializeProgressBar; it is registered with PoolManager in Start
    /// along with the harvest icon and thumbnail prefabs.
    /// </summary>
    public GFFProgressBar progressBarPrefab;
    public HarvestIcon harvestIcon;
    public GladiatorThumbnail thumbnailGladiator;
    public ManualTaskIcon manualTaskIcon;

    /// WINDOWS
    public GFFBuildingsWindow constructionWindow;

    public PlaceBuildingsButtons placeBuildingsButtons;
    public BuildingSelectedButtons buildingSelectedButtons;
    public ObstacleSelectedButtons obstacleSelectedButtons;
    public GFFBuySellWindow buyWindow;
    public GFFBuyHardWindow buyHardWindow;
    public YesNoWindow yesNoWindow;
    public YesNoWindow confirmationWindow;
    public GFFBuildingSelectedWindow buildingSelectedWindow;
    public GFFHeadquarterSelectedWindow headquarterSelectedWindow;
    public GFFSculptorStatueSelectedWindow sculptorStatueSelectedWindow;
    public GFFInfirmaryWindow infirmaryWindow;
    public GFFTrainingWindow trainingWindow;
    public GFFUserFightersWindow userFightersWindow;
    public FighterWindow FighterWindow;
    public GFFSculptorWindow sculptorWindow;
    public GFFSculptorDeployWindow sculptorDeployWindow;
    public GFFArmoryWindow armoryWindow;
    public GFFStorehouseWindow storehouseWindow;
    public GFFOptionWindow optionWindow;
    public GFFAchievementWindow achievementWindow;
    public GFFRankingWindow rankingWindow;
    public GFFClanRankingWindows clanRankingWindow;
    public CityLevelUpWindow levelUpWindow;
    public PendingRewardsWindow pendingRewardsWindow;
    public GladiatorsHiringWindow gladiatorHiringWindow;
    public PreviewGladiatorWindow previewGladiatorWindow;
    public UnlockGladiatorClassWindow unlockNewClassWindow;
    public Camera hudCamera;
    public WriteTextWindow writeNameWindow;
    public UpdateNewsWindow updateNewsWindow;
    public ClaimStatueWindow claimStatueWindow;
    public MultiplayerEventsWindow multiplayerEventsWindow;
    public MultiplayerEventDetailWindow multiplayerEventsDetailWindow;
    public MultiplayerInfoWindow multiplayerInfoWindow;
    public Color bonusTextColor;
    public Text userName3d;
    public MultiplayerResultsWindow multiplayerResultsWindow;
    public DivisionChangeWindow divisionChangeWindow;
    public GFFForgeWindow forgeWindow;
    public GFFForgeMainItemWindow forgeMainItemWindow;
    public GFFForgeSecondaryItemsWindow forgeSecondaryItemWindow;
    public FacebookReminderWindow facebookWindow;
    public GFFItemWindow itemDetailInfoWindow;
    public PendingRewardsWindow pendingGiftRewardsWindow;
    public RateWindow rateWindow;
    public OnlineMessagesAndSocialWindow onlineMessageAndSocialWindow;
    public MerchantWindow merchantWindow;
    public MerchantRewardPreviewWindow merchantPreviewWindow;
    public MerchantRewardsWindow merchantRewardsWindow;
    public CustomizationSelectWindow customizationSelectWindow;
    public GladiatorPresentationWindow gladiatorPresentationWindow;
    public SkillSelectionWindow skillSelectionWindow;
    public LikeFacebookWindow likeFacebookWindow;
    public ErrorInfoWindow errorInfoWindow;
    public SinglePlayerEventInfoWindow singlePlayerEventInfoWindow;
    public SeasonEventMerchantWindow seasonEventMerchantWindow;
    public SeasonEventSpinWindow seasonEventSpinWindow;
    public InputMessageWindow orbsRequestWindow;
    public AndroidPermissionWindow androidPermissionWindow;
    public OnGoingMatchWarningWindow onGoingMatchWarningWindow;
    public ClanWarsInfoWindow clanWarInfoWindow;
    public ClanWarsPreviousInfoWindows pastClanWarInfoWindow;
    public ClanWarsPreviousResultRankingWindow pastClanWarRanking;
    public ClanWarsRankingWindow clanWarRanking;
    public HardCoinsSavingsWindow hardCoinsSavingsWindow;
    public HeroesResidenceWindow heroesResidenceWindow;
    public HeroesTutorialWindow heroesTutorialWindow;
    public CustomizationWindow customizationWindow;
    public GameObject vipPlayer;
    public YesNoWindow freeChestForVIPAdvertWindow;
    public AlchemistWindow alchemisWindow;
    public GFFBuyHardWindow buyHardWindowWithBecomeVIP;

    /// <summary>
    /// Building currently selected in the city, or null. InitializeProgressBars skips it because
    /// its bar is hidden while the selection buttons show.
    /// </summary>
    private Building selectedBuilding;
    /// <summary>
    /// Mirrors the last state passed to EnableClanUI; UpdateClanUI compares it with
    /// UIClan.IsAvailable so it acts only on changes.
    /// </summary>
    private bool clansEnabled;
    /// <summary>
    /// One floating bonus label per building while a statue's bonus preview is shown;
    /// ToggleBonusLabels adds and removes the keys.
    /// </summary>
    private Dictionary<Building, FloatingLabel> bonusesLabels = new Dictionary<Building, FloatingLabel>();

    #region Getters
    public bool useHeroesWindow = false;
    /// <summary>
    /// Gates all work in UpdateClanUI; starts true.
    /// </summary>
    private bool clansUnlocked = true;

    #endregion

    public GFFCityNotifications cityNotifications;
    public RebornButton clanWarsButton;
    public HardCoinsSavingsButton hardCoinsSavingsButton;
    public GameOffersButton starterPackButton;
    public GameOffersButton specialOfferButton;
    public GladiatorShopWindows shopWindow;

    private const string SUPPORT_EMAIL = "support@studio.example";

    public GameObject hud;
    public GameObject floatingBack;
    public GameObject floatingFront;

    public UIClan uiClan;
    public UIClanChat uiClanChat;
    public ClanWindow clanWindow;
    public UIClanChatButton chatButton;
    public GameObject spectatorHud;

    /// <summary>
    /// Singleton setup. The first instance keeps its root across scene loads. Any later one hands
    /// over its 3D username text if the kept instance has none, destroys its own root and returns
    /// before building windows or subscribing to anything. That early return keeps duplicate
    /// windows and duplicate handlers from being created.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(transform.root.gameObject);
        }
        else
        {
            //Tenemos que crear instantaneamente una instancia para que las fighters window se reconfiguren bien
            if (Instance.userName3d == null)
            {
                Instance.userName3d = this.userName3d;
            }

            Destroy(transform.root.gameObject);
            return;
        }

        // Each field is reassigned to what CreateChild returns for its inspector reference and
        // target layer. Windows that open on demand pass false as the third argument, while
        // floating button sets and the text input window leave it out. The clan chat goes under
        // chatHud instead of a layer.
        constructionWindow = CreateChild<GFFBuildingsWindow>(constructionWindow, CanvasLayer.WINDOWS);
        placeBuildingsButtons = CreateChild<PlaceBuildingsButtons>(placeBuildingsButtons, CanvasLayer.FLOATING_FRONT);
        buildingSelectedButtons = CreateChild<BuildingSelectedButtons>(buildingSelectedButtons, CanvasLayer.FLOATING_FRONT);
        obstacleSelectedButtons = CreateChild<ObstacleSelectedButtons>(obstacleSelectedButtons, CanvasLayer.FLOATING_FRONT);
        buyWindow = CreateChild<GFFBuySellWindow>(buyWindow, CanvasLayer.WINDOWS, false);
        buildingSelectedWindow = CreateChild<GFFBuildingSelectedWindow>(buildingSelectedWindow, CanvasLayer.WINDOWS, false);
        headquarterSelectedWindow = CreateChild<GFFHeadquarterSelectedWindow>(headquarterSelectedWindow, CanvasLayer.WINDOWS, false);
        sculptorStatueSelectedWindow = CreateChild<GFFSculptorStatueSelectedWindow>(sculptorStatueSelectedWindow, CanvasLayer.WINDOWS, false);
        infirmaryWindow = CreateChild<GFFInfirmaryWindow>(infirmaryWindow, CanvasLayer.WINDOWS, false);
        trainingWindow = CreateChild<GFFTrainingWindow>(trainingWindow, CanvasLayer.WINDOWS, false);
        userFightersWindow = CreateChild<GFFUserFightersWindow>(userFightersWindow, CanvasLayer.WINDOWS, false);
        FighterWindow = CreateChild<FighterWindow>(FighterWindow, CanvasLayer.WINDOWS, false);
        armoryWindow = CreateChild<GFFArmoryWindow>(armoryWindow, CanvasLayer.WINDOWS, false);
        storehouseWindow = CreateChild<GFFStorehouseWindow>(storehouseWindow, CanvasLayer.WINDOWS, false);
        sculptorWindow = CreateChild<GFFSculptorWindow>(sculptorWindow, CanvasLayer.WINDOWS, false);
        sculptorDeployWindow = CreateChild<GFFSculptorDeployWindow>(sculptorDeployWindow, CanvasLayer.WINDOWS, false);
        buyHardWindow = CreateChild<GFFBuyHardWindow>(buyHardWindow, CanvasLayer.WINDOWS, false);
        yesNoWindow = CreateChild<YesNoWindow>(yesNoWindow, CanvasLayer.WINDOWS, false);
        confirmationWindow = CreateChild<YesNoWindow>(confirmationWindow, CanvasLayer.WINDOWS, false);
        optionWindow = CreateChild<GFFOptionWindow>(optionWindow, CanvasLayer.WINDOWS, false);
        achievementWindow = CreateChild<GFFAchievementWindow>(achievementWindow, CanvasLayer.WINDOWS, false);
        levelUpWindow = CreateChild<CityLevelUpWindow>(levelUpWindow, CanvasLayer.WINDOWS, false);
        pendingRewardsWindow = CreateChild<PendingRewardsWindow>(pendingRewardsWindow, CanvasLayer.WINDOWS, false);
        writeNameWindow = CreateChild<WriteTextWindow>(writeNameWindow, CanvasLayer.FLOATING_FRONT);
        gladiatorHiringWindow = CreateChild<GladiatorsHiringWindow>(gladiatorHiringWindow, CanvasLayer.WINDOWS, false);
        previewGladiatorWindow = CreateChild<PreviewGladiatorWindow>(previewGladiatorWindow, CanvasLayer.WINDOWS, false);
        unlockNewClassWindow = CreateChild<UnlockGladiatorClassWindow>(unlockNewClassWindow, CanvasLayer.WINDOWS, false);
        updateNewsWindow = CreateChild<UpdateNewsWindow>(updateNewsWindow, CanvasLayer.WINDOWS, false);
        claimStatueWindow = CreateChild<ClaimStatueWindow>(claimStatueWindow, CanvasLayer.WINDOWS, false);
        multiplayerEventsWindow = CreateChild<MultiplayerEventsWindow>(multiplayerEventsWindow, CanvasLayer.WINDOWS, false);
        multiplayerResultsWindow = CreateChild<MultiplayerResultsWindow>(multiplayerResultsWindow, CanvasLayer.WINDOWS, false);
        divisionChangeWindow = CreateChild<DivisionChangeWindow>(divisionChangeWindow, CanvasLayer.WINDOWS, false);
        multiplayerEventsDetailWindow = CreateChild<MultiplayerEventDetailWindow>(multiplayerEventsDetailWindow, CanvasLayer.WINDOWS, false);
        multiplayerInfoWindow = CreateChild<MultiplayerInfoWindow>(multiplayerInfoWindow, CanvasLayer.WINDOWS, false);
        rankingWindow = CreateChild<GFFRankingWindow>(rankingWindow, CanvasLayer.WINDOWS, false);
        clanRankingWindow = CreateChild<GFFClanRankingWindows>(clanRankingWindow, CanvasLayer.WINDOWS, false);
        forgeWindow = CreateChild<GFFForgeWindow>(forgeWindow, CanvasLayer.WINDOWS, false);
        forgeMainItemWindow = CreateChild<GFFForgeMainItemWindow>(forgeMainItemWindow, CanvasLayer.WINDOWS, false);
        forgeSecondaryItemWindow = CreateChild<GFFForgeSecondaryItemsWindow>(forgeSecondaryItemWindow, CanvasLayer.WINDOWS, false);
        facebookWindow = CreateChild<FacebookReminderWindow>(facebookWindow, CanvasLayer.WINDOWS, false);
        itemDetailInfoWindow = CreateChild<GFFItemWindow>(itemDetailInfoWindow, CanvasLayer.WINDOWS, false);
        pendingGiftRewardsWindow = CreateChild<PendingRewardsWindow>(pendingGiftRewardsWindow, CanvasLayer.WINDOWS, false);
        rateWindow = CreateChild<RateWindow>(rateWindow, CanvasLayer.WINDOWS, false);
        onlineMessageAndSocialWindow = CreateChild<OnlineMessagesAndSocialWindow>(onlineMessageAndSocialWindow, CanvasLayer.WINDOWS, false);
        merchantWindow = CreateChild<MerchantWindow>(merchantWindow, CanvasLayer.WINDOWS, false);
        merchantPreviewWindow = CreateChild<MerchantRewardPreviewWindow>(merchantPreviewWindow, CanvasLayer.WINDOWS, false);
        merchantRewardsWindow = CreateChild<MerchantRewardsWindow>(merchantRewardsWindow, CanvasLayer.WINDOWS, false);
        customizationSelectWindow = CreateChild<CustomizationSelectWindow>(customizationSelectWindow, CanvasLayer.WINDOWS, false);
        gladiatorPresentationWindow = CreateChild<GladiatorPresentationWindow>(gladiatorPresentationWindow, CanvasLayer.WINDOWS, false);
        skillSelectionWindow = CreateChild<SkillSelectionWindow>(skillSelectionWindow, CanvasLayer.WINDOWS, false);
        likeFacebookWindow = CreateChild<LikeFacebookWindow>(likeFacebookWindow, CanvasLayer.WINDOWS, false);
        errorInfoWindow = CreateChild<ErrorInfoWindow>(errorInfoWindow, CanvasLayer.WINDOWS, false);
        singlePlayerEventInfoWindow = CreateChild<SinglePlayerEventInfoWindow>(singlePlayerEventInfoWindow, CanvasLayer.WINDOWS, false);
        seasonEventMerchantWindow = CreateChild<SeasonEventMerchantWindow>(seasonEventMerchantWindow, CanvasLayer.WINDOWS, false);
        seasonEventSpinWindow = CreateChild<SeasonEventSpinWindow>(seasonEventSpinWindow, CanvasLayer.WINDOWS, false);
        orbsRequestWindow = CreateChild<InputMessageWindow>(orbsRequestWindow, CanvasLayer.WINDOWS, false);
        androidPermissionWindow = CreateChild<AndroidPermissionWindow>(androidPermissionWindow, CanvasLayer.WINDOWS, false);
        uiClan = CreateChild<UIClan>(uiClan, CanvasLayer.WINDOWS, false);
        uiClanChat = CreateChild<UIClanChat>(uiClanChat, chatHud, false);
        clanWindow = CreateChild<ClanWindow>(clanWindow, CanvasLayer.WINDOWS, false);
        onGoingMatchWarningWindow = CreateChild<OnGoingMatchWarningWindow>(onGoingMatchWarningWindow, CanvasLayer.WINDOWS, false);
        clanWarInfoWindow = CreateChild<ClanWarsInfoWindow>(clanWarInfoWindow, CanvasLayer.WINDOWS, false);
        pastClanWarInfoWindow = CreateChild<ClanWarsPreviousInfoWindows>(pastClanWarInfoWindow, CanvasLayer.WINDOWS, false);
        pastClanWarRanking = CreateChild<ClanWarsPreviousResultRankingWindow>(pastClanWarRanking, CanvasLayer.WINDOWS, false);
        clanWarRanking = CreateChild<ClanWarsRankingWindow>(clanWarRanking, CanvasLayer.WINDOWS, false);
        hardCoinsSavingsWindow = CreateChild<HardCoinsSavingsWindow>(hardCoinsSavingsWindow, CanvasLayer.WINDOWS, false);
        heroesResidenceWindow = CreateChild<HeroesResidenceWindow>(heroesResidenceWindow, CanvasLayer.WINDOWS, false);
        heroesTutorialWindow = CreateChild<HeroesTutorialWindow>(heroesTutorialWindow, CanvasLayer.WINDOWS, false);
        customizationWindow = CreateChild<CustomizationWindow>(customizationWindow, CanvasLayer.WINDOWS, false);
        freeChestForVIPAdvertWindow = CreateChild<YesNoWindow>(freeChestForVIPAdvertWindow, CanvasLayer.WINDOWS, false);
        alchemisWindow = CreateChild<AlchemistWindow>(alchemisWindow, CanvasLayer.WINDOWS, false);
        buyHardWindowWithBecomeVIP = CreateChild<GFFBuyHardWindow>(buyHardWindowWithBecomeVIP, CanvasLayer.WINDOWS, false);

        // Later siblings draw over earlier ones under the same parent. These two are moved last,
        // the confirmation window after the orbs request window, so it ends on top.
        orbsRequestWindow.transform.SetAsLastSibling();

        confirmationWindow.transform.SetAsLastSibling();
        // Must follow the creation of uiClanChat, since the button is handed the created chat;
        // EnableClanUI and Close below also rely on uiClan, uiClanChat and chatButton existing.
        chatButton.SetClanChat(uiClanChat);

        EnableClanUI();
        uiClanChat.Close();

        // Only the kept instance reaches these subscriptions; OnDestroy removes them.
        GameFSM.SceneExit += OnSceneExit;

        GFFOnlineManager.OnInternetConnectionFound += OnInternetConnectionFound;
        GFFOnlineManager.OnInternetConnectionLost += OnInternetConnectionLost;
    }

    /// <summary>
    /// Runs when CityManager finishes initializing. It removes itself first, so one initialization
    /// adds the task, bonus, online and shop handlers once. OnDisable removes the task and shop
    /// handlers and Building.BonusRegistered; the online handler comes off in OnDestroy.
    /// </summary>
    public void HandleOnEndedInitialization()
    {
        CityManager.Instance.OnEndedInitialization -= HandleOnEndedInitialization;
        TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
        TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnManualTask;
        TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        Building.BonusRegistered += Building_BonusRegistered;
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        ShopManager.Instance.OnGHPurchaseSuccesfull += ShopManager_Instance_OnGHPurchaseSuccesfull;
    }

    /// <summary>
    /// Called by Unity once, and again by hand from OnLevelWasLoaded on each return to City, so the
    /// handlers added here are re-added on every visit; OnDisable and OnDestroy are where they come
    /// off.
    /// </summary>
    protected override void Start()
    {
        // Added before base.Start runs; the remaining CityManager events are added after it.
        CityManager.Instance.OnAddXp += HandleOnAddXp;

        base.Start();

        CityManager.Instance.OnSelectedBuilding += HandleOnSelectedBuilding;
        CityManager.Instance.OnUnselectedBuilding += HandleOnUnselectedBuilding;
        CityManager.Instance.OnSelectedObstacle += HandleOnSelectedObstacle;
        CityManager.Instance.OnUnselectedObstacle += HandleOnUnselectedObstacle;
        CityManager.Instance.OnEndedInitialization += HandleOnEndedInitialization;
        BoosterManager.OnBoosterActive += HandleOnBoosterActive;
        ClanWarsManager.OnStateChange += ClanWarsManager_OnStateChange;

        // Registering the prefabs lets PoolManager.Get hand out instances;
        // CreateGladiatorThumbnail takes thumbnails from this pool.
        PoolManager.Instance.Register(progressBarPrefab.gameObject);
        PoolManager.Instance.Register(harvestIcon.gameObject);
        PoolManager.Instance.Register(thumbnailGladiator.gameObject);

        buildButton.OnClickEvent += OpenBuildingSelection;
        mapButton.OnClickEvent += GoToMapScene;
        clanWarsButton.OnClickEvent += GoToClanWars;

        // The savings button is optional in the inspector, so every use of it is null-checked.
        // Here it shows the current savings and opens the savings window on click.
        if (hardCoinsSavingsButton != null)
        {
            hardCoinsSavingsButton.UpdateSavings(HardCoinsSavingsController.Instance.GetSavings());
            hardCoinsSavingsButton.button.OnClickEvent += OpenHardCoinsSavingsWindow;
        }
    }

    public void OpenFacebookWindow()
    {
        likeFacebookWindow.Open();
    }

    #region UnSubscribe

    /// <summary>
    /// Runs when OnLevelWasLoaded deactivates the root on leaving City. Each manager singleton is
    /// null-checked before its events are touched, so a missing manager skips only its own
    /// removals.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        if (CityManager.Instance != null)
        {
            CityManager.Instance.OnSelectedBuilding -= HandleOnSelectedBuilding;
            CityManager.Instance.OnUnselectedBuilding -= HandleOnUnselectedBuilding;
            CityManager.Instance.OnSelectedObstacle -= HandleOnSelectedObstacle;
            CityManager.Instance.OnUnselectedObstacle -= HandleOnUnselectedObstacle;
        }

        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManualTask;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
        }

        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.OnGHPurchaseSuccesfull -= ShopManager_Instance_OnGHPurchaseSuccesfull;
        }

        buildButton.OnClickEvent -= OpenBuildingSelection;
        mapButton.OnClickEvent -= GoToMapScene;
        clanWarsButton.OnClickEvent -= GoToClanWars;

        if (hardCoinsSavingsButton != null)
        {
            hardCoinsSavingsButton.button.OnClickEvent -= OpenHardCoinsSavingsWindow;
        }

        Building.BonusRegistered -= Building_BonusRegistered;
        BoosterManager.OnBoosterActive -= HandleOnBoosterActive;
        ClanWarsManager.OnStateChange -= ClanWarsManager_OnStateChange;
    }

    /// <summary>
    /// Clears Instance only when this object is the singleton, so destroying a duplicate in Awake
    /// leaves the kept HUD registered. It removes the handlers OnDisable leaves in place, such as
    /// OnAddXp, OnEndedInitialization, scene exit and the connection events, and repeats the
    /// others; removing a handler that is not attached does nothing.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Instance == this)
        {
            Instance = null;
        }

        if (CityManager.Instance != null)
        {
            CityManager.Instance.OnAddXp -= HandleOnAddXp;
        }

        if (CityManager.Instance != null)
        {
            CityManager.Instance.OnSelectedBuilding -= HandleOnSelectedBuilding;
            CityManager.Instance.OnUnselectedBuilding -= HandleOnUnselectedBuilding;
            CityManager.Instance.OnSelectedObstacle -= HandleOnSelectedObstacle;
            CityManager.Instance.OnUnselectedObstacle -= HandleOnUnselectedObstacle;
            CityManager.Instance.OnEndedInitialization -= HandleOnEndedInitialization;
            BoosterManager.OnBoosterActive -= HandleOnBoosterActive;
            ClanWarsManager.OnStateChange -= ClanWarsManager_OnStateChange;
        }

        GameFSM.SceneExit -= OnSceneExit;
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        GFFOnlineManager.OnInternetConnectionFound -= OnInternetConnectionFound;
        GFFOnlineManager.OnInternetConnectionLost -= OnInternetConnectionLost;
    }

    #endregion

    /// <summary>
    /// Closes the floating button sets and the text input window when the game leaves a scene,
    /// checking activeSelf first so closed ones are not closed again.
    /// </summary>
    private void OnSceneExit()
    {
        if (placeBuildingsButtons.gameObject.activeSelf)
        {
            placeBuildingsButtons.Close();
        }

        if (buildingSelectedButtons.gameObject.activeSelf)
        {
            buildingSelectedButtons.Close();
        }

        if (obstacleSelectedButtons.gameObject.activeSelf)
        {
            obstacleSelectedButtons.Close();
        }

        if (writeNameWindow.gameObject.activeSelf)
        {
            writeNameWindow.Close(true);
        }
    }

    /// <summary>
    /// Rebuilds per-user HUD state. Base initialization runs first; then, only when a CityManager
    /// exists, the 3D username, progress bars, VIP marker and per-building icons are rebuilt,
    /// boosters and the clan wars button are refreshed, and the layout is chosen for a spectator or
    /// the player. The offer buttons are initialized last in both modes.
    /// </summary>
    public override void Init(UserInfo _user)
    {
        base.Init(_user);

        if (CityManager.Instance == null) return;

        if (userName3d != null)
        {
            userName3d.text = _user.customUsername;
            userName3d.ArabicFix();
        }

        InitializeProgressBars();
        RefreshVipStatus();
        // Cleared before the loop, so CreateManualTaskIconIfNeeded checks an empty cache for this
        // user's buildings.
        ManualTaskIcon.ClearCache();

        foreach (Building _building in CityManager.Instance.buildingsInsideCity)
        {
            CreateHarvestIcon(_building);
            CreateManualTaskIconIfNeeded(_building);
        }

        activeBoostersComponent.CheckActiveBoosters();

        // Shown only while a clan war is in war or preview state; ClanWarsManager_OnStateChange
        // keeps the same rule afterwards.
        clanWarsButton.gameObject.SetActive(ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar || ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview);

        // Configuracion del HUD para Spectator vs Player
        if (GameFSM.Instance.isSpectator)
        {
            ConfigureHudForSpectatorMode(_user);
        }
        else
        {
            ConfigureForPlayer(_user);
        }

        starterPackButton.Initialize();
        specialOfferButton.Initialize();
    }

    /// <summary>
    /// Polls the clan state every frame through UpdateClanUI.
    /// </summary>
    private void Update()
    {
        UpdateClanUI();
    }

    /// <summary>
    /// Flies XP particles from the source transform to the XP bar, so _source must not be null
    /// while particlesFeedback is set. On a new level during an active tutorial, the rewards are
    /// generated and reported to the tracker with no window; otherwise the level-up window opens
    /// for _level.
    /// </summary>
    private void HandleOnAddXp(int _xp, int _level, float _progress, bool _newLevel, Transform _source)
    {
        if (particlesFeedback != null)
        {
            particlesFeedback.Launch(ResourceTypes.XP, _source.position, xpBar.transform, _xp);
        }

        if (_newLevel)
        {
            if ((Tutorial.Instance != null) && Tutorial.Instance.IsSomeTutorialActive())
            {
                RewardsRegistry _rewardsRegistry = CityManager.Instance.GenerateCityLevelUpRewards(_level, true);
                EventTracker.Instance.CityLevelUpRewardClaim(_rewardsRegistry);
            }
            else
            {
                OpenCityLevelUp(_level);
            }
        }
    }

    /// <summary>
    /// In spectator mode, selecting a merchant, season merchant, spin or customization building
    /// does nothing, so no buttons or selection state appear for another user's shop buildings. The
    /// component checks rely on Unity objects converting to false when null. Otherwise the building
    /// is remembered, its selection buttons open over it, and any progress bar it has is closed
    /// while selected; HandleOnUnselectedBuilding brings the bar back.
    /// </summary>
    private void HandleOnSelectedBuilding(Building _building)
    {
        if (GameFSM.Instance.isSpectator)
        {
            // return - no se crean iconos para ninguno de estos edificios en perfil de otro usuario

            bool isMerchant = _building.GetComponent<Merchant>() || _building.GetComponent<SeasonEventMerchant>() ||
                              _building.GetComponent<SeasonEventSpin>() || _building.GetComponent<CustomizationBuilding>();
            if (isMerchant)
            {
                return;
            }
        }

        selectedBuilding = _building;
        buildingSelectedButtons.Open(_building.transform);
        GFFProgressBar progressBar = GFFProgressBar.EntityHasAProgressBar(_building);

        if (progressBar != null)
        {
            progressBar.Close();
        }
    }

    /// <summary>
    /// Clears the selection, hides the buttons and rebuilds the building's progress bar from its
    /// active tasks.
    /// </summary>
    private void HandleOnUnselectedBuilding(Building _building, bool _toMoving)
    {
        selectedBuilding = null;
        buildingSelectedButtons.gameObject.SetActive(false);
        InitializeProgressBar(_building);
    }

    private void HandleOnSelectedObstacle(CityObstacle _obstacle)
    {
        obstacleSelectedButtons.Open(_obstacle.transform);
    }

    private void HandleOnUnselectedObstacle(CityObstacle _obstacle)
    {
        obstacleSelectedButtons.Close();
    }

    /// <summary>
    /// Production tasks never get a bar here, and tasks with no source are skipped. No bar is made
    /// for the building held in selectBuildingState, whose bar stays hidden until
    /// HandleOnUnselectedBuilding rebuilds it.
    /// </summary>
    private void HandleOnTaskAdded(Task<TaskTypes> _task)
    {
        if (_task.type == TaskTypes.PRODUCTION) return;
        AbstractEntity source = _task.GetSource();
        if (source == null) return;

        if (CityManager.Instance.selectBuildingState.SelectedBuilding != source)
        {
            InitializeProgressBar(source);
        }
    }

    /// <summary>
    /// The direct cast requires the task source to be a Building or null; a null source creates no
    /// icon.
    /// </summary>
    private void HandleOnManualTask(Task<TaskTypes> _task)
    {
        Building _building = (Building)_task.GetSource();
        if (_building != null)
        {
            CreateManualTaskIconIfNeeded(_building);
        }
    }

    /// <summary>
    /// A target that reaches level 1 after an upgrade, training or level-up task has just finished
    /// its first level, so it gets its harvest icon now; higher levels get none here.
    /// CreateHarvestIcon still adds nothing for buildings without production.
    /// </summary>
    private void HandleOnTaskComplete(Task<TaskTypes> _task)
    {
        if (_task.type == TaskTypes.UPGRADE || _task.type == TaskTypes.TRAINING || _task.type == TaskTypes.LEVELING_UP)
        {
            Building _building = _task.GetTarget() as Building;
            if (_building != null && _building.GetLevel() == 1)
            {
                CreateHarvestIcon(_building);
            }
        }
    }

    private void HandleOnBoosterActive(BoosterType type)
    {
        activeBoostersComponent.CheckActiveBoosters();
    }

    /// <summary>
    /// Resets the clicked object's notification badge to "0" when it has one, opens the support
    /// conversation through GameFSM and records a tracking event; source may be null.
    /// </summary>
    public void WriteYourOpinionClick(GameObject source)
    {
        if (source != null)
        {
            var badge = source.GetComponent<HelpShiftNotificationBadge>();
            if (badge != null)
            {
                badge.UpdateBadge("0");
            }
        }

        GameFSM.Instance.HelpShiftProperty.ShowConversation();

        EventTracker.Instance.SimpleEvent("Mailto CityHud");
    }

    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    private void Building_BonusRegistered(Building _building, SculptorStatue _statue)
    {
    }

    private void GameFSM_OnOnlineInitialized()
    {
    }

    private void OnInternetConnectionFound()
    {
    }

    private void OnInternetConnectionLost()
    {
    }

    /// <summary>
    /// The VIP marker refreshes only for valid purchases; the savings button is re-evaluated after
    /// every purchase result.
    /// </summary>
    private void ShopManager_Instance_OnGHPurchaseSuccesfull(
       BravoShopItem _item,
       bool _isValid,
       string _receipt,
       string _signature,
       string _transactionId)
    {
        if (_isValid)
        {
            RefreshVipStatus();
        }

        if (hardCoinsSavingsButton != null)
        {
            hardCoinsSavingsButton.TryToEnableButton();
        }
    }

    #region PROGRESS_BAR

    /// <summary>
    /// Walks every active task and builds a bar for each source except the selected building. A
    /// source with several tasks is passed once per task, and InitializeProgressBar reuses the bar
    /// found by EntityHasAProgressBar instead of adding another.
    /// </summary>
    private void InitializeProgressBars()
    {
        Dictionary<string, Task<TaskTypes>> _tasks = TaskManager<TaskTypes>.Instance.GetAllActiveTasks();

        foreach (KeyValuePair<string, Task<TaskTypes>> _task in _tasks)
        {
            if (_task.Value.GetSource() != null && _task.Value.GetSource() != selectedBuilding)
            {
                InitializeProgressBar(_task.Value.GetSource());
            }
        }
    }

    /// <summary>
    /// Collects the source's active upgrade, healing, training, leveling-up and statue tasks, and
    /// returns without a bar when all five lists are empty. Otherwise it reuses an existing bar or
    /// parents a new one under child 1, then picks the second task list by building type.
    /// </summary>
    private void InitializeProgressBar(AbstractEntity _source)
    {
        List<Task<TaskTypes>> _upgradeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.UPGRADE);
        List<Task<TaskTypes>> _infirmaryTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.HEALING);
        List<Task<TaskTypes>> _trainingTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.TRAINING);
        List<Task<TaskTypes>> _levelingUpTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.LEVELING_UP);
        List<Task<TaskTypes>> _buildingStatueTask = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.BUILDING_STATUE);

        if (_upgradeTasks.Count == 0 && _infirmaryTasks.Count == 0 && _trainingTasks.Count == 0 && _levelingUpTasks.Count == 0 && _buildingStatueTask.Count == 0)
        {
            return;
        }

        GFFProgressBar _progressBar = GFFProgressBar.EntityHasAProgressBar(_source);

        if (_progressBar == null)
        {
            _progressBar = Instantiate(progressBarPrefab);
            _progressBar.transform.SetParent(transform.GetChild(1), false);
        }

        // Component order decides the pairing: infirmary with healing; training building with
        // training tasks or, when there are none, leveling-up tasks; sculptor with statue tasks;
        // anything else with upgrades alone. Example: a training building with one upgrade task,
        // no training tasks and two leveling-up tasks gets InitBar(source, 1 upgrade, 2
        // leveling-up).
        if (_source.GetComponent<Infirmary>() != null)
        {
            _progressBar.InitBar(_source, _upgradeTasks, _infirmaryTasks);
        }
        else if (_source.GetComponent<TrainingBuilding>() != null)
        {
            if (_trainingTasks.Count > 0)
            {
                _progressBar.InitBar(_source, _upgradeTasks, _trainingTasks);
            }
            else
            {
                _progressBar.InitBar(_source, _upgradeTasks, _levelingUpTasks);
            }
        }
        else if (_source.GetComponent<Sculptor>() != null)
        {
            _progressBar.InitBar(_source, _upgradeTasks, _buildingStatueTask);
        }
        else if (_upgradeTasks.Count > 0)
        {
            _progressBar.InitBar(_source, _upgradeTasks, null);
        }
    }
    #endregion

    #region OPEN_WINDOWS

    /// <summary>
    /// Headquarters are tested first, so a headquarters that is also a SculptorStatue still gets
    /// the headquarters window; every other building gets the generic selected window.
    /// </summary>
    public void OpenSelectedBuildingWindow(Building _building)
    {
        if (_building.isHeadQuarter)
        {
            headquarterSelectedWindow.Open(_building);
        }
        else if (_building as SculptorStatue != null)
        {
            sculptorStatueSelectedWindow.Open(_building);
        }
        else
        {
            buildingSelectedWindow.Open(_building);
        }
    }

    /// <summary>
    /// Opens the building's own window, chosen by the first matching component in the order below,
    /// so a building with two of these components gets the earlier one's window. A null building,
    /// or one with none of these components, opens nothing. The fighter and context arguments reach
    /// only the infirmary, training and gladiator residence windows.
    /// </summary>
    public void OpenSpecialBuildingWindow(Building _building, CityFighter _highlightFighter = null, string _context = null)
    {
        if (_building == null)
        {
            return;
        }

        if (_building.GetComponent<Armory>() != null)
        {
            armoryWindow.Open(_building);
        }
        else if (_building.GetComponent<Sculptor>() != null)
        {
            sculptorWindow.Open(_building.GetComponent<Sculptor>());
        }
        else if (_building.GetComponent<Infirmary>() != null)
        {
            infirmaryWindow.Open(_building, _highlightFighter, _context);
        }
        else if (_building.GetComponent<HeroResidence>() != null)
        {
            heroesResidenceWindow.Open();
        }
        else if (_building.GetComponent<TrainingBuilding>() != null)
        {
            trainingWindow.Open(_building, _highlightFighter, _context);
        }
        else if (_building.GetComponent<GladiatorResidence>() != null)
        {
            userFightersWindow.Open(_building, _highlightFighter, _context);
        }
        else if (_building.GetComponent<Forge>() != null)
        {
            forgeWindow.Open(_building);
        }
        else if (_building.GetComponent<Merchant>() != null)
        {
            merchantWindow.Open();
        }
        else if (_building.GetComponent<Storehouse>() != null)
        {
            storehouseWindow.Open(_building.GetComponent<Storehouse>());
        }
        else if (_building.GetComponent<SeasonEventMerchant>() != null)
        {
            seasonEventMerchantWindow.Open();
        }
        else if (_building.GetComponent<SeasonEventSpin>() != null)
        {
            seasonEventSpinWindow.Open();
        }
        else if (_building.GetComponent<ClanBuilding>() != null)
        {
            clanWindow.Open(_building);
        }
        else if (_building.GetComponent<Alchemist>() != null)
        {
            alchemisWindow.Open(_building);
        }
        else if (_building.GetComponent<CustomizationBuilding>() != null)
        {
            // The customization window opens only when the city has at least one gladiator, and
            // the open is tracked only in that case.
            var gladiators = CityManager.Instance.GetAllGladiators();
            if (gladiators != null && gladiators.Count > 0)
            {
                CityFighter noFighter = null;
                string noContext = null;
                customizationSelectWindow.Open(_building, noFighter, noContext);
                EventTracker.Instance.OpenTintMerchant();
            }
        }
    }

    /// <summary>
    /// Only a Sculptor building opens the deploy window; other buildings are ignored, and
    /// sculptorStatue may be null.
    /// </summary>
    public void OpenDeployStatueWindow(Building building, SculptorStatue sculptorStatue = null)
    {
        var sculptor = building as Sculptor;
        if (sculptor != null)
        {
            sculptorDeployWindow.Open(sculptor, sculptorStatue);
        }
    }

    public void OpenCityLevelUp(int _newLevel)
    {
        levelUpWindow.Open(_newLevel);
    }

    public void OpenPendingRewardsWindow(RewardsRegistry _rewardsRegistry)
    {
        pendingRewardsWindow.Open(_rewardsRegistry);
    }

    public void OpenPendingGiftsRewardsWindow(RewardsRegistry _rewardsRegistry)
    {
        pendingGiftRewardsWindow.Open(_rewardsRegistry);
    }

    public void OpenMerchantsRewardsWindow(RewardsRegistry _rewardsRegistry,string _chestPath)
    {
        merchantRewardsWindow.Open(_rewardsRegistry, _chestPath);
    }

    public void OpenRateWindow()
    {
        rateWindow.Open();
    }

    /// <summary>
    /// The hiring window opens only for a GladiatorResidence, though the building itself is not
    /// passed to it.
    /// </summary>
    public void OpenHireGladiator(Building _building)
    {
        GladiatorResidence _gladiatorResidence = _building as GladiatorResidence;

        if (_gladiatorResidence != null)
        {
            gladiatorHiringWindow.Open();
        }
    }

    /// <summary>
    /// Calls the function OpenPromoteFighter with the parameter _customAllowPromotion set a true
    /// </summary>
    /// <param name="_cityFighter">_gladiator to check</param>
    /// <param name="_levelUpAnimation">If the promote comes from a level up action</param>
    /// <param name="_trainingBuilding">Needed to return to a specific building window</param>
    public void OpenPromoteFighter(CityFighter _cityFighter, bool _levelUpAnimation, TrainingBuilding _trainingBuilding = null, string _fromWHere = "")
    {
        // Forwards to FighterWindow with false as its fourth argument and the other arguments in
        // order.
        FighterWindow.OpenPromoteFighter(_cityFighter, _levelUpAnimation, _trainingBuilding, false, _fromWHere);
    }

    /// <summary>
    /// Opens and returns the single shared text window so the caller can keep working with it;
    /// every call uses this same instance.
    /// </summary>
    public WriteTextWindow OpenWriteTextWindow(string _initialText, string _titleKey, int _charactersLimit, WriteTextWindow.TextValidator _texValidator, params Text[] _inputTexts)
    {
        writeNameWindow.Open(_initialText, _titleKey, _charactersLimit, _texValidator, _inputTexts);

        return writeNameWindow;
    }

    public void OpenMultiplayerResultsWindow(bool _newOnes)
    {
        // Guarded by IsOpened, so a request while the window is open is ignored.
        if (!multiplayerResultsWindow.IsOpened)
        {
            multiplayerResultsWindow.Open(_newOnes);
        }
    }

    public void OpenOnlineMessagesWindow()
    {
        // Same guard as the results window: a request while open is ignored.
        if (!onlineMessageAndSocialWindow.IsOpened)
        {
            onlineMessageAndSocialWindow.Open();
        }
    }

    /// <summary>
    /// Opens only when the division really changes and the window is not already showing, and fame
    /// is refreshed only in that case. Example: 3 to 3 does nothing, while 3 to 4 opens the window
    /// and refreshes fame.
    /// </summary>
    public void OpenDivisionChangeWindow(int _currentDivision, int _newDivision)
    {
        if (_newDivision != _currentDivision && !divisionChangeWindow.IsOpened)
        {
            divisionChangeWindow.Open(_currentDivision, _newDivision);
            RefreshFame();
        }
    }

    /// <summary>
    /// Calls GFFWindow.CloseAll before opening, so other windows are closed before the gladiator is
    /// presented.
    /// </summary>
    public void OpenGladiatorPresentationWindow(FighterData _fighter, bool _showOffMode, StatueSO _statue = null, bool _consumeStatue = true, bool _hireHeroe = false)
    {
        GFFWindow.CloseAll(null);

        gladiatorPresentationWindow.Open(_fighter, _showOffMode, _statue, _consumeStatue, _hireHeroe);
    }

    public void OpenOnlineMessage(OnlineMessage _message)
    {
        onlineMessageAndSocialWindow.Open(_message);
    }

    public void OpenSkillSelectionWindow(FighterData _fighter, int _skillLevel, System.Action<SkillScriptableObject, int> _selectedCallback, Transform _targetSkillAnchor, params SkillScriptableObject[] _availableSkills)
    {
        skillSelectionWindow.Open(_fighter, _skillLevel, _selectedCallback, _targetSkillAnchor, _availableSkills);
    }
    #endregion

    public void DisableResourcesHud()
    {
        resourcesHud.SetActive(false);
    }

    public void ActivateResourcesHud()
    {
        resourcesHud.SetActive(true);
    }

    /// <summary>
    /// Enabling goes through TryToEnableButton rather than SetActive; disabling hides the button
    /// object directly. A missing button makes this a no-op.
    /// </summary>
    public void TogglePiggyBankButton(bool enable)
    {
        if (hardCoinsSavingsButton == null)
        {
            return;
        }

        if (enable)
        {
            hardCoinsSavingsButton.TryToEnableButton();
        }
        else
        {
            hardCoinsSavingsButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Thumbnails come from the pool registered in Start and go under child 0; SetParent with false
    /// keeps their local layout values rather than their world position.
    /// </summary>
    public GladiatorThumbnail CreateGladiatorThumbnail(TrainingBuilding _building, string _thumbId, string _fighterName, GameObject _obj, string _thumbType)
    {
        GladiatorThumbnail _thumb = PoolManager.Get<GladiatorThumbnail>(thumbnailGladiator.gameObject, Vector3.zero, Quaternion.identity);
        _thumb.transform.SetParent(transform.GetChild(0), false);
        _thumb.Setup(_building, _thumbId, _fighterName, _obj, _thumbType);

        return _thumb;
    }

    /// <summary>
    /// Adds a new harvest icon instance under child 0 only for buildings with a production
    /// component; no existing icon is looked up, so each call adds another.
    /// </summary>
    private void CreateHarvestIcon(Building _building)
    {
        ProductionBuilding _production = _building.GetProduction();
        if (_production != null)
        {
            HarvestIcon _harvest = Instantiate(harvestIcon);
            _harvest.transform.SetParent(transform.GetChild(0), false);

            _harvest.Setup(_production);
        }
    }

    /// <summary>
    /// Reuses the icon already registered for this building, or instantiates one under child 0,
    /// then calls Setup on whichever icon it has.
    /// </summary>
    private void CreateManualTaskIconIfNeeded(Building _building)
    {
        ManualTaskIcon _icon = null;
        if (!ManualTaskIcon.ManualTaskIconAlreadyExist(_building))
        {
            _icon = Instantiate(manualTaskIcon);
            _icon.transform.SetParent(transform.GetChild(0), false);
        }
        else
        {
            _icon = ManualTaskIcon.GetManualTaskIcon(_building);
        }

        _icon.Setup(_building);
    }

    /// <summary>
    /// Switches the city state machine to its idle state before the construction window opens, so
    /// any selection or placement state is left first.
    /// </summary>
    private void OpenBuildingSelection(GameObject _source)
    {
        CityManager.Instance.Fsm.ChangeState(CityManager.Instance.idleState, null);
        constructionWindow.Open();
    }

    /// <summary>
    /// Records the UI interaction before asking GameFSM to switch scenes.
    /// </summary>
    private void GoToMapScene(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("GoTo", "WorldMap", "Scene");
        GameFSM.Instance.GoToMapScene();
    }


    private void GoToClanWars(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("GoTo", "ClanWars", "Scene");
        GameFSM.Instance.GoToClanWarsScene();
    }

    /// <summary>
    /// Ignored while any tutorial is active.
    /// </summary>
    private void OpenHardCoinsSavingsWindow(GameObject _source)
    {
        if (Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive())
        {
            return;
        }

        hardCoinsSavingsWindow.Open();
    }

    /// <summary>
    /// Uses the layer's enum value as the child index, so CanvasLayer values must follow the child
    /// order of this transform. Returns null when that child has no CanvasGroup.
    /// </summary>
    public CanvasGroup GetHudLayerGroup(CanvasLayer _layer)
    {
        Transform _canvasChild = transform.GetChild((int)_layer);

        return _canvasChild.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// With _toggle true, adds a label for the building unless it already has one, and _statue must
    /// then be non-null. Additive bonuses are shown as read, other bonuses as 1 minus the value.
    /// Example: additive 0.15 shows "+15%" and non-additive 0.8 shows "+20%"; 0.125 shows "+12%"
    /// because Mathf.RoundToInt rounds 12.5 to the even 12.
    /// </summary>
    public void ToggleBonusLabels(SculptorStatue _statue, Building _building, bool _toggle)
    {
        if (_toggle)
        {
            if (!bonusesLabels.ContainsKey(_building))
            {
                float _bonus = 0f;
                _building.GetBonus(_statue.bonusType, true, _statue.additiveBonus, out _bonus);
                _bonus = _statue.additiveBonus == true ? _bonus : 1 - _bonus;

                int _bonusValue = Mathf.RoundToInt(_bonus * 100);
                string _bonustStr = string.Format("+{0}%", _bonusValue);

                FloatingLabel _bonusLabel = FloatingLabelManager.Instance.ShowLabel(_bonustStr, bonusTextColor, _building.transform, 0.3f, false);
                // The label has to stay until toggled off, so it is kept from disabling itself;
                // turning it off later sets autoDisable back to true instead of destroying it.
                _bonusLabel.autoDisable = false;
                bonusesLabels.Add(_building, _bonusLabel);
            }
        }
        else
        {
            // A null statue with _toggle false releases every label and empties the dictionary;
            // otherwise only this building's label, if any, is released.
            if (_statue == null)
            {
                foreach (KeyValuePair<Building, FloatingLabel> _kvp in bonusesLabels)
                {
                    _kvp.Value.autoDisable = true;
                }
                bonusesLabels.Clear();
            }
            else if (bonusesLabels.ContainsKey(_building))
            {
                bonusesLabels[_building].autoDisable = true;
                bonusesLabels.Remove(_building);
            }
        }
    }

    /// <summary>
    /// Reads VIP status from game data and shows or hides the VIP marker to match.
    /// </summary>
    private void RefreshVipStatus()
    {
        bool _imVIP = GameFSM.gameData.GetImVIP(false);
        vipPlayer.SetActive(_imVIP);
    }

    /// <summary>
    /// The argument goes straight to SetActive, so true shows the HUD and false hides it; the two
    /// floating layer methods below follow the same rule.
    /// </summary>
    public void HideCityHud(bool _hide)
    {
        hud.SetActive(_hide);
    }

    public void HideFloatingBack(bool _hide)
    {
        floatingBack.SetActive(_hide);
    }

    public void HideFloatingFront(bool _hide)
    {
        floatingFront.SetActive(_hide);
    }

    #region Spectator SetUp
    /// <summary>
    /// Spectator layout hides the resources, the main HUD and the back floating layer. It then
    /// gives the viewed user's info to the SpectatorHud component, which spectatorHud must carry.
    /// </summary>
    public void ConfigureHudForSpectatorMode(UserInfo _userInfo)
    {
        base.gameObject.SetActive(true);
        DisableResourcesHud();
        HideCityHud(false);
        HideFloatingBack(false);
        spectatorHud.GetComponent<SpectatorHud>().Init(_userInfo);
    }

    /// <summary>
    /// Reverses the spectator layout: resources, the main HUD and the back floating layer are shown
    /// and the spectator HUD is hidden.
    /// </summary>
    public void ConfigureForPlayer(UserInfo _userInfo)
    {
        base.gameObject.SetActive(true);
        ActivateResourcesHud();
        HideCityHud(true);
        HideFloatingBack(true);
        spectatorHud.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Records the state for UpdateClanUI and shows or hides the chat button and clan panel; the
    /// chat is closed only when disabling while it is open.
    /// </summary>
    public void EnableClanUI(bool state = true)
    {
        clansEnabled = state;
        chatButton.gameObject.SetActive(state);
        uiClan.gameObject.SetActive(state);

        if (uiClanChat.IsOpen && !state)
        {
            uiClanChat.Close();
        }
    }

    /// <summary>
    /// Runs every frame from Update. It calls EnableClanUI only when availability differs from the
    /// recorded state, and lets the city clan banner check itself. It shows the chat button only
    /// for players in a clan and closes the chat when the player has no clan.
    /// </summary>
    public void UpdateClanUI()
    {
        if (clansUnlocked)
        {
            if (clansEnabled != UIClan.IsAvailable)
            {
                EnableClanUI(UIClan.IsAvailable);
            }

            if (clansEnabled)
            {
                bool clan = Clan.HasClan;

                if (CityManager.Instance.cityClanBanner != null)
                {
                    CityManager.Instance.cityClanBanner.CheckIfActivationIsNeeded();
                }

                if (chatButton.gameObject.activeSelf != clan)
                {
                    chatButton.gameObject.SetActive(clan);
                }

                if (!clan && uiClanChat.IsOpen)
                {
                    uiClanChat.Close();
                }
            }
        }
    }

    /// <summary>
    /// Same visibility rule as in Init: the clan wars button shows only in war or preview state.
    /// </summary>
    private void ClanWarsManager_OnStateChange(ClanWarState _oldState, ClanWarState _newState)
    {
        if (clanWarsButton != null)
        {
            clanWarsButton.gameObject.SetActive(_newState == ClanWarState.InWar || _newState == ClanWarState.InPreview);
        }
    }

    /// <summary>
    /// Pairs each transform moved to the front canvas with its original parent; an entry is dropped
    /// when its object is returned.
    /// </summary>
    private List<CityHudCanvasObjectCache> m_cacheObjectsAndParents = new List<CityHudCanvasObjectCache>();

    /// <summary>
    /// Transforms already in the cache are skipped, so a second call cannot record the front canvas
    /// as an object's original parent. Setting parent directly keeps each object's world position.
    /// </summary>
    public void SetObjectsToCanvasFront(params Transform[] canvasObjects)
    {
        for (int i = 0; i < canvasObjects.Length; i++)
        {
            Transform canvasObject = canvasObjects[i];
            var registeredObj = m_cacheObjectsAndParents.Find(x => x.ContainThis(canvasObject));
            if (registeredObj != null)
            {
                continue;
            }

            var _cacheObj = new CityHudCanvasObjectCache(canvasObjects[i]);
            m_cacheObjectsAndParents.Add(_cacheObj);
            canvasObjects[i].parent = m_hudCanvasFront;
        }

        for (int i = 0; i < canvasObjects.Length; i++)
        {
            // An object with this name is moved last, so it draws above its front-canvas siblings
            // and is hit first by UI raycasts.
            if (canvasObjects[i].name == "AreaToClickAndOpenChest")
            {
                canvasObjects[i].SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Returns only transforms found in the cache and drops their entries; transforms that were
    /// never moved are ignored.
    /// </summary>
    public void ReturnObjectsToOriginalCanvas(params Transform[] canvasObjects)
    {
        int i = 0;

        while (i < canvasObjects.Length)
        {
            Transform canvasObject = canvasObjects[i];
            var _cacheObj = m_cacheObjectsAndParents.Find(x => x.ContainThis(canvasObject));
            if (_cacheObj != null)
            {
                _cacheObj.ReturnToOriginalParent();
                m_cacheObjectsAndParents.Remove(_cacheObj);
            }
            i++;
        }
    }

    /// <summary>
    /// Entries whose object is no longer valid are skipped rather than restored, and the cache is
    /// emptied either way.
    /// </summary>
    public void ReturnAllObjectsToOriginalCanvas()
    {
        for (int i = 0; i < m_cacheObjectsAndParents.Count; i++)
        {
            if (m_cacheObjectsAndParents[i].IsValid())
            {
                m_cacheObjectsAndParents[i].ReturnToOriginalParent();
            }
        }
        m_cacheObjectsAndParents.Clear();
    }

    /// <summary>
    /// Remueve los objetos que ya no existen que tiene la cache
    /// Se llama desde los manejadores de Input para asegurarnos de que no haya basura en caso de que un boton se destruya
    /// y no llame a la funcion ReturnObjectsToOriginalCanvas correctamente
    /// </summary>
    public void RemoveMissedCacheObjects()
    {
        int removedObjs = 0;
        // Walks backwards, so removing an entry does not shift the entries still to be checked.
        for (int i = m_cacheObjectsAndParents.Count - 1; i >= 0; i--)
        {
            if (!m_cacheObjectsAndParents[i].IsValid())
            {
                m_cacheObjectsAndParents.Remove(m_cacheObjectsAndParents[i]);
                removedObjs++;
            }
        }
    }
}

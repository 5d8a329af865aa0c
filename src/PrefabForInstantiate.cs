/*
 * Holds inspector-assigned prefab references; InstantiatePrefabs clones each assigned one and
 * overwrites the field with its clone, so the field then points at the scene instance. Clones are
 * either parented under the given GameFSM's transform, so they are destroyed with it, or left at
 * scene root, some marked DontDestroyOnLoad. Some entries are created only when no instance exists
 * yet, checked with FindObjectOfType or the type's static Instance; the rest are cloned on every
 * call. A few clones get Init, Initialize or an event subscription right after creation.
 */
using ElmeNex.Neuron;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class PrefabForInstantiate
{
	public CrashControl crashControl;
	public GFFResourcesManager resourcesManager;
	public ExperienceModuleGeneric cityExperienceModule;
	public ExperienceModuleGeneric fighterExperienceModule;
	public ExperienceModuleGeneric fighterExperienceModuleOld;
	public ExperienceModuleGeneric fighterExperienceModuleHero;
	public GFFTaskManager taskManager;
	public FighterManager gladiatorManager;
	public EventTracker eventTracker;
	public ShopOffersManager shopOffers;
	public GFFEquipableItemManager itemManager;
	public GFFConsumableItemManager consumableManager;
	public ThumbnailManager thumbnailManager;
	public MatchsFactory matchsFactory;
	public SkinManager skinManager;
	public GFFShopManager shop;
	public GladiatorShopWindows shopWindows;
	public GladiatorOffersShopWindows shopOffersWindows;
	public GFFAdsManager adsManager;
	public GFFOnlineManager onlineManager;
	public MultiplayerEventsController multiplayerEventsController;
	public OnlineMessagesController onlineMessagesController;
	public CombatSimulator combatSimulator;
	public FacebookLogin facebookLogin;
	public BlockPlayWindow blockPlayWindow;
	public AndroidPermissionWindow permissionWindow;
	public BanWindow banWindow;
	public QualitySettingsConfigurator qualitySettingsConfigurator;
	public AtlasLoader atlasLoader;
	public TimeManager timeManager;
	public SyncWindow syncWindow;
	public ForceUpdateWindow forceUpdateWindow;
	public GiftManager giftManager;
	public ImageDownloader imageDownloader;
	public EventSystem eventSystem;
	public AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks;
	public GameSparksUnity gameSparksUnity;
	public UniAndroidPermission uniAndroidPermission;
	public SinglePlayerEventsManager singlePlayerEventsManager;
	public BoosterManager boosterManager;
	public ChestRewardGenerator chestRewardGenerator;
	public VisitCityManager visitCityManager;
	public ClanWarsManager clanWarsManager;
	public HardCoinsSavingsController hardCoinsSavingsController;
	public TableExperienceModule clanExperienceModule;
	public CoroutineTextManager coroutineTextManager;
	public PerksManager perksManager;
	public GGNeuron neuron;
	public FireBaseGeneralManager fireBaseManager;
	public MultiplayerManager m_multiplayerManagerPrefab;
	/// <summary>
	/// Holds the clone separately, so m_multiplayerManagerPrefab keeps pointing at the prefab,
	/// unlike the other fields, which are overwritten.
	/// </summary>
	private MultiplayerManager m_multiplayerManager;
	public LiveEventManager liveEventManager;
	public LiveEventContentDownloader liveEventContentDownloader;
	public AchievementsManager achievementsManager;
	public SegmentsBoard segmentsBoard;

	/// <summary>
	/// Needs a non-null _gameFsm whenever an entry that is parented to it or subscribes to it is
	/// assigned; each block is independent, so an unassigned field is simply skipped.
	/// </summary>
	public void InstantiatePrefabs(GameFSM _gameFsm)
	{
		// FindObjectOfType looks for an active loaded instance; when one exists nothing is created
		// and the field still refers to the prefab, not to that instance.
		if(coroutineTextManager != null &&
           GameObject.FindObjectOfType<CoroutineTextManager>() == null)
		{
			// Instantiate returns the copy, which replaces the prefab reference in the field from
			// this point on.
			coroutineTextManager = UnityEngine.Object.Instantiate(coroutineTextManager);
			// Explicit names replace Unity's default "(Clone)" suffix.
			coroutineTextManager.name = "CoroutineTextManager";
		}

		if(shop != null && GameObject.FindObjectOfType<GFFShopManager>() == null)
		{
			shop = UnityEngine.Object.Instantiate(shop);
			shop.name = "ShopManager";
		}

		if(shopWindows != null && GameObject.FindObjectOfType<GladiatorShopWindows>() == null)
		{
			shopWindows = UnityEngine.Object.Instantiate(shopWindows);
			shopWindows.name = "GladiatorShopWindow";
			// Init runs on the clone only after it is named; a window found already present is not
			// initialised here.
			shopWindows.Init();
		}

		// Same pattern as the shop window: search, clone, name, then Init.
		if(shopOffersWindows != null && GameObject.FindObjectOfType<GladiatorOffersShopWindows>() == null)
		{
			shopOffersWindows = UnityEngine.Object.Instantiate(shopOffersWindows);
			shopOffersWindows.name = "GladiatorOfferShopWindow";
			shopOffersWindows.Init();
		}

		// Guarded by the static Instance property rather than by a scene search.
		if(timeManager != null && TimeManager.Instance == null)
		{
			timeManager = UnityEngine.Object.Instantiate(timeManager);
			timeManager.name = "TimeManager";
		}

		if(resourcesManager != null &&
		   GFFResourcesManager.Instance == null)
		{
			resourcesManager = UnityEngine.Object.Instantiate(resourcesManager);
			resourcesManager.name = "ResourcesManager";
			// The handler is attached only when this call creates the manager; an instance that
			// already existed gets no subscription from here.
			resourcesManager.OnResourcesModified += _gameFsm.HandleOnResourcesModified;
		}

		// The experience modules and managers from here on are cloned without any existence check,
		// then reparented under the GameFSM so they are destroyed with it.
		if(cityExperienceModule != null)
		{
			cityExperienceModule = UnityEngine.Object.Instantiate(cityExperienceModule);
			cityExperienceModule.transform.SetParent(_gameFsm.transform);
		}

		if(clanExperienceModule != null)
		{
			clanExperienceModule = UnityEngine.Object.Instantiate(clanExperienceModule);
			clanExperienceModule.transform.SetParent(_gameFsm.transform);
		}

		if(fighterExperienceModule != null)
		{
			fighterExperienceModule = UnityEngine.Object.Instantiate(fighterExperienceModule);
			fighterExperienceModule.transform.SetParent(_gameFsm.transform);
		}

		// Cloned from the FighterManager prefab without an existence check, unlike the managers
		// guarded above.
		if(gladiatorManager != null)
		{
			gladiatorManager = UnityEngine.Object.Instantiate(gladiatorManager);
			gladiatorManager.transform.SetParent(_gameFsm.transform);
		}

		// The EventSystem clone is reparented like the managers and is not marked
		// DontDestroyOnLoad here.
		if(eventSystem != null)
		{
			eventSystem = UnityEngine.Object.Instantiate(eventSystem);
			eventSystem.transform.SetParent(_gameFsm.transform);
		}

		if(eventTracker != null)
		{
			eventTracker = UnityEngine.Object.Instantiate(eventTracker);
			eventTracker.transform.SetParent(_gameFsm.transform);
		}

		// Not reparented: the clone stays at scene root.
		if(crashControl != null && GameObject.FindObjectOfType<CrashControl>() == null)
		{
			crashControl = UnityEngine.Object.Instantiate(crashControl);
			crashControl.name = "CrashControl";
		}

		// Unlike shopOffersWindows, this is cloned with no existence check.
		if(shopOffers != null)
		{
			shopOffers = UnityEngine.Object.Instantiate(shopOffers);
			shopOffers.transform.SetParent(_gameFsm.transform);
		}

		if(perksManager != null)
		{
			perksManager = UnityEngine.Object.Instantiate(perksManager);
			perksManager.transform.SetParent(_gameFsm.transform);
		}

		if(neuron != null)
		{
			neuron = UnityEngine.Object.Instantiate(neuron);
			neuron.transform.SetParent(_gameFsm.transform);
		}

		if(fireBaseManager != null)
		{
			fireBaseManager = UnityEngine.Object.Instantiate(fireBaseManager);
			fireBaseManager.transform.SetParent(_gameFsm.transform);
		}

		if(itemManager != null)
		{
			itemManager = UnityEngine.Object.Instantiate(itemManager);
			itemManager.transform.SetParent(_gameFsm.transform);
		}

		if(consumableManager != null)
		{
			consumableManager = UnityEngine.Object.Instantiate(consumableManager);
			consumableManager.transform.SetParent(_gameFsm.transform);
		}

		if(thumbnailManager != null)
		{
			thumbnailManager = UnityEngine.Object.Instantiate(thumbnailManager);
			thumbnailManager.transform.SetParent(_gameFsm.transform);
		}

		if(matchsFactory != null)
		{
			matchsFactory = UnityEngine.Object.Instantiate(matchsFactory);
			matchsFactory.transform.SetParent(_gameFsm.transform);
		}

		if(skinManager != null)
		{
			skinManager = UnityEngine.Object.Instantiate(skinManager);
			skinManager.transform.SetParent(_gameFsm.transform);
		}

		if(adsManager != null)
		{
			adsManager = UnityEngine.Object.Instantiate(adsManager);
			adsManager.transform.SetParent(_gameFsm.transform);
		}

		if(onlineManager != null)
		{
			onlineManager = UnityEngine.Object.Instantiate(onlineManager);
			onlineManager.transform.SetParent(_gameFsm.transform);
		}

		if(multiplayerEventsController != null)
		{
			multiplayerEventsController = UnityEngine.Object.Instantiate(multiplayerEventsController);
			multiplayerEventsController.transform.SetParent(_gameFsm.transform);
		}

		if(onlineMessagesController != null)
		{
			onlineMessagesController = UnityEngine.Object.Instantiate(onlineMessagesController);
			onlineMessagesController.transform.SetParent(_gameFsm.transform);
		}

		if(combatSimulator != null)
		{
			combatSimulator = UnityEngine.Object.Instantiate(combatSimulator);
			combatSimulator.transform.SetParent(_gameFsm.transform);
		}

		// Named and reparented, unlike the windows below.
		if(facebookLogin != null)
		{
			facebookLogin = UnityEngine.Object.Instantiate(facebookLogin);
			facebookLogin.name = "FacebookLogin";
			facebookLogin.transform.SetParent(_gameFsm.transform);
		}

		// These windows stay at scene root and are marked DontDestroyOnLoad, which Unity applies
		// only to root objects, so they outlive scene changes independently of the GameFSM.
		if(blockPlayWindow != null)
		{
			blockPlayWindow = UnityEngine.Object.Instantiate(blockPlayWindow);
			blockPlayWindow.name = "BlockPlayWindow";
			// DontDestroyOnLoad is given the GameObject, not the component.
			UnityEngine.Object.DontDestroyOnLoad(blockPlayWindow.gameObject);
		}

		if(permissionWindow != null)
		{
			permissionWindow = UnityEngine.Object.Instantiate(permissionWindow);
			permissionWindow.name = "PermissionWindow";
			UnityEngine.Object.DontDestroyOnLoad(permissionWindow.gameObject);
		}

		if(banWindow != null)
		{
			banWindow = UnityEngine.Object.Instantiate(banWindow);
			banWindow.name = "BanWindow";
			UnityEngine.Object.DontDestroyOnLoad(banWindow.gameObject);
		}

		// Uses the static Instance check, like TimeManager.
		if(qualitySettingsConfigurator != null && QualitySettingsConfigurator.Instance == null)
		{
			qualitySettingsConfigurator = UnityEngine.Object.Instantiate(qualitySettingsConfigurator);
			qualitySettingsConfigurator.name = "QualitySettingsConfigurator";
		}

		// No name is set, so the clone keeps Unity's "(Clone)" suffix.
		if(atlasLoader != null && GameObject.FindObjectOfType<AtlasLoader>() == null)
		{
			atlasLoader = UnityEngine.Object.Instantiate(atlasLoader);
		}

		// Cloned without an existence check, yet kept across scene loads like the windows above.
		if(syncWindow != null)
		{
			syncWindow = UnityEngine.Object.Instantiate(syncWindow);
			syncWindow.name = "SyncWindow";
			UnityEngine.Object.DontDestroyOnLoad(syncWindow.gameObject);
		}

		if(forceUpdateWindow != null)
		{
			forceUpdateWindow = UnityEngine.Object.Instantiate(forceUpdateWindow);
			forceUpdateWindow.name = "ForceUpdateWindow";
			// Passed the component rather than its GameObject; Unity still keeps the component's
			// GameObject and hierarchy across loads.
			UnityEngine.Object.DontDestroyOnLoad(forceUpdateWindow);
		}

		if(giftManager != null)
		{
			giftManager = UnityEngine.Object.Instantiate(giftManager);
			// Named before reparenting; the order has no effect on the result.
			giftManager.name = "GiftManager";
			giftManager.transform.SetParent(_gameFsm.transform);
		}

		if(imageDownloader != null)
		{
			imageDownloader = UnityEngine.Object.Instantiate(imageDownloader);
			imageDownloader.name = "imageDownloader";
			imageDownloader.transform.SetParent(_gameFsm.transform);
		}

		// From here on, existence checks go into local flags, with the same effect as the inline
		// checks above.
		if (appsFlyerTrackerCallbacks != null)
        {
            var appsFlyerExist = UnityEngine.Object.FindObjectOfType<AppsFlyerTrackerCallbacks>() != null;
            if (!appsFlyerExist)
            {
                appsFlyerTrackerCallbacks = UnityEngine.Object.Instantiate(appsFlyerTrackerCallbacks);
                appsFlyerTrackerCallbacks.name = "AppsFlyerTrackerCallbacks";
            }
        }

        // Left at scene root, with no DontDestroyOnLoad call here.
        if (gameSparksUnity != null)
        {
            var gameSparksUnityExist = UnityEngine.Object.FindObjectOfType<GameSparksUnity>() != null;
            if (!gameSparksUnityExist)
            {
                gameSparksUnity = UnityEngine.Object.Instantiate(gameSparksUnity);
                gameSparksUnity.name = "GameSparksUnity";
            }
        }

        if (m_multiplayerManagerPrefab != null)
        {
            var multiplayerExist = UnityEngine.Object.FindObjectOfType<MultiplayerManager>() != null;

            if (!multiplayerExist)
            {
                // The parent-taking Instantiate overload places the clone under the GameFSM in one
                // step; Initialize is called only on a clone made here, never on a
                // MultiplayerManager that already existed.
                m_multiplayerManager = UnityEngine.Object.Instantiate(m_multiplayerManagerPrefab, _gameFsm.transform);
                m_multiplayerManager.name = "MultiplayerManager";
                m_multiplayerManager.Initialize();
            }
        }

        if (uniAndroidPermission != null)
        {
            var uniAndroidPermissionExist = UnityEngine.Object.FindObjectOfType<UniAndroidPermission>() != null;

            if (!uniAndroidPermissionExist)
            {
                uniAndroidPermission = UnityEngine.Object.Instantiate(uniAndroidPermission);
                uniAndroidPermission.name = "UniAndroidPermission";
            }
        }

        // Cloned on every call with no existence check, as are the blocks that follow except the
        // chest generator.
        if (singlePlayerEventsManager != null)
        {
            singlePlayerEventsManager = UnityEngine.Object.Instantiate(singlePlayerEventsManager);
            singlePlayerEventsManager.name = "SinglePlayerEventsManager";
            singlePlayerEventsManager.transform.SetParent(_gameFsm.transform);
        }

        if (boosterManager != null)
        {
            boosterManager = UnityEngine.Object.Instantiate(boosterManager);
            boosterManager.name = "BoosterManager";
            boosterManager.transform.SetParent(_gameFsm.transform);
        }

        if (chestRewardGenerator != null)
        {
	        // Guarded like the components above, yet parented under the GameFSM as well.
	        var chestExist = UnityEngine.Object.FindObjectOfType<ChestRewardGenerator>() != null;
	        if (!chestExist)
	        {
		        chestRewardGenerator = UnityEngine.Object.Instantiate(chestRewardGenerator);
		        chestRewardGenerator.transform.SetParent(_gameFsm.transform);
				chestRewardGenerator.name = "ChestRewardGenerator";
	        }
        }

        if (visitCityManager != null)
        {
	        visitCityManager = UnityEngine.Object.Instantiate(visitCityManager);
	        visitCityManager.name = "VisitCityManager";
	        visitCityManager.transform.SetParent(_gameFsm.transform);
        }

        if (clanWarsManager != null)
        {
	        clanWarsManager = UnityEngine.Object.Instantiate(clanWarsManager);
	        clanWarsManager.name = "ClanWarsManager";
	        clanWarsManager.transform.SetParent(_gameFsm.transform);
        }

        if (hardCoinsSavingsController != null)
        {
	        hardCoinsSavingsController =  UnityEngine.Object.Instantiate(hardCoinsSavingsController);
	        hardCoinsSavingsController.transform.SetParent(_gameFsm.transform);
	        hardCoinsSavingsController.name = "HardCoinsSavingsController";
        }

        // The live event manager and its content downloader are separate clones; this method
        // creates them in this order but links neither to the other.
        if (liveEventManager != null)
        {
	        liveEventManager = UnityEngine.Object.Instantiate(liveEventManager);
	        liveEventManager.transform.SetParent(_gameFsm.transform);
	        liveEventManager.name = "LiveEventManager";
        }

        if (liveEventContentDownloader != null)
        {
	        liveEventContentDownloader = UnityEngine.Object.Instantiate(liveEventContentDownloader);
	        liveEventContentDownloader.transform.SetParent(_gameFsm.transform);
	        liveEventContentDownloader.name = "LiveEventContentDownloader";
        }

        if (achievementsManager != null)
        {
	        achievementsManager = UnityEngine.Object.Instantiate(achievementsManager);
	        achievementsManager.transform.SetParent(_gameFsm.transform);
	        achievementsManager.name = "AchievementsManager";
        }
        
        // Final block; the fields handled above now refer to instances, except where a guard found
        // one already present.
        if (segmentsBoard != null)
        {
	        segmentsBoard = UnityEngine.Object.Instantiate(segmentsBoard);
	        segmentsBoard.transform.SetParent(_gameFsm.transform);
	        segmentsBoard.name = "SegmentsBoard";
        }
	}
}

// The start's part for the first scene ("Splash"): what that scene holds.
using UnityEngine;

public static partial class Program
{
	/// <summary>What the Splash scene holds: the GameFSM object, with the prefabs its boot instantiates, and the
	/// transition that covers the first load.</summary>
	public static GameFSM CreateSplashScene()
	{
		GameObject transition = new GameObject("SplashToGameTransition", typeof(RectTransform));
		transition.AddComponent<Canvas>();
		transition.AddComponent<CanvasGroup>();
		transition.AddComponent<SplashToGameTransition>();

		GameObject root = new GameObject("GameFSM");
		root.SetActive(false);
		GameFSM game = root.AddComponent<GameFSM>();
		root.AddComponent<SaveGameManager>();
		root.AddComponent<OrbManager>();
		root.AddComponent<DoNewVersionOperations>();
		game.gameVersion = "v.2.9.0_2";
		game.prefabs.resourcesManager = EngineLoop.NewPrefab("ResourcesManager").AddComponent<GFFResourcesManager>();
		game.prefabs.timeManager = EngineLoop.NewPrefab("TimeManager").AddComponent<TimeManager>();
		GameObject online = EngineLoop.NewPrefab("OnlineManager");
		online.AddComponent<InternetConnectionChecker>();
		online.AddComponent<GameSparksManager>();
		game.prefabs.onlineManager = online.AddComponent<GFFOnlineManager>();
		game.prefabs.gameSparksUnity = EngineLoop.NewPrefab("GameSparksUnity").AddComponent<GameSparksUnity>();
		game.prefabs.qualitySettingsConfigurator = EngineLoop.NewPrefab("QualitySettingsConfigurator").AddComponent<QualitySettingsConfigurator>();
		game.prefabs.liveEventManager = EngineLoop.NewPrefab("LiveEventManager").AddComponent<LiveEventManager>();
		game.prefabs.liveEventContentDownloader = EngineLoop.NewPrefab("LiveEventContentDownloader").AddComponent<LiveEventContentDownloader>();
		game.prefabs.singlePlayerEventsManager = EngineLoop.NewPrefab("SinglePlayerEventsManager").AddComponent<SinglePlayerEventsManager>();
		GFFEquipableItemManager itemManager = EngineLoop.NewPrefab("EquipableItemManager").AddComponent<GFFEquipableItemManager>();
		itemManager.forgeWildCardItem = Resources.Load<EquipableItemPrefab>("EquipableItems/SCRAP/ForgeWildCard");
		game.prefabs.itemManager = itemManager;
		game.prefabs.fighterExperienceModule = EngineLoop.NewPrefab("FighterExperienceModule").AddComponent<ExperienceModuleGeneric>();
		game.prefabs.gladiatorManager = Resources.Load<FighterManager>("Managers/FighterManager");
		game.prefabs.matchsFactory = Resources.Load<MatchsFactory>("Combat/MatchsFactory");
		game.prefabs.combatSimulator = EngineLoop.NewPrefab("CombatSimulator").AddComponent<CombatSimulator>();
		game.prefabs.multiplayerEventsController = EngineLoop.NewPrefab("MultiplayerEventsController").AddComponent<MultiplayerEventsController>();
		game.prefabs.boosterManager = EngineLoop.NewPrefab("BoosterManager").AddComponent<BoosterManager>();
		game.prefabs.perksManager = EngineLoop.NewPrefab("PerksManager").AddComponent<PerksManager>();
		game.prefabs.segmentsBoard = EngineLoop.NewPrefab("SegmentsBoard").AddComponent<SegmentsBoard>();
		GameObject thumbnails = EngineLoop.NewPrefab("ThumbnailManager");
		thumbnails.AddComponent<Camera>();
		game.prefabs.thumbnailManager = thumbnails.AddComponent<ThumbnailManager>();
		game.prefabs.eventTracker = EngineLoop.NewPrefab("EventTracker").AddComponent<EventTracker>();
		game.prefabs.chestRewardGenerator = EngineLoop.NewPrefab("ChestRewardGenerator").AddComponent<ChestRewardGenerator>();
		game.prefabs.achievementsManager = EngineLoop.NewPrefab("AchievementsManager").AddComponent<AchievementsManager>();
		game.prefabs.hardCoinsSavingsController = EngineLoop.NewPrefab("HardCoinsSavingsController").AddComponent<HardCoinsSavingsController>();
		root.SetActive(true);
		return game;
	}
}

// The start: does what the engine does when the game opens. It creates what the first scene ("Splash") holds, the
// GameFSM object with the components and prefabs its boot reads, and, when a scene loads, what that scene holds (scene
// files are engine data, so their contents are built here), then runs the engine stand-in's frame loop until the game
// has reached the city or a frame limit (the first argument, default 3000) is reached. What happens is GameFSM's boot;
// the game's log goes to the console.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public const int DefaultFrameLimit = 3000;

	public static int Main(string[] args)
	{
		int frameLimit = args.Length > 0 ? int.Parse(args[0]) : DefaultFrameLimit;
		int frames;
		bool inCity = Run(frameLimit, out frames);
		Console.WriteLine(inCity ? "Reached the city after " + frames + " frames." : "Did not reach the city within " + frames + " frames.");
		return inCity ? 0 : 1;
	}

	/// <summary>Opens the first scene and runs frames until the city is initialised and its loading screen gone; true
	/// when it was.</summary>
	public static bool Run(int frameLimit, out int frames)
	{
		bool inCity = false;
		GameFSM.SceneInitializedHandler onScene = (UserInfo _user) => inCity |= SceneManager.GetActiveScene().name == "City";
		GameFSM.SceneInitialized += onScene;
		SceneManager.sceneLoaded += OnSceneLoaded;
		CreateSplashScene();
		frames = EngineLoop.RunUntil(() => inCity && SceneLoader.CanLoad(), frameLimit);
		SceneManager.sceneLoaded -= OnSceneLoaded;
		GameFSM.SceneInitialized -= onScene;
		return inCity;
	}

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
		game.prefabs.gladiatorManager = EngineLoop.NewPrefab("FighterManager").AddComponent<FighterManager>();
		game.prefabs.eventTracker = EngineLoop.NewPrefab("EventTracker").AddComponent<EventTracker>();
		game.prefabs.chestRewardGenerator = EngineLoop.NewPrefab("ChestRewardGenerator").AddComponent<ChestRewardGenerator>();
		game.prefabs.achievementsManager = EngineLoop.NewPrefab("AchievementsManager").AddComponent<AchievementsManager>();
		game.prefabs.hardCoinsSavingsController = EngineLoop.NewPrefab("HardCoinsSavingsController").AddComponent<HardCoinsSavingsController>();
		root.SetActive(true);
		return game;
	}

	/// <summary>A loaded scene holds what its file would: the engine creates it before the game hears of the load.</summary>
	static void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
	{
		if (_scene.name == GameFSM.CITY_SCENE)
		{
			CreateCityScene();
		}
	}

	/// <summary>What the City scene holds for CityManager: the grid, the city's camera, the task manager and the
	/// CityManager object with the prefabs it instantiates.</summary>
	public static CityManager CreateCityScene()
	{
		GameObject gridObject = new GameObject("Grid");
		gridObject.SetActive(false);
		GFFGridManager grid = gridObject.AddComponent<GFFGridManager>();
		grid.squareSize = 2f;
		grid.bounds = new Bounds(Vector3.zero, new Vector3(100f, 10f, 100f));
		gridObject.SetActive(true);

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<RTSCamera>();
		camera.AddComponent<CameraBehaviour>();

		new GameObject("TaskManager").AddComponent<GFFTaskManager>();

		GameObject root = new GameObject("CityManager");
		root.SetActive(false);
		CityManager city = root.AddComponent<CityManager>();
		GameObject resolution = EngineLoop.NewPrefab("ScreenResolutionChanger");
		resolution.AddComponent<Camera>();
		city.screenResolutionChanger = resolution.AddComponent<ScreenResolutionChanger>();
		GameObject arrows = EngineLoop.NewPrefab("MovingBuildingArrows");
		city.movingBuildingArrows = arrows.AddComponent<MovingBuildingArrows>();
		city.movingBuildingArrows.arrows = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			city.movingBuildingArrows.arrows[i] = EngineLoop.NewPrefab("Arrow" + i).transform;
			city.movingBuildingArrows.arrows[i].SetParent(arrows.transform, false);
		}
		city.movingBuildingGrid = EngineLoop.NewPrefab("MovingBuildingGrid").AddComponent<MovingBuildingGrid>();
		city.movingStatueGrid = EngineLoop.NewPrefab("MovingStatueGrid").AddComponent<MovingBuildingGrid>();
		city.gridProjector = new GameObject("GridProjector").AddComponent<Projector>();
		city.updateSignboard = EngineLoop.NewPrefab("UpdateSignboard");
		city.exampleFighterStats = EngineLoop.NewPrefab("ExampleFighterStats").AddComponent<FighterStatsMonobehaviourWrapper>();
		GameObject capture = EngineLoop.NewPrefab("ClanBannerCapture");
		ClanBannerCapture bannerCapture = capture.AddComponent<ClanBannerCapture>();
		SetSerialized(bannerCapture, "cam", capture.AddComponent<Camera>());
		SetSerialized(bannerCapture, "banner", capture.AddComponent<UIClanBanner>());
		SetSerialized(city, "capturePrefab", capture);
		root.SetActive(true);
		return city;
	}

	/// <summary>Sets a private serialised field, as the engine does when it loads a scene or a prefab.</summary>
	static void SetSerialized(object _target, string _field, object _value)
	{
		_target.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_target, _value);
	}
}

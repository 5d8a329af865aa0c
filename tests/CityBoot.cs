using UnityEngine;

/// <summary>
/// Boots the game as its first scene does (GameFSM with the manager prefabs its boot instantiates and
/// initialises), with the managers the item, city and task jobs reach, and runs frames until the game
/// has gone to the city.
/// </summary>
public static class CityBoot
{
	public static GameFSM ToCity()
	{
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
		game.prefabs.eventTracker = EngineLoop.NewPrefab("EventTracker").AddComponent<EventTracker>();
		game.prefabs.chestRewardGenerator = EngineLoop.NewPrefab("ChestRewardGenerator").AddComponent<ChestRewardGenerator>();
		game.prefabs.achievementsManager = EngineLoop.NewPrefab("AchievementsManager").AddComponent<AchievementsManager>();
		game.prefabs.hardCoinsSavingsController = EngineLoop.NewPrefab("HardCoinsSavingsController").AddComponent<HardCoinsSavingsController>();
		root.SetActive(true);

		System.IO.StringWriter log = new System.IO.StringWriter();
		System.IO.TextWriter console = System.Console.Out;
		System.Console.SetOut(log);
		bool inCity = false;
		GameFSM.SceneInitializedHandler onScene = (UserInfo _user) => inCity = true;
		GameFSM.SceneInitialized += onScene;
		EngineLoop.RunUntil(() => inCity && SceneLoader.CanLoad(), 2000);
		GameFSM.SceneInitialized -= onScene;
		System.Console.SetOut(console);
		if (!inCity)
		{
			string text = log.ToString();
			throw new System.InvalidOperationException("The boot did not reach the city: " + game.InitBoostrapRunning + " " + game.IsInitializationDone + " " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n" + text.Substring(System.Math.Max(0, text.Length - 6000)));
		}
		return game;
	}
}

// The start: does what the engine does when the game opens. It creates what the first scene ("Splash") holds, the
// GameFSM object with the components and prefabs its boot reads, then runs the engine stand-in's frame loop until the
// game has reached the city or a frame limit (the first argument, default 3000) is reached. What happens is GameFSM's
// boot; the game's log goes to the console.
using System;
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

	/// <summary>Opens the first scene and runs frames until the city is initialised; true when it was.</summary>
	public static bool Run(int frameLimit, out int frames)
	{
		bool inCity = false;
		GameFSM.SceneInitializedHandler onScene = (UserInfo _user) => inCity |= SceneManager.GetActiveScene().name == "City";
		GameFSM.SceneInitialized += onScene;
		CreateSplashScene();
		frames = EngineLoop.RunUntil(() => inCity, frameLimit);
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
		root.SetActive(true);
		return game;
	}
}

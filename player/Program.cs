// The start: does what the engine does when the game opens. It creates what the first scene holds ("Splash", the
// GameFSM object with the components and prefabs its boot reads, or the scene named by the second argument), and, on
// every load of a scene, what that scene holds (scene files are engine data, so their contents are built here, one
// file of this folder a scene or a group of scenes), then runs the engine stand-in's frame loop until the game has
// reached the city or a frame limit (the first argument, default 3000) is reached. What happens is the game's own
// code; its log goes to the console.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Program
{
	public const int DefaultFrameLimit = 3000;
	public const string FirstScene = "Splash";

	public static int Main(string[] args)
	{
		int frameLimit = args.Length > 0 ? int.Parse(args[0]) : DefaultFrameLimit;
		string scene = args.Length > 1 ? args[1] : FirstScene;
		int frames;
		if (scene != FirstScene)
		{
			int exitCode = 2;
			RunToolScene(scene, frameLimit, ref exitCode);
			if (exitCode == 2)
			{
				Console.WriteLine("No scene named " + scene + ".");
			}
			return exitCode;
		}
		HookSceneLoads();
		CreateSplashScene();
		bool inCity = RunUntilInCity(frameLimit, out frames, OpeningFightWaits);
		if (!inCity && OpeningFightWaits())
		{
			Console.WriteLine("Reached the opening fight after " + frames + " frames; it waits for the player's taps.");
			return 0;
		}
		Console.WriteLine(inCity ? "Reached the city after " + frames + " frames." : "Did not reach the city within " + frames + " frames.");
		return inCity ? 0 : 1;
	}

	/// <summary>A new game's opening fight has begun its intro, which waits for the player's taps.</summary>
	static bool OpeningFightWaits()
	{
		return CombatManager.Instance != null && CombatManager.Instance.MatchIntro != null && CombatManager.Instance.MatchIntro.AlreadyInitialized;
	}

	/// <summary>Opens the first scene and runs frames until the city is initialised and its loading screen gone; true
	/// when it was.</summary>
	public static bool Run(int frameLimit, out int frames)
	{
		HookSceneLoads();
		CreateSplashScene();
		return RunUntilInCity(frameLimit, out frames);
	}

	/// <summary>Runs frames until the city is (again) initialised and its loading screen gone, or the given condition
	/// holds; true when the city was.</summary>
	public static bool RunUntilInCity(int frameLimit, out int frames, Func<bool> _orUntil = null)
	{
		bool inCity = false;
		GameFSM.SceneInitializedHandler onScene = (UserInfo _user) => inCity |= SceneManager.GetActiveScene().name == GameFSM.CITY_SCENE;
		GameFSM.SceneInitialized += onScene;
		frames = EngineLoop.RunUntil(() => (inCity && SceneLoader.CanLoad()) || (_orUntil != null && _orUntil()), frameLimit);
		GameFSM.SceneInitialized -= onScene;
		return inCity;
	}

	/// <summary>From now on, every load of a scene creates what that scene holds.</summary>
	public static void HookSceneLoads()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	/// <summary>A loaded scene holds what its file would: the engine creates it before the game hears of the load.</summary>
	static void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
	{
		switch (_scene.name)
		{
			case FirstScene:
				CreateSplashScene();
				break;
			case GameFSM.CITY_SCENE:
				CreateCityScene();
				break;
			default:
				CreateMapScene(_scene.name);
				CreateBattleScene(_scene.name);
				CreateClanWarsScene(_scene.name);
				CreateToolScene(_scene.name);
				break;
		}
	}

	/// <summary>"WorldMap": what the world map scene holds (player/WorldMapScene.cs).</summary>
	static partial void CreateMapScene(string _scene);

	/// <summary>The battle scenes: what a battle scene holds (player/BattleScene.cs).</summary>
	static partial void CreateBattleScene(string _scene);

	/// <summary>"ClanWarsMap": what the clan wars map holds (player/ClanWarsScene.cs).</summary>
	static partial void CreateClanWarsScene(string _scene);

	/// <summary>The operator, admin and developer scenes (player/ToolScenes.cs).</summary>
	static partial void CreateToolScene(string _scene);

	/// <summary>Opens a tool's scene as the first scene and runs it; sets the exit code when it knows the scene
	/// (player/ToolScenes.cs).</summary>
	static partial void RunToolScene(string _scene, int _frameLimit, ref int _exitCode);

	/// <summary>The main camera of the city and the maps: panned and zoomed by the player (RTSCamera,
	/// CameraBehaviour).</summary>
	static GameObject CreateMapCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<RTSCamera>();
		camera.AddComponent<CameraBehaviour>();
		return camera;
	}

	/// <summary>Sets a private serialised field, as the engine does when it loads a scene or a prefab.</summary>
	static void SetSerialized(object _target, string _field, object _value)
	{
		_target.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_target, _value);
	}
}

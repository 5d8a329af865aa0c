// The start's part for the operator, admin and developer tools and the test harnesses: each opens as its own scene
// (`dotnet run --project player [frameLimit] [scene]`). A tool's scene holds its layout, shipped as the prefab
// Tools/<scene> (src/Resources/Tools/), and, when it is the first scene, the game itself (the Splash scene's GameFSM,
// Splash/GameFSM, with the prefabs its boot instantiates) where the tool's code reaches for it; the game's boot then
// runs in the tool's scene and stays there. Where a harness is worked from the editor (an inspector button, a key), the start
// works it once as its operator would; at the end it prints the tool's fields as the
// inspector's debug mode shows them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zalrinix.Hexagons;
using Object = UnityEngine.Object;

public static partial class Program
{
	/// <summary>The tools' scenes, each with its main class and whether it holds the game when opened first.</summary>
	static readonly Dictionary<string, KeyValuePair<Type, bool>> ToolScenes = new Dictionary<string, KeyValuePair<Type, bool>>
	{
		{ "UsersMaintenanceScene", new KeyValuePair<Type, bool>(typeof(MaintenanceV2), true) },
		{ "DeveloperScene", new KeyValuePair<Type, bool>(typeof(DeveloperMenu), true) },
		{ "AdminDBMenu", new KeyValuePair<Type, bool>(typeof(AdminDBMenu), true) },
		{ "OfferConfigurator", new KeyValuePair<Type, bool>(typeof(OfferConfigurator), true) },
		{ "OnlineMessagesAdminMenu", new KeyValuePair<Type, bool>(typeof(OnlineMessagesAdminMenu), true) },
		{ "OnlineMessagingMenu", new KeyValuePair<Type, bool>(typeof(OnlineMessagingMenu), true) },
		{ "EventsCalendar", new KeyValuePair<Type, bool>(typeof(EventsCalendar), true) },
		{ "PlayerDebugTool", new KeyValuePair<Type, bool>(typeof(PlayerDebugTool), true) },
		{ "ShardDebugTool", new KeyValuePair<Type, bool>(typeof(ShardDebugTool), true) },
		{ "MiscDebugTool", new KeyValuePair<Type, bool>(typeof(MiscDebugTool), true) },
		{ "ClanWarsDemo", new KeyValuePair<Type, bool>(typeof(ClanWarsDemo), true) },
		{ "UIChatDebugPanel", new KeyValuePair<Type, bool>(typeof(UIChatDebugPanel), true) },
		{ "TestLootTable", new KeyValuePair<Type, bool>(typeof(TestLootTable), true) },
		{ "FightersGeneratorTester", new KeyValuePair<Type, bool>(typeof(FightersGeneratorTester), true) },
		{ "CombatRandomTest", new KeyValuePair<Type, bool>(typeof(CombatRandomTest), false) },
		{ "ScrambledIntTest", new KeyValuePair<Type, bool>(typeof(ScrambledIntTest), false) },
		{ "RollbackTest", new KeyValuePair<Type, bool>(typeof(RollbackTest), false) },
		{ "GSFacebookBugTest", new KeyValuePair<Type, bool>(typeof(GSFacebookBugTest), true) },
		{ "CombatEvaluator", new KeyValuePair<Type, bool>(typeof(CombatEvaluator), true) },
		{ "AITester", new KeyValuePair<Type, bool>(typeof(AITester), true) },
	};

	/// <summary>The harnesses that stand in a battle arena.</summary>
	static readonly HashSet<string> CombatHarnesses = new HashSet<string> { "CombatEvaluator", "AITester" };

	/// <summary>The cell the operator clicks in AITester's scene.</summary>
	static readonly HexCoord AITesterCell = new HexCoord(0, -3);

	/// <summary>The layout of the tool's scene last created.</summary>
	static GameObject s_toolLayout;

	/// <summary>What a tool's scene holds: the game when it is the first scene and the tool needs it, then the tool's
	/// layout. A combat harness's scene holds only the game; the harness stands in its battle scene (Battle_ and its
	/// name), beside the arena (CreateBattleScene), where the start enters a combat (EnterHarnessCombat).</summary>
	static partial void CreateToolScene(string _scene)
	{
		KeyValuePair<Type, bool> tool;
		string harness = _scene.StartsWith(BattleScenePrefix) ? _scene.Substring(BattleScenePrefix.Length) : null;
		if (CombatHarnesses.Contains(harness))
		{
			_scene = harness;
		}
		else if (!ToolScenes.TryGetValue(_scene, out tool))
		{
			return;
		}
		else if (tool.Value && GameFSM.Instance == null)
		{
			// The Splash scene's GameFSM, without the transition that covers the Splash scene's first load.
			Object.Instantiate(Resources.Load<GameFSM>("Splash/GameFSM")).name = "GameFSM";
		}
		s_toolLayout = null;
		if (CombatHarnesses.Contains(_scene) && harness == null)
		{
			return;
		}
		GameObject layout = Resources.Load<GameObject>("Tools/" + _scene);
		s_toolLayout = Object.Instantiate(layout);
		s_toolLayout.name = layout.name;
	}

	static partial void RunToolScene(string _scene, int _frameLimit, ref int _exitCode)
	{
		if (!ToolScenes.ContainsKey(_scene))
		{
			return;
		}
		MonoBehaviour tool = OpenToolScene(_scene);
		int frames = 1;
		if (ToolScenes[_scene].Value)
		{
			frames += EngineLoop.RunUntil(() => GameFSM.Instance.IsInitializationDone || GameFSM.initFailed, _frameLimit - frames);
		}
		if (CombatHarnesses.Contains(_scene))
		{
			tool = EnterHarnessCombat(_scene, ref frames, _frameLimit);
		}
		WorkHarness(tool);
		frames += EngineLoop.RunUntil(() => tool == null, _frameLimit - frames);
		Console.WriteLine(tool != null ? "Ran " + _scene + " for " + frames + " frames." : _scene + " closed after " + frames + " frames.");
		if (tool != null)
		{
			PrintFields(tool);
		}
		if (tool is AITester)
		{
			// What the query leaves on the grid: the cells the fighter may move to from the clicked one.
			AbstractFighter fighter = ((AITester)tool).fighter;
			HexPathNode[] candidates = fighter.GetComponent<NewFighterAI>().SelectTargetCandidatePoints;
			Console.WriteLine("AITester: from " + CombatManager.Instance.Grid.GetPoint(fighter.transform.position) + " to " + string.Join(" ", (candidates ?? new HexPathNode[0]).Select(_cell => _cell.Location)));
		}
		_exitCode = tool != null ? 0 : 1;
	}

	/// <summary>Opens the tool's scene as the first scene: it loads in the next frame, which creates what it holds.
	/// Gives the tool's main component (which may wait inactive to be opened).</summary>
	public static MonoBehaviour OpenToolScene(string _scene)
	{
		HookSceneLoads();
		SceneManager.LoadSceneAsync(_scene);
		EngineLoop.Step();
		return s_toolLayout == null ? null : s_toolLayout.GetComponentsInChildren<MonoBehaviour>(true).FirstOrDefault(ToolScenes[_scene].Key.IsInstanceOfType);
	}

	/// <summary>Enters, once the game has booted, the battle scene of a combat harness as the developer's dummy battle
	/// window enters the scene it is given: the development match there, against copies of the player's fighters.
	/// Gives the harness, once that scene has loaded.</summary>
	public static MonoBehaviour EnterHarnessCombat(string _scene, ref int _frames, int _frameLimit)
	{
		MatchSnapshot match = MatchsFactory.Instance.GenerateDummyMatch(BattleScenePrefix + _scene, null, GameFSM.gameData.fighters);
		GameFSM.Instance.GoToCombatScene(match, false);
		_frames += EngineLoop.RunUntil(() => s_toolLayout != null && CombatManager.Instance != null && CombatManager.Instance.Initialized, _frameLimit - _frames);
		return s_toolLayout == null ? null : s_toolLayout.GetComponentsInChildren<MonoBehaviour>(true).FirstOrDefault(ToolScenes[_scene].Key.IsInstanceOfType);
	}

	/// <summary>The editor's part for a harness worked by hand (inspector buttons, keys): worked once.</summary>
	static void WorkHarness(MonoBehaviour _tool)
	{
		if (_tool is ScrambledIntTest)
		{
			foreach (string button in new[] { "Serialize", "Deserialize", "Maths" })
			{
				GUI.Press(button);
				EngineLoop.Step();
			}
		}
		else if (_tool is TestLootTable)
		{
			((TestLootTable)_tool).DoRandom();
			((TestLootTable)_tool).DoGetRandomItemFormTable();
		}
		else if (_tool is FightersGeneratorTester)
		{
			Input.PressKey(KeyCode.Space);
		}
		else if (_tool is AITester)
		{
			// The operator points the tester at a fighter of the combat, opens it, starts the combat (the query reads
			// its turns) and clicks a cell.
			AITester tester = (AITester)_tool;
			tester.fighter = CombatManager.Instance.GetFighters(false)[0];
			tester.gameObject.SetActive(true);
			CombatManager.Instance.StartCombat();
			Input.Tap(Camera.main.WorldToScreenPoint(AITesterCell.Position3D()));
		}
	}

	/// <summary>The tool's plain fields (its own and static ones), as the inspector's debug mode shows them.</summary>
	static void PrintFields(MonoBehaviour _tool)
	{
		Type type = _tool.GetType();
		foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			Type fieldType = field.FieldType;
			if (!field.IsLiteral && (fieldType.IsPrimitive || fieldType.IsEnum || fieldType == typeof(string)))
			{
				Console.WriteLine(type.Name + "." + field.Name + " = " + field.GetValue(field.IsStatic ? null : _tool));
			}
		}
	}
}

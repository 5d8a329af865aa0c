using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using GameSparks.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The operator, admin and developer tools and the test harnesses, each opened as its own scene by the start
/// (Program.OpenToolScene / Main with the scene's name) on its shipped layout (src/Resources/Tools/), and worked
/// through the handlers its buttons call. A tool's scene opened first holds the game, whose boot runs there and
/// stays; the server stand-in is new for each test.
/// </summary>
public class ToolTests : GameTest
{
	public ToolTests()
	{
		GameSparksServer.Instance = new GameSparksServer();
	}

	/// <summary>Ends this run of the game (as closing it would) and boots it again on the same data folder, after the
	/// save is given the device id: the player of that device logs in. A new game's player plays its first tutorial,
	/// which holds the saves until its end, on that device.</summary>
	static string BootOnDevice(string _deviceId)
	{
		int frames;
		if (GameFSM.gameData == null)
		{
			Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		}
		SaveDevice(_deviceId);
		if (!Program.Run(Program.DefaultFrameLimit, out frames))
		{
			// The server holds the game this device's player saved: the game offers it and the player takes it.
			SaveGameConflictWindow conflict = GFFOnlineManager.Instance.conflictWindow;
			Assert.True(conflict.IsOpened);
			conflict.yesButton.Button.onClick.Invoke();
			Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		}
		Assert.Equal(_deviceId, GameFSM.gameData.GetUniqueDeviceId());
		if (!Tutorial.Instance.isTutorialDone<StartingTutorial>())
		{
			PlayTheFirstTutorial();
			PlayTheFirstBattle();
		}
		return GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
	}

	/// <summary>The player's game saved and uploaded, once the save the boot started has ended (which may upload an
	/// earlier state of the game).</summary>
	static void Upload()
	{
		RunUntil(() => !SaveGameManager.Instance.IsSaving, 300);
		bool? uploaded = null;
		SaveGameManager.SaveGameHandler onUploaded = _ok => uploaded = _ok;
		SaveGameManager.Instance.UploadCompleteHandler += onUploaded;
		SaveGameManager.Instance.SaveGameAndUpload("Test");
		RunUntil(() => uploaded != null, 300);
		SaveGameManager.Instance.UploadCompleteHandler -= onUploaded;
		Assert.True(uploaded);
	}

	/// <summary>A player who played on that device and uploaded its game; gives its id.</summary>
	static string UploadedPlayer(string _deviceId)
	{
		string player = BootOnDevice(_deviceId);
		Upload();
		RunUntil(() => GameSparksServer.Instance.FindPlayer(player).UserInfo.ContainsKey("gameDataUploadId"), 300);
		return player;
	}

	/// <summary>Opens a tool's scene on the operator's own device (the platform account's), whose account the
	/// server's admin setting names.</summary>
	static T OpenOperatorScene<T>(string _scene) where T : MonoBehaviour
	{
		BootOnDevice(SystemInfo.deviceUniqueIdentifier);
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, GFFOnlineManager.Instance.UniqueIdentifier + ":" + GFFOnlineManager.Instance.UniquePwd);
		EngineLoop.Reset();
		NewProcess();
		return OpenBooted<T>(_scene);
	}

	/// <summary>Starts maintenance on the player from MaintenanceV2: the boot signs the operator in as admin and
	/// loads the player's data.</summary>
	static void StartMaintenance(MaintenanceV2 _maintenance, string _player)
	{
		Find<InputField>(_maintenance, "UserId").text = _player;
		Find<Button>(_maintenance, "StartButton").onClick.Invoke();
		RunUntil(() => GameFSM.initSuccess);
		Assert.Equal(_player, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
	}

	/// <summary>Starts maintenance on the player from the maintenance scene: the boot signs the operator in as admin
	/// and loads the player's data. The scene then comes back with the operations for that player (a restart on it,
	/// as after a reset). Gives the operations menu.</summary>
	static UsersMaintenanceOperationsMenu OpenMaintenance(string _player)
	{
		StartMaintenance(OpenOperatorScene<MaintenanceV2>("UsersMaintenanceScene"), _player);

		int boots = GameFSM.Instance.InitCount;
		GameFSM.Instance.RestartGame("UsersMaintenanceScene");
		RunUntil(() => GameFSM.Instance.InitCount > boots && GameFSM.initSuccess && SceneLoader.CanLoad());
		return Object.FindObjectOfType<UsersMaintenanceOperationsMenu>();
	}

	/// <summary>Answers the operations menu's confirmation window.</summary>
	static void Confirm(UsersMaintenanceOperationsMenu _operations)
	{
		Assert.True(_operations.confirmationWindow.gameObject.activeSelf);
		_operations.confirmationWindow.yesButton.Button.onClick.Invoke();
	}

	/// <summary>Gives the saved game the device id and ends this run of the game, as closing it would.</summary>
	static void SaveDevice(string _deviceId)
	{
		GameFSM.gameData.SetNewUniqueDeviceId(_deviceId);
		RunUntil(() => !SaveGameManager.Instance.IsSaving, 300);
		SaveGameManager.Instance.ForceLocalSave();
		RunUntil(() => !SaveGameManager.Instance.IsSaving, 300);
		EngineLoop.Reset();
		NewProcess();
	}

	/// <summary>The player's inbox as the game reads it from the server.</summary>
	static List<OnlineMessage> Inbox()
	{
		List<OnlineMessage> inbox = null;
		GFFOnlineManager.Instance.GetOnlineMessages((_messages, _success) => inbox = _success ? _messages : new List<OnlineMessage>());
		RunUntil(() => inbox != null, 30);
		return inbox;
	}

	/// <summary>The operator's account, set on an admin menu as in the editor's inspector.</summary>
	static void SetAccount(OnlineMessagesAdminMenu _menu, string _user, string _password)
	{
		typeof(OnlineMessagesAdminMenu).GetField("user", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_menu, _user);
		typeof(OnlineMessagesAdminMenu).GetField("pass", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_menu, _password);
	}

	/// <summary>Opens the tool's scene and runs frames until the game's boot there has ended.</summary>
	static T OpenBooted<T>(string _scene) where T : MonoBehaviour
	{
		T tool = (T)Program.OpenToolScene(_scene);
		RunUntil(() => GameFSM.Instance.IsInitializationDone || GameFSM.initFailed);
		Assert.True(GameFSM.Instance.IsInitializationDone);
		Assert.Equal(_scene, SceneManager.GetActiveScene().name);
		return tool;
	}

	static void RunUntil(Func<bool> _done, int _frames = 1500)
	{
		EngineLoop.RunUntil(_done, _frames);
		Assert.True(_done());
	}

	static T Find<T>(Component _root, string _path) where T : Component
	{
		return _root.transform.Find(_path).GetComponent<T>();
	}

	/// <summary>Runs the start on a scene and gives its exit code and what it printed.</summary>
	static (int code, string output) Start(string _scene, int _frames)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			return (Program.Main(new[] { _frames.ToString(), _scene }), output.ToString());
		}
		finally
		{
			Console.SetOut(console);
			EngineLoop.Reset();
		}
	}

	[Fact]
	public void EachHarnessRunsInItsSceneAndPrintsWhatItComputes()
	{
		var scrambled = Start("ScrambledIntTest", 10);
		Assert.Equal(0, scrambled.code);
		// Its "Maths" button: 10 + 2 - 5 = 7, at least 2, so divided by 3.
		Assert.Contains("ScrambledIntTest.m_mathResult = 2", scrambled.output);
		Assert.Contains("\"SomeKey\"", scrambled.output);

		var random = Start("CombatRandomTest", 10);
		Assert.Equal(0, random.code);
		Assert.Contains("CombatRandomTest.cont = 1000", random.output);

		var rollback = Start("RollbackTest", 10);
		Assert.Equal(0, rollback.code);
		Assert.DoesNotContain("Exception", rollback.output);

		var loot = Start("TestLootTable", 600);
		Assert.Equal(0, loot.code);
		Assert.DoesNotContain("Exception", loot.output);
		Assert.Contains("TestLootTable.rolls = 100", loot.output);

		Assert.Equal(2, Start("NoSuchTool", 10).code);

		// Space generates a fighter for each input, spread from the first position to the second.
		Program.OpenToolScene("FightersGeneratorTester");
		RunUntil(() => GameFSM.Instance.IsInitializationDone);
		Input.PressKey(KeyCode.Space);
		RunUntil(() => Object.FindObjectsOfType<CityFighter>().Length == 2, 300);
		CityFighter[] fighters = Object.FindObjectsOfType<CityFighter>().OrderBy(_fighter => _fighter.transform.position.x).ToArray();
		Assert.Equal(new[] { 0f, 5f }, fighters.Select(_fighter => _fighter.transform.position.x));
		Assert.Equal(new[] { FighterTypes.SWORD_SHIELD, FighterTypes.TWO_HANDED }, fighters.Select(_fighter => _fighter.Data.type));

		// The login template signs in (Facebook not logged in) as the device whose id is typed in its field: an account
		// of that name, made at its first login.
		EngineLoop.Reset();
		OpenBooted<GSFacebookBugTest>("GSFacebookBugTest");
		Assert.DoesNotContain(GameSparksServer.Instance.Players, _player => _player.UserName == "typed-device");
		GUI.Type("", "typed-device");
		EngineLoop.Step();
		GUI.Press("Login");
		RunUntil(() => GameSparksServer.Instance.Players.Any(_player => _player.UserName == "typed-device"), 120);
	}

	/// <summary>
	/// The combat harnesses stand in a combat the game sets up: a player with two gladiators opens the harness's scene,
	/// whose start enters the development match in the harness's battle scene against copies of them. CombatEvaluator's
	/// two preset fighters fight it at ten times the speed, the match restarted until it has been played its number of
	/// times, each counted as a win for one side. AITester queries the AI of a fighter the combat made.
	/// </summary>
	[Fact]
	public void CombatHarnessesRunInTheCombatTheirSceneEnters()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		HireTwoGladiators();
		RunUntil(() => !SaveGameManager.Instance.IsSaving, 300);
		EngineLoop.Reset();
		NewProcess();
		// The development match the start enters takes its combat seed from the clock: fixed on the match as its
		// battle scene loads, before either harness starts the combat, so the combats repeat.
		Action<Scene, LoadSceneMode> fixSeed = (_scene, _mode) =>
		{
			if (GameFSM.Instance != null && GameFSM.Instance.combatState.matchSnapshot != null)
			{
				GameFSM.Instance.combatState.matchSnapshot.randomSeed = BattleTests.BattleSeed;
			}
		};
		SceneManager.sceneLoaded += fixSeed;

		var evaluator = Start("CombatEvaluator", 6000);
		Assert.Equal(0, evaluator.code);
		Assert.DoesNotContain("Exception", evaluator.output);
		Assert.Contains("CombatEvaluator.numberOfMatches = 2", evaluator.output);
		int[] wins = new[] { "playerWins", "enemyWins" }.Select(_side => int.Parse(evaluator.output.Split("CombatEvaluator." + _side + " = ")[1].Split('\n')[0])).ToArray();
		Assert.Equal(2, wins.Sum());

		EngineLoop.Reset();
		NewProcess();
		// AITester, pointed at an enemy of the started combat: the click moves the fighter to the clicked cell and the
		// AI's query from there lists the cells it may move to, its own cell last.
		var tester = Start("AITester", 600);
		SceneManager.sceneLoaded -= fixSeed;
		Assert.Equal(0, tester.code);
		Assert.DoesNotContain("Exception", tester.output);
		string query = tester.output.Split("AITester: from ")[1].Split('\n')[0];
		Assert.StartsWith("(0,-3) to (", query);
		Assert.EndsWith(" (0,-3)", query.TrimEnd());
		Assert.True(query.Split(" to ")[1].Split(' ').Length > 6);
	}

	[Fact]
	public void MaintenanceRefusesAnEmptyIdAndLoadsThePlayerItIsGiven()
	{
		string target = UploadedPlayer("target-device");
		MaintenanceV2 maintenance = OpenOperatorScene<MaintenanceV2>("UsersMaintenanceScene");
		int boots = GameFSM.Instance.InitCount;
		Button start = Find<Button>(maintenance, "StartButton");
		Text error = Find<Text>(maintenance, "Error");

		start.onClick.Invoke();
		Assert.Equal("ERROR: User ID was empty!", error.text);
		Assert.True(error.enabled);
		Assert.False(GFFOnlineManager.PerformingMaintenance);
		Assert.Equal(boots, GameFSM.Instance.InitCount);

		Find<InputField>(maintenance, "UserId").text = " " + target + " ";
		start.onClick.Invoke();
		Assert.Equal(target, Find<InputField>(maintenance, "UserId").text);
		Assert.True(GFFOnlineManager.PerformingMaintenance);
		Assert.Equal(target, GFFOnlineManager.Instance.UserMaintenanceID);
		Assert.False(start.gameObject.activeSelf);
		Assert.True(Find<Text>(maintenance, "Initialising").enabled);
		RunUntil(() => GameFSM.initSuccess);
		EngineLoop.Step();
		Assert.Equal(boots + 1, GameFSM.Instance.InitCount);
		Assert.Equal(target, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
		Assert.Equal(target, PlayerPrefs.GetString("MaintenanceLastUserID"));

		// An id the server does not know: the boot fails and the menu shows why, ready for another id.
		Find<InputField>(maintenance, "UserId").text = "nobody";
		start.onClick.Invoke();
		RunUntil(() => GameFSM.initFailed);
		EngineLoop.Step();
		Assert.True(error.enabled);
		Assert.Equal("ERROR: no data for nobody", error.text);
		Assert.True(start.gameObject.activeSelf);
	}

	[Fact]
	public void TheDeveloperSceneOpensFromTheCityBuildsACityToALevelAndReturnsWithItsSettings()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		Assert.True(GameFSM.Instance.enableTutorial);

		GameFSM.Instance.GoToDeveloperScene();
		RunUntil(() => DeveloperMenu.instance != null && SceneLoader.CanLoad());
		Assert.Equal(GameFSM.DEVELOPER_SCENE, SceneManager.GetActiveScene().name);
		DeveloperMenu menu = DeveloperMenu.instance;

		Find<Button>(menu, "CityLevel10Button").onClick.Invoke();
		Assert.Equal(10, CityManager.GetCityLevel());
		int xp = GameFSM.userSaveGame.GetUserInfo().GetXp();
		Assert.Equal(Mathf.CeilToInt(GameFSM.Instance.prefabs.cityExperienceModule.GetLevelTotalExp(9)), xp);

		// The menu's settings go with the game to the city.
		DeveloperMenu.TutorialEnabled = false;
		Find<Button>(menu, "ToCityButton").onClick.Invoke();
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.False(GameFSM.Instance.enableTutorial);
		Assert.Equal(10, CityManager.GetCityLevel());
		Assert.Null(DeveloperMenu.instance);
	}

	[Fact]
	public void DebugPanelsRunTheirHandlers()
	{
		OpenBooted<PlayerDebugTool>("PlayerDebugTool");
		string playerId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);

		// The fame field, first to show the "0" its panel starts with, then its buttons.
		GUI.Type("0", "1500");
		EngineLoop.Step();
		GUI.Press("Set Fame");
		EngineLoop.Step();
		Assert.Equal(1500, GameFSM.userSaveGame.GetUserInfo().GetFame());
		// The panel is greyed out while the save it started uploads.
		RunUntil(() => !SaveGameManager.Instance.IsSaving && !SaveGameManager.Instance.IsUploading, 300);
		GUI.Press("Post to LB");
		RunUntil(() => GameSparksServer.Instance.Leaderboards.ContainsKey("GENERAL_RANKING_LB"), 30);

		var entry = GameSparksServer.Instance.Ranked("GENERAL_RANKING_LB").Find(e => (string)e["userId"] == playerId);
		Assert.Equal(1500L, Convert.ToInt64(entry["SCORE1"]));

		// The shard panel, in its own scene: finds the player a shard, then posts a score to it.
		EngineLoop.Reset();
		OpenBooted<ShardDebugTool>("ShardDebugTool");
		GUI.Press("Find Shard");
		RunUntil(() => GameSparksServer.Instance.Shards.Any(_shard => _shard.Members.ContainsKey(playerId)), 30);
		GUI.Type("0", "50");
		EngineLoop.Step();
		GUI.Press("Post");
		var shard = GameSparksServer.Instance.Shards.Single(_shard => _shard.Members.ContainsKey(playerId));
		RunUntil(() => shard.Members[playerId][0] == 50, 30);

		// The clan chat's panel asks the player's clan for orbs.
		EngineLoop.Reset();
		UIChatDebugPanel chat = OpenBooted<UIChatDebugPanel>("UIChatDebugPanel");
		GFFOnlineManager.Instance.CreateClan("Debuggers", (_teamId, _success) => GFFOnlineManager.Instance.GetMyClan((_clan, _found) => Clan.Current = _clan));
		RunUntil(() => Clan.Current != null, 60);
		Find<Button>(chat, "RequestOrbsButton").onClick.Invoke();
		RunUntil(() => GameSparksServer.Instance.Collections.ContainsKey("orbRequests"), 30);
		var request = GameSparksServer.Instance.Collections["orbRequests"].Single();
		Assert.Equal(20L, Convert.ToInt64(request["totalRequested"]));

		// The clan wars panel puts the player's clan into the search for a war.
		EngineLoop.Reset();
		NewProcess();
		OpenBooted<ClanWarsDemo>("ClanWarsDemo");
		GFFOnlineManager.Instance.GetMyClan((_clan, _found) => Clan.Current = _clan);
		RunUntil(() => Clan.Current != null, 60);
		GUI.Press("Find a Match");
		RunUntil(() => GameSparksServer.Instance.WarSearching.ContainsKey(Clan.Current.teamId), 30);

		// The misc panel switches the thumbnails' cache off and on again, and outdates each fighter's cached thumbnail
		// (of a player who hired a gladiator).
		EngineLoop.Reset();
		NewProcess();
		BootOnDevice("misc-device");
		StatueSO statue = FighterManager.Instance.statueTypesAvailables[0];
		CityManager.Instance.AddGladiator(FighterManager.Instance.GetRandomStatueFighter(statue, GameFSM.gameData.GetHqLevel()));
		SaveDevice("misc-device");
		OpenBooted<MiscDebugTool>("MiscDebugTool");
		ThumbnailsCache cache = ThumbnailManager.Instance.CacheSystem;
		bool enabled = cache.CacheSystemEnabled;
		GUI.Press(enabled ? "Off" : "On");
		EngineLoop.Step();
		Assert.Equal(!enabled, cache.CacheSystemEnabled);
		GUI.Press(enabled ? "On" : "Off");
		EngineLoop.Step();
		Assert.Equal(enabled, cache.CacheSystemEnabled);
		Assert.NotEmpty(GameFSM.gameData.fighters);
		GUI.Press("Clean TH Cache");
		EngineLoop.Step();
		Assert.All(GameFSM.gameData.fighters, _fighter => Assert.Equal("OUTDATED", GameFSM.userSaveGame.fighterThumbnailsCache[_fighter.id].fighterHash));
	}

	[Fact]
	public void TheClanWarsPanelStartsAWarWithANamedClanThenSkipsItsPreviewAndItsWar()
	{
		// A rival clan, of another device's player.
		BootOnDevice("rival-device");
		string rival = null;
		GFFOnlineManager.Instance.CreateClan("Persians", (_teamId, _success) => rival = _teamId);
		RunUntil(() => rival != null, 60);

		OpenOperatorScene<ClanWarsDemo>("ClanWarsDemo");
		GFFOnlineManager.Instance.CreateClan("Spartans", (_teamId, _success) => GFFOnlineManager.Instance.GetMyClan((_clan, _found) => Clan.Current = _clan));
		RunUntil(() => Clan.Current != null, 60);
		string clan = Clan.Current.teamId;
		Assert.Equal(ClanWarState.None, Clan.Current.clanWarState);

		GUI.Type("GHAdminTEST", rival);
		EngineLoop.Step();
		GUI.Press("By TeamID");
		RunUntil(() => GameSparksServer.Instance.ClanWars.Count == 1, 30);
		Assert.Equal(new[] { clan, rival }, GameSparksServer.Instance.ClanWars.Single().TeamIds);
		Assert.Equal(ClanWarState.InPreview, WarState());

		GUI.Press("Skip Preview");
		RunUntil(() => GameSparksServer.Instance.ClanWars.Single().PreviewEnd <= GameSparksServer.Instance.Now(), 30);
		Assert.Equal(ClanWarState.InWar, WarState());

		GUI.Press("Skip War");
		RunUntil(() => GameSparksServer.Instance.ClanWars.Count == 0, 30);
		Assert.Equal(ClanWarState.None, WarState());
		Assert.Single(GameSparksServer.Instance.WarHistory[clan]);
		Assert.Single(GameSparksServer.Instance.WarHistory[rival]);
	}

	/// <summary>The player's clan's war as the game reads it from the server.</summary>
	static ClanWarState WarState()
	{
		Clan clan = null;
		GFFOnlineManager.Instance.GetMyClan((_clan, _found) => clan = _clan);
		RunUntil(() => clan != null, 30);
		return clan.clanWarState;
	}

	[Fact]
	public void AdminDBMenuShowsTheLeagueAndAttacksAPlayersSavedTeam()
	{
		// A player whose game is on the server.
		string target = BootOnDevice("target-device");
		Upload();
		RunUntil(() => GameSparksServer.Instance.FindPlayer(target).UserInfo.ContainsKey("gameDataUploadId"), 300);
		BootOnDevice(SystemInfo.deviceUniqueIdentifier);
		EngineLoop.Reset();
		NewProcess();

		AdminDBMenu admin = OpenBooted<AdminDBMenu>("AdminDBMenu");
		Find<Button>(DeveloperMenu.instance, "OpenAdminDBMenuButton").onClick.Invoke();
		Assert.True(admin.gameObject.activeSelf);
		Assert.Equal(GameFSM.userSaveGame.GetUserInfo().GetUserId(false), admin.playerIdInputField.text);
		Assert.Equal("LeagueEvent Leaderboard ID: MATCHMAKING_POWER_LB Season Level: Battle_Arena_1", admin.selectedEventInfo.text);

		// A developer's match of the league against the player's saved game, in the season's arena.
		admin.attackToPlayerId.text = target;
		admin.attackToPlayerButton.onClick.Invoke();
		RunUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.combatState, 120);
		MatchSnapshot match = GameFSM.Instance.combatState.matchSnapshot;
		Assert.Equal(target, match.enemyInfo.id);
		RunUntil(() => SceneManager.GetActiveScene().name == "Battle_Arena_1", 120);
	}

	[Fact]
	public void AdminDBMenuListsThePlayersTheLeaguesMatchmakingFindsAndAttacksOneFromItsRow()
	{
		// A player with a save on the server, on the league's matchmaking board by its fame and power.
		string target = UploadedPlayer("target-device");
		string upload = (string)GameSparksServer.Instance.FindPlayer(target).UserInfo["gameDataUploadId"];
		bool? posted = null;
		GFFOnlineManager.Instance.PostFameAndPower(300, 100, _ok => posted = _ok);
		RunUntil(() => posted != null, 30);
		BootOnDevice(SystemInfo.deviceUniqueIdentifier);
		EngineLoop.Reset();
		NewProcess();

		AdminDBMenu admin = OpenBooted<AdminDBMenu>("AdminDBMenu");
		Find<Button>(DeveloperMenu.instance, "OpenAdminDBMenuButton").onClick.Invoke();
		admin.matchmakingButton.onClick.Invoke();
		Func<PlayerMatchmakingDeveloperRow[]> rows = () => admin.playerMatchmakingDeveloperRowTemplate.transform.parent.GetComponentsInChildren<PlayerMatchmakingDeveloperRow>()
			.Where(_row => _row != admin.playerMatchmakingDeveloperRowTemplate).ToArray();
		RunUntil(() => rows().Length > 0, 60);
		Assert.False(admin.playerMatchmakingDeveloperRowTemplate.gameObject.activeSelf);
		PlayerMatchmakingDeveloperRow row = rows().Single(_row => _row.userId.text == target);
		Assert.Equal(upload, row.uploadIdLabel.text);

		row.attackButton.onClick.Invoke();
		RunUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.combatState, 120);
		Assert.Equal(target, GameFSM.Instance.combatState.matchSnapshot.enemyInfo.id);
	}

	[Fact]
	public void AdminDBMenuLogsOutOfFacebookAndUnlinksTheAccount()
	{
		AdminDBMenu admin = OpenBooted<AdminDBMenu>("AdminDBMenu");
		string deviceAccount = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		// This save is of an account linked to the device's (the device's own id is the store account's).
		GameFSM.gameData.SetNewUniqueDeviceId("linked-account");
		Find<Button>(DeveloperMenu.instance, "OpenAdminDBMenuButton").onClick.Invoke();

		// Its logout button does nothing; disconnecting from Facebook logs the social account out.
		GameFSM.userSaveGame.autoLoginFacebook = true;
		admin.logoutButton.onClick.Invoke();
		admin.disconnectFromFacebook.onClick.Invoke();
		RunUntil(() => !GameFSM.userSaveGame.autoLoginFacebook, 30);
		Assert.Equal(LoginTypeEnum.None, GFFOnlineManager.Instance.LoginType);

		// Unlinking goes back to the device's own account and restarts the game on it.
		Assert.True(admin.unlinkAccount.interactable);
		int boots = GameFSM.Instance.InitCount;
		admin.unlinkAccount.onClick.Invoke();
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, GameFSM.gameData.GetUniqueDeviceId());
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.Equal(boots + 1, GameFSM.Instance.InitCount);
		Assert.Equal(deviceAccount, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
	}

	/// <summary>Opens the offer configurator's scene: its admin menu signs the operator in (preview) and the
	/// configurator opens.</summary>
	static OfferConfigurator OpenOfferConfigurator(out OnlineMessagesAdminMenu _admin)
	{
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, "operator:secret");
		OfferConfigurator configurator = OpenBooted<OfferConfigurator>("OfferConfigurator");
		OnlineMessagesAdminMenu admin = OnlineMessagesAdminMenu.Instance;
		SetAccount(admin, "operator", "secret");
		admin.messagesBtn.Button.onClick.Invoke();
		admin.loginPreview.Button.onClick.Invoke();
		RunUntil(() => admin.messagesScreen.activeSelf, 60);
		configurator.transform.parent.Find("OpenButton").GetComponent<Button>().onClick.Invoke();
		Assert.True(configurator.gameObject.activeSelf);
		_admin = admin;
		return configurator;
	}

	/// <summary>Once the offer is saved, the operator sends it as a gift to the player of this device, by the id the
	/// response window shows; gives the gift's content as the player finds it in its inbox.</summary>
	static OnlineGiftMessageSO.GiftContent SendTheSavedOfferAsAGift(OnlineMessagesAdminMenu _admin)
	{
		Tap(_admin.responseWindow.acceptButton);
		Assert.False(_admin.responseWindow.gameObject.activeSelf);
		string player = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		_admin.messageOfferId.text = _admin.responseWindow.id.text;
		_admin.playerIds.text = player;
		Assert.True(_admin.sendOffer.gameObject.activeSelf);
		_admin.sendOffer.Button.onClick.Invoke();
		RunUntil(() => _admin.responseWindow.gameObject.activeSelf, 60);
		Assert.True(_admin.responseWindow.succes.activeSelf);
		Assert.Equal(player, BootOnDevice(SystemInfo.deviceUniqueIdentifier));
		OnlineMessage gift = Inbox().Single();
		Assert.Equal(OnlineMessageType.TYPE_GIFT, gift.messageType);
		return GFFSerializator<OnlineGiftMessageSO.GiftContent>.Deserialize(gift.body, Newtonsoft.Json.TypeNameHandling.None);
	}

	[Fact]
	public void OfferConfiguratorLaysOutAnOfferRefusesABadDiscountSavesItAndTheAdminSendsItAsAGiftByTheIdShown()
	{
		OnlineMessagesAdminMenu admin;
		OfferConfigurator configurator = OpenOfferConfigurator(out admin);

		// The class unlock layout: a discount and a single content, here hard coins.
		configurator.layout.value = 7;
		Assert.True(configurator.discountGameObject.activeSelf);
		Assert.False(configurator.template2.gameObject.activeSelf);
		configurator.template1.hardCoinsQuantity.text = "100";
		Button save = Find<Button>(configurator, "SaveButton");

		configurator.discount.text = "a lot";
		save.onClick.Invoke();
		Assert.Equal(configurator.invalidColor, configurator.discountBg.color);
		EngineLoop.RunUntil(() => false, 5);
		Assert.False(GameSparksServer.Instance.Collections.ContainsKey("shopOffers"));

		configurator.discount.text = "30";
		save.onClick.Invoke();
		Assert.Equal(configurator.validColor, configurator.discountBg.color);
		RunUntil(() => admin.responseWindow.gameObject.activeSelf, 30);
		Assert.True(admin.responseWindow.succes.activeSelf);
		Dictionary<string, object> entry = GameSparksServer.Instance.Collections["shopOffers"].Single();
		var saved = (Dictionary<string, object>)entry["body"];
		Assert.Equal(30L, Convert.ToInt64(saved["percentageOfSavings"]));
		Assert.Equal(100L, Convert.ToInt64(((Dictionary<string, object>)saved["offer1"])["hardCoinsContent"]));
		// The window shows the id the server gave the offer, by which the game reads it.
		string offerId = (string)((Dictionary<string, object>)entry["_id"])["$oid"];
		Assert.False(string.IsNullOrEmpty(offerId));
		Assert.Equal(offerId, admin.responseWindow.id.text);
		// An id whose second part picks none of the entry's three offers sends the player nothing.
		string player = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		admin.messageOfferId.text = offerId + "_4";
		admin.playerIds.text = player;
		admin.sendOffer.Button.onClick.Invoke();
		EngineLoop.RunUntil(() => false, 60);
		Assert.False(GameSparksServer.Instance.Inboxes.ContainsKey(player));

		// The operator sends that offer to a player as a gift: the menu reads it back by the id shown.
		Assert.Equal(100, SendTheSavedOfferAsAGift(admin).chestReward.hardCoinsContent);
	}

	[Fact]
	public void AnOfferItemRowSavedWithARarityReachesThePlayersGiftWithThatRarity()
	{
		OnlineMessagesAdminMenu admin;
		OfferConfigurator configurator = OpenOfferConfigurator(out admin);
		// The items layout: hard coins and an item row, its rarity picked in the row's dropdown.
		configurator.layout.value = 3;
		configurator.discount.text = "30";
		configurator.template1.hardCoinsQuantity.text = "100";
		Find<Button>(configurator.template1.items, "AddButton").onClick.Invoke();
		OfferEntry row = configurator.template1.items.GetComponentsInChildren<OfferEntry>().Single();
		Assert.Equal(new[] { "R1", "R2", "R3", "R4", "R5" }, row.value.options.Select(_option => _option.text));
		row.value.value = 2;
		row.quantity.text = "1";
		Find<Button>(configurator, "SaveButton").onClick.Invoke();
		RunUntil(() => admin.responseWindow.gameObject.activeSelf, 30);
		Assert.True(admin.responseWindow.succes.activeSelf);

		ChestReward.ItemOrLootTable item = Assert.Single(SendTheSavedOfferAsAGift(admin).chestReward.guaranteeEquipable);
		Assert.Equal(Rarity.R3, item.rarity);
		Assert.Equal(1, item.quantityOrRolls);
	}

	[Fact]
	public void AnAdminSendsAMessageToTwoPlayersWhoFindItAtTheirNextBootAndAnUnnamedAccountIsRefused()
	{
		string first = BootOnDevice("first-device");
		string second = BootOnDevice("second-device");
		Assert.NotEqual(first, second);
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, "operator:secret");

		EngineLoop.Reset();
		OnlineMessagesAdminMenu admin = OpenBooted<OnlineMessagesAdminMenu>("OnlineMessagesAdminMenu");
		admin.messagesBtn.Button.onClick.Invoke();
		Assert.True(admin.initialScreen.activeSelf);

		// With the online service switched off the login ends in an error, the connecting window gone.
		GFFOnlineManager.Instance.OnlineActivated = false;
		admin.loginPreview.Button.onClick.Invoke();
		RunUntil(() => admin.error.activeSelf, 60);
		Assert.False(admin.connectingWindow.activeSelf);
		GFFOnlineManager.Instance.OnlineActivated = true;

		// An account the server's admin setting does not name is refused.
		SetAccount(admin, "intruder", "secret");
		admin.loginPreview.Button.onClick.Invoke();
		RunUntil(() => admin.error.activeSelf, 60);
		Assert.False(admin.messagesScreen.activeSelf);

		SetAccount(admin, "operator", "secret");
		admin.loginPreview.Button.onClick.Invoke();
		RunUntil(() => admin.messagesScreen.activeSelf, 60);
		Assert.False(admin.error.activeSelf);

		admin.allMessages.value = 1;
		admin.playerIds.text = first + "," + second;
		Assert.True(admin.sendMessage.gameObject.activeSelf);
		admin.sendMessage.Button.onClick.Invoke();
		RunUntil(() => admin.responseWindow.gameObject.activeSelf, 60);
		Assert.True(admin.responseWindow.succes.activeSelf);

		foreach (var player in new[] { ("first-device", first), ("second-device", second) })
		{
			Assert.Equal(player.Item2, BootOnDevice(player.Item1));
			OnlineMessage message = Inbox().Single();
			Assert.Equal("WELCOME_TITLE", message.titleKey);
			Assert.Equal("WELCOME_MESSAGE", message.descriptionKey);
		}
	}

	/// <summary>Opens the online messages admin scene (a new run of the game) and signs the operator in to the preview
	/// server, for its messages screen or its recovery screen.</summary>
	static OnlineMessagesAdminMenu SignInToTheMessagesAdminMenu(bool _recovery)
	{
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, "operator:secret");
		EngineLoop.Reset();
		OnlineMessagesAdminMenu admin = OpenBooted<OnlineMessagesAdminMenu>("OnlineMessagesAdminMenu");
		SetAccount(admin, "operator", "secret");
		(_recovery ? admin.recoverySystemBtn : admin.messagesBtn).Button.onClick.Invoke();
		admin.loginPreview.Button.onClick.Invoke();
		RunUntil(() => (_recovery ? admin.recoveryScreen : admin.messagesScreen).activeSelf, 60);
		return admin;
	}

	[Fact]
	public void AMessageMadeWithCreateIsSentAndOneScheduledInTheMessagingMenuReachesTheInboxOnlyAfterItsDeliveryDate()
	{
		string player = BootOnDevice("player-device");
		OnlineMessagesAdminMenu admin = SignInToTheMessagesAdminMenu(false);

		// A new message, named in the name window before it joins the menu's list, then sent to the player.
		admin.newMessage.Button.onClick.Invoke();
		OnlineMessageSceneNewMessageWindow create = admin.createMessageWindow;
		create.titleKey.text = "NEWS_TITLE";
		create.messageKey.text = "NEWS_MESSAGE";
		create.createMessageButton.Button.onClick.Invoke();
		OnlineMessagesSceneMessageNameWindow name = create.messageNameWindow;
		Assert.True(name.gameObject.activeSelf);
		Assert.False(name.acceptButton.gameObject.activeSelf);
		name.messageName.text = "News";
		name.acceptButton.Button.onClick.Invoke();
		Assert.False(create.gameObject.activeSelf);
		Assert.Equal("News", admin.allMessages.options.Last().text);
		admin.allMessages.value = admin.allMessages.options.Count - 1;
		admin.playerIds.text = player;
		admin.sendMessage.Button.onClick.Invoke();
		RunUntil(() => admin.responseWindow.gameObject.activeSelf, 60);
		Assert.True(admin.responseWindow.succes.activeSelf);

		// The messaging menu schedules another for a day later.
		EngineLoop.Reset();
		OnlineMessagingMenu menu = OpenBooted<OnlineMessagingMenu>("OnlineMessagingMenu");
		menu.messageTargetDropdown.value = (int)OnlineMessageTarget.TARGET_INDIVIDUAL;
		Assert.True(menu.playerIds.gameObject.activeSelf);
		menu.playerIds.text = player;
		menu.titleKey.text = "LATER_TITLE";
		menu.isScheduledToggle.isOn = true;
		DateTime delivery = DateTime.Now.AddDays(1);
		menu.deliveryDate.text = delivery.Day + "/" + delivery.Month + "/" + delivery.Year + " " + delivery.Hour + ":" + delivery.Minute + ":" + delivery.Second;
		menu.sendMessageButton.onClick.Invoke();
		RunUntil(() => GameSparksServer.Instance.Inboxes[player].Count == 2, 30);

		Assert.Equal(player, BootOnDevice("player-device"));
		Assert.Equal(new[] { "NEWS_TITLE" }, Inbox().Select(_message => _message.titleKey));
		GameSparksServer.Instance.Clock = () => DateTime.UtcNow.AddDays(2);
		Assert.Equal(new[] { "LATER_TITLE", "NEWS_TITLE" }, Inbox().Select(_message => _message.titleKey).OrderBy(_title => _title));
	}

	[Fact]
	public void AnAdminSendsAPlayersSnapshotToItsInboxFromTheRecoveryScreen()
	{
		string player = BootOnDevice("player-device");
		Upload();
		RunUntil(() => GameSparksServer.Instance.Snapshots.ContainsKey(player), 300);
		OnlineMessagesAdminMenu admin = SignInToTheMessagesAdminMenu(true);
		UIRecoverySystemPopup recovery = admin.recoveryScreen.GetComponentInChildren<UIRecoverySystemPopup>();
		Find<InputField>(recovery, "PlayerId").text = player;
		Find<Button>(recovery, "FindButton").onClick.Invoke();
		RunUntil(() => recovery.GetComponentsInChildren<UIRecoverySystemItem>().Length > 0, 30);

		UIRecoverySystemItem snapshot = recovery.GetComponentsInChildren<UIRecoverySystemItem>().Single();
		Find<Button>(snapshot, "SendButton").onClick.Invoke();
		Find<Button>(snapshot, "ConfirmationPopup/ConfirmButton").onClick.Invoke();
		RunUntil(() => snapshot.transform.Find("Sent").gameObject.activeSelf, 30);

		BootOnDevice("player-device");
		Assert.Contains(Inbox(), _message => _message.messageType == OnlineMessageType.TYPE_RECOVERY_DATA);
	}

	[Fact]
	public void TheBanMenuSendsNothingWithoutMinutesBansAPlayerForThemAndThePlayersNextBootIsBanned()
	{
		string target = UploadedPlayer("target-device");
		MaintenanceV2 maintenance = OpenOperatorScene<MaintenanceV2>("UsersMaintenanceScene");
		UsersMaintenanceBanMenu ban = maintenance.transform.parent.GetComponentInChildren<UsersMaintenanceBanMenu>();
		GameSparksServer.Player banned = GameSparksServer.Instance.FindPlayer(target);
		// Maintenance on the player signs the operator in as admin.
		StartMaintenance(maintenance, target);

		ban.playerIDField.ActivateInputField();
		ban.playerIDField.text = target;
		ban.playerIDField.DeactivateInputField();
		ban.banButton.onClick.Invoke();
		EngineLoop.RunUntil(() => false, 5);
		Assert.False(banned.Banned);
		// Nor with minutes that are no number.
		ban.banMinutes.text = "thirty";
		ban.banButton.onClick.Invoke();
		EngineLoop.RunUntil(() => false, 5);
		Assert.False(banned.Banned);

		ban.banMinutes.text = "30";
		ban.banType.value = (int)BanType.BAN_TYPE_TIMED;
		ban.banReason.value = (int)BanReason.BAN_REASON_CHEATING;
		ban.banButton.onClick.Invoke();
		RunUntil(() => banned.Banned, 30);
		Assert.Equal(30, banned.BanMinutes);
		Assert.Equal("BAN_TYPE_TIMED", banned.BanTypeKey);
		Assert.Equal("BAN_REASON_CHEATING", banned.BanReasonKey);

		// Its ban info button reads the ban back (connecting as admin itself): about 30 minutes left.
		ban.banMinutes.text = string.Empty;
		ban.banType.value = 0;
		ban.getBanInfoButton.onClick.Invoke();
		RunUntil(() => ban.banMinutes.text != string.Empty, 60);
		Assert.InRange(double.Parse(ban.banMinutes.text), 29.0, 32.0);
		Assert.Equal((int)BanType.BAN_TYPE_TIMED, ban.banType.value);

		// The player's next boot stops at the ban window.
		BootOnDevice(SystemInfo.deviceUniqueIdentifier);
		SaveDevice("target-device");
		int frames;
		Assert.False(Program.Run(600, out frames));
		Assert.Equal("target-device", GameFSM.gameData.GetUniqueDeviceId());
		Assert.True(GameFSM.userSaveGame.user.IsBanned());
		Assert.True(Object.FindObjectOfType<BanWindow>() != null);
	}

	[Fact]
	public void TheOperationsMenuBlocksSavesResetsAndUploadsThePlayerUnderMaintenance()
	{
		string player = UploadedPlayer("player-device");
		UsersMaintenanceOperationsMenu operations = OpenMaintenance(player);
		GameSparksServer.Player account = GameSparksServer.Instance.FindPlayer(player);
		Assert.True(GFFOnlineManager.PerformingMaintenance);

		Assert.True(operations.blockPlayerButton.interactable);
		operations.blockPlayerButton.onClick.Invoke();
		RunUntil(() => operations.unblockPlayerButton.gameObject.activeSelf, 30);
		Assert.True(account.Maintenance);

		// Saving asks first, then writes the game here.
		GameFSM.userSaveGame.GetUserInfo().SetUserName("Not uploaded");
		operations.saveGameButton.onClick.Invoke();
		Confirm(operations);
		RunUntil(() => !SaveGameManager.Instance.IsSaving, 60);
		Assert.True(GameFSM.userSaveGame.GetUserInfo().forceMaintenanceUpdate);

		// Resetting drops what was not uploaded and boots again in this scene on the player's data on the server.
		int boots = GameFSM.Instance.InitCount;
		operations.resetGamebutton.onClick.Invoke();
		Confirm(operations);
		RunUntil(() => GameFSM.Instance.InitCount > boots && GameFSM.initSuccess);
		Assert.Equal("UsersMaintenanceScene", SceneManager.GetActiveScene().name);
		Assert.Equal(player, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
		Assert.NotEqual("Not uploaded", GameFSM.userSaveGame.GetUserInfo().GetUserName());

		// Applying the changes uploads the player's user info and game.
		operations = Object.FindObjectOfType<UsersMaintenanceOperationsMenu>();
		GameFSM.userSaveGame.GetUserInfo().SetUserName("Maintained");
		Assert.True(operations.applyChangesButton.interactable);
		operations.applyChangesButton.onClick.Invoke();
		RunUntil(() => operations.applyChangesButton.interactable && (string)account.UserInfo["customUserName"] == "Maintained", 300);
		Assert.Equal(string.Empty, operations.errorText.text);
	}

	[Fact]
	public void TheOperationsMenuCopiesAPlayerUnderMaintenanceOntoThePlayerItHolds()
	{
		string player = UploadedPlayer("player-device");
		string source = BootOnDevice("source-device");
		GameFSM.userSaveGame.GetUserInfo().SetUserName("Source");
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 1234);
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		Upload();
		RunUntil(() => GameSparksServer.Instance.FindPlayer(source).UserInfo.ContainsKey("gameDataUploadId"), 300);

		UsersMaintenanceOperationsMenu operations = OpenMaintenance(player);
		// The source is under maintenance too, as blocking it in an earlier session left it.
		GFFOnlineManager.Instance.SetMaintenanceMode(true, false, source, null);
		RunUntil(() => GameSparksServer.Instance.FindPlayer(source).Maintenance, 30);

		operations.copyFromInput.text = source;
		operations.copyFromButton.onClick.Invoke();
		RunUntil(() => operations.confirmationWindow.gameObject.activeSelf, 30);
		Confirm(operations);
		RunUntil(() => GameFSM.userSaveGame.GetUserInfo().GetUserName() == "Source", 120);

		// The player keeps its own id and now has the source's game.
		Assert.Equal(player, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
		Assert.Equal(gold, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
		RunUntil(() => !GameSparksServer.Instance.FindPlayer(player).Maintenance, 300);
	}

	[Fact]
	public void TheEventsCalendarLogsInToThePreviewServerAndStaysInItsScene()
	{
		EventsCalendar calendar = OpenOperatorScene<EventsCalendar>("EventsCalendar");
		Assert.False(calendar.ChangeDateButton.gameObject.activeSelf);
		int boots = GameFSM.Instance.InitCount;

		Find<Button>(calendar, "LoginPreviewButton").onClick.Invoke();
		Assert.True(GameSparksSettings.PreviewBuild);
		Assert.True(GFFOnlineManager.PerformingMaintenance);
		RunUntil(() => GameFSM.Instance.InitCount > boots && GameFSM.initSuccess);
		Assert.Equal("EventsCalendar", SceneManager.GetActiveScene().name);
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Server;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zalrinix.Hexagons;

// The engine stand-in keeps one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that run the game's code on the engine stand-in: each test starts as a new process would, from
/// an empty world (EngineLoop.Reset), the game's statics as a new process has them (NewProcess) and a data folder
/// (Application.persistentDataPath) holding what a new game leaves after its opening fight (BeginAfterTheOpeningFight;
/// BeginWithNoData empties it), so saves, PlayerPrefs and statics of one test do not reach another. The
/// folder is the same for every test of the run, filled anew before and emptied after each: the game reads the path
/// once per process (LocalSaveGame.PERSISTENT_DATA_PATH), as a player does. The server stand-in, whose data is kept in
/// that folder, starts with it.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>The operators' account, which a test names in the server's admin setting.</summary>
	protected const string Operator = "operator", OperatorPassword = "secret";

	protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	/// <summary>The statics of the game's process with the values a new process gives them, read when the tests'
	/// assembly loads, before any game code runs: the game's (its generic bases' too) and the SDK stand-ins' (what the
	/// game sets on them, their connection, tweens and handlers); not the engine stand-in's, which EngineLoop.Reset
	/// starts again, nor the server stand-in's, which stands outside the process.</summary>
	static readonly KeyValuePair<FieldInfo, object>[] FreshStatics = ReadStatics();

	[ModuleInitializer]
	internal static void ReadFreshStatics()
	{
		RuntimeHelpers.RunClassConstructor(typeof(GameTest).TypeHandle);
	}

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		EngineLoop.Reset();
		NewProcess();
		DeleteData();
		GameSparksServer.Instance = new GameSparksServer();
		BeginAfterTheOpeningFight();
	}

	public virtual void Dispose()
	{
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, null);
		Environment.SetEnvironmentVariable(LocationService.PositionVariable, null);
		Environment.SetEnvironmentVariable(UnityEngine.Purchasing.Product.PricesVariable, null);
		EngineLoop.Reset();
		DeleteData();
	}

	static void DeleteData()
	{
		if (Directory.Exists(DataPath))
		{
			Directory.Delete(DataPath, true);
		}
	}

	static KeyValuePair<FieldInfo, object>[] ReadStatics()
	{
		HashSet<Type> types = new HashSet<Type>(typeof(GS).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition
			&& !(t.Namespace ?? "").StartsWith("UnityEngine") && t.Namespace != typeof(GameSparksServer).Namespace));
		foreach (Type type in typeof(GameFSM).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
		{
			for (Type t = type; t != null && t.Assembly == typeof(GameFSM).Assembly; t = t.BaseType)
			{
				types.Add(t);
			}
		}
		// Every static constructor first: some fill another type's registry (the SDK's message classes).
		foreach (Type type in types)
		{
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
		}
		List<KeyValuePair<FieldInfo, object>> fields = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type type in types)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				object value = field.IsLiteral ? null : field.GetValue(null);
				// A read-only field counts when it holds an empty collection, which a run fills.
				if (!field.IsLiteral && (!field.IsInitOnly || (value is ICollection && ((ICollection)value).Count == 0)))
				{
					fields.Add(new KeyValuePair<FieldInfo, object>(field, value));
				}
			}
		}
		return fields.ToArray();
	}

	/// <summary>
	/// The game's process as a new one starts: no window stack, scene load, store connection, singleton, handler,
	/// flag, server connection or tween of an earlier run (the engine stand-in's world is EngineLoop.Reset's). A test
	/// that closes the game and opens it again calls it after EngineLoop.Reset. A mutable object a field starts with
	/// (a list, the tutorial helper) is made anew or emptied; the analytics stand-in's campaigns too, so a test sets
	/// its campaign (DDNA.SetCampaign) after it.
	/// </summary>
	protected static void NewProcess()
	{
		// The earlier run's handlers went with it; then its connection to the server ends.
		foreach (KeyValuePair<FieldInfo, object> field in FreshStatics.Where(f => typeof(Delegate).IsAssignableFrom(f.Key.FieldType)))
		{
			field.Key.SetValue(null, field.Value);
		}
		GS.Disconnect();
		foreach (KeyValuePair<FieldInfo, object> field in FreshStatics)
		{
			object value = field.Value;
			if (field.Key.IsInitOnly)
			{
				value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(value, null);
			}
			else
			{
				if (value != null && !(value is string) && !(value is Delegate) && !(value is Array) && !value.GetType().IsValueType
					&& value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					&& !(value is ICollection && ((ICollection)value).Count > 0))
				{
					value = Activator.CreateInstance(value.GetType(), true);
				}
				field.Key.SetValue(null, value);
			}
		}
	}

	/// <summary>The operators sign in as admin on the game's connection, with the account the server's admin setting
	/// names.</summary>
	protected static void SignInAsOperator()
	{
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, Operator + ":" + OperatorPassword);
		ServerTimedAuthenticationResponse answer = null;
		GFFOnlineManager.Instance.AuthenticateAsAdmin(Operator, OperatorPassword, _response => answer = _response);
		EngineLoop.RunUntil(() => answer != null, Program.DefaultFrameLimit);
		Assert.NotNull(answer);
		Assert.False(answer.HasErrors);
	}

	/// <summary>A player's tap on a button they can see and use, a moment after the last one (floating buttons
	/// ignore a tap that comes with the one that opened them).</summary>
	protected static void Tap(RebornButton _button)
	{
		EngineLoop.RunUntil(() => Time.unscaledTime >= GFFUIFloat.NextClick, 30);
		Assert.True(_button.gameObject.activeInHierarchy, _button.name + " is not shown");
		Assert.True(_button.interactable, _button.name + " is not usable");
		_button.Button.onClick.Invoke();
	}

	/// <summary>The city's gladiators made two, the tests' team: beside the one the statue tutorial hired, gladiators
	/// from the fighter manager's first statue.</summary>
	protected static void HireTwoGladiators()
	{
		HireGladiators(2 - GameFSM.gameData.fighters.Count);
	}

	/// <summary>Gladiators from the fighter manager's first statue, hired into the city.</summary>
	protected static void HireGladiators(int _count)
	{
		StatueSO statue = FighterManager.Instance.statueTypesAvailables[0];
		for (int i = 0; i < _count; i++)
		{
			CityManager.Instance.AddGladiator(FighterManager.Instance.GetRandomStatueFighter(statue, GameFSM.gameData.GetHqLevel()));
		}
	}

	/// <summary>A building of the named prefab stands in the city at the given spot, as a save that holds it loads
	/// it.</summary>
	protected static Building Raise(string _building, Vector3 _position)
	{
		Building building = CityManager.Instance.InstantiateBuilding(Resources.Load<Building>("Buildings/Logic/" + _building), _position);
		building.ManuallyInitializeBuilding(_building);
		CityManager.Instance.AddBuilding(building, false);
		return building;
	}

	/// <summary>Waits for the tutorial's dialog and taps its next button.</summary>
	protected static void NextDialog()
	{
		EngineLoop.Step();
		Tap(TutorialPanel.Instance.nextButton);
	}

	/// <summary>The finger that picked a building in the construction window lifts, and the player confirms where it
	/// stands.</summary>
	protected static void Place()
	{
		Input.EndTap();
		EngineLoop.Step();
		Tap(CityHud.Instance.placeBuildingsButtons.okButton);
	}

	/// <summary>The server's clock moves on, and the game runs frames until its task manager has looked at the tasks
	/// again.</summary>
	protected static void PassTime(TimeSpan _time)
	{
		GameFSM.liveData.serverTimeSet = true;
		GameFSM.liveData.authenticateUTC = TimeManager.Instance.GetServerTime().Add(_time);
		TimeManager.Instance.Initialize();
		EngineLoop.RunUntil(() => false, 31);
	}

	/// <summary>A new game's first tutorials, played through in the booted city: the city is named, the gladiators'
	/// residence built; after its ten minutes the game asks whether to send notifications and the player says no; the
	/// residence is visited and its tutorial hires the first gladiator (PlayTheStatueTutorial). The
	/// headquarters, the residences, a gold mine and a warehouse stand at level 1.</summary>
	protected static void PlayTheFirstTutorial()
	{
		NextDialog();
		NextDialog();
		Tap(CityHud.Instance.writeNameWindow.okButton);
		NextDialog();
		Tap(CityHud.Instance.buildButton);
		Tap(CityHud.Instance.constructionWindow.buttons[1]);
		Tap(CityHud.Instance.constructionWindow.SearchBuildingInfo("GladiatorResidence").buildButton);
		Place();
		PassTime(TimeSpan.FromMinutes(11));
		Assert.True(Tutorial.Instance.isTutorialDone<StartingTutorial>());
		AnswerTheNotificationsQuestion();
		CityManager.Instance.SelectBuildingManually(CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE));
		CityManager.Instance.UnselectBuilding();
		PlayTheStatueTutorial();
	}

	/// <summary>Once the first tutorials are over the game asks whether to send notifications; the player says
	/// no.</summary>
	protected static void AnswerTheNotificationsQuestion()
	{
		EngineLoop.RunUntil(() => CityHud.Instance.yesNoWindow.IsOpened, 60);
		Tap(CityHud.Instance.yesNoWindow.noButton);
	}

	/// <summary>The residence's tutorial, which starts once the residence is built: the player taps the residence and
	/// its hire button, buys the statue with the hard coins the tutorial gives, opens it, hires the gladiator inside,
	/// keeps its name and leaves the presentation, which opens the gladiator's window. That window's first opening is
	/// the tutorial's last step, which closes every window as the window opens, and the fighter view then fails on its
	/// skill-reveal part, which never woke (the engine's event system would log that): the game's own fault, left
	/// alone.</summary>
	protected static void PlayTheStatueTutorial()
	{
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is StatueTutorial, 60);
		NextDialog();
		CityManager.Instance.SelectBuildingManually(CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE));
		EngineLoop.Step();
		Tap(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton);
		NextDialog();
		Tap(CityHud.Instance.gladiatorHiringWindow.hardButton.buyHardButton);
		Tap(CityHud.Instance.gladiatorHiringWindow.openButton);
		GladiatorPresentationWindow presentation = CityHud.Instance.gladiatorPresentationWindow;
		EngineLoop.RunUntil(() => presentation.addOrRetireState.hireFighterButton.gameObject.activeInHierarchy, 600);
		Tap(presentation.addOrRetireState.hireFighterButton);
		Tap(CityHud.Instance.writeNameWindow.okButton);
		EngineLoop.RunUntil(() => presentation.showOffState.exitButton.gameObject.activeInHierarchy, 300);
		Assert.Throws<NullReferenceException>(() => Tap(presentation.showOffState.exitButton));
		Assert.True(Tutorial.Instance.isTutorialDone<StatueTutorial>());
		Assert.Null(Tutorial.Instance.ActiveStage);
	}

	/// <summary>The player selects a building in the city and taps its special button, which opens its window (a frame
	/// after the selection, as a running tutorial's arrow needs).</summary>
	protected static void OpenSpecialWindow(Building _building)
	{
		CityManager.Instance.SelectBuildingManually(_building);
		EngineLoop.Step();
		Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
	}

	/// <summary>The storehouse's tutorial, which starts as the storehouse is finished: its dialog read, the player taps
	/// the storehouse and its special button, reads the second dialog and uses the booster the tutorial gave, which
	/// closes the window.</summary>
	protected static void PlayTheStorehouseTutorial(Building _storehouse)
	{
		Assert.IsType<StoreHouseTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		OpenSpecialWindow(_storehouse);
		NextDialog();
		string booster = Resources.Load<ConsumableItemPrefab>("ConsumableItems/BOOSTER/XpBooster").infoPrefabPath;
		Tap(CityHud.Instance.storehouseWindow.slots.Select(_slot => _slot.GetComponent<GFFConsumableStorehouseSlotBase>())
			.First(_slot => _slot.Item != null && _slot.Item.objPath == booster).useButton);
		Assert.True(Tutorial.Instance.isTutorialDone<StoreHouseTutorial>());
	}

	/// <summary>The heroes' residence's tutorial, which starts as the headquarters reaches level 2: its dialog read,
	/// the player taps the build button and the tab its arrow points at, where the heroes' residence is built, and
	/// closes the window.</summary>
	protected static void PlayTheHeroesResidenceTutorial()
	{
		Assert.IsType<HeroesTutorialShowBuilding>(Tutorial.Instance.ActiveStage);
		NextDialog();
		Tap(CityHud.Instance.buildButton);
		Assert.True(Tutorial.Instance.isTutorialDone<HeroesTutorialShowBuilding>());
		Tap(CityHud.Instance.constructionWindow.buttons[1]);
		Tap(CityHud.Instance.constructionWindow.closeButton);
	}

	/// <summary>Frames a battle may take from its start to its results (one runs in about 1500).</summary>
	protected const int BattleFrames = 4000;

	/// <summary>The seed a test gives a match where the game takes it from the clock (a campaign match's combat
	/// seed; a challenge's enemies and combat seed), so the battle repeats from run to run.</summary>
	protected const int BattleSeed = 1;

	/// <summary>The seed of the new player's first battle, one the lone gladiator wins.</summary>
	protected const int FirstBattleSeed = 7;

	/// <summary>The map's first tutorial, once the player past the first tutorials has left for the map: the tutorial's
	/// dialog is read and its arrow's mission, the path's first, tapped; gives the mission's window, its combat seed
	/// fixed, where the arrow points at the price.</summary>
	protected static CampaignMissionWindow PlayTheMapsFirstMissionTutorial()
	{
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
		Assert.IsType<MissionOneTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		Tap(MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn);
		CampaignMissionWindow window = (CampaignMissionWindow)MapHud.Instance.campaignMissionWindow;
		window.MatchSnapshot.randomSeed = FirstBattleSeed;
		return window;
	}

	/// <summary>The first battle's tutorial, once the player has paid the mission the map's tutorial chose: in the
	/// battle, the player taps the first gladiator's card, a cell of the player's side and the combat button, as the
	/// arrows say; gives the combat HUD once the combat runs.</summary>
	protected static NewCombatHud PlayTheFirstBattlesTutorial()
	{
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		Assert.IsType<SelectCombatGladiatorTutorial>(Tutorial.Instance.ActiveStage);
		return PlaceTheFirstGladiatorAndStart();
	}

	/// <summary>In a battle's placement, the player taps the first gladiator's card, a cell of the player's side and the
	/// combat button; gives the combat HUD once the combat runs.</summary>
	protected static NewCombatHud PlaceTheFirstGladiatorAndStart()
	{
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		Tap(hud.placeFightersState.fightersScroll[0].button);
		EngineLoop.Step();
		Input.Tap(Camera.main.WorldToScreenPoint(new HexCoord(0, -3).Position3D()));
		EngineLoop.RunUntil(() => CombatManager.Instance.CanStartCombat() && hud.placeFightersState.toCombatButton.interactable, 120);
		Tap(hud.placeFightersState.toCombatButton);
		EngineLoop.RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.combatState, 300);
		return hud;
	}

	/// <summary>A new player's first battle, from the city past the first tutorials: the map opens by its button (which
	/// the first tutorial hid and the city's tutorial shows and points at when the game opens again; here the game is not
	/// opened again, so it is shown as that tutorial shows it), the map's tutorial leads to the path's first mission and
	/// its price, the battle's tutorial places the first gladiator, the combat runs to its results (a win; the player
	/// speeds the combat up), which end the map's and the battle's tutorials, and the chest is claimed (anyway: the
	/// warehouse, nearly full at the tutorial's end, asks first), which leads back to the city. There the gladiator
	/// has the experience for its next level: the level-up tutorial is played (PlayTheLevelUpTutorial), which ends on
	/// the map, where the challenge tutorial is played and the challenge's window closed; the map's city button leads
	/// back to the city, where the dialog that follows the level-up is read.</summary>
	protected static MatchResult PlayTheFirstBattle()
	{
		CityHud.Instance.mapButton.gameObject.SetActive(true);
		Tap(CityHud.Instance.mapButton);
		Tap(PlayTheMapsFirstMissionTutorial().costButton.buyButton);
		NewCombatHud hud = PlayTheFirstBattlesTutorial();
		Tap(hud.speedButton);
		MatchResult result = RunToResults();
		Assert.True(result.IAmTheWinner());
		Assert.True(Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>());
		OpenChestAndClaim(hud);
		int frames;
		Assert.True(Program.RunUntilInCity(600, out frames));
		PlayTheLevelUpTutorial();
		Tap(PlayTheFirstChallengeTutorial().closeButton);
		// The map's challenges, generated on this visit, left the game's shared random on a seed from the clock
		// (MatchsFactory.SetSeed): fixed, so what the game draws next (the gladiators hired, the league's opponents) repeats.
		UnityEngine.Random.InitState(BattleSeed);
		Tap(MapHud.Instance.cityBtn);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Assert.IsType<DialogAfterLevelUpTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		Assert.Null(Tutorial.Instance.ActiveStage);
		return result;
	}

	/// <summary>The level-up tutorial, which starts in the city once the first battle is won and a gladiator has the
	/// experience for its next level: its dialog read, the sword-and-shield school built from the construction window's
	/// gladiators tab, its building time waited out (the tutorial leaves no button to hurry it) and the school tapped,
	/// the next dialog read; the residence, its gladiators button, the gladiator and its promote button tapped and the
	/// promotion paid (the tutorial gives what it costs); its time waited out and the school tapped, which promotes the
	/// gladiator: the first skill it is offered picked and its window closed; the last dialog read and the map button
	/// tapped, which ends the tutorial and leads to the map.</summary>
	protected static void PlayTheLevelUpTutorial()
	{
		Assert.IsType<LevelUpTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		Building school = CityTests.Build(1, "SwordShieldTraining");
		PassTime(TimeSpan.FromSeconds(TaskManager<TaskTypes>.Instance.GetActiveTasks(school, TaskTypes.UPGRADE).Single().GetLength() + 1));
		CityManager.Instance.SelectBuildingManually(school);
		NextDialog();
		OpenSpecialWindow(CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE));
		CityFighter gladiator = CityManager.Instance.GetAllFighters().Single();
		Tap(CityHud.Instance.userFightersWindow.gladiatorsInfoArray.Single(_info => _info.fighter == gladiator).btn);
		Tap(CityHud.Instance.FighterWindow.fighterView.fighterView.promoteBtn);
		Tap(CityHud.Instance.FighterWindow.promoteView.promoteView.multiResourcesButtonInstance.buyButton);
		PassTime(TimeSpan.FromSeconds(TaskManager<TaskTypes>.Instance.GetActiveTasks(gladiator, TaskTypes.LEVELING_UP).Single().GetLength() + 1));
		CityManager.Instance.SelectBuildingManually(school);
		SkillSelectionWindow skills = CityHud.Instance.skillSelectionWindow;
		EngineLoop.RunUntil(() => skills.IsOpened, 300);
		Tap(skills.contentParent.GetComponentsInChildren<SkillInfo>().First(_row => _row.gameObject.activeSelf).selectButton);
		EngineLoop.RunUntil(() => !skills.IsOpened, 120);
		Tap(CityHud.Instance.FighterWindow.closeButton);
		NextDialog();
		Tap(CityHud.Instance.mapButton);
		Assert.True(Tutorial.Instance.isTutorialDone<LevelUpTutorial>());
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
	}

	/// <summary>The infirmary's tutorial, which starts on a city load past the level-up tutorial when a gladiator is
	/// wounded and no infirmary stands: its dialog read, the infirmary built from the construction window's gladiators
	/// tab (the tutorial gives what it costs), its building time waited out (the tutorial leaves no button to hurry it)
	/// and its finished work tapped; gives the infirmary.</summary>
	protected static Building PlayTheInfirmaryTutorial()
	{
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is BuildInfirmaryTutorial, 60);
		Assert.IsType<BuildInfirmaryTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		Building infirmary = CityTests.Build(1, "Infirmary");
		PassTime(TimeSpan.FromSeconds(TaskManager<TaskTypes>.Instance.GetActiveTasks(infirmary, TaskTypes.UPGRADE).Single().GetLength() + 1));
		Tap(ManualTaskIcon.GetManualTaskIcon(infirmary).button_Upgrade);
		Assert.True(Tutorial.Instance.isTutorialDone<BuildInfirmaryTutorial>());
		return infirmary;
	}

	/// <summary>The heal tutorial, which starts on a city load when an infirmary stands and a gladiator is wounded and
	/// idle: its dialog read, the infirmary tapped, its heal button tapped and, in its window, the first gladiator's heal
	/// button (the tutorial gives what it costs), which starts the healing and ends the tutorial.</summary>
	protected static void PlayTheHealTutorial()
	{
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is HealGladiatorTutorial, 60);
		Assert.IsType<HealGladiatorTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		OpenSpecialWindow(CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY));
		Tap(CityHud.Instance.infirmaryWindow.gladiatorListInfo[0].actionButton);
		Assert.True(Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>());
	}

	/// <summary>The map's challenge tutorial, which a player past the first battle meets on the map once challenges
	/// stand on it: its two dialogs read and the challenge its arrow points at (the first) tapped, which opens that
	/// challenge's window; gives the window.</summary>
	protected static RandomMissionWindow PlayTheFirstChallengeTutorial()
	{
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is FirstChallengeTutorial, 60);
		Assert.IsType<FirstChallengeTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		NextDialog();
		Tap(MapManager.Instance.generateNormalChallenges.ChallengesButtonsCreated[0].btn);
		Assert.True(Tutorial.Instance.isTutorialDone<FirstChallengeTutorial>());
		return (RandomMissionWindow)MapHud.Instance.randomMissionWindow;
	}

	/// <summary>Runs the combat until its results show; gives them.</summary>
	protected static MatchResult RunToResults()
	{
		EngineLoop.RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, BattleFrames);
		Assert.Same(CombatManager.Instance.shwoingResultsState, CombatManager.Instance.Fsm.GetCurrentState());
		return CombatManager.Instance.MatchResults;
	}

	/// <summary>Taps the results window's next button, then the chest when it has landed, then the rewards
	/// window's claim button; a storage too full for the chest asks first (ShownRewardsErrors), and the player claims
	/// anyway unless _claimAnyway is false, which leaves the question open; returns the gold held before the claim.</summary>
	protected static int OpenChestAndClaim(NewCombatHud _hud, bool _claimAnyway = true)
	{
		EngineLoop.RunUntil(() => _hud.endGameWindow.gameObject.activeInHierarchy, 300);
		_hud.endGameWindow.skipBtn.Button.onClick.Invoke();
		Assert.Same(CombatManager.Instance.chestState, CombatManager.Instance.Fsm.GetCurrentState());
		ChestController chest = null;
		EngineLoop.RunUntil(() => (chest = UnityEngine.Object.FindObjectOfType<ChestController>()) != null && chest.ReadyToBeOpened, 300);
		chest.GetComponent<RebornButton>().Button.onClick.Invoke();
		EngineLoop.RunUntil(() => _hud.chestRewardsWindow.gameObject.activeInHierarchy, 300);
		EngineLoop.RunUntil(() => false, 60);
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		_hud.chestRewardsWindow.claimBtn.Button.onClick.Invoke();
		if (_claimAnyway)
		{
			ClaimAnywayIfAsked();
		}
		return gold;
	}

	/// <summary>The rewards errors window a claim opened, asking to claim anyway or not now, if one shows.</summary>
	protected static ApplyRewardsErrorsWindow ShownRewardsErrors()
	{
		return UnityEngine.Object.FindObjectsOfType<ApplyRewardsErrorsWindow>().SingleOrDefault(_window => _window.gameObject.activeInHierarchy);
	}

	/// <summary>A storage too full for a claim's rewards asks first (ShownRewardsErrors): the player claims anyway.</summary>
	protected static void ClaimAnywayIfAsked()
	{
		ApplyRewardsErrorsWindow full = ShownRewardsErrors();
		if (full != null)
		{
			Tap(full.claimAnywayButton);
		}
	}

	/// <summary>A new game opens with its opening fight (GameFSM's boot enters it before the city): the game is opened
	/// on the data folder as it stands and plays it (segment A, without orders) by taps: a tap after each of the first
	/// two cuts' dialogs, when the touch-to-continue prompt shows; the heal lesson (its skill's button, then the
	/// player's gladiator) and the stun-jump lesson (the same; its text is shown), the logo, whose end a tap leaves for
	/// the city, where the first tutorial starts (or, not _toTheCity, as the fight leaves for it).</summary>
	protected static void PlayTheOpeningFight(bool _toTheCity = true)
	{
		FirstCombatIntroNoOrders intro = OpenTheOpeningFight<FirstCombatIntroNoOrders>();
		PlayTheCutsAndTheHealLesson(() => intro.touchToContinue);
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is StunJumpTutorial, 900);
		Assert.True(TutorialPanel.Instance.characterText[0].gameObject.activeInHierarchy);
		Assert.Equal("One foe is left. Tap the stun jump.", TutorialPanel.Instance.characterText[0].text);
		TapTheSkillOnTheGladiator(Tutorial.Instance.FindStage<StunJumpTutorial>().skillToActive);
		LeaveTheOpeningFight(intro.introEndsLogo, _toTheCity);
	}

	/// <summary>A new game opened on the data folder as it stands, until the opening fight's intro has begun; gives
	/// it.</summary>
	static T OpenTheOpeningFight<T>() where T : MatchIntro
	{
		int frames;
		Program.Run(1, out frames);
		T intro = null;
		EngineLoop.RunUntil(() => (intro = UnityEngine.Object.FindObjectOfType<T>()) != null && intro.AlreadyInitialized, Program.DefaultFrameLimit);
		return intro;
	}

	/// <summary>In the opening fight, a tap after each of the first two cuts' dialogs, when the touch-to-continue prompt
	/// shows, then the heal lesson (its skill's button, then the player's gladiator).</summary>
	static void PlayTheCutsAndTheHealLesson(Func<UnityEngine.UI.Text> _touchToContinue)
	{
		for (int cut = 1; cut <= 2; cut++)
		{
			EngineLoop.RunUntil(() => _touchToContinue().gameObject.activeInHierarchy, 600);
			Input.Tap(Vector3.zero);
			EngineLoop.Step();
		}
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is AddHealthTutorial, 900);
		TapTheSkillOnTheGladiator(Tutorial.Instance.FindStage<AddHealthTutorial>().skillToActive);
	}

	/// <summary>The opening fight's logo, whose end a tap leaves for the city, where the first tutorial starts (or, not
	/// _toTheCity, as the fight leaves for it).</summary>
	static void LeaveTheOpeningFight(IntroEndsLogo _logo, bool _toTheCity)
	{
		EngineLoop.RunUntil(() => _logo.HasEnded, 900);
		Input.Tap(Vector3.zero);
		if (!_toTheCity)
		{
			EngineLoop.RunUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.loadingState, 300);
			Assert.Same(GameFSM.Instance.loadingState, GameFSM.Instance.fsm.GetCurrentState());
			return;
		}
		int frames;
		Assert.True(Program.RunUntilInCity(900, out frames));
	}

	/// <summary>In a battle, the player taps the skill's button, then the player's first gladiator.</summary>
	protected static void TapTheSkillOnTheGladiator(ActiveSkillSO _skill)
	{
		Tap(UnityEngine.Object.FindObjectsOfType<SkillCombatInfo>().Single(i => i.Skill == _skill).rebornButton);
		EngineLoop.Step();
		Input.Tap(Camera.main.WorldToScreenPoint(CombatManager.Instance.GetFighters(true)[0].transform.position));
		EngineLoop.Step();
		EngineLoop.Step();
	}

	/// <summary>The data folder (saves, PlayerPrefs, the server stand-in's data) a new game leaves after its opening
	/// fight (segment A), made by the first test of the run, kept beside the tests' data folder.</summary>
	static string openingFightsData;

	/// <summary>The test begins from the data a new game leaves after its opening fight: a test that starts a new game
	/// (Program.Run) goes on from the save that fight leaves (taken as it leaves for the city, before the city's first
	/// tutorial builds anything), to the city and its first tutorial. The first test of the
	/// run plays that fight on an empty folder to make it.</summary>
	static void BeginAfterTheOpeningFight()
	{
		if (openingFightsData == null)
		{
			PlayTheOpeningFight(false);
			QuitTheGame();
			CopyFolder(DataPath, DataPath + "-opening-fight");
			openingFightsData = DataPath + "-opening-fight";
			DeleteData();
		}
		CopyFolder(openingFightsData, DataPath);
		GameSparksServer.Instance = new GameSparksServer();
	}

	/// <summary>The player closes the game: the saves under way end, and PlayerPrefs are written, as the engine writes
	/// them as the game quits; then the process is gone.</summary>
	protected static void QuitTheGame()
	{
		EngineLoop.RunUntil(() => !SaveGameManager.Instance.IsSaving, 300);
		PlayerPrefs.Save();
		EngineLoop.Reset();
		NewProcess();
	}

	/// <summary>The test begins on an empty data folder (and server), as a new player's first opening of the game
	/// does.</summary>
	protected static void BeginWithNoData()
	{
		DeleteData();
		GameSparksServer.Instance = new GameSparksServer();
	}

	static void CopyFolder(string _from, string _to)
	{
		Directory.CreateDirectory(_to);
		foreach (string file in Directory.GetFiles(_from))
		{
			File.Copy(file, Path.Combine(_to, Path.GetFileName(file)), true);
		}
		foreach (string folder in Directory.GetDirectories(_from))
		{
			CopyFolder(folder, Path.Combine(_to, Path.GetFileName(folder)));
		}
	}

	/// <summary>A new game of the group that gives orders (segment B) plays its opening fight with orders by taps from the
	/// boot into the city: the two cuts' dialogs tapped, the heal skill tapped on the gladiator, the gladiator dragged
	/// onto the spear (the drag lesson), then in the tap lesson a tap to go on, a tap on the one of the two enemies its
	/// arrows show that still stands (the other falls to the gladiator's hit under way) and the stun jump tapped on the gladiator, and the logo
	/// tapped, which leads to the city (or, not _toTheCity, as the fight leaves for it); under the combat seed the game
	/// draws.</summary>
	protected static void PlayTheOpeningFightWithOrders(bool _toTheCity = true)
	{
		FirstCombatIntroWithOrderSystem intro = OpenTheOpeningFight<FirstCombatIntroWithOrderSystem>();
		PlayTheCutsAndTheHealLesson(() => intro.touchToContinue);
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is FirstCombatDragOrderTutorial, 300);
		AbstractFighter spear = CombatManager.Instance.GetFighters(false).Single(_fighter => _fighter.GetFighterName() == "Intro Spear");
		Input.Drag(Camera.main.WorldToScreenPoint(CombatManager.Instance.GetFighters(true)[0].transform.position), Camera.main.WorldToScreenPoint(spear.transform.position), 10);
		EngineLoop.RunUntil(() => Tutorial.Instance.ActiveStage is FirstCombatTapOrderTutorial, 900);
		FirstCombatTapOrderTutorial tapLesson = (FirstCombatTapOrderTutorial)Tutorial.Instance.ActiveStage;
		EngineLoop.RunUntil(() => intro.touchToContinue.gameObject.activeInHierarchy, 60);
		Input.Tap(Vector3.zero);
		EngineLoop.RunUntil(() => tapLesson.CurrentStage == 2, 900);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TutorialArrow>().Count(_arrow => _arrow.gameObject.activeInHierarchy));
		AbstractFighter[] struck = CombatManager.Instance.GetFighters(true)[0].fightingState.EnemiesToAttack;
		AbstractFighter standing = CombatManager.Instance.GetFighters(false).Single(_enemy => !struck.Contains(_enemy));
		Input.Tap(Camera.main.WorldToScreenPoint(standing.transform.position));
		EngineLoop.RunUntil(() => tapLesson.CurrentStage == 4, 900);
		TapTheSkillOnTheGladiator(tapLesson.skillToActive);
		LeaveTheOpeningFight(intro.introEndsLogo, _toTheCity);
	}
}

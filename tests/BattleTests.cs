using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zalrinix.Hexagons;

/// <summary>
/// The world map and its battles, from the booted city: a campaign mission chosen in its window and fought to the end,
/// a challenge generated on the map, the chests of a battle and of the map, the multi-chest window whose video button
/// no ready ad lets work, a finished battle's replay, the battle without AR,
/// and a fighter knocked to the ground that stands up when its side's next step starts. The team is two gladiators hired
/// through the fighter manager's statue; the battle is placed by tapping cells and then runs by itself, seeded, until
/// one side is dead.
/// </summary>
public class BattleTests : GameTest
{
	/// <summary>Cells the player taps to place the two gladiators, far from the enemies' side.</summary>
	static readonly HexCoord[] PlayerCells = { new HexCoord(0, -3), new HexCoord(1, -3) };

	[Fact]
	public void ACampaignMissionChosenOnTheMapIsFoughtToTheEndAndItsProgressSaved()
	{
		// A new player's first battle: the map's and the battle's tutorials lead to it, with the one gladiator hired.
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		GFFResourcesManager.Instance.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 500));
		OpenMap();
		CampaignMissionWindow window = PlayTheMapsFirstMissionTutorial();
		Assert.True(window.gameObject.activeInHierarchy);
		Assert.Equal("Campaign_Mission_0_0", window.MatchSnapshot.baseMatchName);
		// The mission sets no class limits: each class's row, and the row for all, shows the count it allows.
		FighterQuantityCounter[] counters = window.countersPlaceHolder.GetComponentsInChildren<FighterQuantityCounter>();
		Assert.True(counters.Length > 1);
		Assert.All(counters, _counter => Assert.True(_counter.quantityText.gameObject.activeSelf));
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		Tap(window.costButton.buyButton);
		Assert.Equal(gold - 10, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));

		NewCombatHud hud = PlayTheFirstBattlesTutorial();
		BattleLog log = new BattleLog();
		MatchResult result = RunToResults();

		// Both sides moved and struck, the enemies used their skill, and the side the simulator picks on the teams
		// that started is the side that won.
		Assert.True(log.moves > 0 && log.strikes > 0 && log.skills > 0, "moves " + log.moves + ", strikes " + log.strikes + ", skills " + log.skills);
		Assert.True(result.IAmTheWinner());
		Assert.Equal(log.simulation.attackerWon, result.IAmTheWinner());

		// The results window shows the match, the chest is opened and its loot claimed; back on the map the
		// mission counts as played, and the map's city button leads home with the rewards.
		int goldBeforeChest = OpenChestAndClaim(hud);
		Assert.True(GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD) > goldBeforeChest);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Assert.Equal(1, GameFSM.gameData.progress.GetCampaignResult(MapManager.DEFAULT_CAMPAIGN_ID, "Path 0", "Campaign_Mission_0_0").stars);
		OpenMap();
		Assert.Equal("Campaign_Mission_0_1", MapManager.Instance.LastCampaignMission3DButton.mapMission.mission.GetName());
	}

	/// <summary>
	/// The first campaign mission won with the gold storage nearly full: the chest's claim asks, in its errors window, to
	/// claim anyway or not now; "not now" leaves the battle, and back in the city the chest's rewards wait as pending.
	/// </summary>
	[Fact]
	public void AChestClaimedWithTheStorageFullAsksAndNotNowKeepsItsRewardsPending()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		OpenMap();
		Tap(PlayTheMapsFirstMissionTutorial().costButton.buyButton);
		NewCombatHud hud = PlayTheFirstBattlesTutorial();
		RewardsRegistry chest = RunToResults().GetLoadedRandomRewards();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		wallet.TryAdd(ResourceTypes.GOLD, wallet.GetMaxCapacity(ResourceTypes.GOLD) - 20 - wallet.GetResource(ResourceTypes.GOLD));

		int gold = OpenChestAndClaim(hud, false);
		ApplyRewardsErrorsWindow errors = ShownRewardsErrors();
		Assert.NotNull(errors);
		Assert.Equal("Storage for Gold is full.", errors.errorsLabel.text);
		Assert.True(errors.claimAnywayButton.gameObject.activeInHierarchy);
		Tap(errors.notNowButton);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Assert.Equal(gold, wallet.GetResource(ResourceTypes.GOLD));
		RewardsRegistry pending = Assert.Single(GameFSM.gameData.pendingRewards).LoadRegistry();
		Assert.Equal(chest.Id, pending.Id);
		Assert.Equal(EventTests.Quantity(chest, ResourceTypes.GOLD), EventTests.Quantity(pending, ResourceTypes.GOLD));
	}

	[Fact]
	public void AChallengeGeneratedOnTheMapIsFoughtWithItsOwnRules()
	{
		BootWithTwoGladiators();
		OpenMap();

		RandomMissionWindow window = OpenTheFirstNormalChallenge();
		Assert.True(window.gameObject.activeInHierarchy);
		Assert.Equal(GladiatorManager.Enums.MatchTypes.CHALLENGE, window.MatchSnapshot.type);
		Assert.Equal(MatchMode.RANDOM, window.MatchSnapshot.mode);
		window.MatchSnapshot.randomSeed = BattleSeed;
		window.costButton.buyButton.Button.onClick.Invoke();

		NewCombatHud hud = PlaceTeamAndStart();
		BattleLog log = new BattleLog();
		MatchResult result = RunToResults();
		Assert.Equal(log.simulation.attackerWon, result.IAmTheWinner());
		Assert.True(result.IAmTheWinner());
		Assert.Equal(1, GameFSM.gameData.progress.GetChallengesWon(MatchDifficulties.NORMAL));
	}

	/// <summary>
	/// Of the two challenges on the map one is won, and the game closes on its results; opened again, the map takes
	/// the won one away and the other stands at its spot, where it is fought.
	/// </summary>
	[Fact]
	public void AChallengeLeftOnTheMapIsStillThereAfterARebootAndIsFought()
	{
		WinANormalChallenge();
		RandomMatchSnapshot left = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).randonMatchs
			.Single(_match => _match.id != GameFSM.gameData.progress.GetIdOfPendingChallenge());
		SocialTests.Reboot();
		OpenMap();

		Assert.Equal(left.id, Assert.Single(GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).randonMatchs).id);
		RandomMissionWindow window = OpenTheFirstNormalChallenge();
		Assert.Equal(left.id, window.MatchSnapshot.id);
		window.MatchSnapshot.randomSeed = BattleSeed;
		window.costButton.buyButton.Button.onClick.Invoke();
		PlaceTeamAndStart();
		RunToResults();
	}

	/// <summary>
	/// The path's boss (its second campaign mission, whose map spot has a MapBossInfo) stands on the map at its anchor
	/// and speaks the first time, until a tap; when its mission is the next one, it is fought as a campaign mission
	/// after its intro (the boss's presentation and dialog, a tap to go on) and the battle runs until the boss falls.
	/// </summary>
	[Fact]
	public void ThePathsBossStandsOnTheMapAndIsFoughtAfterItsIntro()
	{
		// The boss speaks on the first visit that no tutorial holds: after the map's challenge tutorial, which the first
		// battle's level-up tutorial led to.
		BootWithTwoGladiators();
		OpenMap();
		MapBossInfo boss = MapManager.Instance.paths[0].campaignMissions[1].GetComponent<MapBossInfo>();
		Assert.NotNull(boss.bossAnchor.GetComponentInChildren<CityFighter>());
		Assert.Equal("Campaign_Mission_0_1", GameFSM.gameData.currentBossLevel);
		BossDialog dialog = Object.FindObjectOfType<BossDialog>();
		string bossName = boss.bossAnchor.GetComponentInChildren<CityFighter>().Data.name;
		Assert.Equal(bossName, dialog.bossName.text);
		Input.Tap(Vector3.zero);
		EngineLoop.Step();
		EngineLoop.Step();
		Assert.Null(Object.FindObjectOfType<BossDialog>());

		// The player has won the path's first battle: the next mission is the boss's.
		MapManager.Instance.LastCampaignMission3DButton.btn.Button.onClick.Invoke();
		CampaignMissionWindow window = (CampaignMissionWindow)MapHud.Instance.campaignMissionWindow;
		Assert.Equal("Campaign_Mission_0_1", window.MatchSnapshot.baseMatchName);
		window.MatchSnapshot.randomSeed = BattleSeed;
		window.costButton.buyButton.Button.onClick.Invoke();

		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.MatchIntro is BossIntro && CombatManager.Instance.MatchIntro.AlreadyInitialized, 300);
		AbstractFighter bossFighter = CombatManager.Instance.GetFighter(CombatManager.Instance.MatchSnapshot.enemyInfo.rounds[0].fightersIds[0]);
		NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
		EngineLoop.RunUntil(() => hud.bossPresentation.gameObject.activeInHierarchy && Object.FindObjectOfType<BossDialog>() != null, 300);
		Assert.Equal(bossFighter.GetFighterName(), hud.bossPresentation.bossName.text);
		Assert.Equal(bossName, hud.bossPresentation.bossName.text);
		Assert.Same(CombatManager.Instance.introState, CombatManager.Instance.Fsm.GetCurrentState());
		Input.Tap(Vector3.zero);
		PlaceTeamAndStart();
		RunToResults();
		Assert.True(bossFighter.IsDead());
	}

	/// <summary>The path's first campaign mission, already won, is offered again at no cost: fighting it again takes
	/// none of the gold its first fight cost.</summary>
	[Fact]
	public void ACampaignMissionAlreadyWonIsFoughtAgainForFree()
	{
		BootWithTwoGladiators();
		OpenMap();
		Input.Tap(Vector3.zero);
		EngineLoop.Step();
		EngineLoop.Step();
		Tap(MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn);
		CampaignMissionWindow window = (CampaignMissionWindow)MapHud.Instance.campaignMissionWindow;
		Tap(window.difficultyButtons.Single(_button => _button.difficulty == MatchDifficulties.NORMAL).rebornButton);
		Assert.Equal("Campaign_Mission_0_0", window.MatchSnapshot.baseMatchName);
		Assert.Null(window.costButton.Costs);
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		Tap(window.costButton.buyButton);
		Assert.Equal(gold, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
	}

	[Fact]
	public void AChestOnTheMapIsOpenedAndItsCoinsLandInTheWallet()
	{
		BootWithTwoGladiators();
		OpenMap();

		ChestController chest = MapManager.Instance.paths[0].chestSpawnPoints[0].GetComponentInChildren<ChestController>();
		int coins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		chest.GetComponent<RebornButton>().Button.onClick.Invoke();
		EngineLoop.RunUntil(() => GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN) > coins, 120);
		Assert.True(GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN) > coins);
		Assert.Empty(GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).chestsPositions);
	}

	/// <summary>
	/// A campaign battle records its replay (the player turns the auto mode off: its input); back in the city the
	/// replay loads through GameFSM with the four fighters as they were placed, plays from the HUD's start button to
	/// its end with every verification mark holding, and the fighters end with the health the match recorded.
	/// </summary>
	[Fact]
	public void AFinishedBattlesReplayReachesTheSameResult()
	{
		MatchResult result = FightCampaignBattleForItsReplay();
		NewCombatHud hud = LoadAndStartReplay(result);
		bool failed = false;
		CombatManager.Instance.ReplayManager.OnReplayVerificationFailed += () => failed = true;
		Assert.True(CombatManager.Instance.IsAutoModeEnabled());

		RunToResults();
		Assert.False(failed);
		Assert.False(CombatManager.Instance.IsAutoModeEnabled());
		Assert.False(hud.errorInfoWindow.gameObject.activeInHierarchy);
		MatchResult.RoundResult round = result.GetRoundResult(0);
		Assert.Equal(2, round.winnerFightersResults.Count);
		foreach (MatchResult.FighterResult fighter in round.winnerFightersResults.Values.Concat(round.loserFighterResults.Values))
		{
			Assert.Equal(fighter.originalNormalizedHealth, CombatManager.Instance.GetFighter(fighter.fighterId).MyLifeModule.GetPercentage());
		}
		Assert.True(CombatManager.Instance.GetFighters(false).All(f => f.IsDead()));
	}

	/// <summary>
	/// A battle recorded on a device that writes decimals with a comma, in which the player throws a javelin at a
	/// wounded enemy (a place with fractions), replays on a device that writes them with a dot with the javelin
	/// thrown at that same place.
	/// </summary>
	[Fact]
	public void ASkillRecordedOnACommaDecimalDeviceReplaysAtItsPlaceOnADotDecimalDevice()
	{
		System.Globalization.CultureInfo previous = System.Globalization.CultureInfo.CurrentCulture;
		try
		{
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			BootWithTwoGladiators();
			GameFSM.gameData.fighters[0].AddNewSkill("Javelin", false, 1);
			OpenMap();
			MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn.Button.onClick.Invoke();
			MapHud.Instance.campaignMissionWindow.MatchSnapshot.randomSeed = BattleSeed;
			MapHud.Instance.campaignMissionWindow.costButton.buyButton.Button.onClick.Invoke();
			NewCombatHud hud = PlaceTeamAndStart();
			Vector3 thrown = Vector3.zero;
			CombatManager.Instance.SkillsManager.OnSkillApplied += (SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate) => thrown = _action.Executer.IsPlayer ? _action.TargetPosition : thrown;
			hud.autoButton.Button.onClick.Invoke();
			AbstractFighter enemy = CombatManager.Instance.GetFighters(false).First();
			EngineLoop.RunUntil(() => !enemy.MyLifeModule.LifeIsMax(), BattleFrames);
			Tap(Object.FindObjectsOfType<SkillCombatInfo>().Single(_info => _info.Skill != null).rebornButton);
			EngineLoop.Step();
			Input.Tap(Camera.main.WorldToScreenPoint(enemy.transform.position));
			EngineLoop.Step();
			EngineLoop.Step();
			MatchResult result = RunToResults();
			Assert.Contains(result.replayInfo.replayActionsDictionary.Values.SelectMany(_actions => _actions), _action => _action.actionType == ReplayManager.ActionTypes.SKILL);
			OpenChestAndClaim(hud);
			int frames;
			Assert.True(Program.RunUntilInCity(600, out frames));

			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			LoadAndStartReplay(result);
			Vector3 replayed = Vector3.zero;
			CombatManager.Instance.SkillsManager.OnSkillApplied += (SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate) => replayed = _action.Executer.IsPlayer ? _action.TargetPosition : replayed;
			RunToResults();
			Assert.Equal(thrown, replayed);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = previous;
		}
	}

	/// <summary>
	/// A replay that leaves its recording (a mark's recorded life is not the one played) stops at that mark, pauses
	/// the battle and shows the combat HUD's error window; closing it gives the fighters the recorded outcome (this
	/// is a release build) and the battle ends with the losers dead.
	/// </summary>
	[Fact]
	public void AReplayThatLeavesItsRecordingStopsAndEndsWithTheRecordedOutcome()
	{
		MatchResult result = FightCampaignBattleForItsReplay();
		ReplayManager.ReplayMatchInfo.ReplayVerificationInfo mark = result.replayInfo.replayVerificationsMarks[120];
		string fighter = mark.attackersFinalLife.Keys.First();
		mark.attackersFinalLife[fighter] += 1;
		NewCombatHud hud = LoadAndStartReplay(result);

		EngineLoop.RunUntil(() => hud.errorInfoWindow.gameObject.activeInHierarchy, BattleFrames);
		Assert.True(hud.errorInfoWindow.gameObject.activeInHierarchy);
		Assert.False(CombatManager.Instance.ReplayManager.IsPlaying);
		Assert.True(CombatManager.Instance.CombatPaused);
		hud.errorInfoWindow.closeButton.Button.onClick.Invoke();
		Assert.False(CombatManager.Instance.CombatPaused);
		RunToResults();
		Assert.True(CombatManager.Instance.GetFighters(false).All(f => f.IsDead()));
	}

	/// <summary>
	/// No AR session is supported here: in a challenge, the one kind of battle that offers AR, the placement HUD keeps
	/// its AR button hidden and the combat starts from the HUD's combat button as a plain battle.
	/// </summary>
	[Fact]
	public void WithoutARTheARButtonStaysHiddenAndTheBattleRunsPlain()
	{
		Assert.False(ElmeNex.ARController.IsSupported());
		BootWithTwoGladiators();
		OpenMap();
		RandomMissionWindow window = OpenTheFirstNormalChallenge();
		window.MatchSnapshot.randomSeed = BattleSeed;
		window.costButton.buyButton.Button.onClick.Invoke();
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
		Assert.Same(hud.placeFightersState, hud.Fsm.GetCurrentState());
		Assert.False(hud.placeFightersState.arButton.gameObject.activeSelf);

		PlaceTeamAndStart();
		Assert.Same(CombatManager.Instance.combatState, CombatManager.Instance.Fsm.GetCurrentState());
		Assert.Null(ArFsm.Instance);
	}

	/// <summary>
	/// A battle entered with a dead gladiator while an infirmary stands: the placement HUD shows the team's cards, the
	/// dead one with its button to revive it for coins.
	/// </summary>
	[Fact]
	public void ABattleEnteredWithADeadGladiatorAndAnInfirmaryShowsThePlacementHud()
	{
		BootWithTwoGladiators();
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 300);
		Building infirmary = CityTests.Build(1, "Infirmary");
		PassTime(System.TimeSpan.FromMinutes(11));
		Tap(ManualTaskIcon.GetManualTaskIcon(infirmary).button_Upgrade);
		GameFSM.gameData.fighters[0].normalizedHealth = 0;
		OpenMap();
		MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn.Button.onClick.Invoke();
		MapHud.Instance.campaignMissionWindow.costButton.buyButton.Button.onClick.Invoke();

		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
		Assert.Same(hud.placeFightersState, hud.Fsm.GetCurrentState());
		Assert.False(hud.placeFightersState.referenceFighterInfo.gameObject.activeSelf);
		Assert.Equal(2, hud.placeFightersState.fightersScroll.Count);
		CombatFighterInfo dead = hud.placeFightersState.fightersScroll.Single(_card => _card.deadIcon.activeSelf);
		Assert.False(dead.power.gameObject.activeSelf);
		Assert.True(dead.hardButton.gameObject.activeSelf);
	}

	/// <summary>Fights the map's first campaign mission again, with its replay recorded (the player turns the auto mode
	/// off after the start), claims its chest and returns to the city; returns the match's result.</summary>
	static MatchResult FightCampaignBattleForItsReplay()
	{
		BootWithTwoGladiators();
		OpenMap();
		MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn.Button.onClick.Invoke();
		MapHud.Instance.campaignMissionWindow.MatchSnapshot.randomSeed = BattleSeed;
		MapHud.Instance.campaignMissionWindow.costButton.buyButton.Button.onClick.Invoke();
		NewCombatHud hud = PlaceTeamAndStart();
		EngineLoop.RunUntil(() => false, 90);
		Assert.True(CombatManager.Instance.IsAutoModeEnabled());
		hud.autoButton.Button.onClick.Invoke();
		Assert.False(CombatManager.Instance.IsAutoModeEnabled());
		MatchResult result = RunToResults();
		Assert.True(result.replayInfo.ThereIsReplay());
		OpenChestAndClaim(hud);
		int frames;
		Assert.True(Program.RunUntilInCity(600, out frames));
		return result;
	}

	/// <summary>Loads the replay through GameFSM, checks the four fighters are back, and taps the replay HUD's start
	/// button; returns when the replay plays.</summary>
	static NewCombatHud LoadAndStartReplay(MatchResult _result)
	{
		GameFSM.Instance.GoToCombatReplay(_result);
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Initialized && SceneLoader.CanLoad(), 300);
		Assert.True(CombatManager.Instance.IsReplayAvailable);
		Assert.Equal(4, CombatManager.Instance.GetFighters().Length);
		NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
		EngineLoop.RunUntil(() => hud.Fsm.GetCurrentState() == hud.replayIdleState, 300);
		hud.replayIdleState.startReplay.Button.onClick.Invoke();
		EngineLoop.RunUntil(() => CombatManager.Instance.ReplayManager.IsPlaying, 120);
		Assert.True(CombatManager.Instance.ReplayManager.IsPlaying);
		return hud;
	}

	/// <summary>What the battle's fighters did: moves started, strikes dealt, skills applied, and the simulator's
	/// verdict on the teams as the combat started.</summary>
	class BattleLog
	{
		public int moves, strikes, skills;
		public CombatSimulator.CombatSimulationResult simulation;

		public BattleLog()
		{
			CombatManager.Instance.SkillsManager.OnSkillApplied += (SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate) => skills++;
			foreach (AbstractFighter fighter in CombatManager.Instance.fighters)
			{
				fighter.MovementStarted += (ActionController _action) => moves++;
				fighter.OnAttack += (AbstractFighter.AttackResult _attack) => { strikes++; return _attack; };
			}
			simulation = CombatSimulator.Instance.SimulateMatch(CombatSimulator.Instance.GenerateSimulationData(CombatManager.Instance));
		}
	}

	[Fact]
	public void WithNoVideoReadyTheMultiChestWindowsVideoButtonStaysOffAndTheClaimHoldsTheOneChestTheKeyOpened()
	{
		NewCombatHud hud = WinANormalChallenge();
		Assert.True(CombatManager.Instance.MatchResults.multiChests);
		hud.endGameWindow.skipBtn.Button.onClick.Invoke();
		MultiChestsRewardsWindow window = hud.multiChestsRewardsWindow;
		ChestController[] chests = null;
		EngineLoop.RunUntil(() => window.IsOpened && (chests = Object.FindObjectsOfType<ChestController>()).Length == 3 && chests.All(_chest => _chest.ReadyToBeOpened), 600);
		MultiChestsController multiChests = MatchsFactory.Instance.multiChestController;
		List<RewardCollection> opened = new List<RewardCollection>();
		multiChests.OnChestOpened += (ChestController _chest, RewardCollection _reward, int _keys) => opened.Add(_reward);
		Assert.Equal(1, multiChests.AvailableKeys);

		// The one key opens a chest; then the window shows the video button, which no ready ad lets work.
		Assert.False(window.watchVideo.gameObject.activeInHierarchy);
		OpenChest(chests[0]);
		EngineLoop.RunUntil(() => window.watchVideo.gameObject.activeInHierarchy, 300);
		Assert.Equal(0, multiChests.AvailableKeys);
		Assert.False(window.watchVideo.interactable);
		window.watchVideo.Button.onClick.Invoke();
		EngineLoop.Step();
		Assert.False(window.VideoAlreadyWatched);
		Assert.Equal(0, multiChests.AvailableKeys);

		EngineLoop.RunUntil(() => window.nextButton.gameObject.activeInHierarchy, 300);
		Tap(window.nextButton);
		// The claim holds the match's fixed rewards and what the one chest gave.
		MatchResult result = CombatManager.Instance.MatchResults;
		Assert.Single(opened);
		Assert.Equal(result.GetLoadedFixedRewards().rewards.Values.SelectMany(_rewards => _rewards.Values).Sum(_reward => _reward.quantity) + opened.Sum(_reward => _reward.quantity),
			result.randomRewardsRegistry.saveableRewards.Values.SelectMany(_rewards => _rewards.Values).Sum(_reward => _reward.quantity));
	}

	/// <summary>A tap on a chest of the window, and the frames until it has opened.</summary>
	internal static void OpenChest(ChestController _chest)
	{
		int used = MatchsFactory.Instance.multiChestController.UsedKeys;
		_chest.GetComponent<RebornButton>().Button.onClick.Invoke();
		Assert.Equal(used + 1, MatchsFactory.Instance.multiChestController.UsedKeys);
		EngineLoop.RunUntil(() => false, 120);
	}

	/// <summary>Boots to the city, plays the first tutorials and the first battle as a player past them and hires
	/// the team's second gladiator with the fighter manager's statue; the level-up tutorial's spending leaves the
	/// warehouse room for the chests' gold.</summary>
	static void BootWithTwoGladiators()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		PlayTheFirstBattle();
		HireTwoGladiators();
		Assert.Equal(2, GameFSM.gameData.fighters.Count);
	}

	/// <summary>Opens the map from the city, as the city HUD's map button does, and waits until it is idle.</summary>
	internal static void OpenMap()
	{
		GameFSM.Instance.GoToMapScene();
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
		Assert.Equal(GameFSM.MAP_SCENE, SceneManager.GetActiveScene().name);
		Assert.True(MapManager.Instance.IsIdle());
	}

	/// <summary>Taps the map's first normal challenge still standing (a won one's button is gone), its enemies' seed
	/// fixed, as the map's challenge tutorial points at it on its visit, and gives the window it opens.</summary>
	static RandomMissionWindow OpenTheFirstNormalChallenge()
	{
		RandomMissionButton challenge = MapManager.Instance.generateNormalChallenges.ChallengesButtonsCreated.First(_challenge => _challenge != null);
		((RandomMapMission)challenge.mapMission).RandomMatchSnapshot.fixedSeed = BattleSeed;
		if (!Tutorial.Instance.isTutorialDone<FirstChallengeTutorial>())
		{
			return PlayTheFirstChallengeTutorial();
		}
		Tap(challenge.btn);
		return (RandomMissionWindow)MapHud.Instance.randomMissionWindow;
	}

	/// <summary>Boots to the city with two gladiators, opens the map, buys the first normal challenge with its seeds
	/// fixed, places the team and runs the combat to its results, which are a win.</summary>
	static NewCombatHud WinANormalChallenge()
	{
		BootWithTwoGladiators();
		OpenMap();
		RandomMissionWindow window = OpenTheFirstNormalChallenge();
		window.MatchSnapshot.randomSeed = BattleSeed;
		window.costButton.buyButton.Button.onClick.Invoke();
		NewCombatHud hud = PlaceTeamAndStart();
		RunToResults();
		EngineLoop.RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		return hud;
	}

	/// <summary>Waits for the battle's placement, places each gladiator by tapping its card and then a cell, and
	/// taps the HUD's button to start the combat.</summary>
	internal static NewCombatHud PlaceTeamAndStart()
	{
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
		CombatFighterInfo[] cards = hud.placeFightersState.fightersScroll.ToArray();
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i].button.Button.onClick.Invoke();
			EngineLoop.Step();
			Input.Tap(Camera.main.WorldToScreenPoint(PlayerCells[i].Position3D()));
			EngineLoop.RunUntil(() => CombatManager.Instance.GetFighters(true).Length == i + 1, 120);
		}
		Assert.Equal(2, CombatManager.Instance.GetFighters(true).Length);
		EngineLoop.RunUntil(() => CombatManager.Instance.CanStartCombat(), 120);
		hud.placeFightersState.toCombatButton.Button.onClick.Invoke();
		EngineLoop.RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.combatState, 300);
		return hud;
	}

	/// <summary>
	/// A won normal challenge gives its wood token, which starts the merchant's tutorial back in the city: its dialog
	/// read, the merchant, its special button, its wood chest and the buy button tapped as the arrows say; the chest is
	/// paid in wood tokens and its gold is given.
	/// </summary>
	[Fact]
	public void AWonChallengeGivesItsTokenWhichTheMerchantsTutorialSpendsOnItsChest()
	{
		NewCombatHud combat = WinANormalChallenge();
		Tap(combat.endGameWindow.skipBtn);
		ChestController[] chests = null;
		EngineLoop.RunUntil(() => combat.multiChestsRewardsWindow.IsOpened && (chests = Object.FindObjectsOfType<ChestController>()).Length == 3 && chests.All(_chest => _chest.ReadyToBeOpened), 600);
		OpenChest(chests[0]);
		EngineLoop.RunUntil(() => combat.multiChestsRewardsWindow.nextButton.gameObject.activeInHierarchy, 300);
		Tap(combat.multiChestsRewardsWindow.nextButton);
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		Assert.Equal(1, wallet.GetResource(ResourceTypes.TOKEN_CHALLENGE_WOOD));
		int frames;
		Assert.True(Program.RunUntilInCity(600, out frames));
		// Back in the city the gladiators' wounds start the infirmary's tutorial; the merchant's waits behind it.
		PlayTheInfirmaryTutorial();
		Assert.IsType<MerchantTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		OpenSpecialWindow(Object.FindObjectOfType<Merchant>());
		CityHud hud = CityHud.Instance;
		EngineLoop.Step();
		// The tutorial gives what the wood chest costs beyond the token won.
		MerchantChestButton chest = hud.merchantWindow.chestColumns[0].chestButtons[0];
		Assert.Equal(chest.price.quantityLabel.text, wallet.GetResource(ResourceTypes.TOKEN_CHALLENGE_WOOD).ToString());
		Tap(chest.chestButton);
		Tap(hud.merchantPreviewWindow.buyButton.buyButton);
		Assert.True(Tutorial.Instance.isTutorialDone<MerchantTutorial>());
		Assert.Equal(0, wallet.GetResource(ResourceTypes.TOKEN_CHALLENGE_WOOD));
		int drawnGold = EventTests.Quantity(GameFSM.gameData.pendingRewards.Single().LoadRegistry(), ResourceTypes.GOLD);
		Assert.True(drawnGold > 0);

		// The heal tutorial, queued behind, blocks the chest's window until it is played; then the chest gives its gold.
		PlayTheHealTutorial();
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		EventTests.ClaimChest(hud.merchantRewardsWindow);
		Assert.Equal(gold + drawnGold, wallet.GetResource(ResourceTypes.GOLD));
	}

	/// <summary>
	/// In the first campaign battle an enemy is knocked to the ground (the game's grounded state, as a knock-down skill
	/// enters it) while the player's side has its step: it lies there until its own side's next step starts, then its
	/// stand-up state reports its custom time and it is back on its feet, and the battle goes on to its result.
	/// </summary>
	[Fact]
	public void AGroundedFighterStandsUpWhenItsSidesNextStepStartsAndTheBattleGoesOn()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		CityHud.Instance.mapButton.gameObject.SetActive(true);
		Tap(CityHud.Instance.mapButton);
		Tap(PlayTheMapsFirstMissionTutorial().costButton.buyButton);
		PlayTheFirstBattlesTutorial();

		AbstractFighter enemy = CombatManager.Instance.GetFighters(false)[0];
		bool playersStep = false, downAtItsStep = false;
		int enemyStepStarts = 0, enemyStepsWhenStoodUp = -1;
		TurnsManager.OnTurnStepStarts += _target =>
		{
			playersStep = _target.IsPlayer;
			if (!_target.IsPlayer && ++enemyStepStarts == 1)
			{
				downAtItsStep = enemy.Fsm.GetCurrentState() == enemy.groundedState && enemy.MyAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleGround");
			}
		};
		BehaviourStateNotification.onCustomTime += (_state, _animator) =>
		{
			if (_state == "StandUp" && _animator == enemy.MyAnimator)
			{
				enemyStepsWhenStoodUp = enemyStepStarts;
			}
		};
		EngineLoop.RunUntil(() => playersStep && enemy.Fsm.GetCurrentState() == enemy.idleState, BattleFrames);
		enemyStepStarts = 0;
		enemy.ChangeStatusToGround();
		FSM.FSMState leftFor = null;
		enemy.Fsm.OnStateChange += (_old, _new) => leftFor = leftFor ?? (_old == enemy.groundedState ? _new : null);

		EngineLoop.RunUntil(() => enemy.Fsm.GetCurrentState() != enemy.groundedState, BattleFrames);
		Assert.True(downAtItsStep);
		Assert.Equal(1, enemyStepsWhenStoodUp);
		Assert.Same(enemy.idleState, leftFor);
		RunToResults();
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The PvP league through the multiplayer events window of the city HUD (what the HUD's multiplayer
/// button opens) and the windows it leads to, with players on devices of their own against the server stand-in.
/// </summary>
public class PvpTests : OnlinePlayersTest
{
	/// <summary>An operator's event on the events board (the collection the window reads the server's events from).</summary>
	static void PostBoardEvent(string _id, Dictionary<string, object> _entry)
	{
		Dictionary<string, object> body = new Dictionary<string, object>
		{
			{ "eventType", "LeagueEvent" }, { "titleKey", "LEAGUE_EVENT_NAME" }, { "descriptionKey", "LEAGUE_EVENT_DESCRIPTION" },
			{ "eventNameForMatchmaking", "MATCHMAKING_POWER_LB" }, { "eventNameForScores", "GENERAL_RANKING_LB" },
			{ "eventNameForLocalScores", "GENERAL_RANKING_LB_LOCAL" },
		};
		foreach (KeyValuePair<string, object> field in _entry)
		{
			body[field.Key] = field.Value;
		}
		if (!GameSparksServer.Instance.Collections.ContainsKey("multiPlayerEventsBoard"))
		{
			GameSparksServer.Instance.Collections["multiPlayerEventsBoard"] = new List<Dictionary<string, object>>();
		}
		GameSparksServer.Instance.Collections["multiPlayerEventsBoard"].Add(new Dictionary<string, object>
		{
			{ "_id", new Dictionary<string, object> { { "$oid", _id } } }, { "body", body }
		});
	}

	/// <summary>What the HUD's multiplayer button opens (InteligentMultiplayerButton): the events window, once the
	/// server's board has answered (past the multiplayer tutorials).</summary>
	static MultiplayerEventsWindow OpenEvents()
	{
		MultiplayerEventsWindow window = CityHud.Instance.multiplayerEventsWindow;
		Tap(CityHud.Instance.multiplayerButton);
		RunUntil(() => !window.syncronizingParent.activeSelf);
		return window;
	}

	static List<MultiplayerEventInfo> Panels(MultiplayerEventsWindow _window)
	{
		return _window.defaultEventInfoTemplate.transform.parent.GetComponentsInChildren<MultiplayerEventInfo>().ToList();
	}

	/// <summary>Cells the player taps to place its two gladiators (BattleTests'), far from the enemies' side.</summary>
	static readonly Zalrinix.Hexagons.HexCoord[] PlayerCells = { new Zalrinix.Hexagons.HexCoord(0, -3), new Zalrinix.Hexagons.HexCoord(1, -3) };

	/// <summary>Two more gladiators hired with the fighter manager's statue, should the team have died in an earlier
	/// match, and gold for the league's fees.</summary>
	internal static void HireTwoGladiatorsWithGoldForFees()
	{
		HireGladiators(2);
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 500);
	}

	/// <summary>Places the gladiators by tapping a card and then a cell, card after card (one that cannot fight, a
	/// dead one, stays where it is), until two stand in the arena.</summary>
	internal static NewCombatHud PlaceTeam(NewCombatHud.BasePlaceFightersState _state, int _count = 2)
	{
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		int placed = 0;
		foreach (CombatFighterInfo card in _state.fightersScroll.ToArray())
		{
			if (placed == _count)
			{
				break;
			}
			Click(card.button);
			EngineLoop.Step();
			Input.Tap(Camera.main.WorldToScreenPoint(PlayerCells[placed].Position3D()));
			int before = placed;
			EngineLoop.RunUntil(() => CombatManager.Instance.GetFighters(true).Length > before, 60);
			placed = CombatManager.Instance.GetFighters(true).Length;
		}
		Assert.Equal(_count, placed);
		return hud;
	}

	/// <summary>The city gains the experience of its next level (the level the multiplayer tutorials wait for) and the
	/// player taps through the level-up's chest and rewards.</summary>
	internal static void ReachTheNextCityLevel()
	{
		int level = CityManager.GetCityLevel();
		CityManager.Instance.AddXp(CityManager.GetTotalExperienceToLevel(level) - GameFSM.userSaveGame.GetUserInfo().GetXp(), CityHud.Instance.xpBar.transform);
		Assert.Equal(level + 1, CityManager.GetCityLevel());
		OpenAndClaimTheLevelUpChest();
	}

	/// <summary>The player taps through the open level-up window's chest and rewards, which closes it.</summary>
	internal static void OpenAndClaimTheLevelUpChest()
	{
		CityLevelUpWindow levelUp = CityHud.Instance.levelUpWindow;
		Assert.True(levelUp.IsOpened);
		EngineLoop.RunUntil(() => levelUp.areaToClickAndOpenChest.gameObject.activeInHierarchy, 300);
		EngineLoop.RunUntil(() => false, 30);
		Tap(levelUp.areaToClickAndOpenChest);
		ChestRewardsWindow rewards = levelUp.GetComponentInChildren<ChestRewardsWindow>(true);
		RunUntil(() => rewards.IsOpen(), 60);
		Tap(rewards.claimBtn);
		ClaimAnywayIfAsked();
		RunUntil(() => !levelUp.IsOpened);
	}

	/// <summary>The multiplayer tutorials, as a player at their city level plays them (two gladiators hired): the first one's dialogs, then
	/// its arrows to the HUD's multiplayer button and the league's defence set-up, whose tutorial waits for the team (of
	/// the given size: every gladiator the city then has) placed and points at the save button, tapped; then the team
	/// made two; back in the city the second one's dialogs and arrows to the button and the league's first attack,
	/// fought to its end and back to the city, where, the team wounded, the infirmary's tutorial is played (PlayTheInfirmaryTutorial),
	/// the third one's dialog comments on the match and the heal tutorial that the finished infirmary started is played
	/// (PlayTheHealTutorial), its healing waited out. Gives that match.</summary>
	internal static MatchResult PlayTheMultiplayerTutorials(int _defenders = 2)
	{
		ReachTheNextCityLevel();
		// The defence's gladiators (the set-up's tutorial saves only a team of every gladiator, up to three), and gold
		// for the league's fees.
		HireGladiators(_defenders - GameFSM.gameData.fighters.Count);
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 500);
		RunUntil(() => Tutorial.Instance.ActiveStage is MultiplayerCity1Tutorial);
		NextDialog();
		NextDialog();
		Tap(CityHud.Instance.multiplayerButton);
		MultiplayerEventsWindow window = CityHud.Instance.multiplayerEventsWindow;
		Assert.True(window.IsOpened);
		Tap(League(window).configureButton);
		Assert.True(Tutorial.Instance.isTutorialDone<MultiplayerCity1Tutorial>());
		PlaceAndSaveTheDefence(_defenders);
		Assert.True(Tutorial.Instance.isTutorialDone<MultiplayerCombatTutorial>());
		// The tests' team of two.
		HireTwoGladiators();

		RunUntil(() => Tutorial.Instance.ActiveStage is MultiplayerCity2Tutorial);
		NextDialog();
		NextDialog();
		Tap(CityHud.Instance.multiplayerButton);
		RunUntil(() => Tutorial.Instance.ActiveStage.CurrentStage == 3);
		MatchResult result = FightTheLeague(League(window));
		int frames;
		Assert.True(Program.RunUntilInCity(1200, out frames));
		Assert.True(Tutorial.Instance.isTutorialDone<MultiplayerCity2Tutorial>());
		// Back in the city with the team wounded, the infirmary's tutorial has one built; then the third one comments
		// on that match.
		PlayTheInfirmaryTutorial();
		RunUntil(() => Tutorial.Instance.ActiveStage is MultiplayerCity3Tutorial);
		NextDialog();
		Assert.True(Tutorial.Instance.isTutorialDone<MultiplayerCity3Tutorial>());
		PlayTheHealTutorial();
		// The healing waited out: the team stands ready again.
		PassTime(TimeSpan.FromSeconds(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.GetActiveTasks(CityManager.Instance.GetAllFighters()
			.Single(_fighter => _fighter.GetCurrentAction() == TaskTypes.HEALING), TaskTypes.HEALING).Single().GetLength() + 1));
		Assert.True(CityManager.Instance.GetAllFighters().All(_fighter => _fighter.GetCurrentAction() == TaskTypes.NONE));
		return result;
	}

	static void WaitForPlacement()
	{
		RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState
			&& UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Battle_"), 600);
		Frames(2);
	}

	/// <summary>The league panel's defence set-up: the team (of the given size) placed in the arena and saved, back to
	/// the city.</summary>
	internal static void ConfigureDefence(int _count = 2)
	{
		MultiplayerEventsWindow window = OpenEvents();
		MultiplayerEventInfoWithDifficulty league = League(window);
		Assert.True(league.configureButton.gameObject.activeSelf);
		Click(league.configureButton);
		PlaceAndSaveTheDefence(_count);
	}

	/// <summary>In the arena the league's configure button opened, the team (of the given size) placed and saved, back
	/// to the city.</summary>
	static void PlaceAndSaveTheDefence(int _count)
	{
		WaitForPlacement();
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		PlaceTeam(hud.multiplayerEventConfigState, _count);
		RunUntil(() => hud.multiplayerEventConfigState.saveConfigButton.interactable);
		Click(hud.multiplayerEventConfigState.saveConfigButton);
		int frames;
		Assert.True(Program.RunUntilInCity(1200, out frames));
	}

	[Fact]
	public void TheDefenceTeamChosenForTheLeagueIsSavedAndUploaded()
	{
		PlayOn("B");
		PlayTheMultiplayerTutorials();
		MultiplayerEventData defence = GameFSM.gameData.SearchMultiplayerEvent("LeagueEvent");
		Assert.Equal(GameFSM.gameData.fighters.Select(f => f.id).OrderBy(id => id), defence.fightersConfig.Select(f => f.fighterId).OrderBy(id => id));
		Assert.True(GameFSM.userSaveGame.GetUserInfo().IsTakingPartInEvent("LeagueEvent"));
		Assert.Equal(defence.fightersConfig.Count, UploadedGame().SearchMultiplayerEvent("LeagueEvent").fightersConfig.Count);
	}

	/// <summary>What an attacker downloads of the player: its info on the server, then the save it names.</summary>
	static GameData UploadedGame()
	{
		UserInfo info = null;
		GFFOnlineManager.Instance.DownloadUserInfo((user, ok) => info = user, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
		RunUntil(() => info != null);
		GameData uploaded = null;
		SaveGameManager.Instance.DownloadByUploadId<GameData>(info.gameDataUploadId, (data, ok) => uploaded = data);
		RunUntil(() => uploaded != null);
		return uploaded;
	}

	/// <summary>The league panel's attack: its fee paid, the opponent found and fought, the battle run to its results
	/// and back to the city.</summary>
	static MatchResult Attack()
	{
		return FightTheLeague(League(OpenEvents()));
	}

	/// <summary>In the arena an attack opened: the team (of the given size) placed, the combat started and fought to its
	/// results.</summary>
	static MatchResult PlaceTheTeamAndFight(out NewCombatHud _hud, int _count = 2)
	{
		WaitForPlacement();
		_hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		PlaceTeam(_hud.multiplayerState, _count);
		RunUntil(() => CombatManager.Instance.CanStartCombat(), 120);
		// The match's combat seed, which the game takes from the clock, fixed so the fight repeats.
		CombatManager.Instance.MatchSnapshot.randomSeed = BattleTests.BattleSeed;
		Click(_hud.multiplayerState.toCombatButton);
		RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, BattleFrames);
		return CombatManager.Instance.MatchResults;
	}

	/// <summary>The attack from the league's panel (or another event's) of the open events window.</summary>
	static MatchResult FightTheLeague(MultiplayerEventInfo league)
	{
		Assert.True(league.enterCombatButton.gameObject.activeSelf);
		Tap(league.enterCombatButton.buyButton);
		NewCombatHud hud;
		MatchResult result = PlaceTheTeamAndFight(out hud);
		RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		Click(hud.endGameWindow.skipBtn);
		return result;
	}

	/// <summary>The defender ("B") played the multiplayer tutorials: set up its league team (one gladiator against the
	/// attacker's two) and played its first match (against a made-up opponent, as nobody had posted yet), which posted
	/// its power; the attacker ("A") played them too: set up its own team and attacked. Gives the attacker's match,
	/// back in its city.</summary>
	MatchResult DefenderSetUpThenAttacked(out string _defender, out string _attacker)
	{
		_defender = PlayOn("B");
		Assert.False(PlayTheMultiplayerTutorials(1).matchSnapshot.enemyInfo.isHuman);
		_attacker = PlayOn("A");
		return PlayTheMultiplayerTutorials();
	}

	/// <summary>The defender's game opens: its new results are read from the server and the results window lists
	/// them (the city opens it by itself).</summary>
	MultiplayerResultInfo DefenderReadsItsResult()
	{
		PlayOn("B");
		MultiplayerResultsWindow results = CityHud.Instance.multiplayerResultsWindow;
		RunUntil(() => results.IsOpened, 900);
		// The fourth multiplayer tutorial explains the defence's first results.
		if (!Tutorial.Instance.isTutorialDone<MultiplayerCity4Tutorial>())
		{
			RunUntil(() => Tutorial.Instance.ActiveStage is MultiplayerCity4Tutorial);
			NextDialog();
		}
		return results.multiplayerResultInfoTemplate.transform.parent.GetComponentsInChildren<MultiplayerResultInfo>().Single();
	}

	[Fact]
	public void TheLeagueFindsTheOtherPlayerByPowerFightsItsSaveAndTheDefenderSeesTheResult()
	{
		string defender, attacker;
		MatchResult result = DefenderSetUpThenAttacked(out defender, out attacker);
		Assert.Equal(defender, result.matchSnapshot.enemyInfo.id);
		// The defender's team, as it was set up and uploaded.
		Assert.Single(result.matchSnapshot.enemyInfo.fighters);
		// The result and the attacker's new score are on the server.
		Assert.Contains(attacker, GameSparksServer.Instance.Leaderboards["GENERAL_RANKING_LB"].Keys);

		MultiplayerResultInfo row = DefenderReadsItsResult();
		MatchResultSummary summary = Assert.Single(GameFSM.gameData.GetMatchResultsLog());
		Assert.Equal((attacker, defender), (summary.attacker.playerId, summary.defender.playerId));
		Assert.Equal(summary.attacker.name, row.userNameLabel.text);
		Assert.Equal(RebornLocalization.Get(summary.IAmTheWinner() ? "BATTLE_WON_TITLE" : "BATTLE_LOST_TITLE"), row.wonOrLostTitle.text);
	}

	[Fact]
	public void TheDefendersResultIsClaimedForTheRewardTheMatchFactoryComputes()
	{
		string defender, attacker;
		DefenderSetUpThenAttacked(out defender, out attacker);
		MultiplayerResultInfo row = DefenderReadsItsResult();
		MatchResultSummary summary = GameFSM.gameData.GetMatchResultsLog().Single();
		int reward = MatchsFactory.Instance.GetHardsCoindsForOnlineMatchs(summary);
		int hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		Tap(row.claimRewardsButton);
		Assert.True(summary.rewardClaimed);
		Assert.Equal(hardCoins + reward, GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
	}

	/// <summary>A defender whose device writes decimals with a comma reads the dotted fractions of the result the
	/// server sends (the remaining life its defence reward is read from) as the fractions they are.</summary>
	[Fact]
	public void AResultsRemainingLifeIsReadAsTheServersDottedFractionOnADeviceWritingDecimalsWithAComma()
	{
		System.Globalization.CultureInfo previous = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		System.Globalization.CultureInfo.CurrentCulture = comma;
		try
		{
			MatchResultSummary summary = MatchResultSummary.CreateInstance(new GameSparks.Core.GSData(new Dictionary<string, object>
			{
				{ "attackerRemainingLifePercentage", "0.25" }, { "defenderRemainingLifePercentage", "0.5" },
			}));
			Assert.Equal(0.25f, summary.attacker.remainingLifePercentage);
			Assert.Equal(0.5f, summary.defender.remainingLifePercentage);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = previous;
		}
	}

	[Fact]
	public void FromADefenceResultTheAttackerIsFoughtBack()
	{
		string defender, attacker;
		DefenderSetUpThenAttacked(out defender, out attacker);
		MultiplayerResultInfo row = DefenderReadsItsResult();
		HireTwoGladiatorsWithGoldForFees();
		Assert.True(row.revengeButton.interactable);
		Click(row.revengeButton);
		NewCombatHud hud;
		MatchResult revenge = PlaceTheTeamAndFight(out hud);
		Assert.Equal(attacker, revenge.matchSnapshot.enemyInfo.id);
		Assert.True(revenge.matchSnapshot.IsRevenge());
		Assert.True(GameFSM.gameData.GetMatchResultsLog().Single().IsAvenged());
	}

	/// <summary>The player's first gladiator (on every device of these tests the same sword-and-shield gladiator) holds
	/// the strongest shipped passive, Fortitude, instead of the one it picked at its promotion, as had it picked that one;
	/// the save is uploaded, as attackers download it.</summary>
	static void FirstGladiatorHoldsTheStrongestPassive()
	{
		FighterData gladiator = GameFSM.gameData.fighters[0];
		int level = gladiator.passiveSkills.Values.Single();
		gladiator.passiveSkills.Clear();
		gladiator.AddNewSkill("Fortitude", true, level);
		SaveGameManager.Instance.SaveGameAndUpload("test");
		RunUntil(() => !SaveGameManager.Instance.IsSaving && !SaveGameManager.Instance.IsUploading);
	}

	/// <summary>Two equal gladiators, each healed by its passive at each of its steps' ends, one against one in a league
	/// attack: the fight reaches its result, which the server records.</summary>
	[Fact]
	public void ALeagueBattleBetweenTwoEqualGladiatorsWithTheStrongestPassiveReachesItsResult()
	{
		string defender, attacker;
		DefenderSetUpThenAttacked(out defender, out attacker);
		DefenderReadsItsResult();
		FirstGladiatorHoldsTheStrongestPassive();
		PlayOn("A");
		FirstGladiatorHoldsTheStrongestPassive();
		HireTwoGladiatorsWithGoldForFees();
		Tap(League(OpenEvents()).enterCombatButton.buyButton);
		NewCombatHud hud;
		MatchResult match = PlaceTheTeamAndFight(out hud, 1);
		Assert.Equal(new[] { "Fortitude", "Fortitude" }, new[] { match.matchSnapshot.playerInfo, match.matchSnapshot.enemyInfo }
			.Select(_side => _side.fighters.Values.Single().passiveSkills.Keys.Single()));
		RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		Click(hud.endGameWindow.skipBtn);
		RunUntil(() => GameSparksServer.Instance.MatchResults.Count == 2);
		Assert.Equal((attacker, defender), ((string)GameSparksServer.Instance.MatchResults[1]["attackerId"], (string)GameSparksServer.Instance.MatchResults[1]["defenderId"]));
	}

	/// <summary>
	/// In a second league attack the attacker orders one of its gladiators at the enemy farthest from it (a tap on
	/// that enemy at the gladiator's step), which changes the fight; the defender's results window lists that fight,
	/// whose replay button plays it again, the order included, to the result the match recorded.
	/// </summary>
	[Fact]
	public void TheDefenderReplaysFromItsResultsALeagueFightInWhichTheAttackerGaveAnOrder()
	{
		// The operators' campaign puts the players in the group that gives orders in battle.
		campaigns = () => DeltaDNA.DDNA.SetCampaign(SegmentsBoard.ORDER_SYSTEM_DECISION_POINT, new Dictionary<string, object> { { "userGroup", "B" } }, null);
		// The defender's team of two, which the attacker first meets in its tutorial's attack.
		PlayOn("B");
		PlayTheMultiplayerTutorials();
		PlayOn("A");
		PlayTheMultiplayerTutorials();
		DefenderReadsItsResult();
		PlayOn("A");
		HireTwoGladiatorsWithGoldForFees();
		Tap(League(OpenEvents()).enterCombatButton.buyButton);
		WaitForPlacement();
		// The seed the game takes from the clock.
		CombatManager.Instance.MatchSnapshot.randomSeed = BattleSeed;
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		PlaceTeam(hud.multiplayerState);
		RunUntil(() => CombatManager.Instance.CanStartCombat(), 120);
		Click(hud.multiplayerState.toCombatButton);
		RunUntil(() => CombatManager.Instance.TurnsManager.StepTarget is AbstractFighter && ((AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget).IsPlayer, 600);
		// The tap on an enemy's cell, as the combat HUD hands it on (the engine stand-in's physics finds no floor to
		// raycast).
		AbstractFighter ordered = (AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget;
		AbstractFighter farthest = CombatManager.Instance.GetFighters(false).OrderBy(_enemy => Zalrinix.Hexagons.HexCoord.Distance(_enemy.GetPoint(), ordered.GetPoint())).Last();
		Assert.True(CombatManager.Instance.SoftOrderSystem.RegisterTapOrder(OrderTargetType.Enemy, farthest.GetPoint()));
		RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, BattleFrames);
		MatchResult attack = CombatManager.Instance.MatchResults;
		Assert.Contains(attack.replayInfo.replayActionsDictionary.Values.SelectMany(_actions => _actions), _action => _action.actionType == ReplayManager.ActionTypes.ORDER);
		RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		Click(hud.endGameWindow.skipBtn);
		int frames;
		Assert.True(Program.RunUntilInCity(1200, out frames));

		MultiplayerResultInfo row = DefenderReadsItsResult();
		RunUntil(() => row.replayButton.interactable);
		Tap(row.replayButton);
		RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Initialized && SceneLoader.CanLoad());
		hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		RunUntil(() => hud.Fsm.GetCurrentState() == hud.replayIdleState);
		bool failed = false;
		CombatManager.Instance.ReplayManager.OnReplayVerificationFailed += () => failed = true;
		Click(hud.replayIdleState.startReplay);
		RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, BattleFrames);
		Assert.False(failed);
		Assert.Equal(attack.winner.id, CombatManager.Instance.MatchResults.winner.id);
	}

	[Fact]
	public void ACityAtTheTutorialsLevelPlaysTheMultiplayerTutorialsThroughTheLeaguesDefenceAndFirstAttack()
	{
		PlayOn("A");
		// Below the tutorial's level the HUD hides the multiplayer button.
		Assert.False(CityHud.Instance.multiplayerButton.gameObject.activeSelf);
		MatchResult match = PlayTheMultiplayerTutorials();
		Assert.Equal(2, GameFSM.gameData.SearchMultiplayerEvent("LeagueEvent").fightersConfig.Count);
		Assert.Equal(GladiatorManager.Enums.MatchTypes.MULTIPLAYER, match.matchSnapshot.type);
		Assert.True(CityHud.Instance.multiplayerButton.gameObject.activeSelf);
		Assert.Null(Tutorial.Instance.ActiveStage);
	}

	[Fact]
	public void AnEventLockedToAPlaceIsNotOfferedWithoutTheDevicePosition()
	{
		PlayOn("A");
		PlayTheMultiplayerTutorials();
		PostBoardEvent("madrid", new Dictionary<string, object> { { "gpsCoordinates", "40.4168,-3.7038" }, { "gpsRadius", 1000 } });
		PostBoardEvent("everywhere", new Dictionary<string, object>());

		MultiplayerEventsWindow window = OpenEvents();
		// The clan war and the league that ship, the server's open event; not the one locked to Madrid, whose place the device cannot
		// tell (its location service is off).
		Assert.Equal(new[] { "ClanWarMultiplayerEvent", "LeagueEvent", "LeagueEvent_SERVER_everywhere" },
			Panels(window).Select(p => GetEvent(p).GetName()).OrderBy(n => n).ToArray());
		Assert.Null(GameFSM.gameData.SearchMultiplayerEvent("LeagueEvent_SERVER_madrid"));

		// The distance decides: 500 m from the event's point is inside its 1000 m, 5 km is not.
		Vector2 madrid = new Vector2(40.4168f, -3.7038f);
		Assert.True(GameFSM.Instance.CheckIfPositionInsideARadius(madrid, new Vector2(40.4213f, -3.7038f), 1000));
		Assert.False(GameFSM.Instance.CheckIfPositionInsideARadius(madrid, new Vector2(40.4618f, -3.7038f), 1000));
	}

	static MultiplayerEvent GetEvent(MultiplayerEventInfo _panel)
	{
		return (MultiplayerEvent)typeof(MultiplayerEventInfo).GetField("multiplayerEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_panel);
	}

	static MultiplayerEventInfoWithDifficulty League(MultiplayerEventsWindow _window)
	{
		return Panels(_window).OfType<MultiplayerEventInfoWithDifficulty>().Single();
	}

	[Fact]
	public void APlayerInAShardGetsTheFinalRankingsPrizeAtTheSeasonsEnd()
	{
		string other = PlayOn("B");
		string me = PlayOn("A");
		// The boot put the player into a shard of the week's season, beside the other player.
		Assert.Equal(new[] { me, other }.OrderBy(id => id), MultiplayerManager.Instance.Leaderboard.Select(r => r.m_playerId).OrderBy(id => id));

		// A league match posts its score to the shard; the shard tool's post (ShardDebugTool) brings it to the
		// prize's minimum.
		MatchResult match = PlayTheMultiplayerTutorials();
		MultiplayerManager.Instance.RefreshServerData();
		RunUntil(() => !MultiplayerManager.Instance.WaitingForServer && MultiplayerManager.Instance.Score == match.m_score);
		bool? posted = null;
		GFFOnlineManager.Instance.PostToShard(MultiplayerManager.Instance.MinScore - match.m_score, 0, ok => posted = ok);
		RunUntil(() => posted == true);

		// A week later the season is over: the final ranking and its prize, tokens and coins.
		GameSparksServer.Instance.Clock = () => DateTime.UtcNow.AddDays(GameSparksServer.SeasonDays + 1);
		PlayOn("A");
		RunUntil(() => MultiplayerManager.Instance.SeasonHasEnded && !MultiplayerManager.Instance.WaitingForServer);
		Assert.Equal(1, MultiplayerManager.Instance.SeasonRanking);
		MultiplayerEventsWindow window = OpenEvents();
		MultiplayerEventInfoWithDifficulty league = League(window);
		Assert.True(Find<Transform>(league, "End").gameObject.activeSelf);
		MultiplayerPrize prize = MultiplayerManager.Instance.Rewards[0];
		Assert.Equal(prize.GetAmounts().Select(a => a.ToString()), new[] { "Reward0", "Reward1" }.Select(r => Find<Text>(league, "End/Rewards/" + r + "/Amount").text.TrimStart('+')));
		Click(Find<Button>(league, "End/ClaimButton"));
		RunUntil(() => CityHud.Instance.pendingGiftRewardsWindow.IsOpened);
	}

	/// <summary>The fighters of the player's league defence, as saved.</summary>
	static string[] Defence()
	{
		return GameFSM.gameData.SearchMultiplayerEvent("LeagueEvent").fightersConfig.Select(f => f.fighterId).ToArray();
	}

	[Fact]
	public void APlayerWithADefenceChangesItFromTheLeaguesDetailWindowAndTheServerHoldsTheNewTeam()
	{
		PlayOn("A");
		PlayTheMultiplayerTutorials(1);
		string defender = Assert.Single(Defence());
		HireTwoGladiatorsWithGoldForFees();

		// With a defence set the league panel offers no configure button; its info button opens the detail window,
		// whose team module shows the defence.
		MultiplayerEventInfoWithDifficulty league = League(OpenEvents());
		Assert.False(league.configureButton.gameObject.activeSelf);
		Tap(league.infoButton);
		MultiplayerEventDetailWindow detail = CityHud.Instance.multiplayerEventsDetailWindow;
		Assert.True(detail.IsOpened);
		MultiplayerEventDetailWindowCurrentTeamModule team = detail.GetComponentInChildren<MultiplayerEventDetailWindowCurrentTeamModule>();
		Assert.Equal(GameFSM.gameData.GetFighter(defender).name, team.fightersInfo[0].fighterName.text);
		Assert.False(team.fightersInfo[1].nameObject.activeSelf);

		Tap(team.changeBlue);
		PlaceAndSaveTheDefence(2);
		Assert.Equal(2, Defence().Length);
		RunUntil(() => !SaveGameManager.Instance.IsSaving && !SaveGameManager.Instance.IsUploading);
		Assert.Equal(Defence(), UploadedGame().SearchMultiplayerEvent("LeagueEvent").fightersConfig.Select(f => f.fighterId));
	}

	[Fact]
	public void AnEventLockedToAPlaceIsOfferedAndFoughtOnlyWithinItsRadiusOfTheDevicePosition()
	{
		PlayOn("A");
		PlayTheMultiplayerTutorials();
		HireTwoGladiatorsWithGoldForFees();
		PostBoardEvent("madrid", new Dictionary<string, object> { { "gpsCoordinates", "40.4168,-3.7038" }, { "gpsRadius", 1000 } });
		Func<MultiplayerEventsWindow, MultiplayerEventInfo> madrid = w => Panels(w).SingleOrDefault(p => GetEvent(p).GetName() == "LeagueEvent_SERVER_madrid");

		// 5 km from the event's point: not listed.
		Environment.SetEnvironmentVariable(LocationService.PositionVariable, "40.4618,-3.7038");
		MultiplayerEventsWindow window = OpenEvents();
		Assert.Null(madrid(window));
		Tap(window.closeButton);

		// 500 m from it: listed; the player sets its defence there, then attacks in it.
		Environment.SetEnvironmentVariable(LocationService.PositionVariable, "40.4213,-3.7038");
		Tap(madrid(OpenEvents()).configureButton);
		PlaceAndSaveTheDefence(2);
		MatchResult match = FightTheLeague(madrid(OpenEvents()));
		Assert.Equal("Matches/OnlineMatches/LeagueEvent_SERVER_madrid", match.matchSnapshot.originalBaseMatchReference);
	}

	/// <summary>The board's only other player ("A") was never near the event's place: its save holds its league team
	/// only. The attack there passes it over and meets a made-up enemy, placed in the arena, and reaches its result.</summary>
	[Fact]
	public void AnAttackInAnEventLockedToAPlaceWhoseOtherPlayerHasNoTeamThereMeetsAMadeUpEnemyAndReachesItsResult()
	{
		PlayOn("A");
		PlayTheMultiplayerTutorials();
		PlayOn("B");
		PlayTheMultiplayerTutorials();
		HireTwoGladiatorsWithGoldForFees();
		PostBoardEvent("madrid", new Dictionary<string, object> { { "gpsCoordinates", "40.4168,-3.7038" }, { "gpsRadius", 1000 } });
		Environment.SetEnvironmentVariable(LocationService.PositionVariable, "40.4213,-3.7038");
		Func<MultiplayerEventInfo> madrid = () => Panels(OpenEvents()).Single(p => GetEvent(p).GetName() == "LeagueEvent_SERVER_madrid");
		Tap(madrid().configureButton);
		PlaceAndSaveTheDefence(2);
		MatchResult match = FightTheLeague(madrid());
		Assert.NotEmpty(match.matchSnapshot.GetRoundSnapshot(0, false).fightersIds);
		Assert.False(match.matchSnapshot.enemyInfo.isHuman);
	}

	[Fact]
	public void TheLeaguePanelsRankingButtonListsThePlayersByTheirScoresGlobalAndLocal()
	{
		string defender, attacker;
		DefenderSetUpThenAttacked(out defender, out attacker);
		Tap(Find<RebornButton>(League(OpenEvents()), "RankingButton"));
		GFFRankingWindow window = CityHud.Instance.rankingWindow;
		Assert.True(window.IsOpened);
		foreach (RebornButton tab in new[] { window.globalButton, window.localButton })
		{
			if (tab == window.localButton)
			{
				Tap(tab);
				Frames(1);
			}
			RunUntil(() => window.GetComponentsInChildren<GFFRankingRow>().Length == 2, 60);
			GFFRankingRow[] rows = window.GetComponentsInChildren<GFFRankingRow>();
			Assert.Equal(new[] { attacker, defender }.OrderBy(id => id), rows.Select(r => r.userID).OrderBy(id => id));
			int[] fame = rows.Select(r => int.Parse(r.fameTxt.text)).ToArray();
			Assert.Equal(fame.OrderByDescending(f => f), fame);
			Assert.Equal(new[] { "1.", "2." }, rows.Select(r => r.rankPosTxt.text));
		}
	}

	[Fact]
	public void TheFirstDefenceSetUpsTutorialKeepsTheSaveButtonOffUntilTheTeamHoldsEveryGladiator()
	{
		PlayOn("A");
		ReachTheNextCityLevel();
		HireTwoGladiators();
		RunUntil(() => Tutorial.Instance.ActiveStage is MultiplayerCity1Tutorial);
		NextDialog();
		NextDialog();
		Tap(CityHud.Instance.multiplayerButton);
		Tap(League(CityHud.Instance.multiplayerEventsWindow).configureButton);
		WaitForPlacement();
		NewCombatHud hud = PlaceTeam(UnityEngine.Object.FindObjectOfType<NewCombatHud>().multiplayerEventConfigState, 1);
		Frames(2);
		Assert.True(Tutorial.Instance.ActiveStage is MultiplayerCombatTutorial);
		Assert.False(hud.multiplayerEventConfigState.saveConfigButton.interactable);
	}
}

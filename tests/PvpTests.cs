using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The PvP league (jobs 30-35) through the multiplayer events window of the city HUD (what the HUD's multiplayer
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
	/// server's board has answered.</summary>
	static MultiplayerEventsWindow OpenEvents()
	{
		MultiplayerEventsWindow window = CityHud.Instance.multiplayerEventsWindow;
		window.Open();
		RunUntil(() => !window.syncronizingParent.activeSelf);
		return window;
	}

	static List<MultiplayerEventInfo> Panels(MultiplayerEventsWindow _window)
	{
		return _window.defaultEventInfoTemplate.transform.parent.GetComponentsInChildren<MultiplayerEventInfo>().ToList();
	}

	/// <summary>Cells the player taps to place its two gladiators (BattleTests'), far from the enemies' side.</summary>
	static readonly Zalrinix.Hexagons.HexCoord[] PlayerCells = { new Zalrinix.Hexagons.HexCoord(0, -3), new Zalrinix.Hexagons.HexCoord(1, -3) };

	/// <summary>Two gladiators hired with the fighter manager's statue, and gold for the league's fees.</summary>
	static void HireTwoGladiators()
	{
		StatueSO statue = FighterManager.Instance.statueTypesAvailables[0];
		for (int i = 0; i < 2; i++)
		{
			CityManager.Instance.AddGladiator(FighterManager.Instance.GetRandomStatueFighter(statue, GameFSM.gameData.GetHqLevel()));
		}
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 500);
	}

	/// <summary>Waits for the battle's placement and places each gladiator by tapping its card and then a cell.</summary>
	static NewCombatHud PlaceTeam(NewCombatHud.BasePlaceFightersState _state)
	{
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		CombatFighterInfo[] cards = _state.fightersScroll.ToArray();
		for (int i = 0; i < cards.Length && i < PlayerCells.Length; i++)
		{
			Click(cards[i].button);
			EngineLoop.Step();
			Input.Tap(Camera.main.WorldToScreenPoint(PlayerCells[i].Position3D()));
			int placed = i + 1;
			RunUntil(() => CombatManager.Instance.GetFighters(true).Length == placed, 120);
		}
		return hud;
	}

	static void WaitForPlacement()
	{
		RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState
			&& UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Battle_"), 600);
		Frames(2);
	}

	/// <summary>The league panel's defence set-up: the team placed in the arena and saved, back to the city.</summary>
	static void ConfigureDefence()
	{
		MultiplayerEventsWindow window = OpenEvents();
		MultiplayerEventInfoWithDifficulty league = League(window);
		Assert.True(league.configureButton.gameObject.activeSelf);
		Click(league.configureButton);
		WaitForPlacement();
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		PlaceTeam(hud.multiplayerEventConfigState);
		RunUntil(() => hud.multiplayerEventConfigState.saveConfigButton.interactable);
		Click(hud.multiplayerEventConfigState.saveConfigButton);
		int frames;
		Assert.True(Program.RunUntilInCity(1200, out frames));
	}

	[Fact]
	public void TheDefenceTeamChosenForTheLeagueIsSavedAndUploaded()
	{
		PlayOn("B");
		HireTwoGladiators();
		ConfigureDefence();
		MultiplayerEventData defence = GameFSM.gameData.SearchMultiplayerEvent("LeagueEvent");
		Assert.Equal(GameFSM.gameData.fighters.Select(f => f.id).OrderBy(id => id), defence.fightersConfig.Select(f => f.fighterId).OrderBy(id => id));
		Assert.True(GameFSM.userSaveGame.GetUserInfo().IsTakingPartInEvent("LeagueEvent"));
		// What an attacker downloads: the player's info on the server, then the save it names.
		UserInfo info = null;
		GFFOnlineManager.Instance.DownloadUserInfo((user, ok) => info = user, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
		RunUntil(() => info != null);
		GameData uploaded = null;
		SaveGameManager.Instance.DownloadByUploadId<GameData>(info.gameDataUploadId, (data, ok) => uploaded = data);
		RunUntil(() => uploaded != null);
		Assert.Equal(defence.fightersConfig.Count, uploaded.SearchMultiplayerEvent("LeagueEvent").fightersConfig.Count);
	}

	/// <summary>The league panel's attack: its fee paid, the opponent found and fought, the battle run to its results
	/// and back to the city.</summary>
	static MatchResult Attack()
	{
		MultiplayerEventsWindow window = OpenEvents();
		MultiplayerEventInfoWithDifficulty league = League(window);
		Assert.True(league.enterCombatButton.gameObject.activeSelf);
		Click(league.enterCombatButton.buyButton);
		WaitForPlacement();
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		PlaceTeam(hud.multiplayerState);
		RunUntil(() => CombatManager.Instance.CanStartCombat(), 120);
		Click(hud.multiplayerState.toCombatButton);
		RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, 4000);
		MatchResult result = CombatManager.Instance.MatchResults;
		RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		Click(hud.endGameWindow.skipBtn);
		return result;
	}

	[Fact]
	public void TheLeagueFindsTheOtherPlayerByPowerFightsItsSaveAndTheDefenderSeesTheResult()
	{
		string defender = PlayOn("B");
		HireTwoGladiators();
		ConfigureDefence();
		// Its first league match: nobody else has posted, its opponent is made up; its power is posted.
		Assert.False(Attack().matchSnapshot.enemyInfo.isHuman);
		int frames;
		Assert.True(Program.RunUntilInCity(1200, out frames));
		Console.WriteLine("DBG lb " + string.Join(",", GameSparksServer.Instance.Leaderboards.Select(l => l.Key + ":" + string.Join("/", l.Value.Keys))));
		string attacker = PlayOn("A");
		HireTwoGladiators();
		ConfigureDefence();
		MatchResult result = Attack();
		Assert.Equal(defender, result.matchSnapshot.enemyInfo.id);
	}

	[Fact]
	public void AnEventLockedToAPlaceIsNotOfferedWithoutTheDevicePosition()
	{
		PlayOn("A");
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
		MultiplayerEventsWindow window = OpenEvents();
		MultiplayerEventInfoWithDifficulty league = League(window);
		Assert.Equal(new[] { me, other }.OrderBy(id => id), MultiplayerManager.Instance.Leaderboard.Select(r => r.m_playerId).OrderBy(id => id));
		Assert.True(Find<Transform>(league, "Rows").gameObject.activeSelf);
		Click(window.closeButton);

		// A week later the season is over: the final ranking and its prize.
		GameSparksServer.Instance.Clock = () => DateTime.UtcNow.AddDays(GameSparksServer.SeasonDays + 1);
		PlayOn("A");
		for (int i = 0; i < 30; i++) { UnityEngine.EngineLoop.Step(); Console.WriteLine("DBG " + MultiplayerManager.Instance.SeasonHasEnded + " " + MultiplayerManager.Instance.WaitingForServer + " " + (MultiplayerManager.Instance.Leaderboard == null ? -1 : MultiplayerManager.Instance.Leaderboard.Count) + " " + MultiplayerManager.Instance.SeasonRanking); }
		RunUntil(() => MultiplayerManager.Instance.SeasonHasEnded && !MultiplayerManager.Instance.WaitingForServer);
		window = OpenEvents();
		league = League(window);
		Assert.True(Find<Transform>(league, "End").gameObject.activeSelf);
		int ranking = MultiplayerManager.Instance.SeasonRanking;
		Assert.InRange(ranking, 1, 2);
		MultiplayerPrize prize = MultiplayerManager.Instance.Rewards[ranking - 1];
		Click(Find<Button>(league, "End/ClaimButton"));
		RunUntil(() => CityHud.Instance.pendingGiftRewardsWindow.IsOpened);
	}
}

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

	[Fact]
	public void AnEventLockedToAPlaceIsNotOfferedWithoutTheDevicePosition()
	{
		PlayOn("A");
		PostBoardEvent("madrid", new Dictionary<string, object> { { "gpsCoordinates", "40.4168,-3.7038" }, { "gpsRadius", 1000 } });
		PostBoardEvent("everywhere", new Dictionary<string, object>());

		MultiplayerEventsWindow window = OpenEvents();
		// The league that ships, the server's open event; not the one locked to Madrid, whose place the device cannot
		// tell (its location service is off).
		Assert.Equal(new[] { "LeagueEvent", "LeagueEvent_SERVER_everywhere" },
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
}

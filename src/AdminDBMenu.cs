/*
 * A developer panel that wires its buttons in Awake to online account, matchmaking and combat
 * actions. Awake sets the static AdminDBMenuEnabled flag, fills the dropdown with the names of
 * every loaded multiplayer event, and subscribes to GameFSM.SceneInitialized, which OnDestroy
 * removes again. UpdateEventInfo shows the season level, leaderboard and optional trap preset of
 * the event returned by GetCurrentEvent. It also enables the matchmaking button only when that
 * event's data exists and is not outdated. Matchmaking clears the earlier result rows and clones a
 * hidden template row for each player the leaderboard query returns.
 */
using Firebase;
using Firebase.Messaging;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using ElmeNex;
using UnityEngine;
using UnityEngine.UI;

public class AdminDBMenu : MonoBehaviour
{
    public Button fillDB;
    public Button closeButton;

    public Button retrieveMatchResults;
    public Button logoutButton;
    public Button disconnectFromFacebook;
	public Button unlinkAccount;

    public Dropdown multiplayerEventDropdown;
    public Button matchmakingButton;
    public Button matchmakingAndPlayButton;

    /// <summary>
    /// Kept inactive as a template; its parent holds the cloned rows, and Matchmaking destroys
    /// every sibling but this one.
    /// </summary>
    public PlayerMatchmakingDeveloperRow playerMatchmakingDeveloperRowTemplate;

    public MultiplayerEventDataDeveloperInfo multiplayerEventDataInfo;

    public Text selectedEventInfo;
    public InputField playerIdInputField;

    public Button loginAsCustomUserNameButton;
    public InputField userNameInputField;

    public InputField attackToPlayerId;
    public Button attackToPlayerButton;

    /// <summary>
    /// Filled in Awake from MultiplayerEvent.LoadAllEvents; when that returns null, the dropdown
    /// keeps its existing options and gets no listener.
    /// </summary>
    MultiplayerEvent[] multiplayerEvents;

    #region Fill
    public int fillDbUsersCount = 500;

    #endregion Fill

    public static bool AdminDBMenuEnabled { get; private set; }

    void Awake()
    {
        fillDB.onClick.AddListener(() =>
        {
        });

        AdminDBMenuEnabled = true;

        multiplayerEvents = MultiplayerEvent.LoadAllEvents();

        if (multiplayerEvents != null)
        {
            // The option order follows the array order, so dropdown index i names
            // multiplayerEvents[i].
            string[] multiplayerEventNames = Array.ConvertAll(multiplayerEvents, input => input.name);

            multiplayerEventDropdown.ClearOptions();
            multiplayerEventDropdown.AddOptions(new List<string>(multiplayerEventNames));

            multiplayerEventDropdown.onValueChanged.AddListener(delegate { UpdateEventInfo(); });
        }

        matchmakingButton.onClick.AddListener(() => { Matchmaking(); });
        matchmakingAndPlayButton.onClick.AddListener(() => { MatchmakingAndPLay(); });

        // Called once in Awake, even when no events were loaded, so the info text and matchmaking
        // button state are set before the first dropdown change.
        UpdateEventInfo();

        closeButton.onClick.AddListener(() => { Close(); });
        retrieveMatchResults.onClick.AddListener(() => { RetrieveMatchResults(); });
        logoutButton.onClick.AddListener(() => { Logout(); });
        disconnectFromFacebook.onClick.AddListener(() => { DisconnectFromFacebook(); });
		
		// Paired with the unsubscribe in OnDestroy, so the static event does not keep calling a
		// destroyed menu.
		GameFSM.SceneInitialized += OnSceneInitialized;

        attackToPlayerButton.onClick.AddListener(
            () => {
                // An empty id does nothing. Otherwise the player's file ids are looked up
                // asynchronously, and combat starts only when a non-empty game data id comes back.
                // That combat uses difficulty NONE and passes the target player id and data id.
                if (!string.IsNullOrEmpty(attackToPlayerId.text))
                {
                    DeveloperMenu.instance.ConfigureGameFSMBeforeExitting();

                    string playerId = attackToPlayerId.text;

                    GFFOnlineManager.Instance.GetPlayerFilesId(playerId, (string _gameDataId, string _taskManagerId) =>
                    {
                        if (!string.IsNullOrEmpty(_gameDataId))
                        {
                            GameFSM.Instance.GoToMultiplayerCombat(GetCurrentEvent(), MatchDifficulties.NONE, playerId, _gameDataId, true);
                        }
                    });
                }
            });

		if (unlinkAccount != null)
		{
			// Interactable state is read once in Awake from LinkedAccount and is not refreshed
			// later.
			unlinkAccount.interactable = GFFOnlineManager.Instance.LinkedAccount;
			unlinkAccount.onClick.AddListener(() =>
			{
				GFFOnlineManager.Instance.UnlinkAccount();
				// After unlinking, the game restarts through GameFSM with a null argument.
				GameFSM.Instance.RestartGame(null);
			});
		}
    }

	private void OnDestroy()
	{
		GameFSM.SceneInitialized -= OnSceneInitialized;
	}

	void OnSceneInitialized(UserInfo _userInfo)
    {
        // Shows the id of the user that the scene was initialized with, taken as GetUserId(false).
        playerIdInputField.text = _userInfo.GetUserId(false);
		playerIdInputField.textComponent.ArabicFix ();
    }
    public void Open()
    {
        gameObject.SetActive(true);

        // Refreshes the id from the saved user info each time the panel opens, not only on scene
        // initialization.
        playerIdInputField.text = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		playerIdInputField.textComponent.ArabicFix ();
    }

    void Close()
    {
        // Only the dropdown and the two matchmaking buttons lose their listeners here; the other
        // buttons keep the ones added in Awake.
        multiplayerEventDropdown.onValueChanged.RemoveAllListeners();
        matchmakingButton.onClick.RemoveAllListeners();
        matchmakingAndPlayButton.onClick.RemoveAllListeners();

        gameObject.SetActive(false);
    }

    void UpdateEventInfo()
    {
        MultiplayerEvent multiplayerEvent = GetCurrentEvent();

        // The season is chosen for the saved user at the current UTC time.
        MultiplayerEvent.SeasonConfig seasonConfig = multiplayerEvent.GetCurrentSeasonConfig(GameFSM.userSaveGame.GetUserInfo(), DateTime.UtcNow);

        string info = null;

        // The trap preset is optional; when set, a Traps field is appended. An example line is
        // "Name Leaderboard ID: L Season Level: S Traps: T".
        if (seasonConfig.trapPreset != null)
        {
            info = string.Format("{0} Leaderboard ID: {1} Season Level: {2} Traps: {3}", multiplayerEvent.GetName(), multiplayerEvent.matchmakingLeaderboard.leaderboardName,
                seasonConfig.levelName, seasonConfig.trapPreset.name);
        }

        else
        {
            info = string.Format("{0} Leaderboard ID: {1} Season Level: {2}", multiplayerEvent.GetName(), multiplayerEvent.matchmakingLeaderboard.leaderboardName,
                seasonConfig.levelName);
        }

        selectedEventInfo.text = info;
		selectedEventInfo.ArabicFix ();

        // The lookup is by event name and may return null; the info widget is initialized with it
        // either way.
        MultiplayerEventData multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(multiplayerEvent.GetName());
        multiplayerEventDataInfo.Initialize(multiplayerEventData, multiplayerEvent);

        // Matchmaking needs both stored event data and IsOutdated returning false for the current
        // user; any other case disables the button.
        if (multiplayerEventData != null && !multiplayerEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), multiplayerEvent))
        {
            matchmakingButton.interactable = true;
        }

        else
        {
            matchmakingButton.interactable = false;
        }
    }

    void Matchmaking()
    {
        MultiplayerEvent multiplayerEvent = GetCurrentEvent();

        //Destroy all created player rows
        for (int i = 0; i < playerMatchmakingDeveloperRowTemplate.transform.parent.childCount; i++)
        {
            Transform prefabTransform = playerMatchmakingDeveloperRowTemplate.transform.parent.GetChild(i);

            if (prefabTransform != playerMatchmakingDeveloperRowTemplate.transform)
            {
                Destroy(prefabTransform.gameObject);
            }
        }

		// The query uses the event's matchmaking leaderboard name plus the saved user's power and
		// fame, both read with false.
		GFFOnlineManager.Instance.MatchmakingRetrievePlayerByDifficulty(multiplayerEvent.matchmakingLeaderboard.leaderboardName,
                                                                        GameFSM.userSaveGame.GetUserInfo().GetPlayerPower(false),
                                                                        GameFSM.userSaveGame.GetUserInfo().GetFame(false),
                                                                        20,
                                                                        false,
                                                                        false,
                                                                        (List<LeaderboardPlayerInfo> _leaderboardPlayerInfo) =>
            {
                // Activated only while cloning so the clones copy an active state; it is hidden
                // again after the loop.
                playerMatchmakingDeveloperRowTemplate.gameObject.SetActive(true);

                foreach (LeaderboardPlayerInfo leaderboardPlayerInfo in _leaderboardPlayerInfo)
                {
                    PlayerMatchmakingDeveloperRow playerMatchmakingDeveloperRow = Instantiate(playerMatchmakingDeveloperRowTemplate);

                    playerMatchmakingDeveloperRow.Initialize(leaderboardPlayerInfo, multiplayerEvent);

                    // Passing false keeps each clone's local layout values instead of its world
                    // position.
                    playerMatchmakingDeveloperRow.transform.SetParent(playerMatchmakingDeveloperRowTemplate.transform.parent, false);
                }

                playerMatchmakingDeveloperRowTemplate.gameObject.SetActive(false);
            });
    }

    void RetrieveMatchResults()
    {
        GFFOnlineManager.Instance.RetrieveMatchResults(false, (LogEventResponse response, List<MatchResultSummary> matchResultList) =>
        {
            foreach (MatchResultSummary result in matchResultList)
            {
            }
        });
    }

    void Logout()
    {
    }

    void DisconnectFromFacebook()
    {
        GFFOnlineManager.Instance.Logout();
    }

    void MatchmakingAndPLay()
    {
        // Unlike the attack button, this starts combat with NORMAL difficulty and null opponent
        // ids.
        DeveloperMenu.instance.ConfigureGameFSMBeforeExitting();

        GameFSM.Instance.GoToMultiplayerCombat(GetCurrentEvent(), MatchDifficulties.NORMAL, null, null, true);
    }

    MultiplayerEvent GetCurrentEvent()
    {
        // Always loads the event by the fixed name "LeagueEvent", so every caller in this class
        // works on that one event.
        return MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
    }
}

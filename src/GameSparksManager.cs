/*
 * Wraps GameSparks calls for the game: most public request methods first check onlineActivated and
 * GS.Available, send a request when both hold and pass the response to the caller's callback
 * later, and otherwise call the callback at once with a failure. The failure is a prebuilt error
 * response from Awake, or false or null. Init finds and starts the GameSparksUnity component,
 * hooks the GS authentication and availability events and attaches the script-message listeners.
 * OnDisable and OnDestroy remove those hooks. Awake must run before any request so the error
 * responses exist.
 */
using UnityEngine;
using GameSparks.Api.Messages;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using System.Globalization;
using GameSparks.Api.Responses;
using DG.Tweening;
using System.Collections.Generic;
using GeneraUtils;

public partial class GameSparksManager : MonoBehaviour
{
    /// <summary>
    /// Milliseconds in a day: 24 × 60 × 60 × 1000 = 86,400,000.
    /// </summary>
    public const Double MS_PER_DAY = 86400000.0;
    /// <summary>
    /// A cooldown length in days, so one day equals MS_PER_DAY milliseconds.
    /// </summary>
    public const float JOIN_REQUEST_COOLDOWN_DAYS = 1;

    /// <summary>
    /// Set by Init from the scene. It stays null if no GameSparksUnity exists, and Disconnect only
    /// touches it when it is set.
    /// </summary>
    public GameSparksUnity gameSparksUnity;

    /// <summary>
    /// Static response built from an empty GSData, so it holds no "error" entry.
    /// </summary>
    public static GameSparks.Api.Responses.LogEventResponse logEventOkResponse;

    /// <summary>
    /// Canned failures handed to callbacks when online is off or GS is unavailable. Awake builds
    /// most of them, and each one is a single shared instance.
    /// </summary>
    public ServerTimedAuthenticationResponse authenticateErrorResponse;
    public RegistrationResponse registrationErrorResponse;
    public UploadCompleteMessage uploadCompleteErrorMessage;
    public GetUploadedResponse getUploadErrorResponse;
    public LogEventResponse logEventErrorResponse;
    public GetPropertyResponse getPropertyErrorResponse;
    public PushRegistrationResponse pushRegistrationErrorResponse;
    public DismissMessageResponse dismissMessageErrorResponse;

    private Action<ClanMessage> clanChatCallback;
    private Action unseenChatCallback;
    private Action<OrbDonation> recievedOrbsCallback;
    private Action<OnlineMessage> onlineMessageCallback;
    private Action<int, int, float, float> arenaStateChangeCallback;
    private Action clanWarConfigChangeCallback;
    private Action<ClanWarDetails.WarOrder> clanWarOrderCallback;

    //toggle to force no online
    public bool onlineActivated = true;

    public void Awake()
    {
        // Builds the nested shape {"error": {"message": ...}} so that code reading the "error"
        // object of a response treats these canned responses as failures. The same errorData
        // object is passed to every error response below.
        GSData errorData = new GSData(new Dictionary<string, object>() {
            {"error", new GSData(new Dictionary<string, object>() {
                {"message", "Online is not activated or GS is not available"}
            })}});

        registrationErrorResponse = new RegistrationResponse(errorData);
        uploadCompleteErrorMessage = new UploadCompleteMessage(errorData);

        getUploadErrorResponse = new GetUploadedResponse(errorData);

        logEventErrorResponse = new LogEventResponse(errorData);

        logEventOkResponse = new LogEventResponse(new GSData());

        pushRegistrationErrorResponse = new PushRegistrationResponse(errorData);

        authenticateErrorResponse = new ServerTimedAuthenticationResponse(errorData);
        dismissMessageErrorResponse = new DismissMessageResponse(errorData);
    }

    public void Init()
    {
        // If no GameSparksUnity is found, Init returns before subscribing to any GS event or
        // message listener, so no server pushes are routed through this object.
        gameSparksUnity = UnityEngine.Object.FindObjectOfType<GameSparksUnity>();


        if (gameSparksUnity != null)
        {
            gameSparksUnity.Init();
        }
        else
        {
            return;
        }

        // OnDisable removes these two subscriptions. They forward to the static OnAuthenticated
        // and OnAvailable events.
        GS.GameSparksAuthenticated += OnGameSparksAuthenticated;
        GS.GameSparksAvailable += OnGameSparksAvailable;


        // Rebuilds the authentication error with the same error and message shape that Awake uses.
        authenticateErrorResponse = new ServerTimedAuthenticationResponse(new GSData(new Dictionary<string, object> { { "error", new GSData(new Dictionary<string, object> { { "message", "Online is not activated or GS is not available" } }) } }));


        // Listeners are assigned with "=", so any handler already on these message types is
        // replaced. OnDestroy later removes them with "-=".
        TeamChatMessage.Listener = TeamChatListener;

        ScriptMessage_CHAT_DELETED.Listener = ChatDeletedListener;

        // Banned, online push, online no-push and match-finished messages all go to the same
        // handler.
        ScriptMessage_BANNED_MESSAGE.Listener = RecievedOnlineMessage;
        ScriptMessage_ONLINE_MESSAGE_PUSH.Listener = RecievedOnlineMessage;
        ScriptMessage_ONLINE_MESSAGE_NO_PUSH.Listener = RecievedOnlineMessage;
        ScriptMessage_MATCH_FINISHED.Listener = RecievedOnlineMessage;

        ScriptMessage_CLAN_WAR_EVENT.Listener = RecievedClanWarEvent;
    }

    void OnDisable()
    {
        GS.GameSparksAuthenticated -= OnGameSparksAuthenticated;
        GS.GameSparksAvailable -= OnGameSparksAvailable;
    }

    private void OnDestroy()
    {
        // These events are static, so clearing them drops subscribers from every object, not only
        // from this instance.
        OnAuthenticated = null;
        OnAvailable = null;
        OnLoggedOut = null;

        TeamChatMessage.Listener -= TeamChatListener;
        ScriptMessage_CHAT_DELETED.Listener -= ChatDeletedListener;
        ScriptMessage_BANNED_MESSAGE.Listener -= RecievedOnlineMessage;
        ScriptMessage_ONLINE_MESSAGE_PUSH.Listener -= RecievedOnlineMessage;
        ScriptMessage_ONLINE_MESSAGE_NO_PUSH.Listener -= RecievedOnlineMessage;
        ScriptMessage_MATCH_FINISHED.Listener -= RecievedOnlineMessage;

        ScriptMessage_CLAN_WAR_EVENT.Listener -= RecievedClanWarEvent;
    }

    public bool IsAvailable
    {
        // Reads the library's live state directly, so the value can change between a check and the
        // following send.
        get { return GS.Available; }
    }

    public bool IsLogged
    {
        get { return GS.Authenticated; }
    }

    public void Register(string uniqueUserId, string displayName, string password, GSRequestData gsData, Action<RegistrationResponse> _OnRegistrationResponse)
    {
        // When offline, the shared registrationErrorResponse is delivered synchronously, before
        // Register returns. Online responses arrive later through the Send callback.
        if (onlineActivated && GS.Available)
        {
            new RegistrationRequest()
                .SetUserName(uniqueUserId)
                .SetDisplayName(displayName)
                .SetPassword(password)
                .SetScriptData(gsData)
                .Send((response) =>
                {
                    if (_OnRegistrationResponse != null)
                    {
                        _OnRegistrationResponse.Invoke(response);
                    }
                });
        }
        else
        {
            if (_OnRegistrationResponse != null)
            {
                _OnRegistrationResponse.Invoke(registrationErrorResponse);
            }
        }
    }


    public void AuthenticateWithUsernamePassword(string username, string password, Action<ServerTimedAuthenticationResponse> _OnAuthenticationResponse)
    {
        if (onlineActivated && GS.Available)
        {
            // Attaches the device id, name and platform as script data on every username and
            // password login, then delegates to the overload below.
            Dictionary<string, object> scriptDataDictionary = new Dictionary<string, object>
            {
                { "deviceId", GameFSM.Instance.DeviceUniqueIdentifier },
                { "deviceName", SystemInfo.deviceName },
                { "devicePlatform", Application.platform }
            };
            AuthenticateWithUsernamePassword(username, password, scriptDataDictionary, _OnAuthenticationResponse);
        }
        else
        {
            if (_OnAuthenticationResponse != null)
            {
                _OnAuthenticationResponse.Invoke(authenticateErrorResponse);
            }
        }
    }

    protected void AuthenticateWithUsernamePassword(string username, string password, Dictionary<string, object> scriptDataDictionary, Action<ServerTimedAuthenticationResponse> _OnAuthenticationResponse)
    {
        // The overload checks availability again because subclasses can call it directly with
        // their own script data.
        if (onlineActivated && GS.Available)
        {
            GSData data = new GSData(scriptDataDictionary);
            GSRequestData gsData = new GSRequestData(data);

            new AuthenticationRequest()
                .SetUserName(username)
                .SetScriptData(gsData)
                .SetPassword(password)
                .Send((response) =>
                {
                    // Rewraps the library's response data as a ServerTimedAuthenticationResponse,
                    // so all login paths, Facebook included, give callers the same response type.
                    ServerTimedAuthenticationResponse oServerTimedAuthenticationResponse = new ServerTimedAuthenticationResponse(response.BaseData);


                    if (_OnAuthenticationResponse != null)
                    {
                        _OnAuthenticationResponse(oServerTimedAuthenticationResponse);
                    }
                });
        }
        else
        {
            _OnAuthenticationResponse(authenticateErrorResponse);
        }
    }

    public void GameSparksFacebookLogin(Action<ServerTimedAuthenticationResponse> _OnCompleted)
    {
        bool facebookLogged = false;
        bool facebookToken = false;

        facebookLogged = Facebook.Unity.FB.IsLoggedIn;
        facebookToken = (Facebook.Unity.AccessToken.CurrentAccessToken != null);

        // Both a Facebook login and a non-null current access token are required. If either is
        // missing, the caller gets authenticateErrorResponse without any request being sent.
        if (facebookLogged && facebookToken != false)
        {
            if (onlineActivated && GS.Available)
            {
                Dictionary<string, object> scriptDataDictionary = new Dictionary<string, object>();
                scriptDataDictionary["deviceId"] = GameFSM.Instance.DeviceUniqueIdentifier;
                scriptDataDictionary["deviceName"] = SystemInfo.deviceName;
                scriptDataDictionary["devicePlatform"] = Application.platform;
                //send the access token in fb (to the gamesparks server
                string accessToken = null;
                // The token string is read here, after the null check above on CurrentAccessToken.
                accessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;

                // Carries the same device script data as the username and password login.
                GSRequestData gsData = new GSRequestData(scriptDataDictionary);

                new FacebookConnectRequest()
                    .SetSwitchIfPossible(true)
                    .SetScriptData(gsData)
                    .SetDoNotLinkToCurrentPlayer(false)
                    .SetAccessToken(accessToken)
                    .Send((response) =>
                    {
                        ServerTimedAuthenticationResponse oServerTimedAuthenticationResponse = new ServerTimedAuthenticationResponse(response.BaseData);

                        if (_OnCompleted != null)
                        {
                            _OnCompleted.Invoke(oServerTimedAuthenticationResponse);
                        }
                    });
            }
            else
            {
                if (_OnCompleted != null)
                {
                    _OnCompleted.Invoke(authenticateErrorResponse);
                }
            }
        }
        else
        {
            if (_OnCompleted != null)
            {
                _OnCompleted.Invoke(authenticateErrorResponse);
            }

        }
    }

    public void GameSparksFacebookDisconnect(Action<SocialDisconnectResponse> _OnCompleted)
    {
        // Sends without checking onlineActivated or GS.Available, so the callback only runs when a
        // response comes back from the library.
        new SocialDisconnectRequest()
            .SetSystemId("FB")
            .Send((_socialDisconnectResponse) =>
            {
                if (_OnCompleted != null)
                {
                    _OnCompleted(_socialDisconnectResponse);
                }
            });
    }


    public void Disconnect()
    {
        if (gameSparksUnity != null)
        {
            // Clears the component's flag before GS.Disconnect so that a later Init call runs
            // gameSparksUnity.Init again on the same component.
            gameSparksUnity.alreadtInitialized = false;
        }
        GS.Disconnect();
    }

    public void Logout()
    {
        // Logout calls GS.Reset and does not raise OnLoggedOut here.
        GS.Reset();
    }

    public void InitializePushNotifications(string token, Action<PushRegistrationResponse> _onComplete)
    {
        // A null token counts like being offline: no request is sent and
        // pushRegistrationErrorResponse is returned at once.
        if (onlineActivated && GS.Available && token != null)
        {
            new PushRegistrationRequest()
                .SetPushId(token)
                .SetDeviceOS("FCM")
                .Send((_response) =>
                {
                    if (_onComplete != null)
                    {
                        _onComplete(_response);
                    }
                });
        }
        else
        {
            if (_onComplete != null)
            {
                _onComplete(pushRegistrationErrorResponse);
            }
        }
    }

    public delegate void LoggedOut();
    public static event LoggedOut OnLoggedOut;

    public delegate void Authenticated(string _response);
    public static event Authenticated OnAuthenticated;

    /// <summary>
    /// Bridges the instance-level GS event to the static event, so listeners do not need a
    /// reference to this manager.
    /// </summary>
    public void OnGameSparksAuthenticated(string _response)
    {
        if (OnAuthenticated != null) OnAuthenticated(_response);
    }

    public delegate void AvailableHandler(bool _isAvailable);
    public static event AvailableHandler OnAvailable;

    /// <summary>
    /// Forwards the availability flag unchanged, including transitions to false.
    /// </summary>
    public void OnGameSparksAvailable(bool _isAvailable)
    {
        if (OnAvailable != null) OnAvailable(_isAvailable);
    }

    public void UpdateLeaderboardScore(int _score1, int _score2, string _requestKey, Action<bool> _OnCompleted)
    {
        if (onlineActivated && GS.Available)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The event key goes through GetQuarantineKeyIfRequired before it is written into the
            // request, so the server may receive a different key than the caller passed.
            _requestKey = GetQuarantineKeyIfRequired(_requestKey);

            // Builds a raw GSRequest instead of a typed request. "@class" names the request type
            // and the two scores go out as SCORE1 and SCORE2.
            dic.Add("@class", ".LogEventRequest");
            dic.Add("eventKey", _requestKey);
            dic.Add("SCORE1", _score1);
            dic.Add("SCORE2", _score2);

            GSRequest request = new GSRequest(dic);

            request.SetCallback((response) =>
            {
                // Success means the response has no "error" object. For example, a rejected event
                // yields an "error" entry and the callback gets false. Offline also reports false.
                GSData errors = response.GetGSData("error");

                if (_OnCompleted != null)
                {
                    _OnCompleted.Invoke((errors == null));
                }
            });

            GS.Send(request);
        }
        else
        {
            if (_OnCompleted != null)
            {
                _OnCompleted.Invoke(false);
            }
        }
    }

    public void UpdateLeaderboardLocalScore(int _score1, int _score2, string _country, string _requestKey, Action<bool> _OnCompleted)
    {
        // Here the key is mapped before the availability check. The request matches
        // UpdateLeaderboardScore except for the added COUNTRY field.
        _requestKey = GetQuarantineKeyIfRequired(_requestKey);

        if (onlineActivated && GS.Available)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();

            dic.Add("@class", ".LogEventRequest");
            dic.Add("eventKey", _requestKey);
            dic.Add("SCORE1", _score1);
            dic.Add("SCORE2", _score2);
            dic.Add("COUNTRY", _country);

            GSRequest request = new GSRequest(dic);

            request.SetCallback((response) =>
            {
                GSData errors = response.GetGSData("error");

                if (_OnCompleted != null)
                {
                    _OnCompleted.Invoke((errors == null));
                }
            });

            GS.Send(request);
        }
        else
        {
            if (_OnCompleted != null)
            {
                _OnCompleted.Invoke(false);
            }
        }
    }

    public void DeleteEntryFromLeaderboard(string _targetPlayerId, string _leaderboardId, Action<LogEventResponse> _onCompleted)
    {
        // The leaderboard id is mapped through GetQuarantineKeyIfRequired before being sent as the
        // target leaderboard.
        _leaderboardId = GetQuarantineKeyIfRequired(_leaderboardId);
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_DELETE_LEADERBOARD_ENTRY()
                .Set_targetPlayerId(_targetPlayerId)
                .Set_leaderboardId(_leaderboardId)
                .Send((_response) =>
                {
                    if (_onCompleted != null)
                    {
                        _onCompleted.Invoke(_response);
                    }
                });
        }
        else
        {
            if (_onCompleted != null)
            {
                _onCompleted.Invoke(logEventErrorResponse);
            }
        }
    }

    public void MatchmakingRetrievePlayerByDifficulty(string _eventId, int _matchmakingValue, int _playerFame, int _numResults, bool filterOnlinePlayers, bool _useShield, Action<List<LeaderboardPlayerInfo>> _onFinished)
    {
        _eventId = GetQuarantineKeyIfRequired(_eventId);
        if (onlineActivated && GS.Available)
        {
            // The request takes the shield flag as a number, so true becomes 1 and false becomes
            // 0.
            long useShield = _useShield ? 1 : 0;
            new LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST()
                .Set_lbShortCode(_eventId)
                .Set_numResults(_numResults)
                .Set_matchmakingPower(_matchmakingValue)
                .Set_playerFame(_playerFame)
                .Set_useShield(useShield)
                .Send((_response) =>
                {
                    // The callback gets null when offline or when the response has errors.
                    // Otherwise it gets the list built by GetPlayers using the mapped event id.
                    List<LeaderboardPlayerInfo> players = null;
                    if (!_response.HasErrors)
                    {
                        players = LeaderboardPlayerInfo.GetPlayers(_eventId, _response);
                        if (filterOnlinePlayers && players != null)
                        {
                            // Drops players marked online. For example, 5 results with 2 online
                            // leave 3.
                            players.RemoveAll(x => x.isOnline == true);
                        }

                    }
                    if (_onFinished != null)
                    {
                        _onFinished.Invoke(players);
                    }
                });
        }
        else
        {
            if (_onFinished != null)
            {
                _onFinished.Invoke(null);
            }
        }
    }

    public void AddBriefShield(string _defenderId, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            // Sends only the defender id. The callback receives the raw response, or
            // logEventErrorResponse when offline.
            new LogEventRequest_ADD_BRIEF_SHIELD()
                .Set_defenderId(_defenderId)
                .Send((_response) =>
                {
                    if (_onComplete != null)
                    {
                        _onComplete.Invoke(_response);
                    }
                });
        }
        else
        {
            if (_onComplete != null)
            {
                _onComplete.Invoke(logEventErrorResponse);
            }
        }
    }

    /// <summary>
    /// Hours are sent as text formatted with the invariant culture, so 1.5 always goes out as
    /// "1.5".
    /// </summary>
    public void SubtractShield(string _targetPlayerId, float _hours, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            // The hours are converted to text before sending, and the target id follows.
            new LogEventRequest_SUBTRACT_SHIELD()
                .Set_hours(_hours.ToString(CultureInfo.InvariantCulture))
                .Set_targetPlayerId(_targetPlayerId)
                .Send((_response) =>
                {
                    if (_onComplete != null)
                    {
                        _onComplete.Invoke(_response);
                    }
                });
        }
        else
        {
            if (_onComplete != null)
            {
                _onComplete.Invoke(logEventErrorResponse);
            }
        }
    }

    public void UploadMatchResult(string _ongoingMatchId, MatchResultSummary _summary, MatchResult matchResult, Action<LogEventResponse> _onCompleted)
    {
        if (onlineActivated && GS.Available)
        {
            // Defaults to 1 and is replaced only when the match snapshot's base match loads as a
            // MultiplayerEvent.
            float shieldMultiplier = 1f;
            MultiplayerEvent multiplayerEvent = matchResult.matchSnapshot.LoadBaseMatch<MultiplayerEvent>();
            if (multiplayerEvent != null)
            {
                shieldMultiplier = multiplayerEvent.shieldMultiplier;
            }

            // matchResult is only used to find the multiplier. The summary provides every field
            // that is sent.
            SaveMatchResult(_ongoingMatchId, _summary, shieldMultiplier, _onCompleted);
        }
        else
        {
            if (_onCompleted != null)
            {
                _onCompleted.Invoke(logEventErrorResponse);
            }
        }
    }
    /// <summary>
    /// Copies the attacker and defender stats from the summary into one SAVE_MATCH_RESULT request.
    /// Numeric fields are sent as strings. The remaining-life percentages use the invariant
    /// culture, while the other ToString calls, shieldMultiplier included, use the current culture,
    /// so 1.5 becomes "1,5" under a comma-decimal culture. rewardClaimed is sent as 1 or 0.
    /// </summary>
    void SaveMatchResult(string ongoingMatchId, MatchResultSummary summary, float shieldMultiplier, Action<LogEventResponse> callback)
    {
        var request = new LogEventRequest_SAVE_MATCH_RESULT();
        request.Set_attackerId(summary.attacker.playerId)
        .Set_attackerCityLevel(summary.attacker.cityLevel.ToString())
        .Set_attackerFame(summary.attacker.fame.ToString())
        .Set_attackerMetalevel(summary.attacker.metalevel.ToString())
        .Set_attackerName(summary.attacker.name)
        .Set_attackerRemainingLifePercentage(summary.attacker.remainingLifePercentage.ToString(CultureInfo.InvariantCulture))
        .Set_attackerTotalPower(summary.attacker.totalPower.ToString())
        .Set_attackerPlayerPower(summary.attacker.playerPower)
        .Set_attackerCombatPowerMean(summary.attacker.combatPowerMean)

        .Set_defenderId(summary.defender.playerId)
        .Set_defenderCityLevel(summary.defender.cityLevel.ToString())
        .Set_defenderFame(summary.defender.fame.ToString())
        .Set_defenderMetalevel(summary.defender.metalevel.ToString())
        .Set_defenderName(summary.defender.name)
        .Set_defenderRemainingLifePercentage(summary.defender.remainingLifePercentage.ToString(CultureInfo.InvariantCulture))
        .Set_defenderTotalPower(summary.defender.totalPower.ToString())
        .Set_defenderPlayerPower(summary.defender.playerPower)
        .Set_defenderCombatPowerMean(summary.defender.combatPowerMean)

        .Set_revengeTaken(summary.revengeTaken)
        .Set_rewardClaimed(summary.rewardClaimed ? 1 : 0)
        .Set_uploadId(summary.uploadId)
        .Set_eventId(summary.eventId)
        .Set_winnerId(summary.winnerId)
        .Set_ongoingMatchId(ongoingMatchId)
        .Set_gameVersion(summary.gameVersion)
        .Set_compatibilityVersion(summary.compatibilityVersion)
        .Set_shieldTimeMultiplier(shieldMultiplier.ToString())
        .Set_matchSnapshotId(summary.matchSnapshotId.ToString())
        .Set_matchDifficulty(summary.difficulty.ToString())
        .Set_attackerFameDiff(summary.attackerFameDiff);
        request.Send((response) =>
        {
            // Season data is processed only on success. The callback runs in every case with the
            // raw response, so callers must check HasErrors themselves.
            if (!response.HasErrors)
            {
                ProcessSeasonResponse(response);
            }

            if (callback != null)
            {
                callback.Invoke(response);
            }
        });
    }

    /// <summary>
    /// Sends without an availability check and reports true when the response has no errors. Season
    /// data from a successful response goes to ProcessSeasonResponse before the callback runs, as
    /// in SaveMatchResult.
    /// </summary>
    public void CheckSeasonEnd(Action<bool> callback)
    {
        var request = new LogEventRequest_CHECK_SEASON_END();
        request.Send((response) =>
        {
            if (!response.HasErrors)
            {
                ProcessSeasonResponse(response);
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });


    }
}

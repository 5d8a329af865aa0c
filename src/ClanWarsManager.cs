/*
 * Runs the client side of a clan war as a scene singleton. It moves a ClanWarState machine through
 * None, Searching, InPreview, InWar, CalculateWarResults and Ended, driven by server replies, clan
 * chat system messages, arena and order callbacks, and its own countdown in Update. Server data
 * lives in a ClanWarsData object shared with GameFSM.gameData. A ClanWarsGraph of capture points
 * mirrors per-arena scores and ownership for display and team scoring. Work runs in coroutines
 * guarded by busy flags: initialization first, then a details request that configures the graph
 * and picks preview or war, then a finish step that copies match history into the previous-war
 * data. Every state change goes through ChangeClanWarsState, which writes the state into the data
 * and raises OnStateChange.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ClanWarsManager : MonoBehaviour
{
    /// <summary>
    /// Signature for OnStateChange, which receives the state before and after each change made by
    /// ChangeClanWarsState.
    /// </summary>
    public delegate void StateChangeHandler(ClanWarState _oldState, ClanWarState _newState);
    public static event StateChangeHandler OnStateChange;

    /// <summary>
    /// Raised after a capture point's score or details were refreshed, either from an arena
    /// callback or from a detail request.
    /// </summary>
    public delegate void CapturePointChangeHandler(ClanWarsCapturePoint _capturePoint);
    public static event CapturePointChangeHandler OnCapturePointChanged;

    /// <summary>
    /// Instance event, unlike the two static ones, raised with the target capture point index of
    /// each order received for the local team.
    /// </summary>
    public delegate void OrderReceive(int _index);
    public event OrderReceive OnOrderReceive;

    private const string DEFAULT_CLAN_WAR_GRAPH = "DEFAULT_GRAPH";
    private const string MULTIPLAYER_EVENT_CLANWARS_NAME = "ClanWarMultiplayerEvent";

    /// <summary>
    /// Seconds between heartbeats while in war on the map scene: 5 * 60 = 300.
    /// </summary>
    private const float TIME_TO_SEND_HEARTBEAT = 5 * 60f;

    private const string CLAN_WAR_SCENE_NAME = "ClanWarsMap";

    /// <summary>
    /// Inclusive member-count ranges written as {minimum, maximum}, read by GetCurrentClanTier.
    /// </summary>
    private static readonly int[] TIER_3_MEMBERS = new int[] { 40, 50 };
    private static readonly int[] TIER_2_MEMBERS = new int[] { 20, 39 };
    private static readonly int[] TIER_1_MEMBERS = new int[] { 19, 10 };

    /// <summary>
    /// Column indexes into each row of MAX_WINNNING_PRIZES for the three token kinds.
    /// </summary>
    private static int INDEX_FOR_BRONZE_TOKEN = 0;
    private static int INDEX_FOR_SILVER_TOKEN = 1;
    private static int INDEX_FOR_GOLD_TOKEN = 2;

    /// <summary>
    /// One row per war tier index 0..2 and one column per token kind; for example, tier 1 silver
    /// reads row 1, column 1, giving 20.
    /// </summary>
    private static readonly int[][] MAX_WINNNING_PRIZES = new int[][]
    {
        new int[] { 40, 20, 10 },
        new int[] { 40, 20, 10 },
        new int[] { 40, 20, 10 }
    };

    public const int MAX_WINNING_XP = 10;
    public const int MAX_WINNING_FAME = 1300;

    public const float WINNING_FAME_MULTIPLIER_BONUS = 1.5f;
    public const int WINNING_XP_BONUS = 50;

    public static float PERCENTAGE_OF_REWARD_WHEN_LOSS = 0.3f;
    public static float PERCENTAGE_OF_REWARD_WHEN_DRAW = 0.5f;
    
    public static ClanWarsManager Instance { get; private set; }

    public ClanWarState ClanWarState { get; private set; }

    public ClanWarsGraph ClanWarGraph
    {
        get
        {
            return m_graph;
        }

        private set
        {
            m_graph = value;
        }
    }

    public ClanWarDetails.WarTeamData Team1 { get; private set; }
    public ClanWarDetails.WarTeamData Team2 { get; private set; }

    public ClanWarDetails.WarTeamData MyTeam { get; private set; }
    public ClanWarDetails.WarTeamData EnemyTeam { get; private set; }

    public int MyTeamScore { get; private set; }
    public int EnemyTeamScore { get; private set; }

    public int MyTeamCapturePoints { get; private set; }
    public int EnemyTeamCapturePoints { get; private set; }

    /// <summary>
    /// Passed to ClanWarsCapturePoint.GetScore when sampling capture point scores; defaults to the
    /// 300 second heartbeat period.
    /// </summary>
    public float capturePointsScoreSampleTime = TIME_TO_SEND_HEARTBEAT;

    public int defaultDeadZone = 10;
    public int defaultScoreClamp = 100;

    public int matchmakingMaxPowerDelta;
    /// <summary>
    /// Power delta sent to matchmaking in debug builds or with the developer menu on, in place of
    /// matchmakingMaxPowerDelta.
    /// </summary>
    public int matchmakingMaxPowerDeltaDevelopment = 9999999;

    /// <summary>
    /// Full war length including the preview period. The preview is the first
    /// clanWarPreviewDurationInHours of it, as TimePreviewLeftInSeconds and CheckIfWarIsStarted
    /// compute.
    /// </summary>
    public float clanWarDurationInHours = 48f;
    public float clanWarPreviewDurationInHours = 24f;

    /// <summary>
    /// Short durations that Initialize swaps in for debug builds.
    /// </summary>
    public float clanWarDurationInHoursDeveloper = 1f;
    public float clanWarPreviewDurationInHoursDeveloper = 0.01f;

    public int ordersCooldownInMinutes = 25;
    public int maxNumberOfOrders = 5;

    public float maxNormalDifficulty = 0.2f;
    public float maxHardDifficulty = 0.8f;

    /// <summary>
    /// True when no data or server details are loaded, or when the server says the player is not a
    /// participant.
    /// </summary>
    public bool IsSpectator
    {
        get
        {
            return clanWarsData == null
                || clanWarsData.serverDetails == null
                || !clanWarsData.serverDetails.isParticipant;
        }
    }

    public bool showLogs = false;

    /// <summary>
    /// Graphs searched by graphId in SearchGraph; only the DEFAULT_GRAPH id is looked up.
    /// </summary>
    public ClanWarsGraph[] availableGraphs;

    private ClanWarsData clanWarsData;
    private GFFOnlineManager onlineManager;
    /// <summary>
    /// Component on the same GameObject, fetched in Awake and used to launch matches for a capture
    /// point.
    /// </summary>
    private ClanWarEnemyMatchmaking clanWarMatchmaking;
    
    /// <summary>
    /// Set the first time details are accepted, so later detail replies only refresh scores through
    /// UpdateGraph instead of rebuilding teams and graph. It is cleared whenever the graph is
    /// dropped.
    /// </summary>
    private bool clanWarGraphConfigured;

    /// <summary>
    /// Busy flags checked by the public entry points and by ClanChatMessage so overlapping requests
    /// are not started. Each is reset when its coroutine finishes, and ResetAndCleanClanWar clears
    /// all of them.
    /// </summary>
    private bool isRequestingClanWarDetails = false;
    private bool isStartingAClanWars = false;
    private bool isFinishingClanWars;
    private bool isInitializing = false;

    private bool initialized;
    /// <summary>
    /// True means no end-of-war notice is pending; FinishClanWars sets it false through
    /// EnableEndWarNotification.
    /// </summary>
    private bool endClanWarNotificated = true;

    /// <summary>
    /// Seconds until the war ends. It is taken from the server on each accepted details reply and
    /// counted down in Update; it stays at -1 until then.
    /// </summary>
    private float timeLeft = -1f;
    /// <summary>
    /// Seconds since the last score recomputation in Update.
    /// </summary>
    private float timeToUpdateScore = 0f;
    /// <summary>
    /// Seconds counted toward the next periodic heartbeat; it only advances in war on the map
    /// scene.
    /// </summary>
    private float heartBeatCounter = 0f;

    private ClanWarsGraph m_graph;

    private void Awake()
    {
        // Only the first instance registers itself. A later one still subscribes to the callbacks
        // below but cannot be reached through Instance.
        if(Instance == null)
        {
            Instance = this;
        }

        onlineManager = GFFOnlineManager.Instance;

        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        GFFOnlineManager.OnInternetConnectionLost += InternetConnectionLost;

        onlineManager.AddArenaStateChangeCallback(ArenaStateChangeCallback);
        onlineManager.AddClanWarOrderCallback(OrderToACapturePoint);
        onlineManager.AddClanChatCallback(ClanChatMessage);
        
        // If the game finished initializing before this object woke up, initialization starts now;
        // otherwise GameFSM_OnOnlineInitialized starts it when that event fires.
        if(GameFSM.Instance.IsInitializationDone)
        {
            Initialize();
        }

        clanWarMatchmaking = GetComponent<ClanWarEnemyMatchmaking>();
    }

    private void OnEnable()
    {
        // The online message callback follows the enabled state, so leave-clan messages are only
        // handled while this component is active.
        GFFOnlineManager.Instance.AddOnlineMessageCallback(OnOnlineMessageReceive);
    }

    private void OnDisable()
    {
        if(GFFOnlineManager.Instance != null)
        {
            GFFOnlineManager.Instance.RemoveOnlineMessageCallback(OnOnlineMessageReceive);
        }
    }

    private void OnDestroy()
    {
        if(Instance == this)
        {
            Instance = null;
        }

        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        GFFOnlineManager.OnInternetConnectionLost -= InternetConnectionLost;

        onlineManager.RemoveArenaStateChangeCallback(ArenaStateChangeCallback);
        onlineManager.RemoveClanChatCallback(ClanChatMessage);
    }

    private void Update()
    {
        // The preview ends once the preview seconds computed from timeLeft go negative, and the
        // war then begins.
        if(ClanWarState == ClanWarState.InPreview)
        {
            if(TimePreviewLeftInSeconds() < 0)
            {
                ChangeClanWarsState(ClanWarState.InWar);
            }
        }
        else if(ClanWarState == ClanWarState.InWar)
        {
            // When the countdown reaches zero the state moves to result calculation. Otherwise
            // team scores are recomputed about once per second.
            if(timeLeft <= 0)
            {
                ChangeClanWarsState(ClanWarState.CalculateWarResults);
            }
            else
            {
                if(timeToUpdateScore > 1f)
                {
                    timeToUpdateScore = 0f;
                    UpdateClanWarScore(clanWarsData);
                }
            }
        }

        // Both timers advance only in preview or war, so timeLeft stays frozen in every other
        // state.
        if(ClanWarState == ClanWarState.InWar || ClanWarState == ClanWarState.InPreview)
        {
            float _dt = Time.deltaTime;
            timeToUpdateScore += _dt;
            timeLeft -= _dt;
        }

        if(ClanWarState == ClanWarState.InWar)
        {
            // Heartbeats are sent only while the map scene is active. The counter does not advance
            // in other scenes, so time spent there does not count toward the 300 seconds.
            if(SceneManager.GetActiveScene().name == CLAN_WAR_SCENE_NAME)
            {
                if(heartBeatCounter >= TIME_TO_SEND_HEARTBEAT)
                {
                    heartBeatCounter = 0;
                    string _warOwnerTeamId = clanWarsData.GetClanWarOwnerTeamId();
                    // An empty owner team id sends no heartbeat, but the counter was already
                    // reset, so the next attempt waits another full period.
                    if(!string.IsNullOrEmpty(_warOwnerTeamId))
                    {
                        Log("Heartbeat");
                        GFFOnlineManager.Instance.ClanWarsHeartbeat(_warOwnerTeamId, null);
                    }
                }

                heartBeatCounter += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// TIMEOUT is the longest wait, in unscaled seconds, for a heartbeat reply before a details
    /// request goes on. MIN_HEARTBEAT_SECONDS is the smallest heartbeat counter value at which a
    /// details request sends its own heartbeat.
    /// </summary>
    const float TIMEOUT = 10f;
    const float MIN_HEARTBEAT_SECONDS = 10;

    /// <summary>
    /// Uses unscaled time so the deadline is not stretched or frozen when Time.timeScale changes.
    /// </summary>
    float GetNextTimeout()
    {
        return Time.unscaledTime + TIMEOUT;
    }

    bool HasTimedOut(float timeout)
    {
        return Time.unscaledTime > timeout;
    }

    /// <summary>
    /// Makes the next Update in the map scene during war send a heartbeat at once.
    /// </summary>
    private void ForceHeartbeat()
    {
        heartBeatCounter = TIME_TO_SEND_HEARTBEAT;
    }

    /// <summary>
    /// Going to the background runs PauseClanWars; resuming does nothing here.
    /// </summary>
    private void OnApplicationPause(bool _toBackground)
    {
        if(_toBackground)
        {
            PauseClanWars();
        }
    }

    /// <summary>
    /// Re-entry is ignored while the coroutine runs, but a call after it finishes starts it again.
    /// Debug builds overwrite the configured durations with the developer ones before any timing is
    /// computed.
    /// </summary>
    public void Initialize()
    {
        if(isInitializing) return;

        if(GameSparksSettings.DebugBuild)
        {
            clanWarDurationInHours = clanWarDurationInHoursDeveloper;
            clanWarPreviewDurationInHours = clanWarPreviewDurationInHoursDeveloper;
        }

        StartCoroutine(InitializationCoroutine());
    }

    /// <summary>
    /// Waits for the online manager and for any running clan request. It then settles a war whose
    /// end passed while the app was closed. Finally it loads details or enters Searching according
    /// to the clan's server state; any other clan state leaves this manager as it is.
    /// </summary>
    private IEnumerator InitializationCoroutine()
    {
        isInitializing = true;

        while(!GFFOnlineManager.Instance.IsReady())
        {
            yield return null;
        }

        while (Clan.RequestRunning)
        {
            yield return null;
        }

        // Takes the same data object stored in game data, so changes made here are also seen
        // through GameFSM.gameData.
        clanWarsData = GameFSM.gameData.clanWarsData;

        bool _finishClanWarCheckEnded = false;
        // The finish check may complete through an asynchronous server call, so the loop below
        // polls until its callback runs.
        CheckIfWarHasToBeFinished(delegate ()
        {
            _finishClanWarCheckEnded = true;
        });

        while(!_finishClanWarCheckEnded)
        {
            yield return null;
        }

        if(Clan.Current != null)
        {
            Log("ClanWars Initialization starts...{0}", Clan.Current.clanWarState);
            if(Clan.Current.clanWarState == ClanWarState.InWar ||
                Clan.Current.clanWarState == ClanWarState.InPreview)
            {
                GetClanWarsDetails();
            }
            else if(Clan.Current.clanWarState == ClanWarState.Searching)
            {
                ChangeClanWarsState(ClanWarState.Searching);
            }
        }

        initialized = true;
        isInitializing = false;
    }

    /// <summary>
    /// Decides at startup whether the locally saved war has to be closed. The first case is a
    /// server end date that has passed while the clan state is neither CalculateWarResults nor
    /// InWar. The second case is a clan state of None while the saved state is InWar or
    /// CalculateWarResults. A saved war that reached InWar or CalculateWarResults is finished from
    /// history; one still in preview or searching is discarded by replacing the data.
    /// </summary>
    private void CheckIfWarHasToBeFinished(Action _hasToFinishClanWarCallback)
    {
        bool _callbackCalled = false;

        if(clanWarsData != null && clanWarsData.serverDetails != null && clanWarsData.serverDetails.extraData != null && Clan.HasClan)
        {
            ClanWarState _state = ClanWarState.None;

            // The saved state survives a local drop to None, because ChangeClanWarsState does not
            // copy None into the data.
            _state = clanWarsData.clanWarState;

            bool _timepastAndGFFStateIsCalculateWar = clanWarsData.serverDetails.extraData.endDate <= TimeManager.Instance.GetServerTime()
                                        && Clan.Current.clanWarState != ClanWarState.CalculateWarResults
                                        && Clan.Current.clanWarState != ClanWarState.InWar;

            bool _GFFRealStateIsNoneButLocalStateIsCalculateWarOrInWar = Clan.Current.clanWarState == ClanWarState.None
                                               && (_state == ClanWarState.InWar
                                                   || _state == ClanWarState.CalculateWarResults);

            if(_timepastAndGFFStateIsCalculateWar || _GFFRealStateIsNoneButLocalStateIsCalculateWarOrInWar)
            {
                if(_state == ClanWarState.InWar || _state == ClanWarState.CalculateWarResults)
                {
                    //The war is finished we need to check the data of the finished war
                    TryToFinishClanWar(true, delegate ()
                    {
                        _callbackCalled = true;
                        if(_hasToFinishClanWarCallback != null) _hasToFinishClanWarCallback();
                    });
                }
                else if(_state == ClanWarState.InPreview || _state == ClanWarState.Searching)
                {
                    CreateNewClanWarsData();
                }
            }
        }

        // If the finish path has not reported back by this point, the callback runs here so the
        // caller's wait loop ends. This also covers the cases with no data and no clan.
        if(!_callbackCalled && _hasToFinishClanWarCallback != null)
        {
            _hasToFinishClanWarCallback();
        }
    }

    /// <summary>
    /// Returns false without doing anything while a details request or a finish is in progress.
    /// When there is no data, a fresh empty object is created and the request asks for everything
    /// from event zero.
    /// </summary>
    public bool GetClanWarsDetails()
    {
        if(IsRequestingDetails()) return false;

        if(IsFinishingAClanWars()) return false;

        bool _forceGetFullDetailsFromServer = false;

        if(clanWarsData == null)
        {
            CreateNewClanWarsData();
            _forceGetFullDetailsFromServer = true;
        }

        isRequestingClanWarDetails = true;
        StartCoroutine(RequestClanWarDetailsCoroutine(_forceGetFullDetailsFromServer));

        return true;
    }

    /// <summary>
    /// Fetches the war details, optionally after a heartbeat, and sorts the reply into outcomes:
    /// war ending, same war accepted, same war rejected as incompatible or expired, or a different
    /// war. Only an accepted reply sets timeLeft, configures or refreshes the graph, and moves to
    /// InWar or InPreview.
    /// </summary>
    public IEnumerator RequestClanWarDetailsCoroutine(bool _forceGetFullDetailsFromServer)
    {
       
        float timeout = GetNextTimeout();

        bool waiting = false;
        // A heartbeat is sent only once the counter has reached 10 seconds. The counter is reset
        // here, so the periodic heartbeat in Update restarts its period.
        if(clanWarsData != null && heartBeatCounter >= MIN_HEARTBEAT_SECONDS)
        {
            var warId = clanWarsData.GetClanWarOwnerTeamId();
            if (!String.IsNullOrEmpty(warId))
            {
                waiting = true;
                heartBeatCounter = 0f;
                GFFOnlineManager.Instance.ClanWarsHeartbeat(warId, success =>
                {
                
                    waiting = false;
                    Log("Heartbeat - Success: {0}", success);
                });
            }
          
        }

        // Goes on after the reply or after 10 unscaled seconds, whichever comes first; a failed
        // heartbeat does not stop the details request.
        while(waiting && !HasTimedOut(timeout))
        {
            yield return null;
        }

        long _lastSeen = -1L;
        // Zero asks the server for the full event history; otherwise only events after the last
        // one seen are requested.
        if(_forceGetFullDetailsFromServer)
        {
            _lastSeen = 0L;
        }
        else
        {
            _lastSeen = clanWarsData.GetLastEventSeen();
        }

        Log("InWarInitializationCoroutine: LastSeen: {0} Try to get Clan War details..", _lastSeen.ToString());

        bool _clanWarsGetDetailEnded = false;
        bool _clanWarsGetDetailSucceded = false;

        bool _clanWarIsDifferent = false;

        bool _clanWarIsEnding = false;

        if(!Clan.HasClan) yield break;

        GFFOnlineManager.Instance.ClanWarsGetDetails(Clan.Current.teamId, _lastSeen, delegate (ClanWarDetails _clanWarsDetail, bool _success, bool _errorBecauseIsEnding)
        {
            // The server reports that the war is ending. Details are stored only if they belong to
            // the war already held, and teams are refreshed so final scores can be shown.
            if(_errorBecauseIsEnding)
            {
                _clanWarsGetDetailEnded = true;

                _clanWarIsEnding = true;

                if(_success && _clanWarsDetail != null && clanWarsData != null)
                {
                    // The same-war check keeps another war's details from overwriting the saved
                    // war.
                    if(clanWarsData.IsTheSameClanWars(_clanWarsDetail))
                    {
                        clanWarsData.SetClanWarsDetails(_clanWarsDetail);
                    }
                    SetupTeams(clanWarsData);
                }
            }
            else if(_success)
            {
                if(_clanWarsDetail != null)
                {
                    Log("ClanWarsGetDetails Request - Success: {0} Detailed: {1}", _success, _clanWarsDetail.isDetailed);
                    if(clanWarsData.IsTheSameClanWars(_clanWarsDetail))
                    {
                        _clanWarsGetDetailEnded = true;
                        clanWarsData.SetClanWarsDetails(_clanWarsDetail);

                        // Details are accepted only when the saved data is compatible with this
                        // client's compat version and the war has not run past
                        // clanWarDurationInHours at the current server time. Otherwise the war is
                        // cancelled.
                        int _currentClanWarsCompatVersion = GameFSM.Instance.clanWarsCompatVersion;
                        bool _isCompatible = clanWarsData.IsCompatible(_currentClanWarsCompatVersion);
                        bool _hasExpired = clanWarsData.HasExpired(TimeManager.Instance.GetServerTime(), clanWarDurationInHours);
                        if(_isCompatible && !_hasExpired)
                        {
                            // The server's remaining time replaces the local countdown.
                            timeLeft = (float)clanWarsData.serverDetails.timeLeft.TotalSeconds;
                            _clanWarsGetDetailSucceded = true;
                        }
                        else
                        {
                            _clanWarsGetDetailSucceded = false;
                            CancelClanWars();
                        }
                    }
                    else
                    {
                        // For a different war, the wait flag stays false until the history-based
                        // fallback below finishes; the code after the wait then restarts this
                        // coroutine with a full request.
                        _clanWarsGetDetailEnded = false;
                        _clanWarsGetDetailSucceded = false;
                        _clanWarIsDifferent = true;

                        // A war that had started is closed from match history before cancelling,
                        // so its final result stays available as previous data. A war that was not
                        // yet in progress is simply cancelled.
                        if(clanWarsData.clanWarState == ClanWarState.InWar ||
                            clanWarsData.clanWarState == ClanWarState.CalculateWarResults)
                        {
                            //Fake the history to show the final results
                            if(Clan.Current != null)
                            {
                                CreateLastClanWarsDataForNonActiveWar(delegate (bool obj)
                                {
                                    _clanWarsGetDetailEnded = true;
                                });
                            }
                        }
                        else
                        {
                            _clanWarsGetDetailEnded = true;
                            CancelClanWars();
                        }
                    }
                }
                else
                {
                    // A successful reply without details ends the wait without success.
                    _clanWarsGetDetailEnded = true;
                }
            }
            else
            {
                Log("ClanWarsGetDetails Request - Success: {0}", _success);
                _clanWarsGetDetailEnded = true;
            }
        });

        while(!_clanWarsGetDetailEnded)
        {
            yield return null;
        }

        if(!_clanWarsGetDetailSucceded)
        {
            // A different war starts a fresh full request in a new coroutine. An ending war moves
            // to result calculation, and the server is told to end it by the owner team id.
            if(_clanWarIsDifferent)
            {
                StartCoroutine(RequestClanWarDetailsCoroutine(true));
            }
            else if(_clanWarIsEnding)
            {
                ChangeClanWarsState(ClanWarState.CalculateWarResults);

                if(clanWarsData != null)
                {
                    string _clanId = clanWarsData.GetClanWarOwnerTeamId();
                    GFFOnlineManager.Instance.ClanWarsEndClanWar(_clanId, null);
                }
            }

            isRequestingClanWarDetails = false;
            yield break;
        }

        // The first accepted reply builds teams and graph; later ones only push new arena scores
        // into the existing graph.
        if(!clanWarGraphConfigured)
        {
            clanWarGraphConfigured = true;
            InitializeGraphAndTeams(clanWarsData);
        }
        else
        {
            UpdateGraph(clanWarsData);
        }

        // Example with defaults of a 48 hour war and a 24 hour preview: a timeLeft of 80000 s is
        // at most 86400 s, so the war is in progress.
        if(CheckIfWarIsStarted())
        {
            ChangeClanWarsState(ClanWarState.InWar);
        }
        else
        {
            ChangeClanWarsState(ClanWarState.InPreview);
        }

        isRequestingClanWarDetails = false;
    }

    /// <summary>
    /// Teams must be set before the graph is initialized, because Team1 and MyTeam are passed to
    /// it. The score is computed last, from the initialized capture points.
    /// </summary>
    private void InitializeGraphAndTeams(ClanWarsData _clanWarsData)
    {
        SetupTeams(_clanWarsData);

        ClanWarGraph = SearchGraph(DEFAULT_CLAN_WAR_GRAPH);
        ClanWarGraph.Initialize(_clanWarsData, Team1, MyTeam);

        UpdateClanWarScore(_clanWarsData);
    }

    /// <summary>
    /// Requires arena data for every capture point index of the graph. It pushes each arena's score
    /// and last state change into its capture point, then recomputes team scores.
    /// </summary>
    private void UpdateGraph(ClanWarsData _clanWarsData)
    {
        for(int i = 0; i < ClanWarGraph.clanWarsCapturePoints.Length; i++)
        {
            ClanWarDetails.WarArenaData _currentArenaData = _clanWarsData.GetArenaData(i);
            int _updatedScore = _currentArenaData.score;
            UpdateCapturePointScore(i, _updatedScore, _currentArenaData.lastStateChange);
        }

        UpdateClanWarScore(_clanWarsData);
    }

    /// <summary>
    /// Copies the score into both the saved arena data and the capture point. Resetting
    /// lastEventSeen to zero makes the next GetCapturePointDetailInfo for this arena request its
    /// events from the start.
    /// </summary>
    private ClanWarsCapturePoint UpdateCapturePointScore(int _index, int _score, DateTime _conqueredDate)
    {
        ClanWarsCapturePoint _capturePoint = ClanWarGraph.GetCapturePoint(_index);
        ClanWarDetails.WarArenaData _warArenaData = clanWarsData.GetArenaData(_index);

        if(_warArenaData != null)
        {
            _warArenaData.score = _score;
            _warArenaData.lastEventSeen = 0L;
        }
        
        _capturePoint.UpdateScore(_score);
        _capturePoint.UpdateConquerDate(_conqueredDate);

        return _capturePoint;
    }

    private void UpdateCapturePointHeat(int _index, float _heat1, float _heat2)
    {
        if(clanWarsData != null)
        {
            ClanWarDetails.WarArenaData _warArenaData = clanWarsData.GetArenaData(_index);
            if(_warArenaData != null)
            {
                _warArenaData.heat1 = _heat1;
                _warArenaData.heat2 = _heat2;
            }
        }
    }

    /// <summary>
    /// Team1 and Team2 keep the data's order. MyTeam and EnemyTeam are chosen by matching Team1's
    /// id against the current clan, and any mismatch makes Team2 the local team. Scores start from
    /// each team's war points until UpdateClanWarScore recomputes them.
    /// </summary>
    private void SetupTeams(ClanWarsData _clanWarsData)
    {
        Log("[ClanWarsManager] Setup Teams");
        Team1 = _clanWarsData.GetTeamData(true);
        Team2 = _clanWarsData.GetTeamData(false);

        Log("Team 1: {0}", Team1);
        Log("Team 2: {0}", Team2);

        if(Team1.teamId == Clan.Current.teamId)
        {
            MyTeam = Team1;
            EnemyTeam = Team2;
        }
        else
        {
            MyTeam = Team2;
            EnemyTeam = Team1;
        }

        MyTeamScore = MyTeam.warPoints;
        EnemyTeamScore = EnemyTeam.warPoints;
    }
    
    /// <summary>
    /// Only war and preview update the multiplayer event. Both the preview and start dates are the
    /// war start, and the end date adds the duration for the state: a preview starting at 10:00
    /// with 24 hours ends at 10:00 the next day. DateTime.ToString formats the dates by the current
    /// culture.
    /// </summary>
    private void InitializeClanWarMultiplayerEvent(ClanWarState _clanWarState)
    {
        if(_clanWarState == ClanWarState.InWar || _clanWarState == ClanWarState.InPreview)
        {
            float _durationInHours = 0;

            if(_clanWarState == ClanWarState.InWar)
            {
                _durationInHours = clanWarDurationInHours;
            }
            else if(_clanWarState == ClanWarState.InPreview)
            {
                _durationInHours = clanWarPreviewDurationInHours;
            }
            
            DateTime _clanWarStartDate = clanWarsData.serverDetails.extraData.warStartedAt;

            DateTime _clanWarEndDate = _clanWarStartDate.AddHours(_durationInHours);

            ClanWarMultiplayerEvent _clanWarMultiplayerEvent = LoadClanWarsMultiplayerEvent();
            _clanWarMultiplayerEvent.previewDate = _clanWarStartDate.ToString();
            _clanWarMultiplayerEvent.startDate = _clanWarStartDate.ToString();
            _clanWarMultiplayerEvent.endDate = _clanWarEndDate.ToString();
        }
    }

    /// <summary>
    /// Replaces the game-data copy and the local reference with the same new object, so the two
    /// stay in sync.
    /// </summary>
    public void CreateNewClanWarsData()
    {
        ClanWarsData _newClanWarsData = new ClanWarsData();
        GameFSM.gameData.clanWarsData = _newClanWarsData;
        clanWarsData = GameFSM.gameData.clanWarsData;
    }

    public bool CanPlayClanWar()
    {
        return GetCurrentClanTier() != ClanTier.CANT_PLAY;
    }

    public bool HasPreviousClanWars()
    {
        return GameFSM.gameData.previousClanWarsData != null
            && GameFSM.gameData.previousClanWarsData.clanWarState == ClanWarState.Ended;
    }

    /// <summary>
    /// Previous-war data is cleared only when it is in the Ended state; otherwise it is kept.
    /// </summary>
    public void RemoveClanWarData()
    {
        GameFSM.gameData.clanWarsData = null;

        if(HasPreviousClanWars())
        {
            GameFSM.gameData.previousClanWarsData = null;
        }
    }

    /// <summary>
    /// Returns every flag and timer to its starting value, drops the current data and any ended
    /// previous data, and goes to None. Coroutines already running are not stopped here.
    /// </summary>
    public void ResetAndCleanClanWar()
    {
        isRequestingClanWarDetails = false;
        isStartingAClanWars = false;
        isFinishingClanWars = false;
        isInitializing = false;
        initialized = false;
        endClanWarNotificated = true;
        clanWarGraphConfigured = false;

        timeLeft = -1f;
        timeToUpdateScore = 0f;
        heartBeatCounter = 0f;

        ClanWarsManager.Instance.RemoveClanWarData();
        ChangeClanWarsState(ClanWarState.None);
    }

    public ClanWarsData GetClanWarData()
    {
        return clanWarsData;
    }

    public float TimeLeftInSeconds()
    {
        return timeLeft;
    }

    /// <summary>
    /// Works back from timeLeft: elapsed time is the total war seconds minus timeLeft, and the
    /// result is the preview seconds minus elapsed time. With defaults, a timeLeft of 108000 gives
    /// 172800 - 108000 = 64800 elapsed and 86400 - 64800 = 21600 seconds of preview left. A
    /// negative result means the preview is over.
    /// </summary>
    public float TimePreviewLeftInSeconds()
    {
        float _previewDurationInSeconds = clanWarPreviewDurationInHours * 3600;
        float _startTimeWithPreviewInSeconds = clanWarDurationInHours * 3600 - timeLeft;
        return _previewDurationInSeconds - _startTimeWithPreviewInSeconds;
    }

    public ClanWarsData GetPreviousClanWarData()
    {
        return GameFSM.gameData.previousClanWarsData;
    }

    /// <summary>
    /// Does nothing without a clan. The server is told to cancel only while searching or in war. In
    /// every other case with a clan, the graph is still dropped, the data is replaced with an empty
    /// object and the state returns to None.
    /// </summary>
    public void CancelClanWars()
    {
        if(!Clan.HasClan) return;

        Log("CancelClanWars");

        if(ClanWarState == ClanWarState.Searching ||
            ClanWarState == ClanWarState.InWar)
        {
            string _clanId = Clan.Current.teamId;
            GFFOnlineManager.Instance.ClanWarsCancelMatchmaking(_clanId, delegate (bool _succeded)
            {
                Log("Clan wars canceled: {0}", _succeded);
            });
        }

        ClanWarGraph = null;

        clanWarGraphConfigured = false;
        CreateNewClanWarsData();

        ChangeClanWarsState(ClanWarState.None);
    }

    /// <summary>
    /// Setting the current state again does nothing and fires no event. None is not copied into the
    /// data, so the saved state keeps the last real state for CheckIfWarHasToBeFinished at the next
    /// start. The multiplayer event is refreshed before listeners are told.
    /// </summary>
    private void ChangeClanWarsState(ClanWarState _newState)
    {
        if(_newState == ClanWarState) return;

        ClanWarState _oldState = ClanWarState;
        ClanWarState = _newState;

        if(clanWarsData != null && ClanWarState != ClanWarState.None)
        {
            clanWarsData.clanWarState = ClanWarState;
        }

        InitializeClanWarMultiplayerEvent(_newState);

        Log("New ClanWarState: {0} ---> {1}", _oldState, _newState);
        if(OnStateChange != null)
        {
            OnStateChange(_oldState, ClanWarState);
        }
    }

    /// <summary>
    /// Used when going to the background and when the connection is lost during war.
    /// ForceDownloadClanWarsDetails is called on the data first; the local state then drops to None
    /// while the data keeps its last state.
    /// </summary>
    private void PauseClanWars()
    {
        if(clanWarsData != null)
        {
            clanWarsData.ForceDownloadClanWarsDetails();
            ChangeClanWarsState(ClanWarState.None);
        }
    }

    /// <summary>
    /// The capture point is stored on the multiplayer event before matchmaking starts for it.
    /// </summary>
    public void StartClanWarMultiplayerMatch(ClanWarsCapturePoint _clanWarCapturePoint)
    {
        ClanWarMultiplayerEvent _clanWarMltiplayerEvent = LoadClanWarsMultiplayerEvent();
        _clanWarMltiplayerEvent.SetClanWarCapturePoint(_clanWarCapturePoint);
        clanWarMatchmaking.LaunchClanWarMatchmaking(_clanWarCapturePoint);
    }

    /// <summary>
    /// Fetches one arena's events since its lastEventSeen and stores the reply in the arena list.
    /// It then re-initializes that capture point, refreshes the whole graph and raises
    /// OnCapturePointChanged. With no arena data for the index, nothing is requested and the
    /// callback is not called; without a clan, the callback gets false.
    /// </summary>
    public void GetCapturePointDetailInfo(int _index, Action<bool> _callback)
    {
        ClanWarDetails.WarArenaData _arenaData = clanWarsData.GetArenaData(_index);

        if(_arenaData != null)
        {
            if(!Clan.HasClan)
            {
                if(_callback != null) _callback(false);
                return;
            }

            GFFOnlineManager.Instance.ClanWarsGetArenaDetails(Clan.Current.teamId, _index, _arenaData.lastEventSeen, delegate (ClanWarDetails.WarArenaData _data, bool _succes)
            {
                if(_succes && _data != null)
                {
                    // The graph may have been dropped by a cancel or a finish, so it is looked up
                    // again before use.
                    if(ClanWarGraph == null)
                    {
                        ClanWarGraph = SearchGraph(DEFAULT_CLAN_WAR_GRAPH);
                    }

                    // MyTeam and Team1 must already be set by SetupTeams for this comparison.
                    bool _isMyTeam1 = Team1.teamId == MyTeam.teamId;
                    int _clanWarTier = clanWarsData.GetCurrentWarTier();
                    int _score = _data.score;
                    DateTime _lastStateChange = _data.lastStateChange;
                    DateTime _nextAttack = _data.nextAttack;
                    List<ClanWarDetails.WarAttackerEntry> _attackers = _data.attackers;

                    // The fresh reply replaces the stored arena entry at this index, so the
                    // UpdateGraph call below reads it.
                    clanWarsData.serverDetails.extraData.arenas[_index] = _data;

                    ClanWarsCapturePoint _capturePoint = ClanWarGraph.clanWarsCapturePoints[_index];
                    _capturePoint.Initialize(ClanWarGraph, _isMyTeam1, _clanWarTier, _score, _lastStateChange, _nextAttack, _attackers);
                    _capturePoint.ForceRefresh();

                    UpdateGraph(clanWarsData);

                    if(OnCapturePointChanged != null)
                    {
                        OnCapturePointChanged(_capturePoint);
                    }
                }

                if(_callback != null) _callback(_succes);
            });
        }
    }

    /// <summary>
    /// True when any order of the local team targets the given capture point index; false when
    /// there is no team or no order list.
    /// </summary>
    public bool HasOrdersInThisCapturePoint(int _index)
    {
        bool result = false;
        if (MyTeam != null && MyTeam.orders != null)
        {

            for (int i = 0; i < MyTeam.orders.Count; i++)
            {
                if (MyTeam.orders[i].targetIndex == _index)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    public void RemoveOrder(ClanWarDetails.WarOrder _order)
    {
        MyTeam.orders.Remove(_order);
    }

    /// <summary>
    /// Because the loop does not break, the last order from the current member wins if there are
    /// several; returns null when there is none.
    /// </summary>
    public ClanWarDetails.WarOrder GetUserGivenOrder()
    {
        ClanWarDetails.WarOrder result = null;
        for (int i = 0; i < MyTeam.orders.Count; i++)
        {
            if (MyTeam.orders[i].playerId == Clan.CurrentMember.id)
            {
                result = MyTeam.orders[i];
            }
        }

        return result;
    }

    /// <summary>
    /// Builds "ownerId_startDate", so owner X with start string Y gives "X_Y". Returns an empty
    /// string when the state is None, when there is no data, or when either part is empty.
    /// </summary>
    public string GetClanWarsId()
    {
        string _result = string.Empty;

        if(ClanWarState != ClanWarState.None && clanWarsData != null)
        {
            string _clanOwnerId = clanWarsData.GetClanWarOwnerTeamId();
            string _startClanWarsDate = clanWarsData.GetClanWarStartDateString();
            if(!string.IsNullOrEmpty(_clanOwnerId) && !string.IsNullOrEmpty(_startClanWarsDate))
            {
                _result = string.Format("{0}_{1}", _clanOwnerId, _startClanWarsDate);
            }
        }

        return _result;
    }

    /// <summary>
    /// Resets both capture counts, then rebuilds them and the two scores from every capture point.
    /// Each MYTEAM point adds its sampled score to GetScore(true), and each ENEMY point adds its
    /// sampled score to GetScore(false); unowned points add nothing. The int cast drops fractions,
    /// so 120.9 becomes 120.
    /// </summary>
    private void UpdateClanWarScore(ClanWarsData _clanWarsData)
    {
        float _capturedTeam1Score = 0;
        float _capturedTeam2Score = 0;

        DateTime _serverTime = TimeManager.Instance.GetServerTime();

        MyTeamCapturePoints = 0;
        EnemyTeamCapturePoints = 0;

        for(int i = 0; i < ClanWarGraph.clanWarsCapturePoints.Length; i++)
        {
            ClanWarsCapturePoint _capturePoint = ClanWarGraph.clanWarsCapturePoints[i];

            float _score = _capturePoint.GetScore(capturePointsScoreSampleTime, _serverTime);
            if(_capturePoint.Owner == CapturePointOwner.MYTEAM)
            {
                _capturedTeam1Score += _score;
                MyTeamCapturePoints++;
            }
            else if(_capturePoint.Owner == CapturePointOwner.ENEMY)
            {
                _capturedTeam2Score += _score;
                EnemyTeamCapturePoints++;
            }
        }

        float _updatedTeam1Score = _clanWarsData.GetScore(true) + _capturedTeam1Score;
        float _updatedTeam2Score = _clanWarsData.GetScore(false) + _capturedTeam2Score;

        MyTeamScore = (int)_updatedTeam1Score;
        EnemyTeamScore = (int)_updatedTeam2Score;
    }

    /// <summary>
    /// Sums the multipliers of points owned by the requested side, each truncated to an int first:
    /// owned multipliers 1.5 and 2.0 give 1 + 2 = 3. Returns zero when no graph is loaded.
    /// </summary>
    public int GetScoresPerSampleTime(bool _myTeam)
    {
        int _result = 0;

        int _myTeamScoreBonus = 0;
        int _enemyTeamScoreBonus = 0;

        if(ClanWarGraph != null && ClanWarGraph.clanWarsCapturePoints != null)
        {
            for(int i = 0; i < ClanWarGraph.clanWarsCapturePoints.Length; i++)
            {
                ClanWarsCapturePoint _capturePoint = ClanWarGraph.clanWarsCapturePoints[i];

                int _capturePointScoreBonus = 0;
                if(_capturePoint.Owner == CapturePointOwner.MYTEAM)
                {
                    _capturePointScoreBonus = (int)_capturePoint.MyTeamOptions.multiplier;
                    _myTeamScoreBonus += _capturePointScoreBonus;
                }
                else if(_capturePoint.Owner == CapturePointOwner.ENEMY)
                {
                    _capturePointScoreBonus = (int)_capturePoint.EnemyTeamOptions.multiplier;
                    _enemyTeamScoreBonus += _capturePointScoreBonus;
                }
            }
        }

        if(_myTeam)
        {
            _result = _myTeamScoreBonus;
        }
        else
        {
            _result = _enemyTeamScoreBonus;
        }

        return _result;
    }

    public bool CheckIfWarIsStarted()
    {
        return TimeLeftInSeconds() <= (clanWarDurationInHours - clanWarPreviewDurationInHours) * 3600;
    }

    /// <summary>
    /// Uses the war's own tier when data exists; otherwise it maps the clan tier to row 0, 1 or 2.
    /// The war tier is used directly as the row index. Resource types other than the three tokens
    /// give 0. Example: TIER3 with no data and a gold token reads row 2, column 2, giving 10.
    /// </summary>
    public int GetMaxWinningResources(ResourceTypes _type)
    {
        int _result = 0;

        int _tier = 0;
        if(GetClanWarData() != null)
        {
            _tier = GetClanWarData().GetCurrentWarTier();
        }
        else
        {
            switch(GetCurrentClanTier())
            {
                case ClanTier.TIER1:
                    _tier = 0;
                    break;
                case ClanTier.TIER2:
                    _tier = 1;
                    break;
                case ClanTier.TIER3:
                    _tier = 2;
                    break;
                default:
                    _tier = 0;
                    break;
            }
        }

        switch(_type)
        {
            case ResourceTypes.TOKEN_MULTIPLAYER_WOOD:
                _result = MAX_WINNNING_PRIZES[_tier][INDEX_FOR_BRONZE_TOKEN];
                break;
            case ResourceTypes.TOKEN_MULTIPLAYER_SILVER:
                _result = MAX_WINNNING_PRIZES[_tier][INDEX_FOR_SILVER_TOKEN];
                break;
            case ResourceTypes.TOKEN_MULTIPLAYER_GOLD:
                _result = MAX_WINNNING_PRIZES[_tier][INDEX_FOR_GOLD_TOKEN];
                break;
        }

        return _result;
    }

    /// <summary>
    /// A second call while a start is running is ignored. The state becomes Searching before the
    /// server request. The callback's second value is false only when there is no clan or when the
    /// search failed for a reason other than an already started war.
    /// </summary>
    public void TryToStartClanWars(Action<bool, bool> _clanWarsStarted = null)
    {
        if(IsStartingAClanWars()) return;

        EventTracker.Instance.ClanWarActivated();
        isStartingAClanWars = true;

        ChangeClanWarsState(ClanWarState.Searching);

        StartCoroutine(TryToStartClanWarsCoroutine(_clanWarsStarted));
    }

    /// <summary>
    /// When the search fails because a war already runs, details are fetched instead of resetting
    /// to None. A found match waits for setup to finish. A successful search with no match leaves
    /// the state at Searching.
    /// </summary>
    private IEnumerator TryToStartClanWarsCoroutine(Action<bool, bool> _clanWarsStarted = null)
    {
        if(!Clan.HasClan)
        {
            if(_clanWarsStarted != null) _clanWarsStarted(false, false);
            yield break;
        }

        string _teamId = Clan.Current.teamId;

        ClanTier _clanTier = GetCurrentClanTier();

        Log("Star Clan Wars {0} ClanTier: {1} Default DeadZone: {2} Default Score Clamp: {3}",
            _teamId,
            _clanTier,
            defaultDeadZone,
            defaultScoreClamp);

        bool _findClandWarsRequestEnded = false;
        bool clanWarsFound = false;
        bool _findClanWarsSucceded = false;
        bool _isAClanWarStarted = false;

        // Debug builds and the developer menu use the development power delta, which defaults to
        // 9999999.
        bool isDebug = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;
        int powerDelta = !isDebug ? matchmakingMaxPowerDelta : matchmakingMaxPowerDeltaDevelopment;

        GFFOnlineManager.Instance.ClanWarsFindAMatch(_teamId, powerDelta, delegate (bool _clanWarsFound, bool _succeded, bool _errorByClanWarStarted)
        {
            _findClandWarsRequestEnded = true;
            clanWarsFound = _clanWarsFound;
            _findClanWarsSucceded = _succeded;
            _isAClanWarStarted = _errorByClanWarStarted;

            Log("ClanWarsFindAMatch: Succeded: {0} Clan Wars Found: {1}", _succeded, _clanWarsFound);
        });

        while(!_findClandWarsRequestEnded)
        {
            yield return null;
        }

        if(!_findClanWarsSucceded)
        {
            isStartingAClanWars = false;
            if(_isAClanWarStarted)
            {
                GetClanWarsDetails();
            }
            else
            {
                ChangeClanWarsState(ClanWarState.None);
            }

            if(_clanWarsStarted != null) _clanWarsStarted(false, _isAClanWarStarted);
            yield break;
        }

        if(clanWarsFound)
        {
            bool _setupClanWarsFinished = false;
            SetupClanWars(delegate (bool _success)
            {
                _setupClanWarsFinished = true;
                if(_clanWarsStarted != null) _clanWarsStarted(_success, true);
            });

            while(!_setupClanWarsFinished)
            {
                yield return null;
            }
        }
        else
        {
            if(_clanWarsStarted != null) _clanWarsStarted(false, true);
        }

        isStartingAClanWars = false;
    }

    /// <summary>
    /// Builds one arena config per capture point. Side 1 values come from the point itself and side
    /// 2 values from its mirrored point, both read for the clan's tier. Once the server accepts the
    /// setup, details are fetched to enter the war.
    /// </summary>
    private void SetupClanWars(Action<bool> _clanWarsStarted = null)
    {
        if(!Clan.HasClan)
        {
            if(_clanWarsStarted != null) _clanWarsStarted(false);
            return;
        }

        string _teamId = Clan.Current.teamId;

        ClanTier _clanTier = GetCurrentClanTier();

        Log("Setup the Clan Wars because the matchmaking succeded");
        List<ClanWarArenaConfig> _configs = new List<ClanWarArenaConfig>();
        ClanWarsGraph _graph = SearchGraph(DEFAULT_CLAN_WAR_GRAPH);
        for(int i = 0; i < _graph.CapturePointsCount(); i++)
        {
            ClanWarsCapturePoint _capturePoint = _graph.GetCapturePoint(i);
            ClanWarsCapturePoint _mirroredCapturePoint = _graph.GetCapturePoint(_capturePoint.GetMirroredGraphIndex());
            ClanWarArenaConfig _config = new ClanWarArenaConfig(i);

            _config.clamp1 = _capturePoint.GetScoreClamp(_clanTier);
            _config.clamp2 = _mirroredCapturePoint.GetScoreClamp(_clanTier);

            _config.deadZone1 = _capturePoint.GetDeadZone(_clanTier);
            _config.deadZone2 = _mirroredCapturePoint.GetDeadZone(_clanTier);

            _config.multiplier1 = _capturePoint.GetScoreMultiplier();
            _config.multiplier2 = _mirroredCapturePoint.GetScoreMultiplier();

            _config.fame1 = _capturePoint.clanFameReward;
            _config.fame2 = _mirroredCapturePoint.clanFameReward;

            Log("New capture point {0}: {1}", i, _config);
            _configs.Add(_config);
        }

        int _currentClanWarsCompatVersion = GameFSM.Instance.clanWarsCompatVersion;

        // The clan tier is sent as its integer enum value, together with the default dead zone and
        // score clamp.
        GFFOnlineManager.Instance.ClanWarsSetupMatch(_teamId, _currentClanWarsCompatVersion, (int)_clanTier, defaultDeadZone, defaultScoreClamp, _configs, delegate (bool _success)
        {
            Log("ClanWarsSetupMatch Success: {0}", _success);
            if(_success)
            {
                GetClanWarsDetails();
            }

            if(_clanWarsStarted != null) _clanWarsStarted(_success);
        });
    }

    /// <summary>
    /// Sends the same per-point configs as SetupClanWars under a "TEST_TEMPLATE_n" team id, where n
    /// is the tier's enum value plus one, and ignores the result.
    /// </summary>
    public void GenerateTemplate(ClanTier clanTier)
    {
        int _clanTier = (int)clanTier;
        string _teamId = string.Format("TEST_TEMPLATE_{0}", _clanTier + 1);

        int _currentClanWarsCompatVersion = GameFSM.Instance.clanWarsCompatVersion;

        ClanWarsGraph _graph = SearchGraph(DEFAULT_CLAN_WAR_GRAPH);

        List<ClanWarArenaConfig> _configs = new List<ClanWarArenaConfig>();
        for(int i = 0; i < _graph.CapturePointsCount(); i++)
        {
            ClanWarsCapturePoint _capturePoint = _graph.GetCapturePoint(i);
            ClanWarsCapturePoint _mirroredCapturePoint = _graph.GetCapturePoint(_capturePoint.GetMirroredGraphIndex());
            ClanWarArenaConfig _config = new ClanWarArenaConfig(i);

            _config.clamp1 = _capturePoint.GetScoreClamp(clanTier);
            _config.clamp2 = _mirroredCapturePoint.GetScoreClamp(clanTier);

            _config.deadZone1 = _capturePoint.GetDeadZone(clanTier);
            _config.deadZone2 = _mirroredCapturePoint.GetDeadZone(clanTier);

            _config.multiplier1 = _capturePoint.GetScoreMultiplier();
            _config.multiplier2 = _mirroredCapturePoint.GetScoreMultiplier();

            _config.fame1 = _capturePoint.clanFameReward;
            _config.fame2 = _mirroredCapturePoint.clanFameReward;

            _configs.Add(_config);
        }

        GFFOnlineManager.Instance.ClanWarsSetupMatch(_teamId, _currentClanWarsCompatVersion, _clanTier, defaultDeadZone, defaultScoreClamp, _configs, delegate (bool success) { });
    }

    /// <summary>
    /// Forcing skips the state check, so a war saved from an earlier session can be finished while
    /// the local state is still None. When a finish is already running, or the state is neither war
    /// nor results without force, the callback runs at once.
    /// </summary>
    private void TryToFinishClanWar(bool _forceFinish, Action _finishClanWarsCallback)
    {
        if(IsFinishingAClanWars())
        {
            if(_finishClanWarsCallback != null) _finishClanWarsCallback();
            return;
        }
        
        Log("TryToFinishClanWar ClanWarState: {0} ForceFinish: {1}", ClanWarState, _forceFinish);
        if(ClanWarState == ClanWarState.InWar || ClanWarState == ClanWarState.CalculateWarResults || _forceFinish)
        {
            isFinishingClanWars = true;
            StartCoroutine(GetFinishedClanWarsHistory(_forceFinish, delegate ()
            {
                if(_finishClanWarsCallback != null) _finishClanWarsCallback();
            }));
        }
        else
        {
            if(_finishClanWarsCallback != null) _finishClanWarsCallback();
        }
    }

    /// <summary>
    /// Without a clan, the flag is cleared and the callback runs at once. Otherwise it requests
    /// match history with arguments 1 and 0 and finishes the war from the first entry; an empty or
    /// failed reply leaves the current data untouched.
    /// </summary>
    private IEnumerator GetFinishedClanWarsHistory(bool _forceFinish, Action _finishClanWarsCallback)
    {
        if(!Clan.HasClan)
        {
            isFinishingClanWars = false;
            if(_finishClanWarsCallback != null) _finishClanWarsCallback();
            yield break;
        }

        bool _clanWarHistoryRequestEnd = false;

        GFFOnlineManager.Instance.ClanWarsGetMatchHistory(Clan.Current.teamId, 1, 0, delegate (List<ClanWarHistory> result, bool success)
        {
            _clanWarHistoryRequestEnd = true;

            if(success && result != null && result.Count > 0)
            {
                FinishClanWars(result[0], _forceFinish);
            }
        });

        while(!_clanWarHistoryRequestEnd)
        {
            yield return null;
        }

        isFinishingClanWars = false;
        Log("[ClanWarManager] Clan war finished");

        if(_finishClanWarsCallback != null) _finishClanWarsCallback();
    }

    /// <summary>
    /// The graph is dropped in both cases. Only a history entry whose start date equals the saved
    /// war start closes this war. In that case the data becomes the previous war marked Ended, the
    /// outcome is tracked, a new empty object becomes current, the state goes to Ended and the end
    /// notice is armed. Otherwise the saved data is just replaced. The game is saved either way.
    /// </summary>
    private void FinishClanWars(ClanWarHistory _history, bool _forceFinish)
    {
        ClanWarGraph = null;
        clanWarGraphConfigured = false;

        if(_history.startDate == clanWarsData.serverDetails.extraData.warStartedAt)
        {
            GameFSM.gameData.previousClanWarsData = FillClanWarDataWithHistory(_history, clanWarsData);
            GameFSM.gameData.previousClanWarsData.clanWarState = ClanWarState.Ended;

            if(GameFSM.gameData.previousClanWarsData != null &&
                GameFSM.gameData.previousClanWarsData.serverDetails != null)
            {
                // Only a strictly higher score counts as a win, so a tie counts as not won.
                bool _weWon = GameFSM.gameData.previousClanWarsData.serverDetails.yourScore
                    > GameFSM.gameData.previousClanWarsData.serverDetails.enemyScore;
                EventTracker.Instance.ClanWarEnded(_weWon);
            }

            CreateNewClanWarsData();
            ChangeClanWarsState(ClanWarState.Ended);

            EnableEndWarNotification();
        }
        else
        {
            CreateNewClanWarsData();
        }

        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Writes into the given object and returns it, so the previous-war data and the current data
    /// are the same object until CreateNewClanWarsData replaces the current one. The local team is
    /// at index 1 when that team's id matches the clan, otherwise at index 0. Arenas are set to
    /// null, leaving only team totals and rewards.
    /// </summary>
    private ClanWarsData FillClanWarDataWithHistory(ClanWarHistory _history, ClanWarsData _clanWarsData)
    {
        ClanWarsData _result = _clanWarsData;
        if(!Clan.HasClan) return _result;

        int _myTeamIndex = 0;
        int _enemyTeamIndex = 1;

        if(_history.teams[1].teamId == Clan.Current.teamId)
        {
            _myTeamIndex = 1;
            _enemyTeamIndex = 0;
        }

        _result.serverDetails.yourScore = _history.teams[_myTeamIndex].warPoints;
        _result.serverDetails.enemyScore = _history.teams[_enemyTeamIndex].warPoints;

        _result.serverDetails.extraData.maxFame = _history.maxFame;
        _result.serverDetails.extraData.maxXP = _history.maxXP;

        _result.serverDetails.fame = _history.fame;
        _result.serverDetails.xp = _history.xp;

        _result.serverDetails.extraData.teams = _history.teams;

        _result.serverDetails.extraData.arenas = null;

        return _result;
    }

    /// <summary>
    /// Returns false while an end-of-war notice is pending, from EnableEndWarNotification until
    /// DisableEndWarNotification.
    /// </summary>
    public bool CheckIfEndWarIsNotificated()
    {
        return endClanWarNotificated;
    }

    public void DisableEndWarNotification()
    {
        endClanWarNotificated = true;
    }

    public void EnableEndWarNotification()
    {
        endClanWarNotificated = false;
    }

    /// <summary>
    /// Stores the first history entry as the ended previous war when one arrives, then cancels the
    /// current war. The callback receives true even when the history request fails.
    /// </summary>
    private void CreateLastClanWarsDataForNonActiveWar(Action<bool> _callback)
    {
        GFFOnlineManager.Instance.ClanWarsGetMatchHistory(Clan.Current.teamId, 1, 0, delegate (List<ClanWarHistory> result, bool success)
        {
            if(success && result != null && result.Count > 0)
            {
                GameFSM.gameData.previousClanWarsData = FillClanWarDataWithHistory(result[0], clanWarsData);
                GameFSM.gameData.previousClanWarsData.clanWarState = ClanWarState.Ended;
            }

            CancelClanWars();
            _callback(true);
        });
    }

    private void GameFSM_OnOnlineInitialized()
    {
        Initialize();
    }

    /// <summary>
    /// Requires a loaded graph. The owner is read before the new score is applied, so it can be
    /// compared with the owner afterwards. The counters are adjusted for the change, but
    /// UpdateClanWarScore then resets and recounts both totals from every capture point, so that
    /// recount decides the final values.
    /// </summary>
    private void ArenaStateChangeCallback(int _arenaIndex, int _score, float _heat1, float _heat2)
    {
        CapturePointOwner _previousOwner = ClanWarGraph.GetCapturePoint(_arenaIndex).Owner;

        Log("Arena State Change Message Received: {0} New Score: {1}", _arenaIndex, _score);
        ClanWarsCapturePoint _capturePoint = UpdateCapturePointScore(_arenaIndex, _score, TimeManager.Instance.GetServerTime());
        UpdateCapturePointHeat(_arenaIndex, _heat1, _heat2);

        if(_capturePoint.Owner == CapturePointOwner.NONE)
        {
            if(_previousOwner == CapturePointOwner.MYTEAM)
            {
                MyTeamCapturePoints--;
            }else if(_previousOwner == CapturePointOwner.ENEMY)
            {
                EnemyTeamCapturePoints--;
            }
        }
        else if(_capturePoint.Owner == CapturePointOwner.MYTEAM)
        {
            MyTeamCapturePoints++;
            if(_previousOwner == CapturePointOwner.ENEMY)
            {
                EnemyTeamCapturePoints--;
            }
        }
        else if(_capturePoint.Owner == CapturePointOwner.ENEMY)
        {
            EnemyTeamCapturePoints++;
            if(_previousOwner == CapturePointOwner.MYTEAM)
            {
                MyTeamCapturePoints--;
            }
        }

        UpdateClanWarScore(clanWarsData);

        if(OnCapturePointChanged != null)
        {
            OnCapturePointChanged(_capturePoint);
        }
    }

    /// <summary>
    /// Only system messages are handled. All of them are dropped while a request, start, finish or
    /// initialization is running, and a war event that arrives then is not replayed later.
    /// </summary>
    private void ClanChatMessage(ClanMessage _clanMessage)
    {
        if(_clanMessage.Type == ClanMessage.MessageType.System)
        {
            if(IsRequestingDetails() || IsStartingAClanWars() || IsFinishingAClanWars() || IsInitializing())
            {
                Log("[ClanWarsManager] Ignoring message of type: {0} IsRequestingDetails:{1} IsStartingAClanWars:{2} IsFinishingAClanWars:{3} IsInitializing:{4}",
                    _clanMessage.SubType,
                    IsRequestingDetails(),
                    IsStartingAClanWars(),
                    IsFinishingAClanWars(),
                    IsInitializing());
                return;
            }

            if(_clanMessage.SubType == ClanMessage.MessageSubType.ClanWarStarted)
            {
                Log("ChatMessageReceived: {0}", _clanMessage.SubType);
                // A war-started message loads details only once initialization has finished and
                // the manager is not already in war or preview.
                bool _isNoInWar = ClanWarState != ClanWarState.InWar && ClanWarState != ClanWarState.InPreview;
                if(initialized && _isNoInWar)
                {
                    GetClanWarsDetails();
                }
                else
                {
                    Log("ChatMessageReceived: Ignoring ClanWarStartedMessage isNotInWar: {0} ClanWarState: {1} initialized {2}",
                        _isNoInWar,
                        ClanWarState,
                        initialized);
                }
            }
            else if(_clanMessage.SubType == ClanMessage.MessageSubType.ClanWarFinished)
            {
                Log("ChatMessageReceived: {0}", _clanMessage.SubType);
                // Not forced, so the war is finished only when the local state is InWar or
                // CalculateWarResults.
                TryToFinishClanWar(false, null);
            }
            else if(_clanMessage.SubType == ClanMessage.MessageSubType.ClanWarSearching)
            {
                Log("ChatMessageReceived: {0}", _clanMessage.SubType);
                ChangeClanWarsState(ClanWarState.Searching);
            }
            else if(_clanMessage.SubType == ClanMessage.MessageSubType.ClanWarCancelled)
            {
                Log("ChatMessageReceived: {0}", _clanMessage.SubType);
                ChangeClanWarsState(ClanWarState.None);
            }
            else
            {
                Log("ChatMessageReceived: Clan wars not listening messages of type {0}", _clanMessage.SubType);
            }
        }
    }

    /// <summary>
    /// A new order from a player who already has one replaces that player's first entry, and the
    /// old target's capture point is refreshed. Otherwise the order is appended. Listeners get the
    /// new target index.
    /// </summary>
    private void OrderToACapturePoint(ClanWarDetails.WarOrder _order)
    {
        bool _moved = false;
        for (int i = 0; i < MyTeam.orders.Count; i++) {
            if (MyTeam.orders[i].playerId == _order.playerId) {
                ClanWarDetails.WarOrder _lastOrder = MyTeam.orders[i];
                MyTeam.orders[i] = _order;

                ClanWarGraph.clanWarsCapturePoints[_lastOrder.targetIndex].ForceRefresh();

                _moved = true;
                break;
            }
        }

        if(!_moved)
        {
            MyTeam.orders.Add(_order);
        }

        if(OnOrderReceive != null) OnOrderReceive(_order.targetIndex);
    }

    private void InternetConnectionLost()
    {
        if(ClanWarState == ClanWarState.InWar)
        {
            PauseClanWars();
        }
    }

    /// <summary>
    /// Only clan-action messages are parsed, and a leave action resets all war state.
    /// Deserialization errors are swallowed and the message is ignored.
    /// </summary>
    private void OnOnlineMessageReceive (OnlineMessage _message)
    {
        if(_message.messageType == OnlineMessageType.TYPE_CLAN_ACTION)
        {
            try
            {
                OnlineMessageClanAction action = GFFSerializator<OnlineMessageClanAction>.Deserialize(_message.body, Newtonsoft.Json.TypeNameHandling.None);
                if(action.actionType == OnlineMessageClanAction.ACTION_TYPE_LEAVE)
                {
                    ResetAndCleanClanWar();
                }
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// Maps member count to tier: 40 to 50 gives TIER3, 20 to 39 gives TIER2, and any other count,
    /// such as 12, 5 or 60, gives TIER1. CANT_PLAY is returned only when there is no clan.
    /// </summary>
    public ClanTier GetCurrentClanTier()
    {
        ClanTier result = ClanTier.CANT_PLAY;

        if (!Clan.HasClan) 
            return result;

        int _clanMembersCount = Clan.Current.members.Count;

        if (_clanMembersCount >= TIER_3_MEMBERS[0] && _clanMembersCount <= TIER_3_MEMBERS[1])
        {
            result = ClanTier.TIER3;
        }
        else if (_clanMembersCount >= TIER_2_MEMBERS[0] && _clanMembersCount <= TIER_2_MEMBERS[1])
        {
            result = ClanTier.TIER2;
        }
        else if (_clanMembersCount >= TIER_1_MEMBERS[0] && _clanMembersCount <= TIER_1_MEMBERS[1])
        {
            result = ClanTier.TIER1;
        }
        else
        {
            result = ClanTier.TIER1;
        }

        return result;
    }

    /// <summary>
    /// Returns the first graph with a matching id, or null when none matches.
    /// </summary>
    private ClanWarsGraph SearchGraph(string _graphId)
    {
        ClanWarsGraph _result = null;

        for(int i = 0; i < availableGraphs.Length; i++)
        {
            if(availableGraphs[i].graphId == _graphId)
            {
                _result = availableGraphs[i];
                break;
            }
        }

        return _result;
    }

    public bool IsRequestingDetails()
    {
        return isRequestingClanWarDetails;
    }

    private bool IsStartingAClanWars()
    {
        return isStartingAClanWars;
    }

    private bool IsFinishingAClanWars()
    {
        return isFinishingClanWars;
    }

    private bool IsInitializing()
    {
        return isInitializing;
    }

    private void Log(string _msg, params object[] _params)
    {
        if(showLogs)
        {
        }
    }

    /// <summary>
    /// Loads the multiplayer event by its fixed name; callers modify the returned object directly.
    /// </summary>
    public ClanWarMultiplayerEvent LoadClanWarsMultiplayerEvent()
    {
        return MultiplayerEvent.LoadEvent<ClanWarMultiplayerEvent>(MULTIPLAYER_EVENT_CLANWARS_NAME);
    }
}

/*
 * Tracks multiplayer events and incoming match results for the player. Event definitions come from
 * two sources: the set built into the app, loaded in Awake, and a set rebuilt from a server
 * collection by RetrieveMultiplayerEventsBoardEntries; lookups check the local set first, then the
 * server one. ForceCheckForNewMultiplayerResults asks the online manager for results, filters them
 * into a pending list and raises OnNewMultiplayerResultsRequestEnds.
 * ProcessAndRetrieveNewMultiplayerResults later trims the saved results log, registers the pending
 * results, applies fame and clears that list. Detailed match results are read from a local file or
 * downloaded and then cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;
using GameSparks.Api.Responses;

public class MultiplayerEventsController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; other code reaches the controller through it.
    /// </summary>
    public static MultiplayerEventsController Instance;
    // Todos los eventos multijugador definidos en la app.
    private MultiplayerEvent[] localMultiplayerEvents;
    // Todos los eventos multijugador coleccionados del servidor.
    private MultiplayerEvent[] serverCachedEvents;
    // Lista de los nuevos resultados en multijugador.
    private List<MatchResultSummary> listOfNewMatchResults = new List<MatchResultSummary>();

    private static readonly bool CONSUME_RESULTS_FROM_SERVER = true;
    /// <summary>
    /// The same mode is used to load, download and save match result files, so stored files stay
    /// readable.
    /// </summary>
    private static readonly ConversionMode CONVERSION_MODE = ConversionMode.Compressed;
    private static readonly string MULTIPLAYER_EVENTS_BOARD_COLLECTION_NAME = "multiPlayerEventsBoard";

    /// <summary>
    /// Cap on the saved results log; when new results would push the log past it, the oldest
    /// entries at the end of the log copy are removed first.
    /// </summary>
    public int maxResultsSummariesLogLength = 30;

    /// <summary>
    /// Raised after each results request, whether it failed or not; OnDestroy sets it to null,
    /// dropping every subscriber.
    /// </summary>
    public static event Action OnNewMultiplayerResultsRequestEnds;

    private void Awake()
    {
        Instance = this;
        localMultiplayerEvents = MultiplayerEvent.LoadAllEvents();

        // Only the local set exists at this point; the server set is cleared after it is
        // retrieved. Nothing happens if TimeManager is not created yet.
        ClearExpiredMultiplayerEventsData(true);
    }

    private void Start() { }

    private void OnDestroy()
    {
        Instance = null;
        OnNewMultiplayerResultsRequestEnds = null;
    }    

    /// <summary>
    /// Counts events that have saved player data which IsOutdated reports as outdated. Local events
    /// also need HasEnded to return zero or less, and server events need HasExpired to be false.
    /// Events with no saved data are never counted.
    /// </summary>
    public int GetOutdadedEvents()
    {
        int count = 0;
        DateTime? dateTime = new DateTime?(TimeManager.Instance.GetServerTime());
        foreach (MultiplayerEvent mpEvent in localMultiplayerEvents)
        {
            MultiplayerEventData mpEventData = GameFSM.gameData.SearchMultiplayerEvent(mpEvent.GetName());
            UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();
            if (mpEventData == null || !(mpEventData.IsOutdated(userInfo, mpEvent) && mpEvent.HasEnded(dateTime) <= 0.0))
                continue;
            ++count;
        }
        if (serverCachedEvents != null)
        {
            foreach (MultiplayerEvent mpEvent in serverCachedEvents)
            {
                MultiplayerEventData mpEventData = GameFSM.gameData.SearchMultiplayerEvent(mpEvent.GetName());
                UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();
                if (mpEventData == null || !(mpEventData.IsOutdated(userInfo, mpEvent) && !mpEvent.HasExpired(dateTime)))
                    continue;
                ++count;
            }
        }
        return count;
    }

    public MultiplayerEvent[] GetAllLocalEvents()
    {
        return localMultiplayerEvents;
    }

    public MultiplayerEvent[] GetCachedEventsFromServer()
    {
        return serverCachedEvents;
    }

    /// <summary>
    /// Linear search by name; returns the first match, or null when nothing matches or the set is
    /// not loaded.
    /// </summary>
    public MultiplayerEvent GetLocalEvent(string _id)
    {
        MultiplayerEvent _multiplayerEvent = null;
        if (localMultiplayerEvents != null)
        {
            for (int i = 0; i < localMultiplayerEvents.Length; i++)
            {
                if (localMultiplayerEvents[i].GetName() == _id)
                {
                    _multiplayerEvent = localMultiplayerEvents[i];
                    break;
                }
            }
        }
        return _multiplayerEvent;
    }

    public MultiplayerEvent GetCachedEventFromServer(string _id)
    {
        MultiplayerEvent _multiplayerEvent = null;
        if (serverCachedEvents != null)
        {
            for (int i = 0; i < serverCachedEvents.Length; i++)
            {
                if (serverCachedEvents[i].GetName() == _id)
                {
                    _multiplayerEvent = serverCachedEvents[i];
                    break;
                }
            }
        }
        return _multiplayerEvent;
    }

    /// <summary>
    /// A local definition wins over a server one with the same id.
    /// </summary>
    public MultiplayerEvent SearchInLocalAndCachedMultiplayerEventsFromData(MultiplayerEventData _data)
    {
        MultiplayerEvent resultEvent = null;

        resultEvent = GetLocalEvent(_data.eventId);
        if (resultEvent == null)
        {
            resultEvent = GetCachedEventFromServer(_data.eventId);
        }

        return resultEvent;
    }

    private void ClearExpiredMultiplayerEventsData(bool _local)
    {
        // The flag picks which set to scan: true for local, false for the server cache.
        MultiplayerEvent[] multiplayerEvents = !_local ? serverCachedEvents : localMultiplayerEvents;
        if (multiplayerEvents == null || TimeManager.Instance == null)
        {
            return;
        }

        DateTime? nullable = new DateTime?(TimeManager.Instance.GetServerTime());

        for (int i = 0; i < multiplayerEvents.Length; i++)
        {
            MultiplayerEvent mevent = multiplayerEvents[i];
            // Unavailable events are skipped, so their saved data is kept even after expiry.
            if (!mevent.isAvailable)
            {
                continue;
            }
            if (mevent.HasExpired(nullable) && GameFSM.gameData != null)
            {
                GameFSM.gameData.DeleteMultiplayerEvent(mevent.GetName());
            }
        }
    }

    private void CheckForNewMultiplayerResults(bool _consumeInServer)
    {
        // Get new multiplayer results.
        GetNewMultiplayerResults(_consumeInServer, (List<MatchResultSummary> _newResults, bool _thereAreNewResults) =>
        {
            // Register new multiplayer results.
            if (_thereAreNewResults && _newResults != null) {
                // Each result goes through TryRegisterNewMatchResult, which may reject it.
                for (int i = 0; i < _newResults.Count; i++)
                {
                    TryRegisterNewMatchResult(_newResults[i]);
                } 
            }

            // Fires on error too, so listeners can stop waiting.
            if (OnNewMultiplayerResultsRequestEnds != null) {
                OnNewMultiplayerResultsRequestEnds();
            }
        });
    }

    /// <summary>
    /// Adds a result to the pending list only if it is compatible with the current version, not
    /// already pending and not already registered in saved data. The pending check also catches
    /// duplicates inside one batch. Returns whether it was added.
    /// </summary>
    private bool TryRegisterNewMatchResult(MatchResultSummary _summary)
    {
        bool _newAdded = false;
        if (!_summary.IsCompatibleWithCurrentVersion())
        {
            return false;      
        }

        string newResultId = _summary.GetId();
        if (!listOfNewMatchResults.Exists(x => x.GetId() == newResultId) &&
            !GameFSM.gameData.IsMatchResultSummaryAlreadyRegistered(newResultId))
        {
            listOfNewMatchResults.Add(_summary);
            _newAdded = true;
        }

        return _newAdded;
    }

    private void GetNewMultiplayerResults(bool _consumeInServer, Action<List<MatchResultSummary>, bool> _callback)
    {
        GFFOnlineManager.Instance.RetrieveMatchResults(_consumeInServer,
            (LogEventResponse _response, List<MatchResultSummary> _matchResultsSummary) =>
        {
            // On error the list is dropped and the flag is false, so callers register nothing.
            if (_response.HasErrors)
            {
                _callback(null, false);
            }
            else
            {
                _callback(_matchResultsSummary, true);
            }
        });
    }

    /// <summary>
    /// When there is no online manager instance this returns without calling the callback.
    /// </summary>
    private void GetNewOngoingMatches(bool _consumeInServer, ConversionMode _conversionMode, Action<List<OngoingMatch>, bool> _callback)
    {
        if (GFFOnlineManager.Instance == null)
        {
            return;
        }
        GFFOnlineManager.Instance.RetrieveOngoingMatches(_consumeInServer, _conversionMode, (LogEventResponse _response, List<OngoingMatch> _ongoingMatches) =>
        {
            if (_response.HasErrors)
            {
                _callback(null, false);
            }
            else
            {
                _callback(_ongoingMatches, true);
            }
            return;
        });
    }

    public bool ThereAreNewMatchResults()
    {
        return this.listOfNewMatchResults.Count > 0;
    }

    /// <summary>
    /// Returns a copy of the pending results and, through the out parameter, a copy of the saved
    /// log, both sorted newest first. With _process false nothing is changed and the fame
    /// difference is zero.
    /// </summary>
    public List<MatchResultSummary> ProcessAndRetrieveNewMultiplayerResults(bool _process, out List<MatchResultSummary> _matchResultsLogCopy, out int _fameDiff)
    {
        List<MatchResultSummary> listOfNewMatchResultsCopy = new List<MatchResultSummary>(listOfNewMatchResults);
        _fameDiff = 0;

        // Copy results log
        _matchResultsLogCopy = GameFSM.gameData.GetMatchResultsLog();

        if (_process)
        {
            // Process new results and results log.
            int logSizeAfterUpdate = _matchResultsLogCopy.Count + listOfNewMatchResultsCopy.Count;
            int realNumItemsToRemove = maxResultsSummariesLogLength - logSizeAfterUpdate;
            if (realNumItemsToRemove < 0)
            {
                // Clamped to the log size: with 2 logged and 40 new, only those 2 can be removed,
                // and the new results are still registered.
                int numItemsToRemove = Mathf.Clamp(Mathf.Abs(realNumItemsToRemove), 0, _matchResultsLogCopy.Count);
                for (int i = 0; i < numItemsToRemove; i++)
                {
                    // Always takes the last entry of the log copy.
                    int idx = _matchResultsLogCopy.Count - 1;
                    MatchResultSummary removedResult = _matchResultsLogCopy[idx];
                    // This also claims any unclaimed reward before the summary and its file are
                    // deleted.
                    CompletelyRemoveMatchResult(removedResult); // Remove match result summary and rewards
                    _matchResultsLogCopy.RemoveAt(idx); // Remove from the copy so the result is not used in the current unprocessed listOfNewMatchResultsCopy.
                }
            }

            GameFSM.gameData.RegisterMachsResultsInLog(listOfNewMatchResultsCopy);

            // Update fame.
            _fameDiff = GetFameFromResults(listOfNewMatchResultsCopy);
            GameFSM.userSaveGame.GetUserInfo().AddFame(_fameDiff);

            // Cleared only after registering and adding fame; the game is then saved and
            // leaderboards updated for any match.
            listOfNewMatchResults.Clear();
            SaveGameManager.Instance.SaveGame();
            UpdateAllLeaderboardsScores(MultiplayerEvent.LeaderboardUptdateTrigger.ANY_MATCH);
        }

        listOfNewMatchResultsCopy.Sort(delegate (MatchResultSummary _x, MatchResultSummary _y)
        {
            // Newer dates sort first: x at 10:00 and y at 10:05 give 300, so y comes before x.
            return (int)(_y.matchDate - _x.matchDate).TotalSeconds;
        });
        _matchResultsLogCopy.Sort(delegate (MatchResultSummary _x, MatchResultSummary _y)
        {
            return (int)(_y.matchDate - _x.matchDate).TotalSeconds;
        });

        return listOfNewMatchResultsCopy;
    }

    private int GetFameFromResults(List<MatchResultSummary> _results)
    {
        int fame = 0;
        foreach (MatchResultSummary results in _results) {
            // Fame is the sum of the negated attacker differences: diffs of -10 and 4 give 10 - 4
            // = 6.
            fame += -results.attackerFameDiff;
        }
        return fame;
    }

    public void ClaimOnlineMatchReward(MatchResultSummary _summary)
    {
        int realHardCoinsReward = MatchsFactory.Instance.GetHardsCoindsForOnlineMatchs(_summary);
        // Only a positive reward adds coins, but the summary is marked claimed either way.
        if (realHardCoinsReward > 0) {
            GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, realHardCoinsReward, null, false, true, true);
        }
        _summary.rewardClaimed = true;
    }

    public void TryGetMatchResultsFile(string _matchResultUploadId, Action<MatchResult> _onSuccess)
    {
        MatchResult detailedMatchResult = LocalSaveGame<MatchResult>.Load(_matchResultUploadId, CONVERSION_MODE, true);
        // A locally loaded result counts as present only when its winner is set; otherwise it is
        // downloaded.
        if (detailedMatchResult.winner != null) {
            if (_onSuccess != null)
            {
                _onSuccess(detailedMatchResult);
            } 
        }
        else
        {
            GFFOnlineManager.Instance.DownloadFile<MatchResult>(_matchResultUploadId, 
                (GetUploadedResponse _response, MatchResult _matchResult) => {

                // On error or an empty download the callback receives null.
                if (_response.HasErrors || _matchResult == null) {
                    if (_onSuccess != null) {
                        _onSuccess(null);
                    }
                } else {
                    detailedMatchResult = _matchResult;
                    // The download is cached to disk only when saving is enabled; the callback
                    // gets the result either way.
                    if (GameFSM.Instance.EnableSaveGame) {
                        SaveGameManager.Instance.SaveFile<MatchResult>(detailedMatchResult, new ConversionMode?(CONVERSION_MODE), true, _matchResultUploadId);
                    }
                    if (_onSuccess != null) {
                        _onSuccess(detailedMatchResult);
                    }
                }
            }, CONVERSION_MODE);
        }
    }

    public void CompletelyRemoveMatchResult(MatchResultSummary _matchResultSummary)
    {
        // Rewards are claimed first, so removing a summary does not lose them.
        if (!_matchResultSummary.rewardClaimed)
        {
            ClaimOnlineMatchReward(_matchResultSummary);
        }
        GameFSM.gameData.RemoveMatchSummary(_matchResultSummary.GetId());
        LocalSaveGame<MatchResult>.Delete(_matchResultSummary.uploadId, false);
    }

    public void ForceCheckForNewMultiplayerResults() 
    {
        CheckForNewMultiplayerResults(CONSUME_RESULTS_FROM_SERVER);
    }

    public void UpdateAllLeaderboardsScores(MultiplayerEvent.LeaderboardUptdateTrigger _trigger) {

        // A CURRENT_MATCH trigger updates nothing; other triggers update the leaderboard of each
        // local event the player takes part in.
        if (_trigger == MultiplayerEvent.LeaderboardUptdateTrigger.CURRENT_MATCH) {
            return;
        }
        foreach (MultiplayerEvent localMultiplayerEvent in this.localMultiplayerEvents) {
            UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();
            if (!userInfo.IsTakingPartInEvent(localMultiplayerEvent.GetName()))
                continue;
            GFFOnlineManager.Instance.UpdateLeaderboardScore(localMultiplayerEvent, _trigger);
        }
    }

    public void RetrieveMultiplayerEventsBoardEntries(Action<MultiplayerEvent[]> _callback) {
        List<MultiplayerEvent> multiplayersEventsLoadedWithServerData = new List<MultiplayerEvent>();
        // Cleared up front, so after a failed request the callback gets null and server lookups
        // find nothing.
        serverCachedEvents = null;
        GFFOnlineManager.Instance.GetCollection<MultiplayerEventBoardEntry>(MULTIPLAYER_EVENTS_BOARD_COLLECTION_NAME,
            (LogEventResponse _response, MultiplayerEventBoardEntry[] _multiplayerEventsBoardEntries) => {
            if (_response.HasErrors) {
            }
            else {
                for (int i = 0; i < _multiplayerEventsBoardEntries.Length; i++) {
                    // Entries that fail to load as events are left out of the cache.
                    MultiplayerEvent multiplayerEvent = MultiplayerEvent.LoadEvent<MultiplayerEvent>(_multiplayerEventsBoardEntries[i]);
                    if (multiplayerEvent != null) {
                        multiplayersEventsLoadedWithServerData.Add(multiplayerEvent);
                    }
                }
                serverCachedEvents = multiplayersEventsLoadedWithServerData.ToArray();
            }
            // Runs after both outcomes; on error the cache is null and nothing is deleted.
            ClearExpiredMultiplayerEventsData(false);
            if (_callback != null)
            {
                _callback(serverCachedEvents);
            }
        });
    }

    public void RetrieveAndUpdateMultiplayerEvent(MultiplayerEvent _event, Action<bool> _callback) {

        MultiplayerEventBoardEntry multiplayerBoardEntry = null;
        // Events not built from online data need no refresh, so the callback reports success at
        // once.
        if (_event.IsCreatedWithOnlineData()) {            
            GFFOnlineManager.Instance.GetCollectionEntry<MultiplayerEventBoardEntry>(MULTIPLAYER_EVENTS_BOARD_COLLECTION_NAME, _event.GetMultiplayerBoardEntryId(),
                (LogEventResponse _response, MultiplayerEventBoardEntry _entry) => {
                bool success = false;
                if (_response.HasErrors) {
                }
                else {
                    multiplayerBoardEntry = _entry;
                    // On success the entry's data is applied to the event object passed in.
                    _event.UpdateWithMultiplayerEventBoardEntry(multiplayerBoardEntry);
                    success = true;
                }
                if (_callback != null) {
                    _callback(success);
                }
            });
        }
        else if (_callback != null)
        {
            _callback(true);
        }
    }
}

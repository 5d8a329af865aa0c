/*
 * Wraps GameSparks log-event and upload requests for season changes, match results, ongoing
 * matches, leaderboard scores, file transfers and player records, and turns their responses into
 * game objects or plain callbacks. Nearly every public method first checks onlineActivated and
 * GS.Available. When either is false, it calls the callback at once with a shared error object or
 * nulls, so callers get one answer either way. An upload first gets a URL, then a coroutine posts
 * the bytes there, and completion comes back through the static UploadCompleteMessage listener. A
 * download also gets a URL first, then reads the bytes in a coroutine.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleUtils;
using Newtonsoft.Json;

public partial class GameSparksManager : MonoBehaviour
{
    /// <summary>
    /// Acts only when the script data carries SEASON_ENDED. A missing index reads as -1 and a
    /// missing SEASON_END_DATE as 0 before conversion.
    /// </summary>
    void ProcessSeasonResponse(LogEventResponse response)
    {
        if(response.ScriptData != null && response.ScriptData.ContainsKey("SEASON_ENDED"))
        {
            int seasonIndex = response.ScriptData.GetInt("SEASON_ENDED") ?? -1;
            long lSeasonEnd = response.ScriptData.GetLong("SEASON_END_DATE") ?? 0;
            System.DateTime seasonEnd = EpochToDateTime(lSeasonEnd);

            // The stored season state is checked against the league event from MatchsFactory
            // before any live value changes.
            UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();

            // Check the flag has been changed correctly and save the progress if current season has been marked as ended
            if(userInfo.CheckSeasonChangeOperations(MatchsFactory.Instance.leagueEvent, seasonIndex))
            {
                // Live data and the save change only when CheckSeasonChangeOperations accepts the
                // change, so a rejected index leaves both untouched.
                GameFSM.liveData.seasonIndex = seasonIndex;
                GameFSM.liveData.seasonEnd = seasonEnd;

                SaveGameManager.Instance.SaveGame();
            }
        }
    }

    #region RETRIEVE MATCH RESULTS
    /// <summary>
    /// Asks the server for match result summaries, sending the delete flag as 1 or 0. The callback
    /// gets the parsed list only when script data exists. Otherwise, and when offline, it gets a
    /// null list, so callers must test for null rather than for an empty list.
    /// </summary>
    public void RetrieveMatchResults(bool bWantToDeleteResults, Action<LogEventResponse, List<MatchResultSummary>> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_RETRIEVE_MATCH_RESULTS().Set_deleteResults(bWantToDeleteResults ? 1 : 0).Send((response) => 
            {
                if(_onComplete != null && response.ScriptData != null)
                {
                    List<MatchResultSummary> result = new List<MatchResultSummary>();

                    // Each entry of the matchResults list becomes one summary, kept in server
                    // order.
                    List<GSData> matchResultsData = response.ScriptData.GetGSDataList("matchResults");
                    foreach(GSData summaryData in matchResultsData)
                    {
                        result.Add(MatchResultSummary.CreateInstance(summaryData));
                    }

                    _onComplete(response, result);
                }
                else
                {
                    if (_onComplete != null)
                    {
                        _onComplete(response, null);
                    }
                }
            });
        }
        else
        {
            if(_onComplete != null)
            {
                _onComplete(logEventErrorResponse, null);
            }
        }
    }
    #endregion

    #region MULTIPLAYER MATCH LOGIC
    /// <summary>
    /// Stores a match between the two player ids on the server, pointing at a snapshot that was
    /// already uploaded, by its upload id. The response goes straight to the callback.
    /// </summary>
    public void SaveOngoingMatch(string attackerId, string defenderId, string matchSnapshotUploadId, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_SAVE_ONGOING_MATCH()
                .Set_attackerId(attackerId)
                .Set_defenderId(defenderId)
                .Set_matchSnapshotUploadId(matchSnapshotUploadId)
                .Send((response) =>
                {
                    if (_onComplete != null)
                    {
                        _onComplete(response);
                    }
                });
        }
        else
        {
            if(_onComplete != null)
            {
                _onComplete(logEventErrorResponse);
            }
        }
    }

    /// <summary>
    /// Unlike RetrieveMatchResults, every path hands back a list: empty on errors or offline, never
    /// null. The delete flag goes as bool.ToString(), so the server receives "True" or "False".
    /// </summary>
    public void RetrieveOngoingMatches(bool _bWantToDeleteResults, ConversionMode _conversionMode, Action<LogEventResponse, List<OngoingMatch>> _onComplete)
    {
        // One list is shared by every download callback below, so matches appear in the order
        // their downloads finish, not in server order.
        List<OngoingMatch> result = new List<OngoingMatch>();

        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_RETRIEVE_ONGOING_MATCHES()
                .Set_wantToDeleteResults(_bWantToDeleteResults.ToString())
                .Send((response) =>
                {
                    if(response.HasErrors)
                    {
                        if(_onComplete != null)
                        {
                            _onComplete(response, result);
                        }
                    }
                    else
                    {
                        // All parsing and downloading sits inside this check, so with no callback
                        // no snapshot is downloaded.
                        if (_onComplete != null)
                        {
                            List<GSData> ongoingMatchesList = response.ScriptData.GetGSDataList("ongoingMatches");
                            int finishedDownloads = 0;
                            bool bAnyDownloadFailed = false;
                            foreach (GSData data in ongoingMatchesList)
                            {
                                // currentOngoing is declared inside the loop body, so each
                                // download lambda captures its own match object.
                                OngoingMatch currentOngoing = OngoingMatch.CreateInstance(data);

                                // Each download callback counts itself as finished. A snapshot that
                                // fails is left out of the list, and _onComplete fires once, after
                                // the last download, with the error response if any failed.
                                GFFOnlineManager.Instance.DownloadFile<MatchSnapshot>(currentOngoing.matchSnapshotUploadId, (_downloadResponse, _matchSnapshot) => 
                                {
                                    finishedDownloads++;
                                    if(_downloadResponse.HasErrors)
                                    {
                                        bAnyDownloadFailed = true;
                                    }
                                    else
                                    {
                                        currentOngoing.matchSnapshot = _matchSnapshot;
                                        result.Add(currentOngoing);
                                    }

                                    // Invoke the completion callback when all the ongoing matches have been finished to download
                                    if(finishedDownloads == ongoingMatchesList.Count)
                                    {
                                        // Example: for three matches where the second snapshot
                                        // fails, the count reaches 3 on the last callback. The
                                        // result then holds two matches, and the caller gets
                                        // logEventErrorResponse in place of the server response.
                                        _onComplete(bAnyDownloadFailed ? logEventErrorResponse : response, result);
                                    }
                                }, _conversionMode);
                            }

                            // It means that there aren't ongoing matches
                            if(ongoingMatchesList.Count == 0)
                            {
                                // With an empty list no download runs, so this is the only call.
                                // With a non-empty list, the count check above makes the call
                                // instead.
                                _onComplete(response, result);
                            }
                        }
                    }
                });
        }
        else
        {
            if(_onComplete != null)
            {
                _onComplete(logEventErrorResponse, result);
            }
        }
    }

    /// <summary>
    /// Attaches serialized combat simulator data to the ongoing match with the given id.
    /// Serialization happens only on the online path, so offline calls skip it entirely.
    /// </summary>
    public void UpdateCombatSimulationData(string _ongoingMatchId, CombatSimulator.CombatSimulatorData _combatSimulatorData, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            // GFFSerializator turns the data into one string, which travels as a single request
            // field.
            string combatSimulationJson = GFFSerializator<CombatSimulator.CombatSimulatorData>.Serialize(_combatSimulatorData);

            new GameSparks.Api.Requests.LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA()
                .Set_ongoingMatchId(_ongoingMatchId)
                .Set_combatSimulationDataJson(combatSimulationJson)
                .Send((response) =>
                {
                    if (_onComplete != null)
                    {
                        _onComplete(response);
                    }
                });
        }
        else
        {
            if (_onComplete != null)
            {
                _onComplete(logEventErrorResponse);
            }
        }
    }
    #endregion

    #region LEADERBOARD
    /// <summary>
    /// Posts a score with a city name. The raw response, or the shared error response when offline,
    /// goes to the callback.
    /// </summary>
    public void PostToLeaderBoard(long score, string cityName, System.Action<LogEventResponse> _OnLogEventResponse)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_POST_SCORE()
                .Set_CITY_NAME(cityName)
                .Set_SCORE(score)
                .Send((response) =>
                {
                    if (_OnLogEventResponse != null)
                    {
                        _OnLogEventResponse(response);
                    }
                });
        }
        else
        {
            if (_OnLogEventResponse != null)
            {
                _OnLogEventResponse(logEventErrorResponse);
            }
        }
    }
    #endregion

    #region UPLOAD REQUEST
    /// <summary>
    /// Binary files go through the generic upload with the octet-stream content type. The optional
    /// player id and user-info flag pass through unchanged.
    /// </summary>
    public void UploadBinaryFileRequest(string filename, byte[] fileData, Action<UploadCompleteMessage> _OnUploadComplete, string playerID = null, bool updateUserInfo = false)
	{
		UploadFileTypeRequest(filename, "application/octet-stream", fileData, _OnUploadComplete, playerID, updateUserInfo);
    }

    /// <summary>
    /// A successful URL request does not call the callback. It fires later from the listener, when
    /// the server reports the upload complete. When offline or on a URL error, it fires at once
    /// with uploadCompleteErrorMessage.
    /// </summary>
    protected void UploadFileTypeRequest(string filename, string fileType, byte[] fileData, Action<UploadCompleteMessage> _OnUploadComplete, string playerID, bool updateUserInfo)
    {
        if (onlineActivated && GS.Available)
        {
            // The wrapper is declared before it is assigned so the lambda can unsubscribe
            // itself from inside its own body, and out here so a failed upload-URL request can
            // unsubscribe it too.
            Action<UploadCompleteMessage> wrapper = null;
            if (_OnUploadComplete != null)
            {

                wrapper = (_uploadCompleteMessage) => 
                {
                    // The listener is static and hears every upload, so a message for another
                    // file is left to that upload's own wrapper.
                    if (_uploadCompleteMessage.UploadData == null || _uploadCompleteMessage.UploadData.FileName == null
                        || !_uploadCompleteMessage.UploadData.FileName.Contains(filename))
                    {
                        return;
                    }

                    GSData data = _uploadCompleteMessage.ScriptData;
                    if(data != null)
                    {
                        // A true quarantine flag sets the live-data flag. False or missing leaves
                        // it as it was, so this path never clears it.
                        if(data.ContainsKey("quarantine"))
                        {
                            bool bQuarantine = (data.GetBoolean("quarantine") ?? false);
                            if(bQuarantine)
                            {
                                if (GameFSM.liveData != null)
                                {
                                    GameFSM.liveData.quarantine = true;
                                }
                            }
                        }
                    }

                    // The wrapper unsubscribes before the caller's callback runs, so it only ever
                    // handles one upload message, the one for its own file.
                    UploadCompleteMessage.Listener -= wrapper;
                    _OnUploadComplete(_uploadCompleteMessage);
                };

                UploadCompleteMessage.Listener -= wrapper;
                UploadCompleteMessage.Listener += wrapper;
            }

            // The file name travels in the script data and the target player id in the upload
            // data; playerID may be null.
            var initDict = new Dictionary<string, object>();

            initDict["Filename"] = filename;

            GSRequestData uploadData = new GSRequestData();
            uploadData.AddString("targetId", playerID);

            GSRequestData scriptData = new GSRequestData(initDict);

            // With the flag set, a snapshot of the player's profile, resources and highest fighter
            // level goes into the upload data under userInfo, together with an upload time.
            if(updateUserInfo)
            {
                UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();

                IDictionary<string, object> multiplayerEvents = new Dictionary<string, object>();

                // Each multiplayer event is stored as a JSON string under its own key.
                // UploadUserInfo sends the same shape, and DownloadUserInfo parses it back with
                // FromJSON.
                foreach(var kvp in userInfo.GetMultiplayerEvents())
                {
                    multiplayerEvents.Add(kvp.Key, UserInfo.MultiplayerEvent.ToJSON(kvp.Value));
                }

                GSData multiplayerEventsData = new GSData(multiplayerEvents);

                string name = userInfo.GetUserName();
                int playerPower = userInfo.GetPlayerPower();
                int playerXP = userInfo.GetXp();
                int playerLevel = userInfo.GetLevel();
                int playerFame = userInfo.GetFame();
                int playerPrestige = userInfo.GetPrestige();
                string playerNationality = userInfo.nationality;
                GSData playerMultiplayerEvents = multiplayerEventsData;
                int division = userInfo.GetDivision();
                // Players under maintenance report the fixed name "Studio Support" in place of
                // their device name.
                string deviceName = userInfo.IsUnderMaintenance() ? "Studio Support" : userInfo.GetDeviceName();
                string gameVersion = userInfo.gameVersion;
                int compatibilityVersion = userInfo.GetCompatibilityVersion();
                string gladiatorsName = GameFSM.gameData.GetFightersName();
                // The icon index is always sent as 0.
                int iconIndex = 0;
                int gems = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
                int wood = GFFResourcesManager.Instance.GetResource(ResourceTypes.WOOD);
                int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);

                // Holds the highest GetMetaLevel(true) across fighters. With no fighters or no
                // game data it stays 0. Example: levels 3, 7 and 5 give 7.
                int maxGladiatorLevel = 0;
                if(GameFSM.gameData != null)
                {
                    for (int i = 0; i < GameFSM.gameData.fighters.Count; ++i)
                    {
                        int currentLevel = GameFSM.gameData.fighters[i].GetMetaLevel(true);
                        if (currentLevel > maxGladiatorLevel)
                            maxGladiatorLevel = currentLevel;
                    }
                }

                // The season sent here is the multiplayer attack season index, not seasonIndex.
                int seasonIndex = userInfo.multiplayerAttackSeasonIndex;

                IDictionary<string, object> userInfoData = new Dictionary<string, object>() {
                    { "customUserName", name },
                    { "playerPower", playerPower },
                    { "XP", playerXP },
                    { "level", playerLevel },
                    { "fame", playerFame },
                    { "prestige", playerPrestige },
                    { "_a", playerFame }, // Use _a too for backwards compatibility with old versions
                    { "nationality", playerNationality },
                    { "multiplayerEvents", playerMultiplayerEvents },
                    { "division", division },
                    { "deviceName", deviceName },
                    { "gameVersion", gameVersion },
                    { "compatibilityVersion", compatibilityVersion },
                    { "gladiatorsName", gladiatorsName },
                    { "iconIndex", iconIndex },
                    { "gems", gems },
                    { "wood", wood },
                    { "gold", gold },
                    { "maxGladiatorLevel", maxGladiatorLevel },
                    { "seasonIndex", seasonIndex }
                };

                GSData userInfoGSData = new GSData(userInfoData);

                uploadData.Add("userInfo", userInfoGSData);
                                    
                // Milliseconds since the Unix epoch, so 1.5 seconds after it gives 1500.
                // DownloadUserInfo converts its time field using the same unit.
                TimeSpan elapsedTs = DateTime.UtcNow - new DateTime(1970, 1, 1);
                long ellapsedTime = (long)elapsedTs.TotalMilliseconds;
                uploadData.Add("time", ellapsedTime);
            }

            // The script data carrying the file name and the upload data carrying the target and
            // profile go together in one URL request.
            new GetUploadUrlRequest()
                .SetScriptData(scriptData)
                .SetUploadData(uploadData)
                .Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        if (_OnUploadComplete != null)
                        {
                            // No file is posted, so no message will come for this upload.
                            UploadCompleteMessage.Listener -= wrapper;
                            _OnUploadComplete(uploadCompleteErrorMessage);
                        }
                    }
                    else
                    {
                        // The coroutine posts the bytes to the returned URL. The caller hears of
                        // completion only through the listener set up above.
                        StartCoroutine(DoUploadTextFile(fileData, fileType, response.Url, filename));
                    }
                });
        }
        else
        {
            if (_OnUploadComplete != null)
            {
                _OnUploadComplete(uploadCompleteErrorMessage);
            }
        }
    }

    /// <summary>
    /// A null or empty upload id is handled like being offline: no request is sent, and the error
    /// response comes back at once.
    /// </summary>
    public void DeleteFile(string _uploadId, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available && !string.IsNullOrEmpty(_uploadId))
        {
            new LogEventRequest_DELETE_UPLOAD()
                .Set_uploadId(_uploadId)
                .Send((response) =>
                {
                    if(_onComplete != null)
                    {
                        _onComplete(response);
                    }
                });
        }
        else
        {
            if(_onComplete != null)
            {
                _onComplete(logEventErrorResponse);
            }
        }
    }

    /// <summary>
    /// Builds a multipart form with the bytes under the field "file", using the given file name and
    /// content type, then waits for the WWW post to finish.
    /// </summary>
    protected IEnumerator DoUploadTextFile(byte[] fileData, string fileType, string uploadUrl, string filename)
    {
        // Upload post request
        WWWForm form = new WWWForm();
        form.AddField("somefield", "somedata");
        form.AddBinaryData("file", fileData, filename, fileType);
        WWW w = new WWW(uploadUrl, form);
        yield return w;
    }
    #endregion

    #region DOWNLOAD FILE
    /// <summary>
    /// Once the server returns a download URL for the upload id, DoFileDownload fetches the bytes.
    /// A failed URL request reaches the callback with null bytes. Offline calls get
    /// getUploadErrorResponse.
    /// </summary>
    public void DownloadFileRequest(string uploadId, Action<GetUploadedResponse, byte[]> _OnFinishedDownload, bool unzipStream = true)
    {
        if (onlineActivated && GS.Available)
        {
            new GetUploadedRequest()
                .SetUploadId(uploadId)
                .Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        if (_OnFinishedDownload != null)
                        {
                            _OnFinishedDownload(response, null);
                        }
                    }
                    else 
                    {
                        // The download starts only when the returned URL contains the requested
                        // upload id.
                        if (response.Url.Contains(uploadId))
                            StartCoroutine(DoFileDownload(response, _OnFinishedDownload));
                    }
                });
        }
        else
        {
            if (_OnFinishedDownload != null)
            {
                _OnFinishedDownload(getUploadErrorResponse, null);
            }
        }
    }

    protected IEnumerator DoFileDownload(GetUploadedResponse response, Action<GetUploadedResponse, byte[]> _OnFinishedDownload)
    {
        if (response.HasErrors)
        {
            if (_OnFinishedDownload != null)
            {
                _OnFinishedDownload(response, null);
            }
            yield return null;
        }
        else
        {
            WWW www = new WWW(response.Url);
            yield return www;

            if (www.isDone && _OnFinishedDownload != null)
            {
                if (!string.IsNullOrEmpty(www.error))
                    _OnFinishedDownload(getUploadErrorResponse, null);
                else
                    _OnFinishedDownload(response, www.bytes);
            }
        }
    }

    /// <summary>
    /// Looks up a player's upload ids. The callback receives the gameDataId and taskManagerId
    /// values, in that order, and both are null on errors, missing script data or offline.
    /// </summary>
    public void GetPlayerFilesId(string playerId, Action<string, string> _OnComplete)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_GET_PLAYERS_FILES_ID()
                .Set_targetPlayerId(playerId)
                .Send((response) =>
                {
                    string playerUserInfoId = null;
                    string playerTaskManagerId = null;

                    // Write the data that we need from the response
                    if(!response.HasErrors && response.ScriptData != null)
                    {
                        playerUserInfoId = response.ScriptData.GetString("gameDataId");
                        playerTaskManagerId = response.ScriptData.GetString("taskManagerId");
                    }

                    if(_OnComplete != null)
                    {
                        _OnComplete(playerUserInfoId, playerTaskManagerId);
                    }
                });
        }
        else
        {
            if(_OnComplete != null)
            {
                _OnComplete(null, null);
            }
        }
    }
    #endregion

    #region DELETE BATCH UPLOADS
    /// <summary>
    /// Asks the server to remove orphan uploads; the response passes through unchanged.
    /// </summary>
    public void DeleteOrphanFiles(Action<LogEventResponse> _OnCompleted)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_DELETE_ORPHAN_FILES()
                .Send((response) =>
                {
                    if(_OnCompleted != null)
                    {
                        _OnCompleted(response);
                    }
                });
        }
        else
        {
            if(_OnCompleted != null)
            {
                _OnCompleted(logEventErrorResponse);
            }
        }
    }

    /// <summary>
    /// Sends the batch id in a replace request; the response passes through unchanged.
    /// </summary>
    public void ReplaceBatchUpload(string batchId, Action<LogEventResponse> _OnCompleted)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_REPLACE_BATCH_UPLOAD()
                .Set_batchId(batchId)
                .Send((response) =>
                {
                    if(_OnCompleted != null)
                    {
                        _OnCompleted(response);
                    }
                });
        }
        else
        {
            if(_OnCompleted != null)
            {
                _OnCompleted(logEventErrorResponse);
            }
        }
    }

    /// <summary>
    /// Sends fame, power and country without the online check the other methods make. The callback
    /// gets true exactly when the response has no errors.
    /// </summary>
    public void PostFameAndPower(int fame, int power, string country, System.Action<bool> callback)
    {
        LogEventRequest_POST_FAME_AND_POWER request = new LogEventRequest_POST_FAME_AND_POWER();
        request.Set_SCORE1(fame);
        request.Set_SCORE2(power);
        request.Set_COUNTRY(country);
        request.Send((response) =>
        {
            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    #endregion

    #region USERINFO

    /// <summary>
    /// A null user info is handled like being offline. On success, the last online write time is
    /// set to the server time before the callback runs, so the callback already sees it.
    /// </summary>
    public void UploadUserInfo(UserInfo userInfo, System.Action<LogEventResponse> _OnRequestCompleted, string maintenancePlayerId = null)
    {
        if (onlineActivated && GS.Available && userInfo != null)
        {
            IDictionary<string, object> multiplayerEvents = new Dictionary<string, object>();

            foreach(var kvp in userInfo.GetMultiplayerEvents())
            {
                multiplayerEvents.Add(kvp.Key, UserInfo.MultiplayerEvent.ToJSON(kvp.Value));
            }

            GSData multiplayerEventsData = new GSData(multiplayerEvents);

            // gameDataUploadId links this player record to an uploaded game data file, and the
            // multiplayer events go as the JSON-string map built above.
            LogEventRequest_SAVE_USER_INFO request = new LogEventRequest_SAVE_USER_INFO()
                .Set_fame(userInfo.GetFame())
                .Set_level(userInfo.GetLevel())
                .Set_nationality(userInfo.nationality)
                .Set_playerPower(userInfo.GetPlayerPower())
                .Set_XP(userInfo.GetXp())
                .Set_deviceName(userInfo.IsUnderMaintenance() ? "Studio Support" : userInfo.GetDeviceName())
                .Set_customUserName(userInfo.GetUserName())
                .Set_multiplayerEvents(multiplayerEventsData)
                .Set_division(userInfo.GetDivision())
                .Set_force(userInfo.forceMaintenanceUpdate ? "true" : "false")
                .Set_compatibilityVersion(userInfo.GetCompatibilityVersion())
                .Set_gameDataUploadId(userInfo.gameDataUploadId)
                .Set_gameVersion(userInfo.gameVersion)
                .Set_gladiatorsName(GameFSM.gameData.GetFightersName());

            // Only set unique id for game version greater than "v.1.4"
            if(GameFSM.Instance != null && GameFSM.Instance.IsVersionGreater(GameFSM.gameData.gameVersion, "v.1.4"))
            {
                request.Set_deviceId(GFFOnlineManager.Instance.UniqueIdentifier);
            }

            // The maintenance player id is added only when one is given.
            if(maintenancePlayerId != null)
            {
                request.Set_manteinancePlayerId(maintenancePlayerId);
            }

            request.Send((response) =>
                    {
                        if (!response.HasErrors)
                        {
                            userInfo.SetLastTimeWriteOnlineUtc(TimeManager.Instance.GetServerTime());
                        }

                        if (_OnRequestCompleted != null)
                        {
                            _OnRequestCompleted(response);
                        }
                    });
        }
        else
        {
            if(_OnRequestCompleted != null)
            {
                _OnRequestCompleted(logEventErrorResponse);
            }
        }
    }

    /// <summary>
    /// With a null playerId, the request goes without a target player id. Success needs an
    /// error-free response that also has a player entry. An error-free response without one still
    /// yields null and false.
    /// </summary>
    public void DownloadUserInfo(System.Action<UserInfo, bool> _OnRequestCompleted, string playerId)
    {
        if (onlineActivated && GS.Available)
        {
            LogEventRequest_LOAD_USER_INFO request = new LogEventRequest_LOAD_USER_INFO();

            if(playerId != null)
            {
                 request.Set_playerIdTarget(playerId);
            }

            request.Send((response) =>
            {
                UserInfo userInfoResult = null;
                if (!response.HasErrors)
                {
                    // Write the data that we need from the response
                    if (response.ScriptData != null)
                    {
                        GSData playerData = response.ScriptData.GetGSData("player");

                        if (playerData != null)
                        {
                            userInfoResult = new UserInfo();

                            // Each stat is written to both its OLD and its current field with the
                            // same value, and a missing value reads as 0.
                            userInfoResult.OverridePlayerPowerOLD(playerData.GetInt("playerPower") ?? 0);
                            userInfoResult.OverridePlayerPower(playerData.GetInt("playerPower") ?? 0);
                            userInfoResult.OverrideXpOLD(playerData.GetInt("XP") ?? 0);
                            userInfoResult.OverrideXp(playerData.GetInt("XP") ?? 0);
                            userInfoResult.OverrideLevelOLD(playerData.GetInt("level") ?? 0);
                            userInfoResult.OverrideLevel(playerData.GetInt("level") ?? 0);
                            userInfoResult.OverrideFameOLD(playerData.GetInt("fame") ?? 0);
                            userInfoResult.OverrideFame(playerData.GetInt("fame") ?? 0);
                            userInfoResult.OverridePrestigeOLD(playerData.GetInt("prestige") ?? 0);
                            userInfoResult.OverridePrestige(playerData.GetInt("prestige") ?? 0);
                            userInfoResult.nationality = playerData.GetString("nationality");
                            userInfoResult.SetDeviceName(playerData.GetString("deviceName"));
                            userInfoResult.SetUserName(playerData.GetString("customUserName"));
                            userInfoResult.SetUserId(playerData.GetString("playerID"));
                            userInfoResult.SetDivision(playerData.GetInt("division") ?? 0);
                            userInfoResult.SetCountry(playerData.GetString("country") ?? string.Empty);
                            userInfoResult.forceMaintenanceUpdate = playerData.GetBoolean("force") ?? false;
                            userInfoResult.maintenance = playerData.GetBoolean("maintenance") ?? false;
                            userInfoResult.banned = playerData.GetBoolean("banned") ?? false;
                            userInfoResult.compatibilityVersion = playerData.GetInt("compatibilityVersion") ?? 0;
                            userInfoResult.gameDataUploadId = playerData.GetString("gameDataUploadId") ?? string.Empty;
                            // Missing season indexes read as -1, not 0, matching the season
                            // default in ProcessSeasonResponse.
                            userInfoResult.seasonIndex = playerData.GetInt("seasonIndex") ?? -1;
                            userInfoResult.multiplayerAttackSeasonIndex = playerData.GetInt("multiplayerAttackSeasonIndex") ?? -1;

                            // OnLoad runs before the multiplayer events and the write times below
                            // are filled in.
                            userInfoResult.OnLoad();

                            //User Multiplayer events data here only available in the Player's loaded data, not in myUserData. Parse.
                            if(playerData.ContainsKey("multiplayerEvents"))
                            {
                                var multiplayerEventsData = playerData.GetGSData("multiplayerEvents").BaseData;
                                
                                foreach(var kvp in multiplayerEventsData)
                                {
                                    // A value that is not a string, or is not valid event JSON,
                                    // throws and is skipped, so one bad entry does not drop the
                                    // others.
                                    try
                                    {
                                        var multiplayerEvent = UserInfo.MultiplayerEvent.FromJSON((string)kvp.Value);
                                        userInfoResult.multiplayerEvents.Add(kvp.Key, multiplayerEvent); 
                                    }
                                    catch(System.Exception)
                                    {
                                        //NOT VALID MULTIPLAYER EVENT ENTRY
                                    }
                                }
                            }

                            // The time field is milliseconds since the Unix epoch in UTC. For
                            // example, 1500 gives the epoch plus 1.5 seconds, and a missing value
                            // gives the epoch itself. The local and online write times both get
                            // this value.
                            long ticks = playerData.GetLong("time") ?? 0;
                            double timeMilliseconds = Convert.ToDouble(ticks);
                            System.DateTime lastServerTime = (new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).AddMilliseconds(timeMilliseconds);

                            userInfoResult.SetLastTimeWriteLocalUtc(lastServerTime);
                            userInfoResult.SetLastTimeWriteOnlineUtc(lastServerTime);
                        }
                    }
                }

                bool bSuccess = !response.HasErrors && userInfoResult != null;
                if (_OnRequestCompleted != null)
                {
                    _OnRequestCompleted(userInfoResult, bSuccess);
                }
            });
        }
        else
        {
            if (_OnRequestCompleted != null)
            {
                _OnRequestCompleted(null, false);
            }
        }
    }

    /// <summary>
    /// Deletes the stored user info of the target player; areYouSure is always sent as 1.
    /// </summary>
    public void DeleteUserInfo(string _targetPlayerId, Action<LogEventResponse> _OnCompleted)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_DELETE_USER_INFO()
                .Set_areYouSure(1)
                .Set_targetPlayerId(_targetPlayerId)
                .Send((_response) => 
            {
                if(_OnCompleted != null)
                {
                    _OnCompleted(_response);
                }
            });
        }
        else
        {
            if(_OnCompleted != null)
            {
                _OnCompleted(logEventErrorResponse);
            }
        }
    }

	#endregion
}

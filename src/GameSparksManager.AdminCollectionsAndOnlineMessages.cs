/*
 * Wraps server requests for player, ban, update, maintenance, collection and online-message data
 * behind callback methods on the manager. Most methods share one shape: when onlineActivated is
 * set and GS.Available is true they build a typed request, send it, turn the response's ScriptData
 * into plain values and hand them to the callback when the response arrives; otherwise they call
 * the callback at once with a shared error response such as logEventErrorResponse. Server
 * timestamps arrive as milliseconds since the Unix epoch and become UTC DateTime values. Update
 * info parsed here is also written into GameFSM.userSaveGame, and three kinds of incoming script
 * message all end in RecievedOnlineMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using Newtonsoft.Json;



public partial class GameSparksManager : MonoBehaviour {

    #region General
    /// <summary>
    /// Asks the server for the player's country code and passes it on with the raw response. The
    /// code stays empty when the response has errors. When offline, the callback runs immediately
    /// with an empty string and the shared error response.
    /// </summary>
    public void GetPlayerCountry(Action<string, GameSparks.Api.Responses.LogEventResponse> _onComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {

                new LogEventRequest_GET_COUNTRY().Send((response) =>
                {
                    string countryCode = string.Empty;
                    if (!response.HasErrors)
                    {
                        // GetString's result is passed on as is, so a response without a country
                        // key can hand the callback null instead of the empty default.
                        countryCode = response.ScriptData.GetString("country");
                    }


                    if (_onComplete != null) _onComplete(countryCode, response);
                });

                // Returning here stops the offline fallback below from also running, so the
                // callback fires once, from the response handler. The methods below that use
                // nested ifs repeat this return after each Send.
                return;

            }

        if (_onComplete != null) _onComplete(string.Empty, logEventErrorResponse);
    }

    /// <summary>
    /// Reports the server clock as UTC. Null means no request could be made because the client is
    /// offline. A failed request falls back to the local DateTime.UtcNow, so callers can tell the
    /// two cases apart only by the null.
    /// </summary>
    public void GetServerTime(Action<DateTime?> _onComplete)
    {
        if (onlineActivated)
        {
            if (GS.Available)
            {

                new LogEventRequest_GET_SERVER_TIME().Send((response) =>
                {
                    DateTime serverTime = DateTime.UtcNow;

                    if (!response.HasErrors)
                    {
                        // A missing serverTime becomes 0, which yields the Unix epoch itself
                        // rather than the local clock. For example, a value of 1500 gives 1.5
                        // seconds past the epoch.
                        long serverTimeMilliseconds = response.ScriptData.GetLong("serverTime") ?? 0;

                        serverTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        serverTime = serverTime.AddMilliseconds(serverTimeMilliseconds);
                    }

                    if (_onComplete != null) _onComplete(serverTime);
                });
                return;
            }
        }

        if (_onComplete != null) _onComplete(null);
    }

    /// <summary>
    /// Fetches the minimum app version and the forced-update flag. The result starts as "no update
    /// required, play allowed". A successful response with ScriptData overwrites it and stores it
    /// in GameFSM.userSaveGame. A failed response returns the defaults without saving them, and
    /// when offline the previously saved value is returned instead.
    /// </summary>
    public void GetForceUpdate(Action<UpdateInfo, LogEventResponse> _OnComplete)
    {
        UpdateInfo updateInfo = new UpdateInfo();
        updateInfo.isRequired = false;
        updateInfo.minimumVersion = string.Empty;
        updateInfo.playForbidden = false;

        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_GET_FORCE_UPDATE().Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        if (response.ScriptData != null)
                        {
                            string androidGameVersion = null;
                            string forcedUpdateRequested = null;

                            androidGameVersion = response.ScriptData.GetString("AndroidGameVersion");
                            forcedUpdateRequested = response.ScriptData.GetString("AndroidForcedUpdate");

                            // Each field is applied only when its key is present, so a missing key
                            // leaves the default in place.
                            if (androidGameVersion != null)
                                updateInfo.minimumVersion = androidGameVersion;

                            if (forcedUpdateRequested != null)
                            {
                                // Boolean.Parse accepts only true or false, ignoring case and
                                // surrounding whitespace, and throws FormatException for any other
                                // text, so the server value must be one of those words.
                                updateInfo.isRequired = Boolean.Parse(forcedUpdateRequested);

                                if (GameFSM.Instance != null)
                                {
                                    // Play is forbidden only when the update is required and
                                    // IsVersionGreater reports the server's minimum above the
                                    // running gameVersion. Without a GameFSM instance,
                                    // playForbidden stays false even when the update is required.
                                    updateInfo.playForbidden = GameFSM.Instance.IsVersionGreater(androidGameVersion, GameFSM.Instance.gameVersion) && updateInfo.isRequired;
                                }
                            }

                            GameFSM.userSaveGame.updateInfo = updateInfo;
                        }

                        if (_OnComplete != null) _OnComplete(updateInfo, response);
                    }
                    else
                    {
                        if (_OnComplete != null) _OnComplete(updateInfo, response);
                    }
                });

                return;
            }

        if (_OnComplete != null) _OnComplete(GameFSM.userSaveGame.updateInfo, logEventErrorResponse);
    }

    /// <summary>
    /// Applies the same parsing as GetForceUpdate to a GSData block obtained elsewhere, saves the
    /// result into GameFSM.userSaveGame and also returns it. The data argument must not be null,
    /// since its keys are read directly.
    /// </summary>
    public UpdateInfo ReadUpdateInfoFromGSData(GSData data)
    {
        UpdateInfo updateInfo = new UpdateInfo();
        updateInfo.isRequired = false;
        updateInfo.minimumVersion = string.Empty;
        updateInfo.playForbidden = false;

        string androidGameVersion = null;
        string forcedUpdateRequested = null;

        androidGameVersion = data.GetString("AndroidGameVersion");
        forcedUpdateRequested = data.GetString("AndroidForcedUpdate");


        if (androidGameVersion != null)
            updateInfo.minimumVersion = androidGameVersion;

        if (forcedUpdateRequested != null)
        {
            updateInfo.isRequired = Boolean.Parse(forcedUpdateRequested);

            if (GameFSM.Instance != null)
            {
                updateInfo.playForbidden = GameFSM.Instance.IsVersionGreater(androidGameVersion, GameFSM.Instance.gameVersion) && updateInfo.isRequired;
            }
        }

        GameFSM.userSaveGame.updateInfo = updateInfo;
        return updateInfo;
    }

    /// <summary>
    /// Builds a BanInfo from server data. A null argument gives an unbanned result with zero
    /// remaining time and DateTime.MinValue as the start. Otherwise banMinutes is read as a float
    /// and truncated to whole minutes (2.9 becomes 2). dateStart is read as epoch milliseconds, and
    /// the ban ends that many minutes after its start.
    /// </summary>
    public BanInfo ParseBanInfo(GSData _gsData)
    {
        int banTimeSeconds = 0;
        string banReason = string.Empty;
        string banTypeString = string.Empty;
        double dateStartMillisec = 0;
        DateTime banStart = DateTime.MinValue;
        DateTime banEndDate = DateTime.MinValue;
        bool taskHasFinished = false;
        TimeSpan banRemainingTime = TimeSpan.Zero;
        BanInfo banInfo = new BanInfo();

        if (_gsData != null)
        {
            banTimeSeconds = (int)(_gsData.GetFloat("banMinutes") ?? 0);
            banReason = _gsData.GetString("banReasonKey") != null ? _gsData.GetString("banReasonKey") : string.Empty;
            banTypeString = _gsData.GetString("banTypeKey") != null ? _gsData.GetString("banTypeKey") : string.Empty;
            dateStartMillisec = _gsData.GetLong("dateStart") ?? 0;
            double banStartMilliseconds = Convert.ToDouble(dateStartMillisec); // transformation

            banStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            banStart = banStart.AddMilliseconds(banStartMilliseconds);
            banEndDate = banStart.AddMinutes(banTimeSeconds);


            banInfo.banMinutes = banTimeSeconds;
            // Enum.Parse throws ArgumentException when the text is not a member name of the enum,
            // so an unknown key from the server stops the parse. An empty key leaves the field at
            // BanInfo's default.
            if (!string.IsNullOrEmpty(banTypeString))
                banInfo.banType = (BanType)Enum.Parse(typeof(BanType), banTypeString);
            if (!string.IsNullOrEmpty(banReason))
                banInfo.banReason = (BanReason)Enum.Parse(typeof(BanReason), banReason);

            // The player counts as banned when the ban type is undefined, when the duration is
            // zero, or when the end time is still after the server time. Example: a start ten
            // minutes before server time with 30 minutes gives an end 20 minutes ahead, so banned
            // is true.
            taskHasFinished = banInfo.banType == BanType.BAN_TYPE_UNDEFINED || banTimeSeconds == 0 || banEndDate.ToUniversalTime() > TimeManager.Instance.GetServerTime();

            if (taskHasFinished)
            {
                if (banInfo.banType == BanType.BAN_TYPE_UNDEFINED || banTimeSeconds == 0)
                {
                    // Undefined or zero-length bans are treated as open-ended, so the remaining
                    // time is the whole span up to DateTime.MaxValue.
                    banRemainingTime = DateTime.MaxValue - TimeManager.Instance.GetServerTime();
                }
                else
                {
                    // One extra minute is added to the end date, so in the example above the
                    // remaining time is 21 minutes rather than 20.
                    banRemainingTime = banEndDate.AddMinutes(1) - TimeManager.Instance.GetServerTime();
                }

            }

        }

        banInfo.banned = taskHasFinished;
        banInfo.banStart = banStart;
        banInfo.remainingTime = banRemainingTime;

        return banInfo;
    }

    #region Get/Set UserBan
    /// <summary>
    /// Looks up another player's ban. The response is parsed even when it reports errors, so the
    /// callback receives whatever ParseBanInfo makes of the returned ScriptData, which is an
    /// unbanned BanInfo if that data is null. When offline, the callback receives null instead of a
    /// BanInfo.
    /// </summary>
    public void GetUserBan(string _playerId, Action<BanInfo> _OnComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_GET_USER_BAN().Set_targetPlayerID(_playerId).Send((response) =>
                {
                    if (response.HasErrors)
                    {
                    }

                    BanInfo banInfo = ParseBanInfo(response.ScriptData);

                    if (_OnComplete != null) _OnComplete(banInfo);
                });

                return;
            }

        if (_OnComplete != null) _OnComplete(null);
    }
    /// <summary>
    /// Sets or lifts a ban for a player. The banned flag travels as 1 or 0, and the reason and type
    /// keys are sent as given. ParseBanInfo later expects those keys to match BanReason and BanType
    /// member names exactly.
    /// </summary>
    public void SetUserBan(string _playerId, string _banReasonKey, string _banTypeKey, bool _banned, int _banMinutes, Action<LogEventResponse> _OnComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {

                new LogEventRequest_SET_USER_BAN()
                    .Set_targetPlayerID(_playerId)
                    .Set_banned(!_banned ? 0 : 1)
                    .Set_minutes(_banMinutes)
                    .Set_banReasonKey(_banReasonKey)
                    .Set_banTypeKey(_banTypeKey)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                        }

                        if (_OnComplete != null) _OnComplete(response);
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse);
    }
    #endregion Get/Set UserBan

    #endregion

    #region Collections

    /// <summary>
    /// Fetches every entry of a named collection and deserializes each one into T. On an error
    /// response the array is null. On success it has one slot per returned entry, and a slot is
    /// null where its data could not be turned into T (see GetCollectionsEntryFromResponse).
    /// </summary>
    public void GetCollection<T>(string _collectionName, Action<LogEventResponse, T[]> _OnComplete) where T : CollectionEntry, new()
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_GET_COLLECTION()
                    .Set_collectionName(_collectionName)
                    .Send((_response) =>
                    {
                        T[] collectionEntries = null;


                        if (_response.HasErrors)
                        {
                            _OnComplete(_response, collectionEntries);
                        }
                        else
                        {
                            collectionEntries = GetCollectionsEntriesFromResponse<T>(_response);

                            if (_OnComplete != null) _OnComplete(_response, collectionEntries);
                        }
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse, null);
    }
    /// <summary>
    /// Fetches one entry by id from a named collection. The response's result object is converted
    /// by GetCollectionsEntryFromResponse, so the entry is null when that object is missing, lacks
    /// an _id or fails to deserialize.
    /// </summary>
    public void GetCollectionEntry<T>(string _collectionName, string _entryId, Action<LogEventResponse, T> _OnComplete) where T : CollectionEntry, new()
    {
        if (onlineActivated)
            if (GS.Available)
            {
                // A null or empty id is rejected locally with the shared error response, and no
                // request is sent. This check sits inside the online branch; the offline branch
                // ends with the same response anyway.
                if (string.IsNullOrEmpty(_entryId))
                {
                    if (_OnComplete != null) _OnComplete(logEventErrorResponse, null);
                    return;
                }

                new LogEventRequest_GET_COLLECTION_ENTRY()
                    .Set_collectionName(_collectionName)
                    .Set_entryId(_entryId)
                    .Send((_response) =>
                    {
                        T collectionEntry = null;


                        if (_response.HasErrors)
                        {
                            if (_OnComplete != null) _OnComplete(_response, collectionEntry);
                        }
                        else
                        {
                            GSData responseData = _response.ScriptData.GetGSData("result");
                            collectionEntry = GetCollectionsEntryFromResponse<T>(responseData);

                            if (_OnComplete != null) _OnComplete(_response, collectionEntry);
                        }
                    });
                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse, null);
    }
    /// <summary>
    /// Same as GetCollectionEntry, but the request also carries a version number. The returned
    /// entry is converted in exactly the same way.
    /// </summary>
    public void GetCollectionEntryWithVersion<T>(string _collectionName, string _entryId, int _version, Action<LogEventResponse, T> _OnComplete) where T : CollectionEntry, new()
    {
        if (onlineActivated)
            if (GS.Available)
            {
                if (string.IsNullOrEmpty(_entryId))
                {
                    if (_OnComplete != null) _OnComplete(logEventErrorResponse, null);
                    return;
                }

                new LogEventRequest_GET_COLLECTION_ENTRY()
                    .Set_collectionName(_collectionName)
                    .Set_entryId(_entryId)
                    .Set_version(_version)
                    .Send((_response) =>
                    {
                        T collectionEntry = null;


                        if (_response.HasErrors)
                        {
                            if (_OnComplete != null) _OnComplete(_response, collectionEntry);
                        }
                        else
                        {
                            GSData responseData = _response.ScriptData.GetGSData("result");
                            collectionEntry = GetCollectionsEntryFromResponse<T>(responseData);

                            if (_OnComplete != null) _OnComplete(_response, collectionEntry);
                        }
                    });
                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse, null);
    }

    /// <summary>
    /// Fetches the current player's own entry in a collection as a raw dictionary rather than a
    /// typed entry. The bool given to the callback reflects only whether the response had errors,
    /// so it can be true while the dictionary is null when no result object came back. When
    /// offline, the callback receives null and false.
    /// </summary>
    public void GetMyCollectionEntry(string collectionName, Action<Dictionary<string, object>, bool> callback)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                LogEventRequest_GET_MY_COLLECTION_ENTRY log = new LogEventRequest_GET_MY_COLLECTION_ENTRY();
                log.Set_collectionName(collectionName);

                log.Send((response) =>
                {
                    Dictionary<string, object> entry = null;

                    if (!response.HasErrors)
                    {
                        GSData responseEntry = response.ScriptData.GetGSData("result");

                        if (responseEntry != null)
                        {
                            entry = (Dictionary<string, object>)responseEntry.BaseData;
                        }
                    }

                    if (callback != null) callback(entry, (!response.HasErrors));
                });

                return;
            }

        if (callback != null) callback(null, false);
    }


    /// <summary>
    /// Reads the result list of a collection response and converts each element in order. The list
    /// must be present, since its Count is read directly. The returned array has the same length as
    /// the list and can hold null entries.
    /// </summary>
    public T[] GetCollectionsEntriesFromResponse<T>(LogEventResponse _response) where T : CollectionEntry, new()
    {
        T[] entries = null;
        List<GSData> entriesData = _response.ScriptData.GetGSDataList("result");

        entries = new T[entriesData.Count];

        for (int i = 0; i < entriesData.Count; i++)
        {
            entries[i] = GetCollectionsEntryFromResponse<T>(entriesData[i]);
        }

        return entries;
    }

    /// <summary>
    /// Converts one stored document into T. The document must carry an _id object whose $oid string
    /// becomes the entry's id, and a body object holding the entry's fields. Data that is null or
    /// lacks _id yields null.
    /// </summary>
    public T GetCollectionsEntryFromResponse<T>(GSData _responseData) where T : CollectionEntry, new()
    {
        T entry = null;

        if (_responseData != null && _responseData.ContainsKey("_id"))
        {
            GSData bsonData = _responseData.GetGSData("_id");
            string objectId = bsonData.GetString("$oid");
            // Only the body's JSON text is deserialized, so T is built from the body alone and its
            // id is assigned afterwards from the _id object.
            string entryJSONCode = _responseData.GetGSData("body").JSON;

            // Any exception while deserializing the body or assigning the id is caught and
            // discarded, leaving entry null. A malformed document therefore reaches callers only
            // as a null entry.
            try
            {
                T collectionEntry = GFFSerializator<T>.Deserialize(entryJSONCode, TypeNameHandling.None);
                collectionEntry.id = objectId;
                entry = collectionEntry;
            }
            catch (Exception)
            {
            }
        }

        return entry;
    }

    /// <summary>
    /// Writes an entry into a named collection. The JSON string is turned into a GSData body before
    /// sending, so it must describe a JSON object: the result of GSJson.From is cast to
    /// IDictionary, and that cast throws InvalidCastException for arrays or plain values.
    /// </summary>
    public void SetCollectionEntry<T>(string _collectionName, string _json, string _entryId, Action<LogEventResponse> _OnComplete) where T : CollectionEntry, new()
    {
        if (onlineActivated)
            if (GS.Available)
            {
                IDictionary<string, object> dataDictionaryCollection = (IDictionary<string, object>)GSJson.From(_json);
                GSData gsDataEntry = new GSData(dataDictionaryCollection);

                // A null id is sent as an empty string rather than being left out of the request.
                if (_entryId == null) _entryId = string.Empty;

                new LogEventRequest_SET_COLLECTION_ENTRY()
                    .Set_collectionName(_collectionName)
                    .Set_entryId(_entryId)
                    .Set_body(gsDataEntry)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                        }

                        if (_OnComplete != null) _OnComplete(response);
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse);
    }
    /// <summary>
    /// Sends a delete request for a named collection with a field name, a field value and
    /// _magicWord, all passed through unchanged. The raw response goes to the callback.
    /// </summary>
    public void DeleteFromCollection(string _collectionName, string _fieldName, string _fieldValue, string _magicWord, Action<LogEventResponse> _OnComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_DELETE_FROM_COLLECTION()
                    .Set_collectionName(_collectionName)
                    .Set_fieldName(_fieldName)
                    .Set_fieldValue(_fieldValue)
                    .Set_magicWord(_magicWord)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                        }

                        if (_OnComplete != null) _OnComplete(response);
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse);
    }

    #endregion

    #region DeviceLogs
    /// <summary>
    /// Sends a log line to the server, with the level's enum name as the level text. Unlike the
    /// guarded methods, it sends without checking onlineActivated or GS.Available. The callback
    /// gets true when the response has no errors.
    /// </summary>
    public void DeviceLog(string message, LogLevel level, Action<bool> callback)
    {
        LogEventRequest_DEVICE_LOG log = new LogEventRequest_DEVICE_LOG();
        log.Set_message(message);
        log.Set_level(level.ToString());

        log.Send((response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null) callback(!response.HasErrors);
        });
    }
    #endregion//DeviceLogs

    #region MaintenanceMode
    /// <summary>
    /// Reports whether maintenance mode is on for the given player. Only an explicit true under
    /// maintenance in a successful response yields true. Errors, a missing value and being offline
    /// all yield false.
    /// </summary>
    public void GetMaintenanceMode(string _targetPlayerId, Action<bool, LogEventResponse> _OnComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_GET_MAINTENANCE_MODE()
                    .Set_targetPlayerID(_targetPlayerId)
                    .Send((response) =>
                    {
                        bool mantenanceActivated = false;

                        if (response.HasErrors)
                        {
                        }
                        else
                        {
                            bool? maintenanceResult = response.ScriptData.GetBoolean("maintenance");

                            if (maintenanceResult != null && maintenanceResult.Value)
                            {
                                mantenanceActivated = true;
                            }
                            else
                            {
                                mantenanceActivated = false;
                            }
                        }

                        if (_OnComplete != null) _OnComplete(mantenanceActivated, response);
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(false, logEventErrorResponse);
    }
    /// <summary>
    /// Switches maintenance mode for a player id and can reset the forced-update setting in the
    /// same request. Both flags travel as 1 or 0.
    /// </summary>
    public void SetMaintenanceMode(bool _maintenanceMode, bool _resetForceUpdate, string _userID, Action<LogEventResponse> _OnComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_SET_MAINTENANCE_MODE()
                    .Set_playerID(_userID)
                    .Set_maintenanceActivated(!_maintenanceMode ? 0 : 1)
                    .Set_resetForce(!_resetForceUpdate ? 0 : 1)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {

                        }

                        if (_OnComplete != null) _OnComplete(response);
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse);
    }
    /// <summary>
    /// Stores a game version and a forced-update flag on the server. The flag is sent as
    /// bool.ToString(), that is the text True or False, rather than the 1 or 0 used by the
    /// maintenance flags.
    /// </summary>
    public void SetForceUpdate(string _gameVersion, bool _forceUpdate, Action<LogEventResponse> _OnComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_SET_FORCE_UPDATE()
                    .Set_forcedUpdate(_forceUpdate.ToString())
                    .Set_gameVersion(_gameVersion)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                        }

                        if (_OnComplete != null) _OnComplete(response);
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(logEventErrorResponse);
    }
    #endregion//MaintenanceMode



    #region UserCustomName

    /// <summary>
    /// Fetches the stored name for a player. The name is empty on errors or when offline. On
    /// success GetString's result is passed on as is, so a response without userName can hand the
    /// callback null.
    /// </summary>
    public void RetrievePlayerUserName(string playerID, Action<string, LogEventResponse> _OnComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_RETRIEVE_USER_NAME()
                    .Set_playerID(playerID)
                    .Send((response) =>
                    {
                        string customName = string.Empty;

                        if (response.HasErrors)
                        {
                        }
                        else
                        {
                            customName = response.ScriptData.GetString("userName");
                        }

                        if (_OnComplete != null) _OnComplete(customName, response);
                    });

                return;
            }

        if (_OnComplete != null) _OnComplete(string.Empty, logEventErrorResponse);
    }
    /// <summary>
    /// Logs in with a username and password and tags the session through script data: a device id,
    /// a fixed device name, the platform and a ghAdmin value set to the string true.
    /// AuthenticateWithUsernamePassword makes the actual request and receives the callback. When
    /// offline, the callback gets authenticateErrorResponse at once.
    /// </summary>
    public void AuthenticateAsAdmin(string username, string password, Action<ServerTimedAuthenticationResponse> _OnAuthenticated)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                Dictionary<string, object> scriptData = new Dictionary<string, object>();
                // The device id from GameFSM is preferred. Without a GameFSM instance, Unity's
                // SystemInfo.deviceUniqueIdentifier is used instead.
                if (GameFSM.Instance != null)
                {
                    scriptData.Add("deviceId", GameFSM.Instance.DeviceUniqueIdentifier);
                }
                else
                {
                    scriptData.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
                }

                scriptData.Add("deviceName", "Studio Support");
                // Application.platform is added as its RuntimePlatform enum value, not as a
                // string.
                scriptData.Add("devicePlatform", Application.platform);
                scriptData.Add("ghAdmin", "true");

                AuthenticateWithUsernamePassword(username, password, scriptData, _OnAuthenticated);
                return;
            }

        if (_OnAuthenticated != null) _OnAuthenticated(authenticateErrorResponse);
    }

    /// <summary>
    /// Sends sourcePlayerId with a replace-player-files request and forwards the raw response, or
    /// logEventErrorResponse when offline.
    /// </summary>
    public void ReplaceFiles(string sourcePlayerId, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_REPLACE_PLAYER_FILES()
                    .Set_sourcePlayerId(sourcePlayerId)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                        }

                        if (_onComplete != null) _onComplete(response);
                    });

                return;
            }
        if (_onComplete != null) _onComplete(logEventErrorResponse);
    }

    /// <summary>
    /// Returns when a player was last seen, as UTC. The lambda assigns the result captured from the
    /// method, so it stays DateTime.MinValue on errors or when offline. A successful response
    /// without lastSeen yields the Unix epoch, since the missing value becomes 0.
    /// </summary>
    public void GetLastSeen(string targetPlayerID, Action<DateTime, LogEventResponse> _onComplete)
    {
        DateTime result = DateTime.MinValue;

        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_GET_LAST_SEEN()
                    .Set_playerID(targetPlayerID)
                    .Send((response) =>
                    {
                        if (!response.HasErrors)
                        {
                            // lastSeen is read as a double, so fractional milliseconds are kept.
                            // creationDate below is read as a long.
                            double lastSeenMilliseconds = response.ScriptData.GetDouble("lastSeen") ?? 0;

                            result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            result = result.AddMilliseconds(lastSeenMilliseconds);
                        }

                        if (_onComplete != null) _onComplete(result, response);
                    });

                return;
            }

        if (_onComplete != null) _onComplete(result, logEventErrorResponse);
    }

    /// <summary>
    /// Uses the same epoch conversion as GetLastSeen for an account creation date. The request
    /// carries no player id, and the result stays DateTime.MinValue on errors or when offline.
    /// </summary>
    public void GetCreationDate(Action<DateTime, LogEventResponse> _onComplete)
    {
        DateTime result = DateTime.MinValue;

        if (onlineActivated)
            if (GS.Available)
            {
                new LogEventRequest_GET_CREATION_DATE()
                    .Send((response) =>
                    {
                        if (!response.HasErrors)
                        {
                            long creationDateMilliseconds = response.ScriptData.GetLong("creationDate") ?? 0;

                            result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            result = result.AddMilliseconds((double)creationDateMilliseconds);
                        }

                        if (_onComplete != null) _onComplete(result, response);
                    });

                return;
            }

        if (_onComplete != null) _onComplete(result, logEventErrorResponse);
    }

    /// <summary>
    /// Sets a custom name for a player and replaces a null or empty name with Unnamed. Like
    /// DeviceLog, it sends without checking onlineActivated or GS.Available. The callback gets true
    /// when the response has no errors.
    /// </summary>
    public void ChangeUserName(string targetPlayerId, string customUserName, Action<bool> callback)
    {
        if (string.IsNullOrEmpty(customUserName))
        {
            customUserName = "Unnamed";
        }

        LogEventRequest_CHANGE_USER_NAME log = new LogEventRequest_CHANGE_USER_NAME();
        log.Set_targetPlayerId(targetPlayerId);
        log.Set_customUserName(customUserName);

        log.Send((response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null) callback(!response.HasErrors);
        });
    }


    #endregion

    #region OnlineMessages

    /// <summary>
    /// Routes a message by its messageTarget to the matching delivery method, which then takes over
    /// the callback. When offline, or for a target value outside the four listed cases, the
    /// callback receives logEventErrorResponse directly.
    /// </summary>
    public void SendOnlineMessage(OnlineMessage _message, Action<GameSparks.Api.Responses.LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            switch (_message.messageTarget)
            {
                case OnlineMessageTarget.TARGET_BROADCAST:
                    {
                        DeliverBroadcastOnlineMessage(_message, _onComplete);
                    }
                    break;
                case OnlineMessageTarget.TARGET_GROUP:
                    {
                        DeliverGroupOnlineMessage(_message, _onComplete);
                    }
                    break;
                case OnlineMessageTarget.TARGET_INDIVIDUAL:
                    {
                        DeliverDirectMessage(_message, _onComplete);
                    }
                    break;
                case OnlineMessageTarget.TARGET_CUSTOM:
                    {
                        DeliverBroadcastToCustomQuery(_message, _onComplete);
                    }
                    break;
                default:
                    {
                        if (_onComplete != null) _onComplete(logEventErrorResponse);
                        break;
                    }
            }
        }
        else
        {
            if (_onComplete != null) _onComplete(logEventErrorResponse);
        }
    }

    /// <summary>
    /// Serializes the whole OnlineMessage to JSON and broadcasts it as the message text. A delay in
    /// seconds is attached only when the message is scheduled; otherwise the delay is 0.
    /// </summary>
    public void DeliverBroadcastOnlineMessage(OnlineMessage _message, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            string json = GFFSerializator<OnlineMessage>.Serialize(_message);
            long scheduleDifference = 0;
            if (_message.isScheduled)
            {
                // The delay is the gap between deliveryDate and now, truncated toward zero by the
                // cast: a date 90.7 s ahead gives 90, and a past date gives a negative number.
                // ToUniversalTime converts Local and Unspecified dates as local time and leaves
                // Utc dates unchanged.
                scheduleDifference = (long)(_message.deliveryDate.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
            }

            new LogEventRequest_BROADCAST_MESSAGE()
                .Set_messageText(json)
                .Set_delaySeconds(scheduleDifference)
                .Send((response) =>
                {
                    if (response.HasErrors)
                    {
                    }

                    if (_onComplete != null) _onComplete(response);
                });
        }
        else
        {
            _onComplete(logEventErrorResponse);
        }
    }

    public void DeliverGroupOnlineMessage(OnlineMessage _message, Action<GameSparks.Api.Responses.LogEventResponse> _onComplete)
    {
        _onComplete(logEventErrorResponse);
    }

    /// <summary>
    /// Sends the serialized message to the players listed in targetPlayerIds. It uses the same
    /// scheduled-delay calculation as the broadcast, including its truncation and possible negative
    /// values.
    /// </summary>
    public void DeliverDirectMessage(OnlineMessage _message, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            string json = GFFSerializator<OnlineMessage>.Serialize(_message);

            long scheduleDifference = 0;
            if (_message.isScheduled)
            {
                scheduleDifference = (long)(_message.deliveryDate.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
            }

            new LogEventRequest_DELIVER_DIRECT_MESSAGE()
                .Set_messageText(json)
                .Set_playerIDs(_message.targetPlayerIds)
                .Set_delaySeconds(scheduleDifference)
                .Send((response) =>
                {
                    if (response.HasErrors)
                    {
                    }

                    if (_onComplete != null) _onComplete(response);
                });
        }
        else
        {
            _onComplete(logEventErrorResponse);
        }
    }

    public void DeliverBroadcastToCustomQuery(OnlineMessage _message, Action<LogEventResponse> _onComplete)
    {
    }

    /// <summary>
    /// Dismisses a delivered message by its id. When offline it reports dismissMessageErrorResponse
    /// rather than the LogEvent error response used elsewhere, because this callback takes a
    /// DismissMessageResponse.
    /// </summary>
    public void DismissMessage(OnlineMessage _message, Action<DismissMessageResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            new DismissMessageRequest()
                .SetMessageId(_message.id)
                .Send((response) =>
                {
                    if (response.HasErrors)
                    {
                    }

                    if (_onComplete != null) _onComplete(response);
                });
        }
        else
        {
            if (_onComplete != null) _onComplete(dismissMessageErrorResponse);
        }
    }

    #endregion OnlineMessages

    #region IMessageReceivers

    /// <summary>
    /// The three receivers differ only in the script message type they accept. Each hands its
    /// message to RecievedOnlineMessage, so banned notices and online messages, with or without
    /// push, share one handling path.
    /// </summary>
    public void RecievedBannedMessage(ScriptMessage_BANNED_MESSAGE gsMessage)
    {
        RecievedOnlineMessage(gsMessage);
    }

    public void RecievedPushMessage(ScriptMessage_ONLINE_MESSAGE_PUSH gsMessage)
    {
        RecievedOnlineMessage(gsMessage);
    }

    public void RecievedNoPushMessage(ScriptMessage_ONLINE_MESSAGE_NO_PUSH gsMessage)
    {
        RecievedOnlineMessage(gsMessage);
    }

    #endregion //IMessageReceivers

}

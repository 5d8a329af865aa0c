/*
 * Wraps GameSparks log-event requests for clan wars, leaderboards, recovery snapshots,
 * localization data, debug logs and shard seasons, and turns each reply into plain values for the
 * caller. Each request method fills a typed or generic LogEventRequest and sends it. Inside the
 * response lambda it reads ScriptData, falling back to 0, empty lists or null when keys are
 * absent, then calls the optional callback. Most callbacks get !HasErrors as their success flag,
 * while GetShard reports a MultiplayerErrorType instead. Pushed clan war script messages are
 * decoded by RecievedClanWarEvent and handed to multicast delegate fields that callers fill
 * through the Add/Remove methods. Static helpers convert epoch milliseconds and swap leaderboard
 * keys while live data is in quarantine.
 */
using System;
using System.Collections.Generic;
using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Security;
using UnityEngine;

public partial class GameSparksManager : MonoBehaviour
{
    #region ClanWars
    /// <summary>
    /// Asks the server for enemy players near a power level, sending the team id, the player's
    /// power and the allowed power gap. The callback runs from the response lambda, so it fires
    /// when the reply is handled, not when this method returns.
    /// </summary>
    public void ClanWarsFindEnemyPlayers(string teamId, int playerPower, int maxPowerDelta, Action<List<ClanWarDetails.WarPlayer>, bool> callback)
    {
        LogEventRequest_CLAN_WARS_FIND_PLAYERS request = new LogEventRequest_CLAN_WARS_FIND_PLAYERS();
        request.Set_teamId(teamId);
        request.Set_playerPower(playerPower);
        request.Set_maxPowerDelta(maxPowerDelta);
        request.Send((LogEventResponse response) =>
        {
            List<ClanWarDetails.WarPlayer> players = new List<ClanWarDetails.WarPlayer>();
            if (!response.HasErrors)
            {
                GSData scriptData = response.ScriptData;
                if (scriptData != null)
                {
                    // A reply without errors but without a "players" list leaves the list empty,
                    // so the callback gets an empty list together with success true.
                    List<GSData> gsPlayers = scriptData.GetGSDataList("players");
                    if (gsPlayers != null)
                    {
                        for (int i = 0; i < gsPlayers.Count; i++)
                        {
                            ClanWarDetails.WarPlayer player = new ClanWarDetails.WarPlayer();
                            player.id = gsPlayers[i].GetString("id");
                            // A missing "power" value becomes 0, so such a player looks like the
                            // weakest match rather than being dropped.
                            player.playerPower = (gsPlayers[i].GetInt("power") ?? 0);
                            players.Add(player);
                        }
                    }
                }
            }
            if (callback != null)
            {
                // The list passed on is never null. It is empty whenever the request failed, so
                // callers can iterate it without checking the flag first.
                callback(players, !response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Uses the generic LogEventRequest with a string event key and named attributes, so the key
    /// and attribute names must match the server event exactly.
    /// </summary>
    public void ClanWarsGiveOrder(string teamId, int orderType, int targetIndex, string extraData, Action<bool> callback)
    {
        // Null or empty extraData is replaced by the four-letter text "null", so the attribute is
        // always sent as a non-empty string.
        if (String.IsNullOrEmpty(extraData))
        {
            extraData = "null";
        }

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("CLAN_WARS_GIVE_ORDER");
        request.SetEventAttribute("teamId", teamId);
        request.SetEventAttribute("orderType", orderType);
        request.SetEventAttribute("targetIndex", targetIndex);
        request.SetEventAttribute("extraData", extraData);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Ends the clan war owned by the given team. The callback defaults to null, so fire-and-forget
    /// calls are allowed.
    /// </summary>
    public void ClanWarsEndClanWar(string ownerTeamId, bool force, Action<bool> callback = null)
    {
        LogEventRequest_CLAN_WARS_END_CLAN_WAR request = new LogEventRequest_CLAN_WARS_END_CLAN_WAR();
        request.Set_ownerTeamId(ownerTeamId);
        // The event attribute is numeric, so the bool is sent as 1 or 0. The heartbeat call below
        // uses the same encoding.
        request.Set_force(force ? 1 : 0);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Sends a heartbeat for the owning team's war with the same owner id and force encoding as
    /// ClanWarsEndClanWar, but here a callback argument is required.
    /// </summary>
    public void ClanWarsHeartbeat(string ownerTeamId, bool force, Action<bool> callback)
    {
        LogEventRequest_CLAN_WARS_HEARTBEAT request = new LogEventRequest_CLAN_WARS_HEARTBEAT();
        request.Set_ownerTeamId(ownerTeamId);
        request.Set_force(force ? 1 : 0);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Sends only the team id. The callback learns only whether the server reported errors.
    /// </summary>
    public void ClanWarsSkipPreview(string teamId, Action<bool> callback)
    {
        LogEventRequest_CLAN_WARS_SKIP_PREVIEW request = new LogEventRequest_CLAN_WARS_SKIP_PREVIEW();
        request.Set_teamId(teamId);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Same shape as ClanWarsSkipPreview but for a different server event, so the two must not be
    /// swapped.
    /// </summary>
    public void ClanWarsSkipWar(string teamId, Action<bool> callback)
    {
        LogEventRequest_CLAN_WARS_SKIP_WAR request = new LogEventRequest_CLAN_WARS_SKIP_WAR();
        request.Set_teamId(teamId);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Builds a generic request keyed DEBUG_SET_FAME_AND_POWER, setting fame and player power in
    /// one call.
    /// </summary>
    public void DebugSetFameAndPower(int fame, int playerPower, Action<bool> callback)
    {
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("DEBUG_SET_FAME_AND_POWER");
        request.SetEventAttribute("fame", fame);
        request.SetEventAttribute("playerPower", playerPower);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Decodes a pushed clan war message and dispatches it by its "type" field to the matching
    /// registered delegate. Types that no case handles are silently ignored.
    /// </summary>
    public void RecievedClanWarEvent(ScriptMessage_CLAN_WAR_EVENT gsMessage)
    {
        // A missing "type" becomes -1 before the cast. Unless -1 is a member of ClanWarEventType,
        // no case matches and the message is dropped.
        ClanWarEventType eventType = (ClanWarEventType)(gsMessage.Data.GetInt("type") ?? -1);
        switch (eventType)
        {
            case ClanWarEventType.ArenaStateChange:
                int index = gsMessage.Data.GetInt("arenaIndex") ?? 0;
                // The heat values are read with GetInt and widened to float, so they arrive as
                // whole numbers, for example 3 becomes 3.0f. Missing heat becomes 0.
                float heat1 = gsMessage.Data.GetInt("heat1") ?? 0.0f;
                float heat2 = gsMessage.Data.GetInt("heat2") ?? 0.0f;
                int score = gsMessage.Data.GetInt("score") ?? 0;
                if (arenaStateChangeCallback != null)
                {
                    // The argument order is index, score, heat1, heat2, which differs from the
                    // order the values are read. Handlers must follow the Action<int, int, float,
                    // float> order.
                    arenaStateChangeCallback(index, score, heat1, heat2);
                }
                break;

            // Carries no payload, so handlers must fetch the new configuration themselves.
            case ClanWarEventType.ConfigurationChange:
                if (clanWarConfigChangeCallback != null)
                {
                    clanWarConfigChangeCallback();
                }
                break;

            // The braces scope the order local to this case so it cannot clash with locals in
            // other cases of the switch.
            case ClanWarEventType.Order:
            {
                ClanWarDetails.WarOrder order = new ClanWarDetails.WarOrder();
                order.playerId = gsMessage.Data.GetString("playerId");
                order.orderType = gsMessage.Data.GetInt("orderType") ?? 0;
                order.targetIndex = gsMessage.Data.GetInt("targetIndex") ?? 0;
                order.extraData = gsMessage.Data.GetString("extraData");
                // A missing time becomes 0, which EpochToDateTime turns into 1970-01-01 00:00.
                order.time = EpochToDateTime(gsMessage.Data.GetLong("time") ?? 0);
                if (clanWarOrderCallback != null)
                {
                    clanWarOrderCallback(order);
                }
            }
                break;
        }
    }

    /// <summary>
    /// Delegate += means adding the same handler twice makes it run twice per event. Each Add
    /// should be paired with one Remove.
    /// </summary>
    public void AddArenaStateChangeCallback(System.Action<int, int, float, float> callback)
    {
        arenaStateChangeCallback += callback;
    }

    public void RemoveArenaStateChangeCallback(System.Action<int, int, float, float> callback)
    {
        // Removing a handler that was never added leaves the delegate unchanged. Once the last
        // handler is removed the field becomes null, which the null checks in RecievedClanWarEvent
        // rely on.
        arenaStateChangeCallback -= callback;
    }

    public void AddClanWarConfigChangeCallback(System.Action callback)
    {
        clanWarConfigChangeCallback += callback;
    }

    public void RemoveClanWarConfigChangeCallback(System.Action callback)
    {
        clanWarConfigChangeCallback -= callback;
    }

    public void AddClanWarOrderCallback(System.Action<ClanWarDetails.WarOrder> callback)
    {
        clanWarOrderCallback += callback;
    }

    public void RemoveClanWarOrderCallback(System.Action<ClanWarDetails.WarOrder> callback)
    {
        clanWarOrderCallback -= callback;
    }
    #endregion

    #region Ranking
    /// <summary>
    /// Fetches the last leaderboard for a short code and optional country. Each entry is returned
    /// as a raw JSON string for the caller to parse.
    /// </summary>
    public void GetLastLeaderboard(string shortCode, string countryCode, Action<List<string>, bool> callback)
    {
        LogEventRequest_GET_LAST_LEADERBOARD request = new LogEventRequest_GET_LAST_LEADERBOARD();
        request.Set_shortCode(shortCode);
        // Null is normalized to an empty string, so the country attribute is always sent, and
        // empty appears to mean no country filter.
        if (String.IsNullOrEmpty(countryCode))
        {
            countryCode = String.Empty;
        }

        request.Set_countryCode(countryCode);
        request.Send((LogEventResponse response) =>
        {
            List<string> scoreJSON = new List<string>();
            if (!response.HasErrors)
            {
                GSData scriptData = response.ScriptData;
                // Checking ContainsKey first means a reply without "entries" yields an empty list
                // instead of a lookup on a missing key.
                if (scriptData != null && scriptData.ContainsKey("entries"))
                {
                    List<GSData> gsEntries = scriptData.GetGSDataList("entries");
                    if (gsEntries != null)
                    {
                        int entryCount = gsEntries.Count;
                        for (int i = 0; i < entryCount; i++)
                        {
                            // Each entry's JSON text is passed through unchanged, so no field is
                            // checked or converted here.
                            scoreJSON.Add(gsEntries[i].JSON);
                        }
                    }
                }
            }
            if (callback != null)
            {
                callback(scoreJSON, !response.HasErrors);
            }
        });
    }
    #endregion

    #region Recovery

    /// <summary>
    /// Uploads the player's own base64 game data along with progress numbers. The server also
    /// receives an estimated decoded size of the data.
    /// </summary>
    public void SaveSnapshot(string base64, int level, int fame, int prestige, int power, int progress, int cityLevel,
        Action<bool> callback)
    {
        LogEventRequest_SAVE_SNAPSHOT request = new LogEventRequest_SAVE_SNAPSHOT();
        request.Set_gameData(base64);
        request.Set_level(level);
        request.Set_fame(fame);
        request.Set_prestige(prestige);
        request.Set_power(power);
        request.Set_progress(progress);
        request.Set_cityLevel(cityLevel);
        // Base64 stores 3 bytes in 4 characters, so length × 0.75 estimates the decoded size. For
        // example, 1000 characters gives 750. Padding makes this a little high by up to 2 bytes.
        request.Set_fileSize(Mathf.RoundToInt(base64.Length*0.75f));
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Sends a snapshot on behalf of the target player with a caller-supplied timestamp. Unlike
    /// SaveSnapshot, no file size is sent.
    /// </summary>
    public void SendRecoverySnapshot(string targetPlayerId, string base64, int level, int fame, int prestige,
        int power, int progress, int cityLevel, long timestamp, Action<bool> callback)
    {
        LogEventRequest_SEND_RECOVERY_SNAPSHOT request = new LogEventRequest_SEND_RECOVERY_SNAPSHOT();
        request.Set_targetPlayerId(targetPlayerId);
        request.Set_gameData(base64);
        request.Set_level(level);
        request.Set_fame(fame);
        request.Set_prestige(prestige);
        request.Set_power(power);
        request.Set_progress(progress);
        request.Set_cityLevel(cityLevel);

        request.Set_timestamp(timestamp);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Pages through a player's stored snapshots: entryCount sets the page size and offset sets how
    /// many entries to skip. For example, 10 and 20 request the third page of ten.
    /// </summary>
    public void GetRecoveryData(string targetPlayerId, int entryCount, int offset,
        Action<List<OnlineMessageRecoveryData>, bool> callback)
    {
        LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER request = new LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER();
        request.Set_targetPlayerId(targetPlayerId);
        request.Set_entryCount(entryCount);
        request.Set_offset(offset);
        request.Send((LogEventResponse response) =>
        {
            List<OnlineMessageRecoveryData> recoveryMessageDataList = new List<OnlineMessageRecoveryData>();
            if (!response.HasErrors)
            {
                GSData scriptData = response.ScriptData;
                if (scriptData != null)
                {
                    if (scriptData.ContainsKey("result"))
                    {
                        List<GSData> recoveryFilesGSData = scriptData.GetGSDataList("result");

                        // Entries that are null are skipped rather than ending the loop.
                        for (int x = 0; x < recoveryFilesGSData.Count; x++)
                        {
                            GSData snapshotGSData = recoveryFilesGSData[x];
                            if (snapshotGSData != null)
                            {
                                OnlineMessageRecoveryData recoveryMessageData = new OnlineMessageRecoveryData();
                                // The player id comes from the argument, not the reply, so every
                                // entry is tagged with the requested target.
                                recoveryMessageData.PlayerID = targetPlayerId;
                                // Each response key is copied into the single-letter field it is
                                // assigned to. Missing numeric keys become 0.
                                recoveryMessageData.l = snapshotGSData.GetInt("level") ?? 0;
                                recoveryMessageData.t = snapshotGSData.GetLong("time") ?? 0;
                                recoveryMessageData.f = snapshotGSData.GetInt("fame") ?? 0;
                                recoveryMessageData.a = snapshotGSData.GetInt("prestige") ?? 0;
                                recoveryMessageData.b = snapshotGSData.GetInt("power") ?? 0;
                                recoveryMessageData.c = snapshotGSData.GetInt("progress") ?? 0;
                                recoveryMessageData.e = snapshotGSData.GetInt("cityLevel") ?? 0;
                                recoveryMessageData.d = snapshotGSData.GetString("gameData");

                                // Entries with empty or missing gameData are discarded, so the
                                // list can be shorter than entryCount even when the request
                                // succeeds.
                                if (!String.IsNullOrEmpty(recoveryMessageData.d))
                                {
                                    recoveryMessageDataList.Add(recoveryMessageData);
                                }
                            }
                        }
                    }
                }
            }

            if (callback != null)
            {
                // The callback always gets a non-null list. It is empty when the request failed or
                // no usable snapshots came back.
                callback(recoveryMessageDataList, !response.HasErrors);
            }
        });
    }
    #endregion

    #region Localization
    /// <summary>
    /// Sets the stored version for a data type. The server may auto-increment it, so the callback
    /// gets the version the server reports back.
    /// </summary>
    public void SetDataVersion(string dataType, int version, bool autoIncrement, Action<int, bool> callback)
    {
        LogEventRequest_SET_DATA_VERSION request = new LogEventRequest_SET_DATA_VERSION();
        request.Set_type(dataType);
        request.Set_version(version);
        // Like the other boolean attributes in this class, autoIncrement is sent as 1 or 0.
        request.Set_autoIncrement(autoIncrement ? 1 : 0);
        request.Send((LogEventResponse response) =>
        {
            // Stays 0 when the request fails or the reply has no "version", so 0 also means the
            // version is unknown.
            int newVersion = 0;
            if (!response.HasErrors)
            {
                newVersion = response.ScriptData.GetInt("version") ?? 0;
            }

            if (callback != null)
            {
                callback(newVersion, !response.HasErrors);
            }
        });
    }
    
    /// <summary>
    /// Uploads a base64 localization delta and reports only whether the server raised errors.
    /// </summary>
    public void UploadLocalizationDelta(string base64, Action<bool> callback)
    {
        LogEventRequest_UPLOAD_LOCALIZATION_DELTA request = new LogEventRequest_UPLOAD_LOCALIZATION_DELTA();
        request.Set_base64(base64);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    public void DownloadLocalizationDelta(Action<string, bool> callback)
    {
        LogEventRequest_DOWNLOAD_LOCALIZATION_DELTA request = new LogEventRequest_DOWNLOAD_LOCALIZATION_DELTA();
        request.Send((LogEventResponse response) =>
        {
            // The callback gets null when the request failed or the reply had no "base64" value,
            // so callers must handle null even when success is true.
            string base64 = null;
            if (!response.HasErrors)
            {
                if (response.ScriptData != null)
                {
                    base64 = response.ScriptData.GetString("base64");
                }
            }
            if (callback != null)
            {
                callback(base64, !response.HasErrors);
            }
        });
    }

    #endregion

    #region MiscHelperFunctions

    /// <summary>
    /// Treats the value as milliseconds after 1970-01-01 00:00. For example, 86400000 gives
    /// 1970-01-02. The result's Kind is Unspecified, not UTC, and negative values give earlier
    /// dates.
    /// </summary>
    public static DateTime EpochToDateTime(long timeInEpoch)
    {
        DateTime epochDateTime = new DateTime(1970,1,1);
        epochDateTime = epochDateTime.AddMilliseconds(timeInEpoch);
        return epochDateTime;
    }

    /// <summary>
    /// The value is read as milliseconds, so 1500 gives 1.5 seconds. Because the input is an int,
    /// the largest span is about 24.8 days.
    /// </summary>
    public static TimeSpan MSToTimeSpan(int timeInMilliSeconds)
    {
        return new TimeSpan(0,0,0,0,timeInMilliSeconds);
    }
    
    /// <summary>
    /// While live data exists and is flagged as quarantined, known leaderboard and event keys are
    /// swapped for their quarantine versions. Otherwise, and for any other key, the input comes
    /// back unchanged.
    /// </summary>
    public static string GetQuarantineKeyIfRequired(string key)
    {
        if (GameFSM.liveData != null && GameFSM.liveData.quarantine)
        {
            switch (key)
            {
                // Both league score keys keep their name plus a suffix. For example,
                // "UpdateLeagueScoresLocal" becomes "UpdateLeagueScoresLocalQuarantine".
                case "UpdateLeagueScores":
                case "UpdateLeagueScoresLocal":
                    key = key + "Quarantine";
                    break;

                // The ranking and matchmaking keys are replaced by fixed names instead of being
                // suffixed, so each key maps to its own quarantine key.
                case "GENERAL_RANKING_LB":
                    key = "QuarantineRanking";
                    break;

                case "GENERAL_RANKING_LB_LOCAL":
                    key = "QuarantineRankingLocal";
                    break;

                case "MATCHMAKING_POWER_LB":
                    key = "QuarantineMatchmaking";
                    break;
            }
        }

        return key;
    }


    #endregion

    #region Test
    /// <summary>
    /// Sends a test event. The callback's flag depends only on whether the response has errors.
    /// </summary>
    public void SendTestEvent(Action<bool> callback)
    {
        LogEventRequest_TEST_EVENT request = new LogEventRequest_TEST_EVENT();
        request.Send((LogEventResponse response) =>
        {
            if (!response.HasErrors)
            {
                if (response.ScriptData != null)
                {
                    if (response.ScriptData.ContainsKey("somethingNastyThisWayComes"))
                    {
                        int test = response.ScriptData.GetIntSafe("somethingNastyThisWayComes", 0) ?? 0;
                    }
                }
            }
            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }
    #endregion

    #region Debuglogs

    /// <summary>
    /// Sends a debug log line to the server tagged with a type and clan id.
    /// </summary>
    public void SendDebugLog(string message, string type, string clanId, Action<bool> callback)
    {
        // Empty or null inputs get defaults before sending: type becomes "Error", and clanId and
        // message become "None", so each attribute is always set.
        type = (!String.IsNullOrEmpty(type) ? type: "Error");
        clanId = (!String.IsNullOrEmpty(clanId) ? clanId : "None");
        message = (!String.IsNullOrEmpty(message) ? message : "None");

        LogEventRequest_DEBUG_LOG request = new LogEventRequest_DEBUG_LOG();
        request.Set_type(type);
        request.Set_clanId(clanId);
        request.Set_message(message);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }
    #endregion

    #region Shard
    /// <summary>
    /// Asks the server to place the player in a shard. The optional callback only reports whether
    /// that request succeeded.
    /// </summary>
    public void FindShard(Action<bool> callback = null)
    {
        LogEventRequest_FIND_SHARD request = new LogEventRequest_FIND_SHARD();
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Loads the player's shard standings and leaderboard rows. On failure it maps the server's
    /// error keys to a MultiplayerErrorType instead of a bool.
    /// </summary>
    public void GetShard(Action<List<ShardRowData>, ShardData, MultiplayerErrorType> callback)
    {
        LogEventRequest_GET_SHARD_LEADERBOARD request = new LogEventRequest_GET_SHARD_LEADERBOARD();
        // Stays None unless the reply has errors. It is only assigned inside the response lambda.
        MultiplayerErrorType errorType = MultiplayerErrorType.None;
        request.Send((LogEventResponse response) =>
        {
            ShardData myShard = new ShardData();
            // Twenty is only the starting capacity. Replies with more rows still add every row.
            List<ShardRowData> rows = new List<ShardRowData>(20);

            if (!response.HasErrors)
            {
                if (response.ScriptData != null)
                {
                    myShard.m_season = response.ScriptData.GetString("season");
                    myShard.m_rank = response.ScriptData.GetInt("rank") ?? 0;
                    myShard.m_elo = response.ScriptData.GetInt("elo") ?? 0;
                    myShard.m_score = response.ScriptData.GetInt("score") ?? 0;

                    List<GSData> result = response.ScriptData.GetGSDataList("result");
                    if (result != null)
                    {
                        for (int i = 0; i < result.Count; i++)
                        {
                            GSData data = result[i];
                            ShardRowData row = new ShardRowData();
                            row.m_playerId = data.GetString("id");
                            row.m_playerName = data.GetString("name");
                            row.m_ranking = data.GetInt("rank") ?? 0;
                            row.m_score1 = data.GetInt("score1") ?? 0;
                            row.m_score2 = data.GetInt("score2") ?? 0;
                            rows.Add(row);
                        }
                    }
                }
            }
            else
            {
                // NO_SHARD is checked before SEASON_ENDED, so if both keys are present the result
                // is NoShard. Any other error becomes Unknown.
                if (response.Errors.ContainsKey("NO_SHARD"))
                {
                    errorType = MultiplayerErrorType.NoShard;
                }
                else if (response.Errors.ContainsKey("SEASON_ENDED"))
                {
                    errorType = MultiplayerErrorType.SeasonEnded;
                }
                else
                {
                    errorType = MultiplayerErrorType.Unknown;
                }
            }

            if (callback != null)
            {
                // Rows and shard data are never null, even on error. In that case they hold an
                // empty list and a default ShardData, so callers should check errorType first.
                callback(rows, myShard, errorType);
            }
        });
    }

    /// <summary>
    /// Fetches the final rank and score of the ended shard season. Both are 0 when the request
    /// fails or the keys are missing.
    /// </summary>
    public void GetShardSeasonResult(Action<int, int, bool> callback)
    {
        LogEventRequest_GET_FINAL_SHARD_RANKING request = new LogEventRequest_GET_FINAL_SHARD_RANKING();
        request.Send((LogEventResponse response) =>
        {
            int rankRewarded = 0;
            int scoreRewarded = 0;
            if (!response.HasErrors)
            {
                if (response.ScriptData != null)
                {
                    rankRewarded = response.ScriptData.GetInt("rank") ?? 0;
                    scoreRewarded = response.ScriptData.GetInt("score") ?? 0;
                }
            }

            if (callback != null)
            {
                callback(rankRewarded, scoreRewarded, !response.HasErrors);
            }
        });
    }


    /// <summary>
    /// Sends pointsToAdd as SCORE1 and the current fame as SCORE2. These are the attribute names
    /// the shard post event expects.
    /// </summary>
    public void PostToShard(int pointsToAdd, int currentFame, Action<bool> callback)
    {
        LogEventRequest_POST_TO_SHARD request = new LogEventRequest_POST_TO_SHARD();
        request.Set_SCORE1(pointsToAdd);
        request.Set_SCORE2(currentFame);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Sends the player's elo value to the server and reports only whether the request succeeded.
    /// </summary>
    public void SetElo(int elo, Action<bool> callback)
    {
        LogEventRequest_SET_ELO_SCORE request = new LogEventRequest_SET_ELO_SCORE();
        request.Set_elo(elo);
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Debug request that ends the current shard. The callback is optional and only reports
    /// success.
    /// </summary>
    public void EndShardNow(Action<bool> callback = null)
    {
        LogEventRequest_DEBUG_END_SHARD_NOW request = new LogEventRequest_DEBUG_END_SHARD_NOW();
        request.Send((LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }
    #endregion
}

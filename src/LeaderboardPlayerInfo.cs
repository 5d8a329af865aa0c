/*
 * Turns a GameSparks log-event response into the leaderboard rows for one event. GetPlayers reads
 * the entries under leaderboardDataResponse.data and joins each one with optional per-user maps
 * keyed by user id: online status, game-data upload id and exclusion.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;

public class LeaderboardPlayerInfo
{
    public string eventId;
    public string userId;
    public string username;
    public string playerRank;
    public string gameDataUploadId;
    public string nationality;
    public int score1;
    public int score2;
    public bool isOnline;

    /// <summary>
    /// Returns null when the response has no script data, and an empty list when the entry list is
    /// missing. A user is skipped only when the exclusion map marks them true. Missing scores
    /// become 0, and users absent from the online map count as offline.
    /// </summary>
    public static List<LeaderboardPlayerInfo> GetPlayers(string _eventId, GameSparks.Api.Responses.LogEventResponse aroundDifficultyLeaderboardResponse)
    {

        GameSparks.Core.GSData scriptData = aroundDifficultyLeaderboardResponse.ScriptData;

        if (scriptData != null)
        {

            GameSparks.Core.GSData leaderboardDataResponse = scriptData.GetGSData("leaderboardDataResponse");
            var leaderboardEntryList = leaderboardDataResponse.GetGSDataList("data");
            if(leaderboardEntryList == null)
            {
                leaderboardEntryList = new List<GSData>();
            }
        
            GSData onlineUsersData = null;
            GSData usersGameDataUploadIdsList = null;
            GSData excludedPlayers = null;
        
            onlineUsersData = scriptData.GetGSData("onlineUsers");
            usersGameDataUploadIdsList = scriptData.GetGSData("usersGameData");
            excludedPlayers = scriptData.GetGSData("excludedPlayers");
            if (onlineUsersData == null)
            {
            }
            if (usersGameDataUploadIdsList == null)
            {
            }

            List<LeaderboardPlayerInfo> playerInfoList = new List<LeaderboardPlayerInfo>();
            for (int i = 0; i < leaderboardEntryList.Count; ++i)
            {
                string userId = leaderboardEntryList[i].GetString("userId");
                if (excludedPlayers != null)
                {
                    bool? isPlayerExcluded = excludedPlayers.GetBoolean(userId);
                    if (isPlayerExcluded.HasValue && isPlayerExcluded.Value) continue;
                }
                LeaderboardPlayerInfo playerInfo = new LeaderboardPlayerInfo();
                playerInfo.eventId = _eventId;
                playerInfo.userId = userId;
                playerInfo.username = leaderboardEntryList[i].GetString("userName");
                // GetInt yields a nullable value, so it is null-checked before the cast to long
                // and then to int.
                playerInfo.score1 = (int) (leaderboardEntryList[i].GetInt("SCORE1") != null ? (long)leaderboardEntryList[i].GetInt("SCORE1") : 0);
                playerInfo.score2 = (int) (leaderboardEntryList[i].GetInt("SCORE2") != null ? (long) leaderboardEntryList[i].GetInt("SCORE2") : 0);
                if (onlineUsersData != null)
                {
                    bool? onlineStatus = onlineUsersData.GetBoolean(playerInfo.userId);
                    playerInfo.isOnline = onlineStatus != null && onlineStatus.Value;
                }
                if (usersGameDataUploadIdsList != null)
                {
                    // Left unset when the upload-id map is missing from the response.
                    playerInfo.gameDataUploadId = usersGameDataUploadIdsList.GetString(playerInfo.userId);
                }
                playerInfoList.Add(playerInfo);
            }

            return playerInfoList;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Shows name, id and upload id, but no scores.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[LeaderboardPlayerInfo] UserName:{0} UserId:{1} GameDataUploadId:{2}", this.username, this.userId, this.gameDataUploadId);
    }
}

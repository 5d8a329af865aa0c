/*
 * Holds the client's cached copy of one clan war: the server's details, the player's capped XP and
 * fame winnings, and a map of winning resource amounts. SetClanWarsDetails is the write path. The
 * first detailed response is stored as is. Later detailed responses are copied field by field into
 * that stored object. Summary responses refresh only scores, timing, participation and rewards.
 * Each update also writes the three reward values into winningResources. The other methods read
 * the stored details, or compare them with a fresh response to decide whether it still describes
 * the same war.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanWarsData
{ 
    /// <summary>
    /// Running XP total, kept at or below ClanWarsManager.MAX_WINNING_XP by AddWinningXP.
    /// </summary>
    public int winningXp = 0;
    /// <summary>
    /// Running fame total, kept at or below ClanWarsManager.MAX_WINNING_FAME by AddWinningFame.
    /// </summary>
    public int winningFame = 0;
    /// <summary>
    /// Null until the first detailed response reaches SetClanWarsDetails; most readers below check
    /// for that.
    /// </summary>
    public ClanWarDetails serverDetails;
    public ClanWarState clanWarState;
    /// <summary>
    /// Overwritten from reward1..reward3 on every SetClanWarsDetails call, and also accumulated
    /// through AddWinningResources.
    /// </summary>
    public Dictionary<ResourceTypes , int> winningResources = new Dictionary<ResourceTypes, int>();
    public DateTime clanWarsOrderDate = DateTime.MinValue;

    /// <summary>
    /// Both flags start true, so if either side has no details or extra data the response counts as
    /// the same war. An empty stored owner id never matches, even against another empty id.
    /// </summary>
    public bool IsTheSameClanWars(ClanWarDetails _clanWarsDetail)
    {
        bool startDateTimeIsTheSame = true;
        bool ownerIsTheSame = true;

        if (serverDetails != null && serverDetails.extraData != null && _clanWarsDetail.extraData != null)
        {
            startDateTimeIsTheSame = serverDetails.extraData.warStartedAt == _clanWarsDetail.extraData.warStartedAt;
            // Example: stored owner "A" and incoming "A" with equal start times gives true; stored
            // owner "" gives false whatever the incoming owner is.
            ownerIsTheSame = !string.IsNullOrEmpty(serverDetails.extraData.ownerTeamId) && serverDetails.extraData.ownerTeamId == _clanWarsDetail.extraData.ownerTeamId;
        }

        return startDateTimeIsTheSame && ownerIsTheSame;
    }

    /// <summary>
    /// With no details yet, any version is accepted. Otherwise the server's compatVersion must
    /// equal the given version exactly.
    /// </summary>
    public bool IsCompatible(int _currentCompatibilityVersion)
    {
        return serverDetails == null || serverDetails.extraData.compatVersion == _currentCompatibilityVersion;
    }

    /// <summary>
    /// Example: a war started at 10:00 with a 24-hour duration counts as expired once server time
    /// passes 10:00 on the next day. With no details it is never expired.
    /// </summary>
    public bool HasExpired(DateTime _serverDateTime, float _clanWarDurationInHours)
    {
        bool expired = false;

        if (serverDetails != null)
            expired = serverDetails.extraData.warStartedAt.AddHours(_clanWarDurationInHours) < _serverDateTime;

        return expired;
    }

    /// <summary>
    /// Expects serverDetails to be set before any non-detailed (summary) response arrives, because
    /// the summary branch writes into it directly.
    /// </summary>
    public void SetClanWarsDetails(ClanWarDetails _clanWarsDetails)
    {
        if (_clanWarsDetails.isDetailed)
        {
            if (serverDetails == null)
            {
                // The first detailed response is kept by reference, not copied.
                serverDetails = _clanWarsDetails;
            }
            else
            {
                // The existing object is updated in place, so any reference to serverDetails or
                // its extraData stays valid.
                serverDetails.enemyScore = _clanWarsDetails.enemyScore;
                serverDetails.extraData.clamp = _clanWarsDetails.extraData.clamp;
                serverDetails.extraData.compatVersion = _clanWarsDetails.extraData.compatVersion;
                serverDetails.extraData.deadZone = _clanWarsDetails.extraData.deadZone;
                serverDetails.extraData.lastEventEpoch = _clanWarsDetails.extraData.lastEventEpoch;
                serverDetails.extraData.ownerTeamId = _clanWarsDetails.extraData.ownerTeamId;
                serverDetails.extraData.teams = _clanWarsDetails.extraData.teams;
                serverDetails.extraData.tier = _clanWarsDetails.extraData.tier;
                serverDetails.extraData.warStartedAt = _clanWarsDetails.extraData.warStartedAt;
                serverDetails.extraData.yourXP = _clanWarsDetails.extraData.yourXP;
                serverDetails.extraData.yourFame = _clanWarsDetails.extraData.yourFame;
                serverDetails.isDetailed = _clanWarsDetails.isDetailed;
                serverDetails.timeLeft = _clanWarsDetails.timeLeft;
                serverDetails.yourScore = _clanWarsDetails.yourScore;
                serverDetails.isParticipant = _clanWarsDetails.isParticipant;
                serverDetails.xp = _clanWarsDetails.xp;
                serverDetails.fame = _clanWarsDetails.fame;
                serverDetails.reward1 = _clanWarsDetails.reward1;
                serverDetails.reward2 = _clanWarsDetails.reward2;
                serverDetails.reward3 = _clanWarsDetails.reward3;

                // Only arenas present in both lists are updated, and only score, lastStateChange,
                // heat1 and heat2; fields such as nextAttack keep their cached values. Example: 5
                // cached arenas and 3 incoming update indices 0–2 and leave 3–4 untouched.
                int count = serverDetails.extraData.arenas.Count;

                if (_clanWarsDetails.extraData.arenas.Count < count)
                {
                    count = _clanWarsDetails.extraData.arenas.Count;
                }

                for (int i = 0; i < count; ++i)
                {
                    serverDetails.extraData.arenas[i].score = _clanWarsDetails.extraData.arenas[i].score;
                    serverDetails.extraData.arenas[i].lastStateChange = _clanWarsDetails.extraData.arenas[i].lastStateChange;
                    serverDetails.extraData.arenas[i].heat1 = _clanWarsDetails.extraData.arenas[i].heat1;
                    serverDetails.extraData.arenas[i].heat2 = _clanWarsDetails.extraData.arenas[i].heat2;
                }
            }
        }
        else
        {
            serverDetails.yourScore = _clanWarsDetails.yourScore;
            serverDetails.enemyScore = _clanWarsDetails.enemyScore;
            serverDetails.isDetailed = _clanWarsDetails.isDetailed;
            serverDetails.timeLeft = _clanWarsDetails.timeLeft;
            serverDetails.isParticipant = _clanWarsDetails.isParticipant;
            serverDetails.xp = _clanWarsDetails.xp;
            serverDetails.fame = _clanWarsDetails.fame;
            serverDetails.reward1 = _clanWarsDetails.reward1;
            serverDetails.reward2 = _clanWarsDetails.reward2;
            serverDetails.reward3 = _clanWarsDetails.reward3;
        }

        // Maps the three reward slots to the wood, silver and gold multiplayer tokens, replacing
        // any earlier amounts.
        SetWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_WOOD, serverDetails.reward1);
        SetWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_SILVER, serverDetails.reward2);
        SetWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_GOLD, serverDetails.reward3);
    }

    /// <summary>
    /// Resets the epoch that GetLastEventSeen reports to 0. It does nothing when no details are
    /// cached.
    /// </summary>
    public void ForceDownloadClanWarsDetails()
    {
        if (serverDetails != null)
        {
            serverDetails.extraData.lastEventEpoch = 0;
        }
    }

    public int GetLastEventSeen()
    {
        if (serverDetails != null)
        {
            // The long epoch is truncated to int by the cast.
            return (int)serverDetails.extraData.lastEventEpoch;
        }
        return 0;
    }

    /// <summary>
    /// Team 1 is slot 0 of the teams list and the other team is slot 1. Requires serverDetails to
    /// be set.
    /// </summary>
    public ClanWarDetails.WarTeamData GetTeamData(bool _team1)
    {
        ClanWarDetails.WarTeamData data = null;

        if (_team1)
            data = serverDetails.extraData.teams[0];
        else
            data = serverDetails.extraData.teams[1];

        return data;
    }

    public int GetCurrentWarTier()
    {
        if (serverDetails != null && serverDetails.extraData != null)
            return serverDetails.extraData.tier;

        return 0;
    }

    /// <summary>
    /// Returns null when no details are cached; otherwise the index must be within the arenas list.
    /// </summary>
    public ClanWarDetails.WarArenaData GetArenaData(int _index)
    {
        ClanWarDetails.WarArenaData data = null;

        if (serverDetails != null && serverDetails.extraData != null)
            data = serverDetails.extraData.arenas[_index];

        return data;
    }

    /// <summary>
    /// Requires serverDetails to be set; true reads yourScore, false reads enemyScore.
    /// </summary>
    public int GetScore(bool _myTeam)
    {
        int score = 0;
        score = _myTeam ? serverDetails.yourScore : serverDetails.enemyScore;
        return score;
    }

    /// <summary>
    /// Creates a missing entry at 0 before adding, so the first call for a resource type just
    /// stores the amount.
    /// </summary>
    public void AddWinningResources(ResourceTypes _resourceType, int _amount)
    {
        if (winningResources != null)
        {
            if (!winningResources.ContainsKey(_resourceType))
                winningResources.Add(_resourceType, 0);

            winningResources[_resourceType] += _amount;
        }
    }

    public void AddWinningXP(int _xp)
    {
        int currentWinningXp = winningXp;

        // Adds only up to the cap. Example: with a cap of 100 and 90 banked, adding 20 adds 10,
        // leaving 100. If the total already exceeds the cap, the negative difference pulls it back
        // down to the cap.
        if(currentWinningXp + _xp >  ClanWarsManager.MAX_WINNING_XP)
        {
            winningXp += (ClanWarsManager.MAX_WINNING_XP - currentWinningXp);
        }
        else
        {
            winningXp += _xp;
        }     
    }

    public int GetWinningXP()
    {
        return winningXp;
    }

    public void AddWinningFame(int _fame)
    {
        int currentWinningFame = winningFame;

        // Same capping as AddWinningXP, applied against MAX_WINNING_FAME.
        if (currentWinningFame + _fame > ClanWarsManager.MAX_WINNING_FAME)
        {
            winningFame += (ClanWarsManager.MAX_WINNING_FAME - currentWinningFame);
        }
        else
        {
            winningFame += _fame;
        }
    }

    public int GetWinningFame()
    {
        return winningFame;
    }

    /// <summary>
    /// Returns 0 for a resource type that has never been set or added.
    /// </summary>
    public int GetWinningResources(ResourceTypes _resourceType)
    {
        int winningResourcesAmount = 0;

        if (winningResources != null && winningResources.Count > 0)
        {
            if (winningResources.ContainsKey(_resourceType))
                winningResourcesAmount = winningResources[_resourceType];
        }

        return winningResourcesAmount;
    }

    /// <summary>
    /// Overwrites the amount, unlike AddWinningResources, which adds to it.
    /// </summary>
    public void SetWinningResources(ResourceTypes key, int value)
    {
        if (winningResources.ContainsKey(key))
            winningResources[key] = value;
        else
            winningResources.Add(key, value);
    }

    public string GetClanWarOwnerTeamId()
    {
        string clanWarOwnerId = null;
        if (serverDetails != null && serverDetails.extraData != null)
        {
            clanWarOwnerId = serverDetails.extraData.ownerTeamId;
        }
        return clanWarOwnerId;
    }

    public string GetClanWarStartDateString()
    {
        string date = null;
        if (serverDetails != null && serverDetails.extraData != null)
        {
            // DateTime.ToString uses the current culture's format, so the text differs between
            // locales.
            date = serverDetails.extraData.warStartedAt.ToString();
        }
        return date;
    }
}

/*
 * Holds a player's saved progress: campaign data keyed by campaign id, plus counters for the
 * challenge mini game. A campaign result is reached through three dictionary levels: campaign id
 * to CampaignProgress, path id to PathProgress, and mission id to CampaignResultData. Lookups
 * return null when a level is missing instead of creating it. The one exception is the mission
 * level in CreateOrGetCampaignResult. A path must first be added with UnlockPathIfNeeded before
 * results can be stored under it. Win counters and owed-challenge counters are kept per
 * difficulty. A pending challenge id is held as a separate string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Generic Game Progress
/// Contains all mini games progresses and campaign progresses
/// </summary>
[System.Serializable]
public class GameProgress
{
    // all campaign progress dictionaries
    public Dictionary<string, CampaignProgress> campaignProgress = new Dictionary<string, CampaignProgress>();

    // all mini games progress

    #region Number Challenge Progress Data
    /// <summary>
    /// Number Challenge Progress
    /// </summary>
    public int normalChallengesWonCounter;

    /// <summary>
    /// Number Challenge Progress
    /// </summary>
    public int hardChallengesWonCounter;

    /// <summary>
    /// Number Challenge Progress
    /// </summary>
    public int hardChallengesToGenerate;

    /// <summary>
    /// Number Challenge Progress
    /// </summary>
    public int epicChallengesToGenerate;
    #endregion

    #region Pending Challenge Progress Data
    /// <summary>
    /// Mechanic to remove the number of won challenges if the player wins
    /// but quits the app during the results screen before incomeg back into the world map
    /// </summary>
    public string volatileLastChallengeWonId;
    #endregion




    #region Common campaign methods

    /// <summary>
    /// Returns null when the campaign or the path is missing; only the mission entry is ever
    /// created here. For example, with campaign "c" holding path "p" but no mission "m", it adds a
    /// new CampaignResultData with 0 stars and returns it, and a second call returns that same
    /// stored object.
    /// </summary>
    public CampaignResultData CreateOrGetCampaignResult(string _campaignId, string _pathId, string _missionId)
    {
        CampaignProgress campaignProgress = this.GetCampaignProgress(_campaignId);
        if (campaignProgress == null) return null;

        CampaignProgress.PathProgress pathProgress = campaignProgress.GetPathProgress(_pathId);
        if (pathProgress == null) return null;


        CampaignResultData campaignResultData;
        if (!pathProgress.missionsData.ContainsKey(_missionId))
        {
            campaignResultData = new CampaignResultData();
            pathProgress.missionsData.Add(_missionId, campaignResultData);
        }

        // Reading back from the dictionary makes the stored instance the result in both branches,
        // whether it was just added or already present.
        return pathProgress.missionsData[_missionId];
    }

    /// <summary>
    /// Writes into the stored result object, so the change is kept in the progress data. Stars are
    /// overwritten, not maximised: setting 1 after 3 lowers the value. When the campaign or path is
    /// missing, nothing happens.
    /// </summary>
    public void SetCampaignResultStars(string _campaignId, string _pathId, string _missionId, int _stars)
    {
        var campaignResult = CreateOrGetCampaignResult(_campaignId, _pathId, _missionId);
        if (campaignResult != null)
        {
            campaignResult.stars = _stars;
        }
    }

    /// <summary>
    /// Read-only counterpart of CreateOrGetCampaignResult: it never adds an entry, so calling it
    /// does not make IsMissionPlayed report the mission as played.
    /// </summary>
    public CampaignResultData GetCampaignResult(string _campaignId, string _pathId, string _missionId)
    {
        CampaignProgress campaignProgress = this.GetCampaignProgress(_campaignId);
        if (campaignProgress == null)
            return null;

        var pathProgress = campaignProgress.GetPathProgress(_pathId);
        if (pathProgress == null)
            return null;

        CampaignResultData result = null;
        if (pathProgress.missionsData.ContainsKey(_missionId))
        {
            result = pathProgress.missionsData[_missionId];
        }
        return result;
    }

    /// <summary>
    /// Compares the difficulty's integer value with the stored stars, keyed by _match.GetName().
    /// With no result, the difficulty with value 0 is AVAILABLE. With stars = 2, difficulty 2 is
    /// AVAILABLE, difficulty 1 is ALREADY_PLAYED, and difficulty 3 matches no branch and stays
    /// DISABLED.
    /// </summary>
    public CampaignMissionState IsDifficultyUnlocked(CampaignMatch _match, MatchDifficulties _difficulty)
    {
        CampaignResultData campaignResultData = this.GetCampaignResult(_match.campaignId, _match.pathId, _match.GetName());

        CampaignMissionState result = CampaignMissionState.DISABLED;

        int diffInt = (int)_difficulty;
        if (campaignResultData == null && diffInt == 0)
        {
            result = CampaignMissionState.AVAILABLE;
        }
        else if (campaignResultData == null && diffInt > 0)
        {
            result = CampaignMissionState.DISABLED;
        }
        else if (campaignResultData != null && diffInt == campaignResultData.stars)
        {
            result = CampaignMissionState.AVAILABLE;
        }
        else if (campaignResultData != null && diffInt < campaignResultData.stars)
        {
            result = CampaignMissionState.ALREADY_PLAYED;
        }

        return result;
    }


    /// <summary>
    /// The key is the campaign id used by the other methods. An unknown id gives null, so callers
    /// must check.
    /// </summary>
    public CampaignProgress GetCampaignProgress(string _mapId)
    {
        if (!campaignProgress.ContainsKey(_mapId))
        {
            return null;
        }

        return campaignProgress[_mapId];
    }

    #endregion

    #region Challenges data Methods
    /// <summary>
    /// Only NORMAL and HARD have win counters; any other difficulty is ignored.
    /// </summary>
    public void IncreaseChallengesWon(MatchDifficulties _difficulty)
    {
        switch (_difficulty)
        {
            case MatchDifficulties.NORMAL:
                this.normalChallengesWonCounter++;
                break;
            case MatchDifficulties.HARD:
                this.hardChallengesWonCounter++;
                break;
        }
    }

    /// <summary>
    /// Difficulties without a win counter read as 0.
    /// </summary>
    public int GetChallengesWon(MatchDifficulties _difficulty)
    {
        int result = 0;
        switch (_difficulty)
        {
            case MatchDifficulties.NORMAL:
                result = this.normalChallengesWonCounter;
                break;
            case MatchDifficulties.HARD:
                result = this.hardChallengesWonCounter;
                break;
            default:
                result = 0;
                break;
        }

        return result;
    }

    public void ResetChallengesWon(MatchDifficulties _difficulty)
    {
        switch (_difficulty)
        {
            case MatchDifficulties.NORMAL:
                this.normalChallengesWonCounter = 0;
                break;
            case MatchDifficulties.HARD:
                this.hardChallengesWonCounter = 0;
                break;
        }
    }

    /// <summary>
    /// Owed-challenge counters exist only for HARD and EPIC; any other difficulty reads as 0.
    /// </summary>
    public int GetChallengesToGenerate(MatchDifficulties _difficulty)
    {
        int result = 0;
        switch (_difficulty)
        {
            case MatchDifficulties.HARD:
                result = this.hardChallengesToGenerate;
                break;
            case MatchDifficulties.EPIC:
                result = this.epicChallengesToGenerate;
                break;
            default:
                result = 0;
                break;
        }

        return result;
    }

    public void IncreseChallengesToGenerate(MatchDifficulties _difficulty)
    {
        switch (_difficulty)
        {
            case MatchDifficulties.HARD:
                this.hardChallengesToGenerate++;
                break;
            case MatchDifficulties.EPIC:
                this.epicChallengesToGenerate++;
                break;
        }
    }

    /// <summary>
    /// The counter is clamped at zero: from 0 it drops to -1 and is reset to 0, so extra calls
    /// never make it negative.
    /// </summary>
    public void DecreaseChallengesToGenerate(MatchDifficulties _difficulty)
    {
        switch (_difficulty)
        {
            case MatchDifficulties.HARD:
                this.hardChallengesToGenerate--;
                if (this.hardChallengesToGenerate < 0)
                {
                    this.hardChallengesToGenerate = 0;
                }

                break;
            case MatchDifficulties.EPIC:
                this.epicChallengesToGenerate--;
                if (this.epicChallengesToGenerate < 0)
                {
                    this.epicChallengesToGenerate = 0;
                }

                break;
        }
    }
    #endregion

    #region Pending Challenges data
    public bool ThereIsAChallengePendingOfBeingRemoved()
    {
        // Null or empty both mean nothing is pending, so setting either value through
        // SetPendingChallengeIdToRemoveItLater clears the pending state.
        return !string.IsNullOrEmpty(this.volatileLastChallengeWonId);
    }

    public void SetPendingChallengeIdToRemoveItLater(string _challengeId)
    {
        this.volatileLastChallengeWonId = _challengeId;
    }

    public string GetIdOfPendingChallenge()
    {
        return this.volatileLastChallengeWonId;
    }

    #endregion

    #region Campaign Progress Class
    /// <summary>
    /// Per-campaign data: unlocked paths keyed by path id, stored challenge snapshots, and chest
    /// fields. UnlockPathIfNeeded, ClaimChest, SaveNewRandomMatch and RemoveRandomMatch set a
    /// modified flag that IsModified reports.
    /// </summary>
    public class CampaignProgress
    {
        public Dictionary<string, PathProgress> pathProgress = new Dictionary<string, PathProgress>();

        // ------------- Chess stuff (not for now at least)
        public List<string> chestsPositions = new List<string>();
        public int chestsToPick = 0;
        public DateTime lastPicked = DateTime.MinValue;

        // Challenge 
        public List<RandomMatchSnapshot> randonMatchs = new List<RandomMatchSnapshot>();
        /// <summary>
        /// Starts at DateTime.MinValue, so the hours elapsed since it are huge and the
        /// generation-interval check passes on the first run.
        /// </summary>
        public DateTime generateRandomMatchsDate = DateTime.MinValue;

        // ---------------

        protected bool bModified = false;

        /// <summary>
        /// Null means the path has not been unlocked through UnlockPathIfNeeded.
        /// </summary>
        public PathProgress GetPathProgress(string _pathId)
        {
            if (!pathProgress.ContainsKey(_pathId)) return null;

            return pathProgress[_pathId];
        }

        /// <summary>
        /// Returns true only when the path is added. A repeat call returns false and leaves the
        /// existing progress and the modified flag untouched.
        /// </summary>
        public bool UnlockPathIfNeeded(string _pathId)
        {
            bool result = false;

            if (!pathProgress.ContainsKey(_pathId))
            {
                pathProgress.Add(_pathId, new PathProgress());
                result = true;

                // MODIFICATION
                bModified = true;
            }

            return result;
        }

        /// <summary>
        /// Moves a chest id from unclaimed to claimed
        /// </summary>
        /// <param name="_pathId"></param>
        /// <param name="_chestId"></param>
        public void ClaimChest(string _pathId, string _chestId)
        {
            // Nothing happens, and the flag is not set, when the path is not unlocked.
            var progressPath = this.GetPathProgress(_pathId);
            if (progressPath != null)
            {
                progressPath.ClaimChest(_chestId);

                // MODIFICATION
                bModified = true;
            }
        }

        #region Challenges methods
        /// <summary>
        /// Counts snapshots of one difficulty with a linear scan over all stored challenges.
        /// </summary>
        public int GetRandomMatchsCount(MatchDifficulties _difficulty)
        {
            int result = 0;
            foreach (RandomMatchSnapshot item in this.randonMatchs)
            {
                if (item.difficulty == _difficulty)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Records the path name and the transform name of the map point on the snapshot itself,
        /// then appends it.
        /// </summary>
        public void SaveNewRandomMatch(RandomMatchSnapshot _randomMatchSnapshot, RandomMapMission _mapMission)
        {
            // add navigation data
            _randomMatchSnapshot.pathTransformId = _mapMission.GetPathname();
            _randomMatchSnapshot.cityTransformId = _mapMission.transform.name;

            // save the match
            this.randonMatchs.Add(_randomMatchSnapshot);

            // MODIFICATION
            bModified = true;
        }

        /// <summary>
        /// Returns the first snapshot that MatchWithPath accepts for this path, spawn point and
        /// difficulty, or null if none does.
        /// </summary>
        public RandomMatchSnapshot SearchExistingRandomMatch(string pathId, Transform _spawnPoint, MatchDifficulties _difficulty)
        {
            RandomMatchSnapshot result = null;
            foreach (RandomMatchSnapshot item in this.randonMatchs)
            {
                if (item.MatchWithPath(pathId, _spawnPoint, _difficulty))
                {
                    result = item;
                    break;
                }
            }

            return result;

        }

        /// <summary>
        /// Returns the first snapshot whose id equals _id, or null.
        /// </summary>
        public RandomMatchSnapshot SearchExistingRandomMatch(string _id)
        {
            RandomMatchSnapshot matchSnapshot = null;

            for (int i = 0; i < this.randonMatchs.Count; i++)
            {
                RandomMatchSnapshot randomMatch = this.randonMatchs[i];
                if (randomMatch.id == _id)
                {
                    matchSnapshot = randomMatch;
                    break;
                }
            }

            return matchSnapshot;
        }

        public void RemoveRandomMatch(string _id)
        {
            // Removes every snapshot with the id. The modified flag is set even when nothing
            // matched.
            this.randonMatchs.RemoveAll(x => x.id == _id);

            // MODIFICATION
            bModified = true;
        }
        #endregion

        public bool IsModified()
        {
            // No method in this class clears the flag.
            return bModified;
        }

        #region Common Mission Data Class
        /// <summary>
        /// Progress within one path: results keyed by mission id and the ids of claimed chests.
        /// </summary>
        public class PathProgress
        {
            // CAMPAIGN POSITIONS, data about the collected campaign missions
            public Dictionary<string, CampaignResultData> missionsData = new Dictionary<string, CampaignResultData>();

            // Chests stuff
            public List<string> claimedMissionChests = new List<string>();

            public bool IsMissionPlayed(string _missionId)
            {
                // True as soon as an entry exists, including one created by
                // CreateOrGetCampaignResult that still has 0 stars.
                return missionsData.ContainsKey(_missionId);
            }

            public bool IsChestClaimed(string _id)
            {
                return this.claimedMissionChests.Contains(_id);
            }

            public void ClaimChest(string _id)
            {
                // Appends without checking for an existing entry; IsChestClaimed only tests
                // whether the id is present.
                this.claimedMissionChests.Add(_id);
            }
        }
        #endregion
    }
    #endregion

    [Serializable]
    public class CampaignResultData
    {
        /// <summary>
        /// Compared with the difficulty's integer value in IsDifficultyUnlocked to decide which
        /// difficulties are open.
        /// </summary>
        public int stars;
    }

    /// <summary>
    /// To admin the state of the different difficulties of a campaign match
    /// </summary>
    public enum CampaignMissionState
    {
        /// <summary>
        /// DISABLED is explicitly 0, so AVAILABLE is 1 and ALREADY_PLAYED is 2.
        /// </summary>
        DISABLED = 0,
        AVAILABLE,
        ALREADY_PLAYED
    }
    
}

/*
 * Serializable save state for achievements: per-mission records keyed by unique id, plus a map
 * from id to the tier whose reward is still unclaimed. A fresh record starts at zero progress with
 * lockedLevel -1, meaning unlocked.
 */
using System.Collections.Generic;

[System.Serializable]
public class AchievementsDataModel
{
    [System.Serializable]
    public class AchievementData
    {
        #region Constructor

        public AchievementData()
        {
            currentValue = 0.0f;
            timesAssigned = 0;
            lockedLevel = -1;
            retroActiveLevels = 0;
        }

        #endregion

        #region Atributes

        public float currentValue;
        public int timesAssigned;
        public int lockedLevel;
        public int retroActiveLevels;

        #endregion
    }

    #region Constructor

    public AchievementsDataModel()
    {
        achievements = new Dictionary<string, AchievementData>();
        pendingRewards = new Dictionary<string, int>();
    }

    #endregion	

    #region Atributes

    public Dictionary<string, AchievementData> achievements;
    /// <summary>
    /// A key is present only while a reward is unclaimed; AchievementMission.ApplyReward removes it
    /// once no further tier can be claimed.
    /// </summary>
    public Dictionary<string, int> pendingRewards;
    public string[] assignedAchievements;

    #endregion
}

/*
 * Describes a live matches variant whose combats are drawn at random and reset every
 * m_hoursToResetDaylyCombats hours. ConfigureAssets loads the combat collection, the start table
 * and optional skin overrides from Resources into the public properties, and the random getters
 * pick from those or from the name list. HasToConfigure compares the current period index from
 * GetCurrentDayIndex with the one saved under the PLAYED_DAY key of the event's data, so a new
 * period or a missing chained match calls for a fresh setup.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializableLiveMatchesRandom : SerializableLiveMatches
{
    #region CONST
    /// <summary>
    /// Key in the live event's extra data that holds the last period index, stored as a string.
    /// </summary>
    private const string LAST_PLAYED_DAY = "PLAYED_DAY";
    #endregion
    #pragma warning disable CS0414

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_randomCombatCollectionPath;
    [Newtonsoft.Json.JsonIgnore]
    public SeasonCombatCollection SeasonCombats { get; private set; }

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_fighterSkinsPath;
    [Newtonsoft.Json.JsonIgnore]
    public SkinConfigScriptableObject[] FighterSkinColorsOverride { get; private set; }

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_fighterPresetsPath;

    /// <summary>
    /// Length of one combat period in hours; it divides the elapsed time in GetCurrentDayIndex and
    /// the time left in GetCurrentTimeLeftToResetDailyCombats.
    /// </summary>
    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private int m_hoursToResetDaylyCombats = 24;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_startTablePath;
    [Newtonsoft.Json.JsonIgnore]
    public GameObject StartTable { get; private set; }

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_scenario;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_scenarioDecorationPath;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private int m_dailyCombats;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string[] m_fighterNames;

    #pragma warning restore CS0414

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private GFFResourcesCollection[] m_extraFixedRewardsRandomMatches;

    public bool HasToConfigure(SerializableLiveEvent liveEvent)
    {
        bool hasToConfigure = false;

        // A null event never needs configuring.
        if (liveEvent == null)
            return hasToConfigure;

        int currentDayIndex = GetCurrentDayIndex(liveEvent);

        // Saved data is keyed by id plus end date, so a run with a different end date starts with
        // no stored period.
        LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(liveEvent.GetEventDataID());
        if (liveEventData != null)
        {
            if (!liveEventData.HasExtraData(LAST_PLAYED_DAY))
            {
                hasToConfigure = true;
            }
            else
            {
                // Check day
                string dayIndex = liveEventData.GetExtraData(LAST_PLAYED_DAY);
                // The stored value must be an integer string, or int.Parse throws. For example, a
                // stored "2" with a current index of 3 means a new period began, so this returns
                // true.
                int parsedDayIndex = int.Parse(dayIndex);

                if (currentDayIndex != parsedDayIndex)
                {
                    hasToConfigure = true;
                }
            }
        }
        else
        {
            hasToConfigure = true;
        }

        // Even when the period is up to date, a missing chained match or one with an empty stages
        // array forces configuration; a null stages array does not.
        if (liveEvent.GetChainedMatch() == null)
        {
            hasToConfigure = true;
        }
        else if (liveEvent.GetChainedMatch().stages != null && liveEvent.GetChainedMatch().stages.Length == 0)
        {
            hasToConfigure = true;
        }

        return hasToConfigure;
    }

    /// <summary>
    /// Configures all the associated live event data, returns true if all assets are present
    /// </summary>
    public bool ConfigureAssets()
    {
        bool liveEventValid = true;

        bool success = false;

        // Skins are optional: an empty path skips loading and leaves the result unaffected. The &=
        // lets every load run, while any single failure makes the result false.
        if (!String.IsNullOrEmpty(m_fighterSkinsPath))
        {
            FighterSkinColorsOverride = LoadAll<SkinConfigScriptableObject>(m_fighterSkinsPath, out success);
            liveEventValid &= success;
        }

        SeasonCombats = LoadOne<SeasonCombatCollection>(m_randomCombatCollectionPath, out success);
        liveEventValid &= success;

        StartTable = LoadOne<GameObject>(m_startTablePath, out success);
        liveEventValid &= success;

        return liveEventValid;
    }

    public SkinConfigScriptableObject GetRandomSkinConfig()
    {
        SkinConfigScriptableObject skinConfigScriptableObject = null;
        if (FighterSkinColorsOverride != null && FighterSkinColorsOverride.Length > 0)
        {
            // Range with int arguments excludes the upper bound, so every index is valid; the
            // method returns null when no skins were loaded.
            skinConfigScriptableObject = FighterSkinColorsOverride[UnityEngine.Random.Range(0, FighterSkinColorsOverride.Length)];
        }
        return skinConfigScriptableObject;
    }

    public string GetRandomFighterName()
    {
        string fighterName = null;
        if (m_fighterNames != null && m_fighterNames.Length > 0)
        {
            fighterName = m_fighterNames[UnityEngine.Random.Range(0, m_fighterNames.Length)];
        }
        return fighterName;
    }

    public int GetCurrentDayIndex(SerializableLiveEvent liveEvent)
    {
        int currentDayIndex = -1;

        // Outside the event window the index is -1. For example, 50 hours after the start with
        // 24-hour periods gives 50 / 24 = 2.08, floored to day 2.
        if (liveEvent.HasStarted() && !liveEvent.HasFinished())
        {
            TimeSpan eventTimeElapsed = TimeManager.Instance.GetServerTime() - liveEvent.StartDateTime;

            float floatVal = (float)eventTimeElapsed.TotalHours / m_hoursToResetDaylyCombats;
            currentDayIndex = Mathf.FloorToInt(floatVal);
        }

        return currentDayIndex;
    }

    /// <summary>
    /// This counts whole reset periods back from the end, so it only lines up with resets when the
    /// event length is a whole number of periods. For example, 2 days and 5 hours left with 24-hour
    /// periods gives 5 hours in seconds.
    /// The result is negative after the end.
    /// </summary>
    public double GetCurrentTimeLeftToResetDailyCombats(SerializableLiveEvent liveEvent)
    {
        TimeSpan timeLeft = liveEvent.EndDateTime - TimeManager.Instance.GetServerTime();
        int days = (int)(timeLeft.TotalHours / m_hoursToResetDaylyCombats);
        double seconds = timeLeft.TotalSeconds;

        // Delete the seconds corresponding to full reset periods
        seconds -= days * (3600 * m_hoursToResetDaylyCombats);

        return seconds;
    }

    public string GetCombatDecoration()
    {
        return m_scenarioDecorationPath;
    }

    public int GetDailyCombats()
    {
        return m_dailyCombats;
    }

    public string GetScenarioName()
    {
        return m_scenario;
    }

    public string GetStartTablePath()
    {
        return m_startTablePath;
    }

    public string GetFighterSkinsPath()
    {
        return m_fighterSkinsPath;
    }

    public GFFResourcesCollection[] GetExtraFixedRewards()
    {
        return m_extraFixedRewardsRandomMatches;
    }

    public string GetFightersPresetsPath()
    {
        return m_fighterPresetsPath;
    }

    public int GetHoursToResetDailyCombats()
    {
        return m_hoursToResetDaylyCombats;
    }

    private T[] LoadAll<T>(string _path, out bool success) where T : UnityEngine.Object
    {
        success = true;
        T[] t = Resources.LoadAll<T>(_path);
        // An empty result counts as a failure, just like a null one.
        if (t == null || t.Length == 0)
        {
            success = false;
        }
        return t;
    }

    private T LoadOne<T>(string _path, out bool success) where T : UnityEngine.Object
    {
        success = true;
        T t = Resources.Load<T>(_path);
        if (t == null)
        {
            success = false;
        }
        return t;
    }
}

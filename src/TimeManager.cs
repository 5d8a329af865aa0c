/*
 * Estimates server time from the unbiased device clock. It keeps one pair of a server time and a
 * device time taken together, and adds the device time elapsed since then. Initialize takes the
 * server time from the online authentication and saves the offset in PlayerPrefs. Offline, it
 * rebuilds the server time from the saved offset. Until one of those succeeds, GetServerTime
 * returns plain device UTC. Awake sets the static instance and keeps the object across scene
 * loads.
 */
using Reborn.Analytics;
using System;
using UnityEngine;
using UnityEngine.Advertisements;

[RequireComponent(typeof(UnbiasedTime))]
public class TimeManager : MonoBehaviour
{
    const string OFFSET_KEY = "TIME_OFFSET_SERVER";
    public const string TIME_FORMAT = "dd/MM/yyyy HH:mm:ss";
    public float devOffsetInSeconds;
    bool isDevelopment = false;

    //Unbiased
    DateTime initialUnbiasedDeviceTime = DateTime.UtcNow;
    DateTime initialServerTime = DateTime.UtcNow;
    UnbiasedTime unbiasedTime;

    static TimeManager instance;
    public static TimeManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool IsInitialized { get; private set; }

    void Awake()
    {
        instance = this;
        unbiasedTime = GetComponent<UnbiasedTime>();
        // Sets a device baseline early so the object is usable before Initialize runs.
        initialUnbiasedDeviceTime = GetUTCNow();
        DontDestroyOnLoad(gameObject);
        isDevelopment = (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void Initialize()
    {
        isDevelopment = (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled);

        // In the offline branch, a missing or unparsable saved offset leaves IsInitialized false.
        if (!GameFSM.liveData.serverTimeSet)
        {
            string offset = PlayerPrefs.GetString(OFFSET_KEY);
            if (!string.IsNullOrEmpty(offset))
            {
                TimeSpan tempOffset;
                if (TimeSpan.TryParse(offset, out tempOffset))
                {
                    initialUnbiasedDeviceTime = GetUTCNow();
                    // With a saved offset of 00:05:00 and a device time of 12:00:00, the estimated
                    // server time is 12:05:00.
                    initialServerTime = (initialUnbiasedDeviceTime + tempOffset);
                    IsInitialized = true;
                    string logMessage = "<color=green>[TimeManager]: Offline Init, Server Time (Estimated): " + initialServerTime.ToString(TIME_FORMAT) + ", Plugin Time: " + initialUnbiasedDeviceTime.ToString(TIME_FORMAT) + ", Offset: " + tempOffset.ToString() + "</color>";
                }
            }
        }
        else
        {
            initialServerTime = GameFSM.liveData.authenticateUTC;
            initialUnbiasedDeviceTime = GetUTCNow();
            // The offset is positive when the server is ahead. It is saved as TimeSpan text so the
            // offline branch can parse it back with TryParse.
            TimeSpan offset = initialServerTime - initialUnbiasedDeviceTime;
            string offsetString = offset.ToString();
            IsInitialized = true;
            string logMessage = "<color=green>[TimeManager]: Online Init, Server Time: " + initialServerTime.ToString(TIME_FORMAT) + ", Plugin Time: " + initialUnbiasedDeviceTime.ToString(TIME_FORMAT) + ", Offset: " + offset.ToString() + "</color>";
            PlayerPrefs.SetString(OFFSET_KEY, offsetString);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Gets server time
    /// </summary>
    /// <returns>Returns server time if IsInitialized = true. If not, returns the unbiased device UTC time</returns>
    public DateTime GetServerTime()
    {
        DateTime serverTime = DateTime.MinValue;
        if (IsInitialized)
        {
            // With a server time of 10:00:00 and a device time of 09:58:00 at init, a device
            // reading of 09:59:30 gives 90 s elapsed and returns 10:01:30.
            TimeSpan deviceTimeSinceInit = GetUTCNow() - initialUnbiasedDeviceTime;
            serverTime = initialServerTime.AddSeconds(deviceTimeSinceInit.TotalSeconds);
        }
        else
        {
            serverTime = GetUTCNow();
        }

        return serverTime;
    }

    /// <summary>
    /// Gets the UTC Now reported by the unbiased time plugin.
    /// </summary>
    public DateTime GetUTCNow()
    {
        var unbiasedUtcNow = DateTime.MinValue;
        unbiasedUtcNow = GetUnbiasedTime().UtcNow();
        return unbiasedUtcNow;
    }

    UnbiasedTime GetUnbiasedTime()
    {
        if (unbiasedTime == null)
        {
            // Fetched lazily, so a call that comes before Awake still finds the component.
            unbiasedTime = GetComponent<UnbiasedTime>();
        }

        return unbiasedTime;
    }
}

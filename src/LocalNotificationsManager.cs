/*
 * Schedules Android local notifications while the app is paused and cancels them when it resumes
 * or starts. On pause, OnApplicationPause goes through active tasks, local and server-cached
 * multiplayer events, and the season end date. Each Create method builds a notification whose
 * delay is the seconds left until that moment, schedules it through EtceteraAndroid and records
 * the returned id in the save data. ClearNotifications cancels every recorded id, empties the list
 * and resets the running counter, so notifications scheduled during one pause are removed on the
 * next resume or launch. The enabled flag lives in the save data and also in a cached field that
 * the pause handler reads.
 */
using Newtonsoft.Json;
using Prime31;
using Reborn.TaskManaging;
using System;
using System.Collections;
using UnityEngine;

public class LocalNotificationsManager : MonoBehaviour
{
    /// <summary>
    /// Running count of notifications scheduled since the last clear; each Create method increments
    /// it and uses the new value as the notification's cancel id, so ids start at 1 after a clear.
    /// </summary>
    private int androidNotificationsCount;

    public AudioClip notificationSound;

    #region Singleton

    private static LocalNotificationsManager instance;
    /// <summary>
    /// Falls back to the component on GameFSM's object when no instance has registered yet; Awake
    /// sets it and OnDestroy nulls it so a destroyed manager is not returned.
    /// </summary>
    public static LocalNotificationsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameFSM.Instance.GetComponent<LocalNotificationsManager>();
            }
            return instance;
        }
        private set
        {
            instance = value;
        }
    }
    #endregion

    public string TokenInStringFormat { get; private set; }

    private string androidRegistratioId = string.Empty;
    // readonly is only for reference, fill it with the constant for the platform 
    readonly string ANDROIDGAMEID = "YOUR_ANDROID_GAME_ID";

    /// <summary>
    /// Cached copy of the save-data toggle, read by OnApplicationPause; Start loads it and
    /// ToggleNotifications keeps it in step with the save data.
    /// </summary>
    private bool notificationsEnabled = false;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Load the currently current saved state of notifications toggle
        if (GameFSM.userSaveGame != null)
        {
            notificationsEnabled = GameFSM.userSaveGame.localNotifications;
        }

        // Cancels anything still scheduled from a previous session so those notifications don't
        // fire while the game is open.
        ClearNotifications();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Reads the save data directly rather than the cached field, so GameFSM.userSaveGame must be
    /// non-null here.
    /// </summary>
    public bool AreNotificationsEnabled()
    {
        return GameFSM.userSaveGame.localNotifications;
    }

    /// <summary>
    /// Writes the choice to both the cached field and the save data. Only enabling fetches the push
    /// token and, when a token comes back and the online manager exists, hands it to
    /// GFFOnlineManager. Disabling does not cancel notifications that are already scheduled; they
    /// stay until the next clear.
    /// </summary>
    public void ToggleNotifications(bool _toggle)
    {
        notificationsEnabled = _toggle;
        GameFSM.userSaveGame.localNotifications = _toggle;

        if (_toggle)
            InitializeForPushNotifications((token) =>
            {
                if (token != null && GFFOnlineManager.Instance != null)
                    GFFOnlineManager.Instance.InitializePushNotifications(token);
            });
    }

    /// <summary>
    /// Method to initialize serverside PN.
    /// </summary>
    /// <param name="_onComplete"></param> of token
    public void InitializeForPushNotifications(Action<string> _onComplete)
    {
        StartCoroutine(InitializeForPushNotificationsCoroutine(_onComplete));
    }

    /// <summary>
    /// The callback runs before the first yield, so StartCoroutine invokes it during the
    /// InitializeForPushNotifications call itself; the token can be null, which ToggleNotifications
    /// checks.
    /// </summary>
    public IEnumerator InitializeForPushNotificationsCoroutine(Action<string> _onComplete)
    {
        _onComplete(FireBaseMessage.GetToken);
        yield return null;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Nothing is scheduled when the task manager is gone or notifications are off; the
            // multiplayer blocks below are skipped too.
            if (TaskManager<TaskTypes>.Instance == null || !notificationsEnabled)
                return;

            int indexNotif = 0;

            //Notification from tasks
            //--------------------------------------
            foreach (Reborn.TaskManaging.Task<TaskTypes> task in TaskManager<TaskTypes>.Instance.GetAllActiveTasks().Values)
            {
                // Tasks already waiting for manual completion are skipped; every other active task
                // gets a timed notification.
                if (task.status != Reborn.TaskManaging.Status.WAITING_MANUAL_COMPLETE)
                {
                    bool added = CreateLocalNotificationFromTask(task, indexNotif);
                    if (added)
                    {
                        indexNotif++;
                    }
                }
            }        

            //Notification when multiplayer season ends
            //--------------------------------------

            MultiplayerEvent[] localMultiplayerEvents = MultiplayerEventsController.Instance.GetAllLocalEvents();
            foreach (MultiplayerEvent evt in localMultiplayerEvents)
            {
                CreateLocalNotificationFromMultiplayerEvent(evt, indexNotif);
                indexNotif++;
            }


            //Notification when multiplayer tournament ends
            //--------------------------------------


            MultiplayerEvent[] eventsFromServer = MultiplayerEventsController.Instance.GetCachedEventsFromServer();
            if (eventsFromServer != null && eventsFromServer.Length > 0)
            {
                foreach (MultiplayerEvent evt in eventsFromServer)
                {
                    CreateLocalNotificationFromMultiplayerEvent(evt, indexNotif);
                    indexNotif++;
                }
            }

            if (MultiplayerManager.Instance != null)
            {
                DateTime megaLeagueDate = MultiplayerManager.Instance.SeasonEndDate;
                // Only a season end still in the future is scheduled, so the notification delay is
                // never zero or negative.
                if (megaLeagueDate > DateTime.UtcNow)
                {
                    CreateLocalNotifcationForMultiplayerTournament(megaLeagueDate);
                }
            }
        }
        else
        {
            // On resume, every notification scheduled during the pause is cancelled and the
            // counter is reset.
            ClearNotifications();
        }
    }

    /// <summary>
    /// Returns true if the notification was scheduled
    /// </summary>
    /// <param name="_task"></param>
    /// <param name="_index"></param>
    /// <returns></returns> True = notif added
    private bool CreateLocalNotificationFromTask(Reborn.TaskManaging.Task<TaskTypes> _task, int _index)
    {
        bool added = false;
        // A null or empty body means the task type is not announced or its target is missing, and
        // nothing is scheduled.
        string body = GetBodyForNotification(_task);
        if (!String.IsNullOrEmpty(body))
        {
            // Cache time. TimeLeft is in secs
            TimeSpan timeLeft = _task.GetLocalEndDate() - TimeManager.Instance.GetUTCNow();
            // The delay is the whole seconds left, truncated by the long cast; for example, an end
            // 90.7 s away schedules at 90 s. The same body text fills all three text arguments.
            AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration((long)timeLeft.TotalSeconds, body, body, body);
            notification.sound = true;
            notification.vibrate = true;
            added = true; //if we add the notification

            // Each task notification takes its own cancel id.
            androidNotificationsCount++;
            notification.cancelsNotificationId = androidNotificationsCount;

            int scheduledNotificationID = EtceteraAndroid.scheduleNotification(notification);
            // Recording the returned id in the save data is what lets ClearNotifications cancel
            // this notification later.
            GameFSM.userSaveGame.androidNotificationsId.Add(scheduledNotificationID);
        }

        return added;
    }

    private string GetBodyForNotification(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        string body = null;
        TaskTypes type = _task.type;
        // Only HEALING, LEVELING_UP, TRAINING and UPGRADE produce text, and only when the target
        // casts to the expected type; any other case returns null.
        switch (type)
        {
            case TaskTypes.HEALING:
                CityFighter fighterHealing = _task.GetTarget() as CityFighter;
                if (fighterHealing != null)
                {
                    body = RebornLocalization.Get("FIGHTER_HEALING_NOTIFICATION", fighterHealing.GetGladiatorName());
                }
                break;
            case TaskTypes.LEVELING_UP:
                CityFighter fighterLevelingUp = _task.GetTarget() as CityFighter;
                if (fighterLevelingUp != null)
                {
                    // The message announces the level being reached, so a fighter at meta level 4
                    // is shown with the readable rank and level for 5.
                    int newLevel = fighterLevelingUp.Data.GetMetaLevel() + 1;
                    string readableRankAndLevel = FighterManager.Instance.GetReadableRankAndMetaLevel(newLevel);

                    body = RebornLocalization.Get("FIGHTER_LEVELINGUP_NOTIFICATION", fighterLevelingUp.GetGladiatorName(), readableRankAndLevel);
                }
                break;
            case TaskTypes.TRAINING:
                CityFighter fighterTraining = _task.GetTarget() as CityFighter;
                if (fighterTraining != null)
                {
                    body = RebornLocalization.Get("FIGHTER_TRAINING_NOTIFICATION", fighterTraining.GetGladiatorName());
                }
                break;
            case TaskTypes.UPGRADE:
                Building building = _task.GetTarget() as Building;
                if (building != null)
                {
                    // The building's name key is localized first and then passed as the argument
                    // of the upgrade message.
                    body = RebornLocalization.Get("BUILDING_UPGRADE_NOTIFICATION", RebornLocalization.Get(building.nameKey));
                }
                break;
        }
        return body;
    }

    public void CreateLocalNotificationFromMultiplayerEvent(MultiplayerEvent _multiplayerEvent, int _index)
    {
        // Events limited to a single season for this user get no notification.
        if (_multiplayerEvent.GetMaxSeasons(GameFSM.userSaveGame.GetUserInfo()) == 1)
        {
            return;
        }

        string eventName = RebornLocalization.Get(_multiplayerEvent.eventNameKey);
        string body = RebornLocalization.Get("MULTIPLAYER_EVENT_OUTDATED_NOTIFICATION", eventName);

        DateTime seasonEndDate = _multiplayerEvent.GetNextEndOfSeason();
        // If HasExpired reports the season end as past, nothing is scheduled.
        bool hasExpired = _multiplayerEvent.HasExpired(seasonEndDate);

        if (!hasExpired)
        {
            // Cache time. TimeLeft is in secs
            TimeSpan timeLeft = seasonEndDate.ToLocalTime() - System.DateTime.Now; // must use local timezone
            AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration((long)timeLeft.TotalSeconds, body, body, body);
            notification.sound = true;
            notification.vibrate = true;
            androidNotificationsCount++;

            notification.cancelsNotificationId = androidNotificationsCount;

            int scheduledNotificationID = EtceteraAndroid.scheduleNotification(notification);
            GameFSM.userSaveGame.androidNotificationsId.Add(scheduledNotificationID);
        }
    }

    public void CreateLocalNotifcationForMultiplayerTournament(DateTime date)
    {
        // OnApplicationPause calls this only for a season end later than the current UTC time.
        string body = RebornLocalization.Get("TOURNAMENT_ENDED_BODY");

        // For some reason, what comes from the server is using UTC, not LocalTime, so a 1 hour offset must be included
        DateTime dateObjectWithLocalTime = date.AddHours(1);
        // For example, with a UTC date 2 hours ahead, the added hour makes the delay about 10800
        // seconds.
        TimeSpan timeLeft = dateObjectWithLocalTime.ToLocalTime() - System.DateTime.Now; // must use local timezone
        AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration((long)timeLeft.TotalSeconds, body, body, body);
        notification.sound = true;
        notification.vibrate = true;
        androidNotificationsCount++;
        notification.cancelsNotificationId = androidNotificationsCount;

        int scheduledNotificationID = EtceteraAndroid.scheduleNotification(notification);
        GameFSM.userSaveGame.androidNotificationsId.Add(scheduledNotificationID);
    }


    /// <summary>
    /// Unschedule local notifications and clear
    /// </summary>
    private void ClearNotifications()
    {
        // Without save data there are no recorded ids, so nothing is cancelled and the counter
        // keeps its value.
        if (GameFSM.userSaveGame != null)
        {
            // First, clear notification data definitions
            for (int i = 0; i < GameFSM.userSaveGame.androidNotificationsId.Count; i++)
            {
                EtceteraAndroid.cancelNotification(GameFSM.userSaveGame.androidNotificationsId[i]);
            }

            GameFSM.userSaveGame.androidNotificationsId.Clear();
            // Resetting the counter makes cancel ids restart at 1 for the next batch.
            androidNotificationsCount = 0;
        }
    }

    public void AskToEnableNotifications()
    {
        // Either answer goes through ToggleNotifications, so declining also writes false to the
        // save data.
        CityHud.Instance.yesNoWindow.Open((_yes) =>
        {
            if (_yes)
            {
                ToggleNotifications(true);
            }
            else
            {
                ToggleNotifications(false);
            }
        }, "ASK_NOTIFICATIONS_TITLE", "ASK_NOTIFICATIONS_BODY");
    }
}

/*
 * Places the live event's city button under a placeholder once the game is initialized. OnEnable
 * configures at once if initialization is already done; otherwise the online-initialized event
 * does it, and alreadyConfigured limits this to one run. Each live-event-configured notification
 * also goes through CreateTimerForLiveEvent. That method loads the button prefab from Resources,
 * instantiates it at most once and initializes it again.
 */
using UnityEngine;

public class SinglePlayerEventsCityTimer : MonoBehaviour
{
    /// <summary>
    /// Resources path used when the event gives no city button path of its own.
    /// </summary>
    private const string DEFAULT_CITY_BUTTON_PREFAB_PATH = "DefaultSinglePlayerEventCItyTimer";
    public Transform placeHolder;
    public GameObject cityButton;

    public GameObject MultiplayerButton;
    private SinglePlayerEventsCityButton spEventCityButton;

    private bool alreadyConfigured;

    /// <summary>
    /// Set after the first instantiation, so later events reuse the same button instead of adding
    /// another.
    /// </summary>
    bool liveEventTimeAlreadyInstantiated;

    void OnEnable()
    {
        
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        LiveEventManager.Instance.OnLiveEventConfigured += CreateTimerForLiveEvent;

        if (GameFSM.Instance.IsInitializationDone)
        {
            ConfigureTimers();
        }
    }

    void OnDisable()
    {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        // Null-checked because the manager instance may no longer exist when this component is
        // disabled.
        if (LiveEventManager.Instance != null)
        {
            LiveEventManager.Instance.OnLiveEventConfigured -= CreateTimerForLiveEvent;
        }
    }

    private void GameFSM_OnOnlineInitialized()
    {
        ConfigureTimers();
    }

    void ConfigureTimers()
    {
        if (alreadyConfigured)
        {
            return;
        }
        alreadyConfigured = true;

        if (LiveEventManager.Instance != null && LiveEventManager.Instance.ThereIsALiveEvent())
        {
            SerializableLiveEvent liveEvent = LiveEventManager.Instance.currentEvent;
            CreateTimerForLiveEvent(liveEvent);
        }
        
        // Moves the multiplayer button and then the city button to the end of the sibling list,
        // leaving the city button last.
        MultiplayerButton.transform.SetAsLastSibling();
        cityButton.transform.SetAsLastSibling();
    }

    public void CreateTimerForLiveEvent(SerializableLiveEvent liveEvent)
    {
        string message = null;
        // Only events whose private prerequisites are met get a button; the out message is not
        // used here.
        if (liveEvent.MeetPrivatePreRequiremenets(out message))
        {
            string path = null;
            if (string.IsNullOrEmpty(liveEvent.GetCityButtonPath()))
            {
                path = DEFAULT_CITY_BUTTON_PREFAB_PATH;
            }
            else
            {
                path = liveEvent.GetCityButtonPath();
            }

            var go = Resources.Load(path) as GameObject;
            if (go != null)
            {
                if (!liveEventTimeAlreadyInstantiated)
                {
                    GameObject goInstance = Instantiate(go, placeHolder);
                    goInstance.transform.localScale = new Vector3(1f, 1f, 1f);
                    spEventCityButton = goInstance.GetComponent<SinglePlayerEventsCityButton>();
                    liveEventTimeAlreadyInstantiated = true;
                }
                if (spEventCityButton != null)
                {
                    spEventCityButton.Initialize();
                    // The event button is placed first among the placeholder's children.
                    spEventCityButton.transform.SetAsFirstSibling();
                }
            }
        }
    }

    public static bool CanShowEvents()
    {
        return true;
    }
}

/*
 * Builds the list of multiplayer event panels for the window. On open, it first shows the locally
 * stored events. If the tutorial gate allows, it then asks the events controller for the online
 * board. The board events without a geo restriction become panels right away. Geo-restricted
 * events get a panel only when the player's position, either cached or freshly requested, lies
 * inside the event's radius. Every panel object is kept in two lists so Close can notify and
 * destroy it, and the count of those objects decides whether the "coming soon" placeholder shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;

using Firebase.Messaging;

public class MultiplayerEventsWindow : GFFWindow 
{
    /// <summary>
    /// Raised at the end of Open, and only when the window is not hidden.
    /// </summary>
    public delegate void OnOpenHandler();
    public event OnOpenHandler OnOpen;

    [SerializeField]
    public MultiplayerEventInfo defaultEventInfoTemplate;

    /// <summary>
    /// Only matters when exactly one event panel exists; then the "coming soon" object is shown or
    /// hidden according to this flag.
    /// </summary>
    [SerializeField]
    public bool enableComingSoonEvent;

    [SerializeField]
    public GameObject comingSoonEvent;

    [SerializeField]
    public GameObject syncronizingParent;

    /// <summary>
    /// Per-event-type prefab overrides, looked up by GetCustomPrefab against each event's name;
    /// events without a match use defaultEventInfoTemplate.
    /// </summary>
    [SerializeField]
    public MultiplayerEventsInfoPrefabs[] customMultiplayerEventInfoPrefabs;


    [Serializable]
    public class MultiplayerEventsInfoPrefabs
    {
        public string eventType;
        public MultiplayerEventInfo infoPrefab;
    }

    private static readonly string ALL_FIGHTERS_BUSY_ERROR_KEY = "ALL_FIGHTERS_BUSY_ERROR";

    /// <summary>
    /// Age limit, in seconds, for a cached GPS position (1200 s = 20 minutes). Below it the cached
    /// position is reused; at or above it the position is requested again and the cache is
    /// refreshed.
    /// </summary>
    private static readonly float SECONDS_TO_DISCARD_CACHED_DATE = 1200;

    /// <summary>
    /// Set when the online board request starts and cleared by ManageOnlineMultiplayerEvents, so
    /// reopening the window while a request is pending does not start a second one.
    /// </summary>
    private bool waitingForRequestResponse = false;

    /// <summary>
    /// GameObjects of every panel instantiated since the last Close, across all
    /// CreateMultiplayerEvents calls. Its count drives the "coming soon" rule, and its first entry
    /// is handed to the tutorial.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    /// <summary>
    /// Same panels as garbage, kept as components so Close can call OnClose on each before the
    /// objects are destroyed.
    /// </summary>
    private List<MultiplayerEventInfo> m_panels = new List<MultiplayerEventInfo>();

    public override void Open()
    {
        base.Open();

        CityHud.Instance.EnableSpecificResources(new ResourceTypes[1]);
        if (!hidden)
        {
            // Local events are shown immediately. The online ones are added later by the request
            // callback as extra panels.
            CreateMultiplayerEvents(MultiplayerEvent.LoadAllEvents());

            // The online fetch is allowed when no tutorial is active, or when both multiplayer
            // city tutorials are done.
            bool _identifierFB = true;
            if (Tutorial.Instance != null &&
                Tutorial.Instance.IsActive())
            {
                _identifierFB = Tutorial.Instance.isTutorialDone<MultiplayerCity1Tutorial>();
                _identifierFB = _identifierFB && Tutorial.Instance.isTutorialDone<MultiplayerCity2Tutorial>();
            }

            if (_identifierFB && !waitingForRequestResponse)
            {
                waitingForRequestResponse = true;
                // The synchronizing indicator stays visible until ManageGeoRestrictedEvents (or
                // its position callback) hides it.
                syncronizingParent.gameObject.SetActive(true);
                MultiplayerEventsController.Instance.RetrieveMultiplayerEventsBoardEntries(ManageOnlineMultiplayerEvents);
            }
            else
            {
                syncronizingParent.gameObject.SetActive(false);
            }

            if (OnOpen != null)
            {
                OnOpen();
            }
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        CityHud.Instance.RestoreResources();

        comingSoonEvent.SetActive(false);

        // OnClose runs on every panel before its GameObject is destroyed. Both lists are then
        // cleared, so the next Open starts with zero panels.
        for (int i = 0; i < m_panels.Count; i++)
        {
            m_panels[i].OnClose();
        }

        for (int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i]);
        }

        m_panels.Clear();
        garbage.Clear();

    }

    /// <summary>
    /// Linear search for the first entry whose eventType equals the given name. Returns null when
    /// nothing matches, and the caller then falls back to the default template.
    /// </summary>
    public MultiplayerEventInfo GetCustomPrefab(string _eventType)
    {
        for (int j = 0; j < customMultiplayerEventInfoPrefabs.Length; j++)
        {
            if (customMultiplayerEventInfoPrefabs[j].eventType == _eventType)
            {
                return customMultiplayerEventInfoPrefabs[j].infoPrefab;
            }
        }

        return null;
    }

    public void CreateMultiplayerEvents(MultiplayerEvent[] _multiplayerEvents)
    {
        // Does nothing while the window object is inactive, e.g. when a delayed online or GPS
        // callback arrives after the window was hidden.
        if (!gameObject.activeSelf)
            return;

        DateTime? _serverTime = TimeManager.Instance.GetServerTime();

        // The passed array itself is reordered by orderIndex, since OrderMultiplayerEvents sorts
        // in place.
        MultiplayerEvent[] _orderedMultiplayerEvents = OrderMultiplayerEvents(_multiplayerEvents);
        foreach (MultiplayerEvent _multiplayerEvent in _orderedMultiplayerEvents)
        {
            // Unavailable and expired events are skipped. Expiry is judged against the server time
            // read once above, which may be null.
            if(!_multiplayerEvent.isAvailable)
            {
                continue;
            }
            if (!_multiplayerEvent.HasExpired(_serverTime))
            {
                MultiplayerEventInfo _eventInfoPrefab = GetCustomPrefab(_multiplayerEvent.name);
                if (_eventInfoPrefab == null)
                {
                    _eventInfoPrefab = defaultEventInfoTemplate;
                }

                // The prefab is activated so the clone starts active, then deactivated again after
                // cloning so the template stays hidden in the layout.
                _eventInfoPrefab.gameObject.SetActive(true);
                MultiplayerEventInfo _multiplayerEventInfo = Instantiate(_eventInfoPrefab);
                // Custom prefabs are also parented under the default template's parent, so all
                // panels share one container.
                _multiplayerEventInfo.transform.SetParent(defaultEventInfoTemplate.transform.parent, false);
                _multiplayerEventInfo.Initialize(
                    _multiplayerEvent,
                    _serverTime,
                    InfoButtonClicked,
                    EnterCombatClicked,
                    ConfigureCombatClicked);


                m_panels.Add(_multiplayerEventInfo);

                _eventInfoPrefab.gameObject.SetActive(false);
                garbage.Add(_multiplayerEventInfo.gameObject);

            }
        }

        // Uses the total panel count since the last Close, not just this call's. For example, one
        // local panel plus zero online ones shows the placeholder as the last sibling (if
        // enabled); a second panel hides it on the next call.
        if (garbage.Count == 1)
        {
            comingSoonEvent.transform.SetAsLastSibling();
            comingSoonEvent.SetActive(enableComingSoonEvent);
        }
        else
        {
            comingSoonEvent.SetActive(false);
        }
    }

    /// <summary>
    /// Callback for the online board request. It splits events into unrestricted ones, which get
    /// panels now, and geo-restricted ones, which need a position check.
    /// </summary>
    public void ManageOnlineMultiplayerEvents(MultiplayerEvent[] _multiplayersEvents)
    {
        // Unity's overloaded null check: the window may have been destroyed before the response
        // arrived.
        if (this == null)
            return;

        waitingForRequestResponse = false;
        List<MultiplayerEvent> _noRestrictedEvents = new List<MultiplayerEvent>();
        List<MultiplayerEvent> _geoLocatedEvents = new List<MultiplayerEvent>();

        // With a null array, only the waiting flag is cleared and no panels are created.
        if (_multiplayersEvents != null)
        {
            for (int _eventIdx = 0; _eventIdx < _multiplayersEvents.Length; _eventIdx++)
            {
                if (_multiplayersEvents[_eventIdx].IsGeoRestricted())
                {
                    _geoLocatedEvents.Add(_multiplayersEvents[_eventIdx]);
                }
                else
                {
                    _noRestrictedEvents.Add(_multiplayersEvents[_eventIdx]);
                }
            }

            CreateMultiplayerEvents(_noRestrictedEvents.ToArray());

            ManageGeoRestrictedEvents(_geoLocatedEvents);
        }
    }

    /// <summary>
    /// Removes from the given list, in place, every event resolved from a fresh cached position.
    /// Only the remaining events wait for a live position request. The indicator is hidden as soon
    /// as nothing remains to check.
    /// </summary>
    public void ManageGeoRestrictedEvents(List<MultiplayerEvent> _restrictedEvents)
    {
        if (_restrictedEvents.Count == 0)
        {
            syncronizingParent.gameObject.SetActive(false);
            return;
        }

        for (int _eventIdx = 0; _eventIdx < _restrictedEvents.Count; _eventIdx++)
        {
            MultiplayerEvent _restrictedEvent = _restrictedEvents[_eventIdx];
            MultiplayerEventData _eventData = GameFSM.gameData.SearchMultiplayerEvent(_restrictedEvent.GetName());

            if (_eventData != null)
            {
                Vector2 _gpsCoordinates;
                DateTime _lastCheckTime;
                bool _exists = _eventData.GetCachedGpsCoordinates(out _gpsCoordinates, out _lastCheckTime);

                // Events with no stored data or no cached position stay in the list and fall
                // through to the live position request.
                if (_exists)
                {
                    if ((TimeManager.Instance.GetServerTime() - _lastCheckTime).TotalSeconds < SECONDS_TO_DISCARD_CACHED_DATE)
                    {
                        CreateMultiplayerEvnetInfoIfGPSPositionIsValid(_restrictedEvent, _gpsCoordinates);
                        // Removing shifts the later items down, so the index is stepped back to
                        // visit the element that moved into this slot.
                        _restrictedEvents.RemoveAt(_eventIdx);
                        _eventIdx--;
                    }
                }
            }
        }

        if (_restrictedEvents.Count == 0)
        {
            syncronizingParent.gameObject.SetActive(false);
            return;
        }

        // Called before asking GameFSM for the player position.
        GameFSM.Instance.SkipInitializationWhenReturningFromBackground(40);
        // The lambda captures the same list, after cached events were removed. Events are created
        // only if the position is reported correct; the indicator is hidden in every path except a
        // destroyed window or an inactive object.
        GameFSM.Instance.GetPlayerPosition((_isCorrectPosition, _position) =>
        {
            if (this == null)
                return;

            if (_restrictedEvents.Count == 0)
            {
                syncronizingParent.gameObject.SetActive(false);
                return;
            }

            if (!gameObject.activeSelf)
                return;

            if (_isCorrectPosition)
            {
                for (int _eventIdx = 0; _eventIdx < _restrictedEvents.Count; _eventIdx++)
                {
                    CreateMultiplayerEvnetInfoIfGPSPositionIsValid(_restrictedEvents[_eventIdx], _position);
                }
            }
            syncronizingParent.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// gpsCoordinates is a "lat,lon" string parsed with invariant culture, so "12.5,-7.25" becomes
    /// (12.5, -7.25) regardless of device locale. Inside the radius, the event's stored data is
    /// created if missing, the user position is cached when absent or stale, and a single-event
    /// panel is built.
    /// </summary>
    private void CreateMultiplayerEvnetInfoIfGPSPositionIsValid(MultiplayerEvent _multiplayerEvent, Vector2 _userPosition)
    {
        string[] _splitedCoordinates = _multiplayerEvent.gpsCoordinates.Split(',');
        string _gpsLat = _splitedCoordinates[0];
        string _gpsLon = _splitedCoordinates[1];
        int _gpsRadius = _multiplayerEvent.gpsRadius;

        Vector2 _position = new Vector2(float.Parse(_gpsLat, CultureInfo.InvariantCulture), float.Parse(_gpsLon, CultureInfo.InvariantCulture));

        bool _isCorrectPosition = GameFSM.Instance.CheckIfPositionInsideARadius(_position, _userPosition, _gpsRadius);
        if (_isCorrectPosition)
        {
            MultiplayerEventData _eventData = GameFSM.gameData.SearchMultiplayerEvent(_multiplayerEvent.GetName());
            if (_eventData == null)
            {
                _eventData = MultiplayerEventData.NewFromMultiplayerEvent(_multiplayerEvent);
                GameFSM.gameData.UpdateOrCreateMultiplayerEvent(_eventData);
            }

            Vector2 _gpsCoordinates;
            DateTime _lastCheckTime;
            bool _exists = _eventData.GetCachedGpsCoordinates(out _gpsCoordinates, out _lastCheckTime);
            // This is the complement of the freshness test in ManageGeoRestrictedEvents. A cache
            // that was reused there is still fresh here and is not rewritten.
            if (_exists)
            {
                if ((TimeManager.Instance.GetServerTime() - _lastCheckTime).TotalSeconds >= SECONDS_TO_DISCARD_CACHED_DATE)
                {
                    _eventData.CacheGpsCoordinates(_userPosition, TimeManager.Instance.GetServerTime());
                }
            }
            else
            {
                _eventData.CacheGpsCoordinates(_userPosition, TimeManager.Instance.GetServerTime());
            }

            // Goes through the normal creation path, so availability, expiry, prefab choice and
            // the "coming soon" rule all apply to this one event.
            CreateMultiplayerEvents(new MultiplayerEvent[] { _multiplayerEvent });
        }

    }

    public void InfoButtonClicked(MultiplayerEvent _event)
    {
        CityHud.Instance.multiplayerEventsDetailWindow.Open(_event);
    }

    /// <summary>
    /// The click is always tracked. Only when _paid is true is a fighter check made: with zero
    /// available fighters an error is shown, otherwise combat starts and the window closes without
    /// animation.
    /// </summary>
    public void EnterCombatClicked(MultiplayerEvent _event, bool _paid, MatchDifficulties _difficulty)
    {
        EventTracker.Instance.UIInteraction("Button", "FindCombat", "Multiplayer");
        if (_paid)
        {
            bool _noFightersAvailable = FighterManager.Instance.GetNumberOfAvailableFighters() == 0;
            if (_noFightersAvailable)
            {
                string _errorMsg = RebornLocalization.Get(ALL_FIGHTERS_BUSY_ERROR_KEY);
                ErrorMessageManager.Instance.ShowError(_errorMsg);
            }
            else
            {
                GameFSM.Instance.GoToMultiplayerCombat(_event,_difficulty);
                Close(false);
            }
        }
    }

    /// <summary>
    /// Closing without animation also destroys all panels before the config screen is entered.
    /// </summary>
    public void ConfigureCombatClicked(MultiplayerEvent _event)
    {
        EventTracker.Instance.UIInteraction("Button", "ConfigureButton", "MultiplayerEvent");
        GameFSM.Instance.GoToMultiplayerEventConfig(_event);
        Close(false);
    }

    /// <summary>
    /// Returns the first panel instantiated since the last Close, which is the lowest-orderIndex
    /// event of the first batch created, or null if there is none.
    /// </summary>
    public GameObject GetFirstEventObjectforTutorial()
    {
        if (garbage.Count > 0)
        {
            return garbage[0];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Exchange sort on orderIndex that writes into the input array and returns that same array.
    /// Because of the &lt;= test, ties are swapped too. Example [3,1,2]: i=0 swaps 3 and 1 giving
    /// [1,3,2]; i=1 swaps 3 and 2 giving [1,2,3].
    /// </summary>
    private MultiplayerEvent[] OrderMultiplayerEvents(MultiplayerEvent[] _multiplayerEvents)
    {
        MultiplayerEvent[] _orderedMultiplayerEvents = _multiplayerEvents;
        for (int i = 0; i < _orderedMultiplayerEvents.Length; i++)
        {
            for (int j = i + 1; j < _orderedMultiplayerEvents.Length; j++)
            {
                MultiplayerEvent _currentEvent = _orderedMultiplayerEvents[i];
                MultiplayerEvent _nextEvent = _orderedMultiplayerEvents[j];

                int _currentOrder = _currentEvent.orderIndex;
                int _nextOrder = _nextEvent.orderIndex;

                if (_nextOrder <= _currentOrder)
                {
                    MultiplayerEvent _temp = _currentEvent;
                    _orderedMultiplayerEvents[i] = _orderedMultiplayerEvents[j];
                    _orderedMultiplayerEvents[j] = _temp;
                }
            }
        }

        return _orderedMultiplayerEvents;
    }
}

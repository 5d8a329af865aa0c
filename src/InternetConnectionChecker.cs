/*
 * Polls a fixed URL to track whether the internet is reachable, and raises static events only when
 * that state flips. Awake starts the first check, and Update counts a timer down between checks
 * and starts another when it drops below zero. Each check runs as a coroutine whose callback
 * updates the status, marks the checker initialized and clears the in-progress flag. Only one
 * request is outstanding at a time.
 */
using UnityEngine;
using System.Collections;


    public class InternetConnectionChecker : MonoBehaviour
    {

        public delegate void InternetConnectionFound();
        public static event InternetConnectionFound OnInternetConnectionFound;
        public delegate void InternetConnectionLost();
        public static event InternetConnectionLost OnInternetConnectionLost;
        public delegate void InternetConnectionStateChanged(bool _thereIsInternet);

        /// <summary>
        /// The timer resets to this value when a check starts but counts down only while no check
        /// is running, so the gap is about ten seconds after each reply arrives.
        /// </summary>
        static readonly float CHECK_TIME = 10f;
        static readonly string TEST_URL = "http://cdn.example/connectivity/smallTxt.txt";

        enum CONNECTION_STATUS
        {
            UNDETERMINED, CONNECTED, DISCONNECTED
        }

        [SerializeField]
        bool m_forceNoConnection = false;

        bool m_doingCheck;
        public bool DoingCheck
        {
            get { return m_doingCheck; }
            private set { m_doingCheck = value; }
        }

        bool initialized = false;
        CONNECTION_STATUS currentConnectionStatus = CONNECTION_STATUS.UNDETERMINED;
        float timer;
        float timeOutCounter;


        void Awake()
        {
            // The force-no-connection flag is honored only in debug or developer-menu builds.
            if (!Debug.isDebugBuild && !DeveloperMenu.DeveloperMenuEnabled)
            {
                m_forceNoConnection = false;
            }
            PerformInternetCheck();
        }

        void OnDestroy()
        {
            // The events are static, so clearing them drops every subscriber, including those of
            // other objects.
            OnInternetConnectionLost = null;
            OnInternetConnectionFound = null;
        }

        void Update()
        {
            if (!m_doingCheck)
            {
                timer -= Time.deltaTime;

                if (timer < 0)
                {
                    PerformInternetCheck();
                }
            }
        }

        IEnumerator checkInternetConnection(System.Action<bool> action)
        {
            WWW request = new WWW(TEST_URL);
            yield return request;

            // Any non-null error counts as offline, whatever its cause.
            if (request.error != null)
            {
                action(false);
            }
            else {
                action(true);
            }

        }

        public bool InternetAvailable
        {
            get
            {
                return currentConnectionStatus == CONNECTION_STATUS.CONNECTED;
            }
        }

        public bool Initialized
        {
            get
            {
                return initialized;
            }
        }

        public void ForceCheck()
        {
            PerformInternetCheck();
        }

        /// <summary>
        /// Returns false without starting anything when forced offline or when a check is already
        /// running. While forced offline the status stays UNDETERMINED and Initialized stays false.
        /// </summary>
        bool PerformInternetCheck()
        {
            if (m_forceNoConnection)
            {
                return false;
            }

            if (m_doingCheck)
            {
                return false;
            }
            m_doingCheck = true;
            timer = CHECK_TIME;

            StartCoroutine(checkInternetConnection((bool isConnected) =>
            {
                initialized = true;

                // Events fire only on transitions, so the first result after UNDETERMINED always
                // fires one of them.
                if (!isConnected && (currentConnectionStatus != CONNECTION_STATUS.DISCONNECTED))
                {
                    currentConnectionStatus = CONNECTION_STATUS.DISCONNECTED;
                    if (OnInternetConnectionLost != null)
                    {
                        OnInternetConnectionLost();
                    }
                }
                else if (isConnected && (currentConnectionStatus != CONNECTION_STATUS.CONNECTED))
                {
                    currentConnectionStatus = CONNECTION_STATUS.CONNECTED;
                    if (OnInternetConnectionFound != null)
                    {
                        OnInternetConnectionFound();
                    }
                }

                m_doingCheck = false;
            }));

            return true;
        }

        /// <summary>
        /// Stopping the coroutines means the pending callback never runs. A timer of 0 makes the
        /// next Update start a fresh check.
        /// </summary>
        public void Reset()
        {
            StopAllCoroutines();
            m_doingCheck = false;
            currentConnectionStatus = CONNECTION_STATUS.UNDETERMINED;
            timer = 0;
        }
    }

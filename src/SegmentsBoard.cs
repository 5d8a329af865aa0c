/*
 * Works out which segment the player belongs to for five decision points by asking DeltaDNA
 * engagement, and keeps the answers on a scene singleton. Awake registers the instance and, in
 * release builds without a scene named DeveloperScene, wipes any inspector overrides. Init then
 * requests every segment still NONE, unless debug mode is on. Each request is tracked by decision
 * point name, so a second request for the same point is ignored until the response arrives and the
 * entry is removed. Answers arrive asynchronously through callbacks that set the matching
 * property, so readers see NONE until then.
 */
using UnityEngine;
using Reborn.TaskManaging;
using System.Collections.Generic;
using VALVAVEL.Utils;
using System;
using UnityEngine.SceneManagement;



public class SegmentsBoard : MonoBehaviour {

    //Decision names
    const string FTUE_DECISION_POINT = "FTUE";
    const string TASK_TIMES_DECISION_POINT = "TaskTimes";
    public const string ORDER_SYSTEM_DECISION_POINT = "OrderSystem";
    public const string NEW_SHOP_SYSTEM_DECISION_POINT = "NewShop";
    public const string CUSTOMIZATION_DECISION_POINT = "CustomizationAB";

    //Segment names
    const string FTUE_SEGMENT = "segmentUserFTUE";
    const string TASK_TIMES_SEGMENT = "segmentTaskTimes";
    const string USER_GROUP_SEGMENT = "userGroup";


    /// <summary>
    /// Set by the most recent Awake; Instance returns null until some SegmentsBoard has woken.
    /// </summary>
    static SegmentsBoard m_instance;

    /// <summary>
    /// When true, Init skips all engagement requests and the inspector segment values below are
    /// used as they are; Awake clears it outside debug builds and developer-scene runs.
    /// </summary>
    [SerializeField] bool m_debugMode;
    [SerializeField] SegmentTypes m_cityFTUE = SegmentTypes.NONE;
    [SerializeField] SegmentTypes m_taskTimes = SegmentTypes.NONE;
    [SerializeField] SegmentTypes m_orderSystem = SegmentTypes.NONE;
    [SerializeField] SegmentTypes m_newShop = SegmentTypes.NONE;
    [SerializeField] SegmentTypes m_customizationPrice = SegmentTypes.NONE;

    /// <summary>
    /// Exposed read-only through SecondsToSkipSegmentB; 600 seconds unless set in the inspector.
    /// </summary>
    [SerializeField] int m_secondsToSkipSegmentB = 600;

    /// <summary>
    /// In-flight requests; an entry is added before the engagement call and removed by name when
    /// its response comes back.
    /// </summary>
    List<DecissionRequestDetail> activeDecissionPointsRequest = new List<DecissionRequestDetail>();

    struct DecissionRequestDetail
    {
        public string m_decisionPoint;
        public float m_timeRequesting;
        public DecissionRequestDetail(string decisionPoint)
        {
            m_decisionPoint = decisionPoint;
            m_timeRequesting = 0;
        }
        /// <summary>
        /// A default struct, as List.Find returns when nothing matches, has a null name and so
        /// reports false here.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(m_decisionPoint);
        }
    }
   

    public static SegmentsBoard Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Cityfirstview, planet segment type.
    /// </summary>
    public SegmentTypes CityFTUE
    {
        get
        {
            return m_cityFTUE;
        }
        private set
        {
            m_cityFTUE = value;
        }
    }

    public SegmentTypes OrderSystem
    {
        get
        {
            return m_orderSystem;
        }
        private set
        {
            m_orderSystem = value;
        }
    }

    public SegmentTypes NewShop
    {
        get
        {
            return m_newShop;
        }
        private set
        {
            m_newShop = value;
        }
    }

    public SegmentTypes TaskTimes
    {
        get
        {
            return m_taskTimes;
        }
        set
        {
            m_taskTimes = value;
        }
    }

    public SegmentTypes CustomizationPrice
    {
        get
        {
            return m_customizationPrice;
        }
        set
        {
            m_customizationPrice = value;
        }
    }

    public int SecondsToSkipSegmentB
    {
        get
        {
            return m_secondsToSkipSegmentB;
        }
    }

    void Awake()
    {
        m_instance = this;

        // Outside debug builds, and only when no scene named DeveloperScene is loaded, all
        // overrides are reset so Init asks the server for every segment.
        if (!Debug.isDebugBuild)
        {
            if (!SceneManager.GetSceneByName("DeveloperScene").IsValid()){
                m_debugMode = false;
                m_cityFTUE = SegmentTypes.NONE;
                m_taskTimes = SegmentTypes.NONE;
                m_orderSystem = SegmentTypes.NONE;
                m_newShop = SegmentTypes.NONE;
                m_customizationPrice = SegmentTypes.NONE;
            }
        }
    }

    public void Init() {

        if (!m_debugMode) {
            DecisionPointRequests();
        } 
    }

    /// <summary>
    /// Matches by exact name; searching for null or an empty name gives false, because even a match
    /// would be invalid.
    /// </summary>
    public bool IsDecisionPointRequestActive(string decisionPointName)
    {
        return activeDecissionPointsRequest.Find(requestDetail => requestDetail.m_decisionPoint == decisionPointName).IsValid();
    }

    void RequestEngagement(string decisionPoint, string parameterName, Action<SegmentTypes> callback)
    {
        // Duplicate guard: while a request for this point is pending, later calls do nothing and
        // their callbacks are never invoked.
        if(IsDecisionPointRequestActive(decisionPoint))
            return;

        DeltaDNA.Engagement engagement = new DeltaDNA.Engagement(decisionPoint);

        DecissionRequestDetail requestDetail = new DecissionRequestDetail(decisionPoint);
        // Added before the request is sent; if it were added after, a response delivered during
        // the call would leave a stale entry that blocks this point for good.
        activeDecissionPointsRequest.Add(requestDetail);

        DeltaDNA.DDNA.Instance.RequestEngagement(engagement, (Dictionary<string, object> response) => {

            object parameters;

            // Fallback for a null response, a missing "parameters" entry or a missing parameter
            // name; it is converted to a segment type below.
            string segmentName = "NONE";

            if(response != null)
            {
                if (response.TryGetValue("parameters", out parameters))
                {
                    Dictionary<string, object> paramsDictionary = (Dictionary<string, object>)parameters;
                    if (paramsDictionary.ContainsKey(parameterName))
                    {
                        segmentName = paramsDictionary[parameterName].ToString();
                    }
                }
            }

            // Removed before the callback runs, so the callback may request the same point again.
            RemoveDecisionPointRequest(decisionPoint);

            // NONE is passed as the default value for the conversion.
            SegmentTypes segmentType = segmentName.ToEnum<SegmentTypes>(SegmentTypes.NONE);

            if (callback != null)
            {
                callback(segmentType);
            }
        });
    }

    /// <summary>
    /// Only segments still NONE are requested, so a segment preset in the inspector is kept; this
    /// is possible only in debug builds or with DeveloperScene loaded.
    /// </summary>
    void DecisionPointRequests()
    {
        if (TaskTimes == SegmentTypes.NONE) {

            RequestEngagement(TASK_TIMES_DECISION_POINT, TASK_TIMES_SEGMENT, (SegmentTypes segmentTypes) => {
                TaskTimes = segmentTypes;
            });
        }

        if (CityFTUE == SegmentTypes.NONE) {

            RequestEngagement(FTUE_DECISION_POINT, FTUE_SEGMENT, (SegmentTypes segmentType) => {
                CityFTUE = segmentType;
            });
        }

        // The last three points all read the same userGroup parameter, each from its own decision
        // point response.
        if (OrderSystem == SegmentTypes.NONE) {

            RequestEngagement(ORDER_SYSTEM_DECISION_POINT, USER_GROUP_SEGMENT, (SegmentTypes segmentType) => {
                OrderSystem = segmentType;
            });
        }

        if (NewShop == SegmentTypes.NONE) {

            RequestEngagement(NEW_SHOP_SYSTEM_DECISION_POINT, USER_GROUP_SEGMENT, (SegmentTypes segmentType) => {
                NewShop = segmentType;
            });
        }

        if (CustomizationPrice == SegmentTypes.NONE) {

            RequestEngagement(CUSTOMIZATION_DECISION_POINT, USER_GROUP_SEGMENT, (SegmentTypes segmentType) => {
                CustomizationPrice = segmentType;
            });
        }
    }

    void RemoveDecisionPointRequest(string decisionPoint)
    {
        activeDecissionPointsRequest.RemoveAll(request => request.m_decisionPoint == decisionPoint);
    }

    /// <summary>
    /// Determines which TaskProperty shoud be used to calculate the hired worker edition fee based on the CityFTUE (A or B) segment
    /// </summary>
    public static TaskProperties<T> GetActionBuildingTaskProperty<T>(SegmentTypes segmentType, TaskProperties<T> defaultTask, TaskProperties<T> testBTask) where T : struct, IConvertible
    {
        // Example: segment B with a non-null testBTask returns testBTask; B with a null one
        // returns defaultTask in play mode; any other segment returns defaultTask.
        switch (segmentType)
        {
            case SegmentTypes.B:

                if (testBTask == null)
                {
                    // Outside play mode, a null B task is handed by ref to
                    // AutoGenerateTaskPropertyTest, and whatever it leaves in testBTask is
                    // returned.
                    if (!Application.isPlaying)
                    {
                        AutoGenerateTaskPropertyTest(segmentType, ref testBTask, defaultTask);
                    }
                    else
                    {
                        return defaultTask;
                    }
                }

                return testBTask;
            default:

                return defaultTask;
        }
    }

    public static void AutoGenerateTaskPropertyTest<T>(SegmentTypes segmentType, ref TaskProperties<T> TaskPropertyTestB, TaskProperties<T> defaultTask) where T : struct, IConvertible
    {
    }
}

/*
 * Keeps one persistent object that checks Firebase dependencies at start and, only if they are
 * available, initialises the serialised messaging helper.
 */
using Firebase.Messaging;
using UnityEngine;

public class FireBaseGeneralManager : MonoBehaviour
{
    #region Variables
    private static FireBaseGeneralManager instance;
    [SerializeField] private FireBaseMessage fireBaseMessage;
    private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    #endregion

    #region Content

    public static FireBaseGeneralManager Instance
    {
        get { return instance; }
    }
    public FireBaseMessage GetFireBaseMessage
    {
        get
        {
            return fireBaseMessage;
        }

    }

    #region MonoBehaviours
    private void Awake()
    {
        // The last instance to wake replaces the static reference.
        instance = this;

        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        // Init runs in the continuation after the dependency check completes, and not at all when
        // the status is anything but Available.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                fireBaseMessage.Init();


            }
        });
    }
    #endregion


    #endregion

}

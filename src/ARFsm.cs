/*
 * Drives an AR session through init, plane creation, running and exit states. The idle state acts
 * as a dispatcher: each time it is entered it advances a progress counter and jumps to the next
 * state, so the init and plane states move forward just by calling Continue to return to idle.
 * StartAr subscribes to session stop and enters idle. StopAr is called from the back button or
 * when the controller reports the session stopped; it resets the counter and enters the exit
 * state. Scene-specific work is delegated to customSceneOperations at session start, in the
 * running state and at session stop.
 */
using ElmeNex;
using System.Collections;
using UnityEngine;
using UnityEngine.XR.iOS;

public class ArFsm : MonoBehaviour
{

    #region Constants


    #endregion

    #region Fields

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the last instance to wake replaces any earlier one.
    /// </summary>
    public static ArFsm Instance { get; private set; }

    public ArFsmIdleState idleState;

    public ArFsmInitState initState;

    public ArFsmCreatingPlaneState creatingPlanesState;

    public ArFsmRunningState runningState;

    public ArExitState exitState;

    public ArUi arUI;

    public ARCustomSceneOperations customSceneOperations;

    public ARController arController;

    FSM fsm;

    GameObject arContent;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        Instance = this;

        // States are registered before the UI and scene operations are initialised.
        fsm = FSM.CreateFSM(this);
        fsm.AddFSMState(
            idleState,
            initState,
            creatingPlanesState,
            runningState,
            exitState);

        arUI.Initialize(this);
        customSceneOperations.Initialize(this);
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    #endregion

    public void StartAr(GameObject _arContent = null)
    {
        // Removed again in StopAr, so a session that stops on its own still runs the exit path.
        ARController.OnSessionStops += ARController_OnSessionStops;

        GameFSM.Instance.SkipInitializationWhenReturningFromBackground(30f);
        // Entering idle with progress NONE moves straight on to initState.
        fsm.ChangeState(idleState);
        arUI.ToggleUI(true);

        if (_arContent != null)
        {
            arContent = _arContent;
            // Parented without keeping its world position, then zeroed, so the content sits
            // exactly at the anchor.
            arContent.transform.SetParent(arController.contentAnchor, false);
            arContent.transform.localPosition = Vector3.zero;
            arContent.transform.localRotation = Quaternion.identity;
        }

        
    }

    private void ARController_OnSessionStops()
    {
        StopAr();
    }

    public void StopAr()
    {
        ARController.OnSessionStops -= ARController_OnSessionStops;

        if (arContent != null)
        {
            Destroy(arContent);
            arContent = null;
        }

        // Resetting before entering the exit state means the next StartAr begins from INIT again.
        idleState.Reset();
        fsm.ChangeState(exitState);
        arUI.ToggleUI(false);
    }

    /// <summary>
    /// Returns to idle, which advances to the next stage.
    /// </summary>
    void Continue()
    {
        fsm.ChangeState(idleState);
    }

    void CheckForARErrors()
    {
        // Any tracking state other than normal calls ShowError, which fills the label only for two
        // reasons and leaves it as it was for others.
        if (arController.TrackingState != ARTrackingState.ARTrackingStateNormal)
        {
            arUI.ShowError(arController.TrackingStateReason);
        }
        else
        {
            arUI.HideError();
        }
    }

    [System.Serializable]
    public class ArFsmIdleState : FSM.FSMState
    {
        public enum ArExperienceProgress : int
        {
            NONE = 0,
            INIT = 1,
            CREATING_PLANES = 2,
            RUNNING = 3,
            EXIT = 4
        }


        // Called once by the Init() function on creation
        public override void Init()
        {
            base.Init();
            myOwner = (ArFsm)owner;

            Reset();
        }

        // State entry code
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);


            if (currentProgress == ArExperienceProgress.EXIT)
            {
                currentProgress = ArExperienceProgress.NONE;
                return;
            }

            // Worked through: NONE→INIT enters initState, INIT→CREATING_PLANES enters
            // creatingPlanesState, and CREATING_PLANES→RUNNING enters runningState. Incrementing
            // from RUNNING gives EXIT, which matches no case and stays idle; the next entry then
            // resets to NONE without moving on.
            currentProgress++;
            switch (currentProgress)
            {
                case ArExperienceProgress.INIT:
                    ChangeState(myOwner.initState);
                    break;

                case ArExperienceProgress.CREATING_PLANES:
                    ChangeState(myOwner.creatingPlanesState);
                    break;

                case ArExperienceProgress.RUNNING:
                    ChangeState(myOwner.runningState);
                    break;
            }
        }

        ArExperienceProgress currentProgress;

        public void Reset()
        {
            currentProgress = ArExperienceProgress.NONE;
        }

        ArFsm myOwner;
    }

    [System.Serializable]
    public class ArFsmInitState : FSM.FSMState
    {
        // Called once by the Init() function on creation
        public override void Init()
        {
            base.Init();
            myOwner = (ArFsm)owner;
        }

        // State entry code
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Starts the session with this state's serialised options, then lets the scene do its
            // own setup.
            myOwner.arController.StartARSession(moveCameraInsteadOfAnchor, arWorldScale);

            myOwner.customSceneOperations.CustomArSessionStart();

            myOwner.arUI.InitState();
            myOwner.arController.ToggleTouch(false);
            // The tracking camera is cleared with a colour only during this state; Exit turns that
            // off again.
            myOwner.arController.trackingDataCamera.GetComponent<ClearCameraWithColor>().Toggle(true);
        }

        // Called once per frame when the state is active.
        public override void Update()
        {
            base.Update();

            // Moves on once tracking is available and no longer initialising, even if it is still
            // limited for another reason.
            if (myOwner.arController.TrackingState != ARTrackingState.ARTrackingStateNotAvailable &&
                myOwner.arController.TrackingStateReason != ARTrackingStateReason.ARTrackingStateReasonInitializing)
            {
                myOwner.Continue();
            }
        }

        // State exit code
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            myOwner.arController.trackingDataCamera.GetComponent<ClearCameraWithColor>().Toggle(false);
        }

        /// <summary>
        /// Both values are passed to StartARSession on entry.
        /// </summary>
        public float arWorldScale = 1;
        public bool moveCameraInsteadOfAnchor = false;

        private ArFsm myOwner;
    }

    [System.Serializable]
    public class ArFsmCreatingPlaneState : FSM.FSMState
    {
        // Called once by the Init() function on creation
        public override void Init()
        {
            base.Init();
            myOwner = (ArFsm)owner;
        }

        // State entry code
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.arUI.CreatingPlanesState();
            myOwner.arController.ToggleTouch(false);
        }

        // Called once per frame when the state is active.
        public override void Update()
        {
            base.Update();

            // The first detected plane ends this state; errors are rechecked every frame while
            // waiting.
            var planesCount = myOwner.arController.GetGeneratedPlanesCount();
            if (planesCount > 0)
            {
                myOwner.Continue();
            }

            myOwner.CheckForARErrors();
        }

        // State exit code
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        private ArFsm myOwner;
    }

    [System.Serializable]
    public class ArFsmRunningState : FSM.FSMState
    {
        // Called once by the Init() function on creation
        public override void Init()
        {
            base.Init();
            myOwner = (ArFsm)owner;
        }

        // State entry code
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.arUI.RunningState();
            // Touch is enabled here, but scene hooks may switch it off again on any frame.
            myOwner.arController.ToggleTouch(true);

            myOwner.customSceneOperations.CustomArRunningStateEnter();
        }

        public override void Update()
        {
            base.Update();
            myOwner.customSceneOperations.CustomArRunningUpdate();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            // Runs whenever the running state ends, including through StopAr.
            myOwner.customSceneOperations.CustomArRunningStateExit();
        }

        protected ArFsm myOwner;
    }

    [System.Serializable]
    public class ArExitState : FSM.FSMState
    {
        // Called once by the Init() function on creation
        public override void Init()
        {
            base.Init();
            myOwner = (ArFsm)owner;
        }

        // State entry code
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            // The AR session is stopped before the scene restores its own cameras and objects.
            myOwner.arController.StopARSession();
            myOwner.customSceneOperations.CustomArSessionStopped();
        }

        // State exit code
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        ArFsm myOwner;
    }
}

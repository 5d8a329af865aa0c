/*
 * Adapts the AR state machine's hooks to a combat scene. On session start it swaps the combat
 * camera for the AR content camera, flips scene objects, raises shadow settings and subscribes to
 * combat events. On session stop it undoes each of those steps. While the running state is active,
 * it turns AR touch input on or off around pinch and rotate gestures and maps pinch progress to a
 * world scale, until StartCombat locks input. A tutorial coroutine may run first: it waits for a
 * successful placement touch and then a pinch, and then returns the UI to its running layout.
 */
using ElmeNex;
using System.Collections;
using UnityEngine;

public class ARCombatCustomSceneOperations : ARCustomSceneOperations
{
    #region Constants
    /// <summary>
    /// Bounds for the AR world scale passed to ModifyScaleFactor; UpdateScaleFactor interpolates
    /// between them.
    /// </summary>
    public const int MIN_WORLD_SCALE = 10;
    public const int MAX_WORLD_SCALE = 80;

    /// <summary>
    /// The tutorial runs on entering the running state only while the saved counter
    /// combatArTutorialDone is below this value.
    /// </summary>
    public const int TIMES_TO_SHOW_TUTORIAL = 3;

    #endregion

    #region Fields

    public Camera combatCamera;
    public GameObject[] objectsToDisableWhenAr;
    public GameObject[] objectsToEnableWhenAr;
    public CameraScaleAndRotateModel scaleAndRotateHelper;

    CombatArUi combatArUi;
    NewCombatHud combatHud;
    ScreenResolutionChanger screenResolutionChanger;

    /// <summary>
    /// Captured in Initialize so CustomArSessionStopped can put the quality settings back after the
    /// AR session overrides them.
    /// </summary>
    float originalShadowDistance;
    float originalShadowClipDistance;

    /// <summary>
    /// Polled by StartTutorial and reset to false on each session start.
    /// </summary>
    bool positionTutorialCompleted = false;
    bool scaleTutorialCompleted = false;

    /// <summary>
    /// Once true, CustomArRunningUpdate stops changing touch and scale, leaving the locked input
    /// from StartCombat in place; it is cleared again only in CustomArSessionStart.
    /// </summary>
    bool combatStarted = false;

    #endregion

    #region MonoBehaviour

    #endregion

    public override void Initialize(ArFsm _arFsm)
    {
        base.Initialize(_arFsm);
        // Null if arUI is not a CombatArUi, since an 'as' cast does not throw.
        combatArUi = _arFsm.arUI as CombatArUi;
        combatHud = FindObjectOfType<NewCombatHud>();
        screenResolutionChanger = combatCamera.GetComponentInChildren<ScreenResolutionChanger>();

        // Read here, before any session start, so the saved values are the ones in force before
        // AR.
        originalShadowDistance = QualitySettings.shadowDistance;
        originalShadowClipDistance = QualitySettings.shadowNearPlaneOffset;
    }

    public override void CustomArSessionStart()
    {
        combatCamera.gameObject.SetActive(false);
        ArFsm.arController.ToggleContentCamera(false);

        combatHud.ToggleARMode(true);
        ToggleARObjects(true);

        scaleAndRotateHelper.ToggleRotation(false);

        // Overridden only for the AR session; CustomArSessionStopped restores the captured values.
        QualitySettings.shadowDistance = 9999;
        QualitySettings.shadowNearPlaneOffset = 0.1f;

        // With the combat camera disabled, the content camera takes the MainCamera tag so
        // tag-based lookups such as Camera.main resolve to it; the stop path sets it back to
        // Untagged.
        ArFsm.arController.contentCamera.tag = "MainCamera";
        FighterFloatingWidget.SetNew3DCamera(ArFsm.arController.contentCamera);
        // Both handlers are removed in CustomArSessionStopped, so each start must be paired with a
        // stop to keep a single subscription.
        CombatManager.Instance.OnShowingResults += CombatManager_Instance_OnShowingResults;
        CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
        combatHud.ToggleNames(false, true, true);
        // Reset per session so the tutorial steps can run again on a later session.
        positionTutorialCompleted = false;
        scaleTutorialCompleted = false;
        combatStarted = false;
    }

    public override void CustomArSessionStopped()
    {
        combatCamera.gameObject.SetActive(true);
        screenResolutionChanger.Initialize(combatCamera, QualitySettingsConfigurator.Instance.resolutionMultiplier);

        combatHud.ToggleARMode(false);
        ToggleARObjects(false);

        QualitySettings.shadowDistance = originalShadowDistance;
        QualitySettings.shadowNearPlaneOffset = originalShadowClipDistance;

        ArFsm.arController.contentCamera.tag = "Untagged";
        FighterFloatingWidget.SetNew3DCamera(combatCamera);
        CombatManager.Instance.OnShowingResults -= CombatManager_Instance_OnShowingResults;
        CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
        scaleAndRotateHelper.Reset();
    }

    public override void CustomArRunningStateEnter()
    {
        ArFsm.arController.ToggleContentCamera(true);
        combatHud.ToggleNames(true, true, true);
        UpdateScaleFactor();

        // With a saved count of 2 the tutorial still runs; at 3 it is skipped.
        if (GameFSM.gameData.combatArTutorialDone < TIMES_TO_SHOW_TUTORIAL)
            StartCoroutine(StartTutorial());
    }


    public override void CustomArRunningUpdate()
    {
        if (combatStarted)
            return;

        // AR touch stays off while a rotate or pinch is in progress and comes back on the first
        // frame with neither.
        if (scaleAndRotateHelper.IsRotating || scaleAndRotateHelper.IsPinching)
            ArFsm.arController.ToggleTouch(false);
        else
            ArFsm.arController.ToggleTouch(true);

        if (scaleAndRotateHelper.IsPinching)
        {
            UpdateScaleFactor();
        }

    }

    public override void CustomArRunningStateExit()
    {
        combatArUi.RunningStateExit();
    }

    private void UpdateScaleFactor()
    {
        // ScaleFactor is inverted before interpolation, and Mathf.Lerp clamps t to 0..1. For
        // example, ScaleFactor 0.25 gives t 0.75 and a scale of 10 + 0.75 × 70 = 62.5, while
        // ScaleFactor 1 gives the minimum 10.
        var scale = Mathf.Lerp(MIN_WORLD_SCALE, MAX_WORLD_SCALE, 1 - scaleAndRotateHelper.ScaleFactor);
        ArFsm.arController.ModifyScaleFactor(scale);
    }

    private void CombatManager_Instance_OnShowingResults(MatchResult _matchResult, float _animationTime)
    {
        // Waits out the results animation time before stopping the AR session.
        StartCoroutine(DelayedStopARSession(_animationTime));
    }

    IEnumerator DelayedStopARSession(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        ArFsm.arController.StopARSession();
    }

    private void CombatManager_OnCombatStarted(CombatManager _combatManager)
    {
        // Once the fight begins, plane detection ends and the planes and the HUD combat, auto and
        // speed controls are hidden.
        ArFsm.arController.StopDetectingPlanesAndPoints();
        ArFsm.arController.ToggleShowPlanes(false);
        combatHud.ToggleCombatPanel(false, false);
        combatHud.ToggleAutoButton(false);
        combatHud.ToggleSpeedButton(false);
    }

    IEnumerator StartTutorial()
    {
        combatArUi.ShowPositionTutorial();
        // The handler unsubscribes itself on the first successful hit, which sets
        // positionTutorialCompleted and ends this loop.
        ARController.OnTouchHit += TutorialOnTouchHit;

        while (!positionTutorialCompleted)
            yield return new WaitForEndOfFrame();

        combatArUi.arPositionTutorialParent.gameObject.SetActive(false);

        // Short pause between hiding the position hint and showing the scale hint.
        yield return new WaitForSeconds(0.3f);

        combatArUi.ShowScaleTutorial();

        while (!scaleTutorialCompleted)
        {
            yield return new WaitForEndOfFrame();

            // The pinch must move ScaleFactor more than 0.05 from its starting value: 0.50 to 0.56
            // counts, but 0.50 to 0.53 does not.
            if (scaleAndRotateHelper.IsPinching && Mathf.Abs(scaleAndRotateHelper.scaleFactorOnInit - scaleAndRotateHelper.ScaleFactor) > 0.05f)
            {
                scaleTutorialCompleted = true;
            }
        }

        // Returns the AR UI to its running layout once both steps are done.
        combatArUi.RunningState();
    }

    private void TutorialOnTouchHit(bool _success, Transform arg2)
    {
        // Failed hits leave the handler subscribed so the player can try again.
        if (_success)
        {
            ARController.OnTouchHit -= TutorialOnTouchHit;
            positionTutorialCompleted = true;
        }
    }

    private void ToggleARObjects(bool _toggle)
    {
        // The two arrays are always set to opposite states: entering AR hides the first and shows
        // the second, and leaving reverses that.
        for (int i = 0; i < objectsToDisableWhenAr.Length; i++)
            objectsToDisableWhenAr[i].SetActive(!_toggle);

        for (int i = 0; i < objectsToEnableWhenAr.Length; i++)
            objectsToEnableWhenAr[i].SetActive(_toggle);
    }

    public void StartCombat()
    {
        // Disables AR touch, scaling and rotation, and the flag stops CustomArRunningUpdate from
        // turning touch back on.
        combatStarted = true;

        ArFsm.arController.ToggleTouch(false);
        scaleAndRotateHelper.ToggleScale(false);
        scaleAndRotateHelper.ToggleRotation(false);
    }

    
}

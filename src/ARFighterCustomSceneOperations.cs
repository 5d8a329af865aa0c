/*
 * Shows a single fighter model in AR from the city scene. Session start hides the city, loads the
 * fighter asynchronously and parents it under the AR content anchor. Session stop destroys the
 * model, brings the city back and reopens the fighter window. During the running state, pinches
 * set the scale and rotate gestures spin the anchor. A three-step tutorial (scale, rotate, then a
 * valid placement touch) is shown until it has been completed a set number of times. A share
 * coroutine pauses gesture handling and hides UI and planes while a screenshot is shared.
 */
using ElmeNex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ARFighterCustomSceneOperations : ARCustomSceneOperations
{
    #region Constants

    /// <summary>
    /// Range for the scale computed in UpdateScale from the pinch helper's ScaleFactor.
    /// </summary>
    public const float MIN_SCALE = 0.5f;
    public const float MAX_SCALE = 8f;
    public const float INITIAL_SCALE_PROGRESS = 0.25f;

    /// <summary>
    /// The tutorial runs while fighterArTutorialDone is below this; each full completion adds one.
    /// </summary>
    public const int TIMES_TO_SHOW_TUTORIAL = 3;

    #endregion

    #region Fields

    public string[] posesNames;
    public FighterData fighterData;
    
    public Camera mainCamera;
    Camera screenResolutionCamera;
    public CameraScaleAndRotateModel scaleAndRotateHelper;

    GameObject fighterModel;

    ScreenResolutionChanger screenResolution;

    FighterArUi fighterArUi;

    /// <summary>
    /// Multiplies the helper's RotationSpeed when spinning the anchor.
    /// </summary>
    public float rotationSpeed = 2f;

    #endregion

    #region MonoBehaviour
    #endregion

    public override void Initialize(ArFsm _arFsm)
    {
        base.Initialize(_arFsm);
        fighterArUi = _arFsm.arUI as FighterArUi; 
    }

    public override void CustomArSessionStart()
    {
        string fighterAsyncId = fighterData.id + "_DETAIL";
        DeactivateCity();
        ArFsm.arController.ToggleContentCamera(false);
        // Ensures CustomArRunningUpdate is not paused at the start of a session.
        takingPhoto = false;

        // The callback runs once the model has loaded; until then fighterModel stays null, which
        // CustomArSessionStopped checks.
        FighterManager.Instance.InstantiateAsyncFighter(fighterAsyncId, fighterData, true, false, (go, fData) =>
        {
            fighterModel = go;
            fighterModel.name = fighterData.id;
            InstantiateFighter(fighterModel);
            fighterAsyncId = string.Empty;
            // Makes the model look at the AR content camera, since the city camera is disabled
            // during AR.
            fighterModel.GetComponent<FighterCityController>().ToogleLookAt(ArFsm.arController.contentCamera.transform);
            fighterArUi.poseIndex = 0;
        },null, new[] {FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY });
           
        
    }

    public override void CustomArSessionStopped()
    {
        ActivateCity();
        // Skipped if the fighter never finished loading, since fighterModel would be null.
        if (fighterModel != null)
            Destroy(fighterModel.gameObject);
        scaleAndRotateHelper.Reset();
        // Direct cast: it throws InvalidCastException if the entity found under this id is not a
        // CityFighter.
        CityFighter cityF = (CityFighter)CityManager.Instance.GetEntity(fighterData.id);
        CityHud.Instance.FighterWindow.OpenWithOwnedFighter(cityF);


    }

    public override void CustomArRunningStateEnter()
    {
        ArFsm.arController.ToggleContentCamera(true);
        // Applies the helper's current ScaleFactor at once, before any pinch happens.
        UpdateScale();

        // After three recorded completions the tutorial is skipped and the UI goes straight to its
        // end-of-tutorial state.
        if (GameFSM.gameData.fighterArTutorialDone < TIMES_TO_SHOW_TUTORIAL)
            StartCoroutine(StartTutorial());
        else
            TutorialEnded();
    }


    public override void CustomArRunningUpdate()
    {
        // While a share is in progress, touch and gestures are left as ShareImageCouroutine set
        // them.
        if (takingPhoto)
            return;

        if (scaleAndRotateHelper.IsRotating || scaleAndRotateHelper.IsPinching)
            ArFsm.arController.ToggleTouch(false);
        else
            ArFsm.arController.ToggleTouch(true);

        Transform anchor = ArFsm.arController.contentAnchor;

        if (scaleAndRotateHelper.IsRotating)
        {
            // Transform.Rotate takes degrees, so with RotationSpeed 1.5 and rotationSpeed 2 the
            // anchor turns 3 degrees about world up this frame; the overall rate therefore depends
            // on frame rate.
            anchor.Rotate(Vector3.up * scaleAndRotateHelper.RotationSpeed * rotationSpeed, Space.World);
        }

        if (scaleAndRotateHelper.IsPinching)
        {
            UpdateScale();
        }
    }

    private void UpdateScale()
    {
        // Inverted and clamped as in the combat scene: ScaleFactor 0.25 gives t 0.75 and 0.5 +
        // 0.75 × 7.5 = 6.125, and ScaleFactor 0 gives the maximum 8.
        var scale = Mathf.Lerp(MIN_SCALE, MAX_SCALE, 1 - scaleAndRotateHelper.ScaleFactor);
        ArFsm.arController.ModifyScaleFactor(scale);
    }

    public override void CustomArRunningStateExit()
    {
        // Removes the placement-touch handler in case the tutorial ended without a valid touch;
        // removing a handler that is not attached does nothing.
        ARController.OnTouchHit -= EndTutorialAfterOnTouchHit;
        fighterArUi.RunningStateExit();
    }

    public void SetPose(int index)
    {
        // Plays the animator state named posesNames[index] on the first Animator found under the
        // AR controller; index must be within posesNames.
        ArFsm.arController.gameObject.GetComponentInChildren<Animator>().Play(posesNames[index]);
    }

    public IEnumerator StartTutorial()
    {
        tutorialStep1Complete = false;
        tutorialStep2Complete = false;

        fighterArUi.tutorial.SetActive(true);
        fighterArUi.ShowScaleTutorial();

        // Rotation is off during the scale step, so only a pinch can finish it.
        scaleAndRotateHelper.ToggleRotation(false);

        while (!tutorialStep1Complete)
        {
            yield return new WaitForEndOfFrame();

            // The step completes once a pinch moves ScaleFactor at least 0.05 from its initial
            // value.
            if (scaleAndRotateHelper.IsPinching && Mathf.Abs(scaleAndRotateHelper.scaleFactorOnInit - scaleAndRotateHelper.ScaleFactor) >= 0.05f)
            {
                tutorialStep1Complete = true;
            }
        }

        fighterArUi.tutorial.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        fighterArUi.ShowRotationTutorial();

        scaleAndRotateHelper.ToggleRotation(true);
        // Scale is off during the rotate step, which completes when the absolute rotation speed
        // passes 0.35.
        scaleAndRotateHelper.ToggleScale(false);

        while (!tutorialStep2Complete)
        {
            yield return new WaitForEndOfFrame();
            if (scaleAndRotateHelper.IsRotating && Mathf.Abs(scaleAndRotateHelper.RotationSpeed) > 0.35f)
            {
                tutorialStep2Complete = true;
            }
        }

        // Both gestures are enabled again before the final placement step.
        scaleAndRotateHelper.ToggleRotation(true);
        scaleAndRotateHelper.ToggleScale(true);

        fighterArUi.tutorial.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        fighterArUi.ShowPositionTutorial();

        // From here the tutorial ends, and the counter rises, only through
        // EndTutorialAfterOnTouchHit on a valid touch.
        ARController.OnTouchHit += EndTutorialAfterOnTouchHit;
    }

    private void TutorialEnded()
    {
        // Marks both steps done without recording a completion.
        tutorialStep1Complete = true;
        tutorialStep2Complete = true;

        fighterArUi.TutorialEnd();
    }

    void EndTutorialAfterOnTouchHit(bool _touchIsValid, Transform _anchor)
    {
        if (_touchIsValid)
        {
            // Unsubscribes and records one completion only for a valid touch with both steps done;
            // invalid touches keep it listening.
            if (tutorialStep1Complete && tutorialStep2Complete)
            {
                ARController.OnTouchHit -= EndTutorialAfterOnTouchHit;

                GameFSM.gameData.fighterArTutorialDone++;

                fighterArUi.TutorialEnd();
            }

        }
    }

    public void InstantiateFighter(GameObject _fighter)
    {
        fighterModel = _fighter;
        fighterModel.transform.SetParent(ArFsm.arController.contentAnchor);
        fighterModel.transform.localPosition = new Vector3(0, 0, 0);
        // Places the model at the anchor origin at a fixed 0.3 scale.
        fighterModel.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        fighterModel.transform.MoveToLayer(20);

    }

    public void DeactivateCity()
    {
        GFFWindow.CloseAll();
        // Turns off the city HUD camera, the main camera, HUD raycasts and every building's box
        // collider so the city neither renders nor takes input during AR; ActivateCity reverses
        // each step.
        CityHud.Instance.hudCamera.enabled = false;
        mainCamera.gameObject.SetActive(false);
        CityHud.Instance.gameObject.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
        for (int i = 0; i < CityManager.Instance.buildingsInsideCity.Count; i++)
        {
            CityManager.Instance.buildingsInsideCity[i].GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void ActivateCity()
    {
        mainCamera.gameObject.SetActive(true);
        // The resolution changer is looked up again and re-initialised for the main camera with
        // the configured multiplier.
        screenResolution = FindObjectOfType<ScreenResolutionChanger>();
        screenResolution.Initialize(mainCamera, QualitySettingsConfigurator.Instance.resolutionMultiplier);
        CityHud.Instance.hudCamera.enabled = true;
        CityHud.Instance.gameObject.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
        for (int i = 0; i < CityManager.Instance.buildingsInsideCity.Count; i++)
        {
            CityManager.Instance.buildingsInsideCity[i].GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Set by StartTutorial and TutorialEnded; EndTutorialAfterOnTouchHit finishes the tutorial
    /// only when both are true.
    /// </summary>
    bool tutorialStep1Complete = false;
    bool tutorialStep2Complete = false;

    /// <summary>
    /// True while ShareImageCouroutine runs; it pauses CustomArRunningUpdate.
    /// </summary>
    bool takingPhoto = false;

    public void ShareImage()
    {
        StartCoroutine("ShareImageCouroutine");
    }

    public IEnumerator ShareImageCouroutine()
    {
        // Planes and AR UI are hidden first so they are left out of the screenshot.
        takingPhoto = true;
        ArFsm.arController.ToggleShowPlanes(false);

        NativeShare nativeShare = ArFsm.arController.GetComponent<NativeShare>();

        fighterArUi.ToggleUI(false);

        // Without a NativeShare component no share happens, but the wait, UI restore and tracking
        // event still run.
        if (nativeShare != null)
        {
            nativeShare.ShareScreenshotWithText("Gladiator Heroes AR");
        }

        yield return new WaitForSeconds(0.5f);

        fighterArUi.ToggleUI(true);

        fighterArUi.gameObject.SetActive(true);

        EventTracker.Instance.FighterShared();

        // Restores touch and planes and clears takingPhoto so the running update resumes.
        ArFsm.arController.ToggleTouch(true);
        takingPhoto = false;
        ArFsm.arController.ToggleShowPlanes(true);
    }
}

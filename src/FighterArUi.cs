/*
 * AR fighter photo screen that, after the AR tutorial steps, lets the player cycle through poses
 * and capture an image to share. InitState caches the fighter scene operations and hides the
 * controls. RunningState and RunningStateExit attach and detach the button handlers. TutorialEnd
 * reveals the pose controls at the first pose.
 */
using Reborn;
using UnityEngine;
using UnityEngine.UI;

public class FighterArUi : ArUi
{
    public RebornButton captureButton;
    public RebornButton nextPose;
    public RebornButton prevoiusPose;

    public GameObject   tutorialFirstStep, tutorialSecondStep, tutorialThirdStep;

    public Text     poseIndexText;
    public Text     totalPoses;
    public GameObject poses;
    public GameObject tutorial;

    public int      poseIndex;

    ARFighterCustomSceneOperations arFighterCustomOperations;

    public override void InitState()
    {
        base.InitState();
        
        // Cached here because the pose and capture handlers use it, so InitState has to run before
        // them.
        arFighterCustomOperations = arFsm.customSceneOperations as ARFighterCustomSceneOperations;        
        captureButton.gameObject.SetActive(false);
        poses.SetActive(false);
        tutorial.SetActive(false);
    }

    public override void RunningState()
    {
        base.RunningState();
        // Added on each entry to the running state and removed on exit; keeping both paired avoids
        // duplicate handlers.
        captureButton.OnClickEvent += OnCaptureButtonClik;
        nextPose.OnClickEvent += OnNextPoseButtonClick;
        prevoiusPose.OnClickEvent += OnPreviousPoseButtonClick;
    }

    public override void RunningStateExit()
    {
        base.RunningStateExit();
        captureButton.OnClickEvent -= OnCaptureButtonClik;
        nextPose.OnClickEvent -= OnNextPoseButtonClick;
        prevoiusPose.OnClickEvent -= OnPreviousPoseButtonClick;
    }

    public void TutorialEnd()
    {
        poseIndex = 0;
        // The display is 1-based while poseIndex is 0-based.
        poseIndexText.text = "1";
        captureButton.gameObject.SetActive(true);
        poses.SetActive(true);
        tutorial.SetActive(false);
        totalPoses.text = arFighterCustomOperations.posesNames.Length.ToString();
    }

    public void ShowScaleTutorial()
    {
        tutorial.gameObject.SetActive(true);
        tutorialFirstStep.SetActive(true);
        tutorialSecondStep.SetActive(false);
        tutorialThirdStep.SetActive(false);
    }

    public void ShowRotationTutorial()
    {
        tutorial.gameObject.SetActive(true);
        tutorialSecondStep.SetActive(true);
        tutorialFirstStep.SetActive(false);
        tutorialThirdStep.SetActive(false);
    }

    public void ShowPositionTutorial()
    {
        tutorial.gameObject.SetActive(true);
        tutorialThirdStep.SetActive(true);
        tutorialFirstStep.SetActive(false);
        tutorialSecondStep.SetActive(false);
    }

    void OnPreviousPoseButtonClick(GameObject _source)
    {
        // Wraps from the first pose to the last: with 4 poses, 0 becomes 3 and shows "4".
        poseIndex--;
        if (poseIndex < 0)
        {
            poseIndex = arFighterCustomOperations.posesNames.Length - 1;
        }
        poseIndexText.text = (poseIndex + 1).ToString();

        arFighterCustomOperations.SetPose(poseIndex);
    }

    void OnNextPoseButtonClick(GameObject _source)
    {
        // Setting -1 before the increment wraps the last pose back to 0.
        if (poseIndex == arFighterCustomOperations.posesNames.Length - 1)
        {
            poseIndex = -1;
        }
        poseIndex++;
        poseIndexText.text = (poseIndex + 1).ToString();

        arFighterCustomOperations.SetPose(poseIndex);
    }

    void OnCaptureButtonClik(GameObject _source)
    {
        // Called before sharing, so returning to the app skips rerunning initialization.
        GameFSM.Instance.SkipInitializationWhenReturningFromBackground(60);

        arFighterCustomOperations.ArFsm.arController.ToggleTouch(false);

        arFighterCustomOperations.ShareImage();
    }
}

/*
 * Runs a short follow-up tutorial after LevelUpTutorial that leads the player to the gladiator
 * residence and opens the first gladiator's view. In that view it plays a brief training-slider
 * animation under a pulsing highlight. Init loads the highlight prefab only when this tutorial is
 * unconsumed and LevelUpTutorial is done. The stages chain through building selection, the
 * fighters window opening and the fighter view initialising. The highlight is removed and the
 * module ended either when the fighter window closes or when ReduceTrainingCoroutine finishes.
 */
using DG.Tweening;
using UnityEngine;

public class LostTrainingTutorial : CityTutorial
{
    #region Serialized class members

    [SerializeField]
    public GameObject tutorialHighlight;

    #endregion

    private CityFighter cachedFighter;

    private Building cachedBuilding;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed && myManager.isTutorialDone<LevelUpTutorial>())
        {
            // Overwrites the serialized field with the loaded prefab. Stage 5 later replaces it
            // with an instance, so the Destroy calls act on that instance.
            tutorialHighlight = Resources.Load<GameObject>("Tutorial/Tutorial_Highlight");
        }
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                {
                    GFFWindow.CloseAll();

                    ShowDialog(-1);
                    break;
                }
            case 1:
                {
                    RaiseEvent(1);
                    // Stage 1 is also where ResetToSafeState returns when the residence is
                    // deselected.
                    cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
                    // The first gladiator (heroes are not listed in the residence) is the one stage 4
                    // points at.
                    cachedFighter = CityManager.Instance.GetAllGladiators()[0];
                    GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject, this, 2);
                    cachedBuilding.onSelectBuilding += this.SelectedBuildingHandler;
                    break;
                }
            case 2:
                {
                    // If a level-up window is still open and not already closing, the stage waits
                    // for it to close; HandleLevelUpOnClosed then reruns stage 2.
                    if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
                        CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
                    else
                    {
                        RaiseEvent(2);
                        GameFSM.tutorialHelper.exception = null;
                        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75);
                        // Removing the handler before adding it keeps a single subscription when
                        // this stage runs more than once.
                        CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
                        CityHud.Instance.userFightersWindow.OnInitialize += Resume;
                    }
                    break;
                }
            case 3:
                {
                    RaiseEvent(3);
                    // The residence selection hook is dropped here, so deselecting it after this
                    // point no longer resets the flow.
                    cachedBuilding.onSelectBuilding -= this.SelectedBuildingHandler;
                    break;
                }
            case 4:
                {
                    CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
                    // The arrow goes to the fighters-window entry for the gladiator cached in
                    // stage 1. HandleOnInitialize runs once the fighter view initialises.
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.userFightersWindow.FindGladiator(cachedFighter).btn, this, 75);
                    CityHud.Instance.FighterWindow.fighterView.OnInitialize += HandleOnInitialize;
                    break;
                }
            case 5:
                {
                    // Stage 5 raises event 4 because stage 4 raises none.
                    RaiseEvent(4);
                    tutorialHighlight = GameObject.Instantiate(tutorialHighlight);
                    tutorialHighlight.transform.SetParent(CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.transform, false);
                    tutorialHighlight.transform.localPosition = Vector3.zero;
                    tutorialHighlight.transform.localScale = Vector3.one;
                    // Pulses the highlight between scale 1 and 1.25 over one second, forever.
                    // DOKill stops the pulse before each Destroy call.
                    tutorialHighlight.transform.DOScale(Vector3.one * 1.25f, 1f).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
                    CityHud.Instance.FighterWindow.OnClose += HandleOnClose;
                    EndTutorialModule();
                    break;
                }
        }
    }

    /// <summary>
    /// One-shot handler. It raises the front slider by one and matches the back slider to it. It
    /// then starts the shrink coroutine on myManager, which HandleOnClose stops through
    /// StopAllCoroutines.
    /// </summary>
    private void HandleOnInitialize()
    {
        CityHud.Instance.FighterWindow.fighterView.OnInitialize -= HandleOnInitialize;

        CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value += 1;
        CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.gameObject.SetActive(true);
        CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.value = CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value;
        CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.gameObject.SetActive(true);
        myManager.StartCoroutine(ReduceTrainingCoroutine());
    }

    private void HandleOnClose()
    {
        CityHud.Instance.FighterWindow.OnClose -= HandleOnClose;
        tutorialHighlight.transform.DOKill();
        UnityEngine.Object.Destroy(tutorialHighlight);
        EndTutorialModule();
        myManager.StopAllCoroutines();
    }

    /// <summary>
    /// After one second the front slider drops by one, or is hidden if its value is at most 1.
    /// After 1.5 seconds more, the back slider does the same. Example: a value of 2 becomes 3 for
    /// both sliders, then 2 for front and back in turn. Cleanup then matches HandleOnClose.
    /// </summary>
    private System.Collections.IEnumerator ReduceTrainingCoroutine()
    {
        yield return new WaitForSeconds(1f);

        if (CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value > 1)
            CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value -= 1;
        else
            CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.gameObject.SetActive(false);

        yield return new WaitForSeconds(1.5f);

        if (CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.value > 1)
            CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.value -= 1;
        else
            CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.gameObject.SetActive(false);

        CityHud.Instance.FighterWindow.OnClose -= HandleOnClose;
        tutorialHighlight.transform.DOKill();
        UnityEngine.Object.Destroy(tutorialHighlight);
        EndTutorialModule();
    }

    protected void SelectedBuildingHandler(Building _building, bool _isSelected)
    {
        // Handled at the end of the frame through a coroutine on GameFSM.Instance rather than
        // inside the selection event.
        GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
    }

    protected System.Collections.IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
    {
        yield return new WaitForEndOfFrame();
        if (_building == cachedBuilding)
        {
            if (_isSelected)
            {
                GameFSM.tutorialHelper.EndArrowAndResume();
            }
            else
            {
                ResetToSafeState();
            }
        }
    }

    /// <summary>
    /// Unhooks before rerunning stage 1, which subscribes again, so only one handler stays
    /// attached.
    /// </summary>
    private void ResetToSafeState()
    {
        cachedBuilding.onSelectBuilding -= this.SelectedBuildingHandler;
        CurrentStage = 1;
        UpdateStages();
    }

    private void HandleLevelUpOnClosed()
    {
        CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
        // Reruns stage 2 now that the level-up window has closed, so the arrow and subscriptions
        // are set up.
        GoToStage(2);
    }
}

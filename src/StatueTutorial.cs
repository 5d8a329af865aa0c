/*
 * Teaches the player to hire a first gladiator through the gladiator residence's hiring window,
 * and skips itself once MissionOneTutorial is done. TutorialBegin finds the residence and sets the
 * owned count of statueToOpen to zero before the stage machine starts. UpdateStages then sets up
 * each stage, while handlers on building selection, window open and close, and the presentation
 * window's state machine call Resume to advance. Closing the hiring window or deselecting the
 * residence in the early stages goes through ResetToSafeState, which unhooks the handlers and
 * restarts at TOUCH_ON_GLADIATOR_RESIDENCE. A player who already has fighters goes straight to
 * FINAL_TUTORIAL_CHECK.
 */
using UnityEngine;
using System.Collections;

public class StatueTutorial : BuildingsCompletedTutorial
{
    enum FTUEUnlockMedusaGenerationStages
    {
        INTRO = 0,
        TOUCH_ON_GLADIATOR_RESIDENCE = 1,
        FIRST_STATUE_PREMIUM_BUTTON = 2,
        RESIDENCE_TAKE_INFO = 3,
        FIRST_STATUE_WINDOW_DIALOG = 4,
        FIRST_STATUE_WINDOW_WAIT = 5,
        FIRST_STATUE_SELECT_CURRENCY = 6,
        FIRST_STATUE_POINT_OPEN_BUTTON = 7,
        FIRST_STATUE_POINT_FIGHTER_BUTTON = 8,
        FIRST_STATUE_POINT_HIRE_BUTTON = 9,
        FIRST_STATUE_TOUCH_ON_GLADIATOR_CHAIR = 10,
        FINAL_TUTORIAL_CHECK = 12
    }

    /// <summary>
    /// Event numbers are separate from the stage numbers. For example, stage
    /// FIRST_STATUE_WINDOW_WAIT (5) raises event 4.
    /// </summary>
    enum StageEvents
    {
        TOUCH_ON_GLADIATOR_RESIDENCE = 1,
        FIRST_STATUE_PREMIUM_BUTTON = 2,
        RESIDENCE_TAKE_INFO = 3,
        FIRST_STATUE_WINDOW_WAIT = 4,
        FIRST_STATUE_SELECT_CURRENCY = 5,
        FIRST_STATUE_POINT_OPEN_BUTTON = 6,
        FIRST_STATUE_POINT_FIGHTER_BUTTON = 7,
        FIRST_STATUE_POINT_HIRE_BUTTON = 8
    }

    enum Dialogs
    {
        INITIAL = 0,
        FIRST_STATUE_DIALOG = 1
    }

    public StatueSO statueToOpen;
    Building gladiatorResidence;
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (consumed)
        {
            return;
        }
        if (myManager.isTutorialDone<MissionOneTutorial>())
        {
            Skip();
        }
        else
        {
            // The map button stays hidden while this tutorial is pending.
            CityHud.Instance.mapButton.gameObject.SetActive(false);
        }
    }

    public override void TutorialBegin()
    {
        CityManager.Instance.UnselectBuilding();
        gladiatorResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
        if (GameFSM.gameData.GetOwnedStatues(statueToOpen) != 0)
        {
            // Sets the count to zero so the tutorial starts from no owned copies of this statue.
            GameFSM.gameData.SetStatues(statueToOpen, 0);
        }
        base.TutorialBegin();
    }

    protected override void UpdateStages()
    {
        if (consumed)
        {
            return;
        }
        switch (CurrentStage)
        {
            case (int)FTUEUnlockMedusaGenerationStages.INTRO:
                GFFWindow.CloseAll();
                CityManager.Instance.UnselectBuilding();
                if (GameFSM.gameData.fighters != null && GameFSM.gameData.fighters.Count > 0)
                {
                    // The stage is set and re-run directly, so no dialog is shown before the final
                    // check.
                    CurrentStage = (int)FTUEUnlockMedusaGenerationStages.FINAL_TUTORIAL_CHECK;
                    UpdateStages();
                }
                else
                {
                    ShowDialog((int)Dialogs.INITIAL);
                }
                break;
            case (int)FTUEUnlockMedusaGenerationStages.TOUCH_ON_GLADIATOR_RESIDENCE:
                CityHud.Instance.gladiatorHiringWindow.scroll.enabled = false;
                CityManager.Instance.UnselectBuilding();
                RaiseEvent((int)StageEvents.TOUCH_ON_GLADIATOR_RESIDENCE);

                // Points at the building found by the first watched building's prefab name, while
                // the selection handler listens on the residence found in TutorialBegin.
                GameFSM.tutorialHelper.ShowArrow3D(CityManager.Instance.FindBuilding(buildingsToWatch[0].GetOriginalPrefabName()).gameObject, this);
                gladiatorResidence.onSelectBuilding += SelectedBuildingHandler;
                CityManager.Instance.UnselectBuilding();
                CityHud.Instance.buildingSelectedButtons.Close();
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_PREMIUM_BUTTON:
                RaiseEvent((int)StageEvents.FIRST_STATUE_PREMIUM_BUTTON);

                GameFSM.tutorialHelper.exception = null;
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton, this, 75f);
                // Opening the hiring window resumes to RESIDENCE_TAKE_INFO;
                // FIRST_STATUE_WINDOW_DIALOG removes this subscription so reopening the window
                // does not advance again.
                CityHud.Instance.gladiatorHiringWindow.OnInitialize += Resume;
                break;
            case (int)FTUEUnlockMedusaGenerationStages.RESIDENCE_TAKE_INFO:
                RaiseEvent((int)StageEvents.RESIDENCE_TAKE_INFO);

                gladiatorResidence.onSelectBuilding -= SelectedBuildingHandler;
                // From now until FIRST_STATUE_SELECT_CURRENCY, closing the hiring window resets to
                // TOUCH_ON_GLADIATOR_RESIDENCE.
                CityHud.Instance.gladiatorHiringWindow.OnClose += ResetToSafeState;
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_WINDOW_DIALOG:
                CityHud.Instance.gladiatorHiringWindow.OnInitialize -= Resume;
                ShowDialog((int)Dialogs.FIRST_STATUE_DIALOG);
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_WINDOW_WAIT:
                RaiseEvent((int)StageEvents.FIRST_STATUE_WINDOW_WAIT);

                Resume();
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_SELECT_CURRENCY:
                RaiseEvent((int)StageEvents.FIRST_STATUE_SELECT_CURRENCY);

                CityHud.Instance.gladiatorHiringWindow.OnClose -= ResetToSafeState;
                int hardCost = CityHud.Instance.gladiatorHiringWindow.hardButton.TotalHardCost;
                // Tops up hard coins so the balance covers the cost exactly. For example, a cost
                // of 50 with a balance of 30 gives -20, so 20 are added; a balance of 80 gives 30
                // and nothing is added.
                int desiredCost = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN) - hardCost;
                if (desiredCost < 0)
                {
                    GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, Mathf.Abs(desiredCost));
                }
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.gladiatorHiringWindow.hardButton.buyHardButton, this, 0f);
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_POINT_OPEN_BUTTON:
                RaiseEvent((int)StageEvents.FIRST_STATUE_POINT_OPEN_BUTTON);

                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.gladiatorHiringWindow.openButton, this, 0f);
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_POINT_FIGHTER_BUTTON:
                RaiseEvent((int)StageEvents.FIRST_STATUE_POINT_FIGHTER_BUTTON);

                CityHud.Instance.gladiatorHiringWindow.scroll.enabled = true;
                // Waits until the presentation window's state machine enters addOrRetireState
                // before resuming.
                CityHud.Instance.gladiatorPresentationWindow.Fsm.OnStateChange += CityHud_Instance_gladiatorPresentationWindow_Fsm_OnStateChange;
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_POINT_HIRE_BUTTON:
                RaiseEvent((int)StageEvents.FIRST_STATUE_POINT_HIRE_BUTTON);

                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.gladiatorPresentationWindow.addOrRetireState.hireFighterButton, this, 0f);
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FIRST_STATUE_TOUCH_ON_GLADIATOR_CHAIR:
                // Opening the fighter window jumps to FINAL_TUTORIAL_CHECK.
                CityHud.Instance.FighterWindow.OnOpen += OnOpenGladiatorWindow;
                break;
            case (int)FTUEUnlockMedusaGenerationStages.FINAL_TUTORIAL_CHECK:
                GFFWindow.CloseAll();
                if (Social.localUser.authenticated)
                {
                    string leaderboardID = "YOUR_LEADERBOARD_ID_2";
                    Social.ReportProgress(leaderboardID, 100, success =>
                    {
                    });
                }
                EndTutorialModule();
                break;
        }
    }

    void CityHud_Instance_gladiatorPresentationWindow_OnClose()
    {
        CityHud.Instance.gladiatorPresentationWindow.OnClose -= CityHud_Instance_gladiatorPresentationWindow_OnClose;
        // Resume runs after the end of the frame, through a coroutine hosted on GameFSM.Instance.
        GameFSM.Instance.StartCoroutine(DelayedResume());
    }

    void OnOpenGladiatorWindow()
    {
        CityHud.Instance.FighterWindow.OnOpen -= OnOpenGladiatorWindow;
        GoToStage((int)FTUEUnlockMedusaGenerationStages.FINAL_TUTORIAL_CHECK);
    }

    System.Collections.IEnumerator DelayedResume()
    {
        yield return new WaitForEndOfFrame();
        Resume();
    }

    void CityHud_Instance_gladiatorPresentationWindow_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_newState == CityHud.Instance.gladiatorPresentationWindow.addOrRetireState)
        {
            // Other state changes are ignored and keep the handler subscribed.
            CityHud.Instance.gladiatorPresentationWindow.Fsm.OnStateChange -= CityHud_Instance_gladiatorPresentationWindow_Fsm_OnStateChange;
            Resume();
        }
    }

    void CityHud_Instance_mapButton_OnClickEvent(GameObject _source)
    {
        CityHud.Instance.mapButton.OnClickEvent -= CityHud_Instance_mapButton_OnClickEvent;
    }

    protected void SelectedBuildingHandler(Building _building, bool _isSelected)
    {
        GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
    }

    protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
    {
        // The check runs after the end of the frame, so the selection change that triggered it has
        // finished first. A deselection of the residence resets the stages; any other building is
        // ignored.
        yield return new WaitForEndOfFrame();
        if (_building == gladiatorResidence)
        {
            if (!_isSelected)
            {
                ResetToSafeState();
            }
            else
            {
                GameFSM.tutorialHelper.EndArrowAndResume(null, true);
            }
        }
    }

    void ResetToSafeState()
    {
        // Clears the residence's selection before the stages restart, so the player has to tap it
        // again.
        if(gladiatorResidence.IsSelected())
        {
            CityManager.Instance.UnselectBuilding();
        }
        // Unhooking these first keeps the TOUCH_ON_GLADIATOR_RESIDENCE stage from adding a second
        // selection handler when it re-subscribes.
        gladiatorResidence.onSelectBuilding -= SelectedBuildingHandler;
        CityHud.Instance.gladiatorHiringWindow.OnClose -= ResetToSafeState;
        CityHud.Instance.gladiatorHiringWindow.OnInitialize -= Resume;
        CurrentStage = (int)FTUEUnlockMedusaGenerationStages.TOUCH_ON_GLADIATOR_RESIDENCE;
        UpdateStages();
    }
}

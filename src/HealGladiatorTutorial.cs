/*
 * Guides the player to heal a wounded, idle fighter at the infirmary. Init starts at once when the
 * infirmary exists with no upgrade running and some fighter is below full health with no current
 * action. Otherwise it listens for completed or quick-completed upgrade tasks and searches again
 * when the infirmary's upgrade ends. The stages show a dialog and point at the infirmary, its
 * special button and the first patient's heal button. The flow then waits on a task event or, in
 * segment B, on the hard-coin purchase, before the building buttons are re-enabled and the module
 * ends. Selection events are checked one frame late, and a deselection returns to stage 1.
 */
using System.Collections;
using System.Collections.Generic;

using Reborn.TaskManaging;

using UnityEngine;
using UnityEngine.SocialPlatforms;

public class HealGladiatorTutorial : CityTutorial
{
	#region Variables
    /// <summary>
    /// infirmaryBuilding is set in Init or by the task handlers; fighterToHeal only decides whether
    /// the tutorial starts, and no stage reads it.
    /// </summary>
    Building     infirmaryBuilding = null;
    CityFighter  fighterToHeal;
	#endregion

	#region Functions
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed)
        {
            infirmaryBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY);

            if (infirmaryBuilding != null)
            {
                if (infirmaryBuilding.IsUpgradeActive() == false)
                {
                    fighterToHeal = null;

                    List<CityFighter> fighters = CityManager.Instance.GetAllFighters();

                    foreach (CityFighter fighter in fighters)
                    {
                        // normalizedHealth below 1 means the fighter is not at full health; the
                        // first idle fighter with, for example, 0.4 qualifies, while one at 1.0
                        // does not.
                        if (fighter.Data.normalizedHealth < 1 && fighter.GetCurrentAction() == TaskTypes.NONE)
                        {
                            fighterToHeal = fighter;
                            break;
                        }
                    }

                    if (fighterToHeal != null)
                    {
                        StartTutorial();
                    }
                }
                else
                {
                    // Complete and quick-complete both go to the same handler, so an upgrade
                    // finished either way triggers the search again.
                    TaskManager<TaskTypes>.Instance.OnTaskComplete      += HandleOnTaskComplete;
                    TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
                }
            }
            else
            {
                // With no infirmary yet, the same listeners wait; HandleOnTaskComplete recognizes
                // the infirmary by the original prefab name Infirmary.
                TaskManager<TaskTypes>.Instance.OnTaskComplete      += HandleOnTaskComplete;
                TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
            }
        }
    }
    #endregion

	#region Virtual Functions
	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
            case 0:
                // If the level-up window is open and not closing, the dialog is held back until it
                // closes; HandleLevelUpOnClosed then replays this stage.
                if (CityHud.Instance.levelUpWindow.IsOpened == true && CityHud.Instance.levelUpWindow.IsClosing == false)
                {
                    CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
                }
                else
                {
                    GameFSM.tutorialHelper.BlockAllButtons();

                    ShowDialog();
                }
                break;
            case 1:
                {
                    RaiseEvent(1);

                    // The selection is cleared first, so the player has to select the infirmary,
                    // which fires the selection event that advances the flow.
                    CityManager.Instance.UnselectBuilding();

                    GameFSM.tutorialHelper.ShowArrow3D(infirmaryBuilding.gameObject, this);

                    infirmaryBuilding.onSelectBuilding += SelectedBuildingHandler;
                }
                break;
            case 2:
                {
                    RaiseEvent(2);

                    GameFSM.tutorialHelper.exception = null;
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75.0f);

                    // The flow moves on from this stage when the infirmary window finishes
                    // initializing and calls Resume.
                    CityHud.Instance.infirmaryWindow.OnInitialize += Resume;
                }
                break;
            case 3:
                {
                    RaiseEvent(3);

                    infirmaryBuilding.onSelectBuilding -= SelectedBuildingHandler;
                }
                break;
            case 4:
                {
                    // Removing Resume stops later openings of the infirmary window from advancing
                    // the tutorial.
                    CityHud.Instance.infirmaryWindow.OnInitialize -= Resume;

                    // Player needs resources to heal
                    AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.infirmaryWindow.gladiatorListInfo[0].goldCost));
                    // Only the first entry of gladiatorListInfo is used, so index 0 must exist
                    // here; the gold added equals that entry's goldCost.
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.infirmaryWindow.gladiatorListInfo[0].actionButton, this, 75.0f);
                }
                break;
            case 5:
                {
                    RaiseEvent(4);

                    if (CityHud.Instance.infirmaryWindow.IsOpened == true)
                    {
                        CityHud.Instance.infirmaryWindow.Close(true);
                    }

                    // The check below subscribes only if the stage is still 5 after this call,
                    // that is, if SegmentABWhenBuild has not already moved the flow on.
                    SegmentABWhenBuild(UniqueBuildingTypes.INFIRMARY);

                    // While the flow still waits here, any quick-complete, manual or complete task
                    // advances it; HandleOnTask detaches all three on the first call.
                    if (CurrentStage == 5)
                    {
                        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTask;
                        TaskManager<TaskTypes>.Instance.OnManualTask        += HandleOnTask;
                        TaskManager<TaskTypes>.Instance.OnTaskComplete      += HandleOnTask;
                    }
                }
                break;
            case 6:

                // Stage 6 turns all five building buttons back on, including the four that
                // ShowArrowAsync disabled.
                CityHud.Instance.buildingSelectedButtons.infoButton.interactable = true;
                CityHud.Instance.buildingSelectedButtons.specialButton.interactable = true;
                CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = true;
                CityHud.Instance.buildingSelectedButtons.hireGladiatorButton.interactable = true;
                CityHud.Instance.buildingSelectedButtons.cancelButton.interactable = true;

                RaiseEvent(5);

                if (Social.localUser.authenticated == true)
                {
                    Social.ReportProgress("YOUR_HEAL_GLADIATOR_ACHIEVEMENT_ID", 100.0d, (bool success) => { });
                }

                EndTutorialModule();

                // The infirmary window is closed after EndTutorialModule if it is still open.
                if (CityHud.Instance.infirmaryWindow.IsOpened == true)
                {
                    CityHud.Instance.infirmaryWindow.Close(true);
                }

                break;
          }
		}

    private void HandleOnManualTask(Task<TaskTypes> _task)
    {
        if (infirmaryBuilding == null)
        {
            infirmaryBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY);
        }

        if (_task.type == TaskTypes.UPGRADE && _task.GetTarget() == infirmaryBuilding)
        {
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManualTask;
            GameFSM.tutorialHelper.exception              = infirmaryBuilding;
        }
    }

    private void SegmentABWhenBuild(UniqueBuildingTypes uniqueBuildingTypes)
    {
        // The city FTUE segment chooses the path: segment A resumes at once.
        SegmentTypes segmentTypes = SegmentsBoard.Instance.CityFTUE;

        if (segmentTypes == SegmentTypes.B)
        {
            // Segment B
            if (CityHud.Instance.buildingSelectedButtons.hardCoinButton.TotalHardCost > 0)
            {
                //This infirmary was bought with hard coins
                Resume();
            }
            else
            {
                // This infirmary was bought with soft coins
                Tutorial.Instance.StartCoroutine(SegmentABWhenBuildAsync(uniqueBuildingTypes));
            }
        }
        else
        {   // Segment A
            Resume();
        }
    }

    private IEnumerator SegmentABWhenBuildAsync(UniqueBuildingTypes uniqueBuildingTypes)
    {
        // After the end of the frame, the camera moves to the infirmary and the selection is
        // cleared; selecting the infirmary then runs HandleOnTaskSegment.
        yield return new WaitForEndOfFrame();

        CameraBehaviour.Instance.GoTo(infirmaryBuilding.transform.position, 0.5f);
        CityManager.Instance.UnselectBuilding();
        GameFSM.tutorialHelper.ShowArrow3D(infirmaryBuilding.gameObject, this);
        infirmaryBuilding.onSelectBuilding += HandleOnTaskSegment;
    }

    private void HandleOnTaskSegment(Building building, bool check)
    {
        // Runs once: it detaches on the first selection event, whether selected or deselected,
        // without checking which building sent it.
        building.onSelectBuilding -= HandleOnTaskSegment;
        Tutorial.Instance.StartCoroutine(ShowArrowAsync());
    }

    private IEnumerator ShowArrowAsync()
    {
        yield return new WaitForEndOfFrame();

        // Four building buttons are disabled so that only the hard-coin buy button stays usable;
        // the cancel button is left as it is.
        CityHud.Instance.buildingSelectedButtons.infoButton.interactable        = false;
        CityHud.Instance.buildingSelectedButtons.specialButton.interactable     = false;
        CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable     = false;
        CityHud.Instance.buildingSelectedButtons.hireGladiatorButton.interactable = false;

        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.hardCoinButton.buyHardButton, this, 75.0f);
    }

    private void HandleOnTask(Task<TaskTypes> _task)
    {
        // The task is not inspected, so any task event ends the wait; the segment handler is
        // removed in case the event arrived before the player selected the infirmary.
        if (infirmaryBuilding != null)
        {
            infirmaryBuilding.onSelectBuilding -= HandleOnTaskSegment;
        }

        TaskManager<TaskTypes>.Instance.OnManualTask        -= HandleOnTask;
        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTask;
        TaskManager<TaskTypes>.Instance.OnTaskComplete      -= HandleOnTask;

        CityManager.Instance.UnselectBuilding();
        GameFSM.tutorialHelper.EndArrowAndResume();
        Resume();
    }

    private void HandleOnTaskComplete(Task<TaskTypes> _task)
    {
        // Only upgrade tasks whose target is a Building with the original prefab name Infirmary
        // count; a target that is not a Building becomes null after the as cast.
        if (_task.type == TaskTypes.UPGRADE)
        {
            Building building = _task.GetTarget() as Building;

            if(building != null && building.GetOriginalPrefabName() == "Infirmary")
            {
                infirmaryBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY);

                fighterToHeal = null;

                List<CityFighter> fighters = CityManager.Instance.GetAllFighters();

                foreach (CityFighter fighter in fighters)
                {
                    // Here a fighter counts as idle when GetCurrentTask is null, whereas Init
                    // requires GetCurrentAction to be NONE.
                    if (fighter.Data.normalizedHealth < 1 && fighter.GetCurrentTask() == null)
                    {
                        fighterToHeal = fighter;
                        break;
                    }
                }

                // If no fighter needs healing, the listeners stay attached and the search runs
                // again after the next infirmary upgrade.
                if (fighterToHeal != null)
                {
                    StartTutorial();
                }
            }
        }
    }
    #endregion
    #region Other Functions
    protected void SelectedBuildingHandler(Building _building, bool _isSelected)
    {
        GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
    }
    protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
    {
        yield return new WaitForEndOfFrame();

        // Selection events from other buildings are ignored; selecting the infirmary ends the
        // arrow and resumes the flow.
        if (_building == infirmaryBuilding)
        {
            if (_isSelected == true)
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
    /// As in the gear tutorial, a deselection returns to stage 1, which points at the infirmary and
    /// subscribes again.
    /// </summary>
    private void ResetToSafeState()
    {
        infirmaryBuilding.onSelectBuilding -= SelectedBuildingHandler;
        CityHud.Instance.infirmaryWindow.OnInitialize -= Resume;

        GoToStage(1);
    }
    /// <summary>
    /// Runs once: it detaches itself, then replays stage 0, which shows the dialog now that the
    /// level-up window has closed.
    /// </summary>
    private void HandleLevelUpOnClosed()
    {
        CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
        GoToStage(0);
    }
    #endregion
}

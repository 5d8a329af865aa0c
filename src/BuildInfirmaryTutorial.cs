/*
 * Guides the player to build the infirmary once LevelUpTutorial is done and some fighter is hurt.
 * It is skipped if an infirmary already exists. It does not start while an upgrade task on a
 * different building is still running and is not waiting for manual completion. Stages 0 to 5 show
 * the dialog, point at the build button, the tab and the infirmary's build button, then wait for
 * OK or cancel on placement. Stage 6 handles another upgrade already running by waiting on the
 * hard-currency buy window. Stage 7 waits for the infirmary to level up. Stage 8 restores the
 * buttons and ends the module. cachedBuilding is shared between the segment-B coroutine and the
 * handlers that unhook its onSelectBuilding event.
 */
using Reborn.TaskManaging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildInfirmaryTutorial : CityTutorial
{
    public Building buildingToBuild;
    public int buildingConstructionTab;

    Building cachedBuilding;
    CityFighter fighterToHeal;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed && myManager.isTutorialDone<LevelUpTutorial>())
        {
            bool someOneNeedsHealing = false;
            foreach(CityFighter _fighter in CityManager.Instance.GetAllFighters())
            {
                // Any fighter below full normalized health (under 1) is enough to make the
                // tutorial relevant.
                if(_fighter.Data.normalizedHealth < 1f)
                {
                    someOneNeedsHealing = true;
                    break;
                }
            }
            if (someOneNeedsHealing)
            {
                Building hospital = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());
                if (hospital != null)
                {
                    Skip();
                }
                else
                {

                    List<Task<TaskTypes>> taskList = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
                    for (int i = 0; i < taskList.Count; i++)
                    {
                        // Every task with a null target is removed from the list.
                        if (taskList.Count > 0)
                        {
                            if (taskList[i].GetTarget() == null)
                            {
                                taskList.RemoveAt(i);
                                // Stepping i back makes the element that shifted into slot i get
                                // checked on the next pass.
                                i--;
                            }
                        }
                    }

                    // True when a remaining task upgrades a building other than the infirmary and
                    // is not in WAITING_MANUAL_COMPLETE. A task waiting for manual completion does
                    // not hold the tutorial back.
                    bool differentBuildingBeingUpgraded = taskList.Exists(x => (((Building)x.GetTarget()).GetOriginalPrefabName() != buildingToBuild.GetOriginalPrefabName())
                                                                                && x.status != Status.WAITING_MANUAL_COMPLETE);

                    // When another building is busy, the tutorial is neither started nor skipped
                    // here.
                    if (!differentBuildingBeingUpgraded)
                    {
                        StartTutorial();
                    }
                }
            }
        }
    }

    protected override void UpdateStages()
    {
        int currentStage = CurrentStage;
        switch (currentStage)
        {
            case 0:
                // Stage 0 only advances, so the dialog is shown in stage 1.
                Resume();
                break;
            case 1:
                RaiseEvent(1);
                GFFWindow.CloseAll(null);
                ShowDialog(-1);
                break;
            case 2:
                RaiseEvent(2);
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this);
                break;
            case 3:
                RaiseEvent(3);
                // Grants the infirmary's level-0 costs before the tab arrow is shown, so the build
                // can be paid for.
                AddResourcesOnce(buildingToBuild.GetLevelCosts(0));
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this);
                break;
            case 4:
                RaiseEvent(4);
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(buildingToBuild.GetOriginalPrefabName()).buildButton, this);
                break;
            case 5:
                // An open level-up window postpones the placement step; HandleLevelUpOnClosed
                // returns the tutorial to stage 5 once the window closes.
                if(CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
                {
                    CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
                }
                else
                {
                    RaiseEvent(5);
                    GameFSM.tutorialHelper.BlockUIButtons(CityHud.Instance.placeBuildingsButtons.noButton, CityHud.Instance.placeBuildingsButtons.okButton);
                    CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += HandleOnCancelClickEvent;
                    CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent += HandleOnOkClickEvent;
                }
                break;
            case 6:
                RaiseEvent(6);
                // Only the first active upgrade task is inspected. If there is none, the tutorial
                // advances at once.
                List<Task<TaskTypes>> ts = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
                if (ts.Count > 0)
                {
                    Building b = ts[0].GetTarget() as Building;
                    if (b == null)
                    {
                        // A first task without a Building target leaves this stage without
                        // subscribing to anything or resuming.
                        return;
                    }
                    if (b.GetOriginalPrefabName() != buildingToBuild.GetOriginalPrefabName())
                    {
                        // When another building's upgrade is running, the buy window's answer
                        // decides the next step: paying resumes, and declining returns to stage 2.
                        CityHud.Instance.buyHardWindow.OnYesNoEvent += CityHud_Instance_buyHardWindow_OnYesNoEvent;
                    }
                }
                else
                {
                    Resume();
                }
                break;
            case 7:
                RaiseEvent(7);
                // In segment B, the camera moves to the infirmary and an arrow marks it. In other
                // segments all buttons are blocked instead.
                SegmentABWhenBuild(UniqueBuildingTypes.INFIRMARY);
                TaskManager<TaskTypes>.Instance.OnManualTask += GFFTaskManager_Instance_OnManualTask;
                // Stage 7 advances only through HandleOnBuildingLevelUp.
                // GFFTaskManager_Instance_OnManualTask only clears the arrow and sets the helper's
                // exception.
                CityManager.Instance.OnBuildingLevelUp += HandleOnBuildingLevelUp;
                break;
			case 8:
                // Undoes the button blocking from stages 5 and 7 before the module ends.
                GameFSM.tutorialHelper.RestoreButtons();
				RaiseEvent(8);
                EndTutorialModule(false, true);
				break;
		}
	}

    void SegmentABWhenBuild(UniqueBuildingTypes uniqueBuildingTypes)
    {
        if(SegmentsBoard.Instance.CityFTUE == SegmentTypes.B)
        {
            Tutorial.Instance.StartCoroutine(SegmentABWhenBuildAsync(uniqueBuildingTypes));
            return;
        }

        GameFSM.tutorialHelper.BlockAllButtons();
    }

    IEnumerator SegmentABWhenBuildAsync(UniqueBuildingTypes uniqueBuildingTypes)
    {
        yield return new WaitForEndOfFrame();
        cachedBuilding = CityManager.Instance.FindBuilding(uniqueBuildingTypes);
        CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position);
        GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject);
        // Selecting the building runs HandleOnTaskSegment, which points at the hard-coin finish
        // button.
        cachedBuilding.onSelectBuilding += HandleOnTaskSegment;
    }

    void OtherBuildingTaskHandler(Task<TaskTypes> _task)
    {
        if (_task.type == TaskTypes.UPGRADE)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= OtherBuildingTaskHandler;
            Resume();
        }
    }

    void GFFTaskManager_Instance_OnManualTask(Task<TaskTypes> _task)
    {
        // The building selection hook is removed here because the manual task has already started.
        if (cachedBuilding != null)
        {
            cachedBuilding.onSelectBuilding -= HandleOnTaskSegment;
        }
        GameFSM.tutorialHelper.EndArrowAndResume();
        // Unsubscribes after the first manual task, so later manual tasks do not reach this
        // tutorial.
        TaskManager<TaskTypes>.Instance.OnManualTask -= GFFTaskManager_Instance_OnManualTask;
        GameFSM.tutorialHelper.exception = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());
    }

    void CityHud_Instance_buyHardWindow_OnYesNoEvent(bool _paid)
    {
        CityHud.Instance.buyHardWindow.OnYesNoEvent -= CityHud_Instance_buyHardWindow_OnYesNoEvent;
        if (_paid)
        {
            Resume();
        }
        else
        {
            GoToStage(2);
        }
    }

    void HandleOnCancelClickEvent(GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
        GoToStage(2);
    }

    void HandleOnOkClickEvent(GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;

        Resume();
    }

    void HandleOnBuildingLevelUp(Building _building)
    {
        if (cachedBuilding != null)
        {
            cachedBuilding.onSelectBuilding -= HandleOnTaskSegment;
        }

        // Only the infirmary levelling up advances the tutorial. Another building levelling up
        // leaves this handler subscribed but still clears the arrow below.
        if (_building.GetOriginalPrefabName() == buildingToBuild.GetOriginalPrefabName())
        {
            CityManager.Instance.OnBuildingLevelUp -= HandleOnBuildingLevelUp;
            Resume();
        }

        GameFSM.tutorialHelper.EndArrowAndResume();
    }

    void HandleLevelUpOnClosed()
    {
        if(cachedBuilding != null)
        {
            cachedBuilding.onSelectBuilding -= HandleOnTaskSegment;
        }
        CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
        // Re-enters stage 5 so the level-up check and the placement hooks run again.
        GoToStage(5);
    }

    void HandleOnTaskSegment(Building building, bool check)
    {
        // Unhooks on the first selection, so the arrow is placed only once.
        building.onSelectBuilding -= HandleOnTaskSegment;

        // Disables the cancel, info and special buttons so the hard-coin buy button is the one
        // left to press.
        CityHud.Instance.buildingSelectedButtons.cancelButton.interactable = false;
        CityHud.Instance.buildingSelectedButtons.infoButton.interactable = false;
        CityHud.Instance.buildingSelectedButtons.specialButton.interactable = false;

        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.hardCoinButton.buyHardButton, this, 75f);
    }
}

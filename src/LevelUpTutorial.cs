/*
 * Guides the player through building or upgrading the sword-and-shield training building and then
 * levelling up one non-hero fighter from the gladiator residence. Init starts it only when the
 * combat-selection tutorial is done and a non-hero fighter can level up. It calls Skip instead if
 * the first qualifying fighter already has a meta level. UpdateStages sets up one numbered stage
 * at a time. The UI and task-manager handlers below unsubscribe themselves and call Resume,
 * GoToStage or EndArrowAndResume to move on. cachedBuilding and cachedFighter are shared between
 * stages and handlers, so whichever stage last set cachedBuilding decides which building selection
 * counts.
 */
using Reborn.TaskManaging;
using UnityEngine;

public class LevelUpTutorial : CityTutorial
{
    #region Serialized class members

    /// <summary>
    /// Matched by original prefab name, not by reference, in stage 0 and in the task handlers, so
    /// any placed copy of this prefab satisfies the tutorial.
    /// </summary>
    [SerializeField]
    public Building buildingToBuild;

    /// <summary>
    /// Reassigned in stages 0, 6 and 15 and by SegmentABWhenBuildAsync; SelectedBuildingHandler and
    /// HandleOnTask compare against or unhook from whatever value it holds at that moment.
    /// </summary>
    private Building cachedBuilding;

    /// <summary>
    /// Index into constructionWindow.buttons that stage 2 points the arrow at.
    /// </summary>
    [SerializeField]
    public int buildingConstructionTab;

    /// <summary>
    /// Set only in Init; if it stays null the tutorial is never started here.
    /// </summary>
    private CityFighter cachedFighter;

    #endregion

    /// <summary>
    /// Handle to the coroutine run on Tutorial.Instance, kept so HandleOnTaskSegment can stop a
    /// pending one before starting the arrow coroutine.
    /// </summary>
    private Coroutine m_coroutine;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed && myManager.isTutorialDone<SelectCombatGladiatorTutorial>())
        {
            // Copied to an array so the loop works on a snapshot of the fighter list.
            CityFighter[] cityList = CityManager.Instance.GetAllFighters().ToArray();
            foreach (CityFighter fighter in cityList)
            {
                if (fighter.Data.type != FighterTypes.HERO)
                {
                    // The first non-hero fighter that meets either test decides the outcome,
                    // because both branches break. A non-hero with meta level 0 that cannot level
                    // up is passed over. For example, with [hero, A (meta 0, cannot level), B
                    // (meta 1)], the loop calls Skip at B.
                    if (fighter.Data.GetMetaLevel() > 0)
                    {
                        Skip();
                        break;
                    }
                    else if (fighter.Data.CanLevelUp())
                    {
                        cachedFighter = fighter;
                        break;
                    }
                }
            }

            // After Skip, cachedFighter is still null, so a skipped tutorial does not also start.
            if (cachedFighter != null)
                StartTutorial();
        }
    }

    /// <summary>
    /// Each case sets up one stage. Stages are reached through GoToStage, Resume, the event
    /// handlers below, or direct jumps inside this switch.
    /// </summary>
    protected override void UpdateStages()
    {
        switch (this.CurrentStage)
        {
            // Routing by the current state of the building. If no building is found, dialog -1 is
            // shown. At level 0 the tutorial goes to stage 5. At a higher level it goes to stage
            // 15 if an upgrade task is already running, and to stage 6 otherwise.
            case 0:
                {
                    GFFWindow.CloseAll();
                    cachedBuilding = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());
                    if (cachedBuilding != null)
                    {
                        if (cachedBuilding.GetLevel() > 0)
                        {
                            Reborn.TaskManaging.Task<TaskTypes> tempTask = this.GetLevelingActiveTaskFromSource(cachedBuilding);

                            if (tempTask != null && tempTask.type == TaskTypes.LEVELING_UP)
                                GoToStage(15);
                            else
                                GoToStage(6);
                        }
                        else
                            GoToStage(5);
                    }
                    else
                        ShowDialog(-1);
                    break;
                }
            case 1:
                {
                    // Stages 1 to 4 walk the build flow: build button, construction tab, building
                    // entry, then placement confirmation.
                    RaiseEvent(1);

                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this);
                    break;
                }
            case 2:
                {
                    RaiseEvent(2);

                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this);
                    break;
                }
            case 3:
                {
                    RaiseEvent(3);

                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(buildingToBuild.GetOriginalPrefabName()).buildButton, this);
                    break;
                }
            case 4:
                {
                    RaiseEvent(4);

                    // Only the placement cancel and confirm buttons stay usable. Each of their
                    // handlers removes both subscriptions, so whichever fires first clears the
                    // pair.
                    GameFSM.tutorialHelper.BlockAllButtons(CityHud.Instance.placeBuildingsButtons.noButton, CityHud.Instance.placeBuildingsButtons.okButton);
                    CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += this.HandleOnCancelClickEvent;
                    CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent += this.HandleOnOkClickEvent;
                    break;
                }
            case 5:
                {
                    RaiseEvent(5);

                    // In segment B, an arrow leads to the building through a coroutine; other
                    // segments get every button blocked. The first task event of any of the three
                    // kinds advances the tutorial through CustomHandleOnTask.
                    SegmentABWhenBuild(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
                    TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += new Reborn.TaskManaging.TaskManager<TaskTypes>.TaskEventHandler(this.CustomHandleOnTask);
                    TaskManager<TaskTypes>.Instance.OnTaskComplete += this.CustomHandleOnTask;
                    TaskManager<TaskTypes>.Instance.OnManualTask += this.CustomHandleOnTask;
                    break;
                }
            case 6:
                {
                    // Re-enables the selected-building buttons that ShowSpecialArrow disables,
                    // then focuses the training building and waits for it to be selected.
                    SetInteractuableButtons(true);
                    RaiseEvent(6);
                    cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
                    CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f, true, 0.5f);
                    GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject);
                    cachedBuilding.onSelectBuilding += this.SelectedBuildingHandler;

                    break;
                }
            case 7:
                {
                    GameFSM.tutorialHelper.exception = null;

                    // Pending skill choices send the flow to stage 16, which only resumes, so the
                    // dialog in this stage is not shown.
                    if (GameFSM.gameData.pendingSkillsToSelect.Count > 0)
                        GoToStage(16);
                    else
                    {
                        RaiseEvent(7);
                        CityManager.Instance.UnselectBuilding();
                        ShowDialog(1);
                    }

                    break;
                }
            case 8:
                {
                    RaiseEvent(8);
                    Building residence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
                    CameraBehaviour.Instance.GoTo(residence.transform.position, 0.5f, true, 0.5f);
                    GameFSM.tutorialHelper.ShowArrow3D(residence.gameObject);
                    residence.onSelectBuilding += this.SelectedBuildingHandler;

                    break;
                }
            case 9:
                {
                    RaiseEvent(9);
                    GameFSM.tutorialHelper.exception = null;
                    // If the cached fighter cannot level up at this point, it is granted the
                    // experience GetRelativeExpToNextLevel reports as missing before the promote
                    // steps.
                    if (!cachedFighter.Data.CanLevelUp())
                        FighterManager.Instance.AddExp(cachedFighter.Data, cachedFighter.Data.GetRelativeExpToNextLevel());
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75);
                    // Hiring stays disabled while the arrow is on the special button. Opening the
                    // fighters window resumes the tutorial; stage 11 undoes both.
                    CityHud.Instance.buildingSelectedButtons.hireGladiatorButton.interactable = false;
                    CityHud.Instance.userFightersWindow.OnInitialize += Resume;

                    break;
                }
            case 10:
                {
                    RaiseEvent(10);
                    break;
                }
            case 11:
                {
                    RaiseEvent(11);
                    CityHud.Instance.buildingSelectedButtons.hireGladiatorButton.interactable = true;
                    // Unhooked so that reopening the fighters window later does not advance the
                    // tutorial again.
                    CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
                    AvailableGladiatorInfo gladiator = null;
                    // No break here, so if several entries hold cachedFighter, the last one gets
                    // the arrow.
                    foreach (AvailableGladiatorInfo info in CityHud.Instance.userFightersWindow.gladiatorsInfoArray)
                        if (info.fighter == cachedFighter)
                            gladiator = info;

                    GameFSM.tutorialHelper.ShowArrowUI(gladiator.btn, this, 75);
                    break;
                }
            case 12:
                {
                    RaiseEvent(12);

                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.promoteBtn, this, 75);
                    break;
                }
            case 13:
                {
                    RaiseEvent(13);
                    // The player is given the resources listed in the promote costs before the buy
                    // button is highlighted.
                    AddNeededResources(CityHud.Instance.FighterWindow.promoteView.promoteView.multiResourcesButtonInstance.Costs);
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.promoteView.promoteView.multiResourcesButtonInstance.buyButton, this, 75);
                    GameFSM.tutorialHelper.Block3DButtons();
                    CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f, false, 1f);
                    break;
                }
            case 14:
                {
                    RaiseEvent(14);
                    GFFWindow.CloseAll();
                    // Same segment and task-event setup as stage 5, run after promotion instead of
                    // after construction.
                    SegmentABWhenBuild(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
                    GameFSM.tutorialHelper.exception = null;
                    TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += new Reborn.TaskManaging.TaskManager<TaskTypes>.TaskEventHandler(this.CustomHandleOnTask);
                    TaskManager<TaskTypes>.Instance.OnManualTask += this.CustomHandleOnTask;
                    TaskManager<TaskTypes>.Instance.OnTaskComplete += this.CustomHandleOnTask;
                    break;
                }
            case 15:
                {
                    // Reached when an upgrade is already in progress. A completed task (through
                    // HandleOnTask) or closing the fighter window can advance from here; stage 17
                    // removes both hooks.
                    SetInteractuableButtons(true);
                    RaiseEvent(15);
                    cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
                    CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f, false, 1f);
                    GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject);
                    TaskManager<TaskTypes>.Instance.OnTaskComplete += this.HandleOnTask;
                    CityHud.Instance.FighterWindow.OnClose += Resume;
                    break;
                }
            case 16:
                {
                    RaiseEvent(16);
                    Resume();
                    break;
                }
            case 17:
                {
                    CityManager.Instance.UnselectBuilding();
                    GameFSM.tutorialHelper.exception = null;
                    RaiseEvent(17);
                    CityHud.Instance.FighterWindow.OnClose -= Resume;
                    TaskManager<TaskTypes>.Instance.OnTaskComplete -= this.HandleOnTask;
                    GFFWindow.CloseAll();
                    ShowDialog(2);
                    break;
                }
            case 18:
                {
                    RaiseEvent(18);
                    // Achievement progress is reported at 100 only when the local user is
                    // authenticated; the callback result is ignored.
                    if (UnityEngine.Social.localUser.authenticated)
                    {
                        UnityEngine.Social.ReportProgress("YOUR_ACHIEVEMENT_ID", 100.0, success => { });
                    }
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.mapButton, this);
                    CityManager.Instance.UnselectBuilding();
                    GameFSM.tutorialHelper.Block3DButtons();
                    GameFSM.tutorialHelper.exception = null;
                    break;
                }
            case 19:
                {
                    RaiseEvent(19);
                    // Ends the module and flags the next action as the first one after the
                    // tutorial, for analytics.
                    EndTutorialModule();
                    EventTracker.Instance.AnalyticsData.firstActionAfterTutorial = true;
                    break;
                }
        }
    }

    /// <summary>
    /// Toggles the six selected-building buttons together. ShowSpecialArrow passes false; stages 6
    /// and 15 pass true.
    /// </summary>
    private static void SetInteractuableButtons(bool interactuable)
    {
        CityHud.Instance.buildingSelectedButtons.cancelButton.interactable = interactuable;
        CityHud.Instance.buildingSelectedButtons.infoButton.interactable = interactuable;
        CityHud.Instance.buildingSelectedButtons.specialButton.interactable = interactuable;
        CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = interactuable;
        CityHud.Instance.buildingSelectedButtons.hireGladiatorButton.interactable = interactuable;
        CityHud.Instance.buildingSelectedButtons.claimStatueButton.interactable = interactuable;
    }

    /// <summary>
    /// Segment B gets a guided path: camera, 3D arrow, then a UI arrow once the building is
    /// selected. Every other segment only gets all buttons blocked.
    /// </summary>
    private void SegmentABWhenBuild(UniqueBuildingTypes uniqueBuildingTypes)
    {
        SegmentTypes tempSegment = SegmentsBoard.Instance.CityFTUE;
        if (tempSegment == SegmentTypes.B)
        {
            m_coroutine = Tutorial.Instance.StartCoroutine(SegmentABWhenBuildAsync(uniqueBuildingTypes));
        }
        else
        {
            GameFSM.tutorialHelper.BlockAllButtons();
        }
    }

    private System.Collections.IEnumerator SegmentABWhenBuildAsync(UniqueBuildingTypes uniqueBuildingTypes)
    {
        // The building lookup and camera move are deferred until the end of the current frame.
        yield return new WaitForEndOfFrame();

        this.cachedBuilding = CityManager.Instance.FindBuilding(uniqueBuildingTypes);
        CameraBehaviour.Instance.GoTo(this.cachedBuilding.transform.position, 0.5f, false, 1f);
        GameFSM.tutorialHelper.ShowArrow3D(this.cachedBuilding.gameObject);
        // Selecting the building hands off to HandleOnTaskSegment.
        this.cachedBuilding.onSelectBuilding += HandleOnTaskSegment;
    }

    /// <summary>
    /// A task targeting a building with the prefab name of buildingToBuild goes to stage 6, and a
    /// task targeting any fighter goes to stage 16. Tasks with any other target leave every
    /// subscription in place.
    /// </summary>
    private void HandleOnTaskQuickComplete(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        Building selectedBuilding = _task.GetTarget() as Building;
        CityFighter selectedFighter = _task.GetTarget() as CityFighter;

        if (selectedBuilding != null && selectedBuilding.GetOriginalPrefabName() == buildingToBuild.GetOriginalPrefabName())
        {
            GameFSM.tutorialHelper.RestoreButtons();
            TaskManager<TaskTypes>.Instance.OnManualTask -= this.HandleOnTask;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= this.HandleOnTask;
            TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= this.HandleOnTaskQuickComplete;
            GoToStage(6);
        }
        else if (selectedFighter != null)
        {
            GameFSM.tutorialHelper.RestoreButtons();
            TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= this.HandleOnTaskQuickComplete;
            TaskManager<TaskTypes>.Instance.OnManualTask -= this.HandleOnTask;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= this.HandleOnTask;
            GoToStage(16);
        }
    }

    /// <summary>
    /// One-shot handler: it removes all three of its own subscriptions, runs HandleOnTask's checks,
    /// and then resumes whatever the task target was.
    /// </summary>
    private void CustomHandleOnTask(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        TaskManager<TaskTypes>.Instance.OnManualTask -= this.CustomHandleOnTask;
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= this.CustomHandleOnTask;
        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= this.CustomHandleOnTask;
        HandleOnTask(_task);
        this.Resume();
    }

    /// <summary>
    /// Always detaches the segment selection hook. Buttons are restored and the handler
    /// unsubscribes only when the target is the building to build (by prefab name) or any fighter.
    /// Otherwise it stays subscribed and waits for a matching task.
    /// </summary>
    private void HandleOnTask(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        if (this.cachedBuilding != null)
            this.cachedBuilding.onSelectBuilding -= this.HandleOnTaskSegment;
        Building selectedBuilding = _task.GetTarget() as Building;
        CityFighter selectedFighter = _task.GetTarget() as CityFighter;

        if ((selectedBuilding != null && selectedBuilding.GetOriginalPrefabName() == buildingToBuild.GetOriginalPrefabName()) || selectedFighter != null)
        {
            GameFSM.tutorialHelper.RestoreButtons();
            TaskManager<TaskTypes>.Instance.OnManualTask -= this.HandleOnTask;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= this.HandleOnTask;
            TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= this.HandleOnTask;
            GameFSM.tutorialHelper.EndArrowAndResume();
        }
    }

    /// <summary>
    /// Replaces the one-shot CustomHandleOnTask with the filtering HandleOnTask, so in segment B
    /// the tutorial only advances on a task for the right building or a fighter.
    /// </summary>
    private void HandleOnTaskSegment(Building building, bool check)
    {
        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += new Reborn.TaskManaging.TaskManager<TaskTypes>.TaskEventHandler(this.HandleOnTask);
        TaskManager<TaskTypes>.Instance.OnTaskComplete += this.HandleOnTask;
        TaskManager<TaskTypes>.Instance.OnManualTask += this.HandleOnTask;

        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= this.CustomHandleOnTask;
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= this.CustomHandleOnTask;
        TaskManager<TaskTypes>.Instance.OnManualTask -= this.CustomHandleOnTask;

        // The pending coroutine is stopped first, so only one coroutine is tracked in m_coroutine
        // at a time.
        if (m_coroutine != null)
            Tutorial.Instance.StopCoroutine(m_coroutine);
        m_coroutine = Tutorial.Instance.StartCoroutine(ShowSpecialArrow(building));
    }

    private System.Collections.IEnumerator ShowSpecialArrow(Building building)
    {
        // Unhooked before yielding, so reselecting the building does not start the coroutine
        // again.
        building.onSelectBuilding -= this.HandleOnTaskSegment;
        yield return new WaitForEndOfFrame();
        SetInteractuableButtons(false);
        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.hardCoinButton.buyHardButton, this, 75f);
    }

    /// <summary>
    /// Shared by stage 6 (training building) and stage 8 (residence). Selecting the building
    /// advances the tutorial. Deselecting it reruns that stage, which subscribes this handler
    /// again.
    /// </summary>
    protected void SelectedBuildingHandler(Building _building, bool _isSelected)
    {
        if (_building == this.cachedBuilding)
        {
            _building.onSelectBuilding -= this.SelectedBuildingHandler;
            if (_isSelected)
            {
                GameFSM.tutorialHelper.EndArrowAndResume(this);
            }
            else
            {
                ResetToSafeState(6, _building);
            }
        }
        else if (_building == CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE))
        {
            _building.onSelectBuilding -= this.SelectedBuildingHandler;
            if (_isSelected)
            {
                GameFSM.tutorialHelper.EndArrowAndResume(this);
            }
            else
            {
                ResetToSafeState(8, _building);
            }
        }
    }

    private void HandleOnCancelClickEvent(GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= this.HandleOnOkClickEvent;

        this.GoToStage(1);
    }

    private void HandleOnOkClickEvent(GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= this.HandleOnOkClickEvent;

        this.Resume();
    }

    /// <summary>
    /// Sets CurrentStage directly and reruns the setup without going through GoToStage; _building
    /// is not used.
    /// </summary>
    private void ResetToSafeState(int _stage, Building _building)
    {
        this.CurrentStage = _stage;
        this.UpdateStages();
    }

    /// <summary>
    /// Returns the first active LEVELING_UP task whose sourceId equals the entity's id, or null if
    /// there is none.
    /// </summary>
    public Reborn.TaskManaging.Task<TaskTypes> GetLevelingActiveTaskFromSource(AbstractEntity _source)
    {
        Reborn.TaskManaging.Task<TaskTypes> result = null;
        foreach (var item in GameFSM.TaskSaveGame.activeTasks)
        {
            if (item.Value.sourceId == _source.GetId() && item.Value.type == TaskTypes.LEVELING_UP)
            {
                result = item.Value;
                break;
            }
        }
        return result;
    }
}

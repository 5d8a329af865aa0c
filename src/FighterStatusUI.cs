/*
 * Shows a fighter's current task as an icon, a label and a live countdown, and offers a hard-coin
 * button to finish the task early. Initialize finds the first active task whose target is the
 * fighter, subscribes to the task manager's completion events and starts the countdown coroutine.
 * If no task manager exists, it reads only the task type from FighterManager and drives no timer.
 * The object hides itself when there is nothing to show, and OnDisable drops the handlers and the
 * countdown so that OnEnable can restore them. When the matching task completes, the linked
 * CombatFighterInfo is refreshed according to the task type.
 */
using Reborn.TaskManaging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterStatusUI : MonoBehaviour
{
    public Image statusIcon;

    public Text statusText;

    [SerializeField]
    private Text m_timeText;

    /// <summary>
    /// Marca si se activa cuando no tiene tareas de tipo fighter
    /// </summary>
    public bool restingIfNoTasks = false;

    private FighterData m_fighterData;
    /// <summary>
    /// The task shown, or null when none matched or the fallback path ran; the countdown, the
    /// hard-coin button and the purchase handler all read it.
    /// </summary>
    private Task<TaskTypes> m_task;

    private CombatFighterInfo m_combatFighterInfo;

    /// <summary>
    /// Handle of the running countdown; null means none is running, and OnEnable uses that to
    /// decide whether to start one.
    /// </summary>
    private Coroutine m_coroutineTimer;

    #region Initialization

    /// <summary>
    /// Set the player's status icon with the type of task assigned to it.
    /// </summary>
    /// <param name="_fighterData">Fighter whose task is shown</param>
    /// <returns>If the object was initialized</returns>
    public bool Initialize(FighterData _fighterData, CombatFighterInfo combatFighterInfo)
    {
        // Cleared first so that a task from an earlier call is not kept when no match is found
        // now.
        m_task = null;

        m_fighterData = _fighterData;

        m_combatFighterInfo = combatFighterInfo;

        // The hard-coin button stays hidden unless SetTaskType later configures it for a healing,
        // training or level-up task.
        m_combatFighterInfo.hardButton.gameObject.SetActive(false);

        if (TaskManager<TaskTypes>.Instance == null)
        {
            return OldInitialization(_fighterData);
        }

        Dictionary<string, Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetAllActiveTasks();

        if (tasks != null)
        {
            // Only the first task whose target id equals the fighter's id is used; if several
            // match, the dictionary's enumeration order decides which.
            foreach (KeyValuePair<string, Task<TaskTypes>> task in tasks)
            {
                if (task.Value.targetId == _fighterData.id)
                {
                    m_task = task.Value;
                    break;
                }
            }
        }

        // Removing the handlers first keeps a repeated Initialize from stacking a second
        // subscription of the same handler.
        UnsubscribeAll();

        if (m_task != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;

            // The countdown starts here as well as in OnEnable, because OnEnable may already have
            // run while m_task was still null. Any countdown already running is stopped first.
            if (m_coroutineTimer != null)
            {
                StopCoroutine(m_coroutineTimer);
            }
            m_coroutineTimer = StartCoroutine(UpdateTime());

            // This amounts to: show the task unless its type is NONE and resting is not wanted.
            if (m_task.type != TaskTypes.NONE || (m_task.type == TaskTypes.NONE && restingIfNoTasks))
            {
                SetTaskType(m_task.type);
                return true;
            }
        }

        // If the object was active, deactivating runs OnDisable, which also removes the handlers
        // and stops the countdown started above.
        gameObject.SetActive(false);
        return false;
    }

    private void OnEnable()
    {
        // The handlers removed in OnDisable are added again while a task is shown.
        if (m_task != null && TaskManager<TaskTypes>.Instance != null)
        {
            UnsubscribeAll();
            TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        }
        if (m_coroutineTimer == null)
        {
            m_coroutineTimer = StartCoroutine(UpdateTime());
        }
    }

    private void OnDisable()
    {
        UnsubscribeAll();

        StopAllCoroutines();
        m_coroutineTimer = null;
    }

    private IEnumerator UpdateTime()
    {
        // With no task there is nothing to count, so every coroutine on this component stops.
        if (m_task == null)
        {
            StopAllCoroutines();
            yield break;
        }

        WaitForSeconds wait = new WaitForSeconds(1);
        // The first label update happens at the end of the frame in which the coroutine started.
        yield return new WaitForEndOfFrame();

        // Refreshes the label about once a second while more than one second remains.
        while (m_task.GetRemainingSeconds() > 1)
        {
            m_timeText.text = Task<ResourceTypes>.GetFormatedDate(m_task.GetRemainingSeconds());
            yield return wait;
        }

        m_timeText.text = Task<ResourceTypes>.GetFormatedDate(m_task.GetRemainingSeconds());
        yield return wait;
        // After a final label update and one more second, the countdown itself marks the task
        // COMPLETED.
        m_task.ChangeStatus(Status.COMPLETED);
    }

    /// <summary>
    /// Fallback when no task manager exists: only the type is known, so no countdown runs and
    /// ConfigureHardCoinButton hides the button again because m_task is null.
    /// </summary>
    private bool OldInitialization(FighterData fighterData)
    {
        TaskTypes currentTask = FighterManager.Instance.GetFighterCurrentTask(fighterData);

        if (currentTask != TaskTypes.NONE || (currentTask == TaskTypes.NONE && restingIfNoTasks == true))
        {
            SetTaskType(currentTask);

            return true;
        }

        gameObject.SetActive(false);
        return false;
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Refresh the fighter info once the _task passed was completed.
    /// </summary>
    private void HandleOnTaskComplete(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        // The handler receives completions of every task, so completions for other fighters are
        // ignored and the subscription is kept.
        if (m_fighterData.id != _task.targetId)
        {
            return;
        }

        // Production tasks and the enum's default value change nothing on the fighter card, but
        // they still end the subscription below.
        if (_task.type != TaskTypes.PRODUCTION && _task.type != default(TaskTypes))
        {
            switch (_task.type)
            {
                case TaskTypes.HEALING:
                    // Healing completes by filling the life bar; training and level-up reload the
                    // card's data and restore its normal colors.
                    m_combatFighterInfo.SetLifeFull();
                    break;
                case TaskTypes.TRAINING:
                    m_combatFighterInfo.Refresh();
                    m_combatFighterInfo.SetOriginalColors();
                    break;
                case TaskTypes.LEVELING_UP:
                    m_combatFighterInfo.Refresh();
                    m_combatFighterInfo.SetOriginalColors();
                    break;
                default:
                    break;
            }

            m_combatFighterInfo.UpdateToolTip();
        }

        // Once this fighter's task completes, nothing more is listened for until the next
        // Initialize, or the next enable while a task is set.
        UnsubscribeAll();
    }

    private void UnsubscribeAll()
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
        }
    }

    #endregion

    public void SetDeadType()
    {
        // The injured state reuses the HEALING status entry for its icon and shows its own
        // localized text.
        FighterManager.FighterStatus currentStatus = FighterManager.FighterStatus.GetStatusClass(FighterManager.Instance.fightersStatus, TaskTypes.HEALING);

        statusIcon.sprite = currentStatus.icon;
        statusText.text = RebornLocalization.Get("GLADIATOR_INJURED");
        statusText.ArabicFix();

        BuildingData healingBuild = null;

        // Takes the first building whose key contains "Infirmary", in enumeration order; if none
        // exists, the time label keeps its previous text.
        foreach (KeyValuePair<string, BuildingData> keyValue in GameFSM.gameData.buildings)
        {
            if (keyValue.Key.Contains("Infirmary"))
            {
                healingBuild = keyValue.Value;
                break;
            }
        }

        if (healingBuild != null)
        {
            m_timeText.text = Task<TaskTypes>.GetFormatedDate(m_combatFighterInfo.InfirmaryBuild.GetHealingTime(m_fighterData, healingBuild));
        }

        // Unlike SetTaskType, this method activates the object itself.
        gameObject.SetActive(true);
    }

    #region Update Task Type

    /// <summary>
    /// Configure the timer text and icon with new information of the task passed
    /// </summary>
    /// <param name="_taskType">Type of the task from where the information will be extracted</param>
    public void SetTaskType(TaskTypes _taskType)
    {
        FighterManager.FighterStatus currentStatus = FighterManager.FighterStatus.GetStatusClass(FighterManager.Instance.fightersStatus, _taskType);

        // An unknown status leaves the icon and label as they were, but the button setup below
        // still runs.
        if (currentStatus != null)
        {
            statusIcon.sprite = currentStatus.icon;
            statusText.text = RebornLocalization.Get(currentStatus.key);
            statusText.ArabicFix();
        }

        // Only these three task types configure the hard-coin button; any other type leaves its
        // state unchanged.
        switch (_taskType)
        {
            case TaskTypes.HEALING:
                ConfigureHardCoinButton("Infirmary");
                break;
            case TaskTypes.TRAINING:
                ConfigureHardCoinButton("Training");
                break;
            case TaskTypes.LEVELING_UP:
                ConfigureHardCoinButton("Promote Window Quick Complete");
                break;
            default:
                break;
        }
    }

    private void ConfigureHardCoinButton(string context)
    {
        m_combatFighterInfo.hardButton.gameObject.SetActive(true);

        // In FTUE segment B, a task no longer than the segment's skip threshold is offered at a
        // cost of 0, which the button labels as free; otherwise the price comes from the remaining
        // seconds.
        if (SegmentsBoard.Instance.CityFTUE == SegmentTypes.B && m_task != null && m_task.lengthInSeconds <= SegmentsBoard.Instance.SecondsToSkipSegmentB)
        {
            m_combatFighterInfo.hardButton.Initialize(string.Empty, context, HardButtonPush, 0);
        }
        else if (m_task != null)
        {
            m_combatFighterInfo.hardButton.Initialize(m_task.GetRemainingSeconds(), string.Empty, context, HardButtonPush);
        }
        else
        {
            m_combatFighterInfo.hardButton.gameObject.SetActive(false);
        }
    }

    #endregion

    /// <summary>
    /// The hard-coin button calls this with whether the purchase went through; the click is tracked
    /// even when nothing was paid.
    /// </summary>
    private void HardButtonPush(bool _paid)
    {
        string context = "COMBAT_" + m_task.type.ToString();

        EventTracker.Instance.UIInteraction("FinishNow", context, "Fighter");

        if (_paid)
        {
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, m_combatFighterInfo.hardButton.TotalHardCost, EventTracker.ResourcesEventsTypes.SpeedUp, m_task.type.ToString());

            // Marking the task quick-completed and stopping the countdown keeps UpdateTime from
            // marking it COMPLETED later.
            m_task.ChangeStatus(Status.QUICK_COMPLETED);

            StopAllCoroutines();
        }
    }
}

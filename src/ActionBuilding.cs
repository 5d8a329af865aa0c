/*
 * Abstract base for buildings where a fighter performs a timed action that the generic task
 * manager tracks. Subclasses supply the healing limits and the check, do and start steps. The base
 * picks which task property applies and hooks task-complete and task-cancel events in Start,
 * removing them in OnDisable. It also offers helpers that quick-complete a fighter's current task,
 * count active tasks whose source is this building, and read a time bonus.
 */
using UnityEngine;
using Reborn.TaskManaging;
using UnityEngine.UI;



public abstract class ActionBuilding : Building
{
    /// <summary>
    /// Result of CanDoAction. canDoAction starts false, so a result is a refusal unless a subclass
    /// sets it true; errorMsg and errorKey carry the reason.
    /// </summary>
    public class ActionError
    {
        public bool canDoAction = false;
        public string errorMsg;
        public string errorKey = null;
    }

    [UnityEngine.Serialization.FormerlySerializedAs("taskProperty")]
    [SerializeField]    protected GFFTaskProperty taskPropertyDefault;
    [SerializeField]    protected GFFTaskProperty taskPropertyTestB;

    /// <summary>
    /// When the SegmentsBoard singleton exists, it chooses between the default and the alternate
    /// property. Without it the default is returned, so scenes lacking the board still get a
    /// property.
    /// </summary>
    public GFFTaskProperty  taskProperty
    {
        get
        { 
            if (SegmentsBoard.Instance != null)
            {
                return SegmentsBoard.GetActionBuildingTaskProperty<TaskTypes>(SegmentsBoard.Instance.TaskTimes, taskPropertyDefault, taskPropertyTestB) as GFFTaskProperty;
            }else
            {
                return taskPropertyDefault;
            }
        }
    }


    protected CityFighter currentGladiator;

    public abstract int GetMaxGladiatorsHealing();
    public abstract int GetMaxGladiatorsHealing(int _level);
    public abstract ActionError CanDoAction(CityFighter _gladiator, string _context, bool _showErrors = true);
    public abstract void DoAction(CityFighter _gladiator, string _context, Slider _taskBar = null);
    public abstract void StartAction(CityFighter _gladiator, float _time, GFFResourcesCollection _cost, Slider _taskBar, bool _paidWithHardCoins, int _hardCoins, string _context, bool consumable = false);

    protected override void Start()
    {
        base.Start();

        // Paired with the removals in OnDisable.
        TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnTaskCancel += HandleOnTaskCancel;
    }

    public virtual void OnDisable()
    {
        // The null check covers teardown when the task manager may already be gone.
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskCancel -= HandleOnTaskCancel;

        }
    }

    protected virtual void HandleOnTaskCancel(Task<TaskTypes> _task)
    {
        // Both handlers act only on tasks that are not PRODUCTION or NONE and whose source is this
        // building; overrides can extend them.
        if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.NONE)
        {
            if (_task.GetSource() == this)
            {
            }
        }
    }

    protected virtual void HandleOnTaskComplete(Task<TaskTypes> _task)
    {
        if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.NONE)
        {
            if (_task.GetSource() == this)
            {
            }
        }
    }

    /// <summary>
    /// Returns silently when the task manager, the fighter or its current task is missing.
    /// Otherwise it looks the task up by id in the manager and marks it quick-completed.
    /// </summary>
    public void QuickCompleteAction(CityFighter _gladiator)
    {
        if (TaskManager<TaskTypes>.Instance == null)
            return;

        if (_gladiator == null)
            return;

        if (_gladiator.GetCurrentTask() == null)
            return;

        TaskManager<TaskTypes>.Instance.GetTask(_gladiator.GetCurrentTask().GetId()).ChangeStatus(Status.QUICK_COMPLETED);
    }

    public int GetActiveActionsInThisBuilding(TaskTypes _taskType)
    {
        return TaskManager<TaskTypes>.Instance.CountActiveTasksFromSource(this, _taskType);
    }

    public float GetTotalBonus(BonusTypes _bonusType)
    {
        return GetTimeBonusReduction(_bonusType);
    }

    /// <summary>
    /// Starts at 1, so the result is a neutral multiplier when there is no bonus. If GetBonus
    /// reports a bonus, its out value replaces the 1.
    /// </summary>
    protected virtual float GetTimeBonusReduction(BonusTypes _bonusType)
    {
        float timeBonus = 1, statueTimeReduction = 1;
        if (GetBonus(_bonusType, true,false, out statueTimeReduction))
        {
            timeBonus = statueTimeReduction;
        }
        return timeBonus;
    }

	
}

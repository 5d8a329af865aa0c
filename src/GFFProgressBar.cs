/*
 * Shows a progress bar over an entity for the shortest of its primary tasks, and can swap to a
 * secondary list of tasks through a switch button. InitBar stores both lists, picks the task to
 * show, records the bar in a static map keyed by entity id and opens it over the entity. While
 * enabled, the bar listens to task manager events and polls once a second. It also follows change
 * notifications from the selected task to update the slider and time label. When a task finishes,
 * it is removed from the lists and the bar is set up again with what remains, or reset and hidden
 * when nothing is left.
 */
using System.Collections.Generic;
using DG.Tweening;
using Reborn.Services.Localization;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class GFFProgressBar : GFFUIFloat
{
    public delegate void TaskSwitchHandler(Task<TaskTypes> _newTask);
    /// <summary>
    /// Raised after the switch button changes which list is shown, with the newly selected task.
    /// </summary>
    public event TaskSwitchHandler OnTaskSwitch;

    public RebornButton taskSwitchButton;

    public Image icon1;
    public Image icon2;
    public Text textLabel;
    public Text qty1;
    public Text qty2;

    private Slider mySlider;
    /// <summary>
    /// Holds a reference to either primaryTasks or secondaryTasks, so SecondaryTaskIconClicked can
    /// tell by reference which list is showing.
    /// </summary>
    private List<Task<TaskTypes>> activeTasks;
    private List<Task<TaskTypes>> primaryTasks;
    private List<Task<TaskTypes>> secondaryTasks;
    private Task<TaskTypes> selectedTask;

    /// <summary>
    /// Shared by every instance: maps an entity id to its floating bar so EntityHasAProgressBar can
    /// find it.
    /// </summary>
    private static Dictionary<string, GFFProgressBar> entitiesWithProgressBar = new Dictionary<string, GFFProgressBar>();

    public bool isSingleTask;

    private AbstractEntity source;
    private string sourceId;

    /// <summary>
    /// False when icon2 is missing or is the same Image as icon1; then the secondary sprite is
    /// never set and the switch button cannot move to the secondary list.
    /// </summary>
    private bool secondaryIcon
    {
        get { return icon1 != icon2 && icon2 != null; }
    }

    protected override void Awake()
    {
        base.Awake();
        Setup();
    }

    /// <summary>
    /// The null check makes repeat calls cheap. The first call also hides the object, and a later
    /// Open activates it again.
    /// </summary>
    private void Setup()
    {
        if (mySlider == null)
        {
            mySlider = GetComponent<Slider>();
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Without a task manager the bar cannot follow any task, so it hides and clears its state.
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
            // Manual tasks are treated like completed ones and both go through TaskFinished.
            TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskCancel += HandleOnTaskCancel;
        }
        else
        {
            gameObject.SetActive(false);
            Reset();
        }

        if (taskSwitchButton != null)
        {
            taskSwitchButton.OnClickEvent += SecondaryTaskIconClicked;
        }

        // Polls progress from the start and then every second, alongside the selected task's own
        // change events.
        InvokeRepeating("ManualUpdate", 0f, 1f);
    }

    void OnDisable()
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskCancel -= HandleOnTaskCancel;
        }

        if (taskSwitchButton != null)
        {
            taskSwitchButton.OnClickEvent -= SecondaryTaskIconClicked;
        }

        if (selectedTask != null)
        {
            // Stops the selected task from updating a bar that is hidden.
            selectedTask.OnTaskChange -= OnTaskChanged;
        }

        CancelInvoke("ManualUpdate");
    }

    void OnDestroy()
    {
        if (floating && !string.IsNullOrEmpty(sourceId))
        {
            entitiesWithProgressBar.Remove(source.GetId());
        }

        Unsuscribe();
    }

    private void Unsuscribe()
    {
    }

    /// <summary>
    /// If the selected task stopped progressing while the bar was closed, it is handled as finished
    /// as soon as the bar opens.
    /// </summary>
    public override void Open(Transform _target)
    {
        base.Open(_target);

        if (selectedTask != null && selectedTask.status != Status.PROGRESS)
        {
            TaskFinished(selectedTask);
        }
    }

    public void InitBar(AbstractEntity _source, Task<TaskTypes> _task)
    {
        var list = new List<Task<TaskTypes>>();
        list.Add(_task);
        InitBar(_source, list);
    }

    /// <summary>
    /// The lists are kept by reference, and TaskFinished and GetFirstTask remove items from them
    /// and sort them in place. An empty or null primary list is replaced by the secondary list.
    /// When both are empty, the bar resets and returns without opening.
    /// </summary>
    public void InitBar(AbstractEntity _source, List<Task<TaskTypes>> _tasks, List<Task<TaskTypes>> _secondaryTasks = null)
    {
        source = _source;
        sourceId = source.GetId();
        Setup();

        primaryTasks = _tasks;
        secondaryTasks = _secondaryTasks;

        if (primaryTasks == null || (primaryTasks != null && primaryTasks.Count == 0))
        {
            if (_secondaryTasks != null && _secondaryTasks.Count > 0)
            {
                primaryTasks = _secondaryTasks;
                secondaryTasks = null;
            }
            else
            {
                Reset();
                return;
            }
        }

        // For example, primary [A] with no secondary list gives a single-task bar: the secondary
        // icon's parent is hidden and the switch button cannot be pressed.
        isSingleTask = secondaryTasks == null || (secondaryTasks != null && secondaryTasks.Count == 0);

        if (icon2 != null)
            icon2.transform.parent.gameObject.SetActive(!isSingleTask);

        if (isSingleTask)
        {
            if (taskSwitchButton != null)
                taskSwitchButton.interactable = false;
        }
        else
        {
            if (taskSwitchButton != null)
                taskSwitchButton.interactable = true;

            if (secondaryIcon)
            {
                ConfigureTaskIcon(secondaryTasks, false);
            }
        }

        SetActiveTask(primaryTasks);

        // Only floating bars are recorded, and the first bar recorded for an id is kept.
        if (floating && !entitiesWithProgressBar.ContainsKey(source.GetId()))
        {
            entitiesWithProgressBar.Add(source.GetId(), this);
        }

        Open(source.transform);
    }

    void ManualUpdate()
    {
        if (activeTasks != null && selectedTask != null)
        {
            ManualUpdate(selectedTask);
        }
    }

    /// <summary>
    /// Slider value comes from the task's progress and the label from its formatted time.
    /// </summary>
    void ManualUpdate(Task<TaskTypes> _task)
    {
        if (activeTasks != null)
        {
            mySlider.value = _task.GetProgress();
            textLabel.text = _task.GetAutoFormatedDate();
        }
    }

    void SecondaryTaskIconClicked(GameObject _source)
    {
        if (isSingleTask)
        {
            return;
        }

        // Toggles lists. If primary is showing, secondary becomes active and the primary list
        // fills the secondary icon. In every other case, including when secondaryIcon is false,
        // primary is shown again.
        if (activeTasks != secondaryTasks && secondaryIcon)
        {
            SetActiveTask(secondaryTasks);
            ConfigureTaskIcon(primaryTasks, false);
        }
        else
        {
            SetActiveTask(primaryTasks);
            ConfigureTaskIcon(secondaryTasks, false);
        }

        if (OnTaskSwitch != null)
        {
            OnTaskSwitch(selectedTask);
        }
    }

    /// <summary>
    /// The list must not be empty, because GetFirstTask reads element 0. The change subscription
    /// moves from the old selected task to the new one, so only one task notifies the bar.
    /// </summary>
    private void SetActiveTask(List<Task<TaskTypes>> _tasks)
    {
        Setup();

        activeTasks = _tasks;

        if (selectedTask != null)
        {
            selectedTask.OnTaskChange -= OnTaskChanged;
        }

        selectedTask = GetFirstTask(_tasks);

        selectedTask.OnTaskChange += OnTaskChanged;

        ConfigureTaskIcon(_tasks, true);
    }

    /// <summary>
    /// Primary mode fills the slider, label, icon1 and qty1. Secondary mode fills icon2 (when
    /// secondaryIcon is true) and qty2. The icon comes from the task properties cast to
    /// GFFTaskProperty.
    /// </summary>
    private void ConfigureTaskIcon(List<Task<TaskTypes>> _tasks, bool _primary)
    {
        var task = GetFirstTask(_tasks);
        var taskProperty = task.GetTaskProperties() as GFFTaskProperty;

        if (_primary)
        {
            mySlider.value = task.GetProgress();
            textLabel.text = task.GetAutoFormatedDate();
            icon1.sprite = taskProperty.icon;
            SetTasksQty(qty1, _tasks.Count);
        }
        else
        {
            if (secondaryIcon)
            {
                icon2.sprite = taskProperty.icon;
            }

            SetTasksQty(qty2, _tasks.Count);
        }
    }

    void HandleOnTaskComplete(Task<TaskTypes> _task)
    {
        TaskFinished(_task);
    }

    void HandleOnTaskCancel(Task<TaskTypes> _task)
    {
        TaskFinished(_task);
    }

    /// <summary>
    /// Hides the bar when its own building is selected.
    /// </summary>
    void HandleOnSelectedBuilding(Building _building)
    {
        if (activeTasks != null && source == _building)
        {
            Close();
        }
    }

    /// <summary>
    /// Sets the bar up again from the stored lists when its building is deselected.
    /// </summary>
    void HandleOnUnselectBuilding(Building _building)
    {
        if (activeTasks != null && source == _building)
        {
            InitBar(source, primaryTasks, secondaryTasks);
        }
    }

    void OnTaskChanged(Task<TaskTypes> _task)
    {
        ManualUpdate(_task);
    }

    void TaskFinished(Task<TaskTypes> _task)
    {
        if (primaryTasks != null && primaryTasks.Contains(_task))
        {
            primaryTasks.Remove(_task);
        }

        if (secondaryTasks != null && secondaryTasks.Contains(_task))
        {
            secondaryTasks.Remove(_task);
        }

        if (primaryTasks.Count == 0)
        {
            if (secondaryTasks != null && secondaryTasks.Count > 0)
            {
                InitBar(source, secondaryTasks);
            }
            else
            {
                // No tasks remain, so the entity's registry entry is removed before the bar
                // resets.
                if (entitiesWithProgressBar != null && !string.IsNullOrEmpty(sourceId) && entitiesWithProgressBar.ContainsKey(sourceId))
                {
                    entitiesWithProgressBar.Remove(sourceId);
                }

                Reset();
            }
        }

        if ((secondaryTasks != null && secondaryTasks.Count == 0) || secondaryTasks == null)
        {
            if (primaryTasks != null && primaryTasks.Count != 0)
            {
                InitBar(source, primaryTasks);
            }
        }
        else if (primaryTasks != null && primaryTasks.Count != 0)
        {
            InitBar(source, primaryTasks, secondaryTasks);
        }
    }

    /// <summary>
    /// Clears the source and selection, then hides the bar. Disabling then runs OnDisable, which
    /// drops the event subscriptions.
    /// </summary>
    public void Reset()
    {
        source = null;
        sourceId = null;
        selectedTask = null;
        Unsuscribe();

        Close();
    }

    public bool HasAnActiveTask()
    {
        return selectedTask != null && selectedTask.status == Status.PROGRESS;
    }

    /// <summary>
    /// Returns null when the entity has no recorded bar.
    /// </summary>
    public static GFFProgressBar EntityHasAProgressBar(AbstractEntity _entity)
    {
        GFFProgressBar foundEntityBar = null;
        entitiesWithProgressBar.TryGetValue(_entity.GetId(), out foundEntityBar);
        return foundEntityBar;
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public Task<TaskTypes> GetSelectedTask()
    {
        return selectedTask;
    }

    /// <summary>
    /// A count of 0 or 1 hides the label; for example, 3 shows "x3".
    /// </summary>
    private void SetTasksQty(Text _text, int _qty)
    {
        if (_text != null)
            if (_qty <= 1)
            {
                _text.gameObject.SetActive(false);
            }
            else
            {
                _text.gameObject.SetActive(true);
                _text.text = "x" + _qty;
            }
    }

    /// <summary>
    /// Sorts the given list in place by ascending GetLength and returns the shortest task. For
    /// example, lengths [30, 10] become [10, 30] and the task of length 10 is returned. An empty
    /// list throws.
    /// </summary>
    private Task<TaskTypes> GetFirstTask(List<Task<TaskTypes>> _tasks)
    {
        _tasks.Sort((Task<TaskTypes> x, Task<TaskTypes> y) => { return (int) (x.GetLength() - y.GetLength()); });
        return _tasks[0];
    }
}

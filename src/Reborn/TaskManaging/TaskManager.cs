using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Reborn.TaskManaging 
{
	/// <summary>
	/// A manager that control tasks
	/// </summary>
	public class TaskManager<T> : MonoBehaviour where T : struct, IConvertible // enforcing enum
	{
		/// <summary>
		/// The instance.
		/// </summary>
		public static TaskManager<T> Instance { get; private set; }

		/// <summary>
		/// The cheat mode.
		/// </summary>
		public bool cheatMode;

		/// <summary>
		/// The resources path of the task properties to load.
		/// </summary>
		public string pathTaskProperties;

		/// <summary>
		/// The evaluate interval, not used if you want to evaluate manual
		/// </summary>
		[Range(0.01f, 120f)]
		public float evaluateInterval = 1 /* seconds */;
		/// <summary>
		/// The task manager data.
		/// </summary>
		public TaskManagerData<T> taskManagerData = new TaskManagerData<T>();
		private List<string> taskToProcess = new List<string>();
		/// <summary>
		/// The task properties collection.
		/// </summary>
		public Dictionary<string, TaskProperties<T>> taskPropertiesCollection = new Dictionary<string, TaskProperties<T>>();

		private float elapsedTime;

		public string completePath;

		public delegate void TaskEventHandler(Task<T> _task);
		/// <summary>
		/// Subscribe to task complete
		/// </summary>
		public event TaskEventHandler OnTaskComplete;
		/// <summary>
		/// Subscribe to task quickcomplete
		/// </summary>
		public event TaskEventHandler OnTaskQuickComplete;
		/// <summary>
		/// Subscribe to task cancel
		/// </summary>
		public event TaskEventHandler OnTaskCancel;
		/// <summary>
		/// Subscribe to an added task event
		/// </summary>
		public event TaskEventHandler OnTaskAdded;
		/// <summary>
		/// Subscribe to task waiting completion
		/// </summary>
		public event TaskEventHandler OnManualTask;

		/// <summary>
		/// Cheat mode is forced off outside debug builds, so the shortened task times in CreateTask
		/// never apply in release builds.
		/// </summary>
		protected virtual void Awake() {
			if (!Debug.isDebugBuild) {
				// set to false for production
				cheatMode = false;
			}

			TaskManager<T>.Instance  = this;
			elapsedTime = 0;
		}

		void Update() {
			// Scaled by timeScale, so evaluation slows or stops when game time does; task progress
			// itself still follows server time.
			elapsedTime += Time.deltaTime * Time.timeScale;
			if (elapsedTime >= evaluateInterval) {
				elapsedTime = 0;
				_EvaluateTasks();
			}
		}

		protected virtual void OnDestroy() {
			TaskManager<T>.Instance  = null;
			OnTaskAdded = null;
			OnTaskComplete = null;
			OnTaskCancel = null;
			OnTaskQuickComplete = null;
			OnManualTask = null;
		}

		/// <summary>
		/// Load the specified _data and _gameEntities.
		/// </summary>
		/// <param name="_data">_data.</param>
		/// <param name="_gameEntities">_game entities.</param>
		public TaskManagerData<T> Load(TaskManagerData<T> _data, Dictionary<String, AbstractEntity> _gameEntities) {
			taskManagerData = _data;
			LoadTaskPropertiesCollection();
			List<String> tKeysToRemove = new List<String>();

			foreach (var item in taskManagerData.activeTasks) {
				String tTargetId = item.Value.targetId;
				String tSourceId = item.Value.sourceId;
				String tPropertyId = item.Value.propertyId;


				// Remove inexistant target
				if (!_gameEntities.ContainsKey(tTargetId)) {
					tKeysToRemove.Add(item.Key);
					continue;
				}

				AbstractEntity tTarget = _gameEntities[tTargetId];

				// Remove inexistant source
				AbstractEntity tSource = null;
				if (!string.IsNullOrEmpty(tSourceId))
				{

					if (!_gameEntities.ContainsKey(tSourceId))
					{
						tKeysToRemove.Add(item.Key);
						continue;
					}
					tSource = _gameEntities[tSourceId];
				}

				TaskProperties<T> tTaskProperties = null;
				if(!string.IsNullOrEmpty(tPropertyId))
				{
					// A property id absent from the loaded collection throws here.
					tTaskProperties = taskPropertiesCollection[tPropertyId];
				}

				item.Value.Initialize(tTarget, tSource, tTaskProperties);
			}

			foreach (string tKey in tKeysToRemove) {
				taskManagerData.RemoveActiveTask (tKey);
			}

			return taskManagerData;
		}

		private void LoadTaskPropertiesCollection() {
			// Properties load from Resources once; an already-filled collection is kept even when
			// the path changes.
			if (taskPropertiesCollection == null || taskPropertiesCollection.Count == 0) {
				if (string.IsNullOrEmpty (pathTaskProperties)) {
					return;
				}

				TaskProperties<T>[] tTaskArray = Resources.LoadAll<TaskProperties<T>>(pathTaskProperties);
				foreach (TaskProperties<T> item in tTaskArray) {
					taskPropertiesCollection[item.GetId()] = item;
				}
			}
		}
		/// <summary>
		/// Resets the task manager.
		/// </summary>
		public void ResetTaskManager() {
			taskToProcess.Clear();
			taskPropertiesCollection.Clear();
		}

		public void ClearSubscriptions()
		{
			OnTaskAdded = null;
			OnTaskComplete = null;
			OnTaskCancel = null;
			OnTaskQuickComplete = null;
			OnManualTask = null;
		}

		/// <summary>
		/// Evaluates this task
		/// </summary>
		public void _EvaluateTasks()
		{
			taskToProcess.Clear();
			var tActiveTasks = GetAllActiveTasks().Values;
			int tcount = tActiveTasks.Count;
			for ( int i = 0; i < tcount; i++)
			{
				// ElementAt on dictionary values walks from the start on each call, so this loop
				// is quadratic in the number of tasks.
				var task = tActiveTasks.ElementAt(i); // index access

				// A null entry ends the whole evaluation, not just this item.
				if(task == null)
					return;

				if (task.autoComplete)
				{
					if (task.GetProgress() >= 1f)
					{
						task.ChangeStatus(Status.COMPLETED, false);
					}
				}
				else
				{
					// The status check makes OnManualTask fire only once per task.
					if (task.GetProgress() >= 1f && task.status == Status.PROGRESS)
					{
						task.ChangeStatus(Status.WAITING_MANUAL_COMPLETE, false);
						if (OnManualTask != null)
						{
							OnManualTask(task);
						}
					}
				}

				switch (task.status)
				{
				case Status.PROGRESS:
				case Status.COMPLETED:
				case Status.CANCELLED:
				case Status.QUICK_COMPLETED:
					taskToProcess.Add(task.GetId());
					break;
				default:
					break;
				}
			}

			foreach (string key in taskToProcess)
			{
				Task<T> tTask = GetAllActiveTasks()[key];
				TaskProperties<T> tProperties = tTask.GetTaskProperties();

				switch (tTask.status)
				{
				case Status.COMPLETED:
					CompleteTask(key, tTask, tProperties);
					break;
				case Status.CANCELLED:
					CancelTask(key, tTask, tProperties);
					break;
				case Status.QUICK_COMPLETED:
					QuickCompleteTask(key, tTask, tProperties);
					break;
				}
			}
		}

		/// <summary>
		/// Creates a task.
		/// </summary>
		/// <returns>The task created</returns>
		/// <param name="_target">This target of the task</param>
		/// <param name="_time">The time to complete the task</param>
		/// <param name="_type">A type for the task</param>
		/// <param name="_taskProperties">Aditional properties for te task</param>
		/// <param name="_autoComplete">True if no requirements are needed to complete a task</param>
		/// <param name="_source">A piontial source of the task</param>
		public Task<T> CreateTask(AbstractEntity _target, double _time, T _type, bool _autoComplete = true, TaskProperties<T> _taskProperties = null, bool _pauseOtherTasks = false, AbstractEntity _source = null) {
			// In cheat mode every new task lasts two seconds.
			if(cheatMode) {
				_time = 2f;
			}
			List<Task<T>> tCurrentActiveTasks = GetActiveTasks(_target, Status.PROGRESS);
			int tCurrentNumberOfTargetActiveTask = tCurrentActiveTasks.Count;
			int tAllowedMaxActiveTasks = _target.GetMaxActivesTasks();
 
			// Only PROGRESS tasks count toward the target's limit; paused or waiting ones do not
			// block a new task.
			if(tCurrentNumberOfTargetActiveTask < tAllowedMaxActiveTasks) {
				Task<T> tNewTask = new Task<T>( _target, _time, _type, _autoComplete, _taskProperties, _source );
				GetAllActiveTasks().Add(tNewTask.GetId(), tNewTask);

				if (tCurrentNumberOfTargetActiveTask > 0) {
					tCurrentActiveTasks = GetActiveTasks(_target);
					tCurrentNumberOfTargetActiveTask = tCurrentActiveTasks.Count;
					tCurrentActiveTasks.Remove(tNewTask);
					if (_pauseOtherTasks) {
						// The new task is left out of the list, so the last of the target's other
						// tasks is paused; which one that is depends on dictionary enumeration order.
						tCurrentActiveTasks[tCurrentNumberOfTargetActiveTask - 2].ChangeStatus(Status.PAUSED, true);
					}
				}


				if(OnTaskAdded != null)
					OnTaskAdded(tNewTask);

				return tNewTask;
            }
            // Null means the target is already at its limit of running tasks.
            return null;
        }

		/// <summary>
		/// Removes the active task.
		/// </summary>
		/// <param name="_keyTask">Task key.</param>
		void RemoveActiveTask(string _keyTask) {
			GetAllActiveTasks().Remove(_keyTask);
		}

		/// <summary>
		/// Works like entities queue
		/// </summary>
		/// <param name="_target">Target.</param>
		void ActiveNextTask(AbstractEntity _target) {
			if(_target == null) {
				return;
			}
			if (GetActiveTasks(_target).Count > 0) {
				GetActiveTasks(_target)[0].ChangeStatus(Status.PROGRESS, false);
			}
		}

		/// <summary>
		/// Quicks the complete task.
		/// </summary>
		/// <param name="_key">Key.</param>
		/// <param name="_task">Task.</param>
		void QuickCompleteTask(string _key, Task<T> _task, TaskProperties<T> _properties) {
			// Progress is set to 1 before removal so listeners see a finished task; both
			// quick-complete and complete events fire, in that order.
			_task.SetProgress(1f);
			RemoveActiveTask(_key);
			ActiveNextTask(_task.GetTarget());
			
			if (_properties != null) {
				_properties.DoTaskAction(_task);
			}
			if(OnTaskQuickComplete != null) {
				OnTaskQuickComplete(_task);
			}
			if(OnTaskComplete != null) {
				OnTaskComplete(_task);
			}
		}


		/// <summary>
		/// Cancels the task.
		/// </summary>
		/// <param name="_key">Key.</param>
		/// <param name="_task">Task.</param>
		void CancelTask(string _key, Task<T> _task, TaskProperties<T> _properties) {
			RemoveActiveTask(_key);
			ActiveNextTask(_task.GetTarget());

			if(OnTaskCancel != null) {
				OnTaskCancel(_task);
			}
		}

		/// <summary>
		/// Completes the task.
		/// </summary>
		/// <param name="_key">Key.</param>
		/// <param name="_task">Task.</param>
		void CompleteTask(string _key, Task<T> _task, TaskProperties<T> _properties) {
			// The task leaves the active list and the next one starts before the property action
			// and listeners run, so they see the updated queue.
			RemoveActiveTask(_key);
			ActiveNextTask(_task.GetTarget());

			if (_properties != null) {
				_properties.DoTaskAction(_task);
			}

			if(OnTaskComplete != null) {
				OnTaskComplete(_task);
			}
		}

		/// <summary>
		/// Pauses all active tasks.
		/// </summary>
		public void PauseAllTasks() {
			var tActiveTasks = GetAllActiveTasks();
			foreach (string lActiveTasksKey in tActiveTasks.Keys) {

				if ( tActiveTasks[lActiveTasksKey].status == Status.PROGRESS)
				{
					tActiveTasks[lActiveTasksKey].ChangeStatus(Status.PAUSED, false);
				}
			}
		}

		public void UnpauseAllTasks() {
			var tActiveTasks = GetAllActiveTasks();
			foreach (string lActiveTasksKey in tActiveTasks.Keys) {

				if ( tActiveTasks[lActiveTasksKey].status == Status.PAUSED)
				{
					tActiveTasks[lActiveTasksKey].ChangeStatus(Status.PROGRESS, false);
				}
			}
		}

		/// <summary>
		/// Gets the task corresponding to the passed taskId
		/// </summary>
		/// <returns>The task.</returns>
		/// <param name="_taskId">Task identifier.</param>
		public Task<T> GetTask(string _taskId) {
			var tActiveTasks = GetAllActiveTasks();
			if (tActiveTasks.ContainsKey(_taskId)) {
				return tActiveTasks[_taskId];
			}
			return null;
		}

		/// <summary>
		/// Gets all active tasks.
		/// </summary>
		/// <returns>All active tasks.</returns>
		public Dictionary<string, Task<T>> GetAllActiveTasks() {
			return taskManagerData.activeTasks;
		}

		/// <summary>
		/// Gets the completed tasks.
		/// </summary>
		/// <returns>The completed tasks.</returns>
		public Dictionary<string, Task<T>> GetCompletedTasks() {
			return taskManagerData.completedTasks;
		}

		/// <summary>
		/// Gets the active tasks.
		/// </summary>
		/// <returns>The active tasks.</returns>
		/// <param name="_target">Target.</param>
		public List<Task<T>> GetActiveTasks(AbstractEntity _target) {
			List<Task<T>> tResultList = new List<Task<T>>();
			foreach (Task<T> item in GetAllActiveTasks().Values) {
				if (item.GetTarget() != null) {
					if (item.GetTarget().GetId() == _target.GetId()) {
						if (item.status == Status.PROGRESS
						    || item.status == Status.PAUSED
						    || item.status == Status.FREEZED
						    || item.status == Status.WAITING_MANUAL_COMPLETE) {
							tResultList.Add(item);
						}
					}
				}
			}
			return tResultList;
		}

		/// <summary>
		/// Gets the active tasks.
		/// </summary>
		/// <returns>The active tasks.</returns>
		/// <param name="_type">Type.</param>
		public List<Task<T>> GetActiveTasks(T _type) {
			List<Task<T>> tResultList = new List<Task<T>>();
			foreach (Task<T> item in GetAllActiveTasks().Values){
				if (item.type.Equals( _type) ) {
					tResultList.Add(item);
				}
			}
			return tResultList;
		}

		/// <summary>
		/// Gets the active tasks.
		/// </summary>
		/// <returns>The active tasks.</returns>
		/// <param name="_target">Target.</param>
		/// <param name="_status">Status.</param>
		public List<Task<T>> GetActiveTasks(AbstractEntity _target, Status _status) {
			List<Task<T>> tResultList = new List<Task<T>>();
			foreach (Task<T> item in GetAllActiveTasks().Values) {
				if (item != null && _target != null && item.GetTarget() != null && item.GetTarget().GetId() == _target.GetId() && item.status == _status){
					tResultList.Add(item);
				}
			}
			return tResultList;
		}

		/// <summary>
		/// Gets the active tasks.
		/// </summary>
		/// <returns>The active tasks.</returns>
		/// <param name="_target">Target.</param>
		/// <param name="_type">Type.</param>
		public List<Task<T>> GetActiveTasks(AbstractEntity _target, T _type) {
			List<Task<T>> tResultList = new List<Task<T>>();

			foreach (Task<T> item in GetAllActiveTasks().Values) {
				if (item != null
				    && _target != null
				    && item.GetTarget() != null
				    && item.GetTarget().GetId() == _target.GetId()
				    && item.type.Equals( _type) ) {
					if (item.status == Status.PROGRESS
					    || item.status == Status.PAUSED
					    || item.status == Status.FREEZED
					    || item.status == Status.WAITING_MANUAL_COMPLETE) {
						tResultList.Add(item);
					}
				}
			}
			return tResultList;
		}

		/// <summary>
		/// Gets the active task for the tiven type
		/// </summary>
		/// <returns>The task.</returns>
		/// <param name="_target">The target this task belongs to. Not to be confused with sourceID.</param>
		/// <param name="_type">Task type</param>
		public Task<T> GetFirstActiveTask(AbstractEntity _target, T _type) {
			return GetFirstActiveTaskImpl(_target, _type);
		}

		/// <summary>
		/// Gets the active task for the given target of type _type
		/// </summary>
		/// <returns>The task.</returns>
		/// <param name="_target">Target.</param>
		/// <param name="_type">Type.</param>
		protected Task<T> GetFirstActiveTaskImpl(AbstractEntity _target, T _type) {
			if (_target == null) {
				return null;
			}
			// Returns the first match in dictionary order; with several matching tasks which one
			// comes first is not fixed by the code.
			foreach (Task<T> item in GetAllActiveTasks().Values) {
				if (item.GetTarget() != null
				    && item.GetTarget().GetId() == _target.GetId()
				    && item.type.Equals( _type) ) {
					if (item.status == Status.PROGRESS
					    || item.status == Status.PAUSED
					    || item.status == Status.FREEZED
					    || item.status == Status.WAITING_MANUAL_COMPLETE) {
						return item;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Determines whether the specified _target has an active task of type _taskType.
		/// </summary>
		/// <returns><c>true</c> if the specified _target has an active task of type _taskType; otherwise, <c>false</c>.</returns>
		/// <param name="_target">_target.</param>
		/// <param name="_taskType">_task type.</param>
		public bool HasTaskType(AbstractEntity _target, T _taskType) {
			return GetFirstActiveTask(_target, _taskType) != null;
		}

		public bool IsFirstActiveTaskProgressGreaterOrEqualThan (AbstractEntity _target, T _type, float _progress) {
			var targetTask = GetFirstActiveTaskImpl(_target, _type);
			return targetTask != null && targetTask.GetProgress() >= _progress;
		}

		/// <summary>
		/// Gets the active tasks of the given source
		/// </summary>
		/// <returns>The tasks.</returns>
		/// <param name="_source">The source tasks belongs to. Not to be confused with targetID.</param>
		public List<Task<T>> GetActiveTasksFromSource(AbstractEntity _source) {
			List<Task<T>> tResultList = new List<Task<T>>();
			foreach (Task<T> item in GetAllActiveTasks().Values) {
				if (item.GetSource() == null)
					continue;
				if (item.GetSource().GetId() == _source.GetId()) {
					if (item.status == Status.PROGRESS
					    || item.status == Status.PAUSED
					    || item.status == Status.FREEZED
					    || item.status == Status.WAITING_MANUAL_COMPLETE) {
						tResultList.Add(item);
					}
				}
			}
			return tResultList;
		}

		/// <summary>
		/// Gets the active tasks from source.
		/// </summary>
		/// <returns>The active tasks from source.</returns>
		/// <param name="_source">Source.</param>
		/// <param name="_type">Type.</param>
		public List<Task<T>> GetActiveTasksFromSource(AbstractEntity _source, T _type) {
			return GetActiveTasksFromSourceImpl(_source, _type);
		}

		/// <summary>
		/// Counts the active tasks from source.
		/// </summary>
		/// <returns>The active tasks from source.</returns>
		/// <param name="_source">Source.</param>
		/// <param name="_type">_type</param>
		public int CountActiveTasksFromSource(AbstractEntity _source, T _type) {
			return GetActiveTasksFromSourceImpl(_source, _type).Count;
		}

		protected List<Task<T>> GetActiveTasksFromSourceImpl(AbstractEntity _source, T _type) {
			List<Task<T>> tResultList = new List<Task<T>>();
			foreach (Task<T> item in GetAllActiveTasks().Values) {
				if (item.GetSource() == null)
					continue;
				if (item.GetSource().GetId() == _source.GetId()
				    && item.type.Equals( _type) ) {
					if (item.status == Status.PROGRESS
					    || item.status == Status.PAUSED
					    || item.status == Status.FREEZED
					    || item.status == Status.WAITING_MANUAL_COMPLETE) {
						tResultList.Add(item);
					}
				}
			}
			return tResultList;
		}

		/// <summary>
		/// Gets all targets.
		/// </summary>
		/// <returns>The all targets.</returns>
		public List<AbstractEntity> GetAllTargets() {
			List<AbstractEntity> tResultList = new List<AbstractEntity>();
			foreach (Task<T> item in GetAllActiveTasks().Values) {
				if (item.GetTarget() != null) {
					if (!tResultList.Contains(item.GetTarget())) {
						tResultList.Add(item.GetTarget());
					}
				}
			}
			return tResultList;
		}
	}
}

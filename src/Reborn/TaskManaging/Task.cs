using System;
using UnityEngine;

namespace Reborn.TaskManaging {
	/// <summary>
	/// Class that represent an task. It containts all necessary data to performs time based tasks
	/// </summary>
	public class Task<T>
		where T : struct, IConvertible // enforcing enum
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public string id;
		/// <summary>
		/// The length in seconds.
		/// </summary>
		public double lengthInSeconds;
		/// <summary>
		/// The creation date.
		/// </summary>
		public System.DateTime creationDate;
		/// <summary>
		/// The start date.
		/// </summary>
		public System.DateTime startDate;
		/// <summary>
		/// The status.
		/// </summary>
		public Status status;
		/// <summary>
		/// The target identifier.
		/// </summary>
		public string targetId;
		/// <summary>
		/// The source identifier.
		/// </summary>
		public string sourceId;
		/// <summary>
		/// The properties identifier.
		/// </summary>
		public string propertyId;
		/// <summary>
		/// The progress.
		/// </summary>
		public double progress;
		/// <summary>
		/// Is this Task supposed to be auto complete
		/// </summary>
		public bool autoComplete;
		/// <summary>
		/// The type.
		/// </summary>
		public T type;

		private AbstractEntity target;
		private AbstractEntity source;
		private TaskProperties<T> taskProperties;

		/// <summary>
		/// Initializes a new instance of the Task class.
		/// </summary>
		public Task() {
		}

		/// <summary>
		/// Constructor for a new Task
		/// </summary>
		/// <param name="_target">Task Target</param>
		/// <param name="_time">Task complete time</param>
		/// <param name="_type">Task type</param>
		/// <param name="_autoComplete">Task must be completed by user or could be completed automatically</param>
		/// <param name="_taskProperties">Optional task properties</param>
		/// <param name="_source">Optional task source</param>
		public Task(AbstractEntity _target, double _time, T _type, bool _autoComplete = true, TaskProperties<T> _taskProperties = null, AbstractEntity _source = null) {
			// The start date is set to server time at creation, so creationDate and startDate are
			// equal until a resume or progress change moves startDate.
			this.lengthInSeconds = _time;
			this.startDate = System.DateTime.MinValue;
			autoComplete = _autoComplete;

			SetStartDate();
			creationDate = this.startDate;
			id = Guid.NewGuid().ToString();
			Initialize(_target, _source, _taskProperties);

			this.type = _type;
			progress = 0.0f;
			status = Status.PROGRESS;
		}

		public event Action<Task<T>> OnTaskChange;

		/// <summary>
		/// Initializes the specified _target, _source and _properties.
		/// </summary>
		/// <param name="_target">_target.</param>
		/// <param name="_source">_source.</param>
		/// <param name="_taskProperties">Properties.</param>
		public void Initialize(AbstractEntity _target, AbstractEntity _source, TaskProperties<T> _taskProperties = null) {
			target = _target;
			source = _source;
			taskProperties = _taskProperties;

			targetId = _target.GetId();
			if (source != null) {
				sourceId = source.GetId();
			}
			if (taskProperties != null) {
				propertyId = taskProperties.GetId();
			}
		}

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <returns>The identifier.</returns>
		public string GetId() {
			return id;
		}
			
		/// <summary>
		/// Gets the overflow seconds.
		/// </summary>
		/// <returns>The overflow seconds.</returns>
		public float GetOverflowSeconds() {
			float tOverflowSeconds = -1;
			if (status == Status.COMPLETED || status == Status.QUICK_COMPLETED) {
				System.DateTime tUtcEndDate = GetUtcEndDate();
				System.DateTime tUtcServerTime = TimeManager.Instance.GetServerTime();
				tOverflowSeconds = (float)(tUtcServerTime - tUtcEndDate).TotalSeconds;
			}
			return tOverflowSeconds;
		}

		/// <summary>
		/// Gets the length.
		/// </summary>
		/// <returns>The length.</returns>
		public float GetLength() {
			return (float)(GetUtcEndDate() - GetUtcStartDate()).TotalSeconds;
		}

		/// <summary>
		/// Gets the progress [0-1] of this task
		/// </summary>
		/// <returns>The progress.</returns>
		public float GetProgress() {
			if (status == Status.PAUSED || status == Status.FREEZED) {
				return (float)progress;
			}
			System.DateTime tUtcStartDate = GetUtcStartDate();	
			System.DateTime tUtcEndDate = GetUtcEndDate();
			System.DateTime tUtcServerTime = TimeManager.Instance.GetServerTime();
			System.TimeSpan tTotalTime = tUtcEndDate - tUtcStartDate;
			System.TimeSpan tCurrentTime = tUtcServerTime - tUtcStartDate;
			// A server time before the start date restarts the task at the current server time
			// with zero progress and forces PROGRESS status.
			if (tCurrentTime.TotalSeconds < 0) {
				startDate = TimeManager.Instance.GetServerTime();
				this.progress = 0.0f;
				status = Status.PROGRESS;
				return 0;
			}
			// Example: 60 s task started 15 s ago gives 0.25; a zero length divides by zero, which
			// the clamp then limits to 0..1.
			progress = tCurrentTime.TotalSeconds / tTotalTime.TotalSeconds;
			progress = Mathf.Clamp01((float)progress);
			return (float)progress;
		}

		/// <summary>
		/// Changes the status.
		/// </summary>
		/// <param name="_newStatus">New status.</param>
		public void ChangeStatus(Status _newStatus, bool _evaluateNow = true) {
			// On resume the start date is moved back by the part already done, e.g. 100 s task
			// paused at 0.4 restarts with a start 40 s in the past, so progress continues at 0.4.
			if (status == Status.PAUSED && _newStatus == Status.PROGRESS) {  //Resume
				SetStartDate(-lengthInSeconds * progress);
			}
			status = _newStatus;
			// Passing false avoids re-entering the evaluation loop when called from inside it.
			if (_evaluateNow) {
				TaskManager<T>.Instance._EvaluateTasks();
			}
		}

		public void SetProgress(float _newProgress)
		{
			progress = _newProgress;
			// Keeps progress and start date consistent: the start is placed so that the elapsed
			// time matches the new fraction of the length.
			SetStartDate(-lengthInSeconds * progress);
			if (OnTaskChange != null) {
				OnTaskChange(this);
			}
		}

		public void ChangeLength(float _newLength)
		{
			// Only the length changes; startDate stays, so the computed progress jumps to match
			// the new length.
			lengthInSeconds = _newLength;
			if (OnTaskChange != null) {
				OnTaskChange(this);
			}
		}

		public AbstractEntity GetTarget()
		{
			return target;
		}

		public AbstractEntity GetSource()
		{
			return source;
		}

		public TaskProperties<T> GetTaskProperties()
		{
			return taskProperties;
		}

		public DateTime GetUtcStartDate()
		{
			return startDate;
		}

		public DateTime GetUtcCreationDate() {
			return creationDate;
		}

		public DateTime GetLocalStartDate()
		{
			return GetUtcStartDate().ToLocalTime();
		}
            
		public DateTime GetUtcEndDate()
		{
			DateTime utcStartDate = GetUtcStartDate();
			return utcStartDate.AddSeconds(lengthInSeconds);
		}

		public DateTime GetLocalEndDate()
		{
			return GetLocalStartDate().AddSeconds(lengthInSeconds);
		}

		/// <summary>
		/// Gets the remaining time in seconds.
		/// </summary>
		/// <returns>The remaining time in seconds of this task</returns>
		public int GetRemainingSeconds()
		{
			return (int)GetRemainingTime();
		}

		public double GetRemainingTime()
		{
			// One second is added, so a task at 0.5 of 60 s shows 31 and a finished task still
			// shows 1.
			return ( 1.0f - GetProgress() ) * lengthInSeconds + 1;
		}

		/// <summary>
		/// Gets the time in seconds from creation.
		/// </summary>
		/// <returns>The time in seconds from creation.</returns>
		public double GetTimeInSecondsFromCreation()
		{
			return ( TimeManager.Instance.GetServerTime() - creationDate).TotalSeconds;
		}

		/// <summary>
		/// Sets the start date.
		/// </summary>
		/// <param name="_offsetInSeconds">Time offset in seconds.</param>
		void SetStartDate(double _offsetInSeconds = 0) {
			startDate = TimeManager.Instance.GetServerTime().AddSeconds(_offsetInSeconds);
		}

		/// <summary>
		/// Gets the Formated date to a colon timer format.
		/// </summary>
		/// <param name="_addedTime">Added time.</param>
		/// <returns>The auto formated date.</returns>
		public string GetAutoFormatedDate(float _addedTime = 0)
		{
			// Tasks waiting for the player show "100%" instead of a countdown.
			if (status == Status.WAITING_MANUAL_COMPLETE) {
				return "100%";
			}
			return GetFormatedDate(_addedTime + GetRemainingSeconds());
		}

		public string GetSpecialAutoFormatedTime(float _addedTime = 0)
		{
			return GetSpecialFormatedTime(_addedTime + GetRemainingSeconds());
		}

		/// <summary>
		/// Gets the Formated date to a colon timer format.
		/// </summary>
		/// <param name="_seconds">Total seconds.</param>
		/// <returns>The formated date.</returns>
		public static string GetFormatedDate(float _seconds)
		{
			//Format the indicated number of seconds as "Days, hours, minutes and seconds"
			TimeSpan time = TimeSpan.FromSeconds(_seconds);
			string lTimeFormated = string.Empty;

			// Only the two largest units are shown, e.g. 93784 s gives "1d2h"; seconds alone
			// appear only under a minute.
			if (time.Days > 0) {
				lTimeFormated = string.Format("{0:D1}d{1:D1}h", time.Days, time.Hours);
			} else if (time.Hours > 0) {
				lTimeFormated = string.Format("{0:D1}h{1:D1}m", time.Hours, time.Minutes);
			} else if (time.Minutes > 0) {
				if (time.Seconds > 0) {
					lTimeFormated = string.Format("{0:D1}m{1:D1}s", time.Minutes, time.Seconds);
				} else {
					lTimeFormated = string.Format("{0:D1}m", time.Minutes);
				}
			} else if (time.Minutes == 0) {
				lTimeFormated = string.Format("{0:D1}s", time.Seconds);
			}
			return lTimeFormated;
		}

		/// <summary>
		/// Gets the special formated time.
		/// </summary>
		/// <param name="_seconds">Total seconds.</param>
		/// <returns>The special formated time</returns>
		public static string GetSpecialFormatedTime(float _seconds)
		{
			//Format the indicated number of seconds as "Days, hours, minutes and seconds"
			//Where it allways shows double value for hour, minute and second
			//Example "07h 05m 18s"
			TimeSpan time = TimeSpan.FromSeconds(_seconds);
			string lTimeFormated = string.Empty;

			int tRawDays = time.Days;
			int tRawHours = time.Hours;

			// Days are shown only when non-zero, but hours, minutes and seconds are always two
			// digits, e.g. 3661 s gives "01h 01m 01s".
			if (tRawDays > 0) 
			{
				lTimeFormated = tRawDays + "d ";
			}

			if (tRawHours < 10)
				lTimeFormated += "0";
			lTimeFormated += tRawHours + "h ";

			if (time.Minutes < 10)
				lTimeFormated += "0";
			lTimeFormated += time.Minutes + "m ";

			if (time.Seconds < 10)
				lTimeFormated += "0";
			lTimeFormated += time.Seconds + "s";

			return lTimeFormated;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="Task"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="Task"/>.</returns>
		override public string ToString() {
			String tTargetId = null;
			if (GetTarget() != null) {
				tTargetId = GetTarget().GetId();
			}

			return String.Format("[Task] ID:{0} Type:{1} StartDate:{2} EndDate:{3} Progress:{4} Target:{5}", GetId(), type, GetUtcStartDate(), GetUtcEndDate(), GetProgress(), tTargetId);
		}
	}
}

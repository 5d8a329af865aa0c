namespace Reborn.TaskManaging
{
	/// <summary>
	/// State of a task. PROGRESS is the running state (a new task starts in it); ACTIVE and RUNNING
	/// are other names for it, used by callers that look for the running task.
	/// </summary>
	public enum Status
	{
		PROGRESS,
		PAUSED,
		FREEZED,
		WAITING_MANUAL_COMPLETE,
		COMPLETED,
		QUICK_COMPLETED,
		CANCELLED,
		ACTIVE = PROGRESS,
		RUNNING = PROGRESS
	}
}

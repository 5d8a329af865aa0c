using Reborn.TaskManaging;

/// <summary>
/// The game's task manager under its plain name: TaskManager.Instance, its events and queries are
/// those of TaskManager&lt;TaskTypes&gt;, whose instance is the scene's GFFTaskManager.
/// </summary>
public abstract class TaskManager : TaskManager<TaskTypes>
{
}

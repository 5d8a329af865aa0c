/*
 * Serializable holder of Task<T> objects in two string-keyed dictionaries, one for active tasks
 * and one for completed tasks. Its methods only remove or clear entries, and removing a missing
 * key does nothing.
 */
using System.Collections.Generic;
using System;

namespace Reborn.TaskManaging
{
	[Serializable]
	public class TaskManagerData<T> where T : struct, IConvertible
	{
		public Dictionary<string, Task<T>>activeTasks = new Dictionary<string, Task<T>>();
		public Dictionary<string, Task<T>>completedTasks = new Dictionary<string, Task<T>>();


		/// <summary>Removes active task by key.</summary>
		public void RemoveActiveTask(string _taskKey)
		{
			activeTasks.Remove(_taskKey);
		}

		public void ClearActiveTasks() 
		{
			activeTasks.Clear();
		}
		public void ClearCompletedTasks() 
		{
			completedTasks.Clear();
		}
	}
}

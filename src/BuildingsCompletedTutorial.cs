/*
 * Base for tutorials that launch once every building in buildingsToWatch exists. Init records
 * which of them already exist. If all of them do, it starts at once; otherwise it listens for
 * completed upgrade tasks. Each completed task marks the matching building as built in the built
 * array. When the last one is marked, the tutorial launches through TrySafeLaunch with the XP of
 * the level the building just reached. StartTutorial removes the task listener.
 */
using Reborn.TaskManaging;
using GeneraUtils.Logging;
using UnityEngine;

public abstract class BuildingsCompletedTutorial : CityTutorial
{
	public Building[] buildingsToWatch;

	private bool[] built;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if (!consumed)
		{
			bool allTrue = true;
			// built is allocated only for an unconsumed tutorial, and the listener subscribed
			// below depends on it. An empty buildingsToWatch leaves allTrue true and starts the
			// tutorial at once.
			built = new bool[buildingsToWatch.Length];
			for (int i = 0; i < buildingsToWatch.Length; i++)
			{
				built[i] = CityManager.Instance.FindBuilding(buildingsToWatch[i].GetOriginalPrefabName()) != null;
				allTrue = allTrue && built[i];
			}

			if (allTrue)
			{
				StartTutorial();
			}
			else
			{
				TaskManager<TaskTypes>.Instance.OnTaskComplete += TaskCompletedListener;
			}
		}
	}

	public override void StartTutorial(bool _skipQueue = false)
	{
		base.StartTutorial(_skipQueue);
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= TaskCompletedListener;
	}

	bool checkAllTrue()
	{
		bool res = true;

		foreach (bool b in built)
		{
			res = res && b;
		}

		return res;
	}

	void TaskCompletedListener(Task<TaskTypes> _task)
	{
		//Right now you can only complete upgrade tasks so no need to ducktype
		//Every constructiontask is also an upgrade task
		if (_task.type == TaskTypes.UPGRADE)
		{
			Building target = (Building)_task.GetTarget();
			if (target != null)
			{
				int index = SearchArray(target.GetOriginalPrefabName());
				if (index != -1)
				{
					built[index] = true;
					if (checkAllTrue())
					{
						// GetLevel is 1-based against the levels array, so a building now at level
						// 1 reads levels[0].
						int levelToGo = target.GetLevel() - 1;
						int exp = target.buildTaskProperty.levels[levelToGo].GetLevelExp();
						TrySafeLaunch(exp);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the last matching index, or -1 when no watched building has that prefab name.
	/// </summary>
	private int SearchArray(string _originalPrefabName)
	{
		int res = -1;

		for (int i = 0; i < buildingsToWatch.Length; i++)
		{
			if (buildingsToWatch[i].GetOriginalPrefabName() == _originalPrefabName)
			{
				res = i;
			}
		}

		return res;
	}
}

/*
 * Badge that counts how many building types the player can still build, optionally limited to one
 * category, and hides itself when the count is zero. It recounts when the scene initializes and
 * when an upgrade task reaches a status other than frozen or paused. Those recounts are skipped
 * while a caller has forced a number through Override, and calling RefreshBuildings directly
 * clears that override. With no category filter, the count is also reported to the event tracker.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Reborn;
using Reborn.TaskManaging;

public class AvailableBuildingsIcon: MonoBehaviour
{
	public BuildingCategories category;
	public Text quantity;
	/// <summary>
	/// True after Override; event-driven recounts are skipped until RefreshBuildings runs again.
	/// </summary>
	private bool isOverridden;


	private void Awake()
	{
		GameFSM.SceneInitialized += HandleSceneInitialized;
		Building.onBuildingTask += HandleOnBuildingTask;
	}

	private void OnDestroy()
	{
		GameFSM.SceneInitialized -= HandleSceneInitialized;
		Building.onBuildingTask -= HandleOnBuildingTask;
	}

	private void HandleSceneInitialized(UserInfo _userInfo)
	{
		if(isOverridden)
		{
			return;
		}

		RefreshBuildings();
	}

	private void HandleOnBuildingTask(Building _building, Task<TaskTypes> _task)
	{
		if(_task.status == Status.FREEZED || _task.status == Status.PAUSED)
		{
			return;
		}

		if(_task.type != TaskTypes.UPGRADE)
		{
			return;
		}

		if(isOverridden)
		{
			return;
		}

		RefreshBuildings();
	}

	public void RefreshBuildings()
	{
		isOverridden = false;
		if(CityManager.Instance == null)
		{
			return;
		}

		int counter = 0;
		// Active upgrade tasks are fetched once and reused by IsBeingBuilded for every building.
		List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
		foreach(Building building in CityManager.Instance.availableBuildings)
		{
			if(building.category == BuildingCategories.SCULPTOR_STATUE)
			{
				continue;
			}

			// Esta siendose construido uno asi?
			if(IsBeingBuilded(activeTasks, building))
			{
				continue;
			}

            // A building counts when the HQ level allows at least one, the city holds fewer than
            // its maximum, and the category matches. For example, a maximum of 2 with 2 already
            // built is skipped.
            bool canBuild = building.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel()) > 0;
			bool fullOfSuchBuildings = CityManager.Instance.GetCountBuildingInCity(building) >= building.GetMaxBuildings();

			bool categoryIsTheRightOne = true;

			if(category != BuildingCategories.NONE)
			{
				categoryIsTheRightOne = category == building.category;
			}

			if(canBuild  && !fullOfSuchBuildings)
			{
				if(categoryIsTheRightOne)
				{
					counter++;
				}
			}
		}

		if(counter == 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			quantity.text = counter.ToString();
			gameObject.SetActive(true);
		}

		if(category == BuildingCategories.NONE)
		{
			EventTracker.Instance.SetAvailableBuildings(counter);
		}
	}

	public void Override(int counter)
	{
		isOverridden = true;
		if(counter <= 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			quantity.text = counter.ToString();
			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Matches by original prefab name, so any active upgrade on a building of the same type
	/// excludes it.
	/// </summary>
	private bool IsBeingBuilded(List<Task<TaskTypes>> _activeTasks, Building _building)
	{
		foreach(Task<TaskTypes> taskWithTarget in _activeTasks)
		{
			Building onBuildingCity = taskWithTarget.GetTarget() as Building;

			if(onBuildingCity != null)
			{
				if(onBuildingCity.GetOriginalPrefabName() == _building.GetOriginalPrefabName())
				{
					return true;
				}
			}
		}
		return false;
	}
}

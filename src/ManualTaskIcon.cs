/*
 * Shows floating buttons over a building for tasks waiting on manual completion and completes them
 * on click or when the building is selected. A static dictionary keyed by building id lets other
 * code find the icon for a building. Task events and selection re-run CheckState, which hides all
 * buttons and then reveals those matching waiting tasks. Completion marks one matching task
 * COMPLETED; statue tasks instead open the deploy-statue window.
 */
using System.Collections.Generic;
using UnityEngine;
using Reborn.TaskManaging;

public class ManualTaskIcon : GFFUIFloat
{
	public RebornButton button_Upgrade;
	public RebornButton button_Training;
	public RebornButton button_Level;
	[SerializeField] private RebornButton m_button_Sculptor;

	private Building building;
	public bool disableOnBuildingSelect;

	/// <summary>
	/// Shared by every instance; the first icon registered for a building id stays mapped, since
	/// Setup never overwrites an entry.
	/// </summary>
	private static Dictionary<string, ManualTaskIcon> buildingsids = new Dictionary<string, ManualTaskIcon>();

	private bool HasBuilding
	{
		get
		{
			return building != null;
		}
	}

	public static void ClearCache()
	{
		buildingsids.Clear();
	}


	public static bool ManualTaskIconAlreadyExist(Building _building)
	{
		return buildingsids.ContainsKey(_building.BuildingData.id);
	}

	public static ManualTaskIcon GetManualTaskIcon(Building _building)
	{
		if (ManualTaskIconAlreadyExist(_building))
		{
			return buildingsids[_building.BuildingData.id];
		}
		return null;
	}

	private void GameFSM_SceneExit ()
	{
		buildingsids.Clear();
	}

	public void Setup(Building _building)
	{
		building = _building;

		if (!buildingsids.ContainsKey(building.BuildingData.id))
		{
			buildingsids.Add(building.BuildingData.id, this);
		}

		// State is checked before listeners are attached, so the icon reflects tasks that already
		// exist.
		CheckState();
		ListenersToggle(true);
	}
	
	private void OnDestroy()
	{
		ListenersToggle(false);
		// Removes the entry for this building's id when the icon is destroyed.
		if (building != null && buildingsids.ContainsKey(building.BuildingData.id))
		{
			buildingsids.Remove(building.BuildingData.id);
		}
	}

	private void CheckState()
	{
		if (!HasBuilding) return;

		if (disableOnBuildingSelect && building.IsSelected()) return;

		List<Task<TaskTypes>> tasks = GetManualCompletedTask();

		if (tasks != null && tasks.Count > 0)
		{
			button_Upgrade.interactable = false;
			button_Upgrade.gameObject.SetActive(false);

			button_Level.interactable = false;
			button_Level.gameObject.SetActive(false);

			button_Training.interactable = false;
			button_Training.gameObject.SetActive(false);

			m_button_Sculptor.gameObject.SetActive(false);
			// The first TRAINING, LEVELING_UP or UPGRADE task shows its button and stops the loop,
			// while BUILDING_STATUE shows the sculptor button and keeps going. For example, tasks
			// [BUILDING_STATUE, UPGRADE] show both buttons, but [UPGRADE, TRAINING] show only
			// Upgrade.
			for (int i = 0; i < tasks.Count; ++i)
			{
				if (tasks[i].type == TaskTypes.TRAINING)
				{
					button_Training.interactable = true;
					button_Training.gameObject.SetActive(true);
					break;
				}
				else if (tasks[i].type == TaskTypes.LEVELING_UP)
				{
					button_Level.interactable = true;
					button_Level.gameObject.SetActive(true);
					break;
				}
				else if (tasks[i].type == TaskTypes.UPGRADE)
				{
					button_Upgrade.interactable = true;
					button_Upgrade.gameObject.SetActive(true);
					break;
				}
				else if (tasks[i].type == TaskTypes.BUILDING_STATUE)
				{
					m_button_Sculptor.interactable = true;
					m_button_Sculptor.gameObject.SetActive(true);
				}
			}

			Toggle(true);
			return;
		}


		// Reached when no task awaits manual completion, so the icon hides.
		Toggle(false);
	}

	public void Toggle(bool _show)
	{
		if (_show) Open();
		else Close();
	}

	public override void Close()
	{
		//already closed
		if (!gameObject.activeSelf) return;

		//do close!
		gameObject.SetActive(false);	
	}
	
	public void Open()
	{
		//cant open withou a building
		if (building == null) return;

		//do open!
		Open(building.transform);
	}

	/// <summary>
	/// The off branch detaches task and selection events, guarding against singletons or the
	/// building already being gone.
	/// </summary>
	private void ListenersToggle(bool _toggle)
	{
		if (_toggle)
		{
			TaskManager.Instance.OnManualTask += HandleOnTaskManualFinish;
			TaskManager.Instance.OnTaskComplete += HandleOnTaskCompleted;
			TaskManager.Instance.OnTaskCancel += HandleOnTaskCompleted;

			building.onSelectBuilding += OnSelectBuilding;

			button_Training.OnClickEvent += HandleOnClickTraining;
			button_Level.OnClickEvent += HandleOnClickLevel;
			button_Upgrade.OnClickEvent += HandleOnClickUpgrade;
			m_button_Sculptor.OnClickEvent += HandleOnClickSculptorTask;
		}
		else
		{
			if(TaskManager.Instance != null) {
				TaskManager.Instance.OnManualTask -= HandleOnTaskManualFinish;
				TaskManager.Instance.OnTaskComplete -= HandleOnTaskCompleted;
				TaskManager.Instance.OnTaskCancel -= HandleOnTaskCompleted;
			}

			if (building != null)
			{
				building.onSelectBuilding -= OnSelectBuilding;
			}
		}
	}

	private void HandleOnTaskCompleted(Task<TaskTypes> _task)
	{
		if (_task.GetSource() == building) CheckState();
	}

	private void HandleOnTaskManualFinish(Task<TaskTypes> _task)
	{
		if (_task.GetSource() == building) CheckState();
	}

	private void OnSelectBuilding(Building _building, bool _isSelected)
	{
		// Spectators never complete tasks by selecting a building.
		if(GameFSM.Instance.isSpectator) {
			return;
		}
		if (_isSelected && _building == building) {
			if (GetManualCompletedTask().Count > 0)
			{
				// Selecting the building completes a waiting task of any type other than a statue.
				CompleteTasks();
			}
		}
	}
	
	private void HandleOnClickTraining(GameObject _source)
	{
		// Each click handler ignores clicks arriving before m_nextClick.
		if (Time.unscaledTime < m_nextClick) return;
		CompleteTasks(TaskTypes.TRAINING);
	}

	private void HandleOnClickLevel(GameObject _source)
	{
		if (Time.unscaledTime < m_nextClick) return;
		CompleteTasks(TaskTypes.LEVELING_UP);
	}

	private void HandleOnClickUpgrade(GameObject _source)
	{
		if (Time.unscaledTime < m_nextClick) return;
		CompleteTasks(TaskTypes.UPGRADE);
	}

	private void HandleOnClickSculptorTask(GameObject _source)
	{
		if (Time.unscaledTime < m_nextClick) return;
		if (building != null)
		{
			CityHud.Instance.OpenDeployStatueWindow(building);
		}
	}

	public List<Task<TaskTypes>> GetManualCompletedTask()
	{
		List<Task<TaskTypes>> tasks = TaskManager.Instance.GetActiveTasksFromSource(building);
		// Keeps only tasks whose status is WAITING_MANUAL_COMPLETE.
		tasks.RemoveAll(obj => obj.status != Status.WAITING_MANUAL_COMPLETE);
		return tasks;
	}

	/// <summary>
	/// NONE matches every type; at most one task is completed per call because of the break, and
	/// statue tasks are never completed here.
	/// </summary>
	private void CompleteTasks(TaskTypes _type = TaskTypes.NONE)
	{
		List<Task<TaskTypes>> tasks = GetManualCompletedTask();
		
		foreach (Task<TaskTypes> taskTypese in tasks)
		{
			if (_type == TaskTypes.NONE || taskTypese.type == _type)
			{
				if (taskTypese.status == Status.WAITING_MANUAL_COMPLETE && taskTypese.type != TaskTypes.BUILDING_STATUE)
				{
					taskTypese.ChangeStatus(Status.COMPLETED, true);
					break;
				}
			}
		}
	}
}

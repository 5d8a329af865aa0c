using UnityEngine;
using System.Collections.Generic;
using Reborn.TaskManaging;
using RalroRex.PolyWorld;

/// <summary>
/// Stored resources are never counted separately; they are the production task's progress times
/// capacity, and the task's length is the time to fill that capacity.
/// </summary>
public class ProductionBuilding : Building
{
	/// <summary>
	/// Event triggered when the storage aims maximum capacity.
	/// </summary>
	public delegate void MaxCapacity (Building _building);
	public event MaxCapacity OnMaxCapacity;

	/// <summary>
	/// Event triggered when the storage gets minimum resources.
	/// </summary>
	public delegate void MinResourcesReached (Building _building);
	public event MinResourcesReached OnMinResourcesReached;

	/// <summary>
	/// Event triggered when the resources has been collected.
	/// </summary>
	public delegate void ResourcesCollected (Building _building);
	public event ResourcesCollected OnResourcesCollected;

	/// <summary>
	/// Offset of harvesting icon over the building position.
	/// </summary>
	public Vector2 harvestIconOffset = new Vector2 (0,5.5f);

	/// <summary>
	/// The resource type.
	/// </summary>
	public ResourceTypes resource;

	/// <summary>
	/// An array of productions by building levels.
	/// </summary>
	public ProductionBuildingLevel[] productionLevels;

	/// <summary>
	/// The minimum progress to trigger teh MinimumReached event.
	/// </summary>
	[Range (0, 1)]
	public float minimumProgress = 0.05f;

	/// <summary>
	/// These flags latch so each event fires once per crossing and can fire again only after the
	/// value falls back.
	/// </summary>
	private bool minimumReached;
	private bool maximumReached;

	/// <summary>
	/// Null while the building is unplaced, upgrading or under construction; every reader checks
	/// for that.
	/// </summary>
	private Task<TaskTypes> currentproductionTask;

	/// <summary>
	/// Production of a determined production building and level.
	/// </summary>
	[System.Serializable]
	public class ProductionBuildingLevel
	{
		public int maxCapacity;

		/// <summary>
		/// Resource amount per second.
		/// </summary>
		public float ratioPerSecond;
	}

	// Seconds to hours ratio.
	private static readonly float SECONDS_HOURS_RATIO = 3600;

	protected override void Awake ()
	{
		base.Awake ();
		minimumReached = false;
	}

	protected override void Start ()
	{
		base.Start ();
		// Spectators run no production tasks, so nothing is started or subscribed for them.
		if (!GameFSM.Instance.isSpectator) {
			StartToProduce (0);
		}
	}

	void OnEnable ()
	{
		if (!GameFSM.Instance.isSpectator) {
			TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
			TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
		}
	}

	void OnDisable ()
	{
		// The manager instance can be null by this point, so unsubscribing is skipped then.
		if (!GameFSM.Instance.isSpectator && TaskManager<TaskTypes>.Instance != null) {
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
			TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
		}
	}

	protected override void Update ()
	{
		base.Update ();
		CacheAndNotifyCapacities ();
	}

	private void CacheAndNotifyCapacities ()
	{
		if (currentproductionTask == null) {
			return;
		}

		float progress = currentproductionTask.GetProgress ();

		// With a zero threshold, progress would pass at once, so any whole stored unit counts
		// instead; this branch never clears the flag.
		if (minimumProgress == 0) {
			if (!minimumReached) {
				minimumReached = GetStoredResources () > 0;
				if (minimumReached && OnMinResourcesReached != null) {
					OnMinResourcesReached (this);
				}
			}
		} else {
			if (!minimumReached && progress >= minimumProgress) {
				minimumReached = true;
				if (OnMinResourcesReached != null) {
					OnMinResourcesReached (this);
				}
			} else if (minimumReached && progress < minimumProgress) {
				minimumReached = false;
			}
		}

		// IsFilled compares the floored amount with capacity, so with a positive capacity it holds
		// only at full progress.
		if (!maximumReached && IsFilled ()) {
			maximumReached = true;
			if (OnMaxCapacity != null) {
				OnMaxCapacity (this);
			}
		} else if (maximumReached && !IsFilled()) {
			maximumReached = false;
		}
	}

	/// <summary>
	/// Reuses this building's active task if there is one, otherwise creates one at the given
	/// progress. Returns false when unplaced or upgrading, so callers must clear the task
	/// themselves.
	/// </summary>
	private bool StartToProduce (float _initialProgress)
	{
		if (!IsPlaced () || IsUpgradeActive ()) {
			return false;
		}
		List<Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetActiveTasks (this);
		if (tasks.Count == 0) {
			currentproductionTask = TaskManager<TaskTypes>.Instance.CreateTask (this, TimeToFillCapacity (), TaskTypes.PRODUCTION, false, buildTaskProperty, false, this);
			currentproductionTask.SetProgress (_initialProgress);
		} else {
			// Assumes that any active task for this building includes a PRODUCTION one.
			currentproductionTask = TaskManager<TaskTypes>.Instance.GetActiveTasks (this, TaskTypes.PRODUCTION) [0];
			if (currentproductionTask.status == Status.PAUSED) {
				currentproductionTask.ChangeStatus (Status.PROGRESS, true);
			}
		}
		return true;
	}

	public void CollectResources (string _context)
	{
		int produced = GetStoredResources ();

		
		int returned = GFFResourcesManager.Instance.TryAdd (resource, produced, transform, false, true, true);   

		// Nothing changes unless the manager returns a positive amount.
		if (returned > 0) {
			int temp = produced - returned;

			EventTracker.Instance.AddResource (resource, produced, EventTracker.ResourcesEventsTypes.City, _context);

			// Leftover as progress, e.g. produced 100, returned 30, capacity 200: temp 70,
			// progress 0.35.
			float varProgress = 0;
			if (temp > 0)
				varProgress = (float)temp / (float)GetCapacity ();
			
			// The old task is cancelled before restarting, so the new task starts from the
			// leftover progress.
			currentproductionTask.ChangeStatus (Status.CANCELLED, true);

			bool started = StartToProduce (varProgress);
			// Set here directly because the restart can leave progress above or below the
			// threshold without an event.
			minimumReached = currentproductionTask.GetProgress () > minimumProgress;
			if (!started) {
				currentproductionTask = null;
			}
			if (OnResourcesCollected != null) {
				OnResourcesCollected (this);
			}
		}
	}

	/// <summary>
	/// Return the amount of resources ready for harvesting.
	/// <returns>The stored resources.</returns>
	/// </summary>
	public int GetStoredResources ()
	{
		int storedResources = 0;
		if (currentproductionTask != null) {
			float progress = currentproductionTask.GetProgress ();

			// E.g. capacity 200 at progress 0.37 gives 74; the amount always rounds down.
			storedResources = Mathf.FloorToInt (GetCapacity () * progress);
		}

		return storedResources;
	}

	/// <summary>
	/// Amount of current capacity normalized to 0 - 1 (None - Full).
	/// </summary>
	/// <returns>The normalized storage capacity.</returns>
	public float GetNormalizedStorageCapacity ()
	{
		return currentproductionTask == null ? 0 : currentproductionTask.GetProgress ();
	}
	/// <summary>
	/// Return the amount of seconds until the production will be harvested.
	/// <returns>The time in seconds until the production will be harvested.</returns>
	/// </summary>
	private double TimeToFillCapacity ()
	{
		// E.g. capacity 200 at 0.5 per second is 400 seconds. A zero rate gives no finite time.
		return GetCapacity () / GetProductionRatioInSeconds ();
	}

	/// <summary>
	/// Gets the storage capacity of the building for current level.
	/// <returns>The storage capacity.</returns>
	/// </summary>
	public int GetCapacity ()
	{
		// Levels start at 1 and the array at 0.
		return GetCapacity (GetLevel () - 1);
	}

	/// <summary>
	/// Gets the storage capacity of the building for given level.
	/// <returns>The storage capacity.</returns>
	/// </summary>
	public int GetCapacity (int _level)
	{
		// Out-of-range levels give zero capacity instead of throwing.
		if (_level >= productionLevels.Length || _level < 0) {
			return 0;
		}
		return Mathf.RoundToInt (productionLevels [_level].maxCapacity);
	}

	/// <summary>
	/// Gets the production ratio in seconds taking care of building bonus for current level.
	/// <returns>The production ratio in seconds.</returns>
	/// </summary>
	public float GetProductionRatioInSeconds ()
	{
		return GetProductionRatioInSeconds (GetLevel () - 1);
	}

	/// <summary>
	/// Gets the production ratio in seconds for given level.
	/// <returns>The production ratio in seconds.</returns>
	/// </summary>
	public float GetProductionRatioInSeconds (int _level)
	{
		if (_level >= productionLevels.Length || _level < 0) {
			return 0;
		}
		float bonus = 0;
		// The bonus is a fraction: 0.5 per second with a 0.2 bonus gives 0.6.
		GetBonus (BonusTypes.PRODUCTION, true, true, out bonus);
		float updatedRatio = productionLevels [_level].ratioPerSecond;
		return updatedRatio + updatedRatio * bonus;
	}

	/// <summary>
	/// Gets the production ratio in hours taking care of building bonus for current level.
	/// <returns>The production ratio in hours.</returns>
	/// </summary>
	public int GetProductionRatioInHours ()
	{
		return GetProductionRatioInHours (GetLevel () - 1);
	}

	/// <summary>
	/// Gets the production ratio in hours for given level.
	/// <returns>The production ratio in hours.</returns>
	/// </summary>
	public int GetProductionRatioInHours (int _level)
	{
		// E.g. 0.6 per second is 2160 per hour, rounded down.
		return Mathf.FloorToInt (GetProductionRatioInSeconds (_level) * SECONDS_HOURS_RATIO);
	}

	public bool IsFilled ()
	{
		bool filled = false;
		if (GetStoredResources () == GetCapacity ()) {
			filled = true;
		}
		return filled;
	}

	public bool IsMinimumCapacityReached ()
	{
		// Refreshes the flags first, which may fire the minimum or maximum events.
		CacheAndNotifyCapacities ();
		return minimumReached;
	}

	public bool AreWarehousesFilled ()
	{
		float generalCapacityDiff = GetGeneralCapacityDiff ();
		float storedResources = GetStoredResources ();
		// True when the capacity difference is exactly the negative of the stored amount.
		return generalCapacityDiff == -storedResources;
	}

	public float GetGeneralCapacityDiff ()
	{
		return GetGeneralCapacityDiff (this.resource, GetStoredResources ());
	}

	private float GetGeneralCapacityDiff (ResourceTypes _resource, int _quantityToAdd)
	{
		return GFFResourcesManager.Instance.GetCapacityDiff (_resource, _quantityToAdd);
	}

	private void HandleOnTaskAdded (Task<TaskTypes> _task)
	{
		// Construction on this building stops production; it restarts when that construction
		// completes.
		if (_task.type == TaskTypes.UPGRADE && _task.GetTarget () == this && currentproductionTask != null) {
			currentproductionTask.ChangeStatus (Status.CANCELLED, true);
			currentproductionTask = null;
		}
	}

	private void HandleOnTaskComplete (Task<TaskTypes> _task)
	{
		if (_task.type == TaskTypes.UPGRADE && _task.GetTarget () == this) {
			StartToProduce (0f);
		}
	}

	public override void ClearBonus (SculptorStatue _statue)
	{
		if (!IsPlaced ()) {
			return;
		}
		base.ClearBonus (_statue);
		RefreshActions ();
	}

	public override bool RegisterBonus (SculptorStatue _statue)
	{
		if (!IsPlaced ()) {
			return false;
		}
		bool applied = base.RegisterBonus (_statue);
		if (applied) {
			RefreshActions ();
		}
		return applied;
	}

	public override void RefreshActions ()
	{
		base.RefreshActions ();
		if (currentproductionTask != null) {
			// A bonus change alters the rate, so the task length is recomputed to keep the fill
			// time consistent.
			currentproductionTask.ChangeLength ((float)this.TimeToFillCapacity ());
		}
	}
}

/*
 * Grows the consumable inventory to match the storehouse level and reports slot capacities. On
 * Start, outside a visit, it adds any slots the level requires beyond those already in the
 * inventory. The per-level slot tables live on the build task property, read as
 * ArmoryTaskProperty.
 */
using UnityEngine;
using RalroRex.PolyWorld;

public class Storehouse : Building
{
	public int baseConsumablesAllowed;

	protected override void Start ()
	{
		base.Start ();

		// Counts the slots that already exist in the standard consumable inventory, not a
		// level-based figure.
		int currentConsumableSlots = GetItemCapacity ();

		ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;

		int level = GetLevel ();
		int requiredSlots = armoryTaskProperty.GetTotalSlotsForLevel (level);
	

		bool isVisiting = VisitCityManager.instance.IsVisiting;


		if (currentConsumableSlots < requiredSlots && !isVisiting) {
			// For example, 10 existing slots and 14 required adds 4; surplus slots are never
			// removed.
			int slotsToCreate = requiredSlots - currentConsumableSlots;
			GameFSM.gameData.AddConsumableSlots (slotsToCreate);
		}
	}


	/// <summary>
	/// Reads and writes go straight to the task property's array, so every storehouse sharing that
	/// property sees changes.
	/// </summary>
	public int[] maxItemsAllowed {
		get {
			return ((ArmoryTaskProperty)buildTaskProperty).maxItemsAllowed;
		}
		set {
			((ArmoryTaskProperty)buildTaskProperty).maxItemsAllowed = value;
		}
	}

	public int GetItemCapacity (int _level)
	{
		ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;
		int capacity = armoryTaskProperty.GetTotalSlotsForLevel (GetLevel () - 1);
		// Starts from the current level's total and adds each level's increment up to _level; at
		// current level 2 with _level 4, entries 1 and 2 are added.
		for (int i = GetLevel () - 1; i < _level; i++) {
			capacity += maxItemsAllowed [i];
		}
		return capacity;
	}

	public int GetMaxLevelCapacity ()
	{
		ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;
		int capacity = 0;
		// The array length is passed as the level, giving the total for the highest entry.
		int level = armoryTaskProperty.maxItemsAllowed.Length;
		capacity = armoryTaskProperty.GetTotalSlotsForLevel (level);
		return capacity;
	}

	public int GetLevelTotalCapacity (int _level)
	{
		ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;
		int capacity = 0;
		capacity = armoryTaskProperty.GetTotalSlotsForLevel (_level);
		return capacity;
	}

	public int GetItemCapacity ()
	{
		return GameFSM.gameData.inventoryConsumable.standardInventory.Count;
	}
}

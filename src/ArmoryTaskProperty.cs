/*
 * Grants extra armory or consumable storage slots when a building task completes, and computes how
 * many slots a given level provides. DoTaskAction first runs the base building action, which for
 * upgrades calls IncreaseBuildingLevel. It then adds the maxItemsAllowed entry for the building's
 * current level to game data. isConsumableStorage picks which pool receives the slots, both when
 * slots are granted and when totals are computed.
 */
using Reborn.TaskManaging;
using UnityEngine;

public class ArmoryTaskProperty : BuildingTaskProperty
{
    public int[] maxItemsAllowed;
    public bool isConsumableStorage = false;

    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);

        Building target = _task.GetTarget() as Building;
        if (target == null)
        {
            return;
        }

        // The level is 1-based, so level 1 reads maxItemsAllowed[0]. Level 0, or a level past the
        // array's end, grants nothing.
        int index = target.GetLevel() - 1;

        if (index >= 0 && index < maxItemsAllowed.Length)
        {
            if (isConsumableStorage)
            {
                GameFSM.gameData.AddConsumableSlots(maxItemsAllowed[target.GetLevel() - 1]);
            }
            else
            {
                GameFSM.gameData.AddArmorySlots(maxItemsAllowed[target.GetLevel() - 1]);
            }              
        }
    }

    public int GetTotalSlotsForLevel(int _level)
    {
        int total = 0;
        // Clamping stops the loop from reading past the array. For example, with three entries and
        // _level 5, all three entries are summed.
        if (_level > maxItemsAllowed.Length)
        {
            _level = maxItemsAllowed.Length;
        }

        for (int i = 0; i < _level; i++)
        {
            total += maxItemsAllowed[i];
        }
        int initialArmoryCapacity = 0;
        if (isConsumableStorage)
        {
            initialArmoryCapacity = GameFSM.INITIAL_CONSUMABLES_CAPACITY;
        }
        else
        {
            initialArmoryCapacity = GameFSM.INITIAL_ARMORY_CAPACITY;        
        }
        // Example: entries {10, 5, 5} at _level 2 give 15, plus the initial capacity constant for
        // the chosen pool.
        return total + initialArmoryCapacity; 
    }

    public int GetTotalSlotsForLevelTest(int _level)
    {
        int total = 0;
        // This clamps to Length - 1 rather than Length. With three entries and _level 3 or more,
        // only the first two entries are summed.
        if (_level >= maxItemsAllowed.Length)
        {
            _level = maxItemsAllowed.Length - 1;
        }

        for (int i = 0; i < _level; i++)
        {
            total += maxItemsAllowed[i];
        }
        int initialArmoryCapacity = 0;
        if (isConsumableStorage)
        {
            initialArmoryCapacity = GameFSM.INITIAL_CONSUMABLES_CAPACITY;
        }
        else
        {
            initialArmoryCapacity = GameFSM.INITIAL_ARMORY_CAPACITY;
        }
        total += initialArmoryCapacity;
        return total;
    }
}

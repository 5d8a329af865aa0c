/*
 * Armory building whose inventory slot count in saved game data follows its level. On Start it
 * adds any missing slots. The capacity helpers read slot totals and per-level item allowances from
 * the build task property, which is cast to ArmoryTaskProperty.
 */
using UnityEngine;

public class Armory : Building
{
    public int baseWeaponsAllowed;

    protected override void Start()
    {
     
        base.Start();
        int inventoryCount = GetItemCapacity();
        ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;
        int currentLevel = GetLevel();
        int totalSlotsForLevel = armoryTaskProperty.GetTotalSlotsForLevel(currentLevel);
		bool isVisiting = VisitCityManager.instance.IsVisiting;
        
		// Only adds slots, never removes them, and skips while visiting. Example: a level total of
		// 12 with an inventory of 10 adds 2.
		if (inventoryCount < totalSlotsForLevel && isVisiting == false)
        {
            int dif = totalSlotsForLevel - inventoryCount;
            GameFSM.gameData.AddArmorySlots(dif);
        }
        
    }

    public int[] maxItemsAllowed
    {
        // Reads and writes the array held by the task property, so the setter replaces it on that
        // property object.
        get
        {
            return (buildTaskProperty as ArmoryTaskProperty).maxItemsAllowed;
        }
        set
        {
            (buildTaskProperty as ArmoryTaskProperty).maxItemsAllowed = value;
        }   
    }

    /// <summary>
    /// Slots below the current level, plus maxItemsAllowed entries from the current level's index up
    /// to _level - 1.
    /// </summary>
    public int GetItemCapacity(int _level)
    {
        ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;
        // Example: at level 2 with _level 4, it starts from GetTotalSlotsForLevel(1) and adds
        // maxItemsAllowed[1] through [3].
        int totalSlots = armoryTaskProperty.GetTotalSlotsForLevel(GetLevel() - 1);

        for (int i = GetLevel() - 1; i < _level; ++i)
        {
            totalSlots += maxItemsAllowed[i];
        }

        return totalSlots;
    }

    public int GetItemCapacity()
    {
        // The current slot count is simply the size of the saved standard inventory.
        return GameFSM.gameData.armory.standardInventory.Count;

    }

    public int GetMaxLevelCapacity()
    {
        ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;
        int totalSlots = 0;

     
        // The maximum level is taken as the length of the per-level allowance array.
        int maxLevel = armoryTaskProperty.maxItemsAllowed.Length;
        totalSlots = armoryTaskProperty.GetTotalSlotsForLevel(maxLevel);

        return totalSlots;
    }

    public int GetLevelTotalCapacity(int _level)
    {
        ArmoryTaskProperty armoryTaskProperty = buildTaskProperty as ArmoryTaskProperty;
        int totalSlots = 0;

        totalSlots = armoryTaskProperty.GetTotalSlotsForLevel(_level);

        return totalSlots;
    }



}

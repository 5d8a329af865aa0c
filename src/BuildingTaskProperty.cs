/*
 * Holds a building's upgrade table (cost, required HQ level, XP and time per level) and how many
 * of that building each HQ level allows. When an UPGRADE task completes, DoTaskAction awards the
 * XP for the pre-upgrade level and raises warehouse capacities. It then logs the event, raises the
 * building level and, for the headquarters, reports newly unlocked buildings and fighter types
 * before saving. CanCreateTask allows an upgrade only while the level table has a next entry and
 * the HQ level meets that entry's requirement.
 */
using Reborn.TaskManaging;
using System;
using UnityEngine;

public class BuildingTaskProperty : GFFTaskProperty
{
    public BuildingTaskPropertyLevels[] levels;
    public int[] maxAllowedForHQLevel;

    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
        if (_task == null)
        {
            return;
        }
        if (_task.type == TaskTypes.UPGRADE)
        {
            Building target = _task.GetTarget() as Building;
            if (target == null)
            {
                return;
            }
            int level = target.GetLevel();
            int xpGain = 0;

            // The level here is read before the building is raised, so a level-2 building earns
            // levels[2].xpGain. The table comes from target.buildTaskProperty, not from this
            // instance. An out-of-range level ends the action with no XP, no capacity change and
            // no save.
            if (level >= 0 && level < target.buildTaskProperty.levels.Length)
            {
                xpGain = target.buildTaskProperty.levels[level].GetLevelExp();
            }
            else
            {
                return;
            }

            if (_task.GetTarget() == null)
            {
                return;
            }
            CityManager.Instance.AddXp(xpGain, _task.GetTarget().transform);

            Warehouse warehouse = target.GetWarehouse();
            if (warehouse != null)
            {
                // storageLevels[level] holds the new capacities. The previous level's capacities
                // are passed too, so the manager can work with the change between them; at level 0
                // there is no previous entry and prevStorage stays null.
                var storageLevel = warehouse.storageLevels[level];
                GFFResourcesCollection[] prevStorage = null;
                var newStorage = storageLevel.resources;
                if (level >= 1)
                {
                    prevStorage = warehouse.storageLevels[level - 1].resources;        
                }

                // Quantities are floored in place on both arrays. The loop indexes prevStorage
                // with newStorage's indices, so both arrays must have the same order and at least
                // the same length.
                for (int i = 0; i < newStorage.Length; i++)
                {
                    newStorage[i].quantity = Mathf.FloorToInt(newStorage[i].quantity);
                    if (prevStorage != null)
                    {
                        prevStorage[i].quantity = Mathf.FloorToInt(prevStorage[i].quantity);
                    }
                }
                GFFResourcesManager.Instance.ModifyMaxCapacities(storageLevel.resources, prevStorage); //If storage of woods is 300 and then improve to 350 we add avaliable resources 50
            }

            // The last payment is attached to the analytics event only when the task was
            // quick-completed.
            GFFResourcesCollection[] lastPayment = null;
            if (_task.status == Status.QUICK_COMPLETED)
            {
                lastPayment = GFFResourcesManager.Instance.GetLastPayment();
            }
            EventTracker.Instance.BuildingActionDDNA(target.BuildingData, "buildingLevelUp", EventTracker.ProcessStatus.COMPLETE, _task.GetLength(), 0, lastPayment);

            // The level is raised only after the XP and storage lookups, which both rely on the
            // pre-upgrade level.
            target.IncreaseBuildingLevel();

            if (target.isHeadQuarter)
            {
                foreach (Building currBuilding in CityManager.Instance.availableBuildings)
                {
                    if (currBuilding.category == BuildingCategories.SCULPTOR_STATUE)
                    {
                        continue;
                    }

                    if (currBuilding.isHeadQuarter)
                    {
                        continue;
                    }

                    // A building counts as newly unlocked when its cap at the current HQ level is
                    // positive but was zero one level below. Example: maxAllowedForHQLevel {0, 0,
                    // 1} with HQ now at 2 gives 1 against 0, so the event fires.
                    if (currBuilding.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel()) > 0 && currBuilding.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel() - 1) == 0)
                    {
                        EventTracker.Instance.FeatureUnlocked(currBuilding.name, "Building Unlock"); //Para pruebas lo lanzo aqui
                    }
                }

                foreach (FighterTypes item in Enum.GetValues(typeof(FighterTypes)))
                {
                    if (item == FighterTypes.ALL)
                    {
                        continue;
                    }
                    // A fighter type is reported when its unlock level equals the current HQ
                    // level. The ALL value is skipped because it is not a single type.
                    int fighterClassLockLevel = FighterManager.Instance.GetFighterHqUnlockLevel(item);
                    int currentHqLvl = CityManager.GetHqLevel();
                    if (fighterClassLockLevel == currentHqLvl)
                    {
                        EventTracker.Instance.FeatureUnlocked(item.ToString(), "Gladiator Type Unlock"); //Para pruebas lo lanzo aqui
                    }
                }
            }
            SaveGameManager.Instance.SaveGame();       
        }
    }

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        _errorMsg = string.Empty;
        // _level is the index of the next entry in levels. Once it reaches the table length, no
        // further upgrade exists.
        if (_level >= levels.Length)
        {
            _errorMsg = RebornLocalization.Get("MAX_LEVEL_REACHED");
            return false;
        }

        bool hasHqLvl = HasHqLevel(_level, CityManager.GetHqLevel());
        if (!hasHqLvl)
        {
            // The error text is filled in here, but the result is still hasHqLvl alone.
            _errorMsg = RebornLocalization.GetAndReplace("HQ_LEVEL_REQUIRED", "[VALUE]", GetNeededHqLevel(_level).ToString());
        }

        return hasHqLvl;
    }

    public float GetTaskTime(int _level, Building _building)
    {
        float time = GetTaskTime(_level);

        // Both bonuses are fractions that shorten the time. Example: 100 s with a residence bonus
        // of 0.1 and a global build bonus of 0.2 gives 100 × 0.9 × 0.8 = 72 s.
        float fasterTimeBonus = 1 - CityManager.Instance.GetResidenceBonification();
        float buildTimeBonus = GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.BUILD_TIME);
        buildTimeBonus = 1f - buildTimeBonus;

        return (time * (fasterTimeBonus * buildTimeBonus));
    }

    public bool HasHqLevel(int _level, int _hqLvl)
    {
        int levelNeeded = GetNeededHqLevel(_level);

        return levelNeeded <= _hqLvl;
    }

    public int GetNeededHqLevel(int _level)
    {
        return levels[_level].hqLevel;
    }

    public int GetMaxAllowed(int _hqLevel)
    {
        // HQ levels past the end of the table reuse the last entry, so the last cap applies to
        // every higher HQ level.
        if(_hqLevel >= maxAllowedForHQLevel.Length)
        {
            _hqLevel = maxAllowedForHQLevel.Length - 1;
        }

        return maxAllowedForHQLevel[_hqLevel];
    }

    public int GetMaxDifferenceByHqUpgrade(int _hqLvl)
    {
        // This is how many more buildings of this type the given HQ level allows compared with the
        // level below it.
        return GetMaxAllowed(_hqLvl) - GetMaxAllowed(_hqLvl - 1);
    }

    public bool WillUnlockByHqUpgrade(int _hqLvl)
    {
        return GetMaxDifferenceByHqUpgrade(_hqLvl) > 0;
    }

    /// <summary>
    /// This is the unscaled per-level time that the two-argument overload scales by bonuses.
    /// Subclasses can override it.
    /// </summary>
    public virtual float GetTaskTime(int _level)
    {
        return levels[_level].time;
    }

    /// <summary>
    /// One row of the upgrade table, indexed by building level.
    /// </summary>
    [System.Serializable]
    public class BuildingTaskPropertyLevels
    {
        public GFFResourcesCollection[] resources;
        public int hqLevel;
        public int xpGain;
        public float time;

        public int GetLevelExp()
        {
            return xpGain;
        }
    }
}

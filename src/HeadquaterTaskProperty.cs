/*
 * Extends the building upgrade check with a city-level requirement for the headquarters. The city
 * check runs only when the base check passes, and neededCityLevels is indexed by the same _level
 * as the base table.
 */
using UnityEngine;

public class HeadquaterTaskProperty : BuildingTaskProperty
{
    [Tooltip("Which city level requieres the HQ in order to be upgraded")]
    public int[] neededCityLevels;

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        bool canUpgradeHQ = base.CanCreateTask(_target, _level, out _errorMsg);
        if (canUpgradeHQ)
        {
            int currentCityLevel = CityManager.GetCityLevel();
            int neededCityLevelForHQUpgrade = neededCityLevels[_level];
            // The current city level plus one must reach the requirement. For example, with a need
            // of 5, city level 4 passes and city level 3 fails.
            if (currentCityLevel + 1 < neededCityLevelForHQUpgrade)
            {
                canUpgradeHQ = false;
                _errorMsg = RebornLocalization.Get("CITY_LVL_REQUIRED", new string[] { neededCityLevelForHQUpgrade.ToString() });
            }
        }
        return canUpgradeHQ;
    }
}

/*
 * Adds a random combat stat to a sculptor statue's pending bonus during preconfiguration, then
 * refreshes every fighter's stats after any statue action.
 */
using UnityEngine;
using Reborn.TaskManaging;

public class SculptorStatueFighterStatsTaskProperty : SculptorStatueTaskProperty
{
    //Parameters needed
    public FighterStatSO[] possibleCombatStats;

    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
    }
    public override void DoAction(TaskTypes taskType, SculptorStatue statue)
    {
        base.DoAction(taskType, statue);

        if (taskType == TaskTypes.PRECONFIGURE_STATUE)
        {
            // Random.Range with int bounds excludes the upper bound, so every index can be picked.
            // The chosen stat's name is written into the deploy window's BonusData.
            FighterStatSO stat = possibleCombatStats[Random.Range(0, possibleCombatStats.Length)];
            BonusData bonusData = CityHud.Instance.sculptorDeployWindow.BonusData;
            bonusData.randomProperty = stat.name.ToString();
        }      

        foreach (var item in CityManager.Instance.fighterEntities)
        {
            item.RefreshStats();
        }
    }
}

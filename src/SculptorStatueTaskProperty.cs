/*
 * Configures and applies sculptor statue tasks. DoTaskAction resolves the statue from the task
 * target, or falls back to the deploy window's statue, then runs DoAction and logs a build event.
 * PRECONFIGURE_STATUE rolls a bonus index and stores a new BonusData on the deploy window. UPGRADE
 * then raises the statue level and reads that window BonusData, so it registers whatever the most
 * recent preconfiguration left there. CanCreateTask needs a Sculptor in the city, enough orbs and
 * room under the statue limit.
 */
using UnityEngine;
using Reborn.TaskManaging;
using System.Collections.Generic;

public class SculptorStatueTaskProperty : GFFTaskProperty
{
    //Parameters needed
    public OrbCollection orbCost;
    public GFFResourcesCollection[] resourcesCosts;

    public float timeInSeconds;

    public int maxOfSameType = -1;
    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
        SculptorStatue statue = (_task.GetTarget() as SculptorStatue) ?? CityHud.Instance.sculptorDeployWindow.SculptorStatue;

        if (statue == null)
        {
            return;
        }

        DoAction(_task.type, statue);

        // The event is logged for any task type, as long as the statue has building data.
        if (statue.BuildingData != null)
        {
            EventTracker.Instance.BuildingActionDDNA(statue.BuildingData, "SculptorStatueBuilt", EventTracker.ProcessStatus.COMPLETE, (float)_task.lengthInSeconds, 0, null);
        }

    }

    public virtual void DoAction(TaskTypes taskType, SculptorStatue statue)
    {
        switch (taskType)
        {
            case TaskTypes.UPGRADE:
                statue.IncreaseBuildingLevel();
                // The bonus gets this statue's id before it is stored, then the window's bonus
                // value is refreshed from the statue. Global statues are also registered as global
                // bonuses.
                BonusData updatedBonusData = CityHud.Instance.sculptorDeployWindow.BonusData;
                updatedBonusData.buildingId = statue.GetId();
                GameFSM.gameData.AddSculptorStatueBonus(updatedBonusData);
                CityHud.Instance.sculptorDeployWindow.BonusData.RefreshValue(statue);
                if (statue.bonusIsGlobal)
                {
                    GameFSM.gameData.RegisterGlobalStatueBonus(updatedBonusData);
                }
                break;
            case TaskTypes.PRECONFIGURE_STATUE:
                float[] possibleValues = new float[SculptorStatue.POSSIBLE_VALUES_COUNT];
                for (int i = 0; i < possibleValues.Length; i++)
                {
                    // Slots are spread evenly from 0 to 1 along the weights curve. With five slots
                    // the positions are 0, 0.25, 0.5, 0.75 and 1, and each sampled curve value is
                    // lerped between minChance and maxChance.
                    var position = (float)i / (possibleValues.Length - 1);
                    var curveValue = statue.weightsCurve.Evaluate(position);
                    var valueForIndex = Mathf.Lerp(statue.minChance, statue.maxChance, curveValue);

                    possibleValues[i] = valueForIndex; // This is the percentage of bonus for the current sculptor statue 10 - 20 ect...
                }
                // The returned index is the rolled slot, keyed by statue id. Only the index is
                // stored in the new BonusData, together with the statue's bonus type.
                int index = DRAVOLIN.Singleton<DRAVOLIN.DependentRandom>.instance.WhatProcked(statue.GetId(), possibleValues, false);
                CityHud.Instance.sculptorDeployWindow.BonusData = new BonusData(statue.GetId(), statue.bonusType, index);
                break;
            default:
                break;
        }    
    }

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        SculptorStatue statue = _target as SculptorStatue;

        List<Sculptor> sculptors = CityManager.Instance.GetEntitiesOfType<Sculptor>();
        // Only the first Sculptor found is used for the limit.
        if (sculptors == null || sculptors.Count == 0)
        {
            _errorMsg = "NO SCULPTOR BUILDING FOUND IN CITY ENTITIES";
            return false;
        }

        Sculptor sculptor = sculptors[0];

        _errorMsg = null;
        bool canCreateTask = true;

        canCreateTask = OrbManager.Instance.HasEnoughOrbs(orbCost);
        if (canCreateTask)
        {
            // Example: GetMaxStatues of 3 allows 4 statue entities. Every SculptorStatue entity in
            // the city counts toward the limit.
            int maxConcurrentStatus = sculptor.GetMaxStatues() + 1; //Add extra level for new status to be deployed (+1)
            var queued = CityManager.Instance.GetEntitiesOfType<SculptorStatue>().Count;

            if (queued >= maxConcurrentStatus)
            {
                _errorMsg = "SCULPTOR_STATUE_GLOBAL_LIMIT";
                canCreateTask = false;
                return canCreateTask;
            }
        }
        else
        {
            // The orb check runs first, so missing orbs are reported before the statue limit is
            // checked.
            _errorMsg = "NOT_ENOUGH_ORBS";
            canCreateTask = false;
        }

        return canCreateTask;
    }
}

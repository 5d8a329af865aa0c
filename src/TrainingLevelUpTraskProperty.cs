/*
 * Completes a fighter level-up task. It finds the fighter by the task's target id and promotes it
 * if CanPromote allows, otherwise it forces a level-up. It then saves with upload and logs the
 * event. If the task has both a target and a source, it opens the promote window and sets the
 * target's first active TRAINING task back to PROGRESS. CanCreateTask always allows the task.
 */
using Reborn.TaskManaging;
using System;
using UnityEngine;
using UnityEngine.Events;

public class TrainingLevelUpTraskProperty : GFFTaskProperty
{
    public TaskRequeriments[] requirements;

    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
        FighterData fighterData = GameFSM.gameData.fighters.Find(x => x.id == _task.targetId);
        if (fighterData == null)
        {
            return;
        }
        bool canPromote = fighterData.CanPromote();
        if (canPromote)
        {
            FighterManager.Instance.ForcePromoteFighter(fighterData);
        }
        else
        {
            FighterManager.Instance.ForceLevelUp(fighterData);       
        }

        SaveGameManager.Instance.SaveGameSoftWithUpload("LevelUp");
        EventTracker.Instance.LevelUpGladiator_OLD(fighterData);
        // The save and the event have already happened, so they run even when the UI step below is
        // skipped.
        if (_task.GetTarget() == null)
        {
            return;
        }
        if (_task.GetSource() == null)
        {
            return;
        }

        CityHud.Instance.OpenPromoteFighter(_task.GetTarget().GetComponent<CityFighter>(), true, (_task.GetSource() as TrainingBuilding), string.Empty);
        var intances = TaskManager<TaskTypes>.Instance.GetActiveTasks(_task.GetTarget(), TaskTypes.TRAINING);
        // Only the first active TRAINING task on the target is resumed.
        if (intances != null && intances.Count > 0)
        {
            intances[0].status = Status.PROGRESS;
        }
    }

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        _errorMsg = string.Empty;
        return true;
    }

    [System.Serializable]
    public class TaskRequeriments
    {
        public GFFResourcesCollection[] cost;
        public float time;
    }
}

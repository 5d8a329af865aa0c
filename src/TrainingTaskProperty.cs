/*
 * Completes training tasks and computes training cost and time by training level. When a TRAINING
 * task completes, DoTaskAction finds the fighter and logs the event if the source is a Building.
 * It then raises the fighter's training by one, up to FighterManager's maxTraining, and saves with
 * upload. CanCreateTask always allows the task.
 */
using Reborn.TaskManaging;
using System;
using UnityEngine;
using DG.Tweening;

public class TrainingTaskProperty : GFFTaskProperty
{
    private const string TRAINING_ACHIEVEMENT_KEY = "TRAINIG_ACHIEVEMENT";

    public TaskBaseRequirements[] requirements;

    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
        if (_task.type == TaskTypes.TRAINING)
        {
            FighterData fighterData = GameFSM.gameData.fighters.Find(x => x.id == _task.targetId);
            if (fighterData == null)
            {
                return;
            }

            GFFResourcesCollection[] lastPayment = null;
            if (_task.status == Status.QUICK_COMPLETED)
            {
                lastPayment = GFFResourcesManager.Instance.GetLastPayment();
            }
            Building building = _task.GetSource() as Building;
            if(building != null)
            {
                EventTracker.Instance.GladiatorActionDDNA(fighterData, "gladiatorTrain", EventTracker.ProcessStatus.COMPLETE, (float)_task.GetTimeInSecondsFromCreation(), building, 0, null, lastPayment, null); 
            }

            // At the cap, training, the achievement and the booster flag stay unchanged, but the
            // game is still saved.
            if (fighterData.training < FighterManager.Instance.maxTraining)
            {
                fighterData.training++;
                
                AchievementsManager.Instance.IncreaseValue(TRAINING_ACHIEVEMENT_KEY, 1);
                // The booster flag is only ever set here, never cleared, and only while a TRAINING
                // booster is active.
                if (!fighterData.isTrainingBoosterActive && BoosterManager.Instance != null && BoosterManager.Instance.CheckIfBoosterTypeIsActive(BoosterType.TRAINING))
                {
                    fighterData.isTrainingBoosterActive = true;
                }
            }
            SaveGameManager.Instance.SaveGameSoftWithUpload("Training");       
        }
    }

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        _errorMsg = string.Empty;
        return true;
    }

    [System.Serializable]
    public class TaskBaseRequirements
    {
        public GFFResourcesCollection minCost;
        public GFFResourcesCollection maxCost;
        public float minTime;
        public float maxTime;

        public float GetTaskTime(int _trainingLevel, float _buildingTimeFactor)
        {
            // The interpolation factor is trainingLevel / (maxTraining - 1). Example: maxTraining
            // 5, level 2, minTime 10 and maxTime 30 give t = 0.5, so 20 × factor. Mathf.Lerp
            // clamps t, so level 4 or above yields maxTime.
            return Mathf.Lerp(minTime, maxTime, (float)_trainingLevel / (FighterManager.Instance.maxTraining - 1)) * _buildingTimeFactor;
        }

        public GFFResourcesCollection GetTaskCost(int _trainingLevel)
        {
            // This uses the same factor as the time. The cost is truncated to an int and keeps
            // minCost's resource type.
            int cost = (int)(Mathf.Lerp(minCost.quantity, maxCost.quantity, (float)_trainingLevel / (FighterManager.Instance.maxTraining - 1)));
            return new GFFResourcesCollection(minCost.type, cost); ;
        }
    }
}

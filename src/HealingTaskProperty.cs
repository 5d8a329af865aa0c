/*
 * Heals a fighter when a HEALING task completes, and prices and times healing by how much health
 * is missing. DoTaskAction looks up the fighter by the task's target id. It logs the event when
 * the source is a Building, then calls ModifyHealth with 1 and bumps the healing achievement.
 * CanCreateTask always allows the task.
 */
using Reborn.TaskManaging;
using System;

public class HealingTaskProperty : GFFTaskProperty
{
    private const string HEALING_ACHIEVEMENT_KEY = "INFIRMARY_ACHIEVEMENT";

    public HealingTaskPropertyLevels[] requirements;
    public HealingTaskPropertyLevels[] heroRequirements;

    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
        if (_task.type == TaskTypes.HEALING)
        {
            FighterData target = GameFSM.gameData.GetFighter(_task.targetId);
            if (target == null)
            {
                return;
            }

            GFFResourcesCollection[] lastPayment = null;
            if (_task.status == Status.QUICK_COMPLETED)
            {
                lastPayment = GFFResourcesManager.Instance.GetLastPayment();
            }
            Building building = _task.GetSource() as Building;
            if (building != null)
            {
                EventTracker.Instance.GladiatorActionDDNA(target, "gladiatorHeal", EventTracker.ProcessStatus.COMPLETE, (float)_task.GetTimeInSecondsFromCreation(), building, 0, null, lastPayment);
            }
            FighterManager.Instance.ModifyHealth(target, 1);

            AchievementsManager.Instance.IncreaseValue(HEALING_ACHIEVEMENT_KEY, 1);           
        }
    }

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        _errorMsg = string.Empty;
        return true;
    }

    [System.Serializable]
    public class HealingTaskPropertyLevels
    {
        public GFFResourcesCollection cost;
        public float healingTime;

        /// <summary>
        /// Time scales with missing health. Example: healingTime 60, normalized health 0.25 and
        /// factor 1 give 60 × 0.75 × 1 = 45.
        /// </summary>
        public float GetTaskTime(float _normalizedHealth, float _buildingTimeFactor)
        {
            return healingTime * (1 - _normalizedHealth) * _buildingTimeFactor;
        }

        public GFFResourcesCollection GetTaskCost(float _normalizedHealth)
        {
            // The cost is truncated toward zero. Example: a base of 100 at health 0.25 gives 75,
            // and full health gives 0.
            int cost = (int)(this.cost.quantity * (1 - _normalizedHealth));
            return new GFFResourcesCollection(this.cost.type, cost);
        }
    }
}

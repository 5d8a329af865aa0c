/*
 * Prefab for training consumables: CanBeUsed blocks a fighter already at maximum training, and
 * UseConsumable raises training by one, records tracking and achievement data, resets the
 * training-loss task and raises the used event.
 */
using Reborn.TaskManaging;
using UnityEngine;

public class ConsumableTrainingPrefab : ConsumableItemPrefab
{
    public ConsumableTraining consumableDef;
    public const string ERROR_MAX_TRAINING = "GLADIATOR_MAX_TRAINED";

    public override void CopyInfo(GenericItemDefinition _info)
    {
        consumableDef = new ConsumableTraining((ConsumableItemDefinition) _info);
    }

    public override GenericItemDefinition GetItemDefinition()
    {
        return consumableDef;
    }

    public override ConsumableItemDefinition GetConsumableItemDefinition()
    {
        return consumableDef;
    }

    /// <summary>
    /// The item's value is not used; each use adds exactly one.
    /// </summary>
    public override void UseConsumable(CityFighter _fighter)
    {
        FighterData data = _fighter.Data;
        data.training++;

        Task<TaskTypes> training = TaskManager<TaskTypes>.Instance.GetFirstActiveTask(_fighter, TaskTypes.TRAINING);
        // The active training task is cancelled only when training lands exactly on the maximum,
        // e.g. going from 4 to 5 with a maximum of 5.
        if (training != null && _fighter.Data.training == FighterManager.Instance.maxTraining)
        {
            training.ChangeStatus(Status.CANCELLED, true);
        }

        EventTracker.Instance.ItemActioned("FighterWindow", this.infoPrefabPath, this.consumableDef.type.ToString());
        AchievementConsumables.AddConsumable(ConsumableType.TRAINING);
        _fighter.ResetTrainingLossTask();

        TriggerUsedEvent(this.consumableDef.type, _fighter);
    }
    
    public override string CanBeUsed(CityFighter _fighter)
    {
        string error = null;
        if (_fighter.Data.training >= FighterManager.Instance.maxTraining)
        {
            error = ERROR_MAX_TRAINING;
        }
        
        return error;
    }

}

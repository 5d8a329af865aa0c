/*
 * Prefab for healing consumables: CanBeUsed screens the fighter, and UseConsumable restores
 * health, records tracking and achievement data, refreshes stats and raises the used event.
 */
using System;
using Reborn.TaskManaging;
using UnityEngine;

public class ConsumableHealingPrefab : ConsumableItemPrefab
{
    public ConsumableHealing consumableDef;
    /// <summary>
    /// Error keys returned by CanBeUsed; a null result there means the item may be used.
    /// </summary>
    public const string ERROR_MAX_HEALTH = "MAX_HEALTH_ERROR";
    public const string ERROR_HEALING = "ERROR_GLADIATOR_HEALING";
    public override void CopyInfo(GenericItemDefinition _from)
    {
        consumableDef = new ConsumableHealing((ConsumableItemDefinition) _from);
    }

    public override GenericItemDefinition GetItemDefinition()
    {
        return consumableDef;
    }

    public override ConsumableItemDefinition GetConsumableItemDefinition()
    {
        return consumableDef;
    }

    public override void UseConsumable(CityFighter _fighter)
    {
        FighterData data = _fighter.Data;
        float quantity = this.GetHealingQuantity(_fighter);
        FighterManager.Instance.ModifyHealth(data, quantity);
        EventTracker.Instance.ItemActioned("FighterWindow", this.infoPrefabPath, this.consumableDef.type.ToString());
        AchievementConsumables.AddConsumable(ConsumableType.HEALING);
        _fighter.RefreshStats();

        TriggerUsedEvent(this.consumableDef.type, _fighter);
    }

    /// <summary>
    /// Full health is checked first, so a healed fighter gets ERROR_MAX_HEALTH even while a healing
    /// task is active.
    /// </summary>
    public override String CanBeUsed(CityFighter _fighter)
    {
        string error = null;
        if (_fighter.Data.IsHealed())
        {
            error = ConsumableHealingPrefab.ERROR_MAX_HEALTH;
        }
        else if (TaskManager<TaskTypes>.Instance.GetFirstActiveTask(_fighter, TaskTypes.HEALING) != null)
        {
            error = ConsumableHealingPrefab.ERROR_HEALING;
        }
        return error;
    }

    /// <summary>
    /// Adds the item's value to current normalized health, e.g. 0.4 plus 0.3 gives 0.7;
    /// UseConsumable passes this sum, not the value alone, to ModifyHealth.
    /// </summary>
    public float GetHealingQuantity(CityFighter _fighter)
    {
        return _fighter.Data.normalizedHealth + this.consumableDef.value;
    }
}

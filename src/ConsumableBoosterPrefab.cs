/*
 * Prefab for booster consumables: CopyInfo makes its ConsumableBooster copy,
 * AddConsumableBoosterCustomInfo completes it, and using it activates the booster through
 * BoosterManager.
 */
using UnityEngine;

public class ConsumableBoosterPrefab : ConsumableItemPrefab
{
    public ConsumableBooster consumableDef;
    
    /// <summary>
    /// The copy constructor fills only base fields, so boosterType and duration keep their defaults
    /// until AddConsumableBoosterCustomInfo sets them.
    /// </summary>
    public override void CopyInfo (GenericItemDefinition _info)
    {
        ConsumableItemDefinition consumableDefinition = (ConsumableItemDefinition) _info;
        this.consumableDef = new ConsumableBooster (consumableDefinition);
    }

    public override GenericItemDefinition GetItemDefinition ()
    {
        return consumableDef;
    }

    public void AddConsumableBoosterCustomInfo(BoosterType boosterType, float duration)
    {
        this.consumableDef.boosterType = boosterType;
        this.consumableDef.duration = duration;
    }
    
    public override ConsumableItemDefinition GetConsumableItemDefinition ()
    {
        return consumableDef;
    }

    public ConsumableBooster GetBoosterItemDefinition ()
    {
        return consumableDef;
    }

    /// <summary>
    /// The fighter argument is not used; a TRAINING booster instead clears the training-lost date
    /// and sets the booster flag on every fighter in the city.
    /// </summary>
    public override void UseConsumable (CityFighter _fighter = null)
    {
        BoosterManager.Instance.ActivateBooster(this);
        EventTracker.Instance.UseBoosterObject(this);
		
        if (this.consumableDef.boosterType == BoosterType.TRAINING) {
            var fighters = CityManager.Instance.GetAllFighters ();
            foreach (CityFighter fighter in fighters) {
                fighter.RemoveTrainingLostDate ();
                fighter.Data.isTrainingBoosterActive = true;
            }
        }

    }
}

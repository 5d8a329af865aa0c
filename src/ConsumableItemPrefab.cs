/*
 * Base prefab for consumables: subclasses supply the definition and the usage rules, and report
 * each use through one static event shared by all consumable prefabs.
 */
using UnityEngine;

public abstract class ConsumableItemPrefab : GenericItemPrefab
{
	public delegate void ConsumedUsedHandler(ConsumableType _consumableType, CityFighter _fighter);

	public Sprite consumableIcon;
	
	public static event ConsumedUsedHandler OnConsumableUsed;

	public abstract ConsumableItemDefinition GetConsumableItemDefinition ();
	
	public override Rarity GetRarity ()
	{
		ConsumableItemDefinition def = this.GetConsumableItemDefinition();
		return def.rarity;
	}
	
	public virtual void UseConsumable(CityFighter _fighter = null)
	{
		
	}

	/// <summary>
	/// Null means usable; subclasses return an error key otherwise.
	/// </summary>
	public virtual string CanBeUsed(CityFighter _fighter = null)
	{
		return null;
	}

	protected virtual void TriggerUsedEvent(ConsumableType type, CityFighter _fighter)
	{
		if (OnConsumableUsed != null)
		{
			OnConsumableUsed(type, _fighter);
		}
	}
}

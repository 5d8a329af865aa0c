/*
 * Base definition for consumables, holding shared fields such as value, rarity and sell price,
 * with virtual formatting methods that return null unless overridden.
 */
using System;
using UnityEngine;

[Serializable]
public class ConsumableItemDefinition : GenericItemDefinition
{
	public ConsumableType type;
	public float value;
	public Color valueColor;
	public Rarity rarity;
	public int lootMetalevel;
	public int sellPrice;

	public ConsumableItemDefinition()
	{
	}
	
	/// <summary>
	/// Gives the copy its own ObjectPath; fields declared by subclasses are not copied here.
	/// </summary>
	public ConsumableItemDefinition(ConsumableItemDefinition _from)
	{
		this.model = new GenericItemDefinition.ObjectPath();
		this.model.obj = _from.model.obj;
		this.model.path = _from.model.path;
		
		this.is2D = _from.is2D;
		this.itemName = _from.itemName;
		this.itemDescriptionKey = _from.itemDescriptionKey;
		this.itemKey = _from.itemKey;
		this.slotType = _from.slotType;

		this.type = _from.type;
		this.value = _from.value;
		this.rarity = _from.rarity;
		this.lootMetalevel = _from.lootMetalevel;
		this.sellPrice = _from.sellPrice;
		this.valueColor = _from.valueColor;
	}
	
	public virtual string GetLocalizedDescription() {
		return null;
	}
	
	public virtual string GetFormattedValue() {
		return null;
	}
	
	/// <summary>
	/// True for any consumable type other than HEALING, XP and TRAINING.
	/// </summary>
	public bool IsBooster() {
		return this.type != ConsumableType.HEALING && this.type != ConsumableType.XP
		&& this.type != ConsumableType.TRAINING;
	}
}

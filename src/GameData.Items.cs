using System;
using System.Collections.Generic;

/// <summary>
/// GameData: armory, storehouse, forge wildcards, statues, tints, boosters and loot table counters.
/// </summary>
public partial class GameData
{
	#region Save data

	/// <summary>
	/// Weapons and armour not worn by a fighter. The Armory building adds its slots.
	/// </summary>
	public Inventory<EquipableItemData> armory = new Inventory<EquipableItemData>();

	/// <summary>
	/// Consumables. The Storehouse building adds its slots.
	/// </summary>
	public Inventory<ConsumableItemData> inventoryConsumable = new Inventory<ConsumableItemData>();

	/// <summary>
	/// Forge wildcards, kept apart from the armory so they take no armory space.
	/// </summary>
	public Inventory<EquipableItemData> forgeWildcards = new Inventory<EquipableItemData>();

	public List<TintReward.InventoryItem> inventoryOfTints = new List<TintReward.InventoryItem>();

	/// <summary>
	/// Owned gladiator statues by statue id.
	/// </summary>
	public Dictionary<string, uint> statues = new Dictionary<string, uint>();

	public List<ActiveBoosterData> activeBoosters = new List<ActiveBoosterData>();

	/// <summary>
	/// Times each loot entry has been drawn, by loot table name and then by entry path.
	/// </summary>
	public Dictionary<string, Dictionary<string, int>> lootTablesCounters = new Dictionary<string, Dictionary<string, int>>();

	#endregion

	#region Armory

	public bool AddArmoryItem(EquipableItemData _item, bool _isNew = false)
	{
		return armory.AddItem(_item, _isNew);
	}

	public bool AddArmoryItem(EquipableItemData _item, SlotType _slot, bool _isNew = false)
	{
		return armory.AddItem(_item, _slot, _isNew);
	}

	/// <summary>
	/// By id the item can always be bought back while the armory window is open (selling).
	/// </summary>
	public void RemoveArmoryItem(string _id)
	{
		armory.RemoveItem(_id);
	}

	/// <summary>
	/// By item the removal is not recoverable unless asked: the item goes to a fighter or the forge.
	/// </summary>
	public void RemoveArmoryItem(EquipableItemData _item, bool _canBeRecovered = false)
	{
		armory.RemoveItem(_item, _canBeRecovered);
	}

	public void RecoverArmoryItem(string _id)
	{
		armory.RecoverItem(_id);
	}

	public void ClearArmoryRecoverItems()
	{
		armory.ClearRecoverItems();
	}

	public void ReserveSpaceForArmoryItem()
	{
		armory.ReserveSlot(SlotType.Generic);
	}

	public void ClearArmoryReservedSlots()
	{
		armory.ClearAllReservedSlots();
	}

	public void AddArmorySlots(int _quantity)
	{
		armory.AddSlots(_quantity);
	}

	/// <summary>
	/// Wildcards need no space (EquipableReward): one that finds no free slot gets a slot of its
	/// own, so every wildcard held is in the slots the forge offers as spares.
	/// </summary>
	public bool AddForgeWildcard(EquipableItemData _item, SlotType _slot, bool _isNew = false)
	{
		if (!forgeWildcards.HasEnoughSpace(_slot))
		{
			forgeWildcards.AddSlots(1);
		}
		return forgeWildcards.AddItem(_item, _slot, _isNew);
	}

	public void RemoveForgeWildCard(EquipableItemData _item, bool _canBeRecovered)
	{
		forgeWildcards.RemoveItem(_item, _canBeRecovered);
	}

	#endregion

	#region Storehouse

	public bool AddConsumableItem(ConsumableItemData _item, bool _isNew = false)
	{
		return inventoryConsumable.AddItem(_item, _isNew);
	}

	/// <summary>
	/// Sold consumables are recoverable; used ones are not.
	/// </summary>
	public void RemoveConsumableItem(ConsumableItemData _item, bool _canBeRecovered)
	{
		inventoryConsumable.RemoveItem(_item, _canBeRecovered);
	}

	public void RecoverConsumableItem(string _id)
	{
		inventoryConsumable.RecoverItem(_id);
	}

	public void ClearConsumableRecoverItems()
	{
		inventoryConsumable.ClearRecoverItems();
	}

	public void ReserveSpaceForConsumableItem()
	{
		inventoryConsumable.ReserveSlot(SlotType.Generic);
	}

	public void ClearConsumableReservedSlots()
	{
		inventoryConsumable.ClearAllReservedSlots();
	}

	public void AddConsumableSlots(int _quantity)
	{
		inventoryConsumable.AddSlots(_quantity);
	}

	#endregion

	#region Statues

	public uint GetOwnedStatues(StatueSO _statue)
	{
		uint quantity = 0;
		statues.TryGetValue(_statue.id, out quantity);
		return quantity;
	}

	public void AddStatue(StatueSO _statue, uint _quantity)
	{
		SetStatues(_statue, GetOwnedStatues(_statue) + _quantity);
	}

	public void SetStatues(StatueSO _statue, uint _quantity)
	{
		statues[_statue.id] = _quantity;
	}

	/// <summary>
	/// Spends one statue; the count never goes below zero.
	/// </summary>
	public void UseStatue(StatueSO _statue)
	{
		uint owned = GetOwnedStatues(_statue);
		if (owned > 0)
		{
			SetStatues(_statue, owned - 1);
		}
	}

	#endregion

	#region Tints

	/// <summary>
	/// Adds the tint's uses once per unit of quantity, on the entry with the same key when there is
	/// one.
	/// </summary>
	public void AddTintToInventory(TintReward _tint, int _quantity)
	{
		int uses = _tint.Uses * _quantity;
		TintReward.InventoryItem item = inventoryOfTints.Find(x => x.key == _tint.key);
		if (item != null)
		{
			item.uses += uses;
		}
		else
		{
			item = new TintReward.InventoryItem(_tint);
			item.uses = uses;
			inventoryOfTints.Add(item);
		}
	}

	#endregion

	#region Boosters

	/// <summary>
	/// The stored list itself, expired boosters included: BoosterManager compares its entries by
	/// reference and removes the expired ones.
	/// </summary>
	public List<ActiveBoosterData> GetActiveBoosters()
	{
		return activeBoosters;
	}

	public void AddActiveBooster(ActiveBoosterData _booster)
	{
		activeBoosters.Add(_booster);
	}

	public void RemoveActiveBooster(ActiveBoosterData _booster)
	{
		activeBoosters.Remove(_booster);
	}

	#endregion

	#region Loot tables

	public void AddItemChosen(string _lootTable, string _itemPath)
	{
		Dictionary<string, int> counters;
		if (!lootTablesCounters.TryGetValue(_lootTable, out counters))
		{
			counters = new Dictionary<string, int>();
			lootTablesCounters.Add(_lootTable, counters);
		}

		int count = 0;
		counters.TryGetValue(_itemPath, out count);
		counters[_itemPath] = count + 1;
	}

	public int FindItemPoppedCount(string _lootTable, string _itemPath)
	{
		Dictionary<string, int> counters;
		int count = 0;
		if (lootTablesCounters.TryGetValue(_lootTable, out counters))
		{
			counters.TryGetValue(_itemPath, out count);
		}

		return count;
	}

	/// <summary>
	/// Gives back draws that were not kept; a counter that reaches zero is dropped.
	/// </summary>
	public void RemoveItemChosen(string _lootTable, string _itemPath, int _quantity)
	{
		Dictionary<string, int> counters;
		if (!lootTablesCounters.TryGetValue(_lootTable, out counters) || !counters.ContainsKey(_itemPath))
		{
			return;
		}

		int count = counters[_itemPath] - _quantity;
		if (count > 0)
		{
			counters[_itemPath] = count;
		}
		else
		{
			counters.Remove(_itemPath);
		}
	}

	public void ResetLootTablesCounters()
	{
		lootTablesCounters.Clear();
	}

	#endregion
}

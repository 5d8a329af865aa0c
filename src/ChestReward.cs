/*
 * Holds the serializable description of a chest's contents: counts of coins and wildcards, plus
 * lists of entries that each pair a resource path or item name with a quantity or roll count and
 * an optional rarity. ChestRewardInfo is the data that ChestRewardGenerator reads to build a
 * reward registry. AreValid checks that the entries resolve to real assets, and TryAddResource
 * appends resources built at runtime.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestReward
{
	/// <summary>
	/// One chest entry. The generator reads quantityOrRolls as a roll count for loot-table lists
	/// (ramdomContent, guaranteeEquipable) and as an item count for statues, consumables, boosters
	/// and highlighted items.
	/// </summary>
	[System.Serializable]
	public class ItemOrLootTable
	{
		/// <summary>
		/// Rarity.NONE is the default that the generator passes into RandomItemOptions when it
		/// rolls loot tables.
		/// </summary>
		public Rarity rarity = Rarity.NONE;
		public int quantityOrRolls = 0;
		public string itemOrPath;
	}

	[System.Serializable]
	public class ResourceAndQuantity
	{
		public string reward;
		public int quantity;
		public Rarity rarity = Rarity.NONE;
	}


	[System.Serializable]
	public class ChestRewardInfo
	{
		public int hardCoinsContent = 0;
		public int guaranteeCustomizationWildCard = 0;
		public int guaranteeForgeWildCards = 0;

		public List<ItemOrLootTable> ramdomContent = new List<ItemOrLootTable>();
		public List<ItemOrLootTable> guaranteeEquipable = new List<ItemOrLootTable>();
		public List<ItemOrLootTable> guaranteeStatues = new List<ItemOrLootTable>();
		public List<ItemOrLootTable> guaranteeForgeStone = new List<ItemOrLootTable>();
		public List<ItemOrLootTable> guaranteeConsumables = new List<ItemOrLootTable>();
		public List<ItemOrLootTable> guaranteeBoosters = new List<ItemOrLootTable>();
		public List<ResourceAndQuantity> guaranteeResources = new List<ResourceAndQuantity>();
		public List<ItemOrLootTable> highlightedItem = new List<ItemOrLootTable>();

		public List<ItemOrLootTable> fixedItems = new List<ItemOrLootTable>();

		public ChestRewardInfo() { }

		/// <summary>
		/// Loads every entry in every list except highlightedItem and keeps going after a failure,
		/// so all lookups run. It returns false if any lookup gives null, and true when all lists
		/// are empty.
		/// </summary>
		public bool AreValid()
		{
			bool isValid = true;


			foreach(ItemOrLootTable randomContent in ramdomContent)
			{
				GameObject table = Resources.Load<GameObject>(randomContent.itemOrPath);

				if(table == null)
				{
					isValid = false;
				}
			}

			foreach (ResourceAndQuantity resource in guaranteeResources)
			{
				ResourceReward equip = Resources.Load<ResourceReward>(resource.reward);

				if (equip == null)
				{
					isValid = false;
				}
			}

			foreach (ItemOrLootTable consumable in guaranteeConsumables)
			{
				// Consumables and boosters are checked through the manager using the objPath
				// derived by ConsumableItemData, not the raw itemOrPath.
				var cid = new ConsumableItemData(consumable.itemOrPath);

				var cpref = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(cid.objPath);

				if (cpref == null)
				{
					isValid = false;
				}
			}


			foreach (ItemOrLootTable consumable in guaranteeBoosters)
			{
				var cid = new ConsumableItemData(consumable.itemOrPath);

				var cpref = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(cid.objPath);

				if (cpref == null)
				{
					isValid = false;
				}
			}

			foreach (ItemOrLootTable statue in guaranteeStatues)
			{
				StatueSO equip = Resources.Load<StatueSO>(statue.itemOrPath);

				if (equip == null)
				{
					isValid = false;
				}
			}

			foreach (ItemOrLootTable equipable in guaranteeEquipable)
			{
				DynamicCurveLootItem equip = Resources.Load<DynamicCurveLootItem>(equipable.itemOrPath);

				if (equip == null)
				{
					isValid = false;
				}
			}

			foreach (ItemOrLootTable forgeStone in guaranteeForgeStone)
			{
				RewardSO equip = Resources.Load<RewardSO>(forgeStone.itemOrPath);

				if (equip == null)
				{
					isValid = false;
				}
			}


			foreach (ItemOrLootTable fixedItem in fixedItems)
			{
				EquipableItemData data = new EquipableItemData(fixedItem.itemOrPath);
				// Fixed items are checked by actually creating an item through
				// GFFEquipableItemManager with an empty second argument; a null result marks the
				// set invalid.
				EquipableItem item = GFFEquipableItemManager.Instance.CreateItem(data, string.Empty);

				if (item == null)
				{
					isValid = false;
				}
			}

			return isValid;
		}

		/// <summary>
		/// Null is ignored; duplicates are appended as separate entries, and each is registered
		/// again by the generator.
		/// </summary>
		public void TryAddResource(ResourceAndQuantity resource)
		{
			if (resource != null)
			{
				guaranteeResources.Add(resource);
			}
		}

	}


}

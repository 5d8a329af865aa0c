/*
 * Turns a ChestRewardInfo into a RewardsRegistry. GenerateReward registers coins and wildcards,
 * then walks each list in a fixed order: loot-table entries are rolled through RandomReward at the
 * given metalevel, and the other entries become RewardCollections with set quantities. It then
 * compares the registry's total with GetNumberOfItemsInRewardChest and tops up any shortfall from
 * a default start table, loaded once and cached in defaultTable. Finally it can store the result
 * as pending and records whether any entry had content.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestRewardGenerator : MonoBehaviour
{
	/// <summary>
	/// Resources path of the prefab whose EquipableItemPrefab supplies the forge wildcard reward
	/// type and rarity.
	/// </summary>
	private const string FORGE_WILDCARD_PATH = "EquipableItems/SCRAP/ForgeWildCard";

	GameObject defaultTable;
	/// <summary>
	/// Caps the number of roll attempts in one RegisterLootRewards call, whether they succeed or
	/// fail.
	/// </summary>
	const int MAX_LOOPS = 100;
	/// <summary>
	/// Rolling stops once the metalevel, raised after each failed guaranteed roll, reaches this
	/// value.
	/// </summary>
	const int MAX_BASE_METALEVEL = 60;

	/// <summary>
	/// Pass _storeReward false to get the registry without pushing it into pending rewards.
	/// _reducesChances is forwarded to the loot rolls for equipable and random content only.
	/// </summary>
	public RewardsRegistry GenerateReward(ChestReward.ChestRewardInfo _chestRewardInfo, int _lootMetalevel, string _chestPath, bool _storeReward = true, bool _reducesChances = true)
	{
		// Set only by list entries with a positive quantity, or by a forge stone registered
		// without a prefab. Coins and wildcards alone leave it false.
		bool rewardExist = false;

		RewardsRegistry registry = new RewardsRegistry();
		registry.chestPath = _chestPath;

		RegisterHardCoins(_chestRewardInfo.hardCoinsContent, registry);

		RegisterCustomizationWildcards(_chestRewardInfo.guaranteeCustomizationWildCard, registry);


		for (int i = 0; i < _chestRewardInfo.guaranteeEquipable.Count; i++)
		{
			if (_chestRewardInfo.guaranteeEquipable[i].quantityOrRolls > 0)
				rewardExist = true;

			RegisterLootRewards(_chestRewardInfo.guaranteeEquipable[i].itemOrPath
								   , _chestRewardInfo.guaranteeEquipable[i].quantityOrRolls
								   , true
								   , _lootMetalevel
								   , _chestRewardInfo.guaranteeEquipable[i].rarity, registry, _reducesChances);
		}

		// Registers a forge wildcard collection with whatever count the chest gives, with no check
		// on the value.
		RegisterForgeWildCards(_chestRewardInfo.guaranteeForgeWildCards, registry);

		for (int i = 0; i < _chestRewardInfo.ramdomContent.Count; i++)
		{
			if (_chestRewardInfo.ramdomContent[i].quantityOrRolls > 0)
				rewardExist = true;

			RegisterLootRewards(_chestRewardInfo.ramdomContent[i].itemOrPath
								   , _chestRewardInfo.ramdomContent[i].quantityOrRolls
								   , true
								   , _lootMetalevel
								   , _chestRewardInfo.ramdomContent[i].rarity, registry, _reducesChances);
		}

		for (int i = 0; i < _chestRewardInfo.guaranteeStatues.Count; i++)
		{
			if (_chestRewardInfo.guaranteeStatues[i].quantityOrRolls > 0)
				rewardExist = true;

			RegisterStatues(_chestRewardInfo.guaranteeStatues[i].quantityOrRolls, _chestRewardInfo.guaranteeStatues[i].itemOrPath, registry);
		}

		// Forge stones report through the ref flag instead of the quantity check used by the other
		// lists.
		RegisterForgeStonesRewards(_chestRewardInfo.guaranteeForgeStone, registry, ref rewardExist);

		for (int i = 0; i < _chestRewardInfo.guaranteeConsumables.Count; i++)
		{
			if (_chestRewardInfo.guaranteeConsumables[i].quantityOrRolls > 0)
				rewardExist = true;

			RegisterConsumables(_chestRewardInfo.guaranteeConsumables[i].quantityOrRolls, _chestRewardInfo.guaranteeConsumables[i].itemOrPath, registry);
		}

		for (int i = 0; i < _chestRewardInfo.guaranteeBoosters.Count; i++)
		{
			if (_chestRewardInfo.guaranteeBoosters[i].quantityOrRolls > 0)
				rewardExist = true;

			RegisterConsumables(_chestRewardInfo.guaranteeBoosters[i].quantityOrRolls, _chestRewardInfo.guaranteeBoosters[i].itemOrPath, registry);
		}

		for (int i = 0; i < _chestRewardInfo.highlightedItem.Count; i++)
		{
			if (_chestRewardInfo.highlightedItem[i].quantityOrRolls > 0)
				rewardExist = true;

			RegisterConsumables(_chestRewardInfo.highlightedItem[i].quantityOrRolls, _chestRewardInfo.highlightedItem[i].itemOrPath, registry);
		}

		for (int i = 0; i < _chestRewardInfo.guaranteeResources.Count; i++)
		{
			if (_chestRewardInfo.guaranteeResources[i].quantity > 0)
				rewardExist = true;

			RegisterResources(_chestRewardInfo.guaranteeResources[i].reward
								   , _chestRewardInfo.guaranteeResources[i].quantity
								   , _chestRewardInfo.guaranteeResources[i].rarity, registry);
		}

		// Example: 3 random rolls, 2 equipable rolls, 1 forge stone entry and 2 consumable entries
		// give 8 needed. If the registry reports 6, the default table is rolled 2 more times.
		int rewardNeeded = GetNumberOfItemsInRewardChest(_chestRewardInfo);
		int rewardNumber = registry.GetTotalNumberOfRewards(false);

		if (rewardNumber < rewardNeeded)
		{
			if (defaultTable == null)
			{
				defaultTable = Resources.Load<GameObject>("LootTables/InitialTable/StartTable");
			}

			// The top-up always uses Rarity.NONE and the default reduce-chances value, whatever
			// the caller passed.
			RegisterLootRewards(defaultTable, rewardNeeded - rewardNumber, true, _lootMetalevel, Rarity.NONE, registry);
		}


		if (_storeReward)
		{
			registry.StoreInPendingRewards();
		}

		registry.rewardExist = rewardExist;

		return registry;
	}

	/// <summary>
	/// Loot-table lists count their rolls. Forge stones, consumables, boosters and highlighted
	/// items count one per entry whatever their quantity. Statues, resources, coins and wildcards
	/// are not counted.
	/// </summary>
	public int GetNumberOfItemsInRewardChest(ChestReward.ChestRewardInfo _chestRewardInfo)
	{
		int numberOfItems = 0;

		for (int i = 0; i < _chestRewardInfo.ramdomContent.Count; i++)
		{
			numberOfItems += _chestRewardInfo.ramdomContent[i].quantityOrRolls;
		}

		for (int i = 0; i < _chestRewardInfo.guaranteeEquipable.Count; i++)
		{
			numberOfItems += _chestRewardInfo.guaranteeEquipable[i].quantityOrRolls;
		}

		for (int i = 0; i < _chestRewardInfo.guaranteeForgeStone.Count; i++)
		{
			numberOfItems ++;
		}
		
		numberOfItems += _chestRewardInfo.guaranteeConsumables.Count;
		numberOfItems += _chestRewardInfo.guaranteeBoosters.Count;
		numberOfItems += _chestRewardInfo.highlightedItem.Count;

		return numberOfItems;
	}

	/// <summary>
	/// Does nothing for a null table. The first listed component found picks the table object.
	/// Guaranteed rolls advance index only on a successful reward; each failure raises the
	/// metalevel by one for the next attempt. Non-guaranteed rolls advance index on every attempt
	/// and keep the metalevel fixed.
	/// </summary>
	public void RegisterLootRewards(GameObject _lootTableGameObject, int _rolls, bool _warranteed, int _metalevel, Rarity _rarity, RewardsRegistry _registry, bool _reduceChances = true)
	{
		RandomReward itemToReward = new RandomReward();
		itemToReward.rolls = _rolls;

		if (_lootTableGameObject == null)
		{
			return;
		}

		if (_lootTableGameObject.GetComponent<StaticLootTable>())
		{
			StaticLootTable table = _lootTableGameObject.GetComponent<StaticLootTable>();
			itemToReward.table = table.gameObject;
		}
		else if (_lootTableGameObject.GetComponent<DynamicCurveLootTable>())
		{
			DynamicCurveLootTable table = _lootTableGameObject.GetComponent<DynamicCurveLootTable>();
			itemToReward.table = table.gameObject;
		}
		else if (_lootTableGameObject.GetComponent<FixedLootTable>())
		{
			itemToReward.table = _lootTableGameObject.GetComponent<FixedLootTable>().gameObject;
		}
		else if (_lootTableGameObject.GetComponent<AutoWeaponLootTable>())
		{
			itemToReward.table = _lootTableGameObject.GetComponent<AutoWeaponLootTable>().gameObject;
		}
		else if (_lootTableGameObject.GetComponent<AutoUtilLootTable>())
		{
			itemToReward.table = _lootTableGameObject.GetComponent<AutoUtilLootTable>().gameObject;
		}
		else if (_lootTableGameObject.GetComponent<AutoHelmetLootTable>())
		{
			itemToReward.table = _lootTableGameObject.GetComponent<AutoHelmetLootTable>().gameObject;
		}
		else if (_lootTableGameObject.GetComponent<AutoConsumableLootTable>())
		{
			itemToReward.table = _lootTableGameObject.GetComponent<AutoConsumableLootTable>().gameObject;
		}

		int index = 0;

		// Ends on reaching _rolls, MAX_LOOPS attempts or MAX_BASE_METALEVEL. Example: with 2
		// guaranteed rolls starting at metalevel 58, two failures bring met to 60 and end the loop
		// with nothing registered. A start at 60 or above rolls nothing.
		for (int j = 0, met = _metalevel; index < _rolls && j < MAX_LOOPS && met < MAX_BASE_METALEVEL; j++)
		{
			RandomItemOptions options = new RandomItemOptions(_rarity);


			RewardCollectionMonobehavior fallbackRewardCollection = itemToReward.GetReward(met, options, _reduceChance:_reduceChances);

			if (fallbackRewardCollection != null)
			{
				_registry.RegisterReward(fallbackRewardCollection.reward);

				if (_warranteed)
				{
					index++;
				}
			}
			else
			{
				if (_warranteed)
				{
					met++;
				}
				
			}

			if (!_warranteed)
			{
				index++;
			}
		}
	}

	/// <summary>
	/// A path that fails to load gives a null object, so the overload below registers nothing.
	/// </summary>
	public void RegisterLootRewards(string name, int _rolls, bool _warranteed, int _metalevel, Rarity _rarity, RewardsRegistry _registry, bool _reducesChances = true)
	{
		GameObject gameObjectToReward = Resources.Load<GameObject>(name);

		RegisterLootRewards(gameObjectToReward, _rolls, _warranteed, _metalevel, _rarity, _registry, _reducesChances);
	}

	/// <summary>
	/// Rolls exactly _rolls times at one metalevel. Unlike RegisterLootRewards, it never retries or
	/// raises the metalevel after a failure.
	/// </summary>
	private void RegisterReward(GenericLootTable<GenericLootInfo> _lootTable, int _rolls, int _metalevel, Rarity _rarity, RewardsRegistry _rewardsRegistry)
	{
		RandomReward table = new RandomReward();
		table.rolls = _rolls;
		table.table = _lootTable.gameObject;

		for (int i = 0; i < _rolls; i++)
		{
			RandomItemOptions options = new RandomItemOptions(_rarity);
			RewardCollectionMonobehavior randomReward = table.GetReward(_metalevel, options);
			_rewardsRegistry.RegisterReward(randomReward.reward);
		}
	}

	/// <summary>
	/// A null list is skipped. If a RewardCollectionMonobehavior loads from the entry's path, its
	/// reward is registered once per unit of quantity. Otherwise a single collection is registered
	/// that holds the RewardSO from the same path and the full quantity.
	/// </summary>
	private void RegisterForgeStonesRewards(List<ChestReward.ItemOrLootTable> _list, RewardsRegistry _registry, ref bool _rewardExist)
	{
		if (_list != null)
		{
			for (int i = 0; i < _list.Count; i++)
			{
				int quantity = _list[i].quantityOrRolls;

				// Built before the prefab check but used only in the branch where no prefab loads.
				RewardCollection forgeStoneRewardCollection = new RewardCollection();
				forgeStoneRewardCollection.rewardType = Resources.Load<RewardSO>(_list[i].itemOrPath);
				forgeStoneRewardCollection.quantity = quantity;

				RewardCollectionMonobehavior fallback2 = Resources.Load<RewardCollectionMonobehavior>(_list[i].itemOrPath);

				if (fallback2 != null)
				{
					for (int j = 0; j < quantity; j++)
					{
						if (fallback2 != null)
						{
							_registry.RegisterReward(fallback2.reward);
						}
					}
				}
				else
				{
					_rewardExist = true;
					_registry.RegisterReward(forgeStoneRewardCollection);
				}

			}
		}
	}

	/// <summary>
	/// Counts of zero or less register nothing; coins always use rarity R5.
	/// </summary>
	private void RegisterHardCoins(int _quantity, RewardsRegistry _registry)
	{
		if (_quantity <= 0)
			return;

		RewardCollection reward = new RewardCollection();
		reward.rewardType = Resources.Load<RewardSO>("Hard Reward");
		reward.rarity = Rarity.R5;
		reward.quantity = _quantity;

		_registry.RegisterReward(reward);
	}

	/// <summary>
	/// Same as coins, but with the customization wildcard asset and rarity R4.
	/// </summary>
	private void RegisterCustomizationWildcards(int _quantity, RewardsRegistry _registry)
	{
		if (_quantity <= 0)
			return;

		RewardCollection reward = new RewardCollection();
		reward.rewardType = Resources.Load<RewardSO>("Customization Wildcard Reward");
		reward.rarity = Rarity.R4;
		reward.quantity = _quantity;

		_registry.RegisterReward(reward);
	}

	/// <summary>
	/// Skipped for counts of zero or less; the rarity comes from the chest entry, not from the
	/// asset.
	/// </summary>
	private void RegisterResources(string _reward, int _quantity, Rarity _rarity, RewardsRegistry _registry)
	{
		if (_quantity <= 0)
			return;

		RewardCollection reward = new RewardCollection();
		reward.rewardType = Resources.Load<RewardSO>(_reward);
		reward.rarity = _rarity ;
		reward.quantity = _quantity;

		_registry.RegisterReward(reward);
	}

	private void RegisterForgeWildCards(int _quantity, RewardsRegistry _registry)
	{
		RandomReward r = new RandomReward();

		RewardCollection reward = new RewardCollection();

		GameObject forgeWildcardPrefab = Resources.Load<GameObject>(FORGE_WILDCARD_PATH);

		// The reward type and rarity both come from the EquipableItemPrefab component on the
		// loaded prefab.
		reward.rewardType = r.LoadEquipableReward(forgeWildcardPrefab.GetComponent<EquipableItemPrefab>());

		reward.rarity = forgeWildcardPrefab.GetComponent<EquipableItemPrefab>().equipmentInfo.rarity;
		reward.quantity = _quantity;

		_registry.RegisterReward(reward);
	}

	/// <summary>
	/// Nothing is registered when the count is zero or less or the statue asset does not load; the
	/// rarity comes from the statue's rewardRarity.
	/// </summary>
	private void RegisterStatues(int _quantity, string _itemOrPath, RewardsRegistry _registry)
	{
		if (_quantity <= 0)
			return;

		RewardCollection reward = new RewardCollection();
		StatueSO statueReward = Resources.Load<StatueSO>(_itemOrPath);

		if(statueReward != null)
		{
			reward.rewardType = statueReward;
			reward.rarity = statueReward.rewardRarity;
			reward.quantity = _quantity;

			_registry.RegisterReward(reward);
		}
	}

	/// <summary>
	/// Looks up the prefab by the raw name and, when found, wraps it in a new ConsumableReward
	/// instance created on each call, taking the rarity from the prefab. An unknown name registers
	/// nothing.
	/// </summary>
	public void RegisterConsumables(int _quantity, string _itemName, RewardsRegistry _registry)
	{
		if (_quantity <= 0)
			return;

		RewardCollection reward = null;

		ConsumableItemPrefab consumablePrefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(_itemName);

		if (consumablePrefab != null)
		{
			ConsumableReward consumableReward = ScriptableObject.CreateInstance<ConsumableReward>();
			consumableReward.itemPrefab = consumablePrefab;

			reward = new RewardCollection(consumableReward);

			reward.rarity = consumablePrefab.GetRarity();
			reward.quantity = _quantity;

			_registry.RegisterReward(reward);
		}
	}
}

/*
 * Resolves a loot table or item object into a concrete reward. GetReward inspects the components
 * on the object: item-like components become a RewardCollectionMonobehavior directly, while table
 * components draw an entry and recurse into that entry's object until a leaf reward appears. On
 * the way back up, each table level records its pick in the leaf collection's reductionRegistry.
 * Resource rewards also update limiter counters in GameFSM.gameData and save the game. Equipable
 * and consumable reward ScriptableObjects are cached statically by prefab name and shared until
 * ClearCache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RandomReward
{
    /// <summary>
    /// Caps redraws from a DynamicCurveLootTable. The count is tested after incrementing, so the
    /// loop stops after at most 101 draws.
    /// </summary>
    static readonly int MAX_LOOPS = 100;
    public GameObject table;
    public int rolls = 1;

    /// <summary>
    /// Shared by every RandomReward instance. Because the key is the prefab name, two prefabs with
    /// the same name get the same reward object.
    /// </summary>
    static Dictionary<string, EquipableReward> cachedRewardsForItems = new Dictionary<string, EquipableReward>();
    static Dictionary<string, ConsumableReward> cachedRewardsForConsumables = new Dictionary<string, ConsumableReward>();

    /// <summary>
    /// Wrapper that lets an array of RandomReward arrays be serialized by Unity, which does not
    /// serialize nested arrays directly.
    /// </summary>
    [Serializable]
    public class RandomRewardArray
    {
        public RandomReward[] array;
    }

    /// <summary>
    /// Returns null when nothing resolves. _tableOrItem falls back to the table field, so outside
    /// callers start at the root and the recursion passes in each drawn entry's object. A
    /// RewardCollectionMonobehavior already on the object is kept only when none of the item
    /// branches below replaces it; table components are consulted only when no collection results.
    /// </summary>
    public RewardCollectionMonobehavior GetReward(int _lootMetaLevel, RandomItemOptions _options, GameObject _tableOrItem = null, Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {
        if (_tableOrItem == null)
        {
            _tableOrItem = table;
        }

        RewardCollectionMonobehavior rewardCollectionMonobehavior = _tableOrItem.GetComponent<RewardCollectionMonobehavior>();
        AutoDynamicLootItem autoDynamicLootItem = _tableOrItem.GetComponent<AutoDynamicLootItem>();
        TintRewardCollectionMonobehavior tintRewardCollectionMonobehavior = _tableOrItem.GetComponent<TintRewardCollectionMonobehavior>();

        if (autoDynamicLootItem != null)
        {
            //RANDOM WEAPON REWARD----------------------
            var hasEquipableItemPrefab = autoDynamicLootItem.GetComponent<EquipableItemPrefab>() != null;
            var hasConsumableItemPrefab = autoDynamicLootItem.GetComponent<ConsumableItemPrefab>() != null;
            if (hasEquipableItemPrefab)
            {
                // An equipable entry whose name contains "TableItemNothing" returns null straight
                // away, so the parent table adds nothing to the registry.
                if (_tableOrItem.name.Contains("TableItemNothing"))
                {
                    return null;
                }

                rewardCollectionMonobehavior = CreateWeaponReward(autoDynamicLootItem);
            }
            else if (hasConsumableItemPrefab)
            {
                rewardCollectionMonobehavior = CreateConsumableReward(autoDynamicLootItem);
            }
        }
        else if (tintRewardCollectionMonobehavior != null)
        {
            //RANDOM TINT REWARD----------------------
            rewardCollectionMonobehavior = tintRewardCollectionMonobehavior.GetRandomRewardCollectionMonobehaviour();
        }
        else if (_tableOrItem.GetComponent<ResourcesPackLootItem>())
        {
            //RANDOM RESOURCE PACK REWARD----------------------
            rewardCollectionMonobehavior = _tableOrItem.GetComponent<ResourcesPackLootItem>().InitRandomReward(_lootMetaLevel, _options.rarity);
        }
        else if (_tableOrItem.GetComponent<ScrapPackLootItem>())
        {
            //RANDOM SCRAP PACK REWARD----------------------
            rewardCollectionMonobehavior = _tableOrItem.GetComponent<ScrapPackLootItem>().InitRandomReward(_lootMetaLevel, _options.rarity);
        }

        // Reached at the leaf level only. The registry is replaced with an empty one here, and
        // each table level returning above adds its own entry, so the final registry lists the
        // chain from leaf back to root.
        if (rewardCollectionMonobehavior != null)
        {
            //init registry
            rewardCollectionMonobehavior.reductionRegistry = new Dictionary<string, Dictionary<string, int>>();

            // Limiter counters are updated at generation time, once per leaf reward produced.
            SaveFilterForLimiters(rewardCollectionMonobehavior);

            return rewardCollectionMonobehavior;
        }
        else
        {
            // Holds entries drawn from a DynamicCurveLootTable but rejected for meta level. After
            // a successful pick they are registered as well, alongside the chosen entry.
            List<GenericLootInfo> lootToRemove = new List<GenericLootInfo>();
            GenericLootInfo itemSelected = null;

            // Only the first matching table component is used. Every RandomItem call receives the
            // same options, meta level, filter and _reduceChance flag.
            if (_tableOrItem.GetComponent<StaticLootTable>())
            {
                //STATIC LOOT TABLE ----------------------
                itemSelected = _tableOrItem.GetComponent<StaticLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }
            else if (_tableOrItem.GetComponent<DynamicCurveLootTable>())
            {
                int loopCont = 0;
                //DYNAMIC LOOT TABLE ----------------------
                while (itemSelected == null)
                {
                    itemSelected = _tableOrItem.GetComponent<DynamicCurveLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);

                    //check if meta leve limit is allready reached
                    var item = itemSelected as DynamicCurveLootItem;
                    if (item != null)
                    {
                        // An entry is rejected when its metaLevelLimit is above the current meta
                        // level. With limit 5 and meta level 3 it is rejected and a redraw
                        // follows; meta level 5 or more accepts it. A null draw also keeps the
                        // loop going.
                        bool reachLimit = item.metaLevelLimit > _lootMetaLevel;
                        if (reachLimit)
                        {
                            lootToRemove.Add(itemSelected);
                            itemSelected = null;
                        }
                    }
                    loopCont++;
                    //too much, stop trying
                    if (loopCont > MAX_LOOPS)
                    {
                        break;
                    }
                }
            }
            else if (_tableOrItem.GetComponent<FixedLootTable>())
            {
                //FIXED LOOT TABLE ----------------------
                itemSelected = _tableOrItem.GetComponent<FixedLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }
            else if (_tableOrItem.GetComponent<AutoWeaponLootTable>())
            {
                itemSelected = _tableOrItem.GetComponent<AutoWeaponLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }
            else if (_tableOrItem.GetComponent<AutoUtilLootTable>())
            {
                itemSelected = _tableOrItem.GetComponent<AutoUtilLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }
            else if (_tableOrItem.GetComponent<AutoHelmetLootTable>())
            {
                itemSelected = _tableOrItem.GetComponent<AutoHelmetLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }
            else if (_tableOrItem.GetComponent<AutoScrapLootTable>())
            {
                itemSelected = _tableOrItem.GetComponent<AutoScrapLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }
            else if (_tableOrItem.GetComponent<AutoConsumableLootTable>())
            {
                itemSelected = _tableOrItem.GetComponent<AutoConsumableLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }
            else if (_tableOrItem.GetComponent<HeroTokenDinamycLootTable>())
            {
                itemSelected = _tableOrItem.GetComponent<HeroTokenDinamycLootTable>().RandomItem(_options, _lootMetaLevel, _filter, _reduceChance);
            }

            // A null result from the nested call leaves rewardCollectionMonobehavior null, so no
            // registry entry is added for this level.
            if (itemSelected != null)
            {
                // The recursive call passes _reduceChance on, so nested tables reduce chances on
                // their own picks only when the caller asked for it.
                rewardCollectionMonobehavior = GetReward(_lootMetaLevel, _options, itemSelected.gameObject, _filter, _reduceChance);
                if (_reduceChance && rewardCollectionMonobehavior != null)
                {
                    // Each call adds 1 under this table's name and the entry's lootInfoPath. An
                    // entry rejected twice during the dynamic draws was added to lootToRemove
                    // twice, so it counts 2.
                    AddToReductionRegistry(_tableOrItem, itemSelected, rewardCollectionMonobehavior);
                    //TO ASSURE THE PLAYER DOES NOT GET THE ACTUAL TABLE
                    foreach (var loot in lootToRemove)
                    {
                        AddToReductionRegistry(_tableOrItem, loot, rewardCollectionMonobehavior);
                    }
                }
                return rewardCollectionMonobehavior;
            }

            // Reached when no table component matched or the draw produced nothing; the value here
            // is null.
            return rewardCollectionMonobehavior;
        }
    }

    private static void SaveFilterForLimiters(RewardCollectionMonobehavior collection)
    {
        // Only ResourceReward types take part in limiters; any other type returns at once.
        var rewardType = collection.reward.rewardType as ResourceReward;

        if (rewardType == null)
        {
            return;
        }
        ResourceTypes type = rewardType.resourceType;

        if (type == ResourceTypes.HARD_COIN)
        {
            // Hard coins accumulate in one running total. Every other resource type gets its own
            // LimiterResourceData entry, created with the first reward's quantity and increased
            // afterwards; rewards of 3 and then 4 of one token type leave a quantity of 7.
            GameFSM.gameData.hardCoinEarnedSinceLimiterReset += collection.reward.quantity;
            SaveGameManager.Instance.SaveGame();

        }
        else
        {
            if (!GameFSM.gameData.tokensOnLimit.ContainsKey(rewardType.resourceType))
            {

                var info = new LimiterResourceData();

                info.quantity = collection.reward.quantity;

                GameFSM.gameData.tokensOnLimit.Add(rewardType.resourceType, info);
            }
            else
            {
                GameFSM.gameData.tokensOnLimit[rewardType.resourceType].quantity += collection.reward.quantity;
            }
            // Both branches save immediately, so each generated resource reward causes one save.
            SaveGameManager.Instance.SaveGame();
        }
    }
    /// <summary>
    /// The EquipableItemPrefab is read from the source before instantiating, and the
    /// RewardCollectionMonobehavior is added to the new clone, so the source object is not changed
    /// here. Rarity comes from the prefab's equipmentInfo and quantity is fixed at 1.
    /// </summary>
    private RewardCollectionMonobehavior CreateWeaponReward(AutoDynamicLootItem _weapon)
    {
        var equipableItemPrefab = _weapon.GetComponent<EquipableItemPrefab>();
        _weapon = GameObject.Instantiate(_weapon);
        var reward = _weapon.gameObject.AddComponent<RewardCollectionMonobehavior>();
        reward.reward = new RewardCollection();
        reward.reward.rewardType = LoadEquipableReward(equipableItemPrefab);
        reward.reward.rarity = equipableItemPrefab.equipmentInfo.rarity;
        reward.reward.quantity = 1;
        return reward;
    }

    /// <summary>
    /// Follows the same pattern as CreateWeaponReward, but rarity comes from the consumable's item
    /// definition.
    /// </summary>
    private RewardCollectionMonobehavior CreateConsumableReward(AutoDynamicLootItem _consumable)
    {
        var consumableItemPrefab = _consumable.GetComponent<ConsumableItemPrefab>();
        _consumable = GameObject.Instantiate(_consumable);
        var reward = _consumable.gameObject.AddComponent<RewardCollectionMonobehavior>();
        reward.reward = new RewardCollection();
        reward.reward.rewardType = LoadConsumableReward(consumableItemPrefab);
        var consumableItemDefinition = consumableItemPrefab.GetConsumableItemDefinition();
        reward.reward.rarity = consumableItemDefinition.rarity;
        reward.reward.quantity = 1;
        return reward;
    }

    /// <summary>
    /// Two-level count: the outer key is the table object's name, the inner key the entry's
    /// lootInfoPath, and the value how many times that entry was recorded. Missing keys start at 1,
    /// and tables with equal names share one bucket.
    /// </summary>
    void AddToReductionRegistry(GameObject _object, GenericLootInfo _itemDefinition, RewardCollectionMonobehavior _collection)
    {
        if (_collection.reductionRegistry.ContainsKey(_object.name) == false)
        {
            _collection.reductionRegistry.Add(_object.name, new Dictionary<string, int>());
        }

        if (_collection.reductionRegistry[_object.name].ContainsKey(_itemDefinition.lootInfoPath))
        {
            _collection.reductionRegistry[_object.name][_itemDefinition.lootInfoPath] += 1;
        }
        else
        {
            _collection.reductionRegistry[_object.name].Add(_itemDefinition.lootInfoPath, 1);
        }
    }

    /// <summary>
    /// Returns the cached EquipableReward for the prefab name. Otherwise it creates one with
    /// ScriptableObject.CreateInstance, names it after the prefab and caches it, so every reward
    /// from that prefab shares one instance until ClearCache.
    /// </summary>
    public EquipableReward LoadEquipableReward(EquipableItemPrefab _equipableItemPrefab)
    {
        EquipableReward reward = null;

        if (cachedRewardsForItems != null)
        {
            if (cachedRewardsForItems.ContainsKey(_equipableItemPrefab.name))
            {
                reward = cachedRewardsForItems[_equipableItemPrefab.name];
            }
            else
            {
                reward = ScriptableObject.CreateInstance<EquipableReward>();
                reward.itemPrefab = _equipableItemPrefab;
                reward.name = _equipableItemPrefab.name;
                cachedRewardsForItems.Add(_equipableItemPrefab.name, reward);
            }
        }
        else
        {
            reward = ScriptableObject.CreateInstance<EquipableReward>();
            reward.itemPrefab = _equipableItemPrefab;
            reward.name = _equipableItemPrefab.name;
            cachedRewardsForItems.Add(_equipableItemPrefab.name, reward);
        }


        return reward;
    }
    /// <summary>
    /// Uses the same caching as LoadEquipableReward, keyed by prefab name in the consumable cache.
    /// </summary>
    public ConsumableReward LoadConsumableReward(ConsumableItemPrefab _equipableItemPrefab)
    {
        ConsumableReward reward = null;

        if (cachedRewardsForConsumables.ContainsKey(_equipableItemPrefab.name))
        {
            reward = cachedRewardsForConsumables[_equipableItemPrefab.name];
        }
        else
        {
            reward = ScriptableObject.CreateInstance<ConsumableReward>();
            reward.itemPrefab = _equipableItemPrefab;
            reward.name = _equipableItemPrefab.name;
            cachedRewardsForConsumables.Add(_equipableItemPrefab.name, reward);
        }


        return reward;
    }
    /// <summary>
    /// Empties both caches. Later loads create fresh reward objects, which are different instances
    /// from any handed out before the clear.
    /// </summary>
    public static void ClearCache()
    {
        cachedRewardsForItems.Clear();
        cachedRewardsForConsumables.Clear();
    }


}

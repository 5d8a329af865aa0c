/*
 * Runs repeated loot draws from the inspector and tallies the results. DoRandom draws full rewards
 * through a RandomReward and groups them by item, reward type, resource, tint and reduction table.
 * DoGetRandomItemFormTable draws items straight from the reward's StaticLootTable and counts each
 * item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TestLootTable : MonoBehaviour
{
    public RandomReward lootTable;
    public int rewardMetalevel;
    public string itemsTag;
    public bool tagOnly;

    /// <summary>
    /// Number of draws each test method makes.
    /// </summary>
    public int rolls = 1;
    public Rarity rarity = Rarity.NONE;

    public void DoRandom()
    {
        Dictionary<string, int> _itemRewarded = new Dictionary<string, int>();
        Dictionary<Type, int> _rewardTypeGroup = new Dictionary<Type, int>();
        Dictionary<string, int> _itemRewardedReduction = new Dictionary<string, int>();
        Dictionary<string, int> _tintRewarded = new Dictionary<string, int>();
        Dictionary<ResourceTypes, int> _resourcesRewarded = new Dictionary<ResourceTypes, int>();
        for (int i =0;i< this.rolls; i++){
            // A new options object is created for every roll, so nothing set during one draw
            // carries into the next.
            RandomItemOptions _options = new RandomItemOptions(this.rarity, itemsTag, tagOnly);
            RewardCollectionMonobehavior _result = this.lootTable.GetReward(rewardMetalevel, _options);

            // An empty draw is counted under "Nothing" in the item tally and under the private
            // Nothing type in the type tally.
            if (_result == null)
            {
                if (_itemRewarded.ContainsKey("Nothing"))
                {
                    _itemRewarded["Nothing"] = _itemRewarded["Nothing"] + 1;
                }
                else
                {
                    _itemRewarded.Add("Nothing", 1);
                }
                if (_rewardTypeGroup.ContainsKey(typeof(Nothing)))
                {
                    _rewardTypeGroup[typeof(Nothing)] = _rewardTypeGroup[typeof(Nothing)] + 1;
                }
                else
                {
                    _rewardTypeGroup.Add(typeof(Nothing), 1);
                }
            }
            else
            {

                EquipableReward _equipableReward = _result.reward.rewardType as EquipableReward;
                // Rewards whose equipment type is SCRAP are counted under "Scrap" alongside the
                // reduction-table counts.
                if (_equipableReward != null && _equipableReward.itemPrefab.equipmentInfo.type == EquipableType.SCRAP)
                {
                    if (_itemRewardedReduction.ContainsKey("Scrap"))
                    {
                        _itemRewardedReduction["Scrap"] = _itemRewardedReduction["Scrap"] + 1;
                    }
                    else
                    {
                        _itemRewardedReduction.Add("Scrap", 1);
                    }
                }
                ResourceReward _resourceReward = _result.reward.rewardType as ResourceReward;
                if (_resourceReward != null)
                {
                    if (!_resourcesRewarded.ContainsKey(_resourceReward.resourceType))
                    {
                        // Resource rewards add their quantity per resource type instead of
                        // counting draws.
                        _resourcesRewarded.Add(_resourceReward.resourceType, _result.reward.quantity);
                    }
                    else
                    {
                        _resourcesRewarded[_resourceReward.resourceType] = _resourcesRewarded[_resourceReward.resourceType] + _result.reward.quantity;
                    }
                }

                TintReward _tintReward = _result.reward.rewardType as TintReward;
                if (_tintReward != null)
                {
                    if (!_tintRewarded.ContainsKey(_tintReward.name))
                    {
                        // Tint rewards also sum quantities, keyed by the tint's name.
                        _tintRewarded.Add(_tintReward.name, _result.reward.quantity);
                    }
                    else
                    {
                        _tintRewarded[_tintReward.name] = _tintRewarded[_tintReward.name] + _result.reward.quantity;
                    }
                }


                // Each reduction-registry key other than "StartTable" adds one per draw that lists
                // it.
                foreach (KeyValuePair<string, Dictionary<string, int>> _pair in _result.reductionRegistry)
                {
                    if (_pair.Key == "StartTable")
                    {
                        continue;
                    }

                    if (!_itemRewardedReduction.ContainsKey(_pair.Key))
                    {
                        _itemRewardedReduction.Add(_pair.Key, 1);
                    }
                    else
                    {
                        _itemRewardedReduction[_pair.Key] = _itemRewardedReduction[_pair.Key] + 1;
                    }
                }
                // The item key joins the reward name with the rarity's enum name, so "Pack" with
                // Rarity.R2 tallies under "PackR2".
                if (_itemRewarded.ContainsKey(_result.name + _result.reward.rarity))
                {
                    _itemRewarded[_result.name + _result.reward.rarity] = _itemRewarded[_result.name + _result.reward.rarity] + 1;
                }
                else
                {
                    _itemRewarded.Add(_result.name + _result.reward.rarity, 1);
                }
                // Grouped by the runtime type of the reward, so each reward subclass gets its own
                // count.
                if (_rewardTypeGroup.ContainsKey(_result.reward.rewardType.GetType()))
                {
                    _rewardTypeGroup[_result.reward.rewardType.GetType()] = _rewardTypeGroup[_result.reward.rewardType.GetType()] + 1;
                }
                else
                {
                    _rewardTypeGroup.Add(_result.reward.rewardType.GetType(), 1);
                }
            }
        }
    }

    public void DoGetRandomItemFormTable()
    {

        Dictionary<StaticLootItem, int> _itemRewarded = new Dictionary<StaticLootItem, int>();

        // One options object is shared by every roll. The table's RandomItem can fill in its tag
        // and change its rarity, and any filled-in tag stays for later rolls.
        RandomItemOptions _options = new RandomItemOptions(this.rarity, itemsTag, tagOnly);
        for (int i = 0; i < this.rolls; i++)
        {
            // Restored on every roll because RandomItem may set the rarity from a RandomRarity
            // component or reset it to NONE when it retries.
            _options.rarity = this.rarity;
            StaticLootItem _result = lootTable.table.GetComponent<StaticLootTable>().RandomItem(_options);

            if(!_itemRewarded.ContainsKey(_result))
            {
                _itemRewarded.Add(_result, 1);
            }
            else
            {
                _itemRewarded[_result] = _itemRewarded[_result] + 1;
            }
        }
    }

    /// <summary>
    /// Exists only as a dictionary key type for draws that return nothing.
    /// </summary>
    private class Nothing
    {
    }
}

/*
 * Loot item component that holds one RewardCollection; claiming and rarity both delegate to it,
 * and reductionRegistry starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class RewardCollectionMonobehavior : AbstractLootItem
{
	public RewardCollection reward;

	public Dictionary<string, Dictionary<string, int>> reductionRegistry = new Dictionary<string, Dictionary<string, int>>();
	
	public void ApplyReward(string _context)
	{
		this.reward.ApplyReward(_context);
	}

	public override Rarity GetRarity()
	{
		return this.reward.rarity;
	}
}

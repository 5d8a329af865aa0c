using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clan war result rewards: hard coins by the clan's 1-based ranking, plus the wood, silver and gold
/// tokens the player won (reward1, reward2, reward3).
/// </summary>
public class OnlineClanWarResultSO : ScriptableObject
{
	private const string MULTIPLAYERTOKENWOODPATH = "Multiplayer Wood Token Reward";
	private const string MULTIPLAYERTOKENSILVERPATH = "Multiplayer Silver Token Reward";
	private const string MULTIPLAYERTOKENGOLDPATH = "Multiplayer Gold Token Reward";

	public List<int> hardCoinsByRanking = new List<int>();

	/// <summary>
	/// A ranking outside the list gives no hard coins; token counts of zero or less are left out.
	/// </summary>
	public ChestReward.ChestRewardInfo GetReward(int _ranking, int _reward1, int _reward2, int _reward3)
	{
		ChestReward.ChestRewardInfo rewardInfo = new ChestReward.ChestRewardInfo();
		if (_ranking > 0 && _ranking <= hardCoinsByRanking.Count)
		{
			rewardInfo.hardCoinsContent = hardCoinsByRanking[_ranking - 1];
		}

		AddResource(rewardInfo.guaranteeResources, MULTIPLAYERTOKENWOODPATH, _reward1);
		AddResource(rewardInfo.guaranteeResources, MULTIPLAYERTOKENSILVERPATH, _reward2);
		AddResource(rewardInfo.guaranteeResources, MULTIPLAYERTOKENGOLDPATH, _reward3);
		return rewardInfo;
	}

	private void AddResource(List<ChestReward.ResourceAndQuantity> _resources, string _path, int _quantity)
	{
		if (_quantity > 0)
		{
			ChestReward.ResourceAndQuantity resource = new ChestReward.ResourceAndQuantity();
			resource.reward = _path;
			resource.quantity = _quantity;
			resource.rarity = Rarity.R3;
			_resources.Add(resource);
		}
	}
}

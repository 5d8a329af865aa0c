using UnityEngine;

/// <summary>
/// Season-end rewards by final rank: rewards[0] for rank 1, and so on.
/// </summary>
public class OnlineSeasonEndSO : ScriptableObject
{
	public ChestReward.ChestRewardInfo[] rewards = new ChestReward.ChestRewardInfo[0];
}

/*
 * Asset holding one serialized ChestRewardInfo; GetChestReward returns that same instance.
 */
using UnityEngine;

public class ChestRewardSO : ScriptableObject
{
	[SerializeField]
	private ChestReward.ChestRewardInfo chestReward;

	public ChestReward.ChestRewardInfo GetChestReward()
	{
		return chestReward;
	}
}

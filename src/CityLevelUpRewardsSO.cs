/*
 * Asset holding one reward entry per city level: loot meta level, fixed rewards and random
 * rewards.
 */
using System;
using UnityEngine;

public class CityLevelUpRewardsSO : ScriptableObject
{
    public Level[] levels;

    [Serializable]
    public class Level
    {
        public int lootMetaLevel = 1;
        public RewardCollection.FixedRewardArray fixedRewards;
        public RandomReward.RandomRewardArray randomRewards;
    }
}

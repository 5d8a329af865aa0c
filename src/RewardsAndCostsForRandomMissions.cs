/*
 * A ScriptableObject table of levels, each giving a reward metalevel, fixed rewards and costs.
 */
using UnityEngine;
public class RewardsAndCostsForRandomMissions : ScriptableObject
{
    public Level[] levels;

    [System.Serializable]
    public class Level
    {
        public int metalevelReward;
        public RewardCollection.FixedRewardArray fixedRewards;
        public GFFResourcesCollection costs;
    }
}

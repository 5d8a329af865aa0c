/*
 * Picks a random tint from the serialized list and wraps it in a new reward GameObject whose
 * reward carries that tint plus this component's own quantity and rarity.
 */
using UnityEngine;

public class TintRewardCollectionMonobehavior : RewardCollectionMonobehavior
{
    [SerializeField]
    private string rewardPath;

    [SerializeField]
    private TintReward[] m_tints;

    public RewardCollectionMonobehavior GetRandomRewardCollectionMonobehaviour()
    {
        RewardCollectionMonobehavior rcm = null;

        // An empty tint array skips everything and returns null.
        if (m_tints.Length > 0)
        {
            TintReward tint = m_tints[Random.Range(0, m_tints.Length)];

            // Null slots are redrawn at most ten more times; if all eleven draws hit null, no
            // object is created.
            for (int i = 0; tint == null && i < 10; ++i)
            {
                tint = m_tints[Random.Range(0, m_tints.Length)];
            }

            if (tint == null)
            {
                return null;
            }

            rcm = new GameObject("Reward " + tint.name).AddComponent<RewardCollectionMonobehavior>();
            RewardCollection rewardCollection = new RewardCollection();
            rewardCollection.rewardType = tint;
            rewardCollection.quantity = reward.quantity;
            rewardCollection.rarity = reward.rarity;
            rcm.reward = rewardCollection;
        }
        return rcm;
    }
}

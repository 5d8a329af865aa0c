/*
 * Picks one RewardSO uniformly at random; the integer Random.Range excludes Length, so any index
 * can be drawn.
 */
using System;
using UnityEngine;

public class RewardGroupSO : ScriptableObject
{
    public RewardSO[] rewards;

    public RewardSO GetRandom()
    {
        return rewards[UnityEngine.Random.Range(0, rewards.Length)];
    }
}

[Serializable]
public class RewardGroupCollection
{
    public RewardGroupSO types;
    public int quantity;
}

/*
 * Maps each Rarity to an array of float keys. GetRarityAndKeys scans in order and returns the
 * first entry with the given rarity, or null when none matches.
 */
using System;
using UnityEngine;
using Type = System.Type;

public class RewardsRarityWeightsSO : ScriptableObject
{
    public RarityAndKeys[] rarityAndKeys;

    public RarityAndKeys GetRarityAndKeys(Rarity _rarity)
    {
        foreach (var rarityAndKeysElement in rarityAndKeys)
        {
            if (rarityAndKeysElement.rarity == _rarity)
            {
                return rarityAndKeysElement;
            }
        }
        return null;
		}
		[Serializable]
		public class RarityAndKeys
		{
			public Rarity rarity;
			public float[] usedKeys;
		}
}

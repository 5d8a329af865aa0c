/*
 * A resource-pack loot entry whose quantity comes from a per-level quantities table. When no
 * rarity is given, it draws a level near the meta level using a curve and assigns a rarity from
 * the drawn level's position.
 */
using UnityEngine;

using System;

public class ResourcesPackLootItem : DynamicCurveLootItem
{
    /// <summary>
    /// Indexed by level, and in the fixed-rarity path by the lower bound plus the rarity's enum
    /// value.
    /// </summary>
    public int[] quantities;
    public int lowerClamp;
    public int upperClamp;
    public CurveScriptableObject rarityCurve;
    public Rarity rarity1 = Rarity.R2;
    public Rarity rarity2 = Rarity.R4;

    public RewardCollectionMonobehavior InitRandomReward(int _lootMetaLevel, Rarity _rarity)
    {
        int _quantity = 0;
        Rarity _selectedRarity = _rarity;
        if (_rarity == Rarity.NONE)
        {
           ComputeRarityAndQuantity(_lootMetaLevel, out _selectedRarity, out _quantity);
        }else
        {
            int _currentLevelLowerBound = Mathf.Max(0, _lootMetaLevel - lowerClamp);
            // A given rarity skips the curve roll and offsets from the lower bound instead: meta
            // level 5 with lowerClamp 2 and rarity value 1 reads quantities[4].
            _quantity = quantities[_currentLevelLowerBound + (int)_selectedRarity];
        }

        // Clones this object and sets the quantity and rarity on the clone's reward component, so
        // the prefab itself is left unchanged.
        ResourcesPackLootItem myMonobehavior = Instantiate(this);
        RewardCollectionMonobehavior rewardMono = myMonobehavior.GetComponent<RewardCollectionMonobehavior>();
        rewardMono.reward.quantity = _quantity;

        rewardMono.reward.rarity = _selectedRarity;
        return rewardMono;
    }

    public void ComputeRarityAndQuantity(int _lootMetaLevel, out Rarity _rarity, out int _quantity)
    {
        int _currentLevelLowerBound = Mathf.Max(0, _lootMetaLevel - lowerClamp);
        // Builds the window of candidate levels. With meta level 5, lowerClamp 2, upperClamp 4 and
        // 20 quantities, it covers levels 3..9, giving seven entries.
        int _currentLevelHigherBound = Mathf.Min(_lootMetaLevel + upperClamp, quantities.Length - 1);
        float[] levelChances = new float[_currentLevelHigherBound - _currentLevelLowerBound + 1];
        Rarity[] rarityList = new Rarity[levelChances.Length];

        float chanceTotal = 0.0f;
        int level = _currentLevelLowerBound;

        for (int i = 0; i < levelChances.Length; i++)
        {
            // We sample the curve for every item
            int curveIndex = level - _lootMetaLevel;
            if (curveIndex < 0)
            {
                // Levels below the meta level sample the curve at times from -1 up to just under
                // 0. In the example, level 3 samples at -2/2 = -1.
                float time = (float)curveIndex / (float)lowerClamp;
                levelChances[i] = rarityCurve.curve.Evaluate(time);
            }
            else
            {
                // Levels at or above the meta level sample from 0 to 1. In the example, level 9
                // samples at 4/4 = 1 and gets rarity2, while levels 7 and 8 (offsets 2 and 3, at
                // least 4/2) get rarity1. All other levels keep the enum's default value.
                float time = (float)curveIndex / (float)upperClamp;
                levelChances[i] = rarityCurve.curve.Evaluate(time);
                if (curveIndex == upperClamp)
                {
                    rarityList[i] = rarity2;
                }
                else if (curveIndex >= (upperClamp / 2.0f))
                {
                    rarityList[i] = rarity1;
                }
            }

            chanceTotal += levelChances[i];
            level++;
        }

        // We sample a random item, based on what we got from the curve
        float randomValue = UnityEngine.Random.Range(0.0f, chanceTotal);
        int finalIndex = -1;
        int rarityIndex = -1;
        for (int i = 0; i < levelChances.Length; i++)
        {
            // Roulette pass: subtracts each weight from a roll in [0, chanceTotal] and stops at
            // the first entry that brings it to zero or below.
            randomValue -= levelChances[i];
            if (randomValue <= 0)
            {
                rarityIndex = i;
                // Turns the window position back into a level index into quantities.
                finalIndex = i + _currentLevelLowerBound;
                break;
            }
        }
        _rarity = rarityList[rarityIndex];
        _quantity = quantities[finalIndex];
    }


}

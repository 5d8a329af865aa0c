/*
 * Picks a Rarity by weighted roll, with rarityChances[i] as the weight of the Rarity cast from
 * index i.
 */
using UnityEngine;

public class RandomRarity : MonoBehaviour
{
    //Se recomienda que la suma todos los rarity deberian sumar 1.0
    public float[] rarityChances = new float[5];

    public Rarity GetRarity()
    {
        // Works on a clone so that the running totals never change the configured weights.
        float[] _clonedRandomRarity = (float[])rarityChances.Clone();
        float _totalSum = _clonedRandomRarity[0];

        for(int i = 1; i < rarityChances.Length; i++)
        {
            _totalSum += _clonedRandomRarity[i];
            // Makes the array cumulative while _totalSum adds the raw weights. After the division
            // below, the last entry becomes 1: weights 1, 1, 2 become 0.25, 0.5, 1.
            _clonedRandomRarity[i] += _clonedRandomRarity[i - 1];
        }
        for (int i = 0; i < rarityChances.Length; i++)
        {
            _clonedRandomRarity[i] /= _totalSum;
        }

        int _chanceIndex = GetChanceIndex(_clonedRandomRarity);
        if (_chanceIndex == -1)
        {
            return Rarity.NONE;
        }
        else
        {
            return (Rarity)_chanceIndex;
        }
    }

    /// <summary>
    /// Returns the first index whose cumulative bound is at or above the roll.
    /// </summary>
    int GetChanceIndex(float[] _chances)
    {
        int _index = -1;
        float _rand = Random.value;
        for (int i = 0; i < _chances.Length; i++)
        {
            if (_rand <= _chances[i])
            {
                _index = i;
                break;
            }

        }

        return _index;
    }

}

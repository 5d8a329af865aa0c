/*
 * Converts a quantity of a resource into gold using per-resource rate tables indexed by building
 * level. Each row pairs a resource with one rate per level. The first row's rate count defines the
 * maximum level.
 */
using UnityEngine;

public class Alchemist : Building
{
    [System.Serializable]
    public class ConversionRateAndResource
    {
        public ResourceTypes m_resource;
        public float[] convertionRate;
    }


    /// <summary>
    /// Each convertionRate array needs one entry per level; GetMaxLevel reads only the first row.
    /// </summary>
    public ConversionRateAndResource[] resourcesConvertionRates;

    public int GetGoldFromResource(ResourceTypes resource, int quantity)
    {
        int gold = 0;
        float  conversionRatio = 0;

        conversionRatio = GetConversionRatio(resource);
        
        // Example: 150 units at ratio 0.02 gives RoundToInt(3.0) = 3 gold.
        gold = Mathf.RoundToInt(quantity * conversionRatio);

        return gold;
    }

    public int GetReadableConversionRatio(ResourceTypes resource)
    {
        int goldPerResourceQuantity = 0;
        float conversionRatio = 0;
        conversionRatio = GetConversionRatio(resource);

        // Inverts the ratio into resource units per gold: a ratio of 0.02 gives 50.
        goldPerResourceQuantity = Mathf.RoundToInt( 1 / conversionRatio);
        return goldPerResourceQuantity;
    }

    public int GetReadableConversionRatio(ResourceTypes resource, int level)
    {
        int goldPerResourceQuantity = 0;
        float conversionRatio = 0;
        conversionRatio = GetConversionRatio(resource, level);

        goldPerResourceQuantity = Mathf.RoundToInt(1 / conversionRatio);
        return goldPerResourceQuantity;
    }

    public float GetConversionRatio(ResourceTypes resource)
    {
        float conversionRatio = 0;
        // Scans every row without breaking, so with duplicate resources the last match wins and no
        // match leaves 0. Indexes with GetLevel() - 1, treating the building level as 1-based.
        for (int i = 0; i < resourcesConvertionRates.Length; ++i)
        {
            if (resourcesConvertionRates[i].m_resource == resource)
            {
                conversionRatio = resourcesConvertionRates[i].convertionRate[GetLevel() - 1];
            }
        }

        return conversionRatio;
    }

    public float GetConversionRatio(ResourceTypes resource, int level)
    {
        float conversionRatio = 0;
        // Here level is used directly as the array index and clamped to the last one: with 5
        // rates, level 7 reads index 4.
        if (level >= GetMaxLevel())
        {
            level = GetMaxLevel() - 1;
        }

        for (int i = 0; i < resourcesConvertionRates.Length; ++i)
        {
            if (resourcesConvertionRates[i].m_resource == resource)
            {
                conversionRatio = resourcesConvertionRates[i].convertionRate[level];
            }
        }

        return conversionRatio;
    }

    public int GetMaxLevel()
    {
        int maxLevel = 0;
        // With no rows the maximum level is 0.
        if (resourcesConvertionRates.Length > 0)
        {
            maxLevel = resourcesConvertionRates[0].convertionRate.Length;
        }

        return maxLevel;
    }
}

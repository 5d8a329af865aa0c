/*
 * A scrap-pack loot entry that gets its reward from a linked scrap loot table, then sets the
 * quantity from a weighted roll and a fixed rarity.
 */
using UnityEngine;
using DRAVOLIN;

public class ScrapPackLootItem : DynamicCurveLootItem
{
    public AutoScrapLootTable lootTable;

    /// <summary>
    /// One quantity and its relative weight, editable in the inspector.
    /// </summary>
    [System.Serializable]
    public class ScarpPackChancesQuantity
    {
        public ScarpPackChancesQuantity() { }

        public int quantity = 1;
        public float weight = 1.0f;
    }
    public ScarpPackChancesQuantity[] chanesAndQuantity;

    public Rarity fixedRarity;
    


    public RewardCollectionMonobehavior InitRandomReward(int _lootMetaLevel, Rarity _rarity)
    {
        int _quantity = GetQuantity();
        RandomReward randomReward = new RandomReward();
        RandomItemOptions options = new RandomItemOptions(_rarity, null, false);
        // The rarity passed in only filters the table draw. The reward's rarity is overwritten
        // with fixedRarity just below.
        RewardCollectionMonobehavior rewardMono = randomReward.GetReward(_lootMetaLevel, options, lootTable.gameObject, null, false);
        rewardMono.reward.quantity = _quantity;
        rewardMono.reward.rarity = fixedRarity;
        return rewardMono;
    }

    private float[] cacheWeights;

    public int GetQuantity()
    {
        // Rebuilds the weight array on every call, so edits to chanesAndQuantity take effect at
        // once.
        cacheWeights = new float[chanesAndQuantity.Length];

        for (int i= 0;i< chanesAndQuantity.Length;i++){
            cacheWeights[i] = chanesAndQuantity[i].weight;
        }

        // The returned index is used directly to pick an entry in chanesAndQuantity, so it must
        // fall inside that array.
        int whatProcked = DRAVOLIN.Singleton<DependentRandom>.instance.WhatProcked("ScrapTable", cacheWeights);

        // We get the proper info
        int finalQuantity = chanesAndQuantity[whatProcked].quantity;
        

        return finalQuantity;
    }

}

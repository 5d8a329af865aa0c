/*
 * Asset table of merchant chest data, indexed first by meta level and then by chest size.
 * GetMerchantInfo clamps levels past the end to the last entry: with 5 level entries, meta level 9
 * reads entry 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class MerchantChestRewardsSO : ScriptableObject
{
    public List<MerchantChestKindOfChest> merchantInfoByLevel = new List<MerchantChestKindOfChest>();

    [System.Serializable]
    public class MerchantChestKindOfChest
    {
        public List<MerchantInfoByLevel> infoByChestKind = new List<MerchantInfoByLevel>();
    }

    public enum ChestSize
    {
        LOW = 0,
        MID,
        HIGH
    }

    [System.Serializable]
    public class MerchantInfoByLevel
    {
        public ChestSize kindOfChest;
        public float cost;
        public ChestReward.ChestRewardInfo chestContent;
    }

    public MerchantChestRewardsSO.MerchantInfoByLevel GetMerchantInfo(int _metalevel, MerchantChestRewardsSO.ChestSize _kindOfChest)
    {
        if (_metalevel >= merchantInfoByLevel.Count)
        {
            _metalevel = merchantInfoByLevel.Count - 1;
        }

        MerchantChestKindOfChest merchantInfo = merchantInfoByLevel[_metalevel];

        // The enum value is the list index (LOW 0, MID 1, HIGH 2), so each level's list must be
        // ordered by size and hold an entry for each size.
        return merchantInfo.infoByChestKind[(int)_kindOfChest];
    }
}

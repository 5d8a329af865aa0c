/*
 * Describes one merchant chest whose cost and content are looked up in a ScriptableObject table,
 * by a chest level derived from the fighters' tweaked metalevel and by the chest quality.
 * GetMerchantInfoLevel does that lookup. GetChestCost turns the entry's cost into a single-entry
 * resource array whose resource type depends on the kind and quality. GenerateMerchantReward
 * passes the entry's content and the metalevel to the inherited GenerateReward. The built cost
 * array is cached in a field, so AllCostAreConvertibles reads whatever GetChestCost last produced.
 */
using UnityEngine;
using System;

[Serializable]
public class MerchantRewardGenerator : ChestRewardGenerator {

    public MerchantChestRewardsSO chestInfoScriptable;

    /// <summary>
    /// Divisor that turns the metalevel into a chest level: a metalevel of 12 gives 12 / 5 = 2.4,
    /// floored to level 2.
    /// </summary>
    const int CHEST_LEVEL_DENOMINATOR = 5;

    [Serializable]
    public enum KindOfChest{
        CHALLENGE,
        MULTIPLAYER,
        HARDCOINS,
        EVENT
    }
    /// <summary>
    /// chestQuality picks both the column of the lookup table and the token tier, while
    /// chestQualityMessage is separate and is the only one returned by GetChestRarity.
    /// </summary>
    public MerchantChestRewardsSO.ChestSize chestQuality;
    public MerchantChestRewardsSO.ChestSize chestQualityMessage; 
    public KindOfChest kindOfChest;
    public string chestPrefabPath;
    public string chestNameKey;
    /// <summary>
    /// Written only by GetChestCost, so it is null until that has run and keeps its previous value
    /// whenever a call assigns nothing.
    /// </summary>
    private GFFResourcesCollection[] cost;

    public Vector3 previewWindowModelScale;

    public int hoursToOpen = 1;

    public bool HasResourcesToOpenTheChest ()
    {
        return true;
    }

    public GFFResourcesCollection[] GetChestCost ()
    {
        // The table cost is a float and each entry truncates it with an int cast, so 2.9 becomes
        // 2.
        float merchantCost = GetMerchantInfoLevel ().cost;

        // For CHALLENGE and MULTIPLAYER, LOW, MID and HIGH map to the wood, silver and gold
        // tokens; EVENT falls to default, assigns nothing and returns the previously cached array.
        switch (kindOfChest) {       

        case KindOfChest.CHALLENGE:                  
            if (this.chestQuality == MerchantChestRewardsSO.ChestSize.LOW) {
                cost = new GFFResourcesCollection[] {new GFFResourcesCollection (ResourceTypes.TOKEN_CHALLENGE_WOOD, (int)merchantCost)};
            } 
            if (this.chestQuality == MerchantChestRewardsSO.ChestSize.MID) {
                cost = new GFFResourcesCollection[] {new GFFResourcesCollection (ResourceTypes.TOKEN_CHALLENGE_SILVER, (int)merchantCost)};
            } 
            if (this.chestQuality == MerchantChestRewardsSO.ChestSize.HIGH) {
                cost = new GFFResourcesCollection[] {new GFFResourcesCollection (ResourceTypes.TOKEN_CHALLENGE_GOLD, (int)merchantCost)};
            }
            break;

        case KindOfChest.MULTIPLAYER:            
            if (this.chestQuality == MerchantChestRewardsSO.ChestSize.LOW) {
                cost = new GFFResourcesCollection[] {new GFFResourcesCollection (ResourceTypes.TOKEN_MULTIPLAYER_WOOD, (int)merchantCost)};
            } 
            if (this.chestQuality == MerchantChestRewardsSO.ChestSize.MID) {
                cost = new GFFResourcesCollection[] {new GFFResourcesCollection (ResourceTypes.TOKEN_MULTIPLAYER_SILVER, (int)merchantCost)};
            } 
            if (this.chestQuality == MerchantChestRewardsSO.ChestSize.HIGH) {
                cost = new GFFResourcesCollection[] {new GFFResourcesCollection (ResourceTypes.TOKEN_MULTIPLAYER_GOLD, (int)merchantCost)};
            }
            break;

        case KindOfChest.HARDCOINS:
            cost =  new GFFResourcesCollection[] {new GFFResourcesCollection (ResourceTypes.HARD_COIN, (int)merchantCost)};
            break;
        default:
            break;
        }
        return cost;       
    }

    public bool AllCostAreConvertibles ( )
    {
        // Iterates the cached cost, so GetChestCost must have run before this; an empty array
        // yields true.
        for (int i = 0; i < cost.Length; i++) {
            ResourcesOptions<ResourceTypes> resourceOptions = GFFResourcesManager.Instance.GetResourceOption (cost[i].type);
            if (!resourceOptions.isConvertible) {
                return false;
            }
        }
        return true;
    }

    public string GetChestModelPath ()
    {
        return this.chestPrefabPath;
    }

    public int GetChestRarity ()
    {
        // Returns the underlying int of the message quality, which the preview window uses as an
        // index into its rarity info array.
        return (int)this.chestQualityMessage;
    }

    private int GetLootMetalevelForMerchantRewards ()
    {
        return GameFSM.gameData.GetFightersTweakedMetalevel();
    }

    public int GetChestLevel ()
    {
        // Float division, then floor: a metalevel of 9 gives 1.8, so chest level 1.
        return Mathf.FloorToInt (GetLootMetalevelForMerchantRewards() / (float)CHEST_LEVEL_DENOMINATOR);
    }

    public string GetChestNameKey ()
    {
        return this.chestNameKey;
    }

    public Vector3 GetScaleForModel ()
    {
        return this.previewWindowModelScale;
    }

    public RewardsRegistry GenerateMerchantReward ()
    {
        ChestReward.ChestRewardInfo chestRewardInfo = GetChestRewardInfo();

        int metaLevel = GetLootMetalevelForMerchantRewards();
        // Content comes from the level table entry, while the undivided metalevel and the prefab
        // path go to the inherited GenerateReward.
        return GenerateReward( chestRewardInfo, metaLevel, chestPrefabPath, true, true);
    }

    public ChestReward.ChestRewardInfo GetChestRewardInfo ()
    {
        return GetMerchantInfoLevel().chestContent;
    }

    private MerchantChestRewardsSO.MerchantInfoByLevel GetMerchantInfoLevel ()
    {
        int chestLevel = GetChestLevel();
        // Rows are chest levels and columns are the int value of chestQuality; both must be within
        // the table's bounds or the array access fails.
        return chestInfoScriptable.merchantInfoByLevel[chestLevel].infoByChestKind[(int)chestQuality];
    }
}

/*
 * A reward asset for a fighter statue. It loads the statue model by id and prices the statue from
 * the costs list, by HQ level or, when equipped, by the rank given to new fighters.
 * CalculateMinMax finds which gladiator ranks the loot tables allow at an HQ level. It then builds
 * each allowed fighter class at the lowest rank with minRarity and at the highest with maxRarity,
 * collecting the lowest and highest value of every stat. Granting the reward adds statues to the
 * saved game data, one per unit of quantity.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StatueSO : RewardSO {

	/// <summary>
	/// Name of the model prefab under Fighter_Statues in Resources, read by InstantiateModel.
	/// </summary>
	public string id;
	public string descriptionKey;
    /// <summary>
    /// Indexed by HQ level minus one in GetCurrentCost and by rank in GetEquipedGladiatorCost; both
    /// clamp to the last entry, so the list must hold at least one element.
    /// </summary>
    public List<GFFResourcesCollection> costs;

    //rarity
    public Rarity minRarity;
    public Rarity maxRarity;
    public Rarity rewardRarity;

    //allowed types
    public List<FighterTypes> availableTypes;

    //stadistic + value
    public string stadisticsImprovent;

    //equiped in expedition
    public bool equipedStatue;

    public FighterStatueEquipmentOptions equipmentOptions;

    /// <summary>
    /// Folder of per-rank loot items; CalculateMinMax appends the rank number starting from 1, so
    /// files are numbered 1 to MAX_RANKS_PLAYER.
    /// </summary>
    public string gladiatorLevelItemsPath = "LootTables/GladiatorLevel/Items/";

    public static GameObject LoadStatue(string _id) {
        var resPath = "Fighter_Statues/" + _id;
        return Resources.Load<GameObject>(resPath);
    }

    public GameObject InstantiateModel() {

        string statue = id;
        var statueModel = LoadStatue(statue);
        return GameObject.Instantiate(statueModel);
    }

    /// <summary>
    /// Starts inverted (min at int.MaxValue, max at int.MinValue) so the first Mathf.Min or
    /// Mathf.Max comparison always takes the real value.
    /// </summary>
    public class MinMaxStats {
        public int min = int.MaxValue;
        public int max = int.MinValue;
    }
    /// <summary>
    /// Returns a map from "RANK" and from each StatType name to its range; the RANK entry holds
    /// 0-based rank indexes, not levels.
    /// </summary>
    public Dictionary<string, MinMaxStats> CalculateMinMax(int _hqLevel) {

        VariableLootItem[] itemsTable = new VariableLootItem[FighterManager.MAX_RANKS_PLAYER];

        for (int i = 0; i < FighterManager.MAX_RANKS_PLAYER; i++) {

            // Item i describes rank index i and is loaded from file i + 1.
            itemsTable[i] = Resources.Load<VariableLootItem>(gladiatorLevelItemsPath + (i + 1));
        }

        MinMaxStats stat = new MinMaxStats();

        for (int i = 0; i < itemsTable.Length; i++) {

            // Example: if only items 3 to 5 have a chance above zero at this HQ level, RANK ends
            // as min 3 and max 5, and the fighters below are built at levels 3 and 5 times
            // LEVELS_PER_RANK.
            if (itemsTable[i].chances[_hqLevel] > 0) {

                stat.min = Mathf.Min(stat.min, i);
                stat.max = Mathf.Max(stat.max, i);
            } 
        }

        List<FighterTypes> classes = GetClassesAvailables();
        Dictionary<string, MinMaxStats> MinMax = new Dictionary<string, MinMaxStats>();
        MinMax.Add("RANK", stat);

        foreach (var statueOptionClass in classes) {

            // A fresh copy of the class's stats prefab is made for each class and destroyed at the
            // end of the pass, so InitializeFighterStats works on the copy, not the prefab.
            GameObject classGo = GameObject.Instantiate(FighterManager.Instance.GetFighterStats(statueOptionClass));

            FighterStatsMonobehaviourWrapper stats = classGo.GetComponent<FighterStatsMonobehaviourWrapper>();

            FighterManager.Instance.InitializeFighterStats(stats.fighterStats, stat.min * FighterManager.LEVELS_PER_RANK, minRarity, 0f, false);

            // Casting 0 up to the enum's count covers every StatType only while its values run
            // contiguously from 0.
            for (int i = 0; i < Enum.GetValues(typeof(StatType)).Length; i++) {

                // The first class creates each stat entry; later classes can only lower its min.
                if (MinMax.ContainsKey(((StatType)i).ToString())) {

                    MinMax[((StatType)i).ToString()].min = Mathf.Min(MinMax[((StatType)i).ToString()].min, stats.fighterStats.GetStat((StatType)i).GetTotalIntValue());
                } else {

                    MinMaxStats newStat = new MinMaxStats();

                    newStat.min = stats.fighterStats.GetStat((StatType)i).GetTotalIntValue();

                    MinMax.Add(((StatType)i).ToString(), newStat);
                }
            }

            // The same copy is re-initialized for the upper bound; the min pass already added
            // every stat key, so the max branch always finds it.
            FighterManager.Instance.InitializeFighterStats(stats.fighterStats, stat.max * FighterManager.LEVELS_PER_RANK, maxRarity);

            for (int i = 0; i < Enum.GetValues(typeof(StatType)).Length; i++) {

                if (MinMax.ContainsKey(((StatType)i).ToString())) {

                    MinMax[((StatType)i).ToString()].max = Mathf.Max(MinMax[((StatType)i).ToString()].max, stats.fighterStats.GetStat((StatType)i).GetTotalIntValue());
                }
            }

			GameObject.Destroy(stats.gameObject);
        }

        return MinMax;
    }

    /// <summary>
    /// Builds the classes a statue can roll. This is every FighterTypes value when availableTypes
    /// is empty or holds ALL, otherwise that list. ALL is then removed, along with any of the four
    /// checked classes whose HQ unlock level is above the current HQ level.
    /// </summary>
    private List<FighterTypes> GetClassesAvailables() {

        List<FighterTypes> classes = new List<FighterTypes>();

        if (availableTypes.Count == 0 || availableTypes.Contains(FighterTypes.ALL)) {

            for (int i = 0; i < Enum.GetValues(typeof(FighterTypes)).Length; i++) {
                classes.Add((FighterTypes)i);
            }
        } else {
            classes.AddRange(availableTypes);
        }

        classes.Remove(FighterTypes.ALL);
        int currentHQLevel = CityManager.GetHqLevel();

        // Classes other than these four are kept whatever the HQ level.
        if (classes.Contains(FighterTypes.TWO_HANDED)) {
            var hqLevel = FighterManager.Instance.GetFighterHqUnlockLevel(FighterTypes.TWO_HANDED);
            if (currentHQLevel < hqLevel) {
                classes.Remove(FighterTypes.TWO_HANDED);
            }
        }

        if (classes.Contains(FighterTypes.SPEAR)) {
            var hqLevel = FighterManager.Instance.GetFighterHqUnlockLevel(FighterTypes.SPEAR);
            if (currentHQLevel < hqLevel) {
                classes.Remove(FighterTypes.SPEAR);
            }
        }

        if (classes.Contains(FighterTypes.SWORD_SHIELD)) {
            var hqLevel = FighterManager.Instance.GetFighterHqUnlockLevel(FighterTypes.SWORD_SHIELD);
            if (currentHQLevel < hqLevel) {
                classes.Remove(FighterTypes.SWORD_SHIELD);
            }
        }

        if (classes.Contains(FighterTypes.DUAL_WEAPON)) {
            var hqLevel = FighterManager.Instance.GetFighterHqUnlockLevel(FighterTypes.DUAL_WEAPON);
            if (currentHQLevel < hqLevel) {
                classes.Remove(FighterTypes.DUAL_WEAPON);
            }
        }

        return classes;
    }

    /// <summary>
    /// Example with three cost entries: HQ level 2 picks costs[1]; HQ level 5 gives index 4, past
    /// the end, so costs[2] is used.
    /// </summary>
    public GFFResourcesCollection GetCurrentCost() {

        if (equipedStatue) {
            return GetEquipedGladiatorCost();
        }

        GFFResourcesCollection resources = null;

        var hqLevel = CityManager.GetHqLevel() - 1;

        if (hqLevel >= costs.Count) {
            resources = costs[costs.Count - 1];
        } else {
            resources = costs[hqLevel];
        }

        return resources;
    }

    /// <summary>
    /// Keeps only the quantity of the chosen entry and always prices it in HARD_COIN. Example: with
    /// four entries, rank 6 is clamped to index 3.
    /// </summary>
    public GFFResourcesCollection GetEquipedGladiatorCost() {

        int rank = FighterManager.Instance.GetFighterRankForNewFighters(equipedStatue);

        if (rank >= costs.Count - 1) {
            rank = costs.Count - 1;
        }

        int quantity = costs[rank].quantity;

        return new GFFResourcesCollection(ResourceTypes.HARD_COIN, quantity);
    }

    /// <summary>
    /// Scans the unlock groups for the given HQ level in order, skipping coming-soon ones. While
    /// the game data reports a new fighter type unlock by in-app, it picks the first group unlocked
    /// that way; otherwise it picks the first group not yet unlocked. Returns null if no group
    /// matches.
    /// </summary>
    public virtual FighterTypeUnlockSO.UnlockGroupSerializableContent GetUnlockGroupContent(int hqLevel) {

        FighterTypeUnlockSO table = FighterManager.Instance.fighterTypeUnlockTable;

        FighterTypeUnlockSO.UnlockGroupSerializableContent rewardGroup = null;

        foreach (FighterTypeUnlockSO.UnlockGroupSerializableContent group in table.GetUnlocksGroups(hqLevel)) {

            if (group.comingSoon) continue;

            if (GameFSM.gameData.ThereIsNewFighterTypeUnlockByInApp()) {

                if (GameFSM.gameData.IsThisFigtherUnlockByInApp(group.unlockGroup)) {

                    rewardGroup = group;
                    break;
                }

            } else {

                if (!GameFSM.gameData.IsFighterUnlocked(group.unlockGroup)) {

                    rewardGroup = group;
                    break;
                }
            }
        }

        return rewardGroup;
    }

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false) {

        // Adds statues one at a time, quantity times; a zero or negative quantity adds none, and
        // the context and savings flag are not used.
        for (int i = 0; i < _reward.quantity; i++) {
            GameFSM.gameData.AddStatue(this, 1);
        }
    }

    public override string GetResourcesPath() {
        // Built from the asset's Unity object name, not from id.
        return "Statues/" + name;
    }

    /// <summary>
    /// Returns null for every reward and force value.
    /// </summary>
    public override string CanApplyReward(RewardCollection _reward, bool _force) {
        return null;
    }

    public override AudioClip GetAudioClip() {
        return null;
    }
}

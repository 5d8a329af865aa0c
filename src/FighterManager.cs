/*
 * Creates, levels and assembles gladiators through a single MonoBehaviour instance. Generation
 * goes through loot tables and unlock tables to pick class, rarity, skin, unlocks, items and
 * skills for statue recruits and AI opponents, and then RandomCustomizationForFighterData fills in
 * whatever the caller left empty. AddExp, SetTotalExp, ForceLevelUp and ForcePromoteFighter move a
 * FighterData through ranks and levels, applying unlocks and levelling skills as they go. Scene
 * objects are built either synchronously or through SmartCoroutine requests kept in coroutineDict
 * by id. Both paths merge the visual, city, combat and stats prefabs into one GameObject before
 * InitializeMergedFighter configures skin, sounds and stats. Awake must run first, because it sets
 * the static instance and the experience modules that the other methods read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class FighterManager : MonoBehaviour
{
    #region constants

    public static readonly Int32 FIGHTER_NAME_MAX_LENGH = 30;
    public const float FIGHTER_SELL_PRICE_MODIFIER = .5f;
    public const Int32 MAX_LOOP_WHEN_NOT_AVAILABLE_FIGHTER = 100;
    public static readonly Int32 MAX_RARITY_LEVEL = 5;

    #endregion

    #region public variables

    public static float fighterPowerDifferenceBetweenLevels = 15.5f;
    /// <summary>
    /// Number of levels in each rank. A metalevel is rank * LEVELS_PER_RANK + level, so with 10,
    /// metalevel 23 is rank 2, level 3, both counted from zero.
    /// </summary>
    public static int LEVELS_PER_RANK = 10;
    /// <summary>
    /// Number of ranks a player fighter can reach. Ranks run from 0 to MAX_RANKS_PLAYER - 1 and
    /// GetLevelData clamps to that range, so the top metalevel with the default values is 49.
    /// </summary>
    public static int MAX_RANKS_PLAYER = 5;
    /// <summary>
    /// Rank count that GetMaxMetalevel uses when the player-achievable limit is not requested. It
    /// is one more than the player cap, giving 60 instead of 50 with the defaults, and the stats
    /// initialisation passes this larger maximum.
    /// </summary>
    public static int MAX_RANKS_WITH_OFFSET = 6;
    public static int MAX_TRAINING_LEVEL = 5;
    /// <summary>
    /// Number of skill slots of each kind. GenerateFighterFixedSkills prepares two candidate skills
    /// per slot, so a fighter keeps up to four active and six passive fixed entries.
    /// </summary>
    public static int MAX_ACTIVE_SKILLS = 2;
    public static int MAX_PASSIVE_SKILLS = 3;

    /// <summary>
    /// Used when a statue supplies no equipment options. Every slot is generated, and a slot rarity
    /// of Rarity.NONE means the rarity is taken from the player's average item rarities instead of
    /// being fixed.
    /// </summary>
    private static readonly FighterStatueEquipmentOptions DEFAULT_STATUE_EQUIPMENT_OPTIONS =
        new FighterStatueEquipmentOptions
        {
            generateRightItem = true,
            rightItemRarity = Rarity.NONE,

            generateLeftItem = true,
            leftItemRarity = Rarity.NONE,

            generateUtil1Item = true,
            util1Rarity = Rarity.NONE,

            generateUtil2Item = true,
            util2Rarity = Rarity.NONE,

            generateHelmetItem = true,
            helmetRarity = Rarity.NONE
        };

    public StatueSO[] statueTypesAvailables;

    /// <summary>
    /// Hero definitions, looked up by name to get hero stats prefabs and to set hero availability.
    /// </summary>
    public HeroFightersUnlocks heroesUnlocks;
    #endregion

    #region private variables
    #region internal logic
    /// <summary>
    /// An asynchronous build request that also holds the objects it produces. Because it holds
    /// them, killing it mid-load can destroy the half-built fighter and any items already
    /// instantiated.
    /// </summary>
    private class FighterCoroutine : SmartCoroutine
    {
        #region Public variables

        public EquipableItem helmet;
        public EquipableItem leftWeapon;
        public EquipableItem rightWeapon;
        public GameObject fighter;

        #endregion

        #region Constructor
        public FighterCoroutine(IEnumerator _coroutine) : base(_coroutine)
        { }
        #endregion

        #region Public methods
        /// <summary>
        /// Stops the coroutine first, then destroys each object created so far. The null checks
        /// cover items that never finished loading or were never requested, such as the left weapon
        /// of a dual-weapon fighter.
        /// </summary>
        public override void Kill()
        {
            base.Kill();
            if (fighter != null) Destroy(fighter.gameObject);
            if (helmet != null) Destroy(helmet.gameObject);
            if (leftWeapon != null) Destroy(leftWeapon.gameObject);
            if (rightWeapon != null) Destroy(rightWeapon.gameObject);
        }
        #endregion
    }

    /// <summary>
    /// Set once the tutorial's fixed pair of first skills has been handed out. After that,
    /// GetRandomSkills returns firstTwoSkills only on its first tutorial call for this manager
    /// instance.
    /// </summary>
    bool generatedTwoFirstSkills;
    /// <summary>
    /// Pending asynchronous builds, keyed by request id. InstantiateFighterCoroutine reads its own
    /// entry, so the entry must exist before the coroutine starts. A second request with the same
    /// id replaces the stored entry, so later RemoveAsyncRequest calls reach only the newest one.
    /// </summary>
    private Dictionary<string, FighterCoroutine> coroutineDict = new Dictionary<string, FighterCoroutine>();
    /// <summary>
    /// The pair of skills offered on the first skill roll while the level-up tutorial is still
    /// pending.
    /// </summary>
    public SkillScriptableObject[] firstTwoSkills;
    #endregion
    #region Serializable classes
    /// <summary>
    /// Configuration for one class: default item paths, weapon catching type, class stats prefab,
    /// and the skins the class can use.
    /// </summary>
    [Serializable]
    public class GladiatorClass
    {
        #region Public variables
        public FighterTypes gladiatorType;
        public WeaponCatchingTypes catchingType;
        public Sprite classSp;
        public CharacterInfo[] prefabsCollection;
        public String defaultHelmet;
        public String defaultLeftWeapon;
        public String defaultRightWeapon;
        public FighterStatsMonobehaviourWrapper statsWrapper;
        public BuildingTaskProperty trainingTaskproperty;
        #endregion

        #region Public methods
        /// <summary>
        /// Searches linearly by visual prefab name. Returns the first entry whose visualPrefab
        /// matches, or null when the skin does not belong to this class.
        /// </summary>
        public CharacterInfo GetCharacterInfo(String _visualPrefab)
        {
            CharacterInfo info = null;
            foreach (CharacterInfo prefabInfo in prefabsCollection)
            {
                if (_visualPrefab == prefabInfo.visualPrefab)
                {
                    info = prefabInfo;
                    break;
                }
            }
            return info;
        }
        #endregion
    }

    /// <summary>
    /// One selectable skin of a class. It ties a visual prefab to its city and combat prefabs, and
    /// holds the gender used for naming, the skin style for each rarity, and the skill pools
    /// offered to fighters using it.
    /// </summary>
    [Serializable]
    public class CharacterInfo
    {
        #region Serializable classes
        [Serializable]
        public class RarityVisualConfigs
        {
            public Rarity rarity;
            public RaritySkinConfigs raritySkinConfig;
        }
        #endregion

        #region Public variables
        public String visualPrefab;
        public String cityPrefab;
        public String combatPrefab;
        public String descriptionKey;
        public Boolean isFemale;
        /// <summary>
        /// Skins with this flag are dropped from the random choice in
        /// RandomCustomizationForFighterData, unless no other skin remains.
        /// </summary>
        public Boolean notAvailable;
        public RarityVisualConfigs[] raritySkinConfigs;
        /// <summary>
        /// When a skin lists skills, GetRandomSkills limits its rolls to this list. An empty
        /// passive list lets any passive skill be rolled.
        /// </summary>
        public List<StaticLootItem> availableActiveSkills = new List<StaticLootItem>();
        public List<StaticLootItem> availablePassiveSkills = new List<StaticLootItem>();
        #endregion

        #region Public methods
        /// <summary>
        /// An exact rarity match wins and ends the search. With _fallback, the highest configured
        /// rarity below the request is kept instead: for entries R1 and R3 and a request for R4,
        /// the R3 entry is returned. With no match and no fallback, the result is null.
        /// </summary>
        public RarityVisualConfigs GetConfigForRarity(Rarity _rarity, Boolean _fallback = false)
        {
            RarityVisualConfigs config = null;
            Int32 maxRarity = -1;
            foreach (RarityVisualConfigs rarityConfig in raritySkinConfigs)
            {
                if (rarityConfig.rarity == _rarity)
                {
                    config = rarityConfig;
                    break;
                }
                else if (_fallback && rarityConfig.rarity < _rarity && (int)rarityConfig.rarity > maxRarity)
                {
                    maxRarity = (int)rarityConfig.rarity;
                    config = rarityConfig;
                }
            }
            return config;
        }

        public override string ToString()
        {
            return visualPrefab;
        }

        #endregion
    }
    /// <summary>
    /// The unlocks granted on reaching one metalevel. Unlock tables are arrays of these, one
    /// element for each metalevel that grants something.
    /// </summary>
    [Serializable]
    public class UnlockInfo
    {
        [Serializable]
        public class UnlockEntry
        {
            public UnlockTypes unlockType;
            /// <summary>
            /// Passed as the level to AddOrUpgradeUnlock. For skill unlocks it is also the skill
            /// level of the skills offered by GenerateRandomSetOfSkillsToSelect.
            /// </summary>
            public Int32 value;
        }
        public Int32 metaLevel;
        public UnlockEntry[] unlockEntries;


        #region Public methods
        /// <summary>
        /// Returns the entries of the first element whose metalevel equals _metaLevel, or null when
        /// that metalevel grants nothing. Callers check for null.
        /// </summary>
        public static UnlockEntry[] SearchUnlockForMetaLevel(UnlockInfo[] _unlocks, Int32 _metaLevel)
        {
            UnlockEntry[] unlock = null;
            for (Int32 i = 0; i < _unlocks.Length; ++i)
            {
                UnlockInfo curInfo = _unlocks[i];
                if (curInfo.metaLevel == _metaLevel)
                {
                    unlock = curInfo.unlockEntries;
                    break;
                }
            }
            return unlock;
        }
        /// <summary>
        /// Returns the metalevel at which an entry with this type and value appears, or -1. The
        /// break leaves only the inner loop, so when several metalevels contain the same entry, the
        /// last one in array order is returned.
        /// </summary>
        public static Int32 GetUnlockLevel(UnlockInfo[] _unlocks, UnlockTypes _type, Int32 _value)
        {
            Int32 unlockLevel = -1;
            for (Int32 i = 0; i < _unlocks.Length; i++)
            {
                UnlockInfo curInfo = _unlocks[i];
                foreach (UnlockEntry entry in curInfo.unlockEntries)
                {
                    if (entry.unlockType == _type && entry.value == _value)
                    {
                        unlockLevel = curInfo.metaLevel;
                        break;
                    }
                }
            }
            return unlockLevel;
        }
        #endregion
    }
    [Serializable]
    public class UnlockTypeIcon
    {
        public UnlockTypes unlockType;
        public Sprite icon;
    }
    /// <summary>
    /// Maps a task type to a key and an icon for a fighter busy with that task.
    /// </summary>
    [Serializable]
    public class FighterStatus
    {
        public string key;
        public TaskTypes taskType;
        public Sprite icon;

        /// <summary>
        /// Returns the first entry for the task type, or null.
        /// </summary>
        public static FighterStatus GetStatusClass(FighterStatus[] _statusArray, TaskTypes _taskType)
        {
            FighterStatus statusClass = null;
            for (Int32 i = 0; i < _statusArray.Length; i++)
            {
                if (_statusArray[i].taskType == _taskType)
                {
                    statusClass = _statusArray[i];
                    break;
                }
            }
            return statusClass;
        }
    }
    /// <summary>
    /// Stat modifiers applied to base values for one rarity. modifiersByRarity is indexed by the
    /// rarity's integer value.
    /// </summary>
    [Serializable]
    public class StatsModifiersByRarity
    {
        public FighterStatModifierSO.SerializableFighterStatModifier[] modifiers;
    }

    #endregion

    #endregion

    #region constant variables

    private static readonly String[] MERGE_IGNORE_METHODS = { "minVolume", "maxVolume", "rolloffFactor", "playbackTime", "applyRootMotion", "spatialBlend", "outputAudioMixerGroup" };
    /// <summary>
    /// Resource folders for skill assets. LoadSkill appends the skill ID, so an ID must equal its
    /// asset name.
    /// </summary>
    private static readonly String ACTIVE_SKILLS_FOLDER = "Skills/Active/";
    private static readonly String PASSIVE_SKILLS_FOLDER = "Skills/Passive/";
    /// <summary>
    /// Thresholds, in levels from 0 to 9, on the fractional part of the roster's average level
    /// within a rank. GetFighterRankForNewFighters uses them to decide whether a new fighter gets
    /// the next rank.
    /// </summary>
    private static readonly float MIN_UNIT_FOR_INCREASE_RANK = 7f;
    private static readonly float MAX_UNIT_FOR_NOT_INCREASE_RANK = 3f;
    private static readonly float MIN_UNIT_FOR_INCREASE_RANK_SPECIAL = 4f;

    private const Rarity FIRST_FIGHTER_FIXED_RAIRITY = Rarity.R2;
    /// <summary>
    /// Resources paths of the loot tables GetRandomStatueFighter uses to roll the class group, the
    /// rarity and the skin.
    /// </summary>
    private const String FIGHTER_TYPES_TABLE_PATH = "LootTables/InitialTable/FighterClassTable";
    private const String FIGHTER_RARITY_TABLE_PATH = "LootTables/Rarity/GladiatorRarityLootTable";
    private const String FIGHTER_VISUALS_TABLE_PATH = "LootTables/AutoLootTableGladiators";

    /// <summary>
    /// Resource folders that GetVisualPrefabPath, GetCombatPrefabPath and GetCityPrefabPath prepend
    /// to prefab names.
    /// </summary>
    private const String FIGHTERS_PREFAB_FOLDER = "Fighters/Visual/";
    private const String FIGHTERS_COMBAT_PREFAB_FOLDER = "Fighters/Combat/";
    private const String FIGHTERS_CITY_PREFAB_FOLDER = "Fighters/City/";

    #endregion

    #region unity's methods

    /// <summary>
    /// Sets the singleton and the static experience modules from the game prefabs, so
    /// GameFSM.Instance must already exist. Level-up and statue generation read ExpModule and
    /// depend on this having run.
    /// </summary>
    private void Awake()
    {
        instance = this;
        ExpModule = GameFSM.Instance.prefabs.fighterExperienceModule;
        ExpModuleOld = GameFSM.Instance.prefabs.fighterExperienceModuleOld;
        ExpModuleHero = GameFSM.Instance.prefabs.fighterExperienceModuleHero;
    }

    #endregion

    #region public methods

    /// <summary>
    /// Rolls a new recruit for a statue: class unlock group, rarity, skin, rank, experience, fixed
    /// skills and equipment. Returns null when the rolled skin has no CharacterInfo in its class. A
    /// statue that guarantees an unlock group skips the class roll and records that group in the
    /// save data.
    /// </summary>
    public FighterData GetRandomStatueFighter(StatueSO _statue, Int32 _hqLevel, List<FighterTypes> _fighterTypes = null)
    {
        FighterTypes fighterType = FighterTypes.ALL;
        FighterTypeUnlockSO.UnlockGroup newFighterUnlockGroup = FighterTypeUnlockSO.UnlockGroup.NONE;
        // Not null when the statue grants a specific unlock group at this HQ level.
        FighterTypeUnlockSO.UnlockGroupSerializableContent newFighterUnlock = _statue.GetUnlockGroupContent(_hqLevel);
        if (newFighterUnlock == null)
        {

            if (_fighterTypes == null)
            {
                _fighterTypes = fighterTypeUnlockTable.GetFighterTypesAtHqLevel(_hqLevel);
            }
            // Only groups already available at this HQ level may be rolled. Loot entry IDs are
            // unlock group enum names, so they are parsed back into the enum to compare.
            List<FighterTypeUnlockSO.UnlockGroup> unlocksAvailable = fighterTypeUnlockTable.GetUnlocksGroups(_hqLevel, true);
            Predicate<GenericLootInfo> allowedGladiatorTypes = delegate (GenericLootInfo _lootInfo)
            {
                FighterTypeUnlockSO.UnlockGroup unlockGroup = (FighterTypeUnlockSO.UnlockGroup)Enum.Parse(typeof(FighterTypeUnlockSO.UnlockGroup), _lootInfo.ID);
                return unlocksAvailable.Contains(unlockGroup);
            };
            StaticLootTable fighterTypesTable = Resources.Load<StaticLootTable>(FIGHTER_TYPES_TABLE_PATH);
            RandomItemOptions options = new RandomItemOptions(Rarity.NONE);
            StaticLootItem newFighterType = fighterTypesTable.RandomItem(options, -1f, allowedGladiatorTypes);
            newFighterUnlockGroup = (FighterTypeUnlockSO.UnlockGroup)Enum.Parse(typeof(FighterTypeUnlockSO.UnlockGroup), newFighterType.ID);
            // The class comes from the rolled group's entry in the unlock table.
            fighterType = fighterTypeUnlockTable.SearchUnlockGroup(newFighterUnlockGroup).fighterType;
        }
        else
        {
            // delete from the InAppSaveData.fightersReceivedFromInApp the fighter group received
            if (GameFSM.gameData.IsThisFigtherUnlockByInApp(newFighterUnlock.unlockGroup))
                GameFSM.gameData.RemoveFigtherUnlockedByInApp(newFighterUnlock.unlockGroup);
            // added the fighter group unlocked to the ingame saved data
            else
                GameFSM.gameData.RegisterNewFighterUnlocked(newFighterUnlock.unlockGroup);

            fighterType = newFighterUnlock.fighterType;
            newFighterUnlockGroup = newFighterUnlock.unlockGroup;
        }

        Rarity randomRarity = Rarity.NONE;
        // While the statue tutorial stage is active, the rarity is fixed at R2 instead of being
        // rolled.
        if (Tutorial.Instance != null && Tutorial.Instance.ActiveStage != null && Tutorial.Instance.ActiveStage.GetType() == typeof(StatueTutorial))
        {
            randomRarity = Rarity.R2;
        }
        else
        {
            // Rarity loot IDs are numbers starting at one: ID "3" becomes rarity value 2 after
            // subtracting one. Entries outside the statue's minimum and maximum rarity are
            // filtered out.
            Predicate<GenericLootInfo> rarityChance = delegate (GenericLootInfo _lootInfo)
            {
                Rarity rarity = (Rarity)(Int32.Parse(_lootInfo.ID) - 1);
                Boolean available = true;
                if (rarity < _statue.minRarity || rarity > _statue.maxRarity)
                {
                    available = false;
                }
                return available;
            };
            StaticLootTable rarityTable = Resources.Load<StaticLootTable>(FIGHTER_RARITY_TABLE_PATH);
            RandomItemOptions rarityOptions = new RandomItemOptions(Rarity.NONE);
            Int32 randomRarityFromLootTable = Int32.Parse(rarityTable.RandomItem(rarityOptions, -1f, rarityChance).ID) - 1;
            randomRarity = (Rarity)randomRarityFromLootTable;
        }

        bool unlocksFound = false;
        List<FighterTypeUnlockSO.SerializableContent> unlockedFighters = new List<FighterTypeUnlockSO.SerializableContent>();
        // Looks for fighters unlocked for the class at the rolled rarity, raising the rarity until
        // something is found or R4 is reached. Starting at R1 with nothing found, it tries R1, R2
        // and R3 and stops, without trying R4.
        do
        {
            unlockedFighters = fighterTypeUnlockTable.GetUnlockedFighters(_hqLevel, fighterType, randomRarity, newFighterUnlockGroup,out unlocksFound);
            if (!unlocksFound)
            {
                randomRarity++;
            }
        }
        while (!unlocksFound && randomRarity < Rarity.R4);
        // If no rarity up to R3 has unlocked fighters, the search is repeated with Rarity.NONE,
        // and the new fighter then carries NONE as its rarity.
        if (!unlocksFound)
        {
            randomRarity = Rarity.NONE;
            unlockedFighters = fighterTypeUnlockTable.GetUnlockedFighters(_hqLevel, fighterType, randomRarity, newFighterUnlockGroup, out unlocksFound);
        }

        // A guaranteed group keeps only fighters from that group, so the skin roll cannot land in
        // another group.
        if (newFighterUnlock != null)
        {
            unlockedFighters.RemoveAll(delegate (FighterTypeUnlockSO.SerializableContent unlockFighterInfo)
            {
                return unlockFighterInfo.unlockGroup != newFighterUnlock.unlockGroup;
            });
        }


        // A skin loot entry qualifies only when its ID equals a visual prefab in the unlocked
        // list.
        Predicate<GenericLootInfo> fighterPrefab = delegate (GenericLootInfo _lootInfo)
        {
            Boolean available = false;
            if (unlockedFighters.Exists(
                delegate (FighterTypeUnlockSO.SerializableContent fighterUnlockInfo)
                {
                    return fighterUnlockInfo.visualPrefab == _lootInfo.ID;
                }))
            {
                available = true;
            }
            return available;
        };

        StaticLootTable skinTable = Resources.Load<AutoStaticLootTable>(FIGHTER_VISUALS_TABLE_PATH);
        RandomItemOptions randomAllItemOptions = new RandomItemOptions(Rarity.NONE);
        String skin = skinTable.RandomItem(randomAllItemOptions, -1f, fighterPrefab).ID;

        GladiatorClass classInfo = GetFighterClass(fighterType);
        CharacterInfo info = classInfo.GetCharacterInfo(skin);

        FighterData newFighter = null;
        // A skin unknown to the class gives null info, and no fighter is created.
        if (info != null)
        {
            newFighter = new FighterData();
            newFighter.InitializeInventory();
            // predetermine random variables since no new random has to be generated until the fighter is generated
            newFighter.rarity = randomRarity;

            newFighter.type = fighterType;

            // The rank follows the roster average. Equipped statues use the lower, special
            // threshold for moving up a rank.
            Int32 rank = GetFighterRankForNewFighters(_statue.equipedStatue);
            // Level 0 of that rank, so the metalevel is rank * 10. Experience is set to exactly
            // that metalevel's total from ExpModule.
            newFighter.lvlData = GetLevelData(rank, 0);
            newFighter.initialRank = rank;

            newFighter.totalExperience = Mathf.FloorToInt(ExpModule.GetLevelTotalExp(newFighter.lvlData.metaLvl));
            newFighter.visualPrefab = info.visualPrefab;
            newFighter.combatPrefab = info.combatPrefab;
            newFighter.cityPrefab = info.cityPrefab;

            // Fixed skill candidates are drawn before RandomCustomizationForFighterData adds
            // unlocks and items.
            GenerateFighterFixedSkills(newFighter);

            // An equipped statue allows items to be generated. Otherwise default weapons are
            // forced and no items are generated. The statue's equipment options decide per slot
            // whether to generate and at which rarity.
            RandomCustomizationForFighterData(ref newFighter, !_statue.equipedStatue, true, false, false, _statue.equipmentOptions);
        }

        return newFighter;
    }

    /// <summary>
    /// Generates _quantity AI fighters of one class from a power value. Each uses the default
    /// preset and makes its own random rolls, and _combatMetalevel is stored as their metalevel
    /// reference for loot and unlocks.
    /// </summary>
    public List<FighterData> GenerateBunchOfAIFighterData(FighterTypes _type, Int32 _power, Int32 _quantity, Int32 _combatMetalevel)
    {
        List<FighterData> retData = new List<FighterData>();
        for (Int32 count = 0; count < _quantity; ++count)
        {
            retData.Add(GenerateAIFighterData(_type, _combatMetalevel, _power, false, 1f, null, true));
        }
        return retData;
    }

    /// <summary>
    /// Builds an opponent from a preset, using the DefaultFighterPreset resource when none is
    /// given, then applies optional override fields from a combat level position. Each preset flag
    /// decides whether a value comes from the preset or is rolled. Skills are assembled last, and
    /// for each slot an override entry takes precedence over a preset entry.
    /// </summary>
    public FighterData GenerateAIFighterData(FighterTypes _type, Int32 _metalevelReference, Int32 _powerOrMetaLevel, Boolean _isMetaLevel, float _powerMultiplier, FighterPresetSO _preset, Boolean _isAI = false, Int32 initialRank = 0, FighterGenerationOverrideFields _overrideInfo = null)
    {
        if (_preset == null)
        {
            _preset = Resources.Load<FighterPresetSO>("DefaultFighterPreset");
        }
        FighterTypes type = FighterTypes.ALL;
        // The type comes first from the preset. When ALL is requested, a random one of the first
        // four FighterTypes values is used. Otherwise the requested type is used.
        if (_preset.setType)
        {
            type = _preset.type;
        }
        else if (_type == FighterTypes.ALL)
        {
            Array values = Enum.GetValues(typeof(FighterTypes));
            FighterTypes randomType = (FighterTypes)values.GetValue(UnityEngine.Random.Range(0, 4));
            type = randomType;
        }
        else
        {
            type = _type;
        }
        Int32 metalevel = 0;
        float metalevelTweak = 0f;
        // The metalevel comes, in order of priority, from the preset rank and level (rank 2, level
        // 5 gives 25), from the preset power scaled by _powerMultiplier, from a direct metalevel,
        // or else from the power passed in. The power-based paths also keep the fractional part of
        // the curve result as the AI metalevel tweak.
        if (_preset.setMtlvl)
        {
            metalevel = _preset.rank * LEVELS_PER_RANK + _preset.level;
        }
        else if (_preset.setPower)
        {
            Int32 power = Mathf.RoundToInt(_preset.power * _powerMultiplier);
            metalevel = GetMetaLevelBasedOnPower(type, power, _preset.setRealPowerForDevelopment);
            metalevelTweak = GetMetalevelTweakForAI(type, power, _preset.setRealPowerForDevelopment);
        }
        else if (_isMetaLevel)
        {
            metalevel = _powerOrMetaLevel;
        }
        else
        {
            metalevel = GetMetaLevelBasedOnPower(type, _powerOrMetaLevel, true);
            metalevelTweak = GetMetalevelTweakForAI(type, _powerOrMetaLevel, true);
        }
        // Splits the metalevel into rank and level: 25 becomes rank 2, level 5.
        FighterData.LevelData levelData = GetLevelDataFromMetaLevel(metalevel);

        FighterData fighter = new FighterData(levelData);
        fighter.initialRank = initialRank;
        fighter.InitializeInventory();
        fighter.type = type;
        fighter.normalizedHealth = 1f; // default healed
        fighter.isAI = _isAI;
        fighter.AImetalevelTweak = metalevelTweak;
        // Used instead of the fighter's own metalevel when applying unlocks and choosing item loot
        // levels.
        fighter.metalevelReference = _metalevelReference;
        if (_preset.setTraining)
        {
            // The integer Random.Range excludes its upper bound, so + 1 makes maxTraining
            // reachable.
            fighter.training = UnityEngine.Random.Range(_preset.minTraining, _preset.maxTraining + 1);
        }
        else
        {
            fighter.training = 0;
        }

        // An override name wins over the preset name. With neither,
        // RandomCustomizationForFighterData assigns a random name later.
        if (_overrideInfo != null && _overrideInfo.OverrideName())
        {
            fighter.name = _overrideInfo.fighterName;
        }
        else if (_preset.setName)
        {
            fighter.name = _preset.fighterName;
        }
        if (_preset.setPrefabs)
        {
            fighter.visualPrefab = _preset.visualPrefab;
            fighter.cityPrefab = _preset.cityPrefab;
            fighter.combatPrefab = _preset.combatPrefab;
        }
        if (_preset.setRarity)
        {
            // + 1 again makes the maximum rarity reachable with the integer Random.Range.
            int rarityVal = UnityEngine.Random.Range((int)_preset.minRarity, (int)_preset.maxRarity + 1);
            fighter.rarity = (Rarity)rarityVal;
        }
        else
        {
            // Without a preset rarity, AI fighters are R1.
            fighter.rarity = Rarity.R1;
        }
        // Right slot
        if (_preset.setRightSlot)
        {
            // A fixed preset item wins. When it is missing or has no path, one entry of the random
            // list is picked instead.
            String path = _preset.rightSlotItem != null ? _preset.rightSlotItem.infoPrefabPath : null;
            if (String.IsNullOrEmpty(path) && _preset.rightSlotRandomItems != null)
            {
                Int32 randomItemsLength = _preset.rightSlotRandomItems.Length;
                if (randomItemsLength > 0)
                {
                    Int32 randomIndex = UnityEngine.Random.Range(0, randomItemsLength);
                    path = _preset.rightSlotRandomItems[randomIndex].infoPrefabPath;
                }
            }
            if (!String.IsNullOrEmpty(path)) fighter.AddItem(new EquipableItemData(path));
        }
        // Left slot
        if (_preset.setLeftSlot)
        {
            String path = _preset.leftSlotItem != null ? _preset.leftSlotItem.infoPrefabPath : null;
            if (String.IsNullOrEmpty(path) && _preset.leftSlotRandomItems != null)
            {
                Int32 randomItemsLength = _preset.leftSlotRandomItems.Length;
                if (randomItemsLength > 0)
                {
                    Int32 randomIndex = UnityEngine.Random.Range(0, randomItemsLength);
                    path = _preset.leftSlotRandomItems[randomIndex].infoPrefabPath;
                }
            }
            fighter.AddItem(new EquipableItemData(path));
        }
        // helmet
        if (_preset.setHelmetSlot)
        {
            String path = _preset.helmetSlot != null ? _preset.helmetSlot.infoPrefabPath : null;
            if (String.IsNullOrEmpty(path) && _preset.helmetSlotRandomItems != null)
            {
                Int32 randomItemsLength = _preset.helmetSlotRandomItems.Length;
                if (randomItemsLength > 0)
                {
                    Int32 randomIndex = UnityEngine.Random.Range(0, randomItemsLength);
                    path = _preset.helmetSlotRandomItems[randomIndex].infoPrefabPath;
                }
            }
            fighter.AddItem(new EquipableItemData(path));
        }
        // utilities
        if (_preset.setUtility1Slot)
        {
            // The utility slots take the preset item directly, with no random list.
            fighter.AddItem(new EquipableItemData(_preset.utility1Slot.infoPrefabPath));
        }
        if (_preset.setUtility2Slot)
        {
            fighter.AddItem(new EquipableItemData(_preset.utility2Slot.infoPrefabPath));
        }
        // unlocks
        if (_preset.setUnlocks)
        {
            // unlockLevels and unlockTypes are parallel arrays, walked over the length of
            // unlockLevels. A level of -1 asks for a random level: 0 to 2 for skill slots, 0 to 4
            // for armor parts, 0 to 1 for utility slots, and 0 for aura and helmet.
            for (Int32 i = 0; i < _preset.unlockLevels.Length; ++i)
            {
                UnlockTypes unlockType = _preset.unlockTypes[i];
                Int32 level = _preset.unlockLevels[i];
                if (level == -1)
                {
                    Int32 minValue = 0;
                    Int32 maxValue = 0;
                    switch (unlockType)
                    {
                        case UnlockTypes.ActiveSkill1:
                            maxValue = 2;
                            break;
                        case UnlockTypes.ActiveSkill2:
                            maxValue = 2;
                            break;
                        case UnlockTypes.PassiveSkill1:
                            maxValue = 2;
                            break;
                        case UnlockTypes.PassiveSkill2:
                            maxValue = 2;
                            break;
                        case UnlockTypes.PassiveSkill3:
                            maxValue = 2;
                            break;
                        case UnlockTypes.ArmorPart:
                            maxValue = 4;
                            break;
                        case UnlockTypes.UtilSlot:
                            maxValue = 1;
                            break;
                        case UnlockTypes.Aura:
                            maxValue = 0;
                            break;
                        case UnlockTypes.Helmet:
                            maxValue = 0;
                            break;
                    }
                    // maxValue + 1 because the integer Random.Range excludes its upper bound, so
                    // ArmorPart yields 0 to 4.
                    level = UnityEngine.Random.Range(minValue, maxValue + 1);
                }
                fighter.AddOrUpgradeUnlock(unlockType, level);
            }
        }
        fighter.enemyCustomModifiers = _preset.customEnemyModifiers;
        // Base seed for GetRandomSkills, which reseeds Random for each rolled skill. The integer
        // Range gives 1 to 9998.
        fighter.skillGenerationSeed = UnityEngine.Random.Range(1, 9999);
        // Fills in prefabs, name, unlocks and generated items. Default weapons are not forced, so
        // empty weapon slots get loot items.
        RandomCustomizationForFighterData(ref fighter, false, false, _preset.setSkillsAutomatically, _preset.avoidHelmet);
        // Skins
        if (_preset.setPremiumSkinConfig && _preset.premiumSkinConfigsPack != null)
        {
            SkinConfigScriptableObject premiumConfig = _preset.premiumSkinConfigsPack.PickRandomSkinConfigForFighter(fighter.visualPrefab);
            if (premiumConfig != null)
            {
                // save skinHSL
                SkinHSLScriptableObject skinHSL = premiumConfig.skinConfig.skinHSLScriptableObject;
                if (skinHSL != null)
                {
                    premiumConfig.skinConfig.SaveHSLConfig(skinHSL);
                }
                fighter.savableSkinConfig = new SkinManager.SavableSkinConfig().GetSavableSkinConfig(premiumConfig.skinConfig);
            }
        }
        else if (_preset.setSkinConfig && _preset.skinConfig != null)
        {
            // save skinHSL
            SkinHSLScriptableObject skinHSL = _preset.skinConfig.skinConfig.skinHSLScriptableObject;
            if (skinHSL != null)
            {
                _preset.skinConfig.skinConfig.SaveHSLConfig(skinHSL);
            }
            fighter.savableSkinConfig = new SkinManager.SavableSkinConfig().GetSavableSkinConfig(_preset.skinConfig.skinConfig);
        }

        // A color override on a fighter with no stored skin creates an empty savable config marked
        // through ToggleConfigurationNeeded. InitializeMergedFighter later calls EndConfiguration
        // on configs that still need it.
        if (_overrideInfo != null && _overrideInfo.OverrideSkinColorConfig())
        {
            if (fighter.savableSkinConfig == null)
            {
                fighter.savableSkinConfig = new SkinManager.SavableSkinConfig();
                fighter.savableSkinConfig.ToggleConfigurationNeeded();
            }
            fighter.savableSkinConfig.PartialConfiguration(_overrideInfo.skinConfigColorOverride.skinConfig);
        }

        // The arrays are sized to the longer of the override and preset lists, so each slot index
        // can be filled from either source.
        Int32 activeSkillsOverrided = _overrideInfo != null && _overrideInfo.OverrideActiveSkills() ? _overrideInfo.activeSkills.Length : 0;
        Int32 passiveSkillsOverrided = _overrideInfo != null && _overrideInfo.OverridePassvieSkills() ? _overrideInfo.passiveSkills.Length : 0;
        Int32 activeSkillsLength = !_preset.setActiveSkills ? 0
            : _preset.activeSkills.Length;
        Int32 passiveSkillsLength = !_preset.setPassiveSkills ? 0
            : _preset.passiveSkills.Length;

        Int32 maxActiveSkills = Mathf.Max(activeSkillsOverrided, activeSkillsLength);
        Int32 maxPassiveSkills = Mathf.Max(passiveSkillsOverrided, passiveSkillsLength);

        ActiveSkillSO[] schedOverrideActive = new ActiveSkillSO[maxActiveSkills];
        Int32[] skillLevelOverrideActive = new Int32[maxActiveSkills];
        PassiveSkillSO[] schedOverridePassive = new PassiveSkillSO[maxPassiveSkills];
        Int32[] skillLevelOverridePassive = new Int32[maxPassiveSkills];

        // init skillLevels at -1
        for (Int32 i = 0; i < skillLevelOverrideActive.Length; ++i) skillLevelOverrideActive[i] = -1;
        // A -1 level, whether left from this fill or given by a preset or override entry, later
        // makes FillSkillUsingUnlocksHelper level the skill by its unlock level.
        for (Int32 i = 0; i < skillLevelOverridePassive.Length; ++i) skillLevelOverridePassive[i] = -1;

        if (_overrideInfo != null && _overrideInfo.OverrideActiveSkills())
        {
            for (Int32 i = 0; i < _overrideInfo.activeSkills.Length; ++i)
            {
                ActiveSkillSO.ActiveSkillSOSerializable skillSO = _overrideInfo.activeSkills[i];
                schedOverrideActive[i] = skillSO.skill;
                skillLevelOverrideActive[i] = skillSO.skillLevel;
            }
        }

        if (_overrideInfo != null && _overrideInfo.OverridePassvieSkills())
        {
            for (Int32 i = 0; i < _overrideInfo.passiveSkills.Length; ++i)
            {
                PassiveSkillSO.PassiveSkillSOSerializable skillSO = _overrideInfo.passiveSkills[i];
                schedOverridePassive[i] = skillSO.skill;
                skillLevelOverridePassive[i] = skillSO.skillLevel;
            }
        }

        // Preset skills fill only the slots the override left empty. An override skill at the same
        // index wins.
        if (_preset.setActiveSkills)
        {
            for (Int32 i = 0; i < _preset.activeSkills.Length; ++i)
            {
                ActiveSkillSO.ActiveSkillSOSerializable skill = _preset.activeSkills[i];
                if (schedOverrideActive[i] == null)
                {
                    schedOverrideActive[i] = skill.skill;
                    skillLevelOverrideActive[i] = skill.skillLevel;
                }
            }
        }

        if (_preset.setPassiveSkills)
        {
            for (Int32 i = 0; i < _preset.passiveSkills.Length; ++i)
            {
                PassiveSkillSO.PassiveSkillSOSerializable skill = _preset.passiveSkills[i];
                if (schedOverridePassive[i] == null)
                {
                    schedOverridePassive[i] = skill.skill;
                    skillLevelOverridePassive[i] = skill.skillLevel;
                }
            }
        }



        // Adds each scheduled skill at its level clamped to 0..3, so a -1 placeholder is added at
        // level 0.
        for (Int32 i = 0; i < schedOverrideActive.Length; ++i)
        {
            ActiveSkillSO skill = schedOverrideActive[i];
            if (skill == null)
            {
                continue;
            }
            Int32 newSkillLevel = skillLevelOverrideActive[i];
            Int32 skillLevel = Mathf.Clamp(newSkillLevel, 0, 3);
            fighter.AddNewSkill(skill.ID(), false, skillLevel);
        }

        for (Int32 i = 0; i < schedOverridePassive.Length; ++i)
        {
            PassiveSkillSO skill = schedOverridePassive[i];
            if (skill == null)
            {
                continue;
            }
            Int32 newSkillLevel = skillLevelOverridePassive[i];
            Int32 skillLevel = Mathf.Clamp(newSkillLevel, 0, 3);
            fighter.AddNewSkill(skill.ID(), true, skillLevel);
        }


        // With no scheduled active skills and automatic skills on, both active slots are filled
        // randomly if the fighter has their unlocks. Otherwise scheduled skills go to their slots,
        // and missing slots are filled randomly only when automatic skills are on.
        if (schedOverrideActive.Length == 0 && _preset.setSkillsAutomatically)
        {
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.ActiveSkill1, 0, false, true, fighter);
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.ActiveSkill2, 1, false, true, fighter);
        }
        else
        {
            if (schedOverrideActive.Length > 0)
            {
                Boolean setSkillLevelBasedOnUnlockLevelSKill1 = skillLevelOverrideActive[0] == -1;
                FillSkillUsingUnlocksHelper(schedOverrideActive[0], setSkillLevelBasedOnUnlockLevelSKill1, UnlockTypes.ActiveSkill1, 0, false, _preset.setSkillsAutomatically, fighter);
            }
            if (schedOverrideActive.Length > 1)
            {
                Boolean setSkillLevelBasedOnUnlockLevelSKill2 = skillLevelOverrideActive[1] == -1;
                FillSkillUsingUnlocksHelper(schedOverrideActive[1], setSkillLevelBasedOnUnlockLevelSKill2, UnlockTypes.ActiveSkill2, 1, false, _preset.setSkillsAutomatically, fighter);
            }
            else if (_preset.setSkillsAutomatically)
            {
                FillSkillUsingUnlocksHelper(null, true, UnlockTypes.ActiveSkill2, 1, false, true, fighter);
            }
        }



        // The passive slots follow the same pattern across three slots.
        if (schedOverridePassive.Length == 0 && _preset.setSkillsAutomatically)
        {
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill1, 0, true, true, fighter);
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill2, 1, true, true, fighter);
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill3, 2, true, true, fighter);
        }
        else
        {
            if (schedOverridePassive.Length > 0)
            {
                Boolean setSkillLevelBasedOnUnlockLevelPass1 = skillLevelOverridePassive[0] == -1;
                FillSkillUsingUnlocksHelper(schedOverridePassive[0], setSkillLevelBasedOnUnlockLevelPass1, UnlockTypes.PassiveSkill1, 0, true, _preset.setSkillsAutomatically, fighter);
            }
            if (schedOverridePassive.Length > 1)
            {
                Boolean setSkillLevelBasedOnUnlockLevelPass2 = skillLevelOverridePassive[1] == -1;
                FillSkillUsingUnlocksHelper(schedOverridePassive[1], setSkillLevelBasedOnUnlockLevelPass2, UnlockTypes.PassiveSkill2, 1, true, _preset.setSkillsAutomatically, fighter);
            }
            else if (_preset.setSkillsAutomatically)
            {
                FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill2, 1, true, true, fighter);
            }

            if (schedOverridePassive.Length > 2)
            {
                Boolean setSkillLevelBasedOnUnlockLevelPass3 = skillLevelOverridePassive[2] == -1;
                FillSkillUsingUnlocksHelper(schedOverridePassive[2], setSkillLevelBasedOnUnlockLevelPass3, UnlockTypes.PassiveSkill3, 2, true, _preset.setSkillsAutomatically, fighter);
            }
            else if (_preset.setSkillsAutomatically)
            {
                FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill3, 2, true, true, fighter);
            }
        }
        return fighter;
    }

    /// <summary>
    /// Takes the floor of the adjusted curve value: 12.4 gives metalevel 12.
    /// </summary>
    public Int32 GetMetaLevelBasedOnPower(FighterTypes _type, Int32 _power, Boolean _realPower)
    {
        Single powerAsFloat = GetTweakedMetalevel(_type, _power, _realPower);
        return Mathf.FloorToInt(powerAsFloat);
    }

    /// <summary>
    /// Returns the fractional part of the same value: 12.4 gives 0.4. For a whole number the floor
    /// and ceiling are equal, and Unity's InverseLerp then returns 0.
    /// </summary>
    public float GetMetalevelTweakForAI(FighterTypes _type, Int32 _power, Boolean _realPower)
    {
        Single powerAsFloat = GetTweakedMetalevel(_type, _power, _realPower);
        Int32 nearestRoof = Mathf.FloorToInt(powerAsFloat);
        Int32 nearestCeil = Mathf.CeilToInt(powerAsFloat);
        return Mathf.InverseLerp(nearestRoof, nearestCeil, powerAsFloat);
    }

    /// <summary>
    /// Maps power to a metalevel through an animation curve. Real power uses the enemy curve for
    /// the class, while other power uses the base curve. One is subtracted from the curve's value,
    /// so a curve value of 13.4 becomes 12.4.
    /// </summary>
    private float GetTweakedMetalevel(FighterTypes _type, Int32 _power, Boolean _realPower)
    {
        AnimationCurve curveMetalevel = powerMetalevelBase;
        if (_realPower)
        {
            switch (_type)
            {
                case FighterTypes.SPEAR: curveMetalevel = powerMetalevelForEnemySpear; break;
                case FighterTypes.SWORD_SHIELD: curveMetalevel = powerMetalevelForEnemyOneHand; break;
                case FighterTypes.TWO_HANDED: curveMetalevel = powerMetalevelForEnemyTwoHands; break;
                case FighterTypes.DUAL_WEAPON: curveMetalevel = powerMetalevelForEnemyDual; break;
                default: curveMetalevel = powerMetalevelBase; break;
            }
        }
        const Single INITIAL_RANK = 1f;
        return curveMetalevel.Evaluate(_power) - INITIAL_RANK;
    }

    /// <summary>
    /// Joins a random first name from the list for the gender with a random surname, separated by a
    /// space. Both arrays must be non-empty.
    /// </summary>
    public String GetRandomName(Boolean _isFemale)
    {
        String fighterName = String.Empty;
        if (_isFemale)
        {
            fighterName = String.Format("{0} {1}", femaleNames[UnityEngine.Random.Range(0, femaleNames.Length)], randomSurnames[UnityEngine.Random.Range(0, randomSurnames.Length)]);
        }
        else
        {
            fighterName = String.Format("{0} {1}", maleNames[UnityEngine.Random.Range(0, maleNames.Length)], randomSurnames[UnityEngine.Random.Range(0, randomSurnames.Length)]);
        }
        return fighterName;
    }

    /// <summary>
    /// This will randomly add unlocks and skills to this fighterData before adding the fighter to the GameSaveData (for real gladiators)
    /// </summary>
    public void RandomCustomizationForFighterData(ref FighterData _fighterData, Boolean _forceDefaultWeapons = false, Boolean _removeVisualPrefabsBecauseOfRarity = false, Boolean _setSkillsAutomatically = false, Boolean _avoidHelmet = false, FighterStatueEquipmentOptions equipmentOptions = null)
    {
        if (_fighterData.lvlData == null) return;
        CharacterInfo fighterInfo = null;
        // When any prefab name is missing, a skin is picked from the class. The pick can be
        // limited to skins with a config for the fighter's rarity, never includes skins flagged
        // notAvailable, and falls back to the class's first skin if the filters leave none. An
        // existing visual prefab is kept, while the city and combat prefabs come from the picked
        // skin.
        if (String.IsNullOrEmpty(_fighterData.visualPrefab) || String.IsNullOrEmpty(_fighterData.cityPrefab) || String.IsNullOrEmpty(_fighterData.combatPrefab))
        {
            CharacterInfo[] allPrefabs = GetFighterClass(_fighterData.type).prefabsCollection;
            List<CharacterInfo> choosablePrefabs = new List<CharacterInfo>();
            choosablePrefabs.AddRange(allPrefabs);
            if (_removeVisualPrefabsBecauseOfRarity)
            {
                for (Int32 i = 0; i < choosablePrefabs.Count; ++i)
                {
                    CharacterInfo info = choosablePrefabs[i];
                    Boolean hasSkinForRarity = false;
                    foreach (CharacterInfo.RarityVisualConfigs configForRarity in info.raritySkinConfigs)
                    {
                        if (configForRarity.rarity == _fighterData.rarity)
                        {
                            hasSkinForRarity = true;
                            break;
                        }
                    }
                    if (!hasSkinForRarity)
                    {
                        choosablePrefabs.Remove(info);
                        // Steps the index back after a removal, so the element shifted into this
                        // position is also checked.
                        --i;
                    }
                }
            }
            choosablePrefabs.RemoveAll(delegate(CharacterInfo availablePrefab) { return availablePrefab.notAvailable == true; });
            if (choosablePrefabs.Count == 0)
            {
                choosablePrefabs.Add(allPrefabs[0]);
            }

            fighterInfo = choosablePrefabs[UnityEngine.Random.Range(0, choosablePrefabs.Count)];
            if (String.IsNullOrEmpty(_fighterData.visualPrefab))
            {
                _fighterData.visualPrefab = fighterInfo.visualPrefab;
            }
            _fighterData.cityPrefab = fighterInfo.cityPrefab;
            _fighterData.combatPrefab = fighterInfo.combatPrefab;
        }
        else
        {
            // With all prefab names set, the info must match all three. If none matches, the info
            // is null and the name falls back to a male name.
            fighterInfo = GetFighterInfo(_fighterData.type, _fighterData.visualPrefab, _fighterData.cityPrefab, _fighterData.combatPrefab);
        }

        if (String.IsNullOrEmpty(_fighterData.name))
        {
            if (fighterInfo != null)
            {
                _fighterData.name = GetRandomName(fighterInfo.isFemale);
            }
            else
            {
                _fighterData.name = GetRandomName(false);
            }
        }

        // A fighter with no unlocks receives every unlock from metalevel 0 up to, but not
        // including, the reference metalevel. With automatic skills, only skill unlocks are added
        // on top of existing unlocks. The reference is metalevelReference when set, else the
        // fighter's own metalevel; a reference of 3 applies metalevels 0, 1 and 2.
        Boolean emptyUnlocks = _fighterData.unlocks.Count == 0;
        if (emptyUnlocks || _setSkillsAutomatically)
        {
            Int32 reference = _fighterData.metalevelReference == 0 ? _fighterData.GetMetaLevel(true) : _fighterData.metalevelReference;
            for (Int32 i = 0; i < reference; i++)
            {
                UnlockInfo.UnlockEntry[] checkUnlocks = GetUnlocks(_fighterData.initialRank, i, (_fighterData.type == FighterTypes.HERO));
                if (checkUnlocks != null && checkUnlocks.Length > 0)
                {
                    foreach (UnlockInfo.UnlockEntry entry in checkUnlocks)
                    {
                        bool isSkill = entry.unlockType == UnlockTypes.ActiveSkill1 ||
                                                                     entry.unlockType == UnlockTypes.ActiveSkill2 ||
                                                                     entry.unlockType == UnlockTypes.PassiveSkill1 ||
                                                                     entry.unlockType == UnlockTypes.PassiveSkill2 ||
                                                                     entry.unlockType == UnlockTypes.PassiveSkill3;
                        // Only skill unlocks if we are in fighter generation
                        if (emptyUnlocks || (_setSkillsAutomatically && isSkill))
                        {
                            _fighterData.AddOrUpgradeUnlock(entry.unlockType, entry.value);
                        }
                    }
                }
            }
        }
        // Item generation is skipped for heroes and when default weapons are forced.
        if (!_forceDefaultWeapons && _fighterData.type != FighterTypes.HERO)
        {
            // The player's average rarities are indexed as right weapon, left weapon, utility 1,
            // utility 2, helmet. A slot rarity of NONE in the options takes the matching entry.
            Rarity[] itemRarities = GetPlayerItemRarities();
            if (equipmentOptions == null) equipmentOptions = DEFAULT_STATUE_EQUIPMENT_OPTIONS;

            Rarity rarityForRightItemRarity = equipmentOptions.rightItemRarity == Rarity.NONE ? itemRarities[0] : equipmentOptions.rightItemRarity;
            RandomItemOptions randomRightItemOptions = new RandomItemOptions(rarityForRightItemRarity);
            
            Rarity rarityForLeftItemRarity = equipmentOptions.leftItemRarity == Rarity.NONE ? itemRarities[1] : equipmentOptions.leftItemRarity;
            RandomItemOptions randomLeftItemOptions = new RandomItemOptions(rarityForLeftItemRarity);
            
            Rarity rarityForUtil1ItemRarity = equipmentOptions.util1Rarity == Rarity.NONE ? itemRarities[2] : equipmentOptions.util1Rarity;
            RandomItemOptions randomUtils1TableOptions = new RandomItemOptions(rarityForUtil1ItemRarity);
            
            Rarity rarityForUtil2ItemRarity = equipmentOptions.util2Rarity == Rarity.NONE ? itemRarities[3] : equipmentOptions.util2Rarity;
            RandomItemOptions randomUtil2TableOptions = new RandomItemOptions(rarityForUtil2ItemRarity);
            
            Rarity rarityForHelmetItemRarity = equipmentOptions.helmetRarity == Rarity.NONE ? itemRarities[4] : equipmentOptions.helmetRarity;
            RandomItemOptions randomHelmetTableOptions = new RandomItemOptions(rarityForHelmetItemRarity);

            // Right-hand weapons must match the equipable type of the class. Other classes get no
            // filter.
            Predicate<GenericLootInfo> itemFilter = null;
            switch (_fighterData.type)
            {
                case FighterTypes.DUAL_WEAPON:
                    itemFilter = delegate (GenericLootInfo x) { return x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.DUAL; };
                    break;
                case FighterTypes.SPEAR:
                    itemFilter = delegate (GenericLootInfo x) { return x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.SPEAR; };
                    break;
                case FighterTypes.SWORD_SHIELD:
                    itemFilter = delegate (GenericLootInfo x) { return x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.ONEHAND; };
                    break;
                case FighterTypes.TWO_HANDED:
                    itemFilter = delegate (GenericLootInfo x) { return x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.TWOHANDS; };
                    break;
            }

            // The loot level uses the same reference as the unlock pass above.
            Int32 lootMetalevel = (_fighterData.metalevelReference == 0 ? _fighterData.GetMetaLevel(true) : _fighterData.metalevelReference);

            // Right slot gladiator item
            if (_fighterData.GetItem(SlotType.RightWeapon) == null && equipmentOptions.generateRightItem)
            {
                EquipableItemPrefab rightHandItemPrefab = GetGuaranteeItem(weaponsLootTable, itemFilter, lootMetalevel, randomRightItemOptions);
                if (rightHandItemPrefab != null)
                {
                    _fighterData.AddItem(new EquipableItemData(rightHandItemPrefab.infoPrefabPath), SlotType.RightWeapon, false);
                }
            }

            // Left slot gladiator item
            Predicate<GenericLootInfo> leftItemFilter = null;
            // Only sword-and-shield fighters get a generated left item, a shield. Other classes
            // skip the left slot, and existing items in any slot are never replaced.
            switch (_fighterData.type)
            {
                case FighterTypes.SWORD_SHIELD:
                    leftItemFilter = delegate (GenericLootInfo x) { return x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.SHIELD; };
                    break;
            }
            if (_fighterData.GetItem(SlotType.LeftWeapon) == null && equipmentOptions.generateLeftItem && leftItemFilter != null)
            {
                EquipableItemPrefab leftHandItemPrefab = GetGuaranteeItem(weaponsLootTable, leftItemFilter, lootMetalevel, randomLeftItemOptions);
                if (leftHandItemPrefab != null)
                {
                    _fighterData.AddItem(new EquipableItemData(leftHandItemPrefab.infoPrefabPath), SlotType.LeftWeapon, false);
                }
            }

            // Helmets
            if (_fighterData.GetItem(SlotType.Head) == null && _fighterData.HasUnlock(UnlockTypes.Helmet) && !_avoidHelmet && equipmentOptions.generateHelmetItem)
            {
                // A local copy of the ref parameter, since C# anonymous methods cannot capture ref
                // parameters.
                FighterData fighterDataForLambda = _fighterData;
                Predicate<GenericLootInfo> helmetFilter = delegate (GenericLootInfo _lootInfo)
                {
                    return
                        _lootInfo.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.HELMET
                        && _lootInfo.GetComponent<EquipableItemPrefab>().equipmentInfo.canBeUsedBy == fighterDataForLambda.type;
                };
                // Helmets require the Helmet unlock, an empty head slot, no avoid flag and the
                // option, and they must be usable by the fighter's class.
                EquipableItemPrefab utility1Prefab = GetGuaranteeHelmet(helmetsLootTable, helmetFilter, lootMetalevel, randomHelmetTableOptions);
                if (utility1Prefab != null)
                {
                    _fighterData.AddItem(new EquipableItemData(utility1Prefab.infoPrefabPath), SlotType.Head, false);
                }
            }

            // Util slot 1 gladiator item
            if (_fighterData.GetItem(SlotType.Utility1) == null && _fighterData.GetUnlockLevel(UnlockTypes.UtilSlot) >= 0 && equipmentOptions.generateUtil1Item)
            {
                // Reached only when the UtilSlot unlock is at level 0 or more. The second utility
                // slot needs level 1.
                FighterData fighterDataForLambda = _fighterData;
                Predicate<GenericLootInfo> util1Filter = delegate (GenericLootInfo x)
                {
                    EquipableItemPrefab prefab = x.GetComponent<EquipableItemPrefab>();
                    // Loot entries without an EquipableItemPrefab component are rejected instead
                    // of being dereferenced.
                    if (prefab)
                    {
                        bool isUtil = prefab.equipmentInfo.type == EquipableType.UTIL1;
                        bool canBeUserBy = prefab.equipmentInfo.canBeUsedBy == fighterDataForLambda.type;
                        return isUtil && canBeUserBy;
                    }
                    return false;
                };
                EquipableItemPrefab utility1Prefab = GetGuaranteeItem(utils1LootTable, util1Filter, lootMetalevel, randomUtils1TableOptions);
                if (utility1Prefab != null)
                {
                    _fighterData.AddItem(new EquipableItemData(utility1Prefab.infoPrefabPath), SlotType.Utility1, false);
                }
            }

            // Util slot 2 gladiator items
            if (_fighterData.GetItem(SlotType.Utility2) == null && _fighterData.GetUnlockLevel(UnlockTypes.UtilSlot) >= 1 && equipmentOptions.generateUtil2Item)
            {
                // The same copy of the ref parameter, needed for the second utility filter.
                FighterData fighterDataForLambda = _fighterData;
                Predicate<GenericLootInfo> util2Filter = delegate (GenericLootInfo x)
                {
                    EquipableItemPrefab prefab = x.GetComponent<EquipableItemPrefab>();
                    if (prefab)
                    {
                        bool isUtil = prefab.equipmentInfo.type == EquipableType.UTIL2;
                        bool canBeUserBy = prefab.equipmentInfo.canBeUsedBy == fighterDataForLambda.type;
                        return isUtil && canBeUserBy;
                    }
                    return false;
                };
                EquipableItemPrefab utility2Prefab = GetGuaranteeItem(utils2LootTable, util2Filter, lootMetalevel, randomUtil2TableOptions);
                if (utility2Prefab != null)
                {
                    _fighterData.AddItem(new EquipableItemData(utility2Prefab.infoPrefabPath), SlotType.Utility2, false);
                }
            }
        }
    }

    /// <summary>
    /// Retries the roll up to 10 times, raising the loot metalevel by one each time, so a start at
    /// 12 tries 12 through 21. Returns the item's prefab component, or null if every try fails.
    /// </summary>
    private EquipableItemPrefab GetGuaranteeItem(AutoEquipableLootTable _itemsTable, Predicate<GenericLootInfo> _itemFilter, Int32 _lootMetaLevel, RandomItemOptions _options)
    {
        AutoDynamicLootItem item = null;
        int retries;
        for (retries = 0; item == null && retries < 10; retries++)
        {
            item = _itemsTable.RandomItem(_options, _lootMetaLevel, _itemFilter, false);
            _lootMetaLevel++;
        }
        EquipableItemPrefab prefab = null;
        if (item != null)
        {
            prefab = item.GetComponent<EquipableItemPrefab>();
        }
        return prefab;
    }

    /// <summary>
    /// The same retry scheme as GetGuaranteeItem, for the helmet table type.
    /// </summary>
    private EquipableItemPrefab GetGuaranteeHelmet(AutoHelmetLootTable _helmetTable, Predicate<GenericLootInfo> _itemFilter, Int32 _lootMetaLevel, RandomItemOptions _options)
    {
        AutoDynamicLootItem item = null;
        int retries;
        for (retries = 0; item == null && retries < 10; retries++)
        {
            item = _helmetTable.RandomItem(_options, _lootMetaLevel, _itemFilter, false);
            _lootMetaLevel++;
        }
        EquipableItemPrefab prefab = null;
        if (item != null)
        {
            prefab = item.GetComponent<EquipableItemPrefab>();
        }
        return prefab;
    }
    /// <summary>
    /// Does nothing unless the fighter has the slot's unlock. An existing skill at the slot index
    /// is kept. An empty slot takes _skill, or a random skill when allowed, added at level 0. The
    /// slot's skill is then levelled by the unlock level when requested.
    /// </summary>
    private void FillSkillUsingUnlocksHelper(SkillScriptableObject _skill, Boolean _setSkilLevelBasedOnUnlockLevel, UnlockTypes _unlock, Int32 _skillIndex, Boolean _passive, Boolean _assignRandomSkillIfEmpty, FighterData _fighter)
    {
        if (_fighter.HasUnlock(_unlock))
        {
            String skillUnlockedIndex = _fighter.GetSkillAtIndex(_skillIndex, _passive);
            SkillScriptableObject skillLoaded = null;
            if (String.IsNullOrEmpty(skillUnlockedIndex))
            {
                if (_skill != null)
                {
                    skillLoaded = _skill;
                }
                else if (_assignRandomSkillIfEmpty)
                {
                    // Rolls one skill without reducing its chance.
                    skillLoaded = GetRandomSkills(_passive, _fighter, 1, false)[0];
                }
                if (skillLoaded != null)
                {
                    _fighter.AddNewSkill(skillLoaded.ID(), _passive, 0);
                }
            }
            else
            {
                skillLoaded = LoadSkill(skillUnlockedIndex, _passive);
            }
            if (skillLoaded != null)
            {
                if (_setSkilLevelBasedOnUnlockLevel)
                {
                    Int32 unlockLevel = _fighter.GetUnlockLevel(_unlock);
                    _fighter.LevelUpSkill(skillLoaded.ID(), _passive, unlockLevel);
                }
            }
        }
    }

    /// <summary>
    /// Computed lazily and cached. Call UpdatePlayerItemsRaritiesForBotsGeneration to refresh it.
    /// </summary>
    public Rarity[] GetPlayerItemRarities()
    {
        if (playerAverageRarities == null)
        {
            UpdatePlayerItemsRaritiesForBotsGeneration();
        }
        return playerAverageRarities;
    }

    /// <summary>
    /// Recomputes from the player's best fighters. The array is read by index for five slots.
    /// </summary>
    public void UpdatePlayerItemsRaritiesForBotsGeneration()
    {
        playerAverageRarities = GFFEquipableItemManager.Instance.GetAverageItemRarityOfBestPlayerFighters();
    }

    /// <summary>
    /// Ignores fighters at the last level and negative amounts. With clampExp on, non-consumable
    /// experience is capped at the total needed for the next level. Handlers receive the requested
    /// amount, not the clamped one.
    /// </summary>
    public void AddExp(FighterData _data, Int32 _exp, bool consumable = false)
    {
        if (IsLastLevel(_data)) return;
        Int32 totalExpToNextLevel = _data.GetTotalExpToNextLevel();
        Int32 expToAdd = Mathf.Max(0, _exp);
        Int32 finalExp = _data.totalExperience + expToAdd;

        if (clampExp && !consumable) finalExp = Mathf.Clamp(finalExp, 0, totalExpToNextLevel);

        SetTotalExp(_data, finalExp);
        if (OnAddExpHandler != null) OnAddExpHandler(_data, _exp);
    }

    /// <summary>
    /// Stores the total. With autoLevelUp on, it then keeps calling ForceLevelUp while the data
    /// reports it can level, so a large total can raise several levels in one call.
    /// </summary>
    public void SetTotalExp(FighterData _data, Int32 _totalExp)
    {
        if (IsLastLevel(_data)) return;
        _data.ModifyXp(_totalExp);

        if (autoLevelUp)
        {
            while (_data.CanLevelUp())
            {
                ForceLevelUp(_data);
            }
        }
    }

    /// <summary>
    /// Raises the level within the current rank, clamped at the rank's last level, so rank changes
    /// come from ForcePromoteFighter. Each call heals fully, resets the packages paid, restarts
    /// training loss and applies the new metalevel's unlocks. Experience is then adjusted before
    /// listeners and achievements are notified.
    /// </summary>
    public void ForceLevelUp(FighterData _data)
    {
        _data.lvlData = GetLevelData(_data.lvlData.rank, _data.lvlData.lvl + 1);
        ModifyHealth(_data, 1f);
        _data.heroNumberOfPackagesPayed = 0;
        instance.ResetTrainingLost(_data);

        AddUnocksAndUpgradeSkills(_data);

        // At the last level, experience is set to the total needed for the next level. Otherwise
        // it is raised to at least the new level's minimum, using the hero curve for heroes.
        if (IsLastLevel(_data))
        {
            _data.totalExperience = _data.GetTotalExpToNextLevel();
        }
        else
        {
            float levelMinExp = 0f;
            if (_data.type != FighterTypes.HERO)
            {
                levelMinExp = ExpModule.GetLevelTotalExp(_data.lvlData.metaLvl);
            }
            else
            {
                levelMinExp = ExpModuleHero.GetLevelTotalExp(_data.lvlData.metaLvl);
            }

            // if the minimun exp for this level is greater we use it
            _data.totalExperience = (Int32)Mathf.Max(_data.totalExperience, levelMinExp);
        }

        if (onLevelUp != null)
            onLevelUp(_data.lvlData, _data.totalExperience, false);

        AchievementGladiatorsLevel.OnGladiatorLevelUp(_data);
    }

    /// <summary>
    /// Moves to the next metalevel, which at a rank's last level crosses into the next rank:
    /// metalevel 29 becomes rank 3, level 0. Experience is left unchanged, and listeners get
    /// _rankUp true.
    /// </summary>
    public void ForcePromoteFighter(FighterData _data)
    {
        _data.lvlData = GetPromotedLevel(_data.lvlData);
        ModifyHealth(_data, 1f);
        _data.heroNumberOfPackagesPayed = 0;
        AddUnocksAndUpgradeSkills(_data);

        if (onLevelUp != null)
            onLevelUp(_data.lvlData, _data.totalExperience, true);
    }

    /// <summary>
    /// Applies every unlock listed for the current metalevel in the shared and initial-rank tables.
    /// The new-unlock list is cleared first, so it reflects only this level. An entry for a slot
    /// the fighter already had levels up that slot's skill instead.
    /// </summary>
    public void AddUnocksAndUpgradeSkills(FighterData _data)
    {
        UnlockInfo.UnlockEntry[] unlocks = GetUnlocks(_data.initialRank, _data.lvlData.metaLvl, (_data.type == FighterTypes.HERO));
        _data.ClearNewUnlocksList();
        for (var i = 0; i < unlocks.Length; ++i)
        {
            UnlockInfo.UnlockEntry unlock = unlocks[i];
            _data.AddOrUpgradeUnlock(unlock.unlockType, unlock.value);
            // Every applied entry is reported to the event tracker, including those that only
            // upgrade an existing unlock.
            EventTracker.Instance.FeatureUnlocked(unlock.unlockType.ToString(), "Gladiator Unlock");
            Boolean newUnlock = _data.IsNewUnlock(unlock.unlockType);
            // If it's an already unlocked skill
            if (newUnlock == false)
            {
                switch (unlock.unlockType)
                {
                    case UnlockTypes.ActiveSkill1:
                        _data.LevelUpSkillByIndex(0, false);
                        break;
                    case UnlockTypes.ActiveSkill2:
                        _data.LevelUpSkillByIndex(1, false);
                        break;
                    case UnlockTypes.PassiveSkill1:
                        _data.LevelUpSkillByIndex(0, true);
                        break;
                    case UnlockTypes.PassiveSkill2:
                        _data.LevelUpSkillByIndex(1, true);
                        break;
                    case UnlockTypes.PassiveSkill3:
                        _data.LevelUpSkillByIndex(2, true);
                        break;
                    default: break;
                }
            }
        }
    }

    /// <summary>
    /// True only at rank 4, level 9 with the defaults, which is metalevel 49, the top of the player
    /// range.
    /// </summary>
    public bool IsLastLevel(FighterData _data)
    {
            // we have to put -1 at the end because cause if youre just one level below the last(max) youre still aumulating exp
        return _data.lvlData.rank == (MAX_RANKS_PLAYER - 1) && _data.lvlData.lvl == (LEVELS_PER_RANK - 1);
    }

    /// <summary>
    /// ALL maps to the shared all-fighters sprite. An unknown class gives null.
    /// </summary>
    public Sprite GetClassSprite(FighterTypes _fighterType)
    {
        Sprite sprite = null;
        if (_fighterType != FighterTypes.ALL)
        {
            GladiatorClass gladClass = GetFighterClass(_fighterType);
            if (gladClass != null)
            {
                sprite = gladClass.classSp;
            }
        }
        else
        {
            sprite = allFightersSprite;
        }
        return sprite;
    }

    /// <summary>
    /// Stores health as a fraction from 0 to 1 and notifies listeners with the stored value.
    /// </summary>
    public void ModifyHealth(FighterData _data, float _normalizedHealth)
    {
        _data.normalizedHealth = Mathf.Clamp01(_normalizedHealth);
        // Clamp01 passes NaN through unchanged, hence the explicit reset to 0 after clamping.
        if (float.IsNaN(_data.normalizedHealth)) _data.normalizedHealth = 0f;
        if (OnHealthModified != null) OnHealthModified(_data, _data.normalizedHealth);
    }


    /// <summary>
    /// Requires the relative experience not to exceed the amount needed for the next level, and the
    /// fighter to be on the last level of a rank below the top rank.
    /// </summary>
    public Boolean CanPromote(FighterData _data)
    {
        var neededExp = _data.GetNeededExpToNextLevel();
        var relativeExp = _data.GetRelativeExpToNextLevel();
        var canLevel = relativeExp - neededExp <= 0;

        return canLevel && CanPromote(_data.GetCurrentRank(), _data.GetMetaLevel());
    }

    /// <summary>
    /// Promotion is possible on the last level of any rank except the top one. Rank 2 with
    /// metalevel 29 gives relative level 9, and 9 + 1 == 10. At rank 4 the result is false.
    /// </summary>
    public Boolean CanPromote(Int32 _rank, Int32 _metaLvl)
    {
        if (_rank == MAX_RANKS_PLAYER - 1) return false;
        Int32 rankOffset = LEVELS_PER_RANK * _rank;
        Int32 relativeLevel = _metaLvl - rankOffset;
        return relativeLevel + 1 == LEVELS_PER_RANK;
    }

    /// <summary>
    /// Costs for each rarity, indexed by the rarity's integer value.
    /// </summary>
    [SerializeField] private FighterCostRarity[] fighterCostsByRarity;
    /// <summary>
    /// Returns a single hard-coin cost: the first costPerMetalevel entry for the fighter's rarity.
    /// </summary>
    public GFFResourcesCollection[] GetFighterPrice(FighterData _data, bool _selling = false)
    {
        List<GFFResourcesCollection> collections = new List<GFFResourcesCollection>();

        Int32 hardCurrencyCost = fighterCostsByRarity[(int)_data.rarity].costPerMetalevel[0];

        GFFResourcesCollection hardCoins = new GFFResourcesCollection(ResourceTypes.HARD_COIN, hardCurrencyCost);
        collections.Add(hardCoins);
        return collections.ToArray();
    }
    /// <summary>
    /// Splits a metalevel into rank and level: 23 gives rank 2, level 3. Unlike GetLevelData it
    /// does not clamp, so metalevels above the player cap give ranks above it.
    /// </summary>
    public FighterData.LevelData GetLevelDataFromMetaLevel(Int32 _metaLevel)
    {
        FighterData.LevelData retData = new FighterData.LevelData();
        retData.metaLvl = _metaLevel;
        retData.rank = Mathf.FloorToInt(_metaLevel/LEVELS_PER_RANK);
        retData.lvl = _metaLevel % LEVELS_PER_RANK;
        return retData;
    }

    /// <summary>
    /// Display text with numbering from one: metalevel 23 becomes "Rk.3 Lv.4".
    /// </summary>
    public String GetReadableRankAndMetaLevel(Int32 _metaLvl)
    {
        String rank = GetReadableRank(_metaLvl);
        String level = GetReadableMetaLevel(_metaLvl);
        return String.Format("{0} {1}", rank, level);
    }

    public String GetReadableRank(Int32 _metaLvl)
    {
        Int32 rank = Mathf.FloorToInt(_metaLvl / LEVELS_PER_RANK);
        return "Rk." + (rank + 1);
    }

    public String GetReadableMetaLevel(Int32 _metaLvl)
    {
        Int32 rank = Mathf.FloorToInt(_metaLvl / LEVELS_PER_RANK);
        Int32 relativeLevel = _metaLvl - (rank * LEVELS_PER_RANK);
        return "Lv." + (relativeLevel + 1);
    }

    /// <summary>
    /// Clamps the rank to 0..4 and the level to 0..9 with the defaults before computing the
    /// metalevel. Rank 7, level 12 becomes rank 4, level 9, metalevel 49.
    /// </summary>
    public FighterData.LevelData GetLevelData(Int32 _rank, Int32 _lvl)
    {
        FighterData.LevelData data = new FighterData.LevelData();
        data.rank = Mathf.Clamp(_rank, 0, MAX_RANKS_PLAYER - 1);
        data.lvl = Mathf.Clamp(_lvl, 0, LEVELS_PER_RANK - 1);
        data.metaLvl = (data.rank * LEVELS_PER_RANK) + (data.lvl);
        return data;
    }

    public TaskTypes GetFighterCurrentTask(FighterData _fighter)
    {
        return GameFSM.gameData.GetFighterCurrentTask(_fighter);
    }

    /// <summary>
    /// Skips heroes. The loss delay comes from trainingLossTimes for the current metalevel and
    /// training value.
    /// </summary>
    public void ResetTrainingLost(FighterData _fighter)
    {
        if (_fighter.type != FighterTypes.HERO)
        {
            Single loseTime = trainingLossTimes.GetLossTime(_fighter.GetMetaLevel(), _fighter.training);
            SetTrainingLost(_fighter, loseTime);
        }
    }
    public void SetTrainingLost(FighterData _fighter, float _seconds)
    {
        // Turns a delay into a date counted from server time.
        DateTime time = TimeManager.Instance.GetServerTime();
        time = time.AddSeconds(_seconds);
        SetTrainingLost(_fighter, time);
    }

    /// <summary>
    /// Sets the loss date only when the booster manager exists, no training booster is active and
    /// the fighter has some training. Any training booster on the fighter is disabled first.
    /// </summary>
    public void SetTrainingLost(FighterData _fighter, DateTime _dateTime)
    {
        Boolean healBoostwed = false;
        if (BoosterManager.Instance != null && BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.TRAINING))
        {
            healBoostwed = true;
        }
        if (BoosterManager.Instance != null && !healBoostwed && _fighter.training > 0)
        {
            _fighter.DisableTrainingBoosterIfAny();
            _fighter.SetTrainingLostDate(_dateTime);
        }
    }

    private FighterData.LevelData GetPromotedLevel(FighterData.LevelData _current)
    {
        return GetLevelDataFromMetaLevel(_current.metaLvl + 1);
    }

    /// <summary>
    /// Searches gladiatorTypesArray linearly. ALL and unknown classes give null.
    /// </summary>
    public GladiatorClass GetFighterClass(FighterTypes _type)
    {
        if (_type == FighterTypes.ALL) return null;
        foreach (GladiatorClass classArray in gladiatorTypesArray)
        {
            if (classArray.gladiatorType == _type)
            {
                return classArray;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches all three prefab names, or only the city and combat names with _ignoreVisualPrefab.
    /// The loop has no break, so with several matches the last one is returned. Returns null when
    /// none match.
    /// </summary>
    public CharacterInfo GetFighterInfo(FighterTypes _type, String _visualPrefab, String _cityPrefab, String _combatPrefab, Boolean _ignoreVisualPrefab = false)
    {
        CharacterInfo retInfo = null;
        CharacterInfo[] allInfo = GetFighterClass(_type).prefabsCollection;
        foreach (CharacterInfo info in allInfo)
        {
            Boolean visualPrefabOk = info.visualPrefab == _visualPrefab || _ignoreVisualPrefab;
            Boolean cityPrefabOk = info.cityPrefab == _cityPrefab;
            Boolean combatPrefabOk = info.combatPrefab == _combatPrefab;
            if (visualPrefabOk && cityPrefabOk && combatPrefabOk)
            {
                retInfo = info;
            }
        }
        return retInfo;
    }

    /// <summary>
    /// The defaults give 50 for player-achievable metalevels and 60 otherwise.
    /// </summary>
    public static Int32 GetMaxMetalevel(Boolean _playerAchievable = false)
    {
        Int32 maxLevel = 0;
        if (_playerAchievable)
        {
            maxLevel = MAX_RANKS_PLAYER * LEVELS_PER_RANK;
        }
        else
        {
            maxLevel = MAX_RANKS_WITH_OFFSET * LEVELS_PER_RANK;
        }
        return maxLevel;
    }

    public Int32 GetFighterHqUnlockLevel(FighterTypes _fighterType)
    {
        return fighterTypeUnlockTable.GetFirstHqLevelForFighterType(_fighterType);
    }

    /// <summary>
    /// Starts from the rank of the roster's average metalevel and may add one based on the fraction
    /// within that rank. Special statues add one at 4 or more. Others add one at 7 or more, never
    /// at 3 or less, and in between with a linearly rising chance: an average of 24.5 gives rank 2,
    /// fraction 4.5 and a 37.5% chance of rank 3. An empty roster, or no CityManager, gives rank 0.
    /// The result is clamped to the player ranks.
    /// </summary>
    public Int32 GetFighterRankForNewFighters(Boolean _isSpecialStatue = false)
    {
        Int32 rankVariation = 0;

        Int32 totalRank = 0;
        if (CityManager.Instance != null)
        {
            List<CityFighter> allFighters = CityManager.Instance.GetAllFighters();
            foreach (CityFighter fighter in allFighters)
            {
                totalRank += fighter.Data.GetMetaLevel();
            }
            if (allFighters.Count > 0)
            {
                Single averageUnitRank = (Single)totalRank/allFighters.Count;
                Int32 averageRank = Mathf.FloorToInt(averageUnitRank / LEVELS_PER_RANK);
                Single averageUnit = averageUnitRank - (LEVELS_PER_RANK * averageRank);
                rankVariation = averageRank;
                if (_isSpecialStatue)
                {
                    if (averageUnit >= MIN_UNIT_FOR_INCREASE_RANK_SPECIAL)
                    {
                        rankVariation++;
                    }
                }
                else
                {
                    if (averageUnit >= MIN_UNIT_FOR_INCREASE_RANK)
                    {
                        rankVariation++;
                    }
                    else if (averageUnit > MAX_UNIT_FOR_NOT_INCREASE_RANK && averageUnit < MIN_UNIT_FOR_INCREASE_RANK)
                    {
                        Single lerpValue = Mathf.InverseLerp(MAX_UNIT_FOR_NOT_INCREASE_RANK, MIN_UNIT_FOR_INCREASE_RANK, averageUnit);
                        Single rand = UnityEngine.Random.Range(0f, 1f);
                        if (rand < lerpValue)
                        {
                            rankVariation++;
                        }
                    }
                }
            }
            return Mathf.Clamp(rankVariation, 0, MAX_RANKS_PLAYER - 1);
        }
        return 0;
    }

    /// <summary>
    /// Counts fighters that have no current task and health above zero.
    /// </summary>
    public int GetNumberOfAvailableFighters()
    {
        int total = 0;
        foreach (FighterData data in GameFSM.gameData.fighters)
        {
            TaskTypes task = GetFighterCurrentTask(data);
            if (task == TaskTypes.NONE && data.normalizedHealth > 0f)
            {
                ++total;
            }
        }
        return total;
    }

    /// <summary>
    /// Counts idle fighters whose health is below _healthUmbral.
    /// </summary>
    public int GetNumberOfHurtGladiators(Single _healthUmbral)
    {
        int total = 0;
        foreach (FighterData data in GameFSM.gameData.fighters)
        {
            TaskTypes task = GetFighterCurrentTask(data);
            if(task == TaskTypes.NONE && data.normalizedHealth < _healthUmbral)
            {
                ++total;
            }
        }
        return total;
    }

    /// <summary>
    /// _callback will be called when all the requirements are met
    /// </summary>
    public SmartCoroutine InstantiateAsyncFighterItem(String _defaultItem, Action<EquipableItem> _callback, EquipableItemData _data = null, String _fighterVisual = "")
    {
        // Without item data the default path is used. With neither, an empty default coroutine is
        // returned.
        if (_data == null)
        {
            if (String.IsNullOrEmpty(_defaultItem))
            {
                return new SmartCoroutine(SmartCoroutine.GetDefaultCoroutine());
            }
            else
            {
                _data = new EquipableItemData(_defaultItem);
            }
        }

        EquipableItemPrefab itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_data.objPath);

        String model = String.Empty;
        // Helmets carry model variants for each fighter, so the variant for the fighter's visual
        // prefab is chosen. Other items use the default model.
        if (itemPrefab.equipmentInfo.type == EquipableType.HELMET)
        {
            if (!String.IsNullOrEmpty(_fighterVisual))
            {
                model = itemPrefab.GetComponent<VisualModelsExtension>().GetModel(_fighterVisual);
            }
        }
        return GFFEquipableItemManager.Instance.CreateItemAsync(_data, _callback, false, model);
    }

    /// <summary>
    /// Synchronous counterpart of InstantiateAsyncFighterItem. Returns null when there is no item
    /// data and no default path.
    /// </summary>
    private EquipableItem InstantiateFighterItem(String _defaultItem, EquipableItemData _data, String _fighterVisual = "")
    {
        if (_data == null)
        {
            if (String.IsNullOrEmpty(_defaultItem))
            {
                return null;
            }
            else
            {
                _data = new EquipableItemData(_defaultItem);
            }
        }

        EquipableItemPrefab itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_data.objPath);

        String model = String.Empty;
        if (itemPrefab.equipmentInfo.type == EquipableType.HELMET)
        {
            if (!String.IsNullOrEmpty(_fighterVisual))
            {
                model = itemPrefab.GetComponent<VisualModelsExtension>().GetModel(_fighterVisual);
            }
        }
        return GFFEquipableItemManager.Instance.CreateItem(_data, model);
    }

    /// <summary>
    /// Merges all prefab into one, adding components functionality to the fighter in the form of supscripting or wrapping
    /// method
    /// </summary>
    public GameObject InstantiateFighter(FighterData _fighterData, Boolean _showDefaultItems, Dictionary<StatType, Single> _statBonus, params FIGHTER_PREFABS[] _prefabTypes)
    {
        GameObject fighter = null;
        // When requested, the visual prefab becomes the base object, with meshes combined if
        // combat is also requested. Otherwise merging starts from an empty object.
        if (IsPrefabRequested(FIGHTER_PREFABS.VISUAL, _prefabTypes))
        {
            fighter = InstantiateVisualFighter(_fighterData, _showDefaultItems, IsPrefabRequested(FIGHTER_PREFABS.COMBAT, _prefabTypes));
        }
        else
        {
            fighter = new GameObject();
        }
        fighter.name = _fighterData.visualPrefab + " " + _fighterData.name;

        // The other prefabs are merged onto the base in the order given. VISUAL is skipped here
        // because it is already the base. Heroes take their stats from their hero definition
        // instead of from the class.
        foreach (FIGHTER_PREFABS prefabType in _prefabTypes)
        {
            GameObject prefab = null;
            switch (prefabType)
            {
                case FIGHTER_PREFABS.STATS:
                    if (_fighterData.type != FighterTypes.HERO)
                    {
                        prefab = GetFighterStats(_fighterData.type);
                    }
                    else
                    {
                        prefab = GetHeroStats(_fighterData.name);
                    }
                    break;
                case FIGHTER_PREFABS.CITY:
                    prefab = Resources.Load(GetCityPrefabPath(_fighterData.cityPrefab)) as GameObject;
                    break;
                case FIGHTER_PREFABS.COMBAT:
                    prefab = Resources.Load(GetCombatPrefabPath(_fighterData.combatPrefab)) as GameObject;
                    break;
                case FIGHTER_PREFABS.VISUAL:
                    continue;
                default:
                    continue;
            }
            MergePrefabs(fighter, prefab, false);
        }
        InitializeMergedFighter(fighter, _fighterData, _statBonus, _prefabTypes);
        return fighter;
    }

    /// <summary>
    /// Loads and instantiates the visual prefab. For non-heroes it then equips the helmet and
    /// weapons, using class defaults for empty slots when _showDefaultItems is set. Dual-weapon
    /// fighters get no left item; their right weapon is cloned into the left slot.
    /// </summary>
    private GameObject InstantiateVisualFighter(FighterData _data, Boolean _showDefaultItems, Boolean _combineMesh)
    {
        GameObject fighter = Instantiate(Resources.Load(GetVisualPrefabPath(_data.visualPrefab))) as GameObject;

        if (_data.type != FighterTypes.HERO)
        {
            String defaultItem = _showDefaultItems ? GetDefaultItem(_data.type, SlotType.Head) : string.Empty;
            EquipableItem helmet = InstantiateFighterItem(defaultItem, _data.GetItem(SlotType.Head), _data.visualPrefab);

            EquipableItem leftWeapon = null;
            if (_data.type != FighterTypes.DUAL_WEAPON)
            {
                defaultItem = _showDefaultItems ? GetDefaultItem(_data.type, SlotType.LeftWeapon) : string.Empty;
                leftWeapon = InstantiateFighterItem(defaultItem, _data.GetItem(SlotType.LeftWeapon));
            }

            defaultItem = _showDefaultItems ? GetDefaultItem(_data.type, SlotType.RightWeapon) : string.Empty;
            EquipableItem rightWeapon = InstantiateFighterItem(defaultItem, _data.GetItem(SlotType.RightWeapon));

            FighterEquipment fighterEquipment = fighter.GetComponent<FighterEquipment>();
            if (_data.type == FighterTypes.DUAL_WEAPON)
            {
                fighterEquipment.EquipItems(_data.ArmorLevel, _combineMesh, false, helmet, rightWeapon);

                if (rightWeapon != null)
                {
                    EquipableItem rightWeaponDupli = Instantiate(rightWeapon);
                    fighterEquipment.EquipItem(rightWeaponDupli, SlotType.LeftWeapon, false);
                }
            }
            else
            {
                fighterEquipment.EquipItems(_data.ArmorLevel, _combineMesh, false, helmet, rightWeapon, leftWeapon);
            }
        }
        return fighter;
    }

    /// <summary>
    /// Returns the class's stats wrapper object as a prefab to merge, or null for an unknown class.
    /// </summary>
    public GameObject GetFighterStats(FighterTypes _type)
    {
        GladiatorClass fighterClass = GetFighterClass(_type);
        if (fighterClass != null)
        {
            return fighterClass.statsWrapper.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Heroes are looked up by their fighter name.
    /// </summary>
    public GameObject GetHeroStats(String _heroName)
    {
        HeroFigtherSO script = heroesUnlocks.GetHeroByName(_heroName);

        if (script != null)
        {
            return script.stats;
        }
        return null;
    }

    /// <summary>
    /// This method couple and initialize a fighter
    /// </summary>
    /// <param name="_fighter">The fighter instance</param>
    /// <param name="_data">Data model about the fighter</param>
    /// <param name="_statBonus">Global stats bonus. Param stats will be set in this base</param>
    /// <param name="_prefabTypes">The typs of prefabs which were merged into a new fighter</param>
    private void InitializeMergedFighter(GameObject _fighter, FighterData _data, Dictionary<StatType, Single> _statBonus, params FIGHTER_PREFABS[] _prefabTypes)
    {
        // This bool is true when we merge visual prefab
        Boolean skinHSLHasBeenApplied = false;
        // This bool is true when we merge combat prefab, otherwise city 
        Boolean isCombatReal = false;
        foreach (FIGHTER_PREFABS prefabType in _prefabTypes)
        {
            if (prefabType == FIGHTER_PREFABS.VISUAL)
            {
                skinHSLHasBeenApplied = true;
                FighterVisualAspectConfigurator visualAspect = _fighter.GetComponent<FighterVisualAspectConfigurator>();

                // Skin generation runs when no skin is stored or a partial config is waiting to be
                // completed, and never for heroes. The style follows the skin's config for the
                // fighter's rarity, falling back to the nearest lower configured rarity. Without a
                // config or a CharacterInfo, a random skin is generated.
                if (_data.savableSkinConfig == null || _data.savableSkinConfig.endConfigurationNeeded)
                {
                    if (_data.type != FighterTypes.HERO)
                    {
                        CharacterInfo info = GetFighterInfo(_data.type, _data.visualPrefab, _data.cityPrefab, _data.combatPrefab);
                        SkinManager.SkinConfig skinConfig = null;
                        if (info != null)
                        {
                            CharacterInfo.RarityVisualConfigs visualConfig = info.GetConfigForRarity(_data.rarity, true);
                            if (visualConfig != null)
                            {
                                if (visualConfig.raritySkinConfig == RaritySkinConfigs.RANDOM)
                                {
                                    skinConfig = visualAspect.GenerateRandomSkinConfig();
                                }
                                else if (visualConfig.raritySkinConfig == RaritySkinConfigs.FIXED)
                                {
                                    skinConfig = visualAspect.RandomFixedSkinConfig();
                                }
                                else if (visualConfig.raritySkinConfig == RaritySkinConfigs.PREMIUM)
                                {
                                    skinConfig = visualAspect.RandomPremiumSkinConfig();
                                }
                            }
                            else
                            {
                                skinConfig = visualAspect.GenerateRandomSkinConfig();
                            }
                        }
                        else
                        {
                            skinConfig = visualAspect.GenerateRandomSkinConfig();
                        }
                        // The new config is stored on the fighter data, so later builds reuse it
                        // instead of rolling again.
                        if (_data.savableSkinConfig == null)
                        {
                            _data.savableSkinConfig = new SkinManager.SavableSkinConfig().GetSavableSkinConfig(skinConfig);
                        }
                        // In the end configuration process we update the skinconfig with the final base color
                        else if (_data.savableSkinConfig != null && _data.savableSkinConfig.endConfigurationNeeded)
                        {
                            _data.savableSkinConfig.EndConfiguration(skinConfig);
                        }
                    }
                }

                // With this if we avoid the reconfiguration of the heroes
                if (_data.savableSkinConfig != null && _data.type != FighterTypes.HERO)
                {
                    // deactivate items temporaly during the skin configuration
                    FighterEquipment fighterEquipment = _fighter.GetComponent<FighterEquipment>();
                    EquipableItem helmet = fighterEquipment.GetItem(SlotType.Head);
                    // Items are hidden while the skin is applied and shown again afterwards. The
                    // helmet is passed separately to the configurator.
                    fighterEquipment.ToggleEquipableItems(false);
                    visualAspect.ApplySkinConfig(_data.savableSkinConfig.GetSkinConfig(), helmet);
                    fighterEquipment.ToggleEquipableItems(true);
                }
                BlinkController blink = _fighter.GetComponent<BlinkController>();
                if (blink != null)
                {
                    blink.Initialize();
                }

                SkinnedMeshRenderer[] skinnedMeshRenderers = _fighter.GetComponentsInChildren<SkinnedMeshRenderer>(false);
                for (Int32 i = 0; i < skinnedMeshRenderers.Length; ++i)
                {
                    // Only renderers whose name contains "Skin" get the damage parameter. Health
                    // is clamped to 0.1..1, so even a fighter at zero health passes 0.1.
                    if (skinnedMeshRenderers[i].name.Contains("Skin"))
                    {
                        skinnedMeshRenderers[i].materials[0].SetFloat("_DamageRange", Mathf.Clamp(_data.normalizedHealth, .1f, 1f));
                    }
                }
                // Aura particles are started only for fighters with the Aura unlock.
                if (_data.HasUnlock(UnlockTypes.Aura))
                {
                    _fighter.GetComponent<FighterEquipment>().InitParticles();
                }
            }
            if (prefabType == FIGHTER_PREFABS.STATS)
            {
                // Stats are initialised at the fighter's current metalevel with the supplied
                // global bonus.
                InitializeFighterStats(_fighter.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats, _data, _data.GetMetaLevel(), _statBonus);
            }
            if (prefabType == FIGHTER_PREFABS.CITY)
            {
                _fighter.GetComponent<CityFighter>().Initialize(_data);
                _fighter.GetComponent<FighterCityController>().Initialize();
                // isCombatReal reflects the last CITY or COMBAT entry in the list. When the visual
                // prefab was merged, it decides which sound set is loaded below.
                isCombatReal = false;
            }
            if (prefabType == FIGHTER_PREFABS.COMBAT)
            {
                _fighter.GetComponent<AbstractFighter>().Data = _data;
                isCombatReal = true;
            }
        }
        if (skinHSLHasBeenApplied)
        {
            if (isCombatReal)
            {
                _fighter.GetComponent<FighterSoundsConfigurator>().LoadCombatSounds(_fighter.GetComponent<AbstractFighterFXAndSound>());
            }
            else
            {
                _fighter.GetComponent<FighterSoundsConfigurator>().LoadCitySounds(_fighter.GetComponent<FighterCityController>());
            }
        }

        Animator animator = _fighter.GetComponent<Animator>();
        FighterVisualAspectConfigurator visualConfigAspect = _fighter.GetComponent<FighterVisualAspectConfigurator>();
        // When both components exist, the animator gets the configurator's avatar and is enabled
        // at the end of initialisation.
        if (animator != null && visualConfigAspect != null)
        {
            animator.avatar = _fighter.GetComponent<FighterVisualAspectConfigurator>().avatar;
            animator.enabled = true;
        }
    }

    /// <summary>
    /// This method will instantiate an empty gameobject that will be merged with the requested prefabs. Once all the prefabs are merged,
    /// the _callback method will be called with the fighter merged successfully.
    /// </summary>
    public void InstantiateAsyncFighter(String _asyncId, FighterData _fighterData, Boolean _showDefaultItems, Boolean _mergeMeshes, Action<GameObject, FighterData> _callback, Dictionary<StatType, Single> _statBonus, params FIGHTER_PREFABS[] _prefabTypes)
    {
        FighterCoroutine coroutine = new FighterCoroutine(InstantiateFighterCoroutine(_asyncId, _fighterData, _showDefaultItems, _mergeMeshes, _prefabTypes));
        // The entry is stored before Start because the coroutine body looks itself up in
        // coroutineDict by _asyncId as soon as it runs.
        if (!coroutineDict.ContainsKey(_asyncId))
        {
            coroutineDict.Add(_asyncId, coroutine);
        }
        else
        {
            coroutineDict[_asyncId] = coroutine;
        }
        coroutine.Start();
        // On normal completion the object is activated, initialised, named and passed to the
        // callback, and the request is removed. A killed request neither calls back nor removes
        // itself here; RemoveAsyncRequest removes it.
        coroutine.onEnded += delegate (Boolean _isKilled)
        {
            if (!_isKilled)
            {
                if (coroutine != null && coroutine.fighter != null)
                {
                    coroutine.fighter.SetActive(true);
                    InitializeMergedFighter(coroutine.fighter, _fighterData, _statBonus, _prefabTypes);
                    coroutine.fighter.name = _fighterData.visualPrefab + " " + _fighterData.name;
                    _callback(coroutine.fighter, _fighterData);
                }
                coroutineDict.Remove(_asyncId);
            }
        };
    }

    /// <summary>
    /// Schedules the parts of the build as sub-coroutines of the stored request: the visual model
    /// and its items, or else an empty object, followed by one merge for each other prefab type.
    /// </summary>
    private IEnumerator InstantiateFighterCoroutine(String _asyncId, FighterData _fighterData, Boolean _showDefaultItems, Boolean _mergeMeshes, params FIGHTER_PREFABS[] _prefabTypes)
    {
        var fighterCoroutine = coroutineDict[_asyncId];
        Boolean visualRequested = false;
        if (IsPrefabRequested(FIGHTER_PREFABS.VISUAL, _prefabTypes))
        {
            InstantiateVisualFighterCoroutine(_fighterData, _showDefaultItems, _mergeMeshes, fighterCoroutine);
            visualRequested = true;
        }
        else
        {
            fighterCoroutine.fighter = new GameObject();
        }
        
        foreach (FIGHTER_PREFABS prefabType in _prefabTypes)
        {
            if (visualRequested && prefabType == FIGHTER_PREFABS.VISUAL) continue;

            fighterCoroutine.CreateAndAddSubCoroutine(InstantiateFighterPrefabCoroutine(fighterCoroutine, _fighterData, prefabType));
        }

        yield return null;
    }

    /// <summary>
    /// Queues the model load and the item loads for one request. Items are loaded hidden. When the
    /// right-weapon request ends, the items are shown and equipped on the fighter, and the fighter
    /// is hidden again until the outer request finishes.
    /// </summary>
    private void InstantiateVisualFighterCoroutine(FighterData _fighterData, Boolean _showDefaultItems, Boolean _mergeMeshes, FighterCoroutine _fighterCoroutine)
    {
        _fighterCoroutine.CreateAndAddSubCoroutine(InstantiateFighterModelCoroutine(_fighterData, _fighterCoroutine));

        String defaultHelmetPath = String.Empty;
        String defaultLeftWeaponPath = String.Empty;
        String defaultRightWeaponPath = String.Empty;
        if (_showDefaultItems)
        {
            defaultHelmetPath = GetDefaultItem(_fighterData.type, SlotType.Head);
            defaultLeftWeaponPath = GetDefaultItem(_fighterData.type, SlotType.LeftWeapon);
            defaultRightWeaponPath = GetDefaultItem(_fighterData.type, SlotType.RightWeapon);
        }
        if (_fighterData.type != FighterTypes.HERO)
        {
            // The helmet uses the model variant for the fighter's visual prefab.
            _fighterCoroutine.AddSubCoroutine(InstantiateAsyncFighterItem(defaultHelmetPath, x =>
            {
                _fighterCoroutine.helmet = x;
                if (x)
                {
                    _fighterCoroutine.helmet.gameObject.SetActive(false);
                }
            }, _fighterData.GetItem(SlotType.Head), _fighterData.visualPrefab));

            if (_fighterData.type != FighterTypes.DUAL_WEAPON)
            {
                _fighterCoroutine.AddSubCoroutine(InstantiateAsyncFighterItem(defaultLeftWeaponPath, x =>
                {
                    _fighterCoroutine.leftWeapon = x;
                    if (x)
                    {
                        _fighterCoroutine.leftWeapon.gameObject.SetActive(false);
                    }
                }, _fighterData.GetItem(SlotType.LeftWeapon)));
            }

            SmartCoroutine rightWeaponAsyncRequest = InstantiateAsyncFighterItem(defaultRightWeaponPath, x =>
                {
                    _fighterCoroutine.rightWeapon = x;
                    if (x)
                    {
                        _fighterCoroutine.rightWeapon.gameObject.SetActive(false);
                    }
                }, _fighterData.GetItem(SlotType.RightWeapon));
            _fighterCoroutine.AddSubCoroutine(rightWeaponAsyncRequest);

            // Equipping happens here, so a killed request, or a fighter that never loaded, skips
            // it.
            rightWeaponAsyncRequest.onEnded += delegate (Boolean killed) {

                if (killed || _fighterCoroutine.fighter == null)
                {
                    return;
                }

                if (_fighterCoroutine.helmet)
                {
                    _fighterCoroutine.helmet.gameObject.SetActive(true);
                }
                if (_fighterCoroutine.leftWeapon)
                {
                    _fighterCoroutine.leftWeapon.gameObject.SetActive(true);
                }
                if (_fighterCoroutine.rightWeapon)
                {
                    _fighterCoroutine.rightWeapon.gameObject.SetActive(true);
                }

                var fighter = _fighterCoroutine.fighter;
                fighter.SetActive(true);
                FighterEquipment fighterEquipment = fighter.GetComponent<FighterEquipment>();

                if (_fighterData.type == FighterTypes.DUAL_WEAPON)
                {
                    fighterEquipment.EquipItems(_fighterData.ArmorLevel, _mergeMeshes, false, _fighterCoroutine.helmet, _fighterCoroutine.rightWeapon);

                    // Dual-weapon fighters show the right weapon twice: a clone goes into the left
                    // slot.
                    EquipableItem rightWeaponDupli = Instantiate(_fighterCoroutine.rightWeapon);
                    fighterEquipment.EquipItem(rightWeaponDupli, SlotType.LeftWeapon, false);
                }
                else
                {
                    fighterEquipment.EquipItems(_fighterData.ArmorLevel, _mergeMeshes, false, _fighterCoroutine.helmet, _fighterCoroutine.rightWeapon, _fighterCoroutine.leftWeapon);
                }

                fighter.SetActive(false);
            };
        }
    }

    /// <summary>
    /// Loads the visual prefab asynchronously and keeps the instance inactive until the build
    /// completes.
    /// </summary>
    private IEnumerator InstantiateFighterModelCoroutine(FighterData _fighterData, FighterCoroutine _fighterCoroutine)
    {
        ResourceRequest request = Resources.LoadAsync(GetVisualPrefabPath(_fighterData.visualPrefab));
        yield return request;
        _fighterCoroutine.fighter = Instantiate(request.asset) as GameObject;
        _fighterCoroutine.fighter.SetActive(false);
    }

    /// <summary>
    /// Loads one non-visual prefab and merges it into the request's fighter. Stats prefabs are
    /// already in memory and need no load.
    /// </summary>
    private IEnumerator InstantiateFighterPrefabCoroutine(FighterCoroutine _fighterCoroutine, FighterData _fighterData, FIGHTER_PREFABS _prefabType)
    {
        GameObject prefab = null;
        switch (_prefabType)
        {
            case FIGHTER_PREFABS.STATS:
                if (_fighterData.type != FighterTypes.HERO)
                {
                    prefab = GetFighterStats(_fighterData.type);
                }
                else
                {
                    prefab = GetHeroStats(_fighterData.name);
                }
                break;
            case FIGHTER_PREFABS.CITY:
                ResourceRequest cityRequest = Resources.LoadAsync(GetCityPrefabPath(_fighterData.cityPrefab));
                yield return cityRequest;
                prefab = cityRequest.asset as GameObject;
                break;
            case FIGHTER_PREFABS.COMBAT:
                ResourceRequest combatRequest = Resources.LoadAsync(GetCombatPrefabPath(_fighterData.combatPrefab));
                yield return combatRequest;
                prefab = combatRequest.asset as GameObject;
                break;
            case FIGHTER_PREFABS.VISUAL:
                yield break;
            default:
                yield break;
        }

        MergePrefabs(_fighterCoroutine.fighter, prefab, false);
    }

    /// <summary>
    /// Sets up stats from level, rarity and training. For player fighters it then adds the
    /// modifiers of equipped items, the global percentage bonuses and any passive skills that apply
    /// in the city. AI fighters instead receive their custom enemy modifiers. A _training of -1
    /// means the fighter's own training divided by maxTraining is used: 5 of 10 gives 0.5.
    /// </summary>
    public void InitializeFighterStats(FighterStats _stats, FighterData _data, Int32 _metaLevel, Dictionary<StatType, Single> _bonus, Single _training = -1f)
    {
        // Set before the core initialisation, because ApplyEloModifer reads EloModifier from the
        // stats.
        _stats.EloModifier = _data.m_eloModifier;
        Single training = _training != -1f ? _training : (Single)_data.training / (Single)maxTraining;
        InitializeFighterStats(_stats, _metaLevel, _data.rarity, training, _data.isAI, _data.AImetalevelTweak, _data.type == FighterTypes.HERO);

        if (!_data.isAI)
        {
            if (_data.type != FighterTypes.HERO)
            {
                foreach (EquipableItemData curData in _data.GetAllItems())
                {
                    EquipableItemDefinition info = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(curData.objPath).equipmentInfo;
                    _stats.RegisterStatsModifiers(info.stats, curData.level);
                }
            }

            if (_bonus != null)
            {
                // Each bonus is a fraction applied as a multiplier: 0.15 gives x1.15 on that stat.
                // Zero or missing entries are skipped.
                foreach (FighterStatSO.SerializableFighterStat baseStat in _stats.baseStats)
                {
                    Single percentage = 0;
                    if (_bonus.ContainsKey(baseStat.stat.statType))
                    {
                        percentage = _bonus[baseStat.stat.statType];
                    }

                    if (percentage != 0)
                    {
                        FighterStats.StatEntry actualStat = _stats.GetStat(baseStat.stat.statType);
                        actualStat.AddMultiplicativeModifier((1 + percentage));
                    }
                }
            }

            // Only passives with the OnCity apply event, whose action allows this fighter,
            // contribute their modifiers at the skill's level.
            foreach (KeyValuePair<String, Int32> passiveSkill in _data.passiveSkills)
            {
                PassiveSkillSO skillSO = Instance.LoadSkill(passiveSkill.Key, true) as PassiveSkillSO;
                if (skillSO == null || skillSO.applyEvent != PassiveSkillSO.APPLY_EVENT.OnCity) continue;
                PassiveActionController action = skillSO.GetAcion(passiveSkill.Value).LoadAction() as PassiveActionController;
                if (action != null && action.CanApplyActionForCity(_data))
                {
                    FighterStatModifierSO.SerializableFighterStatModifier[] mods = skillSO.GetStatsModifiers(passiveSkill.Value);
                    if (mods != null && mods.Length > 0)
                    {
                        foreach (FighterStatModifierSO.SerializableFighterStatModifier mod in mods)
                        {
                            _stats.RegisterStatModifier(mod);
                        }
                    }
                }
            }
        }
        else if(_data.enemyCustomModifiers != null && _data.enemyCustomModifiers.Length > 0)
        {
            // Custom Enemy modifers
            foreach (FighterStatModifierSO.SerializableFighterStatModifier mod in _data.enemyCustomModifiers)
            {
                _stats.RegisterStatModifier(mod);
            }
        }
    }

    /// <summary>
    /// Base stats are scaled by the rarity and class modifiers, added together around 1: rarity 1.2
    /// and class 1.1 give 1 + 0.2 + 0.1 = 1.3. Heroes skip the rarity part. The Elo weighting is
    /// then applied, and the result is written back as the new base value.
    /// </summary>
    public void InitializeFighterStats(FighterStats _stats, Int32 _metalvl, Rarity _rarity, Single _trainingProgress = 0f, Boolean _isIA = false, Single _metalvlTweak = 0f, Boolean _isHero = false)
    {
        // This IF is for tweak the AI fighters
        if (_isIA)
        {
            // AI fighters swap in the statsForAI definitions before Initialize reads them.
            foreach (FighterStatSO origStats in statsForAI)
            {
                FighterStatSO.SerializableFighterStat changeableStat = _stats.GetBaseStat(origStats.statType);
                changeableStat.stat = origStats;
            }
        }
        // Initialised against the larger, non-player maximum metalevel.
        _stats.Initialize(_metalvl, GetMaxMetalevel(), _trainingProgress, _metalvlTweak);

        // Rarities without an entry in modifiersByRarity get no scaling.
        if ((Int32)_rarity < modifiersByRarity.Length)
        {
            foreach (FighterStatModifierSO.SerializableFighterStatModifier statModifier in modifiersByRarity[(Int32)_rarity].modifiers)
            {
                FighterStatSO.SerializableFighterStat baseStat = _stats.GetBaseStat(statModifier.GetStatType());
                FighterStats.StatEntry stat = _stats.GetStat(statModifier.GetStatType());
                Single valueMod = baseStat.modiferByClass;
                Single rarityModifier = statModifier.GetValue();
                Single finalStatModifier = 1f;
                if (!_isHero)
                {
                    finalStatModifier = 1f + (rarityModifier - 1f) + (valueMod - 1f);
                }
                else
                {
                    finalStatModifier = 1f + (valueMod - 1f);
                }
                Single baseStatValue = stat.BaseValue;
                Single finalBaseValue = baseStatValue * finalStatModifier;

                finalBaseValue = ApplyEloModifer(finalBaseValue, _stats, stat.Stat.statType);
                
                stat.HackBaseValue(finalBaseValue);
            }
        }
    }

    /// <summary>
    /// Scales the value by a blend between 1 and the stats' Elo modifier, weighted per stat by the
    /// multiplayer manager: weight 0.5 with modifier 1.2 gives x1.1. Without a MultiplayerManager
    /// the weight is 0 and the value is unchanged.
    /// </summary>
    private Single ApplyEloModifer(Single finalBaseValue, FighterStats stats, StatType statType)
    {
        Single weight = 0;
        if (MultiplayerManager.Instance != null)
        {
            weight = MultiplayerManager.Instance.GetEloStatWeight(statType);
        }

        finalBaseValue = Mathf.Lerp(1, stats.EloModifier, weight) * finalBaseValue;

        return finalBaseValue;
    }

    /// <summary>
    /// Returns the change in power from swapping the new item into its slot. The item is put on the
    /// fighter data temporarily, stats are rebuilt on a clone with the global bonus, and the data
    /// is restored before returning. A positive result means the new item raises power, and the
    /// stats object passed in is not modified.
    /// </summary>
    public Int32 IsFighterBetterEquipped(FighterData _fighterData, FighterStats _stats, EquipableItemDefinition _newItemDefinition, EquipableItemData _newItemData)
    {
        Int32 fighterCurrentPower = _stats.GetPower(false);
        FighterStats dupliStats = _stats.Clone();
        EquipableItemData oldItem = _fighterData.GetItem(_newItemDefinition.slotType);
        // remove the item
        if (oldItem != null) _fighterData.RemoveItem(oldItem);
        // add the new one
        _fighterData.AddItem(_newItemData, _newItemDefinition.slotType, false);
        
        Dictionary<StatType, Single> statsBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(dupliStats);
        InitializeFighterStats(dupliStats, _fighterData, _fighterData.GetMetaLevel(), statsBonus);
        Int32 fighterPowerWithNewItem = dupliStats.GetPower(false);
        // put back item
        _fighterData.RemoveItem(_newItemData);
        if (oldItem != null) _fighterData.AddItem(oldItem);

        return fighterPowerWithNewItem - fighterCurrentPower;
    }


    /// <summary>
    /// Kills the request, which destroys any objects it built, then forgets it. Unknown or empty
    /// ids are ignored.
    /// </summary>
    public void RemoveAsyncRequest(String _asyncId)
    {
        if (String.IsNullOrEmpty(_asyncId))
        {
            return;
        }
        if (coroutineDict.ContainsKey(_asyncId))
        {
            FighterCoroutine curCoroutine = coroutineDict[_asyncId];
            curCoroutine.Kill();
            coroutineDict.Remove(_asyncId);
        }
    }

    /// <summary>
    /// Kills every pending request before clearing the map.
    /// </summary>
    public void RemoveAllAsyncRequest()
    {
        foreach (KeyValuePair<String, FighterCoroutine> pair in coroutineDict)
        {
            pair.Value.Kill();
        }
        coroutineDict.Clear();
    }

    private String GetAsyncId(String _fighterId, FIGHTER_PREFABS[] _prefabTypes)
    {
        String retVal = _fighterId;
        foreach (FIGHTER_PREFABS prefabType in _prefabTypes)
        {
            retVal += "-" + prefabType.ToString();
        }
        return retVal;
    }

    private Boolean IsPrefabRequested(FIGHTER_PREFABS _prefabType, FIGHTER_PREFABS[] _prefabTypes)
    {
        foreach (FIGHTER_PREFABS requestedPrefab in _prefabTypes)
        {
            if (requestedPrefab == _prefabType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True while a request with this id is pending, that is, until it completes normally or is
    /// removed.
    /// </summary>
    public Boolean IsRequesting(String _asyncId)
    {
        if (String.IsNullOrEmpty(_asyncId))
        {
            return false;
        }
        if (coroutineDict.ContainsKey(_asyncId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resources path for a prefab name, for example "Fighters/Visual/" followed by the name.
    /// </summary>
    public String GetVisualPrefabPath(String _visualPrefab)
    {
        return FIGHTERS_PREFAB_FOLDER + _visualPrefab;
    }

    public String GetCombatPrefabPath(String _combatPrefab)
    {
        return FIGHTERS_COMBAT_PREFAB_FOLDER + _combatPrefab;
    }

    public String GetCityPrefabPath(String _cityPrefab)
    {
        return FIGHTERS_CITY_PREFAB_FOLDER + _cityPrefab;
    }

    /// <summary>
    /// Works on a temporary instance of _sender that is destroyed at the end. For each Behaviour,
    /// the receiver's component of that type is reused or added, then its enabled state and fields
    /// are copied by reflection. The Animator and the stats wrapper are rebuilt separately, and
    /// Rigidbody and AudioSource get only selected properties.
    /// </summary>
    private void MergePrefabs(GameObject _receiver, GameObject _sender, Boolean _destroySender = true)
    {
        if (_receiver == null || _sender == null)
        {
            // One of the prefabs is null
            return;
        }
        _sender = Instantiate(_sender);
        Behaviour[] senderBehaviors = _sender.GetComponents<Behaviour>();
        foreach (Behaviour senderBehaviour in senderBehaviors)
        {
            Type senderBehaviorType = senderBehaviour.GetType();
            // Skipped here because their state is rebuilt further down instead of being copied
            // field by field.
            if (senderBehaviorType == typeof(Animator) ||
                senderBehaviorType == typeof(FighterStatsMonobehaviourWrapper))
            {
                continue;
            }
            Behaviour receiverBehaviour = _receiver.GetComponent(senderBehaviorType) as Behaviour;
            if (receiverBehaviour == null)
            {
                receiverBehaviour = _receiver.AddComponent(senderBehaviorType) as Behaviour;
            }
            receiverBehaviour.enabled = senderBehaviour.enabled;

            // GetFields without binding flags returns only public fields, so private serialized
            // state is not copied.
            FieldInfo[] fields = senderBehaviorType.GetFields();
            foreach (FieldInfo sourceField in fields)
            {
                sourceField.SetValue(receiverBehaviour, sourceField.GetValue(senderBehaviour));
            }
        }
        Animator senderAnimator = _sender.GetComponent<Animator>();
        if (senderAnimator != null)
        {
            // Only the controller, avatar, root motion and culling mode are carried over to the
            // new Animator.
            Animator receiverAnimator = _receiver.AddComponent<Animator>();
            receiverAnimator.runtimeAnimatorController = senderAnimator.runtimeAnimatorController;
            receiverAnimator.avatar = senderAnimator.avatar;
            receiverAnimator.applyRootMotion = senderAnimator.applyRootMotion;
            receiverAnimator.cullingMode = senderAnimator.cullingMode;
        }

        Rigidbody senderRigidbody = _sender.GetComponent<Rigidbody>();
        if (senderRigidbody != null)
        {
            Rigidbody receiverRigidbody = _receiver.AddComponent<Rigidbody>();
            receiverRigidbody.useGravity = senderRigidbody.useGravity;
            receiverRigidbody.isKinematic = senderRigidbody.isKinematic;
        }

        AudioSource senderAudioSource = _sender.GetComponent<AudioSource>();
        // Audio settings are copied only when both objects already have an AudioSource.
        AudioSource receiverAudioSource = _receiver.GetComponent<AudioSource>();
        if (senderAudioSource != null && receiverAudioSource != null)
        {
            receiverAudioSource.spatialBlend = senderAudioSource.spatialBlend;
            receiverAudioSource.outputAudioMixerGroup = senderAudioSource.outputAudioMixerGroup;
        }

        FighterStatsMonobehaviourWrapper senderStatsWrapper = _sender.GetComponent<FighterStatsMonobehaviourWrapper>();
        if (senderStatsWrapper != null)
        {
            FighterStatsMonobehaviourWrapper receiverStatsWrapper = _receiver.AddComponent<FighterStatsMonobehaviourWrapper>();
            // The stats are cloned, so the merged fighter does not share a FighterStats object
            // with the source prefab.
            receiverStatsWrapper.fighterStats = senderStatsWrapper.fighterStats.Clone();
        }

        Destroy(_sender);
    }

    private Boolean IsMethodInIgnoreList(String _methodName)
    {
        for (Int32 i = 0; i < MERGE_IGNORE_METHODS.Length; ++i)
        {
            if (MERGE_IGNORE_METHODS[i] == _methodName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the class's default item path for the left weapon, right weapon or head. Other slots
    /// and unknown classes give an empty string.
    /// </summary>
    public String GetDefaultItem(FighterTypes _fighterType, SlotType _slotType)
    {
        String retVal = String.Empty;
        GladiatorClass classData = GetFighterClass(_fighterType);
        if (classData != null)
        {
            switch (_slotType)
            {
                case SlotType.LeftWeapon:
                    retVal = classData.defaultLeftWeapon;
                    break;
                case SlotType.RightWeapon:
                    retVal = classData.defaultRightWeapon;
                    break;
                case SlotType.Head:
                    retVal = classData.defaultHelmet;
                    break;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Returns NO_WEAPONS when the class is unknown.
    /// </summary>
    public WeaponCatchingTypes GetCatchingType(FighterTypes _fighterType)
    {
        WeaponCatchingTypes retVal = WeaponCatchingTypes.NO_WEAPONS;
        GladiatorClass classData = GetFighterClass(_fighterType);
        if (classData != null)
        {
            retVal = classData.catchingType;
        }
        return retVal;
    }
    #region unlocks
    /// <summary>
    /// Combines the unlocks listed for _metaLevel in the shared table, common or hero, with those
    /// in the table chosen by the fighter's initial rank. Always returns an array, empty when
    /// nothing applies. Expects an initial rank that indexes an existing table.
    /// </summary>
    public UnlockInfo.UnlockEntry[] GetUnlocks(Int32 _initialRank, Int32 _metaLevel, Boolean isHero = false)
    {
        List<UnlockInfo.UnlockEntry> allUnlocks = new List<UnlockInfo.UnlockEntry>();
        UnlockInfo.UnlockEntry[] checkUnlocks = new UnlockInfo.UnlockEntry[0];

        if (!isHero)
        {
            checkUnlocks = UnlockInfo.SearchUnlockForMetaLevel(commonUnlocksTable.unlocks, _metaLevel);
        }
        else
        {
            checkUnlocks = UnlockInfo.SearchUnlockForMetaLevel(heroUnlocksTable.unlocks, _metaLevel);
        }

        if (checkUnlocks != null)
        {
            allUnlocks.AddRange(checkUnlocks);
        }

        if (!isHero)
        {
            UnlocksTableSO unlockTable = GetUnlocksTable(_initialRank);

            UnlockInfo.UnlockEntry[] checkInitialRankUnlocks = UnlockInfo.SearchUnlockForMetaLevel(unlockTable.unlocks, _metaLevel);

            if (checkInitialRankUnlocks != null)
            {
                allUnlocks.AddRange(checkInitialRankUnlocks);
            }
        }
        else
        {
            UnlocksTableSO unlockTable = GetUnlocksTable(_initialRank, true);

            UnlockInfo.UnlockEntry[] checkInitialRankUnlocks = UnlockInfo.SearchUnlockForMetaLevel(unlockTable.unlocks, _metaLevel);

            if (checkInitialRankUnlocks != null)
            {
                allUnlocks.AddRange(checkInitialRankUnlocks);
            }
        }
        return allUnlocks.ToArray();
    }

    /// <summary>
    /// Returns the first icon registered for the type, or null.
    /// </summary>
    public Sprite GetUnlockTypeIcon(UnlockTypes _unlockType)
    {
        Sprite retIcon = null;
        foreach (UnlockTypeIcon icon in unlockIcons)
        {
            if (icon.unlockType == _unlockType)
            {
                retIcon = icon.icon;
                break;
            }
        }
        return retIcon;
    }

    /// <summary>
    /// Returns the metalevel at which the unlock with this type and value is granted, looking in
    /// the common table first and then in the initial-rank table. Returns -1 if neither lists it.
    /// Hero tables are not consulted.
    /// </summary>
    public Int32 GetUnlockLevel(Int32 _initialRank, UnlockTypes _type, Int32 _value = 0)
    {
        Int32 unlockLevel = UnlockInfo.GetUnlockLevel(commonUnlocksTable.unlocks, _type, _value);
        if (unlockLevel != -1)
        {
            return unlockLevel;
        }
        else
        {
            UnlocksTableSO unlockTable = GetUnlocksTable(_initialRank);
            unlockLevel = UnlockInfo.GetUnlockLevel(unlockTable.unlocks, _type, _value);
            if (unlockLevel != -1)
            {
                return unlockLevel;
            }
        }
        return -1;
    }

    /// <summary>
    /// Indexes the regular or hero table array by initial rank. Returns null when the rank is past
    /// the end.
    /// </summary>
    public UnlocksTableSO GetUnlocksTable(Int32 _initialRank, Boolean _isHero = false)
    {
        if (!_isHero)
        {
            if (_initialRank >= unlocksTables.Length)
            {
                return null;
            }
            return unlocksTables[_initialRank];
        }
        else
        {
            if (_initialRank >= heroUnlocksTables.Length)
            {
                return null;
            }
            return heroUnlocksTables[_initialRank];
        }
    }
    #endregion
    /// <summary>
    /// Rolls _quantityOfSkills distinct skills from the active or passive loot table. Candidates
    /// come from the skin's skill list, minus previouslyRandomlyGeneratedSkills when given, or else
    /// minus the fighter's current skills. Returns null when the fighter's skin cannot be found.
    /// </summary>
    public SkillScriptableObject[] GetRandomSkills(Boolean _passive, FighterData _fighter, Int32 _quantityOfSkills, Boolean _reduceChance = true, List<String> previouslyRandomlyGeneratedSkills = null)
    {
        // While the level-up tutorial is pending, the first call returns the fixed pair whatever
        // the skill kind or quantity requested.
        Boolean needsFirstSkillsTutorial = Tutorial.Instance != null && Tutorial.Instance.IsActive() && !Tutorial.Instance.isTutorialDone<LevelUpTutorial>();
        if (needsFirstSkillsTutorial && !generatedTwoFirstSkills)
        {
            generatedTwoFirstSkills = true;
            return firstTwoSkills;
        }
        SkillScriptableObject[] retVal = new SkillScriptableObject[_quantityOfSkills];
        AutoStaticLootTable skillTable = null;
        HashSet<String> availableSkills = new HashSet<String>();
        List<String> alreadyPopped = new List<String>();
        Predicate<GenericLootInfo> skillFilter = null;
        // A skin that does not match all three prefabs falls back to matching only the city and
        // combat prefabs.
        CharacterInfo characterInfo = GetFighterInfo(_fighter.type, _fighter.visualPrefab, _fighter.cityPrefab, _fighter.combatPrefab);
        if (characterInfo == null)
        {
            characterInfo = GetFighterInfo(_fighter.type, _fighter.visualPrefab, _fighter.cityPrefab, _fighter.combatPrefab, true);
        }

        if(characterInfo == null)
        {
            return null;
        }
        Int32 numberOfSkillsForSeed = 0;
        if (_passive)
        {
            numberOfSkillsForSeed = _fighter.passiveSkills.Count + _fighter.fixedPassiveSkills.Count;
            skillTable = Resources.Load<AutoStaticLootTable>("LootTables/AutoLootTablePassiveSkills");
            if (characterInfo.availablePassiveSkills.Count != 0)
            {
                availableSkills.UnionWith(characterInfo.availablePassiveSkills.ConvertAll(input => input.ID));
                if(previouslyRandomlyGeneratedSkills != null)
                {
                    availableSkills.ExceptWith(previouslyRandomlyGeneratedSkills);
                }
                else
                {
                    availableSkills.ExceptWith(_fighter.passiveSkills.Keys);
                }
                skillFilter = delegate (GenericLootInfo x) { return availableSkills.Contains(x.name) && !alreadyPopped.Contains(x.name); };
            }
            else
            {
                skillFilter = delegate (GenericLootInfo x) { return !alreadyPopped.Contains(x.name); };
            }
        }
        else
        {
            numberOfSkillsForSeed = _fighter.activeSkills.Count + _fighter.fixedActiveSkills.Count;
            skillTable = Resources.Load<AutoStaticLootTable>("LootTables/AutoLootTableActiveSkills");
            // Generate custom loot table
            availableSkills.UnionWith(characterInfo.availableActiveSkills.ConvertAll(input => input.ID));
            if (previouslyRandomlyGeneratedSkills != null)
            {
                availableSkills.ExceptWith(previouslyRandomlyGeneratedSkills);
            }
            else
            {
                availableSkills.ExceptWith(_fighter.activeSkills.Keys);
            }
            skillFilter = delegate (GenericLootInfo x) { return availableSkills.Contains(x.name) && !alreadyPopped.Contains(x.name); };
        }
        // Each roll reseeds Random with the fighter's seed plus its owned skill count plus the
        // roll index, so the same fighter state gives the same offers. With seed 100 and 2 owned
        // skills, the rolls use 102 and 103. The global Random state is restored afterwards.
        UnityEngine.Random.State prevState = UnityEngine.Random.state;
        for (Int32 i = 0; i < _quantityOfSkills; ++i)
        {
            Int32 seed = _fighter.GetSkillGenerationSeed() + numberOfSkillsForSeed + i;
            UnityEngine.Random.InitState(seed);
            StaticLootItem skillItem = skillTable.RandomItem(RandomItemOptions.DEFAULT, -1f, skillFilter, _reduceChance);
            retVal[i] = LoadSkill(skillItem.ID, _passive);
            // Each picked skill is excluded from later rolls in this call.
            alreadyPopped.Add(skillItem.ID);
            availableSkills.ExceptWith(alreadyPopped);
        }
        UnityEngine.Random.state = prevState;
        return retVal;
    }

    /// <summary>
    /// Loads a skill by asset name from the passive or active folder. Returns null when the asset
    /// is missing or is not a SkillScriptableObject.
    /// </summary>
    public SkillScriptableObject LoadSkill(String _skillScriptableObjectName, Boolean _passive = false)
    {
        String skillPath = String.Empty;
        if (_passive)
        {
            skillPath = PASSIVE_SKILLS_FOLDER + _skillScriptableObjectName;
        }
        else
        {
            skillPath = ACTIVE_SKILLS_FOLDER + _skillScriptableObjectName;
        }
        return Resources.Load(skillPath) as SkillScriptableObject;
    }


    /// <summary>
    /// Loads the fighter's active skill assets, skipping IDs that fail to load.
    /// </summary>
    public List<SkillScriptableObject> GetActiveSkills(FighterData fighter)
    {
        List<SkillScriptableObject> listSkills = new List<SkillScriptableObject>();

        foreach (var item in fighter.activeSkills)
        {
            var skillSO = Instance.LoadSkill(item.Key, false);
            if (skillSO != null)
            {
                listSkills.Add(skillSO);
            }
        }

        return listSkills;
    }

    /// <summary>
    /// Produces the skill choices offered on level-up. The unlock entries at the current metalevel,
    /// or the forced entry, decide the slot and the level, and choices are made only when that slot
    /// is still empty or _pending is set. Saved pending choices are reused; otherwise fixed
    /// candidates or random rolls are used and then saved as pending. Returns true when choices
    /// exist.
    /// </summary>
    public Boolean GenerateRandomSetOfSkillsToSelect(FighterData _fighter, Boolean _pending, out SkillScriptableObject[] _skills, out Int32 _skillLevel, out Boolean _active, UnlockInfo.UnlockEntry _forcedUnlock = null)
    {
        Int32 currentMetalevel = _fighter.GetMetaLevel();
        Boolean tryAgain = true;
        UnlockInfo.UnlockEntry[] checkUnlocks = null;
        if (_forcedUnlock == null)
        {
            checkUnlocks = Instance.GetUnlocks(_fighter.initialRank, currentMetalevel);
        }
        else
        {
            tryAgain = false;
            checkUnlocks = new UnlockInfo.UnlockEntry[] { _forcedUnlock };
        }
        _active = false;
        Boolean hasNewSkillUnlocked = false;
        SkillScriptableObject[] retSkills = null;
        Int32 skillLevel = 0;
        Int32 rollIndex = 0;
        // When several skill entries exist, the last one decides. rollIndex runs 0 to 1 for the
        // active slots and 2 to 4 for the passive ones, matching GetFixedSkills.
        foreach (UnlockInfo.UnlockEntry curUnlock in checkUnlocks)
        {
            
            if (curUnlock.unlockType == UnlockTypes.ActiveSkill1)
            {
                rollIndex = 0;
                skillLevel = curUnlock.value;
                _active = true;
                // ActiveSkill1 counts as new only while the fighter has no active skills. The
                // later slots still count as new with one or two existing skills.
                hasNewSkillUnlocked = _fighter.activeSkills.Count == 0;
            }
            else if (curUnlock.unlockType == UnlockTypes.ActiveSkill2)
            {
                rollIndex = 1;
                skillLevel = curUnlock.value;
                _active = true;
                hasNewSkillUnlocked = _fighter.activeSkills.Count <= 1;
            }
            else if (curUnlock.unlockType == UnlockTypes.PassiveSkill1)
            {
                rollIndex = 2;
                skillLevel = curUnlock.value;
                _active = false;
                hasNewSkillUnlocked = _fighter.passiveSkills.Count == 0;
            }
            else if (curUnlock.unlockType == UnlockTypes.PassiveSkill2)
            {
                rollIndex = 3;
                skillLevel = curUnlock.value;
                _active = false;
                hasNewSkillUnlocked = _fighter.passiveSkills.Count <= 1;
            }
            else if (curUnlock.unlockType == UnlockTypes.PassiveSkill3)
            {
                rollIndex = 4;
                skillLevel = curUnlock.value;
                _active = false;
                hasNewSkillUnlocked = _fighter.passiveSkills.Count <= 2;
            }
        }

        if (hasNewSkillUnlocked || _pending)
        {
            Dictionary<String, String[]> fightersPendingSkills = GameFSM.gameData.GetAllPendingSkills();
            // Saved choices are reused, so the same offer comes back after a reload; a forced
            // unlock ignores them. Each name is tried first as the expected kind and then as the
            // other, and _active follows the kind that loaded.
            if (tryAgain && fightersPendingSkills.ContainsKey(_fighter.id))
            {
                String[] pendingSkills = GameFSM.gameData.GetPendingSkills(_fighter.id);
                retSkills = new SkillScriptableObject[pendingSkills.Length];
                skillLevel = GameFSM.gameData.GetPendingSkillsLevel();
                for (Int32 i = 0; i < pendingSkills.Length; ++i)
                {
                    if (_active)
                    {
                        retSkills[i] = Instance.LoadSkill(pendingSkills[i], false);
                        if (retSkills[i] == null)
                        {
                            retSkills[i] = Instance.LoadSkill(pendingSkills[i], true);
                            if (retSkills[i] == null)
                            {
                                continue;
                            }
                            _active = false;
                        }
                    }
                    else
                    {
                        retSkills[i] = Instance.LoadSkill(pendingSkills[i], true);
                        if (retSkills[i] == null)
                        {
                            retSkills[i] = Instance.LoadSkill(pendingSkills[i], false);
                            if (retSkills[i] == null)
                            {
                                continue;
                            }
                            _active = true;
                        }
                    }
                }
            }
            else
            {
                if (_fighter.HasToGenerateFixedSkills())
                {
                    GenerateFighterFixedSkills(_fighter);
                }
                SkillScriptableObject fixedSkill0;
                SkillScriptableObject fixedSkill1;

                // Fixed candidates are used only when both exist for the slot. Otherwise two
                // random skills of the slot's kind are rolled.
                Boolean hasToSend2Skills = GetFixedSkills(_fighter, rollIndex, _active, out fixedSkill0, out fixedSkill1);
                if (hasToSend2Skills)
                {
                    retSkills = new SkillScriptableObject[2];
                    retSkills[0] = fixedSkill0;
                    retSkills[1] = fixedSkill1;
                }
                else
                {
                    retSkills = GetRandomSkills(!_active, _fighter, 2);
                }
            }
            if (retSkills != null)
            {
                // New choices are saved as pending for the fighter, and the game is saved and
                // uploaded. Forced unlocks skip this step.
                if (tryAgain && !fightersPendingSkills.ContainsKey(_fighter.id))
                {
                    String[] generatedSkillsFromRoll = new String[retSkills.Length];
                    for (Int32 i = 0; i < retSkills.Length; ++i)
                    {
                        generatedSkillsFromRoll[i] = retSkills[i].ID();
                    }
                    GameFSM.gameData.AddPendingSkill(_fighter.id, generatedSkillsFromRoll, skillLevel);
                    SaveGameManager.Instance.SaveGameAndUpload("New skills generated");
                }
            }
        }
        _skills = retSkills;
        _skillLevel = skillLevel;

        return _skills != null;
    }

    /// <summary>
    /// Prepares candidate pairs for both skill kinds, then marks the fighter as having them.
    /// </summary>
    public void GenerateFighterFixedSkills(FighterData fighterData)
    {
        GenerateFixedSkills(fighterData, fighterData.fixedActiveSkills, fighterData.activeSkills, MAX_ACTIVE_SKILLS, true);
        GenerateFixedSkills(fighterData, fighterData.fixedPassiveSkills, fighterData.passiveSkills, MAX_PASSIVE_SKILLS, false);
        fighterData.SetFixedSkillsGenerated(true);
    }

    /// <summary>
    /// Regenerates only when there are fewer than two candidates per slot, which for two active
    /// slots means fewer than 4. For each slot it rolls a pair that excludes the fighter's skills
    /// and the earlier pairs. For slots the fighter already fills, the first candidate is replaced
    /// by the skill it owns.
    /// </summary>
    private void GenerateFixedSkills(FighterData fighterData, List<String> fixedSkillsList, Dictionary<String, Int32> fighterSkills, Int32 skillToGenerateCount, Boolean active)
    {
        if (fixedSkillsList.Count < skillToGenerateCount * 2)
        {
            fighterData.ClearFixedSkills(active);
            List<String> previouslyRandomlyGeneratedSkills = new List<String>();
            previouslyRandomlyGeneratedSkills.AddRange(fighterSkills.Keys);
            for (Int32 i = 0; i < skillToGenerateCount; ++i)
            {
                //schedule 2 new skill for the next Level Up
                SkillScriptableObject[] skills = Instance.GetRandomSkills(!active, fighterData, Instance.skillsToChoose, true, previouslyRandomlyGeneratedSkills);
                // A pair is registered only when the roll returns two skills, which depends on
                // skillsToChoose being 2.
                if (skills.Length == 2)
                {
                    if (i < fighterSkills.Count)
                    {
                        String skillAwakened = fighterData.GetSkillAtIndex(i, !active);
                        SkillScriptableObject skillAwened = LoadSkill(skillAwakened, !active);
                        skills[0] = skillAwened;
                    }
                    
                    previouslyRandomlyGeneratedSkills.Add(skills[0].name);
                    previouslyRandomlyGeneratedSkills.Add(skills[1].name);

                    fighterData.RegisterFixedSkills(skills[0], skills[1], active);
                }
            }
        }
    }

    /// <summary>
    /// Candidates are stored two per slot, so slot s uses indices 2s and 2s+1. Passive roll indices
    /// start at 2, hence the offset of 4: active rollIndex 1 reads indices 2 and 3, and passive
    /// rollIndex 3 reads 6 - 4 = 2 and 3. Returns true only when both skills load.
    /// </summary>
    public Boolean GetFixedSkills(FighterData fighter, Int32 skillsRollIndex, Boolean active, out SkillScriptableObject skill0, out SkillScriptableObject skill1)
    {
        Int32 activeSkipAmount = 0;
        if (!active)
        {
            activeSkipAmount = 4; // (1) skillsRollIndex of passive is always bigger than active so it works
        }
        Int32 fixedSkillsIndex = (skillsRollIndex + skillsRollIndex) - activeSkipAmount;
        Int32 fixedSkillsIndex2 = fixedSkillsIndex + 1;
        List<String> fixedSkillsList = active ? fighter.fixedActiveSkills : fighter.fixedPassiveSkills;
        skill0 = null;
        if (fixedSkillsIndex < fixedSkillsList.Count)
        {
            String skillName = fixedSkillsList[fixedSkillsIndex];
            skill0 = Instance.LoadSkill(skillName, !active);
        }
        skill1 = null;
        if (fixedSkillsIndex2 < fixedSkillsList.Count)
        {
            String skillName = fixedSkillsList[fixedSkillsIndex2];
            skill1 = Instance.LoadSkill(skillName, !active);
        }
        return skill0 != null && skill1 != null;
    }

    /// <summary>
    /// Unlocks the group and its fighter type for future fighter generation.
    /// </summary>
    public void UnlockGladiatorTypeByInApp(FighterTypeUnlockSO.UnlockGroup _unlockGroup)
    {
        fighterTypeUnlockTable.UnlockByInApp(_unlockGroup);
    }

    /// <summary>
    /// Marks the hero looked up by this name key as unavailable unless the save data reports it
    /// available.
    /// </summary>
    public void CheckXenaStatus()
    {
        HeroFigtherSO heroXena = heroesUnlocks.GetHeroByName("XENA_NAME");
        heroXena.notAvailable = !GameFSM.gameData.IsXenaAvailable();
    }

    #region public variables
    /// <summary>
    /// Shared unlock tables for regular and hero fighters, plus per-initial-rank tables indexed by
    /// FighterData.initialRank.
    /// </summary>
    [HeaderAttribute("Unlocks MtLvl")]
    public UnlocksTableSO commonUnlocksTable;
    public UnlocksTableSO heroUnlocksTable;
    public UnlocksTableSO[] unlocksTables;
    public UnlocksTableSO[] heroUnlocksTables;

    public UnlockTypeIcon[] unlockIcons;

    public FighterStatus[] fightersStatus;

    /// <summary>
    /// Stats modifiers per rarity. Ensure that the array has an element for each Rarity in the game
    /// </summary>
    public StatsModifiersByRarity[] modifiersByRarity;

    /// <summary>
    /// When true, AddExp caps non-consumable experience at the next level's total.
    /// </summary>
    public bool clampExp;

    #endregion

    /// <summary>
    /// The training value that counts as full training progress in InitializeFighterStats.
    /// </summary>
    public Int32 maxTraining = 10;
    /// <summary>
    /// Number of skills rolled for each candidate set in GenerateFixedSkills.
    /// </summary>
    public Int32 skillsToChoose = 2;

    /// <summary>
    /// Raised after experience is added, after health changes, and after each level or rank change.
    /// </summary>
    public event OnAddExp OnAddExpHandler;
    public event HealthModified OnHealthModified;
    public event OnLevelUp onLevelUp;
    /// <summary>
    /// Set in Awake, so when several managers wake, the last one to wake wins.
    /// </summary>
    private static FighterManager instance;
    public static FighterManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Experience curves, assigned in Awake: ExpModule for regular fighters and ExpModuleHero for
    /// heroes.
    /// </summary>
    public static ExperienceModuleGeneric ExpModule { get; private set; }
    public static ExperienceModuleGeneric ExpModuleOld { get; private set; }
    public static ExperienceModuleGeneric ExpModuleHero { get; private set; }

    public bool resetLevelOnPromote;
    /// <summary>
    /// When true, SetTotalExp keeps levelling up for as long as the fighter can.
    /// </summary>
    public bool autoLevelUp;
    public Sprite allFightersSprite;
    /// <summary>
    /// Per-class configuration searched by GetFighterClass.
    /// </summary>
    public GladiatorClass[] gladiatorTypesArray;

    /// <summary>
    /// Gives the delay before training is lost, by metalevel and training value.
    /// </summary>
    public TrainingLossTimes trainingLossTimes;

    public String[] maleNames;
    public String[] femaleNames;
    public String[] randomSurnames;

    #region fighter generation

    #region tweak powers
    /// <summary>
    /// Power-to-metalevel curves read by GetTweakedMetalevel: the base curve, and per-class curves
    /// for real enemy power.
    /// </summary>
    public AnimationCurve powerMetalevelBase;
    public AnimationCurve powerMetalevelForEnemySpear;
    public AnimationCurve powerMetalevelForEnemyOneHand;
    public AnimationCurve powerMetalevelForEnemyTwoHands;
    public AnimationCurve powerMetalevelForEnemyDual;

    public AnimationCurve saveRollChancesByPowerDifference;
    /// <summary>
    /// Base stat definitions swapped in for AI fighters.
    /// </summary>
    public FighterStatSO[] statsForAI;
    #endregion

    #endregion

    #region loot tables
    /// <summary>
    /// Cached average rarities of player items, one entry for each of the five slots.
    /// </summary>
    private Rarity[] playerAverageRarities;

    /// <summary>
    /// Loot tables for generated items. The weapons table serves both hands.
    /// </summary>
    public AutoWeaponLootTable weaponsLootTable;
    public AutoHelmetLootTable helmetsLootTable;
    public AutoUtilLootTable utils1LootTable;
    public AutoUtilLootTable utils2LootTable;

    #endregion

    /// <summary>
    /// Maps HQ levels to the classes, groups and fighters that are unlocked.
    /// </summary>
    public FighterTypeUnlockSO fighterTypeUnlockTable;
    #endregion
    /// <summary>
    /// Cost data for one rarity. GetFighterPrice reads only the first entry.
    /// </summary>
    [Serializable]
    private class FighterCostRarity
    {
        public Int32[] costPerMetalevel; // Hard coins
    }

    public delegate void HealthModified(FighterData _gladiator, float _newHealth);

    public delegate void OnAddExp(FighterData _gladiator, Int32 _addedExp);

    /// <summary>
    /// _rankUp is true only when the event is raised by ForcePromoteFighter.
    /// </summary>
    public delegate void OnLevelUp(FighterData.LevelData _newLevel, Int32 _totalExp, Boolean _rankUp);

    /// <summary>
    /// Overrides for one position of a combat level preset. An empty name, empty skill arrays or a
    /// null skin config each mean no override for that field.
    /// </summary>
    public class FighterGenerationOverrideFields
    {
        public String fighterName;
        public ActiveSkillSO.ActiveSkillSOSerializable[] activeSkills;
        public PassiveSkillSO.PassiveSkillSOSerializable[] passiveSkills;
        public SkinConfigScriptableObject skinConfigColorOverride;

        public FighterGenerationOverrideFields(CombatLevelPreset.FighterPosition _fighterPosition)
        {
            fighterName = _fighterPosition.nameOverride;
            activeSkills = _fighterPosition.activeSkills;
            passiveSkills = _fighterPosition.passiveSkills;
            skinConfigColorOverride = _fighterPosition.skinColorConfigOverride;
        }

        public Boolean OverrideName()
        {
            return !String.IsNullOrEmpty(fighterName);
        }
        public Boolean OverrideActiveSkills()
        {
            return activeSkills != null && activeSkills.Length > 0;
        }
        public Boolean OverridePassvieSkills()
        {
            return passiveSkills != null && passiveSkills.Length > 0;
        }
        public Boolean OverrideSkinColorConfig()
        {
            return skinConfigColorOverride != null;
        }
    }
}

/*
 * Turns an event's chained-match description into one configured SinglePlayerEventMatch per stage,
 * loading presets, loot tables, skins, traps and curves from Resources by name. ConfigureEvent
 * walks the stages and, by match mode, sends each through ConfigureBaseMatch and then either
 * ConfigureRandomMatch or ConfigureRoundsMatch. Both of those call
 * LoadAndConfigureCombatLevelPreset to build enemy lineups from a named preset, from per-fighter
 * stage data, or from both. Each step ANDs its result into a success flag, and the chained match
 * is marked configured only when every step succeeded. Missing assets are recorded as failures,
 * but configuration carries on, falling back to defaults where a default exists.
 */
using GladiatorManager.Enums;
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class LiveMatchesFixedConfigurator : ScriptableObject
{
    /// <summary>
    /// Fallback loot table, used in place of any custom start table that fails to load and as the
    /// only table when a stage names none.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    private GameObject m_defaultTable;
    /// <summary>
    /// Curve given to rounds matches whose stage names no difficulty curve of its own.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    private CurveScriptableObject m_defaultDifficultyCurveForRonds;

    /// <summary>
    /// Event data kept on the asset and exposed through GetLiveMatches and SetLiveMatches;
    /// ConfigureEvent works on the object passed to it, not on this field.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    private SerializableLiveMatchesFixed m_liveMatches;

    //Folders for loading preset assets.
    //Loot tables folder.
    public bool absoluteLootTablesFolder;
    /// <summary>
    /// Each folder constant is prefixed to an asset name unless the matching absolute flag above it
    /// is set, in which case the name is used as the full Resources path.
    /// </summary>
    private static readonly string LOOT_TABLES_RESOURCES_FOLDER = "LootTables/InitialTable/";

    //Combat presets folder
    public bool absoluteCombatresetsFolder;
    private static readonly string COMBAT_PRESETS_RESOURCES_FOLDER = "CombatPresets/Events/";

    //Traps presets folder
    public bool absoluteTrapPresetsFolder;
    private static readonly string TRAPS_PRESETS_RESOURCES_FOLDER = "TrapPresets/";

    //Fighters presets folder.
    public bool absoluteFighterPresetsFolder;
    private static readonly string FIGHTER_PRESETS_RESOURCES_FOLDER = "FighterPresetsForEvents/";
    //Skin configs
    public bool absoluteSkinConfigsfolder;
    private static readonly string SKIN_CONFIGS_RESOURCES_FOLDER = "SkinColorConfigs/Events/";

    //Round difficulty curves
    private static readonly string DIFFICULTY_CURVE_RESOURCES_FOLDER = "Matches/RoundMatches/";

    /// <summary>
    /// Building name looked up in game data to find the player's headquarters level for fighter
    /// restrictions.
    /// </summary>
    private static readonly string HQ_BUILDING_NAME = "Headquarters";
    private static readonly int DEFAULT_FIGHTERS_QUANTITY = 3;

    public SerializableLiveMatchesFixed GetLiveMatches()
    {
        return m_liveMatches;
    }

    public void SetLiveMatches(SerializableLiveMatchesFixed matches)
    {
        m_liveMatches = matches;
    }

    /// <summary>
    /// Returns true only when every stage was configured without a failed load or check, and always
    /// fills chainedMatch with the event's chained match, even on failure, so callers must check
    /// the return value.
    /// </summary>
    public bool ConfigureEvent(SerializableLiveMatchesFixed fixedMatches, int _hqLevel, out SerializableChainedMatch chainedMatch)
    {
        bool successful = true;

        // Runs before the stages are counted and configured; ConfigureRandomMatch later reads each
        // stage's consecutiveStages and indexInSequence.
        fixedMatches.GetChainedMatch().CountAndSetConsecutiveStages();
        int stagesCount = fixedMatches.GetChainedMatch().GetStagesCount(false, 99999);

        // One slot per stage, filled in stage order; the loop reads stages[i] for every index
        // below stagesCount, so the stages array must hold at least that many entries.
        fixedMatches.GetChainedMatch().configuredBaseMatches = new BaseMatch[stagesCount];


        for (int i = 0; i < stagesCount; i++)
        {
            SerializableChainedMatch.Stage stage = fixedMatches.GetChainedMatch().stages[i];
            SinglePlayerEventMatch matchConfigContainer = null;
            bool creationSuccess = true;
            switch (stage.matchMode)
            {
                // A DEFAULT stage is rewritten to RANDOM on the stage itself before configuring,
                // so ConfigureBaseMatch copies RANDOM into the match mode and later runs see
                // RANDOM directly.
                case MatchMode.DEFAULT:
                    stage.matchMode = MatchMode.RANDOM;
                    matchConfigContainer = CreateAndConfigureRandomMatch(fixedMatches, stage, i, _hqLevel, out creationSuccess);
                    break;
                case MatchMode.RANDOM:
                    matchConfigContainer = CreateAndConfigureRandomMatch(fixedMatches, stage, i, _hqLevel, out creationSuccess);
                    break;
                case MatchMode.ROUNDS:
                case MatchMode.ROUNDS_SURVIVAL:
                case MatchMode.ROUNDS_HORDE:
                    matchConfigContainer = CreateAndConfigureRoundsMatch(fixedMatches, stage, i, _hqLevel, out creationSuccess);
                    break;
            }

            // A stage whose mode matches no case leaves the container null; creationSuccess stays
            // true, so such a stage leaves a null slot without failing the event.
            if (matchConfigContainer != null)
            {
                matchConfigContainer.type = MatchTypes.SINGLE_PLAYER_EVENT;
            }

            // A failed stage clears the overall flag but the loop keeps going, so every stage is
            // still attempted and stored.
            successful &= creationSuccess;

            fixedMatches.GetChainedMatch().configuredBaseMatches[i] = matchConfigContainer;
        }

        // IsConfigured is only ever set to true here, never cleared, so a failed run leaves any
        // earlier value as it was.
        if (successful)
        {
            fixedMatches.GetChainedMatch().IsConfigured = true;
        }

        chainedMatch = fixedMatches.GetChainedMatch();

        return successful;
    }


    /// <summary>
    /// Base configuration must run first: it sets powerModifier, which ConfigureRandomMatch then
    /// multiplies by the consecutive-stage difficulty modifier.
    /// </summary>
    private SinglePlayerEventMatch CreateAndConfigureRandomMatch(SerializableLiveMatchesFixed _singlePlayerEvent, SerializableChainedMatch.Stage _stage, int _stageIndex, int _hqLevel, out bool _creationSuccessful)
    {
        SinglePlayerEventMatch matchConfigContainer = CreateSinglePlayerEventMatch(_stageIndex, _stage);
        bool baseConfigSuccessful = ConfigureBaseMatch(_singlePlayerEvent, matchConfigContainer, _stage, _stageIndex);
        bool randomConfigSuccessful = ConfigureRandomMatch(matchConfigContainer ,_stage, _singlePlayerEvent.GetSkinColorOverride(), _hqLevel);
        _creationSuccessful = baseConfigSuccessful && randomConfigSuccessful;
        return matchConfigContainer;
    }

    /// <summary>
    /// Same order as the random path; ConfigureRoundsMatch reads the match mode that
    /// ConfigureBaseMatch copies from the stage to decide survival or horde behaviour.
    /// </summary>
    private SinglePlayerEventMatch CreateAndConfigureRoundsMatch(SerializableLiveMatchesFixed _singlePlayerEvent, SerializableChainedMatch.Stage _stage, int _stageIndex, int _hqLevel, out bool _creationSuccessful)
    {
        SinglePlayerEventMatch matchConfigContainer = CreateSinglePlayerEventMatch(_stageIndex, _stage);

        bool baseConfigSuccessful = ConfigureBaseMatch(_singlePlayerEvent, matchConfigContainer, _stage, _stageIndex);
        bool roundsConfigSuccessful = ConfigureRoundsMatch(matchConfigContainer, _stage, _singlePlayerEvent.GetSkinColorOverride(), _hqLevel);

        _creationSuccessful = baseConfigSuccessful && roundsConfigSuccessful;

        return matchConfigContainer;
    }

    /// <summary>
    /// Fills the fields common to all event matches; it reports false only when a custom loot table
    /// fails to load, though the table is replaced by the default.
    /// </summary>
    private bool ConfigureBaseMatch(SerializableLiveMatchesFixed _singlePlayerEvent, SinglePlayerEventMatch _spEventMatch, SerializableChainedMatch.Stage _stage, int _stageIndex)
    {
        bool successfulConfiguration = true;

        _spEventMatch.type = MatchTypes.SINGLE_PLAYER_EVENT;
        _spEventMatch.mode = _stage.matchMode;

        // Event matches start with no costs, no random rewards and no fixed rewards; only the
        // start loot tables come from the stage.
        _spEventMatch.costsArray = new BaseMatch.CostsArray[0];
        _spEventMatch.randomRewards = new List<RandomReward.RandomRewardArray>();
        _spEventMatch.customStartTable = new RandomReward[_stage.customLootTables.Length];

        for (int i = 0; i < _stage.customLootTables.Length; i++)
        {
            GameObject rewardLootTable = LoadRandomRewardLootTable(_stage.customLootTables[i]);
            // A missing table marks the configuration as failed, yet the default table fills its
            // slot so customStartTable holds no null entries from failed loads.
            successfulConfiguration &= (rewardLootTable != null);

            if (rewardLootTable == null)
            {
                rewardLootTable = m_defaultTable;
            }
                        
            _spEventMatch.customStartTable[i]               = new RandomReward();
            _spEventMatch.customStartTable[i].table         = rewardLootTable;
        }

        // With no custom tables named, the match still gets exactly one start table, the default,
        // so customStartTable is never empty.
        if (_spEventMatch.customStartTable.Length == 0)
        {
            _spEventMatch.customStartTable               = new RandomReward[1];
            _spEventMatch.customStartTable[0]            = new RandomReward();
            _spEventMatch.customStartTable[0].table      = m_defaultTable;
        }

        _spEventMatch.fixedRewards = new List<RewardCollection.FixedRewardArray>();

        ConfigureFighterRestrictions(ref _spEventMatch, _singlePlayerEvent, _stage);

        _spEventMatch.scene                             = _stage.scene;
        _spEventMatch.canSurrender                      = true;
        _spEventMatch.multiChestsRewardProbability      = 1.0f;
        _spEventMatch.skillsAIDifficultyForEnemy        = _stage.aiSkillsDifficulty;
        _spEventMatch.returnMoney                       = true;
        _spEventMatch.recordReplay                      = false;
        _spEventMatch.canChangeCombatSpeed              = true;
        _spEventMatch.useDifficultyBalance              = _stage.useDifficultyBalance;
        _spEventMatch.difficultyBalance                 = _stage.difficultyBalance;
        // Stage and chain multipliers combine by product, e.g. a stage value of 1.2 and a chain
        // value of 1.5 give a powerModifier of 1.8; loot bonuses combine by sum, e.g. 2 and 3 give
        // 5.
        float powerTweakMultiplier                      = _stage.powerTweakModifier * _singlePlayerEvent.GetChainedMatch().powerTweakModifier;
        int lootModifier                                = _stage.extraLootForFixedRewards + _singlePlayerEvent.GetChainedMatch().extraLootForFixedRewards;
        _spEventMatch.powerModifier                     = powerTweakMultiplier;
        _spEventMatch.extraFixedRewardsLootMetaLevel    = lootModifier;
        _spEventMatch.stageIndex                        = _stageIndex;

        return successfulConfiguration;
    }

    /// <summary>
    /// Random matches use only the first entry of the stage's combats; any further combats are
    /// ignored on this path.
    /// </summary>
    private bool ConfigureRandomMatch(SinglePlayerEventMatch _singlePlayerEventMatch, SerializableChainedMatch.Stage _stage, /*can be empty*/string _eventSkinColorConfigOverride, int _hqLevel)
    {
        bool successfulConfiguration = true;

        RandomCombatMode combatMode = ScriptableObject.CreateInstance<RandomCombatMode>();
        _singlePlayerEventMatch.combatModeSO = combatMode;

        // A stage with no combats leaves both the preset name and the fighter list null, so the
        // preset loader has nothing to build and returns null with success still true.
        SerializableChainedMatch.StageCombat stageCombat = null;
        if (_stage.combats != null && _stage.combats.Length > 0)
        {
            stageCombat = _stage.combats[0];
        }

        string combatLevelPreset = null;
        SerializableChainedMatch.StageFighter[] stageFighters = null;
        if (stageCombat != null)
        {
            combatLevelPreset = stageCombat.combatPreset;
            if (stageCombat.stageFighters != null && stageCombat.stageFighters.Length > 0)
            {
                stageFighters = stageCombat.stageFighters;
            }
        }

        // Skin override priority is combat, then stage, then event; e.g. an empty combat override
        // and a stage override of "X" give "X" even if the event also sets one.
        string skinConfigColorOverride = null;
        if (stageCombat != null && string.IsNullOrEmpty(stageCombat.combatSkinConfigColorOverride) == false)
        {
            skinConfigColorOverride = stageCombat.combatSkinConfigColorOverride;
        }
        else if (string.IsNullOrEmpty(_stage.stageSkinConfigColorOverride) == false)
        {
            skinConfigColorOverride = _stage.stageSkinConfigColorOverride;
        }
        else if (string.IsNullOrEmpty(_eventSkinColorConfigOverride) == false)
        {
            skinConfigColorOverride = _eventSkinColorConfigOverride;
        }

        bool combatLevelConfigSuccessful = true;
        // The returned preset may be null when neither a preset name nor stage fighters were
        // given; it is assigned to enemiesPreset either way.
        CombatLevelPreset combatPreset = LoadAndConfigureCombatLevelPreset(stageFighters, combatLevelPreset, skinConfigColorOverride, out combatLevelConfigSuccessful);
        combatMode.enemiesPreset = combatPreset;        
        successfulConfiguration &= combatLevelConfigSuccessful;

        if (string.IsNullOrEmpty(_stage.trapPreset) == false)
        {
            // A single-element trap array is created whenever a trap name is given; a failed load
            // leaves a null entry and a false result.
            combatMode.trapsPresets = new ScenarioTrapPreset[1];
            ScenarioTrapPreset trapPreset = LoadTrapPreset(_stage.trapPreset);
            successfulConfiguration &= trapPreset != null;
            combatMode.trapsPresets[0] = trapPreset;
            if (trapPreset != null)
            {
                // Compatibility between the enemy preset and the trap preset is checked only when
                // the trap loaded; an incompatible pair fails the stage but both stay assigned.
                bool trapPresetCorrect = CombatLevelPreset.CheckCompatibility(combatMode.enemiesPreset, trapPreset);
                if (!trapPresetCorrect)
                {
                    successfulConfiguration = false;
                }
            }
        }

        // The modifier comes from the stage's position within its consecutive run and the
        // headquarters level; values of 0 and -1 leave powerModifier unchanged, anything else
        // scales it, e.g. 1.8 times 1.1 gives 1.98.
        float difficultyModifier = ConsecutiveMatchesTables.Instance.GetMatchDifficultyModifier(_stage.consecutiveStages, _hqLevel, _stage.indexInSequence);
        if (difficultyModifier != 0.0f && difficultyModifier != -1.0f)
        {
            _singlePlayerEventMatch.powerModifier *= difficultyModifier;
        }

        return successfulConfiguration;
    }

    /// <summary>
    /// Builds one RoundParameters per stage combat, each with its own enemy preset, power
    /// multiplier and loot bonus, plus a difficulty curve and survival or horde flags.
    /// </summary>
    private bool ConfigureRoundsMatch(SinglePlayerEventMatch _singlePlayerEventMatch, SerializableChainedMatch.Stage _stage, /*can be empty*/string _eventSkinColorConfigOverride, int _hqLevel)
    {
        bool successfulConfiguration = true;

        RoundsCombatMode combatMode = ScriptableObject.CreateInstance<RoundsCombatMode>();
        _singlePlayerEventMatch.combatModeSO = combatMode;

        if (string.IsNullOrEmpty(_stage.trapPreset) == false)
        {
            combatMode.trapsPresets = new ScenarioTrapPreset[1];
            ScenarioTrapPreset trapPreset = LoadTrapPreset(_stage.trapPreset);
            combatMode.trapsPresets[0] = trapPreset;
            successfulConfiguration &= trapPreset != null;
        }

        // ROUNDS_SURVIVAL sets survival and ROUNDS_HORDE sets infinite; plain ROUNDS sets neither.
        if (_singlePlayerEventMatch.mode == MatchMode.ROUNDS_SURVIVAL)
        {
            combatMode.survival = true;
        }
        else if (_singlePlayerEventMatch.mode == MatchMode.ROUNDS_HORDE)
        {
            combatMode.infinite = true;
        }

        int combatsCount = 0;
        // The rounds array is allocated only when combats exist; a plain ROUNDS stage with no
        // combats fails, while survival and horde stages without combats still succeed.
        if (_stage.combats != null && _stage.combats.Length > 0)
        {
            combatsCount = _stage.combats.Length;
            combatMode.rounds = new RoundParameters[combatsCount];
        }
        else if (combatMode.survival == false && combatMode.infinite == false)
        {
            successfulConfiguration = false;
        }

        for (int i = 0; i < combatsCount; i++)
        {
            SerializableChainedMatch.StageCombat stageCombat = _stage.combats[i];

            string combatLevelPreset = stageCombat.combatPreset;

            // Same combat, stage, event priority for skins as on the random path, evaluated
            // separately for each round.
            string skinConfigColorOverride = null;
            if (stageCombat != null && string.IsNullOrEmpty(stageCombat.combatSkinConfigColorOverride) == false)
            {
                skinConfigColorOverride = stageCombat.combatSkinConfigColorOverride;
            }
            else if(string.IsNullOrEmpty(_stage.stageSkinConfigColorOverride) == false)
            {
                skinConfigColorOverride = _stage.stageSkinConfigColorOverride;
            }
            else if(string.IsNullOrEmpty(_eventSkinColorConfigOverride) == false)
            {
                skinConfigColorOverride = _eventSkinColorConfigOverride;
            }

            bool combatLevelConfigSuccessful = true;
            SerializableChainedMatch.StageFighter[] stageFighters = stageCombat.stageFighters;
            // The first round whose preset fails to configure stops the loop and fails the stage;
            // rounds before it stay configured.
            CombatLevelPreset configuredPreset = LoadAndConfigureCombatLevelPreset(stageFighters, combatLevelPreset, skinConfigColorOverride, out combatLevelConfigSuccessful);
            if (combatLevelConfigSuccessful == false)
            {
                successfulConfiguration = false;
                break;
            }

            combatMode.rounds[i] = new RoundParameters();
            combatMode.rounds[i].enemiesPreset              = configuredPreset;
            combatMode.rounds[i].powerTweakModifier         = stageCombat.powerTweakModifier;

            // A round multiplier of 0 is read as unset and becomes 1.0 before scaling, e.g. 0
            // becomes 1.0 and, with a modifier of 1.25, ends at 1.25.
            if(combatMode.rounds[i].powerTweakModifier == 0.0f)
            {
                combatMode.rounds[i].powerTweakModifier = 1.0f;
            }

            // Unlike the random path, the modifier here uses the stage's own combat count as the
            // run length and the round index as the position.
            float difficultyModifier                        = ConsecutiveMatchesTables.Instance.GetMatchDifficultyModifier(combatsCount, _hqLevel, i);
            if(difficultyModifier != 0.0f && difficultyModifier != -1.0f)
            {
                combatMode.rounds[i].powerTweakModifier *= difficultyModifier;
            }

            combatMode.rounds[i].extraLootForFixedRewards   = stageCombat.lootTweakModifier;
        }

        CurveScriptableObject difficultyCurve = null;
        // A named curve that fails to load fails the stage and leaves the curve null; the default
        // curve is used only when no name is given.
        if (string.IsNullOrEmpty(_stage.roundsDifficultyCurve) == false)
        {
            difficultyCurve = LoadDifficultyCurveForRounds(_stage.roundsDifficultyCurve);

            if (difficultyCurve == null)
            {
                successfulConfiguration = false;
            }
        }
        else
        {
            difficultyCurve = m_defaultDifficultyCurveForRonds;
        }

        combatMode.difficultyCurve = difficultyCurve;

        // Rounds matches grant their fixed rewards even when the player loses.
        _singlePlayerEventMatch.giveFixedRewardsWhenLose = true;

        return successfulConfiguration;
    }

    /// <summary>
    /// Returns a copy of the named preset when one loads; otherwise, if stage fighters are given, a
    /// new preset with one random-position slot per fighter; otherwise null. Per-fighter overrides
    /// are then applied to whichever preset was produced.
    /// </summary>
    private CombatLevelPreset LoadAndConfigureCombatLevelPreset(SerializableChainedMatch.StageFighter[] _stageFighters, string _stageCombatPreset, string _stageSkinConfigOverride, out bool _configurationSuccessful)
    {  
        CombatLevelPreset combatLevelPreset = null;
        _configurationSuccessful = true;

        if (string.IsNullOrEmpty(_stageCombatPreset) == false)
        {
            // An empty name skips loading without failing; a name that loads nothing fails, but a
            // dynamic preset can still be built from stage fighters below.
            combatLevelPreset = LoadAndCopyCombatLevelPreset(_stageCombatPreset);
            _configurationSuccessful &= combatLevelPreset != null;
        }

        int fightersCount = 0;

        if (combatLevelPreset == null && _stageFighters != null && _stageFighters.Length > 0)
        {
            // Each generated slot accepts any fighter type and has a skin override loaded from the
            // stage skin name when one is given.
            combatLevelPreset               = ScriptableObject.CreateInstance<CombatLevelPreset>();
            combatLevelPreset.name          = "DynamicallyCreated_CombatLevelPreset";
            fightersCount                   = _stageFighters == null ? DEFAULT_FIGHTERS_QUANTITY : _stageFighters.Length;
            combatLevelPreset.fighterPositions = new List<CombatLevelPreset.FighterPosition>();
            for (int i = 0; i < fightersCount; i++)
            {
                combatLevelPreset.fighterPositions.Add(new CombatLevelPreset.FighterPosition());
                combatLevelPreset.fighterPositions[i].type              = FighterTypes.ALL;
                if (string.IsNullOrEmpty(_stageSkinConfigOverride) == false)
                {
                    SkinConfigScriptableObject skinConfig = LoadSkinConfigForColorOverride(_stageSkinConfigOverride);
                    combatLevelPreset.fighterPositions[i].skinColorConfigOverride = skinConfig;
                    _configurationSuccessful &= skinConfig != null;
                }
            }

            combatLevelPreset.randomPositions = true;
        }
        else if(combatLevelPreset != null)
        {
            // For a loaded preset the loop below covers all of its positions; stage fighters
            // beyond that count are not used.
            fightersCount = combatLevelPreset.fighterPositions.Count;
        }


        for (int fighterIndex = 0; fighterIndex < fightersCount; fighterIndex++)
        {
            CombatLevelPreset.FighterPosition configuredFighter = combatLevelPreset.fighterPositions[fighterIndex];
            SerializableChainedMatch.StageFighter stageFighter = null;
            // Overrides apply only to slots that have a matching stage fighter marked
            // useThisAndNotFromPreset; other slots keep the preset's values apart from the skin
            // step below.
            if (_stageFighters != null && _stageFighters.Length > fighterIndex && _stageFighters[fighterIndex].useThisAndNotFromPreset == true)
            {
                stageFighter = _stageFighters[fighterIndex];

                // Each override applies only when its flag is set; a requested fighter preset that
                // is unnamed or fails to load fails the configuration and leaves the existing
                // preset in place.
                if (stageFighter.overrideFighterPreset)
                {
                    FighterPresetSO fighterPresetToUplaod = null;
                    if (string.IsNullOrEmpty(stageFighter.fighterPreset) == false)
                    {
                        fighterPresetToUplaod = LoadFighterPreset(stageFighter.fighterPreset);
                    }

                    _configurationSuccessful &= fighterPresetToUplaod != null;

                    if (fighterPresetToUplaod != null)
                    {
                        configuredFighter.fighterPreset = fighterPresetToUplaod;
                    }                    
                }

                if (stageFighter.overrideFighterType)
                {
                    configuredFighter.type = stageFighter.fighterTypeOverride;
                }

                if (stageFighter.overrideIsABoss)
                {
                    configuredFighter.isBoss = stageFighter.isBoss;
                }

                if (stageFighter.overrideScale)
                {
                    configuredFighter.fighterScale = stageFighter.scaleOverride;
                }

                // The skill arrays are replaced, not merged, so the preset's own skills are
                // dropped; each named skill is loaded through FighterManager, with the second
                // argument selecting passive (true) or active (false).
                if (stageFighter.overrideActiveSkills && stageFighter.activeSkillsOverride != null && stageFighter.activeSkillsOverride.Length > 0)
                {                    
                    configuredFighter.activeSkills = new ActiveSkillSO.ActiveSkillSOSerializable[stageFighter.activeSkillsOverride.Length];
                    for (int activeSkillIndex = 0; activeSkillIndex < stageFighter.activeSkillsOverride.Length; activeSkillIndex++)
                    {
                        string skillName = stageFighter.activeSkillsOverride[activeSkillIndex];

                        if(string.IsNullOrEmpty(skillName))
                        {
                            _configurationSuccessful = false;
                            continue;
                        }

                        configuredFighter.activeSkills[activeSkillIndex] = new ActiveSkillSO.ActiveSkillSOSerializable();
                        ActiveSkillSO skillToUpload = FighterManager.Instance.LoadSkill(skillName, false) as ActiveSkillSO;
                        _configurationSuccessful &= skillToUpload != null;
                        configuredFighter.activeSkills[activeSkillIndex].skill = skillToUpload;
                        configuredFighter.activeSkills[activeSkillIndex].skillLevel = -1;
                    }
                }

                if (stageFighter.overridePassiveSkills && stageFighter.passiveSkillsOverride != null && stageFighter.passiveSkillsOverride.Length > 0)
                {                   
                    configuredFighter.passiveSkills = new PassiveSkillSO.PassiveSkillSOSerializable[stageFighter.passiveSkillsOverride.Length];
                    for (int passiveSkillIndex = 0; passiveSkillIndex < stageFighter.passiveSkillsOverride.Length; passiveSkillIndex++)
                    {
                        string skillName = stageFighter.passiveSkillsOverride[passiveSkillIndex];

                        if (string.IsNullOrEmpty(skillName))
                        {
                            _configurationSuccessful = false;
                            continue;
                        }

                        configuredFighter.passiveSkills[passiveSkillIndex] = new PassiveSkillSO.PassiveSkillSOSerializable();
                        PassiveSkillSO skillToUpload = (PassiveSkillSO)FighterManager.Instance.LoadSkill(skillName, true);
                        _configurationSuccessful &= skillToUpload != null;
                        configuredFighter.passiveSkills[passiveSkillIndex].skill = skillToUpload;
                        configuredFighter.passiveSkills[passiveSkillIndex].skillLevel = -1;
                    }
                }

                if (stageFighter.overrideName && string.IsNullOrEmpty(stageFighter.nameOverride) == false)
                {
                    configuredFighter.nameOverride = stageFighter.nameOverride;
                }
            }

            // Fighter skin override wins over the stage-level name; when neither is set the slot
            // keeps whatever skin override the preset already had.
            string skinColorConfigOverride = null;
            if (stageFighter != null && stageFighter.overrideSkinColorConfig && string.IsNullOrEmpty(stageFighter.skinConfigColorOverride) == false)
            {
                skinColorConfigOverride = stageFighter.skinConfigColorOverride;
            }
            else if (string.IsNullOrEmpty(_stageSkinConfigOverride) == false)
            {
                skinColorConfigOverride = _stageSkinConfigOverride;
            }

            if (string.IsNullOrEmpty(skinColorConfigOverride) == false)
            {
                configuredFighter.skinColorConfigOverride = LoadSkinConfigForColorOverride(skinColorConfigOverride);
                _configurationSuccessful &= configuredFighter.skinColorConfigOverride != null;
            }                       
        }

        return combatLevelPreset;
    }


    /// <summary>
    /// Each loader builds a Resources path from its folder constant and name, e.g. "Basic" becomes
    /// "LootTables/InitialTable/Basic" when the absolute flag is off, and returns null when
    /// Resources.Load finds nothing.
    /// </summary>
    public GameObject LoadRandomRewardLootTable(string _tableName)
    {
        string tablePath = null;

        if (absoluteLootTablesFolder)
        {
            tablePath = string.Format("{0}", _tableName);
        }
        else
        {
            tablePath = string.Format("{0}{1}", LOOT_TABLES_RESOURCES_FOLDER, _tableName);
        }

        return Resources.Load<GameObject>(tablePath);
    }

    /// <summary>
    /// The loaded asset is cloned with Instantiate so the per-fighter overrides applied later
    /// change the copy rather than the asset Resources.Load returned.
    /// </summary>
    public CombatLevelPreset LoadAndCopyCombatLevelPreset(string _combatLevelPresetName)
    {
        CombatLevelPreset formattedCombatLevelPreset = null;
        string combatLevelPresetPath = null;

        if (absoluteCombatresetsFolder)
        {
            combatLevelPresetPath = string.Format("{0}", _combatLevelPresetName);
        }
        else
        {
            combatLevelPresetPath = string.Format("{0}{1}", COMBAT_PRESETS_RESOURCES_FOLDER, _combatLevelPresetName);
        }

        formattedCombatLevelPreset = Resources.Load<CombatLevelPreset>(combatLevelPresetPath);
        if (formattedCombatLevelPreset != null)
        {
            formattedCombatLevelPreset = Instantiate(formattedCombatLevelPreset);
        }

        return formattedCombatLevelPreset;
    }

    public ScenarioTrapPreset LoadTrapPreset(string _trapPresetName)
    {
        string trapPresetPath = null;

        if (absoluteTrapPresetsFolder)
        {
            trapPresetPath = string.Format("{0}", _trapPresetName);
        }
        else
        {
            trapPresetPath = string.Format("{0}{1}", TRAPS_PRESETS_RESOURCES_FOLDER, _trapPresetName);
        }

        return Resources.Load<ScenarioTrapPreset>(trapPresetPath);
    }

    public FighterPresetSO LoadFighterPreset(string _fighterPresetName)
    {
        string fighterPresetPath = null;

        if (absoluteFighterPresetsFolder)
        {
            fighterPresetPath = string.Format("{0}", _fighterPresetName);
        }
        else
        {
            fighterPresetPath = string.Format("{0}{1}", FIGHTER_PRESETS_RESOURCES_FOLDER, _fighterPresetName);
        }

        return Resources.Load<FighterPresetSO>(fighterPresetPath);
    }

    public SkinConfigScriptableObject LoadSkinConfigForColorOverride(string _skinConfigPresetName)
    {
        string skinConfigPath = null;

        if (absoluteSkinConfigsfolder)
        {
            skinConfigPath = string.Format("{0}", _skinConfigPresetName);
        }
        else
        {
            skinConfigPath = string.Format("{0}{1}", SKIN_CONFIGS_RESOURCES_FOLDER, _skinConfigPresetName);
        }

        return Resources.Load<SkinConfigScriptableObject>(skinConfigPath);
    }

    /// <summary>
    /// Unlike the other loaders there is no absolute-path flag here; the curve name is always
    /// prefixed with the round-matches folder.
    /// </summary>
    public CurveScriptableObject LoadDifficultyCurveForRounds(string _difficultyCurveName)
    {

        return Resources.Load<CurveScriptableObject>(string.Format("{0}{1}", DIFFICULTY_CURVE_RESOURCES_FOLDER, _difficultyCurveName));
    }



    /// <summary>
    /// Stage restrictions replace the event's when non-empty; the result keeps every ALL entry,
    /// keeps other types only when unlocked at the current headquarters level, and adds every other
    /// enum type missing from the list with quantity 0. With no restrictions anywhere the match
    /// field is left untouched.
    /// </summary>
    public void ConfigureFighterRestrictions(ref SinglePlayerEventMatch _baseMatch, SerializableLiveMatchesFixed _singlePlayerEvent, SerializableChainedMatch.Stage _stage)
    {
        FighterClassRestrictionsSV[] restrictions = null;

        //Check if a restriction is overwritten.
        if (_stage.fighterClassRestrictions != null && _stage.fighterClassRestrictions.Length > 0)
        {
            restrictions = _stage.fighterClassRestrictions;
        }
        else if (_singlePlayerEvent.GetFightersRestrictions() != null && _singlePlayerEvent.GetFightersRestrictions().Length > 0)
        {
            restrictions = _singlePlayerEvent.GetFightersRestrictions();
        }

        //Check if any restrictions must be applied.
        if (restrictions != null)
        {
            //Retrieve headquarters level for checking they are valid.
            int headquartersLevel = 0;
            // Only the first building with the headquarters name is read; with none found the
            // level stays 0, so only types whose unlock level is 0 or below pass.
            BuildingData[] headquarter = GameFSM.gameData.GetBuildingsByName(HQ_BUILDING_NAME);
            if (headquarter != null && headquarter.Length > 0)
            {
                headquartersLevel = headquarter[0].level;
            }

            List<FighterClassRestrictionsSV> configuredRestrictions = new List<FighterClassRestrictionsSV>();
            for (int i = 0; i < restrictions.Length; i++)
            {
                FighterClassRestrictionsSV restriction = restrictions[i];
                
                if (restriction.fighterType == FighterTypes.ALL)
                {
                    //Don't restrict this fighter type.
                    FighterClassRestrictionsSV configuredRestriction = FighterClassRestrictionsSV.CreateRestriction(restriction.fighterType, restriction.quantity);
                    configuredRestrictions.Add(configuredRestriction);
                    continue;
                }

                //Check HQ level requirements.
                int unlockLevel = FighterManager.Instance.GetFighterHqUnlockLevel(restriction.fighterType);
                // For example, at headquarters level 2 a type unlocking at 1 keeps its quantity,
                // while one unlocking at 4 is dropped here and then re-added with quantity 0 by
                // the loop below.
                if (unlockLevel <= headquartersLevel)
                {
                    configuredRestrictions.Add(FighterClassRestrictionsSV.CreateRestriction(restriction.fighterType, restriction.quantity));
                }
            }

            //Add other fighter types that aren't specified on the list as restricting types.
            System.Array fighterTypes = Enum.GetValues(typeof(FighterTypes));
            for(int i = 0; i < fighterTypes.Length; i++)
            {
                FighterTypes fighterType = (FighterTypes)fighterTypes.GetValue(i);
                FighterClassRestrictionsSV restrictionForUndefinedFighterType = FighterClassRestrictionsSV.CreateRestriction(fighterType, 0);
                if (fighterType == FighterTypes.ALL)
                {
                    continue;//Skip check for this type.
                }

                // Fills the gaps so every fighter type other than ALL appears exactly once unless
                // the input list itself repeated a type.
                if (configuredRestrictions.Exists(x => (x.fighterType == fighterType)) == false)
                {
                    configuredRestrictions.Add(restrictionForUndefinedFighterType);
                }
            }

            _baseMatch.fighterClassRestrictions = configuredRestrictions.ToArray();
        }
    }

    /// <summary>
    /// Names the match "{stageIndex}_{matchMode}_{eventId}", e.g. "2_ROUNDS_" followed by the event
    /// id, which requires LiveEventManager to have a current event when this runs.
    /// </summary>
    private SinglePlayerEventMatch CreateSinglePlayerEventMatch(int _stageIndex, SerializableChainedMatch.Stage _stage)
    {
        SinglePlayerEventMatch singlePlayerEventMatch = ScriptableObject.CreateInstance<SinglePlayerEventMatch>();
        singlePlayerEventMatch.name = string.Format("{0}_{1}_{2}", _stageIndex, _stage.matchMode, LiveEventManager.Instance.currentEvent.GetId());
        singlePlayerEventMatch.type = MatchTypes.SINGLE_PLAYER_EVENT;

        return singlePlayerEventMatch;
    }
}

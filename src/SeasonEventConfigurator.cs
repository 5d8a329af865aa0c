#if UNITY_EDITOR

using UnityEditor;

#endif

using DG.Tweening;
using DRAVOLIN;
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scriptable object that configures a SinglePlayerEvent from a season event.
/// </summary>
public class SeasonEventConfigurator : ScriptableObject
{
    //---------------------------------------------------------------------/
    // Consts & Enums
    //---------------------------------------------------------------------/
    private const float ROUND_EFFORT_MULTIPLIER = 0.50f;
    private const float RANDOM_MATCH_EFFORT_MULTIPLIER = 1.0f;

    //---------------------------------------------------------------------/
    // Public Attributes
    //---------------------------------------------------------------------/
    /// <summary>
    /// Reference to the single player event configurator that standardizes single player events.
    /// </summary>
    public SinglePlayerEventConfigurator singlePlayerEventConfigurator = null;

    /// <summary>
    /// Generated SPE.
    /// </summary>
    public SerializableSinglePlayerEvent generatedSinglePlayerEvent = null;

    /// <summary>
    /// Tutorial stage that needs to be complete before seeing season events.
    /// </summary>
    public TutorialConsumableStage tutorialToBeCompletedBeforeSeasonEvents;

    /// <summary>
    /// Template of a season event that will be parsed in order to generate a SPE.
    /// </summary>
    public SerializableSeasonEvent seasonEventTemplate = new SerializableSeasonEvent();

    //---------------------------------------------------------------------/
    // Methods
    //---------------------------------------------------------------------/
    /// <summary>
    /// Configures several data from the season event.
    /// </summary>
    /// <param name="_seasonEvent">Season event to configure.</param>
    /// <returns>true if success, false otherwise.</returns>
    public bool ConfigureEvent(ref SerializableSeasonEvent _seasonEvent)
    {
        bool result = true;

        bool configuredDates = _seasonEvent.ConfigureDates();
        result &= configuredDates;

        bool configuredAssets = _seasonEvent.ConfigureAssets();
        result &= configuredAssets;

        if (result)
        {
            // We only choose stages if we can be previewed or we have starte d
            if (_seasonEvent.CanBePreviewed() || _seasonEvent.HasStarted())
            {
                // First we seed randomness with a day seed in order to have a return to the same scenario for 24 hours
                ConfigureSeed(_seasonEvent);

                // Then we configure the combats that will be used in the single player event
                var combatsPerDay = GetDailyCombatsRaffle(_seasonEvent);

                // Generate a raw single player event object
                var generatedSPE = GenerateSinglePlayerEvent(_seasonEvent);

                // Fill the SPE stages from the combats
                FillSinglePlayerEventStages(combatsPerDay, generatedSPE, _seasonEvent);

                string seasonEventWatched = generatedSPE.GetId();
                int hqLevel = 19;

                if (GameFSM.gameData != null)
                {
                    hqLevel = GameFSM.gameData.GetHqLevel();
                    if (GameFSM.gameData.IsEventAlreadyAdded(seasonEventWatched))
                    {
                        LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(seasonEventWatched);
                        hqLevel = liveEventData.playerHqLevelWhenJoined;
                    }
                }

                result &= singlePlayerEventConfigurator.ConfigureEvent(generatedSPE, hqLevel);

                // If the generation was a success...
                if (result)
                {
                    // Customize the generated event
                    CustomizeGeneratedSinglePlayerEvent(combatsPerDay, generatedSPE, _seasonEvent);
                }

                generatedSinglePlayerEvent = generatedSPE;

                ResetSeed();
            }
        }

        return result;
    }

    /// <summary>
    /// Select randomly the combats of this day, oring by weight and accoring to the max effort per day.
    /// </summary>
    private List<CombatModeSO> GetDailyCombatsRaffle(SerializableSeasonEvent _seasonEvent)
    {
        var dailyCombats = new List<CombatModeSO>();

        var combatWeights = new float[_seasonEvent.SeasonCombats.availableCombats.Length];
        string sCombatWeights = string.Empty;
        for (int i = 0; i < combatWeights.Length; ++i)
        {
            combatWeights[i] = _seasonEvent.SeasonCombats.availableCombats[i].weight;
            sCombatWeights += "[" + _seasonEvent.SeasonCombats.availableCombats[i].combatMode.name + " " + combatWeights[i] + "]";
        }

        int effortPerDay = _seasonEvent.dailyCombats;
        float currentEffort = 0;

        int iteractionsRemaining = 300;

        while (currentEffort < effortPerDay && iteractionsRemaining > 0)
        {
            --iteractionsRemaining;

            var seedId = GetSeedId(_seasonEvent);
            var weightIndex = DependentRandom.instance.WhatProcked(seedId, combatWeights, false);

            var tempCombatMode = _seasonEvent.SeasonCombats.availableCombats[weightIndex].combatMode;

            float tempCombatEffort = GetCombatEffort(tempCombatMode);
            if (currentEffort + tempCombatEffort > (effortPerDay + 1))
            {
                continue;
            }

            dailyCombats.Add(tempCombatMode);
            currentEffort += tempCombatEffort;
        }

        return dailyCombats;
    }

    /// <summary>
    /// Generate a raw SPE with generic data taken from the season event.
    /// </summary>
    private SerializableSinglePlayerEvent GenerateSinglePlayerEvent(SerializableSeasonEvent _seasonEvent)
    {
        var singlePlayerEvent = new SerializableSinglePlayerEvent();

        singlePlayerEvent.id = _seasonEvent.GetId();
        singlePlayerEvent.developerNotes = _seasonEvent.developerNotes;
        singlePlayerEvent.previewDateString = _seasonEvent.previewDateString;
        singlePlayerEvent.startDateString = _seasonEvent.startDateString;
        singlePlayerEvent.endDateString = _seasonEvent.endDateString;
        singlePlayerEvent.previewDate = _seasonEvent.previewDate;
        singlePlayerEvent.expiredDate = _seasonEvent.expiredDate;
        singlePlayerEvent.titleKey = _seasonEvent.titleKey;
        singlePlayerEvent.descriptionKey = _seasonEvent.descriptionKey;
        singlePlayerEvent.fixedSeed = GetSeed(_seasonEvent);
        singlePlayerEvent.imgUrl = _seasonEvent.imgUrl;
        singlePlayerEvent.cityButtonPrefabPath = _seasonEvent.themeCityButtonPrefabPath;
        singlePlayerEvent.worldMapPrefabPath = _seasonEvent.themeWorldMapPrefabPath;

        return singlePlayerEvent;
    }

    /// <summary>
    /// Fill the stages of the raw SPE with specific combats from the season event.
    /// </summary>
    private void FillSinglePlayerEventStages(
        List<CombatModeSO> _dailyCombats,
        SerializableSinglePlayerEvent _singlePlayerEvent,
        SerializableSeasonEvent _seasonEvent)
    {
        var chainedMatch = new SerializableChainedMatch();
        chainedMatch.chainedType = ChainedType.SEASON;

        chainedMatch.stages = new SerializableChainedMatch.Stage[_dailyCombats.Count];
        for (int i = 0; i < _dailyCombats.Count; ++i)
        {
            var stage = new SerializableChainedMatch.Stage();

            var combatMode = _dailyCombats[i];

            var type = combatMode.GetType();

            var stageCombats = null as SerializableChainedMatch.StageCombat[];
            var matchMode = MatchMode.DEFAULT;
            var preset = null as string;
            var trapIndex = 0;

            if (type == typeof(RandomCombatMode))
            {
                var combatModeRandomMatch = (combatMode as RandomCombatMode);
                stageCombats = GenerateRandomStageCombat(combatModeRandomMatch, _seasonEvent);
                matchMode = MatchMode.RANDOM;

                var trapPreset = combatModeRandomMatch.GetRandomTrapPreset(out trapIndex);
                if (trapPreset != null)
                {
                    preset = trapPreset.name;
                }
            }
            else if (type == typeof(RoundsCombatMode))
            {
                var combatModeRoundsMatch = (combatMode as RoundsCombatMode);
                stageCombats = GenerateRoundsStageCombat(combatModeRoundsMatch, _seasonEvent);
                matchMode = MatchMode.ROUNDS;
                var trapPreset = combatModeRoundsMatch.GetRandomTrapPreset(out trapIndex);
                if (trapPreset != null)
                {
                    preset = trapPreset.name;
                }
            }

            stage.matchMode = matchMode;
            stage.difficulty = MatchDifficulties.NORMAL;
            stage.useDifficultyBalance = false;
            stage.scene = _seasonEvent.scenario;
            stage.trapPreset = preset;
            stage.isCheckpoint = false;
            stage.combats = stageCombats;
            stage.hasSpecialReward = false;
            stage.isCheckpoint = true;

            stage.customLootTables = new string[] { _seasonEvent.startTablePath };
            stage.extraFixedRewards = _seasonEvent.extraFixedRewardsSeasonEventMatches;
            stage.fighterClassRestrictions = new FighterClassRestrictionsSV[0];

            var skinConfigColorOverride = _seasonEvent.GetRandomSkinConfig();
            if (skinConfigColorOverride != null)
            {
                stage.stageSkinConfigColorOverride = string.Format("{0}{1}", _seasonEvent.fighterSkinsPath, skinConfigColorOverride.name);
            }

            chainedMatch.stages[i] = stage;
        }

        _singlePlayerEvent.chainedMatches = chainedMatch;
    }

    /// <summary>
    /// Fill a random combat mode raw object with the season events data.
    /// </summary>
    private SerializableChainedMatch.StageCombat[] GenerateRandomStageCombat(
        RandomCombatMode _combatModeRandomMatch,
        SerializableSeasonEvent _seasonEvent)
    {
        var stageCombatsRandomMatch = new SerializableChainedMatch.StageCombat[1];
        var stageCombatRandomMatch = new SerializableChainedMatch.StageCombat();

        stageCombatRandomMatch.combatPreset = null;
        stageCombatRandomMatch.stageFighters = GenerateCombatFighters(_combatModeRandomMatch.enemiesPreset, _seasonEvent);

        stageCombatsRandomMatch[0] = stageCombatRandomMatch;

        return stageCombatsRandomMatch;
    }

    /// <summary>
    /// Fill a rounds combat mode raw object with the season events data.
    /// </summary>
    private SerializableChainedMatch.StageCombat[] GenerateRoundsStageCombat(
        RoundsCombatMode _combatModeRoundsMatch,
        SerializableSeasonEvent _seasonEvent)
    {
        var stageCombatsRoundMatch = new SerializableChainedMatch.StageCombat[_combatModeRoundsMatch.rounds.Length];

        for (int i = 0; i < _combatModeRoundsMatch.rounds.Length; ++i)
        {
            var stageCombatRoundMatch = new SerializableChainedMatch.StageCombat();
            var combatRound = _combatModeRoundsMatch.rounds[i];
            stageCombatRoundMatch.stageFighters = GenerateCombatFighters(combatRound.enemiesPreset, _seasonEvent);

            stageCombatsRoundMatch[i] = stageCombatRoundMatch;
        }

        return stageCombatsRoundMatch;
    }

    /// <summary>
    /// Fill the fighter object raw with the season event data.
    /// </summary>
    private SerializableChainedMatch.StageFighter[] GenerateCombatFighters(CombatLevelPreset _combatPreset, SerializableSeasonEvent _seasonEvent)
    {
        var stageFighter = new SerializableChainedMatch.StageFighter[_combatPreset.fighterPositions.Count];

        for (int i = 0; i < stageFighter.Length; ++i)
        {
            var stageFigher = new SerializableChainedMatch.StageFighter();
            var fighter = _combatPreset.fighterPositions[i];

            // Use this
            stageFigher.useThisAndNotFromPreset = true;

            // Override Fighter Preset
            stageFigher.overrideFighterPreset = true;
            stageFigher.fighterPreset = _seasonEvent.fighterPresetsPath + fighter.fighterPreset.name;

            // Override Name
            stageFigher.overrideName = true;

            string randomName = _seasonEvent.GetRandomFighterName();

            if (!string.IsNullOrEmpty(randomName))
            {
                stageFigher.nameOverride = randomName;
            }

            // Override Fighter Type
            stageFigher.overrideFighterType = true;
            stageFigher.fighterTypeOverride = fighter.type;

            // Override isBoss
            stageFigher.overrideIsABoss = true;
            stageFigher.isBoss = fighter.isBoss;

            // Override Scale
            stageFigher.overrideScale = true;
            stageFigher.scaleOverride = fighter.fighterScale;

            stageFighter[i] = stageFigher;
        }

        return stageFighter;
    }

    private void CustomizeGeneratedSinglePlayerEvent(List<CombatModeSO> _dailyCombats, SerializableSinglePlayerEvent _singlePlayerEvent, SerializableSeasonEvent _seasonEvent)
    {
        // If not null the first json has to be played
        if (tutorialToBeCompletedBeforeSeasonEvents != null)
        {
            var newPreRequirement = new SerializableSinglePlayerEvent.PreRequiremenets();
            newPreRequirement.preRequirementType = SerializableSinglePlayerEvent.PreRequirementsTypes.TUTORIAL_COMPLETED;
            newPreRequirement.preRequirementText = tutorialToBeCompletedBeforeSeasonEvents.GetType().ToString();

            if (_singlePlayerEvent.privatePreRequeriemtns == null)
            {
                _singlePlayerEvent.privatePreRequeriemtns = new SerializableSinglePlayerEvent.PreRequiremenets[1] { newPreRequirement };
            }
            else
            {
                Array.Resize(ref _singlePlayerEvent.privatePreRequeriemtns, _singlePlayerEvent.privatePreRequeriemtns.Length + 1);
                _singlePlayerEvent.privatePreRequeriemtns[_singlePlayerEvent.privatePreRequeriemtns.Length - 1] = newPreRequirement;
            }
        }

        for (int i = 0; i < _dailyCombats.Count; ++i)
        {
            var match = _singlePlayerEvent.GetStageBaseMatch(i);
            match.useCombatFighterScales = true;
        }
    }

    /// <summary>
    /// Return the seed id.
    /// </summary>
    private string GetSeedId(SerializableSeasonEvent _seasonEvent)
    {
        return string.Format("SeasonEvent_{0}", _seasonEvent.GetId());
    }

    /// <summary>
    /// Gets the added seed.
    /// </summary>
    public int GetSeed(SerializableSeasonEvent _seasonEvent)
    {
        var days = _seasonEvent.GetCurrentDayIndex();
        var seed = _seasonEvent.fixedSeed + days * 999999;

        return seed;
    }

    /// <summary>
    /// Configures the seed according to the event and today's date.
    /// </summary>
    private void ConfigureSeed(SerializableSeasonEvent _seasonEvent)
    {
        int seed = GetSeed(_seasonEvent);

        UnityEngine.Random.InitState(seed);
        string seedId = GetSeedId(_seasonEvent);
        DependentRandom.seedID = seedId;
        CombatRandom.SetSeed(seedId, (uint)seed, "SeasonEventConfigurator");
    }

    /// <summary>
    /// Resets seed to default for preventing problems.
    /// </summary>
    private void ResetSeed()
    {
        UnityEngine.Random.InitState((int)System.DateTime.UtcNow.Ticks);
    }

    private float GetCombatEffort(CombatModeSO _comabatModeSo)
    {
        var result = RANDOM_MATCH_EFFORT_MULTIPLIER;
        var type = _comabatModeSo.GetType();

        if (type == typeof(RandomCombatMode))
        {
            result = RANDOM_MATCH_EFFORT_MULTIPLIER;
        }
        else if (type == typeof(RoundsCombatMode))
        {
            var roundsMode = _comabatModeSo as RoundsCombatMode;
            result = roundsMode.rounds.Length * ROUND_EFFORT_MULTIPLIER;
        }

        return result;
    }
}

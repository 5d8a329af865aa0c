/*
 * Builds one day's randomized chained match for a live event and passes it to the fixed-match
 * configurator. ConfigureEvent stores the event, then checks its assets and tag. On success it
 * seeds the random sources from the event's fixed seed and the current day index, and raffles
 * combat modes by weight until their summed effort reaches the daily target. Each chosen mode
 * becomes a stage with fighters, a trap preset, a loot table and a skin. It also picks the HQ
 * level to pass on, and resets saved event progress when the stored day differs from today. After
 * the fixed configurator rebuilds the match, UnityEngine.Random is reseeded from the clock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LiveMatchesRandomConfigurator : ScriptableObject
{
    /// <summary>
    /// Effort of a rounds combat per round, so a three-round combat counts as 1.5 toward the daily
    /// target.
    /// </summary>
    private const float ROUND_EFFORT_MULTIPLIER = 0.5f;
    /// <summary>
    /// Effort of a random combat, and also the fallback for any combat type GetCombatEffort does
    /// not match.
    /// </summary>
    private const float RANDOM_MATCH_EFFORT_MULTIPLIER = 1f;
    /// <summary>
    /// Key in the event's extra data that stores the day index this event was last configured for.
    /// </summary>
    private const string LAST_PLAYED_DAY = "PLAYED_DAY";
    [SerializeField] private LiveMatchesFixedConfigurator fixedConfigurator;
    public SerializableLiveMatchesRandom matches;

    /// <summary>
    /// Event from the last ConfigureEvent call. GetSeed reads it, so ConfigureEvent must run before
    /// any outside call to GetSeed.
    /// </summary>
    private SerializableLiveEvent m_liveEvent;

    /// <summary>
    /// Returns false and a null match when asset configuration fails or the event tag is empty.
    /// ConfigureAssets is called before the tag test, so it runs even for an untagged event. On
    /// success the match passed out is the one produced by fixedConfigurator, and the return value
    /// reflects only the asset and tag checks.
    /// </summary>
    public bool ConfigureEvent(
        SerializableLiveMatchesRandom liveMatches,
        SerializableLiveEvent liveEvent,
        out SerializableChainedMatch chainedMatch)
    {
        var configureSuccess = true;

        m_liveEvent = liveEvent;

        var assetsConfigured = liveMatches.ConfigureAssets();
        if (string.IsNullOrEmpty(liveEvent.GetTag()))
        {
            configureSuccess = false;
        }

        configureSuccess &= assetsConfigured;

        if (configureSuccess)
        {
            // Seeding comes first because the raffle below draws through DependentRandom under the
            // seed id set here, and GetSeed depends on the current day.
            ConfigureSeed(liveMatches);

            var dailyCombats = GetDailyCombatsRaffle(liveMatches);

            chainedMatch = GetRandomChainedMatch(dailyCombats, liveMatches);
            // Fallback HQ level, used when no game data is available.
            int hqLevel = 19;
            if (GameFSM.gameData != null)
            {
                hqLevel = GameFSM.gameData.GetHqLevel();
                // For an event the player already joined, the HQ level recorded at join time
                // replaces the current one.
                if (GameFSM.gameData.IsEventAlreadyAdded(liveEvent.GetEventDataID()))
                {
                    LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(liveEvent.GetEventDataID());
                    hqLevel = liveEventData.playerHqLevelWhenJoined;
                    int currentDayIndex = liveMatches.GetCurrentDayIndex(m_liveEvent);
                    // First configuration of this saved event: today's index is recorded without
                    // touching progress.
                    if (!liveEventData.HasExtraData(LAST_PLAYED_DAY))
                    {
                        liveEventData.RegisterExtraData(LAST_PLAYED_DAY, currentDayIndex.ToString());
                    }
                    else
                    {
                        int lastPlayeddayID = 0;
                        // If parsing fails, TryParse leaves lastPlayeddayID at 0, and that 0 is
                        // compared like a real day index.
                        bool extraDataParsed = int.TryParse(liveEventData.GetExtraData(LAST_PLAYED_DAY), out lastPlayeddayID);
                        // A new day restarts the event: the HQ level is re-captured from the
                        // current one, and snapshot data, completion and stage index are cleared
                        // before the new day is stored.
                        if (currentDayIndex != lastPlayeddayID)
                        {
                            liveEventData.SetHqLevelForThisEvent(GameFSM.gameData.GetHqLevel());
                            hqLevel = GameFSM.gameData.GetHqLevel();

                            liveEventData.generationDataForSnapshots = null;
                            liveEventData.isCompleted = false;
                            liveEventData.stageIndex = -1;

                            liveEventData.UpdateExtraData(LAST_PLAYED_DAY, currentDayIndex.ToString());
                        }
                    }
                }
            }

            var serializableLiveMatchesFixed = new SerializableLiveMatchesFixed();
            serializableLiveMatchesFixed.SetFixedFromRandomMatches(chainedMatch);

            // chainedMatch is overwritten here with the fixed configurator's output, built from
            // the converted random match and hqLevel.
            var fixedSuccess = fixedConfigurator.ConfigureEvent(serializableLiveMatchesFixed, hqLevel, out chainedMatch);
            chainedMatch.IsConfigured = true;

            // Reseeds from the clock so later UnityEngine.Random use does not continue the day's
            // seeded sequence.
            ResetSeed();
        }
        else
        {
            chainedMatch = null;
        }

        return configureSuccess;
    }

    /// <summary>
    /// Draws combats until their summed effort reaches the daily count, allowing an overshoot of at
    /// most 1. Example with a target of 3: picks of a random combat (1) and then a 4-round combat
    /// (2) reach 3.0, so the loop stops. A later 4-round pick at 2.5 would make 4.5, which is over
    /// 4 and gets skipped.
    /// </summary>
    private List<CombatModeSO> GetDailyCombatsRaffle(SerializableLiveMatchesRandom liveEvent)
    {
        var combats = new List<CombatModeSO>();
        float[] weigths = new float[liveEvent.SeasonCombats.availableCombats.Length];
        string weigthLog = "";
        for (int i = 0; i < weigths.Length; i++)
        {
            weigths[i] = liveEvent.SeasonCombats.availableCombats[i].weight;
            weigthLog += "[" + liveEvent.SeasonCombats.availableCombats[i].combatMode.name + " " + weigths[i] + "]";
        }

        int dailyCombats = liveEvent.GetDailyCombats();

        float combatEffort = 0;
        // Counts every draw, rejected ones included, so the loop always ends. The list can then
        // fall short of the target.
        int maxIterations = 300;
        while (combatEffort < dailyCombats && maxIterations > 0)
        {
            maxIterations--;
            var combatId = GetSeedId(liveEvent);
            int choosedID = DRAVOLIN.Singleton<DRAVOLIN.DependentRandom>.instance.WhatProcked(combatId, weigths, false);
            var combat = liveEvent.SeasonCombats.availableCombats[choosedID].combatMode;
            float effort = GetCombatEffort(combat);
            // A pick that would push the total past dailyCombats + 1 is discarded, and the loop
            // draws again.
            if (combatEffort + effort > dailyCombats + 1) // effort is allow to go between 1 up
            {
                continue;
            }

            combats.Add(combat);
            combatEffort += effort;
        }

        return combats;
    }

    /// <summary>
    /// Creates one stage per raffled combat, in raffle order. Every stage shares the event's
    /// scenario, start loot table and extra fixed rewards.
    /// </summary>
    private SerializableChainedMatch GetRandomChainedMatch(List<CombatModeSO> _dailyCombats,
        SerializableLiveMatchesRandom liveEvent)
    {
        var chainedMatch = new SerializableChainedMatch();
        chainedMatch.chainedType = ChainedType.SEASON;
        chainedMatch.stages = new SerializableChainedMatch.Stage[_dailyCombats.Count];

        for (int i = 0; i < _dailyCombats.Count; ++i)
        {
            var serializableStage = new SerializableChainedMatch.Stage();

            var stageCombatMode = _dailyCombats[i];

            var combatType = (stageCombatMode.GetType());
            SerializableChainedMatch.StageCombat[] stageCombats = null;
            MatchMode stageMatchMode = MatchMode.DEFAULT;
            string trapPreset = null;
            int trapPresetDifficulty = 0;

            // Exact type comparison: a subclass of either mode matches neither branch and yields a
            // DEFAULT stage with null combats and no trap preset.
            if (combatType == typeof(RandomCombatMode))
            {
                var combatModeRandomMatch = stageCombatMode as RandomCombatMode;
                stageCombats = GenerateRandomStageCombat(combatModeRandomMatch, liveEvent);
                stageMatchMode = MatchMode.RANDOM;
                var stageSo = combatModeRandomMatch.GetRandomTrapPreset(out trapPresetDifficulty);
                if (stageSo != null)
                {
                    trapPreset = stageSo.name;
                }
            }
            else if (combatType == typeof(RoundsCombatMode))
            {
                var combatModeRoundsMatch = stageCombatMode as RoundsCombatMode;
                stageCombats = GenerateRoundsStageCombat(combatModeRoundsMatch, liveEvent);
                stageMatchMode = MatchMode.ROUNDS;
                var stageSo = combatModeRoundsMatch.GetRandomTrapPreset(out trapPresetDifficulty);
                if (stageSo != null)
                {
                    trapPreset = stageSo.name;
                }
            }

            serializableStage.matchMode = stageMatchMode;
            serializableStage.difficulty = MatchDifficulties.NORMAL;
            serializableStage.useDifficultyBalance = false;
            serializableStage.scene = liveEvent.GetScenarioName();
            serializableStage.trapPreset = trapPreset;
            serializableStage.isCheckpoint = false;
            serializableStage.combats = stageCombats;
            serializableStage.hasSpecialReward = false;
            // This later assignment wins, so every stage is flagged as a checkpoint.
            serializableStage.isCheckpoint = true;
            // Each stage's loot comes from the single start table path of the event.
            serializableStage.customLootTables = new string[] {liveEvent.GetStartTablePath()};
            serializableStage.extraFixedRewards = liveEvent.GetExtraFixedRewards();
            serializableStage.fighterClassRestrictions =
            new FighterClassRestrictionsSV[0];

            SkinConfigScriptableObject skinConfigSO = liveEvent.GetRandomSkinConfig();
            if (skinConfigSO != null)
            {
                // The skins path and the config's asset name are joined as they are, with no
                // separator inserted.
                serializableStage.stageSkinConfigColorOverride = $"{liveEvent.GetFighterSkinsPath()}{skinConfigSO.name}";
            }

            chainedMatch.stages[i] = serializableStage;
        }

        return chainedMatch;
    }

    /// <summary>
    /// A random mode produces exactly one combat. It has a null combatPreset and takes its fighters
    /// from the mode's enemies preset.
    /// </summary>
    private SerializableChainedMatch.StageCombat[] GenerateRandomStageCombat(RandomCombatMode _combatModeRandomMatch,
        SerializableLiveMatchesRandom _seasonEvent)
    {
        var stageCombats = new SerializableChainedMatch.StageCombat[1];
        var stageCombat = new SerializableChainedMatch.StageCombat();
        stageCombat.combatPreset = null;
        stageCombat.stageFighters = GenerateCombatFighters(_combatModeRandomMatch.enemiesPreset, _seasonEvent);
        stageCombats[0] = stageCombat;
        return stageCombats;
    }

    /// <summary>
    /// A rounds mode produces one combat per round, in round order, each with fighters from that
    /// round's enemies preset.
    /// </summary>
    private SerializableChainedMatch.StageCombat[] GenerateRoundsStageCombat(RoundsCombatMode _combatModeRoundsMatch,
        SerializableLiveMatchesRandom _seasonEvent)
    {
        var stageCombats = new SerializableChainedMatch.StageCombat[_combatModeRoundsMatch.rounds.Length];

        for (int i = 0; i < _combatModeRoundsMatch.rounds.Length; i++)
        {
            var combat = new SerializableChainedMatch.StageCombat();

            var _roundParameters = _combatModeRoundsMatch.rounds[i];

            combat.stageFighters = GenerateCombatFighters(_roundParameters.enemiesPreset, _seasonEvent);

            stageCombats[i] = combat;
        }

        return stageCombats;
    }

    /// <summary>
    /// Builds one fighter per preset position, in position order. Each override flag is set, so
    /// preset path, type, boss flag and scale come from the position instead of the preset.
    /// </summary>
    private SerializableChainedMatch.StageFighter[] GenerateCombatFighters(CombatLevelPreset _combatPreset,
        SerializableLiveMatchesRandom liveEvent)
    {
        var sFighters = new SerializableChainedMatch.StageFighter[_combatPreset.fighterPositions.Count];
        for (int i = 0; i < sFighters.Length; i++)
        {
            var sFighter = new SerializableChainedMatch.StageFighter();
            var fighterPosition = _combatPreset.fighterPositions[i];

            sFighter.useThisAndNotFromPreset = true;
            sFighter.overrideFighterPreset = true;
            // The preset path and the asset name are joined with a backslash.
            sFighter.fighterPreset = string.Format("{0}\\{1}", liveEvent.GetFightersPresetsPath(),
                fighterPosition.fighterPreset.name);

            sFighter.overrideName = true;
            string randomFighterName = liveEvent.GetRandomFighterName();
            // overrideName is set even when no name comes back. In that case nameOverride keeps
            // its default.
            if (!string.IsNullOrEmpty(randomFighterName))
            {
                sFighter.nameOverride = randomFighterName;
            }

            sFighter.overrideFighterType = true;
            sFighter.fighterTypeOverride = fighterPosition.type;

            sFighter.overrideIsABoss = true;
            sFighter.isBoss = fighterPosition.isBoss;

            sFighter.overrideScale = true;
            sFighter.scaleOverride = fighterPosition.fighterScale;

            sFighters[i] = sFighter;
        }

        return sFighters;
    }

    /// <summary>
    /// Id string shared by the raffle draws and by both seed registrations in ConfigureSeed.
    /// </summary>
    private string GetSeedId(SerializableLiveMatchesRandom _seasonEvent)
    {
        return string.Format("SeasonEvent_{0}", _seasonEvent.GetId());
    }

    /// <summary>
    /// Offsets the event's fixed seed by 999999 per day, so each day gets a distinct, repeatable
    /// seed. Example: fixed seed 100 on day 2 gives 100 + 1999998 = 2000098.
    /// </summary>
    public int GetSeed(SerializableLiveMatchesRandom liveMatches)
    {
        int dayIndex = liveMatches.GetCurrentDayIndex(m_liveEvent);
        return m_liveEvent.GetFixedSeed() + ((dayIndex) * 999999);
    }

    /// <summary>
    /// Seeds three sources from the same day seed: UnityEngine.Random, DependentRandom's seed id,
    /// and CombatRandom under the event id.
    /// </summary>
    private void ConfigureSeed(SerializableLiveMatchesRandom liveMatches)
    {
        var seed = GetSeed(liveMatches);
        UnityEngine.Random.InitState(seed);
        string id = GetSeedId(liveMatches);
        DRAVOLIN.DependentRandom.seedID = (id);
        CombatRandom.SetSeed(id, (uint) seed, "SeasonEventConfigurator");
    }

    private void ResetSeed()
    {
        // Ticks is a long, and the int cast keeps only part of it. That is enough to vary the seed
        // between calls.
        UnityEngine.Random.InitState((int) DateTime.UtcNow.Ticks);
    }

    /// <summary>
    /// Random combats cost 1 and rounds combats cost 0.5 per round. Example: a 3-round combat costs
    /// 1.5.
    /// </summary>
    private float GetCombatEffort(CombatModeSO _comabatModeSo)
    {
        float effort = RANDOM_MATCH_EFFORT_MULTIPLIER;

        Type combatType = (_comabatModeSo.GetType());

        if (combatType == typeof(RandomCombatMode))
        {
            effort = RANDOM_MATCH_EFFORT_MULTIPLIER;
        }
        else if (combatType == typeof(RoundsCombatMode))
        {
            var combatModeRoundsMatch = _comabatModeSo as RoundsCombatMode;
            effort = combatModeRoundsMatch.rounds.Length * ROUND_EFFORT_MULTIPLIER;
        }

        return effort;
    }
}

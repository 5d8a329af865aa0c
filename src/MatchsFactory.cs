/*
 * Builds MatchSnapshot objects for campaign, challenge, live-event, online, dummy and development
 * fights, and later turns a finished fight into round and match results that update the save game.
 * Each Generate method fills identity, version, seed, power and loot metalevel fields. It adds the
 * first enemy round and sets fixed rewards. GenerateMatchSnapshot then passes the snapshot to
 * CompleteSnapshotWithCombatMode, which refreshes live-event rewards and places fighters and traps
 * for the DEFAULT, ROUNDS or RANDOM mode. Placement and stat draws use the shared
 * UnityEngine.Random state, and SetSeed reseeds it from the snapshot's fixed seed so the draws
 * that follow repeat for the same seed. After combat, EndRound builds each round's result, and
 * EndMatch sums them and calls ProcessMatch, which applies fame, XP, health, rewards and
 * live-event progress before saving.
 */
using GladiatorManager.Enums;
using UnityEngine;
using System.Collections.Generic;
using System;
using GameSparks.Core;
using System.Linq;
using SCG.General;
using SCG.Instantiators;
using SCG.Data;
using BS.Purchasing;


/// <summary>
/// Scene component holding the tuning curves, reward tables and presets used by snapshot generation
/// and result processing, reached through the static Instance.
/// </summary>
public class MatchsFactory : MonoBehaviour
{
    #region Public Methods
    /// <summary>
    /// Set in Awake and never cleared, so it points at the last instance that woke. Several methods
    /// below go through Instance rather than this.
    /// </summary>
    public static MatchsFactory Instance { get; private set; }

    /// <summary>
    /// Holds the last result passed through ProcessMatch. It is assigned just before the save, so
    /// readers see it only after a whole match has been processed.
    /// </summary>
    public MatchResult LastMatchResult { get; private set; }

    /// <summary>
    /// The three multipliers are returned by GetPowerMult and passed to GenerateAIFighterData as
    /// the power multiplier for fighters built from a CombatLevelPreset.
    /// </summary>
    [Header("Common vars")]
    public float powerMultForEasy = 1;
    public float powerMultForNormal = 2f;
    public float powerMultForHard = 3;
    /// <summary>
    /// Lower bound on the per-fighter power in RegisterFightersFromCombatLevelPreset. With a total
    /// power of 20 split over 3 fighters, each gets round(6.67) = 7, which is raised to 10.
    /// </summary>
    const int MIN_POWER = 10;

    /// <summary>
    /// Asset read by GenerateDefaultDevelopmentMatch and GenerateDummyMatch for type, resources
    /// folder, base power, seeds and costs.
    /// </summary>
    public DevelopmentMatch defaultDevelopmentMatch;
    /// <summary>
    /// Read by GetXpMultiplierBasedOnDifficulty, whose input is the power difference factor clamped
    /// to -2..2.
    /// </summary>
    [Tooltip("Values over 1: The player has more power than the enemy")]
    public AnimationCurve xpModiferByCombatDifficulty;

    [Tooltip("Values over 1: The player has more power than the enemy")]
    public AnimationCurve fameModiferByCombatDifficulty;

    /// <summary>
    /// Public constant for fame calculations; nothing in this class reads it.
    /// </summary>
    public static readonly int BASE_COMBAT_FAME = 15;

    [Tooltip("We use the power of the player/enemy to get a modifier for fame calcs")]
    public AnimationCurve powerDifferenceFactorCurve;
    /// <summary>
    /// Read by GetPowerVariationByPower. GetCombatPowerBasedOnUserFighters uses the result v both
    /// ways: the max power is sum × v, and the min power mirrors the same gap below the sum as sum
    /// × (2 − v).
    /// </summary>
    [Tooltip("When we want a Max/Min variation from a power, we can go just with a straight multiplication, we have to get the variation from here")]
    public AnimationCurve powerDifficultyVariation;
    /// <summary>
    /// Sampled by GetDifficultyProbability with a test value drawn from -1..1. The callers then
    /// fold the sample into the upper or lower half of 0..1 according to the sign of the test
    /// value.
    /// </summary>
    [Tooltip("Probability of having highr or lower difficulty mathces. Between 0 and 1 (X-Ais). 0,5 MID dificultuy 0: Min 1:Max")]
    public AnimationCurve difficultyProbabilityCurve;
    /// <summary>
    /// Maps a fighter's end-of-combat health to the health it keeps when the fight left it lower
    /// than it started. See CalculateFighterHealth.
    /// </summary>
    public AnimationCurve lifeAfterCombatCurve;
    public float[] costDifficultyMultipliers = new float[] { 1,1.5f,2};
    /// <summary>
    /// Table indexed by loot metalevel in GenerateFixedRewardsForRandomMatch. Indices past the end
    /// reuse the last level.
    /// </summary>
    public RewardsAndCostsForRandomMissions rewardsAndCostsforRandomMissions;
    public ResourceReward hardCoinsReward;
    /// <summary>
    /// Used in ProcessMatch only on the multi-chest path, which also subscribes to its
    /// OnChestsClaimed event.
    /// </summary>
    public MultiChestsController multiChestController;
    /// <summary>
    /// Read by GetHardsCoindsForOnlineMatchs with the attacker's remaining life percentage as
    /// input.
    /// </summary>
    public AnimationCurve onlineHardCoinsRewardBasedOnEnemyLife;
    /// <summary>
    /// Source of division fame bounds for dummy online opponents in GenerateDummyPlayer.
    /// </summary>
    public LeagueEvent leagueEvent;
    /// <summary>
    /// Its fighterStats are passed to GetGlobalAccumulatedStatsBonus in GetUserInfo to read the
    /// stat bonuses that apply to fighters.
    /// </summary>
    public FighterStatsMonobehaviourWrapper exampleStats;
    /// <summary>
    /// Fallback preset used wherever a trap preset is null, so safe cells can still be asked for
    /// when no traps are configured.
    /// </summary>
    public ScenarioTrapPreset trapPresetWithNoTraps;
    /// <summary>
    /// Fighter preset passed to GenerateRandomFighters when building the fighters of a dummy online
    /// opponent.
    /// </summary>
    public FighterPresetSO defaultFighterPresetForDummyOnlineMatches;
    /// <summary>
    /// Token reward added to challenge fixed rewards for NORMAL difficulty; the next two fields
    /// cover HARD and EPIC.
    /// </summary>
    public RewardCollection tokenRewardForNormalRandoMatches;
    public RewardCollection tokenRewardForHardRandoMatches;
    public RewardCollection tokenRewardForEpicRandoMatches;
    /// <summary>
    /// Its fighterStats feed the stat-bonus lookup used while measuring the player's fighter powers
    /// in GetCombatPowerBasedOnUserFighters.
    /// </summary>
    public FighterStatsMonobehaviourWrapper exampleFighterStats;

    [Header("Game results")]
    public float minimumLifePercent = 0.15f;
    /// <summary>
    /// Scales the difficulty-based XP multiplier when the fighter's side lost, so with 0.5 a loss
    /// earns half of a win before rounding to a multiple of 5.
    /// </summary>
    public float loseExpMultiplier = 0.5f;

    public float xpFameMultiplierDifference = 0.05f; // power .05* = 1 fame   .05*100000 = 5000 fame

    /// <summary>
    /// Base XP before the difficulty multiplier. CalculateFighterXp rounds 100 × multiplier down to
    /// the nearest multiple of 5 by rounding (value / 5).
    /// </summary>
    private static readonly int BASE_XP_PER_COMBAT = 100;
    /// <summary>
    /// Threshold in GenerateFighterMatchResult. When the exp figure derived there exceeds it, the
    /// fighter's XP for the match is set to 0 with reason LevelClamped.
    /// </summary>
    private static readonly float GAIN_XP_LEVEL_MARGIN = 1000f;
    /// <summary>
    /// The number of strongest and weakest fighters summed when estimating combat power and loot
    /// metalevel from the player's roster. It is clamped to the roster size.
    /// </summary>
    private const int BASE_FIGHTERS_TO_EVALUATE_WHEN_CALC_MATCH_COMBAT_POWER = 3;

    void Awake()
    {
        // Other components call MatchsFactory.Instance, so this must run before any of them ask
        // for a snapshot.
        Instance = this;
    }

    /// <summary>
    /// Builds the base snapshot for the match type and, when _complete is true, immediately adds
    /// mode content (fighters, traps, mode rewards). With false the caller must run
    /// CompleteSnapshotWithCombatMode itself before the snapshot is playable.
    /// </summary>
    public MatchSnapshot GenerateMatchSnapshot(BaseMatch _baseMatch, MatchDifficulties _difficulty, bool _complete = true, GenerationDataForSnapshots _generationData = null)
    {
        MatchSnapshot snapshot = null;

        // Only SINGLE_PLAYER_EVENT, CAMPAIGN and CHALLENGE base matches are built here. Online and
        // dummy matches have their own Generate methods.
        switch(_baseMatch.type)
        {
            case MatchTypes.SINGLE_PLAYER_EVENT:
                snapshot = Instance.GenerateSinglePlayerEventMatch((SinglePlayerEventMatch)_baseMatch, _difficulty, _generationData);
            break;

            case MatchTypes.CAMPAIGN:
                snapshot = Instance.GenerateCampaignMatch((CampaignMatch)_baseMatch, _difficulty);
            break;

            case MatchTypes.CHALLENGE:
                // Challenge matches take the scene from the base match here, while the other two
                // builders read it themselves.
                snapshot = Instance.GenerateChallengeMatch((ChallengeMatch)_baseMatch, _baseMatch.scene, _difficulty);
            break;
        }

        if(_complete)
        {
           // Passes false because the player info was just filled by the builder above.
           // _generationData carries an optional hq level to the ROUNDS mode.
           CompleteSnapshotWithCombatMode(_baseMatch, ref snapshot, false, _generationData);
        }

        return snapshot;
    }

    // _generatePlayerInfoAgain used with Online matches
    public void CompleteSnapshotWithCombatMode(BaseMatch _match, ref MatchSnapshot _matchSnapshot, bool _generatePlayerInfoAgain, GenerationDataForSnapshots _generationData = null)
    {
        // Set to true when a stored snapshot is reused, so the player block reflects the current
        // save (fighter count, fame, bonuses) instead of the moment it was generated.
        if(_generatePlayerInfoAgain)
        {
            _matchSnapshot.playerInfo = GetPlayerInfo();
        }

        // Must run before the mode switch: DEFAULT, ROUNDS and RANDOM generation all read
        // liveEventFixedRewardsRegistry to decide whether to merge live-event rewards into the
        // fixed rewards.
        ManageSeasonRewards(ref _matchSnapshot);

        // Each mode method receives the combat-mode ScriptableObject of its own type. A mode with
        // no case leaves the snapshot without mode content.
        switch(_match.mode)
        {
            case MatchMode.DEFAULT:
                DefaultCombatGeneration(ref _matchSnapshot, _match.GetCombatModeSO<DefaultCombatMode>(),_generationData);
            break;

            case MatchMode.ROUNDS:
                RoundsCombatGeneration(ref _matchSnapshot, _match.GetCombatModeSO<RoundsCombatMode>(),_generationData);
            break;

            case MatchMode.RANDOM:
                RandomCombatGeneration(ref _matchSnapshot, _match.GetCombatModeSO<RandomCombatMode>(),_generationData);
            break;
        }
    }

    // GENERAL PURPOUSE
    public MatchSnapshot GenerateCampaignMatch(CampaignMatch _campaignMatch, MatchDifficulties _difficulty)
    {
        // Campaign snapshots are deterministic per mission. The fixed seed comes from the mission
        // name, so reseeding before power, loot and enemy generation gives the same values every
        // time that mission is built.
        MatchSnapshot newMatch = new MatchSnapshot();

        // == Id ==
        newMatch.id = _campaignMatch.totalMissionIndex.ToString();

        // == Mission Key
        newMatch.missionNameKey = _campaignMatch.name;

        // == Base type ==
        newMatch.type = _campaignMatch.type;

        // == Scene ==
        newMatch.scene = _campaignMatch.scene;

        // == Difficulty ==
        newMatch.difficulty = _difficulty;

        // == BaseMatch reference ==
        newMatch.originalBaseMatchReference = _campaignMatch.GetResourcesFolder();
        newMatch.baseMatchName = _campaignMatch.name;

        // == Date ==
        newMatch.date = DateTime.UtcNow;

        // == Game version ==
        newMatch.gameVersion = GameFSM.Instance.gameVersion;
        newMatch.compatibilityVersion = GameFSM.Instance.compatibilityVersion;

        // == Seeds ==
        // The engine's string hash, the same in every session as the mission's fixed seed needs (.NET's
        // string.GetHashCode changes from process to process).
        newMatch.fixedSeed = Animator.StringToHash(_campaignMatch.name);
        // The cast keeps only the low 32 bits of the tick count. This seed varies per build and is
        // not used for the reseed below.
        newMatch.randomSeed = (int)DateTime.UtcNow.Ticks;

        // == Common generation ==
        SetSeed(newMatch.fixedSeed);

        // == Player info ==
        newMatch.playerInfo = GetPlayerInfo();

        // == Enemy info ==
        newMatch.enemyInfo = GetEnemyInfoForAI();

        // == Power ==
        newMatch.totalPower = _campaignMatch.GetTotalPower(_difficulty);

        // == Loot metalevel
        newMatch.lootMetaLevel = _campaignMatch.GetLootMetalevel(newMatch);
        // Campaign matches use the same loot metalevel for fixed rewards and for the enemy round;
        // the live-event builder instead adds an extra offset.
        newMatch.fixedRewardsLootMetalevel = newMatch.lootMetaLevel;

        // == Rounds ==
        AddRoundToPlayerAndEnemy(newMatch, newMatch.totalPower, newMatch.lootMetaLevel);

        // == Costs ==
        newMatch.costs = _campaignMatch.GetCosts(_difficulty);

        // == Fixed rewards ==
        if(_campaignMatch.HasFixedRewards(_difficulty))
        {
            // Fixed rewards are built only when the mission defines them for this difficulty;
            // otherwise fixedRewardsRegistry is left as the new snapshot holds it.
            RewardsRegistry fixedRewardsRegistry = new RewardsRegistry();
            fixedRewardsRegistry.RegisterFixedRewardsHelper(_campaignMatch.GetFixedRewardsSkippingHardCoinsIfNeeded(newMatch));
            newMatch.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);
        }

        return newMatch;
    }

    /// <summary>
    /// Builds a challenge snapshot seeded from the clock, with no costs, fixed rewards from the
    /// random-mission table plus optional base-match rewards plus a token reward chosen by
    /// difficulty. _endDate is stored as given and may be null.
    /// </summary>
    public RandomMatchSnapshot GenerateChallengeMatch(ChallengeMatch _randomBaseMatch, string _scene, MatchDifficulties _difficulty, DateTime? _endDate = null)
    {
        RandomMatchSnapshot newMatch = new RandomMatchSnapshot();

        // == Id ==
        newMatch.id = _randomBaseMatch.GetName();

        // == Mission Key
        newMatch.missionNameKey = "_CHALLENGE";

        // == Difficulty ==
        newMatch.difficulty = _difficulty;

        // == BaseMatch reference ==
        newMatch.originalBaseMatchReference = _randomBaseMatch.GetResourcesFolder();
        newMatch.baseMatchName = _randomBaseMatch.name;

        // == Base type ==
        newMatch.type = MatchTypes.CHALLENGE;

        // == Scene ==
        newMatch.scene = _scene;

        // == Date ==
        newMatch.date = DateTime.UtcNow;

        // == Game version ==
        newMatch.gameVersion = GameFSM.Instance.gameVersion;
        newMatch.compatibilityVersion = GameFSM.Instance.compatibilityVersion;

        newMatch.endDate = _endDate;

        // == Seeds ==

        // This depend of the attacker time.
        // If it's a defense it will have real ticks so it won't collide
        newMatch.fixedSeed = (int)DateTime.UtcNow.Ticks;
        // Drawn before SetSeed, so this value comes from whatever Random state was current, not
        // from the fixed seed.
        newMatch.randomSeed = UnityEngine.Random.Range(0, 9999);

        // == Common generation ==
        SetSeed(newMatch.fixedSeed);

        // == Player info ==
        newMatch.playerInfo = GetPlayerInfo();

        // == Enemy info ==
        newMatch.enemyInfo = GetEnemyInfoForAI();

        // == Power ==
        newMatch.totalPower = _randomBaseMatch.GetTotalPower(newMatch.difficulty);

        // == Loot metalevel
        newMatch.lootMetaLevel = _randomBaseMatch.GetLootMetalevel(newMatch);
        // Loot metalevel is computed after SetSeed, so any random draws it makes follow the fixed
        // seed.
        newMatch.fixedRewardsLootMetalevel = newMatch.lootMetaLevel;

        // == Costs ==
        newMatch.costs = new GFFResourcesCollection[0];

        // == Fixed rewards ==
        RewardsRegistry fixedRewardsRegistry = GenerateFixedRewardsForRandomMatch(newMatch.fixedRewardsLootMetalevel);

        // Random Match can have base rewards for fixed rewards. For example bonus offers for modes.
        if(_randomBaseMatch.fixedRewards != null && _randomBaseMatch.fixedRewards.Count > 0)
        {
            // Only the first entry of the base match's fixedRewards list is used; further entries
            // are ignored.
            fixedRewardsRegistry.RegisterFixedRewardsHelper(_randomBaseMatch.fixedRewards[0].array);
        }

        // Token reward depending on difficulty
        RewardCollection tokenReward = null;

        // Picks the token reward by difficulty. Difficulties without a case leave tokenReward null
        // before it is registered.
        switch(newMatch.difficulty)
        {
            case MatchDifficulties.NORMAL:
                tokenReward = tokenRewardForNormalRandoMatches;
                break;

            case MatchDifficulties.HARD:
                tokenReward = tokenRewardForHardRandoMatches;
                break;

            case MatchDifficulties.EPIC:
                tokenReward = tokenRewardForEpicRandoMatches;
                break;
        }

        fixedRewardsRegistry.RegisterReward(tokenReward);

        // Wraps the registry in its saveable form so it can be stored inside the snapshot.
        newMatch.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);

        return newMatch;
    }

    /// <summary>
    /// Builds a live-event stage snapshot. When _generationData is given, the fixed seed is the
    /// shared seed plus the stage index, so each stage of one event run regenerates the same way.
    /// Power and loot metalevel come from the given min/max ranges when they are non-zero,
    /// otherwise from the player's own fighters.
    /// </summary>
    public MatchSnapshot GenerateSinglePlayerEventMatch(
        SinglePlayerEventMatch _singlePlayerEventMatch,
        MatchDifficulties _difficulty,
        GenerationDataForSnapshots _generationData = null)
    {
        MatchSnapshot newMatch = new MatchSnapshot();

        // == Id ==
        newMatch.id = _singlePlayerEventMatch.GetName();
  
        // == Mission Key
        newMatch.missionNameKey = LiveEventManager.Instance.currentEvent.GetTitleKey();

        // == Difficulty ==
        newMatch.difficulty = _difficulty;
        // == BaseMatch reference ==
        newMatch.originalBaseMatchReference = _singlePlayerEventMatch.GetResourcesFolder();
        newMatch.baseMatchName = _singlePlayerEventMatch.name;

        // The type is set explicitly instead of copied from the base match.
        newMatch.type = MatchTypes.SINGLE_PLAYER_EVENT;

        // == Scene ==
        newMatch.scene = _singlePlayerEventMatch.scene;

        // == Date ==
        newMatch.date = DateTime.UtcNow;

        // == Game version ==
        newMatch.gameVersion = GameFSM.Instance.gameVersion;
        newMatch.compatibilityVersion = GameFSM.Instance.compatibilityVersion;

        // == Player info ==
        newMatch.playerInfo = GetPlayerInfo();

        // == Enemy info ==
        newMatch.enemyInfo = GetEnemyInfoForAI();

        // == Data for live evnets ==
        newMatch.liveEventId = LiveEventManager.Instance.currentEvent.GetEventDataID();
        // Stored with liveEventId so ProcessMatch can advance this stage when the match is won.
        newMatch.stageIndex = _singlePlayerEventMatch.stageIndex;

        // == Seeds ==

        // Live events without continue use the same seed for the fixed rewards
        if(_generationData == null)
        {
            newMatch.fixedSeed = (int)DateTime.UtcNow.Ticks;
        }
        else
        {
            // For example, a shared seed of 1000 gives stage 3 the seed 1003, distinct from every
            // other stage yet identical each time stage 3 is rebuilt.
            newMatch.fixedSeed = _generationData.fixedSeed + _singlePlayerEventMatch.stageIndex;
        }
        
        // Overwritten after the power and loot calculations below.
        newMatch.randomSeed = UnityEngine.Random.Range(0, 9999);

        // == Common generation ==
        SetSeed(newMatch.fixedSeed);

        // == Power ==
        float difficultyProgress  = 0.5f;

        // We use the min max power taking the player fighters when we don't have it
        if(_generationData == null || (_generationData != null && _generationData.minPower == 0 
            && _generationData.maxPower == 0) )
        {
            // Power with balance 
            newMatch.totalPower = GetCombatPowerBasedOnUserFighters(
                _singlePlayerEventMatch.useDifficultyBalance,
                _singlePlayerEventMatch.difficultyBalance,
                _difficulty,
                out difficultyProgress
            );
        }
        else
        {
            // Both branches produce a progress value in 0..1 that is used later as the Lerp factor
            // for both power and loot metalevel, so the two stay in step.
            if(_singlePlayerEventMatch.useDifficultyBalance)
            {
                // Use the event power balance parameter
                difficultyProgress = (_singlePlayerEventMatch.difficultyBalance +1 ) /2;
            }
            else
            {
                // Folds the curve sample into the upper half when the test value is positive and
                // the lower half otherwise. With a curve sample of 0.6, a test of 0.4 gives 1 −
                // 0.3 = 0.7 and a test of −0.4 gives 0.3, for curve values within 0..1.
                float currentProgressDifficultyProbability = 1;

                float probabilityTestValue = UnityEngine.Random.Range(-1f, 1f);
                currentProgressDifficultyProbability = GetDifficultyProbability(probabilityTestValue);

                if (probabilityTestValue > 0)
                {
                    currentProgressDifficultyProbability = 1 - currentProgressDifficultyProbability / 2;
                }
                else
                {
                    currentProgressDifficultyProbability /= 2;
                }

                // Power below then scales with this progress.
                difficultyProgress = currentProgressDifficultyProbability;

            }

            // Mathf.Lerp clamps the factor to 0..1. For example, min 1000, max 2000 and progress
            // 0.75 give 1750, and a powerModifier of 1.2 then makes it 2100 after the int
            // truncation.
            newMatch.totalPower = (int)Mathf.Lerp(_generationData.minPower, _generationData.maxPower, difficultyProgress);
            newMatch.totalPower = (int)(newMatch.totalPower * _singlePlayerEventMatch.powerModifier);

        }



        // == Loot metalevel
        if(_generationData == null || (_generationData != null && _generationData.minLootMetaLevel == 0 && _generationData.maxLootMetaLevel == 0) )
        {
            // Uses the progress computed with the power so the loot level tracks the chosen
            // difficulty inside the player's metalevel range.
            newMatch.lootMetaLevel = GetCombatLootMetalevelBasedOnUserFighters(difficultyProgress);

        }
        else
        {
            // Same Lerp as power: min 4, max 8 and progress 0.75 give 7.
            newMatch.lootMetaLevel = (int)Mathf.Lerp(_generationData.minLootMetaLevel, _generationData.maxLootMetaLevel, difficultyProgress);
        }

        // The extra offset raises only the level used for fixed rewards; the enemy round keeps
        // lootMetaLevel.
        newMatch.fixedRewardsLootMetalevel = newMatch.lootMetaLevel + _singlePlayerEventMatch.extraFixedRewardsLootMetaLevel;
        
        // == Random seed after calculations relying on fixed seed ==
        newMatch.randomSeed = UnityEngine.Random.Range(0, 9999);

        // == Costs ==
        // We can't have costs in a live event match yet
        newMatch.costs  = new GFFResourcesCollection[] { new GFFResourcesCollection( ResourceTypes.GOLD, 0 ) };

        // == Fixed rewards ==
        RewardsRegistry fixedRewardsRegistry = GenerateFixedRewardsForRandomMatch(newMatch.fixedRewardsLootMetalevel);
        // This replaces the registry outright; live-event rewards are merged later by the combat
        // mode generation.
        newMatch.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);

        // The enemy round for this snapshot is not added here; it comes from the combat mode
        // generation that follows.
        return newMatch;
    }

    // Used inside round matches to fill a new round we have to fight
    public void GenerateNewRoundSnapshot(
        MatchSnapshot _matchSnapshot, 
        RoundsCombatMode _roundsCombatMode,
        int _roundIndex,
        List<Vector3> _occupiedPositions = null
    )
    {
        // General Round generation

        SetSeed(_matchSnapshot.fixedSeed + _roundIndex);

        // Seeded per round as fixedSeed + round index so a round's fighters and placements repeat
        // on rebuild. Power and loot come from the mode using the real round index, before any
        // clamping below.
        int combatPower = _roundsCombatMode.GetRoundFinalPower(_roundIndex, _matchSnapshot.totalPower);
        // Loot metalevel is worked out from both the match total power and its base loot
        // metalevel.
        int lootMetalevel = _roundsCombatMode.GetRoundFinalLootMetalevel(_roundIndex, _matchSnapshot.totalPower, _matchSnapshot.lootMetaLevel);
                
        // Add round into players
        AddRoundToPlayerAndEnemy(_matchSnapshot, combatPower, lootMetalevel);
        

        // The round definition supplies the enemy preset; a null preset leads to three randomly
        // generated fighters.
        RoundParameters round = null;
        
        if(_roundsCombatMode.infinite)
        {
            // Infinite modes use a fresh RoundParameters, so the enemy preset is whatever that new
            // object holds, and the random-fighter branch runs when it is null.
            round = new RoundParameters();
              
        }
        else
        {
            // If the round we request is more than the max, we clamp it so we can repeat the last round infinite times
            if(_roundIndex >= _roundsCombatMode.rounds.Length)
            {
                // With 3 defined rounds, index 5 becomes 2, so the last round layout repeats while
                // power and loot above still grow with the real index.
                _roundIndex = _roundsCombatMode.rounds.Length-1;
            }

            round = _roundsCombatMode.rounds[_roundIndex];
        }

        CombatLevelPreset enemiesPreset = round.enemiesPreset;
        ScenarioTrapPreset levelTrapPreset = null;

        // A trapsIndex of -1 means no trap preset was chosen when the mode was generated, so
        // fighters are placed using the no-trap fallback.
        if(_matchSnapshot.trapsIndex != -1 && _roundsCombatMode.trapsPresets != null && _roundsCombatMode.trapsPresets.Length > 0)
        {
            levelTrapPreset = _roundsCombatMode.trapsPresets[_matchSnapshot.trapsIndex];
        }

        if(enemiesPreset != null)
        {
            // _occupiedPositions makes placement random and avoids cells already used by earlier
            // rounds' fighters.
            RegisterFightersFromCombatLevelPreset(_matchSnapshot, levelTrapPreset, enemiesPreset, combatPower, _roundIndex, lootMetalevel, _occupiedPositions);
        }
        else // If no level preset, generate random fighter
        {
            int numFighters = 3;
            // Integer division: a round power of 1000 gives 333 per fighter.
            // RandomCombatGeneration rounds up instead.
            int fighterMetalevelOrPower = combatPower / numFighters;

            foreach(RandomGeneratedFighterInfo randomFighter in GenerateRandomFighters(numFighters, lootMetalevel, levelTrapPreset, fighterMetalevelOrPower,false,true, null, _occupiedPositions))
            {
                // Added with this round's index as enemy fighters (last argument false).
                _matchSnapshot.AddFighter(randomFighter.FighterData, randomFighter.position, randomFighter.rotation, randomFighter.scale, _roundIndex, false);
            }
        }          
    }

    // Used in clanwars / multiplayer events single players vs Dummys as onlinematches without player enemies
    public MatchSnapshot GenerateMultiplayerEventConfigMatch(
        MultiplayerEvent _multiplayerEvent,
        DateTime _serverDateTime)
    {
        // Loads the player's own saved setup for the event: fighter ids, positions and rotations.
        MultiplayerEventData eventData = GameFSM.gameData.SearchMultiplayerEvent(_multiplayerEvent.GetName());
        MatchSnapshot match = new MatchSnapshot();
        match.playerInfo = GetPlayerInfo();
        match.enemyInfo = GetEnemyInfoForAI();

        // The player's own fighters are placed as the player side (last argument true), using the
        // saved layout so they can be previewed.
        GeneratePartialOnlineMatch(
            ref match,
            _multiplayerEvent,
            eventData,
            MatchDifficulties.NONE,
            GameFSM.gameData.fighters,
            _serverDateTime,
            GameFSM.userSaveGame.GetUserInfo(),
            true
        );

        // Set after GeneratePartialOnlineMatch because that method writes MULTIPLAYER into type.
        match.type = MatchTypes.MULTIPLAYER_EVENT_CONFIG;

        return match;
    }

    // Used when we want to create and online Challenge we accepted and we need a random player as enemy
    public MatchSnapshot GenerateOnlineMatch(
        MultiplayerEvent _event,
        UserInfo _enemyUserInfo,
        MultiplayerEventData _enemyEventData,
        GameData _enemyGameData,
        MatchDifficulties _difficulty,
        DateTime _serverDateTime,
        string _idOfMatchSummaryIfRenvenge
        )
    {
        // Builds a match against a real opponent: the enemy block and fighters come from their
        // UserInfo, event data and game data; costs, fixed rewards and live-event rewards are then
        // added, and the loot metalevel is computed last because GetLootMetalevel takes the filled
        // snapshot.
        MatchSnapshot match = new MatchSnapshot();
        match.playerInfo = GetPlayerInfo();
        match.enemyInfo = GetUserInfo(_enemyUserInfo, _enemyGameData);
             
        // == Seeds ==
        match.fixedSeed = (int)DateTime.UtcNow.Ticks;
        // Online matches use the same clock-based value for both seeds.
        match.randomSeed = match.fixedSeed;

        // == Set elo modifier == 
        float eloModifier = 1f;

        // Without a MultiplayerManager the elo modifier stays at the neutral 1.
        if(MultiplayerManager.Instance != null)
        {
            eloModifier = MultiplayerManager.Instance.GetEloModifier();
        }
        
        match.m_eloModifier = eloModifier;

        // Only set for revenge matches, so a plain match leaves the field as created.
        if(!String.IsNullOrEmpty(_idOfMatchSummaryIfRenvenge))
        {
            match.matchResultSummaryIdWhenRevenge = _idOfMatchSummaryIfRenvenge;
        }

        // The enemy's fighters are placed as the enemy side (last argument false), which also
        // resets their health to full in the fighter data the caller passed.
        GeneratePartialOnlineMatch(
            ref match,
            _event,
            _enemyEventData,
            _difficulty,
            _enemyGameData.fighters,
            _serverDateTime,
            _enemyUserInfo,
            false
        );

        match.costs = _event.GetCosts(_difficulty);

        // == Fixed rewards ==
        RewardsRegistry fixedRewardsRegistry = new RewardsRegistry();
        // GetFixedRewardsSkippingHardCoinsIfNeeded receives the snapshot so the event can decide
        // which fixed rewards apply to this match.
        fixedRewardsRegistry.RegisterFixedRewardsHelper(_event.GetFixedRewardsSkippingHardCoinsIfNeeded(match));
        match.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);

        // => Handle season rewards
        ManageSeasonRewards(ref match);

        // Live-event rewards set by ManageSeasonRewards are folded into the fixed rewards, and the
        // saveable registry is rebuilt so the merge is stored.
        if(match.liveEventFixedRewardsRegistry != null && match.liveEventFixedRewardsRegistry.HasRewards())
        {
            fixedRewardsRegistry.Merge(match.liveEventFixedRewardsRegistry.LoadRegistry());
            match.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);
        }

        match.lootMetaLevel = _event.GetLootMetalevel(match);
        match.fixedRewardsLootMetalevel = match.lootMetaLevel;

        // Adds another player and enemy round using the power and loot values computed above.
        AddRoundToPlayerAndEnemy(match, match.totalPower, match.lootMetaLevel);

        return match;
    }

    // Used when we want to create and online Challenge we accepted and no player enemy is available
    public MatchSnapshot GenerateOnlineMatchWithDummyEnemy(MultiplayerEvent _event, DateTime _serverDateTime, MatchDifficulties _difficulty)
    {
        // Builds an online match against a generated opponent when no real one is available. The
        // opponent's profile, fighters and layout are synthesised from the player's own data and
        // difficulty, then fed through the same path as a real opponent.
        MatchSnapshot match = new MatchSnapshot();

        // == Player info ==
        match.playerInfo = GetPlayerInfo();

        // Dummy enemy info based in our own info
        int enemerMetaLevel = GameFSM.gameData.GetBestFightersAverageMetalevel();
        // Variation depends on difficulty. For example, a best-fighter average of 10 on HARD gives
        // 10 + 3 = 13.
        float metaLevelVar = GetMetaLevelDifficultyVariationForDummyEnemies(_difficulty);
        int estimatedEnemyMetaLevel = Mathf.RoundToInt(enemerMetaLevel + metaLevelVar);
        // Keeps the estimate non-negative when a low average meets a negative NORMAL variation.
        estimatedEnemyMetaLevel = Mathf.Clamp(estimatedEnemyMetaLevel, 0, int.MaxValue);

        // The dummy profile is derived from the player info just read, so player info must be set
        // first.
        match.enemyInfo = GenerateDummyPlayer(match.playerInfo, _difficulty);

        // == Seeds ==
        match.fixedSeed = (int)DateTime.UtcNow.Ticks;
        // Online matches use the same clock-based value for both seeds.
        match.randomSeed = match.fixedSeed;

        // == Loot metalevel == its fixed based on users meatlevel
        match.lootMetaLevel = Mathf.Min(estimatedEnemyMetaLevel, FighterManager.GetMaxMetalevel(true));
        // Loot metalevel is capped at the highest fighter metalevel, so difficulty cannot push
        // rewards past the top table entry FighterManager reports.
        match.fixedRewardsLootMetalevel = match.lootMetaLevel;

        // The season config supplies the trap preset whose safe cells place the generated
        // fighters.
        MultiplayerEvent.SeasonConfig eventSeasonConfig = _event.GetCurrentSeasonConfig(GameFSM.userSaveGame.GetUserInfo(), _serverDateTime);
        // Three fighters built by meta level rather than power (_isMetaLevel true) and marked not
        // AI, using the dummy fighter preset and placed on the season's safe cells.
        RandomGeneratedFighterInfo[] fighterPositions = GenerateRandomFighters(3, match.lootMetaLevel, eventSeasonConfig.trapPreset, estimatedEnemyMetaLevel,true, false, defaultFighterPresetForDummyOnlineMatches, null);

        // We use a MultiplayerEventData to store fighters so we can user all online event systems
        MultiplayerEventData enemyEventData = new MultiplayerEventData();
        // Wrapping the generated layout in MultiplayerEventData lets GeneratePartialOnlineMatch
        // place these fighters exactly as it would a real player's saved setup.
        enemyEventData.eventId = _event.GetName();

        List<FighterData> enemyFighters = new List<FighterData>();

        float eloModifier = 1f;

        if(MultiplayerManager.Instance != null)
        {
            eloModifier = MultiplayerManager.Instance.GetEloModifier();
        }

        match.m_eloModifier = eloModifier;


        // Copies each generated fighter's id, position and yaw into the event config and collects
        // the fighter data so GeneratePartialOnlineMatch can match them by id.
        for(int i = 0; i < fighterPositions.Length; i++)
        {
            RandomGeneratedFighterInfo randomFighter = fighterPositions[i];      
            MultiplayerEventData.FighterEventConfig fighterEventConfig = new MultiplayerEventData.FighterEventConfig();
            fighterEventConfig.fighterId = randomFighter.FighterData.id;
            fighterEventConfig.fighterPosition = randomFighter.position;
            // Only the Y angle is stored because the saved-layout format keeps a single yaw;
            // GeneratePartialOnlineMatch rebuilds the rotation from it.
            fighterEventConfig.fighterYRotation = randomFighter.rotation.eulerAngles.y;

            enemyEventData.fightersConfig.Add(fighterEventConfig);

            enemyFighters.Add(randomFighter.FighterData);
            
        }

        // Passes the player's own UserInfo as _who, so the id and season config are based on the
        // player.
        GeneratePartialOnlineMatch(
            ref match,
            _event,
            enemyEventData,
            _difficulty,
            enemyFighters,
            _serverDateTime,
            GameFSM.userSaveGame.GetUserInfo(),
            false
        );

        match.costs = _event.GetCosts(_difficulty);

        // == Fixed rewards ==
        RewardsRegistry fixedRewardsRegistry = new RewardsRegistry();
        // Same reward sequence as a real online match: fixed rewards, then season rewards, then a
        // merge of any live-event rewards.
        fixedRewardsRegistry.RegisterFixedRewardsHelper(_event.GetFixedRewardsSkippingHardCoinsIfNeeded(match));
        match.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);

        // => Handle season rewards
        ManageSeasonRewards(ref match);

        if (match.liveEventFixedRewardsRegistry != null && match.liveEventFixedRewardsRegistry.HasRewards())
        {
            fixedRewardsRegistry.Merge(match.liveEventFixedRewardsRegistry.LoadRegistry());
            match.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);
        }

        // Adds another player and enemy round using the power and loot values computed above.
        AddRoundToPlayerAndEnemy(match, match.totalPower, match.lootMetaLevel);
        return match;
    }

    /// <summary>
    /// Fills the shared online fields and places one side's fighters from a saved event layout. The
    /// id is event name, user id and server time to the minute, so two matches built for the same
    /// user and event within one minute get the same id. Fighters whose id is missing from
    /// _fighters are skipped.
    /// </summary>
    public void GeneratePartialOnlineMatch(
        ref MatchSnapshot _newMatch,
        MultiplayerEvent _multiplayerEvent,
        MultiplayerEventData _enemyMultiplayerEventData,
        MatchDifficulties _difficulty,
        List<FighterData> _fighters,
        DateTime _serverDateTime,
        UserInfo _who,
        bool _isPlayer
    )
    {
            // == Rounds ==
            AddRoundToPlayerAndEnemy(_newMatch, 0, 0);

            // == Id ==
            _newMatch.id = _multiplayerEvent.GetName() + "_" + _who.GetUserId(false) + "_" + _serverDateTime.ToString("dd_MM_yyyy_HH_mm");

            // == Mission Key
            _newMatch.missionNameKey = _multiplayerEvent.eventNameKey;

            // == Difficulty ==
            _newMatch.difficulty = _difficulty;

            // == BaseMatch reference ==
            _newMatch.originalBaseMatchReference = _multiplayerEvent.GetResourcesFolder();
            // Uses the runtime class name of the event object as the base match name.
            _newMatch.baseMatchName = _multiplayerEvent.GetType().ToString();

            // == Base type ==
            _newMatch.type = MatchTypes.MULTIPLAYER;

            // == Date ==
            _newMatch.date = _serverDateTime.ToUniversalTime();

            // == Game version ==
            _newMatch.gameVersion = GameFSM.Instance.gameVersion;
            _newMatch.compatibilityVersion = GameFSM.Instance.compatibilityVersion;

            // The season config chosen for _who at the server time decides the scene and the trap
            // preset.
            MultiplayerEvent.SeasonConfig seasonConfig = _multiplayerEvent.GetCurrentSeasonConfig(_who, _serverDateTime);
         

            // == Scene ==
            _newMatch.scene = seasonConfig.levelName;

            // With no event data no fighters are placed, but traps are still registered below.
            if(_enemyMultiplayerEventData != null)
            {
                // An outdated layout is not trusted: all its fighters are moved to safe cells.
                bool enemyIsOffline = _enemyMultiplayerEventData.IsOutdated(_who, _multiplayerEvent, _serverDateTime);

                // Check if we have to use safecells or own positions
                ScenarioTrapPreset.TrapSafeCell[] safeCells = null;
                
                if(seasonConfig.trapPreset != null)
                {
                    // Asks for one safe cell per configured fighter. Cells are indexed by the
                    // config index i below, so a skipped fighter still uses up its cell.
                    safeCells = seasonConfig.trapPreset.GetSafeCells(_enemyMultiplayerEventData.fightersConfig.Count, null);
                }
                else if(seasonConfig.trapPreset == null)
                {
                    safeCells = trapPresetWithNoTraps.GetSafeCells(_enemyMultiplayerEventData.fightersConfig.Count, null);
                }

                for(int i = 0; i < _enemyMultiplayerEventData.fightersConfig.Count; i++)
                {
                    MultiplayerEventData.FighterEventConfig fighterConfig = _enemyMultiplayerEventData.fightersConfig[i];

                    FighterData fighter = _fighters.Find(x => x.id == fighterConfig.fighterId);

                    if(fighter == null)
                    {
                        continue;
                    }

                    Quaternion rotation = Quaternion.identity;
                    Vector3 position = Vector3.zero;

                    if(enemyIsOffline == false)
                    {
                        // Uses the no-trap fallback when the season has no trap preset, so
                        // safe-cell checks still work.
                        ScenarioTrapPreset finalTrapPreset = seasonConfig.trapPreset ?? trapPresetWithNoTraps;
                    
                        // A saved position is kept only if it lies on a safe cell of the current
                        // preset; a layout saved for another trap set falls back to the generated
                        // cell.
                        bool fighterIsOnASafeCell = finalTrapPreset.IsSafeCell(fighterConfig.fighterPosition);

                        if(fighterIsOnASafeCell == true)
                        {
                            // Apply the custom rotation and position the user saved
                            rotation = Quaternion.AngleAxis(fighterConfig.fighterYRotation, Vector3.down) * Quaternion.AngleAxis(90, Vector3.up);                   
                            // The saved yaw is applied about the down axis after a fixed 90° turn
                            // about up, rebuilding the rotation from the single stored angle.
                            position = fighterConfig.fighterPosition;
                        }
                        else
                        {
                            rotation = safeCells[i].GetRotation();
                            position = safeCells[i].position;
                        }
                    }
                    else
                    {
                        // Always true in this branch.
                        if(enemyIsOffline == true)
                        {
                            // If the enemy is outdated we override their preferences and force positions and rotations for its fighters.
                            rotation = safeCells[i].GetRotation();
                            position = safeCells[i].position;
                        }
                    }           
                    
                    // Enemy fighters always start with full health
                    if(_isPlayer == false)
                    {
                        // This writes into the FighterData object from the caller's list, not into
                        // a copy.
                        fighter.normalizedHealth = 1;
                    }

                    // Scale 1 and round index 0: online fighters all belong to the first round.
                    _newMatch.AddFighter(fighter, position, rotation, 1, 0, _isPlayer);

                }

                 
            }

            // Traps
            RegisterTrapsFromTrapsPreset(_newMatch, seasonConfig.trapPreset, false);
    }

    /// <summary>
    /// Development snapshot built fully from the defaultDevelopmentMatch asset, including its fixed
    /// and random seeds, so it repeats on every build.
    /// </summary>
    public MatchSnapshot GenerateDefaultDevelopmentMatch(MatchDifficulties _difficulty)
    {
        MatchSnapshot newMatch = new MatchSnapshot();

        // == Id ==
        newMatch.id = "development";

        // == Mission Key
        newMatch.missionNameKey = "development";

        // == Base type ==
        newMatch.type = defaultDevelopmentMatch.type;

        // == BaseMatch reference ==
        newMatch.originalBaseMatchReference = defaultDevelopmentMatch.GetResourcesFolder();
        newMatch.baseMatchName = defaultDevelopmentMatch.name;

        // == Date ==
        newMatch.date = DateTime.UtcNow;

        // == Game version ==
        newMatch.gameVersion = GameFSM.Instance.gameVersion;
        newMatch.compatibilityVersion = GameFSM.Instance.compatibilityVersion;

        // == Power ==
        newMatch.totalPower = defaultDevelopmentMatch.basePower;

        // == Player info ==
        newMatch.playerInfo = GetPlayerInfo();

        // == Enemy info ==
        newMatch.enemyInfo = GetEnemyInfoForAI();


        // == Seeds ==
        newMatch.fixedSeed = defaultDevelopmentMatch.fixedSeed;
        // Seeds come from the asset, not the clock.
        newMatch.randomSeed = defaultDevelopmentMatch.randomSeed;

        // == Costs ==
        newMatch.costs = defaultDevelopmentMatch.GetCosts(_difficulty);

        // == Rounds ==
        AddRoundToPlayerAndEnemy(newMatch, newMatch.totalPower, 1);

        // The enemy round gets the asset's base power and a loot metalevel of 1.
        return newMatch;
    }

    /// <summary>
    /// Test snapshot whose enemy side is copies of the given fighters. With a trap preset the
    /// copies stand on its safe cells; without one they use a fixed layout for one, two or three
    /// fighters.
    /// </summary>
    public MatchSnapshot GenerateDummyMatch(string _scenario, ScenarioTrapPreset _trapPresets, List<FighterData> _fighters)
    {
        // Dummy snapshots
        MatchSnapshot newMatch = new MatchSnapshot();

        // == Id ==
        newMatch.id = "development";

        // == Mission Key
        newMatch.missionNameKey = "development";

        // == Base type == 
        newMatch.type = defaultDevelopmentMatch.type;

        // == BaseMatch reference ==
        newMatch.originalBaseMatchReference = defaultDevelopmentMatch.GetResourcesFolder();
        newMatch.baseMatchName = defaultDevelopmentMatch.name;

        // == Date ==
        newMatch.date = DateTime.UtcNow;

        // == Game version ==
        newMatch.gameVersion = GameFSM.Instance.gameVersion;
        newMatch.compatibilityVersion = GameFSM.Instance.compatibilityVersion;

        // == Scene ==
        newMatch.scene = _scenario;

        // == Power ==
        newMatch.totalPower = defaultDevelopmentMatch.basePower;

        // == Player info ==
        newMatch.playerInfo = GetPlayerInfo();

        // == Enemy info ==
        newMatch.enemyInfo = GetEnemyInfoForAI();

        // == Seeds ==
        newMatch.fixedSeed = (int)DateTime.UtcNow.Ticks;
        // Both seeds share the clock value.
        newMatch.randomSeed = newMatch.fixedSeed;


        // == Costs ==
        newMatch.costs = defaultDevelopmentMatch.GetCosts(MatchDifficulties.NORMAL);

        // == Rounds ==
        AddRoundToPlayerAndEnemy(newMatch, newMatch.totalPower, 1);

        // Add traps
        if(_trapPresets != null)
        {
            // Traps are added to the enemy side (false), matching the enemy fighters placed below.
            RegisterTrapsFromTrapsPreset(newMatch, _trapPresets, false);

            // Set the dummys fighters to a friend fixed position.
            ScenarioTrapPreset.TrapSafeCell[] trapPositions = _trapPresets.GetSafeCells(_fighters.Count, null);

            for(int i = 0; i < _fighters.Count; i++)
            {
                // Works on a copy with a new GUID id so the originals are left as they are and the
                // enemy copies cannot share an id with player fighters.
                FighterData friendFighter =  _fighters[i].CreateCopy();

                friendFighter.id = System.Guid.NewGuid().ToString();

                // Safe cell i is used for fighter i, so the preset must offer at least as many
                // cells as there are fighters.
                Quaternion rotation = trapPositions[i].GetRotation();
                newMatch.AddFighter(friendFighter, trapPositions[i].position, rotation, 1,0,false);
            }
        }
        else
        {
            // All fighters in the fixed layout face 270° about Y, toward the origin from their
            // side at x = 5.
            Quaternion friendRotation = Quaternion.Euler(0, 270, 0);

            // Three fighters stand at x = 5 with z = 0, 3 and -3.
            Vector3[] positionsT = new Vector3[]{
            Vector3.right * 5,
            Vector3.right * 5 + Vector3.forward * 3,
            Vector3.right * 5 + Vector3.forward * -3
            };


            // Two fighters stand at z = 3 and -3, leaving the middle free.
            Vector3[] positionsS = new Vector3[]{
            Vector3.right * 5 + Vector3.forward * 3,
            Vector3.right * 5 + Vector3.forward * -3
            };
                
            // A single fighter stands at the middle slot (5, 0, 0).
            Vector3[] positonL = new Vector3[]{
            Vector3.right * 5,
            };

            // Chosen by fighter count; only counts of 1, 2 or 3 get a layout.
            Vector3[] finalPositions = null;
            if(_fighters.Count == 1)
            {
                finalPositions = positonL;
            }

            else if(_fighters.Count == 2)
            {
                finalPositions = positionsS;
            }

            else if(_fighters.Count == 3)
            {
                finalPositions = positionsT;
            }
                
            for(int i = 0; i < _fighters.Count; i++) 
            {
                FighterData friendFighter =  _fighters[i].CreateCopy();

                friendFighter.id = System.Guid.NewGuid().ToString();

                // The copies are added as enemy fighters in round 0.
                newMatch.AddFighter(friendFighter, finalPositions[i], friendRotation, 1,0,false);
            }
        }

        return newMatch;

    }

    // Combat mode creation

    public void DefaultCombatGeneration(ref MatchSnapshot _matchSnapshot, DefaultCombatMode _defaultCombat, GenerationDataForSnapshots _generationData = null)
    {
        // Places enemies from the mode's preset using the snapshot's total power and loot
        // metalevel, then the preset traps.
        _matchSnapshot.mode = MatchMode.DEFAULT;
        // The same trap preset is passed for placement, so fighters land on its safe cells and not
        // on traps.
        RegisterFightersFromCombatLevelPreset(_matchSnapshot, _defaultCombat.trapsPreset, _defaultCombat.enemiesPreset,_matchSnapshot.totalPower, 0, _matchSnapshot.lootMetaLevel, null);

        RegisterTrapsFromTrapsPreset(_matchSnapshot, _defaultCombat.trapsPreset, false);

        // Live event fixed rewards are only merged when the match was not played yet
        BaseMatch loadedBaseMatch = _matchSnapshot.LoadBaseMatch<BaseMatch>();
        // A base match that fails to load is treated as not played, so live-event rewards are
        // still merged.
        bool alreadyPlayed = false;

        if(loadedBaseMatch != null)
        {
            alreadyPlayed = loadedBaseMatch.IsAlreadyPlayed(_matchSnapshot.difficulty);
        }

        // Merging on an already-played difficulty is skipped; ProcessMatch likewise skips reward
        // handling when the match was already played.
        if(_matchSnapshot.liveEventFixedRewardsRegistry != null 
        && _matchSnapshot.liveEventFixedRewardsRegistry.HasRewards()
        && !alreadyPlayed)
        {
            // The registry is loaded, merged and wrapped again because the snapshot stores only
            // the saveable form.
            RewardsRegistry fixedRewardsRegistry = _matchSnapshot.fixedRewardsRegistry.LoadRegistry();
            fixedRewardsRegistry.Merge(_matchSnapshot.liveEventFixedRewardsRegistry.LoadRegistry());
            _matchSnapshot.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);
        }
    }

    /// <summary>
    /// Sets the round count from the hq level, picks one random trap preset for the whole match,
    /// builds round 0 and stores fixed rewards accumulated as if every round were won.
    /// </summary>
    public void RoundsCombatGeneration(ref MatchSnapshot _matchSnapshot, RoundsCombatMode _roundsCombatMode, GenerationDataForSnapshots _generationData = null)
    {
        _matchSnapshot.mode = MatchMode.ROUNDS;
        
        // Generation data wins when present so a stored hq level can be used; otherwise the
        // current save's hq level is read.
        int hqLevel = 0;

        if(_generationData != null)
        {
            hqLevel = _generationData.hqLevel;
        }
        else
        {
            hqLevel = GameFSM.gameData.GetHqLevel();
        }

        // The round count depends on the hq level and is stored so later rounds and reward totals
        // use the same limit.
        _matchSnapshot.maxRounds = _roundsCombatMode.GetRoundsCount(true, hqLevel);

        // True only when the mode has at least one trap preset.
        bool hasrandomEnvitoments = _roundsCombatMode.trapsPresets != null && !(_roundsCombatMode.trapsPresets.Length < 1);
        ScenarioTrapPreset combatMapData = null;      

        if(hasrandomEnvitoments)
        {
            // Apply random traps
            int idx = 0;
            // The chosen index is saved in trapsIndex so GenerateNewRoundSnapshot places later
            // rounds against the same preset.
            combatMapData = _roundsCombatMode.GetRandomTrapPreset(out idx);
            RegisterTrapsFromTrapsPreset(_matchSnapshot, combatMapData, false);
            // Stays -1 when no preset was chosen, which makes GenerateNewRoundSnapshot skip the
            // trap lookup.
            _matchSnapshot.trapsIndex = idx;
        }
        
        // Generate round 0
        GenerateNewRoundSnapshot(_matchSnapshot, _roundsCombatMode, 0);

        // == Fixed rewards ==
        RewardsRegistry fixedRewardsRegistry = GetAccumulatedFixedRewardsForRounds(_roundsCombatMode, _matchSnapshot, _matchSnapshot.totalPower, _matchSnapshot.fixedRewardsLootMetalevel, _matchSnapshot.maxRounds);
        // Fixed rewards are the sum over maxRounds rounds, with any live-event rewards scaled by
        // that count, and they replace any registry set by the base builder.
        _matchSnapshot.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);

    }

    /// <summary>
    /// Rebuilds a random-mode match from scratch: draws a new random seed, reseeds from the fixed
    /// seed, clears both sides, adds a fresh round, then picks traps and enemies. Live-event
    /// rewards are merged only when none of their reward types is already among the fixed rewards.
    /// </summary>
    public void RandomCombatGeneration(ref MatchSnapshot _matchSnapshot, RandomCombatMode _randomCombatMode, GenerationDataForSnapshots _generationData = null)
    {
        // Set mode
        _matchSnapshot.mode = MatchMode.RANDOM;

        // Drawn before the reseed below, so it comes from the previous Random state while
        // everything after follows the fixed seed.
        _matchSnapshot.randomSeed = UnityEngine.Random.Range(0, 9999);
        SetSeed(_matchSnapshot.fixedSeed);

        // Deletes existing data created for the same random match with older game info if exists
        _matchSnapshot.ClearFightersAndRounds(true);
        // Clears with both flag values so fighters and rounds left from an older build of the same
        // random match are removed from both sides before new ones are added.
        _matchSnapshot.ClearFightersAndRounds(false);

        // == Rounds ==
        AddRoundToPlayerAndEnemy(_matchSnapshot, _matchSnapshot.totalPower, _matchSnapshot.lootMetaLevel);

        // == Traps ==
        bool hasrandomEnvitoments = _randomCombatMode.trapsPresets != null && !(_randomCombatMode.trapsPresets.Length < 1);
        ScenarioTrapPreset trapToregister = null;
        // Stays 0 when there are no trap presets; trapsIndex is written only when a preset was
        // chosen.
        int idx = 0;

        if(hasrandomEnvitoments)
        {
            // Apply random traps
            trapToregister = _randomCombatMode.GetRandomTrapPreset(out idx);
            RegisterTrapsFromTrapsPreset(_matchSnapshot, trapToregister, false);
            _matchSnapshot.trapsIndex = idx;
        }

        // == AI fighters ==

        CombatLevelPreset enemiesPreset = _randomCombatMode.enemiesPreset;

        if(enemiesPreset != null)
        {
            // Trap preset is passed so the enemy fighters are placed on its safe cells.
            RegisterFightersFromCombatLevelPreset(_matchSnapshot, trapToregister, enemiesPreset, _matchSnapshot.totalPower, 0, _matchSnapshot.lootMetaLevel, null);
        }
        else // If no level preset, generate random fighter
        {
            int numFighters = 3;
            // Rounds up: a total power of 1000 gives 334 per fighter.
            int fighterMetalevelOrPower = Mathf.CeilToInt(_matchSnapshot.totalPower / (float)numFighters);

            foreach(RandomGeneratedFighterInfo randomFighter in GenerateRandomFighters(numFighters, _matchSnapshot.lootMetaLevel, trapToregister, fighterMetalevelOrPower,false,true, null, null))
            {
                _matchSnapshot.AddFighter(randomFighter.FighterData, randomFighter.position, randomFighter.rotation, randomFighter.scale, 0, false);
            }
        }

        // Live event fixed rewards are only merged when the fixed rewards have none of their types
        if(_matchSnapshot.liveEventFixedRewardsRegistry != null && _matchSnapshot.liveEventFixedRewardsRegistry.HasRewards())
        {
            // Loaded from the base builder's fixed rewards; this assumes that registry has already
            // been set on the snapshot.
            RewardsRegistry fixedRewardsRegistry = _matchSnapshot.fixedRewardsRegistry.LoadRegistry();
            RewardsRegistry liveEventFixedRewardRegistry = _matchSnapshot.liveEventFixedRewardsRegistry.LoadRegistry();

            List<RewardCollection> allFiexdLiveEventsRewards = liveEventFixedRewardRegistry.GetAllRewardsInOrder();
            // Stays true only if every live-event reward type is absent from the fixed rewards.
            // For example, fixed rewards holding type A and a live event offering A and B mean
            // nothing is merged.
            bool onlyRewardsFromLiveEvents = true;

            for(int i = 0; i < allFiexdLiveEventsRewards.Count; ++i)
            {
                int numberOfRewardsByRewardType = fixedRewardsRegistry.GetNumberOfRewards(allFiexdLiveEventsRewards[i].rewardType);
                if(numberOfRewardsByRewardType > 0)
                {
                    onlyRewardsFromLiveEvents = false;
                    break;
                }
               
            }

            if(onlyRewardsFromLiveEvents == true)
            {
                // Merged and rewrapped so the stored snapshot carries the combined rewards.
                fixedRewardsRegistry.Merge(liveEventFixedRewardRegistry);
                _matchSnapshot.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry);
            }
        }

    }

    #endregion

    #region Utils Mehtods


    /// <summary>
    /// Multiplier passed to GenerateAIFighterData for preset fighters. Any difficulty not listed
    /// returns 0.
    /// </summary>
    public float GetPowerMult(MatchDifficulties _difficulty)
    {
        float powerMult = 0;

        if (_difficulty == MatchDifficulties.EASY)
        {
            powerMult = powerMultForEasy;
        }
        else if(_difficulty == MatchDifficulties.HARD)
        {
            powerMult = powerMultForNormal;
        }
        else if (_difficulty == MatchDifficulties.EPIC)
        {
            powerMult = powerMultForHard;
        }

        return powerMult;

    }

    /// <summary>
    /// Samples powerDifficultyVariation at the given power; callers multiply power by the result.
    /// </summary>
    public float GetPowerVariationByPower(float _power)
    {
        float variation  = powerDifficultyVariation.Evaluate(_power);
        return variation;
    }

    /// <summary>
    /// Samples difficultyProbabilityCurve; callers pass a value drawn from -1..1.
    /// </summary>
    public float GetDifficultyProbability(float _testValue)
    {
        return difficultyProbabilityCurve.Evaluate(_testValue);
    }



    // Common utils used for secific functionalities


    private void RegisterFightersFromCombatLevelPreset(
        MatchSnapshot _match, 
        ScenarioTrapPreset _trapPreset,
        CombatLevelPreset _levelPreset, 
        int _power, 
        int _roundIndex, 
        int _lootMetaLevel,
        List<Vector3> _alreadyOccupiedPositions = null
    )
    {
        // Builds one AI fighter per preset position, splitting _power evenly, and places them
        // either on random safe cells or close to the preset's own positions.
        FighterManager fighterManager = FighterManager.Instance;

        // A null preset adds no fighters.
        if(_levelPreset == null)
        {
            return;
        }

        bool fighterPositionsAreRandom = _levelPreset.randomPositions;

        // Passing occupied positions, as later rounds do, forces random placement so new fighters
        // avoid cells already in use.
        if(_alreadyOccupiedPositions != null)
        {
            fighterPositionsAreRandom = true;
        }

        int numFighters = _levelPreset.fighterPositions.Count;
        ScenarioTrapPreset finalTrapPreset;

        // The no-trap fallback lets safe cells be queried even when the mode has no traps.
        if(_trapPreset != null)
        {
            finalTrapPreset = _trapPreset;
        }
        else
        {
            finalTrapPreset = trapPresetWithNoTraps;
        }

        List<Vector3> positions = new List<Vector3>();
        List<Quaternion> rotations = new List<Quaternion>();

        if(fighterPositionsAreRandom)
        {
            // One safe cell per preset position, skipping the occupied positions when given.
            ScenarioTrapPreset.TrapSafeCell[] safeCells = finalTrapPreset.GetSafeCells(numFighters, _alreadyOccupiedPositions);

            for(int i = 0; i < _levelPreset.fighterPositions.Count; i++)
            {
                positions.Add(safeCells[i].position);
                rotations.Add(safeCells[i].GetRotation());
            }
        }
        else
        {
            // Starts with every preset position marked as taken so a safe cell chosen for one
            // fighter cannot fall on another fighter's preset spot.
            List<Vector3> takenPositions = new List<Vector3>();

            for(int i = 0; i < _levelPreset.fighterPositions.Count; i++)
            {
                takenPositions.Add(_levelPreset.fighterPositions[i].position);
            }

            for(int i = 0; i < _levelPreset.fighterPositions.Count; i++)
            {
                CombatLevelPreset.FighterPosition fighterPosition = _levelPreset.fighterPositions[i];
                bool hasTrap = false;

                // The check is on squared distance: less than 4.5 means within about 2.12 units of
                // a safe cell in safeCellList. When that holds, the preset position is kept as it
                // is.
                foreach(ScenarioTrapPreset.TrapSafeCell trapSafeCell in finalTrapPreset.safeCellList)
                {
                    float distance = (fighterPosition.position - trapSafeCell.position).sqrMagnitude;
                    if(distance < 4.5f)
                    {
                        hasTrap = true;
                        break;
                    }
                }

                // If there's not trap, add the positions
                if(!hasTrap)
                {
                    // Otherwise one free safe cell is requested, and it is added to the taken list
                    // so the next fighter cannot get the same cell.
                    ScenarioTrapPreset.TrapSafeCell[] trapSafeCells = finalTrapPreset.GetSafeCells(1, takenPositions);

                    if(trapSafeCells != null)
                    {
                        positions.Add(trapSafeCells[0].position);
                        rotations.Add(trapSafeCells[0].GetRotation());

                        takenPositions.Add(trapSafeCells[0].position);
                    }
                    else
                    {
                        // When no safe cell is returned, the preset's own position and orientation
                        // are used.
                        positions.Add(fighterPosition.position);
                        rotations.Add(fighterPosition.orientation);
                    }

                    

                }
                else
                {
                    positions.Add(fighterPosition.position);
                    rotations.Add(fighterPosition.orientation);
                }
                
            }
           
        }

        for (int i = 0; i < _levelPreset.fighterPositions.Count; i++)
        {
            CombatLevelPreset.FighterPosition fighterPosition = _levelPreset.fighterPositions[i];

            // Even split of the total: 1000 over 3 positions gives round(333.33) = 333 each. The
            // MIN_POWER clamp then raises very small shares.
            int fighterPower = Mathf.RoundToInt((float)_power / _levelPreset.fighterPositions.Count);
            fighterPower = Mathf.Clamp(fighterPower, MIN_POWER, int.MaxValue);

            float powerMult = GetPowerMult(_match.difficulty);

            // Per-position overrides from the preset are handed to the generator with the computed
            // power.
            FighterManager.FighterGenerationOverrideFields overrideFields = new FighterManager.FighterGenerationOverrideFields(fighterPosition);

            // Fighters are generated in position order, so positions[i] and rotations[i] line up
            // with preset entry i.
            FighterData fighterData = fighterManager.GenerateAIFighterData(
                fighterPosition.type, 
                _lootMetaLevel,
                fighterPower,
                false,
                powerMult, 
                fighterPosition.fighterPreset,
                true,
                0,
                overrideFields);
            
            Vector3 position = positions[i];
            Quaternion rotation = rotations[i];
            float scale = fighterPosition.fighterScale;

           _match.AddFighter(fighterData, position, rotation, scale, _roundIndex, false);
        }
    }

    /// <summary>
    /// Adds every trap of the preset to the chosen side; a null preset adds nothing.
    /// </summary>
    private void RegisterTrapsFromTrapsPreset(MatchSnapshot _match, ScenarioTrapPreset _trapsPreset, bool _isPlayer)
    {
        if(_trapsPreset == null)
        {
            return;
        }

        for(int i = 0; i < _trapsPreset.scenarioTraps.Count; i++)
        {
            ScenarioTrapPreset.TrapConfig trapPosition = _trapsPreset.scenarioTraps[i];

            _match.AddTrap(trapPosition, _isPlayer);
        }
    }

    /// <summary>
    /// Reseeds the global UnityEngine.Random, so every later draw, including ones in other
    /// components, follows from this seed until it is reseeded.
    /// </summary>
    private void SetSeed(int _fixedSeed)
    {
        UnityEngine.Random.InitState(_fixedSeed);
    }

    // Dummy Online Matches
    private int GetMetaLevelDifficultyVariationForDummyEnemies(MatchDifficulties _difficulty)
    {
        // Random.Range with ints excludes its maximum, so NORMAL (and any unlisted difficulty)
        // yields -2..1, HARD always 3 and EPIC 5..6.
        int maxVariation = 0;
        int minVariation = 0;

        switch(_difficulty)
        {
            case MatchDifficulties.NORMAL:
                maxVariation = MAX_METALEVEL_VARIATION_FOR_MP_DUMMY_NORMAL;
                minVariation = MIN_METALEVEL_VARIATION_FOR_MP_DUMMY_NORMAL;
                break;

            case MatchDifficulties.HARD:
                maxVariation = MAX_METALEVEL_VARIATION_FOR_MP_DUMMY_HARD;
                minVariation = MIN_METALEVEL_VARIATION_FOR_MP_DUMMY_HARD;
                break;

            case MatchDifficulties.EPIC:
                maxVariation = MAX_METALEVEL_VARIATION_FOR_MP_DUMMY_EPIC;
                minVariation = MIN_METALEVEL_VARIATION_FOR_MP_DUMMY_EPIC;
                break;

            default:

                maxVariation = MAX_METALEVEL_VARIATION_FOR_MP_DUMMY_NORMAL;
                minVariation = MIN_METALEVEL_VARIATION_FOR_MP_DUMMY_NORMAL;
                break;
        }

        // The draw uses the current Random state, which the dummy-match builder has not reseeded
        // at this point.
        return UnityEngine.Random.Range(minVariation, maxVariation);
    }

    /// <summary>
    /// Pairs generated fighter data with the position, rotation and scale chosen for it before it
    /// is added to a snapshot.
    /// </summary>
    public class RandomGeneratedFighterInfo
    {
        public Vector3 position;
        public Quaternion rotation;
        public float scale;

        public RandomGeneratedFighterInfo(FighterData _fighter)
        {
            FighterData = _fighter;
        }

        /// <summary>
        /// Set only by the constructor, so the fighter of an info object never changes.
        /// </summary>
        public FighterData FighterData { get; private set; }
    }

    /// <summary>
    /// Generates _numFighters fighters of any type with multiplier 1, then gives each a safe cell
    /// of the trap preset (or the no-trap fallback) and scale 1. _metaLevelOrPower is passed with
    /// _isMetaLevel, which picks how the generator reads it.
    /// </summary>
    private RandomGeneratedFighterInfo[] GenerateRandomFighters(int _numFighters, int _combatMetalevel, ScenarioTrapPreset _scenarioTrapPreset, int _metaLevelOrPower, bool _isMetaLevel, bool _isAI, FighterPresetSO _fighterPreset = null, List<Vector3> _occupiedPositions = null)
    {
        RandomGeneratedFighterInfo[] fighters = new RandomGeneratedFighterInfo[_numFighters];

        for (int i = 0; i < _numFighters; i++)
        {
            // All fighters are generated before any safe cell is requested.
            FighterData fighterData = FighterManager.Instance.GenerateAIFighterData(FighterTypes.ALL, _combatMetalevel, _metaLevelOrPower, _isMetaLevel, 1, _fighterPreset, _isAI, 0, null);
            fighters[i] = new RandomGeneratedFighterInfo(fighterData);
        }

        if(_scenarioTrapPreset == null){

            _scenarioTrapPreset = trapPresetWithNoTraps;
        }


        // Fighter i gets cell i, so the preset must return at least _numFighters cells.
        ScenarioTrapPreset.TrapSafeCell[] positions = _scenarioTrapPreset.GetSafeCells(_numFighters, _occupiedPositions);

        for (int i = 0; i < _numFighters; i++)
        {
            RandomGeneratedFighterInfo currentFighter = fighters[i];
            currentFighter.position = positions[i].position;
            currentFighter.rotation = positions[i].GetRotation();
            currentFighter.scale = 1;

        }

        return fighters;
    }

    #endregion

    /// <summary>
    /// Optional inputs for live-event and round snapshots. Zero min and max power, or zero min and
    /// max loot metalevel, mean the value is taken from the player's fighters instead.
    /// </summary>
    [Serializable]
    public class GenerationDataForSnapshots
    {
        public int minPower;
        public int maxPower;
        public int minLootMetaLevel;
        public int maxLootMetaLevel;
        /// <summary>
        /// Base seed for a live-event run; each stage adds its index to it.
        /// </summary>
        public int fixedSeed;
        /// <summary>
        /// Used by RoundsCombatGeneration in place of the current save's hq level.
        /// </summary>
        public int hqLevel;
    }

    /// <summary>
    /// Player block for the local user, read from the current save.
    /// </summary>
    private MatchSnapshot.MatchPlayerInfo GetPlayerInfo()
    {

        UserInfo user = GameFSM.userSaveGame.user; 
        return GetUserInfo(user, GameFSM.gameData);
       
     }

    // We need the user's savegame for getting fighters info (level and health)
    private MatchSnapshot.MatchPlayerInfo GetUserInfo(UserInfo _user, GameData _userGameData)
    {
        // Builds a player block from a user and their game data. Fame, power, division and level
        // are read with the false argument, and fighter count, clan data and stat bonuses come
        // from the game data.
        MatchSnapshot.MatchPlayerInfo playerInfo = new MatchSnapshot.MatchPlayerInfo();

        playerInfo.id = _user.GetUserId(false);

        playerInfo.name = _user.GetUserName();

        playerInfo.isHuman = true;

        playerInfo.fame = _user.GetFame(false);

        playerInfo.bestThreeFightersPowerSum = _user.GetPlayerPower(false);

        playerInfo.division = _user.GetDivision(false);

        playerInfo.cityLevel = _user.GetLevel(false);

        // Counts all fighters; the loop below counts only those that can fight.
        playerInfo.fightersCount = _userGameData.fighters.Count;

        playerInfo.clanName = _userGameData.clanName;

        playerInfo.clanBanner = _userGameData.bannerBase64;

        playerInfo.clanXP = _userGameData.clanXP;

        for(int i = 0; i < _userGameData.fighters.Count; i++)
        {
            // A fighter can fight only when it has no current task.
            TaskTypes taskType = _userGameData.GetFighterCurrentTask(_userGameData.fighters[i]);

            if(taskType == TaskTypes.NONE)
            {
                playerInfo.fightersCountThatCanCombat++;
            }
        }

        Dictionary<StatType, float> bonusStats = _userGameData.GetGlobalAccumulatedStatsBonus(exampleStats.fighterStats);

        // Bonuses are copied only when there is at least one, so fighterStatBonus is left unset
        // otherwise.
        if(bonusStats != null && bonusStats.Count > 0)
        {
            playerInfo.fighterStatBonus = bonusStats;
            // Only the first active donation bonus is recorded.
            if (_userGameData.HasSomeDonationActive())
            {
                playerInfo.clanDonationBonusId = _userGameData.clanDonationsBonuses[0].bonusId;
                playerInfo.clanDonationResource = _userGameData.clanDonationsBonuses[0].associatedResource;
            }
        }

        return playerInfo;
    }

    /// <summary>
    /// Fixed enemy block for AI opponents; all other fields keep their defaults.
    /// </summary>
    private MatchSnapshot.MatchPlayerInfo GetEnemyInfoForAI()
    {
        MatchSnapshot.MatchPlayerInfo playerInfo = new MatchSnapshot.MatchPlayerInfo();

        playerInfo.id = "AI";
        playerInfo.isHuman = false;
        playerInfo.name = "AI Enemy";

        return playerInfo;
    }

    /// <summary>
    /// Sample first names fed to MarkovNameGenerator to make names for dummy online opponents.
    /// </summary>
    public static string[] NAMES = new string[] {"Sofía","Camila","Valentina","Isabella","Valeria","Daniela","Mariana","Sara","Victoria","Gabriela","Ximena","Andrea","Natalia","Mía","Martina","Lucía","Samantha","María","María Fernanda","Nicole","Alejandra","Paula","Emily","María José","Fernanda","Luciana","Ana Sofía","Melanie","Regina","Catalina","Ashley","Renata","Agustina","Abril","Emma","Emilia","Jazmín","Juanita","Briana","Vanessa","Antonia","Laura","Antonella","Luna","Carla","Allison","Monserrat","Paulin","Isabel","Juliana","Valerie","Florencia","Adriana","Naomí","Amanda","Ariana","Morena","Natalie","Constanza","Lola","Zoe","Carolina","Micaela","Julia","Claudia","Paola","Alexa","Elena","Isidora","Rebeca","Josefina","Abigail","Julieta","Melissa","Michelle","Alba","María Camila","Angela","Delfina","Aitana","Stephanie","Fátima","Manuela","Alexandra","Paloma","Candela","Clara","Laura Sofía","Diana","Ana María","Guadalupe","Bárbara","Bianca","Miranda","Sabrina","Pilar","Ana María","Marta","Ana",
        "Santiago","Sebastián","Diego","Nicolás","Samuel","Alejandro","Daniel","Mateo","Ángel","Matías","Gabriel","Tomás","David","Emiliano","Andrés","Joaquín","Carlos","Alexander","Adrián","Lucas","Benjamín","Leonardo","Rodrigo","Felipe","Francisco","Pablo","Martín","Fernando","Isaac","Manuel","Juan Pablo","Emmanuel","Emilio","Vicente","Eduardo","Juan","Javier","Jorge","Aarón","José","Erick","Luis","Cristian","Ignacio","Christopher","Jesús","Kevin","Juan José","Agustín","Juan David","Simón","Joshua","Maximiliano","Miguel Ángel","Juan Sebastián","Bruno","Iván","Gael","Miguel","Thiago","Jerónimo","Hugo","Ricardo","Antonio","Ian","Anthony","Pedro","Rafael","Jonathan","Esteban","Juan Manuel","Julián","Mauricio","Oscar","Santino","Axel","Sergio","Guillermo","Matthew","Valentín","Bautista","Álvaro","Dylan","Marcos","Kimberly","Luciano","Mario","César","Cristóbal","Luca","Iker","Juan Andrés","Gonzalo","Roberto","Valentino","Facundo","Patricio","Diego Alejandro","Josué","Franco"};
    /// <summary>
    /// Sample surnames fed to the second MarkovNameGenerator.
    /// </summary>
    public static string[] SURNAMES = new string[] {"Garcia","Gonzalez","Rodriguez","Fernandez","Lopez","Martinez","Sanchez","Perez","Gomez","Martin","Jimenez","Ruiz","Hernandez","Diaz","Moreno","Alvarez","Muñoz","Romero","Alonso","Gutierrez","Navarro","Torres","Dominguez","Vazquez","Ramos","Gil","Ramirez","Serrano","Blanco","Suarez","Molina","Morales","Ortega","Delgado","Castro","Ortiz","Rubio","Marin","Sanz","Nuñez","Iglesias","Medina","Garrido","Santos","Castillo","Cortes","Lozano","Guerrero","Cano","Prieto","Mendez","Calvo","Cruz","Gallego","Vidal","Leon","Herrera","Marquez","Peña","Cabrera","Flores","Campos","Vega","Diez","Fuentes","Carrasco","Caballero","Nieto","Reyes","Aguilar","Pascual","Herrero","Santana","Lorenzo","Hidalgo","Montero","Ibañez","Gimenez","Ferrer","Duran","Vicente","Benitez","Mora","Santiago","Arias","Vargas","Carmona","Crespo","Roman","Pastor","Soto","Saez","Velasco","Soler","Moya","Esteban","Parra","Bravo","Gallardo","Rojas"};

    /// <summary>
    /// Bounds for GetMetaLevelDifficultyVariationForDummyEnemies, used with an exclusive maximum.
    /// </summary>
    private static readonly int MAX_METALEVEL_VARIATION_FOR_MP_DUMMY_NORMAL = 2;
    private static readonly int MIN_METALEVEL_VARIATION_FOR_MP_DUMMY_NORMAL = -2;

    private static readonly int MAX_METALEVEL_VARIATION_FOR_MP_DUMMY_HARD = 4;
    private static readonly int MIN_METALEVEL_VARIATION_FOR_MP_DUMMY_HARD = 3;

    private static readonly int MAX_METALEVEL_VARIATION_FOR_MP_DUMMY_EPIC = 7;
    private static readonly int MIN_METALEVEL_VARIATION_FOR_MP_DUMMY_EPIC = 5;

    /// <summary>
    /// Builds the profile of a generated online opponent from the real player's profile: a random
    /// id and generated name, fame drawn inside the division chosen by difficulty, the player's
    /// power and division, a city level near theirs, and stat bonuses scaled by a random factor.
    /// </summary>
    private MatchSnapshot.MatchPlayerInfo GenerateDummyPlayer(MatchSnapshot.MatchPlayerInfo _realPlayerReference, MatchDifficulties _difficulty)
    {
        MatchSnapshot.MatchPlayerInfo dummyPlayer = new MatchSnapshot.MatchPlayerInfo();

        // A new GUID each time, so every dummy opponent has its own id.
        dummyPlayer.id = System.Guid.NewGuid().ToString();

        // Both generators are rebuilt on every call from the static lists.
        MarkovNameGenerator nameGenerator = new MarkovNameGenerator(NAMES, 0, 7); 
        MarkovNameGenerator surnameGenerator = new MarkovNameGenerator(SURNAMES, 0, 7);
        string name = nameGenerator.NextName + " " + surnameGenerator.NextName;
        dummyPlayer.name = name;
        
        dummyPlayer.isHuman = false;

        int userDivision = _realPlayerReference.division;
        // The division index is the player's division shifted by the difficulty's enum value,
        // clamped at 0 so it never goes negative.
        LeagueEvent.DivisionInfo divisionInfo = leagueEvent.GetDivisionInfoAtIndex(Mathf.Max(0, userDivision + (int)_difficulty));

        // The lower bound is clamped at 0. Random.Range with ints excludes the max, so fame stays
        // below the ascend threshold.
        int minDivisionFame = Mathf.Clamp(divisionInfo.fameToFallDivision, 0, int.MaxValue);
        int maxDivisionFame =  divisionInfo.fameToAscendDivision;

        dummyPlayer.fame = UnityEngine.Random.Range(minDivisionFame, maxDivisionFame);

        // The dummy copies the player's power and division, so power-based fame and XP see an
        // evenly matched opponent.
        dummyPlayer.bestThreeFightersPowerSum = _realPlayerReference.bestThreeFightersPowerSum;
        dummyPlayer.division = userDivision;

       

        // Dummy opponents always field three fighters, all able to fight.
        dummyPlayer.fightersCount = 3;
        dummyPlayer.fightersCountThatCanCombat = 3;

        // Random.Range(-5, 6) gives -5..5, so a level-20 player meets levels 15..25, clamped at 0.
        int levelFinal = _realPlayerReference.cityLevel +  UnityEngine.Random.Range(-5, 6);
        levelFinal = Mathf.Clamp(levelFinal, 0, int.MaxValue);

        dummyPlayer.cityLevel = levelFinal;

        // Always set, even when empty, so the dummy never has a null bonus map.
        dummyPlayer.fighterStatBonus = new Dictionary<StatType, float>();
        if(_realPlayerReference.fighterStatBonus != null)
        {
            foreach(KeyValuePair<StatType, float> statBonus in _realPlayerReference.fighterStatBonus)
            {
                // Random value
                float aux = statBonus.Value * UnityEngine.Random.Range(0.8f, 1.2f);
                // Each bonus is scaled by a factor drawn from 0.8..1.2; a 10% bonus becomes
                // 8%–12%.
                dummyPlayer.fighterStatBonus.Add(statBonus.Key, aux);
            }
        }

        return dummyPlayer;
    }

    /// <summary>
    /// City level at which players with fewer than three fighters get their power sums scaled up in
    /// GetCombatPowerBasedOnUserFighters.
    /// </summary>
    private static readonly int CITY_LEVEL_TO_NORMAL_ENEMY_NUMBER = 9;
    #region BRAWLER MODE

    /// <summary>
    /// Estimates a combat power for the player's current roster. It instantiates each fighter to
    /// read its power, sums the values returned for the strongest and weakest three, derives a
    /// min/max window from powerDifficultyVariation, and picks a point in it either randomly by the
    /// probability curve or by _progress. The chosen point is returned through _difficultyProgress.
    /// </summary>
    public int GetCombatPowerBasedOnUserFighters(bool _useDifficultyBalance, float _progress, MatchDifficulties _difficulty, out float _difficultyProgress)
    {
        int combatPower = 0;
        _difficultyProgress = 0.5f;
        // With no fighters it returns 0 power and a progress of 0.5.
        if (GameFSM.gameData.fighters.Count == 0)
        {
            return combatPower;
        }
        float[] playerFightersPowers = new float[GameFSM.gameData.fighters.Count];

        for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
        {
            FighterData currentFighter = GameFSM.gameData.fighters[i];
            
            // The power of the fighters is obtained by instantiating them
            Dictionary<StatType, float> bonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(Instance.exampleFighterStats.fighterStats);
            // Powers are read from instantiated fighters with the global stat bonuses applied,
            // since the power comes from the spawned fighter's stats component.
            GameObject fighter = FighterManager.Instance.InstantiateFighter(currentFighter, false, bonus, new FIGHTER_PREFABS[1]);
            FighterStats currentFighterStats = fighter.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;
            playerFightersPowers[i] = currentFighterStats.GetPower(false);
            // Object.Destroy removes the temporary fighter at the end of the frame, not
            // immediately.
            Destroy(fighter);
        }
        // With two fighters both sums cover two values; with five, three each.
        int numFightersForCalc = Mathf.Clamp(BASE_FIGHTERS_TO_EVALUATE_WHEN_CALC_MATCH_COMBAT_POWER, 0, GameFSM.gameData.fighters.Count);
        float[] maxPowers = BravoMaths.GetNMaxValues(playerFightersPowers, numFightersForCalc);
        float[] minPowers = BravoMaths.GetNMinValues(playerFightersPowers, numFightersForCalc);

        float playerFightersPowerSum = 0;
        for (int i = 0; i < maxPowers.Length; i++)
        {
            playerFightersPowerSum += maxPowers[i];
        }
        float playerFightersMinPowerSum = 0;
        for (int i = 0; i < minPowers.Length; i++)
        {
            playerFightersMinPowerSum += minPowers[i];
        }
        // From city level 9, a one-fighter roster has its sums tripled and a two-fighter roster
        // has them multiplied by 1.5.
        if (GameFSM.userSaveGame.GetUserInfo().GetLevel(true) >= CITY_LEVEL_TO_NORMAL_ENEMY_NUMBER)
        {
            int numFIghtersPlayer = GameFSM.gameData.fighters.Count;

            if (numFIghtersPlayer == 1)
            {
                playerFightersPowerSum *= 3;
                playerFightersMinPowerSum *= 3;
            }

            if (numFIghtersPlayer == 2)
            {
                playerFightersPowerSum *= 1.5f;
                playerFightersMinPowerSum *= 1.5f;
            }
        }
        // Max power is the sum scaled by the variation curve: sum 1000 with v = 1.2 gives 1200.
        int combatPowerMax = Mathf.RoundToInt(playerFightersPowerSum * Instance.GetPowerVariationByPower(playerFightersPowerSum));
        int combatPowerMin = 0;

        float powerDiff;
        // EASY mirrors the gap below the weaker fighters' sum; other difficulties mirror it below
        // the stronger sum. Sum 1000 with v = 1.2 gives min 800; EASY with a min sum of 600 and v
        // = 1.1 gives 540. Both are floored at 100.
        if (_difficulty == MatchDifficulties.EASY)
        {
            powerDiff = playerFightersMinPowerSum * Instance.GetPowerVariationByPower(playerFightersMinPowerSum) - playerFightersMinPowerSum;
            combatPowerMin = Mathf.RoundToInt(playerFightersMinPowerSum - powerDiff);
            combatPowerMin = Mathf.Max(combatPowerMin, 100);
        }
        else
        {
            powerDiff = playerFightersPowerSum * Instance.GetPowerVariationByPower(playerFightersPowerSum) - playerFightersPowerSum;
            combatPowerMin = Mathf.RoundToInt(playerFightersPowerSum - powerDiff);
            combatPowerMin = Mathf.Max(combatPowerMin, 100);
        }
       
        float currentProgressDifficultyProbability = 1;
        // Random progress uses the same half-folding of the curve sample as the live-event
        // builder. Balanced progress maps _progress from -1..1 onto 0..1.
        if (!_useDifficultyBalance)
        {
            float probabilityTestValue = UnityEngine.Random.Range(-1f, 1f);
            currentProgressDifficultyProbability = Instance.GetDifficultyProbability(probabilityTestValue);

            if (probabilityTestValue > 0)
            {
                currentProgressDifficultyProbability = 1 - currentProgressDifficultyProbability / 2;
            }
            else
            {
                currentProgressDifficultyProbability /= 2;
            }
            
            
        }
        else
        {
            // A balance of 0.5 gives (1 + 0.5) / 2 = 0.75.
            currentProgressDifficultyProbability = (1 + _progress) / 2;
        }

        // With min 800, max 1200 and progress 0.75 the result is 1100.
        combatPower = Mathf.RoundToInt(Mathf.Lerp(combatPowerMin, combatPowerMax, currentProgressDifficultyProbability));
        _difficultyProgress = currentProgressDifficultyProbability;
        return combatPower;

    }

    /// <summary>
    /// Loot metalevel counterpart of the power estimate. It averages the returned strongest and
    /// weakest meta levels over three and lerps between the two averages with the progress from the
    /// power estimate, so loot follows the same difficulty point.
    /// </summary>
    public int GetCombatLootMetalevelBasedOnUserFighters(float _difficultyProgress)
    {
        int lootMetaLevel = 0;
        // With no fighters it returns 0.
        if (GameFSM.gameData.fighters.Count == 0)
        {
            return lootMetaLevel;
        }

        float[] playerFightersPowers = new float[GameFSM.gameData.fighters.Count];

        for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
        {
            FighterData currentFighter = GameFSM.gameData.fighters[i];
            playerFightersPowers[i] = currentFighter.GetMetaLevel(false);
        }
        int numFightersForCalc = Mathf.Clamp(BASE_FIGHTERS_TO_EVALUATE_WHEN_CALC_MATCH_COMBAT_POWER, 0, GameFSM.gameData.fighters.Count);
        float[] maxPowers = BravoMaths.GetNMaxValues(playerFightersPowers, numFightersForCalc);
        float[] minPowers = BravoMaths.GetNMinValues(playerFightersPowers, numFightersForCalc);

        float playerFightersMaxMeta = 0;
        for (int i = 0; i < maxPowers.Length; i++)
        {
            playerFightersMaxMeta += maxPowers[i];
        }
        float playerFightersMinMeta = 0;
        for (int i = 0; i < minPowers.Length; i++)
        {
            playerFightersMinMeta += minPowers[i];
        }

        // The sums are always divided by 3, even when fewer fighters were summed. With sums 27 and
        // 22 the averages are 9 and 7.33, and progress 0.5 gives round(8.17) = 8.
        float maxMetaAverage = playerFightersMaxMeta/3;
        float minMetaAverage = playerFightersMinMeta/3;

        lootMetaLevel = Mathf.RoundToInt(Mathf.Lerp(minMetaAverage, maxMetaAverage, _difficultyProgress));
        
        return lootMetaLevel;
    }

    /// <summary>
    /// Appends one round to each side: an empty round for the player and an enemy round carrying
    /// the given combat power and loot metalevel.
    /// </summary>
    private void AddRoundToPlayerAndEnemy(MatchSnapshot _matchSnapshot, int _combatPower, int _combatLootMetalevel)
    {
        // The flag selects the side: true is the player.
        _matchSnapshot.AddNewRoundSnapshot(new RoundSnapshot(), true);

        RoundSnapshot roundEnemy = new RoundSnapshot();
        int playerCombatPower = _combatPower;
        int playerCombatLootMetalevel = _combatLootMetalevel;
        roundEnemy.UpdatePower(playerCombatPower);
        roundEnemy.UpdateLootMetaLevel(playerCombatLootMetalevel);
        // The enemy round holds the power and loot used for fame, XP and rewards.
        _matchSnapshot.AddNewRoundSnapshot(roundEnemy, false);
    }

    #endregion
    #region ROUND MODE

    /// <summary>
    /// Sums the table fixed rewards for rounds 0.._wonRounds-1, each at its own round loot
    /// metalevel, then adds the live-event rewards multiplied by _wonRounds when the match has not
    /// been played on this difficulty.
    /// </summary>
    public RewardsRegistry GetAccumulatedFixedRewardsForRounds(RoundsCombatMode _roundsCombatMode, MatchSnapshot _matchSnapshot, int _basePower, int _lootMetaLevel, int _wonRounds)
    {
        RewardsRegistry fixedRewardsRegistry = new RewardsRegistry();

        for(int roundIndex = 0; roundIndex < _wonRounds; roundIndex++)
        {
            // Each round's loot metalevel is derived from the base power and base loot level, so
            // later rounds can give higher-tier rewards.
            int roundLoootmetalevel = _roundsCombatMode.GetRoundFinalLootMetalevel(roundIndex, _basePower, _lootMetaLevel);

            fixedRewardsRegistry.Merge(GenerateFixedRewardsForRandomMatch(roundLoootmetalevel));
        }

        // A base match that fails to load counts as not played.
        BaseMatch loadedBaseMatch = _matchSnapshot.LoadBaseMatch<BaseMatch>();
        bool alreadyPlayed = false;

        if(loadedBaseMatch != null)
        {
            alreadyPlayed = loadedBaseMatch.IsAlreadyPlayed(_matchSnapshot.difficulty);
        }

        // Live event fixed rewards are multiplied by the amount of rounds won
        if(_matchSnapshot.liveEventFixedRewardsRegistry != null 
        && _matchSnapshot.liveEventFixedRewardsRegistry.HasRewards()
        && _wonRounds > 0
        && !alreadyPlayed)
        {   
            RewardsRegistry liveEventFixedRewardRegistry = _matchSnapshot.liveEventFixedRewardsRegistry.LoadRegistry();

            List<RewardCollection> rewards = liveEventFixedRewardRegistry.GetAllRewardsInOrder();

            for(int i = 0; i < rewards.Count; ++i)
            {
                
                // Quantities are scaled in place on the loaded registry's collections: 3 won
                // rounds turn a reward of 10 into 30.
                rewards[i].quantity *= _wonRounds;
                
            }

            fixedRewardsRegistry.Merge(liveEventFixedRewardRegistry);
        }

        return fixedRewardsRegistry;
    }

    #endregion 
    #region Fake Online Match

    /// <summary>
    /// Looks up the random-mission table by loot metalevel and registers that level's fixed rewards
    /// in a new registry.
    /// </summary>
    private RewardsRegistry GenerateFixedRewardsForRandomMatch(int _lootMetalevel)
    {
        RewardsAndCostsForRandomMissions.Level rewards = null;

        // Levels beyond the table reuse the last entry: with 20 levels, metalevel 25 reads index
        // 19.
        if(_lootMetalevel >= rewardsAndCostsforRandomMissions.levels.Length)
        {
            rewards = rewardsAndCostsforRandomMissions.levels[rewardsAndCostsforRandomMissions.levels.Length - 1];
        }
        else
        {
            rewards = rewardsAndCostsforRandomMissions.levels[_lootMetalevel];
        }

        RewardsRegistry fixedRewardsRegistry = new RewardsRegistry();
        fixedRewardsRegistry.RegisterFixedRewardsHelper(rewards.fixedRewards.array);
        
        return fixedRewardsRegistry;
    }



    #endregion


    #region Live evnets
    /// <summary>
    /// Keeps the snapshot's live-event rewards in line with the current event. When an active event
    /// whose private prerequisites are met offers extra resources, they are added only if the
    /// snapshot has none yet. When that event offers none, or no event is active, existing
    /// live-event rewards are removed. An active event that fails its prerequisites leaves the
    /// snapshot unchanged.
    /// </summary>
    private void ManageSeasonRewards(ref MatchSnapshot _matchSnapshot)
    {
        bool hasLiveEventToAdd = LiveEventManager.Instance.ThereIsAnActiveLiveEvent();
        // Existing live-event rewards are never replaced, so regenerating a snapshot does not
        // reroll or stack them.
        bool alreadyHasLiveEventRewards = _matchSnapshot.liveEventFixedRewardsRegistry != null && _matchSnapshot.liveEventFixedRewardsRegistry.HasRewards();
        string reasonToNotShowEvent;
        if(hasLiveEventToAdd && LiveEventManager.Instance.currentEvent.MeetPrivatePreRequiremenets(out reasonToNotShowEvent))
        {
            SerializableLiveEvent liveEventToAdd = LiveEventManager.Instance.currentEvent;
            GFFResourcesCollection[] liveEventResourcesToAdd = liveEventToAdd.GetExtraResourcestoAllCombats();

            bool hasEventExtraResourcesToAdd = liveEventResourcesToAdd != null && liveEventResourcesToAdd.Length > 0;

            if(hasEventExtraResourcesToAdd && !alreadyHasLiveEventRewards)
            {
                // The gift registry is built from the event's extra resources with an empty id.
                RewardsRegistry extraRegistry = GiftManager.Instance.CreateGiftRegistry(String.Empty, liveEventResourcesToAdd);
                _matchSnapshot.liveEventFixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(extraRegistry);
            }
            else if(!hasEventExtraResourcesToAdd)
            {
                if(alreadyHasLiveEventRewards)
                {
                    _matchSnapshot.liveEventFixedRewardsRegistry = null;
                }
            }
        }
        else if(!hasLiveEventToAdd)
        {
            if(alreadyHasLiveEventRewards)
            {
                _matchSnapshot.liveEventFixedRewardsRegistry = null;
            }
        }
    }
    #endregion

    #region Process Results

    /// <summary>
    /// Builds the result of the current round. _gameOver false means the player won. It sums each
    /// side's fighter power for the round, averages it per fighter, asks the base match for both
    /// sides' fame and adds per-fighter results. The round index is read from
    /// CombatManager.Instance, not from the _combatManager argument.
    /// </summary>
    public MatchResult.RoundResult EndRound(CombatManager _combatManager, MatchSnapshot _matchSnapshot, bool _gameOver, bool _surrender, Action<MatchResult> _callbackBeforeProcessMatch = null)
    {
        MatchResult.RoundResult roundResult = new MatchResult.RoundResult();
        
        int pRoundIndex = CombatManager.Instance.RoundIndex;
        roundResult.roundIndex = pRoundIndex;

        MatchSnapshot.MatchPlayerInfo winnerInfo = null;
        MatchSnapshot.MatchPlayerInfo loserInfo = null;

        if(_gameOver == false)
        {
            winnerInfo = _matchSnapshot.playerInfo;
            loserInfo = _matchSnapshot.enemyInfo;
        }
        else
        {
            winnerInfo = _matchSnapshot.enemyInfo; 
            loserInfo = _matchSnapshot.playerInfo;
        }

        roundResult.winner = new MatchResult.UserInfo(winnerInfo);
        roundResult.loser = new MatchResult.UserInfo(loserInfo);

        // Both sides must have a round at this index.
        RoundSnapshot pWinrounds = winnerInfo.rounds[pRoundIndex];
        

        RoundSnapshot pLoseRound = loserInfo.rounds[pRoundIndex];

        int winnerTotalPower = 0;

        foreach(string winfightersIds in pWinrounds.fightersIds)
        {
            AbstractFighter abstractFighter = _combatManager.GetFighter(winfightersIds, true);

            // Human fighters count their InitialPower; AI fighters count their rounded mission
            // power.
            int powerVar = winnerInfo.isHuman == true ?  abstractFighter.InitialPower : Mathf.RoundToInt(abstractFighter.GetEnemyMissionPower());
        
            winnerTotalPower += powerVar;
        }

        int loserTotalPower = 0;

        foreach(string loserfightersIds in pLoseRound.fightersIds)
        {
            AbstractFighter abstractFighter = _combatManager.GetFighter(loserfightersIds, true);

            int powerVar = loserInfo.isHuman == true ?  abstractFighter.InitialPower : Mathf.RoundToInt(abstractFighter.GetEnemyMissionPower());
        
            loserTotalPower += powerVar;
        }

        int winnerFightersCount = pWinrounds.fightersIds.Count;
        int loserFightersCount = pLoseRound.fightersIds.Count;

        // Integer average with a zero guard: 1000 power over 3 fighters gives 333, and no fighters
        // gives 0.
        int winnerCombatPower = winnerFightersCount == 0? 0 : winnerTotalPower/ winnerFightersCount;
        BaseMatch.PlayerCombatDataForFameAndXp winnerCombatData = new BaseMatch.PlayerCombatDataForFameAndXp(winnerTotalPower, winnerCombatPower, winnerInfo.bestThreeFightersPowerSum, winnerInfo.fame);

        int loserCombatPower = loserFightersCount == 0? 0 : loserTotalPower/ loserFightersCount;
        BaseMatch.PlayerCombatDataForFameAndXp loserCombatData = new BaseMatch.PlayerCombatDataForFameAndXp(loserTotalPower, loserCombatPower, loserInfo.bestThreeFightersPowerSum, loserInfo.fame);

        // Fame for each side is computed against the other side's data, with the last argument
        // marking the winner.
        int winnerFame = _combatManager.BaseMatch.GetFame(_matchSnapshot.difficulty, winnerCombatData, loserCombatData, true);
        roundResult.winnerFame = winnerFame;

        int loserFame = _combatManager.BaseMatch.GetFame(_matchSnapshot.difficulty, loserCombatData, winnerCombatData, false);
        roundResult.loserFame = loserFame;

        // The loser's results take the surrender flag so CalculateFighterXp can give zero XP to a
        // side that surrendered.
        GenerateAndAddFighterResults(true, winnerInfo, pWinrounds.fightersIds, winnerFightersCount, winnerFame, winnerTotalPower, _combatManager, false, ref roundResult);
        GenerateAndAddFighterResults(false, loserInfo, pLoseRound.fightersIds, loserFightersCount, loserFame, loserTotalPower, _combatManager, _surrender, ref roundResult);

        return roundResult;
    }

    /// <summary>
    /// Creates a FighterResult for each fighter id and adds it under the winner or loser side.
    /// Fighters whose data the player info does not return get no result.
    /// </summary>
    private void GenerateAndAddFighterResults(
        bool _winner, 
        MatchSnapshot.MatchPlayerInfo _playerInfo, 
        List<string> _fighterIds, 
        int _fightersCount, 
        int _fameToShare, 
        int _totalPower, 
        CombatManager _combatManager, 
        bool _surrender, 
        ref MatchResult.RoundResult _roundResult)
    {
        int fightersResult = 0;

        foreach(string fighterId in _fighterIds)
        {
            AbstractFighter fighter = _combatManager.GetFighter(fighterId , true);

            // Same power rule as EndRound: InitialPower for human fighters, rounded mission power
            // for AI.
            int powerVar = _playerInfo.isHuman == true ?  fighter.InitialPower : Mathf.RoundToInt(fighter.GetEnemyMissionPower());
        
            // Health left at the end of combat as a percentage, which CalculateFighterHealth
            // compares with the health the fighter started with.
            float combatHealth = fighter.MyLifeModule.GetPercentage();

            // Null for ids not held by this player info, which makes GenerateFighterMatchResult
            // return null.
            FighterData fighterData = _playerInfo.GetFighter(fighterId);

            MatchResult.FighterResult fighterResult = GenerateFighterMatchResult(_totalPower, powerVar, combatHealth, fighterData, _combatManager.MatchSnapshot, _combatManager.BaseMatch, _winner, _surrender);
            if(fighterResult != null)
            {
                _roundResult.AddFighterResults(fighterResult, _winner);
            }

            fightersResult++;
        }
    }

    // Called to end a match
    public MatchResult EndMatch(
        CombatManager _combatManager, 
        List<MatchResult.RoundResult> _roundResults, 
        MatchSnapshot _matchSnapshot, 
        bool _gameOver, 
        bool _surrender, 
        Action<MatchResult> _callbackBeforeProcessMatch)
    {
        // Builds the match result from the round results: the winner is the player unless
        // _gameOver. It sums fame across rounds from the match winner's point of view, lets the
        // combat mode and the caller adjust the result, then processes it into the save.
        MatchResult matchResult = new MatchResult();

        MatchSnapshot.MatchPlayerInfo winnerInfo = null;
        MatchSnapshot.MatchPlayerInfo loserInfo = null;

        if(_gameOver == false)
        {
            winnerInfo = _matchSnapshot.playerInfo;
            loserInfo = _matchSnapshot.enemyInfo;

            // Win achievements are recorded here, before processing.
            AchievementCombats.AddMatchSnapshootWhenWin(_matchSnapshot);
        }
        else
        {
            winnerInfo = _matchSnapshot.enemyInfo; 
            loserInfo = _matchSnapshot.playerInfo;
        }

        matchResult.winner = new MatchResult.UserInfo(winnerInfo);
        matchResult.loser = new MatchResult.UserInfo(loserInfo);

        matchResult.surrender = _surrender;

        matchResult.matchSnapshot = _matchSnapshot;

        matchResult.roundResults = _roundResults;

        for (int i = 0; i < matchResult.roundResults.Count; i++)
        {
            MatchResult.RoundResult currentResult = matchResult.roundResults[i];
            // Rounds won by the match winner add their winner fame to the winner total. Rounds
            // lost add the loser fame instead, so a 2–1 match credits the winner with two winner
            // shares and one loser share.
            if (currentResult.winner.id == matchResult.winner.id)
            {
                matchResult.totalWinnerFame += currentResult.winnerFame;
                matchResult.totalLoserFame += currentResult.loserFame;
            }
            else
            {
                matchResult.totalWinnerFame += currentResult.loserFame;
                matchResult.totalLoserFame += currentResult.winnerFame;
            }
        }

        // The combat mode may change the result before it is processed.
        _combatManager.BaseMatch.combatModeSO.DoCustomOperationsBeforeProccesingMatch(ref matchResult);

        // The caller's hook sees the result after the mode's changes and before the save is
        // updated.
        if(_callbackBeforeProcessMatch != null)
        {
            _callbackBeforeProcessMatch(matchResult);
        }

        // Processed match
        ProcessMatch(matchResult, _surrender, _combatManager);

        // Returned after ProcessMatch, so the save is already updated when the caller gets it.
        return matchResult;
    }

    /// <summary>
    /// Applies a match result to the save: fame, fighter XP and health, and training reset for the
    /// player's fighters. It then handles fixed and random rewards if the match was not played
    /// before on this difficulty, advances live-event progress on a win, runs the base match's save
    /// hook, updates leaderboards, records LastMatchResult and saves.
    /// </summary>
    private void ProcessMatch(MatchResult _matchResult, bool _surrender, CombatManager _combatManager = null)
    {
        MatchSnapshot snapshot = _matchResult.matchSnapshot;

        // Loaded from the snapshot's stored resources folder; the rest of this method needs it to
        // be present.
        BaseMatch baseMatch =  snapshot.LoadBaseMatch<BaseMatch>();

        // Get if we have won the match
        bool iWin = _matchResult.IAmTheWinner();

        // Change fame
        if(baseMatch.addFame)
        {
            // Fame changes only for matches that enable it: the winner total on a win, the loser
            // total otherwise.
            UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();

            int fameToAdd = 0;

            if(_matchResult.IAmTheWinner())
            {
                fameToAdd = _matchResult.totalWinnerFame;
            }
            else
            {
                fameToAdd = _matchResult.totalLoserFame;
            }

            userInfo.AddFame(fameToAdd);
        }


        // Reward fighters exp bars
        Dictionary<string, MatchResult.FighterResult> fightersResults = _matchResult.GetMergeRoundsFighterResults(_matchResult.matchSnapshot.playerInfo.id);
        // Merges the player's results across rounds so each fighter gets one XP and health update.
        GameData userGameData = GameFSM.gameData;

        foreach (string id in fightersResults.Keys)
        {
            FighterData fighter = userGameData.GetFighter(id);

            // Results for fighters no longer in the save are ignored.
            if(fighter == null)
            {
                continue;
            }
            MatchResult.FighterResult fighterResults = fightersResults[id];
            // XP is added first, then health is set to the computed value, then training loss is
            // reset.
            FighterManager.Instance.AddExp(fighter, fighterResults.xp, false);

            FighterManager.Instance.ModifyHealth(fighter, fighterResults.normalizedHealth);

            FighterManager.Instance.ResetTrainingLost(fighter);
        } 

        // Reward fixed and random resources
        bool mustClaimFixedRewards = iWin || (!iWin && baseMatch.giveFixedRewardsWhenLose);

        // Rewards are handled on a win, or on a loss when the base match grants fixed rewards to
        // losers.
        if(mustClaimFixedRewards)
        {
            // Create a backup registry and store it in pending to claim
            RewardsRegistry fixedRewardsRegistry = snapshot.LoadAllFixedRewards();
            // All fixed rewards, including live-event ones, are stored on the result before any
            // branch claims them.
            _matchResult.SetFixedsRewards(new RewardsRegistry.SaveableRegistry(fixedRewardsRegistry));

            RewardsRegistry fixedRewards = _matchResult.GetLoadedFixedRewards();

            // Already-played matches skip every reward branch below, so replays give no fixed or
            // random rewards here.
            bool alreadyPlayed = baseMatch.IsAlreadyPlayed(_matchResult.matchSnapshot.difficulty);
            bool iNormalWin = iWin;

            if(!alreadyPlayed)
            {
                int metalevel = snapshot.lootMetaLevel;

                // Rolled once per processed match; the outcome picks multi-chest or single-chest
                // handling on a win.
                bool rollMultChest = baseMatch.DoMultiChestsRoll();

                // Multi-chest handling needs the combat manager for the chest anchor count, so a
                // null manager falls through to the other branches.
                if(rollMultChest && iNormalWin && _combatManager != null)
                {
                    // Multichest generation. An amount based on the anchors count
                    _matchResult.multiChests = true;

                    int anchorsCount = _combatManager.chestState.MultiChestsAnchors.GetAnchorsCount();

                    RandomReward[] randomRewards = null;

                    if(baseMatch.HasRandomRewards(snapshot.difficulty))
                    {
                         randomRewards = baseMatch.GetRandomRewards(snapshot.difficulty);  
                    }

                    // Uses the first custom start table entry, or an empty RandomReward when the
                    // table is null or empty.
                    RandomReward customRandomRewards = baseMatch.customStartTable  == null || baseMatch.customStartTable .Length <= 0 ? new RandomReward() : baseMatch.customStartTable [0];

                    multiChestController.InitializeRandomRewards(metalevel, customRandomRewards, fixedRewards, randomRewards, anchorsCount);    

                    // Random rewards are written to the result only when the chests are claimed.
                    // This lambda is added to the event each time this branch runs.
                    multiChestController.OnChestsClaimed += (RewardsRegistry.SaveableRegistry _rewardsRegistry) =>
                    {
                        _matchResult.randomRewardsRegistry = _rewardsRegistry;
                    };
                }
                else if(!rollMultChest && iNormalWin && baseMatch.HasFixedRewards(snapshot.difficulty))
                {
                    // Single chest generation

                    if(fixedRewards != null)
                        fixedRewards.TryToClaimAllRewards("Single Chest", false, null);

                    // Rewards that could not be applied are stored as pending, unless the same
                    // registry is already stored, so a second pass does not store them twice.
                    string[] fixedRewardErrors = fixedRewards != null ? fixedRewards.CheckApplyRewardErrors() : null;

                    if(fixedRewardErrors != null && fixedRewardErrors.Length > 0)
                    {
                        bool alreadyStored = GameFSM.gameData.IsRewardRegistryAlreadyStored(fixedRewards);
                        
                        if(!alreadyStored)
                        {
                            GameFSM.gameData.StorePendingReward(fixedRewards);
                        }
                    }

                    // Generate one reward registry out of the preset
                    RewardsRegistry randomRewardRegistry = new RewardsRegistry();
                    // Random rewards are rolled from the base match table at the snapshot's loot
                    // metalevel.
                    randomRewardRegistry.RegisterRandomRewardsHelper(baseMatch.GetRandomRewards(snapshot.difficulty), metalevel);
                    
                    _matchResult.randomRewardsRegistry = new RewardsRegistry.SaveableRegistry(randomRewardRegistry);
                }
                else if(!iNormalWin)
                {
                    // Always true here, since this code is reached only inside the
                    // mustClaimFixedRewards block.
                    if(mustClaimFixedRewards)
                    {
                        if(fixedRewards != null)
                            fixedRewards.TryToClaimAllRewards("Fixed Rewards Only", false, null);

                        string[] fixedRewardErrors = fixedRewards != null ? fixedRewards.CheckApplyRewardErrors() : null;

                        if(fixedRewardErrors != null && fixedRewardErrors.Length > 0)
                        {
                            bool alreadyStored = GameFSM.gameData.IsRewardRegistryAlreadyStored(fixedRewards);
                            
                            if(!alreadyStored)
                            {
                                GameFSM.gameData.StorePendingReward(fixedRewards);
                            }
                        }
                    }
                }


            }
        }

        // Live event progression
        if(snapshot.IsPartOfLiveEvent() && userGameData.IsEventAlreadyAdded(snapshot.liveEventId))
        {  
            // Progress advances only when the snapshot belongs to a live event the save has
            // already joined.
            string eventId = snapshot.liveEventId;

            
            SerializableLiveEvent currentLiveEvent = LiveEventManager.Instance.currentEvent;
            SerializableChainedMatch.Stage currentStage = currentLiveEvent.GetStage(snapshot.stageIndex);
            LiveEventData currentEventDataInSave = userGameData.GetLiveEventData(eventId);

            if(iWin)
            {
                // Winning a checkpoint stage saves its index so the run resumes from it.
                if(currentStage.isCheckpoint)
                {
                    currentEventDataInSave.stageIndex = snapshot.stageIndex;
                }

                // Special rewards are flagged for later claiming, not granted here.
                if(currentStage.hasSpecialReward)
                {
                    GameFSM.gameData.MarkSpecialRewardToBeClaimed(snapshot.liveEventId);
                }

                // The final stage index is worked out from the stage count for the hq level the
                // player had when joining, so the count stays fixed for the whole run.
                int finalStageIndex = currentLiveEvent.GetChainedMatch().GetStagesCount(true, currentEventDataInSave.playerHqLevelWhenJoined) - 1;

                // Reaching or passing the last stage saves its index even if it is not a
                // checkpoint, so completion can be detected.
                if(snapshot.stageIndex >= finalStageIndex)
                {
                    currentEventDataInSave.stageIndex = snapshot.stageIndex;
                }

                // Completion is checked after the stage index is updated.
                bool eventComplete = LiveEventManager.Instance.IsLiveEventComplete();

                if (eventComplete)
                {
                    GameFSM.gameData.CompleteEvent(currentLiveEvent.GetEventDataID());
                }
            }

        }

        // Hook for base-match-specific save changes.
        baseMatch.DoSavegameOperationsWhenMatchEnds(_matchResult);

        // Leaderboards are refreshed after every match.
        MultiplayerEventsController.Instance.UpdateAllLeaderboardsScores(MultiplayerEvent.LeaderboardUptdateTrigger.ANY_MATCH);

        // Set before the save so anything reacting to the save sees the latest result.
        LastMatchResult = _matchResult;

        SaveGameManager.Instance.SaveGame();
    }


    /// <summary>
    /// Builds one fighter's result: death flag, health with and without boosts, health change, XP
    /// (possibly zeroed by the level check), resulting level and level progress, power and the
    /// training-loss feedback flag. Returns null when there is no fighter data.
    /// </summary>
    private MatchResult.FighterResult GenerateFighterMatchResult(
        int _totalPower,
        int _power,
        float _combatHealth,
        FighterData _fighterData,
        MatchSnapshot _match,
        BaseMatch _baseMatch,
        bool _hasWin,
        bool _surrender)
    {
        if(_fighterData == null)
        {
            return null;
        }

        MatchResult.FighterResult fighterResult = new MatchResult.FighterResult(_fighterData.id);

        // A fighter counts as dead at 0 health or less.
        fighterResult.isDead =  _combatHealth <= 0;
        fighterResult.originalNormalizedHealth = _combatHealth;
        fighterResult.startingNormalizedHealth = _fighterData.normalizedHealth;
        // Clan war matches allow the healing perk in CalculateFighterHealth.
        bool isClanWar = _baseMatch.GetType() == typeof(ClanWarMultiplayerEvent);

        // Health without boosters or perks, stored alongside the boosted value.
        fighterResult.unboostedHealthNormalized = CalculateFighterHealthNoBoost(_combatHealth, _fighterData.normalizedHealth);

        fighterResult.normalizedHealth = CalculateFighterHealth(_combatHealth, _fighterData.normalizedHealth, _hasWin, isClanWar);

        // Negative when the fighter ends with less health than it started with.
        fighterResult.healthProgressDiff = fighterResult.normalizedHealth - _fighterData.normalizedHealth;

        // XP depends only on the match, the win flag, the side's total power and surrender, so
        // every fighter on a side gets the same base amount.
        int finalFighterExp = CalculateFighterXp(_match, _baseMatch, _hasWin, _totalPower, _surrender);

        // Check if can increase level
        float currentFighterProgressOnCurrentLevel = _fighterData.GetExpProgress(true, false);

        MatchResult.FighterResult.XpGainReason xpGainReason = MatchResult.FighterResult.XpGainReason.Normal;

        // The level check runs only when the fighter already has progress in its current level.
        if(currentFighterProgressOnCurrentLevel > 0)
        {
            int currentFighterTotalExp = _fighterData.GetExp();
            int currentExpLevelAmount = Mathf.RoundToInt(currentFighterTotalExp/currentFighterProgressOnCurrentLevel);
            int currentFighterExpReptitedCurrentLevel = currentFighterTotalExp - currentExpLevelAmount;

            // Zero or negative XP is kept and only tagged as clamped by power difference.
            if(finalFighterExp <= 0)
            {
                xpGainReason = MatchResult.FighterResult.XpGainReason.PowerDifferenceClamped;
            }
            else if(currentFighterExpReptitedCurrentLevel > GAIN_XP_LEVEL_MARGIN)
            {
                // Otherwise, once the exp figure computed above passes GAIN_XP_LEVEL_MARGIN, this
                // match gives no XP.
                finalFighterExp = 0;
                 xpGainReason = MatchResult.FighterResult.XpGainReason.LevelClamped;
            }
        }

        fighterResult.xp = finalFighterExp;
        fighterResult.xpGainReason = xpGainReason;

        // Level 
        int totalExp = (_fighterData.GetExp() + fighterResult.xp);
        // Heroes use their own exp table to turn total exp into a level.
        if(_fighterData.type != FighterTypes.HERO)
        {
            fighterResult.level = FighterManager.ExpModule.GetLevel(totalExp, false);
        }
        else
        {
            fighterResult.level = FighterManager.ExpModuleHero.GetLevel(totalExp, false);
        }
        int fighterMetalevel = _fighterData.GetMetaLevel(false);


        // When the new level exceeds the current meta level the bar is shown full; otherwise
        // progress is read from the matching exp table for the new total.
        if(fighterResult.level > fighterMetalevel)
        {
            fighterResult.currentLevelProgress = 1f;
        }
        else if(totalExp != 0)
        {
            // We have to get the exp of the new fighterResult.Level
            if(_fighterData.type != FighterTypes.HERO)
            {
                fighterResult.currentLevelProgress = FighterManager.ExpModule.GetLevelProgress(totalExp);
            }
            else
            {
                fighterResult.currentLevelProgress = FighterManager.ExpModuleHero.GetLevelProgress(totalExp);
            }
        }
        else if(totalExp == 0)
        {
            // A fighter with no exp at all shows empty progress.
            fighterResult.currentLevelProgress = 0;
        }

        // Stores the power counted for this fighter in the round.
        fighterResult.power = _power;

        // Feedback is flagged only when the fighter had training loss and the match did not end in
        // surrender.
        if(_fighterData.HasTrainingLost() && !_surrender)
        {
            fighterResult.trainingLossRefreshedFeedback = true;
        }

        return fighterResult;
    }

    /// <summary>
    /// Health after combat. A fighter that lost health keeps the curve value at its end health,
    /// plus any active healing booster and, in clan wars, the regen perk bonus, capped at its
    /// starting health. A fighter that did not lose health keeps its end health.
    /// </summary>
    private float CalculateFighterHealth(float _currentHealth, float _oldHealthprogress, bool _hasWin, bool _isClanWar = false)
    {
        float life = _currentHealth;

        // For example, starting at 0.8 and ending at 0.3 keeps curve(0.3) plus bonuses, capped at
        // 0.8.
        if(_currentHealth < _oldHealthprogress)
        {
            life = lifeAfterCombatCurve.Evaluate(_currentHealth);

            // The healing booster adds a flat amount taken from its item definition value.
            if(BoosterManager.Instance != null && BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.HEALING))
            {
                ConsumableBoosterPrefab booster = BoosterManager.Instance.GetActiveBooster(BoosterType.HEALING);
                float healBonus = booster.GetConsumableItemDefinition().value;
                life += healBonus;
            }
            // The perk callback adds its bonus to life, so it must run before the clamp below.
            if(_isClanWar == true)
            {
                PerksManager.instance.PerkAction(PerkType.MAXHEALREGEN, (Perk, perkData) =>
                {
                    life += perkData.bonusValue;
                }, () => { });
            }

            // The cap keeps boosts from raising health above the level the fighter had before the
            // fight.
            life = Mathf.Clamp(life, 0, _oldHealthprogress);

        }
        else
        {
            // A fighter that ended at or above its starting health keeps its end health, with no
            // curve or boost.
            life = _currentHealth;
        }

        return life;
    }

    /// <summary>
    /// Same rule as CalculateFighterHealth without boosters or perks, used for the unboosted value
    /// shown in results.
    /// </summary>
    private float CalculateFighterHealthNoBoost(float _currentHealth, float _oldHealthprogress)
    {
        float life = _currentHealth;

        if(_currentHealth < _oldHealthprogress)
        {
            life = lifeAfterCombatCurve.Evaluate(_currentHealth);

            life = Mathf.Clamp(life, 0, _oldHealthprogress);
        }
        else
        {
            life = _currentHealth;
        }

        return life;
    }


    /// <summary>
    /// XP for one fighter: 0 when the side lost by surrender, otherwise BASE_XP_PER_COMBAT times
    /// the difficulty multiplier (halved by loseExpMultiplier on a loss), rounded to a multiple of
    /// 5, then scaled by an active XP booster.
    /// </summary>
    private int CalculateFighterXp(
        MatchSnapshot _match, 
        BaseMatch _baseMatch, 
        bool _hasWin,
        float _totalPlayerPower,
        bool _surrender)
    {
        int exp = 0;

        // Surrendering on the losing side gives no XP; a winning side is never treated as
        // surrendering here.
        if(!_hasWin && _surrender)
        {
            return exp;
        }

        // The snapshot's total power is the enemy side and _totalPlayerPower is this side.
        float xpModifier = GetXpMultiplierBasedOnDifficulty(_match.totalPower, _totalPlayerPower, _baseMatch);

        float xpMultiplier = _hasWin? xpModifier : xpModifier * loseExpMultiplier;

        // Multiplier 1.3 gives round(26) × 5 = 130; on a loss 0.65 gives 65; 0.87 gives
        // round(17.4) × 5 = 85.
        exp = Mathf.RoundToInt(BASE_XP_PER_COMBAT * xpMultiplier /5) * 5;

        // The booster multiplies the already-rounded XP, so the result may no longer be a multiple
        // of 5.
        if(BoosterManager.Instance != null && BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.XP))
        {
            ConsumableBoosterPrefab booster = BoosterManager.Instance.GetActiveBooster(BoosterType.XP);
            exp = Mathf.RoundToInt(exp * booster.GetConsumableItemDefinition().value);
        }

        return exp;
    }

    /// <summary>
    /// Turns the player-versus-combat power gap into an XP multiplier through
    /// xpModiferByCombatDifficulty.
    /// </summary>
    public float GetXpMultiplierBasedOnDifficulty(float _combatPower, float _playerPower, BaseMatch _baseMatch)
    {
        // Both powers are truncated to int before the base match computes the factor.
        float powerDifferenceFactor = _baseMatch.GetPowerDifferenceFactor((int)_playerPower, (int)_combatPower);

        // Clamped to -2..2 so extreme power gaps read the ends of the curve.
        powerDifferenceFactor = Mathf.Clamp(powerDifferenceFactor, -2, 2);

        return xpModiferByCombatDifficulty.Evaluate(powerDifferenceFactor);
    }

    /// <summary>
    /// Hard-coin reward for an online match, read from a curve by the attacker's remaining life.
    /// </summary>
    public int GetHardsCoindsForOnlineMatchs(MatchResultSummary _summary)
    {
        bool hasWon = _summary.IAmTheWinner();
        // A loss uses the attacker's remaining life percentage; a win evaluates the curve at 0.
        float enemyLifePercentage = hasWon == false? _summary.attacker.remainingLifePercentage : 0;

        // The curve value is rounded to a whole number of coins.
        return Mathf.RoundToInt(onlineHardCoinsRewardBasedOnEnemyLife.Evaluate(enemyLifePercentage));
    }

    #endregion
}

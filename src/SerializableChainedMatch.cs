/*
 * Describes a chain of stages, each with mode, difficulty, scene, restrictions, combats, extra
 * rewards and checkpoint grouping. CountAndSetConsecutiveStages gives every stage a position
 * within its checkpoint group and the group size. StageCanBePlayed passes these to
 * ConsecutiveMatchesTables for an HQ level, and GetNextStageIndex and ThereIsAnotherStage build on
 * that. configuredBaseMatches is excluded from JSON and must be filled before GetConfiguredMatch
 * or GenerateMatchSnapshot run. GenerateMatchSnapshot asks MatchsFactory for a snapshot of a
 * stage's configured match and merges that stage's extra fixed rewards into it.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class SerializableChainedMatch
{
    public ChainedType chainedType;
    public int basePower;
    public int baseLootMetaLevel;
    public int extraLootForFixedRewards;
    public Stage[] stages;

    /// <summary>
    /// After deserialization this is null until assigned, and GetConfiguredMatch indexes it
    /// directly.
    /// </summary>
    [JsonIgnore]
    public BaseMatch[] configuredBaseMatches;
    public float powerTweakModifier = 1f;

    [System.Serializable]
    public class StageFighter
    {
        public bool useThisAndNotFromPreset;
        public bool overrideName;
        public string nameOverride;
        public bool overrideFighterPreset;
        public string fighterPreset;
        public bool overrideIsABoss;
        public bool isBoss;
        public bool overrideSkinColorConfig;
        public string skinConfigColorOverride;
        public bool overrideFighterType;
        public FighterTypes fighterTypeOverride = FighterTypes.ALL;
        public bool overrideActiveSkills;
        public string[] activeSkillsOverride;
        public bool overridePassiveSkills;
        public string[] passiveSkillsOverride;
        public bool overrideScale;
        public float scaleOverride = 1;
    }

    [System.Serializable]
    public class StageCombat
    {
        public string combatPreset;
        public string combatSkinConfigColorOverride;
        public int lootTweakModifier;
        public StageFighter[] stageFighters;
        public float powerTweakModifier = 1f;
    }

    [System.Serializable]
    public class Stage
    {
        public MatchMode matchMode;
        public MatchDifficulties difficulty;
        public bool useDifficultyBalance;
        /// <summary>
        /// Limits inspector editing of the balance to -1..1.
        /// </summary>
        [Range(-1, 1)]
        public float difficultyBalance;
        public float aiSkillsDifficulty = 1f;
        public string scene;
        public string trapPreset;
        public bool isCheckpoint;
        public FighterClassRestrictionsSV[] fighterClassRestrictions;
        public string[] customLootTables;
        public string stageSkinConfigColorOverride;
        public float powerTweakModifier = 1f;
        public StageCombat[] combats;
        public bool hasSpecialReward;
        public ChestReward.ChestRewardInfo specialReward;
        public GFFResourcesCollection[] extraFixedRewards;

        [Header("Fields For Rounds")]
        public string roundsDifficultyCurve;

        public int extraLootForFixedRewards;

        /// <summary>
        /// Set by CountAndSetConsecutiveStages to the stage's group size and its zero-based
        /// position within that group.
        /// </summary>
        public int consecutiveStages = 1;
        public int indexInSequence = 0;

        public int GetRoundsCount(bool _relative, int _hqLevel)
        {
            int count = 0;
            if (_relative)
            {
                count = ConsecutiveMatchesTables.Instance.GetPlayableMatchesCount(combats.Length, _hqLevel);
            }
            else
            {
                count = combats.Length;
            }
            return count;
        }

        /// <summary>
        /// Playability depends on the stage's 1-based position, its group size and the HQ level.
        /// </summary>
        public bool StageCanBePlayed(int _stageIndex, int _hqLevel)
        {
            int relativeIndex = indexInSequence + 1;
            return ConsecutiveMatchesTables.Instance.IsMatchPlayable(consecutiveStages, _hqLevel, relativeIndex);
        }
    }

    public bool IsConfigured
    {
        get;
        set;
    }

    /// <summary>
    /// True only when a later playable stage exists, because GetNextStageIndex returns the current
    /// index when it finds none.
    /// </summary>
    public bool ThereIsAnotherStage(int _atIndex, int _hqLevel)
    {
        int nextIndex = GetNextStageIndex(_atIndex, _hqLevel);
        return _atIndex < nextIndex;
    }

    /// <summary>
    /// Returns null for an index at or past the stage count.
    /// </summary>
    public Stage GetStage(int _atIndex, int _hqLevel)
    {
        Stage stage = null;
        if (_atIndex >= GetStagesCount(true, _hqLevel))
        {
            return stage;
        }
        stage = stages[_atIndex];
        return stage;
    }

    public BaseMatch GetConfiguredMatch(int _atIndex)
    {
        return configuredBaseMatches[_atIndex];
    }

    /// <summary>
    /// Returns null if the configured match or the stage is null. The stage's extra rewards are
    /// merged into the snapshot's fixed rewards, or stand alone when it has none.
    /// </summary>
    public MatchSnapshot GenerateMatchSnapshot(int _atIndex, int _hqLevel, MatchsFactory.GenerationDataForSnapshots _generationData = null)
    {
        MatchSnapshot snapshot = null;
        BaseMatch configuredMatch = GetConfiguredMatch(_atIndex);
        Stage stage = GetStage(_atIndex, _hqLevel);
        if (configuredMatch != null && stage != null)
        {
            snapshot = MatchsFactory.Instance.GenerateMatchSnapshot(configuredMatch, stage.difficulty, true, _generationData);
            var rewards = ConvertExtraRewardsInRewardsRegistry(stage);
            if (rewards != null)
            {
                var allRewardsForMatch = snapshot.LoadAllFixedRewards();
                if (allRewardsForMatch != null)
                {
                    allRewardsForMatch.Merge(rewards);
                }
                else
                {
                    allRewardsForMatch = rewards;
                }
                snapshot.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(allRewardsForMatch);
            }
        }
        return snapshot;
    }

    /// <summary>
    /// Returns 0 when no stages array is set.
    /// </summary>
    public int GetStagesCount(bool _realtive, int _hqLevel)
    {
        int count = 0;
        if (stages != null)
        {
            if (_realtive)
            {
                int hqLevel = _hqLevel;
                for (int i = 0; i < stages.Length; i++)
                {
                    if (stages[i].StageCanBePlayed(i, hqLevel))
                    {
                        count++;
                    }
                }
                count = stages.Length;
            }
            else
            {
                count = stages.Length;
            }
        }
        return count;
    }

    /// <summary>
    /// Example: from stage 1, if stage 2 is not playable and stage 3 is, the result is 3; if no
    /// later stage is playable, it stays 1.
    /// </summary>
    public int GetNextStageIndex(int _currentStageIndex, int _hqLevel)
    {
        int nextStageIndex = _currentStageIndex;
        for (int i = (_currentStageIndex + 1); i < stages.Length; i++)
        {
            if (stages[i].StageCanBePlayed(_currentStageIndex, _hqLevel))
            {
                nextStageIndex = i;
                break;
            }
        }
        return nextStageIndex;
    }

    /// <summary>
    /// Trace for stages N, N, C (C a checkpoint): the N stages get positions 0 and 1 and the
    /// counter reaches 3. At C the position is 0, and stages 0..2 get consecutiveStages 3. Stages
    /// after the last checkpoint keep their previous group size.
    /// </summary>
    public void CountAndSetConsecutiveStages()
    {
        int counterSinceLastCheckpoint = 1;
        for (int i = 0; i < stages.Length; i++)
        {
            if (!stages[i].isCheckpoint)
            {
                stages[i].indexInSequence = counterSinceLastCheckpoint - 1;
                counterSinceLastCheckpoint++;
            }
            else
            {
                stages[i].indexInSequence = 0;
                if (counterSinceLastCheckpoint > 1)
                {
                    // Covers the counterSinceLastCheckpoint - 1 stages before the checkpoint plus
                    // the checkpoint itself.
                    for (int j = i - (counterSinceLastCheckpoint - 1); j <= i; j++)
                    {
                        stages[j].consecutiveStages = counterSinceLastCheckpoint;
                    }
                    counterSinceLastCheckpoint = 1;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the stage has no extra fixed rewards, so callers handle null.
    /// </summary>
    public RewardsRegistry ConvertExtraRewardsInRewardsRegistry(Stage _stage)
    {
        RewardsRegistry registry = null;
        if (_stage.extraFixedRewards != null && _stage.extraFixedRewards.Length > 0)
        {
            registry = GiftManager.Instance.CreateGiftRegistry(string.Empty, _stage.extraFixedRewards);
        }
        return registry;
    }
}

/*
 * A combat mode played as a series of rounds, finite or infinite. Each round's enemy power is
 * scaled from a base power along a difficulty curve and a per-round tweak, and its loot metalevel
 * follows that power proportionally. Before a match result is processed, the mode rebuilds the
 * snapshot's fixed rewards from the rounds won, adding a chained match's stage extras multiplied
 * by those rounds. RoundSnapshot holds one round's power, loot and placement lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoundsCombatMode : CombatModeSO
{
    private static int MAX_ROUNDS_WHEN_INFINITE = 20;
    private static int MAX_HQ_LEVEL_INDEX = 19;

    public bool survival;
    public bool infinite;

    public ScenarioTrapPreset[] trapsPresets;

    public RoundParameters[] rounds;

    public CurveScriptableObject difficultyCurve;

    /// <summary>
    /// Replaces the snapshot's fixed rewards with the accumulated total, so later processing sees
    /// the round-based amount.
    /// </summary>
    public override void DoCustomOperationsBeforeProccesingMatch(ref MatchResult _result)
    {
        base.DoCustomOperationsBeforeProccesingMatch(ref _result);
        BaseMatch baseMatch = _result.matchSnapshot.LoadBaseMatch<BaseMatch>();
        int basePower = _result.matchSnapshot.totalPower;
        int baseMetalevel = _result.matchSnapshot.fixedRewardsLootMetalevel;
        int roundsWon = _result.GetRoundsWon();
        var accumulatedRewardsRegistry = MatchsFactory.Instance.GetAccumulatedFixedRewardsForRounds(baseMatch.GetCombatModeSO<RoundsCombatMode>(), _result.matchSnapshot, basePower, baseMetalevel, roundsWon);
        if (CombatManager.Instance.IsChainedMatch && roundsWon > 0 && _result.IAmTheWinner())
        {
            // A fixed HQ level index of 19 is passed, so the stage lookup does not depend on the
            // player's own HQ level.
            int hqLevel = MAX_HQ_LEVEL_INDEX;
            var stage = CombatManager.Instance.ChainedMatch.GetStage(_result.matchSnapshot.stageIndex, hqLevel);
            var extraRewardsRegistry = CombatManager.Instance.ChainedMatch.ConvertExtraRewardsInRewardsRegistry(stage);
            if (extraRewardsRegistry != null)
            {
                var rewards = extraRewardsRegistry.GetAllRewardsInOrder();
                for (int j = 0; j < rewards.Count; j++)
                {
                    // Example: an extra reward of 50 with 3 rounds won becomes 150.
                    rewards[j].quantity *= roundsWon;
                }
            }
            accumulatedRewardsRegistry.Merge(extraRewardsRegistry);
        }
        _result.matchSnapshot.fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry(accumulatedRewardsRegistry);
    }

    /// <summary>
    /// Indexes past the end reuse the last round's parameters, which lets an infinite match
    /// continue; a negative index throws.
    /// </summary>
    public RoundParameters GetRound(int _roundIndex)
    {
        if (_roundIndex >= rounds.Length)
        {
            _roundIndex = rounds.Length - 1; //infinite match
        }
        return rounds[_roundIndex];
    }

    public bool IsLastRound(int _roundIndex)
    {
        // An infinite mode never reports a last round.
        if (infinite)
        {
            return false;
        }
        return _roundIndex == (rounds.Length - 1);
    }

    /// <summary>
    /// Example: 5 rounds gives length 4, so round 2 evaluates the curve at 0.5. With base 1000,
    /// variation 1.2 (delta 200), curve value 0.5 and no tweak, the result is 1000 + 100 = 1100. A
    /// single round uses time 0, and in infinite mode the time is spread over 20 rounds.
    /// </summary>
    public int GetRoundFinalPower(int _roundIndex, int _basePower)
    {
        float variation = MatchsFactory.Instance.GetPowerVariationByPower(_basePower);
        int length = !infinite ? rounds.Length : MAX_ROUNDS_WHEN_INFINITE;
        length--;

        float normalizedTime = 0;
        if (length != 0)
        {
            normalizedTime = (float)_roundIndex / (float)length;
        }
        float curveFactor = difficultyCurve.curve.Evaluate(normalizedTime);
        var roundData = GetRound(_roundIndex);

        float delta = (_basePower * variation) - _basePower;
        float tweakModifier = 1f;
        // A tweak of 0 counts as unset and leaves the power unscaled.
        if (roundData.powerTweakModifier != 0f)
        {
            tweakModifier = roundData.powerTweakModifier;
        }
        return (int)((_basePower + (delta * curveFactor)) * tweakModifier);
    }

    public int GetRoundFinalLootMetalevel(int _roundIndex, int _basePower, int _lootMetaLevel)
    {
        int finalMetalevel = 0;
        int finalPower = GetRoundFinalPower(_roundIndex, _basePower);
        // Integer math: base 1000, loot 10 and round power 1100 give 11000 / 1000 = 11, and then
        // the round's extra loot is added. A base power of 0 makes this division throw.
        finalMetalevel = finalPower * _lootMetaLevel / _basePower;
        var roundInfo = GetRound(_roundIndex);
        finalMetalevel += roundInfo.extraLootForFixedRewards;
        return finalMetalevel;
    }

    public int GetRoundsCount(bool _relativeToHq, int _hqLevel)
    {
        int count = 0;
        if (_relativeToHq)
        {
            // The table decides how many of the configured rounds can be played at the given HQ
            // level.
            count = ConsecutiveMatchesTables.Instance.GetPlayableMatchesCount(rounds.Length, _hqLevel);
        }
        else
        {
            count = rounds.Length;
        }
        return count;
    }

    /// <summary>
    /// Same rule as in RandomCombatMode: -1 and null when there are no presets.
    /// </summary>
    public ScenarioTrapPreset GetRandomTrapPreset(out int _index)
    {
        ScenarioTrapPreset preset = null;
        _index = -1;
        if (trapsPresets != null && trapsPresets.Length > 0)
        {
            _index = UnityEngine.Random.Range(0, trapsPresets.Length);
            preset = trapsPresets[_index];
        }
        return preset;
    }
}

/// <summary>
/// Entry i of positions, rotations and scales belongs to fightersIds[i].
/// </summary>
public class RoundSnapshot
{
    public int roundPower;
    public int roundMetalevel;
    public List<string> fightersIds = new List<string>();
    public List<Vector3> positions = new List<Vector3>();
    public List<Quaternion> rotations = new List<Quaternion>();
    public List<float> scales = new List<float>();

    public void UpdatePower(int _power)
    {
        roundPower = _power;
    }

    public void UpdateLootMetaLevel(int _lootMetaLevel)
    {
        roundMetalevel = _lootMetaLevel;
    }
}

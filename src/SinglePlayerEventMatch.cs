/*
 * A BaseMatch for one stage of a single-player event that answers most BaseMatch queries with
 * constants: no resources folder, never already played, zero total power, loot metalevel 1 and no
 * save work on exit.
 */
using UnityEngine;
public class SinglePlayerEventMatch : BaseMatch
{
    public int stageIndex;
    public int extraFixedRewardsLootMetaLevel;
    public float powerModifier = 1f;

    private SerializableLiveMatchesFixed fixedMatches;

    public void SetSinglePlayerEvent(SerializableLiveMatchesFixed _fixedMatches)
    {
        fixedMatches = _fixedMatches;
    }

    public override string GetName()
    {
        // Example: an asset named Arena at stage 2 yields SinglePlayerEventMatch_Arena_2.
        return string.Format("SinglePlayerEventMatch_{0}_{1}", base.name, stageIndex);
    }

    public override string GetResourcesFolder()
    {
        return string.Empty;
    }

    public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {

    }

    public override bool IsAlreadyPlayed(MatchDifficulties _difficulty)
    {
        return false;
    }

    public override int GetTotalPower(MatchDifficulties _difficulty)
    {
        return 0;
    }

    public override int GetLootMetalevel(MatchSnapshot _snapshot)
    {
        return 1;
    }
}

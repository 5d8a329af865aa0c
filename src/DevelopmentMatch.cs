using UnityEngine;

/// <summary>
/// This class is the model related to this mission, this class is shared between all missions in the game so be careful if you have to delete, insert, update any info it must not affect other missions.
/// </summary>
public class DevelopmentMatch : BaseMatch
{
    public int basePower;

    public int fixedSeed; //A fixed seed always gives the same combat behaviour
    public int randomSeed; //A random seed depends on the game timestamp to give a different combat each time it is run (if the seed were changed)

    /// <summary>
    /// Returns the name. This will not be displayed in the UI, it must be used just in development. For normal localization you must use the MissionTexts.
    /// </summary>
    /// <returns>The name.</returns>
    public override string GetName()
    {
        return "developmentId";
    }

    /// <summary>
    /// Returns the resources folder (relative to the Resources/Matches folder).
    /// </summary>
    /// <returns>The resources path.</returns>
    public override string GetResourcesFolder()
    {
        // Gives "Matches/DevelopmentMatches/" followed by the asset name.
        return "Matches" + "/" + "DevelopmentMatches" + "/" + this.name;
    }

    public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {
    }

    /// <summary>
    /// WARNING: NOT Suported by the server for this mission: returns if it has been played and the win in every difficulty that has been played.
    /// </summary>
    /// <returns>The played results.</returns>
    public override bool IsAlreadyPlayed(MatchDifficulties _difficulty)
    {
        return false;
    }

    /// <summary>
    /// Returns the total power of the match.
    /// </summary>
    /// <returns>The total power.</returns>
    public override int GetTotalPower(MatchDifficulties _difficulty)
    {
        // Rounded to the nearest value, while the campaign fallback floors instead.
        return Mathf.RoundToInt(basePower * MatchsFactory.Instance.GetPowerMult(_difficulty));
    }

    public override int GetLootMetalevel(MatchSnapshot _snapshot)
    {
        return 0;
    }
}

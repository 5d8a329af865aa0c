using UnityEngine;

/// <summary>
/// This class is the model related to this mission, this class is shared between all missions in the game so be careful if you have to delete, insert, update any info it must not affect other missions.
/// </summary>
public class ChallengeMatch : BaseMatch
{
    public bool isAChallenge = false;
    // Instance to generate a combat at the same time like the first Result obtained in MatchsFactory.
    private float tempDifficultyMultiplier = -1;

    /// <summary>
    /// Returns the name. This will not be displayed in the UI, it must be used just in development. For normal localization you must use the MissionTexts.
    /// </summary>
    /// <returns>The name.</returns>
    public override string GetName()
    {
        // A fresh Guid makes every call return a different name.
        System.Guid guid = System.Guid.NewGuid();

        if (mode == MatchMode.RANDOM)
        {
            RandomCombatMode cm = GetCombatModeSO<RandomCombatMode>();

            string enemiesPresetName = cm.enemiesPreset == null ? "NoEnemiesPreset" : cm.enemiesPreset.name;
            string trapsPresetName = "Random";

            return $"RandomMatch_{enemiesPresetName}_{trapsPresetName}_{guid.ToString()}";
        }
        else if (mode == MatchMode.ROUNDS)
        {
            RoundsCombatMode cm = GetCombatModeSO<RoundsCombatMode>();
            return $"RandomMatch_{name}_{cm.name}_{guid.ToString()}";
        }
        else
        {
            CombatModeSO cm = GetCombatModeSO<CombatModeSO>();
            return $"RandomMatch_{name}_{cm.name}_{guid.ToString()}";
        }
    }

    /// <summary>
    /// Returns the resources folder (relative to the Resources/Matches folder).
    /// </summary>
    /// <returns>The resources path.</returns>
    public override string GetResourcesFolder()
    {
        return $"Matches/RandomMatches/{this.name}";
    }

    public override void DoSavegameOperationsWhenMatchEnds(MatchResult _result)
    {
        base.DoSavegameOperationsWhenMatchEnds(_result);

        // There is no null check here, unlike the other save methods, so _result must not be null.
        if (_result.IAmTheWinner())
        {
            if (isAChallenge)
            {
                GameFSM.gameData.progress.SetPendingChallengeIdToRemoveItLater(_result.matchSnapshot.id);
                GameFSM.gameData.progress.IncreaseChallengesWon(_result.matchSnapshot.difficulty);
            }
        }
    }

    public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {
        if (_result == null)
        {
            return;
        }

        // A loss clears both sides' info and the random rewards before saving.
        if (!_result.IAmTheWinner())
        {
            _result.matchSnapshot.enemyInfo.CleanInfo();
            _result.matchSnapshot.playerInfo.CleanInfo();
            _result.matchSnapshot.randomRewardsRegistry = new RewardsRegistry.SaveableRegistry();
        }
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
        // Stores the difficulty multiplier used, so GetLootMetalevel must run after this to use
        // the same value.
        return MatchsFactory.Instance.GetCombatPowerBasedOnUserFighters(useDifficultyBalance, difficultyBalance, _difficulty, out tempDifficultyMultiplier);
    }

    public override int GetLootMetalevel(MatchSnapshot _snapshot)
    {
        return MatchsFactory.Instance.GetCombatLootMetalevelBasedOnUserFighters(tempDifficultyMultiplier);
    }
}

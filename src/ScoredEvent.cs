/*
 * Multiplayer event that scores each match from the winners' remaining health and records wins and
 * losses in the player's event data. Its leaderboard scores come from the event data or the
 * player's fame and level. Reward tiers are chosen by the enemies' average metalevel.
 */
using System.Collections.Generic;
using static CombatSimulator;
using UnityEngine;

public class ScoredEvent : MultiplayerEvent {

    private static float SCORE_QUANTITY = 100.0f;

    /// <summary>
    /// When the player has no saved data for this event, the method returns early and the base
    /// class step is skipped.
    /// </summary>
    public override void DoSavegameOperationsWhenMatchEnds(MatchResult _result) {
        string eventId = GetName();
        MultiplayerEventData data = GameFSM.gameData.SearchMultiplayerEvent(eventId);
        if (data == null) {
            return;
        }

        int scoreQuantity = CalculateMatchScore(_result);
        data.RegisterScore1(scoreQuantity);
        if (_result.IAmTheWinner()) {
            data.IncreaseWins();
        }
        else {
            data.IncreaseLosses();
        }
        base.DoSavegameOperationsWhenMatchEnds(_result);
    }

    /// <summary>
    /// Uses the mean normalized health of round 0's winning fighters. A winner gets mean*100+100
    /// and a loser gets (1-mean)*100. For example, a mean of 0.5 gives 150 for a win and 50 for a
    /// loss.
    /// </summary>
    public int CalculateMatchScore(MatchResult _result) {
        int scoreQuantity = 0;
        MatchResult.RoundResult roundResult = _result.GetRoundResult(0);
        float mean = 0;
        Dictionary<string, MatchResult.FighterResult> fightersResults = roundResult.winnerFightersResults;
        foreach (var pair in fightersResults) {
            mean += pair.Value.normalizedHealth;
        }
        mean /= fightersResults.Count;
        if (_result.IAmTheWinner()) {
            scoreQuantity = Mathf.RoundToInt(mean * SCORE_QUANTITY + SCORE_QUANTITY);
        }
        else {
            scoreQuantity = Mathf.RoundToInt((1 - mean) * SCORE_QUANTITY);
        }
        return scoreQuantity;
    }

    /// <summary>
    /// On the matchmaking leaderboard the score is the player's fame. On any other leaderboard it
    /// is the event's accumulated or last score, or 0 when there is no event data.
    /// </summary>
    public override int GetScore1(string _leaderaboardId, bool _accumulated) {
        int score = 0;
        if (_leaderaboardId == matchmakingLeaderboard.leaderboardName) {
            score = GameFSM.userSaveGame.GetUserInfo().GetFame(false);
        }
        else {
            string eventId = GetName();
            MultiplayerEventData data = GameFSM.gameData.SearchMultiplayerEvent(eventId);
            if (data == null) {
                return 0;
            }
            score = data.GetScore1(_accumulated);
        }
        return score;
        
    }
    public override int GetScore2(string _leaderaboardId, bool _accumulated) {
        return GameFSM.userSaveGame.GetUserInfo().GetLevel(false);
    }

    /// <summary>
    /// Metalevels above the table are clamped to its last level. For example, level 7 with 5 levels
    /// uses index 4.
    /// </summary>
    public override RewardCollection[] GetFixedRewardsSkippingHardCoinsIfNeeded(MatchSnapshot _snapshot) {
        int index = GetLootMetalevel(_snapshot);
        if (index >= fixedRewardsTable.levels.Length) {
            index = fixedRewardsTable.levels.Length - 1;
        }

        return fixedRewardsTable.levels[index].fixedRewards.array;
    }

    /// <summary>
    /// Averages the enemy fighters' metalevels and truncates toward zero, and negatives become 0.
    /// For example, 3, 4 and 4 give 3.67, which becomes 3.
    /// </summary>
    public override int GetLootMetalevel(MatchSnapshot _snapshot) {
        float averageMetalevel = 0;
        foreach (var pair in _snapshot.enemyInfo.fighters) {
            averageMetalevel += pair.Value.GetMetaLevel(false);
        }
        averageMetalevel /= _snapshot.enemyInfo.fighters.Count;
        if ((int)averageMetalevel < 0){
            averageMetalevel = 0;
        }
        return (int) averageMetalevel;
    }
}

/*
 * Works out a player's share of a clan's end-of-season hard-coin reward. The clan's rank picks a
 * pool from rewards, and the player's rank within the clan picks a weight.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineClanSeasonEndSO : ScriptableObject {
    public float[] weights = new float[] { 1.0f, 0.75f, 0.3f, 0.2f, 0.1f };

    public List<ChestReward.ChestRewardInfo> rewards = new List<ChestReward.ChestRewardInfo>();

    public ChestReward.ChestRewardInfo GetReward(int _clanPosition, int _playerPositionInClan) {
        ChestReward.ChestRewardInfo rewardInfo = new ChestReward.ChestRewardInfo();
        rewardInfo.hardCoinsContent = GetAmountOfRewardByUser(_clanPosition, _playerPositionInClan);

        return rewardInfo;
    }

    public int GetAmountOfReward(int _position) {
        return rewards[_position].hardCoinsContent;
    }

    public int GetAmountOfRewardByUser(int _clanposition, int _userPosition) {
        float amount = 0;
        // Clan position is 1-based, so position 1 reads rewards[0].
        int totalAmount = GetAmountOfReward(_clanposition - 1);

        // With no current clan the amount stays 0, and so does the result.
        if (Clan.Current != null) {
            float playerWeight = GetPlayerWeightByPosition(_userPosition);
            float userOdds = 0;
            foreach (float w in weights) {
                userOdds += w;
            }

            // Example: the weights sum to 2.35. A player ranked 5 has weight 1.0, giving a share
            // of 1 / 2.35 / 10 ≈ 0.0426; a pool of 1000 gives 42.55, which rounds up to 43.
            float userAmountEquity = playerWeight / userOdds / 10;
            amount = totalAmount * userAmountEquity;
        }

        return Mathf.CeilToInt(amount);
    }

    /// <summary>
    /// Positions fall into bands of ten from 1 to 50; any position outside that range, including 0,
    /// keeps weight 1.
    /// </summary>
    public float GetPlayerWeightByPosition(float _userPosition) {
        float w = 1;
        if (_userPosition > 0 && _userPosition <= 10)
            w = weights[0];
        else if (_userPosition > 10 && _userPosition <= 20)
            w = weights[1];
        else if (_userPosition > 20 && _userPosition <= 30)
            w = weights[2];
        else if (_userPosition > 30 && _userPosition <= 40)
            w = weights[3];
        else if (_userPosition > 40 && _userPosition <= 50)
            w = weights[4];

        return w;
    }
}

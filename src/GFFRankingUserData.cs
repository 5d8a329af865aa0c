/// <summary>
/// Leaderboard entry holding a rank position, the player's leaderboard info and a gladiator name.
/// </summary>
[System.Serializable]
public class GFFRankingUserData : GFFRankingData
{
    public string gladiatorName;
    public LeaderboardPlayerInfo leaderboardPlayerInfo;

    public GFFRankingUserData(int _rankPos, LeaderboardPlayerInfo _leaderboardPlayerInfo, string _gladiatorName)
    {
        rankPos = _rankPos;
        gladiatorName = _gladiatorName;
        leaderboardPlayerInfo = _leaderboardPlayerInfo;
    }
}

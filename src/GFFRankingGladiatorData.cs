/// <summary>
/// Leaderboard entry pairing a rank position with a fighter's data.
/// </summary>
[System.Serializable]
public class GFFRankingGladiatorData : GFFRankingData
{
    public FighterData gladiatorData;

    public GFFRankingGladiatorData(int _rankPos, FighterData _gladiatorData)
    {
        rankPos = _rankPos;
        gladiatorData = _gladiatorData;
    }
}

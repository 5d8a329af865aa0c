/*
 * Ranking window for the current war. Each Open refreshes the score header and both team lists
 * from the manager's MyTeam and EnemyTeam. Close clears both lists, so the next Open rebuilds
 * them.
 */
using UnityEngine;

public class ClanWarsRankingWindow : GFFWindow
{
    [SerializeField]
    private ClanWarsScore score;

    [SerializeField]
    private ClanWarsTeamPlayerScoreInfo myTeamRanking;

    [SerializeField]
    private ClanWarsTeamPlayerScoreInfo enemyTeamRanking;

    /// <summary>
    /// Open wiondow override
    /// </summary>
    public override void Open()
    {
        base.Open();
        score.Initialize();
        myTeamRanking.Initialize(ClanWarsManager.Instance.MyTeam);
        enemyTeamRanking.Initialize(ClanWarsManager.Instance.EnemyTeam);
    }

    /// <summary>
    /// The lists are cleared after the base close, so they stay empty until the next Open
    /// initializes them.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        myTeamRanking.ClearList();
        enemyTeamRanking.ClearList();
    }
}

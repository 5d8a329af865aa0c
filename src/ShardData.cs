/*
 * Plain holders for one player's shard standing and for one leaderboard row.
 */
using UnityEngine;

public class ShardData {

    public string m_season;
    public int m_rank;
    public int m_score;
    public int m_elo;

    public ShardData() {

    }  
}

public class ShardRowData {

    public string m_playerId;
    public string m_playerName;
    public int m_ranking;
    public int m_score1;
    public int m_score2;

    public ShardRowData() {

    }

    public override string ToString()
    {
        // For example, "#3 Ana Score: 150 Fame: 20", where score2 is shown as fame.
        return string.Format("#{0} {1} Score: {2} Fame: {3}", m_ranking, m_playerName, m_score1, m_score2);
    }
}

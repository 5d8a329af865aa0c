/*
 * Holds a scene's ordered list of capture points and initializes each one from the arena with the
 * same position in the cached war data. Lookups by index return null outside the array bounds
 * instead of throwing.
 */
using UnityEngine;

public class ClanWarsGraph : MonoBehaviour
{
    public string graphId;
    public ClanWarsCapturePoint[] clanWarsCapturePoints;

    /// <summary>
    /// Pairs capture point i with arena i, so the inspector order of the points must match the
    /// server's arena order. The team side and tier are the same on every pass. Requires war
    /// details to be cached, since arena data is read without a null check.
    /// </summary>
    public void Initialize(ClanWarsData _clanWarsData, ClanWarDetails.WarTeamData _team1, ClanWarDetails.WarTeamData _myTeam)
    {
        for (int i = 0; i < clanWarsCapturePoints.Length; ++i)
        {
            ClanWarsCapturePoint capturePoint = clanWarsCapturePoints[i];
            ClanWarDetails.WarArenaData arenaData = _clanWarsData.GetArenaData(i);
            // The player is team 1 when the first team's id equals their own team id.
            bool isTeam1 = _team1.teamId == _myTeam.teamId;
            int tier = _clanWarsData.GetCurrentWarTier();
            int score = arenaData.score;
            System.DateTime lastStateChange = arenaData.lastStateChange;
            System.DateTime startCooldownTime = arenaData.nextAttack;
            capturePoint.Initialize(this, isTeam1, tier, score, lastStateChange, startCooldownTime, arenaData.attackers);
        }
    }

    public int CapturePointsCount()
    {
        return clanWarsCapturePoints.Length;
    }

    public ClanWarsCapturePoint GetCapturePoint(int _index)
    {
        // Returns null for negative, too-large or unassigned indices.
        if (clanWarsCapturePoints != null && clanWarsCapturePoints.Length > _index && _index >= 0)
            return clanWarsCapturePoints[_index];

        return null;
    }
}

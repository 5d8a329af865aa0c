/*
 * Shows a team's scoreboard from its match history: on success with at least one entry, rows are
 * built from the attackers of the first entry returned.
 */
using System.Collections.Generic;

public class ClanWarsTeamPreviousPlayerScoreInfo : ClanWarsTeamPlayerScoreInfo
{
    public override void Initialize(ClanWarDetails.WarTeamData _teamData)
    {
        ClearList();
        playerScoreTemplate.gameObject.SetActive(false);

        GFFOnlineManager.Instance.ClanWarsGetMatchHistory(_teamData.teamId, 1, 0,  (List<ClanWarHistory> result, bool success) =>
        {
            if (success && result != null && result.Count > 0)
            {
                List<ClanWarDetails.WarAttackerEntry> attackers = result[0].attackers;
                GenerateAttackersEntries(attackers);
            }
        });
    }
}

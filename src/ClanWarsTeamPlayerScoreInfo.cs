/*
 * Builds a team's scoreboard. Initialize clears old rows, hides the template and asks the online
 * manager for participation details. When the callback reports success with at least one entry,
 * the entries become TeamMemberWarScore values, are sorted from highest score down, and each one
 * is cloned from the template under content with a 1-based rank. Subclasses override Initialize to
 * fetch another source while reusing row generation and sorting.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClanWarsTeamPlayerScoreInfo : MonoBehaviour {
    public ClanWarsPlayerScoreInfo playerScoreTemplate;
    public Transform content;
    public List<ClanWarsPlayerScoreInfo> cachedListPlayerScore;

    public virtual void Initialize(ClanWarDetails.WarTeamData _teamData) {
        ClearList();
        // The template stays hidden, while each clone is activated in GenerateAttackersEntries.
        playerScoreTemplate.gameObject.SetActive(false);

        GFFOnlineManager.Instance.ClanWarsGetParticipationDetails(_teamData.teamId, (List<ClanWarDetails.WarAttackerEntry> result, long lastEvent, bool success) => {
            if (success && result != null && result.Count > 0) {
                GenerateAttackersEntries(result);
            }
        });
    }

    /// <summary>
    /// Destroys every cached row and empties the list; a null list is left untouched.
    /// </summary>
    public void ClearList() {
        if (cachedListPlayerScore != null) {
            foreach (ClanWarsPlayerScoreInfo attacker in cachedListPlayerScore) {
                if (attacker != null)
                    Destroy(attacker.gameObject);
            }
            cachedListPlayerScore.Clear();
        }


    }

    protected virtual void GenerateAttackersEntries(List<ClanWarDetails.WarAttackerEntry> attackers) {
        //Order Data By score
        List<TeamMemberWarScore> LisTeamMemberWarScores = new List<TeamMemberWarScore>();
        foreach (var attacker in attackers) {
            TeamMemberWarScore teamMemberWarScore = new TeamMemberWarScore(attacker.id, attacker.name, attacker.score, attacker.attackCount);
            LisTeamMemberWarScores.Add(teamMemberWarScore);
        }

        if (LisTeamMemberWarScores.Count > 0) {
            List<TeamMemberWarScore> ordenerTeamList = GetOrderTeamScores(LisTeamMemberWarScores);
            int position = 0;
            foreach (var playerScore in ordenerTeamList) {
                position++;
	            ClanWarsPlayerScoreInfo newPlayerScore = Instantiate(playerScoreTemplate);
	            newPlayerScore.gameObject.SetActive(true);
	            newPlayerScore.transform.SetParent(content);
	            // SetParent keeps world scale by default, so the local scale is reset to one under
	            // content.
	            newPlayerScore.transform.localScale = Vector3.one;
	            newPlayerScore.Initialize(playerScore, position);
	            cachedListPlayerScore.Add(newPlayerScore);
            }
        }
    }

    protected virtual List<TeamMemberWarScore> GetOrderTeamScores(List<TeamMemberWarScore> _listToOrder)
    {
        List<TeamMemberWarScore> orderedList = new List<TeamMemberWarScore>();

        // Sorts the list in place, highest score first, swapping whenever a later entry beats the
        // one at i, so equal scores are never swapped. Example with scores 5, 9, 7: i=0 swaps 9 in
        // to give 9, 5, 7; i=1 swaps 7 and 5 to give 9, 7, 5. The returned list is the argument
        // itself.
        for (int i = 0; i < _listToOrder.Count; i++)
         {
	        for (int j = i + 1; j < _listToOrder.Count; j++)
	        {
		        TeamMemberWarScore currentTeamMemberScore = _listToOrder[i];
		        TeamMemberWarScore otherTeamMemberScore = _listToOrder[j];
		        if (otherTeamMemberScore.score > currentTeamMemberScore.score)
				{
					TeamMemberWarScore auxiliar = currentTeamMemberScore;
					_listToOrder[i] = _listToOrder[j];
					_listToOrder[j] = auxiliar;
		        }
	        }
        }
        orderedList = _listToOrder;

        return orderedList;

    }
}

/*
 * Refreshes one team's header from war data: the banner at the level derived from xp, the name, a
 * laurel only for the leader, captured points out of the graph total, and points per sample time.
 * Nothing changes when the player has no clan.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsTeamScoreInfo : MonoBehaviour
{
	public UIClanBanner teamFlag;
	public Text teamName;
	public Text arenasAmount;
	public Text pointPerMinute;
	public Image flagLaurel;

	bool isMyTeam;

	public void RefreshInfo(ClanWarDetails.WarTeamData _teamData)
	{
		if (!Clan.HasClan)
		{
			return;
		}
		teamFlag.RefreshContent(_teamData.bannerBase64, Clan.CalculateLevel(_teamData.xp));
		teamName.text = _teamData.teamName;
		teamName.ArabicFix();
		isMyTeam = _teamData.teamId == Clan.Current.teamId;

		if (isMyTeam)
		{
			// The laurel needs a strict lead, so on a tie it is hidden for both teams.
			if (ClanWarsManager.Instance.MyTeamScore > ClanWarsManager.Instance.EnemyTeamScore && flagLaurel != null)
			{
				flagLaurel.gameObject.SetActive(true);
			}
			else if (flagLaurel != null)
			{
				flagLaurel.gameObject.SetActive(false);
			}


			// Reads as captured over total: 3 captured of 7 points shows "3/7".
			arenasAmount.text = ClanWarsManager.Instance.MyTeamCapturePoints.ToString() + "/" + ClanWarsManager.Instance.ClanWarGraph.CapturePointsCount();
			pointPerMinute.text = "+" + ClanWarsManager.Instance.GetScoresPerSampleTime(true).ToString();
		}
		else
		{

			if (ClanWarsManager.Instance.EnemyTeamScore > ClanWarsManager.Instance.MyTeamScore && flagLaurel != null)
			{
				flagLaurel.gameObject.SetActive(true);
			}
			else if (flagLaurel != null)
			{
				flagLaurel.gameObject.SetActive(false);
			}
			arenasAmount.text = ClanWarsManager.Instance.EnemyTeamCapturePoints.ToString() + "/" + ClanWarsManager.Instance.ClanWarGraph.CapturePointsCount();
			pointPerMinute.text = "+" + ClanWarsManager.Instance.GetScoresPerSampleTime(false).ToString();
		}
	}
}

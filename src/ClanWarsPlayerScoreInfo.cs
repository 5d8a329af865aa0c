/*
 * Fills one scoreboard row from a member's war score with rank, name, score and attack count. The
 * background alternates by position, and playerColor replaces it on the current member's row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsPlayerScoreInfo : MonoBehaviour 
{
	public Text position;
	public Text playerName;
	public Text score;
	public Text numberOfCombats;
	public Image backGoundImage;
	public Color parColor;
	public Color noParColor;
	public Color playerColor;

	public void Initialize(TeamMemberWarScore _teamMemberWarScore, int _position)
	{
		position.text = _position.ToString();
		playerName.text = _teamMemberWarScore.member;
		playerName.ArabicFix();
		score.text = _teamMemberWarScore.score.ToString();
		numberOfCombats.text = _teamMemberWarScore.attackCount.ToString();
		// Rows are numbered from 1, so row 1 gets noParColor, row 2 gets parColor, and so on.
		if (_position % 2 == 0)
		{
			backGoundImage.color = parColor;
		}
		else
		{
			backGoundImage.color = noParColor;
		}

		if (_teamMemberWarScore.id == Clan.CurrentMember.id)
		{
			backGoundImage.color = playerColor; 
		}
	}
}

/*
 * Fills one row of a capture-point attack list from a war attacker entry. The row shows its
 * 1-based position, an alternating background, the team's banner and score color, the attacker's
 * name, the absolute score and the attack count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsCapturePointAttackEntryComponent : MonoBehaviour {
	
	[SerializeField]
	private UIClanBanner flag;
	[SerializeField]
	private Text indexText;
	[SerializeField]
	private Text attackerName;
	[SerializeField]
	private Text score;
	[SerializeField]
	private Text attackAmount;
	[SerializeField]
	private Image backgrounfImage;
	[SerializeField]
	private Color myTeamColor;
	[SerializeField]
	private Color enemyColor;
	[SerializeField]
	private Color parColor;
	[SerializeField]
	private Color noParColor;
	[SerializeField]
	private Color playerParColor;

	public void Configure(int _index, ClanWarDetails.WarAttackerEntry _capturePointAttackEntries)
	{
		indexText.text = string.Format ("{0}.", (_index + 1).ToString ());

		// Halving the index and comparing it with its truncation tests for even rows. For example,
		// index 3 gives 1.5, which is not 1, so the row takes noParColor, while index 0 takes
		// parColor.
		float checkPar = _index / 2f;
		bool par = checkPar== (int)checkPar;
		if (par)
		{
			backgrounfImage.color = parColor;
		} else
		{
			backgrounfImage.color = noParColor;
		}
		// The current player's own row overrides the alternating stripe color.
		if (_capturePointAttackEntries.id == Clan.CurrentMember.id)
		{
			backgrounfImage.color = playerParColor;
		}
		if (_capturePointAttackEntries.isYourTeam)
		{
			score.color = myTeamColor;
			// The own team's banner uses Clan.GetLevel, while the enemy level is computed from the
			// enemy team's xp.
			flag.RefreshContent(ClanWarsManager.Instance.MyTeam.bannerBase64, Clan.GetLevel());
		} else
		{
			score.color = enemyColor;
			flag.RefreshContent(ClanWarsManager.Instance.EnemyTeam.bannerBase64, Clan.CalculateLevel(ClanWarsManager.Instance.EnemyTeam.xp));
		}
		attackerName.text = _capturePointAttackEntries.name;
		attackerName.ArabicFix ();
		// The absolute value is shown, so a negative score appears without its sign.
		score.text = string.Format ("{0}", Mathf.Abs(_capturePointAttackEntries.score).ToString ());
		attackAmount.text = _capturePointAttackEntries.attackCount.ToString ();
	}
}

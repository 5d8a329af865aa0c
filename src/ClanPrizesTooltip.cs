using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Clan league prize tooltip. Before the base Show, the top five reward amounts are read from the
/// assigned season-end asset and written into five labels. The fame clamp value from the game
/// variables is put into a localized note.
/// </summary>
public class ClanPrizesTooltip : GFFTooltip
{
    public OnlineClanSeasonEndSO clanRewards;

	public Text prize1;
    public Text prize2;
    public Text prize3;
    public Text prize4;
    public Text prize5;
	public Text clamptext;


    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
    {
        ConfigureTooltip();
        return base.Show(_target, _offset, _toolTipPosition, _doAnimation);
    }

    public void ConfigureTooltip()
    {
        // Prize labels are written only when the asset is assigned and has at least one reward.
        // Otherwise they keep their current text. Indices 0 to 4 are read regardless of how many
        // rewards exist beyond the first.
        if (clanRewards != null && 
            clanRewards.rewards.Count > 0)
        {
            prize1.text = clanRewards.GetAmountOfReward(0).ToString();
            prize2.text = clanRewards.GetAmountOfReward(1).ToString();
            prize3.text = clanRewards.GetAmountOfReward(2).ToString();
            prize4.text = clanRewards.GetAmountOfReward(3).ToString();
            prize5.text = clanRewards.GetAmountOfReward(4).ToString();
        }

        // The clamp note is updated even when the prizes are skipped.
        clamptext.text = RebornLocalization.Get("CLAN_LEAGUE_CLAMP_INFO", new string[] { GameFSM.Instance.GameVars.fameClampLeagueEvent.ToString() });
        clamptext.ArabicFix();
    }

}

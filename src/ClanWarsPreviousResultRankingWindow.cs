using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Show a recap of the results and the player average damages.
/// </summary>
public class ClanWarsPreviousResultRankingWindow : GFFWindow
{
    public Text clanName;
    public UIClanBanner clanFlag;
    public ClanWarsTeamPreviousPlayerScoreInfo teamRanking;

    /// <summary>
    /// Open the ranking of the team data warTeamData.
    /// </summary>
    /// <param name="_teamData"></param>
    public void Open(ClanWarDetails.WarTeamData _teamData)
    {
        base.Open();
        // A null team opens the window without refreshing any of its fields.
        if (_teamData != null)
        {
            clanName.text = _teamData.teamName;
            RebornLocalizationExt.ArabicFix(clanName);
            clanFlag.RefreshContent(_teamData.bannerBase64, Clan.CalculateLevel(_teamData.xp));
            teamRanking.Initialize(_teamData);
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // The list is cleared on close so the next open builds it again from fresh data.
        teamRanking.ClearList();
    }
}

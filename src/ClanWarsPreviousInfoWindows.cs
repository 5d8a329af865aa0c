/*
 * Window for the previous war's results. Open records whether it was reached from the clan window,
 * then fills the result section and the tutorial from the manager's stored previous-war data.
 * While the window is enabled, the ranking button opens the past ranking for the player's own
 * team. Closing reopens the clan window when the window was opened from there.
 */
using UnityEngine;

/// <summary>
/// Previous war info window. shows resuilts and stats of the last war.
/// </summary>
public class ClanWarsPreviousInfoWindows : GFFWindow
{
    public ClanWarsLastWarInfoSection lastWarInfo;
    public ClanWarsTutorialComponent tutorialComponent;

    public RebornButton lastWarRanking;

    private ClanWarsData lastWarData;

    private bool openedFromClanWindow;

    public void Open(bool _openedFromClanWindow)
    {
        base.Open();
        openedFromClanWindow = _openedFromClanWindow;
        Initialize();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        lastWarRanking.OnClickEvent += OnClickLastWarRankingButton;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        lastWarRanking.OnClickEvent -= OnClickLastWarRankingButton;
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // Skipped while GFFWindow.closingAll is set, so a close-all pass does not reopen the clan
        // window.
        if (openedFromClanWindow && !GFFWindow.closingAll)
        {
            CityHud.Instance.clanWindow.Open(true);
        }
    }

    /// <summary>
    /// Initialize
    /// </summary>
    private void Initialize()
    {
        lastWarData = GetLastWarData();
        // With no stored war data the sections keep their earlier content and the end-war
        // notification is left alone.
        if (lastWarData != null)
        {
            lastWarInfo.Initialize(lastWarData);
            tutorialComponent.Initialize(ClanWarState.Ended);
            ClanWarsManager.Instance.DisableEndWarNotification();
        }
    }

    /// <summary>
    /// Click to open previous results war ranking.
    /// </summary>
    /// <param name="_source"></param>
    private void OnClickLastWarRankingButton(GameObject _source)
    {
        if (lastWarData != null)
        {
            // The argument is true exactly when the first team is the current clan, so GetTeamData
            // returns the player's own team here.
            CityHud.Instance.pastClanWarRanking.Open((lastWarData.GetTeamData(lastWarData.GetTeamData(true).teamId == Clan.Current.teamId)));
        }
    }

    /// <summary>
    /// Gets last war data.
    /// </summary>
    /// <returns>The  data</returns>
    private ClanWarsData GetLastWarData()
    {
        return ClanWarsManager.Instance.GetPreviousClanWarData();
    }
}

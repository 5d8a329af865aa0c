/*
 * Shows the user's league ranking and clan ranking in the event detail window, with buttons that
 * open the full leaderboard windows. Initialize subscribes both button handlers, disables the
 * league button for events that cannot be played, asks the online manager for the league position
 * and fills the division logo and clan block. The positions arrive later through callbacks; Close
 * removes the button handlers, so every Initialize needs a matching Close or a later Initialize
 * adds the handlers a second time.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowRankingModule : MultiplayerEventDetailWindowModuleBase
{
    [Header("League Ranking Component")]
    public Text position;
    public Text nameLabel;
    public DivisionLogo divisionLogo;
    public RebornButton ranking;
    public bool useDinamicShield;
    public Sprite fixedIcon;
    [Header("Clan Ranking Component")]
    public Text clanPosition;
    public Text clanNameLabel;
    public UIClanBanner clanLogo;
    public Image emptyClanImage;
    public RebornButton clanRanking;

    LeagueEvent leagueEvent;
    MultiplayerEventDetailWindow window;
    MultiplayerEvent multiplayerEvent;

    public override void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent, MultiplayerEventDetailWindow _window)
    {
        // Only the event is passed on; the base receives null for the league event and window.
        base.Initialize(_event);
        ranking.OnClickEvent += GetLeaderBoards;
        clanRanking.OnClickEvent += GetClanLeaderBoards;

        multiplayerEvent = _event;
        window = _window;
        leagueEvent = _leagueEvent;
        if (!IsPLayable(multiplayerEvent))
        {
            // Only the league button depends on playability; the clan ranking button stays as it
            // is.
            ranking.interactable = false;
        }

        GFFOnlineManager.Instance.GetPositionInLeaderBoard(multiplayerEvent.rankingLeaderboard.leaderboardName, (int _rank) =>
        {
            nameLabel.text = RebornLocalization.Get("RANKING_LEAGUE_TITLE");
            nameLabel.ArabicFix();

            // A rank of -1 means the user has no position and is shown as "-"; the position Text
            // is optional and skipped when unassigned.
            if (_rank == -1)
            {
                if(position != null)
                {
                    position.text = "-";
                }
            }
            else if (position != null)
            {
                position.text = _rank.ToString();
            }

        });

        SetDivisionForPosition();
        ConfigureClanComponent();
    }

    public void GetLeaderBoards(GameObject _target)
    {
        // The detail window is handed to the ranking window before it is cleaned, then the tap is
        // logged.
        CityHud.Instance.rankingWindow.Open(window, multiplayerEvent);

        EventTracker.Instance.UIInteraction("Button", "MultiplayerEventDetailWindow", "Ranking");
        window.CleanWindow();
    }

    public void GetClanLeaderBoards(GameObject _target)
    {
        CityHud.Instance.clanRankingWindow.Open(false);

        EventTracker.Instance.UIInteraction("Button", "MultiplayerEventDetailWindow", "ClanRanking");
        window.CleanWindow();
    }

    public void SetDivisionForPosition()
    {
        int userDivision = GameFSM.userSaveGame.GetUserInfo().GetDivision();

        // A dynamic shield draws from the league event and the user's division; otherwise the
        // fixed sprite is used whatever the division.
        if (useDinamicShield)
        {
            divisionLogo.Initialize(leagueEvent, userDivision);
        }
        else
        {
            divisionLogo.Initialize(fixedIcon);
        }
    }

    public void ConfigureClanComponent()
    {
        clanNameLabel.text = RebornLocalization.Get("RANKING_CLAN_TITLE");
        clanNameLabel.ArabicFix();

        if (Clan.Current != null)
        {
            emptyClanImage.gameObject.SetActive(false);
            if (clanLogo != null)
            {
                clanLogo.gameObject.SetActive(true);
                // The banner is rebuilt from the clan's Base64 banner data and its level.
                clanLogo.RefreshContent(Clan.Current.bannerBase64, Clan.GetLevel());
            }
            GFFOnlineManager.Instance.GetClanLeaderboard(Clan.Current.teamId, 1, (clans, ranking, success) =>
            {
                // Unity's null comparison is true once this component is destroyed, so a reply
                // that arrives after the window is gone does nothing.
                if(this == null)
                {
                    return;
                }
                if (success)
                {
                    // Ranks below 1 show "-"; on a failed request the label keeps its previous
                    // text.
                    if (ranking >= 1)
                    {
                        clanPosition.text = ranking.ToString();
                    }
                    else
                    {
                        clanPosition.text = "-";
                    }
                }
            });
        }
        else
        {
            clanLogo.gameObject.SetActive(false);
            emptyClanImage.gameObject.SetActive(true);
        }
    }

    public override void Close()
    {
        base.Close();
        ranking.OnClickEvent -= GetLeaderBoards;
        clanRanking.OnClickEvent -= GetClanLeaderBoards;
    }
}

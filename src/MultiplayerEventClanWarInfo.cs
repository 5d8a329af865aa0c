/*
 * Clan war entry in the multiplayer event list. Initialize shows the clan or no-clan group, fills
 * the clan level and a cached ranking, and asks the online manager for the clan's current
 * leaderboard position. InitInfo sets the button label and time display from the clan war state,
 * and reruns on every ClanWarsManager state change while the object is enabled. The main button
 * enters the clan war scene, opens the info window, or shows an error when there is no clan.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Game;
using GaldeRio.CloudSave;
using System;

public class MultiplayerEventClanWarInfo : MultiplayerEventInfo{

    [SerializeField]
    private GameObject m_noClanGroup, m_hasClanGroup;
    [SerializeField]
    private RawImage m_clanBanner;
    [SerializeField]
    private Text m_leagueText, m_levelText;
    public RebornButton goToClanWarSceneButton;
    public Text goToClanWarsButtonText;
    /// <summary>
    /// Static, so the last fetched ranking survives across instances and shows immediately while a
    /// new request is pending; -1 means none fetched yet.
    /// </summary>
    private static int m_lastRanking = -1;
    public const string CLAN_WARS_MUST_HAVE_CLAN_ERROR = "CLAN_WARS_MUST_HAVE_CLAN_ERROR";
    public const string GO_TO_CLAN_WARS_BUTTON_COMBAT = "CLAN_WARS_VIEW_WAR_MAP";
    public const string GO_TO_CLAN_WARS_BUTTON_NO_COMBAT = "CLAN_WARS_WINDOW_TITLE";

    bool canCombat;

    public override void Initialize(MultiplayerEvent _multiplayerEvent, DateTime? _serverDateTime, Action<MultiplayerEvent> _infoButtonAction, Action<MultiplayerEvent, bool, MatchDifficulties> _enterCombatAction, Action<MultiplayerEvent> _configureAction)
    {
        base.Initialize(_multiplayerEvent, _serverDateTime, _infoButtonAction, _enterCombatAction, _configureAction);
        
        bool hasClan = Clan.HasClan;
        m_hasClanGroup.SetActive(hasClan);
        m_noClanGroup.SetActive(!hasClan);

        if(hasClan)
        {

            //Team Level
            var level = Clan.GetLevel();
            // Levels below 1 are shown as 1.
            if(level < 1)
            {
                level = 1;
            }
            m_levelText.text = level.ToString();

            //Leaderboard position
            if(m_lastRanking < 0) {
                m_leagueText.text = string.Empty;
            }
            else {
                m_leagueText.text = m_lastRanking.ToString();
            }
                
            // The reply may arrive after this object has been destroyed, so the callback checks
            // Unity's null before touching the label.
            GFFOnlineManager.Instance.GetClanLeaderboard(Clan.Current.teamId, 1, delegate (List<Clan> clans, int ranking, bool success) {
            if(this == null)
            {
                return;
            }
                if (success) {
                    // Rankings below 1 show "-" but are still cached; a cached 0 later shows "0"
                    // on the next Initialize, since only negatives are blanked there.
                    m_leagueText.text = ranking >= 1 ? ranking.ToString() : "-";
                    m_lastRanking = ranking;
                }
            });

        }

        InitInfo();
    }

    void OnEnable(){
        goToClanWarSceneButton.OnClickEvent += GoToClanWarSceneButton_OnClickEvent;
        // Static event subscription, removed in OnDisable so that a disabled or destroyed entry
        // stops receiving state changes.
        ClanWarsManager.OnStateChange += ClanWarsManager_OnStateChange;
    }

    void OnDisable(){
        goToClanWarSceneButton.OnClickEvent -= GoToClanWarSceneButton_OnClickEvent;
        ClanWarsManager.OnStateChange -= ClanWarsManager_OnStateChange;
    }

    protected override void Info_OnClickEvent(GameObject _source)
    {
        if (Clan.Current != null)
        {
            CityHud.Instance.clanWarInfoWindow.Open();

        }else{
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(CLAN_WARS_MUST_HAVE_CLAN_ERROR), true);
        }
    }

    private void InitInfo(){

        // Combat is available both during the war and during its preview phase.
        canCombat = ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar || ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview;
        if(canCombat)
        {
            goToClanWarsButtonText.text = RebornLocalization.Get(GO_TO_CLAN_WARS_BUTTON_COMBAT);//Go to the clan wars
            goToClanWarsButtonText.ArabicFix();
            timeLeft.SetActive(true);

        }else{
            goToClanWarsButtonText.text = RebornLocalization.Get(GO_TO_CLAN_WARS_BUTTON_NO_COMBAT);//Clan wars window
            goToClanWarsButtonText.ArabicFix();
            timeLeft.SetActive(false);
        }

        // The inherited combat, configure and error elements are always hidden for this entry.
        enterCombatButton.gameObject.SetActive(false);
        configureButton.gameObject.SetActive(false);
        errorGameObject.SetActive(false);
    }

    void ClanWarsManager_OnStateChange(ClanWarState _oldState, ClanWarState _newState)
    {
        InitInfo();
    }

    void GoToClanWarSceneButton_OnClickEvent(GameObject _source)
    {
        if (Clan.Current != null)
        {
            // canCombat holds the value from the last InitInfo call.
            if(canCombat)
            {
                EventTracker.Instance.UIInteraction("GoTo", "ClanWars", "Scene");
                GFFWindow.CloseAll();
                GameFSM.Instance.GoToClanWarsScene();
            } else {
                CityHud.Instance.clanWarInfoWindow.Open();
            }

        }else{
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(CLAN_WARS_MUST_HAVE_CLAN_ERROR), true);
        }
    }

    public void OnRankingButtonClicked (GameObject _target)
    {
        CityHud.Instance.clanRankingWindow.Open(false);
        EventTracker.Instance.UIInteraction("Button", "MultiplayerEventClanWarInfo","ClanRanking");
    }
}

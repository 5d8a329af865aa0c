/*
 * Header panel for a clan war: both clans' names, banners, scores, leader laurels, per-sample
 * score gains and a countdown. Initialize pulls live data from ClanWarsManager, while
 * InitializePastWarScore fills the same fields from a finished war's ClanWarsData. isPreviousWar
 * chooses which source the enemy button uses. Update rebuilds the countdown each frame from the
 * manager's state. The go-to-clan buttons look the clan up online and open the clan window of the
 * HUD that matches the current scene.
 */
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsScore : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the countdown title before the war starts and before it ends, and for
    /// the ended state.
    /// </summary>
    public const string CLAN_WAR_TIME_START_TITLE = "CLAN_WAR_TIME_START_TITLE";
    public const string CLAN_WAR_TIME_END_TITLE = "CLAN_WAR_TIME_END_TITLE";
    public const string CLAN_WAR_END = "CLAN_WAR_END";

    public Text myTeamName;

    public Text myTeamScore;

    public Text myTeamCurrentScoreAdd;

    public UIClanBanner myTeamFlag;

    public Image myTeamLaurel;

    public Text enemyName;

    public Text enemyScore;

    public Text enemyCurrentScoreAdd;

    public UIClanBanner enemyFlag;

    public Image enemyLaurel;

    public Text timeLeftTitle;

    public Text timeLeft;

    public RebornButton myTeamGoToClanButton;

    public RebornButton enemyTeamGoToClanButton;

    /// <summary>
    /// Indicates if is previous war.
    /// </summary>
    public bool isPreviousWar;

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so each enable leaves one subscription per
    /// button. Unassigned buttons are skipped on both sides.
    /// </summary>
    public void OnEnable()
    {
        if (myTeamGoToClanButton != null)
            myTeamGoToClanButton.OnClickEvent += GoToClanWindowWithMyClan;

        if (enemyTeamGoToClanButton != null)
            enemyTeamGoToClanButton.OnClickEvent += GoToClanWindowWithEnemyClan;
    }

    public void OnDisable()
    {
        if (myTeamGoToClanButton != null)
            myTeamGoToClanButton.OnClickEvent -= GoToClanWindowWithMyClan;

        if (enemyTeamGoToClanButton != null)
            enemyTeamGoToClanButton.OnClickEvent -= GoToClanWindowWithEnemyClan;
    }

    /// <summary>
    /// The timer text is rebuilt every frame, and only when both timer fields are assigned and a manager instance exists.
    /// </summary>
    private void Update()
    {
        if (timeLeft != null && timeLeftTitle != null && ClanWarsManager.Instance != null)
        {
            ConfigureTimer();
        }
    }

    /// <summary>
    /// Initialize this score stuff and others thins like initialize time.
    /// </summary>
    public void Initialize()
    {
        // Without a manager instance nothing is touched, and the header keeps what it showed.
        if (ClanWarsManager.Instance != null)
        {
            InitializeTime();
            // Assign info about the clans into the header of the window
            ClanWarDetails.WarTeamData myTeam = ClanWarsManager.Instance.MyTeam;

            if (myTeam != null)
            {
                myTeamName.text = myTeam.teamName;
                RebornLocalizationExt.ArabicFix(myTeamName);
                // The player's banner level comes from Clan.GetLevel, while the enemy's is
                // computed from its team xp.
                myTeamFlag.RefreshContent(myTeam.bannerBase64, Clan.GetLevel());
            }

            ClanWarDetails.WarTeamData enemyTeam = ClanWarsManager.Instance.EnemyTeam;

            if (enemyTeam != null)
            {
                enemyName.text = enemyTeam.teamName;
                RebornLocalizationExt.ArabicFix(enemyName);
                enemyFlag.RefreshContent(enemyTeam.bannerBase64, Clan.CalculateLevel(enemyTeam.xp));
            }

            // Scores go through RefreshScore, so the laurels, gain labels and counters update
            // together with them.
            RefreshScore(ClanWarsManager.Instance.MyTeamScore, ClanWarsManager.Instance.EnemyTeamScore);
        }
    }

    /// <summary>
    /// Initialize as a final score report
    /// </summary>
    public void InitializePastWarScore(ClanWarsData _data)
    {
        ClanWarDetails.WarTeamData myTeam = new ClanWarDetails.WarTeamData();
        ClanWarDetails.WarTeamData enemyTeam = new ClanWarDetails.WarTeamData();

        // Returns before filling any text when the player has no clan, because the orientation
        // check below needs Clan.Current.
        if (!Clan.HasClan)
        {
            return;
        }

        // When the first team's id differs from the current clan's, the player is taken to be the
        // second team.
        if (_data.GetTeamData(true).teamId == Clan.Current.teamId)
        {
            myTeam = _data.GetTeamData(true);
            enemyTeam = _data.GetTeamData(false);
        }
        else
        {
            myTeam = _data.GetTeamData(false);
            enemyTeam = _data.GetTeamData(true);
        }


        // Assign info about the clans into the header of the window
        if (myTeam != null)
        {
            myTeamName.text = myTeam.teamName;
            RebornLocalizationExt.ArabicFix(myTeamName);
            myTeamFlag.RefreshContent(myTeam.bannerBase64, Clan.GetLevel());
            // The score is written directly here, so laurels, gain labels and dynamic counters are
            // left as they were.
            myTeamScore.text = myTeam.warPoints.ToString();
        }

        if (enemyTeam != null)
        {
            enemyName.text = enemyTeam.teamName;
            RebornLocalizationExt.ArabicFix(enemyName);
            enemyFlag.RefreshContent(enemyTeam.bannerBase64, Clan.CalculateLevel(enemyTeam.xp));
            enemyScore.text = enemyTeam.warPoints.ToString();
        }
    }


    /// <summary>
    /// Refresh the score of the war of both teams
    /// </summary>
    /// <param name="_myTeamScore">My team score.</param>
    /// <param name="_enemyScore">The enemy teams score</param>
    public void RefreshScore(int _myTeamScore, int _enemyScore)
    {
        // Both score texts are required; if either is missing, the laurels and counters are
        // skipped as well.
        if (myTeamScore == null || enemyScore == null)
            return;

        myTeamScore.text = _myTeamScore.ToString();
        enemyScore.text = _enemyScore.ToString();

        // Active the laurel of the teams with highlights
        if (myTeamLaurel != null && enemyLaurel != null)
        {
            // Both laurels are hidden first, so a tie such as 10 to 10 leaves neither one shown.
            myTeamLaurel.gameObject.SetActive(false);
            enemyLaurel.gameObject.SetActive(false);

            if (_myTeamScore > _enemyScore)
            {
                myTeamLaurel.gameObject.SetActive(true);
            }
            else if (_enemyScore > _myTeamScore)
            {
                enemyLaurel.gameObject.SetActive(true);
            }
        }

        // Gains per sample time: zero hides that side's label, and any other value shows it with a
        // plus sign, so 30 becomes "+30".
        var myScoreSample = ClanWarsManager.Instance.GetScoresPerSampleTime(true);
        var enemyScoreSample = ClanWarsManager.Instance.GetScoresPerSampleTime(false);

        if (myTeamCurrentScoreAdd != null && enemyCurrentScoreAdd != null)
        {
            if (myScoreSample == 0)
            {
                myTeamCurrentScoreAdd.gameObject.SetActive(false);
            }
            else
            {
                myTeamCurrentScoreAdd.gameObject.SetActive(true);
            }

            if (enemyScoreSample == 0)
            {
                enemyCurrentScoreAdd.gameObject.SetActive(false);
            }
            else
            {
                enemyCurrentScoreAdd.gameObject.SetActive(true);
            }

            // The text is set even when the label is hidden.
            myTeamCurrentScoreAdd.text = string.Format("+{0}", myScoreSample.ToString());
            enemyCurrentScoreAdd.text = string.Format("+{0}", enemyScoreSample.ToString());
        }

        //Start dynamic numbers animations
        var myDynamicScore = myTeamScore.GetComponent<ClanWarsDynamicScoreCounter>();
        if (myDynamicScore != null)
        {
            myDynamicScore.Refresh(true);
        }

        var enemyDynamicScore = enemyScore.GetComponent<ClanWarsDynamicScoreCounter>();
        if (enemyDynamicScore != null)
        {
            enemyDynamicScore.Refresh(false);
        }
    }

    /// <summary>
    /// Configures the time to a desired string timer and type of text, depending on current state
    /// </summary>
    private void ConfigureTimer()
    {
        // Only InWar and InPreview show a countdown, each to its own remaining time; every other
        // state blanks both texts. Seconds are cast to int before formatting.
        if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar)
        {
            if (timeLeft != null)
            {
                timeLeft.text = Task<TaskTypes>.GetFormatedDate((int)ClanWarsManager.Instance.TimeLeftInSeconds());
            }

            if (timeLeftTitle != null)
            {
                timeLeftTitle.text = RebornLocalization.Get(CLAN_WAR_TIME_END_TITLE);
                RebornLocalizationExt.ArabicFix(timeLeftTitle);
            }
        }
        else if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview)
        {
            if (timeLeft != null)
            {
                timeLeft.text = Task<TaskTypes>.GetFormatedDate((int)ClanWarsManager.Instance.TimePreviewLeftInSeconds());
            }

            if (timeLeftTitle != null)
            {
                timeLeftTitle.text = RebornLocalization.Get(CLAN_WAR_TIME_START_TITLE);
                RebornLocalizationExt.ArabicFix(timeLeftTitle);
            }
        }
        else
        {
            if (timeLeft != null)
            {
                timeLeft.text = string.Empty;
            }

            if (timeLeftTitle != null)
            {
                timeLeftTitle.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Intializes the time for the handle to show in accordance to the state
    /// </summary>
    private void InitializeTime()
    {
        // Runs from Initialize and needs both timer texts assigned.
        if(timeLeft != null && timeLeftTitle != null)
        {
            if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar)
            {
                timeLeftTitle.text = RebornLocalization.Get(CLAN_WAR_TIME_END_TITLE);
                RebornLocalizationExt.ArabicFix(timeLeftTitle);

                // When the war time has run out, the timer and its title are hidden. Nothing in
                // this class shows them again; ConfigureTimer only changes their text.
                if ((int)ClanWarsManager.Instance.TimeLeftInSeconds() <= 0)
                {
                    if (timeLeft != null)
                    {
                        timeLeft.gameObject.SetActive(false);
                    }

                    timeLeftTitle.gameObject.SetActive(false);
                }
            }
            else if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview)
            {
                timeLeftTitle.text = RebornLocalization.Get(CLAN_WAR_TIME_START_TITLE);
                RebornLocalizationExt.ArabicFix(timeLeftTitle);
            }
            else
            {
                RebornLocalization.Get(CLAN_WAR_END);
            }
        }
    }

    /// <summary>
    /// Opens the clan window
    /// </summary>
    /// <param name="_clan">The clan</param>
    public void OpenClanWindow(Clan _clan)
    {
        // Uses the HUD that matches the current scene; in any other scene nothing opens. The
        // window is opened before ClanWarsVisitor receives the clan.
        if (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.City)
        {
            CityHud.Instance.clanWindow.Open();
            CityHud.Instance.clanWindow.ClanWarsVisitor(_clan);
        }
        else if (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.ClanWars)
        {
            ClanWarsHud.Instance.clanWindow.Open();
            ClanWarsHud.Instance.clanWindow.ClanWarsVisitor(_clan);
        }
    }

    /// <summary>
    /// Go to clan window with enemy clan after press go to clan button
    /// </summary>
    private void GoToClanWindowWithEnemyClan(GameObject _source)
    {
        // isPreviousWar switches the enemy lookup from the manager's live EnemyTeam to the
        // previous-war data stored in GameFSM.
        if (!isPreviousWar)
        {
            GoToClanWindowWithEnemyClanInWar();
        }
        else
        {
            GoToClanWindowWithEnemyClanInLastWarResult();
        }
    }

    /// <summary>
    /// Go to clan in war.
    /// </summary>
    private void GoToClanWindowWithEnemyClanInWar()
    {
        // The lookup answers through a callback. On success the first returned clan is opened; on
        // failure nothing happens.
        GFFOnlineManager.Instance.FindClanById(ClanWarsManager.Instance.EnemyTeam.teamId, (clans, succes) =>
        {
            if (succes)
            {
                OpenClanWindow(clans[0]);
            }
        });
    }

    /// <summary>
    /// Go to clan window with enemy clan after press go to clan button
    /// </summary>
    private void GoToClanWindowWithEnemyClanInLastWarResult()
    {
        if (!Clan.HasClan)
        {
            return;
        }

        string enemyClanId = string.Empty;
        // Same orientation rule as InitializePastWarScore, applied to the stored previous-war
        // data.
        if (GameFSM.gameData.previousClanWarsData.GetTeamData(true).teamId == Clan.Current.teamId)
        {
            enemyClanId = GameFSM.gameData.previousClanWarsData.GetTeamData(false).teamId;
        }
        else
        {
            enemyClanId = GameFSM.gameData.previousClanWarsData.GetTeamData(true).teamId;
        }

        GFFOnlineManager.Instance.FindClanById(enemyClanId, (clans, succes) =>
        {
            if (succes)
            {
                OpenClanWindow(clans[0]);
            }
        });
    }

    /// <summary>
    /// Go to clan window with my clan after press go to clan button
    /// </summary>
    private void GoToClanWindowWithMyClan(GameObject _source)
    {
        // Returns without doing anything when the player has no clan.
        if (!Clan.HasClan)
        {
            return;
        }

        OpenClanWindow(Clan.Current);
    }
}

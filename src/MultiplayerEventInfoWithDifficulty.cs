using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the item that represents a multiplayer event on the Reward panel of a city inside your own saga.
/// Functionality regarding the progress of the event will be implemented here.
/// </summary>
public class MultiplayerEventInfoWithDifficulty : MultiplayerEventInfo
{
    /// <summary>Refresh button: timeout.</summary>
    private const float TIMEOUT = 5.0f;
    /// <summary>Refresh button: do not refresh if minimum time has not elapsed.</summary>
    private const float MIN_REFRESH = 0.5f;
    /// <summary>Minimum value for progressbar width.</summary>
    private const float BAR_MIN = 52.0f;
    /// <summary>Progressbar full width value.</summary>
    private const float BAR_WIDTH = 600.0f;
    /// <summary>Key to store player's last leaderboard score value.</summary>
    private const string SCORE_KEY = "MP_LAST_SCORE";

    /// <summary>Rotated league icon.</summary>
    [SerializeField] private Image m_leagueIcon;
    /// <summary>Bar that represents the progress of score to complete the requirements.</summary>
    [SerializeField] private Image m_progressBar;
    /// <summary>Bar that represents the progress of score to complete the requirements. SECOND PART</summary>
    [SerializeField] private Image m_progressBar2;
    /// <summary>Text that represents the progress of score to complete the requirements.</summary>
    [SerializeField] private Text m_progressText;
    /// <summary>Text that represents the progress of score to complete the requirements. SECOND PART</summary>
    [SerializeField] private Text m_progressText2;
    /// <summary>League ranking.</summary>
    [SerializeField] private Text m_leagueText;
    /// <summary>Remaining time to complete all the levels.</summary>
    [SerializeField] private Text m_timeLeftText;
    /// <summary>Error message controller.</summary>
    [SerializeField] private Text m_errorMessage;
    /// <summary>Title text.</summary>
    [SerializeField] private Text m_titleText;
    /// <summary>Final position text.</summary>
    [SerializeField] private Text m_finalPosition;
    /// <summary>Text for claim button.</summary>
    [SerializeField] private Text m_claimButtonText;
    /// <summary>Text when there are no rewards.</summary>
    [SerializeField] private Text m_noRewardsText;
    /// <summary>Template of a ranking row.</summary>
    [SerializeField] private GameObject m_rowTemplate;
    /// <summary>Root for ranking rows.</summary>
    [SerializeField] private GameObject m_rowsRoot;
    /// <summary>Root for timer.</summary>
    [SerializeField] private GameObject m_timerSection;
    /// <summary>Root for bar progress.</summary>
    [SerializeField] private GameObject m_progressSection;
    /// <summary>Content if season has ended and player did enough score.</summary>
    [SerializeField] private GameObject m_endContent;
    /// <summary>Content if season has ended and player did not enough score.</summary>
    [SerializeField] private GameObject m_endContent2;
    /// <summary>Element to show progress completely done.</summary>
    [SerializeField] private GameObject m_progressComplete;
    /// <summary>Progress complete object. SECOND PART</summary>
    [SerializeField] private GameObject m_progressComplete2;
    /// <summary>Element to activate loading effect when requesting more data.</summary>
    [SerializeField] private GameObject m_refreshSpinner;
    /// <summary>League event data set for div icons.</summary>
    [SerializeField] private LeagueEvent m_leagueEvent;
    /// <summary>Prizes to show when season has ended.</summary>
    [SerializeField] private MultiplayerRewardRow[] m_rewards;
    /// <summary>Instances of opponent rows in the leaderboard.</summary>
    private List<MultiplayerRow> m_rows = new List<MultiplayerRow>(20);
    /// <summary>Score of the player.</summary>
    private int m_score;
    /// <summary>Score of the player. TEMP for bar animated value replacement.</summary>
    private int m_scoreTmp;
    /// <summary>Minimum score to complete the requirements.</summary>
    private int m_minScore = 1000;
    /// <summary>Last recorded score of the player.</summary>
    private int m_lastScore = -1;
    /// <summary>End date of the season.</summary>
    DateTime m_seasonEnd;
    /// <summary>Next scheduled update.</summary>
    private float m_nextUpdate;
    /// <summary>Started refresh time.</summary>
    private float m_startedRefresh;
    /// <summary>True if score is waiting to animate its value in the progress bar.</summary>
    private bool m_updateScoreBar;
    /// <summary>True if score is waiting to animate its completion in the progress bar.</summary>
    private bool m_finishScoreBar;
    /// <summary>Started bar anim time.</summary>
    private float m_startBarAnim;
    /// <summary>Duration of the bar animation. Score x Duration / 250 </summary>
    private float m_durationBarAnim = 0.75f;
    /// <summary>Duration of the bar animation. SECOND PART</summary>
    private float m_durationBarAnim2 = 0.35f;
    /// <summary>Coroutine controller.</summary>
    private Coroutine m_coroutine;

    /// <summary>
    /// State when the event is in progress.
    /// </summary>
    void Update()
    {
        if (Time.unscaledTime > m_nextUpdate)
        {
            UpdateTimer();
        }
        //Refresh button
        if (m_startedRefresh > 0 && Time.unscaledTime - m_startedRefresh > MIN_REFRESH && !MultiplayerManager.Instance.WaitingForServer)
        {
            m_startedRefresh = 0;
            m_refreshSpinner.SetActive(false);
            RefreshContent();
        }
        //Bar animation
        if (m_updateScoreBar)
        {
            UpdateScoreBarAnim();
        }
        else if (m_finishScoreBar)
        {
            FinishScoreBar();
        }
    }

    /// <summary>
    /// Initialize data given by the server to show on the window.
    /// </summary>
    /// <param name="_multiplayerEvent">MultiplayerEvent containing all the needed information.</param>
    /// <param name="_serverDateTime">Server date in order to display diferent game texts depending on the event state.</param>
    /// <param name="_infoButtonAction">Button action to set a listener on if info button is clicked on the event.</param>
    /// <param name="_enterCombatAction">Button action to set a listener on if start combat is clicked on the event.</param>
    /// <param name="_configureAction">Button action to set a listener on if configure button is selected.</param>
    public override void Initialize(MultiplayerEvent _multiplayerEvent, DateTime? _serverDateTime, Action<MultiplayerEvent> _infoButtonAction, Action<MultiplayerEvent, bool, MatchDifficulties> _enterCombatAction, Action<MultiplayerEvent> _configureAction)
    {
        base.Initialize(_multiplayerEvent, _serverDateTime, _infoButtonAction, _enterCombatAction, _configureAction);
        RefreshContent();
    }

    /// <summary>
    /// Gets the currently selected difficulty for the event.
    /// </summary>
    /// <returns>Returns selected difficulty.</returns>
    public override MatchDifficulties GetDifficulty()
    {
        // This panel always reports normal difficulty.
        return MatchDifficulties.NORMAL;
    }

    /// <summary>
    /// Open the league window.
    /// </summary>
    /// <param name="_target">Object that has called the function.</param>
    public void OnRankingButtonClicked(GameObject _target)
    {
        CityHud.Instance.rankingWindow.Open(m_leagueEvent);
        EventTracker.Instance.UIInteraction("Button", "MultiplayerEventInfoWithDifficulty", "Ranking");
    }

    /// <summary>
    /// Claim prizes and set up next week.
    /// </summary>
    public void OnClaimButtonClicked()
    {
        // Claiming is possible only while one of the season-end panels is visible. A second click
        // during a claim is refused rather than starting another coroutine.
        if (m_endContent.activeInHierarchy || m_endContent2.activeInHierarchy)
        {
            if (m_coroutine == null)
            {
                m_coroutine = StartCoroutine(ClaimRewardCoroutine(false));
            }
            else
            {
                if (ErrorMessageManager.Instance != null)
                {
                    string errorMessage = "Already claiming prize!";
                    ErrorMessageManager.Instance.ShowError(errorMessage, true);
                }
            }
        }
    }

    
    /// <summary>
    /// Claims with no prize animation. It hides the end panels right away.
    /// </summary>
    public void ClaimSilent()
    {
        if (m_endContent.activeInHierarchy || m_endContent2.activeInHierarchy)
        {
            if (m_coroutine == null)
            {
                m_coroutine = StartCoroutine(ClaimRewardCoroutine(true));
            }
            else
            {
                if (ErrorMessageManager.Instance != null)
                {
                    ErrorMessageManager.Instance.ShowError("Already claiming prize!", true);
                }
            }
        }
    }
    

    /// <summary>
    /// Redirects to the multiplayer info window.
    /// </summary>
    public void OnInfoButton()
    {
        if (Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive()) return;
        if (CityHud.Instance != null)
        {
            CityHud.Instance.multiplayerInfoWindow.Open();
        }
    }

    /// <summary>
    /// Unity stops running coroutines when the object is disabled, so the claim handle is released.
    /// </summary>
    private void OnDisable()
    {
        m_coroutine = null;
    }

    /// <summary>
    /// Notification from listeners when unique city window closes.
    /// </summary>
    public override void OnClose()
    {
        if (m_updateScoreBar)
        {
            // Closing mid-animation saves the value shown so far. Reopening resumes from there
            // instead of replaying from the old score.
            m_lastScore = m_scoreTmp;
            PlayerPrefs.SetInt(SCORE_KEY, m_lastScore);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Gets the score of the player sent by the server and set up the window.
    /// </summary>
    private void RefreshContent()
    {
        //Register value stored of last refresh
        if (m_lastScore < 0)
        {
            m_lastScore = PlayerPrefs.GetInt(SCORE_KEY, 0);
            m_scoreTmp = m_lastScore;
        }

        //Gets min score amount and if season has ended
        bool seasonEnded = false;
        if (MultiplayerManager.Instance != null)
        {
            seasonEnded = MultiplayerManager.Instance.SeasonHasEnded;
            m_minScore = MultiplayerManager.Instance.MinScore;
        }

        //Check contents
        if (seasonEnded)
        {
            //Season has ended, check player's score
            m_score = MultiplayerManager.Instance.Score;
            // Same downward correction as in RefreshRows. Here it applies to the season-end score,
            // which comes from the manager rather than the leaderboard.
            if (m_score < m_lastScore)
            {
                //Probably player changed his level
                m_lastScore = m_score;
                PlayerPrefs.SetInt(SCORE_KEY, m_lastScore);
                PlayerPrefs.Save();
            }

            if (m_score >= m_minScore)
            {
                //Player has enough score
                m_endContent.SetActive(true);
                m_endContent2.SetActive(false);
                m_rowsRoot.SetActive(true);
            }
            else
            {
                //Player has not enough score
                m_endContent.SetActive(false);
                m_endContent2.SetActive(true);
                m_rowsRoot.SetActive(false);
                RefreshProgressBar();
            }
        }
        else
        {
            m_endContent.SetActive(false);
            m_endContent2.SetActive(false);
            m_rowsRoot.SetActive(true);
        }
        // Combat is blocked once the season ends. RefreshRows may enable it again when leaderboard
        // data arrives.
        enterCombatButton.buyButton.interactable = !seasonEnded;

        //Apply content
        if (!seasonEnded)
        {
            // Rows are built once and reused. The pool is fixed at 20, and larger leaderboards are
            // logged and cut off.
            if (m_rows.Count <= 0)
            {
                CreateRows();
            }
            RefreshRows(false);
            UpdateTimer();
        }
        else
        {
            //Show end content
            SetupSeasonEndContent();
        }

        GetLeagueRanking();
    }

    /// <summary>
    /// Create opponent rows.
    /// </summary>
    private void CreateRows()
    {
        // The template is enabled just while cloning, so the copies start active. It is hidden
        // again afterwards.
        m_rowTemplate.SetActive(true);
        for (int i = 0; i < 20; i++)
        {
            //Create row
            GameObject row = Instantiate(m_rowTemplate, m_rowTemplate.transform.parent);
            m_rows.Add(row.GetComponent<MultiplayerRow>());
        }
        m_rowTemplate.SetActive(false);
    }

    /// <summary>
    /// Refresh opponent rows.
    /// </summary>
    private void RefreshRows(bool animatePrizes = false)
    {
        m_titleText.text = RebornLocalization.Get("WEEKLY_TOURNAMENT");
        m_timerSection.gameObject.SetActive(true);

        List<ShardRowData> leaderboard = MultiplayerManager.Instance.Leaderboard;
        string playerID = GameFSM.userSaveGame.GetUserInfo().GetUserId();
        if (leaderboard != null && leaderboard.Count > m_rows.Count)
        {
            Logger.Error("MultiplayerEventInfoWithDifficulty. SetDatas: Login rows are greather than views! " + leaderboard.Count + " - " + m_rows.Count);
        }
        if (leaderboard != null && leaderboard.Count > 0)
        {
            //Get data for player score from web server
            m_score = 0;
            for (int i = 0; i < leaderboard.Count; i ++)
            {
                if (leaderboard[i].m_playerId == playerID)
                {
                    m_score = leaderboard[i].m_score1;
                    // A fresh score lower than the stored one means the stored value is stale. It
                    // is lowered at once so the bar never animates backwards.
                    if (m_score < m_lastScore)
                    {
                        //Probably player changed his level
                        m_lastScore = m_score;
                        PlayerPrefs.SetInt(SCORE_KEY, m_lastScore);
                        PlayerPrefs.Save();
                    }
                    break;
                }
            }

            //Configure and show rows
            bool anyPrizes = m_lastScore >= m_minScore;
            for (int i = 0; i < leaderboard.Count; i++)
            {
                if (i < m_rows.Count)
                {
                    ResourceTypes[] prizeTypes = null;
                    int[] prizeAmounts = null;
                    // Server rankings start at 1; Rewards is indexed from 0.
                    int ranking = leaderboard[i].m_ranking - 1;
                    bool myRow = leaderboard[i].m_playerId == playerID;
                    // Rankings outside the reward table, or 0 and below, get no prize arrays. The
                    // row then shows no rewards.
                    if (anyPrizes && ranking >= 0 && ranking < MultiplayerManager.Instance.Rewards.Length)
                    {
                        //Get prize from MultiplayerManager
                        MultiplayerPrize prize = MultiplayerManager.Instance.Rewards[ranking];
                        prizeTypes = prize.GetResourceTypes();
                        prizeAmounts = prize.GetAmounts();
                    }
                    m_rows[i].Initialize(leaderboard[i].m_playerId, leaderboard[i].m_playerName, leaderboard[i].m_ranking, leaderboard[i].m_score1, prizeTypes, prizeAmounts, myRow, anyPrizes, animatePrizes);
                    if (!m_rows[i].gameObject.activeSelf)
                    {
                        m_rows[i].gameObject.SetActive(true);
                    }
                }
            }

            //Hide not used rows
            if (leaderboard.Count < m_rows.Count)
            {
                for (int i = leaderboard.Count; i < m_rows.Count; i++)
                {
                    m_rows[i].gameObject.SetActive(false);
                }
            }

            m_errorMessage.enabled = false;
            enterCombatButton.buyButton.interactable = true;
            RefreshProgressBar();
        }
        else
        {
            //Login data is null
            HideAllRows();
            m_timerSection.SetActive(false);
            m_progressSection.SetActive(false);
            enterCombatButton.buyButton.interactable = false;
            if (MultiplayerManager.Instance != null && MultiplayerManager.Instance.SeasonHasEnded)
            {
                m_errorMessage.enabled = false;
            }
            else
            {
                m_errorMessage.enabled = true;
            }
        }
    }

    /// <summary>
    /// Update score in progress bar.
    /// </summary>
    private void RefreshProgressBar()
    {
        bool anyPrizes = m_lastScore >= m_minScore;
        m_progressComplete.SetActive(false);
        m_progressComplete2.SetActive(anyPrizes);
        // The bar animates only while the stored score is below the minimum and the new score is
        // higher. In that case the scroll is sized for the prize layout before the bar fills.
        if (m_score > m_lastScore && m_lastScore < m_minScore)
        {
            m_updateScoreBar = true;
            m_startBarAnim = Time.unscaledTime;
            SetScrollSize(true);
        }
        else
        {
            SetScrollSize(anyPrizes);
        }
        // The progress section is hidden once the stored score has reached the minimum. From then
        // on the rows show prizes instead.
        m_progressSection.SetActive(!anyPrizes);
        SetBarScoreValue(m_lastScore);
    }

    /// <summary>
    /// Refresh scroll size.
    /// </summary>
    /// <param name="anyPrizes">Scroll contains prizes.</param>
    private void SetScrollSize(bool anyPrizes)
    {
        RectTransform rt = m_rowsRoot.GetComponent<RectTransform>();
        if (anyPrizes)
        {
            rt.anchoredPosition = new Vector2(0, 7);
            rt.sizeDelta = new Vector2(0, -176);
        }
        else
        {
            rt.anchoredPosition = new Vector2(0, 62.5f);
            rt.sizeDelta = new Vector2(0, -273.2f);
        }
    }

    /// <summary>
    /// Refresh score in progress bar.
    /// </summary>
    /// <param name="score">Score value to show.</param>
    private void SetBarScoreValue(int score)
    {
        // Width is BAR_MIN plus a fraction of BAR_WIDTH. With m_minScore 1000, a score of 500
        // gives 52 + 300 = 352. A score of 0 still gives 52, so the image is disabled below
        // instead. A zero m_minScore would give an infinite or NaN width.
        m_progressBar.rectTransform.sizeDelta = new Vector2(BAR_MIN + BAR_WIDTH * (score * 1.0f / m_minScore), m_progressBar.rectTransform.sizeDelta.y);
        // The second bar takes its height from the first bar, so both stay the same height.
        m_progressBar2.rectTransform.sizeDelta = new Vector2(BAR_MIN + BAR_WIDTH * (score * 1.0f / m_minScore), m_progressBar.rectTransform.sizeDelta.y);
        m_progressBar.enabled = score > 0;
        m_progressBar2.enabled = score > 0;
        m_progressText.text = string.Format("{0} / {1}", score, m_minScore);
        m_progressText2.text = string.Format("{0} / {1}", score, m_minScore);
    }

    /// <summary>
    /// Setup UI elements to show when season has ended.
    /// </summary>
    private void SetupSeasonEndContent()
    {
        //Rows
        HideAllRows();
        m_progressSection.SetActive(false);

        //Window UI data
        if (MultiplayerManager.Instance == null)
        {
            return;
        }
        if (MultiplayerManager.Instance.Rewards == null || MultiplayerManager.Instance.Rewards.Length <= 0)
        {
            return;
        }
        m_errorMessage.enabled = false;

        m_titleText.text = RebornLocalization.Get("TOURNAMENT_ENDED");
        m_finalPosition.text = RebornLocalization.Get("FINAL_POSITION").Replace("[VALUE]", MultiplayerManager.Instance.SeasonRanking.ToString());
        // The localization lookup appears to return the key itself when no text is found. In that
        // case an English fallback string is used.
        if (m_finalPosition.text == "FINAL_POSITION")
        {
            m_finalPosition.text = string.Format("Final Position: #{0}", MultiplayerManager.Instance.SeasonRanking.ToString());
        }

        //Get player prize
        int prizeNumber = 0;
        ResourceTypes[] prizeTypes = null;
        int[] prizeAmounts = null;
        // SeasonRanking starts at 1; 0 or below, or past the reward table, counts as no prize and
        // shows the next button.
        int i = MultiplayerManager.Instance.SeasonRanking - 1;
        if (i >= 0 && i < MultiplayerManager.Instance.Rewards.Length)
        {
            MultiplayerPrize prize = MultiplayerManager.Instance.Rewards[i];
            prizeTypes = prize.GetResourceTypes();
            prizeAmounts = prize.GetAmounts();
            prizeNumber = prizeTypes.Length;
        }
        if (prizeNumber > 0)
        {
            m_claimButtonText.text = RebornLocalization.Get("_CLAIM");
            m_noRewardsText.enabled = false;
            // Only the first prizeNumber reward slots are shown. This assumes the prize has no
            // more entries than there are slots.
            for (int j = 0; j < m_rewards.Length; j++)
            {
                m_rewards[j].gameObject.SetActive(j < prizeNumber);
                if (j < prizeNumber)
                {
                    m_rewards[j].Initialize(prizeTypes[j], prizeAmounts[j]);
                }
            }
        }
        else
        {
            m_claimButtonText.text = RebornLocalization.Get("_NEXT");
            m_noRewardsText.enabled = true;
            for (int j = 0; j < m_rewards.Length; j++)
            {
                m_rewards[j].gameObject.SetActive(false);
            }
        }

        m_timerSection.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hide all rows and templates.
    /// </summary>
    private void HideAllRows()
    {
        m_rowTemplate.gameObject.SetActive(false);
        for (int i = 0; i < m_rows.Count; i++)
        {
            m_rows[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Update remaining time.
    /// </summary>
    private void UpdateTimer()
    {
        TimeSpan timeLeft = MultiplayerManager.Instance.TimeLeft;
        // A negative time left shows "-". The refresh is still rescheduled one second later.
        if (timeLeft.TotalMinutes >= 0) //Update only if it's time
        {
            if (timeLeft.Days > 0)
            {
                m_timeLeftText.text = string.Format("{0}d {1}h {2}m {3}s", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
            }
            else if (timeLeft.Hours > 0)
            {
                m_timeLeftText.text = string.Format("{0}h {1}m {2}s", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
            }
            else
            {
                m_timeLeftText.text = string.Format("{0}m {1}s", timeLeft.Minutes, timeLeft.Seconds);
            }
        }
        else
        {
            m_timeLeftText.text = "-";
        }
        // The text is rewritten once per second, not every frame.
        m_nextUpdate = Time.unscaledTime + 1;
    }

    /// <summary>
    /// Last obtained league ranking.
    /// </summary>
    private static int m_lastRanking = -1;

    /// <summary>
    /// Gets current league ranking and set it in the text.
    /// </summary>
    private void GetLeagueRanking()
    {
        //Set min ranking icon
        int myDiv = GameFSM.userSaveGame.GetUserInfo().GetDivision();

        m_leagueIcon.sprite = m_leagueEvent.GetDivisionInfoAtIndex(myDiv).divisionSmallIcon;

        //Request ranking
        string leaderboardKey = "GENERAL_RANKING_LB";
        // The ranking from the last request is static, so it carries over between instances. The
        // text is blank only until the first answer.
        if (m_lastRanking < 0)
        {
            //Player is offline and ranking is not stored, set temp N/A value
            m_leagueText.text = string.Empty;
        }
        else
        {
            m_leagueText.text = m_lastRanking.ToString();
        }

        GFFOnlineManager.Instance.GetPositionInLeaderBoard(leaderboardKey, rank =>
        {
            //Scope control
            if (this == null)
                return;

            // A rank of -1 shows "-" and is also stored, so later panels start with "-".
            m_leagueText.text = (rank != -1) ? rank.ToString() : "-";
            m_lastRanking = rank;
        });
    }

    /// <summary>
    /// Claim multiplayer prize of the user.
    /// </summary>
    /// <returns>Coroutine.</returns>
    private IEnumerator ClaimRewardCoroutine(bool silent)
    {
        //Search user shard
        bool waiting = true;
        bool hasShard = false;
        // Eligibility uses the season-end score read in RefreshContent, so the claim matches what
        // the panel showed.
        bool anyPrizes = m_score >= m_minScore;
        float timeout = TIMEOUT;

        //Silent: hide unnecessary animations
        if(silent)
        {
            m_endContent.SetActive(false);
            m_endContent2.SetActive(false);
        }

        GFFOnlineManager.Instance.FindShard(success =>
        {
            waiting = false;
            if (success)
            {
                hasShard = true;
            }
        });

        // Polls once per frame with unscaled time, so the timeout still runs while the game is
        // paused. After TIMEOUT seconds the callback result is ignored.
        while (waiting)
        {
            timeout -= Time.unscaledDeltaTime;
            if (timeout < 0)
            {
                //Network error if no response after some time
                NetworkError();
                // The pointer is cleared on every exit path so the claim button works again.
                m_coroutine = null;
                yield break;
            }
            yield return null;
        }

        if (hasShard)
        {
            //Get multiplayer prize
            if (anyPrizes)
            {
                int ranking = MultiplayerManager.Instance.SeasonRanking - 1;
                if (ranking >= 0 && ranking < MultiplayerManager.Instance.Rewards.Length)
                {
                    //Get prize from MultiplayerManager
                    MultiplayerPrize prize = MultiplayerManager.Instance.Rewards[ranking];
                    if (prize != null)
                    {
                        // An empty prize skips the award but still counts toward season-end
                        // tracking.
                        if (prize.GetResourceTypes().Length > 0)
                        {
                            //Pick prize
                            prize.AwardPrize(silent);
                        }

                        //Event tracking: Multiplayer season has ended
                        if (EventTracker.Instance != null)
                        {
                            EventTracker.Instance.EndOfMultiplayerTournament(MultiplayerManager.Instance.SeasonRanking);
                        }
                    }
                }
            }

            //Start refresh
            StartRefresh();
        }
        else
        {
            //Network error if could not access shard
            NetworkError();
        }

        //Free coroutine pointer
        m_coroutine = null;
    }

    /// <summary>
    /// Do network error action: inform user of a network error.
    /// </summary>
    private void NetworkError()
    {
        if (ErrorMessageManager.Instance != null)
        {
            string errorMessage = RebornLocalization.Get("ERROR_NETWORK");
            ErrorMessageManager.Instance.ShowError(errorMessage, true);
        }
    }

    /// <summary>
    /// Start refresh routine.
    /// </summary>
    private void StartRefresh()
    {
        // The stored score is reset for the new season. Without it, the next week would compare
        // against last week's total.
        m_lastScore = 0;
        m_score = 0;
        m_scoreTmp = 0;
        PlayerPrefs.SetInt(SCORE_KEY, m_lastScore);
        PlayerPrefs.Save();
        m_endContent.SetActive(false);
        m_endContent2.SetActive(false);
        m_refreshSpinner.SetActive(true);
        // A non-zero start time is what Update checks to finish the refresh and hide the spinner.
        m_startedRefresh = Time.unscaledTime;
        MultiplayerManager.Instance.RefreshServerData();
    }   

    /// <summary>
    /// Animates the score in the progress bar from the last score to the current score.
    /// </summary>
    private void UpdateScoreBarAnim()
    {
        //Animate score from last score to current score
        float increment = m_score - m_lastScore;
        // Duration scales with the score gained, 0.75 s per 250 points, then is clamped to [0.35,
        // 1.25] s. Example: a gain of 100 gives 0.3 s, raised to 0.35 s; a gain of 1000 gives 3.0
        // s, cut to 1.25 s.
        float duration = m_durationBarAnim * (increment / 250);
        duration = (duration < m_durationBarAnim2) ? m_durationBarAnim2 : duration;
        duration = (duration > 1.25f) ? 1.25f : duration;
        float percent = (Time.unscaledTime - m_startBarAnim) / duration;
        // Mathf.Lerp clamps percent to 1, so the value stops at m_score once the duration has
        // passed, even if a frame arrives late.
        float animValue = Mathf.Lerp(m_lastScore * 1.0f, m_score * 1.0f, percent);
        bool completed = false;

        //Don't go further than the total
        if (animValue > m_score) animValue = m_score;

        //Check if it has completed
        if (animValue >= m_minScore)
        {
            // The bar never goes past the minimum score. Forcing percent to 1 ends the animation
            // on this frame even when m_score is above m_minScore.
            animValue = m_minScore;
            percent = 1;
            // The completion effect fires only when the stored score started below the minimum. A
            // bar that was already full never plays it again.
            if (m_lastScore < m_minScore)
            {
                completed = true;
            }
        }

        //Set score in progress bar
        m_scoreTmp = Mathf.RoundToInt(animValue);
        SetBarScoreValue(m_scoreTmp);

        //Check if animation has ended
        if (percent >= 1)
        {
            // The end score is stored only once the animation is over. A window closed halfway
            // saves the partial value in OnClose instead.
            m_lastScore = m_score;
            m_updateScoreBar = false;
            PlayerPrefs.SetInt(SCORE_KEY, m_lastScore);
            PlayerPrefs.Save();
        }

        //Completion action
        if (completed)
        {
            m_progressComplete.SetActive(true);
            Animation anim = m_progressSection.GetComponent<Animation>();
            if (anim != null)
            {
                // m_finishScoreBar is set only when the section has an Animation component.
                // Without one, rows and bar are not rebuilt by FinishScoreBar.
                anim.Play();
                m_finishScoreBar = true;
                m_startBarAnim = Time.unscaledTime;
            }

            if (MultiplayerManager.Instance != null)
            {
                // The server refresh is requested as soon as the threshold is crossed, so the
                // prize data can arrive while the 2 s completion animation plays.
                MultiplayerManager.Instance.CallRefresh();
            }
        }
    }

    /// <summary>
    /// Waits for the completion animation to end, then refreshes rows and progress bar.
    /// </summary>
    private void FinishScoreBar()
    {
        //Animate score animate
        float duration = 2.00f;
        float percent = (Time.unscaledTime - m_startBarAnim) / duration;

        // The 2 s wait is fixed, separate from the clip length. Rows are rebuilt with prize
        // animation only after it has passed.
        if (percent >= 1)
        {
            RefreshRows(true);
            RefreshProgressBar();
            m_finishScoreBar = false;
        }
    }
}

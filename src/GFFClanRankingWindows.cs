/*
 * Shows clan leaderboards in a window: the current global ranking, a country ranking, and the
 * previous season's global ranking, each fetched asynchronously through GFFOnlineManager. Each
 * fetch clears the grid, resets the button sprites, and then fills rows in SetLeaderBoard.
 * SetLeaderBoard clones an inactive template row and records each clone in garbage so that the
 * next CleanGrid can destroy it. The flags isCleaning and isGettingLeaderBoard are shared by the
 * public fetch methods, which refuse to start while either is set. Open resets the
 * previous-ranking toggle, checks for a past leaderboard and starts the global fetch; Close
 * destroys the rows and can reopen the clan window.
 */
using DG.Tweening;
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFClanRankingWindows : GFFWindow
{
    /// <summary>
    /// Inserted between "CLAN_RANKING" and the country when a country leaderboard name is built,
    /// giving for example "CLAN_RANKING.COUNTRY.FR".
    /// </summary>
    private static readonly string LOCAL_LEADERBOARD_SUFIX = ".COUNTRY.";
    /// <summary>
    /// Number of entries requested per leaderboard call.
    /// </summary>
    public const int PAGE_SIZE = 50;
    public RebornButton[] buttons;
    public Sprite buttonEnableSprite;
    public Sprite buttonDisableSprite;
    public Color colorForSelectedButtons;
    public RebornButton globalButton;
    public RebornButton localButton;
    public Image loading;
    public Text error;
    public Transform gridTransform;
    public GameObject errorContent;
    public int numberOfUsersInLeaderBoards;
    public UIClanOverview row;
    public GameObject leaguePrizesComponent;
    public GameObject leagueTimeComponent;
    public GameObject previousLeagueComponent;

    public OnlineClanSeasonEndSO clanRewards;
    public Text clanPrize1;
    public Text clanPrize2;
    public Text clanPrize3;

    public RebornButton viewPreviousRankingButton;
    public Text previousButtonText;

    public Text expirationDateString;
    public Color colorPar;
    public Color colorImpar;
    public Color colorActiveUser;
    /// <summary>
    /// True while the previous season's ranking is shown; it decides what the previous-ranking
    /// button does next, and CleanGrid resets it to false.
    /// </summary>
    private bool previousRankingVisible = false;
    private bool isCleaning = false;
    /// <summary>
    /// Set while a request is pending so that the fetch methods ignore further clicks until the
    /// callback clears it.
    /// </summary>
    private bool isGettingLeaderBoard = false;
    private string userCountry = null;
    /// <summary>
    /// Every row cloned by SetLeaderBoard, kept so that CleanGrid can destroy them all before the
    /// next fill.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();
    /// <summary>
    /// Set by Open(bool) and read in Close to decide whether to reopen the clan window.
    /// </summary>
    private bool comingFromClanWinow = false;

    protected override void OnEnable()
    {
        // The template row stays hidden; only its clones are shown.
        row.gameObject.SetActive(false);
        base.OnEnable();
        globalButton.OnClickEvent += OnGlobalButtonClicked;
        localButton.OnClickEvent += OnLocalButtonClicked;

        this.viewPreviousRankingButton.OnClickEvent += ViewPreviousRankingButton_OnClickEvent; ;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        globalButton.OnClickEvent -= OnGlobalButtonClicked;
        localButton.OnClickEvent -= OnLocalButtonClicked;
        this.viewPreviousRankingButton.OnClickEvent -= ViewPreviousRankingButton_OnClickEvent;
    }

    private void ViewPreviousRankingButton_OnClickEvent(GameObject _source)
    {
        // GetPreviousGlobalRanking calls CleanGrid, which resets previousRankingVisible, so the
        // flag must be set to true after that call, not before it.
        if (!this.previousRankingVisible)
        {
            GetPreviousGlobalRanking();
            this.previousRankingVisible = true;
            previousButtonText.text = RebornLocalization.Get("GO_BACK");
            RebornLocalizationExt.ArabicFix(previousButtonText);
        }
        else
        {
            this.previousRankingVisible = false;
            GetLeaderBoardGlobal();
            previousButtonText.text = RebornLocalization.Get("_EXPLORE"); ;
            RebornLocalizationExt.ArabicFix(previousButtonText);
        }
    }

    public void OnGlobalButtonClicked(GameObject _target)
    {
        GetLeaderBoardGlobal();
    }

    public void OnLocalButtonClicked(GameObject _target)
    {
        GetLeaderBoardLocal();
    }

    /// <summary>
    /// Refreshes the countdown every frame, but only while a season is active.
    /// </summary>
    void Update() {
        if (GameFSM.liveData.IsSeasonActive())
        {
            expirationDateString.text = GetExpirationDate();
        }
    }

    /// <summary>
    /// Hides both the global and local buttons, so this path always shows the global view and then
    /// tries to show the previous-league toggle through CheckThereIsAPastLeaderboard.
    /// </summary>
    public void Open(bool _comingFromClanWindow)
    {
        this.Open();
        this.comingFromClanWinow = _comingFromClanWindow;
        localButton.gameObject.SetActive(false);
        globalButton.gameObject.SetActive(false);
        CheckThereIsAPastLeaderboard();
        this.previousRankingVisible = false;
        CheckActiveLeague();
        TintAllButtons();
        GetLeaderBoardGlobal();
        GetClanTournamentPrizes();
        EventTracker.Instance.UIInteraction("OpenWindow", "ClanRanking", "GlobalLeaderBoard");
    }

    public override void Close(bool _withAnimation)
    {
        base.Close(_withAnimation);
        // The clan window is not reopened when all windows are being closed together.
        if (comingFromClanWinow && !GFFWindow.closingAll)
        {
            CityHud.Instance.clanWindow.Open(true);
        }
        CleanGrid();
    }

    public void GetLeaderBoardGlobal()
    {
        // Refused while a clean or another request is running, so rapid clicks cannot start
        // overlapping fills.
        if (!isCleaning && !isGettingLeaderBoard)
        {
            CleanGrid();
            TintAllButtons();
            // TintAllButtons has just set every button to the disabled sprite; only the global
            // button is then marked as selected.
            globalButton.GetComponent<Image>().overrideSprite = buttonEnableSprite;
            GetLeaderBoardWorld();
        }
    }

    public void GetLeaderBoardLocal()
    {
        if (!isCleaning && !isGettingLeaderBoard)
        {
            CleanGrid();
            HideError();


            TintAllButtons();
            localButton.GetComponent<Image>().overrideSprite = buttonEnableSprite;

            // The country is cached after the first lookup: it comes from the save game first and
            // is fetched online only if the save has none.
            if (userCountry == null)
            {
                userCountry = GameFSM.userSaveGame.GetUserInfo().GetCountry();
            }

            if (userCountry == null)
            {
                // The flag stays set during the country request, so the guard also blocks clicks
                // while the country is being resolved.
                isGettingLeaderBoard = true;
                GFFOnlineManager.Instance.GetPlayerCountry((string country, LogEventResponse responseCountry) =>
                {
                    isGettingLeaderBoard = false;
                    if (!responseCountry.HasErrors)
                    {
                        userCountry = country;
                        // For example, the country "FR" gives "CLAN_RANKING.COUNTRY.FR".
                        string leaderBoardName = string.Format("{0}{1}{2}", "CLAN_RANKING", LOCAL_LEADERBOARD_SUFIX, userCountry);
                        GetLeaderBoardCountry(leaderBoardName);

                    }
                    else
                    {
                        errorContent.SetActive(true);
                    }
                }
                );
            }
            else
            {
                string leaderBoardName = string.Format("{0}{1}{2}", "CLAN_RANKING", LOCAL_LEADERBOARD_SUFIX, userCountry);
                GetLeaderBoardCountry(leaderBoardName);
            }
        }
    }

    public void GetPreviousGlobalRanking()
    {
        if (!isCleaning && !isGettingLeaderBoard)
        {
            CleanGrid();
            TintAllButtons();

            globalButton.GetComponent<Image>().overrideSprite = buttonEnableSprite;


            // Asks for the last finished "CLAN_RANKING" leaderboard; the result is a list of raw
            // JSON strings that GetListOfClans turns into Clan objects.
            GFFOnlineManager.Instance.GetLastLeaderboard("CLAN_RANKING", string.Empty, (List<string> clansJson, bool success) =>
            {
                if (success)
                {
                    // The window may have closed while the request was in flight; in that case no
                    // rows are created.
                    if (!IsOpened)
                    {
                        return;
                    }
                    ToggleLoading(false);
                    bool hadPlayers = false;
                    List<Clan> prevClans = this.GetListOfClans(clansJson);
                    foreach (var prevClan in prevClans)
                    {
                        if (!IsOpened)
                        {
                            return;
                        }

                        hadPlayers = true;
                        // Passing true disables the visit-clan action on rows of a finished
                        // season.
                        SetLeaderBoard(prevClan, true);
                    }

                    if (!hadPlayers)
                    {
                        errorContent.SetActive(true);
                    }

                    isGettingLeaderBoard = false;
                    // The previous ranking shows both the prize panel and the previous-league
                    // panel.
                    this.leaguePrizesComponent.SetActive(true);
                    this.previousLeagueComponent.SetActive(true);
                }
            });
        }
    }

    public void CheckActiveLeague()
    {
        // DateTime.MinValue means no season end is set, so the countdown panel is hidden; nothing
        // in this class shows it again.
        if(GameFSM.liveData.seasonEnd == DateTime.MinValue)
        {
            this.leagueTimeComponent.gameObject.SetActive(false);
        }
    }

    public void GetLeaderBoardCountry(string leaderBoardCountry)
    {
        // Without a clan there is no team id to query, so no request is made and the grid stays
        // empty.
        if (!Clan.HasClan)
        {
            return;
        }

        isGettingLeaderBoard = true;
        // The request uses the current clan's team id and PAGE_SIZE.
        GFFOnlineManager.Instance.GetClanLeaderboard(Clan.Current.teamId, PAGE_SIZE, (List<Clan> clans, int ranking, bool success) =>
        {
            isGettingLeaderBoard = false;
            if (success)
            {
                if (!IsOpened)
                {
                    return;
                }
                ToggleLoading(false);
                bool hadPlayers = false;
                foreach (Clan clan in clans)
                {
                    if (!IsOpened)
                    {
                        return;
                    }
                    hadPlayers = true;
                    SetLeaderBoard(clan, false);
                }

                if (!hadPlayers)
                {
                    errorContent.SetActive(true);
                }

                isGettingLeaderBoard = false;
                // The country view hides both the prize and previous-league panels.
                this.leaguePrizesComponent.SetActive(false);
                this.previousLeagueComponent.SetActive(false);
            }
        });
    }


    public void GetLeaderBoardWorld()
    {
        isGettingLeaderBoard = true;
        // If the player has no clan, an empty team id is sent.
        string teamId = string.Empty;
        if(Clan.Current != null)
        {
            teamId = Clan.Current.teamId;
        }
        GFFOnlineManager.Instance.GetClanLeaderboard(teamId, PAGE_SIZE, (List<Clan> clans, int ranking, bool success) =>
        {
            isGettingLeaderBoard = false;
            if (success)
            {
                if (!IsOpened)
                {
                    return;
                }
                ToggleLoading(false);
                bool hadPlayers = false;
                foreach (Clan clan in clans)
                {
                    if (!IsOpened)
                    {
                        return;
                    }
                    hadPlayers = true;
                    SetLeaderBoard(clan, false);
                }
                
                if (!hadPlayers)
                {
                    errorContent.SetActive(true);
                }

                isGettingLeaderBoard = false;
                // The world view shows the prize panel and leaves the previous-league panel as it
                // is.
                this.leaguePrizesComponent.SetActive(true);
            }
        });
    }

    public void SetLeaderBoard(Clan _data, bool _previousRank)
    {
        UIClanOverview _row = Instantiate(row);
        _row.gameObject.SetActive(true);
        // Passing false keeps the clone's local layout values when it joins the template's parent,
        // so it lands in the same grid.
        _row.transform.SetParent(row.transform.parent, false);
        _row.RefreshContent(_data);

        if (_previousRank)
        {
            _row.DisableVisitClan(true);
        }
        else
        {
            _row.DisableVisitClan(false);
        }

        // Rows alternate colours by rank parity: rank 4 gets colorPar and rank 5 gets colorImpar.
        if (_data.leaderboardRank % 2 == 0)
        {
            _row.GetComponent<Image>().color = colorPar;
        }
        else
        {
            _row.GetComponent<Image>().color = colorImpar;
        }

        // The player's own clan overrides the parity colour.
        if (Clan.HasClan && _data.teamId == Clan.Current.teamId)
        {
            _row.GetComponent<Image>().color = colorActiveUser;
        }
        row.gameObject.SetActive(false);
        garbage.Add(_row.gameObject);
    }

    public void CleanGrid()
    {
        // The flag is raised for the duration of the destroy loop so that the fetch methods skip
        // any request made meanwhile.
        isCleaning = true;
        this.previousRankingVisible = false;
        for (int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i].gameObject);
        }
        garbage.Clear();
        isCleaning = false;
    }

    /// <summary>
    /// When hiding, this stops the looping spinner tween by its id and shows the localized text for
    /// _error.
    /// </summary>
    private void ToggleLoading(bool _toggle, string _error = "")
    {
        loading.gameObject.SetActive(_toggle);
        if (_toggle)
        {
            PlayLoading();
            error.text = string.Empty;
        }
        else
        {
            DOTween.Kill(this);
            error.text = RebornLocalization.Get(_error);
            RebornLocalizationExt.ArabicFix(error);
        }
    }

    private void PlayLoading()
    {
        // Each call flips the fill direction, so successive calls alternate between filling and
        // emptying the image.
        loading.fillClockwise = !loading.fillClockwise;
        float from = 1;
        float to = 0;
        Ease ease = Ease.InSine;
        if (!loading.fillClockwise)
        {
            // Counter-clockwise: the fill jumps to 1 and eases out to 0; clockwise: it jumps to 0
            // and eases in to 1.
            from = 0;
            to = 1;
            ease = Ease.OutSine;
        }
        DOTween.Kill(this);
        loading.fillAmount = to;
        // The tween is tagged with this window as its id so that DOTween.Kill(this) can stop it,
        // and OnComplete restarts PlayLoading to loop every 0.9 seconds.
        DOTween.To(() => { return loading.fillAmount; }, x => { loading.fillAmount = x; }, from, 0.9f).SetId(this).SetEase(ease).OnComplete(PlayLoading);
    }

    public void HideError()
    {
        errorContent.SetActive(false);
    }

    /// <summary>
    /// Gives every tab button the disabled sprite; callers then set the enabled sprite on the
    /// selected one.
    /// </summary>
    public void TintAllButtons()
    {
        if (buttons.Length > 0)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].GetComponent<Image>().overrideSprite = buttonDisableSprite;
            }
        }
    }

    public void GetClanTournamentPrizes()
    {
        // Fills the texts for the first three reward positions only when a reward asset exists and
        // has at least one entry.
        if (this.clanRewards != null && this.clanRewards.rewards.Count > 0)
        {
            this.clanPrize1.text = this.clanRewards.GetAmountOfReward(0).ToString();
            this.clanPrize2.text = this.clanRewards.GetAmountOfReward(1).ToString();
            this.clanPrize3.text = this.clanRewards.GetAmountOfReward(2).ToString();
        }
    }

    public List<Clan> GetListOfClans(List<string> clansJson)
    {
        List<Clan> clansResult = new List<Clan>();
        foreach (string clanJson in clansJson)
        {
            Clan lastSeasonClan = new Clan();
            // Each string is parsed as a JSON object; the keys "id", "name", "ranking", "banner",
            // "SCORE1" and "memberCount" are read through the indexer and must be present, while
            // "xp" is optional.
            Dictionary<string, object> clansData = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(clanJson);
            lastSeasonClan.teamId = (string)clansData["id"];
            lastSeasonClan.teamName = (string)clansData["name"];
            lastSeasonClan.leaderboardRank = System.Convert.ToInt32(clansData["ranking"]);
            lastSeasonClan.bannerBase64 = (string)clansData["banner"];
            lastSeasonClan.totalFame = Convert.ToInt32(clansData["SCORE1"]);
            if (clansData.ContainsKey("xp"))
            {
                lastSeasonClan.xp = System.Convert.ToInt32(clansData["xp"]);
            }
            lastSeasonClan.Refresh();
            // Only the count is stored: memberCount default-constructed members are added so that
            // the list has the right length, for example 12 gives 12 empty ClanMember entries.
            int memberCount = System.Convert.ToInt32(clansData["memberCount"]);
            List<ClanMember> members = new List<ClanMember>();
            for (int j = 0; j < memberCount; j++)
            {
                ClanMember mem = new ClanMember();
                members.Add(mem);
            }
            lastSeasonClan.members = members;

            clansResult.Add(lastSeasonClan);
        }

        return clansResult;
    }

    public void CheckThereIsAPastLeaderboard()
    {
        // The previous-league panel stays hidden until the server confirms that a past leaderboard
        // exists.
        this.previousLeagueComponent.SetActive(false);
        GFFOnlineManager.Instance.GetLastLeaderboard("CLAN_RANKING", string.Empty, (List<string> clansJson, bool success) =>
        {
            // Unity's overloaded equality makes a destroyed window compare equal to null, so a
            // late callback does nothing.
            if (this == null)
            {
                return;
            }

            if (success)
            {
                this.previousLeagueComponent.SetActive(true);
                previousButtonText.text = RebornLocalization.Get("_EXPLORE");
                RebornLocalizationExt.ArabicFix(previousButtonText);
            }
        });
    } 

    public string GetExpirationDate()
    {
        double seconds;

        // Time left is the season expiration minus the server time.
        TimeSpan timer = GameFSM.liveData.GetSeasonExpirationDate() - TimeManager.Instance.GetServerTime();
        seconds = timer.TotalSeconds;
        
        
        TimeSpan expirationDate = TimeSpan.FromSeconds(seconds);
        string stringToReturn = string.Empty;
        int days = expirationDate.Days;
        int hours = expirationDate.Hours;

        // Days appear only when at least one full day remains; hours, minutes and seconds are
        // always padded to two digits, so 90061 seconds gives "1d 01h 01m 01s" and 3725 seconds
        // gives "01h 02m 05s".
        if (days > 0)
        {
            stringToReturn = days + "d ";
        }
            
        if (hours < 10)
            stringToReturn += "0";
        stringToReturn += hours + "h ";

        if (expirationDate.Minutes < 10)
            stringToReturn += "0";
        stringToReturn += expirationDate.Minutes + "m ";

        if (expirationDate.Seconds < 10)
            stringToReturn += "0";
        stringToReturn += expirationDate.Seconds + "s";

        return stringToReturn;
    }
}

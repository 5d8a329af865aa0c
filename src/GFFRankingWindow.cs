/*
 * Shows the ranking for one multiplayer event in three tabs: global, country-local and friends.
 * Each tab is fetched with a GameSparks leaderboard request, and each entry becomes a clone of a
 * hidden template row in the grid. Open stores the event's two leaderboard names and its score
 * sprite, then loads the global tab. The tab buttons and the Facebook sign-in event reuse those
 * stored names later. Every load first destroys the old rows, resets the tab sprites and hides the
 * status panels. The isGettingLeaderBoard flag then blocks any other load until the response
 * callback clears it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class GFFRankingWindow : GFFWindow
{
    /// <summary>
    /// Tab buttons that TintAllButtons resets to buttonDisableSprite; the tab being loaded then
    /// gets buttonEnableSprite.
    /// </summary>
    public RebornButton[] buttons;

    public Sprite buttonEnableSprite;

    public Sprite buttonDisableSprite;

    public Color colorForSelectedButtons;

    public RebornButton globalButton;

    public RebornButton localButton;

    public RebornButton socialButton;

    public Image loading;

    public Text error;

    public Transform gridTransform;

    /// <summary>
    /// Template row kept inactive; SetLeaderBoard clones it once per entry into the template's own
    /// parent, which is the grid.
    /// </summary>
    public GFFRankingRow row;

    public RebornButton facebookSignIn;

    public GameObject facebookContent;

    public GameObject errorContent;

    public GameObject friendsCommingSoon;

    /// <summary>
    /// Every row object made by SetLeaderBoard, so CleanGrid can destroy the rows of the previous
    /// load.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    /// <summary>
    /// Placed between the event's local board name and the player's country code, so a local name
    /// "RANK_A" with country "ES" requests "RANK_A.COUNTRY.ES".
    /// </summary>
    private static readonly string LOCAL_LEADERBOARD_SUFIX = ".COUNTRY.";

    /// <summary>
    /// The player's own entry from the last response that held it. SetLeaderBoard compares it by
    /// reference, and the social tab shows it alone when the player has no friends.
    /// </summary>
    private GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData userData;

    private GSData userExternalData;

    /// <summary>
    /// Cached after the first successful lookup, so later local loads skip both the save-game read
    /// and the server request.
    /// </summary>
    private string userCountry;

    /// <summary>
    /// Entry count asked for in every leaderboard request.
    /// </summary>
    public int numberOfUsersInLeaderBoards;

    private bool isCleaning;

    /// <summary>
    /// Set when a board request or a country lookup is sent and cleared in every branch of its
    /// callback. Each Get* entry point ignores calls while it is set, so quick tab clicks cannot
    /// mix rows from two responses.
    /// </summary>
    private bool isGettingLeaderBoard;

    private string multiplayerEventName;

    private string multiplayerEventLocalName;

    private Sprite rankingRowScoreImage;

    /// <summary>
    /// Hides the template so only clones show. Each subscription here is removed in OnDisable, so
    /// enabling the window again does not stack handlers.
    /// </summary>
    protected override void OnEnable()
    {
        row.gameObject.SetActive(false);
        base.OnEnable();
        facebookSignIn.OnClickEvent += OnFacebookButtonClicked;
        FacebookLogin.Instance.OnFacebookSignIn += OnFacebookSignIn;
        globalButton.OnClickEvent += OnGlobalButtonClicked;
        localButton.OnClickEvent += OnLocalButtonClicked;
        socialButton.OnClickEvent += OnSocialButtonClicked;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        facebookSignIn.OnClickEvent -= OnFacebookButtonClicked;
        FacebookLogin.Instance.OnFacebookSignIn -= OnFacebookSignIn;
        globalButton.OnClickEvent -= OnGlobalButtonClicked;
        localButton.OnClickEvent -= OnLocalButtonClicked;
        socialButton.OnClickEvent -= OnSocialButtonClicked;
    }

    /// <summary>
    /// Runs when FacebookLogin raises its sign-in event: hides the prompt and loads the friends
    /// board for the stored event.
    /// </summary>
    public void OnFacebookSignIn()
    {
        HideFacebookSignIn();
        GetLeaderBoardSocial(multiplayerEventName);
    }

    public void OnGlobalButtonClicked(GameObject _target)
    {
        GetLeaderBoardGlobal(multiplayerEventName);
    }

    public void OnLocalButtonClicked(GameObject _target)
    {
        GetLeaderBoardLocal(multiplayerEventLocalName);
    }

    public void OnSocialButtonClicked(GameObject _target)
    {
        GetLeaderBoardSocial(multiplayerEventName);
    }

    /// <summary>
    /// The callback acts only on a failed login, making the sign-in button clickable again; a
    /// success reaches this window through OnFacebookSignIn.
    /// </summary>
    public void OnFacebookButtonClicked(GameObject _source)
    {
        GameFSM.Instance.LoginWithFacebook(delegate(bool _logged)
            {
                if (_logged == false)
                {
                    facebookSignIn.interactable = true;
                }
            });
    }

    /// <summary>
    /// Does the same as the overload below; _window is not read.
    /// </summary>
    public void Open(MultiplayerEventDetailWindow _window, MultiplayerEvent _event)
    {
        Open();
        TintAllButtons();
        this.multiplayerEventLocalName = _event.rankingLocalLeaderboard.leaderboardName;
        this.multiplayerEventName = _event.rankingLeaderboard.leaderboardName;
        this.rankingRowScoreImage = _event.scoreImage;
        // The names are stored before this first load because the tab handlers read them for every
        // later load.
        GetLeaderBoardGlobal(multiplayerEventName);

        GameFSM.Instance.spectatorBanner = null;

        EventTracker.Instance.UIInteraction("OpenWindow", "Ranking", "GlobalLeaderBoard");
    }

    public void Open(MultiplayerEvent _event)
    {
        Open();
        TintAllButtons();
        this.multiplayerEventLocalName = _event.rankingLocalLeaderboard.leaderboardName;
        this.multiplayerEventName = _event.rankingLeaderboard.leaderboardName;
        this.rankingRowScoreImage = _event.scoreImage;
        GetLeaderBoardGlobal(multiplayerEventName);

        GameFSM.Instance.spectatorBanner = null;

        EventTracker.Instance.UIInteraction("OpenWindow", "Ranking", "GlobalLeaderBoard");
    }

    /// <summary>
    /// Rows are destroyed after the base close so a reopened window starts with an empty grid.
    /// </summary>
    public override void Close(bool _withAnimation)
    {
        base.Close(_withAnimation);
        CleanGrid();
    }

    public void LoadGrid(int _category)
    {
        ToggleLoading(true);
        StopAllCoroutines();
    }

    /// <summary>
    /// Passing true starts the spinner and clears the error text. Passing false stops the spinner
    /// tween and shows the localized text for _error.
    /// </summary>
    private void ToggleLoading(bool _toggle, string _error = "")
    {
        loading.gameObject.SetActive(_toggle);

        if (_toggle == true)
        {
            PlayLoading();

            error.text = string.Empty;
        }
        else
        {
            DOTween.Kill(this);

            error.text = RebornLocalization.Get(_error);
            error.ArabicFix();
        }
    }

    /// <summary>
    /// Each call reverses the fill direction. Clockwise fills 0 to 1 with InExpo; counter-clockwise
    /// empties 1 to 0 with OutExpo. Starting from false, the first call becomes clockwise and fills
    /// up, and the next one empties.
    /// </summary>
    private void PlayLoading()
    {
        loading.fillClockwise = !loading.fillClockwise;
        float fillTo = 1f;
        float fillFrom = 0f;
        Ease pingpong = Ease.InExpo;

        if (loading.fillClockwise == false)
        {
            fillTo = 0f;
            fillFrom = 1f;
            pingpong = Ease.OutExpo;
        }

        DOTween.Kill(this);
        loading.fillAmount = fillFrom;
        
        // SetId(this) lets DOTween.Kill(this) find this tween. OnComplete calls PlayLoading again,
        // so the spinner swings back and forth every 0.9 s until ToggleLoading(false) kills it.
        DOTween.To(() => loading.fillAmount, x => loading.fillAmount = x, fillTo, 0.9f)
            .SetId(this)
            .SetEase(pingpong)
            .OnComplete(PlayLoading);
    }

    public void CleanGrid()
    {
        // Raised while rows are destroyed; the Get* methods refuse to start a load while it is
        // set.
        isCleaning = true;
        for (int i = 0; i < this.garbage.Count; i++)
        {
            Destroy(this.garbage[i].gameObject);
        }
        isCleaning = false;
    }

    /// <summary>
    /// Loads the global tab only when no clean-up or request is in progress, and marks the global
    /// button as the active tab.
    /// </summary>
    public void GetLeaderBoardGlobal(string _eventName)
    {
        if (this.isCleaning == false && this.isGettingLeaderBoard == false)
        {
            CleanGrid();
            HideFacebookSignIn();
            HideError();
            TintAllButtons();
            this.globalButton.GetComponent<Image>().overrideSprite = this.buttonEnableSprite;

            GetLeaderBoardByName(_eventName);
        }
    }

    /// <summary>
    /// Loads the country board. The country comes from the cached field, then the save game, and
    /// last an asynchronous server lookup.
    /// </summary>
    public void GetLeaderBoardLocal(string _eventName)
    {
        if (this.isCleaning == false && this.isGettingLeaderBoard == false)
        {
            string leaderBoardName;
            CleanGrid();
            HideFacebookSignIn();
            HideError();
            TintAllButtons();
            this.localButton.GetComponent<Image>().overrideSprite = this.buttonEnableSprite;

            if (this.userCountry == null)
            {
                this.userCountry = GameFSM.userSaveGame.GetUserInfo().GetCountry();
            }

            if (this.userCountry == null)
            {
                // Set here because the board request starts only later, inside the lookup
                // callback. Without it a second click could start another lookup in the meantime.
                this.isGettingLeaderBoard = true;
                GFFOnlineManager.Instance.GetPlayerCountry(delegate (string country, LogEventResponse responseCountry)
                {
                    if (responseCountry.HasErrors == false)
                    {
                        this.userCountry = country;
                        leaderBoardName = String.Format("{0}{1}{2}", _eventName, LOCAL_LEADERBOARD_SUFIX, this.userCountry);
                        GetLeaderBoardByName(leaderBoardName);
                    }
                    else
                    {
                        // The country lookup failed before any board request was sent, so the
                        // in-flight flag set for the lookup is cleared here.
                        this.errorContent.SetActive(true);
                        this.isGettingLeaderBoard = false;
                    }
                }
                    );
            }
            else
            {
                leaderBoardName = String.Format("{0}{1}{2}", _eventName, LOCAL_LEADERBOARD_SUFIX, this.userCountry);
                GetLeaderBoardByName(leaderBoardName);
            }
        }
    }

    /// <summary>
    /// Shared by the global and local tabs. The name goes through GetQuarantineKeyIfRequired before
    /// it is sent, and the in-flight flag is set until the callback ends.
    /// </summary>
    public void GetLeaderBoardByName(string _name)
    {
        _name = GameSparksManager.GetQuarantineKeyIfRequired(_name);

        this.isGettingLeaderBoard = true;
        new GameSparks.Api.Requests.LeaderboardDataRequest().SetLeaderboardShortCode(_name).SetEntryCount(this.numberOfUsersInLeaderBoards)
        .Send
        (
            (response) =>
            {
                if (response.HasErrors == true)
                {
                    this.errorContent.SetActive(true);
                    this.isGettingLeaderBoard = false;
                }
                else
                {
                    // The window was closed while the request was pending, so the rows are not
                    // built; only the flag is released so a later load can run.
                    if (IsOpened == false)
                    {
                        this.isGettingLeaderBoard = false;
                        return;
                    }
                    // Stops the spinner before any rows are added.
                    ToggleLoading(false);

                    bool anyData = false;


                    foreach (GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData _data in response.Data)
                    {
                        if (IsOpened == false)
                        {
                            this.isGettingLeaderBoard = false;
                            return;
                        }

                        anyData = true;
                        // The player's entry is recorded before its row is built, so
                        // SetLeaderBoard's reference check marks it in the same pass.
                        GetUserDataInLeaderBoard(_data);
                        SetLeaderBoard(_data, response, false, false, this.rankingRowScoreImage);
                    }

                    // An empty board shows the error panel, the same as a failed request.
                    if (anyData == false)
                    {
                        this.errorContent.SetActive(true);
                    }

                    this.isGettingLeaderBoard = false;
                }
            }
        );
    }

    /// <summary>
    /// Loads the friends board. SetSocial(true) asks GameSparks for entries of the player's social
    /// friends only.
    /// </summary>
    public void GetLeaderBoardSocial(string _eventName)
    {
        if (this.isCleaning == false && this.isGettingLeaderBoard == false)
        {
            CleanGrid();
            HideFacebookSignIn();
            HideError();
            TintAllButtons();
            this.socialButton.GetComponent<Image>().overrideSprite = this.buttonEnableSprite;

            this.isGettingLeaderBoard = true;
            _eventName = GameSparksManager.GetQuarantineKeyIfRequired(_eventName);
            new GameSparks.Api.Requests.LeaderboardDataRequest().SetLeaderboardShortCode(_eventName).SetEntryCount(this.numberOfUsersInLeaderBoards).SetSocial(true)
            .Send
            (
                (response) =>
                {
                    if (response.HasErrors == true)
                    {
                        // A failure is recognized as "not social" by searching the error JSON for
                        // NOTSOCIAL; any other error shows the error panel.
                        string s = response.Errors.JSON.ToString();
                        if (s.Contains("NOTSOCIAL"))
                        {
                            bool logged = false;

                            logged = Facebook.Unity.FB.IsLoggedIn;

                            // Logged in to Facebook but still not social. The single row is the
                            // player's entry from an earlier global or local load, flagged as
                            // no-friends; with no such entry the error panel shows.
                            if (logged)
                            {
                                if (this.userData != null)
                                {
                                    // If the user has logged in with facebook and still it is not social in GS is because he don´t
                                    // have friends of our game.
                                    SetLeaderBoard(this.userData, response, true, true, this.rankingRowScoreImage);
                                }
                                else
                                {
                                    this.errorContent.SetActive(true);
                                }
                            }
                            else
                            {
                                // Not logged in: show the Facebook sign-in prompt when Facebook
                                // login is enabled in GameFSM, otherwise the "coming soon" panel.
                                if (GameFSM.Instance.enableFacebookLogin == true)
                                {
                                    this.facebookContent.SetActive(true);
                                }
                                else
                                {
                                    this.friendsCommingSoon.SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            this.errorContent.SetActive(true);
                        }

                        this.isGettingLeaderBoard = false;
                    }
                    else
                    {
                        if (IsOpened == false)
                        {
                            this.isGettingLeaderBoard = false;
                            return;
                        }

                        ToggleLoading(false);

                        bool anyData = false;

                        foreach (GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData _data in response.Data)
                        {
                            if (IsOpened == false)
                            {
                                this.isGettingLeaderBoard = false;
                                return;
                            }
                            GetUserDataInLeaderBoard(_data);
                            SetLeaderBoard(_data, response, true, false, this.rankingRowScoreImage);
                            anyData = true;
                        }

                        if (anyData == false)
                        {
                            this.errorContent.SetActive(true);
                        }

                        this.isGettingLeaderBoard = false;
                    }
                }
            );
        }
    }

    /// <summary>
    /// Clones the template into the grid. SetParent with false keeps the template's local layout,
    /// and the row is marked as the player's own when _data is the same object as userData.
    /// </summary>
    public void SetLeaderBoard(GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData _data, GameSparks.Api.Responses.LeaderboardDataResponse _response, bool _social, bool _noFriends, Sprite _scoreImage)
    {
        GFFRankingRow temp = Instantiate(this.row);
        temp.gameObject.SetActive(true);
        temp.transform.SetParent(this.row.transform.parent, false);
        temp.SetInfoToInitialize(_data, _response, _social, _noFriends, this.userData == _data, _scoreImage);
        // Keeps the template hidden after cloning so it never shows as a row.
        this.row.gameObject.SetActive(false);
        this.garbage.Add(temp.gameObject);
    }

    /// <summary>
    /// Records _data as the player's entry when its UserId equals the id in the save game.
    /// </summary>
    public void GetUserDataInLeaderBoard(GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData _data)
    {
        string userId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
        if (userId == _data.UserId)
        {
            this.userData = _data;
        }
    }

    public void HideFacebookSignIn()
    {
        this.facebookContent.SetActive(false);
        this.friendsCommingSoon.SetActive(false);
    }

    public void HideError()
    {
        this.errorContent.SetActive(false);
    }

    /// <summary>
    /// Resets every tab to the disabled sprite; the calling load method then gives its own tab the
    /// enabled sprite.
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
}

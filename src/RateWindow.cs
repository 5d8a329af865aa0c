/*
 * Decides when to ask the player to rate the game, and shows that prompt. CanShow requires that
 * the player has not rated yet, that no tutorial is running, that the last match was won, that the
 * prompt was shown fewer than three times, and that enough days have passed since the last
 * showing. Open counts and timestamps each showing in server time. The rate button opens the store
 * page and saves the answer, so the prompt stops appearing. Setting testing skips every check
 * except the tutorial one.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class RateWindow : GFFWindow
{
    private static readonly string STORE_URL = "https://play.google.com/store/apps/details?id=com.elmenex.gladiatorheroes";
    /// <summary>
    /// Open adds one to the showing count each time, so after three showings CanShow returns false
    /// for good.
    /// </summary>
    private static readonly int MAX_TIMES_TO_SHOW = 3;
    private static readonly float DAYS_BETWEEN_OPENS_FIRST_TIME = 2;
    /// <summary>
    /// Has no initializer, so it is 0: in developer or debug builds the first showing needs only
    /// some positive elapsed time.
    /// </summary>
    private static readonly float DAYS_BETWEEN_OPENS_FIRST_TIME_DEVELOPER;
    private static readonly float DAYS_BETWEEN_OPENS = 8;
    private static readonly float DAYS_BETWEEN_OPENS_DEVELOPER = 0.3f;

    public RectTransform content;
    public RebornButton rateBtn;
    public RebornButton noBtn;

    public bool testing = false;

    public bool CanShow()
    {
        bool can = true;
        bool wasShowed = GameFSM.userSaveGame.rateThisApp;
        // With testing set, the stored answer is ignored.
        can = (testing == false) ? (wasShowed == false) : (true);

        if (can == true)
        {
            if (Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive() == true)
            {
                // if tutorial is runing, we have up now.
                return false;
            }

            // The prompt is offered only right after a match the player won; with no recorded
            // match this is false.
            bool winner = MatchsFactory.Instance.LastMatchResult != null && MatchsFactory.Instance.LastMatchResult.IAmTheWinner();
            bool timesShowedOverLimit = (GameFSM.userSaveGame.timesRateWindowHasBeenShowed >= MAX_TIMES_TO_SHOW);
            // True while the prompt has never been shown, which selects the shorter first wait.
            bool showedFirstTime = (GameFSM.userSaveGame.timesRateWindowHasBeenShowed == 0);
            // Elapsed time is measured in server time from the last stored showing, the same clock
            // Open writes.
            TimeSpan ts = TimeManager.Instance.GetServerTime() - GameFSM.userSaveGame.lastTimeRateWindowWasShowed;
            bool daysPassedForRate = false;

            float daysNeededToShow = float.MaxValue;

            if (showedFirstTime == true)
            {
                if (DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild)
                {
                    daysNeededToShow = DAYS_BETWEEN_OPENS_FIRST_TIME_DEVELOPER;
                }
                else
                {
                    daysNeededToShow = DAYS_BETWEEN_OPENS_FIRST_TIME;
                }
            }
            else
            {
                if (DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild)
                {
                    daysNeededToShow = DAYS_BETWEEN_OPENS_DEVELOPER;
                }
                else
                {
                    daysNeededToShow = DAYS_BETWEEN_OPENS;
                }
            }

            // The check is strictly greater. Example in a release build: shown once, last time 9
            // days ago, so 9 > 8 passes; at exactly 8 days it fails.
            daysPassedForRate = ts.TotalDays > daysNeededToShow;
            // With testing set, every condition above is overridden to true; only the tutorial
            // check earlier can still refuse.
            can = (testing == false) ? (winner == true && timesShowedOverLimit == false && daysPassedForRate == true) : (true);
        }

        return can;
    }

    public override void Open()
    {
        base.Open();
        // The count and timestamp are updated on every open, whatever the player then chooses.
        GameFSM.userSaveGame.timesRateWindowHasBeenShowed = GameFSM.userSaveGame.timesRateWindowHasBeenShowed + 1;
        GameFSM.userSaveGame.lastTimeRateWindowWasShowed = TimeManager.Instance.GetServerTime();
        rateBtn.OnClickEvent += OnRateclickedHandler;
        noBtn.OnClickEvent += OnNoclickedHandler;
        // From() makes the content start at local position (0, -1000, 0) and slide up to its
        // placed position over 0.8 s.
        content.DOLocalMove(Vector3.down * 1000, 0.8f).From();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        rateBtn.OnClickEvent -= OnRateclickedHandler;
        noBtn.OnClickEvent -= OnNoclickedHandler;
    }

    public void OnRateclickedHandler(GameObject _source)
    {
        Application.OpenURL(RateWindow.STORE_URL);
        // Marks the app as rated and saves at once, so CanShow returns false from now on unless
        // testing is set.
        GameFSM.userSaveGame.rateThisApp = true;
        SaveGameManager.Instance.SaveGame();
        Close(true);
        EventTracker.Instance.UIInteraction("Button", "RateThisApp", "SI");
    }

    /// <summary>
    /// Declining leaves the rated flag unset, so the prompt can appear again until the showing
    /// limit is reached.
    /// </summary>
    public void OnNoclickedHandler(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "RateThisApp", "NO");
        Close(true);
    }
}

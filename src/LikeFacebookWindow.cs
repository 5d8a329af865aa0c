/*
 * Window that asks the player to like a Facebook page for a hard-coin reward. CanShow never allows
 * it while a tutorial runs. Otherwise it requires that the page was not yet liked, that the last
 * match was won, that the window was shown fewer than three times and that enough days have passed
 * since the last showing; developer or debug builds use shorter waits. testing skips all checks
 * except the tutorial one. Open counts the showing, stamps the server time, animates the content
 * in and fills the reward labels. Close tracks a decline unless the like button was pressed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LikeFacebookWindow : GFFWindow
{
    #region LikeFacebook Settings
    static readonly string REWARD_MSG_KEY = "LIKE_FACEBOOK_WINDOW_REWARD_LINE2";

    static readonly int MAX_TIMES_TO_SHOW = 3;
    static readonly float DAYS_BETWEEN_OPENS_FIRST_TIME = 1.0f;
    static readonly float DAYS_BETWEEN_OPENS = 7.0f;

    /// <summary>
    /// With no initializer this is 0, so on a first showing in developer or debug builds the day
    /// check only needs a non-negative elapsed time.
    /// </summary>
    static readonly float DAYS_BETWEEN_OPENS_FIRST_TIME_DEVELOPER;
    static readonly float DAYS_BETWEEN_OPENS_DEVELOPER = 0.3f;
    #endregion

    public FacebookLikeButton facebookLikeButton;
    public Text hardcoinsRewardLabel;
    public Text rewardMsgLabel;
    public RectTransform content;
    public bool testing;
    /// <summary>
    /// Set by the like button handler; Close reads it to decide whether to track a decline.
    /// </summary>
    public bool isLiked = false;

    public int hardcoinsReward = 50;

    #region Public Methods :

    public bool CanShow()
    {
        bool canShow = true;

        bool alreadyLiked = GameFSM.userSaveGame.facebookLike;

        if (!testing)
        {
            canShow = !alreadyLiked;
        }

        // We are goint to check if can show the window + if we havent display it a lot of time + if the last time was over X days.
        if (canShow)
        {
            //Never should display when some tutorial is running
            if (Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive())
            {
                return false;
            }

            // Whatever the name suggests, this is true only when a last match result exists and
            // the player won it.
            bool aMatchWasPlayed = MatchsFactory.Instance.LastMatchResult != null && MatchsFactory.Instance.LastMatchResult.IAmTheWinner();
            bool displayedTooMuchTimes = GameFSM.userSaveGame.timesFacebookLikeHasBeenShowed >= MAX_TIMES_TO_SHOW;
            bool firstTime = GameFSM.userSaveGame.timesFacebookLikeHasBeenShowed == 0;

            // Time since the last showing by the server clock. Example: last shown 8 days ago, not
            // the first time, release build: 8 >= 7 passes, while 6.5 days fails.
            System.TimeSpan waitToOpenAgainTime = TimeManager.Instance.GetServerTime() - GameFSM.userSaveGame.lastTimeFacebookWindowWasShowed;
            float waitedDayToOpenAgainWindow = float.MaxValue;

            if (firstTime)
            {
                if(DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild)
                {
                    waitedDayToOpenAgainWindow = DAYS_BETWEEN_OPENS_FIRST_TIME_DEVELOPER;
                }
                else
                {
                    waitedDayToOpenAgainWindow = DAYS_BETWEEN_OPENS_FIRST_TIME;
                }
            }
            else
            {
                if (DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild)
                {
                    waitedDayToOpenAgainWindow = DAYS_BETWEEN_OPENS_DEVELOPER;
                }
                else
                {
                    waitedDayToOpenAgainWindow = DAYS_BETWEEN_OPENS;
                }


                
            }

            bool daysToWaitToOpenAgainWindow = false;

            daysToWaitToOpenAgainWindow = waitToOpenAgainTime.TotalDays >= waitedDayToOpenAgainWindow;

            // With testing set, canShow stays true here, so the match, count and day limits are
            // skipped.
            if(!testing) { canShow = aMatchWasPlayed && !displayedTooMuchTimes && daysToWaitToOpenAgainWindow;}
        }

        return canShow;
    }
    #endregion

        public override void Open()
        {
            base.Open();

            // Counting and time-stamping on every Open feed the MAX_TIMES_TO_SHOW and day checks
            // in CanShow.
            GameFSM.userSaveGame.timesFacebookLikeHasBeenShowed += 1;
            GameFSM.userSaveGame.lastTimeFacebookWindowWasShowed = TimeManager.Instance.GetServerTime();

            // From() makes the tween start 1000 units below the content's placed position and move
            // it back there over 0.8 seconds.
            content.DOLocalMove(Vector3.down * 1000, 0.8f).From();
            this.facebookLikeButton.SetHardcoinsReward(this.hardcoinsReward);
            // The label shows the reward as read back from the button, e.g. "+50" with the default
            // hardcoinsReward.
            this.hardcoinsRewardLabel.text = string.Format("+{0}", this.facebookLikeButton.GetHardcoinsReward());
            this.rewardMsgLabel.text = RebornLocalization.Get(REWARD_MSG_KEY, hardcoinsReward.ToString());
            this.rewardMsgLabel.ArabicFix();
            // Added on each Open and removed in Close; the two must stay paired, or repeated opens
            // would call the handler more than once.
            facebookLikeButton.facebookLikeRebornButton.OnClickEvent += this.FacebookLikeButton_facebookLikeRebornButton_OnClickEvent;
        }

        public override void Close(bool _withAnimation = true)
        {
            base.Close(_withAnimation);
            if(!isLiked)
            {
                EventTracker.Instance.UIInteraction("Button", "Like_Facebook", false.ToString());
            }

            facebookLikeButton.facebookLikeRebornButton.OnClickEvent -= this.FacebookLikeButton_facebookLikeRebornButton_OnClickEvent;
        }

        /// <summary>
        /// Tracks the like and sets isLiked so Close skips the decline event, then closes with
        /// animation.
        /// </summary>
        private void FacebookLikeButton_facebookLikeRebornButton_OnClickEvent(GameObject _source)
        {
            EventTracker.Instance.UIInteraction("Button", "Like_Facebook", true.ToString());
            isLiked = true;
            Close(true);
        }
    }

/*
 * Shows the tug-of-war state of a capture point between the viewer's team and the enemy. Configure
 * reads both teams from ClanWarsManager, splits one signed score into per-team scores, highlights
 * a team that has reached its dead zone, and draws both bars. When the viewer's latest
 * contribution is positive, the bars start where they stood before it. ScoreAnimation then builds
 * one DOTween sequence that pops a "+N" label and moves the bars and counters to the current
 * values. scoreAnimationSeq is shared across calls and is killed before a new configuration draws
 * its bars.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

public class ClanWarsCapturePointScoreComponent : MonoBehaviour {
    public const string CLAN_WARS_OWNER_INFO_MY_TEAM = "CLAN_WARS_OWNER_INFO_MY_TEAM";
    public const string CLAN_WARS_OWNER_INFO_ENEMY = "CLAN_WARS_OWNER_INFO_ENEMY";
    public const string CLAN_WARS_OWNER_INFO_FREE = "CLAN_WARS_OWNER_INFO_FREE";    

    /// <summary>
    /// Duration of each bar and counter tween; the label pop-in and fade-out each take
    /// SCORE_ANIMATION_TIME.
    /// </summary>
    private const float SLIDER_ANIMATION_TIME = 1.15f;
    private const float SCORE_ANIMATION_TIME = 0.6f;

    public Image swordsBackground;

    [Header("My team")]
    public UIClanBanner myteamFlag;
    public Text myteamName;
    public Image myTeamBackground; 
    public Image myTeamLaurel;
    public Text myteamClampText;
    public Text myTeamDeadZoneText;
    public Slider myTeamSlider;
    public Slider myTeamDeadZoneSlider;
    
    [Header("Enemy Team")]
    public UIClanBanner enemyFlag;
    public Text enemyName;
    public Image enemyBackground;
    public Image enemyLaurel;
    public Text enemyClampText;
    public Text enemyDeadZoneText;
    public Slider enemySlider;
    public Slider enemyDeadZoneSlider;
   
    
    public Text optionalLabelForLatestUserScore;
    public Color userLastScoreLabelColor = Color.white;
    public Color colorTextMoreThanDeadZone;
    public Color colorTextLessThanDeadZone;
    public Color myTeamOwnTheCapturePoint;
    public Color enemyOwnTheCapturePoint;
    public Color noOneOwnTheCapturePoint;
    /// <summary>
    /// Sequence from the latest Configure, kept so a later call can kill it while it still runs.
    /// </summary>
    private Sequence scoreAnimationSeq;

    /// <summary>
    /// _score is signed: positive means the viewer's team leads by that much, negative means the
    /// enemy does, and zero means even. _latestUserScore is the viewer's newest contribution and
    /// decides whether the bars animate.
    /// </summary>
    public void Configure(ClanWarsCapturePoint.TeamCapturePointOptions _myTeamOptions, ClanWarsCapturePoint.TeamCapturePointOptions _enemyOptions, int _score, int _latestUserScore) {
        ClanWarDetails.WarTeamData myTeam;
        ClanWarDetails.WarTeamData enemyTeam;

        myTeam = ClanWarsManager.Instance.MyTeam;
        enemyTeam = ClanWarsManager.Instance.EnemyTeam;

        // The viewer's clan level comes from Clan directly, while the enemy's is computed from the
        // team's xp.
        myteamFlag.RefreshContent(myTeam.bannerBase64, Clan.GetLevel());
        myteamName.text = myTeam.teamName;
        myteamName.ArabicFix();

        enemyFlag.RefreshContent(enemyTeam.bannerBase64, Clan.CalculateLevel(enemyTeam.xp));
        enemyName.text = enemyTeam.teamName;
        enemyName.ArabicFix();

        // Default colors
        swordsBackground.color = noOneOwnTheCapturePoint;
        myteamClampText.color = colorTextLessThanDeadZone;
        myTeamDeadZoneText.color = colorTextLessThanDeadZone;
        myTeamBackground.enabled = false;
        myTeamLaurel.enabled = false;
        enemyDeadZoneText.color = colorTextLessThanDeadZone;
        enemyClampText.color = colorTextLessThanDeadZone;
        enemyBackground.enabled = false;
        enemyLaurel.enabled = false;

        int scoreMyTeam = 0;
        int scoreEnemyTeam = 0;

        // I have points, I am above the enemy team
        if (_score > 0) {
            // Below the dead zone the defaults stay. A lead of 7 against a dead zone of 10 shows
            // the score but no highlight or laurel.
            scoreMyTeam = _score;

            // I've surpassed my dead zone
            if (scoreMyTeam >= _myTeamOptions.deadZone) {
                swordsBackground.color = myTeamOwnTheCapturePoint;
                myteamClampText.color = colorTextMoreThanDeadZone;
                myTeamDeadZoneText.color = colorTextMoreThanDeadZone;
                myTeamBackground.enabled = true;
                myTeamLaurel.enabled = true;

                // Default values for enemyTeam (this layout is now inactive)
                enemyDeadZoneText.color = colorTextLessThanDeadZone;
                enemyClampText.color = colorTextLessThanDeadZone;
                enemyBackground.enabled = false;
                enemyLaurel.enabled = false;
            }

            // I have negative points, I am under the enemy team
        } else if (_score < 0) {
            // The enemy's share is the magnitude, so -12 becomes 12 and is checked against the
            // enemy's dead zone.
            scoreEnemyTeam = Mathf.Abs(_score);

            // The enemy has surpassed its dead zone
            if (scoreEnemyTeam >= _enemyOptions.deadZone) {
                swordsBackground.color = enemyOwnTheCapturePoint;
                enemyDeadZoneText.color = colorTextMoreThanDeadZone;
                enemyClampText.color = colorTextMoreThanDeadZone;
                enemyBackground.enabled = true;
                enemyLaurel.enabled = true;

                // Default values for myTeam (this layout is now inactive)
                myteamClampText.color = colorTextLessThanDeadZone;
                myTeamDeadZoneText.color = colorTextLessThanDeadZone;
                myTeamBackground.enabled = false;
                myTeamLaurel.enabled = false;
            }
        } else {
            // Even score: neither side is highlighted and the swords keep the neutral color.
            myteamClampText.color = colorTextLessThanDeadZone;
            myTeamDeadZoneText.color = colorTextLessThanDeadZone;
            myTeamBackground.enabled = false;
            myTeamLaurel.enabled = false;
            enemyDeadZoneText.color = colorTextLessThanDeadZone;
            enemyClampText.color = colorTextLessThanDeadZone;
            enemyBackground.enabled = false;
            enemyLaurel.enabled = false;
        }
        if (optionalLabelForLatestUserScore != null) {
            optionalLabelForLatestUserScore.gameObject.SetActive(false);
        }

        // Bar start values. With no positive contribution they equal the final scores and nothing
        // animates.
        int myTeamInitialScoreForBar = 0;
        int enemyTeamInitialScoreForBar = 0;
        bool animationNeededForMyTeam = false;
        bool animationNeededForEnemyTeam = false;

        if (_latestUserScore > 0) {
            if (scoreMyTeam > 0) {
                // The bar rewinds by the contribution: a lead of 12 with a latest score of 5
                // starts my bar at 7 and animates it to 12.
                myTeamInitialScoreForBar = scoreMyTeam - _latestUserScore;
                animationNeededForMyTeam = true;

                // The contribution took the lead from the enemy. A lead of 3 with a latest score
                // of 5 gives -2, so my bar starts at 0 and the enemy bar starts at 2 and animates
                // down to 0.
                if (myTeamInitialScoreForBar < 0) {
                    myTeamInitialScoreForBar = 0;
                    animationNeededForEnemyTeam = true;
                    enemyTeamInitialScoreForBar = Mathf.Abs(scoreMyTeam - _latestUserScore);
                }

            } else if (scoreEnemyTeam > 0 || (scoreMyTeam == 0 && scoreEnemyTeam == 0)) {
                // The enemy still leads, or the score is even, so the enemy bar starts higher by
                // the contribution and shrinks. An enemy lead of 4 with a latest score of 3
                // animates 7 to 4, and an even score with a latest score of 3 animates 3 to 0. My
                // bar does not move.
                enemyTeamInitialScoreForBar = scoreEnemyTeam + _latestUserScore;
                animationNeededForEnemyTeam = true;
            }

        } else {
            myTeamInitialScoreForBar = scoreMyTeam;
            enemyTeamInitialScoreForBar = scoreEnemyTeam;
        }

        // Killing the old sequence first stops its tweens from writing over the bar values set
        // just below.
        if (scoreAnimationSeq != null) {
            scoreAnimationSeq.Kill();
        }

        SetBars(true, _myTeamOptions.scoreClamp, _myTeamOptions.deadZone, myTeamInitialScoreForBar);
        SetBars(false, _enemyOptions.scoreClamp, _enemyOptions.deadZone, enemyTeamInitialScoreForBar);

        this.ScoreAnimation(_myTeamOptions, _enemyOptions, _latestUserScore, scoreMyTeam, scoreEnemyTeam, myTeamInitialScoreForBar, enemyTeamInitialScoreForBar, animationNeededForMyTeam, animationNeededForEnemyTeam);
    }

    /// <summary>
    /// Does nothing unless the latest contribution is positive. Steps are appended in order: label
    /// pop, label fade-out, enemy bar, then the viewer's bar.
    /// </summary>
    private void ScoreAnimation(ClanWarsCapturePoint.TeamCapturePointOptions _myTeamOptions, ClanWarsCapturePoint.TeamCapturePointOptions _enemyOptions, int _latestUserScore, int scoreMyTeam, int scoreEnemyTeam, int myTeamInitialScoreForBar, int enemyTeamInitialScoreForBar, bool animationNeededForMyTeam, bool animationNeededForEnemyTeam) {

        // optionalLabelForLatestUserScore is optional; when it is not set only the bars animate.
        if (_latestUserScore > 0) {
            scoreAnimationSeq = DOTween.Sequence();

            if (optionalLabelForLatestUserScore != null) {
                optionalLabelForLatestUserScore.gameObject.SetActive(true);
                optionalLabelForLatestUserScore.text = $"+{_latestUserScore}";
                optionalLabelForLatestUserScore.color = userLastScoreLabelColor;

                float scorePopupTime = SCORE_ANIMATION_TIME;
                // From() makes these tweens run from the given value to the label's current one.
                // The label shrinks from 1.5 times its size while fading in, both over 0.6
                // seconds, then fades out over another 0.6.
                var scaleAnimation = optionalLabelForLatestUserScore.transform.DOScale(Vector3.one * 1.5f, scorePopupTime).From().SetEase(Ease.InExpo);
                var fadeLabelInAnim = optionalLabelForLatestUserScore.DOFade(0, scorePopupTime).From().SetEase(Ease.InExpo);
                var waitLabelAnim = optionalLabelForLatestUserScore.DOFade(0, scorePopupTime).SetEase(Ease.InExpo);

                scoreAnimationSeq.Append(scaleAnimation);
                scoreAnimationSeq.Join(fadeLabelInAnim);
                scoreAnimationSeq.Append(waitLabelAnim);
            }

            // The enemy bar is appended first, so when the lead changes hands the enemy bar drains
            // before the viewer's bar fills.
            if (animationNeededForEnemyTeam) {
                BarAnimation(false, _enemyOptions, enemyTeamInitialScoreForBar, scoreEnemyTeam, ref scoreAnimationSeq);
            }

            if (animationNeededForMyTeam) {
                BarAnimation(true, _myTeamOptions, myTeamInitialScoreForBar, scoreMyTeam, ref scoreAnimationSeq);
            }

            scoreAnimationSeq.Play();
        }

    }

    /// <summary>
    /// Snaps the team's slider to the start ratio, then appends a slider tween to the end ratio. It
    /// joins a linear integer tween that rewrites the "score/max" counter on each update, so bar
    /// and counter move together. Start 7, end 12, clamp 20: the slider goes from 0.35 to 0.6 and
    /// the text from 7/20 to 12/20 over 1.15 seconds.
    /// </summary>
    public void BarAnimation(bool _isPlayer, ClanWarsCapturePoint.TeamCapturePointOptions _teamOptions, int _initialScore, int _teamScore, ref Sequence _animationSeq) {
        Text clampTextLabel = null;
        Slider myTeamSlider = null;

        if (_isPlayer) {
            clampTextLabel = myteamClampText;
            myTeamSlider = this.myTeamSlider;

        } else {
            clampTextLabel = enemyClampText;
            myTeamSlider = enemySlider;
        }

        int maxPoints = _teamOptions.scoreClamp;
        float sliderValue = Mathf.Clamp01((float)_teamScore / (float)maxPoints);
        float initialValue = Mathf.Clamp01((float)_initialScore / (float)maxPoints);
        myTeamSlider.value = initialValue;
        
        var sliderAnimation = myTeamSlider.DOValue(sliderValue, SLIDER_ANIMATION_TIME);
        // The lambdas capture the _initialScore parameter and write each tweened value back into
        // it, and that value is what the OnUpdate callback prints.
        var scoreTextAnimation = DOTween.To(() => _initialScore, x => _initialScore = x, _teamScore, SLIDER_ANIMATION_TIME).SetEase(Ease.Linear).OnUpdate(() => {
            clampTextLabel.text = string.Format("{0}/{1}", _initialScore.ToString(), maxPoints.ToString());
        });

        _animationSeq.Append(sliderAnimation);
        _animationSeq.Join(scoreTextAnimation);
    }

    /// <summary>
    /// Draws one side without animation: the counter text, the fill ratio clamped to 0..1, and the
    /// dead zone marker at deadZone/scoreClamp. A dead zone of 10 out of 20 puts the marker at 0.5.
    /// </summary>
    private void SetBars(bool _myTeam, int _maxPoints, int _deadPoints, int _score) {
        Text clampText;
        Text deadZoneText;
        Slider slider;
        Slider deadZoneSlider;

        if (_myTeam) {
            clampText = myteamClampText;
            deadZoneText = myTeamDeadZoneText;
            slider = this.myTeamSlider;
            deadZoneSlider = myTeamDeadZoneSlider;

        } else {
            clampText = enemyClampText;
            deadZoneText = enemyDeadZoneText;
            slider = enemySlider;
            deadZoneSlider = enemyDeadZoneSlider;
        }
     
        clampText.text = string.Format("{0}/{1}", _score.ToString(), _maxPoints.ToString());
        deadZoneText.text = _deadPoints.ToString();
        slider.value = Mathf.Clamp01((float)_score / (float)_maxPoints);
        // This ratio is not clamped here; the Slider keeps its value within its own min and max.
        deadZoneSlider.value = (float)_deadPoints / (float)_maxPoints;
    }

    

}

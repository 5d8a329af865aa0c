/*
 * Fills one row of the match results list: attacker identity, win or loss, time since the match,
 * fame change, reward claim state and revenge state. The detailed match file is fetched only when
 * the row's thumbnail area becomes shown. That file enables the replay button and fills the
 * opponent fighter slots. Initialize subscribes the button and visibility handlers; Close tears
 * down thumbnails and the visibility handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerResultInfo : MonoBehaviour
{
    public Text userNameLabel;

    public Text userLevelLabel;

    public Text userPowerLabel;

    public Text wonOrLostTitle;

    public Text dateAgoLabel;

    public Text fameLabel;

    public Text fameOffset;

    public Text hardCoinsQuantityLabel;

    public Text revengeText;

    public RebornButton replayButton;

    public RebornButton revengeButton;

    public RebornButton claimRewardsButton;

    public RebornButton claimedRewardsButton;

    public RebornButton noRewardButton;

    public MultiplayerResultEnemyInfo[] enemyInfos;

    public ScrollAutoHideElement thumbnailParentAutoHide;

    public GameObject gameOffsetGroup;

    public Color winnerTitleColor = Color.green;

    public Color loserTitleColor = Color.red;

    /// <summary>
    /// Summary given to Initialize; all later handlers read from it.
    /// </summary>
    private MatchResultSummary resultSummary;

    /// <summary>
    /// Set only after the detailed file passes validation; Replay does nothing while it is null.
    /// </summary>
    private MatchResult detailedResult;

    private static readonly string BATTLE_WON_KEY = "BATTLE_WON_TITLE";

    private static readonly string BATTLE_LOST_KEY = "BATTLE_LOST_TITLE";

    private static readonly string DATE_AGO_KEY = "DATE_AGO";

    private static readonly string ATTACKER_FAILED_REVENGE = "ATTACKER_FAILED_REVENGE";

    private static readonly string ATTACKER_SUCCESS_REVENGE = "ATTACKER_SUCCESS_REVENGE";

    private static readonly string DEFENDER_FAILED_REVENGE = "DEFENDER_FAILED_REVENGE";

    private static readonly string DEFENDER_SUCCESS_REVENGE = "DEFENDER_SUCCESS_REVENGE";

    /// <summary>
    /// Labels always show the attacker's data. The revenge state is set by the branch chain below,
    /// and the replay button and enemy slots start disabled until the detailed file is loaded.
    /// </summary>
    public void Initialize(MatchResultSummary _result, bool _showFame)
    {
        resultSummary = _result;
        userNameLabel.text = _result.attacker.name;

        userNameLabel.ArabicFix();

        userLevelLabel.text = _result.attacker.cityLevel.ToString();
        userPowerLabel.text = _result.attacker.totalPower.ToString();
        fameLabel.text = _result.attacker.fame.ToString();

        if (_showFame)
        {
            gameOffsetGroup.gameObject.SetActive(true);
        }
        else
        {
            gameOffsetGroup.gameObject.SetActive(false);
        }

        if (_result.IAmTheWinner())
        {
            wonOrLostTitle.text = RebornLocalization.Get(BATTLE_WON_KEY);
            wonOrLostTitle.ArabicFix();
            wonOrLostTitle.color = winnerTitleColor;
        }
        else
        {
            wonOrLostTitle.text = RebornLocalization.Get(BATTLE_LOST_KEY);
            wonOrLostTitle.ArabicFix();
            wonOrLostTitle.color = loserTitleColor;
        }

        RefreshClaimedStatus();

        // Elapsed time from the match date (converted to UTC) to now, in seconds, passed to the
        // shared time formatter.
        TimeSpan _timeSpan = System.DateTime.UtcNow - _result.matchDate.ToUniversalTime();
        string _time = Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime((float)_timeSpan.TotalSeconds);
        dateAgoLabel.text = RebornLocalization.Get(DATE_AGO_KEY, _time);
        dateAgoLabel.ArabicFix();

        // The sign of attackerFameDiff is flipped for display. For example, attackerFameDiff 12
        // shows "-12", -5 shows "+5", and 0 shows "0".
        int _offset = -_result.attackerFameDiff;
        fameOffset.text = _offset <= 0 ? _offset.ToString() : string.Format("+{0}", _offset);

        if (_result.IAmTheWinner())
        {
            revengeButton.interactable = false;

            if (_result.IsAvenged())
            {
                if (!_result.IAmTheAvenger())
                {
                    revengeText.gameObject.SetActive(true);
                    revengeText.text = RebornLocalization.Get(ATTACKER_FAILED_REVENGE, _result.attacker.name);
                    revengeText.ArabicFix();
                }
                else
                {
                    revengeText.gameObject.SetActive(false);
                }
            }
            else
            {
                revengeText.gameObject.SetActive(false);
            }

        }
        else if (_result.IsAvenged())
        {
            revengeButton.interactable = false;

            if (!_result.IAmTheAvenger())
            {
                revengeText.gameObject.SetActive(true);
                revengeText.text = RebornLocalization.Get(ATTACKER_SUCCESS_REVENGE, _result.attacker.name);
                revengeText.ArabicFix();
            }
            else
            {
                revengeText.gameObject.SetActive(true);
                if (_result.revengeSuccesful)
                {
                    revengeText.text = RebornLocalization.Get(DEFENDER_SUCCESS_REVENGE);
                    revengeText.ArabicFix();
                }
                else
                {
                    revengeText.text = RebornLocalization.Get(DEFENDER_FAILED_REVENGE);
                    revengeText.ArabicFix();
                }
            }
        }
        else if (resultSummary.attacker.DataIsValidForRevenge())
        {
            revengeButton.interactable = true;
            revengeText.gameObject.SetActive(false);
        }
        else
        {
            revengeButton.interactable = false;
            revengeText.gameObject.SetActive(false);
        }

        replayButton.interactable = false;
        for (int i = 0; i < enemyInfos.Length; i++)
        {
            enemyInfos[i].Toggle(false);
        }

        replayButton.OnClickEvent += ReplayButton_OnClickEvent;
        revengeButton.OnClickEvent += RevengeButton_OnClickEvent;
        claimRewardsButton.OnClickEvent += ClaimRewardsButton_OnClickEvent;
        thumbnailParentAutoHide.OnShown += ThumbnailParentAutoHide_OnShown;
    }

    /// <summary>
    /// Each time the row is shown, the detailed file is requested again; hiding it deactivates
    /// every enemy slot.
    /// </summary>
    private void ThumbnailParentAutoHide_OnShown(bool _shown)
    {
        if (_shown)
        {
            MultiplayerEventsController.Instance.TryGetMatchResultsFile(resultSummary.uploadId, _matchResult =>
            {
                // Unity's destroyed-object check, since the row may be gone when the file arrives.
                if (this == null)
                    return;

                if (_matchResult == null)
                {
                    replayButton.interactable = false;
                }
                else
                {
                    ConfigureMatchResultInfo(_matchResult);
                }
            }
            );
        }
        else
        {
            foreach (MultiplayerResultEnemyInfo _enemyInfo in enemyInfos)
            {
                _enemyInfo.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Status is refreshed after the claim so the buttons follow rewardClaimed, then the game is
    /// saved.
    /// </summary>
    private void ClaimRewardsButton_OnClickEvent(GameObject _source)
    {
        MultiplayerEventsController.Instance.ClaimOnlineMatchReward(resultSummary);
        RefreshClaimedStatus();
        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// All windows are closed before switching to the revenge combat.
    /// </summary>
    private void RevengeButton_OnClickEvent(GameObject _source)
    {
        GFFWindow.CloseAll(null);
        GameFSM.Instance.GoToRevengeCombat(resultSummary);
    }

    private void ReplayButton_OnClickEvent(GameObject _source)
    {
        if (detailedResult != null)
        {
            GFFWindow.CloseAll(null);
            EventTracker.Instance.ReplayStartedEvent(detailedResult);
            GameFSM.Instance.GoToCombatReplay(detailedResult);
        }
    }

    /// <summary>
    /// Exactly one of the claimed, claim and no-reward buttons ends up active. Claim shows when
    /// unclaimed with a positive hard-coin amount, e.g. 30 shows "+30".
    /// </summary>
    private void RefreshClaimedStatus()
    {
        if (resultSummary.rewardClaimed)
        {
            claimedRewardsButton.gameObject.SetActive(true);
            claimRewardsButton.gameObject.SetActive(false);
            noRewardButton.gameObject.SetActive(false);
        }
        else
        {
            int _hardCoins = MatchsFactory.Instance.GetHardsCoindsForOnlineMatchs(resultSummary);
            if (_hardCoins > 0)
            {
                claimRewardsButton.gameObject.SetActive(true);
                hardCoinsQuantityLabel.text = string.Format("+{0}", _hardCoins);
                claimedRewardsButton.gameObject.SetActive(false);
                noRewardButton.gameObject.SetActive(false);
            }
            else
            {
                noRewardButton.gameObject.SetActive(true);
                claimRewardsButton.gameObject.SetActive(false);
                claimedRewardsButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Destroys every enemy slot's thumbnail, overwrites the locally saved MatchResult with null
    /// and removes the visibility handler.
    /// </summary>
    public void Close()
    {
        foreach (MultiplayerResultEnemyInfo _info in enemyInfos)
        {
            _info.Close();
        }

        LocalSaveGame<MatchResult>.OverwriteData(null);

        thumbnailParentAutoHide.OnShown -= ThumbnailParentAutoHide_OnShown;
    }

    private void ConfigureMatchResultInfo(MatchResult _detailedMatchResult)
    {
        if (_detailedMatchResult == null)
        {
            ConfigureIfError("[ERROR] Corrupt MatchResult. DetailedMatchResult is null");
            return;
        }
        if (_detailedMatchResult != null && _detailedMatchResult.winner == null)
        {
            ConfigureIfError("[ERROR] Corrupt MatchResult. Winner is null");
            return;
        }
        if (_detailedMatchResult != null && _detailedMatchResult.loser == null)
        {
            ConfigureIfError("[ERROR] Corrupt MatchResul. Loser is null");
            return;
        }
        if (_detailedMatchResult != null && _detailedMatchResult.matchSnapshot == null)
        {
            ConfigureIfError("[ERROR] Corrupt MatchResul. MatchSnapshot is null");
            return;
        }

        detailedResult = _detailedMatchResult;

        bool _isSameVersion = GameFSM.Instance.compatibilityVersion == _detailedMatchResult.matchSnapshot.compatibilityVersion;

        bool _hasReplay = _detailedMatchResult.replayInfo != null && _detailedMatchResult.replayInfo.ThereIsReplay() != false;
        if (_isSameVersion && _hasReplay)
        {
            replayButton.interactable = true;
        }
        else
        {
            replayButton.interactable = false;
        }

        var _info = _detailedMatchResult.IAmTheWinner() ? _detailedMatchResult.GetLoserInfo() : _detailedMatchResult.GetWinnerInfo();
        var _fighterDict = _info.fighters;
        int _fighterIdx = 0;

        // Slots are filled in dictionary enumeration order. The snapshot date string is passed as
        // the async id detail, so each match's fighters get their own ids.
        foreach (KeyValuePair<string, FighterData> _fighterEntry in _fighterDict)
        {
            enemyInfos[_fighterIdx].gameObject.SetActive(true);
            enemyInfos[_fighterIdx].Initialize(_fighterEntry.Value, _info.fighterStatBonus, _detailedMatchResult.matchSnapshot.date.ToString());
            _fighterIdx++;
        }

        // Unused slots are fully hidden, since ToggleBackground(false) also turns off the locked
        // state.
        for (int i = _fighterIdx; i < enemyInfos.Length; i++)
        {
            enemyInfos[i].ToggleBackground(false);
        }
    }

    /// <summary>
    /// The message is not shown or logged; every slot just switches to background-only.
    /// </summary>
    private void ConfigureIfError(string _error)
    {
        for (int i = 0; i < enemyInfos.Length; i++)
        {
            enemyInfos[i].ToggleBackground(true);
        }
    }
}

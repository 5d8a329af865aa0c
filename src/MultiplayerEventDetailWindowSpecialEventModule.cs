/*
 * Shows a special event's record (wins, losses, score, combats played out of the limit with a
 * segment bar) and a state label with a countdown. Initialize reads the saved event data, picks
 * preview, ended or released state from server time and fills the numbers. Preview counts down to
 * the start and then switches itself to released; released counts down to the end and hides the
 * timer once it reaches zero. The countdowns run as repeating invokes called by name, all of which
 * Close cancels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowSpecialEventModule : MultiplayerEventDetailWindowModuleBase
{
    public Text winsValue;
    public Text lossesValue;
    public Text scoreValue;
    public Text timerValue;
    public Text progressValue;

    public CustomLocalization eventState;

    public MultiplayerEventDetailWindowSpecialEventModuleBar bar;

    private MultiplayerEvent multiplayerEvent;
    private MultiplayerEventData multiplayerEventData;

    /// <summary>
    /// Localization keys shown by the state label for the preview, released and ended states.
    /// </summary>
    private static readonly string PREVIEW_KEY = "MULTIPLAYER_SPECIAL_EVENT_PREVIEW_TIMER_STATE";
    private static readonly string RELEASED_KEY = "MULTIPLAYER_SPECIAL_EVENT_RELEASE_TIMER_STATE";
    private static readonly string ENDED_KEY = "MULTIPLAYER_SPECIAL_EVENT_ENDED_TIMER_STATE";

    /// <summary>
    /// Last server time read; the update methods refresh it each second before computing the
    /// remaining time.
    /// </summary>
    private DateTime? serverTime;

    public override void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent, MultiplayerEventDetailWindow _window)
    {
        base.Initialize(_event, _leagueEvent, _window);
        int win = 0;
        int loss = 0;
        int score = 0;
        serverTime = TimeManager.Instance.GetServerTime();
        multiplayerEvent = _event;
        multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(multiplayerEvent.GetName());

        // With no saved data for the event, wins, losses and score all stay 0.
        if (multiplayerEventData != null)
        {
            win = multiplayerEventData.GetWinCount();
            loss = multiplayerEventData.GetLostCount();
            score = multiplayerEventData.GetScore1();
        }

        int totalCombats = _event.combatsLimit;
        int combatsPlayed = win + loss;

        if(_event.IsInPreview(serverTime))
        {
            PreviewState();
        }
        else if (_event.HasEnded(serverTime) > 0)
        {
            EndedState();
        }
        else
        {
            ReleaseState();
        }

        winsValue.text = win.ToString();
        lossesValue.text = loss.ToString();
        scoreValue.text = score.ToString();
        // E.g. 2 wins and 1 loss with a limit of 10 shows "3/10" and colours 3 of 10 bar segments.
        progressValue.text = combatsPlayed.ToString() + "/" + totalCombats.ToString();
        bar.Initialize(combatsPlayed, totalCombats);
    }

    public override void Close()
    {
        base.Close();

        CancelInvoke("SetTimeRemainig");
        CancelInvoke("SetTimeForStart");
        CancelInvoke("UpdateTimeRemaining");
        CancelInvoke("UpdateTimeForStart");
    }

    public void PreviewState()
    {
        SetTimeForStart();
        eventState.SetKey(PREVIEW_KEY);
    }

    public void ReleaseState()
    {
        // Repeats every second from now; each call restarts the UpdateTimeRemaining repeat.
        InvokeRepeating("SetTimeRemainig", 0, 1f);
        eventState.SetKey(RELEASED_KEY);
    }

    public void EndedState()
    {
        timerValue.gameObject.SetActive(false);
        eventState.SetKey(ENDED_KEY);
    }

    public void SetTimeRemainig()
    {
        // The subtraction is lifted over the nullable server time, so it yields null when a date
        // is missing and no countdown starts.
        var _end = multiplayerEvent.GetEndDate() - serverTime;

        if (_end.HasValue)
        {
            // Cancelling first keeps only one UpdateTimeRemaining repeat pending each time it is
            // restarted.
            CancelInvoke("UpdateTimeRemaining");
            InvokeRepeating("UpdateTimeRemaining", 0, 1f);
        }
    }

    public void UpdateTimeRemaining()
    {
        serverTime = TimeManager.Instance.GetServerTime();
        var _end = multiplayerEvent.GetEndDate() - serverTime;

        // At zero or below the timer is hidden through EndedState instead of showing a negative
        // time.
        if (_end.Value.TotalSeconds > 0)
        {
            timerValue.text = Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime((float)_end.Value.TotalSeconds);
        }
        else
        {
            EndedState();
        }
    }

    public void SetTimeForStart()
    {
        // A missing date gives null here and leaves the timer without a countdown.
        var _remainedTime = multiplayerEvent.GetStartDate() - serverTime;

        if (_remainedTime.HasValue)
        {
            InvokeRepeating("UpdateTimeForStart", 0, 1f);
        }
    }

    public void UpdateTimeForStart()
    {
        serverTime = TimeManager.Instance.GetServerTime();
        var _remainedTime = multiplayerEvent.GetStartDate() - serverTime;

        if (_remainedTime.Value.TotalSeconds > 0)
        {
            timerValue.text = Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime((float)_remainedTime.Value.TotalSeconds);
        }
        else
        {
            // Once the start time is reached this countdown stops itself and hands over to the
            // released-state countdown.
            CancelInvoke("UpdateTimeForStart");
            ReleaseState();
        }
    }

}

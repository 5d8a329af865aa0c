/*
 * Shows a countdown to the clan tournament season end stored in live data, refreshed every frame
 * by Update against the local UTC clock. When no season end is set (DateTime.MinValue) the whole
 * object is hidden after one refresh, which also stops Update from running.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class MultiplayerEventDetailWindowsClanTournamentTimerModule : MultiplayerEventDetailWindowModuleBase
{
    public Text currentSeasonTimer;

    public override void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent, MultiplayerEventDetailWindow _window)
    {
        base.Initialize(_event, _leagueEvent, _window);
        SetTimeRemainig();
        // DateTime.MinValue marks an unset season end.
        if (GameFSM.liveData.seasonEnd == DateTime.MinValue)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        SetTimeRemainig();
    }

    public void SetTimeRemainig()
    {
        DateTime endDate = GameFSM.liveData.seasonEnd;
        currentSeasonTimer.text = Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime((float)(endDate - DateTime.UtcNow).TotalSeconds);
    }

    public override void Close()
    {
        base.Close();
        CancelInvoke("SetTimeRemainig");
    }
}

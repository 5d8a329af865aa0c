/*
 * Shows the final-season panel of a multiplayer event: the arena name and picture for the user's
 * current season and, only when the event has two or more seasons, a countdown to the next season
 * end. Initialize picks the layout from the season count, starts the one-second countdown in the
 * multi-season case and then fills the arena; Close stops the countdown. The layout is built by
 * moving the timer and scenario objects under the left, right or middle anchors and zeroing their
 * anchored position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowEventFinalModule : MultiplayerEventDetailWindowModuleBase
{
    public Text currentArenaTxt;
    public Text currentSeasonTimer;
    public Image currentArenaImg;

    public GameObject timer;
    public GameObject scenario;

    public RectTransform middleAnchor;
    public RectTransform leftAnchor;
    public RectTransform rigthAnchor;
    MultiplayerEvent multiplayerEvent;

    public override void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent, MultiplayerEventDetailWindow _window)
    {
        base.Initialize(_event, _leagueEvent, _window);
        multiplayerEvent = _event;
        // With fewer than two seasons there is no season change to count down to, so the timer is
        // hidden and the scenario is centred alone.
        if (_event.GetMaxSeasons(GameFSM.userSaveGame.GetUserInfo()) < 2)
        {
            this.timer.SetActive(false);
            this.scenario.SetActive(true);
            this.scenario.transform.SetParent(this.middleAnchor.transform);
            this.scenario.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            this.timer.SetActive(true);
            this.scenario.SetActive(true);

            this.scenario.transform.SetParent(this.rigthAnchor.transform);
            this.scenario.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            this.timer.transform.SetParent(this.leftAnchor.transform);
            this.timer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

            // First call runs at once, then every second until Close cancels it by the same method
            // name.
            InvokeRepeating("SetTimeRemainig", 0, 1f);
        }

        SetSceneario();
    }

    public void SetTimeRemainig()
    {
        DateTime endDate = multiplayerEvent.GetNextEndOfSeason();
        // The remaining seconds are measured from the local UTC clock, not server time; e.g. an
        // end 90 seconds away passes 90 to the shared formatter.
        currentSeasonTimer.text = Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime((float)(endDate - DateTime.UtcNow).TotalSeconds);
    }

    /// <summary>
    /// Reads the season config for the user at the current UTC time, so the arena can differ from
    /// one call to the next as seasons change.
    /// </summary>
    public void SetSceneario()
    {
        MultiplayerEvent.SeasonConfig userConfig = multiplayerEvent.GetCurrentSeasonConfig(GameFSM.userSaveGame.GetUserInfo(), DateTime.UtcNow);
        // The level name, uppercased, is the localization key.
        string name = RebornLocalization.Get(userConfig.levelName.ToUpper());
        if (userConfig.trapPreset != null)
        {
            // A trap preset adds its number after the name, e.g. "NAME 3"; ArabicFix runs after
            // each assignment because it works on the text already set.
            currentArenaTxt.text = string.Format("{0} {1}", name, userConfig.trapPreset.trapPresetNumber);
            currentArenaTxt.ArabicFix();
        }
        else
        {
            currentArenaTxt.text = string.Format("{0}", name);
            currentArenaTxt.ArabicFix();
        }


        ScenesInfo.Scene scene1 = ScenesInfo.Instance.GetSceneInfo(userConfig.levelName);
        // When no scene info exists for the level, the image keeps whatever sprite it already had.
        if (scene1 != null)
        {
            currentArenaImg.sprite = scene1.sceneSprite;
        }
    }

    public override void Close()
    {
        base.Close();
        // Cancelled after base.Close so the repeating countdown stops with the window.
        CancelInvoke("SetTimeRemainig");
    }
}

/*
 * Module showing the player's saved defense team for an event. Initialize subscribes both change
 * buttons, makes them non-interactive when the event is not playable or has ended, fills fighter
 * slots from saved event data, then shows either the plain change button or the rewarded one
 * depending on whether the saved config is outdated. Both buttons open the event's team
 * configuration and close all windows; the rewarded one also logs the hard-coin reward. Close
 * unsubscribes and closes each slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowCurrentTeamModule : MultiplayerEventDetailWindowModuleBase
{
    public RebornButton changeBlue;
    public RebornButton changeOrange;
    public Text OutDatedInfo;
    public Text rewardChangeTeam;
    public Text totalPower;
    public Image exclamationOutDatedInfo;

    public MultiplayerEventDetailWindowFighterInfo[] fightersInfo;

    public FighterStatsMonobehaviourWrapper referenceStats;

    MultiplayerEvent multiplayerEvent;

    public override void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent = null, MultiplayerEventDetailWindow _window = null)
    {
        base.Initialize(_event, _leagueEvent, _window);
        // Set to "0" here and not updated elsewhere in this module.
        totalPower.text = "0";
        multiplayerEvent = _event;
        changeBlue.OnClickEvent += ChangeFightersWithoutReward;
        changeOrange.OnClickEvent += ChangeFightersWithReward;

        DateTime? serverTime = TimeManager.Instance.GetServerTime();
        // HasEnded returns a double, and any positive value counts as ended.
        if((!IsPLayable(multiplayerEvent)) || (_event.HasEnded(serverTime) > 0d)) {
            changeBlue.interactable = false;
            changeOrange.interactable = false;
        }

        // Initialize the event info on the item.
        InitializeTeam(GameFSM.gameData.SearchMultiplayerEvent(multiplayerEvent.GetName()));
        // Setting the Out dated info message, icons and rewards Texts.
        CheckOutDatedConfig();
    }

    public void InitializeTeam (MultiplayerEventData _eventData)
    {
        if(_eventData != null) {
            // Bonus computed once from referenceStats and shared by every slot.
            Dictionary<StatType,float> accumulatedBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(referenceStats.fighterStats);
            int i = 0;
            foreach (var config in _eventData.fightersConfig)
            {
                // Slots fill in config order and missing fighters are skipped without taking a
                // slot, so configs [A, missing, B] fill slots 0 and 1 with A and B; extra configs
                // are ignored once the slots run out.
                if(i >= fightersInfo.Length) break;
                string instanceId = config.fighterId;
                FighterData data = GameFSM.gameData.GetFighter(instanceId);
                if(data == null) {
                    continue;
                }
                fightersInfo[i].Initialize(data, accumulatedBonus, null);
                i++;
            }

            if(i<fightersInfo.Length)
            {
                for (int j = i; j < fightersInfo.Length; j++)
                {
                    fightersInfo[j].Toggle(false);
                    fightersInfo[j].DisabledFigther();
                }
            }
        }else{
            // With no saved data every slot is hidden, disabled and its name cleared.
            for (int i = 0; i < fightersInfo.Length; i++) {
                fightersInfo[i].Toggle(false);
                fightersInfo[i].fighterName.text = string.Empty;
                fightersInfo[i].DisabledFigther();
            }
        }
    }

    public void CheckOutDatedConfig ()
    {
        MultiplayerEventData multiplayerData = GameFSM.gameData.SearchMultiplayerEvent(multiplayerEvent.GetName());
        // Without saved data neither button's visibility is changed here.
        if (multiplayerData != null) {

            bool isOutDated = multiplayerData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), multiplayerEvent);

            if (isOutDated) {
                changeBlue.gameObject.SetActive(false);
                changeOrange.gameObject.SetActive(true);
                // Reward shown with a plus sign, so 20 becomes "+20".
                rewardChangeTeam.text = string.Format("+{0}", GameFSM.Instance.hardCoinRewardWhenChangeDefenseTeam.ToString());
                exclamationOutDatedInfo.enabled = true;
                OutDatedInfo.enabled = true;
            } else {
                changeBlue.gameObject.SetActive(true);
                changeOrange.gameObject.SetActive(false);
                exclamationOutDatedInfo.enabled = false;
                OutDatedInfo.enabled = false;
            }
        }
    }

    public void ChangeFightersWithoutReward (GameObject _target)
    {
        EventTracker.Instance.UIInteraction("Button", "ConfigureButton","MultiplayerEventDetail");
        GameFSM.Instance.GoToMultiplayerEventConfig(multiplayerEvent);
        GFFWindow.CloseAll();
    }

    public void ChangeFightersWithReward (GameObject _target)
    {
        GameFSM.Instance.GoToMultiplayerEventConfig(multiplayerEvent);
        GFFWindow.CloseAll();
        // Logs the hard-coin reward amount after navigation has already been started.
        EventTracker.Instance.AddResource(ResourceTypes.HARD_COIN, GameFSM.Instance.hardCoinRewardWhenChangeDefenseTeam, EventTracker.ResourcesEventsTypes.RewardChangeDefense, "MultiplayerEventDetailWindow");
    }

    public override void Close()
    {
        base.Close();
        changeBlue.OnClickEvent -= ChangeFightersWithoutReward;
        changeOrange.OnClickEvent -= ChangeFightersWithReward;
        for (int i = 0; i < fightersInfo.Length; i++) {
            fightersInfo[i].Close();
        }
    }
}

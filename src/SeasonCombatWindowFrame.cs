/*
 * Season event panel inside the combat window. It shows the current stage out of the chained
 * match's total, the event description and the carnival theme weapons, and it refreshes a daily
 * reset countdown every second. Initialize subscribes to the daily combat reset event and starts
 * the timer. On reset the handler unsubscribes, stops the timer, destroys the weapon clones and
 * calls Initialize again, so the subscription and timer never double up. OnDestroy undoes the
 * subscription, clones and timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeasonCombatWindowFrame : MonoBehaviour
{
    public const string DAILY_COMBATS_FINISH_KEY = "DAILY_COMBATS_FINISH_KEY";
    public const string DAILY_COMBATS_RESET_KEY = "DAILY_COMBATS_RESET_KEY";
    public SeasonEventMerchantWindowWeapons weaponTemplate;
    public Text combatsCounter;
    public Text totalCombats;
    public Text dailyCombatsTimer;
	public CustomLocalization dailyCombatsText;
	public CustomLocalization eventDescription;
    public CustomLocalization itemsName;
    public GameObject dayliCombatsGameObject;
    private SerializableLiveEvent liveEvent;
    private SerializableChainedMatch chainedMatch;
    private string eventId;
    /// <summary>
    /// Weapon clones made in this panel, kept so they can be destroyed on reset or destroy.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    public void Initialize(SerializableChainedMatch _chainedMatch, SerializableLiveEvent _event, string _eventId)
    {
        //Initialize callback, Daily combats needs to be updated when cooldown finishes.
        LiveEventManager.Instance.OnSeasonEventDailyCombatReset += OnSeasonDailyCombatReset;
        this.chainedMatch = _chainedMatch;
        this.eventId = _eventId;
        this.liveEvent = _event;
        // Weapon clones and the item name key are set only when the event has a carnival.
        if (this.liveEvent.ThereIsACanival())
        {
            var paths = this.liveEvent.GetCarnival().GetThemeWeaponsPaths();
            for (int i = 0; i < paths.Length; i++)
            {
                this.InstantiateAndInitializeWeapons(paths[i]);
            }
            this.itemsName.SetKey(this.liveEvent.GetCarnival().GetWindowItemsName());
        }
        //Get the player Season Event Data.
        var seasonEventData = GameFSM.gameData.GetLiveEventData(this.eventId);
        //Show the current index stage for the prefab.
        this.combatsCounter.text = (seasonEventData.stageIndex + 1).ToString();
        //Show the total combats that has the season event.
        this.totalCombats.text = _chainedMatch.stages.Length.ToString();
        //Refresh the daily combat text.
        if (GameFSM.gameData.IsEventCompleted(this.eventId))
        {
            // Finished events show the finish text; others show the reset text next to the
            // countdown.
            this.dailyCombatsText.SetKey(DAILY_COMBATS_FINISH_KEY);
        }
        else
        {
            this.dailyCombatsText.SetKey(DAILY_COMBATS_RESET_KEY);
        }

        this.eventDescription.SetKey(this.liveEvent.GetDescKey());

        //Init the timer.
        this.InvokeRepeating("UpdateTimer", 0, 1f);
    }

    public void OnDestroy()
    {
        //Unsubscribe the callback.
        LiveEventManager.Instance.OnSeasonEventDailyCombatReset -= OnSeasonDailyCombatReset;
        //Clear the prefab garbage gameObjects.
        for (int i = 0; i < this.garbage.Count; i++)
        {
            Destroy(this.garbage[i]);
        }
        this.CancelInvoke("UpdateTimer");
    }

    public void UpdateTimer()
    {
        // In preview before the event starts, the daily combat block is hidden and the countdown
        // is not computed.
        if(liveEvent.CanBePreviewed() && !liveEvent.HasStarted())
        {
            dayliCombatsGameObject.SetActive(false);
            return;
        }

        dayliCombatsGameObject.SetActive(true);
        // Assumes the event's live matches are a SerializableLiveMatchesRandom; the cast throws
        // for any other type.
        var dailyCombatLiveMatch = (SerializableLiveMatchesRandom)liveEvent.GetLiveMatches();
        var timeLeftToReset = dailyCombatLiveMatch.GetCurrentTimeLeftToResetDailyCombats(liveEvent);
        dailyCombatsTimer.text = this.GetPendingTime(timeLeftToReset);
    }

    /// <summary>
    /// Formats seconds as an optional days part and zero-padded hours, minutes and seconds; 90061
    /// gives "1d 01h 01m 01s" and 59 gives "00h 00m 59s". Hours wrap within a day, so days are
    /// shown only when there is at least one full day.
    /// </summary>
    public string GetPendingTime(double _seconds)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(_seconds);
        string pendingTime = "";
        int tsDays = timeSpan.Days;
        int tsHours = timeSpan.Hours;
        if (tsDays > 0)
        {
            pendingTime = tsDays + "d ";
        }

        if (tsHours < 10)
        {
            pendingTime += "0";
        }

        pendingTime += tsHours + "h ";

        if (timeSpan.Minutes < 10)
        {
            pendingTime += "0";
        }

        pendingTime += timeSpan.Minutes + "m ";

        if (timeSpan.Seconds < 10)
        {
            pendingTime += "0";
        }
        pendingTime += timeSpan.Seconds + "s";
        return pendingTime;
    }

    public void OnSeasonDailyCombatReset()
    {
        //Unsubscribe the callback.
        LiveEventManager.Instance.OnSeasonEventDailyCombatReset -= this.OnSeasonDailyCombatReset;
        //Cancel existing invokes of the timer.
        this.CancelInvoke("UpdateTimer");
        //Clear the previous item clones before they are created again.
        for (int i = 0; i < this.garbage.Count; i++)
        {
            Destroy(this.garbage[i]);
        }
        // Clearing the list keeps destroyed clones out of it before Initialize adds the new ones.
        this.garbage.Clear();
        //Re-initialize the window.
        this.Initialize(this.chainedMatch, this.liveEvent, this.eventId);
    }

    public void InstantiateAndInitializeWeapons(string weaponPath)
    {
        // The template is switched on so the clone starts active, then off again at the end so
        // only the clones show.
        weaponTemplate.gameObject.SetActive(true);
		SeasonEventMerchantWindowWeapons weapon = Instantiate<SeasonEventMerchantWindowWeapons>(this.weaponTemplate);
		// Clones go under the template's parent, with local position and scale reset so they sit
		// beside it.
		weapon.transform.SetParent(weaponTemplate.transform.parent);
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localScale = Vector3.one;
		weapon.Initialize(weaponPath);
        this.garbage.Add(weapon.gameObject);
        weaponTemplate.gameObject.SetActive(false);
    }
}

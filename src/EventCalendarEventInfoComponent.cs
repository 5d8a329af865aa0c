/*
 * Detail panel for one calendar entry. It shows the single-player event's id and poster name, or
 * the offer's tier and id. It shows the complete button only for single-player events whose date
 * range includes today's UTC date; for offers the button is always hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using DarkTonic.MasterAudio;

public class EventCalendarEventInfoComponent : MonoBehaviour
{
    public Text EventTitle;
    public Button CompleteEventButton;

    private SerializableSinglePlayerEvent CachedEvent;
    private string CachedEventID;
    private string CachedOfferID;

    public void ConfigureEventInfo(SerializableSinglePlayerEvent _event)
    {
        CachedEventID = _event.id;
        CachedEvent = _event;
        this.CompleteEventButton.gameObject.SetActive(CheckIfEventOnDate(_event));
        // Only the prefix is stripped from the poster path; a URL without that prefix is shown
        // unchanged.
        var cleanName = _event.imgUrl.Replace("gladiators-heroes/EventPosters/", string.Empty);
        this.EventTitle.text = "SinglePlayerEvent " + _event.id + "\n" + cleanName;
    }

    public void ConfigureEventOfferInfo(OnlineOfferDefinition _offer)
    {
         this.EventTitle.text = "Offer " + _offer.tier.ToString() + " " + _offer.id ;
         CachedOfferID = _offer.id;
         this.CompleteEventButton.gameObject.SetActive(false);
    }

    private bool CheckIfEventOnDate (SerializableSinglePlayerEvent _event)
    {
        var result = false;
        // The check uses UtcNow dates, with both ends counted. An event ending today is still
        // current for the whole UTC day.
        if (DateTime.UtcNow.Date >= _event.StartDateTime.Date)
        {
            if (DateTime.UtcNow.Date <= _event.EndDateTime.Date)
            {
                result = true;
            }
        }
        return result;
    }

    public void JoinAndCompleteEvent()
    {

    }

    public void FindSOInProyect()
    {
    }

    public static T[] GetAtPath<T>(string _path)
    {
        ArrayList al = new ArrayList();

        return new T[al.Count];
    }
}

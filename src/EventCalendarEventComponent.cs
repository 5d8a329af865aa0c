/*
 * Calendar cell that marks a day as covered by single-player events or shop offers and labels it.
 * Each Configure method calls its Check method, then either colors the cell's Image or disables
 * it. Check methods gather every event or offer whose date range includes the day into a selection
 * list. They also build the label text, marking overlaps with an error tag. The static events pass
 * the selected lists to any subscriber when the cell is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventCalendarEventComponent : MonoBehaviour
{
    public Color SinglePlayerEventColor;
    public Color EventOfferColor;
    public Color SeasonEventColor;

    public Text EventText;

    /// <summary>
    /// Raised by OpenEventInfo with the single-player events gathered by CheckEventAtDay.
    /// </summary>
    public static event Action<List<SerializableSinglePlayerEvent>> OnEventPressed;
    /// <summary>
    /// Raised by OpenEventOfferInfo with the offers gathered by CheckEventOfferAtDay.
    /// </summary>
    public static event Action<List<OnlineOfferDefinition>> OnEventOfferPressed;
    
    private List<SerializableSinglePlayerEvent> events;
    private List<OnlineOfferDefinition> eventsOffer;

    /// <summary>
    /// Filled by the Check methods. These lists are only appended to; nothing in this class clears
    /// them.
    /// </summary>
    private List<SerializableSinglePlayerEvent> SelectedSinglePlayerEvents = new List<SerializableSinglePlayerEvent>();
    private List<OnlineOfferDefinition> SelectedEventsOffers = new List<OnlineOfferDefinition>(); 


    public void ConfigureSingleEventDay(System.DateTime _day)
    {
        // A match gives the Image the single-player color and shows the label; otherwise the Image
        // is disabled, so the cell shows no background.
        if (CheckEventAtDay(_day))
        {
            this.gameObject.GetComponent<Image>().color = SinglePlayerEventColor;
            this.EventText.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.GetComponent<Image>().enabled = false;
        }
    }

    public void ConfigureEventOfferDay(System.DateTime _day)
    {
        // This text is set first because CheckEventOfferAtDay appends to the label rather than
        // replacing it; for example, one Tier2 offer gives "EventOffer - TIER2".
        this.EventText.text = "EventOffer";
        if (CheckEventOfferAtDay(_day))
        {
            this.gameObject.GetComponent<Image>().color = EventOfferColor;
            this.EventText.gameObject.SetActive(true);
        }
        else
        {
            this.EventText.gameObject.SetActive(false);
            this.gameObject.GetComponent<Image>().enabled = false;
        }
    }

    public void ConfigureSeasonEventDay(System.DateTime _day)
    {
        if (CheckSeasonEventAtDay(_day))
        {
            this.gameObject.GetComponent<Image>().color = SeasonEventColor;
        }
        else
        {
            this.gameObject.GetComponent<Image>().enabled = false;
        }
    }
    
    public bool CheckEventAtDay(System.DateTime _day)
    {
        var result = false;
        string totalText = string.Empty;
        var flagEventErrorSPE = false;

        // The event list is refreshed only when the manager exists; otherwise the list from the
        // previous call is used.
        if (SinglePlayerEventsManager.Instance != null)
        {
            events = SinglePlayerEventsManager.Instance.GetAllServerEvents();
        }

        foreach ( var v in events)
        {
            // Only dates are compared, and both ends count. An event from the 3rd to the 5th
            // matches a day on the 5th at any hour.
            if ( _day.Date >= v.StartDateTime.Date )
            {
                if (_day.Date <= v.EndDateTime.Date)
                {
                    SelectedSinglePlayerEvents.Add(v);
                    // The first matching event adds "SPE". Each later match on the same day adds
                    // the error text, but every match still goes into the selection.
                    if (!flagEventErrorSPE)
                    {
                        totalText += "SPE";
                        flagEventErrorSPE = true;
                        result = true;
                    }
                    else
                    {
                        totalText += "[ERROR] Events in the same day";
                    }   
                }
            }
        }

        // Unlike the offer check, this replaces the label text.
        this.EventText.text = totalText;
        return result;
    }

    public bool CheckEventOfferAtDay(System.DateTime _day)
    {
        var result = false;

        bool flagEventErrorT1 = false;
        bool flagEventErrorT2 = false;
        bool flagEventErrorT3 = false;

        eventsOffer = ShopOffersManager.Instance.TotalOffers; 
        string totalText = string.Empty;

        // Each tier is tracked on its own. Two Tier1 offers and one Tier3 offer give " - TIER1 -
        // [ERROR]TIER1 - TIER3".
        foreach ( var v in eventsOffer)
        {
            if ( _day.Date >= v.StartDateTime.Date )
            {
                if ( _day.Date <= v.EndDateTime.Date)
                {
                    SelectedEventsOffers.Add(v);
                    if ( v.tier == OnlineOfferDefinition.TierCategory.Tier1 )
                    {
                        if ( !flagEventErrorT1 )
                        {
                            totalText += " - TIER1";
                            flagEventErrorT1 = true;
                        }
                        else
                        {
                            totalText += " - [ERROR]TIER1";
                        }
                    }

                    if ( v.tier == OnlineOfferDefinition.TierCategory.Tier2 )
                    {
                        if ( !flagEventErrorT2 )
                        {
                            totalText += " - TIER2";
                            flagEventErrorT2 = true;
                        }
                        else
                        {
                            totalText += " - [ERROR]TIER2";
                        }
                    }

                     if ( v.tier == OnlineOfferDefinition.TierCategory.Tier3 )
                    {
                        if ( !flagEventErrorT3 )
                        {
                            totalText += " - TIER3";
                            flagEventErrorT3 = true;
                        }
                        else
                        {
                            totalText += " - [ERROR]TIER3";
                        }
                    }
                    // Any offer whose range covers the day makes the result true, even if its tier
                    // is none of the three checked.
                    result = true;
                }
            }
        }
        this.EventText.text += totalText;
        
        return result;
    }


    public bool CheckSeasonEventAtDay(System.DateTime _day)
    {
        return false;
    }

    /// <summary>
    /// The static event is checked for subscribers before it is raised, because calling it with
    /// none attached would throw.
    /// </summary>
    public void OpenEventInfo()
    {
        if( OnEventPressed != null )
        {
            OnEventPressed(SelectedSinglePlayerEvents);
        }
    }

    public void OpenEventOfferInfo()
    {
        if( OnEventOfferPressed != null )
        {
            OnEventOfferPressed(SelectedEventsOffers);
        }
    }

}

/*
 * City button for the current live event that shows either a preview countdown to the start or a
 * live countdown to the end. Refresh picks the state from the event's flags. Each state sets the
 * target time and label and starts SetTimer once a second. When the count runs out, SetTimer calls
 * Refresh again, so preview hands over to live and live hands over to hidden. Clicking opens the
 * event info window.
 */
using System;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerEventsCityButton : MonoBehaviour
{
    public Text timerLive;
    public Text timerPreview;
    public Text currentTimer;

    public GameObject timerPreviewGameObject;
    public GameObject timerLiveGameObject;
    public GameObject shineBg;
    public GameObject locked;


    public CustomLocalization localization;
    public string liveKey;
    public string previewKey;
    public RebornButton button;

    private SerializableLiveEvent liveEvent;

    /// <summary>
    /// Time the countdown runs to: PreviewState sets it to the start date and LiveState to the end
    /// date.
    /// </summary>
    private DateTime time = DateTime.MinValue;

    public void Initialize()
    {
        button.OnClickEvent += OnClickButtonHandler;

        liveEvent = LiveEventManager.Instance.currentEvent;

        if (liveEvent != null)
        {
            gameObject.SetActive(true);
            InvokeRepeating("SetTimer", 0, 1f);
            Refresh();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetTimer()
    {
        // Seconds left: an end time 3600 s after server time gives 3600, and the label is updated.
        double timerInSeconds = (time - TimeManager.Instance.GetServerTime()).TotalSeconds;

        if (timerInSeconds > 0)
        {
            UpdateTimer(timerInSeconds, currentTimer);
        }
        else
        {
            CancelInvoke("SetTimer");

            Refresh();
        }
    }

    public void UpdateTimer(double _time, Text _timerText)
    {
        // Writes to currentTimer, the label chosen by the active state, not to the text passed in.
        currentTimer.text = Task<TaskTypes>.GetFormatedDate((float) _time);
    }

    public void OnDestroy()
    {
        button.OnClickEvent -= OnClickButtonHandler;
    }

    public void OnClickButtonHandler(GameObject _source)
    {
        CityHud.Instance.singlePlayerEventInfoWindow.Open();
    }

    public void PreviewState()
    {
        currentTimer = timerPreview;
        localization.SetKey(previewKey);
        time = liveEvent.StartDateTime;
        
        locked.SetActive(true);
        timerPreviewGameObject.SetActive(true);
        shineBg.SetActive(false);
        timerLiveGameObject.SetActive(false);

        InvokeRepeating("SetTimer", 0f, 1f);
    }

    public void LiveState()
    {
        currentTimer = timerLive;
        time = liveEvent.EndDateTime;
        localization.SetKey(liveKey);

        shineBg.SetActive(true);
        timerLiveGameObject.SetActive(true);
        locked.SetActive(false);
        timerPreviewGameObject.SetActive(false);
        InvokeRepeating("SetTimer", 0, 1f);

        if (CityManager.Instance != null)
        {
            CityManager.Instance.CheckIfThereIsACarnival();
        }
        
    }

    private void Refresh()
    {
        if (liveEvent != null)
        {
            // Preview is checked before finished, and started is checked last, so a finished event
            // hides the button instead of going live.
            if (liveEvent.CanBePreviewed() && !liveEvent.HasStarted())
            {
                PreviewState();
            }
            else if(liveEvent.HasFinished())
            {
                if (CityManager.Instance != null)
                {
                    CityManager.Instance.CheckIfThereIsACarnival();
                }
                
                // For a finished event the city is asked to recheck its carnival before the button
                // hides.
                gameObject.SetActive(false);
            }
            else if (liveEvent.HasStarted())
            {
                LiveState();
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Shows the current live event's title, description, optional downloaded background and a
 * countdown, and hides the resources HUD while open. Open subscribes the button handlers that
 * Close removes, then enters preview mode. SetTimer runs once a second and writes the remaining
 * seconds to the label chosen by the current mode. At zero it moves preview to live or closes the
 * window. The next button and the offer button's store opening both close the window.
 */
using System;
using DG.Tweening;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerEventInfoWindow : GFFWindow
{

    /// <summary>
    /// Preview counts down to the start date; Live and Completed count down to the end date.
    /// </summary>
    public enum WindowMode
    {
        Preview,
        Live,
        Completed,
        Finished,
    }
    
    public const string EVENT_COMPLETED_KEY = "EVENT_COMPLETED_MSG";

    [SerializeField] private GameOffersButton specialOfferButton;

    public RebornButton nextButton;
    public Text title;

    public Text eventLiveDateValue;
    public Text eventPreviewDateValue;
    public Text eventCompletedDateValue;
    public Text eventCompletedSeasonDateValue;
    public Text descriptionText;

    public GameObject previewTimer;
    public GameObject liveTimer;
    public GameObject completedTimer;
    public GameObject seasonCompletedTimer;

    public Image eventBackground;

    private SerializableLiveEvent liveEvent;

    private WindowMode windowMode;

    /// <summary>
    /// Label that SetTimer writes into; each mode method points it at its own date text before the
    /// countdown starts.
    /// </summary>
    private Text textToShowTimer;

    private bool ActiveOffer;

    public void Open()
    {
        base.Open();

        DisableHud();

        // The image is reset to opaque white and stays hidden until ImageDonwloaded supplies a new
        // sprite.
        eventBackground.color = Color.white; 
        eventBackground.gameObject.SetActive(false);

        // Handlers are added on each Open and removed in Close, so Open and Close must come in
        // pairs or a handler runs more than once per click.
        nextButton.OnClickEvent += OnNextButtonClickedHandler;

        specialOfferButton.OnOpenStore += OnOpenStore;
        specialOfferButton.Initialize();

        liveEvent = LiveEventManager.Instance.currentEvent;

        // With no current event the window stays open with no title, description or countdown set.
        if (liveEvent == null)
        {
            return;
        }

        nextButton.gameObject.SetActive(liveEvent.ThereIsLiveMathesAndCanBePlayed());

        title.text = RebornLocalization.Get(liveEvent.GetTitleKey());
        title.ArabicFix();

        descriptionText.text = RebornLocalization.Get(liveEvent.GetDescKey());
        descriptionText.ArabicFix();

        if (!string.IsNullOrEmpty(liveEvent.GetImgUrl()))
        {
            ImageDownloader.Instance.GetImage(liveEvent.GetImgUrl(), ImageDonwloaded, true);
        }

        // Always starts in preview. If the start date has already passed, the first SetTimer call
        // sees a count of zero or less and switches to live mode at once.
        PreviweMode();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        EnabledHud();

        nextButton.OnClickEvent -= OnNextButtonClickedHandler;

        specialOfferButton.OnOpenStore -= OnOpenStore;
    }

    public void ImageDonwloaded(Texture2D _image)
    {
        var spriteToUse = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height), new Vector2(.5f, .5f));
        eventBackground.sprite = spriteToUse;
        // From() starts the tween at alpha 0 and fades up to the current alpha over 0.25 s.
        eventBackground.DOFade(0f, .25f).From();
        eventBackground.gameObject.SetActive(true);
    }

    public void PreviweMode()
    {
        windowMode = WindowMode.Preview;
        previewTimer.SetActive(true);
        liveTimer.SetActive(false);
        completedTimer.SetActive(false);
        seasonCompletedTimer.SetActive(false);
        textToShowTimer = eventPreviewDateValue;

        SetTimer();

        // Repeats SetTimer every second by method name, so renaming SetTimer stops the countdown
        // without a compile error.
        InvokeRepeating("SetTimer", 0, 1f);
    }

    public void LiveMode()
    {
        windowMode = WindowMode.Live;
        previewTimer.SetActive(false);
        liveTimer.SetActive(true);
        completedTimer.SetActive(false);
        seasonCompletedTimer.SetActive(false);
        textToShowTimer = eventLiveDateValue;

        SetTimer();

        InvokeRepeating("SetTimer", 0, 1f);
    }

    public void CompletedMode()
    {
        windowMode = WindowMode.Completed;
        previewTimer.SetActive(false);
        liveTimer.SetActive(false);
        completedTimer.SetActive(true);
        seasonCompletedTimer.SetActive(false);
        textToShowTimer = eventCompletedDateValue;

        SetTimer();

        InvokeRepeating("SetTimer", 0, 1f);

        // Completed mode replaces the event description with a fixed completion message.
        descriptionText.text = RebornLocalization.Get(EVENT_COMPLETED_KEY);
        descriptionText.ArabicFix();
        

    }

    public void CompletedModeSeason()
    {
        // Season completion reuses Completed mode, so SetTimer counts to the end date and closes
        // the window when it passes.
        windowMode = WindowMode.Completed;
        previewTimer.SetActive(false);
        liveTimer.SetActive(false);
        completedTimer.SetActive(false);
        seasonCompletedTimer.SetActive(true);
        textToShowTimer = eventCompletedSeasonDateValue;

        SetTimer();

        InvokeRepeating("SetTimer", 0, 1f);

        // Reads the description from the manager's current event, not from the cached liveEvent.
        descriptionText.text = RebornLocalization.Get(LiveEventManager.Instance.currentEvent.GetDescKey());
        descriptionText.ArabicFix();
    }
    

    public void SetTimer()
    {
        if (liveEvent == null)
        {
            return;
        }

        DateTime dateTime = new DateTime();

        switch (windowMode)
        {
            case WindowMode.Preview:
                dateTime = liveEvent.StartDateTime;
                break;
            case WindowMode.Live:
                dateTime = liveEvent.EndDateTime;
                break;
            case WindowMode.Completed:
                dateTime = liveEvent.EndDateTime;
                break;
        }

        // Remaining seconds against server time. A start 90 s ahead gives 90 and the label
        // updates; at 0 or below the countdown stops.
        double seconds = (dateTime - TimeManager.Instance.GetServerTime()).TotalSeconds;

        if (seconds > 0)
        {
            UpdateTimer(seconds, textToShowTimer);
        }
        else
        {
            // Stops the repeating call before changing mode, because LiveMode starts a new one.
            CancelInvoke("SetTimer");

            switch (windowMode)
            {
                case WindowMode.Preview:
                    LiveMode();
                    break;
                case WindowMode.Live:
                    Close();
                    break;
                case WindowMode.Completed:
                    Close();
                    break;
            }
        }
    }

    public void UpdateTimer(double _time, Text _text)
    {
        _text.text = Task<TaskTypes>.GetSpecialFormatedTime((float) _time);
    }

    public void OnNextButtonClickedHandler(GameObject _source)
    {
        Close();
        // Sets the map camera to move to the event on the next map entry, before the scene change
        // below.
        MapManager.MapManagerGenerateSinglePlayerEventState.MoveCameraToEventNextTimeWeEnterInMap();
        EventTracker.Instance.UIInteraction("GoTo", "WorldMap", "Scene");
        GameFSM.Instance.GoToMapScene();
    }

    public void OnOpenStore()
    {
        Close();
    }

    public void DisableHud()
    {
        CityHud.Instance.DisableResourcesHud();
    }

    public void EnabledHud()
    {
       CityHud.Instance.ActivateResourcesHud();
    }
    

}

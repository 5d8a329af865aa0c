/*
 * Shows three purchasable options side by side. Each column gets its own content, in-app id and an
 * analytics id made from the offer id plus its position. It derives from MonoBehaviour directly,
 * leaving purchase handling to the columns, and runs the expiry countdown only when the offer
 * shows its duration. An optional background image is fetched asynchronously and shown only if the
 * window is still alive and active when it arrives. Close hides the window, stops the countdown,
 * closes the columns and then closes the shop or its offer window.
 */
using Reborn.TaskManaging;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowThreeOffersLayout : MonoBehaviour
{
    public delegate void OnClose();

    [SerializeField] private Text titleText;
    [SerializeField] private Text timerText;
    [SerializeField] private GameObject timer;
    [SerializeField] private Image eventBackground;
    [SerializeField] private GameOfferThreeOfferColumn offer1;
    [SerializeField] private GameOfferThreeOfferColumn offer2;
    [SerializeField] private GameOfferThreeOfferColumn offer3;

    private GameOffer currentOffer;
    [SerializeField] private RebornButton closeButton;
    private bool openFromStore;

    public event OnClose OnCloseWindow;

    public void OnEnable()
    {
        closeButton.OnClickEvent += OnCliCkCloseButton;
    }

    public void OnDisable()
    {
        closeButton.OnClickEvent -= OnCliCkCloseButton;
    }

    public void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false)
    {
        gameObject.SetActive(true);
        currentOffer = _offer;
        openFromStore = _openFromStore;

        // The repeating SetTimer call is started only here, so offers with a hidden duration are
        // not closed on expiry by this window.
        if (currentOffer.properties.showDuration)
        {
            timer.SetActive(true);
            InvokeRepeating("SetTimer", 0, 1);
        }
        else
            timer.SetActive(false);

        titleText.text = RebornLocalization.Get(_titleKey);
        titleText.ArabicFix();

        // Kept hidden until a downloaded image arrives, so a background from an earlier open is
        // not shown meanwhile.
        eventBackground.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(currentOffer.content.backgroundImagePath))
        {
            ImageDownloader.Instance.GetImage(currentOffer.content.backgroundImagePath, ImageDonwloaded, true);
        }


        // Analytics ids follow "<id>_1", "<id>_2" and "<id>_3"; all three columns share one
        // consume id and starter-pack flag.
        offer1.Initialize(_offer.content.offer1, _offer.properties.inApp1Id, string.Format("{0}_{1}", _offer.properties.id, 1), _offer.properties.consumeId, _offer.isStarterPack);
        offer2.Initialize(_offer.content.offer2, _offer.properties.inApp2Id, string.Format("{0}_{1}", _offer.properties.id, 2), _offer.properties.consumeId, _offer.isStarterPack);
        offer3.Initialize(_offer.content.offer3, _offer.properties.inApp3Id, string.Format("{0}_{1}", _offer.properties.id, 3), _offer.properties.consumeId, _offer.isStarterPack);
    }

    public void Close(bool _withAnimation = true)
    {
        gameObject.SetActive(false);
        RestartContent();
        // Opened outside the store, the whole shop closes; from the store, only its offer window
        // closes, and only when the shop instance exists.
        if (!openFromStore)
            GladiatorShopWindows.Instance.Close();
        else if (GladiatorShopWindows.Instance != null) 
            GladiatorShopWindows.Instance.CloseOfferWindow();

        if (OnCloseWindow != null) OnCloseWindow();
    }

    public void RestartContent()
    {
        CancelInvoke("SetTimer");
        gameObject.SetActive(false);
        offer1.Close();
        offer2.Close();
        offer3.Close();
    }

    private void ImageDonwloaded(Texture2D _image)
    {
        // Unity's overloaded equality makes this == null true for a destroyed component, so a
        // download that finishes after teardown or while the window is hidden is dropped.
        if (this == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        // Uses the whole texture with a centred pivot.
        Sprite mySprite = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height), new Vector2(0.5f, 0.5f));
        if (mySprite != null)
        {
            eventBackground.gameObject.SetActive(true);
            eventBackground.sprite = mySprite;
        }
    }

    /// <summary>
    /// Uses server time. Once the offer has expired, it closes the window, and Close stops this
    /// repeating call through RestartContent.
    /// </summary>
    void SetTimer()
    {
        DateTime dt = TimeManager.Instance.GetServerTime();
        TimeSpan timeSpan = currentOffer.properties.expireDate - dt;

        if (timeSpan.TotalSeconds > 0)
        {
            timerText.text = Task<ResourceTypes>.GetSpecialFormatedTime((float)timeSpan.TotalSeconds);
        }
        else
        {
            Close();
        }
    }


    void OnCliCkCloseButton(GameObject _source)
    {
        Close();
    }
}

/*
 * A shop column for either a starter pack or a special offer. Initialize stores the offer and
 * shows either a countdown or a description, depending on showDuration. It then starts a
 * once-per-second timer. When the offer expires, the timer hides the column and stops. A click
 * opens the offers window with a source label and a title key that depend on the column's type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferInsideShopColumn : MonoBehaviour
{
    public enum TypeOfOffer
    {
        StarterPack,
        SpecialOffer
    }

    const string STARTER_PACK_TITLE_KEY = "STARTER_PACK_TITLE";
    const string SPECIAL_OFFER_TITLE_KEY = "SPECIAL_OFFER";

    [SerializeField] private TypeOfOffer typeOfOffer;
    [SerializeField] private RebornButton button;
    [SerializeField] private Text desc;
    [SerializeField] private Text timer;

    private GameOffer offer;

    public void Initialize( GameOffer _offer)
    {
        offer = _offer;

        if (!offer.properties.showDuration)
        {
            timer.gameObject.SetActive(false);
            desc.gameObject.SetActive(true);
        }
        else
        {
            timer.gameObject.SetActive(true);
            desc.gameObject.SetActive(false);
        }

        // The countdown starts at once and repeats every second. It runs even when the timer text
        // is hidden, so an expired offer still hides the column.
        InvokeRepeating("SetTimer", 0, 1);
    }

    public void OnEnable()
    {
        // The click handler is attached while the object is enabled and detached in OnDisable, so
        // a hidden column ignores clicks.
        button.OnClickEvent += OnButtonClicked;
    }

    public void OnDisable()
    {
        button.OnClickEvent -= OnButtonClicked;
    }

    private void OnButtonClicked(GameObject _source)
    {
        if(typeOfOffer == TypeOfOffer.StarterPack)
        {
            GladiatorShopWindows.Instance.OpenOffersWindow("StarterPackColumn",offer,STARTER_PACK_TITLE_KEY);
        }
        else
        {
            GladiatorShopWindows.Instance.OpenOffersWindow("SpecialOfferColumn", offer, SPECIAL_OFFER_TITLE_KEY);
        }
    }

    public void SetTimer()
    {
        TimeSpan remaining = offer.properties.expireDate - TimeManager.Instance.GetServerTime();

        // Remaining time is server expiry minus server time. Once that is negative the column
        // hides and stops updating.
        if (remaining.TotalSeconds < 0)
        {
            gameObject.SetActive(false);
            CancelInvoke("SetTimer");
        }
        else
        {
            // The remaining seconds are converted to float for the special time format.
            timer.text = Reborn.TaskManaging.Task<ResourceTypes>.GetSpecialFormatedTime((float)remaining.TotalSeconds);
        }
    }

}

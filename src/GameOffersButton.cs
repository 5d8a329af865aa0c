/*
 * A city button for the current starter pack or special offer. Initialize shows it only when three
 * things hold: the NewShop segment is not B, an offer of its type exists, and that offer allows
 * repeat purchases or has not been consumed. Otherwise it hides the button. Start subscribes
 * Initialize to offer-configuration and successful-purchase events, and OnDestroy removes them, so
 * visibility is re-checked after each. Update hides the button once if the segment changes to B
 * later. A click raises OnOpenStore and then opens the shop in offer mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOffersButton : MonoBehaviour
{
    public delegate void OpenStore();

    public enum TypeOfOffer
    {
        StarterPack,
        SpecialOffer
    }

    const string STARTER_PACK_KEY = "STARTER_PACK_TITLE";
    const string SPECIAL_OFFER_KEY = "SPECIAL_OFFER";

    [SerializeField] private TypeOfOffer typeOfOffer;
    [SerializeField] private RebornButton button;
    [SerializeField] private Text timer;

    public List<GameObject> gameObjetsToDeactivateDurinTutorials = new List<GameObject>();

    private GameOffer currentOffer;

    /// <summary>
    /// This flag makes Update disable the button only once after the segment turns B.
    /// </summary>
    bool disabledByNewSHop=false;
    public event OpenStore OnOpenStore;

    public void Update()
    {
        if (!disabledByNewSHop)
        {
            if (SegmentsBoard.Instance.NewShop.Equals(SegmentTypes.B))
            {
                disabledByNewSHop = true;
                DisableButton();
            }
        }
    }

    public void Start()
    {
        // The subscription is made in Start and kept until OnDestroy, so even a hidden button
        // hears later events and can show itself again.
        ShopOffersManager.Instance.OnOfferConfigure += new ShopOffersManager.OfferConfigure(OnShopOfferConfigue);
        ShopManager.Instance.OnGHPurchaseSuccesfull += new ShopManager.PurchaseCorrect(OnBuyItemSuccess);
    }

    public void Initialize()
    {
        if (SegmentsBoard.Instance.NewShop.Equals(SegmentTypes.B))
        {

            DisableButton();
            return;
        }

        if (typeOfOffer == TypeOfOffer.StarterPack)
        {
            if (ShopOffersManager.Instance.ThereIsAStarterPack())
            {
                currentOffer = ShopOffersManager.Instance.GetStarterPack();

                // Starter packs use one global consumed flag, so once consumed a non-repeatable
                // pack stays hidden.
                if (currentOffer.properties.allowMultiplePurchases || !GameFSM.gameData.isStarterPackConsumed)
                {
                    EnableButton();
                }
                else
                {
                    DisableButton();
                    return;
                }
            }
            else
            {
                DisableButton();
                return;
            }
        }
        else
        {
            if (ShopOffersManager.Instance.ThereIsASpecialOffer())
            {
                currentOffer = ShopOffersManager.Instance.GetSpecialOffer();

                // Special offers are tracked by consumeId, so a campaign with a new consumeId
                // shows again even after an earlier one was bought.
                bool isAlredyConsumed = GameFSM.gameData.specialOffersCampaingsIdConsumed.Contains(currentOffer.properties.consumeId);

                if (currentOffer.properties.allowMultiplePurchases || !isAlredyConsumed)
                {
                    EnableButton();
                }
                else
                {
                    DisableButton();
                    return;
                }
            }
            else
            {
                DisableButton();
                return;
            }
        }

        // During a tutorial only the listed objects are hidden; the button itself stays active.
        if (GameFSM.Instance.IsTutorialActive())
        {
            ToggleButton(false);
        }
        else
        {
            ToggleButton(true);
        }

        // The countdown starts immediately and repeats each second. It hides the button when the
        // offer expires.
        InvokeRepeating("SetTimer", 0, 1);

        // The timer text is only shown when showDuration is set, but the expiry check in SetTimer
        // runs either way.
        if(currentOffer.properties.showDuration)
        {
            timer.gameObject.SetActive(true);
        }
        else
        {
            timer.gameObject.SetActive(false);
        }

    }

    public void OnEnable()
    {
        button.OnClickEvent += OnClickButton;
    }

    public void OnDisable()
    {
        button.OnClickEvent -= OnClickButton;
    }

    public void OnDestroy()
    {
        if (ShopOffersManager.Instance != null)
        {
            // A new delegate instance can remove the handler because delegates compare equal by
            // target and method.
            ShopOffersManager.Instance.OnOfferConfigure -= new ShopOffersManager.OfferConfigure(OnShopOfferConfigue);
        }

        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.OnGHPurchaseSuccesfull -= new ShopManager.PurchaseCorrect(OnBuyItemSuccess);
        }
    }

    private void EnableButton()
    {
        gameObject.SetActive(true);
    }

    public void DisableButton()
    {
        gameObject.SetActive(false);
    }

    public void SetTimer()
    {
        TimeSpan remaining = currentOffer.properties.expireDate - TimeManager.Instance.GetServerTime();

        if (remaining.TotalSeconds < 0)
        {
            gameObject.SetActive(false);
            CancelInvoke("SetTimer");
        }
        else
        {
           // This button uses GetFormatedDate, while the shop column uses the special time format.
           timer.text = Reborn.TaskManaging.Task<ResourceTypes>.GetFormatedDate((float)remaining.TotalSeconds);
        }
    }

    //call this in each tutorial to disable/enable button
    public void ToggleButton(bool _toggle)
    {
        for (int i = 0; i < gameObjetsToDeactivateDurinTutorials.Count; i++)
        {
            gameObjetsToDeactivateDurinTutorials[i].SetActive(_toggle);
        }
    }

    private void OnClickButton(GameObject _source)
    {
        // Listeners are told before the shop window is opened.
        if (OnOpenStore!=null) OnOpenStore();

        if (typeOfOffer == TypeOfOffer.StarterPack)
        {
            // The title key depends on the offer type, and both calls pass "CityButton" as the
            // source.
            ShopManager.Instance.OpenShopWindows(ShopOpenModes.OFFER, "CityButton", currentOffer, STARTER_PACK_KEY);
        }
        else
        {
            ShopManager.Instance.OpenShopWindows(ShopOpenModes.OFFER, "CityButton", currentOffer, SPECIAL_OFFER_KEY);
        }
    }

    private void OnShopOfferConfigue()
    {
        Initialize();
    }

    private void OnBuyItemSuccess(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
    {
        // The purchase details are ignored. Any successful purchase re-runs the visibility checks
        // with the consumed state as it stands after that purchase.
        Initialize();
    }
}

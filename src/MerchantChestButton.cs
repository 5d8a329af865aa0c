/*
 * Shop button for one merchant chest. In the buy state it shows the price or a free-offer label;
 * in the waiting state it shows a countdown until the chest can be bought again. Initialize
 * subscribes the click handler and picks the state from the time left for the chest, except that
 * hard-coin chests always start in the buy state. While waiting, SetTimer runs every second and
 * returns to the buy state when time is up, or a paid hard-coin skip does so early. A click opens
 * the merchant preview window when allowed, and a completed purchase consumes the promotional
 * offer if it applies.
 */
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class MerchantChestButton : MonoBehaviour
{
    public MerchantRewardGenerator chestRewardGenerator;
    public Image typeOfResourceImage;

    public GFFResourceIconPair price;
    public GameObject timer;
    public Text timerTxt;
    public Color noMoneyColor;

    public bool alwaysShowMerchantPreviewWindow;
    public RebornButton chestButton;

    public string errorID;

    public string consumbleOfferId;
    public GameObject offerLabel;

    // waiting to buy again vars
    public GFFBuyHardButton buyHardButton;

    /// <summary>
    /// True from SetWaitingState until the next SetBuyState; a click while it is true shows the
    /// wait error instead of the preview.
    /// </summary>
    private bool waitingToBuyAgain = false;

    private static readonly string MERCHANT_CHEST_WAIT_ERROR_KEY = "MERCHANT_CHEST_WAIT_ERROR";

    public void Initialize()
    {
        chestButton.OnClickEvent += OnClikButtonHandler;

        if (chestRewardGenerator.kindOfChest != MerchantRewardGenerator.KindOfChest.HARDCOINS)
        {
            double secondsToWait = GameFSM.gameData.TimeToOpenChest(chestRewardGenerator.chestNameKey, TimeManager.Instance.GetServerTime(), chestRewardGenerator.hoursToOpen);

            if(secondsToWait > 0)
            {
                SetWaitingState(secondsToWait);
            }
            else
            {
                SetBuyState();
            }
        }
        else
        {
            SetBuyState();
        }
    }

    /// <summary>
    /// Clicks are ignored while the shop has pending transactions. Outside waiting, the preview
    /// opens only if alwaysShowMerchantPreviewWindow is set or AllCostAreConvertibles returns true,
    /// and not while it is already open.
    /// </summary>
    public void OnClikButtonHandler(GameObject _target)
    {
        if (!ShopManager.Instance.PendingTransactions)
        {
            if (!this.waitingToBuyAgain)
            {
                if (alwaysShowMerchantPreviewWindow || chestRewardGenerator.AllCostAreConvertibles())
                {
                    
                    bool offerAvailable = IsOfferAvailable();
                    if (!CityHud.Instance.merchantPreviewWindow.IsOpened)
                    {
                        CityHud.Instance.merchantPreviewWindow.Open(chestRewardGenerator, offerAvailable, ChestBoughtCallback);
                    }
                }
            }
            else
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(MerchantChestButton.MERCHANT_CHEST_WAIT_ERROR_KEY), true);
            }
        }
    }

    /// <summary>
    /// Passed to the preview window as its purchase callback; the offer is checked again at
    /// purchase time before it is consumed.
    /// </summary>
    private void ChestBoughtCallback()
    {
        if (IsOfferAvailable())
        {
            GameFSM.gameData.ConsumeOffer(this.consumbleOfferId);
        }
    }

    public void OnCloseWindow()
    {
        chestButton.OnClickEvent -= OnClikButtonHandler;
    }

    /// <summary>
    /// Clears waiting and deletes the chest's stored open record in game data. It then shows either
    /// the offer label or the first entry of the chest cost with its icon.
    /// </summary>
    public void SetBuyState()
    {
        bool offerAvailable = IsOfferAvailable();

        waitingToBuyAgain = false;
        GameFSM.gameData.DeleteOpenChest(chestRewardGenerator.chestNameKey);
        timer.SetActive(false);

        if (offerAvailable)
        {
            price.gameObject.SetActive(false);
            if(offerLabel != null)
            {
                offerLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            price.gameObject.SetActive(true);
            // Only chestCost[0] is displayed, so the cost array must not be empty.
            GFFResourcesCollection[] chestCost = chestRewardGenerator.GetChestCost();
            this.price.SetWithQuantityCheck(chestCost[0], GFFResourcesManager.Instance.GetResourceIcon(chestCost[0].type).sprite);
            if (offerLabel != null)
            {
                offerLabel.gameObject.SetActive(false);
            }
        }
        
    }

    /// <param name="_secondsToWait">The Seconds To Wait</param>
    public void SetWaitingState(double _secondsToWait)
    {
        if (offerLabel != null)
        {
            offerLabel.gameObject.SetActive(false);
        }
        waitingToBuyAgain = true;
        price.gameObject.SetActive(false);
        timer.SetActive(true);

        // SetTimer is invoked by name right away and then every second, so renaming the method
        // would stop the countdown without a compile error.
        this.InvokeRepeating("SetTimer", 0.0f, 1.0f);

        // The skip price is set from the time left on entry; a paid skip reaches
        // SkipTimerCallback, which switches to the buy state.
        this.buyHardButton.Initialize((float)_secondsToWait, string.Empty, "Merchant Chest Skip", SkipTimerCallback);
    }

    public void SetTimer()
    {
        // Time left is recomputed from server time on each tick rather than counted down locally,
        // so it follows the stored chest data.
        double secondsToWait = GameFSM.gameData.TimeToOpenChest(this.chestRewardGenerator.GetChestNameKey(), TimeManager.Instance.GetServerTime(), this.chestRewardGenerator.hoursToOpen);

        if(secondsToWait > 0)
        {
            UpdateTimer(secondsToWait);
        }
        else
        {
            CancelInvoke("SetTimer");
            SetBuyState();
        }
        
    }

    public void UpdateTimer(double _time)
    {
        timerTxt.text = Task<TaskTypes>.GetSpecialFormatedTime( (float)_time);
    }

    /// <summary>
    /// An offer applies only when the global launch promotion flag is on, this button has a
    /// non-empty offer id and that id is not yet consumed; an empty consumbleOfferId always gives
    /// false.
    /// </summary>
    private bool IsOfferAvailable()
    {
        bool offerAvailable = GameFSM.Instance.GameVars.freeChestForGlobalLaunchPromotion &&
                              !string.IsNullOrEmpty(this.consumbleOfferId) &&
                              !GameFSM.gameData.IsConsumableOfferConsumed(this.consumbleOfferId);

        return offerAvailable;
    }

    private void SkipTimerCallback(bool _paid)
    {
        if(_paid)
        {
            SetBuyState();
        }
    }

}

/*
 * Shop button bound to one BravoShopItem. It shows the item's store price, name, coin amount and
 * offer badge, and keeps the buy button enabled in step with the item's status events. OnEnable
 * and OnDisable attach and detach the click and purchase-success handlers. Init or ChangeItem
 * subscribes to the item's status changes and fills the texts. Buy either starts the store
 * purchase or, for subscriptions, opens the subscription window. A matching purchase raises
 * OnPurchaseSuccesfull.
 */
using UnityEngine;

public class GladiatorHeroesShopItemButton : MonoBehaviour
{
    public delegate void PurchaseSuccesfull();

    public event PurchaseSuccesfull OnPurchaseSuccesfull;

    public BravoShopItem shopItem;
    public RebornButton buyButton;
    public bool disabledIfBuyed = false;
    public bool disabledSubscriptionsInAndroid = false;
    public UnityEngine.UI.Text priceText;
    public UnityEngine.UI.Text nameText;
    public UnityEngine.UI.Text rewardText;
    [SerializeField] protected UnityEngine.UI.Image offerSp;


    public virtual void Init()
    {
        Initialize();
    }

    protected virtual void OnEnable()
    {
        buyButton.OnClickEvent += Buy;
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.OnGHPurchaseSuccesfull += ItemPurchase;
        }
    }

    private void OnDisable()
    {
        buyButton.OnClickEvent -= Buy;
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.OnGHPurchaseSuccesfull -= ItemPurchase;
            if (shopItem != null)
            {
                shopItem.OnStatusChangeEvent -= ShopItemStatusChange;
            }
        }
    }

    private void SetShopItem()
    {
        var storePlatform = ShopManager.Instance.GetStorePlatform();
        var itemId = shopItem.GetProductId(ShopManager.Instance.GetStorePlatform());
        shopItem = ShopManager.Instance.SearchItem(itemId, storePlatform);
    }

    /// <summary>
    /// A subscription item with disabledSubscriptionsInAndroid set hides the whole button and
    /// returns before any subscription or text setup. A null item leaves the button untouched.
    /// </summary>
    private void Initialize()
    {
        if (disabledSubscriptionsInAndroid && shopItem != null && shopItem.isSubcription)
        {
            this.gameObject.SetActive(false);
            return;
        }
        if (shopItem == null) {
            return;
        }
        if (shopItem.CanBePurchased())
        {
            buyButton.enabled = true;
        }
        else {
            buyButton.enabled = false;
        }
        // Any existing subscription is removed first so each Initialize call leaves exactly one
        // handler.
        shopItem.OnStatusChangeEvent -= ShopItemStatusChange;
        shopItem.OnStatusChangeEvent += ShopItemStatusChange;

        SetPriceAndText();
    }

    /// <summary>
    /// Subscriptions never call Buy here. They open the subscription window with a context name:
    /// the button's own name, or, when any window is open, the top window's name (if found)
    /// followed by "VIP SUBSCRIPTION".
    /// </summary>
    public virtual void Buy(GameObject _source)
    {
        if (shopItem.isSubcription)
        {
            string itemName = this.name;
            if (GFFWindow.GetOpenedWindows() > 0)
            {
                GFFWindow gffWindow = GFFWindow.GetCurrentOpenedWindow();
                if (gffWindow != null)
                {
                    itemName = gffWindow.name;
                }
                itemName += "VIP SUBSCRIPTION";
            }
            GladiatorShopWindows.Instance.OpenSubscriptionWindow(itemName, true);
        }
        else
        {
            shopItem.Buy();
        }
    }

    /// <summary>
    /// A disabled status only disables the button; the texts are refreshed only when it becomes
    /// purchasable again.
    /// </summary>
    private void ShopItemStatusChange(bool _status)
    {
        buyButton.enabled = _status;
        if (_status)
        {
            SetPriceAndText();
        }
    }

    /// <summary>
    /// Matches by inGameItemName alone, so any purchase of the same item name fires
    /// OnPurchaseSuccesfull, whichever button started it.
    /// </summary>
    public virtual void ItemPurchase(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
    {
        if (_item.inGameItemName == shopItem.inGameItemName)
        {
            if (OnPurchaseSuccesfull != null)
            {
                OnPurchaseSuccesfull();
            }
        }
    }

    /// <summary>
    /// The old item's status handler is removed before the swap, so the button never listens to two
    /// items.
    /// </summary>
    public void ChangeItem(BravoShopItem _item)
    {
        if (shopItem != null)
        {
            shopItem.OnStatusChangeEvent -= ShopItemStatusChange;
        }
        shopItem = _item;
        Initialize();
    }

    public bool CanBePurchased()
    {
        return shopItem.CanBePurchased();
    }

    public virtual bool IsPurchased()
    {
        return shopItem.IsPurchased();
    }

    /// <summary>
    /// Only ever activates. The button is shown unless disabledIfBuyed is set and the item is
    /// already purchased.
    /// </summary>
    public void Active()
    {
        if (!disabledIfBuyed || (disabledIfBuyed && !IsPurchased()))
            gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing without both priceText and an item. A product missing from the store info shows
    /// "---". Subscriptions get the localized month suffix, e.g. "4.99 / month".
    /// </summary>
    private void SetPriceAndText()
    {
        if (priceText != null && shopItem != null)
        {
            var itemId = shopItem.GetProductId(ShopManager.Instance.GetStorePlatform());
            UnityEngine.Purchasing.Product product = ShopManager.Instance.GetShopInfoProductById(itemId);
            if (product == null)
            {
                priceText.text = "---";
            }
            else {
                priceText.text = product.metadata.localizedPriceString;
                priceText.ArabicFix();
            }

            if (shopItem.isSubcription){
                priceText.text = string.Format("{0} / {1}",priceText.text,RebornLocalization.Get("_MONTH"));
                priceText.ArabicFix();
            }


            if (nameText != null)
            {
                nameText.text = RebornLocalization.Get(shopItem.inGameItemName);
                nameText.ArabicFix();
            }
            // Subscriptions keep their reward text as is; other items show the shop manager's
            // quantity for the item name.
            if (rewardText != null && !shopItem.isSubcription)
            {
                rewardText.text = ShopManager.Instance.GetQuantityByID(shopItem.inGameItemName).ToString();
            }

            if (offerSp != null)
            {
                offerSp.gameObject.SetActive(false);
                if (shopItem.isOffer)
                {
                    offerSp.gameObject.SetActive(true);
                }
            }
        }
    }
}

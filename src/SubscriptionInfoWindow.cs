/*
 * Panel describing the subscription, opened by the shop window. VIP users see only an OK button.
 * Others see buy and close buttons plus the store's localized price, or -- when the product or its
 * metadata is missing. Buying goes to the shop window's confirmation flow, and a matching
 * purchase-success event closes the panel.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SubscriptionInfoWindow : MonoBehaviour
{
    [SerializeField] private BravoShopItem subscriptionShopItem;

    [SerializeField] private RebornButton closeButton;
    [SerializeField] private RebornButton okButton;
    [SerializeField] private RebornButton buyButton;

    [SerializeField] private Text priceLabel;

    private GladiatorShopWindows m_shopWindow;
    private bool isOpened;
    /// <summary>
    /// Decides whether Close also closes the shop window; Open overwrites it with openFromShop,
    /// which defaults to false.
    /// </summary>
    private bool openFromStore = true;

    private void OnEnable()
    {
        closeButton.OnClickEvent += CloseButtonClicked;
        okButton.OnClickEvent += CloseButtonClicked;
        buyButton.OnClickEvent += BuyButtonClicked;

        ShopManager.Instance.OnGHPurchaseSuccesfull += ProductPurchased;
    }

    private void OnDisable()
    {
        closeButton.OnClickEvent -= CloseButtonClicked;
        okButton.OnClickEvent -= CloseButtonClicked;
        buyButton.OnClickEvent -= BuyButtonClicked;

        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.OnGHPurchaseSuccesfull -= ProductPurchased;
        }
    }

    public void Open(GladiatorShopWindows _shopWindow, bool openFromShop = false)
    {
        m_shopWindow = _shopWindow;
        isOpened = true;

        gameObject.SetActive(true);
        

        openFromStore = openFromShop;

        var isVip = GameFSM.gameData.GetImVIP(false);
        if (isVip)
        {
            buyButton.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(false);
            okButton.gameObject.SetActive(true);
        }
        else
        {
            buyButton.gameObject.SetActive(true);
            closeButton.gameObject.SetActive(true);
            okButton.gameObject.SetActive(false);

            // Without a shop manager the price label keeps whatever text it had.
            if (ShopManager.Instance != null)
            {
                var productId = subscriptionShopItem.GetProductId(ShopManager.Instance.GetStorePlatform());
                var sProduct = ShopManager.Instance.GetShopInfoProductById(productId);

                if (sProduct != null && sProduct.metadata != null)
                {
                    priceLabel.text = sProduct.metadata.localizedPriceString;
                }
                else
                {
                    priceLabel.text = "--";
                }
            }
        }


    }

    public void Close()
    {
        // isOpened makes repeated Close calls harmless, so the purchase event and a button click
        // can both call it without closing the shop window twice.
        if (isOpened)
        {
            gameObject.SetActive(false);
            isOpened = false;
            if (!openFromStore)
            {
                // When the panel was opened from outside the store, closing it also closes the
                // shop window.
                GladiatorShopWindows.Instance.Close(null);
            }
        }
    }

    private void CloseButtonClicked(GameObject _source)
    {
        Close();

        // The shop window is told of the close only on button clicks; a close caused by a purchase
        // skips this call.
        m_shopWindow.SubscriptionWindowClosed();
    }

    private void BuyButtonClicked(GameObject _source)
    {
        if (subscriptionShopItem == null)
        {
            return;
        }

        m_shopWindow.OpenSubscriptionConfirmationWindow(subscriptionShopItem);
    }

    private void ProductPurchased(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
    {
        // Compared by reference, so only the exact item assigned to this panel closes it.
        if (_item == subscriptionShopItem)
        {
            Close();
        }
    }
}

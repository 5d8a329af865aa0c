/*
 * Connects one BravoShopItem to a buy button and its price, name, reward and offer visuals. Init
 * and ChangeItem both run Initialize, which does several things. It hides subscription buttons
 * when disabledSubscriptionsInAndroid is set, enables the button from CanBePurchased, subscribes
 * to the item's status event and fills the texts. A successful ShopManager purchase of this same
 * item hides the button when disabledIfBuyed is set. Buy sends subscriptions to the subscription
 * window and everything else to the item's own Buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BravoShopItemButton : MonoBehaviour
{
	public BravoShopItem shopItem;

	public RebornButton buyButton;

	public bool disabledIfBuyed;

	public bool disabledSubscriptionsInAndroid;

	public Text priceText;

	public Text nameText;

	public Text rewardText;

	public bool sendAnalitycsWhenTryToBuy;

	[SerializeField]
	protected Image offerSp;

	public virtual void Init()
	{
		Initialize();
	}

	protected virtual void OnEnable()
	{
		if (ShopManager.Instance != null)
		{
			// No handler is added if ShopManager does not exist yet when the object is enabled, so
			// purchases completed then are not seen.
			ShopManager.Instance.OnGHPurchaseSuccesfull += ItemPurchase;
		}
	}

	private void OnDisable()
	{
		if (ShopManager.Instance != null)
		{
			ShopManager.Instance.OnGHPurchaseSuccesfull -= ItemPurchase;
			if (shopItem != null)
			{
				// The status handler is only removed when a ShopManager instance exists, because
				// this removal sits inside that check.
				shopItem.OnStatusChangeEvent -= ShopItemStatusChange;
			}
		}
	}

	private void SetShopItem()
	{
		BravoShopItem.ShopItemStore storePlatform = ShopManager.Instance.GetStorePlatform();
		string productId = shopItem.GetProductId(ShopManager.Instance.GetStorePlatform());
		shopItem = ShopManager.Instance.SearchItem(productId, storePlatform);
	}

	private void Initialize()
	{
		// This check runs before the null check below, so it tests shopItem itself.
		if (disabledSubscriptionsInAndroid && shopItem != null && shopItem.isSubcription)
		{
			base.gameObject.SetActive(false);
			return;
		}
		if (shopItem == null)
		{
			return;
		}
		if (shopItem.CanBePurchased())
		{
			buyButton.enabled = true;
		}
		else
		{
			buyButton.enabled = false;
		}
		// Any existing subscription is removed first so each Initialize call leaves exactly one
		// handler.
		shopItem.OnStatusChangeEvent -= ShopItemStatusChange;
		shopItem.OnStatusChangeEvent += ShopItemStatusChange;
		SetPriceAndText();
	}

	public virtual void Buy()
	{
		if (shopItem.isSubcription)
		{
			// The source defaults to this object's name. When any window is open, it uses the open
			// window's name plus a suffix with no space, e.g. "ShopWindow" becomes "ShopWindowVIP
			// SUBSCRIPTION".
			string text = base.name;
			if (GFFWindow.GetOpenedWindows() > 0)
			{
				GFFWindow currentOpenedWindow = GFFWindow.GetCurrentOpenedWindow();
				if (currentOpenedWindow != null)
				{
					text = currentOpenedWindow.name;
				}
				text += "VIP SUBSCRIPTION";
			}
			GladiatorShopWindows.Instance.OpenSubscriptionWindow(text, false);
		}
		else
		{
			if (sendAnalitycsWhenTryToBuy)
			{
				EventTracker.Instance.TryingToBuyInApp(shopItem.inGameItemName);
			}
			shopItem.Buy();
		}
	}

	private void ShopItemStatusChange(bool _status)
	{
		// A false status only disables the button and keeps the old texts; a true status also
		// refreshes them.
		buyButton.enabled = _status;
		if (_status)
		{
			SetPriceAndText();
		}
	}

	private void ItemPurchase(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
	{
		// Items are matched by reference, so a different BravoShopItem with the same product id
		// does not hide this button.
		if (_item == shopItem && disabledIfBuyed)
		{
			base.gameObject.SetActive(false);
		}
	}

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

	public bool IsPurchased()
	{
		return shopItem.IsPurchased();
	}

	public void Active()
	{
		// The condition reduces to "not disabledIfBuyed, or not purchased"; this method only ever
		// activates and never deactivates.
		if (!disabledIfBuyed || (disabledIfBuyed && !shopItem.IsPurchased()))
		{
			base.gameObject.SetActive(true);
		}
	}

	private void SetPriceAndText()
	{
		// When priceText is unassigned, the name, reward and offer visuals are left untouched too.
		if (priceText != null && shopItem != null)
		{
			string productId = shopItem.GetProductId(ShopManager.Instance.GetStorePlatform());
			UnityEngine.Purchasing.Product shopInfoProductById = ShopManager.Instance.GetShopInfoProductById(productId);
			// "---" is shown when the store has not returned info for this product id.
			if (shopInfoProductById == null)
			{
				priceText.text = "---";
			}
			else
			{
				priceText.text = shopInfoProductById.metadata.localizedPriceString;
			}
			// Subscriptions get the localized month appended, e.g. "4.99 / month" from a price
			// string "4.99".
			if (shopItem.isSubcription)
			{
				string text = RebornLocalization.Get("_MONTH");
				priceText.text = $"{priceText.text} / {text}";
			}
			RebornLocalizationExt.ArabicFix(priceText);
			if (nameText != null)
			{
				nameText.text = RebornLocalization.Get(shopItem.inGameItemName);
				RebornLocalizationExt.ArabicFix(nameText);
			}
			// Subscriptions keep whatever reward text was already there.
			if (rewardText != null && !shopItem.isSubcription)
			{
				rewardText.text = $"+ {ShopManager.Instance.GetQuantityByID(shopItem.inGameItemName)}";
			}
			if (offerSp != null)
			{
				((Component)offerSp).gameObject.SetActive(false);
				if (shopItem.isOffer)
				{
					((Component)offerSp).gameObject.SetActive(true);
				}
			}
		}
	}
}

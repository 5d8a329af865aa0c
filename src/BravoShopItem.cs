/// <summary>
/// Holds the per-store product ids and flags for one in-app product. GetProductId maps a store to
/// its id. Ownership of a non-consumable is stored as a PlayerPrefs key named after the Google id,
/// whatever the store. IsPurchased reads that key and SetAsBuyedIfNotConsumable writes it. Both
/// skip consumables, and both skip subscriptions while the player is VIP. Buy reports the view to
/// EventTracker, then passes the Google id and inGameItemName to ShopManager.
/// </summary>
public class BravoShopItem : UnityEngine.MonoBehaviour
{
	public delegate void OnStatusChangeHandler(bool _status);

	public enum ShopItemStore
	{
		ITUNES,
		GOOGLE,
		AMAZON,
		BAZAAR
	}

	public string premiumItunesProductId;

	public string premiumAndroidProductId;

	public string premiumAmazonProductId;

	public string premiumBazaarProductId;

	public bool isSubcription;

	public bool isNewOffer;

	public string inGameItemName;

	public bool consumable = true;

	public bool hasUniqueId;

	public string includeInThisTab;

	public bool isOffer;

	public bool isHardCoinsPayment;

	public bool isOnlineOffer;

	private bool canBePurchased = true;

	private GladiatorShopWindows shop;

	public event OnStatusChangeHandler OnStatusChangeEvent;

	public string StoreTitle
	{
		get;
		private set;
	}

	public string StoreDescription
	{
		get;
		private set;
	}

	public string Price
	{
		get;
		private set;
	}

	public long CorrectAndroidPrice
	{
		get;
		private set;
	}

	public string Currency
	{
		get;
		private set;
	}

	public string CurrencyCode
	{
		get;
		private set;
	}

	public string FormattedPrice
	{
		get;
		private set;
	}

	public bool FirstTimeBuyed
	{
		get;
		set;
	}

	public int RewardQuantity
	{
		get;
		private set;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public string GetProductId(ShopItemStore _store)
	{
		if (_store == ShopItemStore.ITUNES)
		{
			return premiumItunesProductId;
		}
		if (_store == ShopItemStore.GOOGLE)
		{
			return premiumAndroidProductId;
		}
		if (_store == ShopItemStore.AMAZON)
		{
			return premiumAmazonProductId;
		}
		if (_store == ShopItemStore.BAZAAR)
		{
			return premiumBazaarProductId;
		}
		return null;
	}

	public bool IsPurchased()
	{
		if (consumable || (isSubcription && GameFSM.gameData.GetImVIP(false)))
		{
			return false;
		}
		string text = string.Empty;
		text = GetProductId(ShopItemStore.GOOGLE);
		return UnityEngine.PlayerPrefs.HasKey(text);
	}

	public bool CanBePurchased()
	{
		return canBePurchased;
	}

	public void SetAsBuyedIfNotConsumable()
	{
		if (!consumable && (!isSubcription || !GameFSM.gameData.GetImVIP(false)))
		{
			string text = string.Empty;
			text = GetProductId(ShopItemStore.GOOGLE);
			if (!UnityEngine.PlayerPrefs.HasKey(text))
			{
				FirstTimeBuyed = true;
				UnityEngine.PlayerPrefs.SetString(text, text);
				UnityEngine.PlayerPrefs.Save();
			}
		}
	}

	public void Buy()
	{
		string text = string.Empty;
		text = GetProductId(ShopItemStore.GOOGLE);
		EventTracker.Instance.ProductViewed(this);
		ShopManager.Instance.BuyProduct(text, inGameItemName);
	}

	public string GetTabName()
	{
		string result = string.Empty;
		if (!string.IsNullOrEmpty(includeInThisTab))
		{
			result = includeInThisTab;
		}
		return result;
	}
}

using UnityEngine;

/// <summary>
/// The in-game shop (the original shop, used when the new offers shop is not assigned): the shop
/// page, the offer window and the VIP subscription window, kept across scenes and hidden until
/// opened.
/// </summary>
public class GladiatorShopWindows : MonoBehaviour
{
	private const string CONFIRM_SUBSCRIPTION_TITLE_KEY = "CONFIRM_SUBSCRIPTION_TITLE";
	private const string CONFIRM_SUBSCRIPTION_BODY_GOOGLE_KEY = "CONFIRM_SUBSCRIPTION_BODY_GOOGLE";
	private const string SUBSCRIBE_KEY = "_SUBSCRIBE";
	private const string CANCEL_KEY = "_CANCEL";

	public GameObject shopContent;
	public GameOfferWindow offerWindow;
	public SubscriptionInfoWindow subscriptionWindow;
	public YesNoWindow subscriptionConfirmationWindow;
	public RebornButton restoreButton;
	public RebornButton closeButton;
	public RebornButton backgroundButton;
	public GameObject shopCamera;
	public RenderTextureBackground background;

	/// <summary>
	/// Whether a click on the background closes the shop; offer layouts that must be answered
	/// turn it off.
	/// </summary>
	[HideInInspector]
	public bool canCloseWithBg = true;

	private static GladiatorShopWindows instance;
	public static GladiatorShopWindows Instance
	{
		get
		{
			// Found in the scene lazily; OnDestroy clears it so a later lookup searches again.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GladiatorShopWindows)) as GladiatorShopWindows;
			}

			return instance;
		}
		private set
		{
			instance = value;
		}
	}

	public void Init()
	{
		if (instance == null)
		{
			Instance = this;
		}
		DontDestroyOnLoad(this);

		if (offerWindow != null)
		{
			offerWindow.gameObject.SetActive(false);
		}

		if (subscriptionWindow != null)
		{
			subscriptionWindow.gameObject.SetActive(false);
		}

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the shop; with _showShopContent false only the frame is shown, for a window opened on
	/// top of it.
	/// </summary>
	public void Open(string _source, bool _showShopContent)
	{
		EventTracker.Instance.UIInteraction("View", "Shop", _source);

		if (shopCamera != null)
		{
			shopCamera.SetActive(true);
		}

		if (backgroundButton != null)
		{
			backgroundButton.gameObject.SetActive(true);
		}

		if (shopContent != null)
		{
			shopContent.SetActive(_showShopContent);
			foreach (BravoShopItemButton row in shopContent.GetComponentsInChildren<BravoShopItemButton>(true))
			{
				row.Init();
			}
		}

		canCloseWithBg = true;
		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens an offer over the open shop; closing the offer returns to the shop.
	/// </summary>
	public void OpenOffersWindow(string _source, GameOffer _offer, string _titleKey)
	{
		EventTracker.Instance.UIInteraction("View", "Offer", _source);

		offerWindow.gameObject.SetActive(true);
		offerWindow.Open(_offer, _titleKey, true, this);
	}

	/// <summary>
	/// Opens an offer on its own; closing the offer closes the shop too.
	/// </summary>
	public void OpenOffersWindowFromOutside(string _source, GameOffer _offer, string _titleKey)
	{
		Open(_source, false);

		offerWindow.gameObject.SetActive(true);
		offerWindow.Open(_offer, _titleKey, false, this);
	}

	/// <summary>
	/// Hides the offer window; its layouts have already closed themselves.
	/// </summary>
	public void CloseOfferWindow()
	{
		offerWindow.gameObject.SetActive(false);
		canCloseWithBg = true;
	}

	/// <summary>
	/// Opens the VIP subscription window. With _openFromShop false, closing it closes the shop.
	/// </summary>
	public void OpenSubscriptionWindow(string _source, bool _openFromShop)
	{
		if (!this.gameObject.activeSelf)
		{
			Open(_source, false);
		}

		subscriptionWindow.Open(this, _openFromShop);
	}

	public void OpenSubscriptionWindowFromOutside(string _source, bool _openShopToo)
	{
		Open(_source, _openShopToo);

		subscriptionWindow.Open(this, _openShopToo);
	}

	/// <summary>
	/// Called by the subscription window once it has closed; a shop opened only for it is closed
	/// too.
	/// </summary>
	public void SubscriptionWindowClosed()
	{
		if (this.gameObject.activeSelf && shopContent != null && !shopContent.activeSelf && !offerWindow.gameObject.activeSelf)
		{
			Close();
		}
	}

	public void OpenSubscriptionConfirmationWindow(BravoShopItem _item)
	{
		var itemId = _item.GetProductId(ShopManager.Instance.GetStorePlatform());
		UnityEngine.Purchasing.Product product = ShopManager.Instance.GetShopInfoProductById(itemId);
		string price = (product != null && product.metadata != null) ? product.metadata.localizedPriceString : "--";
		string body = RebornLocalization.Get(CONFIRM_SUBSCRIPTION_BODY_GOOGLE_KEY, new string[] { price });

		CustomLocalization confirmText = subscriptionConfirmationWindow.yesButton.GetComponentInChildren<CustomLocalization>();
		if (confirmText != null)
		{
			confirmText.SetKey(SUBSCRIBE_KEY);
		}
		CustomLocalization cancelText = subscriptionConfirmationWindow.noButton.GetComponentInChildren<CustomLocalization>();
		if (cancelText != null)
		{
			cancelText.SetKey(CANCEL_KEY);
		}

		// The item is bought only when the player confirms; cancelling does nothing.
		subscriptionConfirmationWindow.Open((_subscribe) =>
		{
			if (_subscribe)
			{
				_item.Buy();
			}
		}, CONFIRM_SUBSCRIPTION_TITLE_KEY, body);
	}

	public void Close(GameObject _target = null)
	{
		if (offerWindow != null)
		{
			offerWindow.gameObject.SetActive(false);
		}

		if (subscriptionWindow != null)
		{
			subscriptionWindow.gameObject.SetActive(false);
		}

		if (subscriptionConfirmationWindow != null && subscriptionConfirmationWindow.IsOpened)
		{
			subscriptionConfirmationWindow.Close(false);
		}

		if (shopCamera != null)
		{
			shopCamera.SetActive(false);
		}

		if (background != null)
		{
			background.DisableRenderTexture();
		}

		CameraBehaviour cameraBehaviour = CameraBehaviour.Instance;
		if (cameraBehaviour != null)
		{
			cameraBehaviour.ToggleCamera(true);
		}

		canCloseWithBg = true;
		this.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		if (backgroundButton != null)
		{
			backgroundButton.OnClickEvent += OnBackgroundClicked;
		}

		if (closeButton != null)
		{
			closeButton.OnClickEvent += Close;
		}

		if (restoreButton != null)
		{
			restoreButton.OnClickEvent += OnRestoreClicked;
		}
	}

	private void OnDisable()
	{
		if (backgroundButton != null)
		{
			backgroundButton.OnClickEvent -= OnBackgroundClicked;
		}

		if (closeButton != null)
		{
			closeButton.OnClickEvent -= Close;
		}

		if (restoreButton != null)
		{
			restoreButton.OnClickEvent -= OnRestoreClicked;
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}

	private void OnBackgroundClicked(GameObject _source)
	{
		if (canCloseWithBg)
		{
			Close();
		}
	}

	private void OnRestoreClicked(GameObject _source)
	{
		ShopManager.Instance.RestorePurchases();
	}
}

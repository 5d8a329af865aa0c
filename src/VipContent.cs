/*
 * Shows the VIP subscription page of the offers shop. On Open it reads the player's VIP flag and
 * shows either a shield for existing subscribers or a buy button with the store's localized price.
 * Clicking buy only asks GladiatorOffersShopWindows to show a confirmation window for the
 * subscription item. The page listens to ShopManager's success event and closes the whole offers
 * window once that item has been bought.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using SimpleJSON;
using HSMiniJSON;

/// <summary>
/// Vip content.
/// </summary>
public class VipContent : MonoBehaviour {

	#region VARIABLES

	/// <summary>
	/// The subscription button.
	/// </summary>
	[SerializeField]
	private RebornButton m_subscriptionButton;
	/// <summary>
	/// The subscription item.
	/// </summary>
	[SerializeField]
	private BravoShopItem m_subscriptionItem;
	/// <summary>
	/// The subscription shield.
	/// </summary>
	[SerializeField]
	private GameObject m_subscriptionShield;
	/// <summary>
	/// The price text.
	/// </summary>
	[SerializeField]
	private Text m_price;

	/// <summary>
	/// Set by Open and cleared by Close, so Close only deactivates a page that was opened.
	/// </summary>
	private bool m_isOpened = false;

	#endregion

	#region FUNCTIONS

	#region UNITY_FUNCTIONS

	/// <summary>
	/// Handlers are attached only while enabled and removed in OnDisable, so a hidden page never
	/// reacts to purchases.
	/// </summary>
	void OnEnable() {

		m_subscriptionButton.OnClickEvent += OnClickBuyButton;
		ShopManager.Instance.OnGHPurchaseSuccesfull += ProductPurchased;
	}

	void OnDisable() {

		m_subscriptionButton.OnClickEvent -= OnClickBuyButton;
		ShopManager.Instance.OnGHPurchaseSuccesfull -= ProductPurchased;
	}

	#endregion

	#region PUBLIC_FUNCTIONS

	/// <summary>
	/// Open this instance.
	/// </summary>
	public void Open() {

		gameObject.SetActive (true);

		bool hasVip = GameFSM.gameData.GetImVIP (false);

		m_isOpened = true;
		if (hasVip) {
			m_subscriptionButton.gameObject.SetActive (false);
			m_subscriptionShield.SetActive (true);
		} else {
			m_subscriptionButton.gameObject.SetActive (true);
			m_subscriptionShield.SetActive (false);

			// If ShopManager.Instance is null, the price text keeps whatever it showed before.
			if (ShopManager.Instance != null) {
				string productId = m_subscriptionItem.GetProductId (ShopManager.Instance.GetStorePlatform());
				UnityEngine.Purchasing.Product product = ShopManager.Instance.GetShopInfoProductById (productId);

				// GetShopInfoProductById returns null while the store is uninitialised or the id
				// is empty; the page then shows "--" instead of a price.
				if (product != null && product.metadata != null) {
					m_price.text = product.metadata.localizedPriceString;
				} else {
					m_price.text = "--";
				}
			}
		}
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close() {

		if (m_isOpened) {
			m_isOpened = false;
			gameObject.SetActive (false);
		}
	}

	#endregion

	#region CALLBACKS

	private void ProductPurchased(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId) {

		// This is a reference comparison, so purchases of any other shop item leave the window
		// open.
		if (_item == m_subscriptionItem) {
			GladiatorOffersShopWindows.Instance.Close ();
		}
	}

	#endregion

	#region HANDLERS

	private void OnClickBuyButton(GameObject _source) {

		GladiatorOffersShopWindows.Instance.OpenSubscriptionConfirmationWindow (m_subscriptionItem);
	}

	#endregion

	#endregion
}

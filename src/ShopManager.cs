using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using SimpleJSON;
using System;
using Stores;
using HSMiniJSON;

public abstract class ShopManager : MonoBehaviour, IStoreListener {

	#region VARIABLES

	private static IStoreController unityStoreController;          
	private static IExtensionProvider unityStoreExtensionProvider; 

	public List<BravoShopItem> ShopItems;
	public MerchantRewardGenerator rewardGenerator;
	public bool debugInfo = false;
	public GenericMesageWindows purchaseInfoPanel;

	public delegate void PurchaseCorrect(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId);
	public event PurchaseCorrect OnGHPurchaseSuccesfull;

	public event Action<Product,string> OnGHPurchaseFailed;
	public event Action<string, bool> OnShopOpenRequest;

	private ConfigurationBuilder builder;
	private bool PendingRestoration;
	private string currentProductInGameName;

	[SerializeField]
	private BazaarManager.BazaarIABManager bazaarManager;



	#endregion

	#region FUNCTIONS

	#region GETTERS/SETTERS

	/// <summary>
	/// Gets a value indicating whether this <see cref="ShopManager"/> has pending transactions.
	/// </summary>
	/// <value><c>true</c> if has pending transactions; otherwise, <c>false</c>.</value>
	public bool PendingTransactions{ get; private set;}

	private static ShopManager instance = null;
	public static ShopManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType (typeof(ShopManager)) as ShopManager;
			}
			return instance;
		}
		private set {
			instance = value;
		}
	}

	#endregion

	public abstract void DoNewOffersPurchaseActions (BravoShopItem _item, string _verificationMsg);
	public abstract void DoInGamePurchaseActions(BravoShopItem _item, string _verificationMsg);
	public abstract void DoSuscriptionPurchaseActions(BravoShopItem _item, string _verificationMsg, System.DateTime expirationDate, bool isRestore);
	public abstract void DoSpecialOfferPurchaseActions (BravoShopItem _item, string _verificationMsg);
	public abstract int GetQuantityByID (string id);

	/// <summary>
	/// Init shop manager.
	/// </summary>
	public virtual void Init() {

		if (!IsInitialized() && unityStoreController == null) {
			InitializePurchasing ();
		}
		DontDestroyOnLoad (this);
		if (purchaseInfoPanel != null) {
			purchaseInfoPanel = Instantiate (purchaseInfoPanel);
			purchaseInfoPanel.name = "PurchaseInfoWindow";
		}
	}

	/// <summary>
	/// Method called from shop to initialize IAAP
	/// </summary>
	protected void InitializePurchasing() {
		// If we have already connected to Purchasing ...
		if (IsInitialized()) {
			// ... we are done here.
			return;
		}

		builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

		// Add the products.
		InitilizeInAppPurchasables ();
		UnityPurchasing.Initialize (this, builder);
	}

	private bool IsInitialized(){
		return unityStoreController != null && unityStoreExtensionProvider != null;
	}

	private void InitilizeInAppPurchasables(){
		if (ShopItems != null && ShopItems.Count > 0) {
			foreach (BravoShopItem queryItem in ShopItems) {
				if (queryItem.consumable) {
					if (!string.IsNullOrEmpty (queryItem.GetProductId (BravoShopItem.ShopItemStore.GOOGLE))) {
						builder.AddProduct (queryItem.GetProductId (BravoShopItem.ShopItemStore.GOOGLE), ProductType.Consumable);
					}
					if (!string.IsNullOrEmpty (queryItem.GetProductId (BravoShopItem.ShopItemStore.ITUNES))) {
						builder.AddProduct (queryItem.GetProductId (BravoShopItem.ShopItemStore.ITUNES), ProductType.Consumable);
					}
				}

				if (queryItem.isSubcription) {
					if (!string.IsNullOrEmpty (queryItem.GetProductId (BravoShopItem.ShopItemStore.ITUNES))) {
						builder.AddProduct (queryItem.GetProductId (BravoShopItem.ShopItemStore.ITUNES), ProductType.Subscription);
					}
				}
			}
		}
	}

	/// <summary>
	/// Gets item by id.
	/// </summary>
	/// <returns>The shop item.</returns>
	/// <param name="_id">The shop id.</param>
	public BravoShopItem GetItem(string _id) {

		foreach (BravoShopItem query in ShopItems) {
			string storeId = string.Empty;
			storeId = query.premiumAndroidProductId;
			storeId = storeId.ToLower ();
			string idToCheck = _id.ToLower ();

			if (query.hasUniqueId) {
				if (storeId == idToCheck) {
					return query;
				}
			} else {
				if (storeId == idToCheck && currentProductInGameName == query.inGameItemName) {
					return query;
				}
			}
		}
		return null;
	}

	public BravoShopItem GetItemFromId(string _id) {
		foreach (BravoShopItem query in ShopItems) {
			string storeId = string.Empty;
			storeId = query.premiumAndroidProductId;
			storeId = storeId.ToLower ();
			string idToCheck = _id.ToLower ();

			if (storeId == idToCheck) {
				return query;
			} 
		}
		return null;
	}

	public BravoShopItem GetSubscriptionItem() {
		
		return ShopItems.Find (x => x.isSubcription == true);
	}

	/// <summary>
	/// Search the item in ShopItem List.
	/// Should use GetItem() instead of this function!
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	public BravoShopItem SearchItem(string _id, BravoShopItem.ShopItemStore _storeType) {

		foreach (BravoShopItem query in ShopItems) {
			if (query.GetProductId (_storeType) == _id) {
				return query;
			}
		}
		return null;
	}

	/// <summary>
	/// Gets the store platform.
	/// </summary>
	/// <returns>The store platform.</returns>

	public BravoShopItem.ShopItemStore GetStorePlatform() {
		var store = BravoShopItem.ShopItemStore.ITUNES;
		#if UNITY_ANDROID || UNITY_EDITOR
		store = BravoShopItem.ShopItemStore.GOOGLE;
		#endif
		return store;
	}

	/// <summary>
	/// Gets the shop info product by identifier.
	/// </summary>
	/// <returns>The shop info product by identifier.</returns>
	/// <param name="productId">Product identifier.</param>
	public Product GetShopInfoProductById(string productId) {
		Product product = null;
		if (!string.IsNullOrEmpty (productId) && IsInitialized()) {
			product = unityStoreController.products.WithID (productId);
		}
		return product;
	}

	/// <summary>
	/// Buy the specified product.
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	public void BuyProduct(string productId, string _productInGameName) {

		GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground (true);

		if (!PendingTransactions && IsInitialized()) {
			currentProductInGameName = _productInGameName;

			Product product = unityStoreController.products.WithID (productId);
			if (product != null && product.availableToPurchase) {
				PendingTransactions = true;
				if (purchaseInfoPanel != null) {
					purchaseInfoPanel.SendContactingMSG (false);
				}

				GameFSM.Instance.SkipInitializationWhenReturningFromBackground (60);

				unityStoreController.InitiatePurchase (product);
			}
		}
	}

	/// <summary>
	/// Restores the purchases.
	/// </summary>
	public void RestorePurchases() {

		if (!IsInitialized()) {
			return;
		}

		GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground (true);

		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer) {
			var apple = unityStoreExtensionProvider.GetExtension<IAppleExtensions> ();

			PendingRestoration = true;
			if (GladiatorShopWindows.Instance != null) {
				GladiatorShopWindows.Instance.restoreButton.gameObject.SetActive (false);
			}

			if (purchaseInfoPanel != null) {
				purchaseInfoPanel.SendContactingMSG (true);
			}

			GameFSM.Instance.SkipInitializationWhenReturningFromBackground (60);

			apple.RestoreTransactions ((result) => {
				// Restoration process is over
				PendingRestoration = false;

				if (purchaseInfoPanel != null) {
					purchaseInfoPanel.SendMsgSuccess ();
				}

				if (GladiatorShopWindows.Instance != null) {
					GladiatorShopWindows.Instance.restoreButton.gameObject.SetActive (true);
				}
			});
		} 
	}
	
	#endregion

	#region HANDLE

	protected void ProcessValidPurchase (PurchaseEventArgs args, string receipt, BravoShopItem item, string signature, string transactionId) {

		GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground (false);

		if (unityStoreController != null) {
			unityStoreController.ConfirmPendingPurchase (args.purchasedProduct);	
		}

		if (item.isOffer) {
			DoSpecialOfferPurchaseActions (item, "Passed");
		} else if (item.isHardCoinsPayment) {
			DoInGamePurchaseActions (item, "Passed");
		} else if (item.isNewOffer) {
			DoNewOffersPurchaseActions (item, "Passed");
		}
			
		PendingTransactions = false;

		if (OnGHPurchaseSuccesfull != null) {
			OnGHPurchaseSuccesfull (item, true, receipt, signature, transactionId);
		}
	}

	protected void ProcessSuscriptionPurchase(PurchaseEventArgs args, string receipt, BravoShopItem item, string signature, System.DateTime expirationDate, string transactionId) {

		GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground (false);

		if (unityStoreController != null) {
			unityStoreController.ConfirmPendingPurchase (args.purchasedProduct);
		}

		if (item.isSubcription) {
			DoSuscriptionPurchaseActions (item, "Passed", expirationDate, PendingRestoration);
		}

		PendingTransactions = false;

		if (OnGHPurchaseSuccesfull != null) {
			OnGHPurchaseSuccesfull (item, true, receipt, signature, transactionId);
		}
	}

	protected void PurchaseFailed (Product product, PurchaseFailureReason failureReason) {

		GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground (false);

		PendingTransactions = false;

		string purchaseFailedError = "Purchase Fail";

		switch (failureReason) {
		case PurchaseFailureReason.DuplicateTransaction:
			purchaseFailedError = "Duplicate Transaction";
			break;
		case PurchaseFailureReason.ExistingPurchasePending:
			purchaseFailedError = "Existing Purchase Pending";
			break;
		case PurchaseFailureReason.PaymentDeclined:
			purchaseFailedError = "Payment Declined";
			break;
		case PurchaseFailureReason.ProductUnavailable:
			purchaseFailedError = "Product Unavailable";
			break;
		case PurchaseFailureReason.PurchasingUnavailable:
			purchaseFailedError = "Purchasing Unavailable";
			break;
		case PurchaseFailureReason.SignatureInvalid:
			purchaseFailedError = "Signature Invalid";
			break;
		case PurchaseFailureReason.UserCancelled:
			purchaseFailedError = "User Cancelled";
			break;
		case PurchaseFailureReason.Unknown:
			purchaseFailedError = "Unknown";
			break;
		}

		if (unityStoreController != null) {
			unityStoreController.ConfirmPendingPurchase (product);
		}

		if (OnGHPurchaseFailed != null) {
			OnGHPurchaseFailed (product, purchaseFailedError);
		}

		if (purchaseInfoPanel != null && GladiatorShopWindows.Instance != null && GladiatorShopWindows.Instance.isActiveAndEnabled) {
			purchaseInfoPanel.SendMsgFailed (purchaseFailedError);
		}
	}

	/// <summary>
	/// Opens the shop windows.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void OpenShopWindows(ShopOpenModes mode, string source, GameOffer offer = null, string titleKey = null) {
		
		SegmentTypes value = SegmentsBoard.Instance.NewShop;

		switch (mode) {
		case ShopOpenModes.REGULAR:
			if (value == SegmentTypes.B) {
				GladiatorOffersShopWindows.Instance.Open (GladiatorOffersShopWindows.WindowStates.GETGLADIATOR);
			} else {
				GladiatorShopWindows.Instance.Open (source, true);
			}
			break;
		
		case ShopOpenModes.VIP:
			if (value == SegmentTypes.B) {
				GladiatorOffersShopWindows.Instance.Open (GladiatorOffersShopWindows.WindowStates.VIP);
			} else {
				GladiatorShopWindows.Instance.OpenSubscriptionWindowFromOutside (source, true);
			}
			break;

		case ShopOpenModes.OFFER:
			if (value != SegmentTypes.B) {
				GladiatorShopWindows.Instance.OpenOffersWindowFromOutside (source, offer, titleKey);
			}
			break;

		case ShopOpenModes.GEMS:
			if (value == SegmentTypes.B) {
				GladiatorOffersShopWindows.Instance.Open (GladiatorOffersShopWindows.WindowStates.HARDCOINS);
			} else {
				GladiatorShopWindows.Instance.Open (source, true);
			}
			break;
		}
	}

	public void CloseShopWindows() {
		
		GladiatorShopWindows.Instance.Close ();
	}

	/// <summary>
	/// Checks the productId provided is in the list of product Ids on a ShopItems list.
	/// </summary>
	/// <returns><c>true</c>, if product provided is is in our list, <c>false</c> otherwise.</returns>
	/// <param name="_productId">Product identifier.</param>
	public bool CheckIfProductIdIsOk(string _productId) {
		bool outcome = false;

		BravoShopItem.ShopItemStore storeType = BravoShopItem.ShopItemStore.ITUNES;
		#if UNITY_ANDROID || UNITY_EDITOR
		storeType = BravoShopItem.ShopItemStore.GOOGLE;
		#endif

		foreach (BravoShopItem item in ShopItems) {
			string itemProductId = item.GetProductId (storeType);
			if (itemProductId == _productId) {
				outcome = true;
				break;
			}
		}

		return outcome;
	}

	#endregion

	#region UNITY_CALLOUTS

	/// <summary>
	/// Raises the initialized event.
	/// </summary>
	/// <param name="controller">Controller.</param>
	/// <param name="extensions">Extensions.</param>
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions){

		unityStoreController = controller;
		unityStoreExtensionProvider = extensions;
	}

	/// <summary>
	/// Raises the initialize failed event.
	/// </summary>
	/// <param name="error">Error.</param>
	public void  OnInitializeFailed (InitializationFailureReason error){
	}

	/// <summary>
	/// Raises the purchase successfully event.
	/// </summary>
	/// <param name="_purchaseEvents">Purchase events.</param>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs _purchaseEvents) {

		BravoShopItem item;

		if (string.IsNullOrEmpty (currentProductInGameName)) {
			item = GetItemFromId (_purchaseEvents.purchasedProduct.definition.storeSpecificId);
		} else {
			item = GetItem (_purchaseEvents.purchasedProduct.definition.storeSpecificId);
		}

		string token = string.Empty;
		string transaction_id = string.Empty;
		string signature = string.Empty;
		DateTime subscriptionExpiryDate = new DateTime ();

		// Deserialize the JSON purchase receipt and get the signature and token
		var outter = (Dictionary<string,object>)Json.Deserialize(_purchaseEvents.purchasedProduct.receipt);
		if (outter != null) {
			string redeemStore = (string)outter["Store"];
			string redeemPayLoad = (string)outter["Payload"]; // For Android the payload cotains the json returned by the google store and its signature.
			if (Application.platform == RuntimePlatform.Android) {
				var packageDetailsFromReceipt = (Dictionary<string,object>)Json.Deserialize(redeemPayLoad);
				signature = (string)packageDetailsFromReceipt ["signature"];
				token = (string)packageDetailsFromReceipt ["json"];

			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				var sequenceBytes = System.Text.Encoding.UTF8.GetBytes(redeemPayLoad);
				var sequeceBase64 = System.Convert.ToBase64String(sequenceBytes);
				var sequeceBase64Bytes = System.Convert.FromBase64String(sequeceBase64);
				var sequeceBase64String = System.Text.Encoding.UTF8.GetString(sequeceBase64Bytes);
				token = sequeceBase64String;
			}
		}
			
		// Very simple security validation to compare if the data sent by google is authentic.
		bool validPurchase = true;
		CrossPlatformValidator stdPurchaseValidator = new CrossPlatformValidator (GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);		
		try {
			var result = stdPurchaseValidator.Validate (_purchaseEvents.purchasedProduct.receipt);

			IPurchaseReceipt productReceipt = null;
			int arrayPos = 0;
			if (!item.isSubcription) {
				arrayPos = 0;
			} else {
				arrayPos = result.Length - 1;
			}

			productReceipt = result [arrayPos];

			if (productReceipt != null) {
				GooglePlayReceipt googleReceipt = productReceipt as GooglePlayReceipt;
				if (googleReceipt != null) {
					transaction_id = googleReceipt.transactionID;
					subscriptionExpiryDate = googleReceipt.purchaseDate.AddMonths (1);
				} 

				bool haveValidProductId = false;
				haveValidProductId = CheckIfProductIdIsOk(productReceipt.productID);
				if (!haveValidProductId) {
					throw new IAPSecurityException (string.Format ("Product id: {0} isn't contained in our product list", productReceipt.productID));
				}
			} else {
				return PurchaseProcessingResult.Complete;
			}
		} catch (IAPSecurityException) {
			validPurchase = false;
		}

		if (string.IsNullOrEmpty (transaction_id)) {
			transaction_id = _purchaseEvents.purchasedProduct.transactionID;
		}

		if (purchaseInfoPanel != null) {
			purchaseInfoPanel.SendMsgSuccess ();
		}

		if (validPurchase) {	
			if (item.isSubcription) {
				ProcessSuscriptionPurchase (_purchaseEvents, token, item, signature, subscriptionExpiryDate, transaction_id);
			} else {
				ProcessValidPurchase (_purchaseEvents, token, item, signature, transaction_id);
			}

			return PurchaseProcessingResult.Complete;
		}

		return PurchaseProcessingResult.Pending;
	}

	/// <summary>
	/// Raises the purchase failed event.
	/// </summary>
	/// <param name="product">Product.</param>
	/// <param name="failureReason">Failure reason.</param>
	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason){

		if (purchaseInfoPanel != null) {
			purchaseInfoPanel.SendMsgSuccess ();
		}

		PurchaseFailed( product, failureReason);

	}
	
	#endregion
}

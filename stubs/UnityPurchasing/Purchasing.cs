// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Initialize lists the products the builder
// added; every purchase fails with PurchasingUnavailable. Only a test may let one purchase through, by calling
// UnityPurchasing.TestApproveNextPurchase(receipt) itself; the purchase then reaches ProcessPurchase carrying that receipt,
// where the game's own receipt check still applies (and rejects it: see CrossPlatformValidator). The prices the store
// lists are the setting UNITY_STORE_PRICES ("productId=price;..."), as a store console sets them; a product it does not
// name has an empty price.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	/// <summary>Store data of a product: its price as the store lists it.</summary>
	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }

		public ProductMetadata(string localizedPriceString)
		{
			this.localizedPriceString = localizedPriceString;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata(ListedPrice(definition.id));
			availableToPurchase = true;
		}

		/// <summary>The setting that lists the store's prices.</summary>
		public const string PricesVariable = "UNITY_STORE_PRICES";

		static string ListedPrice(string _id)
		{
			foreach (string entry in (Environment.GetEnvironmentVariable(PricesVariable) ?? string.Empty).Split(';'))
			{
				int equals = entry.IndexOf('=');
				if (equals > 0 && entry.Substring(0, equals) == _id)
				{
					return entry.Substring(equals + 1);
				}
			}
			return string.Empty;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> products;

		internal ProductCollection(List<Product> products)
		{
			this.products = products;
		}

		/// <summary>The product with this id or store id, or null.</summary>
		public Product WithID(string id)
		{
			foreach (Product p in products)
			{
				if (p.definition.id == id || p.definition.storeSpecificId == id)
				{
					return p;
				}
			}
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			foreach (ProductDefinition d in definitions)
			{
				if (d.id == id)
				{
					return this;
				}
			}
			definitions.Add(new ProductDefinition(id, id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static string approvedReceipt;

		/// <summary>Lists the builder's products and calls OnInitialized at once.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in builder.definitions)
			{
				products.Add(new Product(d));
			}
			StoreController controller = new StoreController(listener, new ProductCollection(products));
			listener.OnInitialized(controller, controller);
		}

		/// <summary>
		/// For tests only (the game never calls it): the next purchase does not fail but reaches ProcessPurchase with
		/// this receipt. The game's receipt validation still runs on it.
		/// </summary>
		public static void TestApproveNextPurchase(string receipt)
		{
			approvedReceipt = receipt;
		}

		internal static string TakeApprovedReceipt()
		{
			string receipt = approvedReceipt;
			approvedReceipt = null;
			return receipt;
		}

		sealed class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			int transactions;

			internal StoreController(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				string receipt = TakeApprovedReceipt();
				if (receipt == null)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
					return;
				}
				transactions++;
				product.receipt = receipt;
				product.transactionID = "test-transaction-" + transactions;
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void ConfirmPendingPurchase(Product product)
			{
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return (T)(object)this;
			}

			/// <summary>Nothing was bought, so nothing is restored.</summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				if (callback != null)
				{
					callback(false);
				}
			}
		}
	}
}

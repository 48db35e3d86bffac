// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in that answers unpaid: the store
// knows the configured products, and every purchase ends in OnPurchaseFailed (PaymentDeclined) on a
// later frame. Only a test's own call to UnityPurchasing.ApproveNextPurchaseForTest(productId) lets the
// single next purchase of that product reach ProcessPurchase, with a test receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }
	/// <summary>
	/// Empty in this stub, unlike Unity IAP, where the extension provider offers
	/// GetExtension&lt;T&gt;() for store-specific extensions.
	/// </summary>
	public interface IExtensionProvider { }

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
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		/// <summary>
		/// The purchasing modules are ignored in this stub, unlike Unity IAP, where they choose the
		/// store the configuration is built for.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!products.Any(p => p.id == id)) products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; }
		public ProductType type { get; }
	}

	/// <summary>The store stand-in knows no prices: the metadata is blank.</summary>
	public class ProductMetadata
	{
		public string localizedPriceString { get; } = "";
		public string localizedTitle { get; } = "";
		public string isoCurrencyCode { get; } = "";
		public decimal localizedPrice { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Always true in this stub, unlike Unity IAP, where a product the store did not return is
		/// not available to purchase.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		readonly Product[] products;
		internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToArray(); }
		public Product[] all { get { return products; } }
		public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		static readonly HashSet<string> approved = new HashSet<string>();

		/// <summary>Answers on a later frame: OnInitialized with the configured products, or OnInitializeFailed when there are none.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = builder.products.Select(d => new Product(d)).ToList();
			LaterDriver.Run(() => {
				if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(new Store(listener, new ProductCollection(products)), new Extensions());
			});
		}

		/// <summary>For tests only: the single next purchase of this product is paid.</summary>
		public static void ApproveNextPurchaseForTest(string productId) { approved.Add(productId); }

		class Extensions : IExtensionProvider { }

		class Store : IStoreController
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; }
			public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }
			public void InitiatePurchase(Product product)
			{
				bool paid = product != null && approved.Remove(product.definition.id);
				LaterDriver.Run(() => {
					if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
					if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
					product.transactionID = Guid.NewGuid().ToString("N");
					product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"test purchase\"}";
					// The returned PurchaseProcessingResult is ignored in this stub, unlike Unity
					// IAP, where Pending keeps the transaction open until ConfirmPendingPurchase.
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}

			/// <summary>Ends a pending transaction; the stand-in keeps nothing pending.</summary>
			public void ConfirmPendingPurchase(Product product) { }
		}
	}
}

// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension). There is no app store here: the store
// controller answers every purchase with a failure (unpaid); only a test's own call to Approve completes one.
// Receipts are never verified, so no subscription is ever reported as active.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum Result { True, False, Unsupported }

	public class ProductDefinition
	{
		public string id;

		public ProductDefinition(string id) { this.id = id; }
	}

	public class Product
	{
		public ProductDefinition definition;
		public string receipt;

		public Product(string id) { definition = new ProductDefinition(id); }
	}

	public class ProductCollection
	{
		private readonly List<Product> all;

		public ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }

		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;

		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	// The store of this machine: it knows the given products and declines every purchase.
	public class LocalStoreController : IStoreController, IExtensionProvider
	{
		private readonly IStoreListener listener;

		public ProductCollection products { get; }

		public LocalStoreController(IStoreListener listener, params string[] productIds)
		{
			this.listener = listener;
			products = new ProductCollection(productIds.Select(id => new Product(id)));
			listener.OnInitialized(this, this);
		}

		public void InitiatePurchase(string productId)
		{
			var product = products.WithID(productId);
			if (product == null) listener.OnPurchaseFailed(new Product(productId), PurchaseFailureReason.ProductUnavailable);
			else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		// For tests only: completes a purchase with the given receipt, as a store would.
		public PurchaseProcessingResult Approve(string productId, string receipt)
		{
			var product = products.WithID(productId);
			product.receipt = receipt;
			return listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}

	public class StoreSubscriptionInfoNotSupportedException : Exception
	{
		public StoreSubscriptionInfoNotSupportedException(string message) : base(message) { }
	}

	public class SubscriptionInfo
	{
		// No store verifies receipts here.
		public Result isSubscribed() => Result.False;
	}

	public class SubscriptionManager
	{
		private readonly Product product;

		public SubscriptionManager(Product product, string introPriceJson) { this.product = product; }

		public SubscriptionInfo getSubscriptionInfo()
		{
			var receipt = MiniJson.JsonDecode(product.receipt) as Dictionary<string, object>;
			string name = receipt != null && receipt.TryGetValue("Store", out var s) ? s as string : null;
			if (name != "GooglePlay" && name != "AppleAppStore")
				throw new StoreSubscriptionInfoNotSupportedException($"Store not supported: {name}");
			return new SubscriptionInfo();
		}
	}

	// JSON into Dictionary<string, object> / List<object> / string / long / double / bool / null.
	public static class MiniJson
	{
		public static object JsonDecode(string json)
		{
			try { return Convert(JToken.Parse(json)); }
			catch (Exception) { return null; }
		}

		private static object Convert(JToken token)
		{
			switch (token)
			{
				case JObject obj: return obj.Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JArray array: return array.Select(Convert).ToList();
				case JValue value: return value.Value;
				default: return null;
			}
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	internal class NamespaceMarker { }
}

// Stand-in for the engine's in-app purchasing with an app-store stand-in: Initialize answers at
// once with the builder's products, each priced; a purchase is never paid (OnPurchaseFailed).
// Only UnityPurchasing.CompletePurchase, for tests alone, completes one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { } // the stand-in store never fails to start

	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	// A product's id in each store.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
		public void Add(string id, string store) { ids.Add(new KeyValuePair<string, string>(store, id)); }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		/// <summary>
		/// The module argument is ignored and a new empty builder is returned; in the engine the
		/// modules passed here configure the builder.
		/// </summary>
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// The type and the store ids are ignored, and only the id and a made-up price are kept; in
		/// the engine both go into the product's definition and the price comes from the store.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// Stand-in prices: 0.99, 1.99, 2.99, ... US dollars in the order added.
			products.Add(new Product(id, products.Count + 0.99m));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		public string localizedPriceString { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get; }

		internal Product(string id, decimal price)
		{
			definition = new ProductDefinition { id = id };
			metadata = new ProductMetadata
			{
				localizedPrice = price,
				localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture),
				isoCurrencyCode = "USD"
			};
			// Every product is always available in this stub; in the engine this depends on what
			// the store reports.
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(Product[] products) { all = products; }
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public static class UnityPurchasing
	{
		static Store store;

		class Store : IStoreController, IExtensionProvider
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product)
			{
				Console.WriteLine("store: " + product.definition.id + " " + product.metadata.localizedPriceString + " not paid");
				// The listener is answered within this call; in the engine the purchase result
				// comes back later.
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			store = new Store { listener = listener, products = new ProductCollection(builder.products.ToArray()) };
			Console.WriteLine("store: ready with " + store.products.all.Length + " products");
			listener.OnInitialized(store, store);
		}

		// Stand-in only, for tests alone: the store completes a paid purchase of the product with
		// this id, answering the listener of the last Initialize with ProcessPurchase.
		public static PurchaseProcessingResult CompletePurchase(string productId)
		{
			Product product = store?.products.WithID(productId);
			if (product == null) throw new InvalidOperationException("store: no product " + productId);
			Console.WriteLine("store: " + productId + " " + product.metadata.localizedPriceString + " paid");
			return store.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}

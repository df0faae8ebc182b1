/*
 * Sells four consumable gem packs through Unity IAP and credits them to the player. Start
 * registers the products, records a checksum of the package quantities, then starts store
 * initialization. The store answers through OnInitialized, which keeps the controller in static
 * fields and copies localized prices into the gem packages. BuyProductID recomputes the checksum
 * before it starts a purchase, and the purchasing flag blocks a second purchase until
 * ProcessPurchase or OnPurchaseFailed clears it. ProcessPurchase adds gems, saves, and raises the
 * per-pack and total purchase counters that the inventory later checks against each other.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using UnityEngine.Events;
using UnityEngine.Analytics;

public class InAppPurchases : MonoBehaviour, IStoreListener {
	/// <summary>
	/// Set only by the store callbacks, so it stays false until initialization finishes, and it
	/// goes back to false if initialization fails.
	/// </summary>
	[NonSerialized] public bool storeReady = false;
	/// <summary>
	/// Static, so the controller outlives this component; a later instance's Start skips
	/// initialization while it is set.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;
	/// <summary>
	/// Guards against starting a second purchase while one is in flight.
	/// </summary>
	private bool purchasing = false;
	/// <summary>
	/// Holds the checksum taken in Start, which BuyProductID compares against.
	/// </summary>
	private string gemsStoreValdiation = "n/a";

	// Use this for initialization
	void Start () {
		
		if (m_StoreController == null) {
			if (IsInitialized()) {
				return;
			}
			// Each product gets one ID per store; the first argument to AddProduct is the
			// store-neutral ID that the rest of this class matches on.
			ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
			builder.AddProduct ("gemsPack1", ProductType.Consumable, new IDs {
				{ "com.Normemex.JunoJump.GemsPack1", "AppleAppStore" }, 
				{ "com.normemex.junojump.gemspack1", "GooglePlay" }
			});
			builder.AddProduct ("gemsPack2", ProductType.Consumable, new IDs {
				{ "com.Normemex.JunoJump.GemsPack2", "AppleAppStore" }, 
				{ "com.normemex.junojump.gemspack2", "GooglePlay" }
			});
			builder.AddProduct ("gemsPack3", ProductType.Consumable, new IDs {
				{ "com.Normemex.JunoJump.GemsPack3", "AppleAppStore" }, 
				{ "com.normemex.junojump.gemspack3", "GooglePlay" }
			});
			builder.AddProduct ("gemsPack4", ProductType.Consumable, new IDs {
				{ "com.Normemex.JunoJump.GemsPack4", "AppleAppStore" }, 
				{ "com.normemex.junojump.gemspack4", "GooglePlay" }
			});
			Gems gemsStore = Pipeline.instance.gems;
			// "n0" formats with group separators and no decimals in the current culture, so
			// quantities 100, 550 and 1200 give "100, 550, 1,200;" under an English culture.
			// BuyProductID must build the string the same way for the checksums to match. Only
			// packages 1 to 3 enter the checksum.
			gemsStoreValdiation = Crypto.Md5Sum(
				gemsStore.package1.quantityValue.ToString("n0") + ", " + 
				gemsStore.package2.quantityValue.ToString("n0") + ", " + 
				gemsStore.package3.quantityValue.ToString("n0") + ";"
			);
			// Initialization is asynchronous; the store later calls OnInitialized or
			// OnInitializeFailed on this object.
			UnityPurchasing.Initialize (this, builder);
		}
	}
	private bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		storeReady = true;
		// Prices are known only once the store has product metadata, so they are copied here.
		updatePrices();
	}
	public void OnInitializeFailed(InitializationFailureReason error) {
		storeReady = false;
	}
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		purchasing = false;
	}
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		// Cleared on entry, so any delivered purchase frees the flag, including one the store
		// replays at startup.
		purchasing = false;
		if (string.Equals (args.purchasedProduct.definition.id, "gemsPack1", StringComparison.Ordinal)) {
			// The gem credit is saved before the effect and analytics calls, so it persists even
			// if a later step throws.
			Pipesession.instance.career.gems.Value += Pipeline.instance.gems.package1.quantityValue;
			Pipeline.instance.saveManager.save ();
			Pipeline.instance.gems.gemEmit(
				Pipeline.instance.gems.package1.quantityValue
			);
			Analytics.Transaction (
				args.purchasedProduct.definition.id,
				args.purchasedProduct.metadata.localizedPrice,
				args.purchasedProduct.metadata.isoCurrencyCode
			);
			// Both counters rise together, which keeps Anal_Purchases equal to the sum of the four
			// pack counters, the rule Inventory.validate enforces; the second save persists them.
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_GemsPack1)._int++;
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_Purchases)._int += 1;
			Pipeline.instance.saveManager.save ();
		}

		else if (string.Equals (args.purchasedProduct.definition.id, "gemsPack2", StringComparison.Ordinal)) {
			Pipesession.instance.career.gems.Value += Pipeline.instance.gems.package2.quantityValue;
			Pipeline.instance.saveManager.save ();
			Pipeline.instance.gems.gemEmit(
				Pipeline.instance.gems.package2.quantityValue
			);
			Analytics.Transaction (
				args.purchasedProduct.definition.id,
				args.purchasedProduct.metadata.localizedPrice,
				args.purchasedProduct.metadata.isoCurrencyCode
			);
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_GemsPack2)._int++;
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_Purchases)._int += 1;
			Pipeline.instance.saveManager.save ();
		}

		else if (string.Equals (args.purchasedProduct.definition.id, "gemsPack3", StringComparison.Ordinal)) {
			Pipesession.instance.career.gems.Value += Pipeline.instance.gems.package3.quantityValue;
			Pipeline.instance.saveManager.save ();
			Pipeline.instance.gems.gemEmit(
				Pipeline.instance.gems.package3.quantityValue
			);
			Analytics.Transaction (
				args.purchasedProduct.definition.id,
				args.purchasedProduct.metadata.localizedPrice,
				args.purchasedProduct.metadata.isoCurrencyCode
			);
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_GemsPack3)._int++;
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_Purchases)._int += 1;
			Pipeline.instance.saveManager.save ();
		}

		else if (string.Equals (args.purchasedProduct.definition.id, "gemsPack4", StringComparison.Ordinal)) {
			Pipesession.instance.career.gems.Value += Pipeline.instance.gems.package4.quantityValue;
			Pipeline.instance.saveManager.save ();
			Pipeline.instance.gems.gemEmit(
				Pipeline.instance.gems.package4.quantityValue
			);
			Analytics.Transaction (
				args.purchasedProduct.definition.id,
				args.purchasedProduct.metadata.localizedPrice,
				args.purchasedProduct.metadata.isoCurrencyCode
			);
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_GemsPack4)._int++;
			Pipesession.instance.inventory.get (Inventory.ItemName.Anal_Purchases)._int += 1;
			Pipeline.instance.saveManager.save ();
		}
		// Complete is returned for every ID, including unmatched ones, so the store does not
		// deliver the purchase again.
		return PurchaseProcessingResult.Complete;
	}
	/// <summary>
	/// Does nothing when the store is not ready or a purchase is pending. Any exception is caught
	/// and dropped, so the caller gets no sign of failure.
	/// </summary>
	public void BuyProductID(string productId) {
		try {
			if (IsInitialized() && !purchasing) {
				Gems gemsStore = Pipeline.instance.gems;
				string checkVal = Crypto.Md5Sum(
					gemsStore.package1.quantityValue.ToString("n0") + ", " + 
					gemsStore.package2.quantityValue.ToString("n0") + ", " + 
					gemsStore.package3.quantityValue.ToString("n0") + ";"
				);
				// On a match, the purchase starts only if the store knows the product and offers
				// it; a null or unavailable product leaves purchasing false.
				if (string.Equals(checkVal, gemsStoreValdiation, StringComparison.Ordinal)) {
					Product product = m_StoreController.products.WithID(productId);
					if (product != null && product.availableToPurchase) {
						purchasing = true;
						m_StoreController.InitiatePurchase(product);
					}
				}
				else {
					// On a mismatch, the controller is dropped and purchasing stays set, so
					// IsInitialized returns false and every later call here returns at once. The
					// stored checksum is hashed again and no longer equals a freshly computed one.
					purchasing = true;
					m_StoreController = null;
					gemsStoreValdiation = Crypto.Md5Sum(gemsStoreValdiation);
				}
			}
		}
		catch (Exception) {}
	}
	/// <summary>
	/// Copies each known product's localized price string into its gem package. IDs outside the
	/// four packs are ignored, and nothing happens before initialization.
	/// </summary>
	public void updatePrices () {
		if (IsInitialized ()) {
			foreach (var p in m_StoreController.products.all) {
				if (string.Equals (p.definition.id, "gemsPack1", StringComparison.Ordinal)) {
					Pipeline.instance.gems.package1.priceValue = p.metadata.localizedPriceString;
				} else if (string.Equals (p.definition.id, "gemsPack2", StringComparison.Ordinal)) {
					Pipeline.instance.gems.package2.priceValue = p.metadata.localizedPriceString;
				} else if (string.Equals (p.definition.id, "gemsPack3", StringComparison.Ordinal)) {
					Pipeline.instance.gems.package3.priceValue = p.metadata.localizedPriceString;
				} else if (string.Equals (p.definition.id, "gemsPack4", StringComparison.Ordinal)) {
					Pipeline.instance.gems.package4.priceValue = p.metadata.localizedPriceString;
				}
			}
		}
	}
}

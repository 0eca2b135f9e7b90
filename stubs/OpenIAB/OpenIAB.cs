// Stands in for the OpenIAB (OnePF) Unity plug-in: OpenIAB, Options, Inventory, Purchase and OpenIABEventManager's
// events, what a store script (the game's "StoreController") needs. There is no store here and nobody pays:
// every purchase fails as unpaid (purchaseFailedEvent) unless a test's own call OpenIAB.SetPaid(sku) has paid for
// that one purchase. Answers come on the next frame, through the events, as the plug-in's do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class Options
	{
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}

	public class Purchase
	{
		public string Sku, OrderId, DeveloperPayload, Token, AppstoreName;
		public long PurchaseTime;
	}

	public class Inventory
	{
		readonly List<Purchase> purchases;
		public Inventory(List<Purchase> purchases) { this.purchases = purchases; }
		public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchases); }
		public Purchase GetPurchase(string sku) { return purchases.Find(p => p.Sku == sku); }
		public bool HasPurchase(string sku) { return GetPurchase(sku) != null; }
	}

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventoryOk(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
		internal static void InventoryFailed(string e) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(e); }
		internal static void PurchaseOk(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(int code, string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, e); }
		internal static void ConsumeOk(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
	}

	public static class OpenIAB
	{
		// Google Play billing response codes
		const int Error = 6, ItemAlreadyOwned = 7;
		static bool initialized;
		static readonly List<Purchase> owned = new List<Purchase>();
		static readonly List<string> paid = new List<string>();
		static int orders;

		// Host side (not the plug-in's): pays for the next purchase of this sku.
		public static void SetPaid(string sku) { paid.Add(sku); }

		// Host side (not the plug-in's): a fresh phone (tests).
		public static void Reset()
		{
			initialized = false;
			owned.Clear();
			paid.Clear();
		}

		public static void init(Options options)
		{
			initialized = true;
			SdkCallbacks.Later(OpenIABEventManager.BillingSupported);
		}

		public static void queryInventory()
		{
			SdkCallbacks.Later(delegate {
				if (!initialized) OpenIABEventManager.InventoryFailed("Billing service is not initialized (OpenIAB.init)");
				else OpenIABEventManager.InventoryOk(new Inventory(owned));
			});
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			SdkCallbacks.Later(delegate {
				if (!initialized) OpenIABEventManager.PurchaseFailed(Error, "Billing service is not initialized (OpenIAB.init)");
				else if (owned.Exists(p => p.Sku == sku)) OpenIABEventManager.PurchaseFailed(ItemAlreadyOwned, "Item already owned: " + sku);
				else if (!paid.Remove(sku))
				{
					Debug.Log("[OpenIAB] purchase of " + sku + " not paid");
					OpenIABEventManager.PurchaseFailed(Error, "Payment not completed: " + sku + " is unpaid");
				}
				else
				{
					var p = new Purchase { Sku = sku, OrderId = "GPA.local." + (++orders), DeveloperPayload = developerPayload,
						Token = Guid.NewGuid().ToString("N"), AppstoreName = "com.google.play",
						PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
					owned.Add(p);
					Debug.Log("[OpenIAB] purchased " + sku + " (" + p.OrderId + ")");
					OpenIABEventManager.PurchaseOk(p);
				}
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			SdkCallbacks.Later(delegate {
				if (purchase != null && owned.Remove(purchase)) OpenIABEventManager.ConsumeOk(purchase);
				else OpenIABEventManager.ConsumeFailed("Item not owned: " + (purchase == null ? "null" : purchase.Sku));
			});
		}
	}
}

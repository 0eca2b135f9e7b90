// Stands in for the OpenIAB (OnePF) Unity plug-in: OpenIAB, Options, Purchase and OpenIABEventManager's
// purchaseSucceededEvent, what a store script (the game's "StoreController") needs. There is no store here and nobody
// pays: every purchase fails as unpaid (printed only, as the game listens to no failure) unless a test's own call
// OpenIAB.SetPaid(sku) has paid for that one purchase. Answers come on the next frame, as the plug-in's do.
// queryInventory answers nothing: the game listens to no inventory event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class Options
	{
	}

	public class Purchase
	{
		public string Sku;
	}

	public static class OpenIABEventManager
	{
		public static event Action<Purchase> purchaseSucceededEvent;

		internal static void PurchaseOk(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	}

	public static class OpenIAB
	{
		static bool initialized;
		static readonly List<Purchase> owned = new List<Purchase>();
		static readonly List<string> paid = new List<string>();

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
		}

		public static void queryInventory()
		{
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			SdkCallbacks.Later(delegate {
				if (!initialized) Debug.Log("[OpenIAB] purchase of " + sku + " refused: OpenIAB.init has not run");
				else if (owned.Exists(p => p.Sku == sku)) Debug.Log("[OpenIAB] purchase of " + sku + " refused: the last one is not consumed yet");
				else if (!paid.Remove(sku)) Debug.Log("[OpenIAB] purchase of " + sku + " not paid");
				else
				{
					var p = new Purchase { Sku = sku };
					owned.Add(p);
					Debug.Log("[OpenIAB] purchased " + sku);
					OpenIABEventManager.PurchaseOk(p);
				}
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			SdkCallbacks.Later(delegate { owned.Remove(purchase); });
		}
	}
}

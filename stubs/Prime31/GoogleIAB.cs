// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo).
// Billing is supported and the SKUs asked for are listed, but there is no payment here: every purchase answers
// purchaseFailedEvent. Only a test's own call, GoogleIABManager.TestCompletePurchase(sku), makes a purchase succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public partial class GooglePurchase
	{
		public string productId;

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId;
		}
	}

	public partial class GoogleSkuInfo
	{
		public string productId;
		public string description;
		public string price;

		public override string ToString()
		{
			return "<GoogleSkuInfo> productId: " + productId + ", description: " + description + ", price: " + price;
		}
	}

	public static partial class GoogleIABManager
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static Action<GooglePurchase> purchaseSucceededEvent;
		public static Action<string, int> purchaseFailedEvent;
		public static Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static Action<string> consumePurchaseFailedEvent;

		// For tests only: the store reports the purchase of sku as paid (it is then owned until consumed).
		public static void TestCompletePurchase(string sku)
		{
			GooglePurchase purchase = new GooglePurchase();
			purchase.productId = sku;
			GoogleIAB.owned[sku] = purchase;
			if (purchaseSucceededEvent != null)
				purchaseSucceededEvent(purchase);
		}
	}

	public static partial class GoogleIAB
	{
		// Google's response code BILLING_UNAVAILABLE.
		const int BillingUnavailable = 3;

		// Purchases made (by TestCompletePurchase) and not consumed yet, by SKU.
		internal static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

		public static void init(string publicKey)
		{
			Debug.Log("GoogleIAB.init");
			if (GoogleIABManager.billingSupportedEvent != null)
				GoogleIABManager.billingSupportedEvent();
		}

		// Lists each SKU asked for (no price is known here) and the purchases owned.
		public static void queryInventory(string[] skus)
		{
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				GoogleSkuInfo info = new GoogleSkuInfo();
				info.productId = sku;
				info.description = sku;
				info.price = string.Empty;
				infos.Add(info);
			}
			if (GoogleIABManager.queryInventorySucceededEvent != null)
				GoogleIABManager.queryInventorySucceededEvent(new List<GooglePurchase>(owned.Values), infos);
		}

		public static void purchaseProduct(string sku)
		{
			Debug.Log("GoogleIAB.purchaseProduct " + sku + ": no payment here");
			if (GoogleIABManager.purchaseFailedEvent != null)
				GoogleIABManager.purchaseFailedEvent("Billing unavailable: no payment can be made", BillingUnavailable);
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase;
			if (owned.TryGetValue(sku, out purchase))
			{
				owned.Remove(sku);
				if (GoogleIABManager.consumePurchaseSucceededEvent != null)
					GoogleIABManager.consumePurchaseSucceededEvent(purchase);
			}
			else if (GoogleIABManager.consumePurchaseFailedEvent != null)
				GoogleIABManager.consumePurchaseFailedEvent("Item not owned: " + sku);
		}
	}

	public static partial class Utils
	{
		public static void logObject(object obj)
		{
			System.Collections.IEnumerable items = obj as System.Collections.IEnumerable;
			if (items == null || obj is string)
			{
				Debug.Log(obj == null ? "null" : obj.ToString());
				return;
			}
			foreach (object item in items)
				Debug.Log(item == null ? "null" : item.ToString());
		}
	}
}

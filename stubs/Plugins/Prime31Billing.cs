// Stand-in for the Prime31 Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): answers as a store with nothing bought — billing supported, the inventory holds no purchases, every purchase is cancelled; answers arrive as events on a later frame, as the plug-in's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
	}

	public static class GoogleIAB
	{
		/// <summary>Purchases the store holds for this user. Always empty unless a test adds one itself.</summary>
		public static readonly List<GooglePurchase> ownedPurchases = new List<GooglePurchase>();

		/// <summary>Every product id passed to purchaseProduct, in order.</summary>
		public static readonly List<string> purchaseRequests = new List<string>();

		public static void init(string publicKey)
		{
			GoogleIABManager.Answer(() => GoogleIABManager.RaiseBillingSupported());
		}

		public static void enableLogging(bool shouldEnable) { }

		public static void setAutoVerifySignatures(bool shouldVerify) { }

		public static void unbindService() { }

		public static void queryInventory(string[] skus)
		{
			var found = ownedPurchases.Where(p => skus.Contains(p.productId)).ToList();
			GoogleIABManager.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(found, new List<GoogleSkuInfo>()));
		}

		/// <summary>Never bought here: the request ends as cancelled by the user (-1005).</summary>
		public static void purchaseProduct(string sku)
		{
			purchaseRequests.Add(sku);
			GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseFailed("User canceled.", -1005));
		}

		public static void consumeProduct(string sku)
		{
			var owned = ownedPurchases.FirstOrDefault(p => p.productId == sku);
			if (owned != null)
			{
				ownedPurchases.Remove(owned);
				GoogleIABManager.Answer(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(owned));
			}
			else
			{
				GoogleIABManager.Answer(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
			}
		}
	}

	/// <summary>Delivers the store's answers as events in Update, on the frame loop.</summary>
	public class GoogleIABManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		static GoogleIABManager instance;
		static readonly Queue<Action> answers = new Queue<Action>();

		internal static void Answer(Action a)
		{
			if (instance == null)
			{
				var go = new GameObject("GoogleIABManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GoogleIABManager>();
				answers.Clear();
			}
			answers.Enqueue(a);
		}

		internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
		internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
		internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }

		void Update()
		{
			while (answers.Count > 0) answers.Dequeue()();
		}
	}
}

// Stand-in for the Amazon In-App Purchasing plugin for Android: AmazonIAP, the calls, and AmazonIAPManager,
// the receiver object (GameObject "AmazonIAPManager") whose static events carry the Amazon store's
// answers, with AmazonItem and AmazonReceipt. The Amazon store is not here: an item data request fails, and
// every purchase request is answered unpaid, with purchaseFailedEvent, unless the test itself has called
// AmazonIAP.TestMarkNextPurchasePaid for that sku; no setting or start-up switch makes a purchase paid.
// Answers to the code's calls reach the receiver on its next Update, as the device's messages would;
// nothing is raised without a call.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] items)
	{
		TestItemDataRequests.Add(items);
		AmazonIAPManager.Answer(delegate { AmazonIAPManager.RaiseItemDataRequestFailed(); });
	}

	public static void initiatePurchaseRequest(string sku)
	{
		TestPurchaseRequests.Add(sku);
		if (paidMarks.Remove(sku))
		{
			AmazonReceipt receipt = new AmazonReceipt { sku = sku };
			AmazonIAPManager.Answer(delegate { AmazonIAPManager.RaisePurchaseSuccessful(receipt); });
		}
		else
		{
			AmazonIAPManager.Answer(delegate { AmazonIAPManager.RaisePurchaseFailed(); });
		}
	}

	// ---- for tests

	static readonly List<string> paidMarks = new List<string>();

	/// <summary>The skus of every item data request, oldest first.</summary>
	public static readonly List<string[]> TestItemDataRequests = new List<string[]>();

	/// <summary>Every sku a purchase was requested for, oldest first.</summary>
	public static readonly List<string> TestPurchaseRequests = new List<string>();

	/// <summary>The next purchase request for this sku is answered paid (purchaseSuccessfulEvent with its
	/// receipt), once. Each call marks one purchase.</summary>
	public static void TestMarkNextPurchasePaid(string sku)
	{
		paidMarks.Add(sku);
	}

	/// <summary>Forgets requests, marks and undelivered answers and drops every event subscriber, as a new
	/// run of the program starts.</summary>
	public static void TestReset()
	{
		paidMarks.Clear();
		TestItemDataRequests.Clear();
		TestPurchaseRequests.Clear();
		AmazonIAPManager.ClearAll();
	}
}

/// <summary>An item the store offers; the code only keeps them.</summary>
public class AmazonItem
{
}

/// <summary>The store's proof of a purchase.</summary>
public class AmazonReceipt
{
	public string sku;

	public override string ToString()
	{
		return "AmazonReceipt(sku: " + sku + ")";
	}
}

public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	static readonly Queue<Action> answers = new Queue<Action>();

	internal static void Answer(Action answer) { answers.Enqueue(answer); }

	// Delivers the answers to the calls made so far.
	void Update()
	{
		while (answers.Count > 0) answers.Dequeue()();
	}

	internal static void RaiseItemDataRequestFailed() { Action h = itemDataRequestFailedEvent; if (h != null) h(); }
	internal static void RaisePurchaseFailed() { Action h = purchaseFailedEvent; if (h != null) h(); }
	internal static void RaisePurchaseSuccessful(AmazonReceipt receipt) { Action<AmazonReceipt> h = purchaseSuccessfulEvent; if (h != null) h(receipt); }

	internal static void ClearAll()
	{
		answers.Clear();
		itemDataRequestFailedEvent = null;
		itemDataRequestFinishedEvent = null;
		purchaseFailedEvent = null;
		purchaseSuccessfulEvent = null;
		purchaseUpdatesRequestFailedEvent = null;
		purchaseUpdatesRequestSuccessfulEvent = null;
		onSdkAvailableEvent = null;
		onGetUserIdResponseEvent = null;
	}
}

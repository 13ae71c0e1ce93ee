// Stand-in for the Google Play In-App Billing plugin for Android (Prime31): IABAndroid, the calls, and
// IABAndroidManager, the receiver object (GameObject "IABAndroidManager") whose static events carry Google
// Play's answers. Google Play is not here: every purchase request is answered unpaid, with
// purchaseFailedEvent, unless the test itself has called IABAndroid.TestMarkNextPurchasePaid for that
// product; no setting or start-up switch makes a purchase paid. Answers to the code's calls reach the
// receiver on its next Update, as the device's messages would (while a test keeps the player in Google Play's
// dialog, TestPlayerInDialog, they wait); nothing is raised without a call.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid
{
	public static void init(string publicKey)
	{
		TestPublicKey = publicKey;
		IABAndroidManager.Answer(delegate { IABAndroidManager.RaiseBillingSupported(true); });
	}

	public static void purchaseProduct(string productId)
	{
		TestPurchaseRequests.Add(productId);
		if (paidMarks.Remove(productId))
		{
			IABAndroidManager.Answer(delegate { IABAndroidManager.RaisePurchaseSucceeded(productId, string.Empty); });
		}
		else
		{
			IABAndroidManager.Answer(delegate { IABAndroidManager.RaisePurchaseFailed(productId, string.Empty); });
		}
	}

	// ---- for tests

	static readonly List<string> paidMarks = new List<string>();

	/// <summary>The key init was given, or null.</summary>
	public static string TestPublicKey { get; private set; }

	/// <summary>While true, answers wait, as while the player is still in Google Play's purchase dialog.</summary>
	public static bool TestPlayerInDialog;

	/// <summary>Every product id a purchase was requested for, oldest first.</summary>
	public static readonly List<string> TestPurchaseRequests = new List<string>();

	/// <summary>The next purchase request for this product is answered paid (purchaseSucceededEvent), once.
	/// Each call marks one purchase.</summary>
	public static void TestMarkNextPurchasePaid(string productId)
	{
		paidMarks.Add(productId);
	}

	/// <summary>Forgets requests, marks and undelivered answers and drops every event subscriber, as a new
	/// run of the program starts.</summary>
	public static void TestReset()
	{
		paidMarks.Clear();
		TestPlayerInDialog = false;
		TestPublicKey = null;
		TestPurchaseRequests.Clear();
		IABAndroidManager.ClearAll();
	}
}

public class IABAndroidManager : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSignatureVerifiedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string, string> confirmationFailedEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action<string, string> purchaseRefundedEvent;
	public static event Action<string, string> purchaseFailedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	static readonly Queue<Action> answers = new Queue<Action>();

	internal static void Answer(Action answer) { answers.Enqueue(answer); }

	// Delivers the answers to the calls made so far.
	void Update()
	{
		while (!IABAndroid.TestPlayerInDialog && answers.Count > 0) answers.Dequeue()();
	}

	internal static void RaiseBillingSupported(bool supported) { Action<bool> h = billingSupportedEvent; if (h != null) h(supported); }
	internal static void RaisePurchaseSucceeded(string productId, string payload) { Action<string, string> h = purchaseSucceededEvent; if (h != null) h(productId, payload); }
	internal static void RaisePurchaseFailed(string productId, string payload) { Action<string, string> h = purchaseFailedEvent; if (h != null) h(productId, payload); }

	internal static void ClearAll()
	{
		answers.Clear();
		billingSupportedEvent = null;
		purchaseSignatureVerifiedEvent = null;
		purchaseSucceededEvent = null;
		confirmationFailedEvent = null;
		purchaseCancelledEvent = null;
		purchaseRefundedEvent = null;
		purchaseFailedEvent = null;
		transactionsRestoredEvent = null;
		transactionRestoreFailedEvent = null;
	}
}

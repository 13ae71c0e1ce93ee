// Stand-in for the W3i publisher SDK (namespace SmartLib): the offer wall and featured offer, where the
// player earns the game's currency by completing offers, and the balance of what was earned.
// W3iPublisherBinding holds the calls and W3iPublisherManager is the receiver object (GameObject
// "W3iPublisherManager") whose static events carry the SDK's answers. The SDK's servers are not here:
// initialize succeeds unless a test makes the next one fail; the offer wall and featured offer show nothing;
// what the player earns on them is given by the test (TestEarnCurrency), and a balance request answers with
// what was earned since the last one (each amount is reported once, as the game adds it to the player's
// purse). Answers to the code's calls reach the receiver on its next Update, as the device's messages
// would; nothing is raised without a call.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SmartLib
{
	public static class W3iPublisherBinding
	{
		public static void initialize(int appId, string appName, string publisherId, string packageName, bool enableLogging)
		{
			TestInitializeCalls++;
			TestAppId = appId;
			TestAppName = appName;
			TestPublisherId = publisherId;
			TestPackageName = packageName;
			string error = failNextInitialize;
			failNextInitialize = null;
			if (error == null)
				W3iPublisherManager.Answer(delegate { W3iPublisherManager.RaiseInitialized(); });
			else
				W3iPublisherManager.Answer(delegate { W3iPublisherManager.RaiseInitializeFailed(error); });
		}

		public static void showOfferWall()
		{
			TestOfferWallShown++;
		}

		public static void showFeaturedOffer()
		{
			TestFeaturedOfferShown++;
		}

		public static void solicitAppUpdate()
		{
			TestAppUpdateSolicited++;
		}

		/// <summary>Answered with balancesReceivedEvent: a list of Hashtables (id, externalCurrencyId,
		/// amount, displayName), one per currency earned since the last request.</summary>
		public static void requestBalances()
		{
			TestBalanceRequests++;
			string error = failNextBalanceRequest;
			failNextBalanceRequest = null;
			if (error != null)
			{
				W3iPublisherManager.Answer(delegate { W3iPublisherManager.RaiseBalanceRequestFailed(error); });
				return;
			}
			ArrayList balances = new ArrayList();
			foreach (Hashtable balance in earned) balances.Add(balance);
			earned.Clear();
			W3iPublisherManager.Answer(delegate { W3iPublisherManager.RaiseBalancesReceived(balances); });
		}

		// ---- for tests

		static readonly List<Hashtable> earned = new List<Hashtable>();
		static string failNextInitialize;
		static string failNextBalanceRequest;

		public static int TestInitializeCalls { get; private set; }
		public static int TestAppId { get; private set; }
		public static string TestAppName { get; private set; }
		public static string TestPublisherId { get; private set; }
		public static string TestPackageName { get; private set; }
		public static int TestOfferWallShown { get; private set; }
		public static int TestFeaturedOfferShown { get; private set; }
		public static int TestAppUpdateSolicited { get; private set; }
		public static int TestBalanceRequests { get; private set; }

		/// <summary>The player earns `amount` of the currency named `displayName` on the offer wall; the next
		/// balance request reports it.</summary>
		public static void TestEarnCurrency(string displayName, int amount)
		{
			foreach (Hashtable balance in earned)
			{
				if ((string)balance["displayName"] == displayName)
				{
					balance["amount"] = (int)balance["amount"] + amount;
					return;
				}
			}
			Hashtable added = new Hashtable();
			added["id"] = earned.Count + 1;
			added["externalCurrencyId"] = displayName;
			added["amount"] = amount;
			added["displayName"] = displayName;
			earned.Add(added);
		}

		/// <summary>The next initialize is answered with initializeFailedEvent(error).</summary>
		public static void TestFailNextInitialize(string error)
		{
			failNextInitialize = error;
		}

		/// <summary>The next balance request is answered with balanceRequestFailedEvent(error); what was
		/// earned stays for the request after it.</summary>
		public static void TestFailNextBalanceRequest(string error)
		{
			failNextBalanceRequest = error;
		}

		/// <summary>Forgets every call, earning and undelivered answer and drops every event subscriber, as a
		/// new run of the program starts.</summary>
		public static void TestReset()
		{
			earned.Clear();
			failNextInitialize = null;
			failNextBalanceRequest = null;
			TestInitializeCalls = 0;
			TestAppId = 0;
			TestAppName = null;
			TestPublisherId = null;
			TestPackageName = null;
			TestOfferWallShown = 0;
			TestFeaturedOfferShown = 0;
			TestAppUpdateSolicited = 0;
			TestBalanceRequests = 0;
			W3iPublisherManager.ClearAll();
		}
	}

	public class W3iPublisherManager : MonoBehaviour
	{
		public static event Action initializedEvent;
		public static event Action<string> initializeFailedEvent;
		public static event Action<ArrayList> balancesReceivedEvent;
		public static event Action<string> balanceRequestFailedEvent;

		static readonly Queue<Action> answers = new Queue<Action>();

		internal static void Answer(Action answer) { answers.Enqueue(answer); }

		// Delivers the answers to the calls made so far.
		void Update()
		{
			while (answers.Count > 0) answers.Dequeue()();
		}

		internal static void RaiseInitialized() { Action h = initializedEvent; if (h != null) h(); }
		internal static void RaiseInitializeFailed(string error) { Action<string> h = initializeFailedEvent; if (h != null) h(error); }
		internal static void RaiseBalancesReceived(ArrayList balances) { Action<ArrayList> h = balancesReceivedEvent; if (h != null) h(balances); }
		internal static void RaiseBalanceRequestFailed(string error) { Action<string> h = balanceRequestFailedEvent; if (h != null) h(error); }

		internal static void ClearAll()
		{
			answers.Clear();
			initializedEvent = null;
			initializeFailedEvent = null;
			balancesReceivedEvent = null;
			balanceRequestFailedEvent = null;
		}
	}
}

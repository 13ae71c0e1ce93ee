using System;
using System.Collections.Generic;
using System.IO;
using EvbeNia;
using SmartLib;
using UnityEngine;
using Xunit;

/// <summary>The services on Android as LgCore creates them (purchasing, the Etcetera dialogs, the offer wall,
/// video ads, leaderboards), answered through the plugin stand-ins as the device and the player would.</summary>
public class ServicesTests : IDisposable
{
	readonly Harness game = new Harness();

	public void Dispose() { game.Dispose(); }

	/// <summary>Init's start with what Init leaves off: GameCircle on, and the billing portal a test names.</summary>
	public class ServicesInit : MonoBehaviour
	{
		public static EvbeNiaParams.BillingPortals Billing;

		void Awake()
		{
			EvbeNiaParams eParams = Init.EngineParams("SwPersistentFsm");
			eParams.BillingPortal = Billing;
			eParams.UseGameCircle = true;
			LgCore.Create(eParams);
		}
	}

	static Action<Harness> ServicesStart(EvbeNiaParams.BillingPortals billing)
	{
		return h =>
		{
			ServicesInit.Billing = billing;
			PlayerLoop.SceneContents[Harness.FirstScene] = () => new GameObject("Init").AddComponent<ServicesInit>();
		};
	}

	/// <summary>A listener as the game's screens register one: writes down what the managers tell it.</summary>
	class Listener : LgObject, ILgPurchaseListener, ILgEtceteraListener, ILgW3iPublisherListener, ILgAdColonyListener, ILgGameCircleListener
	{
		public readonly List<string> Calls = new List<string>();

		public Listener() : base("TestListener") { }

		public void PurchaseSuccess(string productId) { Calls.Add("PurchaseSuccess " + productId); }
		public void PurchaseFailed(string productId) { Calls.Add("PurchaseFailed " + productId); }
		public void ReturnedFromWeb() { Calls.Add("ReturnedFromWeb"); }
		public void RatingComplete() { Calls.Add("RatingComplete"); }
		public void MailComposerComplete() { Calls.Add("MailComposerComplete"); }
		public void SMSComposerComplete() { Calls.Add("SMSComposerComplete"); }
		public void AdFinished() { Calls.Add("AdFinished"); }
		public void V4VCFinished(bool success, string name, int amount) { Calls.Add("V4VCFinished " + success + " " + name + " " + amount); }
		public void InitResponse(bool success) { Calls.Add("InitResponse " + success); }

		public void CurrentBalance(LgParamsArray currencies)
		{
			string call = "CurrentBalance";
			for (int i = 0; i < currencies.GetCount(); i++)
			{
				// Listeners before this one may have added the keys they read, as 0.
				string name = currencies.GetParamName(i);
				if (currencies.GetParamInt(name, 0) != 0) call += " " + name + "=" + currencies.GetParamInt(name, 0);
			}
			Calls.Add(call);
		}
	}

	static Listener Listen(LgManager manager)
	{
		Listener listener = new Listener();
		manager.AddListener(listener);
		return listener;
	}

	/// <summary>What the code logs while the action runs.</summary>
	static string LogOf(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	// ---- purchasing

	void InitPurchases()
	{
		LgPurchaseManager.GetApi().Init(new LgPurchaseManagerParams { googleAndroidPublicKey = LgCore.EngineParams.GooglePlayPublicKey });
		game.RunUntil(() => LgPurchaseManager.GetApi().IsAvailable());
	}

	static void Purchase(string portalKey, string productId)
	{
		LgPurchaseManager.GetApi().Purchase(new Dictionary<string, string> { { portalKey, productId } });
	}

	static bool PurchaseBusy() { return LgPurchaseManager.GetApi().IsBusy(); }

	[Fact]
	public void APurchaseTheBillingAnswersUnpaidReachesPurchaseFailedAndGrantsNothing()
	{
		game.BootToIdle();
		Listener store = Listen(LgPurchaseManager.onlyInstance);
		InitPurchases();

		Purchase("GoogleId", "diamonds75");
		game.RunUntil(() => store.Calls.Count > 0);
		game.Frames(10);

		Assert.Equal(new[] { "diamonds75" }, IABAndroid.TestPurchaseRequests);
		Assert.Equal(new[] { "PurchaseFailed diamonds75" }, store.Calls);
		Assert.False(PurchaseBusy());
	}

	[Fact]
	public void APurchaseMarkedPaidReachesPurchaseSuccessOnce()
	{
		game.BootToIdle();
		Listener store = Listen(LgPurchaseManager.onlyInstance);
		InitPurchases();

		IABAndroid.TestMarkNextPurchasePaid("diamonds150");
		Purchase("GoogleId", "diamonds150");
		game.RunUntil(() => store.Calls.Count > 0);
		game.Frames(10);

		Assert.Equal(new[] { "PurchaseSuccess diamonds150" }, store.Calls);
		Assert.True(LgPurchaseManager.GetApi().IsAvailable());
		Assert.False(PurchaseBusy());
	}

	[Fact]
	public void PurchasesWaitForInitTakeOneRequestAtATimeAndStopAfterUnInit()
	{
		game.BootToIdle();
		Listener store = Listen(LgPurchaseManager.onlyInstance);

		// Before Init the API is unavailable and a purchase reaches no billing.
		Assert.False(LgPurchaseManager.GetApi().IsAvailable());
		Purchase("GoogleId", "early");
		game.Frames(5);
		Assert.Empty(IABAndroid.TestPurchaseRequests);

		// While an answer is awaited the API is busy and a second purchase is not sent.
		InitPurchases();
		Purchase("GoogleId", "first");
		game.RunUntil(PurchaseBusy);
		Purchase("GoogleId", "second");
		game.RunUntil(() => !PurchaseBusy());
		game.Frames(5);
		Assert.Equal(new[] { "first" }, IABAndroid.TestPurchaseRequests);
		Assert.Equal(new[] { "PurchaseFailed first" }, store.Calls);

		// UnInit (the store closing) makes it unavailable again.
		LgPurchaseManager.GetApi().UnInit();
		game.Frames(2);
		Assert.False(LgPurchaseManager.GetApi().IsAvailable());
		Purchase("GoogleId", "late");
		game.Frames(5);
		Assert.Equal(new[] { "first" }, IABAndroid.TestPurchaseRequests);
	}

	[Fact]
	public void FortumoAnswersReachTheListenersAndAFailedFortumoInitMakesPurchasingUnavailable()
	{
		game.BootToIdle(ServicesStart(EvbeNiaParams.BillingPortals.Fortumo));
		Listener store = Listen(LgPurchaseManager.onlyInstance);
		// The Fortumo plugin's Java side answers through this receiver, as its messages would.
		FortumoManager fortumo = GameObject.Find("FortumoManager").GetComponent<FortumoManager>();

		// A failed init makes the API unavailable until Init is called again.
		InitPurchases();
		fortumo.initialized("0");
		game.Frames(2);
		Assert.False(LgPurchaseManager.GetApi().IsAvailable());
		Purchase("FortumoId", "refused");
		game.Frames(5);
		Assert.False(PurchaseBusy());
		InitPurchases();
		fortumo.initialized("1");

		Action<string>[] answers = { fortumo.purchaseSucceeded, fortumo.purchaseCancelled, fortumo.purchaseFailed };
		string[] products = { "paid", "cancelled", "failed" };
		for (int i = 0; i < answers.Length; i++)
		{
			Purchase("FortumoId", products[i]);
			game.RunUntil(PurchaseBusy);
			answers[i](products[i]);
			game.RunUntil(() => !PurchaseBusy());
		}
		game.Frames(5);

		Assert.Equal(new[] { "PurchaseSuccess paid", "PurchaseFailed cancelled", "PurchaseFailed failed" }, store.Calls);
	}

	[Fact]
	public void APurchaseWhoseAnswerIsLostFailsAfterTheResponseTimeout()
	{
		// The Fortumo plugin's Java side is not here: nothing answers a purchase unless the test does.
		game.BootToIdle(ServicesStart(EvbeNiaParams.BillingPortals.Fortumo));
		Listener store = Listen(LgPurchaseManager.onlyInstance);
		InitPurchases();

		Purchase("FortumoId", "lost");
		game.RunUntil(PurchaseBusy);
		float asked = Time.time;
		game.RunUntil(() => store.Calls.Count > 0);
		float waited = Time.time - asked;
		game.Frames(10);

		Assert.InRange(waited, LgCore.EngineParams.NET_HTTP_TIMEOUT - 0.1f, LgCore.EngineParams.NET_HTTP_TIMEOUT + 0.5f);
		Assert.Equal(new[] { "PurchaseFailed lost" }, store.Calls);
		Assert.True(LgPurchaseManager.GetApi().IsAvailable());
		Assert.False(PurchaseBusy());
	}

	// ---- Etcetera: alerts and the rating prompt

	[Fact]
	public void AnAlertAnsweredByThePlayerReachesItsListener()
	{
		game.BootToIdle();

		LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Offline", "You appear to be offline.", "Ok");
		EtceteraAndroidBinding.TestDialog alert = EtceteraAndroidBinding.TestOpenAlert;
		Assert.Equal("Offline", alert.title);
		Assert.Equal("You appear to be offline.", alert.message);
		Assert.Equal("Ok", alert.button);

		// The Etcetera FSM is the alert's listener: it logs the answer it receives.
		Assert.Contains("alertButtonClickedEvent: Ok", LogOf(EtceteraAndroidBinding.TestPressAlertButton));
		Assert.Null(EtceteraAndroidBinding.TestOpenAlert);

		LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error", "Try again later.", "Ok");
		Assert.Contains("alertCancelledEvent", LogOf(EtceteraAndroidBinding.TestCancelAlert));
	}

	static void AskForReview(string title)
	{
		LgEtceteraWrapper.GetApi().AskForReviewNow(title, "Enjoying the game?", "market://details?id=game", "itms-apps://game");
	}

	[Fact]
	public void TheRatingPromptsCompletionReachesRatingCompleteAndPaysThreeDiamonds()
	{
		game.BootToIdle();
		Listener screen = Listen(LgEtceteraWrapper.onlyInstance);

		AskForReview("Rate us");
		game.RunUntil(() => EtceteraAndroidBinding.TestOpenReviewPrompt != null);
		Assert.Equal("market://details?id=game", EtceteraAndroidBinding.TestOpenReviewPrompt.link);
		Assert.False(EtceteraAndroidBinding.TestOpenReviewPrompt.isAmazon);
		EtceteraAndroidBinding.TestAnswerReviewPrompt(EtceteraAndroidBinding.TestReviewAnswer.RateNow);
		game.RunUntil(() => !LgEtceteraWrapper.GetApi().IsBusy());

		Assert.Equal(new[] { "RatingComplete" }, screen.Calls);
		Assert.Equal(13, SwGameInstance.settings.Diamonds);
		game.Restart();
		Assert.Equal(13, SwGameInstance.settings.Diamonds);
	}

	[Fact]
	public void TheRatingPromptIsBusyWhileOpenAndOnlyRatingPays()
	{
		game.BootToIdle();
		Listener screen = Listen(LgEtceteraWrapper.onlyInstance);

		// While a prompt is open the API is busy and a second prompt is not opened.
		AskForReview("first");
		game.RunUntil(() => EtceteraAndroidBinding.TestOpenReviewPrompt != null);
		Assert.True(LgEtceteraWrapper.GetApi().IsBusy());
		AskForReview("second");
		game.Frames(3);
		Assert.Equal("first", EtceteraAndroidBinding.TestOpenReviewPrompt.title);

		// The other answers free the API and pay nothing.
		EtceteraAndroidBinding.TestAnswerReviewPrompt(EtceteraAndroidBinding.TestReviewAnswer.RemindMeLater);
		game.RunUntil(() => !LgEtceteraWrapper.GetApi().IsBusy());
		AskForReview("again");
		game.RunUntil(() => EtceteraAndroidBinding.TestOpenReviewPrompt != null);
		EtceteraAndroidBinding.TestAnswerReviewPrompt(EtceteraAndroidBinding.TestReviewAnswer.DontAskAgain);
		game.RunUntil(() => !LgEtceteraWrapper.GetApi().IsBusy());

		Assert.Empty(screen.Calls);
		Assert.Equal(10, SwGameInstance.settings.Diamonds);
	}

	// ---- the offer wall

	static bool OfferWallReady() { return LgW3iPublisherManager.GetApi().IsAvailable() && !LgW3iPublisherManager.GetApi().IsBusy(); }

	[Fact]
	public void TheOfferWallsBalanceReachesCurrentBalance()
	{
		game.BootToIdle();
		Listener screen = Listen(LgW3iPublisherManager.onlyInstance);
		game.RunUntil(OfferWallReady);
		screen.Calls.Clear();

		LgW3iPublisherManager.GetApi().ShowOfferWall();
		Assert.Equal(1, W3iPublisherBinding.TestOfferWallShown);
		// The player completes an offer outside the game and comes back to it.
		W3iPublisherBinding.TestEarnCurrency("Diamonds", 40);
		W3iPublisherBinding.TestEarnCurrency("Gold", 500);
		PlayerLoop.Pause(true);
		PlayerLoop.Pause(false);
		game.RunUntil(() => screen.Calls.Count > 0);
		game.Frames(10);

		Assert.Equal(new[] { "CurrentBalance Diamonds=40 Gold=500" }, screen.Calls);
		// SwPersistentFsm, a registered listener too, credits it to the last played game and saves it at once.
		game.Restart();
		Assert.Equal(50, SwGameInstance.settings.Diamonds);
		SwGameInstance.InitPlayer(SwGameInstance.settings.LastPlayedSlot);
		Assert.Equal(500, SwGameInstance.player.Gold);
	}

	[Fact]
	public void TheOfferWallRetriesAFailedStartAndKeepsEarningsThroughAFailedBalanceRequest()
	{
		game.BootToIdle(h => W3iPublisherBinding.TestFailNextInitialize("no network"));
		Listener screen = Listen(LgW3iPublisherManager.onlyInstance);

		// A failed start leaves the offer wall unavailable: it shows nothing and asks for no balance.
		game.RunUntil(() => !LgW3iPublisherManager.GetApi().IsBusy());
		Assert.False(LgW3iPublisherManager.GetApi().IsAvailable());
		LgW3iPublisherManager.GetApi().ShowOfferWall();
		LgW3iPublisherManager.GetApi().BalanceQuery();
		game.Frames(3);
		Assert.Equal(0, W3iPublisherBinding.TestOfferWallShown);
		Assert.Equal(0, W3iPublisherBinding.TestBalanceRequests);

		// Init again starts it; the first balance request fails and what was earned waits for the next.
		W3iPublisherBinding.TestEarnCurrency("Gold", 300);
		W3iPublisherBinding.TestFailNextBalanceRequest("timeout");
		LgW3iPublisherManager.GetApi().Init(new LgW3iPublisherManagerParams());
		game.RunUntil(OfferWallReady);
		Assert.Equal(2, W3iPublisherBinding.TestInitializeCalls);
		Assert.Equal(1, W3iPublisherBinding.TestBalanceRequests);
		Assert.Empty(screen.Calls);

		// One balance request at a time: the API is busy until it is answered.
		LgW3iPublisherManager.GetApi().BalanceQuery();
		Assert.True(LgW3iPublisherManager.GetApi().IsBusy());
		LgW3iPublisherManager.GetApi().BalanceQuery();
		game.RunUntil(() => screen.Calls.Count > 0);
		Assert.Equal(2, W3iPublisherBinding.TestBalanceRequests);
		Assert.Equal(new[] { "CurrentBalance Gold=300" }, screen.Calls);
	}

	// ---- video ads

	static void InitVideoAds(string zone)
	{
		LgAdColonyManager.GetApi().Init(new LgAdColonyManagerParams { ZoneIds = new[] { zone } });
	}

	[Fact]
	public void ARewardedVideoSilencesTheGameWhileItPlaysAndItsResultReachesV4VCFinishedOnce()
	{
		game.BootToIdle();
		SwGameInstance.InitPlayer(0);
		Listener screen = Listen(LgAdColonyManager.onlyInstance);
		InitVideoAds("reward");
		AdColony.TestOfferV4VC("reward", "Diamonds", 5);
		game.RunUntil(() => LgAdColonyManager.GetApi().IsV4VCAvailable("reward"));
		AudioSource music = new GameObject("Music").AddComponent<AudioSource>();
		AudioSource off = new GameObject("Off").AddComponent<AudioSource>();
		off.enabled = false;

		// The game's sound is off while the video plays and back when it ends; a source that was off stays off.
		LgAdColonyManager.GetApi().PlayV4VC("reward");
		game.RunUntil(() => AdColony.TestPlayingZone != null);
		game.Frames(2);
		Assert.False(music.enabled);
		AdColony.TestEndVideo(true);
		game.Frames(10);
		Assert.True(music.enabled);
		Assert.False(off.enabled);

		Assert.Equal(new[] { "V4VCFinished True Diamonds 5", "AdFinished" }, screen.Calls);
		// SwPersistentFsm, a registered listener too, pays it once.
		Assert.Equal(15, SwGameInstance.settings.Diamonds);
		Assert.False(LgAdColonyManager.GetApi().IsBusy());
	}

	[Fact]
	public void RewardedVideosWaitForInitAZoneWithoutVideoAlertsAndAVideoClosedEarlyPaysNothing()
	{
		game.BootToIdle();
		SwGameInstance.InitPlayer(0);
		Listener screen = Listen(LgAdColonyManager.onlyInstance);
		AdColony.TestOfferV4VC("reward", "Diamonds", 5);

		// Before Init nothing is available and nothing plays.
		Assert.False(LgAdColonyManager.GetApi().IsAvailable());
		Assert.False(LgAdColonyManager.GetApi().IsV4VCAvailable("reward"));
		LgAdColonyManager.GetApi().PlayV4VC("reward");
		game.Frames(3);
		Assert.Null(AdColony.TestPlayingZone);

		// A zone without a video: the player is told, the ad counts as finished and nothing is paid.
		InitVideoAds("reward");
		game.RunUntil(() => LgAdColonyManager.GetApi().IsV4VCAvailable("reward"));
		LgAdColonyManager.GetApi().PlayV4VC("empty");
		game.RunUntil(() => screen.Calls.Count > 0);
		game.Frames(3);
		Assert.Equal(new[] { "AdFinished" }, screen.Calls);
		Assert.Equal("Not Available", EtceteraAndroidBinding.TestOpenAlert.title);
		Assert.False(LgAdColonyManager.GetApi().IsBusy());
		EtceteraAndroidBinding.TestPressAlertButton();
		screen.Calls.Clear();

		// Closed early: the failure is told once, SwPersistentFsm alerts and pays nothing.
		LgAdColonyManager.GetApi().PlayV4VC("reward");
		game.RunUntil(() => AdColony.TestPlayingZone != null);
		Assert.True(LgAdColonyManager.GetApi().IsBusy());
		AdColony.TestEndVideo(false);
		game.Frames(10);
		Assert.Equal(new[] { "V4VCFinished False Diamonds 5", "AdFinished" }, screen.Calls);
		Assert.Equal("Error", EtceteraAndroidBinding.TestOpenAlert.title);
		Assert.Equal(10, SwGameInstance.settings.Diamonds);
		Assert.False(LgAdColonyManager.GetApi().IsBusy());
	}

	// ---- leaderboards and achievements

	static readonly Action<Harness> GameCircleStart = ServicesStart(EvbeNiaParams.BillingPortals.Google);

	static void InitGameCircle()
	{
		LgGameCircleManager.GetApi().Init(new LgGameCircleManagerParams { supportsLeaderBoards = true, supportsAchievements = true });
	}

	/// <summary>Restarts signed in, starts the service and waits until it has sent what it had queued.</summary>
	void RestartSignedIn()
	{
		game.Restart(GameCircleStart);
		GameCircle.TestSignedIn = true;
		InitGameCircle();
		game.RunUntil(() => LgGameCircleManager.GetApi().IsAvailable());
		game.Frames(50);
	}

	[Fact]
	public void LeaderboardAndAchievementUpdatesQueuedBeforeAPauseAreThereAgainAfterARestartOnceEach()
	{
		game.BootToIdle(GameCircleStart);
		InitGameCircle();
		LgGameCircleManager.GetApi().SubmitScore("best", 4200);
		LgGameCircleManager.GetApi().UpdateAchievementProgress("first-win", 100f);
		game.Frames(5);
		PlayerLoop.Pause(true);

		RestartSignedIn();

		Assert.Equal(new[] { new KeyValuePair<string, long>("best", 4200) }, GameCircle.TestSubmittedScores);
		Assert.Equal(new[] { new KeyValuePair<string, float>("first-win", 100f) }, GameCircle.TestAchievementUpdates);
	}

	[Fact]
	public void AFailedGameCircleStartIsToldKeepsTheQueueAndIsRetriedAfter25Seconds()
	{
		game.BootToIdle(GameCircleStart);
		Listener screen = Listen(LgGameCircleManager.onlyInstance);
		InitGameCircle();
		LgGameCircleManager.GetApi().SubmitScore("best", 10);
		game.RunUntil(() => screen.Calls.Count > 0);
		Assert.Equal(new[] { "InitResponse False" }, screen.Calls);
		Assert.False(LgGameCircleManager.GetApi().IsAvailable());

		// The player signs in meanwhile; the service is started again by itself after 25 seconds.
		GameCircle.TestSignedIn = true;
		game.Frames(1200);
		Assert.Equal(1, GameCircle.TestInitCalls);
		game.RunUntil(() => GameCircle.TestSubmittedScores.Count > 0, 200);

		Assert.Equal(2, GameCircle.TestInitCalls);
		Assert.Equal(new[] { "InitResponse False", "InitResponse True" }, screen.Calls);
		Assert.True(LgGameCircleManager.GetApi().IsAvailable());
		Assert.Equal(new[] { new KeyValuePair<string, long>("best", 10) }, GameCircle.TestSubmittedScores);
	}

	[Fact]
	public void TheSavedQueueHoldsEachUnsentUpdateOnceAndDropsSentOnes()
	{
		// Repeated pauses save each waiting update once.
		game.BootToIdle(GameCircleStart);
		InitGameCircle();
		LgGameCircleManager.GetApi().SubmitScore("best", 10);
		game.Frames(5);
		PlayerLoop.Pause(true);
		PlayerLoop.Pause(false);
		PlayerLoop.Pause(true);
		RestartSignedIn();
		Assert.Equal(new[] { new KeyValuePair<string, long>("best", 10) }, GameCircle.TestSubmittedScores);

		// An update saved by a pause and sent after it is not kept by the next pause.
		LgGameCircleManager.GetApi().UpdateAchievementProgress("first-win", 100f);
		PlayerLoop.Pause(true);
		PlayerLoop.Pause(false);
		game.RunUntil(() => GameCircle.TestAchievementUpdates.Count > 0);
		game.RunUntil(() => !LgGameCircleManager.GetApi().IsBusy());
		PlayerLoop.Pause(true);
		RestartSignedIn();
		Assert.Empty(GameCircle.TestSubmittedScores);
		Assert.Empty(GameCircle.TestAchievementUpdates);
	}
}

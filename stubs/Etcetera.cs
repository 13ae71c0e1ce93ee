// Stand-in for the Etcetera plugin for Android (Prime31): EtceteraAndroidBinding, the calls into the device's
// dialogs (alert, rating prompt, mail and SMS composers, web view, progress spinner, toasts, local
// notifications), and EtceteraAndroidManager, the receiver object whose static events carry the device's
// answers. The device is not here: a dialog shows nothing and is only recorded. A test answers it as the
// player would, through the Test* members of EtceteraAndroidBinding, which raise the same events the
// device's answer would. No event is raised without such a call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;
	public static event Action<string> promptFinishedWithTextEvent;
	public static event Action promptCancelledEvent;
	public static event Action<string, string> twoFieldPromptFinishedWithTextEvent;
	public static event Action twoFieldPromptCancelledEvent;
	public static event Action webViewCancelledEvent;
	public static event Action albumChooserCancelledEvent;
	public static event Action<string, Texture2D> albumChooserSucceededEvent;
	public static event Action photoChooserCancelledEvent;
	public static event Action<string, Texture2D> photoChooserSucceededEvent;
	public static event Action videoRecordingCancelledEvent;
	public static event Action<string> videoRecordingSucceededEvent;
	public static event Action ttsInitializedEvent;
	public static event Action ttsFailedToInitializeEvent;
	public static event Action askForReviewDontAskAgainEvent;
	public static event Action askForReviewRemindMeLaterEvent;
	public static event Action askForReviewWillOpenMarketEvent;

	internal static void RaiseAlertButtonClicked(string button) { Action<string> h = alertButtonClickedEvent; if (h != null) h(button); }
	internal static void RaiseAlertCancelled() { Action h = alertCancelledEvent; if (h != null) h(); }
	internal static void RaiseWebViewCancelled() { Action h = webViewCancelledEvent; if (h != null) h(); }
	internal static void RaiseAskForReviewDontAskAgain() { Action h = askForReviewDontAskAgainEvent; if (h != null) h(); }
	internal static void RaiseAskForReviewRemindMeLater() { Action h = askForReviewRemindMeLaterEvent; if (h != null) h(); }
	internal static void RaiseAskForReviewWillOpenMarket() { Action h = askForReviewWillOpenMarketEvent; if (h != null) h(); }

	/// <summary>Drops every subscriber, as a new run of the program starts with none.</summary>
	internal static void ClearEvents()
	{
		alertButtonClickedEvent = null;
		alertCancelledEvent = null;
		promptFinishedWithTextEvent = null;
		promptCancelledEvent = null;
		twoFieldPromptFinishedWithTextEvent = null;
		twoFieldPromptCancelledEvent = null;
		webViewCancelledEvent = null;
		albumChooserCancelledEvent = null;
		albumChooserSucceededEvent = null;
		photoChooserCancelledEvent = null;
		photoChooserSucceededEvent = null;
		videoRecordingCancelledEvent = null;
		videoRecordingSucceededEvent = null;
		ttsInitializedEvent = null;
		ttsFailedToInitializeEvent = null;
		askForReviewDontAskAgainEvent = null;
		askForReviewRemindMeLaterEvent = null;
		askForReviewWillOpenMarketEvent = null;
	}
}

public static class EtceteraAndroidBinding
{
	/// <summary>A dialog the code opened: what it shows. Fields the dialog has no use for stay null.</summary>
	public class TestDialog
	{
		public string title;
		public string message;
		public string button;
		public string link;
		public bool isAmazon;
	}

	/// <summary>A mail the code opened the composer with.</summary>
	public class TestMail
	{
		public string toAddress;
		public string subject;
		public string body;
		public bool isHTML;
	}

	/// <summary>A local notification the code set.</summary>
	public class TestNotification
	{
		public string message;
		public string header;
		public long millisecondsUntilDisplay;
	}

	/// <summary>The player's answers to the rating prompt.</summary>
	public enum TestReviewAnswer
	{
		RateNow,
		RemindMeLater,
		DontAskAgain,
	}

	// ---- the plugin's calls

	public static void showProgressDialog(string title, string message)
	{
		TestProgressDialog = new TestDialog { title = title, message = message };
	}

	public static void hideProgressDialog()
	{
		TestProgressDialog = null;
	}

	public static void setLocalNotification(string message, string header, long millisecondsUntilDisplay)
	{
		TestNotifications.Add(new TestNotification { message = message, header = header, millisecondsUntilDisplay = millisecondsUntilDisplay });
	}

	public static void clearLocalNotifications()
	{
		TestNotifications.Clear();
	}

	public static void showAlert(string title, string message, string positiveButton)
	{
		TestOpenAlert = new TestDialog { title = title, message = message, button = positiveButton };
	}

	/// <summary>The prompt the device shows by itself after enough launches and hours; here it is only
	/// recorded (nothing counts launches), so it never opens.</summary>
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, string packageName, bool isAmazonAppStore)
	{
		TestAutoReviewSetUp = new TestDialog { title = title, message = message, link = packageName, isAmazon = isAmazonAppStore };
	}

	/// <summary>Resets the counts of the automatic prompt; nothing counts here.</summary>
	public static void resetAskForReview()
	{
	}

	public static void askForReviewNow(string title, string message, string packageName, bool isAmazonAppStore)
	{
		TestOpenReviewPrompt = new TestDialog { title = title, message = message, link = packageName, isAmazon = isAmazonAppStore };
	}

	public static void showToast(string text, bool useShortDuration)
	{
		TestToasts.Add(text);
	}

	public static void showSMSComposer(string message)
	{
		TestOpenSMS = message;
	}

	public static void showEmailComposer(string toAddress, string subject, string body, bool isHTML)
	{
		TestOpenMail = new TestMail { toAddress = toAddress, subject = subject, body = body, isHTML = isHTML };
	}

	public static void showWebView(string url)
	{
		TestOpenWebViewUrl = url;
	}

	// ---- what a test sees and how it answers as the player would

	/// <summary>The progress spinner on screen, or null.</summary>
	public static TestDialog TestProgressDialog { get; private set; }

	/// <summary>The alert on screen, or null.</summary>
	public static TestDialog TestOpenAlert { get; private set; }

	/// <summary>The rating prompt on screen (opened by askForReviewNow), or null.</summary>
	public static TestDialog TestOpenReviewPrompt { get; private set; }

	/// <summary>The automatic rating prompt set up by askForReview, or null.</summary>
	public static TestDialog TestAutoReviewSetUp { get; private set; }

	/// <summary>The mail composer on screen, or null.</summary>
	public static TestMail TestOpenMail { get; private set; }

	/// <summary>The text of the SMS composer on screen, or null.</summary>
	public static string TestOpenSMS { get; private set; }

	/// <summary>The address of the web view on screen, or null.</summary>
	public static string TestOpenWebViewUrl { get; private set; }

	/// <summary>Every toast shown, oldest first.</summary>
	public static readonly List<string> TestToasts = new List<string>();

	/// <summary>The local notifications set and not cleared.</summary>
	public static readonly List<TestNotification> TestNotifications = new List<TestNotification>();

	/// <summary>The player taps the alert's button: the alert closes and alertButtonClickedEvent carries
	/// the button's text.</summary>
	public static void TestPressAlertButton()
	{
		TestDialog alert = Require(TestOpenAlert, "alert");
		TestOpenAlert = null;
		EtceteraAndroidManager.RaiseAlertButtonClicked(alert.button);
	}

	/// <summary>The player backs out of the alert: it closes and alertCancelledEvent is raised.</summary>
	public static void TestCancelAlert()
	{
		Require(TestOpenAlert, "alert");
		TestOpenAlert = null;
		EtceteraAndroidManager.RaiseAlertCancelled();
	}

	/// <summary>The player answers the rating prompt: it closes and the matching askForReview* event is
	/// raised (RateNow: askForReviewWillOpenMarketEvent).</summary>
	public static void TestAnswerReviewPrompt(TestReviewAnswer answer)
	{
		Require(TestOpenReviewPrompt, "rating prompt");
		TestOpenReviewPrompt = null;
		switch (answer)
		{
			case TestReviewAnswer.RateNow:
				EtceteraAndroidManager.RaiseAskForReviewWillOpenMarket();
				break;
			case TestReviewAnswer.RemindMeLater:
				EtceteraAndroidManager.RaiseAskForReviewRemindMeLater();
				break;
			case TestReviewAnswer.DontAskAgain:
				EtceteraAndroidManager.RaiseAskForReviewDontAskAgain();
				break;
		}
	}

	/// <summary>The player backs out of the web view: it closes and webViewCancelledEvent is raised.</summary>
	public static void TestCloseWebView()
	{
		Require(TestOpenWebViewUrl, "web view");
		TestOpenWebViewUrl = null;
		EtceteraAndroidManager.RaiseWebViewCancelled();
	}

	/// <summary>The player leaves the mail composer. The plugin has no event for it.</summary>
	public static void TestCloseMailComposer()
	{
		Require(TestOpenMail, "mail composer");
		TestOpenMail = null;
	}

	/// <summary>The player leaves the SMS composer. The plugin has no event for it.</summary>
	public static void TestCloseSMSComposer()
	{
		Require(TestOpenSMS, "SMS composer");
		TestOpenSMS = null;
	}

	/// <summary>Forgets every dialog and drops every event subscriber, as a new run of the program
	/// starts.</summary>
	public static void TestReset()
	{
		TestProgressDialog = null;
		TestOpenAlert = null;
		TestOpenReviewPrompt = null;
		TestAutoReviewSetUp = null;
		TestOpenMail = null;
		TestOpenSMS = null;
		TestOpenWebViewUrl = null;
		TestToasts.Clear();
		TestNotifications.Clear();
		EtceteraAndroidManager.ClearEvents();
	}

	static T Require<T>(T shown, string what) where T : class
	{
		if (shown == null) throw new InvalidOperationException("No " + what + " is open.");
		return shown;
	}
}

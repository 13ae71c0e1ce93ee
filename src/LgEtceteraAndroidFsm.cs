#if UNITY_ANDROID
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;

public class LgEtceteraAndroidFsm : LgEtceteraApiHandlerFsm
{
	// init params member
	private LgEtceteraManagerParams initParams;

	// states
	private WaitForInitState waitForInitState;
	private ApiUnavailableState apiUnavailableState;

	private ReadyState readyState;
	private ReviewWaitForResponseState reviewWaitForResponseState;
	private SMSWaitForResponseState smsWaitForResponseState;
	private EmailWaitForResponseState emailWaitForResponseState;
	private WebWaitForResponseState webWaitForResponseState;

	// ctor
	public LgEtceteraAndroidFsm()
	{
		// create states
		waitForInitState			= new WaitForInitState(this);
		apiUnavailableState			= new ApiUnavailableState(this);

		readyState					= new ReadyState(this);
		reviewWaitForResponseState	= new ReviewWaitForResponseState(this);
		smsWaitForResponseState		= new SMSWaitForResponseState(this);
		emailWaitForResponseState	= new EmailWaitForResponseState(this);
		webWaitForResponseState		= new WebWaitForResponseState(this);

		// create wrapper objects to receive callbacks
		var obj = GameObject.Find( "EtceteraAndroidManager" );
		LgBaseClass.DebugAssert( obj == null, "There should not be one of these in the scene already!" );
		if( obj == null )
		{
			obj = new UnityEngine.GameObject( "EtceteraAndroidManager" );
			obj.AddComponent( "EtceteraAndroidManager" );
			GameObject.DontDestroyOnLoad( obj );
		}

		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
		EtceteraAndroidManager.alertCancelledEvent += alertCancelledEvent;
		EtceteraAndroidManager.promptFinishedWithTextEvent += promptFinishedWithTextEvent;
		EtceteraAndroidManager.promptCancelledEvent += promptCancelledEvent;
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += twoFieldPromptFinishedWithTextEvent;
		EtceteraAndroidManager.twoFieldPromptCancelledEvent += twoFieldPromptCancelledEvent;
		EtceteraAndroidManager.webViewCancelledEvent += webViewCancelledEvent;
		EtceteraAndroidManager.albumChooserCancelledEvent += albumChooserCancelledEvent;
		EtceteraAndroidManager.albumChooserSucceededEvent += albumChooserSucceededEvent;
		EtceteraAndroidManager.photoChooserCancelledEvent += photoChooserCancelledEvent;
		EtceteraAndroidManager.photoChooserSucceededEvent += photoChooserSucceededEvent;
		EtceteraAndroidManager.videoRecordingCancelledEvent += videoRecordingCancelledEvent;
		EtceteraAndroidManager.videoRecordingSucceededEvent += videoRecordingSucceededEvent;
		EtceteraAndroidManager.ttsInitializedEvent += ttsInitializedEvent;
		EtceteraAndroidManager.ttsFailedToInitializeEvent += ttsFailedToInitializeEvent;

		// askForReview events
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += askForReviewDontAskAgainEvent;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += askForReviewRemindMeLaterEvent;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += askForReviewWillOpenMarketEvent;

		// create 2-field prompt wrapper object to receive callbacks
		obj = GameObject.Find("EtceteraTwoManager");
		LgBaseClass.DebugAssert(obj == null, "There should not be one of these in the scene already!");
		if (obj == null)
		{
			obj = new UnityEngine.GameObject("EtceteraTwoManager");
			obj.AddComponent("EtceteraTwoManager");
			GameObject.DontDestroyOnLoad(obj);
		}

		// initial state
		SwapState(waitForInitState);
	}
	private void alertButtonClickedEvent(string positiveButton)
	{
		LgBaseClass.DebugLog("alertButtonClickedEvent: " + positiveButton);
	}
	private void alertCancelledEvent()
	{
		LgBaseClass.DebugLog("alertCancelledEvent");
	}
	private void promptFinishedWithTextEvent(string param)
	{
		LgBaseClass.DebugLog("promptFinishedWithTextEvent: " + param);
	}
	private void promptCancelledEvent()
	{
		LgBaseClass.DebugLog("promptCancelledEvent");
	}
	private void twoFieldPromptFinishedWithTextEvent(string text1, string text2)
	{
		LgBaseClass.DebugLog("twoFieldPromptFinishedWithTextEvent: " + text1 + ", " + text2);
	}
	private void twoFieldPromptCancelledEvent()
	{
		LgBaseClass.DebugLog("twoFieldPromptCancelledEvent");
	}
	private void webViewCancelledEvent()
	{
		LgBaseClass.DebugLog("webViewCancelledEvent");
	}
	private void albumChooserCancelledEvent()
	{
		LgBaseClass.DebugLog("albumChooserCancelledEvent");
	}
	private void albumChooserSucceededEvent(string imagePath, Texture2D tex)
	{
		LgBaseClass.DebugLog("albumChooserSucceededEvent: " + imagePath);
	}
	private void photoChooserCancelledEvent()
	{
		LgBaseClass.DebugLog("photoChooserCancelledEvent");
	}
	private void photoChooserSucceededEvent(string imagePath, Texture2D tex)
	{
		LgBaseClass.DebugLog("photoChooserSucceededEvent: " + imagePath);
	}
	private void videoRecordingCancelledEvent()
	{
		LgBaseClass.DebugLog("videoRecordingCancelledEvent");
	}
	private void videoRecordingSucceededEvent(string path)
	{
		LgBaseClass.DebugLog("videoRecordingSucceededEvent: " + path);
	}
	private void ttsInitializedEvent()
	{
		LgBaseClass.DebugLog("ttsInitializedEvent");
	}
	private void ttsFailedToInitializeEvent()
	{
		LgBaseClass.DebugLog("ttsFailedToInitializeEvent");
	}
	private void askForReviewDontAskAgainEvent()
	{
		LgBaseClass.DebugLog("askForReviewDontAskAgainEvent");

		if (CurrentState == reviewWaitForResponseState)
		{
			SwapState(readyState);
		}
	}
	private void askForReviewRemindMeLaterEvent()
	{
		LgBaseClass.DebugLog("askForReviewRemindMeLaterEvent");

		if (CurrentState == reviewWaitForResponseState)
		{
			SwapState(readyState);
		}
	}
	private void askForReviewWillOpenMarketEvent()
	{
		LgBaseClass.DebugLog("askForReviewWillOpenMarketEvent");

		if (CurrentState == reviewWaitForResponseState)
		{
			// according to doc, there is nothing guarantees
			LgEtceteraWrapper.onlyInstance.FireRatingComplete();

			SwapState(readyState);
		}
	}

	// override
	public override void _ShowLoading(bool bShow)
	{
		if (bShow)
		{
			EtceteraAndroidBinding.showProgressDialog("Please wait...", string.Empty);
		}
		else
		{
			EtceteraAndroidBinding.hideProgressDialog();
		}
	}
	public override ILgEtceteraApi GetApi()
	{
		// must always return API that reflects current state
		LgBaseClass.DebugAssert(CurrentState != null, "Requested state should never be null.");
		return (ILgEtceteraApi) CurrentState;
	}
	// handle backing out of app
	// call this from OnApplicationPause with parameter
	public override void OnApplicationPaused()
	{
		base.OnApplicationPaused();
	}

	// -----------------------
	// nested classes
	// -----------------------
	public abstract class EtceterAndroidState : LgEtceteraApiHandlerState
	{
		// we keep a reference to the derived type; much easier because most of the callback interface is locked
		protected LgEtceteraAndroidFsm mainFsm;
		protected float timeOut;

		public EtceterAndroidState(LgEtceteraApiHandlerFsm parent)
			: base(parent)
		{
			mainFsm = (LgEtceteraAndroidFsm)parent;
		}

		// since all the states simply reveal Native Code, all states perform the same
		// if that becomes untrue, simply move this code down to the appropriate states
		// or split it out into its own state
		public override void SetLocalNotification (string message, string header, long millisecondsUntilDisplay)
		{
			EtceteraAndroidBinding.setLocalNotification(message, header, millisecondsUntilDisplay);
		}
		public override void ClearLocalNotifications()
		{
			EtceteraAndroidBinding.clearLocalNotifications();
		}
		public override void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName)
		{
			EtceteraAndroidBinding.showAlert(title, message, buttonName);
		}
		public override void AskForReview()
		{
			EtceteraAndroidBinding.askForReview(
				mainFsm.initParams.ReviewPrompt_LaunchCount,
				mainFsm.initParams.ReviewPrompt_HoursUntilFirstPrompt,
				mainFsm.initParams.ReviewPrompt_HoursBetweenPrompts,
				mainFsm.initParams.ReviewPrompt_RatingPromptTitle,
				mainFsm.initParams.ReviewPrompt_RatingPromptText,
				mainFsm.initParams.ReviewPrompt_Package,
				LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Amazon);
		}
		public override void ShowToastMessage(string message)
		{
			EtceteraAndroidBinding.showToast(message, false);
		}
	}

	// -----------------------

	public class WaitForInitState : EtceterAndroidState	// 1st state all are focused on during Setup Workflow
	{
		bool initCalled = false;	// we should only ever do this one time

		// ctor
		public WaitForInitState(LgEtceteraAndroidFsm parent) : base(parent) { }

		// overrides
		public override bool IsAvailable()
		{
			return true;
		}
		public override bool IsBusy()
		{
			return initCalled;
		}
		public override void Init(LgEtceteraManagerParams initParams)	// we re-state the signature from the interface to make it clear what local params we're expecting
		{
			if (!initCalled)
			{
				initCalled = true;
				mainFsm.initParams = initParams;

				SwapState(mainFsm.readyState);
			}
		}
		public override void EnterState()
		{
			base.EnterState();
		}
	}

	// ----

	public class ApiUnavailableState : EtceterAndroidState
	{
		// ctor
		public ApiUnavailableState(LgEtceteraAndroidFsm parent) : base(parent) { }

		// overrides
		public override bool IsAvailable()
		{
			return false;
		}
		public override bool IsBusy ()
		{
			return false;
		}
	}

	// ----

	public class ReadyState : EtceterAndroidState
	{
		// ctor
		public ReadyState(LgEtceteraAndroidFsm parent) : base(parent) { }

		// overrides
		public override bool IsAvailable()
		{
			return true;
		}
		public override bool IsBusy()
		{
			return false;
		}
		public override void ShowSMSComposer(string message)
		{
			// we can't ask for this operation here
			// because we're only a state, and don't have a Unity hook to show anything
			// so switch to a different state that we do...
			SMSWaitForResponseState.message = message;
			SwapState(mainFsm.smsWaitForResponseState);
		}
		public override void ShowMailComposer(string toAddress, string subject, string body, bool isHTML)
		{
			EmailWaitForResponseState.toAddress = toAddress;
			EmailWaitForResponseState.subject = subject;
			EmailWaitForResponseState.body = body;
			EmailWaitForResponseState.isHTML = isHTML;
			SwapState(mainFsm.emailWaitForResponseState);
		}
		public override void PromptForRating()	// don't use this function on Android
		{
			LgBaseClass.DebugAssert(false, "Use AskForReviewNow(string, string, string, string) instead of PromptForRating) due to no support");
		}
		public override void AskForReviewNow(string title, string message, string androidLink, string iOSLink)
		{
			// prompt for review on Android required more params than iOS
			// only iOSLink will be used on iOS only
			ReviewWaitForResponseState.title = title;
			ReviewWaitForResponseState.message = message;
			ReviewWaitForResponseState.storeLink = androidLink;
			SwapState(mainFsm.reviewWaitForResponseState);
		}
		public override void ShowWebPage(string URL)
		{
			WebWaitForResponseState.URL = URL;
			SwapState(mainFsm.webWaitForResponseState);
		}
	}

	// ----

	public class ReviewWaitForResponseState : EtceterAndroidState
	{
		public static string title;
		public static string message;
		public static string storeLink;

		// ctor
		public ReviewWaitForResponseState(LgEtceteraAndroidFsm parent) : base(parent) { }

		// overrides
		public override bool IsAvailable()
		{
			return true;
		}
		public override bool IsBusy()
		{
			return true;
		}
		public override void DoUpdate()
		{
		}
		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState of ReviewWaitForResponseState");

			EtceteraAndroidBinding.resetAskForReview();
			EtceteraAndroidBinding.askForReviewNow(
				title,
				message,
				storeLink,
				LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Amazon);
		}
		public override void ExitState()
		{
			LgBaseClass.DebugLog("ExitState of ReviewWaitForResponseState");
		}
	}

	// ----

	public class SMSWaitForResponseState : EtceterAndroidState
	{
		public static string message;

		// ctor
		public SMSWaitForResponseState(LgEtceteraAndroidFsm parent) : base(parent) { }

		// overrides
		public override bool IsAvailable()
		{
			return true;
		}

		public override bool IsBusy()
		{
			return true;
		}

		public override void DoUpdate()
		{
		}
		public override void EnterState()
		{
			EtceteraAndroidBinding.showSMSComposer(message);
			LgEtceteraWrapper.onlyInstance.FireSMSComposerComplete();

			SwapState(mainFsm.readyState);
		}
	}

	// ----

	public class EmailWaitForResponseState : EtceterAndroidState
	{
		public static string toAddress;
		public static string subject;
		public static string body;
		public static bool isHTML;

		// ctor
		public EmailWaitForResponseState(LgEtceteraAndroidFsm parent) : base(parent) { }

		// overrides
		public override bool IsAvailable()
		{
			return true;
		}

		public override bool IsBusy()
		{
			return true;
		}

		public override void DoUpdate()
		{
		}
		public override void EnterState()
		{
			EtceteraAndroidBinding.showEmailComposer(toAddress, subject, body, isHTML);
			LgEtceteraWrapper.onlyInstance.FireMailComposerComplete();

			SwapState(mainFsm.readyState);
		}
	}

	// ----

	public class WebWaitForResponseState : EtceterAndroidState
	{
		public static string URL;

		// ctor
		public WebWaitForResponseState(LgEtceteraAndroidFsm parent) : base(parent) { }

		// overrides
		public override bool IsAvailable()
		{
			return true;
		}

		public override bool IsBusy()
		{
			return true;
		}

		public override void DoUpdate()
		{
		}
		public override void EnterState()
		{
			EtceteraAndroidBinding.showWebView(URL);
			LgEtceteraWrapper.onlyInstance.FireReturnedFromWeb();

			SwapState(mainFsm.readyState);
		}
	}
}

#endif

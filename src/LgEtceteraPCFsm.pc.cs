/*
 * Implements a platform FSM whose current state is the ILgEtceteraApi; it starts in
 * WaitForInitState until Init moves it to ReadyState. From ReadyState, SMS, mail, review and web
 * requests store their arguments in static fields of a waiting state and switch to it. That state
 * reports busy, raises the loading counter and, after 5 seconds of accumulated time, fires the
 * matching listener event on LgEtceteraWrapper itself, lowers the counter and returns to ready.
 * Alerts and local notifications are only logged.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public class LgEtceteraPCFsm : LgEtceteraApiHandlerFsm
{
	//// States
	WaitForInitState waitForInitState;
	/// <summary>
	/// One instance of each state is made per FSM and reused on every visit, so per-visit fields
	/// are reset in EnterState.
	/// </summary>
	ReadyState readyState;
	ReviewWaitForResponseState reviewWaitForResponseState;
	SMSWaitForResponseState smsWaitForResponseState;
	EmailWaitForResponseState emailWaitForResponseState;
	WebWaitForResponseState webWaitForResponseState;

	public LgEtceteraPCFsm() 
	{
		this.waitForInitState = new WaitForInitState(this);
		this.readyState = new ReadyState(this);
		this.reviewWaitForResponseState = new ReviewWaitForResponseState(this);
		this.smsWaitForResponseState = new SMSWaitForResponseState(this);
		this.emailWaitForResponseState = new EmailWaitForResponseState(this);
		this.webWaitForResponseState = new WebWaitForResponseState(this);
	}

	public override void Start()
	{
		base.Start();
		SwapState(waitForInitState);
	}

	/// <summary>
	/// Empty, so the inherited counter still rises and falls but no indicator appears.
	/// </summary>
	public override void _ShowLoading(bool bShow)
	{
	}

	public override ILgEtceteraApi GetApi()
	{
		// Before Start there is no current state and this asserts; afterwards the cast holds
		// because every state here derives from LgEtceteraApiHandlerState.
		LgBaseClass.DebugAssert(base.CurrentState != null, "Requested state should never be null.");
		return (ILgEtceteraApi)base.CurrentState;
	}

	public override void OnApplicationPaused()
	{
		base.OnApplicationPaused();			
	}


	/// <summary>
	/// Base for this FSM's states; keeps a typed reference to the FSM so states can reach its
	/// private state fields.
	/// </summary>
	public abstract class EtceterEditorState : LgEtceteraApiHandlerState
	{		
		protected LgEtceteraPCFsm mainFsm;
		protected float timeOut;
		protected float fakeEventTimer;

		public EtceterEditorState(LgEtceteraApiHandlerFsm parent) : base(parent) 
		{
			// The cast throws InvalidCastException if the parent is another
			// LgEtceteraApiHandlerFsm type.
			this.mainFsm = (LgEtceteraPCFsm) parent;
		}

		public override void EnterState()
		{
			base.EnterState();
			// Zeroed on every entry so each request waits the full 5 seconds, not the remainder of
			// an earlier visit.
			timeOut = 0;
			fakeEventTimer = 0;
		}
	}


	public class WaitForInitState : EtceterEditorState
	{
		/// <summary>
		/// Keeps its value across visits, since the state instance is reused.
		/// </summary>
		bool initCalled;

		public WaitForInitState(LgEtceteraPCFsm parent) : base(parent) {}
		public override bool IsAvailable() { return true; }
		/// <summary>
		/// Reports busy only once Init has been called.
		/// </summary>
		public override bool IsBusy() { return initCalled; }
		public override void Init(LgEtceteraManagerParams initParams)
		{
			LgBaseClass.DebugLog("Init called in LgEtceteraPCFsm");
			// Only the first Init swaps to ready; repeated calls just log.
			if(!initCalled)
			{
				initCalled = true;
				SwapState(mainFsm.readyState);
			}
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState() - LgEtceteraPCFsm : WaitForInitState");
			base.EnterState();
			
			// If the FSM returns to this state after Init, it moves straight on to ready.
			if(initCalled)
			{
				SwapState(mainFsm.readyState);
			}
		}
	}

	public class ApiUnavailableState : EtceterEditorState
	{
		public ApiUnavailableState(LgEtceteraPCFsm parent) : base(parent) {}
		/// <summary>
		/// Reports unavailable and never busy; it has no transitions of its own.
		/// </summary>
		public override bool IsAvailable() { return false; }
		public override bool IsBusy() { return false; }

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState() - LgEtceteraPCFsm : ApiUnavailableState");
			base.EnterState();
		}
	}

	
	public class ReadyState : EtceterEditorState
	{
		public ReadyState(LgEtceteraPCFsm parent) : base(parent) {}
		public override bool IsAvailable() { return true; }
		public override bool IsBusy() { return false; }

		/// <summary>
		/// Arguments go into static fields of the waiting state, so a later request overwrites
		/// them.
		/// </summary>
		public override void ShowSMSComposer(string message) 
		{ 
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

		public override void PromptForRating() 
		{
			// Only asserts; here reviews go through AskForReviewNow.
			LgBaseClass.DebugAssert(false, "Use AskForReviewNow(string, string, string, string) instead of PromptForRating) due to no support"); 
		}

		public override void AskForReviewNow(string title, string message, string androidLink, string iOSLink) 
		{ 
			ReviewWaitForResponseState.title = title;
			ReviewWaitForResponseState.message = message;
			// Only the Android link is kept, as storeLink; iOSLink is not stored.
			ReviewWaitForResponseState.storeLink = androidLink;
			SwapState(mainFsm.reviewWaitForResponseState); 
		}

		public override void ShowWebPage(string URL) 
		{
			WebWaitForResponseState.URL = URL;
			SwapState(mainFsm.webWaitForResponseState); 
		}

		public override void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName) 
		{ 
			// Alerts are only logged as warnings, here and in each waiting state.
			LgBaseClass.DebugLogWarning("ShowAlertWithTitleMessageAndButton in LgEtceteraPCFsm - ReadyState " +
				"Title : " + title + " Message : " + message + " ButtonName : " + buttonName);
		}
		public override void SetLocalNotification(string message, string header, long millisecondsUntilDisplay) 
		{ 
			LgBaseClass.DebugLog("Setting local notification (in editor) - " + message + " - " + header + " - " + millisecondsUntilDisplay, "LgEtceteraPCFsm+ReadyState");
		}
		public override void ClearLocalNotifications() 
		{ 
			LgBaseClass.DebugLog("Clearing local notification (in editor)", "LgEtceteraPCFsm+ReadyState");
		}


	}

	public class ReviewWaitForResponseState : EtceterEditorState
	{
		public static string title;
		public static string message;
		public static string storeLink;
		
		public ReviewWaitForResponseState(LgEtceteraPCFsm parent) : base(parent) {}
		public override bool IsAvailable() { return true; }
		/// <summary>
		/// Busy for the whole wait, so callers polling IsBusy see the API as busy until ready
		/// returns.
		/// </summary>
		public override bool IsBusy() { return true; }

		public override void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName) 
		{ 
			LgBaseClass.DebugLogWarning("ShowAlertWithTitleMessageAndButton in LgEtceteraPCFsm - ReviewWaitForResponseState " +
				"Title : " + title + " Message : " + message + " ButtonName : " + buttonName);
		}

		public override void DoUpdate()
		{
			fakeEventTimer += GetDeltaTime();

			// With fakeEventTimer at 4.98 and a delta of 0.03 it reaches 5.01 and fires on that
			// update; the listener event comes first, then ShowLoadingProgress(false) balances the
			// call in EnterState, then the swap to ready.
			if(fakeEventTimer >= 5.0f)
			{
				// Here we notify the user
				LgEtceteraWrapper.onlyInstance.FireRatingComplete();
				ShowLoadingProgress(false);
				SwapState(this.mainFsm.readyState);
			}
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState() - LgEtceteraPCFsm : ReviewWaitForResponseState");
			base.EnterState();
			// Paired with ShowLoadingProgress(false) in DoUpdate; base.EnterState runs first so
			// the timers start at zero.
			ShowLoadingProgress(true);
		}
	}

	public class SMSWaitForResponseState : EtceterEditorState
	{
		public static string message;

		public SMSWaitForResponseState(LgEtceteraPCFsm parent) : base(parent) {}
		public override bool IsAvailable() { return true; }
		public override bool IsBusy() { return true; }

		public override void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName) 
		{ 
			LgBaseClass.DebugLogWarning("ShowAlertWithTitleMessageAndButton in LgEtceteraPCFsm - SMSWaitForResponseState " +
				"Title : " + title + " Message : " + message + " ButtonName : " + buttonName);
		}

		public override void DoUpdate()
		{
			// Same 5-second cycle as the review state, ending with FireSMSComposerComplete.
			fakeEventTimer += GetDeltaTime();
			
			if(fakeEventTimer >= 5.0f)
			{
				// Here we notify the user
				LgEtceteraWrapper.onlyInstance.FireSMSComposerComplete();
				ShowLoadingProgress(false);
				SwapState(this.mainFsm.readyState);
			}
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState() - LgEtceteraPCFsm : SMSWaitForResponseState");
			base.EnterState();
			ShowLoadingProgress(true);
		}
	}

	public class EmailWaitForResponseState : EtceterEditorState
	{
		/// <summary>
		/// Written by ReadyState.ShowMailComposer before this state is entered.
		/// </summary>
		public static string toAddress;
		public static string subject;    
		public static string body;
		public static bool isHTML;

		public EmailWaitForResponseState(LgEtceteraPCFsm parent) : base(parent) {}
		public override bool IsAvailable() { return true; }
		public override bool IsBusy() { return true; }

		public override void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName) 
		{ 
			LgBaseClass.DebugLogWarning("ShowAlertWithTitleMessageAndButton in LgEtceteraPCFsm - EmailWaitForResponseState " +
				"Title : " + title + " Message : " + message + " ButtonName : " + buttonName);
		}

		public override void DoUpdate()
		{
			fakeEventTimer += GetDeltaTime();
			
			// Same 5-second cycle, ending with FireMailComposerComplete.
			if(fakeEventTimer >= 5.0f)
			{
				// Here we notify the user
				LgEtceteraWrapper.onlyInstance.FireMailComposerComplete();
				ShowLoadingProgress(false);
				SwapState(this.mainFsm.readyState);
			}
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState() - LgEtceteraPCFsm : EmailWaitForResponseState");
			base.EnterState();
			ShowLoadingProgress(true);
		}
	}

	public class WebWaitForResponseState : EtceterEditorState
	{
		public static string URL;

		public WebWaitForResponseState(LgEtceteraPCFsm parent) : base(parent) {}
		public override bool IsAvailable() { return true; }
		public override bool IsBusy() { return true; }

		public override void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName) 
		{ 
			LgBaseClass.DebugLogWarning("ShowAlertWithTitleMessageAndButton in LgEtceteraPCFsm - WebWaitForResponseState " +
				"Title : " + title + " Message : " + message + " ButtonName : " + buttonName);
		}

		public override void DoUpdate()
		{
			fakeEventTimer += GetDeltaTime();
			
			// Same 5-second cycle, ending with FireReturnedFromWeb.
			if(fakeEventTimer >= 5.0f)
			{
				// Here we notify the user
				LgEtceteraWrapper.onlyInstance.FireReturnedFromWeb();
				ShowLoadingProgress(false);
				SwapState(this.mainFsm.readyState);
			}
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState() - LgEtceteraPCFsm : WebWaitForResponseState");
			base.EnterState();
			ShowLoadingProgress(true);
		}
	}
}

/*
 * Provides the shared layer behind the platform API: an FSM base that owns a loading-indicator
 * counter, a state base whose instances are the ILgEtceteraApi callers talk to, and
 * LgEtceteraWrapper, the single manager that builds and starts the platform FSM and a toast FSM.
 * Callers reach the API through LgEtceteraWrapper.GetApi, which returns the platform FSM's current
 * state, so the behavior of a call changes as that FSM moves between states. States turn nested
 * loading requests into one show and one hide through the counter on their parent FSM. Toast
 * messages queue in the wrapper's ToastList, and ToastFsm shows them one at a time through
 * LgCore's OnGUI event.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Settings object handed to ILgEtceteraApi.Init; the PC FSM's Init does not read any of these
/// fields.
/// </summary>
public class LgEtceteraManagerParams
{
	public string ReviewPrompt_RatingPromptTitle = "Rate this App!";
	public string ReviewPrompt_RatingPromptText = "If you are enjoying this App, please rate it!";
	public string ReviewPrompt_Package = string.Empty;
	public int ReviewPrompt_LaunchCount = 4;
	public int ReviewPrompt_HoursBetweenPrompts = 1;
	public int ReviewPrompt_HoursUntilFirstPrompt = 1;
}

// Abstract base FSM. This is mainly for loading indication logic.
public abstract class LgEtceteraApiHandlerFsm : LgPersistentFsm
{
	/// <summary>
	/// Number of outstanding ShowLoadingProgress(true) calls from this FSM's states; the indicator
	/// is shown while it is above zero, and hide calls reset it to zero whenever it would drop to
	/// zero or below.
	/// </summary>
	public int loadingIndicatorCount = 0;

	public LgEtceteraApiHandlerFsm() : base("LgEtceteraApiHandlerFsm")
	{
	}

	/// <summary>
	/// Subclasses override this and _ShowLoading; the base versions only assert, and this one then
	/// returns null.
	/// </summary>
	public virtual ILgEtceteraApi GetApi()
	{
		LgBaseClass.DebugAssert(false, "This must be implemented by the base class");
		return null;
	}

	public virtual void _ShowLoading(bool bShow)
	{
		LgBaseClass.DebugAssert(false, "This must be implemented by the base class");
	}
}



// Implements neutral ILgEtceteraApi with a layer concerning loading indication.
public abstract class LgEtceteraApiHandlerState : LgFsmState, ILgEtceteraApi
{
	/// <summary>
	/// Kept so pause, resume and loading counting reach the owning FSM's counter and _ShowLoading.
	/// </summary>
	LgEtceteraApiHandlerFsm parent;
	
	public LgEtceteraApiHandlerState(LgEtceteraApiHandlerFsm parent) : base(parent)
	{
		this.parent = parent;
	}
	
	// bools for keeping track of status of Loading indicator.
	private static bool sceneLoading = false;

	/// <summary>
	/// Pausing hides the indicator without touching the counter, so resuming can restore it.
	/// </summary>
	public override void OnApplicationPaused()
	{
		if(this.parent != null)
		{
			this.parent._ShowLoading(false);
		}		
	}
	public override void OnApplicationResumed()
	{
		// Re-shows only while requests are still outstanding, e.g. a count of 2 at pause brings
		// the indicator back on resume.
		if(this.parent != null && this.parent.loadingIndicatorCount != 0)
		{
			this.parent._ShowLoading(true);
		}		
	}
	
	////  Abstract ILgEtceteraApi implementations
	public virtual bool IsBusy() { LgBaseClass.DebugAssert(false, "IsBusy : Subclass must implement this."); return false; }
	/// <summary>
	/// Defaults for states that don't override them: after asserting, IsBusy returns false and
	/// IsAvailable returns true.
	/// </summary>
	public virtual bool IsAvailable() { LgBaseClass.DebugAssert(false, "IsAvailable : Subclass must implement this."); return true; }

	/// <summary>
	/// States that don't override Init treat any call as a repeat and assert.
	/// </summary>
	public virtual void Init(LgEtceteraManagerParams initParams) { LgBaseClass.DebugAssert(false, "Init : Already initialized!"); }


		// --
		// Loading Indicator interpretation of ShowSceneLoadingProgress and ShowLoadingProgress
	public void ShowSceneLoadingProgress(bool bShow)
	{
		// sceneLoading is static, so every state instance shares it and scene loading adds at most
		// one count: a second ShowSceneLoadingProgress(true) does nothing until a false call
		// clears the flag.
		if(bShow)
		{
			if(!sceneLoading)
			{
				sceneLoading = true;
				ShowLoadingProgress(true);
			}
		}
		else
		{
			if(sceneLoading)
			{
				sceneLoading = false;
				ShowLoadingProgress(false);
			}
		}
	}
	
	// Yes. This works such that if you Turn ShowLoadingProgress on 19 times, it will
	// need 19 ShowLoadingProgress(false) calls afterwards for the indicator to finally turn off.
	public void ShowLoadingProgress(bool bShow)
	{
		if(bShow)
		{
			// Only the step from 0 to 1 calls _ShowLoading(true); later show calls just raise the
			// count.
			if(this.parent.loadingIndicatorCount == 0)
			{
				parent._ShowLoading(bShow);
			}
			
			parent.loadingIndicatorCount++;
		}
		else
		{
			// Surplus hide calls are absorbed: from 0 the count goes to -1, is reset to 0, and
			// _ShowLoading(false) runs again.
			parent.loadingIndicatorCount--;
			if(parent.loadingIndicatorCount <= 0)
			{
				parent.loadingIndicatorCount = 0;
				parent._ShowLoading(bShow);
			}
		}
	}
	
	public bool IsShowingProgress()
	{
		// True while any show request is still outstanding.
		return parent.loadingIndicatorCount > 0;
	}
	
	
	
	// --
	// Api calls
	public virtual void ShowMailComposer(string toAddress, string subject, string body, bool isHTML) { }
	/// <summary>
	/// Platform calls default to doing nothing; each platform state overrides the ones it handles.
	/// </summary>
	public virtual void PromptForRating() { }
	public virtual void ShowWebPage(string URL) { }
	public virtual void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName) { }
	public virtual void AskForReviewNow(string title, string message, string androidLink, string iOSLink) { }
	public virtual void AskForReview() { }
	public virtual void ShowSMSComposer(string message) { }
	public virtual void SetLocalNotification(string message, string header, long millisecondsUntilDisplay) {}
	public virtual void ClearLocalNotifications() {}

	
	// --
	// 1st-party Toast API implementation
	public virtual void ShowToastMessage(string message)
	{
		// Queues the message on the wrapper; ToastFsm's idle state picks it up on a later update,
		// first in, first out.
		LgEtceteraWrapper.onlyInstance.ToastList.Add(message);
	}

	public virtual void SetToastDisplay(string style)
	{
	}

	
}


// --
// 1st-party wrapper for 3rd-party code (for managing components, e.g. FSMs)
public class LgEtceteraWrapper : LgManager
{

	/// <summary>
	/// Created in the constructor; GetApi forwards through it to its current state.
	/// </summary>
	LgEtceteraApiHandlerFsm systemSpecificFsm;
	
	public LgEtceteraWrapper() : base("LgEtceteraWrapper")
	{
		// Only one instance may exist; the constructor stores itself as the instance first so the
		// FSMs started below can reach onlyInstance.
		LgBaseClass.DebugAssert(_onlyInstance == null, "Dont multiply create this class");

		_onlyInstance = this;
		
		// Toast API implementation
		this.ToastList = new System.Collections.Generic.List<string>();
		// ToastList must exist before the toast FSM starts, because its idle state reads the list
		// on every update.
		toastFsm = new ToastFsm();
		toastFsm.Start();

		
		IsInit = true;
	
		// The constructor always creates an LgEtceteraAndroidFsm as the platform FSM, then starts
		// it.
		systemSpecificFsm = new LgEtceteraAndroidFsm();

		LgBaseClass.DebugAssert(systemSpecificFsm != null, "Couldn't implement an api handling FSM for this platform!");
		systemSpecificFsm.Start();
	}

	/// <summary>
	/// Becomes true inside the constructor, before the platform FSM is created and started.
	/// </summary>
	public static bool IsInit = false;
	
	private static LgEtceteraWrapper _onlyInstance = null;
	public static LgEtceteraWrapper onlyInstance
	{ 
		// Asserts if read before the constructor has run, then returns whatever is stored,
		// possibly null.
		get
		{LgBaseClass.DebugAssert(_onlyInstance != null, "Referenced LgEtceteraWrapper before initializing it!"); return _onlyInstance; }
		private set
		{ _onlyInstance = value; }
	}
	
	/// Toast API implementation members
	public System.Collections.Generic.List<string> ToastList;
	private ToastFsm toastFsm;

	
	public override void DoOnApplicationLoadScene()
	{		
	}
	
	public override void DoUpdate()
	{	
	}
	
	public static ILgEtceteraApi GetApi()
	{
		// The result is the platform FSM's current state, so it can differ between calls; a kept
		// result may be a state the FSM has since left.
		return onlyInstance.systemSpecificFsm.GetApi();
	}
	

	public void FireReturnedFromWeb()
	{
		// Loops over the array returned by eventListeners.GetElementArray; foreach casts each
		// element to ILgEtceteraListener and throws InvalidCastException for an element of another
		// type.
		object[] array = this.eventListeners.GetElementArray();
		
		foreach(ILgEtceteraListener listener in array)
		{
			listener.ReturnedFromWeb();
		}
	}
	
	public void FireRatingComplete()
	{
		// Same dispatch as FireReturnedFromWeb, calling RatingComplete on each listener.
		object[] array = this.eventListeners.GetElementArray();
		
		foreach(ILgEtceteraListener listener in array)
		{
			listener.RatingComplete();
		}
	}
	
	public void FireMailComposerComplete()
	{
		object[] array = this.eventListeners.GetElementArray();
		
		foreach(ILgEtceteraListener listener in array)
		{
			listener.MailComposerComplete();
		}
	}

	public void FireSMSComposerComplete()
	{
		object[] array = this.eventListeners.GetElementArray();
		
		foreach(ILgEtceteraListener listener in array)
		{
			listener.SMSComposerComplete();
		}
	}

	
	
	/// ToastFsm implementation
	private class ToastFsm : LgPersistentFsm 
	{    
		/// <summary>
		/// These static states and settings are shared by all ToastFsm instances and replaced
		/// whenever one is constructed. The cycle is idle until ToastList has an entry, show it for
		/// over 3 seconds, pause for over 1 second, then back to idle, so toasts never overlap.
		/// </summary>
		public static IdleState idleState;    
	    public static ShowToastState showToastState;
		public static DelayState delayState;
		public static string ToastStyle = "window";
		public static Rect DisplayRegion;

	    public ToastFsm() : base("LgEtcToastFsm")
	    {
	        idleState = new IdleState(this);
	        showToastState = new ShowToastState(this);
	        delayState = new DelayState(this);
	       	// Bottom fifth of the screen, sized once at construction: on 1920x1080 this is x 0, y
	       	// 864, width 1920, height 216.
	       	ToastFsm.DisplayRegion = new Rect(0, Screen.height * 0.8f, Screen.width, Screen.height * 0.2f);
	    }

		public override void Start()
		{
			base.Start();			
			// Entering idle first means queued toasts wait for the first update.
			SwapState(ToastFsm.idleState);			
		}

	    public class IdleState : LgFsmState 
	    {
	        public IdleState(LgFsm parent) : base(parent)
	        {
	        }
	            
	        public override void DoUpdate ()
	        {
	            base.DoUpdate ();
 	            if (LgEtceteraWrapper.onlyInstance.ToastList.Count > 0)
	            {
	               // The toast at index 0 is taken in ShowToastState.EnterState, not here.
	               SwapState(showToastState);
	            }
	        }
	    }

	    public class ShowToastState : LgFsmState 
	    {
	        private string ToastString;
	        private GUIStyle toastStyle = null;
	        
	        public ShowToastState(LgFsm parent) : base(parent)
	        {
	        }
	            
	        public override void EnterState ()
	        {
	            base.EnterState ();
				// Removing the entry on entry lets the next visit to this state show the following
				// message.
				this.ToastString = LgEtceteraWrapper.onlyInstance.ToastList[0];
				LgEtceteraWrapper.onlyInstance.ToastList.RemoveAt(0);
	            
	            // Drawing happens only through this OnGUI subscription; ExitState removes it, so
	            // each entry is paired with one removal.
	            LgCore.onlyInstance.OnGUI += this.ShowToast;
	        }
	        public override void DoUpdate ()
	        {
	            base.DoUpdate();
	            
	            // Measured from entry into this state, so a toast stays up for just over 3
	            // seconds.
	            if (this.GetDeltaTimeSinceLastState() > 3.0f)
	            {
	                this.SwapState(delayState);
	            }
	            
	        }       
	        public override void ExitState ()
	        {
	            base.ExitState();
	            LgCore.onlyInstance.OnGUI -= this.ShowToast;
	        }
	        public void ShowToast()
	        {
	            // Looks the style up on each draw: if the skin has no "window" style, "box" is
	            // used with centered text, otherwise the window style's text sits at its bottom
	            // center; the alignment is set on the style object the skin returns.
	            this.toastStyle = GUI.skin.FindStyle("window");
	            if (toastStyle == null) 
	            {                       
					this.toastStyle = GUI.skin.FindStyle("box");
					this.toastStyle.alignment = TextAnchor.MiddleCenter;
	            }
	            else
	            {
					this.toastStyle.alignment = TextAnchor.LowerCenter;
	            }
	            
	            // FlexibleSpace on both sides centers the box horizontally in DisplayRegion; the
	            // leading newline pushes the text down one line, and the box is at least 80 pixels
	            // wide without stretching.
	            GUILayout.BeginArea(LgEtceteraWrapper.ToastFsm.DisplayRegion);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Box("\n" + this.ToastString, toastStyle, GUILayout.MinWidth(80), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false));
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
	        }
	    }

	    public class DelayState : LgFsmState 
	    {
	        public DelayState(LgFsm parent) : base(parent)
	        {
	        }
	            
	        public override void DoUpdate ()
	        {
	            base.DoUpdate ();
	            // Enforces a gap of over 1 second after each toast before idle checks the queue
	            // again.
	            if(this.GetDeltaTimeSinceLastState() > 1.0f)
	            {
	                SwapState(ToastFsm.idleState);
	            }	                    
	        }
	    }	    
	}
}

/*
 * Wraps the AdColony Unity plugin in a state machine whose current state object is the
 * ILgAdColonyApi that callers use, so the same call behaves differently before Init, when ready
 * and while a video plays. LgAdColonyManager builds and starts one LgAdColonyNativeFsm. That
 * machine begins in WaitForInitState, where Init configures the plugin and moves to ReadyState.
 * ReadyState's play calls record the zone and video type and move to PlayingVideoState, which
 * shows the video. Plugin callbacks notify the manager's listeners and return to ReadyState, and
 * scene audio is muted for the length of the video.
 */
using System;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public class LgAdColonyManagerParams {
	public string AppId;
	/// <summary>
	/// Only ZoneIds is read by the shown Init methods; they pass it to AdColony.Configure.
	/// </summary>
	public string[] ZoneIds ;
}

public abstract class LgAdColonyApiHandlerFsm : LgPersistentFsm {

	public LgAdColonyApiHandlerFsm():base("LgAdColonyApiHandlerFsm"){}

	public virtual ILgAdColonyApi GetApi(){
		LgBaseClass.DebugAssert(false,"This must be implemented by the base class");
		return null;
	}
	/// <summary>
	/// Set to true by Init in the native states and returned by their IsAvailable.
	/// </summary>
	internal bool isAvailable;
}

/// <summary>
/// Each state is itself the API object; methods a state does not override log a warning naming the
/// current state and return false or empty, so such calls do nothing.
/// </summary>
public abstract class LgAdColonyApiHandlerState : LgFsmState, ILgAdColonyApi {
	
	protected LgAdColonyApiHandlerFsm parentFsm;
	public LgAdColonyApiHandlerState(LgAdColonyApiHandlerFsm parent):base(parent) {
		parentFsm = parent;
	}

	
	/// <summary>
	/// The default does nothing, so Init called in ReadyState or PlayingVideoState is ignored.
	/// </summary>
	public virtual void Init(LgAdColonyManagerParams initParams) {
	}
	
	public virtual bool IsBusy(){
		LgBaseClass.DebugLogWarning("IsBusy : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
		return false;
	}

	public virtual bool IsAvailable(){
		LgBaseClass.DebugLogWarning("IsAvailable : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
		return false;
	}
	
	public virtual bool IsAdAvailable(string zoneId){
		LgBaseClass.DebugLogWarning("IsAdAvailable : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
		return false;
	}

	public virtual bool IsV4VCAvailable(string zoneId) {
		LgBaseClass.DebugLogWarning("IsV4VCAvailable : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
		return false;
	}
	public virtual void OfferV4VC(string zoneId){
		LgBaseClass.DebugLogWarning("OfferV4VC : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
	}
	public virtual void PlayAd(string zoneId) {
		LgBaseClass.DebugLogWarning("PlayAd : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
	}
	public virtual void PlayV4VC(string zoneId) {
		LgBaseClass.DebugLogWarning("PlayV4VC : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
	}
	
	public virtual string GetV4VCAmount(string zoneId){
		LgBaseClass.DebugLogWarning("GetV4VCAmount : Subclass must implement this in state: "+ownerFsm.GetCurrentStateName());
		return string.Empty;
	}

}

public class LgAdColonyManager : LgManager {
	public static LgAdColonyManager onlyInstance;
	
	public LgAdColonyManager():base("LgAdColonyManager"){
		LgBaseClass.DebugAssert(onlyInstance==null,"Multiple LgAdColonyManager instances not supported!");
		onlyInstance = this;
		apiHandlerFsm = new LgAdColonyNativeFsm();
		apiHandlerFsm.Start();
	}
	
	public static ILgAdColonyApi GetApi(){
		// The returned object is the current state, so callers should fetch it again after a state
		// change instead of keeping it.
		LgBaseClass.DebugAssert(onlyInstance!=null&&onlyInstance.apiHandlerFsm!=null,"Not initialized yet");
		return onlyInstance.apiHandlerFsm.GetApi();
	}

	LgAdColonyApiHandlerFsm apiHandlerFsm;

	public void FireVideoFinished(){
		// Iterates over an array snapshot of the listeners; the foreach cast throws if a listener
		// does not implement ILgAdColonyListener.
		object[] listeners = eventListeners.GetElementArray();
		foreach (ILgAdColonyListener listener in listeners){
			listener.AdFinished();
		}
	}
	public void FireV4VCFinished(bool success, string name, int amount){
		object[] listeners = eventListeners.GetElementArray();
		foreach (ILgAdColonyListener listener in listeners){
			listener.V4VCFinished(success,name,amount);
		}
	}

}




public class LgAdColonyNativeFsm : LgAdColonyApiHandlerFsm {
	/// <summary>
	/// These are static and shared by every instance; each constructor replaces them.
	/// </summary>
	static WaitForInitState waitForInitState;
	static ReadyState readyState;
	static ApiUnavailableState apiUnavailableState;
	static PlayingVideoState playingVideoState;

	enum VideoType {
		V4VC,
		Ad
	}

	static LgFsmState nextState;
	/// <summary>
	/// Set by ReadyState before playback and read by OnV4VCResult. Until a play call it holds V4VC,
	/// the enum's first value.
	/// </summary>
	static VideoType currentlyPlaying;
	static LgAdColonyManagerParams AdColonyInitParams;

	public LgAdColonyNativeFsm() {
		waitForInitState = new WaitForInitState(this);
		readyState = new ReadyState(this);
		apiUnavailableState = new ApiUnavailableState(this);
		playingVideoState = new PlayingVideoState(this);
		
		// Ensures one persistent "AdColony" GameObject carrying the plugin component exists,
		// surviving scene loads.
		GameObject foundAdColony = GameObject.Find ("AdColony");
		LgBaseClass.DebugAssert( foundAdColony == null , "There should not be one of these in the scene already!");
		if (foundAdColony == null) {
			foundAdColony = new GameObject ("AdColony");
			foundAdColony.AddComponent ("AdColony");
			GameObject.DontDestroyOnLoad (foundAdColony);
		}

		// Plain assignment replaces any handlers that were already set.
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.OnV4VCResult = OnV4VCResult;
		AdColony.OnVideoStarted = OnVideoStarted;
	}

	public override void Start(){
		base.Start();
		// Until Init runs, GetApi hands out WaitForInitState.
		SwapState(waitForInitState);
	}

	public override ILgAdColonyApi GetApi(){
		LgBaseClass.DebugAssert(CurrentState!=null,"Requested state should never be null.");
		// The cast holds because every state derives from LgAdColonyApiHandlerState.
		return (ILgAdColonyApi)CurrentState;
	}
	
	/// <summary>
	/// Runs both as the plugin callback and directly from PlayingVideoState when no video is
	/// available, so listeners get AdFinished for failed attempts too. Listeners are notified
	/// before the state returns to ready.
	/// </summary>
	void OnVideoFinished() {
		LgBaseClass.DebugLog("OnVideoFinished");
		LgAdColonyManager.onlyInstance.FireVideoFinished();
		if (CurrentState != readyState) { 
			SwapState(readyState);
		}
		foreach(AudioSource s in sourcesOffForVideo)
		{
		    // Sources destroyed during the video compare equal to null in Unity and are skipped.
		    if (s != null) ((Behaviour)s).enabled = true;
		}
		// Cleared so a second finish does not re-enable sources that were switched off since.
		sourcesOffForVideo = new AudioSource[0];
	}
	
	// The audio sources OnVideoStarted switched off, switched on again when the video finishes.
	private AudioSource[] sourcesOffForVideo = new AudioSource[0];

	void OnVideoStarted() {
		LgBaseClass.DebugLog("OnVideoStarted");
		// Every enabled audio source in the scene is disabled while the video plays.
		AudioSource[] objects = UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		// Only sources that were enabled are recorded, so sources that were already off stay off
		// afterwards.
		sourcesOffForVideo = System.Array.FindAll(objects, s => ((Behaviour)s).enabled);
		foreach(AudioSource s in sourcesOffForVideo)
		{
		    ((Behaviour)s).enabled = false;
		}
	}

	// HACK - So temporarily exclude V4VC payouts if we started an ad
	void OnV4VCResult(bool success, string name, int amount) {
		// Drops the result while an ordinary ad is the current video.
		if (currentlyPlaying == VideoType.Ad) return;
		LgBaseClass.DebugLog("OnV4VCResult success : "+success+" name : "+name+" amount : "+amount);
		LgAdColonyManager.onlyInstance.FireV4VCFinished(success,name,amount);
		SwapState(readyState);
	}

	public abstract class AdColonyApiState : LgAdColonyApiHandlerState {
		protected LgAdColonyNativeFsm mainFsm;
		public AdColonyApiState(LgAdColonyNativeFsm parent) : base(parent) {
			mainFsm = parent;
		}
		
		/// <summary>
		/// Only PlayingVideoState reports busy.
		/// </summary>
		public override bool IsBusy () {
			return false;
		}
		
		public override bool IsAvailable () {
			return mainFsm.isAvailable;
		}

		public override void EnterState () {
			base.EnterState();
			LgBaseClass.DebugLog(mainFsm.GetCurrentStateName()+".EnterState()");
		}

	}
	public class WaitForInitState : AdColonyApiState {
		public WaitForInitState(LgAdColonyNativeFsm parent) : base(parent) {
		}
		
		public override void Init (LgAdColonyManagerParams initParams) {
			LgBaseClass.DebugLog("Init called in AdColony");
			AdColonyInitParams = initParams;
			// Version and app id come from LgCore.EngineParams; only the zone list comes from
			// initParams.
			AdColony.Configure(LgCore.EngineParams.GameVersion,LgCore.EngineParams.AdColonyAppId,initParams.ZoneIds);
			mainFsm.isAvailable = true;
			SwapState(readyState);
		}
	}
	public class ApiUnavailableState : AdColonyApiState {
		public ApiUnavailableState(LgAdColonyNativeFsm parent) : base(parent) {
		}
		public override void Init (LgAdColonyManagerParams initParams) {
			AdColony.Configure(LgCore.EngineParams.GameVersion,LgCore.EngineParams.AdColonyAppId,initParams.ZoneIds);
			mainFsm.isAvailable = true;
			SwapState(readyState);
		}
	}
	public class ReadyState : AdColonyApiState {
		public ReadyState(LgAdColonyNativeFsm parent) : base(parent) {
		}
		
		public override bool IsAdAvailable(string zoneId) {
			return AdColony.IsVideoAvailable(zoneId);
		}
		public override bool IsV4VCAvailable(string zoneId){
			return AdColony.IsV4VCAvailable(zoneId);
		}
		public override void PlayAd(string zoneId) {
			LgBaseClass.DebugLog("PlayAd called with zoneId in AdColony");
			currentlyPlaying = VideoType.Ad;
			playingVideoState.zoneId = zoneId;
			SwapState(playingVideoState);
		}
		public override void PlayV4VC(string zoneId) {
			LgBaseClass.DebugLog("PlayV4VC called with zoneId in AdColony");
			currentlyPlaying = VideoType.V4VC;
			// Read and then cleared by PlayingVideoState.EnterState, so it lasts for one play
			// only.
			playingVideoState.V4VC = true;
			playingVideoState.zoneId = zoneId;
			SwapState(playingVideoState);
		}
	}
	public class PlayingVideoState : AdColonyApiState {
		public String zoneId;
		public bool V4VC;
		public PlayingVideoState(LgAdColonyNativeFsm parent) : base(parent) {
		}
		public override bool IsBusy () {
			return true;
		}
		/// <summary>
		/// Does not call base.EnterState, so the shared entry log line is not written for this
		/// state. Example: PlayV4VC("z") with no reward video available shows the alert, fires
		/// AdFinished, swaps back to ReadyState, and then clears V4VC.
		/// </summary>
		public override void EnterState () {
			if (V4VC) {
				if (AdColony.IsV4VCAvailable(zoneId)) {
					AdColony.ShowV4VC(true,zoneId);
				} else {
					// The alert is shown only when the Etcetera API reports that it is available.
					if (LgEtceteraWrapper.GetApi().IsAvailable()) {
						LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Not Available","Adverts not currently available. Try again later.","Ok");
					}
					// The failure path reports through AdFinished, not V4VCFinished.
					mainFsm.OnVideoFinished();
				}
			} else {
				if (AdColony.IsVideoAvailable(zoneId)) {
					AdColony.ShowVideoAd(zoneId);
				} else {
					mainFsm.OnVideoFinished();
				}
			}
			// Runs even after OnVideoFinished has already swapped to ReadyState. The state object
			// is static, so the reset still applies to the next play.
			V4VC = false;
		}
	}
}

/*
 * Drives a native Parse plugin through a state machine in which the current state object is the
 * API, returned by GetApi, so each call behaves according to that state. The constructor builds
 * one instance of each state into static fields, creates a persistent LgParseListener object and
 * subscribes this instance's handlers to its events; Start then enters WaitForInitState. Busy
 * states start one native call in EnterState, and the matching listener handler swaps back to
 * ReadyState once the plugin replies. Queries made outside ReadyState are queued and replayed one
 * per update, and a shared static nextState lets a Facebook post wait until login and the profile
 * fetch have finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Ionic.Zlib;
using EvbeNia.FsmManagement;

public class LgParseNativeFsm : LgParseApiHandlerFsm
{
	/// <summary>The Facebook graph address the login's profile fetch goes to; Init sets it from its setting.</summary>
	public static string FacebookGraphUrl = "https://graph.facebook.com";

	#region Fsm states
	/// <summary>
	/// Holds one deferred Query call; ParseApiState.Query stores these in queryRequests, and
	/// ReadyState.DoUpdate replays them later in arrival order.
	/// </summary>
	public struct QueryRequests
	{
		public string classname;
		public string where;
		public int limit;
		public Action<bool, string, object> callback;
		
		public QueryRequests(string classname, string where, int limit, Action<bool, string, object> callback)
		{
			this.classname = classname;
			this.where = where;
			this.limit = limit;
			this.callback = callback;
		}
	}
	
	/// <summary>
	/// The states are static, so all instances share them and the constructor overwrites them; the
	/// listener handlers compare CurrentState against these references to tell whether a native
	/// reply belongs to the running operation.
	/// </summary>
	static WaitForInitState		waitForInitState		= null;
	static ReadyState			readyState				= null;
	static ApiUnavailableState	apiUnavailableState		= null;
	static FacebookLoginResponseState facebookLoginResponseState = null;
	static UserDataRequestResponseState userDataRequestResposneState = null;
	static PostMessageResponseState postMessageResponseState = null;
	static GetUserJsonState getUserJsonState = null;
	static SaveUserJsonState saveUserJsonState = null;	
	static QueryResponseState queryResponseState = null;
	
	/// <summary>
	/// Allows a single automatic retry: LoginFailed clears it on the first failure and swaps to the
	/// login state again; nothing shown sets it back to true, so later failures are reported at
	/// once.
	/// </summary>
	private bool retyFacebookLogin = true;
	
	#region ParseApiState
	/// <summary>
	/// Default behaviour for every state: queries are queued rather than run, and Init empties the
	/// queue; states that can act on a call override it.
	/// </summary>
	public abstract class ParseApiState : LgParseApiHandlerState
	{
		protected LgParseNativeFsm mainFsm;
	    public ParseApiState(LgParseNativeFsm parent) : base(parent) {
			mainFsm = parent;
	    }
		
		public override void EnterState () {
			base.EnterState ();
			EvbeNia.LgBaseClass.DebugLog(mainFsm.GetCurrentStateName() + ".EnterState()");
		}
		
		public override void ExitState () {
			base.ExitState ();
			EvbeNia.LgBaseClass.DebugLog(mainFsm.GetCurrentStateName() + ".ExitState()");
		}
		
		public override void RegisterForPushNotifications ()
		{
			LgParseBinding.registerParseForPush();
		}
		
		public override void Query(string classname, string where, int limit, Action<bool, string, object> callback)
		{
			// Appended at the end and taken from index 0, so queued queries run first-in
			// first-out.
			LgParseNativeFsm.queryRequests.Add(new LgParseNativeFsm.QueryRequests(classname, where, limit, callback));
		}
		
		public override void Init (LgParseManagerParams initParams)
		{
			// Init discards queries queued before it, and the callbacks of those are never called.
			LgParseNativeFsm.queryRequests.Clear();
		}
	}
	#endregion
	
	#region WaitForInitState
	public class WaitForInitState : ParseApiState
	{
		public WaitForInitState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override void Init (LgParseManagerParams initParams)
		{
			EvbeNia.LgBaseClass.DebugLog("Init called in LgParseNativeFsm");
			
			base.Init (initParams);
		
			LgParseNativeFsm.parseInitParams = initParams;
			// Ensure that all push channels follow the portal and name standard.
			string[] channelStrings = initParams.PushChannels.Split(new string[]{"###"}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < channelStrings.Length; i++)
			{
				channelStrings[i] = EvbeNia.LgCore.EngineParams.DistributionPortal.ToString() + "-"  + channelStrings[i];
			}
			initParams.PushChannels = string.Join("###", channelStrings);
			// Input with no non-empty channels joins to an empty string and skips the replacement;
			// the replacement also changes any dot in the portal prefix.
			if(!string.IsNullOrEmpty(initParams.PushChannels))
			{
				// Workaround for invalid characters being used by apps using us.
				initParams.PushChannels = initParams.PushChannels.Replace('.', '-');
			}
			
			UniParse.RESTAPIKey = initParams.RestApiKey;
			UniParse.applicationId = initParams.AppId;
			
			// Marked available before the native init replies; InitSuccess or InitFailed later set
			// the final value.
			mainFsm.isAvailable = true;
			// The plugin answers asynchronously through LgParseListener, whose init events reach
			// InitSuccess and InitFailed below.
			LgParseBinding.init(initParams.AppId, initParams.ClientKey, initParams.FacebookAppId);
		}
	}
	#endregion
	
	#region ApiUnavailableState
	/// <summary>
	/// Entered after a failed init; it repeats the WaitForInitState setup so Init can be retried,
	/// but leaves isAvailable as InitFailed set it.
	/// </summary>
	public class ApiUnavailableState : ParseApiState
	{
		public ApiUnavailableState(LgParseNativeFsm parent) : base(parent) {
	    }	
		
		public override void Init (LgParseManagerParams initParams)
		{
			EvbeNia.LgBaseClass.DebugLog("Init called in LgParseNativeFsm");
			
			base.Init (initParams);
		
			LgParseNativeFsm.parseInitParams = initParams;
			// Ensure that all push channels follow the portal and name standard.
			string[] channelStrings = initParams.PushChannels.Split(new string[]{"###"}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < channelStrings.Length; i++)
			{
				channelStrings[i] = EvbeNia.LgCore.EngineParams.DistributionPortal.ToString() + "-"  + channelStrings[i];
			}
			initParams.PushChannels = string.Join("###", channelStrings);
			if(!string.IsNullOrEmpty(initParams.PushChannels))
			{
				// Workaround for invalid characters being used by apps using us.
				initParams.PushChannels = initParams.PushChannels.Replace('.', '-');
			}
			
			UniParse.RESTAPIKey = initParams.RestApiKey;
			UniParse.applicationId = initParams.AppId;
			
			LgParseBinding.init(initParams.AppId, initParams.ClientKey, initParams.FacebookAppId);
		}
	}
	#endregion
	
	#region ReadyState
	/// <summary>
	/// The idle state: it turns API calls into swaps to the matching busy state, passing arguments
	/// through that state's public fields.
	/// </summary>
	public class ReadyState : ParseApiState
	{
		public ReadyState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override void LoginFacebookUser()
		{
			EvbeNia.LgBaseClass.DebugLogWarning("LoginFacebookUser in LgParseNative");
			SwapState(facebookLoginResponseState);
		}
		
		/// <summary>
		/// The fields are filled before the login check so the post state has them whether it is
		/// entered now or after login.
		/// </summary>
		public override void PostFacebookMessage (string message, string link, string linkName, string linkToImage, string caption)
		{
			postMessageResponseState.message = message;
			postMessageResponseState.link = link;
			postMessageResponseState.linkName = linkName;
			postMessageResponseState.linkToImage = linkToImage;
			postMessageResponseState.caption = caption;
			if(mainFsm.isFacebookLoggedIn)
			{
				EvbeNia.LgBaseClass.DebugLog ("User is logged in, going to PostState.");
				SwapState(postMessageResponseState);
			}
			else
			{
				EvbeNia.LgBaseClass.DebugLogWarning("User is not logged in, going to LoginState in LgParseNative.");
				// nextState makes UserDataRequestResponseState swap to the post state once login
				// and the profile fetch finish, instead of returning to ReadyState.
				nextState = postMessageResponseState;
				LoginFacebookUser();
			}
		}
		
		public override void Query(string classname, string where, int limit, Action<bool, string, object> callback)
		{
			queryResponseState.className = classname;
			queryResponseState.constraints = where;
			queryResponseState.limit = limit;
			queryResponseState.queryCompleteCallback = callback;
			
			SwapState(queryResponseState);
		}
		
		
		/// <summary>
		/// objectId is not passed on; the native call fetches the current user's JSON.
		/// </summary>
		public override void GetUser (string objectId, Action<bool, string, object> callback)
		{
			getUserJsonState.getCompleteCallback = callback;
			SwapState(getUserJsonState);
		}
	
		
		public override void SaveUser (object thisJson, Action<bool, string, object> callback)
		{
			saveUserJsonState.saveCompleteCallback = callback;
			// An argument that is not a Hashtable becomes null here and is encoded as such.
			saveUserJsonState.hash = thisJson as Hashtable;
			SwapState(saveUserJsonState);
		}
		
		/// <summary>
		/// Replays at most one queued query per update; Query swaps to QueryResponseState, so the
		/// rest wait until the machine is back in ReadyState.
		/// </summary>
		public override void DoUpdate ()
		{
			if(queryRequests != null && queryRequests.Count > 0)
			{
				QueryRequests query = (QueryRequests)queryRequests[0];
				queryRequests.RemoveAt(0);
				
				Query (query.classname, query.where, query.limit, query.callback);
			}
		}
	}
	#endregion
	
	#region FacebookLoginResponseState
	/// <summary>
	/// Busy while the native Facebook login runs; LoginSuccess or LoginFailed move it on.
	/// </summary>
	public class FacebookLoginResponseState : ParseApiState
	{
		private float timeOut = 0;
		
		public FacebookLoginResponseState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override bool IsBusy ()
		{
			return true;
		}
		
		public override void DoUpdate ()
		{
			timeOut += Time.deltaTime;
			if(timeOut >= EvbeNia.LgCore.EngineParams.NET_HTTP_TIMEOUT)
			{
			}
		}
	
		
		/// <summary>
		/// A post requested during login only records its data and sets nextState, so it runs after
		/// the login chain completes.
		/// </summary>
		public override void PostFacebookMessage (string message, string link, string linkName, string linkToImage, string caption)
		{
			postMessageResponseState.message = message;
			postMessageResponseState.link = link;
			postMessageResponseState.linkName = linkName;
			postMessageResponseState.linkToImage = linkToImage;
			postMessageResponseState.caption = caption;
			
			EvbeNia.LgBaseClass.DebugLogWarning("Currently in FacebookLoginResponseState. User is not logged in, waiting until logged in to post.");
			nextState = postMessageResponseState;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			timeOut = 0;
			// Uses parseInitParams saved by Init, so Init must have run before any login.
			LgParseBinding.loginParse(parseInitParams.FacebookPermissions, true);
		}
	}
	#endregion
	
	/// <summary>
	/// Called through LgParseListener when native init succeeds; paramDic must hold "objectId" and
	/// "sessionToken".
	/// </summary>
	public void InitSuccess(Hashtable paramDic)
	{
		EvbeNia.LgBaseClass.DebugLog("InitSuccess with objectId : " + paramDic["objectId"]);
		parseUserId = paramDic["objectId"].ToString();
		parseSessionToken = paramDic["sessionToken"].ToString();
		isAvailable = true;
		LgParseManager.onlyInstance.FireInitResult(true);
		SwapState(readyState);
	}
	
	public void InitFailed()
	{
		isAvailable = false;
		LgParseManager.onlyInstance.FireInitResult(false);
		SwapState(apiUnavailableState);
	}
	
	/// <summary>
	/// Called from the native login reply; param must hold "fromEpochExpiration" and "accessToken",
	/// plus "objectId" when "linkedWithParse" is true.
	/// </summary>
	public void LoginSuccess(Dictionary<string, string> param)
	{
		EvbeNia.LgBaseClass.DebugLog("LoginSuccess");
		string timeFromUnix = param["fromEpochExpiration"];
		fbToken = param["accessToken"];
		isFacebookLoggedIn = true;
		if(param.ContainsKey("linkedWithParse"))
		{
			if(Convert.ToBoolean(param["linkedWithParse"]))
			{
				parseUserId = param["objectId"];
				isParseLoggedIn = true;
			}
		}
		
		// Expiration arrives as seconds since the Unix epoch, possibly with a fraction that the
		// cast drops; for example "86400.5" becomes 86400, one day after the start value below.
		long unixDate = (long)double.Parse(timeFromUnix, System.Globalization.CultureInfo.InvariantCulture);
		DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		fbExpirationUtc = start.AddSeconds(unixDate);
		EvbeNia.LgBaseClass.DebugLog("CurrentState : " + CurrentState.ToString());
		// Only advances when this machine started the login; a reply arriving in another state
		// just updates the token fields.
		if(CurrentState == facebookLoginResponseState)
		{
			SwapState(userDataRequestResposneState);
		}
	}
	
	public void LoginFailed()
	{
		EvbeNia.LgBaseClass.DebugLog("LoginFailed");
		if(retyFacebookLogin)
		{
			EvbeNia.LgBaseClass.DebugLogWarning("Trying to login to Facebook again.");
			retyFacebookLogin = false;
			SwapState(facebookLoginResponseState);
		}
		else
		{
			isFacebookLoggedIn = false;
			LgParseManager.onlyInstance.FireLoginResult(false, "Failed to log in to Facebook.");
			
			if(CurrentState == facebookLoginResponseState)
			{
				SwapState(readyState);
			}

			// Drops any operation waiting on the login, such as a pending post, so it never runs.
			if(nextState != null)
			{
				nextState = null;
			}
		}
	}
	
	#region UserDataRequestResponseState
	/// <summary>
	/// Fetches the Facebook profile with the token from LoginSuccess, stores its id and name on the
	/// FSM, then reports the login result.
	/// </summary>
	public class UserDataRequestResponseState : ParseApiState
	{
		private WWW wwwRequest;
		
		public UserDataRequestResponseState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override bool IsBusy ()
		{
			return true;
		}
		
		public override void DoUpdate ()
		{
			// Polled each update until the request completes; wwwRequest is created in EnterState,
			// so that must have run first.
			if(wwwRequest.isDone)
			{
				if(!string.IsNullOrEmpty(wwwRequest.error))
				{
					EvbeNia.LgBaseClass.DebugLogWarning("error getting graph request : " + wwwRequest.error);
					LgParseManager.onlyInstance.FireLoginResult(false, wwwRequest.error);
				}
				else if(!string.IsNullOrEmpty(wwwRequest.text))
				{
					EvbeNia.LgBaseClass.DebugLogWarning("Got graph message : " + wwwRequest.text);
					Hashtable result = (Hashtable)JSON.JsonDecode(wwwRequest.text);
					
					// If the body is empty or decodes to null, no login result is fired, though
					// the state still moves on below.
					if(result != null)
					{
						if(result.ContainsKey("id"))
						{
							mainFsm.fbId = (string)result["id"];
						}
						if(result.ContainsKey("name"))
						{
							mainFsm.Username = (string)result["name"];
						}
						LgParseManager.onlyInstance.FireLoginResult(true, string.Empty);
					}
				}
				
				// Either way the state leaves: to the waiting operation, such as a post requested
				// during login, or back to ReadyState.
				if(nextState != null)
				{
					EvbeNia.LgBaseClass.DebugLogWarning("NextState is not null in UserDataRequestResponseState. : " + nextState.ToString());
					SwapState(nextState);
				}
				else
				{
					EvbeNia.LgBaseClass.DebugLogWarning("NextState is null in UserDataRequestResponseState.");
					SwapState(readyState);
				}
			}
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			// The token is appended as a query parameter to the graph "/me" path.
			wwwRequest = new WWW(FacebookGraphUrl + "/me?access_token=" + mainFsm.fbToken);
		}
	}
	#endregion
	
	#region PostMessageResponseState
	/// <summary>
	/// Hands one post to the native plugin; PostMessageSuccess or PostMessageFailed return to
	/// ReadyState.
	/// </summary>
	public class PostMessageResponseState : ParseApiState
	{
		public string message;
		public string link;
		public string linkName;
		public string linkToImage;
		public string caption;
		
		public PostMessageResponseState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override bool IsBusy ()
		{
			return true;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			LgParseBinding.postMessageWithImageAndLinkUsingParse(message, link, linkName, linkToImage, caption);
			// Fields are cleared after the native call so a later post cannot reuse earlier text.
			message = string.Empty;
			link = string.Empty;
			linkName = string.Empty;
			linkToImage = string.Empty;
			caption = string.Empty;
			
			// If this state was the pending nextState it has now run, so the marker is cleared and
			// UserDataRequestResponseState will not enter it again.
			if(nextState == postMessageResponseState)
			{
				nextState = null;
			}
		}
	}
	
	/// <summary>
	/// The result is fired in any state, but the swap back happens only while the post state is
	/// still current.
	/// </summary>
	public void PostMessageSuccess()
	{
		LgParseManager.onlyInstance.FirePostMessageResult(true);
		
		if(CurrentState == postMessageResponseState)
		{
			SwapState(readyState);
		}
	}
	
	public void PostMessageFailed(string param)
	{
		LgParseManager.onlyInstance.FirePostMessageResult(false);
		if(CurrentState == postMessageResponseState)
		{
			SwapState(readyState);
		}
	}
	#endregion
	
	#region SaveUserJsonState
	/// <summary>
	/// Encodes hash to JSON and passes it to the native save; the outcome arrives at
	/// JsonSaveSuccess or JsonSaveFailed.
	/// </summary>
	public class SaveUserJsonState : ParseApiState
	{
		public Hashtable		hash;
		public Action<bool, string, object> saveCompleteCallback = null;
		
		public SaveUserJsonState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override bool IsBusy ()
		{
			return true;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			LgParseBinding.saveUserJSONObject(JSON.JsonEncode(hash));
			hash = null;
			
			if(nextState == saveUserJsonState)
			{
				nextState = null;
			}
		}
	}

	public void PushRegisterFailed()
	{
		
		LgParseManager.onlyInstance.FirePushRegisterResult(false);
	}
	
	/// <summary>
	/// Once device registration succeeds, passes the channel string prepared in Init to the native
	/// registration.
	/// </summary>
	public void PushRegisterSuccess()
	{
		LgParseBinding.finalizeRegistration(parseInitParams.PushChannels);
		LgParseManager.onlyInstance.FirePushRegisterResult(true);
	}
	
	/// <summary>
	/// The callback stays set after use; only SaveUser replaces it.
	/// </summary>
	public void JsonSaveFailed()
	{
		if(saveUserJsonState.saveCompleteCallback != null)
		{
			saveUserJsonState.saveCompleteCallback(false, string.Empty, null);
		}
		if(CurrentState == saveUserJsonState)
		{
			SwapState(readyState);
		}
	}
	
	public void JsonSaveSuccess()
	{
		if(saveUserJsonState.saveCompleteCallback != null)
		{
			saveUserJsonState.saveCompleteCallback(true, string.Empty, null);
		}
		if(CurrentState == saveUserJsonState)
		{
			SwapState(readyState);
		}
	}
	#endregion
	
	#region GetUserJsonState
	/// <summary>
	/// GetUser's callback waits here; JsonGetSuccess passes it the Hashtable supplied by the
	/// plugin.
	/// </summary>
	public class GetUserJsonState : ParseApiState
	{
		public Action<bool, string, object> getCompleteCallback = null;
		
		public GetUserJsonState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override bool IsBusy ()
		{
			return true;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			LgParseBinding.getUserJSONObject();
			if(nextState == getUserJsonState)
			{
				nextState = null;
			}
		}
	}

	public void JsonGetFailed()
	{
		if(getUserJsonState.getCompleteCallback != null)
		{
			getUserJsonState.getCompleteCallback(false, string.Empty, null);
		}
		if(CurrentState == getUserJsonState)
		{
			SwapState(readyState);
		}
	}
	
	public void JsonGetSuccess(Hashtable json)
	{
		if(getUserJsonState.getCompleteCallback != null)
		{
			getUserJsonState.getCompleteCallback(true, string.Empty, json);
		}
		if(CurrentState == getUserJsonState)
		{
			SwapState(readyState);
		}
	}
	#endregion
	
	#region QueryResponseState
	/// <summary>
	/// Runs one native query and finishes through QuerySuccess, QueryFailed, or the timeout in
	/// DoUpdate.
	/// </summary>
	public class QueryResponseState : ParseApiState
	{
		public string 	className;
		public int		limit;
		public string	constraints;
		public Action<bool, string, object> queryCompleteCallback;
		
		private float	timeOut = 0;
		
		public QueryResponseState(LgParseNativeFsm parent) : base(parent) {
	    }
		
		public override bool IsBusy ()
		{
			return true;
		}
		
		public override void DoUpdate ()
		{
			// With NET_HTTP_TIMEOUT at 10, the first update where accumulated time passes 10 calls
			// QueryFailed, which calls back with false and returns to ReadyState.
			timeOut += GetDeltaTime();
			if(timeOut > EvbeNia.LgCore.EngineParams.NET_HTTP_TIMEOUT)
			{
				mainFsm.QueryFailed();
			}
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			timeOut = 0;
			LgParseBinding.queryParse(className, constraints, limit);
			
			if(nextState == queryResponseState)
			{
				nextState = null;
			}
		}
		
		/// <summary>
		/// Overridden empty, so the base ExitState and its log call do not run for this state.
		/// </summary>
		public override void ExitState ()
		{
		}
	}
	
	/// <summary>
	/// Acts only while the query state is current, so a native reply arriving after a timeout has
	/// already returned to ReadyState is ignored.
	/// </summary>
	public void QueryFailed()
	{
		EvbeNia.LgBaseClass.DebugLog("QueryFailed");
		if(CurrentState == queryResponseState)
		{
			if(queryResponseState.queryCompleteCallback != null)
			{
				queryResponseState.queryCompleteCallback(false, string.Empty, null);
			}
			queryResponseState.queryCompleteCallback = null;
		}
		if(CurrentState == queryResponseState)
		{
			SwapState(readyState);
		}
	}
	
	public void QuerySuccess(string param)
	{
		EvbeNia.LgBaseClass.DebugLog("QuerySuccess with : " + param);
		if(CurrentState == queryResponseState)
		{
			if(queryResponseState.queryCompleteCallback != null)
			{
				// param is the raw JSON text from the plugin; the callback receives its decoded
				// value.
				queryResponseState.queryCompleteCallback(true, string.Empty, JSON.JsonDecode(param));
			}
			queryResponseState.queryCompleteCallback = null;
		}
		if(CurrentState == queryResponseState)
		{
			SwapState(readyState);
		}
	}
	#endregion
	
	#endregion
	
	/// <summary>
	/// Shared by all states: the operation to run once the login chain finishes; each state clears
	/// it on entry when it was the one pending.
	/// </summary>
	static LgFsmState	nextState = null;
	static LgParseManagerParams parseInitParams = null;
	
	static ParseInstance auth_user;
	/// <summary>
	/// Queue of deferred QueryRequests, boxed in a non-generic ArrayList and created by the
	/// constructor.
	/// </summary>
	static ArrayList queryRequests = null;
    public LgParseNativeFsm()
    {
        waitForInitState		= new WaitForInitState(this);
        readyState				= new ReadyState(this);
        apiUnavailableState		= new ApiUnavailableState(this);
		facebookLoginResponseState = new FacebookLoginResponseState(this);
		userDataRequestResposneState = new UserDataRequestResponseState(this);
		postMessageResponseState = new PostMessageResponseState(this);
		getUserJsonState		= new GetUserJsonState(this);
		saveUserJsonState		= new SaveUserJsonState(this);
		queryResponseState	= new QueryResponseState(this);
		
		// Creates the listener object the native plugin reports to, kept alive across scene loads.
		GameObject container = GameObject.Find("LgParseListener");
		EvbeNia.LgBaseClass.DebugAssert(container == null, "There should not be one of these in the scene already!");
		if(container == null)
		{
			container = new GameObject("LgParseListener");
			container.AddComponent("LgParseListener");
			UnityEngine.Object.DontDestroyOnLoad(container);
		}
		queryRequests = new ArrayList();
		
		// Add delegates for Parse messages that will notify all listeners.
		LgParseListener.initFailedEvent 		+= InitFailed;
		LgParseListener.initSuccessEvent 		+= InitSuccess;
		LgParseListener.loginFailedEvent 		+= LoginFailed;
		LgParseListener.loginSuccessEvent 		+= LoginSuccess;
		LgParseListener.registerFailedEvent 	+= PushRegisterFailed;
		LgParseListener.registerSuccessEvent 	+= PushRegisterSuccess;
		LgParseListener.jsonSaveFailedEvent 	+= JsonSaveFailed;
		LgParseListener.jsonSaveSuccessEvent 	+= JsonSaveSuccess;
		LgParseListener.jsonGetFailedEvent 		+= JsonGetFailed;
		LgParseListener.jsonGetSuccessEvent 	+= JsonGetSuccess;
		LgParseListener.postMessageFailedEvent 	+= PostMessageFailed;
		LgParseListener.postMessageSuccessEvent += PostMessageSuccess;
		LgParseListener.queryFailedEvent 		+= QueryFailed;
		LgParseListener.querySuccessEvent 		+= QuerySuccess;
	}
	
	/// <summary>
	/// Until Start runs there is no current state for GetApi to return.
	/// </summary>
	public override void Start ()
	{
		base.Start ();
		SwapState(waitForInitState);
	}
	
	/// <summary>
	/// Callers use the current state as the API, so one call behaves differently per state; Query
	/// runs in ReadyState but is queued elsewhere.
	/// </summary>
	public override ILgParseApi GetApi()
	{
		EvbeNia.LgBaseClass.DebugAssert(CurrentState != null, "Requested state should never be null.");
		return (ILgParseApi)CurrentState;
	}
}

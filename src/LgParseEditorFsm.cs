/*
 * Runs the Parse backend connection during editor play as a state machine whose current state
 * object is also the API given to callers. Start enters a waiting state. Init stores the keys and
 * starts an anonymous login, which leads to the ready state on success or an unavailable state on
 * failure. The ready state holds one REST call at a time and passes it to a separate REST machine
 * only when that machine is idle. Each REST call is a state that sends one HTTP request, reports
 * through a callback and then returns the REST machine to idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using iGUI;
using HTTP;

using EvbeNia;
using UnityEngine;
using EvbeNia.LGJSONNODES;
using EvbeNia.FsmManagement;


public class LgParseEditorFsm : LgParseApiHandlerFsm
{
  #region DEFINES
  public const string LGJSONINFO = "lgjsoninfo";
  #endregion

  #region STATIC FSM STATES
  /// <summary>
  /// Static, so each new LgParseEditorFsm replaces the states every other instance refers to; each
  /// state keeps acting on the object that built it.
  /// </summary>
  private static WaitForInitState waitForInitState;
  private static AnonymousLoginState anonymousLoginState;
  private static ReadyState readyState;
  private static FacebookLoginState facebookLoginState;
  private static ApiUnavailableState apiUnavailableState;
  #endregion

  /// <summary>
  /// DoRestApiCallState reads the app id, REST key and session token from here for every request
  /// header, so requests use the values of the last object constructed.
  /// </summary>
  private static LgParseApiHandlerFsm onlyInstance;
  /// <summary>
  /// Separate machine that runs at most one DoRestApiCallState at a time; its null state means no
  /// request is in flight.
  /// </summary>
  private RestFsm restApiFsm;
  public LgParseEditorFsm()
  {
    onlyInstance = this;
    waitForInitState = new WaitForInitState(this);
    anonymousLoginState = new AnonymousLoginState(this);
    readyState = new ReadyState(this);
    facebookLoginState = new FacebookLoginState(this);
    apiUnavailableState = new ApiUnavailableState(this);
    restApiFsm = new RestFsm();
  }

  /// <summary>
  /// The REST machine is started before the first SwapState, since the anonymous login that follows
  /// Init swaps a request into it.
  /// </summary>
  public override void Start()
  {
    base.Start();
    restApiFsm.Start();
    SwapState(waitForInitState);
  }

  /// <summary>
  /// The active state is itself the API, so one call behaves differently by state: for example,
  /// Init is handled by WaitForInitState and Query by ReadyState.
  /// </summary>
  public override ILgParseApi GetApi()
  {
    LgBaseClass.DebugAssert(CurrentState != null, "Requested state should never be null.");
    return (ILgParseApi)(object)CurrentState;
  }

  #region REST API FSM
  public class RestFsm : LgPersistentFsm
  {
    public RestFsm()
      : base("RestFsm")
    {
    }
  }
  #endregion

  #region STATIC FSM STATES

  /// <summary>
  /// Base for the editor states; keeps the parent typed as LgParseEditorFsm so that states can
  /// reach its REST machine and login fields without casts.
  /// </summary>
  public abstract class ParseApiState : LgParseApiHandlerState
  {
    protected LgParseEditorFsm mainFsm;
    public ParseApiState(LgParseEditorFsm parent)
      : base(parent)
    {
      mainFsm = parent;
    }

    public override void EnterState()
    {
      base.EnterState();
      LgBaseClass.DebugLog(mainFsm.GetCurrentStateName() + ".EnterState()");
    }

    public override void RegisterForPushNotifications()
    {
      // not implemented in editor mode
    }
  }


  public class WaitForInitState : ParseApiState
  {
    public WaitForInitState(LgParseEditorFsm parent)
      : base(parent)
    {
    }

    public override bool IsBusy()
    {
      return false;
    }

    public override void EnterState()
    {
      base.EnterState();
      // Init may be called now, so the API reports itself available even though no login has
      // happened yet.
      mainFsm.isAvailable = true;
    }

    public override void Init(LgParseManagerParams initParams)
    {
      LgBaseClass.DebugLog("Init called in LgParseEditorFsm");

      mainFsm.parseInitParams = initParams;
      // Dots become hyphens, so "a.b" turns into "a-b"; null or empty channel lists are left
      // untouched.
      if (!string.IsNullOrEmpty(initParams.PushChannels))
      {
        initParams.PushChannels = initParams.PushChannels.Replace('.', '-');
      }
      // UniParse receives the same key and app id that DoRestApiCallState later reads from
      // parseInitParams.
      UniParse.RESTAPIKey = initParams.RestApiKey;
      UniParse.applicationId = initParams.AppId;
      SwapState(anonymousLoginState);
    }
  }

  public class ApiUnavailableState : ParseApiState
  {
    public ApiUnavailableState(LgParseEditorFsm parent)
      : base(parent)
    {
    }

    public override bool IsBusy()
    {
      return false;
    }

    public override void EnterState()
    {
      base.EnterState();
      mainFsm.isAvailable = false;
    }
  }

  public class AnonymousLoginState : ParseApiState
  {
    public AnonymousLoginState(LgParseEditorFsm parent)
      : base(parent)
    {
    }

    public override bool IsBusy()
    {
      // Stays busy from entering until the login reply moves the machine on.
      return true;
    }

    public override void EnterState()
    {
      base.EnterState();

      AuthData authData = SimpleNode.Create<AuthData>(null, null, "root");

      LgBaseClass.DebugLogWarning("this UUID is probably not unique, and has support issues on iOS and Android");
      // The lower-cased device id is cut into five dash-joined pieces: characters 0–7, 7–10,
      // 11–14, 15–18 and the last 12. For a 40-character id the last piece is 28–39. Ids shorter
      // than 19 characters make Substring throw.
      string str = SystemInfo.deviceUniqueIdentifier.ToLower();
      authData.anonAuthData.anonymous.id = str.Substring(0, 8) + "-" + str.Substring(7, 4) + "-" + str.Substring(11, 4) + "-" + str.Substring(15, 4) + "-" + str.Substring(str.Length - 12);

      string jsonString = JSON.JsonEncode(authData.json);
      LgBaseClass.DebugLog("logging in to parse with anonymous: " + jsonString);

      // Posts straight into the REST machine rather than queuing through ReadyState, replacing
      // whatever state it held.
      DoRestApiCallState postAnonLogin = new DoRestApiCallState(mainFsm.restApiFsm, "POST", "users", jsonString, AnonLoginCallback);
      mainFsm.restApiFsm.SwapState(postAnonLogin);
    }

    /// <summary>
    /// DoRestApiCallState calls this with the decoded reply on success, or with an error text and
    /// null otherwise.
    /// </summary>
    public void AnonLoginCallback(bool bSuccess, string error, object jsonResult)
    {
      if (bSuccess)
      {
        LgBaseClass.DebugLog("Correctly logged into parse with anon auth");
        // Listeners hear of success before the session token and user id are stored below.
        LgParseManager.onlyInstance.FireInitResult(true);

        // Missing objectId or sessionToken fields read as empty strings.
        var result = SimpleNode.Create<ParseLoginResult>(jsonResult, null, "root");
        mainFsm.parseSessionToken = result.sessionToken;
        mainFsm.parseUserId = result.objectId;
        mainFsm.isAvailable = true;
        SwapState(readyState);
      }
      else
      {
        LgParseManager.onlyInstance.FireInitResult(false);
        LgBaseClass.DebugLogWarning("failed to log into parse with anon auth: " + error);
        LgBaseClass.DebugLogWarning("parse going to api unavailable state");
        SwapState(apiUnavailableState);
      }
    }
  }

  /// <summary>
  /// Holds at most one pending request. Each API call asserts the slot is free and then fills it,
  /// and DoUpdate moves the request to the REST machine.
  /// </summary>
  public class ReadyState : ParseApiState
  {
    private DoRestApiCallState restApiCall;

    public ReadyState(LgParseEditorFsm parent)
      : base(parent)
    {
    }

    public override bool IsBusy()
    {
      // Busy only while a call waits in the slot; once the call is handed to the REST machine this
      // returns false even though the request is still running.
      return (restApiCall != null);
    }

    public override void DoUpdate()
    {
      // Hands the queued call over only when the REST machine is idle; with an empty slot this
      // swaps in null, which keeps the machine idle.
      if (mainFsm.restApiFsm.IsNullState())
      {
        mainFsm.restApiFsm.SwapState(restApiCall);
        restApiCall = null;
      }
    }

    public override void LoginFacebookUser()
    {
      SwapState(facebookLoginState);
    }

    public override void Query(string classname, string where, int limit, Action<bool, string, object> callback)
    {
      // Callers should check IsBusy first, because the slot holds a single call.
      LgBaseClass.DebugAssert(restApiCall == null, "Busy");
      classname = "classes/" + classname;
      if (!string.IsNullOrEmpty(where))
      {
        // The where clause is encoded as the value of "where" and joined to the limit by "&". For
        // where W and limit 10 this gives "classes/Name?where=" + Encode(W) + "&limit=10".
        classname = classname + "?where=" + URL.Encode(where) + "&limit=" + limit;
      }
      else
      {
        // The limit is always sent: Query("Score", null, 10) requests "classes/Score?limit=10".
        classname = classname + "?limit=" + limit;
      }
      restApiCall = new DoRestApiCallState(mainFsm.restApiFsm, "GET", classname, null, callback);
    }
 
    public override void GetUser(string objectId, Action<bool, string, object> callback)
    {
      LgBaseClass.DebugAssert(restApiCall == null, "Busy");
      restApiCall = new DoRestApiCallState(mainFsm.restApiFsm, "GET", "/users/" + objectId, null, callback);
    }

    /// <summary>
    /// Users are saved through the same PUT path with the class name "users", giving
    /// "users/&lt;objectId&gt;".
    /// </summary>
    public override void SaveUser(object thisJson, Action<bool, string, object> callback)
    {
      SaveObject("users", thisJson, callback);
    }

    public override void SaveObject(string classname, object thisJson, Action<bool, string, object> callback)
    {
      LgBaseClass.DebugAssert(restApiCall == null, "Busy");
      Hashtable hash = thisJson as Hashtable;
      LgBaseClass.DebugAssert(hash != null, "Not sure what im saving here: " + JSON.JsonEncode(thisJson));
      LgBaseClass.DebugAssert(hash.Contains("objectId"), "Need an objectId to save this: " + JSON.JsonEncode(thisJson));

      // Both cleaning steps work on the caller's own table, so that table loses the removed keys.
      CleanObject(thisJson);
      var jsonStr = jsonToString(thisJson);

      // hack because this system is demented
      if (!classname.Contains("users"))
      {
        // Only names containing "files" and not "users" gain the "classes/" prefix. "files"
        // becomes "classes/files/<id>", while "users" and other names are used as given.
        if (classname.Contains("files"))
        {
          classname = "classes/" + classname;
        }
      }
      restApiCall = new DoRestApiCallState(mainFsm.restApiFsm, "PUT", classname + "/" + hash["objectId"], jsonStr, callback);
    }

    /// <summary>
    /// Removes createdAt and updatedAt from the passed table before encoding, so the PUT body
    /// carries neither field.
    /// </summary>
    private string jsonToString(object json)
    {
      Hashtable hash = json as Hashtable;
      if (hash.Contains("createdAt"))
      {
        hash.Remove("createdAt");
      }
      if (hash.Contains("updatedAt"))
      {
        hash.Remove("updatedAt");
      }
      string jsonStr = JSON.JsonEncode(hash);
      return jsonStr;
    }
  }

  public class FacebookLoginState : ParseApiState
  {
    /// <summary>
    /// Values of the text fields, kept between editor sessions through PlayerPrefs.
    /// </summary>
    string FacebookId;
    string FacebookToken;
    string FacebookExpire;

    public FacebookLoginState(LgParseEditorFsm parent)
      : base(parent)
    {
    }

    public override bool IsBusy()
    {
      return true;
    }

    // get facebook data
    public override void EnterState()
    {
      FacebookId = string.Empty;
      FacebookToken = string.Empty;
      FacebookExpire = string.Empty;
      // DoPcLogin draws the form on every GUI pass while this state is active; ExitState removes
      // it.
      LgCore.onlyInstance.OnGUI += DoPcLogin;

      // Saved values prefill the form and default to empty on first use.
      FacebookToken = PlayerPrefs.GetString("EditorFacebookToken", string.Empty);
      FacebookId = PlayerPrefs.GetString("EditorFacebookId", string.Empty);
      FacebookExpire = PlayerPrefs.GetString("EditorFacebookExpire", string.Empty);
      base.EnterState();
    }

    public override void ExitState()
    {
      base.ExitState();
      LgCore.onlyInstance.OnGUI -= DoPcLogin;

      // Whatever was typed is saved on leaving, whether or not the login worked.
      PlayerPrefs.SetString("EditorFacebookToken", FacebookToken);
      PlayerPrefs.SetString("EditorFacebookId", FacebookId);
      PlayerPrefs.SetString("EditorFacebookExpire", FacebookExpire);
      PlayerPrefs.Save();
    }

    private void DoPcLogin()
    {
      // The area is inset 50 pixels from each screen edge; a 1024x768 screen gives a 924x668 box.
      GUILayout.BeginArea(new Rect(50f, 50f, Screen.width - 100, Screen.height - 100), string.Empty, "box");

      GUILayout.BeginHorizontal();
      GUILayout.Label("ID:");
      FacebookId = GUILayout.TextField(FacebookId);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Token:");
      FacebookToken = GUILayout.TextField(FacebookToken);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Expire:");
      FacebookExpire = GUILayout.TextField(FacebookExpire);
      GUILayout.EndHorizontal();

      if (GUILayout.Button("Login!"))
      {
        mainFsm.fbId = FacebookId;
        mainFsm.fbToken = FacebookToken;
        // Expire is a count of seconds from now, and int.Parse throws unless it is a whole number.
        // For example, "3600" gives an expiry one hour ahead, which is then converted to UTC.
        int expireIn = int.Parse(FacebookExpire);
        DateTime expire = DateTime.Now.AddSeconds(expireIn);
        mainFsm.fbExpirationUtc = expire.ToUniversalTime();
        // ISO 8601 UTC with milliseconds and a trailing Z, the form stored in expiration_date.
        string format = mainFsm.fbExpirationUtc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        AuthData authData = SimpleNode.Create<AuthData>(null, null, "root");
        authData.fbAuthData.facebook.id = mainFsm.fbId;
        authData.fbAuthData.facebook.access_token = mainFsm.fbToken;
        authData.fbAuthData.facebook.expiration_date = format;

        var jsonString = JSON.JsonEncode(authData.json);
        LgBaseClass.DebugLog("logging in to parse with facebook: " + mainFsm.fbId);
        // Each press of Login posts again and swaps the new request into the REST machine.
        DoRestApiCallState postFbLogin = new DoRestApiCallState( mainFsm.restApiFsm, "POST", "users", jsonString, FbParseLoginCallback );
        mainFsm.restApiFsm.SwapState(postFbLogin);
      }

      GUILayout.EndArea();
    }

    public void FbParseLoginCallback(bool bSuccess, string error, object jsonResult)
    {
      if (bSuccess)
      {
        // Parse login and Facebook login are tracked separately; the Facebook flag is set only
        // after the graph call succeeds.
        mainFsm.isParseLoggedIn = true;
        LgBaseClass.DebugLog("Correctly logged into parse with facebook auth");

        var result = SimpleNode.Create<ParseLoginResult>(jsonResult, null, "root");
        mainFsm.parseSessionToken = result.sessionToken;
        mainFsm.parseUserId = result.objectId;

        // Leaving this state runs ExitState, which removes the form and saves the entered values.
        SwapState(new ParseFacebookGraphRequestState(mainFsm, "me", GraphResult));
      }
      else
      {
        LgBaseClass.DebugLogWarning("failed to log into parse with facebook auth: " + error);
        LgParseManager.onlyInstance.FireLoginResult(false, error);
        // Every outcome ends in ReadyState, so the API stays usable after a failed Facebook login.
        SwapState(readyState);
      }
    }

    public void GraphResult(bool success, string result)
    {
      if (success)
      {
        mainFsm.isFacebookLoggedIn = true;
        // update the username and id
        Hashtable resultHash = (Hashtable)JSON.JsonDecode(result);
        // A reply without id or name keeps the values taken from the form.
        if (resultHash != null)
        {
          if (resultHash.ContainsKey("id"))
          {
            mainFsm.fbId = (string)resultHash["id"];
          }
          if (resultHash.ContainsKey("name"))
          {
            mainFsm.Username = (string)resultHash["name"];
          }
        }
        LgParseManager.onlyInstance.FireLoginResult(true, string.Empty);
        SwapState(readyState);
      }
      else
      {
        LgParseManager.onlyInstance.FireLoginResult(false, string.Empty);
        SwapState(readyState);
      }
    }
  }



  #endregion


  // some private classes for marshalling the info
  private class ParseLoginResult : HashNode
  {
    public ParseLoginResult() { }
    public string objectId { get { return TryGetValue<string>("objectId", string.Empty); } }
    public string sessionToken { get { return TryGetValue<string>("sessionToken", string.Empty); } }
  }
  private class AuthData : HashNode
  {
    public AuthData() { }
    /// <summary>
    /// Both accessors read the same "authData" key, so the body nests facebook or anonymous under
    /// one authData object, depending on which accessor builds it.
    /// </summary>
    public FbAuthData fbAuthData { get { return GetOrCreateChild<FbAuthData>("authData"); } }
    public AnonAuthData anonAuthData { get { return GetOrCreateChild<AnonAuthData>("authData"); } }
  }
  private class FbAuthData : HashNode
  {
    public FbAuthData() { }
    public FacebookData facebook { get { return GetOrCreateChild<FacebookData>("facebook"); } }
  }
  private class AnonAuthData : HashNode
  {
    public AnonAuthData() { }
    public AnonData anonymous { get { return GetOrCreateChild<AnonData>("anonymous"); } }
  }
  private class AnonData : HashNode
  {
    public AnonData() { }
    public string id { get { return GetValue<string>("id"); } set { SetValue<string>("id", value); } }
  }

  private class FacebookData : HashNode
  {
    public FacebookData() { }
    public string id { get { return TryGetValue<string>("id", string.Empty); } set { SetValue<string>("id", value); } }
    public string access_token { get { return TryGetValue<string>("access_token", string.Empty); } set { SetValue<string>("access_token", value); } }
    public string expiration_date { get { return TryGetValue<string>("expiration_date", string.Empty); } set { SetValue<string>("expiration_date", value); } }
  }


  #region DO_REST_API_CALL_STATE
  public class DoRestApiCallState : LgFsmState
  {
    /// <summary>
    /// UrlPath is appended to this base directly, with no separator added.
    /// </summary>
    private string baseURL = "https://api.parse.com/1/";
    private string HttpMethod;
    private string UrlPath;
    private string Payload;
    private Request req;
    /// <summary>
    /// May be null; errors are then only logged and successful results are dropped.
    /// </summary>
    private Action<bool, string, object> ResultCallback;

    public DoRestApiCallState(LgFsm parent, string httpMethod, string urlPath, string payload, Action<bool, string, object> callback)
      : base(parent)
    {
      HttpMethod = httpMethod;
      UrlPath = urlPath;
      Payload = payload;
      ResultCallback = callback;
    }

    public override void DoUpdate()
    {
      // Measured from entering this state. Once it passes the engine's HTTP time-out, the caller
      // gets a failure and the REST machine returns to idle.
      if (GetDeltaTimeSinceLastState() > LgCore.EngineParams.NET_HTTP_TIMEOUT)
      {
        if (ResultCallback != null)
        {
          ResultCallback(false, "Error: Timed out waiting reply", null);
        }
        // A reply that arrives after this no longer matches req and is ignored.
        req = null;
        SwapState(null);
      }
    }

    public override void EnterState()
    {
      base.EnterState();
      req = new HTTP.Request(HttpMethod, baseURL + UrlPath);
      // Headers come from the main object's stored init params, so Init must have run before any
      // request.
      req.AddHeader("X-Parse-Application-Id", LgParseEditorFsm.onlyInstance.parseInitParams.AppId);
      req.AddHeader("X-Parse-REST-API-Key", LgParseEditorFsm.onlyInstance.parseInitParams.RestApiKey);
      // The session token is added only once a login has stored one.
      if (LgParseEditorFsm.onlyInstance.parseSessionToken != null)
      {
        req.AddHeader("X-Parse-Session-Token", LgParseEditorFsm.onlyInstance.parseSessionToken);
      }
      req.AddHeader("Content-Type", "application/json");
      // Null or empty payloads send no body, as for GET calls.
      if (Payload != null && Payload.Length > 0)
      {
        req.Text = Payload;
      }
      LgBaseClass.DebugLog(string.Concat("Sending parse request: ", req.uri));
      req.Send(responseHandler);
    }

    private void responseHandler(Request request)
    {
      if (request != req)
      {
        return;
      }
      // An empty string means success; any text set below turns the reply into a failure.
      string errorStr = string.Empty;
      string url = request.uri.ToString();
      if (request.response != null && request.response.GetHeader("Location").Length > 0)
      {
        url = request.response.GetHeader("Location");
      }
      Hashtable json = null;
      try
      {
        json = (Hashtable)JSON.JsonDecode(request.response.Bytes);
      }
      catch (Exception ex)
      {
        errorStr = ex.ToString();
      }
      if (json != null)
      {
        // A decoded body with an "error" key is a Parse failure, and its message becomes the
        // error.
        if (json.ContainsKey("error"))
        {
          errorStr = (string)json["error"];
        }
      }
      else
      {
        // When decoding throws or the body is not an object, json stays null and this message
        // replaces the exception text.
        errorStr = "Null response from Parse - check your URL validity.";
      }
      if (errorStr.Length > 0)
      {
        if (ResultCallback != null)
        {
          ResultCallback(false, errorStr, null);
        }
        else
        {
          LgBaseClass.DebugLogWarning("Error with parse request: " + errorStr);
        }
      }
      else if (ResultCallback != null)
      {
        ResultCallback(true, string.Empty, json);
      }
      // Returning the REST machine to its null state lets ReadyState.DoUpdate hand over the next
      // queued call.
      SwapState(null);
    }
  }
  #endregion
}

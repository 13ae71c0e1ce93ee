using System;
using System.Collections;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Base of every Parse FSM state: the current state is the API. Each state overrides only the
/// calls it handles; a call the state does not handle reports failure through that call's own
/// result (its callback, or the listener result for login, post, push and account), so no caller
/// waits for an answer that never comes.
/// </summary>
public abstract class LgParseApiHandlerState : LgFsmState, ILgParseApi
{
    /// <summary>
    /// Typed reference to the parent, so states reach the shared data without casting.
    /// </summary>
    protected LgParseApiHandlerFsm parentFsm;

    public LgParseApiHandlerState(LgParseApiHandlerFsm parent) : base(parent)
    { parentFsm = parent; }

    private string NotHandled(string call)
    {
        string error = call + " is not available in state: " + parentFsm.GetCurrentStateName();
        LgBaseClass.DebugLogWarning(error);
        return error;
    }

    /// <summary>
    /// A call with a callback that the state does not handle answers it with failure.
    /// </summary>
    private void FailCallback(string call, Action<bool, string, object> callback)
    {
        string error = NotHandled(call);
        if (callback != null)
        {
            callback(false, error, null);
        }
    }

    //   *******************************************************  ILgParseApi

    /// <summary>
    /// Not busy unless a state waiting for an answer says so.
    /// </summary>
    public virtual bool IsBusy()
    {
        return false;
    }

    public bool IsAvailable()
    {
        return parentFsm.isAvailable;
    }

    public bool IsFacebookLoggedIn()
    {
        return parentFsm.isFacebookLoggedIn;
    }

    public bool IsParseLoggedIn()
    {
        return parentFsm.isParseLoggedIn;
    }

    public string GetUserId()
    {
        return parentFsm.parseUserId;
    }

    public string GetUserFacebookId()
    {
        return parentFsm.fbId;
    }

    public string GetFacebookUsername()
    {
        return parentFsm.Username;
    }

    /// <summary>
    /// Users sign in anonymously or through Facebook, so no password is kept.
    /// </summary>
    public string GetPassword()
    {
        return string.Empty;
    }

    /// <summary>
    /// The server sets createdAt and updatedAt itself, and LgParseEditorFsm.LGJSONINFO is the
    /// client's own bookkeeping; every other field, objectId included, may be sent.
    /// </summary>
    public bool IsEditableField(string key)
    {
        return key != "createdAt" && key != "updatedAt" && key != LgParseEditorFsm.LGJSONINFO;
    }

    /// <summary>
    /// Removes the fields that may not be sent from an object (a Hashtable) before it is saved.
    /// objectId stays, since it names the object to save.
    /// </summary>
    public void CleanObject(object json)
    {
        Hashtable hash = json as Hashtable;
        if (hash != null)
        {
            ArrayList keys = new ArrayList(hash.Keys);
            foreach (object key in keys)
            {
                if (!IsEditableField(key.ToString()))
                {
                    hash.Remove(key);
                }
            }
        }
    }

    public virtual void Init(LgParseManagerParams initParams)
    {
        NotHandled("Init");
    }

    public virtual void LoginFacebookUser()
    {
        LgParseManager.onlyInstance.FireLoginResult(false, NotHandled("LoginFacebookUser"));
    }

    public void CreateAccount(string name, string pass)
    {
        LgParseManager.onlyInstance.FireCreateAccountResult(false, NotHandled("CreateAccount"));
    }

    public virtual void RegisterForPushNotifications()
    {
        NotHandled("RegisterForPushNotifications");
        LgParseManager.onlyInstance.FirePushRegisterResult(false);
    }

    public void FinalizePushRegistration(string channels)
    {
        NotHandled("FinalizePushRegistration");
    }

    public virtual void Query(string classname, string @where, int limit, Action<bool, string, object> callback)
    {
        FailCallback("Query", callback);
    }

    public virtual void GetUser(string objectId, Action<bool, string, object> callback)
    {
        FailCallback("GetUser", callback);
    }

    public void GetClassInstance(string classname, string objectId, Action<bool, string, object> callback)
    {
        FailCallback("GetClassInstance", callback);
    }

    public virtual void SaveUser(object thisJson, Action<bool, string, object> callback)
    {
        FailCallback("SaveUser", callback);
    }

    public virtual void SaveObject(string classname, object thisJson, Action<bool, string, object> callback)
    {
        FailCallback("SaveObject", callback);
    }

    public virtual void PostFacebookMessage(string message, string link, string linkName, string linkToImage, string caption)
    {
        NotHandled("PostFacebookMessage");
        LgParseManager.onlyInstance.FirePostMessageResult(false);
    }
}

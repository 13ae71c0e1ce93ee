using System;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Holds the data shared by every state, so it survives state changes. The fields are public
/// because states (and the editor's REST calls) read them through a base-typed reference.
/// </summary>
public abstract class LgParseApiHandlerFsm : LgPersistentFsm
{
    public LgParseManagerParams parseInitParams = null;

    public string parseSessionToken = null;
    public string parseUserId = null;
    public string fbId = null;
    public string fbToken = null;
    public string Username = null;
    public DateTime fbExpirationUtc;

    public bool isAvailable = false;
    public bool isFacebookLoggedIn = false;
    public bool isParseLoggedIn = false;

    //-------------------------------------------------------
    public LgParseApiHandlerFsm() : base("LgParseApiHandlerFsm")
    {
    }

    //-------------------------------------------------------
    public virtual ILgParseApi GetApi()
    {
        LgBaseClass.DebugAssert(false, "This must be implemented by the base class");
        return null;
    }
}

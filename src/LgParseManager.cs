using EvbeNia;

public class LgParseManager : LgManager
{
    //-------------------------------------------------------
    /// <summary>
    /// Gets the only LgParseManager that exists.
    /// Use this to get the LgParseManager.
    /// </summary>
    /// <value>
    /// The only LgParseManager, or null while none exists (callers such as LgCore.GetEmailBody
    /// test for that).
    /// </value>
    public static LgParseManager onlyInstance
    {
        get
        {
            return _onlyInstance;
        }
        private set
        {
            _onlyInstance = value;
        }
    }

    private LgParseApiHandlerFsm systemSpecificFsm;
    private static LgParseManager _onlyInstance;

    //-------------------------------------------------------
    public LgParseManager() : base("LgParseManager")
    {
        LgBaseClass.DebugAssert(_onlyInstance == null, "Multiple LgParseManager instances not supported!");
        _onlyInstance = this;

#if UNITY_ANDROID && !UNITY_EDITOR
        systemSpecificFsm = new LgParseNativeFsm();
#else
        systemSpecificFsm = new LgParseEditorFsm();
#endif

        LgBaseClass.DebugAssert(systemSpecificFsm != null, "Couldn't implement an api handling FSM for this platform!");

        systemSpecificFsm.Start();
    }

    public override void DoDestroy()
    {
        onlyInstance = null;
        base.DoDestroy();
    }

    //-------------------------------------------------------
    /// <summary>
    /// Gets the api for the system.
    /// </summary>
    /// <returns>
    /// The api.
    /// </returns>
    public static ILgParseApi GetApi()
    {
        return onlyInstance.systemSpecificFsm.GetApi();
    }

    public void FireInitResult(bool bSuccess)
    {
        object[] array = eventListeners.GetElementArray();
        foreach (ILgParseListener listener in array)
        {
            listener.InitResult(bSuccess);
        }
    }

    public void FireLoginResult(bool bSuccess, string error)
    {
        object[] array = eventListeners.GetElementArray();
        foreach (ILgParseListener listener in array)
        {
            listener.LoginResult(bSuccess, error);
        }
    }

    public void FireCreateAccountResult(bool bSuccess, string error)
    {
        object[] array = eventListeners.GetElementArray();
        foreach (ILgParseListener listener in array)
        {
            listener.CreateAccountResult(bSuccess, error);
        }
    }

    public void FirePushRegisterResult(bool bSuccess)
    {
        object[] array = eventListeners.GetElementArray();
        foreach (ILgParseListener listener in array)
        {
            listener.PushRegisterResult(bSuccess);
        }
    }

    public void FirePostMessageResult(bool bSuccess)
    {
        object[] array = eventListeners.GetElementArray();
        foreach (ILgParseListener listener in array)
        {
            listener.PostMessageResult(bSuccess);
        }
    }
}

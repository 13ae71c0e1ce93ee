using EvbeNia;

public class LgPurchaseManager : LgManager
{
    //-------------------------------------------------------
    /// <summary>
    /// Gets the only LgPurchaseManager that exists.
    /// Use this to get the LgPurchaseManager.
    /// </summary>
    /// <value>
    /// The only LgPurchaseManager.
    /// </value>
    public static LgPurchaseManager onlyInstance
    {
        get
        {
            LgBaseClass.DebugAssert(_onlyInstance != null, "Referenced LgPurchaseManager before initializing.");
            return _onlyInstance;
        }
        private set
        {
            _onlyInstance = value;
        }
    }

    private LgPurchasingApiHandlerFsm systemSpecificFsm;
    private static LgPurchaseManager _onlyInstance;

    //-------------------------------------------------------
    public LgPurchaseManager() : base("LgPurchaseManager")
    {
        LgBaseClass.DebugAssert(_onlyInstance == null, "Multiple LgPurchaseManager instances not supported!");
        _onlyInstance = this;

#if UNITY_ANDROID && !UNITY_EDITOR
        systemSpecificFsm = new LgPurchasingAndroidFsm();
#elif (UNITY_IOS || UNITY_TVOS) && !UNITY_EDITOR
        systemSpecificFsm = new LgPurchasingIosFsm();
#else
        systemSpecificFsm = new LgPurchasingEditorFsm();
#endif

        LgBaseClass.DebugAssert(systemSpecificFsm != null, "Couldn't implement an api handling FSM for this platform!");

        systemSpecificFsm.Start();
    }

    //-------------------------------------------------------
    /// <summary>
    /// Gets the api for the system.
    /// </summary>
    /// <returns>
    /// The api.
    /// </returns>
    public static ILgPurchaseApi GetApi()
    {
        return onlyInstance.systemSpecificFsm.GetApi();
    }
    
    public void FirePurchaseSuccess(string product)
    {
        object[] array = eventListeners.GetElementArray();
        foreach (ILgPurchaseListener listener in array)
        {
            listener.PurchaseSuccess(product);
        }
    }

    public void FirePurchaseFailed(string product)
    {
        object[] array = eventListeners.GetElementArray();
        foreach (ILgPurchaseListener listener in array)
        {
            listener.PurchaseFailed(product);
        }
    }

}

using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingEditorFsm : LgPurchasingApiHandlerFsm
{
    private const bool PURCHASE_SUCCESS = true;
    private const bool INIT_SUCCESS = true;

    private WaitForInitState waitForInitState;
    private ApiUnavailableState apiUnavailableState;
    private ReadyState readyState;
    private PurchaseResponseState purchaseResponseState;
    private LgFsmState nextState;

    //-------------------------------------------------------
    public LgPurchasingEditorFsm() : base()
    {
        // The states are created before SwapState, because it needs an existing state object.
        waitForInitState = new WaitForInitState(this);
        apiUnavailableState = new ApiUnavailableState(this);
        readyState = new ReadyState(this);
        purchaseResponseState = new PurchaseResponseState(this);
        
        // Start off by waiting for the init call from the game code.
        SwapState(waitForInitState);
    }

    //-------------------------------------------------------
    public override ILgPurchaseApi GetApi()
    {
        LgBaseClass.DebugAssert((CurrentState != null), "Requested state should never be null.");
        return (ILgPurchaseApi)CurrentState;
    }

    public override void OnApplicationPaused()
    {
        base.OnApplicationPaused();
    }
}

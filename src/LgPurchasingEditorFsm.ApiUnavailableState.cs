using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingEditorFsm
{
    /// <summary>
    /// If the API is unresponsive for a long time then this state
    /// will be entered.
    /// 
    /// Will wait here until the API is available.
    /// (Probably means there is no internet connection.)
    /// </summary>
    [LgFsmStateDescription(Description:"Ready for purchase requests. Will swap states into " +
                                       "PurchaseResponseState",
                           Next:"Will swap to PurchaseResponseState when Purchase() is called." +
                                "(PurchaseResponseState)",
                           Instructions:"1. Just wait" +
                                        "2. Call Purchase() on this state",
                           Id:"ApiUnavailableState")]
    public class ApiUnavailableState : PurchasingEditorState
    {
        //-------------------------------------------------------
        public ApiUnavailableState(LgPurchasingEditorFsm parent) : base(parent)
        {
        }

        //-------------------------------------------------------
        public override bool IsAvailable()
        {
            // Unavailable and not busy means callers should not purchase, but they are not waiting
            // on a pending request either. Purchase and Init are not overridden here, so calling
            // them only reaches the base assert.
            return false;
        }

        //-------------------------------------------------------
        public override bool IsBusy()
        {
            return false;
        }
        
        //-------------------------------------------------------
        public override void EnterState()
       {
            base.EnterState();

            LgBaseClass.DebugLog("EnterState() : LgPurchasingEditorFsm - ApiUnavailableState");
        }
    }
}

using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Provides a Editor specific Fsm
/// </summary>
public partial class LgPurchasingEditorFsm
{
    /// <summary>
    /// The items being handled by the LgPurchasingEditorFsm should implement this class.
    /// </summary>
    public abstract class PurchasingEditorState : LgPurchasingApiHandlerState
    {
        //-------------------------------------------------------
        protected LgPurchasingEditorFsm mainFsm;
        protected float waitTime;

        //-------------------------------------------------------
        public PurchasingEditorState(LgFsm parent) : base(parent)
        {
            mainFsm = (LgPurchasingEditorFsm) parent;
        }

        //-------------------------------------------------------
        public override void UnInit()
        {
            LgBaseClass.DebugLog("UnInit called in LgPurchasingEditorFsm.");
            
            SwapState(mainFsm.waitForInitState);
        }
    }
}

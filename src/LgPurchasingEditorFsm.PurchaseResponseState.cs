/*
 * Simulates a store purchase in the editor. While this state is current, DoUpdate adds
 * GetDeltaTime to a timer. Once the timer reaches 4.0, every purchase listener is told the product
 * succeeded and the machine returns to ReadyState. No store is contacted, so the outcome is always
 * success.
 */
using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingEditorFsm
{
    /// <summary>
    /// Purchase Response State.
    /// Will request the API for the purchase and wait for various responses.
    /// Will exit when the purchase succeeds/fails or it times out.
    /// </summary>
    [LgFsmStateDescription(Description:"Will pass the Request to the API and will exit when" +
                                       "either it failed/succeeded or if it timed out.",
                           Next:"When there's a response (ReadyState)",
                           Instructions:"1. Just wait",
                           Id:"PurchaseResponseState")]
    public class PurchaseResponseState : PurchasingEditorState
    {
        //-------------------------------------------------------
        public float timeOut = 0.0f;

        /// <summary>
        /// Static, so it is shared by every instance. ReadyState.Purchase writes it before swapping
        /// here, and DoUpdate reads it when reporting the result.
        /// </summary>
        public static string product;

        //-------------------------------------------------------
        public PurchaseResponseState(LgPurchasingEditorFsm parent) : base(parent)
        {
        }

        //-------------------------------------------------------
        public override bool IsAvailable()
        {
            return true;
        }

        //-------------------------------------------------------
        public override bool IsBusy()
        {
            return true;
        }

        //-------------------------------------------------------
        public override void DoUpdate()
        {
            base.DoUpdate();
            timeOut += GetDeltaTime();
            // For example, with steps of 0.5 the eighth update brings the timer to 4.0 and ends
            // the wait.
            if (timeOut >= 4.0f)
            {
                // Listeners are notified before the swap, so they see the purchase finish while
                // this state is still current.
                LgPurchaseManager.onlyInstance.FirePurchaseSuccess(product);
                SwapState(mainFsm.readyState);
            }
        }

        //-------------------------------------------------------
        public override void EnterState()
        {
            base.EnterState();

            LgBaseClass.DebugLog("EnterState() : LgPurchasingEditorFsm - PurchaseResponseState");
            // Resetting on entry gives every purchase the full 4.0 wait, even if a previous
            // purchase left the timer high.
            timeOut = 0.0f;
        }
    }
}

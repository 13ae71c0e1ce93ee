#if UNITY_ANDROID
using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingAndroidFsm
{
    /// <summary>
    /// Starting state foe the FSM. Waits for data from API before
    /// entering the ReadyState.
    /// 
    /// If we don't instantly get a response from the API then this
    /// will enter the ApiUnavailableState
    /// </summary>
    [LgFsmStateDescription(Description:"Starting state. Waits for init and the start of the Fsm" +
                                       "and then swaps straight into the ReadyState.",
                           Next:"When Init has been called and the game has loaded. (ReadyState)",
                           Instructions:"1. Just wait and then enter ReadyState automatically.",
                           Id:"WaitForInitState")]
    public class WaitForInitState : PurchasingAndroidState
    {
        //-------------------------------------------------------
        public WaitForInitState(LgPurchasingAndroidFsm parent) : base(parent)
        {
        }

        //-------------------------------------------------------
        public override bool IsAvailable()
        {
            return false;
        }

        //-------------------------------------------------------
        public override bool IsBusy()
        {
            return initCalled;
        }

        //-------------------------------------------------------
        public override void DoUpdate()
        {
        }

        //-------------------------------------------------------
        public override void EnterState()
        {
            base.EnterState();

            LgBaseClass.DebugLog("EnterState() : LgPurchasingAndroidFsm - WaitForInitState");
        }
    }

}
#endif

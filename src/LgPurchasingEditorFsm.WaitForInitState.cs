/*
 * Starting state of the editor machine. Unlike the Android version, it reports available, so
 * GetApi callers can call Init right away. Init ignores its parameters and moves straight to
 * ReadyState.
 */
using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingEditorFsm
{
    /// <summary>
    /// Starting state foe the FSM. Waits for the Init call before
    /// entering the ReadyState.
    /// </summary>
    [LgFsmStateDescription(Description:"Starting state. Waits for init and the start of the Fsm" +
                                       "and then swaps straight into the ReadyState.",
                           Next:"When Init has been called and the game has loaded. (ReadyState)",
                           Instructions:"1. Just wait and then enter ReadyState automatically.",
                           Id:"WaitForInitState")]
    public class WaitForInitState : PurchasingEditorState
    {
        //-------------------------------------------------------
        bool initCalled = false;

        //-------------------------------------------------------
        public WaitForInitState(LgPurchasingEditorFsm parent) : base(parent)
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
            // Returns initCalled, which starts false.
            return initCalled;
        }

        //-------------------------------------------------------
        public override void EnterState()
        {
            base.EnterState();

            LgBaseClass.DebugLog("EnterState() : LgPurchasingEditorFsm - WaitForInitState");
        }

        //-------------------------------------------------------
        public override void Init(LgPurchaseManagerParams initParams)
        {
            // No SDK needs setting up in the editor, so the params are ignored.
            SwapState(mainFsm.readyState);
        }
    }

}

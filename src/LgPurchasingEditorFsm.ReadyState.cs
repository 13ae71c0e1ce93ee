/*
 * Idle state that accepts purchase requests. Purchase reads the id for the configured billing
 * portal from the caller's dictionary and stores it in the shared static
 * PurchaseResponseState.product. It then swaps to PurchaseResponseState, which simulates the
 * result. It reports available and not busy, so callers may start a purchase at once.
 */
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingEditorFsm
{
    /// <summary>
    /// When Init was called then this state will be entered by
    /// default.
    /// 
    /// Will wait here until there is a purchase request and will
    /// then request it.
    /// </summary>
    [LgFsmStateDescription(Description:"Ready for purchase requests. Will swap states into " +
                                       "PurchaseResponseState",
                           Next:"Will swap to PurchaseResponseState when Purchase() is called." +
                                "(PurchaseResponseState)",
                           Instructions:"1. If you have successfully called Init then you should" +
                                            "just be able to Instantly call Purchase() and you" +
                                            "will move to PurchaseResponseState",
                           Id:"ReadyState")]
    public class ReadyState : PurchasingEditorState
    {
        //-------------------------------------------------------
        public ReadyState(LgPurchasingEditorFsm parent) : base(parent)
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
            return false;
        }

        //-------------------------------------------------------
        public override void Purchase(Dictionary<string,string> product)
        {
            // Example: with the Google portal and a dictionary of {"GoogleId": "gem_pack"},
            // product becomes "gem_pack". If the dictionary lacks the portal's key, the Dictionary
            // indexer throws KeyNotFoundException and no swap happens. If the portal is none of
            // these three, the call does nothing and the machine stays here.
            if(LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Amazon)
            {
                // Change it to the appropriate Amazon id.
                PurchaseResponseState.product = product[AMAZON_KEYWORD];
                // The id is stored before the swap, so PurchaseResponseState has it ready when it
                // reports the result.
                SwapState(mainFsm.purchaseResponseState);
            } else if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Google)
            {
                // Change it to the appropriate google play id.
                PurchaseResponseState.product = product[GOOGLE_KEYWORD];
                SwapState(mainFsm.purchaseResponseState);
            } else if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Fortumo)
            {
                // Change it to the appropriate fortumo id.
                PurchaseResponseState.product = product[FORTUMO_KEYWORD];
                SwapState(mainFsm.purchaseResponseState);
            }
        }
        
        //-------------------------------------------------------
        public override void DoUpdate()
        {
            // Only the base update runs. The state leaves only through Purchase, or through UnInit
            // from the base state class.
            base.DoUpdate();
        }

        //-------------------------------------------------------
        public override void EnterState()
       {
            base.EnterState();

            LgBaseClass.DebugLog("EnterState() : LgPurchasingEditorFsm - ReadyState");
        }
    }
}

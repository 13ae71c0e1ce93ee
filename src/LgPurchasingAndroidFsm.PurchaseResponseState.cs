#if UNITY_ANDROID
using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingAndroidFsm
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
    public class PurchaseResponseState : PurchasingAndroidState
    {
        public static string product;

        //-------------------------------------------------------
        public PurchaseResponseState(LgPurchasingAndroidFsm parent) : base(parent)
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
            if (timeOut >= LgCore.EngineParams.NET_HTTP_TIMEOUT)
            {
                LgPurchaseManager.onlyInstance.FirePurchaseFailed(product);
                SwapState(mainFsm.readyState);
            }
        }

        //-------------------------------------------------------
        public override void EnterState()
        {
            base.EnterState();

            LgBaseClass.DebugLog("EnterState() : LgPurchasingAndroidFsm - PurchaseResponseState");
            LgBaseClass.DebugLog("Purchase product is : " + product);

            if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Amazon)
            {
                AmazonIAP.initiatePurchaseRequest(product);
            }
            else if(LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Google)
            {
                IABAndroid.purchaseProduct(product);
            }
            else if(LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Fortumo)
            {
                FortumoBinding.purchaseProduct(product);
            }
            
            timeOut = 0.0f;
        }
    }
}
#endif

#if UNITY_ANDROID
using EvbeNia;

/// <summary>
/// Provides a Android specific Fsm
/// </summary>
public partial class LgPurchasingAndroidFsm
{
    /// <summary>
    /// The items being handled by the LgPurchasingAndroidFsm should implement this class.
    /// </summary>
    public abstract class PurchasingAndroidState : LgPurchasingApiHandlerState
    {
        //-------------------------------------------------------
        protected bool initCalled = false;
        protected LgPurchasingAndroidFsm mainFsm;
        protected float timeOut = 0.0f;

        //-------------------------------------------------------
        public PurchasingAndroidState(EvbeNia.FsmManagement.LgFsm parent) : base(parent)
        {
            mainFsm = (LgPurchasingAndroidFsm) parent;
        }
        
        //-------------------------------------------------------
        public override void UnInit()
        {
            LgBaseClass.DebugLog("UnInit called in LgPurchasingAndroidFsm.");

            SwapState(mainFsm.waitForInitState);
        }

        //-------------------------------------------------------
        public override void Init(LgPurchaseManagerParams initParams)
        {
            LgBaseClass.DebugLog("Init called in LgPurchaseManager");

            if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Amazon)
            {
                //Initialise the API straight away.
                AmazonIAP.initiateItemDataRequest(initParams.skusToInitWith);
            }
            else if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Google)
            {
                IABAndroid.init(initParams.googleAndroidPublicKey);
            }
            else if(LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Fortumo)
            {
                FortumoBinding.init(initParams.serviceId, initParams.appSecret);
            }
            
            SwapState(mainFsm.readyState);
        }
    }
}
#endif

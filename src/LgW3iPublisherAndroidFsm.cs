#if UNITY_ANDROID
using System.Collections;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using SmartLib;

//====================================================================//
// The offer wall's FSM on Android: it drives the W3i publisher SDK (SmartLib).
// Init starts the SDK and waits for its answer (ready, or unavailable on failure). When ready it shows
// the offer wall and the featured offer, and asks the SDK for the currency the player earned on them:
// once the SDK is ready, and each time the app comes back to the front (the offer wall and the offers
// it leads to take the player out of the app). Each answer reaches the listeners through
// LgW3iPublisherManager.FireCurrentBalance, keyed by the currencies' display names.
//====================================================================//
public class LgW3iPublisherAndroidFsm : LgW3iApiHandlerFsm
{
    private WaitForInitState waitForInitState;
    private ApiUnavailableState apiUnavailableState;
    private ReadyState readyState;

    // Set while a balance request is out; the SDK's answer clears it.
    private bool balanceQueryPending = false;

    public LgW3iPublisherAndroidFsm()
    {
        waitForInitState = new WaitForInitState(this);
        apiUnavailableState = new ApiUnavailableState(this);
        readyState = new ReadyState(this);

        // The SDK sends its answers to this object, so it must exist once and survive scene loads.
        GameObject obj = GameObject.Find("W3iPublisherManager");
        LgBaseClass.DebugAssert(obj == null, "There should not be one of these in the scene already!");
        if (obj == null)
        {
            obj = new GameObject("W3iPublisherManager");
            obj.AddComponent<W3iPublisherManager>();
            GameObject.DontDestroyOnLoad(obj);
        }

        W3iPublisherManager.initializedEvent += initializedEvent;
        W3iPublisherManager.initializeFailedEvent += initializeFailedEvent;
        W3iPublisherManager.balancesReceivedEvent += balancesReceivedEvent;
        W3iPublisherManager.balanceRequestFailedEvent += balanceRequestFailedEvent;

        // Start off by waiting for the init call from the game code.
        SwapState(waitForInitState);
    }

    public override ILgW3iPublisherApi GetApi()
    {
        LgBaseClass.DebugAssert(CurrentState != null, "Requested state should never be null.");
        return CurrentState as ILgW3iPublisherApi;
    }

    //================================= SDK events ============================

    private void initializedEvent()
    {
        LgBaseClass.DebugLog("W3i initializedEvent - CurrentState:" + CurrentState);
        if (CurrentState != readyState)
        {
            SwapState(readyState);
        }
    }

    private void initializeFailedEvent(string error)
    {
        LgBaseClass.DebugLog("W3i initializeFailedEvent: " + error + " - CurrentState:" + CurrentState);
        if (CurrentState != apiUnavailableState)
        {
            SwapState(apiUnavailableState);
        }
    }

    private void balancesReceivedEvent(ArrayList balances)
    {
        LgBaseClass.DebugLog("W3i balancesReceivedEvent: " + balances.Count + " currencies");
        balanceQueryPending = false;
        LgW3iPublisherManager.onlyInstance.FireCurrentBalance(ProcessBalances(balances));
    }

    private void balanceRequestFailedEvent(string error)
    {
        LgBaseClass.DebugLog("W3i balanceRequestFailedEvent: " + error);
        balanceQueryPending = false;
    }

    //================================= states ================================

    public abstract class W3iAndroidState : LgW3iPublisherApiHandlerState
    {
        protected LgW3iPublisherAndroidFsm mainFsm;

        public W3iAndroidState(LgW3iPublisherAndroidFsm parent) : base(parent)
        {
            mainFsm = parent;
        }

        // Starts the SDK; its answer moves the FSM to ready or unavailable.
        protected void InitializeSdk(LgW3iPublisherManagerParams initParams)
        {
            LgBaseClass.DebugLog("Init called in LgW3iPublisherAndroidFsm");
            W3iPublisherBinding.initialize(initParams.AppId, initParams.AppName, initParams.PublisherId,
                initParams.AppPackageName, initParams.EnableLogging);
        }
    }

    /// <summary>
    /// Starting state: waits for Init, then for the SDK's answer. Busy while the answer is awaited.
    /// </summary>
    public class WaitForInitState : W3iAndroidState
    {
        private bool initCalled = false;

        public WaitForInitState(LgW3iPublisherAndroidFsm parent) : base(parent)
        {
        }

        public override bool IsAvailable()
        {
            return false;
        }

        public override bool IsBusy()
        {
            return initCalled;
        }

        public override void Init(LgW3iPublisherManagerParams initParams)
        {
            // Only the first call starts the SDK; later ones wait for the same answer.
            if (!initCalled)
            {
                initCalled = true;
                InitializeSdk(initParams);
            }
        }
    }

    /// <summary>
    /// The SDK failed to start. Init may be called again to retry.
    /// </summary>
    public class ApiUnavailableState : W3iAndroidState
    {
        public ApiUnavailableState(LgW3iPublisherAndroidFsm parent) : base(parent)
        {
        }

        public override bool IsAvailable()
        {
            return false;
        }

        public override bool IsBusy()
        {
            return false;
        }

        public override void Init(LgW3iPublisherManagerParams initParams)
        {
            InitializeSdk(initParams);
            SwapState(mainFsm.waitForInitState);
        }
    }

    /// <summary>
    /// The SDK is running: the offer wall, the featured offer and balance queries are handled here.
    /// Busy while a balance request is out.
    /// </summary>
    public class ReadyState : W3iAndroidState
    {
        public ReadyState(LgW3iPublisherAndroidFsm parent) : base(parent)
        {
        }

        public override bool IsAvailable()
        {
            return true;
        }

        public override bool IsBusy()
        {
            return mainFsm.balanceQueryPending;
        }

        public override void EnterState()
        {
            base.EnterState();
            LgBaseClass.DebugLog("EnterState() : LgW3iPublisherAndroidFsm - ReadyState");
            // Currency earned while the game was not running is collected as soon as the SDK is up.
            BalanceQuery();
        }

        public override void OnApplicationResumed()
        {
            base.OnApplicationResumed();
            // The player may come back from the offer wall or from an offer with currency earned.
            BalanceQuery();
        }

        public override void BalanceQuery()
        {
            // One request at a time: its answer reports everything earned up to then.
            if (!mainFsm.balanceQueryPending)
            {
                mainFsm.balanceQueryPending = true;
                W3iPublisherBinding.requestBalances();
            }
        }

        public override void ShowOfferWall()
        {
            W3iPublisherBinding.showOfferWall();
        }

        public override void ShowFeaturedOffer()
        {
            W3iPublisherBinding.showFeaturedOffer();
        }

        public override void SolicitAppUpdate()
        {
            W3iPublisherBinding.solicitAppUpdate();
        }
    }
}
#endif

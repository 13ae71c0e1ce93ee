#if UNITY_ANDROID
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FsmManagement;

public partial class LgPurchasingAndroidFsm : LgPurchasingApiHandlerFsm
{
    private WaitForInitState waitForInitState;
    private ApiUnavailableState apiUnavailableState;
    private ReadyState readyState;
    private PurchaseResponseState purchaseResponseState;
    private LgFsmState nextState;

    //-------------------------------------------------------
    public LgPurchasingAndroidFsm()
    {
        waitForInitState = new WaitForInitState(this);
        apiUnavailableState = new ApiUnavailableState(this);
        readyState = new ReadyState(this);
        purchaseResponseState = new PurchaseResponseState(this);
        
        //Create the appropriate api event listener.
        string amazonIAPGobName = string.Empty;
        if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Amazon)
        {
            amazonIAPGobName = "AmazonIAPManager";   
        }
        else if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Google)
        {
            amazonIAPGobName = "IABAndroidManager";
        }
        else if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Fortumo)
        {
            amazonIAPGobName = "FortumoManager";
        }
        LgCore.DebugAssert(amazonIAPGobName != string.Empty, "Did not correctly set up Billing Manager, check to make sure billing portal is set correctly in engine params.");

        //Make sure the event listener has been set up!
        GameObject amazonIAPGob = GameObject.Find(amazonIAPGobName);
        LgBaseClass.DebugAssert(amazonIAPGob == null, "There should not be one of these in the scene already!");
        if (amazonIAPGob == null)
        {
            amazonIAPGob = new GameObject(amazonIAPGobName);
            amazonIAPGob.AddComponent(amazonIAPGobName);
            Object.DontDestroyOnLoad(amazonIAPGob);
        }
        LgBaseClass.DebugAssert(amazonIAPGob != null, "Did not create the API event listener.");

        //Start off by waiting for the init call from the game code.
        SwapState(waitForInitState);

        // Listens for all the IAP events (IMPORTANT!)
        if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Amazon)
        {
            AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEventAmazon;
            AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEventAmazon;
            AmazonIAPManager.purchaseFailedEvent += purchaseFailedEventAmazon;
            AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEventAmazon;
            AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEventAmazon;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEventAmazon;
            AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEventAmazon;
            AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEventAmazon;
        }
        if(LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Google)
        {
            IABAndroidManager.billingSupportedEvent += billingSupportedEventGoogle;
            IABAndroidManager.purchaseSignatureVerifiedEvent += purchaseSignatureVerifiedEventGoogle;
            IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEventGoogle;
            IABAndroidManager.confirmationFailedEvent += confirmationFailedEventGoogle;
            IABAndroidManager.purchaseCancelledEvent += purchaseCancelledEventGoogle;
            IABAndroidManager.purchaseRefundedEvent += purchaseRefundedEventGoogle;
            IABAndroidManager.purchaseFailedEvent += purchaseFailedEventGoogle;
            IABAndroidManager.transactionsRestoredEvent += transactionsRestoredEventGoogle;
            IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailedEventGoogle;
        }
        if (LgCore.EngineParams.BillingPortal == EvbeNiaParams.BillingPortals.Fortumo)
        {
            FortumoManager.purchaseCancelledEvent += purchaseCancelledEventFortumo;
            FortumoManager.purchaseFailedEvent += purchaseFailedEventFortumo;
            FortumoManager.purchasePendingEvent += purchasePendingEventFortumo;
            FortumoManager.purchaseSucceededEvent += purchaseSucceededEventFortumo;
            FortumoManager.initializedEvent += initializedEventFortumo;
        }
    }

    //Item data request failed
    void itemDataRequestFailedEventAmazon()
    {
        LgBaseClass.DebugLog("itemDataRequestFailedEvent - CurrentState:" + CurrentState);
    }

    //Item data request succeeded
    void itemDataRequestFinishedEventAmazon(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
        LgBaseClass.DebugLog("itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count +
                            ", avaiable items: " + availableItems.Count + " - CurrentState:" + CurrentState);
        AVAILABLE_ITEMS = availableItems;
    }

    //Item purchase failure
    void purchaseFailedEventAmazon()
    {
        LgBaseClass.DebugLog("purchaseFailedEvent - CurrentState:" + CurrentState);
        //Player prefs will remove the item we have just purchased
        PlayerPrefs.SetString("ProductToPurchase", string.Empty);
        LgPurchaseManager.onlyInstance.FirePurchaseFailed(PurchaseResponseState.product);

        if (CurrentState != readyState)
        {
            SwapState(readyState);
        }
    }

    //Item purchase success
    void purchaseSuccessfulEventAmazon(AmazonReceipt receipt)
    {
        LgBaseClass.DebugLog("purchaseSuccessfulEvent: " + receipt + " - CurrentState:" + CurrentState);
        if (!AMAZON_RECEIPTS.Contains(receipt))
        {
            AMAZON_RECEIPTS.Add(receipt);
        }

        //Player prefs will remove the item we have just purchased
        PlayerPrefs.SetString("ProductToPurchase", string.Empty);

        LgPurchaseManager.onlyInstance.FirePurchaseSuccess(receipt.sku);

        if (CurrentState != readyState)
        {
            SwapState(readyState);
        }
    }

    //Purchase updates request failure
    void purchaseUpdatesRequestFailedEventAmazon()
    {
        LgBaseClass.DebugLog("purchaseUpdatesRequestFailedEvent - CurrentState:" + CurrentState);    
    }

    //Item purchase updates request successful.
    void purchaseUpdatesRequestSuccessfulEventAmazon(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {
        LgBaseClass.DebugLog("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count + " - CurrentState:" + CurrentState);
        foreach (AmazonReceipt receipt in receipts)
        {
            Debug.Log(receipt);
        }
        AMAZON_RECEIPTS = receipts;
    }

    //Amazon has become available.
    void onSdkAvailableEventAmazon(bool isTestMode)
    {
        LgBaseClass.DebugLog("onSdkAvailableEvent. isTestMode: " + isTestMode + " - CurrentState:" + CurrentState);
    }

    //ID response event.
    void onGetUserIdResponseEventAmazon(string userId)
    {
        LgBaseClass.DebugLog("onGetUserIdResponseEvent: " + userId + " - CurrentState:" + CurrentState);
        CURRENT_AUTHENTICATED_USER = userId;
    }
    // Google Events
    void billingSupportedEventGoogle(bool isSupported)
    {
        LgBaseClass.DebugLog("billingSupportedEvent: " + isSupported);

    }

    void purchaseSignatureVerifiedEventGoogle(string signedData, string signature)
    {
        LgBaseClass.DebugLog("purchaseSignatureVerifiedEvent. signedData: " + signedData + ", signature: " + signature); 
        if (CurrentState == purchaseResponseState)
        {
            Hashtable hashed = JSON.JsonDecode(signedData) as Hashtable;
            ArrayList orders = hashed["orders"] as ArrayList;
            Hashtable order = orders[0] as Hashtable;
            purchaseSucceededEventGoogle(order["productId"].ToString(), string.Empty);
        } 
    }
    
    void purchaseSucceededEventGoogle(string productId, string developerPayload)
    {
        LgBaseClass.DebugLog("purchaseSucceededEvent: " + productId +" developerPayload : " + developerPayload);

        //Player prefs will remove the item we have just purchased
        PlayerPrefs.SetString("ProductToPurchase", string.Empty);

        LgPurchaseManager.onlyInstance.FirePurchaseSuccess(productId);
        
        if (CurrentState != readyState)
        {
            SwapState(readyState);
        }
    }

    void purchaseCancelledEventGoogle(string productId, string developerPayload)
    {
        LgBaseClass.DebugLog("purchaseCancelledEvent: " + productId + " developerPayload : " + developerPayload);
        
        //Player prefs will remove the item we have just purchased
        PlayerPrefs.SetString("ProductToPurchase", string.Empty);

        LgPurchaseManager.onlyInstance.FirePurchaseFailed(productId);
        
        if (CurrentState != readyState)
        {
            SwapState(readyState);
        }
    }

    void confirmationFailedEventGoogle(string productId, string developerPayload)
    {
        LgBaseClass.DebugLog("confirmationFailedEventGoogle: " + productId + " developerPayload : " + developerPayload);
    }
    void purchaseRefundedEventGoogle(string productId, string developerPayload)
    {
        LgBaseClass.DebugLog("purchaseRefundedEvent: " + productId + " developerPayload : " + developerPayload);
    }
    
    void purchaseFailedEventGoogle(string productId, string developerPayload)
    {
        LgBaseClass.DebugLog("purchaseFailedEvent: " + productId + " developerPayload : " + developerPayload);

        //Player prefs will remove the item we have just purchased
        PlayerPrefs.SetString("ProductToPurchase", string.Empty);

        LgPurchaseManager.onlyInstance.FirePurchaseFailed(productId);
        
        if (CurrentState != readyState)
        {
            SwapState(readyState);
        }
    }
    
    void transactionsRestoredEventGoogle()
    {
        LgBaseClass.DebugLog("transactionsRestoredEvent");
    }
    
    void transactionRestoreFailedEventGoogle(string error)
    {
        LgBaseClass.DebugLog("transactionRestoreFailedEvent: " + error);
    }
    
    //Fortumo Events
    void initializedEventFortumo(bool success)
    {
        LgBaseClass.DebugLog("initializedEvent: " + success);
        if(success)
        {
            SwapState(readyState);
        }
        else
        {
            SwapState(apiUnavailableState);
        }
    }

    void purchaseSucceededEventFortumo(string productId)
    {
        LgBaseClass.DebugLog("purchaseSucceededEvent: " + productId);

        LgPurchaseManager.onlyInstance.FirePurchaseSuccess(productId);

        SwapState(readyState);
    }

    void purchaseCancelledEventFortumo(string productId)
    {
        LgBaseClass.DebugLog("purchaseCancelledEvent: " + productId);
        
        LgPurchaseManager.onlyInstance.FirePurchaseFailed(productId);

        SwapState(readyState);
    }

    void purchasePendingEventFortumo(string productId)
    {
        LgBaseClass.DebugLog("purchasePendingEvent: " + productId);
        SwapState(readyState);
    }

    void purchaseFailedEventFortumo(string productId)
    {
        LgBaseClass.DebugLog("purchaseFailedEvent: " + productId);

        LgPurchaseManager.onlyInstance.FirePurchaseFailed(productId);

        SwapState(readyState);
    }

    private List<AmazonReceipt> AMAZON_RECEIPTS = new List<AmazonReceipt>();
    private List<AmazonItem> AVAILABLE_ITEMS = new List<AmazonItem>();
    private string CURRENT_AUTHENTICATED_USER = string.Empty;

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
#endif

/*
 * Abstract base for the per-platform purchasing state machines. Its constants are the dictionary
 * keys that ReadyState.Purchase uses to pick a platform's product id, and subclasses override
 * GetApi.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public abstract class LgPurchasingApiHandlerFsm : LgPersistentFsm
{
    public const string AMAZON_KEYWORD = "AmazonId";
    public const string GOOGLE_KEYWORD = "GoogleId";
    public const string FORTUMO_KEYWORD = "FortumoId";
    public const string APPLE_KEYWORD = "AppleId";

    //-------------------------------------------------------
    public LgPurchasingApiHandlerFsm() : base("LgPurchasingApiHandlerFsm")
    {
    }

    //-------------------------------------------------------
    public virtual ILgPurchaseApi GetApi()
    {
        // Reached only if a subclass does not override GetApi; callers then get null.
        LgBaseClass.DebugAssert(false, "This must be implemented by the base class");
        return null;
    }
}

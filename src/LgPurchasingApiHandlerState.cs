/*
 * Base state that routes the purchase API calls to whichever FSM state is current, so each
 * concrete state can supply its own behaviour. Every default here fires a debug assertion naming
 * the current state, which flags a state that leaves a call unoverridden.
 */
using EvbeNia;
using EvbeNia.FsmManagement;

public abstract class LgPurchasingApiHandlerState : LgFsmState, ILgPurchaseApi 
{
    //-------------------------------------------------------
    public LgPurchasingApiHandlerState(LgFsm parent) : base(parent)
    {
    }

    //-------------------------------------------------------
    public virtual bool IsBusy()
    {
        LgBaseClass.DebugAssert(false, "IsBusy : Subclass must implement this in state: " + ownerFsm.GetCurrentStateName());
        // If execution continues past the assertion, an unimplemented state reports not busy.
        return false;
    }

    //-------------------------------------------------------
    public virtual bool IsAvailable()
    {
        LgBaseClass.DebugAssert(false, "IsAvailable : Subclass must implement this." + ownerFsm.GetCurrentStateName());
        // The unimplemented default still reports the purchase API as available.
        return true;
    }

    //-------------------------------------------------------
    public virtual void Init(LgPurchaseManagerParams initParams)
    {
        LgBaseClass.DebugAssert(false, "Init : Subclass must implement this." + ownerFsm.GetCurrentStateName());
    }

    //-------------------------------------------------------
    public virtual void Purchase(System.Collections.Generic.Dictionary<string,string> product)
    {
        LgBaseClass.DebugAssert(false, "Purchase : Subclass must implement this." + ownerFsm.GetCurrentStateName());
    }

    //-------------------------------------------------------
    public virtual void UnInit()
    {
        LgBaseClass.DebugAssert(false, "UnInit : Subclass must implement this." + ownerFsm.GetCurrentStateName());
    }
}

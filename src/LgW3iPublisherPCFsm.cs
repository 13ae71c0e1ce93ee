/*
 * Supplies a publisher FSM that sits in a single state. That state reports the API as unavailable
 * and busy, and it ignores Init.
 */
using SmartLib;
using EvbeNia;
using EvbeNia.FsmManagement;

//====================================================================//
public class LgW3iPublisherPCFsm : LgW3iApiHandlerFsm
{
    public LgW3iPublisherPCFsm()
    {
        // Entering ReadyState at construction makes CurrentState non-null before GetApi can run.
        readyState = new ReadyState(this);
        SwapState(readyState);
    }

    public override ILgW3iPublisherApi GetApi()
    {
        LgBaseClass.DebugAssert(CurrentState != null, "Requested state should never be null.");
        // The as cast returns null instead of throwing if the current state does not implement the
        // API.
        return CurrentState as ILgW3iPublisherApi;
    }

    //Dummy state subclass
    public class ReadyState : LgW3iPublisherApiHandlerState
    {
        public ReadyState(LgW3iPublisherPCFsm parent) : base(parent)
        {
        }

        public override bool IsAvailable()
        {
            return false;
        }

        public override bool IsBusy()
        {
            return true;
        }

        public override void Init(LgW3iPublisherManagerParams initParams)
        {
            // do nothing
        }
    }

    private ReadyState readyState;
}

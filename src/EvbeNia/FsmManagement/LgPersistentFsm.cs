namespace EvbeNia.FsmManagement
{
public abstract class LgPersistentFsm : LgFsm
{
	public LgPersistentFsm( string name ) : base( name )
	{
		// Persistence also passes to every state built for this FSM.
		MakePersistent();
	}

  //This is for game 
  public virtual void UpdateVarsCallback(string fromVersion, string toVersion)
  {
    // The base asserts, so subclasses must replace this method rather than extend it.
    DebugAssert( false, "This needs to be overwritten by the subclass. And do NOT call the base" );
  }
  
	//This is a generic lifecycle event for persisten FSMs to know when scenes load.
  public virtual void DoOnApplicationLoadScene()
  {
  }

  // Generally all persistent fsms require some init - this is a way to signal that its been done.
  public virtual bool IsInitialized()
  {
    // The base asserts and reports not initialized, so subclasses must override it.
    DebugAssert( false, "You need to override this.." );
    return false;
  }
}
}

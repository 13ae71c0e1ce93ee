using UnityEngine;
using EvbeNia.FsmManagement;
using EvbeNia;

//This file contains states that are more generic than any particular game.

namespace EvbeNia.HelperStates
{
public class LgAdditiveLoadState : EvbeNia.FsmManagement.LgFsmState
{
  /// <summary>
  /// Static, so the setting is shared by every instance, and the most recently constructed instance
  /// wins.
  /// </summary>
  static bool bShowLoading = false;
  private System.Collections.Generic.List<string> scenesToLoad;
  private EvbeNia.FsmManagement.LgFsmState nextState;
  private int delayCount;
  private bool bIsShowingLoading;
  
  public LgAdditiveLoadState( EvbeNia.FsmManagement.LgFsm parent, EvbeNia.FsmManagement.LgFsmState nextState, params string[] scenesToLoad ) : this(parent, nextState, false, scenesToLoad)
  {
  }
  
  public LgAdditiveLoadState( EvbeNia.FsmManagement.LgFsm parent, EvbeNia.FsmManagement.LgFsmState nextState, bool showLoading, params string[] scenesToLoad ) : base( parent )
  {
    this.scenesToLoad = new System.Collections.Generic.List<string>();
    LgAdditiveLoadState.bShowLoading = showLoading;
    foreach( string scene in scenesToLoad )
    {
      this.scenesToLoad.Add( scene );
    }
    this.nextState = nextState;
  }
  
  public override void DoUpdate()
  {
    if( LgCore.IsLoadingLevel() == false )
    {
      ++delayCount;
      // Need to delay 10 frames because we cant get get loadinglevel status back until a frame AFTER we tell it to load
      // The previous solution had bShowLoading = false when we did loadlevel level that loaded from memory, which was the error case because no load happened.
      if( delayCount >= 10 )
      {
        if( scenesToLoad.Count != 0 )
          SwapState( this ); // Reset the state
        else
          SwapState( nextState );
      }
    }
  }

  public override void EnterState()
  {
    base.EnterState();
    if( scenesToLoad.Count > 0 )
    {
      string sceneName = scenesToLoad[0];
      // The list is consumed, so an instance works through its scenes only once.
      scenesToLoad.RemoveAt( 0 );

      //Since didnt find any better place to do this, do it here.
      LgCore.LoadLevelAdditiveAsynch( sceneName );
    }
    delayCount = 0;
  }

  public override void ExitState()
  {
    base.ExitState ();

    if( scenesToLoad.Count == 0 && bIsShowingLoading )
    {
      LgEtceteraWrapper.GetApi().ShowSceneLoadingProgress( false );
    }
  }
}

public class LgDelayState : LgFsmState
{
	private float seconds;
	private LgFsmState nextState;
	
	public LgDelayState( LgFsm parent, LgFsmState nextState, float seconds ) : base( parent )
	{
		this.seconds = seconds;
		this.nextState = nextState;
	}

	public override void DoUpdate()
	{
		// The comparison is strict. With a delay of 0, the swap happens on the first update with a
		// positive delta.
		if( GetDeltaTimeSinceLastState() > seconds )
		{
			SwapState( nextState );
		}
	}
}

public class LgDelayCallbackState : LgFsmState
{
	private float seconds;
	private System.Action Callback;

	public LgDelayCallbackState( LgFsm parent, System.Action callback, float seconds ) : base( parent )
	{
		this.seconds = seconds;
		this.Callback = callback;
	}

	public override void DoUpdate()
	{
		if( GetDeltaTimeSinceLastState() > seconds )
		{
			if( Callback != null )
			{
				Callback();
				// Cleared so the callback runs once even if the update repeats before the swap
				// takes effect.
				Callback = null;
			}
			// The FSM goes idle after the callback.
			SwapState( (LgFsmState)null );
		}
	}
}

}

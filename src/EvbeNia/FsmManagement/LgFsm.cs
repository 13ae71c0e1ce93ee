/*
 * Runs one state machine by forwarding the per-frame, physics, paused and lifecycle calls that
 * LgFsmManager makes to its current state. SwapState only records the next state and raises
 * exitState. DoLateUpdate performs the change: it exits the old state, enters the new one and
 * resets the state timer. While a change is pending the update calls skip the state. After each
 * change the machine joins or leaves the manager's physics list, depending on whether the new
 * state overrides DoPhysicsUpdate.
 */
using UnityEngine;
using System.Reflection;
using iGUI;

using EvbeNia.DataManagement;
using EvbeNia.UI;

namespace EvbeNia.FsmManagement
{
	// Implement this in every class that is an fsm
	public class LgFsm : LgObject, iGUIListener
	{
		protected LgFsmState CurrentState = null;
		private LgFsmState NextState = null;
		/// <summary>
		/// Stays true even when the requested next state is null, which is how the machine is sent
		/// to no state.
		/// </summary>
		private bool exitState = false;
		private bool bDebugFsm;

		/// <summary>
		/// Under LgFsmManager this is the time since the previous throttled tick, or 0 on the pause
		/// flush.
		/// </summary>
		private float deltaTimeSinceUpdate;
		/// <summary>
		/// Sums every DoUpdate delta and is reset to 0 when a new state is entered, which gives
		/// states such as LgDelayState their timer.
		/// </summary>
		private float deltaTimeSinceLastState = 0f;
		private bool bIsInPhysicsUpdate = false;
		private string CurrentStateClassName;

		public LgFsm( string name ) :
			base(name)
		{
			bDebugFsm = false;
		}

		public float GetDeltaTime()
		{
			float dt = deltaTimeSinceUpdate;
			if( bIsInPhysicsUpdate ) 
				dt = Time.fixedDeltaTime;

			return dt;
		}

		public float GetDeltaTimeSinceLastState()
		{
			return deltaTimeSinceLastState;
		}

		/// <summary>
		/// In debug builds, asserts if the callback named by context left a runtime accessor open,
		/// and reports the group, the instance and where the accessor was started.
		/// </summary>
		private int CheckVarsConsistency(string context)
		{
			if( LgCore.IsDebug() )
			{
				LgRuntimeDebugAccessorInfo unclosedInfo = LgRuntimeAccessor.debugGetFirstOpenAccessor();
				if( unclosedInfo != null )
				{
					string msg = GetName() + " in state " + GetCurrentStateName() + "." + context;
					msg += " didn't call start/stop pair correctly for ";
					msg += unclosedInfo.GroupName;
					msg += " when referencing instance " + unclosedInfo.InstanceName;
					msg += " at index " + unclosedInfo.InstanceIndex;
					msg += " start orininally called at " + unclosedInfo.caller;
					DebugAssert( false, msg );

				}
			}
			return -1;
		}

		/// <summary>
		/// The timer advances even while a change is pending, but it is reset when the new state is
		/// entered.
		/// </summary>
		public void DoUpdate( float deltaTimeFromLastUpdate )
		{
			deltaTimeSinceUpdate = deltaTimeFromLastUpdate;

			deltaTimeSinceLastState += deltaTimeFromLastUpdate;
			if( !exitState && CurrentState != null && NextState == null )
			{
				CurrentState.DoUpdate();
				CheckVarsConsistency("DoUpdate");
			}
		}

		public void DebugFsm( bool bDebug )
		{
			bDebugFsm = bDebug;
		}

		public bool IsFsmDebugging()
		{
			return bDebugFsm;
		}

		public void DoLateUpdate()
		{
			// Saved because exitState is cleared below, and the physics registration at the end
			// must run only on frames that changed state.
			bool oldValue = exitState;

      if( exitState )
			{
        if( CurrentState != null )
        {
          CurrentState.ExitState();
					if( LgCore.IsDebug() )
					{
						DebugOnly( CheckVarsConsistency("ExitState") );
						// A state must remove itself from the input and iGUI listener lists in
						// ExitState; these asserts catch a state that does not.
						DebugAssert(!LgInputManager.onlyInstance.IsListener(CurrentState), "Left listener on list after exiting state! : " + this.GetName());
						DebugAssert(!LgiGUIManager.onlyInstance.IsListener(CurrentState), "Left listener on list after exiting state! : " + this.GetName());
					}
        }
        // Only do this if not already set (due to potential re-entrancy issues if ExitState is calling SwapState)
        if( NextState == null )
        {
          if( bDebugFsm )
          {
            DebugLog( "WARNING: " + this.GetName() + " going to null state from: " + CurrentStateClassName );
          }
          // The name becomes "null" only when nothing is pending; if ExitState called SwapState,
          // the name is taken from the new state below.
          CurrentStateClassName = "null";
        }
        exitState = false;
        CurrentState = null;
			}
			
			if( NextState != null )
			{
				CurrentState = NextState;
				NextState = null;
				if( CurrentState != null )
				{
					// The timer is reset before EnterState, so an entering state sees 0 as its
					// time in state.
					CurrentStateClassName = string.Empty + CurrentState.GetType();
					deltaTimeSinceLastState = 0f;
					CurrentState.EnterState();
					DebugOnly( CheckVarsConsistency("EnterState") );
					if( bDebugFsm )
					{
						DebugLog( "FSM State Change: " + CurrentStateClassName );
					}
				}
			}

			if( oldValue ) 
			{
				if( CurrentState != null )
				{
					// If the new state's DoPhysicsUpdate is still the one declared on LgFsmState,
					// nothing overrides it and the machine leaves the physics list. Otherwise it
					// joins that list.
					MemberInfo ownerType = CurrentState.GetType().GetMethod("DoPhysicsUpdate");
					MemberInfo lgfsmType = typeof(LgFsmState).GetMethod("DoPhysicsUpdate");
					if( ownerType.DeclaringType == lgfsmType.DeclaringType )
					{
						LgFsmManager.onlyInstance.RemoveFixedUpdateFsm( this );
					}
					else
					{
						LgFsmManager.onlyInstance.AddFixedUpdateFsm( this );
					}
				}
				else
				{
					LgFsmManager.onlyInstance.RemoveFixedUpdateFsm( this );
				}
			}

		}

		public void DoPausedUpdate()
		{
			if( !exitState && CurrentState != null && NextState == null )
			{
				CurrentState.DoPausedUpdate();
				DebugOnly(CheckVarsConsistency("DoPausedUpdate"));
			}
		}

		public void DoPhysicsUpdate()
		{
			// GetDeltaTime returns the fixed step only while this flag is set.
			bIsInPhysicsUpdate = true;
			if( !exitState && CurrentState != null && NextState == null )
			{
				CurrentState.DoPhysicsUpdate();
				DebugOnly(CheckVarsConsistency("DoPhysicsUpdate"));
			}
			bIsInPhysicsUpdate = false;
		}

		public void DoOnApplicationUnloadScene()
		{
			if( !exitState && CurrentState != null )
			{
				CurrentState.OnApplicationUnloadScene();
				DebugOnly(CheckVarsConsistency("OnApplicationUnloadScene"));
			}
			// The state hears the event first, then the machine's own virtual handler runs even if
			// there is no state.
			OnApplicationUnloadScene();
		}

		public void DoOnApplicationPaused()
		{
			if( !exitState && CurrentState != null )
			{
				CurrentState.OnApplicationPaused();
				DebugOnly(CheckVarsConsistency("OnApplicationPaused"));
			}
			OnApplicationPaused();
		}

		public void DoOnApplicationResumed()
		{
			if( !exitState && CurrentState != null )
			{
				CurrentState.OnApplicationResumed();
				DebugOnly(CheckVarsConsistency("OnApplicationResumed"));
			}
			OnApplicationResumed();
		}

		public void DoOnApplicationQuit()
		{
			if( !exitState && CurrentState != null )
			{
				CurrentState.OnApplicationQuit();
				DebugOnly(CheckVarsConsistency("OnApplicationQuit"));
			}
			OnApplicationQuit();
		}

		public void SwapState( LgFsmState newState )
		{
			SwapState(newState, false);
		}

		public void SwapStateWithDelay( LgFsmState newState, float seconds )
		{
      // The change happens only after the delay state has been entered and the given seconds have
      // passed.
      SwapState( new EvbeNia.HelperStates.LgDelayState( this, newState, seconds) );
		}

		public void SwapState( LgFsmState newState, bool bOverride )
		{
			// Without override, a second request in one frame logs warnings but still replaces the
			// first, so the last call wins.
			if( bOverride == false && NextState != null )
			{
				DebugLogWarning("NextState already set - are you calling SwapState twice in 1 frame for FSM: "+GetName() );
				DebugLogWarning("NextState was set to: " + NextState.ToString() );
				if( newState != null )
          DebugLogWarning(" is being set to: " + newState.ToString() );
        else
          DebugLogWarning(" is being set to null. ");
			}

			NextState = newState;
			exitState = true;
		}

		public string GetCurrentStateName()
		{
			return CurrentStateClassName;
		}

		// Returns true if currentState and nextState are null.  Is true while setting up the new state
		public bool IsNullState()
		{
      return CurrentState == null && NextState == null;
		}

		public bool IsExitingState()
		{
		  return exitState;
		}

		public virtual void Start()
		{
			// Without this registration the manager never updates the machine, so no state runs.
			LgFsmManager.onlyInstance.AddListener(this);
		}

		public virtual void Stop()
		{
			LgFsmManager.onlyInstance.RemoveListener(this);
		}

		public virtual void OnApplicationUnloadScene()
		{
		}

		public virtual void OnApplicationPaused()
		{
		}

		public virtual void OnApplicationResumed()
		{
		}

		public virtual void OnApplicationQuit()
		{
		}

		// One off destruction, this object can never be used again
		public override void Destroy()
		{
			// LgFsmManager.RemoveListener also drops the machine from the physics list.
			LgFsmManager.onlyInstance.RemoveListener(this);
			base.Destroy();
		}

		public void Log( string output )
		{
			if( bDebugFsm )
			{
				DebugLog( output );
			}
		}

    public virtual bool iGUIMouseOutEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIMouseOverEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIClickEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIDoubleClickEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIClickUpEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIClickDownEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIValueChangeEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIFocusEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIBlurEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUIEnterKeyEvent(iGUI.iGUIElement caller)
    {
      return false;
    }

    public virtual bool iGUITabChangeEvent(iGUI.iGUIElement caller)
    {
      return false;
    }
	}
}

/*
 * Base for one state of an LgFsm: the owner calls EnterState once, then the update and lifecycle
 * hooks while the state is current, then ExitState once. The hooks are empty by default and the
 * iGUI and input handlers return false, so subclasses override only what they need. Time queries
 * and swaps forward to the owning machine, so a swap made inside a hook takes effect at that
 * machine's next late update.
 */
using UnityEngine;
using iGUI;
using EvbeNia.UI;

namespace EvbeNia.FsmManagement
{
// abstract base class
public abstract class LgFsmState : LgObject, iGUIListener, ILgInputListener
{
  protected LgFsm ownerFsm;
  
  /// <summary>
  /// The base gets a placeholder name, which is replaced at once by the concrete class name.
  /// </summary>
  public LgFsmState( LgFsm fsm ) : base("tempstate")
  {
    //Need to use the object Name before we create our state object so the ordering is right.
    SetName(string.Empty + GetType());
    // States of a persistent machine are made persistent too.
    if( fsm.IsPersistent() )
    {
      MakePersistent();
    }
    ownerFsm = fsm;
  }
  
  public float GetDeltaTime()
	{
		return ownerFsm.GetDeltaTime();
	}

	public float GetDeltaTimeSinceLastState()
	{
		return ownerFsm.GetDeltaTimeSinceLastState();
	}

  protected void SwapState( LgFsmState state )
  {
    ownerFsm.SwapState( state );
  }

  /// <summary>
  /// Passing true suppresses the warnings logged when a swap is already pending.
  /// </summary>
  protected void SwapState( LgFsmState state, bool overrideState )
  {
    ownerFsm.SwapState( state, overrideState );
  }

	public virtual void DoUpdate()
	{
	}

  public virtual void DoPausedUpdate()
  {
  }

	public virtual void DoPhysicsUpdate()
	{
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

	// Called once when the state is entered
	public virtual void EnterState() 
	{
	}

	// Called once when the state is exited
	public virtual void ExitState()
	{
	}

	public virtual bool iGUIMouseOutEvent(iGUI.iGUIElement caller)
	{
		return false;
	}

	public virtual bool iGUIMouseOverEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUIClickEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUIDoubleClickEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUIClickUpEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUIClickDownEvent(iGUI.iGUIElement caller)
	{
		return false;
	}

	public virtual bool iGUIValueChangeEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUIFocusEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUIBlurEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUIEnterKeyEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool iGUITabChangeEvent( iGUI.iGUIElement caller )
	{
		return false;
	}

	public virtual bool DoClick(Vector2 screenPos)
	{
		return false;
	}

	public virtual void DoAllClicks(Vector2 screenPos)
	{

	}

	public virtual void DoDoubleClick(Vector2 screenPos)
	{
	}

	public virtual void DoDragBegin(Vector2 screenPos)
	{
	}

	public virtual void DoDragging(Vector2 deltaPos, Vector2 screenPos)
	{
	}

	public virtual void DoDragEnd(Vector2 screenPos)
	{
  }
}
}

/*
 * Drives each registered LgFsm from the engine callbacks. Normal updates are throttled to 30 per
 * second on Time.fixedTime, and each tick passes the real time elapsed since the last tick. Late
 * updates, where state changes take effect, run every frame. A second list holds the machines
 * whose state overrides physics, and DoFixedUpdate walks only that list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvbeNia.FsmManagement
{
	public class LgFsmManager : LgManager
	{
		private const float UPDATES_PER_SECOND = 30f;
		private float LastUpdateTime;

		private LgListenerList fixedUpdateListeners;

		public static LgFsmManager onlyInstance = null;
    public LgFsmManager():base("LgFsmManager")
    {
			DebugAssert(onlyInstance == null, "Multiple LgFsmManager instances not supported!");
			onlyInstance = this;

			// LgFsm.DoLateUpdate adds and removes entries here as its states change.
			fixedUpdateListeners = new LgListenerList("FixedListeners", 50);
			fixedUpdateListeners.MakePersistent();
    }

		public override void DoDestroy()
		{
			onlyInstance = null;
			fixedUpdateListeners = null;
			base.DoDestroy();
		}
		
    /// <summary>
    /// Counts machines per current state name and skips those with no state. For example, two
    /// machines in A and one in B give "[A,2][B,1]", while num counts all registered machines.
    /// </summary>
    public static string ListActiveFsms(out int num)
    {
      Dictionary<string, int> stateCounter = new Dictionary<string, int>();

      object[] fsms = onlyInstance.eventListeners.GetElementArray();
      object[] listeners = onlyInstance.eventListeners.GetElementArray();
      for (int i = 0, length = listeners.Length; i < length; ++i)
      {
        LgFsm fsm = (LgFsm)listeners[i];
        string stateName = fsm.GetCurrentStateName();
        if (!string.IsNullOrEmpty(stateName) && stateName != "null")
        {
          int count = 0;
          if (stateCounter.ContainsKey(stateName))
          {
            count = stateCounter[stateName];
          }
          ++count;
          stateCounter[stateName] = count;
        }
      }
      string result = string.Empty;
      foreach (KeyValuePair<string, int> kvp in stateCounter)
      {
        result += "[" + kvp.Key + "," + kvp.Value + "]";
      }
      num = fsms.Length;
      return result;
    }

    public static void PrintActiveFsms()
    {
      int num = 0;
      string output = ListActiveFsms(out num);
      LgBaseClass.DebugLog("Active FSM report (total of " + num + "): " + output);
    }

		public void AddFixedUpdateFsm( LgFsm thisFsm)
		{
			// Prevents a duplicate entry when a machine moves between two states that both use
			// physics.
			if( !fixedUpdateListeners.Contains(thisFsm) )
			{
				fixedUpdateListeners.AddListener(thisFsm);
			}
		}

		public void RemoveFixedUpdateFsm( LgFsm thisFsm)
		{
			fixedUpdateListeners.RemoveListener(thisFsm);
		}

    public override void RemoveListener(LgObject listener)
    {
      base.RemoveListener(listener);
      // A removed machine also stops receiving physics calls; the cast assumes every listener is
      // an LgFsm.
      RemoveFixedUpdateFsm((LgFsm)listener);
    }

    public override void DoUpdate()
    {
      float now = Time.fixedTime;
      float updateDeltaTime = 1f/UPDATES_PER_SECOND;

			//This only runs one time at the end of the previous frame's execution.  After debug pausing
			//there is a frame where all the update deltatimes are old so this culls those.
			if( Time.fixedDeltaTime == 0f || Time.timeScale == 0f )
			{
				LgBaseClass.DebugLog("end running the timer system!");
				// Call all updates with zero delta time to make sure everything is finished
				object[] listeners = eventListeners.GetElementArray();
				// On this flush each machine gets a delta of 0 and the physics machines also run;
				// the throttled check below still follows.
				for( int i = 0, length = listeners.Length; i < length; ++i )
				{
					LgFsm fsm = (LgFsm)listeners[i];
					fsm.DoUpdate(0);
				}
        DoFixedUpdate();
			}

			// The step is about 0.033 s. If 0.05 s has passed, each machine receives 0.05 and
			// LastUpdateTime moves to now; if 0.02 s has passed, nothing runs.
			if( now - LastUpdateTime >= updateDeltaTime )
			{
				object[] listeners = eventListeners.GetElementArray();
				for( int i = 0, length = listeners.Length; i < length; ++i )
				{
					LgFsm fsm = (LgFsm)listeners[i];
					fsm.DoUpdate( now - LastUpdateTime );
				}
				LastUpdateTime = now;
			}
    }
    
    public override void DoLateUpdate()
    {
			// Not throttled, so a swap requested in a tick takes effect in the same frame.
			object[] listeners = eventListeners.GetElementArray();
			for( int i = 0, length = listeners.Length; i < length; ++i )
			{
					LgFsm fsm = (LgFsm)listeners[i];
					fsm.DoLateUpdate();
			}
    }

    public override void DoPausedUpdate()
    {
      object[] listeners = eventListeners.GetElementArray();
      for (int i = 0, length = listeners.Length; i < length; ++i)
      {
        LgFsm fsm = (LgFsm)listeners[i];

				// Note: Use eventListeners.Contains instead of IsPersistent because updates might have removed the fsm
        // which also must be destroyed.
        if( eventListeners.Contains(fsm) )
        {
          fsm.DoPausedUpdate();
        }
      }
      // Stops the first tick after the pause from receiving the whole paused span as its delta.
      LastUpdateTime = Time.fixedTime;
      DoLateUpdate();
    }

		public override void DoFixedUpdate()
		{
      object[] listeners = fixedUpdateListeners.GetElementArray();
      for (int i = 0, length = listeners.Length; i < length; ++i)
      {
        LgFsm fsm = (LgFsm)listeners[i];
				DebugAssert( !fsm.wasDestroyed, "SHouldnt be destroyed");
        fsm.DoPhysicsUpdate();

        // A swap requested during physics completes at once, so the next state's physics
        // registration applies before the next fixed step.
        if( fsm.IsExitingState() )
        {
          fsm.DoLateUpdate();
        }
      }
		}

    public override void DoOnApplicationLoadScene()
    {
      object[] listeners = eventListeners.GetElementArray();
      for (int i = 0, length = listeners.Length; i < length; ++i)
      {
        // Only persistent machines receive scene-load events.
        LgPersistentFsm fsm = listeners[i] as LgPersistentFsm;
				if( fsm != null && fsm != null && eventListeners.Contains(fsm) )
					fsm.DoOnApplicationLoadScene();
      }
    }

		public override void DoOnApplicationUnloadScene()
		{
			object[] listeners = eventListeners.GetElementArray();
			for( int i = 0, length = listeners.Length; i < length; ++i )
			{
				LgFsm fsm = (LgFsm) listeners[i];

				// Note: Use eventListeners.Contains instead of IsPersistent because updates might have removed the fsm
				// which also must be destroyed.
				if( eventListeners.Contains(fsm) )
				{
					fsm.DoOnApplicationUnloadScene();
					// Non-persistent machines leave the physics list on unload.
					if( !fsm.IsPersistent() )
					{
						fixedUpdateListeners.RemoveListener(fsm);
					}
				}
			}
		}

		public override void DoOnApplicationPause()
		{
			object[] listeners = eventListeners.GetElementArray();
			for( int i = 0, length = listeners.Length; i < length; ++i )
			{
				LgFsm fsm = (LgFsm)listeners[i];
				if( eventListeners.Contains(fsm) )
					fsm.DoOnApplicationPaused();
			}
		}

		public override void DoOnApplicationResume()
		{
			object[] listeners = eventListeners.GetElementArray();
			for( int i = 0, length = listeners.Length; i < length; ++i )
			{
				LgFsm fsm = (LgFsm)listeners[i];
				if( eventListeners.Contains(fsm) )
					fsm.DoOnApplicationResumed();
			}
		}

		public override void DoOnApplicationQuit()
		{
			object[] listeners = eventListeners.GetElementArray();
			for( int i = 0, length = listeners.Length; i < length; ++i )
			{
				LgFsm fsm = (LgFsm)listeners[i];
				if( eventListeners.Contains(fsm) )
					fsm.DoOnApplicationQuit();
			}
		}
	}
}

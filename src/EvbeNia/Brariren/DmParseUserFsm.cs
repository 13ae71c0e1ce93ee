/*
 * Syncs stars and "Flag" keys between local instance data and the Parse user record through a
 * chain of states. Start enters InitState, which waits until Parse is available and logged in,
 * then fetches the user through GetUserState and lands in ReadyState. Synch and SpendStars go to
 * the current state, and only ReadyState acts on them. It routes through GetUserState to either
 * SaveUserState or SpendStarsState, and SpendStarsState goes on to SaveUserState. Each step writes
 * its outcome into ReadyState's bSuccess, error and result fields, and ReadyState passes them to
 * the stored callback on its next update. The static serverData holds the last fetched record and
 * is edited in place before saving.
 */
using System;
using UnityEngine;

using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using EvbeNia.Brariren;
using EvbeNia.Parse;
using EvbeNia.LGJSONNODES;

namespace EvbeNia.Brariren
{
    /// <summary>
    /// Typed view of the Parse user record. Stars reads as 0 when the key is absent.
    /// </summary>
    public class DmParseUserHash : ParseHash
    {
        public DmParseUserHash()
        {
        }

        public int Stars
        {
            set{this.SetValue<int>("Stars", value);}
            get{return(this.TryGetValue<int>("Stars",0));}
        }
    }

/// <summary>
/// Keeps the player's stars and flags in sync with the Parse backend and spends stars.
/// </summary>
public class DmParseUserFsm : LgPersistentFsm
{
	// Static reference to only instance
	public static DmParseUserFsm onlyInstance;

    /// <summary>
    /// Last user record fetched by GetUserState. SaveUserState and SpendStarsState change it and
    /// send its json back. It is null after a failed fetch.
    /// </summary>
    static DmParseUserHash serverData;

    InitState initState;
    ReadyState readyState;
    SpendStarsState spendStarsState;
    GetUserState getUserState;
    SaveUserState saveUserState;

    public DmParseUserFsm() : base("DmParseUserFsm")
    {
        onlyInstance = this;

        LgBaseClass.DebugAssert(DmInstanceData.data != null, "Init DmInstanceData in your persistent fsm.");

        initState = new InitState(this);
        readyState = new ReadyState(this);
        getUserState = new GetUserState(this);
        saveUserState = new SaveUserState(this);
        spendStarsState = new SpendStarsState(this);
    }

    public override void Destroy()
    {
        base.Destroy();

        onlyInstance = null;
    }
    
    public override void Start()
    {
        base.Start();

        SwapState(initState);
    }
    
    public override void Stop()
    {
        base.Stop();
    }

    public static bool IsReady()
    {
        bool bReady = false;

        // Ready means idle and able to take Synch or SpendStars. Any other state means a request
        // is in flight or login is still pending.
        if (onlyInstance != null && onlyInstance.CurrentState == onlyInstance.readyState)
        {
            bReady = true;
        }

        return bReady;
    }

    /// <summary>
    /// Forwards to whichever state is current. Outside ReadyState the request is only logged as a
    /// warning and the callback is never called.
    /// </summary>
    public void Synch(Action<bool, string, object> synchCallback)
    {
        BaseState parseState = CurrentState as BaseState;

        if (parseState != null)
        {
            parseState.Synch(synchCallback);
        }
    }

    public void SpendStars(int stars, Action<bool, string, object> spendStarsCallback)
    {
        BaseState parseState = CurrentState as BaseState;

        if (parseState != null)
        {
            parseState.SpendStars(stars, spendStarsCallback);
        }
    }

    public class BaseState : LgFsmState
    {
        protected DmParseUserFsm mainFsm;
        /// <summary>
        /// Ensures each entry into a state issues its Parse command at most once, and only while
        /// the Parse API is not busy. EnterState resets it.
        /// </summary>
        bool bMadeRequest = false;

        public BaseState (LgFsm parent) : base (parent)
        {
            mainFsm = (DmParseUserFsm) parent;
        }

        public override void DoUpdate()
        {
            // Parse backend not in process of handling any calls right now?
            if (!bMadeRequest && !LgParseManager.GetApi().IsBusy())
            {
                bMadeRequest = true;
                DoParseCommand();
            }
        }

        public override void EnterState()
        {
            LgBaseClass.DebugLog("DmParseUserFsm: " + mainFsm.GetCurrentStateName() + ".EnterState()");
            bMadeRequest = false;
        }
        
        public override void ExitState()
        {
            LgBaseClass.DebugLog("DmParseUserFsm: " + mainFsm.GetCurrentStateName() + ".ExitState()");
        }

        public virtual void DoParseCommand()
        {
            // Do nothing.
        }

        public virtual void Synch(Action<bool, string, object> synchCallback)
        {
            LgBaseClass.DebugLogWarning ("Error: not in the expected state to handle this request: " + mainFsm.GetCurrentStateName());
        }

        public virtual void SpendStars(int stars, Action<bool, string, object> spendStarsCallback)
        {
            LgBaseClass.DebugLogWarning ("Error: not in the expected state to handle this request: " + mainFsm.GetCurrentStateName());
        }
    }

    public class InitState : BaseState
    {
        public InitState (LgFsm parent) : base (parent)
        {
        }
        
        /// <summary>
        /// Overrides DoUpdate entirely, so this state never issues a command and only polls for
        /// availability and login.
        /// </summary>
        public override void DoUpdate()
        {
            // Parse backend is ready to do updates?
            if (LgParseManager.GetApi().IsAvailable() && LgParseManager.GetApi().IsParseLoggedIn()) {
                // Time to switch over to the updates...
                mainFsm.getUserState.nextState = mainFsm.readyState;
                SwapState(mainFsm.getUserState);
            }
        }
    }

    public class ReadyState : BaseState
    {
        /// <summary>
        /// Caller's pending callback. DoUpdate calls it on the first update after returning here,
        /// then clears the result fields so the next request starts clean.
        /// </summary>
        Action<bool, string, object> callback = null;
        public bool bSuccess = false;
        public string error = string.Empty;
        public object result = null;

        public ReadyState (LgFsm parent) : base (parent)
        {
        }

        public override void DoUpdate ()
        {
            if (callback != null)
            {
                callback(bSuccess, error, result);
                callback = null;
                bSuccess = false;
                error = string.Empty;
                result = null;
            }
        }

        public override void Synch (Action <bool, string, object> synchCallback)
        {
            // A sync fetches the user and then saves the local unreported stars and flags.
            callback = synchCallback;

            // Sync user data.
            mainFsm.getUserState.nextState = mainFsm.saveUserState;
            SwapState(mainFsm.getUserState);
        }

        public override void SpendStars (int stars, Action <bool, string, object> spendStarsCallback)
        {
            callback = spendStarsCallback;

            // Update user data
            mainFsm.getUserState.nextState = mainFsm.spendStarsState;
            // Setting starsToSpend after the swap still works, because SpendStarsState reads it
            // only in DoParseCommand, which runs on a later update.
            SwapState(mainFsm.getUserState);

            // ..and update.
            mainFsm.spendStarsState.starsToSpend = stars;
        }
    }

    public class GetUserState : BaseState
    {
        /// <summary>
        /// State to enter after a successful fetch. Callers set it before swapping in, and
        /// ExitState clears it, so it must be set again for every entry.
        /// </summary>
        public LgFsmState nextState;

        public GetUserState (LgFsm parent) : base (parent)
        {
        }
        
        public override void DoParseCommand()
        {
            LgParseManager.GetApi().GetUser (LgParseManager.GetApi().GetUserId(), GetUserCallback);
        }

        public override void EnterState()
        {
            base.EnterState ();
            LgBaseClass.DebugAssert(nextState != null, "You need to specify the next state when swapping to synch state!");
        }

        public override void ExitState()
        {
            base.ExitState ();
            nextState = null;
        }

        public void GetUserCallback(bool bSuccess, string error, object json)
        {
            // Copies the fetch outcome into ReadyState even on success. When nextState is
            // ReadyState the callback sees this result; later states overwrite it.
            mainFsm.readyState.bSuccess = bSuccess;
            mainFsm.readyState.error = error;
            mainFsm.readyState.result = json;

            if (bSuccess)
            {
                serverData = SimpleNode.CreateFromJson<DmParseUserHash>(json);

                LgBaseClass.DebugLog("DmParseUser: StarsFromServer was: " + DmInstanceData.data.StarsFromServer +
                                     " and is updated to: " + serverData.Stars);
                // The server total replaces the local server baseline.
                DmInstanceData.data.StarsFromServer = serverData.Stars;

                string[] keys = serverData.GetKeys();
                for (int i = 0; i < keys.Length; ++i)
                {
                    string key = keys[i].ToString();
                    // Each server key starting with "Flag" is passed to SetUserFlag with false.
                    if (!String.IsNullOrEmpty(key) && key.StartsWith("Flag"))
                    {
                        DmInstanceData.data.SetUserFlag(key, false);
                    }
                }

                SwapState(nextState);
            }
            else
            {
                // On failure the chain stops, and a waiting Synch or SpendStars callback receives
                // the fetch error.
                serverData = null;

                // Abort to the ready state!
                SwapState(mainFsm.readyState);
            }
        }
    }

    public class SaveUserState : BaseState
    {
        int reportedStars = 0;

        public SaveUserState (LgFsm parent) : base (parent)
        {
        }

        /// <summary>
        /// Remembers the amount added so that SaveCallback subtracts exactly that. Example: server
        /// 40 and unreported 5 saves 45; on success unreported becomes 0 and StarsFromServer
        /// becomes 45.
        /// </summary>
        public override void DoParseCommand()
        {
            // If stars were awared, add them to the cloud storage.
            reportedStars = DmInstanceData.data.StarsLocalUnreported;
            if (reportedStars != 0)
            {
                serverData.Stars += reportedStars;
            }

            LgBaseClass.DebugLogWarning("DmParseUser: Saving stars to server as: " + serverData.Stars);
            
            // Copy over all flags to the cloud from phone.
            string[] flags = DmInstanceData.data.GetUserFlags();
            for (int i = 0; i < flags.Length; ++i)
            {
                // Writes every local flag as true. This step only adds flags to the server record
                // and never removes them.
                serverData.SetValue<bool>(flags[i], true);
            }
            
            LgParseManager.GetApi().SaveUser (serverData.json, SaveCallback);
        }

        public void SaveCallback(bool bSuccess, string error, object json)
        {
            // Update instance data to represent the stars stored at the cloud now.
            if (bSuccess)
            {
                // Only after a successful save are the sent stars removed from the unreported count and the server
                // total taken as the baseline, so a failed save keeps the stars for the next sync.
                DmInstanceData.data.StarsLocalUnreported -= reportedStars;
                DmInstanceData.data.StarsFromServer = serverData.Stars;

                LgBaseClass.DebugLogWarning("DmParseUser: StarsFromServer is now " + serverData.Stars);

                // Save instance data to disk.
                DmPersistentFsm.Save(true);
            }
            else
            {
                LgBaseClass.DebugLogWarning("Save failed with error: " + error);
            }

            // Update callback and go back to ready state.
            mainFsm.readyState.bSuccess = bSuccess;
            mainFsm.readyState.error = error;
            mainFsm.readyState.result = json;
            // Both outcomes end in ReadyState, which delivers the result to the waiting callback.
            SwapState(mainFsm.readyState);
        }
    }

    public class SpendStarsState : BaseState
    {
        public int starsToSpend;

        public SpendStarsState (LgFsm parent) : base (parent)
        {
        }
        
        public override void DoParseCommand()
        {
            // Checks the local Stars value against the amount, but deducts from the fetched server
            // record. SaveUserState then also adds any unreported stars before saving. Example:
            // server 30, spend 10 and unreported 2 saves 22.
            if (DmInstanceData.data.Stars >= starsToSpend)
            {
                serverData.Stars -= starsToSpend;
                SwapState(mainFsm.saveUserState);
            }
            else
            {
                // Nothing is sent to the server. The callback receives false and this message.
                mainFsm.readyState.bSuccess = false;
                mainFsm.readyState.error = "Not enough stars to complete transaction.";
                mainFsm.readyState.result = null;
                SwapState(mainFsm.readyState);
            }
        }
    }
}
}

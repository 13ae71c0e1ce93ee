/*
 * Base state for that machine: each state implements the game-service API interface with empty
 * defaults, so a concrete state overrides only the calls it handles and reads availability from
 * the machine's shared fields.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;
using System;
using Object = System.Object;

public abstract class LgGameCircleApiHandlerState : LgFsmState, ILgGameCircleApi
{
    /// <summary>
    /// Typed reference to the parent, so states reach the shared fields without casting.
    /// </summary>
    protected LgGameCircleApiHandlerFsm parentFsm;

    public LgGameCircleApiHandlerState( LgGameCircleApiHandlerFsm parent ) : base( parent )
    { parentFsm = parent; }

    //   *******************************************************  ILgGameCircleApi

    public virtual bool IsBusy()
    {
        // A state that does not override this gets a warning naming the current state, and the
        // call reports not busy.
        LgBaseClass.DebugLogWarning( "IsBusy : Subclass must implement this in state: " + parentFsm.GetCurrentStateName() );
        return false;
    }

    public bool IsAvailable()
    {
        return parentFsm.isAvailable;
    }

    public virtual void Init( LgGameCircleManagerParams initParams ) {}
    public virtual void ShowLeaderboardsOverlay() {}
    public virtual void RequestLeaderboards() {}
    public virtual void RequestLocalPlayerScore( string leaderboardId, GameCircleLeaderboardScope scope ) {}
    public virtual void ShowAchievementsOverlay() {}
    public virtual void UpdateAchievementProgress( string achievementId, float progress ) {}
    public virtual void SubmitScore( string leaderboardId, long score ) {}

}

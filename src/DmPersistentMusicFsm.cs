using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.DataManagement;

/// <summary>
/// This is a persistant FSM which keeps the dynamic music going throughout the game
/// </summary>
public class DmPersistentMusicFsm : LgPersistentFsm
{
    private static DmPersistentMusicFsm onlyInstance;

    /// <summary>
    /// Constructor
    /// </summary>
    public DmPersistentMusicFsm() : base("DmPersistentMusicFsm")
    {
        // Only one music FSM may exist. LoadState creates it once per launch, and a second would
        // replace the static instance.
        LgDebug.DebugAssert(onlyInstance == null, "Cant multiply create DmPersistentMusicFsm");
        onlyInstance = this;

        playingMusic = new PlayingMusicState(this);
    }

    //In case the user back-gashed during a transition, and the transition never completed.
    public override void OnApplicationResumed()
    {
        // The last settings are reapplied on resume so a fade interrupted by backgrounding
        // finishes at its target volumes.
        LgDynamicMusicHelper.ApplySettings(LgDynamicMusicHelper.LastSettingsApplied);
    }

    public PlayingMusicState playingMusic;

    #region States

    /// <summary>
    /// This state plays music throughout the users stay.
    /// </summary>
    public class PlayingMusicState : LgFsmState
    {
        LgAudioChannelFsm musicChannel;

        public PlayingMusicState(LgFsm parent)
            : base(parent)
        {
        }

        public override void EnterState()
        {
            // Entering this state immediately swaps to no state. The music itself is driven by
            // LgDynamicMusicHelper settings, not by this state.
            SwapState(null);
        }

        public override void ExitState()
        {
        }
    }
    #endregion
}

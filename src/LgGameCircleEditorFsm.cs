/*
 * Runs the GameCircle start-up sequence without calling GameCircle. After Start the machine waits
 * in WaitForInitState; once Init has been called, a three-second timer runs out and
 * ServiceReadyEvent marks the service available, reports success to LgGameCircleManager and moves
 * to ReadyState. ServiceNotReadyEvent reports failure and moves to ApiUnavailableState, whose
 * 25-second timer runs until initCalled is set. The three state objects sit in static fields
 * shared by every instance and are created in the constructor, so a later instance replaces them.
 * The remaining event handlers only log their arguments.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using System.Collections.Generic;

public class LgGameCircleEditorFsm : LgGameCircleApiHandlerFsm
{
    /// <summary>
    /// Static, so each new machine overwrites these with states bound to itself; ServiceReadyEvent
    /// and ServiceNotReadyEvent compare CurrentState against them.
    /// </summary>
    static WaitForInitState waitForInitState;
    static ApiUnavailableState apiUnavailableState;
    static ReadyState readyState;

    /// <summary>
    /// Common base for the three states: keeps a typed reference to the owning machine and logs
    /// each enter and exit.
    /// </summary>
    public abstract class GameCircleApiState : LgGameCircleApiHandlerState
    {
        protected LgGameCircleEditorFsm mainFsm;

        public GameCircleApiState(LgGameCircleEditorFsm parent)
            : base(parent)
        {
            mainFsm = parent;
        }

        public override void EnterState()
        {
            base.EnterState();
            LgBaseClass.DebugLog(mainFsm.GetCurrentStateName() + ".EnterState()");
        }

        public override void ExitState()
        {
            base.ExitState();
            LgBaseClass.DebugLog(mainFsm.GetCurrentStateName() + ".ExitState()");
        }

        /// <summary>
        /// Empty here, so a state's Init records nothing and starts no service unless a subclass
        /// overrides it.
        /// </summary>
        public override void Init(LgGameCircleManagerParams initParams)
        {
        }
    }

    public class WaitForInitState : GameCircleApiState
    {
        /// <summary>
        /// Seconds since Init was called, summed from frame deltas; stays 0 while initCalled is
        /// false.
        /// </summary>
        private float initResponseDelay;
        private bool initCalled;

        public WaitForInitState(LgGameCircleEditorFsm parent)
            : base(parent)
        {
        }

        public override void DoUpdate()
        {
            if (initCalled)
            {
                initResponseDelay += GetDeltaTime();
            }
            // Once 3 seconds have summed after Init, for example 60 frames of 0.05 s,
            // ServiceReadyEvent fires and swaps to ReadyState.
            if (initResponseDelay >= 3f)
            {
                mainFsm.ServiceReadyEvent();
            }
        }

        public override void Init(LgGameCircleManagerParams initParams)
        {
            LgBaseClass.DebugLog("Init called in LgParseEditorFsm");
            base.Init(initParams);
            // Resets the timer, so a repeated Init restarts the three-second wait.
            initResponseDelay = 0f;
            initCalled = true;
        }
    }

    public class ApiUnavailableState : GameCircleApiState
    {
        /// <summary>
        /// Public so ServiceNotReadyEvent can clear it and restart the retry timer even while this
        /// state is already current.
        /// </summary>
        public bool initCalled;
        private float retryDelay = 0f;

        public ApiUnavailableState(LgGameCircleEditorFsm parent)
            : base(parent)
        {
        }

        public override void DoUpdate()
        {
            if (!initCalled)
            {
                retryDelay += GetDeltaTime();
                // After 25 seconds of summed frame time the timer resets and initCalled is set,
                // which stops further counting until the flag is cleared again.
                if (retryDelay >= 25f)
                {
                    initCalled = true;
                    retryDelay = 0;
                    Init(mainFsm.gcParams);
                }
            }
        }

        public override void Init(LgGameCircleManagerParams initParams)
        {
            LgBaseClass.DebugLog("Init called in LgParseNativeFsm");
            // The guard lets only one Init through per not-ready report; EnterState and
            // ServiceNotReadyEvent clear the flag.
            if (!initCalled)
            {
                initCalled = true;
                base.Init(initParams);
            }
        }

        public override void EnterState()
        {
            base.EnterState();
            // Entering clears the flag and the timer, so each stay in this state starts a fresh
            // 25-second count.
            initCalled = false;
            retryDelay = 0;
        }
    }

    public class ReadyState : GameCircleApiState
    {
        public ReadyState(LgGameCircleEditorFsm parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Nothing to poll once ready.
        /// </summary>
        public override void DoUpdate()
        {
        }
    }

    public LgGameCircleEditorFsm()
    {
        waitForInitState = new WaitForInitState(this);
        apiUnavailableState = new ApiUnavailableState(this);
        readyState = new ReadyState(this);

        // Finds or creates the single persistent GameCircleManager object; the assert expects none
        // to exist yet, and if one does it is reused without adding a component.
        GameObject go = GameObject.Find("GameCircleManager"); // Native
        LgBaseClass.DebugAssert(go == null, "There should not be one of these in the scene already!");
        if (go == null)
        {
            go = new GameObject("GameCircleManager"); // Native
            go.AddComponent("GameCircleManager"); // Native
            // Keeps the object alive across scene loads.
            GameObject.DontDestroyOnLoad(go);
        }
    }

    public override void Start()
    {
        base.Start();
        // Runs the base setup first, then enters WaitForInitState, where the machine waits for
        // Init.
        SwapState(waitForInitState);
    }

    public override ILgGameCircleApi GetApi()
    {
        LgBaseClass.DebugAssert(CurrentState != null, "Requested state should never be null.");
        // Exposes the current state itself as the API, so what a call does depends on the state;
        // the cast throws InvalidCastException if that state does not implement ILgGameCircleApi.
        return (ILgGameCircleApi)CurrentState;
    }

    //================================= delegate methods ======================

    public void ServiceReadyEvent()
    {
        LgBaseClass.DebugLogWarning("ServiceReadyEvent", ToString());
        // Marks the machine available, reports success to every listener through the manager, then
        // moves to ReadyState unless already there, so a repeated ready event does not re-enter
        // it.
        isAvailable = true;
        LgGameCircleManager.onlyInstance.FireInitResult(true);
        if (CurrentState != readyState)
            SwapState(readyState);
    }

    public void ServiceNotReadyEvent(string param)
    {
        LgBaseClass.DebugLogWarning("ServiceNotReadyEvent: " + param, ToString());
        // Cleared explicitly because no swap happens when ApiUnavailableState is already current,
        // and its EnterState would otherwise be the only reset.
        apiUnavailableState.initCalled = false;
        LgGameCircleManager.onlyInstance.FireInitResult(false);
        if (CurrentState != apiUnavailableState)
            SwapState(apiUnavailableState);
    }

    public void PlayerAliasReceivedEvent(string playerAlias)
    {
        // This and the following handlers only log their arguments as warnings; they change no
        // state.
        LgBaseClass.DebugLogWarning("PlayerAliasReceivedEvent : " + playerAlias, ToString());
    }

    public void PlayerAliasFailedEvent(string error)
    {
        LgBaseClass.DebugLogWarning("PlayerAliasFailedEvent with error: " + error, ToString());
    }

    public void SubmitScoreFailedEvent(string param)
    {
        LgBaseClass.DebugLogWarning("SubmitScoreFailedEvent: " + param, ToString());
    }

    public void SubmitScoreSuccessEvent()
    {
        LgBaseClass.DebugLogWarning("SubmitScoreSuccessEvent", ToString());
    }

    public void RequestLeaderboardsFailedEvent(string param)
    {
        LgBaseClass.DebugLogWarning("RequestLeaderboardsFailedEvent: " + param, ToString());
    }

    public void RequestLeaderboardsSuceededEvent(List<GameCircleLeaderboard> leaderboards)
    {
        // Reading Count throws NullReferenceException if the list is null.
        LgBaseClass.DebugLogWarning("RequestLeaderboardsSuceededEvent: " + leaderboards.Count, ToString());
    }

    public void RequestLocalPlayerScoreFailedEvent(string param)
    {
        LgBaseClass.DebugLogWarning("RequestLocalPlayerScoreFailedEvent: " + param, ToString());
    }

    public void RequestLocalPlayerScoreSuceededEvent(string part1, string part2)
    {
        LgBaseClass.DebugLogWarning("RequestLocalPlayerScoreSuceededEvent: " + part1 + " " + part2, ToString());
    }

    public void RequestScoresFailedEvent(string error)
    {
        LgBaseClass.DebugLogWarning("RequestScoresFailedEvent with error: " + error, ToString());
    }

    public void RequestScoresSuceededEvent(GameCircleLeaderboard leaderboard)
    {
        LgBaseClass.DebugLogWarning("RequestScoresSuceededEvent: " + leaderboard.name, ToString());
    }

    public void UpdateAchievementFailedEvent(string param)
    {
        LgBaseClass.DebugLogWarning("UpdateAchievementFailedEvent: " + param, ToString());
    }

    public void UpdateAchievementSuceededEvent()
    {
        LgBaseClass.DebugLogWarning("UpdateAchievementSuceededEvent", ToString());
    }

    public void LoadIconFailedEvent(string param)
    {
        LgBaseClass.DebugLogWarning("LoadIconFailedEvent: " + param, ToString());
    }

    public void LoadIconSucceededEvent(string file)
    {
        LgBaseClass.DebugLogWarning("LoadIconSucceededEvent: " + file, ToString());
    }

    public void OnAlreadySynchronizedEvent()
    {
        LgBaseClass.DebugLogWarning("OnAlreadySynchronizedEvent", ToString());
    }

    public void OnConflictDeferralEvent()
    {
        LgBaseClass.DebugLogWarning("OnConflictDeferralEvent", ToString());
    }

    public void OnGameUploadSuccessEvent()
    {
        LgBaseClass.DebugLogWarning("OnGameUploadSuccessEvent", ToString());
    }

    public void OnSynchronizeFailureEvent(string error)
    {
        LgBaseClass.DebugLogWarning("OnSynchronizeFailureEvent with error: " + error, ToString());
    }

    public void OnNewGameDataEvent()
    {
        LgBaseClass.DebugLogWarning("OnNewGameDataEvent", ToString());
    }

    public void OnPlayerCancelledEvent()
    {
        LgBaseClass.DebugLogWarning("OnPlayerCancelledEvent", ToString());
    }

    public void OnRevertFailureEvent(string error)
    {
        LgBaseClass.DebugLogWarning("OnRevertFailureEvent with error: " + error, ToString());
    }

    public void OnRevertedGameDataEvent()
    {
        LgBaseClass.DebugLogWarning("OnRevertedGameDataEvent", ToString());
    }
}

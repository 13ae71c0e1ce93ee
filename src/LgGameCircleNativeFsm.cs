/*
 * Drives the native GameCircle plugin through a state machine and queues leaderboard scores and
 * achievement progress until the service can take them. The constructor builds the five states and
 * hooks every handler to the static GameCircleManager events; Start enters WaitForInitState, where
 * Init calls GameCircle.init. The service-ready event moves the machine to ReadyState, and the
 * not-ready event moves it to ApiUnavailableState, which retries Init after 25 seconds. From
 * ReadyState one queued entry at a time is sent from a busy state. The matching success or failure
 * event then removes that entry or moves it to the back and returns to ReadyState.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using System.Collections.Generic;

public class LgGameCircleNativeFsm : LgGameCircleApiHandlerFsm
{
    /// <summary>
    /// Static and rebuilt by each constructor, so the latest machine's states are the ones the
    /// handlers compare against and swap to.
    /// </summary>
    static WaitForInitState waitForInitState;
    static ApiUnavailableState apiUnavailableState;
    static ReadyState readyState;
    static SubmitLeaderboardScoreState submitLeaderboardScoreState;
    static UpdateAchievementState updateAchievementState;

    public abstract class GameCircleApiState : LgGameCircleApiHandlerState
    {
        protected LgGameCircleNativeFsm mainFsm;

        public GameCircleApiState(LgGameCircleNativeFsm parent)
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
        /// Calls GameCircle.init only while the service is not yet available and the manager's
        /// USE_GAME_CIRCLE switch is on; the parameters are stored first so ApiUnavailableState can
        /// retry with them.
        /// </summary>
        public override void Init(LgGameCircleManagerParams initParams)
        {
            if (!mainFsm.isAvailable && LgGameCircleManager.USE_GAME_CIRCLE)
            {
                mainFsm.gcParams = initParams;
                GameCircle.init(initParams.hasNoLocalGameProgress, initParams.supportsLeaderBoards,
                    initParams.supportsAchievements, initParams.supportsWhisperSync);
            }
        }

        /// <summary>
        /// Scores are only queued, whatever state the machine is in; ReadyState drains the queue
        /// later, so a call made before the service is ready is kept rather than lost.
        /// </summary>
        public override void SubmitScore(string leaderboardId, long score)
        {
            mainFsm.leaderboardsToUpdate.Add(new LeaderboardScoreUpdate(leaderboardId,score));
        }

        /// <summary>
        /// Same queueing as SubmitScore, for achievement progress; the queue entry is the only
        /// record until it is sent or saved on pause.
        /// </summary>
        public override void UpdateAchievementProgress(string achievementId, float progress)
        {
            mainFsm.achievementsToUpdate.Add(new AchievementProgressUpdate(achievementId, progress));
        }
    }

    public class WaitForInitState : GameCircleApiState
    {
        public WaitForInitState(LgGameCircleNativeFsm parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Logs, then lets the base state start GameCircle; the machine stays here until a ready or
        /// not-ready event arrives.
        /// </summary>
        public override void Init(LgGameCircleManagerParams initParams)
        {
            LgBaseClass.DebugLog("Init called in LgParseNativeFsm");
            base.Init(initParams);
        }
    }

    public class ApiUnavailableState : GameCircleApiState
    {
        /// <summary>
        /// Public so ServiceNotReadyEvent can clear it and restart the retry timer while this state
        /// is already current.
        /// </summary>
        public bool initCalled;
        private float retryDelay;

        public ApiUnavailableState(LgGameCircleNativeFsm parent)
            : base(parent)
        {
        }

        public override void DoUpdate()
        {
            if (!initCalled)
            {
                retryDelay += GetDeltaTime();
                // Automatic retry after 25 seconds of game time; Init sets initCalled, which then
                // stops the timer until a new not-ready report resets it.
                if (retryDelay >= 25f)
                {
                    retryDelay = 0;
                    Init(mainFsm.gcParams);
                }
            }
        }

        public override void Init(LgGameCircleManagerParams initParams)
        {
            LgBaseClass.DebugLog("Init called in LgParseNativeFsm");
            // Lets one Init through per not-ready report; a second call before the flag is cleared
            // does nothing.
            if (!initCalled)
            {
                initCalled = true;
                base.Init(initParams);
            }
        }

        public override void EnterState()
        {
            base.EnterState();
            // Resets on entry, so each stay in this state starts with a fresh 25-second count.
            initCalled = false;
            retryDelay = 0;
        }
    }

    public class ReadyState : GameCircleApiState
    {
        /// <summary>
        /// Static delay settings shared by all ReadyState instances; a failed send sets a delay
        /// flag, and the matching countdown then runs from 60 seconds before the next try.
        /// </summary>
        public static bool delayLeaderboardsUpdate = false;
        public static float leaderboardsUpdateDelay = 60f;
        public static bool delayAchievementsUpdate = false;
        public static float achievementsUpdateDelay = 60f;

        public ReadyState(LgGameCircleNativeFsm parent)
            : base(parent)
        {
        }

        public override void DoUpdate()
        {
            // Leaderboards are checked first and return on swap, so while a score is due the
            // achievement queue waits a frame; while scores are only being delayed, achievements
            // can still go.
            if (mainFsm.leaderboardsToUpdate != null && mainFsm.leaderboardsToUpdate.Count > 0)
            {
                // Without a pending delay the countdown is forced to 0 and the send starts at
                // once; with one, it drops by GetDeltaTime each frame, e.g. 60 s at 0.02 s per
                // frame takes 3000 frames.
                if(delayLeaderboardsUpdate)
                    leaderboardsUpdateDelay -= GetDeltaTime();
                else
                    leaderboardsUpdateDelay = 0;
                if(leaderboardsUpdateDelay <= 0)
                {
                    // Clears the flag and rearms 60 seconds before leaving, so the next failure's
                    // delay starts from a full minute.
                    delayLeaderboardsUpdate = false;
                    leaderboardsUpdateDelay = 60f;
                    SwapState(submitLeaderboardScoreState);
                    return;
                }
            }
            if (mainFsm.achievementsToUpdate != null && mainFsm.achievementsToUpdate.Count > 0)
            {
                if (delayAchievementsUpdate)
                    achievementsUpdateDelay -= GetDeltaTime();
                else
                    achievementsUpdateDelay = 0;
                if (achievementsUpdateDelay <= 0)
                {
                    delayAchievementsUpdate = false;
                    achievementsUpdateDelay = 60f;
                    SwapState(updateAchievementState);
                    return;
                }
            }
        }

        /// <summary>
        /// Only ReadyState forwards these four requests straight to GameCircle; the other states do
        /// not override them here.
        /// </summary>
        public override void ShowLeaderboardsOverlay()
        {
            GameCircle.showLeaderboardsOverlay();
        }

        public override void RequestLeaderboards()
        {
            GameCircle.requestLeaderboards();
        }

        public override void RequestLocalPlayerScore(string leaderboardId, GameCircleLeaderboardScope scope)
        {
            GameCircle.requestLocalPlayerScore(leaderboardId, scope);
        }

        public override void ShowAchievementsOverlay()
        {
            GameCircle.showAchievementsOverlay();
        }
    }

    public class SubmitLeaderboardScoreState : GameCircleApiState
    {
        /// <summary>
        /// The queue head being sent; it stays in the queue until the result event removes it or
        /// moves it.
        /// </summary>
        LeaderboardScoreUpdate update;

        public SubmitLeaderboardScoreState(LgGameCircleNativeFsm parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Reports busy for the whole wait for the plugin's answer.
        /// </summary>
        public override bool IsBusy()
        {
            return true;
        }

        /// <summary>
        /// Nothing to poll: the state leaves only when SubmitScoreSuccessEvent or
        /// SubmitScoreFailedEvent swaps it back to ReadyState.
        /// </summary>
        public override void DoUpdate()
        {
        }

        public override void EnterState()
        {
            base.EnterState();
            update = null;
            // Peeks at the head without removing it, so a failure can rotate it and a pause can
            // still save it; an empty or missing queue sends the machine straight back.
            if (mainFsm.leaderboardsToUpdate != null && mainFsm.leaderboardsToUpdate.Count > 0)
                update = mainFsm.leaderboardsToUpdate[0];
            if (update != null)
            {
                GameCircle.submitScore(update.leaderboardId, update.score);
            }
            else
                SwapState(readyState);
        }
    }

    public class UpdateAchievementState : GameCircleApiState
    {
        /// <summary>
        /// Head of the achievement queue; as in the score state, only the success handler removes
        /// it.
        /// </summary>
        AchievementProgressUpdate update;

        public UpdateAchievementState(LgGameCircleNativeFsm parent) : base(parent)
        {
        }

        public override bool IsBusy()
        {
            return true;
        }

        public override void DoUpdate()
        {
        }

        public override void EnterState()
        {
            base.EnterState();
            update = null;
            // Same peek-then-send as the score state; the achievement stays queued until
            // UpdateAchievementSuceededEvent removes it.
            if (mainFsm.achievementsToUpdate != null && mainFsm.achievementsToUpdate.Count > 0)
                update = mainFsm.achievementsToUpdate[0];
            if (update != null)
            {
                GameCircle.updateAchievementProgress(update.achievementId, update.progress);
            }
            else
                SwapState(readyState);
        }
    }

    public LgGameCircleNativeFsm()
    {
        waitForInitState = new WaitForInitState(this);
        apiUnavailableState = new ApiUnavailableState(this);
        readyState = new ReadyState(this);
        submitLeaderboardScoreState = new SubmitLeaderboardScoreState(this);
        updateAchievementState = new UpdateAchievementState(this);

        GameObject go = GameObject.Find("GameCircleManager"); // Native
        // Expects no GameCircleManager object yet; if one exists, it is reused as is, without
        // adding a component or marking it persistent.
        LgBaseClass.DebugAssert(go == null, "There should not be one of these in the scene already!");
        if (go == null)
        {
            go = new GameObject("GameCircleManager"); // Native
            go.AddComponent("GameCircleManager"); // Native
            GameObject.DontDestroyOnLoad(go);
        }

        // Every handler below is hooked to the matching static GameCircleManager event, which is
        // how the plugin's results reach this machine.
        GameCircleManager.loadIconFailedEvent += LoadIconFailedEvent; 
        GameCircleManager.loadIconSucceededEvent += LoadIconSucceededEvent; 
        GameCircleManager.onAlreadySynchronizedEvent += OnAlreadySynchronizedEvent;
        GameCircleManager.onConflictDeferralEvent += OnConflictDeferralEvent;
        GameCircleManager.onGameUploadSuccessEvent += OnGameUploadSuccessEvent;
        GameCircleManager.onNewGameDataEvent += OnNewGameDataEvent;
        GameCircleManager.onPlayerCancelledEvent += OnPlayerCancelledEvent;
        GameCircleManager.onRevertedGameDataEvent += OnRevertedGameDataEvent;
        GameCircleManager.onRevertFailureEvent += OnRevertFailureEvent;
        GameCircleManager.onSynchronizeFailureEvent += OnSynchronizeFailureEvent;
        GameCircleManager.playerAliasFailedEvent += PlayerAliasFailedEvent;
        GameCircleManager.playerAliasReceivedEvent += PlayerAliasReceivedEvent;
        GameCircleManager.requestLeaderboardsFailedEvent += RequestLeaderboardsFailedEvent;
        GameCircleManager.requestLeaderboardsSucceededEvent += RequestLeaderboardsSuceededEvent;
        GameCircleManager.requestLocalPlayerScoreFailedEvent += RequestLocalPlayerScoreFailedEvent;
        GameCircleManager.requestLocalPlayerScoreSucceededEvent += RequestLocalPlayerScoreSuceededEvent;
        GameCircleManager.requestScoresFailedEvent += RequestScoresFailedEvent;
        GameCircleManager.requestScoresSucceededEvent += RequestScoresSuceededEvent;
        GameCircleManager.serviceNotReadyEvent += ServiceNotReadyEvent;
        GameCircleManager.serviceReadyEvent += ServiceReadyEvent;
        GameCircleManager.submitScoreFailedEvent += SubmitScoreFailedEvent;
        GameCircleManager.submitScoreSucceededEvent += SubmitScoreSuccessEvent;
        GameCircleManager.updateAchievementFailedEvent += UpdateAchievementFailedEvent;
        GameCircleManager.updateAchievementSucceededEvent += UpdateAchievementSuceededEvent; 
    }

    public override void Start()
    {
        base.Start();
        // Enters WaitForInitState after the base start-up, where Init starts the plugin.
        SwapState(waitForInitState);
    }

    public override ILgGameCircleApi GetApi()
    {
        LgBaseClass.DebugAssert(CurrentState != null, "Requested state should never be null.");
        // Hands out the current state as the API, so what a call does depends on the state; the
        // cast throws InvalidCastException if that state does not implement ILgGameCircleApi.
        return (ILgGameCircleApi)CurrentState;
    }

    //================================= delegate methods ======================

    public void ServiceReadyEvent()
    {
        LgBaseClass.DebugLogWarning("ServiceReadyEvent", ToString());
        // Sets availability before reporting, so Init calls that follow skip GameCircle.init; the
        // swap is skipped when already ready.
        isAvailable = true;
        LgGameCircleManager.onlyInstance.FireInitResult(true);
        if (CurrentState != readyState)
            SwapState(readyState);
    }

    public void ServiceNotReadyEvent(string param)
    {
        LgBaseClass.DebugLogWarning("ServiceNotReadyEvent: " + param, ToString());
        // Cleared here because no swap happens when ApiUnavailableState is already current, so its
        // EnterState reset would not run and the retry timer would stay stopped.
        apiUnavailableState.initCalled = false;
        LgGameCircleManager.onlyInstance.FireInitResult(false);
        if (CurrentState != apiUnavailableState)
            SwapState(apiUnavailableState);
    }

    public void PlayerAliasReceivedEvent(string playerAlias)
    {
        LgBaseClass.DebugLogWarning("PlayerAliasReceivedEvent : " + playerAlias, ToString());
        // Keeps the alias reported by the plugin; PlayerAliasFailedEvent replaces it with "Guest".
        this.playerAlias = playerAlias;
    }

    public void PlayerAliasFailedEvent(string error)
    {
        LgBaseClass.DebugLogWarning("PlayerAliasFailedEvent with error: " + error, ToString());
        this.playerAlias = "Guest";
    }

    public void SubmitScoreFailedEvent(string param)
    {
        LgBaseClass.DebugLogWarning("SubmitScoreFailedEvent: " + param, ToString());
        // Acts only while a score is being sent, so a failure reported in any other state changes
        // no queue.
        if(CurrentState == submitLeaderboardScoreState)
        {
            // With two or more entries the failed head moves to the back, e.g. [A, B, C] becomes
            // [B, C, A], so other scores are tried first; a single entry stays in place.
            if (leaderboardsToUpdate != null && leaderboardsToUpdate.Count > 1)
            {
                LeaderboardScoreUpdate update = leaderboardsToUpdate[0];
                leaderboardsToUpdate.RemoveAt(0);
                leaderboardsToUpdate.Insert(leaderboardsToUpdate.Count, update);
            }
            // In both cases the next score send waits out the 60-second countdown in ReadyState.
            ReadyState.delayLeaderboardsUpdate = true;
            SwapState(readyState);
        }
    }

    public void SubmitScoreSuccessEvent()
    {
        LgBaseClass.DebugLogWarning("SubmitScoreSuccessEvent", ToString());
        // Only in the sending state is the head, the entry just submitted, removed; ReadyState
        // then sends the next one at once unless a delay is pending.
        if (CurrentState == submitLeaderboardScoreState)
        {
            if (leaderboardsToUpdate != null && leaderboardsToUpdate.Count > 0)
            {
                leaderboardsToUpdate.RemoveAt(0);
            }
            SwapState(readyState);
        }
    }

    public void RequestLeaderboardsFailedEvent(string param)
    {
        LgBaseClass.DebugLogWarning("RequestLeaderboardsFailedEvent: " + param, ToString());
    }

    public void RequestLeaderboardsSuceededEvent(List<GameCircleLeaderboard> leaderboards)
    {
        LgBaseClass.DebugLogWarning("RequestLeaderboardsSuceededEvent: " + leaderboards.Count, ToString());
        // Keeps the plugin's list reference as the available leaderboards.
        availableLeaderboards = leaderboards;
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
        // Mirrors SubmitScoreFailedEvent for the achievement queue: rotate the head to the back
        // when there are at least two entries, then delay the next try by 60 seconds.
        if (CurrentState == updateAchievementState)
        {
            if (achievementsToUpdate != null && achievementsToUpdate.Count > 1)
            {
                AchievementProgressUpdate update = achievementsToUpdate[0];
                achievementsToUpdate.RemoveAt(0);
                achievementsToUpdate.Insert(achievementsToUpdate.Count, update);
            }
            ReadyState.delayAchievementsUpdate = true;
            SwapState(readyState);
        }
    }

    public void UpdateAchievementSuceededEvent()
    {
        LgBaseClass.DebugLogWarning("UpdateAchievementSuceededEvent", ToString());
        // Removes the sent head only while in the sending state, then returns to ReadyState to go
        // on with the next entry.
        if (CurrentState == updateAchievementState)
        {
            if (achievementsToUpdate != null && achievementsToUpdate.Count > 0)
            {
                achievementsToUpdate.RemoveAt(0);
            }
            SwapState(readyState);
        }
    }

    public void LoadIconFailedEvent(string param)
    {
        // The remaining handlers only log their arguments and change no state.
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

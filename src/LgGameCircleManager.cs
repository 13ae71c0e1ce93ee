/*
 * Single manager that owns the native GameCircle state machine and hands out its current API. At
 * construction it restores pending leaderboard scores and achievement progress from save data into
 * the machine's queues. When the application pauses it writes the still-pending entries back. It
 * also forwards the init result to every registered listener.
 */
using System.Collections.Generic;
using System.Linq;
using EvbeNia;
using UnityEngine;

public class LgGameCircleManager : LgManager
{
    //================================= public fields =========================
    public static LgGameCircleManager onlyInstance;
    /// <summary>
    /// When false, the native machine's Init skips GameCircle.init and does not record the init
    /// parameters.
    /// </summary>
    public static bool USE_GAME_CIRCLE = true;
    //================================= private fields ========================
    private LgGameCircleApiHandlerFsm apiHandlerFsm;

    //================================= public class methods ==================
    public LgGameCircleManager() : base("LgGameCircleManager")
    {
        // Each construction sets onlyInstance; the assert only flags a second one, and the newest
        // instance wins.
        DebugAssert(onlyInstance == null, "Multiple LgGameCircleManager instances not supported!");
        onlyInstance = this;
        // Start runs before the two queue lists below exist, which works because entering
        // WaitForInitState only logs.
        apiHandlerFsm = new LgGameCircleNativeFsm();
        apiHandlerFsm.Start();
        apiHandlerFsm.leaderboardsToUpdate = new List<LeaderboardScoreUpdate>();
        apiHandlerFsm.achievementsToUpdate = new List<AchievementProgressUpdate>();
        LgGameCircleSaveData.Init();
        // Each saved score becomes a queued update, so entries not sent before the last pause are
        // sent once ReadyState is reached.
        for (int index = 0; index < LgGameCircleSaveData.data.LeaderboardScoresHash.LeaderboardScoreData.Count(); index++)
        {
            LeaderboardScoreData data = LgGameCircleSaveData.data.LeaderboardScoresHash.LeaderboardScoreData[index];
            apiHandlerFsm.leaderboardsToUpdate.Add(new LeaderboardScoreUpdate(data.LeaderboardId, data.Score));
        }
        for (int index = 0; index < LgGameCircleSaveData.data.AchievementProgressHash.AchievementProgressData.Count(); index++)
        {
            AchievementProgressData data = LgGameCircleSaveData.data.AchievementProgressHash.AchievementProgressData[index];
            apiHandlerFsm.achievementsToUpdate.Add(new AchievementProgressUpdate(data.AchievementId, data.Progress));
        }
        // Clearing after the copy leaves the queues as the only record of pending entries until
        // DoOnApplicationPause writes them back.
        LgGameCircleSaveData.data.hash.Clear();
    }

    /// <summary>
    /// Replaces the save data with every still-queued score and achievement and saves it; entries
    /// already sent are no longer in the queues, so they are not kept.
    /// </summary>
    public override void DoOnApplicationPause()
    {
        LgBaseClass.DebugLogWarning("Saving data");
        LgGameCircleSaveData.data.hash.Clear();
        for (int index = 0; index < apiHandlerFsm.leaderboardsToUpdate.Count; index++)
        {
            LgGameCircleSaveData.data.LeaderboardScoresHash.Add(apiHandlerFsm.leaderboardsToUpdate[index]);
        }
        for (int index = 0; index < apiHandlerFsm.achievementsToUpdate.Count; index++)
        {
            LgGameCircleSaveData.data.AchievementProgressHash.Add(apiHandlerFsm.achievementsToUpdate[index]);
        }
        LgGameCircleSaveData.Save();
    }

    public static ILgGameCircleApi GetApi()
    {
        // Returns the machine's current state object, which changes with every swap.
        DebugAssert(onlyInstance != null && onlyInstance.apiHandlerFsm != null, "Not initialized yet");
        return onlyInstance.apiHandlerFsm.GetApi();
    }

    public void FireInitResult(bool bSuccess)
    {
        // If a listener does not implement ILgGameCircleListener, the foreach cast throws
        // InvalidCastException.
        object[] array = eventListeners.GetElementArray();
        foreach (ILgGameCircleListener listener in array)
        {
            listener.InitResponse(bSuccess);
        }
    }
}

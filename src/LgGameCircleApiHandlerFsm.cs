/*
 * Holds the shared state of a state machine that drives a game-service API: the init options,
 * whether the service is available, the player alias, the fetched leaderboards, and lists of
 * leaderboard score and achievement progress updates. The two small update classes each pair an id
 * with a value so they can be kept in those lists.
 */
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;

//  *****************************************************************   CLASSES
public class LgGameCircleManagerParams
{
    /// <summary>
    /// Only this flag has an explicit initializer; the other three also start false by C# default.
    /// </summary>
    public bool hasNoLocalGameProgress = false;
    public bool supportsLeaderBoards;
    public bool supportsAchievements;
    public bool supportsWhisperSync;
}

public class LeaderboardScoreUpdate
{
    public LeaderboardScoreUpdate( string leaderboardId, long score )
    {
        this.leaderboardId = leaderboardId;
        this.score         = score;
    }

    public string leaderboardId;
    /// <summary>
    /// Kept as long here, but LeaderboardScoreUpdateHash.Add narrows it to int when storing it.
    /// </summary>
    public long score;
}

public class AchievementProgressUpdate
{
    public AchievementProgressUpdate( string achievementId, float progress )
    {
        this.achievementId = achievementId;
        this.progress      = progress;
    }

    public string achievementId;
    public float progress;
}

public abstract class LgGameCircleApiHandlerFsm : LgPersistentFsm
{
    /// <summary>
    /// Every field starts null or false, and the lists are not created here, so reading them before
    /// something assigns them gives null.
    /// </summary>
    public LgGameCircleManagerParams gcParams = null;
    public bool isAvailable                  = false;
    public string playerAlias                = null;

    public List<GameCircleLeaderboard> availableLeaderboards = null;
    public List<LeaderboardScoreUpdate> leaderboardsToUpdate = null;
    public List<AchievementProgressUpdate> achievementsToUpdate = null;

    public LgGameCircleApiHandlerFsm() : base( "LgGameCircleApiHandlerFsm" ) {}

    public virtual ILgGameCircleApi GetApi()
    {
        // Unless a subclass overrides it, this asserts in debug and returns null.
        LgBaseClass.DebugAssert( false, "This must be implemented by the base class" );
        return null;
    }
}

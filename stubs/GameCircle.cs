// Stand-in for the Amazon GameCircle plugin for Android (leaderboards and achievements): GameCircle, the
// calls, and GameCircleManager, the receiver object (GameObject "GameCircleManager") whose static events
// carry the service's answers, with GameCircleLeaderboard. The service is not here: the player is not
// signed in unless a test says so (GameCircle.TestSignedIn), so init is answered with serviceNotReadyEvent
// and sends fail; once signed in, init is answered with serviceReadyEvent and every score and achievement
// update succeeds and is recorded. Overlays show nothing. Answers to the code's calls reach the receiver on
// its next Update, as the device's messages would; nothing is raised without a call.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameCircle
{
	public static void init(bool hasNoLocalGameProgress, bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		TestInitCalls++;
		if (TestSignedIn)
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseServiceReady(); });
		else
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseServiceNotReady(NOT_SIGNED_IN); });
	}

	public static void showLeaderboardsOverlay()
	{
		TestOverlaysShown.Add("Leaderboards");
	}

	public static void showAchievementsOverlay()
	{
		TestOverlaysShown.Add("Achievements");
	}

	public static void requestLeaderboards()
	{
		if (TestSignedIn)
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseRequestLeaderboardsSucceeded(new List<GameCircleLeaderboard>()); });
		else
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseRequestLeaderboardsFailed(NOT_SIGNED_IN); });
	}

	/// <summary>The scope is the game's GameCircleLeaderboardScope, declared in the game's own code (which
	/// this assembly cannot see). Answered with the last score submitted to that leaderboard.</summary>
	public static void requestLocalPlayerScore(string leaderboardId, Enum scope)
	{
		string score = null;
		foreach (KeyValuePair<string, long> s in TestSubmittedScores)
			if (s.Key == leaderboardId) score = s.Value.ToString();
		if (TestSignedIn && score != null)
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseRequestLocalPlayerScoreSucceeded(leaderboardId, score); });
		else
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseRequestLocalPlayerScoreFailed(TestSignedIn ? "No score" : NOT_SIGNED_IN); });
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if (TestSignedIn)
		{
			TestSubmittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseSubmitScoreSucceeded(); });
		}
		else
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseSubmitScoreFailed(NOT_SIGNED_IN); });
	}

	public static void updateAchievementProgress(string achievementId, float progress)
	{
		if (TestSignedIn)
		{
			TestAchievementUpdates.Add(new KeyValuePair<string, float>(achievementId, progress));
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseUpdateAchievementSucceeded(); });
		}
		else
			GameCircleManager.Answer(delegate { GameCircleManager.RaiseUpdateAchievementFailed(NOT_SIGNED_IN); });
	}

	const string NOT_SIGNED_IN = "Player not signed in";

	// ---- for tests

	/// <summary>Whether the player is signed in to the service; false unless a test sets it.</summary>
	public static bool TestSignedIn;

	/// <summary>How many times init was called.</summary>
	public static int TestInitCalls { get; private set; }

	/// <summary>Scores the service accepted (leaderboard id, score), oldest first.</summary>
	public static readonly List<KeyValuePair<string, long>> TestSubmittedScores = new List<KeyValuePair<string, long>>();

	/// <summary>Achievement updates the service accepted (achievement id, progress), oldest first.</summary>
	public static readonly List<KeyValuePair<string, float>> TestAchievementUpdates = new List<KeyValuePair<string, float>>();

	/// <summary>The overlays asked for ("Leaderboards", "Achievements"), oldest first.</summary>
	public static readonly List<string> TestOverlaysShown = new List<string>();

	/// <summary>Signs the player out, forgets everything sent and every undelivered answer and drops every
	/// event subscriber, as a new run of the program starts.</summary>
	public static void TestReset()
	{
		TestSignedIn = false;
		TestInitCalls = 0;
		TestSubmittedScores.Clear();
		TestAchievementUpdates.Clear();
		TestOverlaysShown.Clear();
		GameCircleManager.ClearAll();
	}
}

/// <summary>A leaderboard the service knows.</summary>
public class GameCircleLeaderboard
{
	public string name;
}

public class GameCircleManager : MonoBehaviour
{
	public static event Action<string> loadIconFailedEvent;
	public static event Action<string> loadIconSucceededEvent;
	public static event Action onAlreadySynchronizedEvent;
	public static event Action onConflictDeferralEvent;
	public static event Action onGameUploadSuccessEvent;
	public static event Action onNewGameDataEvent;
	public static event Action onPlayerCancelledEvent;
	public static event Action onRevertedGameDataEvent;
	public static event Action<string> onRevertFailureEvent;
	public static event Action<string> onSynchronizeFailureEvent;
	public static event Action<string> playerAliasFailedEvent;
	public static event Action<string> playerAliasReceivedEvent;
	public static event Action<string> requestLeaderboardsFailedEvent;
	public static event Action<List<GameCircleLeaderboard>> requestLeaderboardsSucceededEvent;
	public static event Action<string> requestLocalPlayerScoreFailedEvent;
	public static event Action<string, string> requestLocalPlayerScoreSucceededEvent;
	public static event Action<string> requestScoresFailedEvent;
	public static event Action<GameCircleLeaderboard> requestScoresSucceededEvent;
	public static event Action<string> serviceNotReadyEvent;
	public static event Action serviceReadyEvent;
	public static event Action<string> submitScoreFailedEvent;
	public static event Action submitScoreSucceededEvent;
	public static event Action<string> updateAchievementFailedEvent;
	public static event Action updateAchievementSucceededEvent;

	static readonly Queue<Action> answers = new Queue<Action>();

	internal static void Answer(Action answer) { answers.Enqueue(answer); }

	// Delivers the answers to the calls made so far.
	void Update()
	{
		while (answers.Count > 0) answers.Dequeue()();
	}

	internal static void RaiseServiceReady() { Action h = serviceReadyEvent; if (h != null) h(); }
	internal static void RaiseServiceNotReady(string error) { Action<string> h = serviceNotReadyEvent; if (h != null) h(error); }
	internal static void RaiseRequestLeaderboardsSucceeded(List<GameCircleLeaderboard> boards) { Action<List<GameCircleLeaderboard>> h = requestLeaderboardsSucceededEvent; if (h != null) h(boards); }
	internal static void RaiseRequestLeaderboardsFailed(string error) { Action<string> h = requestLeaderboardsFailedEvent; if (h != null) h(error); }
	internal static void RaiseRequestLocalPlayerScoreSucceeded(string leaderboardId, string score) { Action<string, string> h = requestLocalPlayerScoreSucceededEvent; if (h != null) h(leaderboardId, score); }
	internal static void RaiseRequestLocalPlayerScoreFailed(string error) { Action<string> h = requestLocalPlayerScoreFailedEvent; if (h != null) h(error); }
	internal static void RaiseSubmitScoreSucceeded() { Action h = submitScoreSucceededEvent; if (h != null) h(); }
	internal static void RaiseSubmitScoreFailed(string error) { Action<string> h = submitScoreFailedEvent; if (h != null) h(error); }
	internal static void RaiseUpdateAchievementSucceeded() { Action h = updateAchievementSucceededEvent; if (h != null) h(); }
	internal static void RaiseUpdateAchievementFailed(string error) { Action<string> h = updateAchievementFailedEvent; if (h != null) h(error); }

	internal static void ClearAll()
	{
		answers.Clear();
		loadIconFailedEvent = null;
		loadIconSucceededEvent = null;
		onAlreadySynchronizedEvent = null;
		onConflictDeferralEvent = null;
		onGameUploadSuccessEvent = null;
		onNewGameDataEvent = null;
		onPlayerCancelledEvent = null;
		onRevertedGameDataEvent = null;
		onRevertFailureEvent = null;
		onSynchronizeFailureEvent = null;
		playerAliasFailedEvent = null;
		playerAliasReceivedEvent = null;
		requestLeaderboardsFailedEvent = null;
		requestLeaderboardsSucceededEvent = null;
		requestLocalPlayerScoreFailedEvent = null;
		requestLocalPlayerScoreSucceededEvent = null;
		requestScoresFailedEvent = null;
		requestScoresSucceededEvent = null;
		serviceNotReadyEvent = null;
		serviceReadyEvent = null;
		submitScoreFailedEvent = null;
		submitScoreSucceededEvent = null;
		updateAchievementFailedEvent = null;
		updateAchievementSucceededEvent = null;
	}
}

/*
 * Tests drive the engine through a Harness that boots to idle, steps frames, restarts and quits,
 * then check the state the engine leaves behind. Recording FSM states write their enter, exit and
 * update calls into a list, so tests can assert the order the engine issues them in. Scene
 * contents are registered in PlayerLoop.SceneContents before boot, so loading a level builds the
 * objects a test needs. Server tests set an environment variable around boot and then step frames
 * until the answer arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using EvbeNia;
using EvbeNia.DataManagement;
using EvbeNia.FsmManagement;
using EvbeNia.LGJSON;
using EvbeNia.Networking;
using EvbeNia.UI;
using iGUI;
using UnityEngine;
using Xunit;

/// <summary>The engine layer as Init joins it: boot, frames, FSMs, runtime variables, JSON, GUI, web, crash.</summary>
public class EngineTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new class instance for each test, so every test gets its own harness, which
	/// Dispose tears down afterwards.
	/// </summary>
	readonly Harness game = new Harness();

	public void Dispose() { game.Dispose(); }

	/// <summary>An FSM whose states write down what the engine calls on them.</summary>
	class RecordingFsm : LgFsm
	{
		/// <summary>
		/// Passing an existing list lets several FSMs write into one record, so their relative
		/// order can be asserted; null gets a fresh list.
		/// </summary>
		public readonly List<string> Calls;
		public RecordingFsm(List<string> calls = null) : base("RecordingFsm") { Calls = calls ?? new List<string>(); }
	}

	/// <summary>
	/// Each call is logged before OnUpdate runs, so a swap or exception raised from OnUpdate always
	/// follows its "update" entry.
	/// </summary>
	class RecordingState : LgFsmState
	{
		readonly string id;
		public Func<iGUIElement, bool> OnClick;
		public Action OnUpdate;

		public RecordingState(RecordingFsm fsm, string id) : base(fsm) { this.id = id; }

		/// <summary>
		/// The cast holds because the constructor only accepts a RecordingFsm as owner.
		/// </summary>
		List<string> Calls { get { return ((RecordingFsm)ownerFsm).Calls; } }

		public override void EnterState() { Calls.Add("enter " + id); }
		public override void ExitState() { Calls.Add("exit " + id); }
		public override void DoUpdate()
		{
			Calls.Add("update " + id);
			if (OnUpdate != null) OnUpdate();
		}
		/// <summary>
		/// With no handler the click counts as unhandled and false is returned.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller) { return OnClick != null && OnClick(caller); }
		/// <summary>
		/// Lets test code ask for a swap from inside the state, the way the state itself would.
		/// </summary>
		public void Swap(LgFsmState next) { SwapState(next); }
	}

	[Fact]
	public void BootBuildsTheCoreItsManagersAndThePersistentFsm()
	{
		game.BootToIdle();

		GameObject core = GameObject.Find("EvbeNia");
		Assert.NotNull(core.GetComponent<LgCoreMonobehavior>());
		Assert.NotNull(LgFsmManager.onlyInstance);
		Assert.NotNull(LgiGUIManager.onlyInstance);
		Assert.NotNull(LgWebManager.onlyInstance);
		Assert.NotNull(LgiGUIAnimationManager.onlyInstance);
		Assert.NotNull(LgOnlineManager.onlyInstance);
		Assert.IsType<SwPersistentFsm>(LgCore.CorePersistentFsm);

		// A scene switch keeps the core object and the persistent FSM, and drops the scene's FSMs.
		RecordingFsm sceneFsm = new RecordingFsm();
		// The first state is set before Start, the order every test here uses.
		sceneFsm.SwapState(new RecordingState(sceneFsm, "a"));
		sceneFsm.Start();
		game.Frames(3);
		LgCore.LoadLevel("MainMenuScene");
		game.Frames(2);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
		Assert.True(core);
		// A null name is the sign that the scene FSM was torn down by the level load.
		Assert.Null(sceneFsm.GetName());
		Assert.False(LgFsmManager.onlyInstance.IsListener(sceneFsm));
		Assert.True(LgFsmManager.onlyInstance.IsListener(LgCore.CorePersistentFsm));
	}

	[Fact]
	public void StateSwapsAreDeferredToLateUpdateAndExitComesBeforeEnter()
	{
		game.BootToIdle();
		RecordingFsm fsm = new RecordingFsm();
		RecordingState a = new RecordingState(fsm, "a");
		RecordingState b = new RecordingState(fsm, "b");
		fsm.SwapState(a);
		fsm.Start();
		// A second FSM, updated after the first, writes to the same record.
		RecordingFsm other = new RecordingFsm(fsm.Calls);
		other.SwapState(new RecordingState(other, "c"));
		other.Start();
		// Waits until the second FSM has updated too, so both run before the record is cleared.
		game.RunUntil(() => fsm.Calls.Contains("update c"));

		// The swap is requested during a's own update, so the same frame still updates c before
		// the swap is applied.
		a.OnUpdate = () => a.Swap(b);
		fsm.Calls.Clear();
		game.RunUntil(() => fsm.Calls.Contains("enter b"));

		// Every FSM updates before the swap is applied in LateUpdate; the new state enters after the exit.
		Assert.Equal(new[] { "update a", "update c", "exit a", "enter b" }, fsm.Calls.GetRange(0, 4));
		fsm.Calls.Clear();
		// The frame after the swap must begin with b's update, with nothing more from a.
		game.RunUntil(() => fsm.Calls.Count > 0);
		// The state that asked to leave gets no update after asking.
		Assert.Equal("update b", fsm.Calls[0]);
	}

	[Fact]
	public void RuntimeVariablesAreSavedOnSceneChangeAndReadBackAfterARestart()
	{
		game.BootToIdle();
		// Values are written between Start and Stop on the named slot; the level load that follows
		// is what saves them.
		LgCoreRuntimeData.Start("slot");
		LgCoreRuntimeData.Example = 42;
		LgCoreRuntimeData.ExampleArray[3] = true;
		LgCoreRuntimeData.Stop();
		LgCore.LoadLevel("MainMenuScene");
		game.Frames(2);

		// After the restart the values can only come from what was saved.
		game.Restart();

		LgCoreRuntimeData.Start("slot");
		Assert.Equal(42, LgCoreRuntimeData.Example);
		Assert.True(LgCoreRuntimeData.ExampleArray[3]);
		// An element never written keeps the default false.
		Assert.False(LgCoreRuntimeData.ExampleArray[2]);
		LgCoreRuntimeData.Stop();

		// A string array is filled with its default as text.
		LgRuntimeArray<string> names = new LgRuntimeArray<string>(new JSONObject(JSONObject.Type.ARRAY), "7");
		names.ResetArrayToNewCapacity(2);
		Assert.Equal("7", names[1]);

		// A tree that cannot be read fails to load, and the save stays as it was.
		string saved = PlayerPrefs.GetString(LgCore.EngineParams.runtimeVarsName);
		Assert.ThrowsAny<Exception>(() => LgRuntimeVars.LoadRuntimeTree("{\"RuntimeVars\":"));
		Assert.Equal(saved, PlayerPrefs.GetString(LgCore.EngineParams.runtimeVarsName));
	}

	[Fact]
	public void ASampleSetAveragesTheStepsBetweenItsSamples()
	{
		LgSampleSet samples = new LgSampleSet(4);
		// Samples are (0,0), (1,2), (2,4), (3,6); the expected value is the total step (3,6)
		// divided by 4, the set's size, not by the three steps.
		for (int i = 0; i < 4; i++) samples.AddToDataSets(new Vector2(i, 2 * i));
		Assert.Equal(new Vector2(0.75f, 1.5f), samples.GetAverageSampleDelta());
	}

	[Fact]
	public void MusicTurnedBackOnWhileItFadesOutPlaysAgain()
	{
		// Loading MainMenuScene creates a looping music object at volume 0.5.
		game.BootToIdle(h => PlayerLoop.SceneContents["MainMenuScene"] = () =>
		{
			LgAudioManagerMusic music = new GameObject("BattlefieldBGM1").AddComponent<LgAudioManagerMusic>();
			music.thisClip = new AudioClip();
			music.Loop = true;
			music.Volume = 0.5f;
		});
		LgCore.LoadLevel("MainMenuScene");
		game.Frames(2);
		LgDynamicMusicHelper.ApplySettings("BattlefieldBGM1");
		game.Frames(30);

		// Stopped, then wanted again before its fade out ends: it plays on at the setting's volume.
		LgDynamicMusicHelper.ApplySettings("StopAll");
		game.Frames(2);
		// After StopAll the channel is still fading out, not yet gone.
		Assert.True(LgAudioManager.GetChannelForSound("BattlefieldBGM1").IsStopping());
		LgDynamicMusicHelper.ApplySettings("BattlefieldBGM1");
		game.Frames(30);
		LgAudioChannelFsm channel = LgAudioManager.GetChannelForSound("BattlefieldBGM1");
		Assert.NotNull(channel);
		Assert.False(channel.IsStopping());
		// The final volume of 1 comes from the music setting, not from the component's 0.5.
		Assert.Equal(1f, channel.instance.finalVolume);
	}

	[Fact]
	public void RuntimeVariablesAreBackedUpOnADeviceThatWritesADecimalComma()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// fr-FR writes decimals with a comma; the old culture is restored in finally so other
		// tests keep theirs.
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		try
		{
			game.BootToIdle();
			LgCoreRuntimeData.Start("slot");
			LgCoreRuntimeData.Example = 42;
			LgCoreRuntimeData.Stop();
			LgCore.LoadLevel("MainMenuScene");
			game.Frames(2);
			Assert.Contains("42", PlayerPrefs.GetString(LgCore.EngineParams.runtimeVarsName));
			// The backup is stored under the same key with "_backup" appended.
			Assert.Contains("LgCoreRuntimeData", PlayerPrefs.GetString(LgCore.EngineParams.runtimeVarsName + "_backup"));
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void JsonRoundTrips()
	{
		// Covers escaped quotes and backslash, a negative fraction, a whole number, a number past
		// int range, bool, null and a nested list holding a non-ASCII character.
		string text = "{\"name\":\"a \\\"quoted\\\" \\\\ path\",\"n\":-2.5,\"count\":3,\"big\":10000000000,\"ok\":true,\"none\":null,\"list\":[1,{\"x\":\"\u00e9\"}]}";
		Hashtable decoded = (Hashtable)JSON.JsonDecode(text);
		Assert.Equal("a \"quoted\" \\ path", decoded["name"]);
		// Whole numbers are int and fractions float, as the typed array nodes want; past int, double.
		Assert.Equal(-2.5f, decoded["n"]);
		Assert.Equal(3, decoded["count"]);
		// 10000000000 exceeds int.MaxValue (2147483647), so it decodes as the double 1e10.
		Assert.Equal(1e10, decoded["big"]);
		Assert.Equal(true, decoded["ok"]);
		Assert.Null(decoded["none"]);
		Assert.Equal("\u00e9", ((Hashtable)((ArrayList)decoded["list"])[1])["x"]);
		Hashtable again = (Hashtable)JSON.JsonDecode(JSON.JsonEncode(decoded));
		Assert.Equal(decoded.Count, again.Count);
		foreach (string key in new[] { "name", "n", "count", "big", "ok" }) Assert.Equal(decoded[key], again[key]);
		// Truncated input gives null here rather than an exception, unlike LoadRuntimeTree above.
		Assert.Null(JSON.JsonDecode("{\"unfinished\":"));

		JSONObject tree = new JSONObject(text);
		JSONObject reread = new JSONObject(tree.print());
		// Printing, re-parsing and printing again must give the same text.
		Assert.Equal(tree.print(), reread.print());
		// Index 6 is the seventh key, "list"; its node must point back to the re-parsed root as
		// parent.
		Assert.Same(reread, ((JSONObject)reread.list[6]).parent);
	}

	[Fact]
	public void AGuiTapReachesTheListeningState()
	{
		iGUIButton play = null;
		game.BootToIdle(h => PlayerLoop.SceneContents["MainMenuScene"] = () =>
		{
			GameObject root = new GameObject("iGUI Root");
			root.AddComponent<iGUIRoot>();
			GameObject button = new GameObject("01-Play");
			button.transform.parent = root.transform;
			play = button.AddComponent<iGUIButton>();
		});
		LgCore.LoadLevel("MainMenuScene");
		game.Frames(2);
		// Init runs after the scene is loaded so the button already exists.
		LgiGUIManager.Init();

		RecordingFsm fsm = new RecordingFsm();
		RecordingState menu = new RecordingState(fsm, "menu");
		List<string> clicked = new List<string>();
		menu.OnClick = e => { clicked.Add(e.name); return true; };
		LgiGUIManager.onlyInstance.AddListener(menu);

		play.Tap();
		Assert.Equal(new[] { "01-Play" }, clicked);
		// A lookup by "Play" finds "01-Play", so the numeric prefix is not part of the lookup
		// name.
		Assert.Same(play, LgiGUIManager.GetElement<iGUIButton>("Play"));

		// While the UI is locked out a tap reaches nobody; an override takes the click from the listeners.
		LgiGUIManager.LockoutUi(1f);
		play.Tap();
		Assert.Single(clicked);
		// Sixty frames are run so the one-second lockout is over before the next tap.
		game.Frames(60);
		bool overridden = false;
		LgiGUIManager.onlyInstance.InstallClickEventOverride(play, e => overridden = true);
		play.Tap();
		Assert.True(overridden);
		// The override took the click, so the listener's record is unchanged.
		Assert.Single(clicked);
		LgiGUIManager.onlyInstance.RemoveListener(menu);
	}

	[Fact]
	public void AScaleAnimationPingPongsItsElementUntilTheSceneUnloads()
	{
		game.BootToIdle();
		iGUIButton ok = new GameObject("OkButton").AddComponent<iGUIButton>();
		// Scales from 1.0 to 0.85 over 0.6 s with linear interpolation, then reverses.
		LgiGUIAnimationManager.LgiGUIScaleAnimation flash = new LgiGUIAnimationManager.LgiGUIScaleAnimation(0.6f,
			LgiGUIAnimationManager.LgLoopType.pingpong, LgiGUIAnimationManager.LgInterpType.linear, ok, null, 1.0f, 0.85f);
		LgiGUIAnimationManager.onlyInstance.AddListener(flash);

		List<float> scales = new List<float>();
		for (int i = 0; i < 60; i++)
		{
			game.Frames(1);
			scales.Add(ok.scale.x);
		}
		// Down to 0.85 over 0.6 s, then back up to 1.
		Assert.InRange(scales.Min(), 0.85f, 0.87f);
		// The turning point is expected around frame 29, allowing a couple of frames either way.
		Assert.True(scales.IndexOf(scales.Min()) is >= 27 and <= 31);
		Assert.InRange(scales[scales.Count - 1], 0.98f, 1.0f);

		LgCore.LoadLevel("MainMenuScene");
		game.Frames(2);
		// A destroyed Unity object compares false, so the button went with the scene.
		Assert.False(ok);
		Assert.False(LgiGUIAnimationManager.onlyInstance.IsListener(flash));
	}

	/// <summary>Frames take no real time here, so the answer gets a little per frame to arrive in.</summary>
	void AwaitServerAnswer()
	{
		game.RunUntil(() =>
		{
			// The short sleep gives the background request real time to complete between frames.
			Thread.Sleep(2);
			return !LgOnlineManager.IsWaitingResponse();
		});
	}

	static void WithServerMessageUrl(string url, Action act)
	{
		// Boot reads this setting; it is cleared in finally so later boots don't use it.
		Environment.SetEnvironmentVariable(Init.SERVER_MESSAGE_URL_SETTING, url);
		try { act(); }
		finally { Environment.SetEnvironmentVariable(Init.SERVER_MESSAGE_URL_SETTING, null); }
	}

	[Fact]
	public void TheServerMessageComesFromTheLocalServer()
	{
		// DisplayFlag arrives as the string "true" and must still read as set.
		using (LocalServer server = new LocalServer("/ServerMessage.json", 200, "{\"MessageTitle\":\"Hello\",\"MessageType\":\"Notice\",\"DisplayFlag\":\"true\",\"DiamondPurchaseOfferA\":\"gems_a\"}"))
		{
			WithServerMessageUrl(server.Url + "/ServerMessage.json", () => game.BootToIdle());
			AwaitServerAnswer();
			Assert.True(LgOnlineManager.IsOnline());
			Assert.Equal("Hello", LgOnlineManager.GetMessageTitle());
			Assert.Equal(LgOnlineManager.ServerMessageTypes.NOTICE, LgOnlineManager.GetMessageType());
			Assert.True(LgOnlineManager.CheckDisplayFlag());
			Assert.Equal("gems_a", LgOnlineManager.GetCustomParam("DiamondPurchaseOfferA", "invalidOffer"));
		}
	}

	[Fact]
	public void AnErrorAnswerOrNoServerLeavesTheGameOffline()
	{
		// Constructed with no arguments, the server gives the error answer.
		using (LocalServer server = new LocalServer())
		{
			WithServerMessageUrl(server.Url + "/ServerMessage.json", () => game.BootToIdle());
			AwaitServerAnswer();
			Assert.False(LgOnlineManager.IsOnline());
			// With no server message the caller's default comes back.
			Assert.Equal("invalidOffer", LgOnlineManager.GetCustomParam("DiamondPurchaseOfferA", "invalidOffer"));
		}
		// The game is shut down before booting again against a different address.
		game.Quit();
		// Nothing is expected to listen on port 1, so the request fails outright.
		WithServerMessageUrl("http://localhost:1/ServerMessage.json", () => game.BootToIdle());
		AwaitServerAnswer();
		Assert.False(LgOnlineManager.IsOnline());
	}

	[Fact]
	public void AnExceptionInAStateLeadsToTheCrashSceneAndItsReport()
	{
		iGUIElement errorLabel = null;
		iGUIButton report = null;
		game.BootToIdle(h => PlayerLoop.SceneContents["LgCrashScene"] = () =>
		{
			errorLabel = new GameObject("3-ErrorLabel").AddComponent<iGUILabel>();
			report = new GameObject("1-ReportButton").AddComponent<iGUIButton>();
			new GameObject("2-ForumsButton").AddComponent<iGUIButton>();
			new GameObject("3-QuitButton").AddComponent<iGUIButton>();
			new GameObject("LgCrashScene").AddComponent<LgCrashScene>();
		});
		RecordingFsm fsm = new RecordingFsm();
		RecordingState broken = new RecordingState(fsm, "broken");
		// Every update of this state throws, which should send the game to the crash scene.
		broken.OnUpdate = () => { throw new InvalidOperationException("state blew up"); };
		fsm.SwapState(broken);
		fsm.Start();

		game.RunUntil(() => Application.loadedLevelName == "LgCrashScene");
		game.Frames(2);
		Assert.Equal("state blew up", LgCore.CrashException.Message);
		// The label shows the message after an "ERROR: " prefix.
		Assert.StartsWith("ERROR: state blew up", errorLabel.label.text);

		// The engine stops updating after a crash, and the report carries the exception and the game context.
		int updates = fsm.Calls.Count;
		// Ten more frames must add nothing to the record once the crash scene is up.
		game.Frames(10);
		Assert.Equal(updates, fsm.Calls.Count);
		// Tapping report opens a mail whose body the test binding captures.
		report.Tap();
		Assert.Contains("Exception Message: state blew up", EtceteraAndroidBinding.TestOpenMail.body);
		Assert.Contains("Game Context", EtceteraAndroidBinding.TestOpenMail.body);
	}
}

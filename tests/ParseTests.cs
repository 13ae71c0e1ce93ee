using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvbeNia;
using EvbeNia.Brariren;
using EvbeNia.FsmManagement;
using EvbeNia.Parse;
using UnityEngine;
using Xunit;

/// <summary>The Parse service as LgCore creates it (LgParseManager and its native FSM), with the test playing
/// the Java plugin: it answers through LgParseListener as the plugin's UnitySendMessage would, and reads the
/// calls the game makes on the plugin from the device stand-in's record. Also the server's serialized data.</summary>
public class ParseTests : IDisposable
{
	readonly Harness game = new Harness();
	readonly JavaCalls java = new JavaCalls();

	public void Dispose()
	{
		game.Dispose();
	}

	/// <summary>The names of the calls the game makes on the Parse plugin, from the Java stand-in's record.</summary>
	sealed class JavaCalls
	{
		const string Prefix = "LgParse.LgParseBinding.instance.";

		/// <summary>The calls made since the last look.</summary>
		public string[] Taken()
		{
			lock (AndroidJavaObject.TestCalls)
			{
				string[] taken = AndroidJavaObject.TestCalls.Where(c => c.Contains(Prefix)).Select(c => c.Substring(c.IndexOf(Prefix) + Prefix.Length)).ToArray();
				AndroidJavaObject.TestCalls.Clear();
				return taken;
			}
		}

	}

	/// <summary>A listener of the manager, as the game's FSMs are, writing down what it hears.</summary>
	class ParseRecorder : LgObject, ILgParseListener
	{
		public readonly List<string> Results = new List<string>();
		public string LoginError;
		public ParseRecorder() : base("ParseRecorder") { LgParseManager.onlyInstance.AddListener(this); }
		public void InitResult(bool bSuccess) { Results.Add("init " + bSuccess); }
		public void LoginResult(bool bSuccess, string error) { Results.Add("login " + bSuccess); LoginError = error; }
		public void CreateAccountResult(bool bSuccess, string error) { Results.Add("account " + bSuccess); }
		public void CreateClassOnServerResult(bool bSuccess, string error) { Results.Add("create class " + bSuccess); }
		public void GetClassFromServerResult(bool bSuccess, string error) { Results.Add("get class " + bSuccess); }
		public void PushRegisterResult(bool bSuccess) { Results.Add("push " + bSuccess); }
		public void PostMessageResult(bool bSuccess) { Results.Add("post " + bSuccess); }
	}

	static ILgParseApi Api { get { return LgParseManager.GetApi(); } }

	/// <summary>The receiver of the plugin's messages.</summary>
	static LgParseListener Plugin { get { return GameObject.Find("LgParseListener").GetComponent<LgParseListener>(); } }

	/// <summary>Boots to idle and answers the boot's Init with a success; the API is then ready.</summary>
	void BootAndInit()
	{
		game.BootToIdle();
		Plugin.initSuccess("{\"objectId\":\"u1\",\"sessionToken\":\"s1\"}");
		game.Frames(2);
		java.Taken();
	}

	/// <summary>Runs a class download (ParseDownloadDataState) in an FSM of its own.</summary>
	static void Download(string classname, Action<bool, string, object> handler)
	{
		LgFsm fsm = new LgFsm("Download" + classname);
		fsm.SwapState(new ParseDownloadDataState(fsm, classname, null, 100, handler));
		fsm.Start();
	}

	static int Count(object reply) { return ((ArrayList)((Hashtable)reply)["results"]).Count; }

	[Fact]
	public void InitSuccessReachesTheListenersAndThenRegistersForPush()
	{
		game.BootToIdle();
		Assert.Contains("initParse", java.Taken());
		ParseRecorder recorder = new ParseRecorder();

		Plugin.initSuccess("{\"objectId\":\"u1\",\"sessionToken\":\"s1\"}");
		Assert.Equal(new[] { "init True" }, recorder.Results);
		// SwPersistentFsm heard the same result and asked the plugin to register for push.
		Assert.Equal(new[] { "registerForPush" }, java.Taken());
		Assert.True(Api.IsAvailable());
		Assert.Equal("u1", Api.GetUserId());

		// Once the device is registered, the channels are finalised and the listeners told.
		Plugin.registerSuccess("");
		Assert.Equal(new[] { "finalizeRegistration" }, java.Taken());
		Assert.Equal(new[] { "init True", "push True" }, recorder.Results);
	}

	[Fact]
	public void InitFailureLeavesTheApiUnavailableAndTheGamesCallsFail()
	{
		game.BootToIdle();
		java.Taken();
		ParseRecorder recorder = new ParseRecorder();

		Plugin.initFailed("no network");
		game.Frames(2);
		Assert.False(Api.IsAvailable());
		List<string> answers = new List<string>();
		Api.GetUser("u1", (ok, error, result) => answers.Add("get " + ok));
		Api.SaveUser(new Hashtable(), (ok, error, result) => answers.Add("save " + ok));
		Api.LoginFacebookUser();
		Api.PostFacebookMessage("message", "link", "name", "image", "caption");
		Api.CreateAccount("name", "pass");
		Assert.Equal(new[] { "get False", "save False" }, answers);
		Assert.Equal(new[] { "init False", "login False", "post False", "account False" }, recorder.Results);
		// Nothing reached the plugin: no push registration, no user call.
		Assert.Empty(java.Taken());

		// Init again retries the plugin; the API stays unavailable until it answers.
		Api.Init(new LgParseManagerParams());
		Assert.Equal(new[] { "initParse" }, java.Taken());
		Assert.False(Api.IsAvailable());
		Plugin.initSuccess("{\"objectId\":\"u1\",\"sessionToken\":\"s1\"}");
		Assert.True(Api.IsAvailable());
		Assert.Equal("init True", recorder.Results.Last());
	}

	[Fact]
	public void FacebookLoginTakesTheUserFromThePluginsAnswer()
	{
		using LocalServer graph = new LocalServer("/me", 200, "{\"id\":\"f1\",\"name\":\"Ann\"}");
		Environment.SetEnvironmentVariable(Init.FACEBOOK_GRAPH_URL_SETTING, graph.Url);
		try { BootAndInit(); }
		finally { Environment.SetEnvironmentVariable(Init.FACEBOOK_GRAPH_URL_SETTING, null); }
		Api.LoginFacebookUser();
		game.Frames(1);
		Assert.Equal(new[] { "loginParse" }, java.Taken());
		Assert.True(Api.IsBusy());

		Plugin.loginSuccess("{\"accessToken\":\"t1\",\"fromEpochExpiration\":1400000000,\"linkedWithParse\":true,\"objectId\":\"u2\"}");
		Assert.True(Api.IsFacebookLoggedIn());
		Assert.True(Api.IsParseLoggedIn());
		Assert.Equal("u2", Api.GetUserId());

		// The login's last step fetches the player's profile from the Facebook graph address (Init's setting).
		// Frames take no real time; the answer does.
		ParseRecorder recorder = new ParseRecorder();
		for (int i = 0; i < 2000 && recorder.Results.Count == 0; i++)
		{
			System.Threading.Thread.Sleep(2);
			game.Frames(1);
		}
		Assert.Equal(new[] { "login True" }, recorder.Results);
		Assert.Equal("Ann", Api.GetFacebookUsername());
		Assert.Equal(new[] { "/me" }, graph.Requests);
	}

	[Fact]
	public void APostByALoggedInUserReachesTheListeners()
	{
		BootAndInit();
		ParseRecorder recorder = new ParseRecorder();
		// A login the plugin reports on its own (not asked for) sets the user, without the Parse link.
		Plugin.loginSuccess("{\"accessToken\":\"t1\",\"fromEpochExpiration\":1400000000}");
		Assert.True(Api.IsFacebookLoggedIn());
		Assert.False(Api.IsParseLoggedIn());

		Api.PostFacebookMessage("message", "link", "name", "image", "caption");
		game.Frames(1);
		Assert.Equal(new[] { "postMessageWithImageAndLinkUsingParse" }, java.Taken());
		Assert.True(Api.IsBusy());
		Plugin.postMessageSuccess("");
		game.Frames(1);
		Assert.Equal(new[] { "post True" }, recorder.Results);
		Assert.False(Api.IsBusy());
	}

	[Fact]
	public void GetUserHandsTheGameThePluginsUserJson()
	{
		BootAndInit();
		List<object[]> answers = new List<object[]>();
		Api.GetUser("u1", (ok, error, result) => answers.Add(new object[] { ok, result }));
		game.Frames(1);
		Assert.Equal(new[] { "getDefaultUserJSONObject" }, java.Taken());
		Assert.True(Api.IsBusy());

		Plugin.jsonGetSuccess("{\"objectId\":\"u1\",\"Name\":\"Ann\",\"Gold\":250}");
		game.Frames(1);
		Assert.Single(answers);
		Assert.Equal(true, answers[0][0]);
		Hashtable user = Assert.IsType<Hashtable>(answers[0][1]);
		Assert.Equal("Ann", user["Name"]);
		Assert.Equal(250, user["Gold"]);
		Assert.False(Api.IsBusy());
	}

	[Fact]
	public void SaveUserReportsThePluginsAnswer()
	{
		BootAndInit();
		List<bool> answers = new List<bool>();
		Api.SaveUser(JSON.JsonDecode("{\"objectId\":\"u1\",\"Gold\":300}"), (ok, error, result) => answers.Add(ok));
		game.Frames(1);
		Assert.Equal(new[] { "saveDefaultUserJSONObject" }, java.Taken());
		Assert.True(Api.IsBusy());

		Plugin.jsonSaveSuccess("");
		game.Frames(1);
		Assert.Equal(new[] { true }, answers);
		Assert.False(Api.IsBusy());
	}

	[Fact]
	public void AQueryWithNoAnswerFailsAfterTheHttpTimeoutAndALateAnswerIsIgnored()
	{
		BootAndInit();
		List<bool> answers = new List<bool>();
		Api.Query("Scores", "{\"level\":3}", 10, (ok, error, result) => answers.Add(ok));
		game.Frames(1);
		Assert.Equal(new[] { "QueryParse" }, java.Taken());

		// NET_HTTP_TIMEOUT is 18 s: 900 frames of 0.02 s from the call.
		int frames = 1;
		game.RunUntil(() => answers.Count > 0 || ++frames < 0, 1000);
		Assert.InRange(frames, 900, 902);
		Assert.Equal(new[] { false }, answers);
		game.Frames(1);
		Assert.False(Api.IsBusy());

		Plugin.querySuccess("{\"results\":[]}");
		Plugin.queryFailed("late");
		Assert.Single(answers);
	}

	[Fact]
	public void AClassDownloadedByQueryFillsItsData()
	{
		BootAndInit();
		DmDownloadAssetsData bundles = new DmDownloadAssetsData("DmPanelParams");
		List<string> answers = new List<string>();
		Download("DmPanelParams", (ok, error, result) =>
		{
			answers.Add("download " + ok);
			bundles.InitFromJson(result, false);
		});
		game.Frames(2);
		Assert.Equal(new[] { "QueryParse" }, java.Taken());

		// InitFromJson runs the class's own set-up once (a second run would add every bundle twice).
		Plugin.querySuccess("{\"results\":[{\"objectId\":\"b1\",\"BundleId\":\"CardAssets\"},{\"objectId\":\"b2\",\"BundleId\":\"MapAssets\"}]}");
		Assert.Equal(new[] { "download True" }, answers);
		Assert.Equal(new[] { "CardAssets", "MapAssets" }, bundles.GetBundleIdList().Keys.OrderBy(k => k).ToArray());
		Assert.Equal("MapAssets", bundles.GetById("b2").GetValue<string>("BundleId"));
	}

	[Fact]
	public void WhileACallIsPendingUserCallsFailAtOnceAndQueriesWaitTheirTurn()
	{
		game.BootToIdle();
		ParseRecorder recorder = new ParseRecorder();
		List<string> answers = new List<string>();
		// A query asked before the plugin has answered init waits for the answer.
		Api.Query("Scores", null, 5, (ok, error, result) => answers.Add("scores " + ok + " " + Count(result)));
		game.Frames(4);
		java.Taken();
		Plugin.initSuccess("{\"objectId\":\"u1\",\"sessionToken\":\"s1\"}");
		game.RunUntil(() => Api.IsBusy(), 10);
		Assert.Equal(new[] { "registerForPush", "QueryParse" }, java.Taken());

		Api.GetUser("u1", (ok, error, result) => answers.Add("get " + ok));
		Api.SaveUser(new Hashtable(), (ok, error, result) => answers.Add("save " + ok));
		Api.LoginFacebookUser();
		Api.Query("Friends", null, 5, (ok, error, result) => answers.Add("friends " + ok + " " + Count(result)));
		Assert.Equal(new[] { "get False", "save False" }, answers);
		Assert.Equal(new[] { "init True", "login False" }, recorder.Results);
		Assert.Empty(java.Taken());

		Plugin.querySuccess("{\"results\":[{\"objectId\":\"s1\"}]}");
		game.Frames(1);
		game.RunUntil(() => Api.IsBusy(), 10);
		Assert.Equal(new[] { "QueryParse" }, java.Taken());
		Plugin.querySuccess("{\"results\":[]}");
		Assert.Equal(new[] { "get False", "save False", "scores True 1", "friends True 0" }, answers);
	}

	[Fact]
	public void AFailedLoginIsRetriedOnceThenReported()
	{
		BootAndInit();
		ParseRecorder recorder = new ParseRecorder();
		Api.LoginFacebookUser();
		game.Frames(1);
		Plugin.loginFailed("cancelled");
		game.Frames(1);
		Assert.Equal(new[] { "loginParse", "loginParse" }, java.Taken());
		Assert.Empty(recorder.Results);

		Plugin.loginFailed("cancelled");
		game.Frames(1);
		Assert.Equal(new[] { "login False" }, recorder.Results);
		Assert.Equal("Failed to log in to Facebook.", recorder.LoginError);
		Assert.False(Api.IsFacebookLoggedIn());
		Assert.False(Api.IsBusy());
		Assert.Empty(java.Taken());
	}

	[Fact]
	public void WhileUnavailableAClassDownloadFailsAtOnceAndLeavesNoQueryBehind()
	{
		game.BootToIdle();
		Plugin.initFailed("no network");
		game.Frames(2);
		java.Taken();
		List<string> answers = new List<string>();
		Download("DmPanelParams", (ok, error, result) => answers.Add(ok + " " + error));
		game.Frames(4);
		Assert.Equal(new[] { "False LgParseManager.GetApi().IsAvailable() is false." }, answers);

		// The plugin comes back on its own later: no query is run for the download that already failed.
		Plugin.initSuccess("{\"objectId\":\"u1\",\"sessionToken\":\"s1\"}");
		game.Frames(4);
		Assert.False(Api.IsBusy());
		Assert.DoesNotContain("QueryParse", java.Taken());
		Assert.Single(answers);
	}

	/// <summary>A bundle as the server sends it: Base64 of {"results":[one record per class and version]}.</summary>
	static string Bundle(params string[] records)
	{
		return Convert.ToBase64String(Encoding.ASCII.GetBytes("{\"results\":[" + string.Join(",", records) + "]}"));
	}

	static string Record(string id, string className, string version, string results)
	{
		return "{\"objectId\":\"" + id + "\",\"ClassName\":\"" + className + "\",\"GameVersion\":\"" + version + "\",\"results\":[" + results + "]}";
	}

	[Fact]
	public void TheSerializedBundleHandsOutOneClassForTheGameVersion()
	{
		game.BootToIdle();
		LgParseSerializedClassData bundle = new LgParseSerializedClassData("SerializedClassData");
		bundle.InitFromString64(Bundle(
			Record("r1", "DmGameParams", "0.9", "{\"objectId\":\"p0\",\"Key\":\"Lives\",\"Value\":\"2\"}"),
			Record("r2", "DmGameParams", "1.0", "{\"objectId\":\"p1\",\"Key\":\"Lives\",\"Value\":\"3\"},{\"objectId\":\"p2\",\"Key\":\"Speed\",\"Value\":\"1-4\"}"),
			Record("r3", "DmPanelParams", "1.0", "{\"objectId\":\"b1\",\"BundleId\":\"CardAssets\"}")), false, false);

		LgParseGameParamsData gameParams = new LgParseGameParamsData("DmGameParams");
		gameParams.InitFromString64(bundle.GetSerializedClass64("DmGameParams", LgCore.EngineParams.GameVersion), false, false);
		Assert.Equal(2, gameParams.GetElementCount());
		Assert.Equal("3", LgParseGameParamsData.GetStringValue("Lives"));
		Assert.Equal(4, LgParseGameParamsData.GetIndexedIntValue("Speed", 1));

		Assert.Equal(string.Empty, bundle.GetSerializedClass64("DmGameParams", "2.0"));
		Assert.Equal(string.Empty, bundle.GetSerializedClass64("DmCardsParams", "1.0"));
	}

	/// <summary>The "Lives" game parameter that a bundle holds for this version.</summary>
	static string Lives(LgParseSerializedClassData bundle)
	{
		new LgParseGameParamsData("DmGameParams").InitFromString64(bundle.GetSerializedClass64("DmGameParams", "1.0"), false, false);
		return LgParseGameParamsData.GetStringValue("Lives");
	}

	[Fact]
	public void TheSavedServerBundleIsPreferredToTheShippedFileUntilAnUpgrade()
	{
		string server = Bundle(Record("r1", "DmGameParams", "1.0", "{\"objectId\":\"p1\",\"Key\":\"Lives\",\"Value\":\"5\"}"));
		string shipped = Bundle(Record("r1", "DmGameParams", "1.0", "{\"objectId\":\"p1\",\"Key\":\"Lives\",\"Value\":\"3\"}"));
		game.BootToIdle();
		new LgParseSerializedClassData("SerializedClassData").InitFromString64(server, false, true);

		// On the next start, offline, the shipped file gives way to the saved server copy.
		game.Restart();
		LgParseSerializedClassData bundle = new LgParseSerializedClassData("SerializedClassData");
		bundle.InitFromString64(shipped, true, true);
		Assert.Equal("5", Lives(bundle));

		// After an upgrade the shipped file is read, and it replaces the saved copy.
		bundle.InitFromString64(shipped, true, true, true);
		Assert.Equal("3", Lives(bundle));
		bundle.InitFromString64(server, true, true);
		Assert.Equal("3", Lives(bundle));
	}
}

// Stand-in for the AdColony video ads plugin: AdColony, both the calls and the receiver object (GameObject
// "AdColony"), whose callbacks are static delegate fields (OnVideoStarted, OnVideoFinished, OnV4VCResult)
// that the code assigns or adds to. The ad network is not here: no zone has a video unless a test offers
// one (TestOfferVideo, TestOfferV4VC) for a zone that Configure named. A video shows nothing: showing it
// raises OnVideoStarted, and the test ends it as the player would (TestEndVideo), which raises the result
// of a rewarded video (OnV4VCResult) and then OnVideoFinished. Answers to the code's calls reach the
// receiver on its next Update, as the device's messages would; nothing is raised without a call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdColony : MonoBehaviour
{
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate();
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		TestAppVersion = appVersion;
		TestAppId = appId;
		configuredZones.Clear();
		if (zoneIds != null) configuredZones.AddRange(zoneIds);
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return configuredZones.Contains(zoneId) && videoZones.Contains(zoneId);
	}

	public static bool IsV4VCAvailable(string zoneId)
	{
		return configuredZones.Contains(zoneId) && v4vcZones.ContainsKey(zoneId);
	}

	public static void ShowVideoAd(string zoneId)
	{
		Show(zoneId, false);
	}

	public static void ShowV4VC(bool showPopup, string zoneId)
	{
		Show(zoneId, true);
	}

	static void Show(string zoneId, bool v4vc)
	{
		TestPlayingZone = zoneId;
		playingV4VC = v4vc;
		answers.Enqueue(delegate { if (OnVideoStarted != null) OnVideoStarted(); });
	}

	// ---- the receiver: delivers the answers to the calls made so far

	static readonly Queue<Action> answers = new Queue<Action>();

	void Update()
	{
		DeliverAnswers();
	}

	static void DeliverAnswers()
	{
		while (answers.Count > 0) answers.Dequeue()();
	}

	// ---- for tests

	static readonly List<string> configuredZones = new List<string>();
	static readonly List<string> videoZones = new List<string>();
	static readonly Dictionary<string, KeyValuePair<string, int>> v4vcZones = new Dictionary<string, KeyValuePair<string, int>>();
	static bool playingV4VC;

	/// <summary>What Configure was given, or null.</summary>
	public static string TestAppVersion { get; private set; }
	public static string TestAppId { get; private set; }
	public static string[] TestConfiguredZones { get { return configuredZones.ToArray(); } }

	/// <summary>The zone whose video is playing, or null.</summary>
	public static string TestPlayingZone { get; private set; }

	/// <summary>The zone has a plain video to show.</summary>
	public static void TestOfferVideo(string zoneId)
	{
		if (!videoZones.Contains(zoneId)) videoZones.Add(zoneId);
	}

	/// <summary>The zone has a rewarded video to show, paying `amount` of the currency `currencyName`.</summary>
	public static void TestOfferV4VC(string zoneId, string currencyName, int amount)
	{
		v4vcZones[zoneId] = new KeyValuePair<string, int>(currencyName, amount);
	}

	/// <summary>The playing video ends: watched to the end or closed early. A rewarded video raises
	/// OnV4VCResult (success = watchedToEnd, with the zone's currency and amount), then every video raises
	/// OnVideoFinished. Answers still undelivered (OnVideoStarted) come first.</summary>
	public static void TestEndVideo(bool watchedToEnd)
	{
		if (TestPlayingZone == null) throw new InvalidOperationException("No video is playing.");
		DeliverAnswers();
		string zoneId = TestPlayingZone;
		bool v4vc = playingV4VC;
		TestPlayingZone = null;
		playingV4VC = false;
		if (v4vc)
		{
			KeyValuePair<string, int> reward;
			v4vcZones.TryGetValue(zoneId, out reward);
			if (OnV4VCResult != null) OnV4VCResult(watchedToEnd, reward.Key, reward.Value);
		}
		if (OnVideoFinished != null) OnVideoFinished();
	}

	/// <summary>Forgets the configuration, offered videos and undelivered answers and drops every callback,
	/// as a new run of the program starts.</summary>
	public static void TestReset()
	{
		OnVideoStarted = null;
		OnVideoFinished = null;
		OnV4VCResult = null;
		answers.Clear();
		configuredZones.Clear();
		videoZones.Clear();
		v4vcZones.Clear();
		playingV4VC = false;
		TestAppVersion = null;
		TestAppId = null;
		TestPlayingZone = null;
	}
}

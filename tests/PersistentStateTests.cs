using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using EvbeNia;
using EvbeNia.LGJSONNODES;
using SmartLib;
using UnityEngine;
using Xunit;

/// <summary>The game's persistent state as Init joins it: the persistent FSM, settings, save slots,
/// currency, the crash report's context, tracked events and the services that pay the player.</summary>
public class PersistentStateTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose after it, so every test gets its
	/// own Harness.
	/// </summary>
	readonly Harness game = new Harness();

	public void Dispose() { game.Dispose(); }

	/// <summary>The saved player of a slot, as decoded JSON.</summary>
	static Hashtable StoredSlot(int slot) { return (Hashtable)JSON.JsonDecode(PlayerPrefs.GetString(SwGameInstance.PLAYERDATA_PREF_PREFIX + slot)); }

	[Fact]
	public void BootReachesIdleWithTheSettingsOfAFirstLaunchAndKeepsTheMusicObject()
	{
		game.BootToIdle();

		SwPersistentFsm persistent = Assert.IsType<SwPersistentFsm>(LgCore.CorePersistentFsm);
		Assert.True(persistent.IsInitialized());
		Assert.EndsWith("IdleState", persistent.GetCurrentStateName());
		// A first launch gives 10 diamonds; the currency test below starts from this balance.
		Assert.Equal(10, SwGameInstance.settings.Diamonds);
		// Four save slots exist, and each starts with the "<empty>" label.
		Assert.Equal(new[] { "<empty>", "<empty>", "<empty>", "<empty>" }, SwGameInstance.settings.SlotStrings.ToArray());

		// Loading a scene must not tear down the persistent FSM or the music object, so both are
		// checked after the load.
		LgCore.LoadLevel("MainMenuScene");
		game.Frames(2);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("PersistentMusicGameObject"));
		Assert.True(persistent.IsInitialized());
	}

	[Fact]
	public void SettingsAreSavedAndReadBackAfterARestart()
	{
		game.BootToIdle();
		SwGameInstance.settings.Music = false;
		SwGameInstance.settings.SoundEffects = false;
		SwGameInstance.settings.Gore = GoreLevel.High;
		SwGameInstance.SaveSettings();

		game.Restart();

		Assert.False(SwGameInstance.settings.Music);
		Assert.False(SwGameInstance.settings.SoundEffects);
		// Popups was never changed, so it keeps its default after the restart.
		Assert.True(SwGameInstance.settings.Popups);
		Assert.Equal(GoreLevel.High, SwGameInstance.settings.Gore);
		// The persistent load mutes the channels as the saved settings say.
		Assert.True(GameObject.Find("MusicChannel1").GetComponent<AudioSource>().mute);
		Assert.True(GameObject.Find("SfxChannel1").GetComponent<AudioSource>().mute);
	}

	[Fact]
	public void ANewPlayerTakesTheFirstFreeSlotIsContinuedAfterARestartAndCleared()
	{
		game.BootToIdle();
		int slot = SwGameInstance.FirstFreeSlot();
		Assert.Equal(0, slot);
		SwGameInstance.InitPlayer(slot);
		SwGameInstance.player.Difficulty = SwGlobals.LevelDifficulty.Hard;
		SwGameInstance.player.CurrentLevel = 4;
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, 750);
		SwGameInstance.SavePlayer();
		// Saving slot 0 marks it used, so the next free slot becomes 1.
		Assert.Equal(1, SwGameInstance.FirstFreeSlot());

		game.Restart();

		Assert.True(SwGameInstance.SaveSlotUsed(0));
		// A restart restores the settings but loads no player until InitPlayer is called.
		Assert.False(SwGameInstance.IsPlayerInitialized());
		Assert.Equal("Stage 4 - " + DateTime.Now.ToString("MMM d"), SwGameInstance.settings.SlotStrings[0]);
		SwGameInstance.InitPlayer(SwGameInstance.settings.LastPlayedSlot);
		Assert.Equal(0, SwGameInstance.playerSaveSlot);
		Assert.Equal(750, SwGameInstance.player.Gold);
		Assert.Equal(4, SwGameInstance.player.CurrentLevel);
		Assert.Equal(SwGlobals.LevelDifficulty.Hard, SwGameInstance.player.Difficulty);

		SwGameInstance.DeletePlayer(0);
		game.Restart();

		Assert.False(SwGameInstance.SaveSlotUsed(0));
		Assert.Equal(0, SwGameInstance.FirstFreeSlot());
		Assert.Equal("<empty>", SwGameInstance.settings.SlotStrings[0]);
	}

	/// <summary>
	/// Gold: 500 - 200 = 300, and the lifetime total counts only the 500 gained. Diamonds live in
	/// settings: 10 + 5 - 3 = 12, with 5 gained. Each of the five updates fires the callback once.
	/// </summary>
	[Fact]
	public void CurrencyUpdatesKeepTheirLifetimeTotalsAndTellTheListeners()
	{
		game.BootToIdle();
		SwGameInstance.InitPlayer(0);
		int told = 0;
		SwGameInstance.AddCurrencyCallback(() => told++);

		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, 500);
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, -200);
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Souls, 12);
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, 5);
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, -3);

		Assert.Equal(300, SwGameInstance.player.Gold);
		Assert.Equal(500, SwGameInstance.player.TotalGoldGained);
		Assert.Equal(12, SwGameInstance.player.TotalSoulsGained);
		Assert.Equal(12, SwGameInstance.settings.Diamonds);
		Assert.Equal(5, SwGameInstance.settings.TotalDiamondsGained);
		Assert.Equal(5, told);
		Assert.True(SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Gold, 300));
		Assert.False(SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Gold, 301));
		// The diamond balance is 12, so 13 is insufficient.
		Assert.False(SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Diamonds, 13));
	}

	[Fact]
	public void TheCrashReportCarriesTheSettingsAndThePlayer()
	{
		game.BootToIdle();
		// Before any player is loaded, the crash report's context holds this text instead of data.
		Assert.Contains("Context is null", LgCore.onlyInstance.GetEmailBody());

		SwGameInstance.InitPlayer(2);
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, 1234);
		string body = LgCore.onlyInstance.GetEmailBody();

		// Each context field is Base64 JSON that runs up to the next "<br/>".
		string context = body.Substring(body.IndexOf("Game Context"));
		string settings = Between(context, "Settings: ", "<br/>");
		string player = Between(context, "Player2: ", "<br/>");
		// LastPlayedSlot is 2 because InitPlayer(2) makes that slot the last one played.
		Assert.Equal(2, ((Hashtable)JSON.JsonDecode(SimpleNode.DecodeFrom64(settings)))["LastPlayedSlot"]);
		Assert.Equal(1234, ((Hashtable)JSON.JsonDecode(SimpleNode.DecodeFrom64(player)))["Gold"]);
	}

	/// <summary>
	/// Returns the text between the first start and the next end after it. When end is absent, the
	/// length goes negative and Substring throws.
	/// </summary>
	static string Between(string text, string start, string end)
	{
		int from = text.IndexOf(start);
		Assert.True(from >= 0, "no \"" + start + "\" in: " + text);
		from += start.Length;
		return text.Substring(from, text.IndexOf(end, from) - from);
	}

	/// <summary>The properties of the first event of that name the analytics server was sent, or null.</summary>
	static Hashtable PropertiesOf(LocalServer analytics, string eventName)
	{
		// Each request body is JSON whose "data" field holds Base64 of a UTF-8 JSON array of
		// events.
		foreach (string body in analytics.BodiesSoFar())
		{
			string data = (string)((Hashtable)JSON.JsonDecode(body))["data"];
			foreach (Hashtable e in (ArrayList)JSON.JsonDecode(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data))))
				if ((string)e["event"] == eventName) return (Hashtable)e["properties"];
		}
		return null;
	}

	[Fact]
	public void ATrackedEventWithLargeCurrencyValuesFinishesAndReportsTheirTiers()
	{
		using (LocalServer server = new LocalServer("/track", 200, string.Empty))
		{
			// Init reads the address during boot, so it is set before BootToIdle and cleared in
			// finally so later tests don't see it.
			Environment.SetEnvironmentVariable(Init.ANALYTICS_URL_SETTING, server.Url + "/track");
			try { game.BootToIdle(); }
			finally { Environment.SetEnvironmentVariable(Init.ANALYTICS_URL_SETTING, null); }
			SwGameInstance.InitPlayer(0);
			SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, 1000000);
			SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Souls, 5000);
			SwGameInstance.player.Archers = 100;
			SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, 5000);
			// The diamond balance ends at 10 + 5000 - 4990 = 20, while 5000 counts as gained.
			SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, -4990);

			// Amounts above each field's likely maximum used to keep the tier search looping.
			Task tracking = Task.Run(() => SwPersistentFsm.TrackGameEvent("ContinuedGame", new Dictionary<string, object> { { "Extra", 1 } }));
			// The work runs on a task so that a search that never ends fails the test after 10
			// seconds rather than hanging the run.
			Assert.True(tracking.Wait(TimeSpan.FromSeconds(10)), "TrackGameEvent did not finish");

			// The event is posted as it is tracked; the local server gets it on its own thread.
			Assert.True(SpinWait.SpinUntil(() => PropertiesOf(server, "ContinuedGame") != null, TimeSpan.FromSeconds(10)), "the event was not posted");
			Hashtable props = PropertiesOf(server, "ContinuedGame");
			Assert.Equal(1, props["Extra"]);
			Assert.Equal(0, props["SwCurrentPlayerSlot"]);
			// Each range checks only that the reported boundary lies below the amount and above a
			// floor. For example, 5000 souls must give a boundary from 201 to 4999.
			int goldBoundary = TierBoundary((string)props["SwPlayerGold"]);
			Assert.InRange(goldBoundary, 150001, 999999);
			Assert.InRange(TierBoundary((string)props["SwPlayerArchers"]), 31, 99);
			Assert.InRange(TierBoundary((string)props["SwPlayerSouls"]), 201, 4999);
			// The balance is 20 diamonds; the lifetime field counts the 5000 gained.
			Assert.InRange(TierBoundary((string)props["SwDiamonds"]), 10, 19);
			Assert.InRange(TierBoundary((string)props["SwLifetimeDiamonds"]), 3500, 4999);
		}
	}

	/// <summary>"Tier N: > B" gives B.</summary>
	static int TierBoundary(string tier)
	{
		// Only tiers above 0 parse: "Tier 0: <= 5" has no "> ", so the substring starts inside
		// "Tier" and int.Parse throws.
		Assert.StartsWith("Tier ", tier);
		return int.Parse(tier.Substring(tier.IndexOf("> ") + 2));
	}

	[Fact]
	public void CurrencyTiersNameTheBoundaryBelowTheAmount()
	{
		// Souls (5..200 in 10 steps) give the boundaries 5, 6, 8, 10, 15, 25, 50, 100, 200, then 350, 750...
		Assert.Equal("Tier 0: <= 5", SoulsTier(0));
		// An amount equal to the first boundary stays in tier 0.
		Assert.Equal("Tier 0: <= 5", SoulsTier(5));
		Assert.Equal("Tier 1: > 5", SoulsTier(6));
		// Tier N names the boundary just below the amount: 20 is above 15 and at most 25, so the
		// answer is tier 5 with 15.
		Assert.Equal("Tier 5: > 15", SoulsTier(20));
		// 200 equals a boundary, so it falls in the tier below it, "> 100"; 201 moves up to ">
		// 200".
		Assert.Equal("Tier 8: > 100", SoulsTier(200));
		Assert.Equal("Tier 9: > 200", SoulsTier(201));
		Assert.Equal("Tier 10: > 350", SoulsTier(700));
	}

	static string SoulsTier(int souls)
	{
		// The arguments are the amount, then min 5, max 200 and 10 steps. The timeout turns an
		// endless loop into a failure.
		Task<string> tier = Task.Run(() => SwPersistentFsm.CurrencyTier(souls, 5, 200, 10));
		Assert.True(tier.Wait(TimeSpan.FromSeconds(5)), "CurrencyTier(" + souls + ") did not finish");
		return tier.Result;
	}

	[Fact]
	public void SlotsFillInOrderAndAClearedSlotIsTheNextOneUsed()
	{
		game.BootToIdle();
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(i, SwGameInstance.FirstFreeSlot());
			SwGameInstance.InitPlayer(SwGameInstance.FirstFreeSlot());
			SwGameInstance.SavePlayer();
		}
		// With all four slots used, FirstFreeSlot reports -1.
		Assert.Equal(-1, SwGameInstance.FirstFreeSlot());
		// Each InitPlayer makes its slot the last one played, so the last of the loop, 3, remains.
		Assert.Equal(3, SwGameInstance.settings.LastPlayedSlot);

		SwGameInstance.DeletePlayer(2);
		// The deleted slot is now the lowest free one, while slot 3 keeps its save.
		Assert.Equal(2, SwGameInstance.FirstFreeSlot());
		Assert.True(SwGameInstance.SaveSlotUsed(3));
	}

	[Fact]
	public void AStoredPlayerLoadsWithDefaultsForMissingKeysAndTheDebugBookReplaced()
	{
		game.BootToIdle();
		// The stored JSON holds only Gold and a debug spellbook; every other field must come from
		// the defaults.
		PlayerPrefs.SetString(SwGameInstance.PLAYERDATA_PREF_PREFIX + 1, "{\"Gold\":40,\"EquippedSpellbook\":\"DEBUG_NONE\"}");

		SwGameInstance.InitPlayer(1);

		Assert.Equal(40, SwGameInstance.player.Gold);
		Assert.Equal(SwGlobals.Spellbook.BookOfTheDead, SwGameInstance.player.EquippedSpellbook);
		Assert.Equal(1, SwGameInstance.player.CurrentLevel);
		Assert.Equal(SwGlobals.LevelDifficulty.Medium, SwGameInstance.player.Difficulty);
		Assert.True(SwGameInstance.player.firstPrizeWheelVisit);
		// Loading a slot makes it the last played one, and that is saved at once.
		game.Restart();
		Assert.Equal(1, SwGameInstance.settings.LastPlayedSlot);
	}

	[Fact]
	public void ForcedSavesPatchTheStoredSlotAndNothingElse()
	{
		game.BootToIdle();
		SwGameInstance.InitPlayer(0);
		// The stored slot now holds 0 gold. The 100 gold added next stays in memory only.
		SwGameInstance.SavePlayer();
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, 100);

		// The third argument writes the souls to the stored slot as well.
		SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Souls, 10, true);
		// The upgrade is written only to the stored slot; the loaded player keeps level 0, as the
		// next line shows.
		SwGameInstance.ForceUpgradeSaveToPlayer("WallHealth", 3);

		Assert.Equal(0, SwGameInstance.player.WallHealthLevel);
		game.Restart();
		SwGameInstance.InitPlayer(0);
		Assert.Equal(10, SwGameInstance.player.Souls);
		Assert.Equal(10, SwGameInstance.player.TotalSoulsGained);
		Assert.Equal(3, SwGameInstance.player.WallHealthLevel);
		// The in-memory 100 gold was never saved, so the reload shows 0.
		Assert.Equal(0, SwGameInstance.player.Gold);
	}

	[Fact]
	public void OfferWallEarningsAndRewardedVideosPayThePlayer()
	{
		game.BootToIdle();
		SwGameInstance.InitPlayer(1);
		SwGameInstance.SavePlayer();
		game.Restart();
		Assert.False(SwGameInstance.IsPlayerInitialized());
		// Earnings are queued only once the offer-wall manager has finished its start-up work.
		game.RunUntil(() => !LgW3iPublisherManager.GetApi().IsBusy());

		// Offers completed outside the game are collected when it comes back to the front, into the
		// last played slot.
		W3iPublisherBinding.TestEarnCurrency("Gold", 500);
		// Diamonds go to settings: 10 + 7 = 17.
		W3iPublisherBinding.TestEarnCurrency("Diamonds", 7);
		// Pausing and resuming stands in for the game coming back to the front, which triggers the
		// collection.
		PlayerLoop.Pause(true);
		PlayerLoop.Pause(false);
		// Collection loads the last played slot, 1, to pay the gold.
		game.RunUntil(() => SwGameInstance.IsPlayerInitialized());
		Assert.Equal(1, SwGameInstance.playerSaveSlot);
		Assert.Equal(500, SwGameInstance.player.Gold);
		Assert.Equal(17, SwGameInstance.settings.Diamonds);
		Assert.Equal(1, SwGameInstance.settings.W3iOffersCompleted);

		// A rewarded video watched to the end pays and saves the player.
		LgAdColonyManager.GetApi().Init(new LgAdColonyManagerParams { ZoneIds = new[] { "zone1" } });
		AdColony.TestOfferV4VC("zone1", "Souls", 15);
		game.RunUntil(() => LgAdColonyManager.GetApi().IsV4VCAvailable("zone1"));
		LgAdColonyManager.GetApi().PlayV4VC("zone1");
		game.RunUntil(() => AdColony.TestPlayingZone == "zone1");
		AdColony.TestEndVideo(true);
		Assert.Equal(15, SwGameInstance.player.Souls);
		// The stored slot shows the reward, so paying also saved the player.
		Assert.Equal(15, StoredSlot(1)["Souls"]);
	}
}

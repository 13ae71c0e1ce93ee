using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using EvbeNia;
using iGUI;
using UnityEngine;
using Xunit;

/// <summary>The campaign menu and its tabs (campaign map, army, research, spellbooks, store), the prize wheel and the
/// war report, each started by its scene and played through the iGUI elements and objects that scene holds.</summary>
public class CampaignTests : IDisposable
{
	readonly Harness game = new Harness();
	/// <summary>The elements of the scenes built so far, by path ("pnl_ArmyTab/ctn_ZombieInfo/btn_Buy").</summary>
	readonly Dictionary<string, iGUIElement> ui = new Dictionary<string, iGUIElement>();
	readonly string resourcesFolder = Resources.Folder;
	readonly int screenWidth = Screen.width, screenHeight = Screen.height;

	public void Dispose()
	{
		Resources.Folder = resourcesFolder;
		Screen.width = screenWidth;
		Screen.height = screenHeight;
		game.Dispose();
	}

	// ---- what the scenes hold

	void Scene(string scene, string fsm, IEnumerable<string> paths, Action objects)
	{
		Scenes.Define(scene, fsm, paths, objects, ui);
	}

	static IEnumerable<string> Under(string parent, params string[] children) { return children.Select(c => parent + "/" + c); }

	/// <summary>Art the scene's renderers carry: one material (with its texture) per name.</summary>
	static void Art(params string[] names)
	{
		new GameObject("Art").AddComponent<MeshRenderer>().sharedMaterials =
			names.Select(n => new Material { name = n, mainTexture = new Texture2D { name = n } }).ToArray();
	}

	/// <summary>A particle pool's parent with the template effect as its child.</summary>
	static void Particles(string parent)
	{
		GameObject template = new GameObject(parent + "Effect");
		template.transform.parent = new GameObject(parent).transform;
		template.AddComponent<ParticleSystem>();
	}

	static readonly string[] Popups = Under("ConfirmationPopup", "lbl_Description", "btn_Yes", "btn_No")
		.Concat(Under("InfoPopup", "pnl_Popup", "lbl_Description", "img_UpgradeIcon", "btn_Okay"))
		.Concat(Under("TipPopup", "pnl_Popup", "lbl_Description", "btn_Okay"))
		.Concat(Under("PurchasePopup", "pnl_Popup", "lbl_Description", "img_UpgradeIcon", "lbl_DiamondCost", "lbl_GoldCost", "lbl_CurrentLevel",
			"lbl_CurrentBonus", "lbl_NextLevel", "lbl_NextBonus", "ctn_LowerContents", "lbl_Unlocked", "lbl_Unavailable", "btn_Buy", "btn_Close")).ToArray();

	/// <summary>The research sub-tabs with the upgrades each shows: its level boxes, dark covers, borders and buttons.</summary>
	static readonly Dictionary<string, string[]> ResearchInfo = new Dictionary<string, string[]>
	{
		{ "Wall", new[] { "ctn_lvlinfoWallHealth/lbl_lvlinfoWallHealth", "img_WallAutoDefenseDark", "img_borderWallHealth", "img_1connector",
			"img_borderWallAutoDefense", "btn_WallHealth", "btn_WallAutoDefense" } },
		{ "Pit", new[] { "ctn_lvlinfoSPDepth/lbl_lvlinfoSPDepth", "ctn_lvlinfoSPWidth/lbl_lvlinfoSPWidth", "ctn_lvlinfoSPPh", "img_DepthDark", "img_WidthDark",
			"img_PhDark", "img_borderSPDepth", "img_1connector", "img_borderSPWidth", "img_2connector", "img_borderSPPh", "btn_Depth", "btn_Width", "btn_Ph" } },
		{ "Lab", new[] { "ctn_lvlinfoSoulBomb/lbl_lvlinfoSoulBomb", "ctn_lvlinfoGhouGlue/lbl_lvlinfoGhouGlue", "img_SoulBombDark", "img_GhouGlueDark",
			"img_SoulStormDark", "img_borderSoulBomb", "img_1connector", "img_borderGhouGlue", "img_2connector", "img_borderSoulStorm", "btn_SoulBomb",
			"btn_GhouGlue", "btn_SoulStorm" } },
		{ "Zombie", new[] { "ctn_lvlinfoBunkBeds/lbl_lvlinfoBunkBeds", "ctn_lvlinfoDrawSpeed/lbl_lvlinfoDrawSpeed", "img_BunkBedsDark", "img_DrawSpeedDark",
			"img_ZombiePukeDark", "img_FireArrowsDark", "img_borderBunkBeds", "img_1connector", "img_borderDrawSpeed", "img_2hconnector", "img_2lconnector",
			"img_borderZombiePuke", "img_borderFireArrows", "btn_BunkBeds", "btn_DrawSpeed", "btn_FireArrows", "btn_ZombiePuke" } },
		{ "Necro", new[] { "ctn_lvlinfoHealth/lbl_lvlinfoHealth", "ctn_lvlinfoIntelligence/lbl_lvlinfoIntelligence", "ctn_lvlinfoWillpower/lbl_lvlinfoWillpower",
			"btn_EnterSpellbook", "img_HealthDark", "img_IntelligenceDark", "img_WillpowerDark", "img_borderHealth", "img_1connector", "img_borderIntelligence",
			"img_2hconnector", "img_borderWillpower", "btn_Health", "btn_Intelligence", "btn_Willpower" } },
		{ "Giant", new[] { "ctn_lvlinfoArmStrength/lbl_lvlinfoArmStrength", "ctn_lvlinfoBackStrength/lbl_lvlinfoBackStrength", "ctn_UnlockInfo/btn_Unlock",
			"img_ArmStrengthDark", "img_BackStrengthDark", "img_ShaleHailDark", "img_borderArmStrength", "img_1connector", "img_borderBackStrength",
			"img_2connector", "img_borderShaleHail", "btn_ArmStrength", "btn_BackStrength", "btn_ShaleHail" } },
	};

	static readonly string[] Books = { "Dead", "Ice", "Thunder", "Wind" };

	/// <summary>The campaign menu: currency labels, the four tab checkboxes and panels, the spellbooks, the popups, the map.</summary>
	void CampaignMenu()
	{
		IEnumerable<string> paths = new[] { "chk_CampaignTab", "chk_ResearchTab", "chk_ArmyTab", "chk_StoreTab", "btn_EarnDiamonds", "lbl_Coins", "lbl_Souls",
			"lbl_Diamonds", "img_ObscureLayer", "SWMainMenuButton" }
			.Concat(Under("pnl_CampaignTab", "lbl_NextLevel", "btn_LevelUp", "btn_LevelDown", "SWPlayButton"))
			.Concat(Enumerable.Range(1, 9).Select(d => "pnl_CampaignTab/img_Digit" + d))
			.Concat(new[] { "Wall", "Zombie", "Necro", "Giant" }.SelectMany(t => Under("pnl_ArmyTab/ctn_" + t + "SubTab", "img_Enabled", "img_Arrow", "img_Alert")))
			.Concat(Under("pnl_ArmyTab/ctn_InfoArea/ctn_WallInfo", "lbl_health", "lbl_wait", "lbl_spd", "lbl_atk"))
			.Concat(Under("pnl_ArmyTab/ctn_InfoArea/ctn_ZombieInfo", "lbl_count", "lbl_BuyCost", "lbl_health", "lbl_speed", "lbl_attack", "btn_Buy"))
			.Concat(Under("pnl_ArmyTab/ctn_InfoArea/ctn_NecroInfo", "lbl_health", "lbl_mana", "lbl_regen", "lbl_count", "lbl_ReviveCost", "btn_Revive", "img_book"))
			.Concat(Under("pnl_ArmyTab/ctn_InfoArea/ctn_GiantInfo", "lbl_spd", "lbl_atk"))
			.Concat(ResearchInfo.SelectMany(t => Under("pnl_ResearchTab/ctn_" + t.Key + "SubTab", "img_Enabled", "img_Disabled", "img_Arrow")
				.Concat(Under("pnl_ResearchTab/ctn_InfoArea/ctn_" + t.Key + "Info", t.Value.Concat(new[] { "lbl_SubTabDescription" }).ToArray()))))
			.Concat(new[] { "Diamond", "Gold", "Soul", "Necro" }.SelectMany(t => Under("pnl_StoreTab/ctn_" + t + "SubTab", "img_Enabled", "img_Arrow")))
			.Concat(Under("pnl_StoreTab/ctn_InfoArea/ctn_GoldInfo", "btn_CoinOfferA", "btn_CoinOfferB", "btn_CoinOfferC"))
			.Concat(Under("pnl_StoreTab/ctn_InfoArea/ctn_SoulInfo", "btn_SoulOfferA", "btn_SoulOfferB", "btn_SoulOfferC"))
			.Concat("ABCDEF".SelectMany(o => Under("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo/ctn_Offer" + o, "img_OfferImage", "img_OfferFrame")))
			.Concat(new[] { "ctn_Spellbooks/btn_SpellbooksBack" })
			.Concat(Books.SelectMany(b => Under("ctn_Spellbooks/ctn_BookOf" + b + "Icon", "img_Equipped", "btn_BookOf" + b)
				.Concat(Under("ctn_BookOf" + b, "ctn_Equip/btn_BookEquip", "ctn_Purchase/btn_BookPurchase", "btn_BookBack"))))
			.Concat(Popups);
		Scene("CampaignMenuScene", "SwCampaignMenuSceneFsm", paths, () =>
		{
			new GameObject("Frame").AddComponent<MeshRenderer>();
			Particles("BubbleFog");
			foreach (string name in new[] { "CampaignMapTrail", "CampaignMapL10", "Castle", "VillageNormal", "VillageCrushed" }) new GameObject(name).AddComponent<MeshRenderer>();
			new GameObject("Villages");
			new GameObject("Particle_CastlePound").AddComponent<ParticleSystem>();
			Art(Books.Select(b => b + "BookIcon").ToArray());
		});
	}

	static readonly string[] Gifts = { "GIFT_NONE", "GIFT_5_SOULS", "GIFT_ARCHER_DMG_100", "GIFT_BLOOD_BATH", "GIFT_BOMB_ARROWS", "GIFT_DEMON_SHIELD_1000",
		"GIFT_DEMON_SPAWN", "gift_diamond", "gift_flick", "GIFT_FLYER_DESTROY", "GIFT_FREE_SPELLS", "GIFT_INVULN", "GIFT_SIEGE_DESTROY", "gift_soulharvest" };

	/// <summary>Where the wheel's lever stands, in world units (the reference screen point less its middle, 240x160).</summary>
	static readonly Vector3 LeverAt = new Vector3(162f, 10f, 15f);

	/// <summary>The prize wheel: the camera over the 480x320 reference screen, the lever (with its touch box), wheel and
	/// ticker, the sprite template and lightning sheets, the lever and prize art, and the wheel's popups.</summary>
	void PrizeWheel()
	{
		Scene("PrizeWheelScene", "SwPrizeWheelSceneFsm", new[] { "lbl_soulCount", "ctn_WaitingToSpin/btn_Continue", "ctn_WaitingToSpin/btn_Help",
			"WoDPopup/lbl_Text", "WoDPopup/btn_Okay", "SpinCompletePopup/lbl_Text", "SpinCompletePopup/btn_Okay" }
			.Concat(Under("TipPopup", "pnl_Popup", "lbl_GiftDescription", "GiftImage", "btn_Okay"))
			.Concat(Under("PrizeHelpPopup", "pnl_Popup", "lbl_Description", "img_UpgradeIcon", "btn_Left", "btn_Right", "btn_Okay")), () =>
		{
			GameObject eye = new GameObject("Main Camera") { tag = "MainCamera" };
			eye.AddComponent<Camera>().orthographicSize = 160f;
			eye.transform.position = new Vector3(0f, 0f, -100f);
			GameObject lever = new GameObject("PrizeLever");
			lever.transform.position = LeverAt;
			lever.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 10f);
			new GameObject("PrizeWheel");
			new GameObject("Ticker");
			GameObject plane = new GameObject("SimplePlane");
			plane.AddComponent<MeshFilter>();
			plane.AddComponent<MeshRenderer>();
			LgMaterialHolder lightning = new GameObject("LightningMats").AddComponent<LgMaterialHolder>();
			lightning.materials = Enumerable.Range(1, 11).Select(i => new Material { name = "Lightning" + i }).ToArray();
			lightning.textures = new Texture[0];
			Particles("WheelPullParticles");
			Art(Enumerable.Range(1, 5).SelectMany(i => new[] { "WoDLever" + i, "WoDLever" + i + "blur" }).Concat(Gifts).ToArray());
		});
	}

	void WarReport()
	{
		Scene("WarReportScene", "SwWarReportSceneFsm", new[] { "img_Foreground", "img_LabelKills", "img_LabelSouls", "img_LabelCasualties", "lbl_Bonuses",
			"ctn_Kills/lbl_KillCount", "ctn_Kills/lbl_valueKillCount", "ctn_Souls/lbl_SoulCount", "ctn_Souls/lbl_valueSoulCount", "ctn_Giant/lbl_casualtyGiant",
			"ctn_Necro/lbl_casualtyNecro", "ctn_Zombies/lbl_casualtyZombies", "ctn_Wall/lbl_wall", "ctn_NextButton/btn_WRNext", "ctn_bottomleft/lbl_valueTotal",
			"ctn_wallhealth/lbl_Wallhealth", "ctn_wallhealth/lbl_valueWallhealth", "ctn_nospells/lbl_Nospells", "ctn_nospells/lbl_valueNospells",
			"ctn_nospecials/lbl_Nospecials", "ctn_nospecials/lbl_valueNospecials" }.Concat(Popups), () => { });
	}

	// ---- playing

	/// <summary>Boots with the campaign scenes and loads a player into slot 0, saved, every help popup already seen.</summary>
	void Boot(int level, int gold = 0, int diamonds = 10, Action<SwDataPlayer> player = null)
	{
		game.BootToIdle(h => { CampaignMenu(); PrizeWheel(); WarReport(); });
		Player(0, level, gold, player);
		SwGameInstance.settings.Diamonds = diamonds;
	}

	static void Player(int slot, int level, int gold, Action<SwDataPlayer> setUp = null)
	{
		SwGameInstance.InitPlayer(slot);
		foreach (var seen in typeof(SwDataPlayer).GetProperties().Where(p => p.Name.EndsWith("PopupSeen"))) seen.SetValue(SwGameInstance.player, true);
		SwGameInstance.player.CurrentLevel = level;
		SwGameInstance.player.Gold = gold;
		if (setUp != null) setUp(SwGameInstance.player);
		SwGameInstance.SavePlayer();
	}

	/// <summary>Loads the campaign menu as Continue or the war report does, and waits for it to settle on the map.</summary>
	void ToCampaign()
	{
		LgCore.LoadLevel("CampaignMenuScene");
		game.RunUntil(() => SwCampaignMenuSceneFsm.onlyInstance != null);
		game.Frames(3);
	}

	/// <summary>The player ticks a tab of the campaign menu.</summary>
	void OpenTab(string tab)
	{
		((iGUICheckboxGroup)ui[tab]).Toggle(0);
		game.Frames(2);
	}

	/// <summary>The player taps a button or an image, and the screen settles.</summary>
	void Tap(string path)
	{
		if (ui[path] is iGUIButton) ((iGUIButton)ui[path]).Tap(); else ((iGUIImage)ui[path]).Tap();
		game.Frames(2);
	}

	string Text(string path) { return ui[path].label.text; }

	bool Shown(string path) { return ui[path].enabled; }

	/// <summary>Opens a research upgrade's purchase popup and taps Buy.</summary>
	void BuyResearch(string subTab, string button)
	{
		Tap("pnl_ResearchTab/ctn_" + subTab + "SubTab/img_Enabled");
		Tap("pnl_ResearchTab/ctn_InfoArea/ctn_" + subTab + "Info/" + button);
		Assert.True(Shown("PurchasePopup"));
		Tap("PurchasePopup/btn_Buy");
	}

	static Hashtable StoredSlot(int slot) { return (Hashtable)JSON.JsonDecode(PlayerPrefs.GetString(SwGameInstance.PLAYERDATA_PREF_PREFIX + slot)); }

	static int Diamonds { get { return SwGameInstance.settings.Diamonds; } }

	// ---- the screens

	[Fact]
	public void PlayOnTheMapFliesTheCastleToTheNextVillageAndStartsThatLevel()
	{
		Boot(4);
		ToCampaign();

		Assert.Equal("Next Level: 4", Text("pnl_CampaignTab/lbl_NextLevel"));
		Transform castle = GameObject.Find("Castle").transform;
		Assert.Equal(SwGameUtils.ToDroidScreenCoords(SwGlobals.mapPositions[3].x, SwGlobals.mapPositions[3].y, 0f), new Vector3(castle.position.x, castle.position.y, 0f));
		Assert.Equal(SwGlobals.mapPositions.Length, GameObject.Find("Villages").transform.childCount);

		Tap("pnl_CampaignTab/SWPlayButton");
		// While the castle flies the other tabs stay shut.
		OpenTab("chk_ArmyTab");
		Assert.False(Shown("pnl_ArmyTab"));
		Vector3 target = SwGameUtils.ToDroidScreenCoords(SwGlobals.mapPositions[4].x, SwGlobals.mapPositions[4].y, castle.position.z);
		Scene("LoadingScene", "SwLoadingSceneFsm", new string[0], () => new GameObject("SilentLoader").AddComponent<LgSilentSceneLoader>());
		game.RunUntil(() => Vector3.Distance(castle.position, target) < 0.01f);
		game.RunUntil(() => Application.loadedLevelName == "LoadingScene");
		game.RunUntil(() => Application.loadedLevelName == "LevelScene", 100);
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void TheArmyTabSellsArchersAndRevivesTheWizardForGoldAndRefusesWhenGoldIsShort()
	{
		Boot(16, 2900, player: p => p.necrotowerAvailable = true);
		ToCampaign();
		OpenTab("chk_ArmyTab");
		Assert.True(Shown("pnl_ArmyTab"));

		Tap("pnl_ArmyTab/ctn_ZombieSubTab/img_Enabled");
		Assert.Equal("0/5", Text("pnl_ArmyTab/ctn_InfoArea/ctn_ZombieInfo/lbl_count"));
		Tap("pnl_ArmyTab/ctn_InfoArea/ctn_ZombieInfo/btn_Buy");
		Tap("pnl_ArmyTab/ctn_InfoArea/ctn_ZombieInfo/btn_Buy");
		Assert.Equal(2, SwGameInstance.player.Archers);
		Assert.Equal(2500, SwGameInstance.player.Gold);
		Assert.Equal("2/5", Text("pnl_ArmyTab/ctn_InfoArea/ctn_ZombieInfo/lbl_count"));
		Assert.Equal("2500", Text("lbl_Coins"));

		Tap("pnl_ArmyTab/ctn_NecroSubTab/img_Enabled");
		Assert.Equal("Dead", Text("pnl_ArmyTab/ctn_InfoArea/ctn_NecroInfo/lbl_count"));
		Tap("pnl_ArmyTab/ctn_InfoArea/ctn_NecroInfo/btn_Revive");
		Assert.True(SwGameInstance.player.Wizard);
		Assert.Equal(0, SwGameInstance.player.Gold);
		Assert.Equal("Alive", Text("pnl_ArmyTab/ctn_InfoArea/ctn_NecroInfo/lbl_count"));

		// With no gold left an archer is refused with the gold warning, which leads back to the archers.
		Tap("pnl_ArmyTab/ctn_ZombieSubTab/img_Enabled");
		Tap("pnl_ArmyTab/ctn_InfoArea/ctn_ZombieInfo/btn_Buy");
		Assert.True(Shown("InfoPopup"));
		Assert.Equal("Not Enough Gold", Text("InfoPopup/pnl_Popup"));
		Assert.Equal(2, SwGameInstance.player.Archers);
		Tap("InfoPopup/btn_Okay");
		Assert.False(Shown("InfoPopup"));
		Assert.True(Shown("pnl_ArmyTab/ctn_InfoArea/ctn_ZombieInfo"));
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void ResearchBuysAnUpgradeForEachBuildingWithGoldOrDiamondsRefusesWhenShortAndTheWarReportKeepsThem()
	{
		Boot(20, 40000, 100);
		ToCampaign();
		OpenTab("chk_ResearchTab");

		BuyResearch("Wall", "btn_WallHealth");
		BuyResearch("Pit", "btn_Depth");
		BuyResearch("Lab", "btn_SoulBomb");
		BuyResearch("Zombie", "btn_BunkBeds");
		BuyResearch("Necro", "btn_Health");
		// The giant cliff is hired with diamonds first.
		Tap("pnl_ResearchTab/ctn_GiantSubTab/img_Enabled");
		Assert.True(Shown("pnl_ResearchTab/ctn_InfoArea/ctn_GiantInfo/ctn_UnlockInfo"));
		Tap("pnl_ResearchTab/ctn_InfoArea/ctn_GiantInfo/ctn_UnlockInfo/btn_Unlock");
		Assert.True(SwGameInstance.settings.GiantCliffUnlocked);
		BuyResearch("Giant", "btn_ArmStrength");
		Assert.Equal(40000 - 500 - 1500 - 2500 - 3000 - 4000 - 5000, SwGameInstance.player.Gold);
		Assert.Equal(65, Diamonds);
		// Width opens pH, which the first time on this device costs diamonds.
		BuyResearch("Pit", "btn_Width");
		BuyResearch("Pit", "btn_Ph");
		Assert.True(SwGameInstance.player.SoulpitPhUnlocked);
		Assert.Equal(35, Diamonds);

		// Short of gold: the gold warning, and nothing bought.
		SwGameInstance.player.Gold = 100;
		BuyResearch("Necro", "btn_Intelligence");
		Assert.Equal("Not Enough Gold", Text("InfoPopup/pnl_Popup"));
		Assert.Equal(0, SwGameInstance.player.NecroIntelligenceLevel);
		Tap("InfoPopup/btn_Okay");
		Assert.True(Shown("pnl_ResearchTab/ctn_InfoArea/ctn_NecroInfo"));

		// The level is won and its war report saves the player.
		SwGameUtils.LevelEventsInfo.ResetLevelInfo();
		LgCore.LoadLevel("WarReportScene");
		game.RunUntil(() => Application.loadedLevelName == "WarReportScene");
		game.Frames(3);
		game.Restart(h => { CampaignMenu(); PrizeWheel(); WarReport(); });
		SwGameInstance.InitPlayer(0);

		SwDataPlayer saved = SwGameInstance.player;
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { saved.WallHealthLevel, saved.SoulpitDepthLevel, saved.LabSoulbombLevel,
			saved.BoneyardBunkbedsLevel, saved.NecroHealthLevel, saved.GiantArmStrengthLevel });
		Assert.True(saved.SoulpitPhUnlocked);
		Assert.Equal(35, Diamonds);
		Assert.True(SwGameInstance.settings.GiantCliffUnlocked);
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void ASpellbookIsBoughtWithDiamondsEquippedAtOnceAndAnotherEquippedFromTheList()
	{
		Boot(15, diamonds: 60);
		ToCampaign();
		OpenTab("chk_ResearchTab");
		Tap("pnl_ResearchTab/ctn_NecroSubTab/img_Enabled");
		Tap("pnl_ResearchTab/ctn_InfoArea/ctn_NecroInfo/btn_EnterSpellbook");
		Assert.True(Shown("ctn_Spellbooks"));
		Assert.True(Shown("ctn_Spellbooks/ctn_BookOfDeadIcon/img_Equipped"));

		Tap("ctn_Spellbooks/ctn_BookOfIceIcon/btn_BookOfIce");
		Assert.True(Shown("ctn_BookOfIce/ctn_Purchase"));
		Assert.False(Shown("ctn_BookOfIce/ctn_Equip"));
		Tap("ctn_BookOfIce/ctn_Purchase/btn_BookPurchase");
		Assert.Equal(10, Diamonds);
		Assert.True(Shown("ConfirmationPopup"));
		Tap("ConfirmationPopup/btn_Yes");
		Assert.Equal(SwGlobals.Spellbook.BookOfIce, SwGameInstance.player.EquippedSpellbook);
		Assert.True(Shown("ctn_Spellbooks/ctn_BookOfIceIcon/img_Equipped"));
		Assert.False(Shown("ctn_Spellbooks/ctn_BookOfDeadIcon/img_Equipped"));

		Tap("ctn_Spellbooks/ctn_BookOfDeadIcon/btn_BookOfDead");
		Tap("ctn_BookOfDead/ctn_Equip/btn_BookEquip");
		Assert.Equal(SwGlobals.Spellbook.BookOfTheDead, SwGameInstance.player.EquippedSpellbook);

		// The book stays bought on this device.
		game.Restart(h => { CampaignMenu(); PrizeWheel(); WarReport(); });
		Assert.True(SwGameInstance.settings.BookOfIceUnlocked);
		Assert.Equal(10, Diamonds);
		Assert.Null(LgCore.CrashException);
	}

	const string Offers = "{\"DiamondPurchaseOfferA\":\"gems_a\",\"DiamondPurchaseOfferB\":\"gems_b\",\"DiamondPurchaseOfferC\":\"gems_c\","
		+ "\"DiamondPurchaseOfferD\":\"gems_d\",\"DiamondPurchaseOfferE\":\"gems_e\",\"DiamondPurchaseOfferF\":\"gems_f\"}";

	/// <summary>Boots online (the server message carries the product ids) and opens the store.</summary>
	void ToStore(LocalServer server, int gold = 0)
	{
		Environment.SetEnvironmentVariable(Init.SERVER_MESSAGE_URL_SETTING, server.Url + "/ServerMessage.json");
		try { Boot(5, gold, 40); }
		finally { Environment.SetEnvironmentVariable(Init.SERVER_MESSAGE_URL_SETTING, null); }
		// Frames take no real time; the answer does, and a long wait in game time counts as offline.
		for (int i = 0; i < 2000 && LgOnlineManager.IsWaitingResponse(); i++)
		{
			Thread.Sleep(2);
			game.Frames(1);
		}
		Assert.True(LgOnlineManager.IsOnline());
		ToCampaign();
		OpenTab("chk_StoreTab");
	}

	[Fact]
	public void TheStoreGrantsDiamondsOnlyForAPaidPurchaseOnceAndExchangesDiamondsForGoldAndSouls()
	{
		using (LocalServer server = new LocalServer("/ServerMessage.json", 200, Offers))
		{
			ToStore(server);
			Assert.True(Shown("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo"));

			// Google Play answers the first purchase unpaid: no diamonds, and the failure alert.
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo/ctn_OfferA/img_OfferImage");
			game.Frames(3);
			Assert.Equal(new[] { "gems_a" }, IABAndroid.TestPurchaseRequests);
			Assert.Equal("Error", EtceteraAndroidBinding.TestOpenAlert.title);
			Assert.Equal(40, Diamonds);
			Assert.False(Shown("img_ObscureLayer"));

			IABAndroid.TestMarkNextPurchasePaid("gems_b");
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo/ctn_OfferB/img_OfferFrame");
			game.Frames(3);
			Assert.Equal("Success", EtceteraAndroidBinding.TestOpenAlert.title);
			Assert.Equal(190, Diamonds);
			Assert.Equal("190", Text("lbl_Diamonds"));
			// The mark paid for one purchase only.
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo/ctn_OfferB/img_OfferImage");
			game.Frames(3);
			Assert.Equal("Error", EtceteraAndroidBinding.TestOpenAlert.title);
			Assert.Equal(190, Diamonds);

			// The diamonds and the count of purchases are saved with the purchase.
			game.Restart(h => { CampaignMenu(); PrizeWheel(); WarReport(); });
			Assert.Equal(190, Diamonds);
			Assert.Equal(1, SwGameInstance.settings.PurchasesMade);

			// Diamonds for gold and for souls, each confirmed; the gold and souls go straight into the save.
			SwGameInstance.InitPlayer(0);
			ToCampaign();
			OpenTab("chk_StoreTab");
			Tap("pnl_StoreTab/ctn_GoldSubTab/img_Enabled");
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_GoldInfo/btn_CoinOfferB");
			Assert.True(Shown("ConfirmationPopup"));
			Tap("ConfirmationPopup/btn_Yes");
			Tap("pnl_StoreTab/ctn_SoulSubTab/img_Enabled");
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_SoulInfo/btn_SoulOfferA");
			Tap("ConfirmationPopup/btn_Yes");
			Assert.Equal(160, Diamonds);
			Assert.Equal(25000, SwGameInstance.player.Gold);
			Assert.Equal(10, SwGameInstance.player.Souls);
			Assert.Equal(25000, StoredSlot(0)["Gold"]);
			Assert.Equal(10, StoredSlot(0)["Souls"]);
			Assert.Null(LgCore.CrashException);
		}
	}

	[Fact]
	public void APaidAnswerAfterThePurchaseTimeoutIsGrantedOnce()
	{
		using (LocalServer server = new LocalServer("/ServerMessage.json", 200, Offers))
		{
			ToStore(server);
			// The player stays in Google Play's dialog past the response timeout, then pays.
			IABAndroid.TestPlayerInDialog = true;
			IABAndroid.TestMarkNextPurchasePaid("gems_b");
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo/ctn_OfferB/img_OfferFrame");
			game.RunUntil(() => EtceteraAndroidBinding.TestOpenAlert != null, 1000);
			Assert.Equal("Error", EtceteraAndroidBinding.TestOpenAlert.title);
			Assert.Equal(40, Diamonds);

			IABAndroid.TestPlayerInDialog = false;
			game.Frames(30);
			Assert.Equal("Success", EtceteraAndroidBinding.TestOpenAlert.title);
			Assert.Equal(190, Diamonds);
			Assert.Equal(1, SwGameInstance.settings.PurchasesMade);
			Assert.Null(LgCore.CrashException);
		}
	}

	[Fact]
	public void ResearchPaidInDiamondsIsKeptWhenTheGameIsQuitRightAfter()
	{
		// The last wall step costs 40 diamonds the first time on this device, the first pH unlock 30; each is
		// kept though the game is quit before a level saves the player.
		Boot(20, 40000, 100, p => { p.WallHealthLevel = 4; p.SoulpitDepthLevel = 1; p.SoulpitWidthLevel = 1; });
		ToCampaign();
		OpenTab("chk_ResearchTab");
		BuyResearch("Wall", "btn_WallHealth");
		Assert.Equal(60, Diamonds);
		game.Restart(h => { CampaignMenu(); PrizeWheel(); WarReport(); });
		Assert.Equal(60, Diamonds);
		Assert.True(SwGameInstance.settings.WallAutoDefenseUnlocked);

		SwGameInstance.InitPlayer(0);
		ToCampaign();
		OpenTab("chk_ResearchTab");
		BuyResearch("Pit", "btn_Ph");
		Assert.Equal(30, Diamonds);
		game.Restart(h => { CampaignMenu(); PrizeWheel(); WarReport(); });
		Assert.Equal(30, Diamonds);
		Assert.True(SwGameInstance.settings.SoulpitPhUnlocked);
	}

	[Fact]
	public void TheSoulBombPopupShowsTheCostOfTheLoadedSave()
	{
		// Each soul bomb level takes a soul off the six it costs; a save at level 1 is loaded after a restart.
		Boot(20, player: p => { p.labAvailable = true; p.LabSoulbombLevel = 1; });
		game.Restart(h => { CampaignMenu(); PrizeWheel(); WarReport(); });
		SwGameInstance.InitPlayer(0);
		ToCampaign();
		OpenTab("chk_ResearchTab");
		Tap("pnl_ResearchTab/ctn_LabSubTab/img_Enabled");
		Tap("pnl_ResearchTab/ctn_InfoArea/ctn_LabInfo/btn_SoulBomb");
		Assert.Equal(SwGameStrings.GetString("PopupPurchLabSoulBombBonus", "5"), Text("PurchasePopup/lbl_CurrentBonus"));
		Assert.Equal(SwGameStrings.GetString("PopupPurchLabSoulBombBonus", "4"), Text("PurchasePopup/lbl_NextBonus"));
	}

	/// <summary>The player pulls the wheel's lever: a finger on the lever, up past its top, then down past its foot.</summary>
	void PullLever()
	{
		Vector2 screen = new Vector2(LeverAt.x + 240f, LeverAt.y + 160f);
		foreach (float dy in new[] { 30f, 55f, -60f })
		{
			Input.SetTouches(new Touch { fingerId = 1, position = screen + new Vector2(0f, dy), phase = dy == 30f ? TouchPhase.Began : TouchPhase.Moved });
			game.Frames(1);
		}
		Input.SetTouches();
		game.Frames(2);
	}

	/// <summary>Opens the prize wheel after a won level with the souls the level ended with.</summary>
	void ToPrizeWheel(int soulsHeld, int soulsAtLevelEnd)
	{
		Screen.width = 480;
		Screen.height = 320;
		Boot(6, player: p => p.Souls = soulsHeld);
		SwGameUtils.LevelEventsInfo.ResetLevelInfo();
		SwGameUtils.LevelEventsInfo.currentSouls = soulsAtLevelEnd;
		LgCore.LoadLevel("PrizeWheelScene");
		game.RunUntil(() => Application.loadedLevelName == "PrizeWheelScene");
		game.Frames(3);
	}

	/// <summary>Pulls the lever and waits for the wheel to stop on its prize.</summary>
	void Spin()
	{
		PullLever();
		game.RunUntil(() => Shown("TipPopup"), 600);
	}

	[Fact]
	public void ThePrizeWheelGivesAFreeFirstSpinThenASpinForFiveSoulsAndHandsThePrizeToTheWarReport()
	{
		// The player went into the level with no souls and ended it with 12: those are what the wheel counts.
		ToPrizeWheel(0, 12);
		Assert.True(Shown("WoDPopup"));
		Assert.Equal("x12", Text("lbl_soulCount"));
		Tap("WoDPopup/btn_Okay");
		Assert.False(Shown("ctn_WaitingToSpin/btn_Continue"));

		// The rolls this seed gives: nothing, then double archer damage.
		UnityEngine.Random.seed = 5;
		Spin();
		Assert.Equal("You Lose!", Text("TipPopup/pnl_Popup"));
		Assert.Equal(12, SwGameUtils.LevelEventsInfo.currentSouls);
		Tap("TipPopup/btn_Okay");
		Assert.True(Shown("SpinCompletePopup"));
		Tap("SpinCompletePopup/btn_Okay");
		Assert.False(SwGameInstance.player.firstPrizeWheelVisit);

		Spin();
		Assert.Equal("Double Archer Damage", Text("TipPopup/pnl_Popup"));
		Assert.Equal(7, SwGameUtils.LevelEventsInfo.currentSouls);
		Assert.Equal("x7", Text("lbl_soulCount"));
		Tap("TipPopup/btn_Okay");
		Assert.True(Shown("ctn_WaitingToSpin/btn_Continue"));
		Tap("ctn_WaitingToSpin/btn_Continue");
		game.RunUntil(() => Application.loadedLevelName == "WarReportScene");
		Assert.Equal(SwPrizeWheelSceneFsm.GiftType.GIFT_ARCHER_DAMAGE_ONE_HUNDRED, SwGameInstance.player.CurrentGift);
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void TheWarReportCommitsTheLevelPaysItsRewardSavesAndGoesBackToTheCampaign()
	{
		Boot(4, 100, player: p => { p.Souls = 2; p.Archers = 3; });
		SwGameUtils.LevelEventsInfo.ResetLevelInfo();
		SwGameUtils.LevelEventsInfo.numKills = 12;
		SwGameUtils.LevelEventsInfo.killCreditTotal = 200;
		SwGameUtils.LevelEventsInfo.numSoulCaps = 3;
		SwGameUtils.LevelEventsInfo.currentSouls = 9;
		SwGameUtils.LevelEventsInfo.currentZombies = 1;
		SwGameUtils.LevelEventsInfo.maxHealth = 1000f;
		SwGameUtils.LevelEventsInfo.health = 900f;

		LgCore.LoadLevel("WarReportScene");
		game.RunUntil(() => Application.loadedLevelName == "WarReportScene");
		game.Frames(2);

		// Kills 200, three soul captures 300, the wall above three quarters 20.
		Hashtable saved = StoredSlot(0);
		Assert.Equal(5, saved["CurrentLevel"]);
		Assert.Equal(620, saved["Gold"]);
		Assert.Equal(9, saved["Souls"]);
		Assert.Equal(1, saved["Archers"]);
		Assert.Equal(5, SwGameInstance.settings.HighestLevelReached);
		Assert.Equal("12", Text("ctn_Kills/lbl_KillCount"));

		Tap("img_Foreground");
		game.RunUntil(() => Shown("ctn_NextButton"));
		Assert.Equal("520", Text("ctn_bottomleft/lbl_valueTotal"));
		Tap("ctn_NextButton/btn_WRNext");
		game.RunUntil(() => Application.loadedLevelName == "CampaignMenuScene");
		Assert.Null(LgCore.CrashException);
	}

	// ---- rules, branches and error paths

	[Fact]
	public void TheMapShowsItsHelpOnceThenTheUnlockOfTheLevelAndCountsDownTheFinalStages()
	{
		Boot(5, player: p => { p.CampaignPopupSeen = false; p.LabUnlockPopupSeen = false; });
		ToCampaign();
		Assert.True(Shown("InfoPopup"));
		Assert.Equal("Campaign Tab", Text("InfoPopup/pnl_Popup"));
		Tap("InfoPopup/btn_Okay");
		Assert.False(Shown("InfoPopup"));

		// The unlock due at this level waits for the next time the map opens, and shows once.
		OpenTab("chk_ArmyTab");
		OpenTab("chk_CampaignTab");
		Assert.Equal("Lab Unlocked!", Text("InfoPopup/pnl_Popup"));
		Tap("InfoPopup/btn_Okay");
		OpenTab("chk_ArmyTab");
		OpenTab("chk_CampaignTab");
		Assert.False(Shown("InfoPopup"));

		// From stage 51 on the castle stays put and the stages left count down before the level starts.
		Player(1, 55, 0);
		ToCampaign();
		Tap("pnl_CampaignTab/SWPlayButton");
		game.Frames(10);
		Assert.InRange(((iGUIImage)ui["pnl_CampaignTab/img_Digit5"]).opacity, 0.5f, 0.95f);
		Assert.Equal(1f, ((iGUIImage)ui["pnl_CampaignTab/img_Digit4"]).opacity);
		game.RunUntil(() => Application.loadedLevelName == "LoadingScene", 100);
		Assert.Null(LgCore.CrashException);
	}

	/// <summary>Runs the game on a copy of its resources in which one text file is changed.</summary>
	void ChangeResource(string path, Action<Hashtable> change)
	{
		string copy = Path.Combine(game.DataFolder, "Resources");
		foreach (string file in Directory.GetFiles(Resources.Folder, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(copy, Path.GetRelativePath(Resources.Folder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		Hashtable json = (Hashtable)JSON.JsonDecode(File.ReadAllText(Path.Combine(copy, path + ".txt")));
		change(json);
		File.WriteAllText(Path.Combine(copy, path + ".txt"), JSON.JsonEncode(json));
		Resources.Folder = copy;
	}

	[Fact]
	public void AResearchShortfallShowsTheWarningOfTheCurrencyTheNextStepCosts()
	{
		Boot(5, 2500, 10);
		// A configuration in which the second soul bomb level is paid in diamonds.
		ChangeResource("ConfigFiles/MaelnikUpgrades", upgrades =>
		{
			Hashtable second = (Hashtable)((Hashtable)((Hashtable)upgrades["Lab"])["Soulbomb"])["2"];
			second["Cost"] = 25;
			second["UsesDiamond"] = true;
		});
		ToCampaign();
		OpenTab("chk_ResearchTab");

		BuyResearch("Lab", "btn_SoulBomb");
		Assert.Equal(1, SwGameInstance.player.LabSoulbombLevel);
		Tap("pnl_ResearchTab/ctn_InfoArea/ctn_LabInfo/btn_SoulBomb");
		Assert.True(Shown("PurchasePopup/lbl_DiamondCost"));
		Assert.Equal("25", Text("PurchasePopup/lbl_DiamondCost"));
		Tap("PurchasePopup/btn_Buy");
		Assert.Equal("Not Enough Diamonds", Text("InfoPopup/pnl_Popup"));
		Assert.Equal(1, SwGameInstance.player.LabSoulbombLevel);
		Assert.Equal(10, Diamonds);
		Tap("InfoPopup/btn_Okay");

		// With the diamonds the step is bought; the next one is paid in gold again, and so is its warning.
		SwGameInstance.settings.Diamonds = 30;
		BuyResearch("Lab", "btn_SoulBomb");
		Assert.Equal(2, SwGameInstance.player.LabSoulbombLevel);
		Assert.Equal(5, Diamonds);
		BuyResearch("Lab", "btn_SoulBomb");
		Assert.Equal("Not Enough Gold", Text("InfoPopup/pnl_Popup"));
		Assert.Equal(2, SwGameInstance.player.LabSoulbombLevel);
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void AOneOffUnlockCostsDiamondsTheFirstTimeOnTheDeviceIsSavedAtOnceAndCostsGoldForLaterPlayers()
	{
		Boot(5, 0, 40, p => p.SoulpitWidthLevel = 1);
		ToCampaign();
		OpenTab("chk_ResearchTab");
		BuyResearch("Pit", "btn_Ph");
		Assert.Equal(10, Diamonds);
		Assert.Equal(true, StoredSlot(0)["Upgrade:SoulpitPh"]);

		Player(1, 5, 0, p => p.SoulpitWidthLevel = 1);
		ToCampaign();
		OpenTab("chk_ResearchTab");
		BuyResearch("Pit", "btn_Ph");
		Assert.True(Shown("PurchasePopup/lbl_GoldCost"));
		Assert.Equal("8000", Text("PurchasePopup/lbl_GoldCost"));
		Assert.Equal("Not Enough Gold", Text("InfoPopup/pnl_Popup"));
		Assert.False(SwGameInstance.player.SoulpitPhUnlocked);
		Assert.Equal(10, Diamonds);
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void TheStoreAsksNothingOfflineBillsThroughTheBillingPortalAndRefusesShortExchanges()
	{
		Boot(5, 0, 40);
		game.RunUntil(() => !LgOnlineManager.IsWaitingResponse());
		ToCampaign();
		OpenTab("chk_StoreTab");
		Tap("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo/ctn_OfferA/img_OfferImage");
		Assert.Equal("Offline", EtceteraAndroidBinding.TestOpenAlert.title);
		Assert.Empty(IABAndroid.TestPurchaseRequests);
		game.Quit();

		using (LocalServer server = new LocalServer("/ServerMessage.json", 200, Offers))
		{
			ToStore(server);
			// A build handed out through another store still pays through Google Play.
			LgCore.EngineParams.DistributionPortal = EvbeNiaParams.DistributionPortals.Nvidia;
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_DiamondInfo/ctn_OfferC/img_OfferImage");
			game.Frames(3);
			Assert.Equal(new[] { "gems_c" }, IABAndroid.TestPurchaseRequests);
			Assert.Equal("Error", EtceteraAndroidBinding.TestOpenAlert.title);

			// A "no" changes nothing; once the diamonds are spent, the exchange is refused with the warning.
			Tap("pnl_StoreTab/ctn_GoldSubTab/img_Enabled");
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_GoldInfo/btn_CoinOfferA");
			Tap("ConfirmationPopup/btn_No");
			Assert.False(Shown("ConfirmationPopup"));
			Assert.Equal(40, Diamonds);
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_GoldInfo/btn_CoinOfferC");
			Tap("ConfirmationPopup/btn_Yes");
			Assert.Equal(5, Diamonds);
			Assert.Equal(50000, SwGameInstance.player.Gold);
			Tap("pnl_StoreTab/ctn_InfoArea/ctn_GoldInfo/btn_CoinOfferA");
			Assert.Equal("Not Enough Diamonds", Text("InfoPopup/pnl_Popup"));
			Assert.False(Shown("ConfirmationPopup"));
			Tap("InfoPopup/btn_Okay");
			Assert.True(Shown("pnl_StoreTab/ctn_InfoArea/ctn_GoldInfo"));
			Assert.Equal(5, Diamonds);
			Assert.Null(LgCore.CrashException);
		}
	}

	[Fact]
	public void TheStoresSpellbooksRefuseABookWithoutFiftyDiamonds()
	{
		Boot(15, diamonds: 40);
		ToCampaign();
		OpenTab("chk_StoreTab");
		Tap("pnl_StoreTab/ctn_NecroSubTab/img_Enabled");
		Assert.True(Shown("ctn_Spellbooks"));
		Tap("ctn_Spellbooks/ctn_BookOfThunderIcon/btn_BookOfThunder");
		Tap("ctn_BookOfThunder/ctn_Purchase/btn_BookPurchase");
		Assert.Equal("Not Enough Diamonds", Text("InfoPopup/pnl_Popup"));
		Tap("InfoPopup/btn_Okay");
		Assert.True(Shown("ctn_Spellbooks"));
		Assert.False(SwGameInstance.settings.BookOfThunderUnlocked);
		Assert.Equal(40, Diamonds);
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void TheWheelGatesAndFillsThePitWithTheSoulsTheLevelEndedWith()
	{
		// The level ended with 23 souls and the pit (depth 0) holds 25: five more souls would spill over.
		ToPrizeWheel(12, 23);
		Tap("WoDPopup/btn_Okay");
		UnityEngine.Random.seed = 9;
		Spin();
		Assert.Equal("You won 5 souls but your soulpit is full, so have a free spin", Text("TipPopup/lbl_GiftDescription"));
		Assert.Equal(23, SwGameUtils.LevelEventsInfo.currentSouls);
		Tap("TipPopup/btn_Okay");
		Tap("SpinCompletePopup/btn_Okay");

		// The next level ends with 3 souls: after the free spin there is no spin for five.
		SwGameUtils.LevelEventsInfo.currentSouls = 3;
		LgCore.LoadLevel("PrizeWheelScene");
		game.RunUntil(() => Application.loadedLevelName == "PrizeWheelScene");
		game.Frames(3);
		UnityEngine.Random.seed = 3;
		Spin();
		Tap("TipPopup/btn_Okay");
		PullLever();
		game.Frames(60);
		// No spin starts: a spin hides the wheel's waiting panel as it begins.
		Assert.True(Shown("ctn_WaitingToSpin"));
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void TheWarReportScalesKillsByDifficultyPaysTheNoSpellBonusGrantsMilestonesAndAlertsALostNecromancer()
	{
		Boot(9, 0, player: p => { p.Difficulty = SwGlobals.LevelDifficulty.Hard; p.Wizard = true; p.necrotowerAvailable = true; });
		SwGameUtils.LevelEventsInfo.ResetLevelInfo();
		SwGameUtils.LevelEventsInfo.killCreditTotal = 100;
		SwGameUtils.LevelEventsInfo.maxHealth = 1000f;
		SwGameUtils.LevelEventsInfo.health = 500f;
		SwGameUtils.LevelEventsInfo.necroKilled = true;
		LgCore.LoadLevel("WarReportScene");
		game.RunUntil(() => Application.loadedLevelName == "WarReportScene");
		game.Frames(2);

		// Hard makes the kills 150; no spell cast adds 15% of that; the wall ended at half health.
		Assert.Equal(150 + 22, SwGameInstance.player.Gold);
		Assert.Equal(5, SwGameInstance.player.Archers);
		Assert.False(SwGameInstance.player.Wizard);
		Tap("img_Foreground");
		game.RunUntil(() => Shown("InfoPopup"));
		Assert.Equal("Necromancer Down", Text("InfoPopup/pnl_Popup"));
		Assert.True(Shown("ctn_NextButton"));
		Tap("InfoPopup/btn_Okay");
		Assert.False(Shown("InfoPopup"));
		Hashtable saved = StoredSlot(0);
		Assert.Equal(10, saved["CurrentLevel"]);
		Assert.Equal(5, saved["Archers"]);
		Assert.Equal(false, saved["Wizard"]);
		Assert.Null(LgCore.CrashException);
	}
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using EvbeNia;
using EvbeNia.Brariren;
using EvbeNia.FsmManagement;
using EvbeNia.LGJSONNODES;
using EvbeNia.Parse;
using EvbeNia.UI;
using iGUI;
using UnityEngine;
using Xunit;

/// <summary>The Dm product as its core loader (DmCoreLoader) joins it: the data bundle, the splash, the title
/// screen and its portals (store, incentive portal, credits), the collections, the popups and the Parse user
/// sync. Each screen's iGUI elements are built by the test as its scene would hold them.</summary>
public class DmTests : IDisposable
{
	/// <summary>The first scene: the host example puts the loader there.</summary>
	const string LoaderScene = "SplashScreen";

	readonly Harness game = new Harness();
	LocalServer server;

	public void Dispose()
	{
		game.Dispose();
		if (server != null) server.Dispose();
	}

	// ------------------------------------------------------------------
	// Boot
	// ------------------------------------------------------------------

	/// <summary>Boots the Dm product as the host does, with DmCoreLoader in the first scene instead of Init,
	/// and runs until its persistent FSM is idle. The first scene also holds the two popup templates the
	/// popup FSM looks up when the persistent FSM is built. The server message comes from a local server:
	/// `message` (JSON) when given, otherwise a 404 that leaves the game offline at once.</summary>
	void BootDm(string message = null)
	{
		if (server == null) server = new LocalServer();
		server.Serve("/ServerMessage.json", message == null ? 404 : 200, message ?? "missing");

		game.Quit(); // the engine's statics as a new process starts with them (Harness clears them on quit)
		PlayerLoop.Reset(game.DataFolder);
		PlayerLoop.SceneContents.Clear();
		PlayerLoop.SceneContents[LoaderScene] = () =>
		{
			Dialog("35-DialogLarge", true);
			Dialog("35-DialogSmall", false);
			new GameObject("DmCoreLoader").AddComponent<DmCoreLoader>();
		};
		PlayerLoop.SceneContents["PersistentMusicScene"] = () => new GameObject("PersistentMusicGameObject");
		Environment.SetEnvironmentVariable(Init.SERVER_MESSAGE_URL_SETTING, server.Url + "/ServerMessage.json");
		try { PlayerLoop.LoadFirstScene(LoaderScene); }
		finally { Environment.SetEnvironmentVariable(Init.SERVER_MESSAGE_URL_SETTING, null); }
		Until(() => LgCore.CorePersistentFsm != null && LgCore.CorePersistentFsm.IsInitialized());
	}

	/// <summary>Boots online with the server's copy of the bundle, whose asset bundles the local server holds.</summary>
	void BootDmWithBundles()
	{
		server = new LocalServer();
		server.Serve("/Bundles/CardAssets.unity3d", 200, "card bundle");
		server.Serve("/Bundles/ConceptArt.unity3d", 200, "concept art bundle");
		BootDm(Message(",\"SerializedData\":\"" + ServedBundle() + "\""));
	}

	/// <summary>The shipped bundle with its bundle addresses moved to the local server, as the server's
	/// "SerializedData" custom parameter; a test may change one more part of it.</summary>
	string ServedBundle(string part = null, string changedTo = null)
	{
		string json = SimpleNode.DecodeFrom64(LgParseSerializedClassData.ReadParseData64FromFile("SerializedData")).Replace("http://localhost:8080", server.Url);
		return SimpleNode.EncodeTo64(part == null ? json : json.Replace(part, changedTo));
	}

	/// <summary>Saved data an earlier launch left on the device.</summary>
	void SavedBeforeBoot(string key, string value)
	{
		PlayerLoop.Reset(game.DataFolder);
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	static string Message(string extra = "")
	{
		return "{\"MessageType\":\"Notice\",\"DisplayFlag\":\"false\"" + extra + "}";
	}

	// ------------------------------------------------------------------
	// Scene building
	// ------------------------------------------------------------------

	static T El<T>(Transform parent, string name, float x = 0, float y = 0, float w = 1, float h = 1) where T : iGUIElement
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		T e = go.AddComponent<T>();
		e.positionAndSize = new Rect(x, y, w, h);
		return e;
	}

	static Transform Root()
	{
		return El<iGUIRoot>(null, "iGUI Root").transform;
	}

	/// <summary>A popup template: title, text, the OK button, and the cancel button (large) or the progress
	/// bar (small).</summary>
	static void Dialog(string name, bool large)
	{
		Transform dialog = El<iGUIContainer>(null, name).transform;
		El<iGUILabel>(dialog, "DialogTitle");
		El<iGUILabel>(dialog, "DialogText");
		El<iGUIButton>(dialog, "0-ButtonOne", 0.1f, 0.8f, 60, 30);
		if (large) El<iGUIButton>(dialog, "1-ButtonTwo", 0.9f, 0.8f, 60, 30);
		else El<iGUIProgressBar>(dialog, "7-LoadingProgress");
	}

	/// <summary>A scene object holding named textures, as the asset scenes hold them.</summary>
	static DmDataArray Textures(string name, params string[] textureNames)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		DmDataArray array = go.AddComponent<DmDataArray>();
		List<UnityEngine.Object> textures = new List<UnityEngine.Object>();
		foreach (string t in textureNames) textures.Add(new Texture2D(4, 4) { name = t });
		array.objects = textures.ToArray();
		go.SetActive(true);
		return array;
	}

	/// <summary>Starts the scene's FSM, as the scene's starter component does.</summary>
	static void Starter(string fsmName)
	{
		new GameObject("SceneFsm").AddComponent<LgSceneFsmStarter>().FsmName = fsmName;
	}

	/// <summary>The splash scene: the advert container the splash FSM looks up, and its starter.</summary>
	void SplashScene()
	{
		PlayerLoop.SceneContents["MenuMusic"] = () => new GameObject("MenuMusic").AddComponent<AudioSource>();
		PlayerLoop.SceneContents[LoaderScene] = () =>
		{
			Transform advert = El<iGUIContainer>(Root(), "BrarirenAdvertContainer").transform;
			El<iGUIImage>(advert, "AdvertBackground");
			El<iGUIImage>(advert, "AdvertButton");
			El<iGUIImage>(advert, "AdvertContinueButton");
			Starter("DmSplashScreenFsm");
		};
		// The splash FSM reads the loaded data in its constructor, and nothing in the code waits for the
		// persistent FSM before it or loads the splash scene: the splash scene is shown again with its FSM's
		// starter once the data is in.
		LgCore.LoadLevel(LoaderScene);
	}

	/// <summary>True once the title screen's FSM is idle.</summary>
	static bool TitleIdle()
	{
		int count;
		return LgFsmManager.ListActiveFsms(out count).Contains("TitleIdleState");
	}

	/// <summary>The title scene: the title screen's elements and those of the portals it opens (store,
	/// incentive portal, credits), the store's icons and the scene's starter; and the music scene it loads.</summary>
	void TitleScene(Action leadThere = null)
	{
		PlayerLoop.SceneContents["DefaultMusic"] = () => new GameObject("ChapterMusic").AddComponent<AudioSource>();
		PlayerLoop.SceneContents["TitleScreen"] = () =>
		{
			Transform root = Root();
			El<iGUIContainer>(root, "BottomLetterboxContainer");
			El<iGUIContainer>(root, "TopLetterboxContainer");
			Transform menu = El<iGUIContainer>(root, "MainMenuContainer").transform;
			El<iGUIButton>(menu, "PlayButton", 0.5f, 0.3f, 120, 40);
			El<iGUIButton>(menu, "ResumeButton", 0.5f, 0.4f, 120, 40);
			Transform buttons = El<iGUIContainer>(menu, "ButtonContainer").transform;
			El<iGUIButton>(buttons, "EarnPointsButton", 0.2f, 0.9f, 80, 40);
			El<iGUIButton>(buttons, "CollectionButton", 0.5f, 0.9f, 80, 40);
			El<iGUIButton>(buttons, "StoreButton", 0.8f, 0.9f, 80, 40);
			Transform icons = El<iGUIContainer>(root, "IconButtonContainer").transform;
			El<iGUIButton>(icons, "1-BugButton", 0.05f, 0.05f, 40, 40);
			El<iGUIButton>(icons, "1-CreditsButton", 0.15f, 0.05f, 40, 40);
			El<iGUIButton>(root, "BackButton", 0.02f, 0.02f, 40, 40);
			El<iGUILabel>(root, "TokenCount", 0.9f, 0.05f, 60, 30);

			Transform store = El<iGUIContainer>(root, "CurrencyContainer").transform;
			Transform slots = El<iGUIListBox>(store, "CurrencyListBox").transform;
			for (int i = 0; i < 2; i++)
			{
				Transform slot = El<iGUIContainer>(slots, i + "-StoreOffer", 0, i * 0.5f, 1, 0.5f).transform;
				El<iGUIImage>(slot, "UpgradeImage", 0, 0, 40, 40);
				El<iGUILabel>(slot, "UpgradeName");
				El<iGUILabel>(slot, "UpgradeDescription");
				El<iGUILabel>(slot, "CostLabel");
				El<iGUIButton>(slot, "BuyButton", 0.9f, 0.5f, 60, 30);
			}

			Transform incentives = El<iGUIContainer>(root, "IncentivesContainer").transform;
			El<iGUIPanel>(incentives, "IncentivesPanel");
			Transform scroll = El<iGUIScrollView>(incentives, "IncentivesScrollView").transform;
			Transform row = El<iGUIContainer>(scroll, "IAPStoreOfferPrefab", 0, 0, 1, 80).transform;
			row.GetComponent<iGUIElement>().enabled = false;
			El<iGUILabel>(row, "UpgradeName");
			El<iGUILabel>(row, "UpgradeDescription");
			El<iGUILabel>(row, "CostLabel");
			El<iGUIButton>(row, "BuyButton", 0.9f, 0.5f, 60, 30);
			El<iGUIContainer>(root, "3-CurrencyCount");

			Transform credits = El<iGUIContainer>(root, "CreditsContainer").transform;
			El<iGUIImage>(credits, "CreditsImage", 0, 0, 960, 640);
			El<iGUIScrollView>(credits, "CreditsScroll", 0, 0, 960, 640);
			El<iGUIButton>(credits, "CreditsBackButton", 0.02f, 0.02f, 40, 40);

			El<iGUIContainer>(root, "FadeContainer");
			// The portals are hidden until opened.
			store.GetComponent<iGUIElement>().enabled = false;
			incentives.GetComponent<iGUIElement>().enabled = false;
			credits.GetComponent<iGUIElement>().enabled = false;
			Textures("StoreTexturesParent", "StarsIcon");
			Starter("DmGameTitleScreenFsm");
		};
		if (leadThere != null) leadThere(); // what loads the title scene
		else LgCore.LoadLevel("TitleScreen");
		Until(TitleIdle);
	}

	/// <summary>The collections scene: the card template, the stats panel and the unlockable viewer, with the
	/// scene's starter; and the two asset scenes (from the bundles) with the card and concept art textures.</summary>
	void CollectionsScene()
	{
		PlayerLoop.SceneContents["CardAssets"] = () => Textures("CardsParent", "Card1", "Card2");
		PlayerLoop.SceneContents["ConceptArt"] = () => Textures("ConceptArtParent", "ConceptArt1");
		PlayerLoop.SceneContents["CollectionsScreen"] = () =>
		{
			Transform root = Root();
			El<iGUIButton>(root, "BackButton", 0.02f, 0.02f, 40, 40);
			El<iGUILabel>(root, "TokenCount", 0.9f, 0.05f, 60, 30);
			Transform cards = El<iGUIContainer>(root, "CardParent", 0, 0.2f, 0.8f, 0.6f).transform;
			Transform scroll = El<iGUIScrollView>(cards, "CardScrollView").transform;
			Transform card = El<iGUIContainer>(scroll, "CardContainer", 0, 0.5f, 300, 400).transform;
			card.GetComponent<iGUIElement>().enabled = false;
			El<iGUILabel>(El<iGUIListBox>(card, "DescriptionList").transform, "CardDescription");
			El<iGUIContainer>(card, "CommonTierContainer").enabled = false;
			El<iGUIContainer>(card, "RareTierContainer").enabled = false;
			El<iGUIImage>(card, "CardImage");
			El<iGUIImage>(cards, "IndicatorLeft", 0, 0.5f, 20, 40);
			El<iGUIImage>(cards, "IndicatorRight", 1, 0.5f, 20, 40);

			Transform stats = El<iGUIContainer>(root, "StatsContainer", 1, 0, 0.2f, 1).transform;
			Transform panel = El<iGUIContainer>(stats, "CardInformationPanel").transform;
			foreach (string label in new[] { "CardTitleLabel", "CardNumberLabel", "UnlockDescriptionLabel", "UnlocksHeader", "PreReqHeader" })
				El<iGUILabel>(panel, label);
			El<iGUIButton>(panel, "EnableButton", 0.5f, 0.8f, 80, 30);
			El<iGUIButton>(panel, "BuyButton", 0.5f, 0.9f, 80, 30);
			El<iGUIImage>(panel, "UnlockedImage");
			Transform reqs = El<iGUIContainer>(panel, "CardReqsScroll").transform;
			for (int i = 1; i <= 3; i++)
			{
				Transform req = El<iGUIContainer>(reqs, i + "-ReqContainer").transform;
				El<iGUILabel>(req, "CardReqsLabel");
				El<iGUIImage>(req, "Checkmark");
			}

			Transform unlockable = El<iGUIContainer>(root, "UnlockableContainer").transform;
			unlockable.GetComponent<iGUIElement>().enabled = false;
			El<iGUIImage>(El<iGUIScrollView>(unlockable, "UnlockableScroll").transform, "ImageAsset");
			El<iGUIButton>(unlockable, "BackButton", 0.02f, 0.02f, 40, 40);
			El<iGUIContainer>(root, "FadeContainer");
			Starter("DmCollectionsScreenFsm");
		};
		LgCore.LoadLevel("CollectionsScreen");
	}

	// ------------------------------------------------------------------
	// The player
	// ------------------------------------------------------------------

	/// <summary>The shown card of the collections: the stats panel's title.</summary>
	static string ShownCard()
	{
		iGUIRoot root = LgiGUIManager.GetRoot();
		iGUILabel title = root == null ? null : LgiGUIManager.TryGetElement<iGUILabel>("CardTitleLabel", root);
		return title == null ? null : title.label.text;
	}

	/// <summary>The player opens the collections, answers their intro (on the first visit) and swipes to the
	/// second card; its buy button.</summary>
	iGUIButton OpenTheSecondCard()
	{
		bool firstVisit = DmInstanceData.data.FirstTimeCollection;
		CollectionsScene();
		if (firstVisit)
		{
			Until(() => PopupText() == "Collect cards by reading and with stars.");
			AnswerPopup(true);
		}
		else
		{
			Until(() => ShownCard() == "First Card" && !Shown("FadeContainer")); // faded in
			game.Frames(2);
		}
		SwipeToTheNextCard();
		Until(() => ShownCard() == "Second Card");
		return LgiGUIManager.GetElement<iGUIButton>("BuyButton");
	}

	/// <summary>The player swipes the cards to the left, over the card area, with a finger (the mouse).</summary>
	void SwipeToTheNextCard()
	{
		Input.mousePosition = new Vector3(600, 240, 0);
		Input.SetMouseButton(0, true);
		game.Frames(1);
		for (int i = 0; i < 8; i++)
		{
			Input.mousePosition -= new Vector3(50, 0, 0);
			game.Frames(1);
		}
		Input.SetMouseButton(0, false);
		game.Frames(1);
	}

	static LgParseListener Java
	{
		get { return GameObject.Find("LgParseListener").GetComponent<LgParseListener>(); }
	}

	/// <summary>The device's Parse side: the plugin's init answer, then a Facebook session linked with the Parse
	/// user (reported outside a login request, as a kept session is).</summary>
	static void ParseLogsIn()
	{
		Java.initSuccess("{\"objectId\":\"user1\",\"sessionToken\":\"session1\"}");
		FacebookSessionKept();
	}

	static void FacebookSessionKept()
	{
		Java.loginSuccess("{\"accessToken\":\"token1\",\"fromEpochExpiration\":\"2000000000\",\"linkedWithParse\":\"true\",\"objectId\":\"user1\"}");
	}

	/// <summary>The Java side answers the request for the user object.</summary>
	void JavaSendsUser(string json)
	{
		Until(() => LgParseManager.GetApi() is LgParseNativeFsm.GetUserJsonState);
		Java.jsonGetSuccess(json);
		Until(() => !(LgParseManager.GetApi() is LgParseNativeFsm.GetUserJsonState));
	}

	void JavaFailsUser()
	{
		Until(() => LgParseManager.GetApi() is LgParseNativeFsm.GetUserJsonState);
		Java.jsonGetFailed("network down");
		Until(() => !(LgParseManager.GetApi() is LgParseNativeFsm.GetUserJsonState));
	}

	void JavaSaves(bool ok)
	{
		Until(() => LgParseManager.GetApi() is LgParseNativeFsm.SaveUserJsonState);
		if (ok) Java.jsonSaveSuccess(string.Empty);
		else Java.jsonSaveFailed("network down");
		Until(() => !(LgParseManager.GetApi() is LgParseNativeFsm.SaveUserJsonState));
	}

	/// <summary>Login, the fetch that readies the user FSM, and the launch's sync (fetch, then save).</summary>
	void SyncParseUser(string user)
	{
		ParseLogsIn();
		SyncParseUserLoggedIn(user);
	}

	void SyncParseUserLoggedIn(string user)
	{
		JavaSendsUser(user);
		JavaSendsUser(user);
		JavaSaves(true);
		Until(DmParseUserFsm.IsReady);
	}

	/// <summary>The incentive portal's shown rows, by their cost label.</summary>
	static List<string> OfferRows()
	{
		List<string> rows = new List<string>();
		foreach (iGUIElement e in LgiGUIManager.GetElement<iGUIElement>("IncentivesScrollView").allItems)
			if (e.enabled) rows.Add(LgiGUIManager.GetElement<iGUILabel>("CostLabel", e).label.text);
		return rows;
	}

	static iGUIButton OfferRowButton(string cost)
	{
		foreach (iGUIElement e in LgiGUIManager.GetElement<iGUIElement>("IncentivesScrollView").allItems)
			if (e.enabled && LgiGUIManager.GetElement<iGUILabel>("CostLabel", e).label.text == cost) return LgiGUIManager.GetElement<iGUIButton>("BuyButton", e);
		return null;
	}

	static void Tap(string name)
	{
		LgiGUIManager.GetElement<iGUIButton>(name).Tap();
	}

	static bool Shown(string name)
	{
		return LgiGUIManager.GetElement<iGUIElement>(name).enabled;
	}

	/// <summary>The popup on screen: the clone of a template under the iGUI root.</summary>
	static iGUIElement Popup()
	{
		iGUIRoot root = LgiGUIManager.GetRoot();
		if (root == null) return null;
		foreach (iGUIElement e in root.allItems)
			if (e.name.StartsWith("35-Dialog") && e.enabled) return e;
		return null;
	}

	static string PopupText()
	{
		iGUIElement popup = Popup();
		return popup == null ? null : LgiGUIManager.GetElement<iGUILabel>("DialogText", popup).label.text;
	}

	/// <summary>Runs frames until the condition holds; a crash of the game fails the test with its exception.
	/// Frames are paced at about a millisecond: game time runs at 20 ms a frame, and the local server's
	/// answers take real time, so an unpaced loop would reach the game's network timeouts before them.</summary>
	void Until(Func<bool> condition, int maxFrames = 3000)
	{
		game.RunUntil(() =>
		{
			if (LgCore.CrashException != null) throw new Exception("The game crashed", LgCore.CrashException);
			Thread.Sleep(1);
			return condition();
		}, maxFrames);
	}

	/// <summary>The player answers the popup once it listens (its state is entered in a later frame than the
	/// text is set).</summary>
	void AnswerPopup(bool ok)
	{
		Until(() => Popup() != null && !DmPopupDialogueFsm.IsAvailable());
		LgiGUIManager.GetElement<iGUIButton>(ok ? "0-ButtonOne" : "1-ButtonTwo", Popup()).Tap();
		game.Frames(2);
	}

	// ------------------------------------------------------------------
	// The local server: the server message and the asset bundles
	// ------------------------------------------------------------------

	// ------------------------------------------------------------------
	// Jobs
	// ------------------------------------------------------------------

	[Fact]
	public void BootLoadsEachDataClassFromTheShippedBundle()
	{
		BootDm();

		Assert.False(LgOnlineManager.IsOnline());
		Assert.IsType<DmGamePersistentFsm>(LgCore.CorePersistentFsm);

		DmDownloadAssetsData assets = DmPersistentFsm.GetPanelAssetData();
		Assert.Equal(new[] { "CardAssets", "ConceptArt" }, new List<string>(assets.GetBundleIdList().Keys).ToArray());
		Assert.Equal("ConceptArt", assets.GetAssetByBundleType(DmBundleType.ConceptArt).BundleId);
		Assert.EndsWith("/Bundles/CardAssets.unity3d", assets.GetAssetByBundleType(DmBundleType.CardAssets).PanelsBundle.url);
		Assert.Null(assets.GetAssetByBundleType(DmBundleType.ThirdPartyAdvert));

		DmCardsData cards = DmPersistentFsm.GetCardsParams();
		Assert.Equal(2, cards.GetCardCount());
		DmCardHash second = cards.GetCard(1);
		Assert.Equal(100, second.Cost);
		Assert.Equal("Find the secret panel", second.GetPrereq(0).Description);
		Assert.Equal(DmUnlockType.UnlockMusic, second.UnlockItem.UnlockType);
		Assert.Equal("BonusMusic", second.UnlockItem.Music);
		Assert.Equal(1024f, cards.GetCard(0).UnlockItem.SizeXY.x);

		Assert.Equal(100, DmStoreOffersData.GetOfferByDistributionId("stars_100").Quantity);
		Assert.Equal(new[] { "stars_100" }, DmStoreOffersData.GetProductIds());
		Assert.Null(DmPersistentFsm.GetBrarirenAdvertData().GetAdvert());
		DmIncentedOffersParams[] offers = DmPersistentFsm.GetIncentedOffersData().GetAvailableOffers();
		Assert.Equal(new[] { DmOfferType.AdColony, DmOfferType.Offerwall }, Array.ConvertAll(offers, o => o.OfferType));
		Assert.Equal("Welcome!", DmPersistentFsm.GetUserFlagsData().GetFlag("FlagDmLaunched").AwardedText);
		Assert.Equal("Collect cards by reading and with stars.", LgParseGameParamsData.GetStringValue("CollectionIntroDialog"));

		// The idle state counts the launch and gives the free card named by the game params.
		Assert.Equal(1, DmInstanceData.data.NumberOfLaunches);
		Assert.True(DmInstanceData.data.GetUserFlag("FlagDmCard1"));
	}

	[Fact]
	public void TheSplashDownloadsTheBundlesAndHandsOffToTheTitleScreen()
	{
		BootDmWithBundles();
		Assert.True(LgOnlineManager.IsOnline());

		SplashScene();
		Until(() => PopupText() == "Looks like it's finished! Click continue!");
		Assert.Contains("/Bundles/CardAssets.unity3d", server.Requests);
		Assert.Contains("/Bundles/ConceptArt.unity3d", server.Requests);
		Assert.Equal(2, DmStaticArgs.bundles.Length);
		Assert.False(DmInstanceData.data.HasLoadedFilesOnce);

		TitleScene(() => AnswerPopup(true)); // Continue leads to the title screen
		Assert.True(DmInstanceData.data.HasLoadedFilesOnce);
	}

	[Fact]
	public void TheTitleScreenButtonsOpenTheStoreTheIncentivePortalTheCreditsAndTheCollections()
	{
		BootDm();
		// A portal tapped while the title screen is still starting up is not opened.
		TitleScene(() =>
		{
			LgCore.LoadLevel("TitleScreen");
			int count;
			Until(() => LgFsmManager.ListActiveFsms(out count).Contains("TitleInitState"));
			Tap("StoreButton");
		});
		Assert.False(Shown("CurrencyContainer"));
		Assert.Equal("0", LgiGUIManager.GetElement<iGUILabel>("TokenCount").label.text);
		Assert.False(Shown("ResumeButton"));
		Assert.Equal(new[] { "You got the first card!", "Welcome!" }, EtceteraAndroidBinding.TestToasts.ToArray());

		// The store shows the active offer, then asks for Facebook; Cancel leaves it.
		Tap("StoreButton");
		Until(() => PopupText() != null && PopupText().StartsWith("Please log in to Facebook"));
		Assert.True(Shown("CurrencyContainer"));
		iGUIElement offer = LgiGUIManager.GetElement<iGUIElement>("CurrencyListBox").allItems[0];
		Assert.Equal("Bag of Stars", LgiGUIManager.GetElement<iGUILabel>("UpgradeName", offer).label.text);
		Assert.True(offer.enabled);
		AnswerPopup(false);
		Until(TitleIdle);
		Assert.False(Shown("CurrencyContainer"));

		// The incentive portal shows a row per offer, then asks for Facebook too.
		Tap("EarnPointsButton");
		Until(() => PopupText() != null && PopupText().StartsWith("Please log in to Facebook"));
		Assert.True(Shown("IncentivesContainer"));
		Assert.Equal(new[] { "WATCH", "VIEW" }, OfferRows().ToArray());
		AnswerPopup(false);
		Until(TitleIdle);
		Assert.False(Shown("IncentivesContainer"));

		// The credits close with their back button.
		Tap("1-CreditsButton");
		Until(() => Shown("CreditsContainer"));
		game.Frames(30); // the credits fade in (0.5 s) before they listen
		Tap("CreditsBackButton");
		Until(TitleIdle);
		Assert.False(Shown("CreditsContainer"));

		Tap("CollectionButton");
		Until(() => Application.loadedLevelName == "CollectionsScreen");
	}

	[Fact]
	public void CollectionsBuyACardWithEnoughStars()
	{
		BootDm(Message()); // online: a buy needs the server
		SyncParseUser("{\"objectId\":\"user1\",\"Stars\":150}");
		Assert.Equal(150, DmInstanceData.data.Stars);

		CollectionsScene();
		Until(() => PopupText() == "Collect cards by reading and with stars.");
		AnswerPopup(true);
		Assert.Equal("First Card", ShownCard());
		Assert.False(Shown("BuyButton")); // the free card is owned

		SwipeToTheNextCard();
		Until(() => ShownCard() == "Second Card");
		iGUIButton buy = LgiGUIManager.GetElement<iGUIButton>("BuyButton");
		Assert.True(buy.enabled);
		Assert.Equal("x100 BUY", buy.label.text);

		buy.Tap();
		JavaSendsUser("{\"objectId\":\"user1\",\"Stars\":150}");
		JavaSaves(true);
		Until(() => PopupText() == "Card unlocked!");
		Assert.Equal(50, DmInstanceData.data.Stars);
		Assert.True(DmInstanceData.data.GetUserFlag("FlagDmCard2"));
		Assert.False(buy.enabled);
	}

	[Fact]
	public void TheStoreGrantsNothingForAnOfferTheBillingAnswersUnpaid()
	{
		BootDm();
		ParseLogsIn(); // the store asks for no Facebook login
		TitleScene();
		Tap("StoreButton");
		Until(() => Shown("CurrencyContainer") && !Shown("FadeContainer")); // faded in
		game.Frames(2);
		iGUIButton buy = LgiGUIManager.GetElement<iGUIButton>("BuyButton", LgiGUIManager.GetElement<iGUIElement>("CurrencyListBox").allItems[0]);

		buy.Tap();
		Until(() => PopupText() == "Your purchase did not complete successfully! Try again later!");
		Assert.Equal(new[] { "stars_100" }, IABAndroid.TestPurchaseRequests.ToArray());
		Assert.Equal(0, DmInstanceData.data.Stars);
		Assert.Equal(0, DmInstanceData.data.TotalCreditsPurchased);
		AnswerPopup(true);

		IABAndroid.TestMarkNextPurchasePaid("stars_100");
		buy.Tap();
		Until(() => PopupText() == "You received 100 of Credits");
		Assert.Equal(100, DmInstanceData.data.Stars);
		Assert.Equal(100, DmInstanceData.data.TotalCreditsPurchased);
		game.Frames(2);
		Assert.Equal("100", LgiGUIManager.GetElement<iGUILabel>("TokenCount").label.text);
	}

	[Fact]
	public void APopupIsShownAndThePlayersAnswerReachesItsAsker()
	{
		BootDm();
		TitleScene();

		Tap("1-BugButton");
		Until(() => PopupText() != null && PopupText().StartsWith("Thank you for wanting to give feedback"));
		Assert.Equal("Cancel", LgiGUIManager.GetElement<iGUIButton>("1-ButtonTwo", Popup()).label.text);
		AnswerPopup(false);
		Assert.Null(Popup());
		Assert.Null(EtceteraAndroidBinding.TestOpenMail);

		Tap("1-BugButton");
		AnswerPopup(true);
		Until(() => EtceteraAndroidBinding.TestOpenMail != null);
		Assert.Equal("bugs@studio.example", EtceteraAndroidBinding.TestOpenMail.toAddress);
		Assert.Contains("Please describe your bug: ", EtceteraAndroidBinding.TestOpenMail.body);
		Assert.Null(Popup());
	}

	[Fact]
	public void TheParseUserSyncTakesTheServersStarsAndFlagsAndReportsTheLocalStars()
	{
		SavedBeforeBoot("DmInstanceData", "{\"StarsLocalUnreported\":30}"); // stars earned offline at an earlier launch
		BootDm();
		Assert.Equal(30, DmInstanceData.data.Stars);

		ParseLogsIn();
		JavaSendsUser("{\"objectId\":\"user1\",\"Stars\":150,\"FlagDmSecretPanel\":true}");
		Until(DmParseUserFsm.IsReady);
		Assert.Equal(150, DmInstanceData.data.StarsFromServer);
		Assert.True(DmInstanceData.data.GetUserFlag("FlagDmSecretPanel"));
		Assert.Equal(180, DmInstanceData.data.Stars);

		// The launch's sync fetches the user again and saves the local stars onto the server's.
		JavaSendsUser("{\"objectId\":\"user1\",\"Stars\":150,\"FlagDmSecretPanel\":true}");
		Until(() => LgParseManager.GetApi() is LgParseNativeFsm.SaveUserJsonState);
		DmPersistentFsm.EarnedCurrency(20, false); // stars earned while the save is on its way stay unreported
		JavaSaves(true);
		Until(DmParseUserFsm.IsReady);
		Assert.Equal(180, DmInstanceData.data.StarsFromServer);
		Assert.Equal(20, DmInstanceData.data.StarsLocalUnreported);
		Assert.Equal(200, DmInstanceData.data.Stars);
		Assert.Contains("\"StarsFromServer\":180", PlayerPrefs.GetString("DmInstanceData"));
	}

	// ------------------------------------------------------------------
	// Rules and error paths
	// ------------------------------------------------------------------

	[Fact]
	public void AnOfflineLaunchReadsTheServersDataKeptFromTheLastOnlineLaunch()
	{
		server = new LocalServer();
		BootDm(Message(",\"SerializedData\":\"" + ServedBundle() + "\""));
		Assert.StartsWith(server.Url, DmPersistentFsm.GetPanelAssetData().GetAssetByBundleType(DmBundleType.CardAssets).PanelsBundle.url);

		BootDm(); // offline: the shipped file is read, and the kept copy of the server's data wins over it
		Assert.StartsWith(server.Url, DmPersistentFsm.GetPanelAssetData().GetAssetByBundleType(DmBundleType.CardAssets).PanelsBundle.url);
	}

	[Fact]
	public void TheSplashStopsOnAFailedDownloadAndOnAHaltMessage()
	{
		// A bundle that does not download: the error popup's only answer quits.
		server = new LocalServer();
		server.Serve("/Bundles/CardAssets.unity3d", 200, "card bundle");
		BootDm(Message(",\"SerializedData\":\"" + ServedBundle() + "\""));
		SplashScene();
		Until(() => PopupText() != null && PopupText().StartsWith("There was an error communicating with our server."));
		Assert.Equal("Quit", LgiGUIManager.GetElement<iGUIButton>("0-ButtonOne", Popup()).label.text);
		Assert.False(DmInstanceData.data.HasLoadedFilesOnce);
		AnswerPopup(true);
		Assert.True(PlayerLoop.HasQuit);

		// A halt message without a button: its popup shows with the OK button disabled, and the splash goes
		// no further.
		BootDm("{\"MessageType\":\"Halt\",\"DisplayFlag\":\"true\",\"MessageTitle\":\"Closed\",\"MessageBody\":\"Back soon.\"}");
		SplashScene();
		Until(() => PopupText() == "Back soon.");
		game.Frames(100);
		Assert.False(LgiGUIManager.GetElement<iGUIButton>("0-ButtonOne", Popup()).enabled);
		Assert.Equal(LoaderScene, Application.loadedLevelName);
		Assert.Null(LgCore.CrashException);
	}

	[Fact]
	public void ThePlayButtonWantsDownloadedAssets()
	{
		BootDm();
		TitleScene();
		Tap("PlayButton");
		Until(() => PopupText() != null && PopupText().StartsWith("You have not downloaded the necessary assets"));
		game.Frames(30);
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Assert.Equal("false", PlayerPrefs.GetString("ShowResume", "false"));
	}

	[Fact]
	public void CollectionsRefuseABuyLoggedOutWithoutEnoughStarsOrOffline()
	{
		// Logged out: the buy asks for Facebook; the Java side's login fails (twice, with the retry).
		BootDm(Message());
		Java.initSuccess("{\"objectId\":\"user1\",\"sessionToken\":\"session1\"}");
		iGUIButton buy = OpenTheSecondCard();
		buy.Tap();
		Until(() => PopupText() == "You need to be logged into Facebook to make purchases.");
		AnswerPopup(true);
		Until(() => LgParseManager.GetApi() is LgParseNativeFsm.FacebookLoginResponseState);
		Java.loginFailed("cancelled");
		game.Frames(2);
		Java.loginFailed("cancelled");
		Until(() => PopupText() == "Issue logging into Facebook. Verify you have a valid network connection");
		AnswerPopup(true);

		// Logged in with 150 stars, but the server's count, fetched again before spending, is 40.
		FacebookSessionKept();
		SyncParseUserLoggedIn("{\"objectId\":\"user1\",\"Stars\":150}");
		buy.Tap();
		JavaSendsUser("{\"objectId\":\"user1\",\"Stars\":40}");
		Until(() => PopupText() == "Not enough stars to complete transaction.");
		AnswerPopup(true);

		// Now 40 stars on the device too: refused before asking the server.
		buy.Tap();
		Until(() => PopupText() == "Not enough currency!");
		Assert.True(LgParseManager.GetApi() is LgParseNativeFsm.ReadyState);
		Assert.False(DmInstanceData.data.GetUserFlag("FlagDmCard2"));
		Assert.Equal(40, DmInstanceData.data.Stars);

		// Offline: refused before anything else.
		BootDm();
		SyncParseUser("{\"objectId\":\"user1\",\"Stars\":150}");
		OpenTheSecondCard().Tap();
		Until(() => PopupText() == "Can't communicate with the server. Check your Internet connection.");
		Assert.False(DmInstanceData.data.GetUserFlag("FlagDmCard2"));
	}

	[Fact]
	public void TheParseSyncKeepsTheLocalStarsWhenTheJavaSideFails()
	{
		SavedBeforeBoot("DmInstanceData", "{\"StarsLocalUnreported\":30}");
		BootDm();
		ParseLogsIn();
		JavaFailsUser();
		Until(DmParseUserFsm.IsReady);
		Assert.Equal(0, DmInstanceData.data.StarsFromServer);

		// The launch's sync: the fetch works, the save fails; the 30 stars stay to be reported next time.
		JavaSendsUser("{\"objectId\":\"user1\",\"Stars\":150}");
		JavaSaves(false);
		Until(DmParseUserFsm.IsReady);
		Assert.Equal(150, DmInstanceData.data.StarsFromServer);
		Assert.Equal(30, DmInstanceData.data.StarsLocalUnreported);
		Assert.Equal(180, DmInstanceData.data.Stars);
	}

	// ------------------------------------------------------------------
	// Launch counting, panel resume, the like offer and the rewarded video
	// ------------------------------------------------------------------

	[Fact]
	public void AResumeCountsAsALaunchOncePerDay()
	{
		BootDm();
		for (int i = 0; i < 2; i++)
		{
			PlayerLoop.Pause(true);
			game.Frames(1);
			PlayerLoop.Pause(false);
			game.Frames(1);
		}
		// The day of the last counted launch is written under the key it is read by.
		Assert.Equal(DateTime.UtcNow.DayOfYear, PlayerPrefs.GetInt("LastDayLaunched"));
		Assert.Equal(1, PlayerPrefs.GetInt("NumberOfLaunches"));
	}

	[Fact]
	public void PlayLoadsTheFirstPanelAndResumeThePanelLastReached()
	{
		BootDmWithBundles();
		SplashScene();
		Until(() => PopupText() == "Looks like it's finished! Click continue!");
		TitleScene(() => AnswerPopup(true));
		Tap("PlayButton");
		Until(() => Application.loadedLevelName == "Panel0a");

		// A panel loads the next one as the player reads on; back at the title, Resume is offered and goes there.
		DmStaticArgs.LoadLevel("Panel2b", string.Empty, false, false, true);
		TitleScene();
		Assert.True(Shown("ResumeButton"));
		Tap("ResumeButton");
		Until(() => Application.loadedLevelName == "Panel2b");
	}

	[Fact]
	public void APanelsSpriteSheetStepsOnASkinnedMeshAndAPulseStartsFromItsFaintest()
	{
		BootDm();
		// A sheet of 2 by 2 cells on a skinned renderer moves on from its first cell.
		GameObject splat = new GameObject("Splat");
		Mesh mesh = splat.AddComponent<SkinnedMeshRenderer>().sharedMesh;
		new DmAnimateTextureSpriteFsm(splat, 10, 4, 2, 2, false, false, false).Start();
		Until(() => mesh.uv[0] != new Vector2(0, 1));
		Assert.Equal(new Vector2(0, 0), mesh.uv[0]);

		// A glow pulsing between 51 and 255 starts at its faintest, a fifth.
		GameObject glow = new GameObject("Glow");
		Material material = glow.AddComponent<MeshRenderer>().material;
		new DmObjectPulse(glow, 51, 255, 0, 1).Update();
		Assert.InRange(material.GetColor("_Color").a, 0.2f, 0.22f);
	}

	[Fact]
	public void TheLikeOfferOpensTheProductsPageAndPaysOnTheWayBack()
	{
		server = new LocalServer();
		Environment.SetEnvironmentVariable(DmCoreLoader.PRODUCT_PAGE_URL_SETTING, server.Url + "/ProductPage");
		try { BootDm(Message(",\"SerializedData\":\"" + ServedBundle("\"Offerwall\"", "\"FacebookLike\"") + "\"")); }
		finally { Environment.SetEnvironmentVariable(DmCoreLoader.PRODUCT_PAGE_URL_SETTING, null); }
		ParseLogsIn();
		TitleScene();
		Tap("EarnPointsButton");
		Until(() => Shown("IncentivesContainer") && !Shown("FadeContainer"));
		game.Frames(2);
		Assert.Equal(new[] { "WATCH", "LIKE" }, OfferRows().ToArray());

		OfferRowButton("LIKE").Tap();
		game.Frames(2);
		Assert.Equal(server.Url + "/ProductPage", EtceteraAndroidBinding.TestOpenWebViewUrl);
		EtceteraAndroidBinding.TestCloseWebView();
		game.Frames(2);
		Assert.Equal(250, DmInstanceData.data.Stars);
	}

	[Fact]
	public void TheIncentivePortalCreditsARewardedVideoOnceAndListsEachOfferOnce()
	{
		BootDm();
		ParseLogsIn(); // the portal asks for no Facebook login
		AdColony.TestOfferV4VC(DmStaticData.INCENTIVE_SCREEN_AD_ID, "Credits", 25);
		TitleScene();
		Tap("EarnPointsButton");
		Until(() => Shown("IncentivesContainer") && !Shown("FadeContainer")); // faded in
		game.Frames(2);
		Assert.Equal(new[] { "WATCH", "VIEW" }, OfferRows().ToArray());

		OfferRowButton("WATCH").Tap();
		Until(() => AdColony.TestPlayingZone != null);
		AdColony.TestEndVideo(true);
		game.Frames(2);
		Assert.Equal(25, DmInstanceData.data.Stars);
		Assert.Equal(25, DmInstanceData.data.TotalCreditsEarned);
		Assert.Equal("25", LgiGUIManager.GetElement<iGUILabel>("TokenCount").label.text);

		// Out and in again: the rows of the first visit are gone.
		Tap("BackButton");
		Until(TitleIdle);
		Tap("EarnPointsButton");
		Until(() => Shown("IncentivesContainer") && !Shown("FadeContainer"));
		Assert.Equal(new[] { "WATCH", "VIEW" }, OfferRows().ToArray());
	}

	[Fact]
	public void AFlungChatBubbleFadesOutOnceItLeavesTheScreenSideways()
	{
		BootDm();
		// A panel's chat: the bubble (a splat behind the text) in the middle of the screen, two chat lines and the
		// splat's frames.
		Transform bubble = El<iGUIContainer>(Root(), "TextParent").transform;
		iGUIImage splat = El<iGUIImage>(bubble, "SplatImage");
		splat.textureAnimations.Add(El<iGUITextureAnimation>(splat.transform, "animation1"));
		iGUIImage text = El<iGUIImage>(bubble, "Text0");
		Textures("ChatParent", "Hello#1#0.5#0.5#0.25#0.125", "Bye#1#0.5#0.5#0.25#0.125");
		Textures("chatSplat1", "Splat1", "Splat2").transform.parent = new GameObject("SplatAnimationParent").transform;
		LgiGUIManager.Init(false);
		DmChatObjectsFsm chat = new DmChatObjectsFsm();
		chat.SetCurrentLimitForChatObjs(2);
		chat.Start();
		Until(() => chat.GetCurrentStateName() == "DmChatObjectsFsm+IdleState"); // the first line has splatted and faded in

		// The player flings the bubble to the right with a finger (the mouse), level with its middle.
		Input.mousePosition = new Vector3(400, 240, 0);
		Input.SetMouseButton(0, true);
		game.Frames(1);
		for (int i = 0; i < 6; i++)
		{
			Input.mousePosition += new Vector3(40, 0, 0);
			game.Frames(1);
		}
		Input.SetMouseButton(0, false);

		// It flies off the right edge and fades out, and the next line splats in where the first one was.
		Until(() => text.image.name.StartsWith("Bye"));
		Assert.Equal("DmChatObjectsFsm+SplatAnimateState", chat.GetCurrentStateName());
	}
}

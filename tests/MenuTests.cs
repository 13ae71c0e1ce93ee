/*
 * Plays the menu scenes end to end: each test boots the game through Harness with the scenes it
 * needs, drives frames, taps iGUI elements by path and checks the loaded level, the save slots,
 * settings and label text. Scene definitions must be made inside the callback given to Boot,
 * BootToIdle or Restart, because Boot clears SceneContents just before calling it. Scene hands
 * each scene's FSM name, element paths and extra objects to Scenes.Define together with the ui map
 * that Tap and Text read. Several tests call Restart, which quits and boots again on the same data
 * folder, to check what a new launch reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvbeNia;
using iGUI;
using UnityEngine;
using Xunit;

/// <summary>The menu screens as their scenes start them (intro, main menu, options, help, loading, titan cutscene),
/// each played through the iGUI elements and objects its scene holds.</summary>
public class MenuTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new MenuTests for each test, so each test gets its own Harness and temporary
	/// data folder, which Dispose deletes.
	/// </summary>
	readonly Harness game = new Harness();
	/// <summary>The elements of the scenes built so far, by path ("pnl_SaveSlots/btn_Slot1").</summary>
	readonly Dictionary<string, iGUIElement> ui = new Dictionary<string, iGUIElement>();

	/// <summary>
	/// Releases the mouse button first, which the intro test holds down to skip the intro and would
	/// still hold if an assertion failed in between.
	/// </summary>
	public void Dispose() { Input.SetMouseButton(0, false); game.Dispose(); }

	void Scene(string scene, string fsm, IEnumerable<string> paths, Action objects = null)
	{
		// The same ui map is passed on every call, so it holds elements from every scene a test
		// defines, looked up later by path.
		Scenes.Define(scene, fsm, paths, objects, ui);
	}

	/// <summary>A model as a cutscene holds it: a root whose Animation has the clip "part1", its named meshes, and the fade plane.</summary>
	static void Model(string root, float seconds, params string[] meshes)
	{
		GameObject model = new GameObject(root);
		// The clip length is the model's running time in seconds; the cutscene tests check
		// Time.time against it, 12 for the intro and 40 for the titan scene.
		model.AddComponent<Animation>().AddClip(new AnimationClip { length = seconds }, "part1");
		foreach (string name in meshes)
		{
			GameObject mesh = new GameObject(name);
			mesh.transform.parent = model.transform;
			mesh.AddComponent<MeshRenderer>();
			mesh.AddComponent<MeshFilter>();
		}
		// The fade plane is its own root object, not a child of the model.
		new GameObject("FadeObject").AddComponent<MeshRenderer>();
	}

	void Intro()
	{
		// Keeps the entry Boot put under the first scene, the one that creates Init, because Scene
		// below replaces that entry; calling init() inside the new one still creates Init when the
		// intro loads.
		Action init = PlayerLoop.SceneContents[Harness.FirstScene];
		Scene(Harness.FirstScene, "SwPreTitleAnimationSceneFsm", new[] { "FadeContainer" }, () =>
		{
			init();
			Model("introScene", 12f, "BlackFade_alpha_05", "TelvalixLogo_noAlphaRGB_10", "Lightning01_alpha_70", "Lightning02_alpha_60", "Lightning03_alpha_50",
				"Lightning04_alpha_40", "Lightning05_alpha_30", "Lightning06_alpha_20", "Lightning07_alpha_10", "Flash01_alpha_05", "Flash02_alpha_00",
				"Bg_noAlphaRGB_100", "smoke_alphaADD_50", "smoke_alpha_60", "Tombstone_alpha_80", "Arm_alpha_70", "LightningBolt01_alpha_90", "LightningBolt02_alpha_90");
		});
	}

	void MainMenu()
	{
		// Range(1, 4) adds btn_Slot1 to btn_Slot4 and their clear buttons; the names are one-based
		// while save slots are zero-based, so btn_Slot2 shows slot 1.
		Scene("MainMenuScene", "SwMainMenuSceneFsm", new[] { "img_MaelnikIdle", "img_MaelnikCasting", "img_Lightning1", "img_Lightning2",
			"SWNewGameButton", "SWContinueButton", "SWOptionsButton", "img_BugReport", "pnl_SelectDifficulty/btn_Wimpy", "pnl_SelectDifficulty/btn_Normal",
			"pnl_SelectDifficulty/btn_Hardcore", "pnl_SelectDifficulty/btn_Back", "pnl_SaveSlots/ctn_SSClearText", "pnl_Options/btn_Options",
			"pnl_Options/btn_Help", "pnl_Options/lbl_Version", "pnl_BugReport/btn_BugReportSubmit", "pnl_BugReport/btn_BugReportCancel",
			"ConfirmationPopup/lbl_Description", "ConfirmationPopup/btn_Yes", "ConfirmationPopup/btn_No" }
			.Concat(Enumerable.Range(1, 4).SelectMany(n => new[] { "pnl_SaveSlots/btn_Slot" + n, "pnl_SaveSlots/ctn_ClearButtons/btn_ClearSlot" + n })));
		// New Game passes through this scene; the silent loader is what moves on from it to
		// LevelScene.
		Scene("LoadingScene", "SwLoadingSceneFsm", new string[0], () => new GameObject("SilentLoader").AddComponent<LgSilentSceneLoader>());
	}

	void Options()
	{
		// Five levels times two looks give ten materials such as "OffButtonNormal"; each texture
		// shares its material's name so the tests can read a toggle's state from
		// style.normal.background.name.
		Scene("OptionsMenuScene", "SwOptionsMenuSceneFsm", new[] { "btn_Soundfx", "btn_Music", "btn_Popups", "btn_Gore", "btn_Back" },
			() => new GameObject("ButtonArt").AddComponent<MeshRenderer>().sharedMaterials = (from level in new[] { "On", "Off", "Low", "Medium", "High" }
				from look in new[] { "Normal", "Selected" } let n = level + "Button" + look select new Material { name = n, mainTexture = new Texture2D { name = n } }).ToArray());
	}

	/// <summary>Loads the main menu as the intro does and waits for its title screen (the server check comes first).</summary>
	void ToMainMenu()
	{
		LgCore.LoadLevel("MainMenuScene");
		// Waits for both the scene and the end of the online check, since the title buttons are
		// only usable after the check; the five extra frames let the screen show.
		game.RunUntil(() => Application.loadedLevelName == "MainMenuScene" && !LgOnlineManager.IsWaitingResponse());
		game.Frames(5);
	}

	/// <summary>The player taps a button or an image, then waits while the screen settles (panels slide for a second).</summary>
	void Tap(string path, int frames = 60)
	{
		// Only buttons and images can be tapped here; any other element type throws on the cast.
		if (ui[path] is iGUIButton) ((iGUIButton)ui[path]).Tap(); else ((iGUIImage)ui[path]).Tap();
		// Tests pass 2 frames when a tap loads a scene, so they can assert on the scene just
		// loaded, for example LoadingScene, before it moves on.
		game.Frames(frames);
	}

	string Text(string path) { return ui[path].label.text; }

	static void SaveSlot(int slot, int level)
	{
		// Writes a save directly, without the menus; slot is zero-based, so SaveSlot(1, 7) shows
		// under btn_Slot2 as stage 7.
		SwGameInstance.InitPlayer(slot);
		SwGameInstance.player.CurrentLevel = level;
		SwGameInstance.SavePlayer();
	}

	[Fact]
	public void TheIntroPlaysIntoTheMainMenuOrIsSkippedByATouchAndCountsEachLaunchOnce()
	{
		// No skip input is given, so the intro runs its whole 12-second clip before the main menu
		// loads.
		game.BootToIdle(h => { Intro(); MainMenu(); });
		game.RunUntil(() => Application.loadedLevelName == "MainMenuScene");
		Assert.True(Time.time >= 12f);
		ToMainMenu();
		// Going back to the title screen within a launch is not another launch.
		Tap("SWNewGameButton");
		Tap("pnl_SelectDifficulty/btn_Back");
		Assert.Equal(1, PlayerPrefs.GetInt("NumLaunches"));

		game.Restart(h => { Intro(); MainMenu(); });
		// Holding the mouse button through the reboot skips the intro; the 50-frame cap fails the
		// test if the full 12-second intro plays instead.
		Input.SetMouseButton(0, true);
		game.RunUntil(() => Application.loadedLevelName == "MainMenuScene", 50);
		Input.SetMouseButton(0, false);
		ToMainMenu();
		// The count rises to 2 only because Restart ran a new boot.
		Assert.Equal(2, PlayerPrefs.GetInt("NumLaunches"));
	}

	[Fact]
	public void NewGameTakesTheFirstFreeSlotWithTheChosenDifficultyAndLoadsTheLevelThroughTheLoadingScene()
	{
		game.BootToIdle(h => MainMenu());
		// Slot 0 is taken, so the first free slot is 1, which becomes playerSaveSlot and
		// LastPlayedSlot.
		SaveSlot(0, 5);
		ToMainMenu();
		Tap("SWNewGameButton");
		// Hardcore maps to LevelDifficulty.Hard.
		Tap("pnl_SelectDifficulty/btn_Hardcore", 2);

		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Equal(1, SwGameInstance.playerSaveSlot);
		Assert.Equal(SwGlobals.LevelDifficulty.Hard, SwGameInstance.player.Difficulty);
		Assert.Equal(1, SwGameInstance.settings.LastPlayedSlot);
		game.RunUntil(() => Application.loadedLevelName == "LevelScene", 100);

		// The new game is in its slot though the game is quit during the first level.
		game.Restart(h => MainMenu());
		Assert.True(SwGameInstance.SaveSlotUsed(1));
		SwGameInstance.InitPlayer(1);
		Assert.Equal(SwGlobals.LevelDifficulty.Hard, SwGameInstance.player.Difficulty);
	}

	[Fact]
	public void ContinueShowsTheSlotsAndLoadsAUsedOneIntoTheCampaign()
	{
		game.BootToIdle(h => MainMenu());
		SaveSlot(1, 7);
		// Restarts so the menu reads slot 1 from saved data at boot instead of from memory.
		game.Restart(h => MainMenu());
		ToMainMenu();
		Tap("SWContinueButton");
		// Slot 0 is empty and reads "<empty>"; its clear button stays disabled.
		Assert.Equal("<empty>", Text("pnl_SaveSlots/btn_Slot1"));
		Assert.StartsWith("Stage 7 - ", Text("pnl_SaveSlots/btn_Slot2"));
		Assert.False(ui["pnl_SaveSlots/ctn_ClearButtons/btn_ClearSlot1"].enabled);
		Assert.True(ui["pnl_SaveSlots/ctn_ClearButtons/btn_ClearSlot2"].enabled);

		// An empty slot takes the tap and does nothing.
		Tap("pnl_SaveSlots/btn_Slot1");
		// No player is set up, showing the empty slot's tap did nothing.
		Assert.False(SwGameInstance.IsPlayerInitialized());
		// A used slot loads the campaign menu with that slot's stage, here 7.
		Tap("pnl_SaveSlots/btn_Slot2", 2);
		Assert.Equal("CampaignMenuScene", Application.loadedLevelName);
		Assert.Equal(1, SwGameInstance.playerSaveSlot);
		Assert.Equal(7, SwGameInstance.player.CurrentLevel);
	}

	[Fact]
	public void ClearingASlotAsksFirstAndNoKeepsIt()
	{
		game.BootToIdle(h => MainMenu());
		SaveSlot(0, 3);
		ToMainMenu();
		Tap("SWContinueButton");
		// Clearing does not erase at once: it opens the confirmation popup, and No leaves slot 0
		// in place.
		Tap("pnl_SaveSlots/ctn_ClearButtons/btn_ClearSlot1");
		Assert.True(ui["ConfirmationPopup"].enabled);
		Assert.Equal("Are you sure? Your old save file will be erased.", Text("ConfirmationPopup/lbl_Description"));
		Tap("ConfirmationPopup/btn_No");
		Assert.False(ui["ConfirmationPopup"].enabled);
		Assert.True(SwGameInstance.SaveSlotUsed(0));

		Tap("pnl_SaveSlots/ctn_ClearButtons/btn_ClearSlot1");
		Tap("ConfirmationPopup/btn_Yes");
		Assert.False(SwGameInstance.SaveSlotUsed(0));
		Assert.Equal("<empty>", Text("pnl_SaveSlots/btn_Slot1"));
		Assert.False(ui["pnl_SaveSlots/ctn_ClearButtons/btn_ClearSlot1"].enabled);
		// After a restart the settings still hold "<empty>" for slot 0, so clearing was saved.
		game.Restart();
		Assert.Equal("<empty>", SwGameInstance.settings.SlotStrings[0]);
	}

	[Fact]
	public void WithEverySlotUsedNewGameReplacesTheChosenSlotOnceConfirmed()
	{
		game.BootToIdle(h => MainMenu());
		// Slots 0 to 3 hold stages 2 to 5, so btn_Slot3 (slot 2) reads "Stage 4 - ".
		for (int slot = 0; slot < 4; slot++) SaveSlot(slot, slot + 2);
		ToMainMenu();
		Tap("SWNewGameButton");
		// With all slots full, New Game shows the slots for replacing, and the clear buttons stay
		// hidden.
		Assert.False(ui["pnl_SaveSlots/ctn_ClearButtons"].enabled);
		Assert.StartsWith("Stage 4 - ", Text("pnl_SaveSlots/btn_Slot3"));
		Tap("pnl_SaveSlots/btn_Slot3");
		Assert.Equal("Are you sure? Your old save file will be replaced.", Text("ConfirmationPopup/lbl_Description"));
		Tap("ConfirmationPopup/btn_No");
		Assert.True(SwGameInstance.SaveSlotUsed(2));

		Tap("pnl_SaveSlots/btn_Slot3");
		Tap("ConfirmationPopup/btn_Yes");
		// Yes empties slot 2 and leads to the difficulty choice; Wimpy then starts an Easy game in
		// slot 2.
		Assert.False(SwGameInstance.SaveSlotUsed(2));
		Tap("pnl_SelectDifficulty/btn_Wimpy", 2);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Equal(2, SwGameInstance.playerSaveSlot);
		Assert.Equal(SwGlobals.LevelDifficulty.Easy, SwGameInstance.player.Difficulty);
	}

	[Fact]
	public void OptionsTogglesAreKeptAfterARestart()
	{
		game.BootToIdle(h => { MainMenu(); Options(); });
		ToMainMenu();
		Tap("SWOptionsButton");
		Assert.Equal("Version 1.0", Text("pnl_Options/lbl_Version"));
		Tap("pnl_Options/btn_Options", 5);
		Assert.Equal("OptionsMenuScene", Application.loadedLevelName);
		// One tap on each toggle; the checks show it turns sound, music and popups off and leaves
		// Gore at High.
		foreach (string button in new[] { "btn_Soundfx", "btn_Music", "btn_Popups", "btn_Gore" }) Tap(button, 1);
		// Music is muted at once on the MusicChannel1 source, not only in the settings.
		Assert.True(GameObject.Find("MusicChannel1").GetComponent<AudioSource>().mute);
		Assert.Equal("OffButtonNormal", ui["btn_Music"].style.normal.background.name);
		Assert.Equal("HighButtonNormal", ui["btn_Gore"].style.normal.background.name);
		Tap("btn_Back", 2);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);

		// Only the options scene is defined, since the test loads it directly after reading the
		// settings back.
		game.Restart(h => Options());
		Assert.False(SwGameInstance.settings.SoundEffects);
		Assert.False(SwGameInstance.settings.Music);
		Assert.False(SwGameInstance.settings.Popups);
		Assert.Equal(GoreLevel.High, SwGameInstance.settings.Gore);
		LgCore.LoadLevel("OptionsMenuScene");
		game.Frames(5);
		Assert.Equal("OffButtonNormal", ui["btn_Soundfx"].style.normal.background.name);
		Assert.Equal("HighButtonNormal", ui["btn_Gore"].style.normal.background.name);
	}

	[Fact]
	public void TheBugReportOpensTheMailComposerWithTheEmailBody()
	{
		game.BootToIdle(h => MainMenu());
		ToMainMenu();
		Tap("img_BugReport");
		Assert.True(ui["pnl_BugReport"].enabled);
		Tap("pnl_BugReport/btn_BugReportSubmit");

		Assert.Equal("bugs@studio.example", EtceteraAndroidBinding.TestOpenMail.toAddress);
		Assert.EndsWith(" Bug", EtceteraAndroidBinding.TestOpenMail.subject);
		Assert.Contains("Please describe your bug: ", EtceteraAndroidBinding.TestOpenMail.body);
		Assert.Contains("Device Stats", EtceteraAndroidBinding.TestOpenMail.body);
		Assert.False(ui["pnl_BugReport"].enabled);
	}

	[Fact]
	public void HelpShowsEachTabAndItsSubTabs()
	{
		MeshRenderer frame = null;
		string[] info = { "lbl_Title", "lbl_Desc", "lbl_Subtitle", "lbl_UpgDesc", "btn_left", "btn_right" };
		string[] book = { "lbl_BookTitle", "lbl_BookDesc", "lbl_Spell1Title", "lbl_Spell1Desc", "lbl_Spell2Title", "lbl_Spell2Desc", "lbl_Spell3Title", "lbl_Spell3Desc" };
		// Six building sub-tabs with two images and six info labels each give 48 paths; four spell
		// sub-tabs with two images and eight book labels give 40.
		IEnumerable<string> paths = new[] { "chk_BasicTab", "chk_BuildingsTab", "chk_SpellsTab", "chk_CreditsTab", "SWMainMenuButton",
			"pnl_BasicTab/lbl_paragraph1", "pnl_BasicTab/lbl_paragraph2", "pnl_BasicTab/lbl_paragraph3",
			"pnl_CreditsTab/lbl_leftList", "pnl_CreditsTab/lbl_leftTitle", "pnl_CreditsTab/lbl_rightList", "pnl_CreditsTab/lbl_rightTitle" }
			.Concat(new[] { "Wall", "Lab", "Pit", "Zombie", "Necro", "Giant" }.SelectMany(b => new[] { "img_Enabled", "img_Disabled" }
				.Select(i => "pnl_BuildingsTab/ctn_" + b + "SubTab/" + i).Concat(info.Select(l => "pnl_BuildingsTab/ctn_InfoArea/ctn_" + b + "Info/" + l))))
			.Concat(new[] { "Dead", "Ice", "Thunder", "Wind" }.SelectMany(b => new[] { "img_Enabled", "img_Disabled" }
				.Select(i => "pnl_SpellsTab/ctn_Bo" + b + "SubTab/" + i).Concat(book.Select(l => "pnl_SpellsTab/ctn_InfoArea/ctn_Bo" + b + "Info/" + l))));
		// The frame renderer is kept so the test can check that the building and spell tabs show
		// it and the credits tab hides it.
		game.BootToIdle(h => Scene("HelpMenuScene", "SwHelpMenuSceneFsm", paths, () => frame = new GameObject("Frame").AddComponent<MeshRenderer>()));
		LgCore.LoadLevel("HelpMenuScene");
		game.Frames(5);
		// Toggle(0) turns on a tab's only box; three frames let the help FSM swap the panels.
		Action<string> toggle = tab => { ((iGUICheckboxGroup)ui[tab]).Toggle(0); game.Frames(3); };

		Assert.True(ui["pnl_BasicTab"].enabled);
		Assert.Equal(SwGameStrings.GetString("HelpBasicTabPara3"), Text("pnl_BasicTab/lbl_paragraph3"));

		toggle("chk_BuildingsTab");
		Assert.False(ui["pnl_BasicTab"].enabled);
		Assert.False(((iGUICheckboxGroup)ui["chk_BasicTab"]).values[0]);
		Assert.True(frame.enabled);
		Assert.Equal(SwGameStrings.GetString("HelpBldgWallDescTitle"), Text("pnl_BuildingsTab/ctn_InfoArea/ctn_WallInfo/lbl_Title"));
		Tap("pnl_BuildingsTab/ctn_InfoArea/ctn_WallInfo/btn_right", 3);
		Assert.Equal(SwGameStrings.GetString("HelpBldgWallUpgHealthSubtitle"), Text("pnl_BuildingsTab/ctn_InfoArea/ctn_WallInfo/lbl_Subtitle"));
		// Tapping a sub-tab's disabled image selects it: Wall's info hides and Giant's shows.
		Tap("pnl_BuildingsTab/ctn_GiantSubTab/img_Disabled", 3);
		Assert.False(ui["pnl_BuildingsTab/ctn_InfoArea/ctn_WallInfo"].enabled);
		Assert.True(ui["pnl_BuildingsTab/ctn_GiantSubTab/img_Enabled"].enabled);
		Assert.Equal(SwGameStrings.GetString("HelpBldgGiantDescTitle"), Text("pnl_BuildingsTab/ctn_InfoArea/ctn_GiantInfo/lbl_Title"));

		toggle("chk_SpellsTab");
		Assert.False(ui["pnl_BuildingsTab"].enabled);
		Assert.Equal(SwGameStrings.GetString("HelpSpellsBoDTitle"), Text("pnl_SpellsTab/ctn_InfoArea/ctn_BoDeadInfo/lbl_BookTitle"));
		Tap("pnl_SpellsTab/ctn_BoWindSubTab/img_Disabled", 3);
		Assert.False(ui["pnl_SpellsTab/ctn_InfoArea/ctn_BoDeadInfo"].enabled);
		Assert.Equal(SwGameStrings.GetString("HelpSpellsBoWSpell3Desc"), Text("pnl_SpellsTab/ctn_InfoArea/ctn_BoWindInfo/lbl_Spell3Desc"));

		toggle("chk_CreditsTab");
		Assert.False(frame.enabled);
		Assert.Equal(SwGameStrings.GetString("HelpCreditsTabList2"), Text("pnl_CreditsTab/lbl_rightList"));
		// Tapping the open tab again keeps it open.
		toggle("chk_CreditsTab");
		Assert.True(((iGUICheckboxGroup)ui["chk_CreditsTab"]).values[0]);
		Assert.True(ui["pnl_CreditsTab"].enabled);

		Tap("SWMainMenuButton", 2);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
	}

	[Fact]
	public void TheTitanCutscenePlaysIntoTheMainMenu()
	{
		game.BootToIdle(h => Scene("TitanDefeatCutscene", "SwTitanDefeatCutsceneFsm", new[] { "FadeContainer" }, () => Model("endScene", 40f,
			"MaelnikAnimation_alpha_90", "TitanBackground_noAlphaRGB_100", "TitanForegroundBodies_alpha_10", "TopDownScene_noAlphaRGB_100",
			"MaelnikThrone_noAlphaRGB_100", "MaelnikGrin_alphaADD_40", "MaelnikGrin_alpha_50", "ToBeContinued_alphaADD_20", "ToBeContinued_alpha_30")));
		LgCore.LoadLevel("TitanDefeatCutscene");
		// 2500 frames covers the 40-second clip at the frame rate the harness runs.
		game.RunUntil(() => Application.loadedLevelName == "MainMenuScene", 2500);
		// Frame 1000 of the animation (at 30 a second) leads on, before the 40 s clip ends.
		Assert.InRange(Time.time, 1000 / 30f, 40f);
	}
}

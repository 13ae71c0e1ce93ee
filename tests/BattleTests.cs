using System;
using System.Collections.Generic;
using System.Linq;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;
using UnityEngine;
using Xunit;

/// <summary>The battle as the campaign starts it: a player's game in a save slot, then the level scene
/// through its scene starter, played with taps, HUD buttons and the clock.</summary>
public class BattleTests : IDisposable
{
	readonly Harness game = new Harness();
	readonly int screenWidth = Screen.width, screenHeight = Screen.height;

	public void Dispose()
	{
		game.Dispose();
		Screen.width = screenWidth;
		Screen.height = screenHeight;
	}

	// ------------------------------------------------------------------
	// The level scene: blank objects and iGUI elements named as the code looks them up
	// ------------------------------------------------------------------

	static readonly string[] Sprites =
	{
		"Otto_Weaponless", "Otto_Spearman", "Otto_Swordman", "Otto_Axeman", "Otto_Flamer", "Otto_Flyer", "Otto_Cannon",
		"Otto_Hammer", "Otto_Bigstick_Melee", "Otto_Bigstick_Ranged", "Otto_Wizard", "Otto_Junk_Titan", "Maelnik", "Necro",
		"Necro2", "Necro3", "Giant", "Reaper", "Zombie_Archer1", "Zombie_Archer2", "Zombie_Archer3"
	};

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Shown(string name)
	{
		GameObject go = Obj(name);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static T Gui<T>(string name, Component parent) where T : iGUIElement
	{
		return Obj(name, parent.transform).AddComponent<T>();
	}

	static Material Mat(string name)
	{
		return new Material { name = name, mainTexture = new Texture2D(512, 512) { name = name + "_tex" } };
	}

	/// <summary>What LevelScene holds when it loads; far away is where templates and parked units wait.</summary>
	static void BuildLevelScene()
	{
		const float far = 5000;
		GameObject cam = Obj("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographicSize = 160;

		Obj("LevelScene").AddComponent<LgSceneFsmStarter>().FsmName = "SwLevelSceneFsm";

		// Materials and textures the code finds by name among the scene's renderers and holders.
		List<Material> mats = new List<Material>();
		foreach (string m in new[] { "lab_L3", "boneyard_L3", "soulpit_L1", "soulpit_L2", "soulpit_L3", "cliff", "necrotower_default",
			"BattlefieldIce", "LightningStrike", "soul_dissolve", "aiming_reticule", "WallDust", "soul_bomb", "SoulShard", "DemonSpawn", "DemonShield" })
			mats.Add(Mat(m));
		for (int i = 1; i <= 7; i++) mats.Add(Mat("skeleton_crew_" + i));
		for (int i = 1; i <= 6; i++)
			foreach (string s in new[] { "", "a", "b", "bdamage1", "bdamage2", "bdamage3", "_hit" }) mats.Add(Mat("wall_level" + i + s));
		Shown("Materials").GetComponent<MeshRenderer>().materials = mats.ToArray();
		Obj("Textures").AddComponent<LgMaterialHolder>().textures = new[] { "maelnik_loss01", "maelnik_loss02", "soul_bomb_button_active",
			"GIFT_ARCHER_DMG_100", "GIFT_BLOOD_BATH", "GIFT_BOMB_ARROWS", "GIFT_DEMON_SHIELD_1000", "GIFT_DEMON_SPAWN", "GIFT_FLYER_DESTROY",
			"GIFT_FREE_SPELLS", "GIFT_SIEGE_DESTROY", "GIFT_INVULN", "gift_flick", "gift_soulharvest" }
			.Select(t => (Texture)new Texture2D(64, 64) { name = t }).ToArray();

		// Buildings, wall, sky and the places things are parked or parented.
		GameObject pit = Shown("SoulPit");
		pit.transform.position = new Vector3(100, -100, 50);
		pit.transform.localScale = new Vector3(80, 1, 1);
		foreach (string s in new[] { "IceWall", "WallBack", "WallFront", "Boneyard", "Cliff", "Lab", "NecroTower", "AutumnSky", "HailStormSheet" })
			Shown(s);
		Shown("WallofBone").transform.position = new Vector3(-40, -60, 0);
		for (int i = 1; i <= 6; i++) Obj("Wall_Lvl" + i);
		foreach (string s in new[] { "Moon", "Castle", "AllyPools", "LightningPool", "GiantParent", "ZombieArcherParent", "NecroParent", "ReaperParent" })
			Obj(s);
		Obj("SoulShardPool", null, -far, -far);
		GameObject plane = Obj("SimplePlane");
		plane.AddComponent<MeshFilter>();
		plane.AddComponent<MeshRenderer>();
		GameObject orbs = Obj("SpellOrbs");
		foreach (string s in new[] { "NecroOrb", "IceOrb", "ThunderOrb", "WindOrb" })
			Obj(s, orbs.transform).AddComponent<BoxCollider>().size = new Vector3(30, 30, 1);

		// Pools: each parent's first child is the template.
		foreach (string s in new[] { "PlagueEffectParticles", "BlizzardEffectParticles", "MediumBloodEffectParticles", "HeavyBloodEffectParticles",
			"MediumBloodEffectParticlesArrow", "HeavyBloodEffectParticlesArrow", "ChainLightning", "DebreeParticles", "FlamerAttackParticles",
			"WallAutoDefenseParticles", "WindWallParticles", "UpdraftParticles", "SoulStormParticles", "SoulBombParticles", "ZombiePukeParticles" })
			Obj("Effect", Obj(s).transform).AddComponent<ParticleSystem>().loop = false;
		foreach (string s in new[] { "ArrowPool", "FlamingArrowPool", "DoubleArrowDamagePool", "BombArrowPool", "FireballPool", "CannonballPool", "RockPool" })
			Obj("Projectile", Obj(s).transform);
		foreach (string s in new[] { "Weaponless", "Spearman", "Axeman", "Swordman", "Flamer", "Wizard", "Cannon", "Hammer", "Flyer",
			"BigstickMelee", "BigstickRanged", "JunkTitan" })
			Obj(s + "Parent", null, far, 0);
		Obj("Bomb", Obj("JunkTitanBombPool", null, far, 0).transform).AddComponent<BoxCollider>();

		// Sprites: a sheet child with its mesh, textured material and the box a tap lands on.
		foreach (string s in Sprites)
		{
			GameObject sheet = Obj("Sheet0", Obj("SW_Sprite_" + s, null, far, far).transform);
			sheet.AddComponent<MeshFilter>();
			sheet.AddComponent<MeshRenderer>().material = Mat("SW_Sprite_" + s);
			sheet.AddComponent<BoxCollider>().size = new Vector3(40, 50, 10);
		}

		BuildHud();
	}

	static void BuildHud()
	{
		iGUIRoot root = Obj("iGUI Root").AddComponent<iGUIRoot>();
		iGUIContainer main = Gui<iGUIContainer>("ctn_MainGame", root);
		foreach (string b in new[] { "btn_Win", "btn_Lose", "btn_Pause" }) Gui<iGUIButton>(b, main);

		iGUIContainer pause = Gui<iGUIContainer>("PausePopup", root);
		foreach (string b in new[] { "btn_Resume", "btn_Restart", "btn_MainMenu" }) Gui<iGUIButton>(b, pause);
		Gui<iGUIContainer>("ctn_Victory", root);
		Gui<iGUIImage>("img_WhiteOut", root);
		iGUIContainer defeat = Gui<iGUIContainer>("ctn_Defeat", root);
		Gui<iGUIImage>("img_ObscureLayer", defeat);
		Gui<iGUIImage>("ImgMaelnickDef", defeat);
		Gui<iGUIImage>("ImgDefeat", Gui<iGUIContainer>("ctn_State", defeat));
		iGUIContainer defeatButtons = Gui<iGUIContainer>("ctn_Buttons", defeat);
		foreach (string b in new[] { "btn_Rebuild", "btn_MainMenu", "btn_Retry" }) Gui<iGUIButton>(b, defeatButtons);
		foreach (string popup in new[] { "TipPopup", "InfoPopup" })
		{
			iGUIContainer c = Gui<iGUIContainer>(popup, root);
			Gui<iGUIPanel>("pnl_Popup", c);
			Gui<iGUILabel>("lbl_Description", c);
			Gui<iGUIImage>("img_UpgradeIcon", c);
			Gui<iGUIButton>("btn_Okay", c);
		}

		iGUIContainer health = Gui<iGUIContainer>("ctn_Health", main);
		iGUIContainer healthBar = Gui<iGUIContainer>("ctn_HealthBar", health);
		foreach (string i in new[] { "img_HealthBackground", "img_HealthIndicator", "img_HealthTowers" }) Gui<iGUIImage>(i, healthBar);
		Gui<iGUILabel>("lbl_SoulCount", Gui<iGUIContainer>("ctn_Souls", main));
		for (int i = 1; i <= 3; i++) Gui<iGUIImage>("img_soulMeterFill" + i, main);
		iGUIContainer necro = Gui<iGUIContainer>("ctn_Necro", main);
		Gui<iGUIProgressBar>("pgb_NecroHealth", necro);
		Gui<iGUIProgressBar>("pgb_NecroManaFill", necro);
		foreach (string p in new[] { "Reaper", "Puke", "SkelCrew", "Soulbomb", "Soulstorm" })
		{
			iGUIContainer c = Gui<iGUIContainer>("ctn_" + p, main);
			foreach (string s in new[] { "", "Avail", "Frame", "Fill" }) Gui<iGUIImage>("img_Power" + p + s, c);
		}
		foreach (string book in new[] { "Ice", "TheDead", "Thunder", "Wind" })
		{
			iGUIContainer c = Gui<iGUIContainer>("ctn_BookOf" + book, main);
			foreach (string spell in new[] { "Pushback", "Bolt", "Ultimate" })
			{
				iGUIContainer s = Gui<iGUIContainer>("ctn_Spell" + spell, c);
				foreach (string i in new[] { "img_SpellUnavailable", "img_SpellActive", "img_SpellFillup" }) Gui<iGUIImage>(i, s);
			}
		}
		Gui<iGUIImage>("img_Gift", Gui<iGUIContainer>("ctn_GiftButton", main));
		Gui<iGUIImage>("img_GiftDummy", Gui<iGUIContainer>("ctn_GiftDummy", main));
		Gui<iGUIProgressBar>("pgb_TitanHealth", Gui<iGUIContainer>("ctn_TitanHealth", main));
	}

	// ------------------------------------------------------------------
	// Playing
	// ------------------------------------------------------------------

	/// <summary>Boots, starts the player's game in slot 0 at a level as the campaign does, and loads the level
	/// scene; the player set-up runs on the fresh player before the level loads.</summary>
	void StartLevel(int level, Action<SwDataPlayer> setUp = null, bool popups = false, Action<SwDataSettings> setUpSettings = null)
	{
		Screen.width = 480;
		Screen.height = 320;
		UnityEngine.Random.seed = 1;
		game.BootToIdle(h => PlayerLoop.SceneContents["LevelScene"] = BuildLevelScene);
		SwGameInstance.settings.Popups = popups;
		if (setUpSettings != null) setUpSettings(SwGameInstance.settings);
		SwGameInstance.InitPlayer(0);
		SwGameInstance.player.CurrentLevel = level;
		if (setUp != null) setUp(SwGameInstance.player);
		SwGameInstance.SavePlayer();
		LgCore.LoadLevel("LevelScene");
		game.RunUntil(() => SwLevelSceneFsm.onlyInstance != null && InState(popups ? "PreGameHelpState" : "MainGameState"));
	}

	static SwLevelSceneFsm Level { get { return SwLevelSceneFsm.onlyInstance; } }
	static bool InState(string state) { return StateOf(Level).EndsWith(state); }
	static string StateOf(LgFsm fsm) { return fsm.GetCurrentStateName() ?? string.Empty; }
	static List<SwEnemyFsm> Enemies { get { return SwEnemySpawnerFsm.onlyInstance.GetActiveEnemies(); } }

	static T Element<T>(string name) where T : Component { return LgiGUIManager.GetElement<T>(name); }

	/// <summary>True while the named particle pool has an effect out (shown where it was asked for).</summary>
	static bool Playing(string pool)
	{
		return GameObject.Find(pool).transform.Cast<Transform>().Any(t => t.gameObject.activeSelf);
	}

	static bool Shows(string name) { return GameObject.Find(name).GetComponent<MeshRenderer>().enabled; }

	/// <summary>Waits until the HUD button is ready, taps it, and returns the share of the mana bar it took.</summary>
	float CastSpell(SwGlobals.Spellbook book, string spell)
	{
		game.RunUntil(() => SwHudFsm.GetReadyStateByName(spell + "Spell"));
		iGUIProgressBar mana = Element<iGUIProgressBar>("pgb_NecroManaFill");
		float before = mana.value;
		iGUIContainer button = LgiGUIManager.GetElement<iGUIContainer>("ctn_Spell" + spell, Element<iGUIContainer>("ctn_" + book));
		LgiGUIManager.GetElement<iGUIImage>("img_SpellActive", button).Tap();
		game.Frames(5);
		Assert.False(SwHudFsm.GetReadyStateByName(spell + "Spell"));
		return before - mana.value;
	}

	/// <summary>True when the enemy is on the screen and a finger on it lands on it, not on another one in front.</summary>
	static bool Reachable(SwEnemyFsm enemy)
	{
		Vector3 p = enemy.GetPosition();
		RaycastHit hit;
		return p.x < 230 && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(p.x + 240, p.y + 160, 0)), out hit)
			&& hit.transform.parent == enemy.GetGameObject().transform;
	}

	/// <summary>A finger put down on a world point, moved a step each frame, and lifted.</summary>
	void Fling(Vector3 world, Vector2 step, int moves)
	{
		Vector2 at = new Vector2(world.x + 240, world.y + 160);
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		game.Frames(1);
		for (int i = 0; i < moves; i++)
		{
			at += step;
			Input.SetTouches(new Touch { position = at, deltaPosition = step, phase = TouchPhase.Moved });
			game.Frames(1);
		}
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
		game.Frames(2);
	}

	[Fact]
	public void WavesSpawnFromTheLevelDataAndWalkToTheWall()
	{
		StartLevel(1, popups: true);
		iGUIContainer tip = Element<iGUIContainer>("TipPopup");
		Assert.True(tip.enabled);
		Assert.Equal(SwGameStrings.GetString("PopupL1Body"), LgiGUIManager.GetElement<iGUILabel>("lbl_Description", tip).label.text);
		Assert.Empty(Enemies);

		LgiGUIManager.GetElement<iGUIButton>("btn_Okay", tip).Tap();
		game.RunUntil(() => Enemies.Count > 0);
		// Level 1: two waves of weaponless units, two to a sub-wave, entering past the right edge.
		Assert.Equal(2, Enemies.Count);
		Assert.All(Enemies, e => Assert.True(e.type == SwEnemyType.Weaponless && e.GetPosition().x > 240));
		float startX = Enemies[0].GetPosition().x;
		game.Frames(50);
		Assert.True(Enemies[0].GetPosition().x < startX - 20);

		game.RunUntil(() => SwEnemySpawnerFsm.onlyInstance.IsInAllSpawnedState());
		Assert.Equal(5, Enemies.Count);
		Assert.Equal(1000f, SwGameUtils.LevelEventsInfo.maxHealth);
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.health < 1000f);
		// The first one to arrive stands at the wall's attack line and swings at it.
		SwEnemyFsm first = Enemies.OrderBy(e => e.GetPosition().x).First();
		Assert.InRange(first.GetPosition().x, -45f, -30f);
		Assert.EndsWith("AttackingState", StateOf(first));
		Assert.Equal("LevelScene", Application.loadedLevelName);
	}

	[Fact]
	public void ATapGrabsAndThrowsAnEnemyAndTheKillIsCredited()
	{
		StartLevel(1);
		game.RunUntil(() => Enemies.Any(Reachable));
		SwEnemyFsm enemy = Enemies.First(Reachable);
		float groundY = enemy.GetPosition().y;

		Fling(enemy.GetPosition(), new Vector2(0, 30), 5);
		Assert.EndsWith("InAirState", StateOf(enemy));
		Assert.True(enemy.GetPosition().y > groundY + 100);
		Assert.Equal(0, SwGameUtils.LevelEventsInfo.numKills);

		// It falls back hard enough to die of the throw (crushing a fellow it lands on), and each kill is
		// counted with its credit.
		game.RunUntil(() => enemy.isDying);
		Assert.InRange(SwGameUtils.LevelEventsInfo.numKills, 1, 2);
		Assert.Equal(10 * SwGameUtils.LevelEventsInfo.numKills, SwGameUtils.LevelEventsInfo.killCreditTotal);
		game.RunUntil(() => !Enemies.Contains(enemy));
	}

	/// <summary>A necromancer with the book at level 16, his mana filling at its fastest, a stout wall and archers.</summary>
	void StartWithNecromancer(SwGlobals.Spellbook book)
	{
		StartLevel(16, p => { p.Wizard = true; p.EquippedSpellbook = book; p.NecroWillpowerLevel = 3; p.WallHealthLevel = 4; p.Archers = 5; });
	}

	[Theory]
	[InlineData(SwGlobals.Spellbook.BookOfTheDead)]
	[InlineData(SwGlobals.Spellbook.BookOfIce)]
	[InlineData(SwGlobals.Spellbook.BookOfThunder)]
	[InlineData(SwGlobals.Spellbook.BookOfWind)]
	public void ThePushbackSpellOfEachBookReachesItsEffectAndCostsItsMana(SwGlobals.Spellbook book)
	{
		StartWithNecromancer(book);
		Assert.InRange(CastSpell(book, "Pushback"), 0.39f, 0.41f);
		switch (book)
		{
			case SwGlobals.Spellbook.BookOfTheDead:
				Assert.True(Shows("WallofBone") && SwLevelSceneFsm.blockerIsPresent);
				break;
			case SwGlobals.Spellbook.BookOfIce:
				Assert.True(Shows("IceWall") && Level.iceWallActive);
				break;
			case SwGlobals.Spellbook.BookOfThunder:
				Assert.True(Playing("UpdraftParticles"));
				break;
			case SwGlobals.Spellbook.BookOfWind:
				Assert.True(Playing("WindWallParticles"));
				break;
		}
	}

	[Fact]
	public void TheWallOfBoneCastAgainHoldsItsLine()
	{
		// The wall of bone rises where the scene keeps it; here that is left of centre, its right edge, where it
		// stops the enemies, at x -30.
		StartWithNecromancer(SwGlobals.Spellbook.BookOfTheDead);
		GameObject.Find("WallofBone").transform.position = new Vector3(-70, -60, 0);
		CastSpell(SwGlobals.Spellbook.BookOfTheDead, "Pushback");
		Assert.Equal(-30f, SwLevelSceneFsm.blockerXPosition);

		// It crumbles after three seconds; cast again, it holds the same line.
		game.RunUntil(() => !SwLevelSceneFsm.blockerIsPresent);
		CastSpell(SwGlobals.Spellbook.BookOfTheDead, "Pushback");
		Assert.True(Shows("WallofBone") && SwLevelSceneFsm.blockerIsPresent);
		Assert.Equal(-30f, SwLevelSceneFsm.blockerXPosition);
	}

	[Fact]
	public void TheBoltOrbDraggedOntoAnEnemyStrikesItAndCostsItsMana()
	{
		StartWithNecromancer(SwGlobals.Spellbook.BookOfTheDead);
		Vector2 orb = new Vector2(SwNecroBoltFsm.ORB_HOME_X + 240, SwNecroBoltFsm.ORB_HOME_Y + 160);

		// Let go above the cast line, the orb flies back and waits by the tower again.
		game.RunUntil(() => StateOf(SwNecroBoltFsm.onlyInstance).EndsWith("IdleState"));
		Input.SetTouches(new Touch { position = orb, phase = TouchPhase.Began });
		game.Frames(1);
		Input.SetTouches(new Touch { position = orb - new Vector2(0, 50), phase = TouchPhase.Moved });
		game.Frames(2);
		Input.SetTouches();
		game.Frames(1);
		Assert.EndsWith("ReturningState", StateOf(SwNecroBoltFsm.onlyInstance));

		game.RunUntil(() => StateOf(SwNecroBoltFsm.onlyInstance).EndsWith("IdleState") && Enemies.Any(e => e.type != SwEnemyType.Flamer && e.GetPosition().x < 200));
		SwEnemyFsm target = Enemies.First(e => e.type != SwEnemyType.Flamer && e.GetPosition().x < 200);
		float mana = Element<iGUIProgressBar>("pgb_NecroManaFill").value;

		// The finger takes the orb down past the cast line onto the enemy.
		Input.SetTouches(new Touch { position = orb, phase = TouchPhase.Began });
		game.Frames(1);
		Input.SetTouches(new Touch { position = new Vector2(target.GetPosition().x + 240, 160 + SwNecroBoltFsm.ORB_Y_CAST - 5), phase = TouchPhase.Moved });
		game.Frames(5);
		Input.SetTouches();
		Assert.True(target.isDead);
		Assert.Contains(GameObject.Find("LightningPool").GetComponentsInChildren<LineRenderer>(), r => r.enabled);
		Assert.InRange(mana - Element<iGUIProgressBar>("pgb_NecroManaFill").value, 0.59f, 0.61f);
		Assert.False(SwHudFsm.GetReadyStateByName("BoltSpell"));
	}

	[Theory]
	[InlineData(SwGlobals.Spellbook.BookOfTheDead)]
	[InlineData(SwGlobals.Spellbook.BookOfIce)]
	[InlineData(SwGlobals.Spellbook.BookOfThunder)]
	[InlineData(SwGlobals.Spellbook.BookOfWind)]
	public void TheUltimateSpellOfEachBookReachesItsEffectAndCostsItsMana(SwGlobals.Spellbook book)
	{
		StartWithNecromancer(book);
		game.RunUntil(() => Enemies.Count > 0 && SwHudFsm.GetReadyStateByName("UltimateSpell"));
		int enemies = Enemies.Count;
		Assert.InRange(CastSpell(book, "Ultimate"), 0.99f, 1.01f);
		switch (book)
		{
			case SwGlobals.Spellbook.BookOfTheDead:
				Assert.True(Playing("PlagueEffectParticles"));
				break;
			case SwGlobals.Spellbook.BookOfIce:
				Assert.True(Shows("HailStormSheet") && Playing("BlizzardEffectParticles") && Level.hailStormActive);
				break;
			case SwGlobals.Spellbook.BookOfThunder:
				// The chain picks its targets without taking them off the field.
				Assert.True(Enemies.Count == enemies && Playing("ChainLightning"));
				break;
			case SwGlobals.Spellbook.BookOfWind:
				Assert.True(Playing("ChainLightning"));
				break;
		}
	}

	/// <summary>Level 16 with every lab and boneyard power bought, 20 souls, five archers and a stout wall.</summary>
	void StartWithPowers(Action<SwDataPlayer> more = null)
	{
		StartLevel(16, p =>
		{
			p.Souls = 20;
			p.Archers = 5;
			p.WallHealthLevel = 4;
			p.BoneyardPukeUnlocked = true;
			p.LabGhouglueLevel = 1;
			p.LabSoulbombLevel = 1;
			p.LabSoulstormUnlocked = true;
			if (more != null) more(p);
		});
	}

	static int Souls { get { return SwGameUtils.LevelEventsInfo.currentSouls; } }

	static void TapPower(string power) { Element<iGUIImage>("img_Power" + power + "Avail").Tap(); }

	[Fact]
	public void TheReaperIsSummonedForFiveSoulsAndCutsDownEnemies()
	{
		StartWithPowers(p => p.Archers = 0);
		Assert.Equal("20/25", Element<iGUILabel>("lbl_SoulCount").label.text);
		TapPower("Reaper");
		game.Frames(2);
		Assert.Equal(15, Souls);
		Assert.Equal("15/25", Element<iGUILabel>("lbl_SoulCount").label.text);
		Assert.NotNull(GameObject.Find("ReaperParent/SW_Sprite_Reaper(Clone)"));
		Assert.True(SwLevelSceneFsm.blockerIsPresent);
		// With no archers on the wall, it is the reaper walking out that cuts the first ones down.
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.numKills > 0);
	}

	[Fact]
	public void TheArchersPukeForFiveSoulsOnTheEnemiesBeforeTheWall()
	{
		StartWithPowers();
		game.RunUntil(() => Enemies.Any(e => e.GetPosition().x < 0));
		TapPower("Puke");
		game.Frames(2);
		Assert.Equal(15, Souls);
		Assert.True(Playing("ZombiePukeParticles"));
	}

	[Fact]
	public void TheSkeletonCrewMendsTheWallForFiveSouls()
	{
		StartWithPowers();
		float health = SwGameUtils.LevelEventsInfo.health;
		TapPower("SkelCrew");
		game.Frames(50);
		Assert.Equal(15, Souls);
		// Level 1 glue mends 30 a second, for five seconds; no enemy has reached the wall yet.
		Assert.InRange(SwGameUtils.LevelEventsInfo.health - health, 28f, 32f);
		game.Frames(250);
		Assert.InRange(SwGameUtils.LevelEventsInfo.health - health, 148f, 153f);
	}

	[Fact]
	public void TheSoulBombIsReleasedForItsSoulsAndBlowsUpOnTheSecondTap()
	{
		StartWithPowers(p => p.Archers = 0);
		game.RunUntil(() => Enemies.Any(e => e.GetPosition().x < 150));
		TapPower("Soulbomb");
		game.Frames(2);
		Assert.Equal(20 - SwGameUtils.curSoulBombSoulCost, Souls);
		Assert.Equal(5, SwGameUtils.curSoulBombSoulCost);

		// The first bomb of the game stops play to tell how it is set off.
		iGUIContainer info = Element<iGUIContainer>("InfoPopup");
		Assert.True(LgCore.IsPaused() && info.enabled);
		LgiGUIManager.GetElement<iGUIButton>("btn_Okay", info).Tap();
		game.Frames(2);
		Assert.False(LgCore.IsPaused());

		Transform bomb = GameObject.Find("AnimationParent/SoulBomb(Clone)").transform;
		SwEnemyFsm target = Enemies.First(e => e.GetPosition().x < 150);
		game.RunUntil(() => Math.Abs(bomb.position.x - target.GetPosition().x) < 20);
		TapPower("Soulbomb");
		game.Frames(3);
		Assert.True(target.isDead);
		Assert.Equal(15, Souls);
	}

	[Fact]
	public void TheSoulStormStrikesTheWholeFieldOnceAndItsShardsMakeSouls()
	{
		StartWithPowers(p => p.Archers = 0);
		game.RunUntil(() => Enemies.Count >= 4);
		TapPower("Soulstorm");
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.numKills >= 3);
		Assert.Equal(20, Souls);
		Assert.False(Element<iGUIImage>("img_PowerSoulstormAvail").enabled);

		// Each dead enemy leaves a soul shard rising from where it fell; three tapped shards make one soul.
		game.Frames(25);
		Transform[] shards = GameObject.Find("SoulShardPool").transform.Cast<Transform>().Where(t => t.localPosition != Vector3.zero).ToArray();
		Assert.True(shards.Length >= 3);
		foreach (Transform shard in shards.Take(3))
		{
			Input.SetTouches(new Touch { position = new Vector2(shard.position.x + 240, shard.position.y + 160), phase = TouchPhase.Began });
			game.Frames(1);
			Input.SetTouches();
			game.Frames(1);
		}
		Assert.Equal(21, Souls);
	}

	/// <summary>True while one of the pool's projectiles is away from its parking place.</summary>
	static bool InFlight(string pool)
	{
		return GameObject.Find(pool).transform.Cast<Transform>().Any(t => t.localPosition != Vector3.zero);
	}

	[Fact]
	public void TheGiftButtonFiresItsGiftOnce()
	{
		StartWithPowers(p => p.CurrentGift = SwPrizeWheelSceneFsm.GiftType.GIFT_BLOOD_BATH);
		Element<iGUIImage>("img_Gift").Tap();
		game.Frames(2);
		Assert.True(Level.soulVoidActive && Shows("AutumnSky") && SwGameUtils.LevelEventsInfo.anySpecialUsed);
		Assert.False(Element<iGUIContainer>("ctn_GiftButton").enabled);

		// While the soul void lasts, powers cost nothing.
		TapPower("Reaper");
		game.Frames(2);
		Assert.Equal(20, Souls);
	}

	[Fact]
	public void ArchersAndTheGiantFightFromTheWall()
	{
		StartLevel(20, p => { p.Archers = 3; p.WallHealthLevel = 4; }, setUpSettings: s => s.GiantCliffUnlocked = true);
		Assert.Equal(3, GameObject.Find("ZombieArcherParent").transform.childCount);
		Assert.NotNull(GameObject.Find("GiantParent/SW_Sprite_Giant(Clone)"));
		game.RunUntil(() => InFlight("ArrowPool"));
		game.RunUntil(() => InFlight("RockPool"));
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.numKills > 0);
	}

	[Fact]
	public void TheArchersShareOnePoolOfHealthThatIsFullAgainAfterEachDeath()
	{
		StartLevel(1, p => p.Archers = 5);
		for (int punch = 0; punch < 3; punch++) SwZombieManagerFsm.ReduceArcherHPWithValue(100); // a wall punch's damage
		Assert.Equal(4, SwGameUtils.LevelEventsInfo.currentZombies);
		Assert.Equal(1, SwGameUtils.LevelEventsInfo.zombiesKilled);
	}

	[Fact]
	public void TheWallTakesDamageAndShowsIt()
	{
		StartLevel(1);
		Material front = GameObject.Find("WallFront").GetComponent<MeshRenderer>().material;
		Assert.Equal("wall_level1b_tex", front.mainTexture.name);
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.health < 1000f);
		Assert.Equal(1f - SwGameUtils.LevelEventsInfo.health / 1000f, Element<iGUIImage>("img_HealthIndicator").positionAndSize.width, 3);
		game.RunUntil(() => Element<iGUIImage>("img_HealthTowers").image != null);
		Assert.Equal("wall_level1_hit_tex", Element<iGUIImage>("img_HealthTowers").image.name);

		// Below three quarters of its health the wall shows its first damage.
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.health < 750f);
		game.Frames(2);
		Assert.Equal("wall_level1bdamage1_tex", front.mainTexture.name);
	}

	[Theory]
	[InlineData(1, "WarReportScene", false)]
	[InlineData(19, "PrizeWheelScene", true)]
	public void WinningFliesTheCastleAwayAndLoadsTheSpoils(int level, string spoils, bool tapDuringTheFlight)
	{
		// Five archers with flaming arrows drawn at the fastest, on the strongest wall, win it alone.
		StartLevel(level, p => { p.Archers = 5; p.BoneyardDrawspeedLevel = 3; p.WallHealthLevel = 5; },
			setUpSettings: s => s.BoneyardFlamingArrowsUnlocked = true);
		game.RunUntil(() => InState("EndGameAnimState"), 20000);
		Assert.True(SwGameUtils.LevelEventsInfo.health > 1000f);
		Assert.True(SwEnemySpawnerFsm.onlyInstance.IsInAllSpawnedState());
		Assert.Empty(Enemies);
		Assert.True(SwLevelSceneFsm.endOfLevel);

		if (tapDuringTheFlight)
		{
			game.Frames(20);
			Input.SetTouches(new Touch { position = new Vector2(240, 160), phase = TouchPhase.Began });
		}
		else
		{
			game.RunUntil(() => InState("VictoryState"));
			Assert.True(SwFlyingCastleFsm.onlyInstance.completed);
			Assert.True(Element<iGUIContainer>("ctn_Victory").enabled);
		}
		game.RunUntil(() => Application.loadedLevelName == spoils);
	}

	[Fact]
	public void LosingTheWallOffersARebuildFromTheSave()
	{
		StartLevel(5);
		SwDataPlayer playing = SwGameInstance.player;
		Assert.True(playing.labAvailable);
		game.RunUntil(() => InState("DefeatState"), 10000);
		Assert.True(SwGameUtils.LevelEventsInfo.health <= 0);
		iGUIContainer defeat = Element<iGUIContainer>("ctn_Defeat");
		Assert.True(defeat.enabled);
		iGUIButton rebuild = LgiGUIManager.GetElement<iGUIButton>("btn_Rebuild", defeat);
		Assert.True(rebuild.enabled);

		rebuild.Tap();
		game.Frames(2);
		Assert.Equal("CampaignMenuScene", Application.loadedLevelName);
		// The player is read again from the slot as it was saved before the battle.
		Assert.NotSame(playing, SwGameInstance.player);
		Assert.Equal(5, SwGameInstance.player.CurrentLevel);
		Assert.False(SwGameInstance.player.labAvailable);
	}

	[Fact]
	public void PauseStopsTheBattleUntilResumed()
	{
		StartLevel(1);
		game.RunUntil(() => Enemies.Count > 0 && Enemies[0].GetPosition().x < 240);
		SwEnemyFsm enemy = Enemies[0];

		Element<iGUIButton>("btn_Pause").Tap();
		game.Frames(2);
		Assert.True(LgCore.IsPaused() && Element<iGUIContainer>("PausePopup").enabled);
		Vector3 at = enemy.GetPosition();
		game.Frames(100);
		Assert.Equal(at, enemy.GetPosition());

		LgiGUIManager.GetElement<iGUIButton>("btn_Resume", Element<iGUIContainer>("PausePopup")).Tap();
		game.Frames(10);
		Assert.False(LgCore.IsPaused() || Element<iGUIContainer>("PausePopup").enabled);
		Assert.True(enemy.GetPosition().x < at.x);

		// The device sending the game to the background pauses it as well.
		PlayerLoop.Pause(true);
		game.Frames(2);
		Assert.True(LgCore.IsPaused() && InState("PausedState"));
	}

	// ------------------------------------------------------------------
	// The rules the battle rests on
	// ------------------------------------------------------------------

	[Theory]
	[InlineData(SwGlobals.LevelDifficulty.Easy, 1, 10.075f)]
	[InlineData(SwGlobals.LevelDifficulty.Medium, 1, 10.2f)]
	[InlineData(SwGlobals.LevelDifficulty.Hard, 1, 10.45f)]
	[InlineData(SwGlobals.LevelDifficulty.Medium, 3, 10.6f)]
	public void EnemiesHitHarderWithTheDifficultyAndTheLevel(SwGlobals.LevelDifficulty difficulty, int level, float blow)
	{
		// A weaponless unit's blow is 10, plus the difficulty's damage factor times its level multiplier per level.
		StartLevel(level, p => p.Difficulty = difficulty);
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.health < 1000f);
		float lost = 1000f - SwGameUtils.LevelEventsInfo.health;
		Assert.True(Math.Abs(lost - blow) < 0.01f || Math.Abs(lost - 2 * blow) < 0.01f, "lost " + lost);
	}

	[Fact]
	public void AHammerSwingsAtTheWallOnceEveryTwoSeconds()
	{
		// Level 17 opens with two hammers among weaponless units and spearmen; the archers thin out the quick
		// ones while the hammers plod up. A hammer's blow is over 100, far above the others', and it waits its
		// swing delay of two seconds before each one.
		StartLevel(17, p => { p.Archers = 5; p.WallHealthLevel = 5; });
		game.RunUntil(() => Enemies.Any(e => e.type == SwEnemyType.Hammer && StateOf(e).EndsWith("AttackingState")));
		float arrived = Time.time, health = SwGameUtils.LevelEventsInfo.health;
		List<float> blows = new List<float>();
		game.RunUntil(() =>
		{
			if (health - SwGameUtils.LevelEventsInfo.health > 100f) blows.Add(Time.time - arrived);
			health = SwGameUtils.LevelEventsInfo.health;
			return blows.Count == 2;
		}, 300);
		Assert.InRange(blows[0], 1.98f, 2.04f);
		Assert.InRange(blows[1], 3.98f, 4.04f);
	}

	/// <summary>Takes an enemy up by a finger and lets it go, without a swing, above the world point.</summary>
	void Drop(SwEnemyFsm enemy, float x)
	{
		Vector3 from = enemy.GetPosition();
		Input.SetTouches(new Touch { position = new Vector2(from.x + 240, from.y + 160), phase = TouchPhase.Began });
		game.Frames(1);
		Input.SetTouches(new Touch { position = new Vector2(x + 240, from.y + 200), phase = TouchPhase.Moved });
		game.Frames(2);
		Input.SetTouches(new Touch { position = new Vector2(x + 240, from.y + 200), phase = TouchPhase.Ended });
		game.Frames(2);
	}

	[Fact]
	public void TheSoulPitTakesAsManyAtOnceAsItIsWideAndHoldsAsManySoulsAsItIsDeep()
	{
		// Unupgraded, the pit is two enemies wide and 25 souls deep; it sits at x 60..140.
		StartLevel(3, p => p.Souls = 22);
		game.RunUntil(() => SwEnemySpawnerFsm.onlyInstance.IsInAllSpawnedState() && Enemies.Count(Reachable) >= 3);
		SwEnemyFsm[] three = Enemies.Where(Reachable).Take(3).ToArray();
		foreach (SwEnemyFsm enemy in three) Drop(enemy, 100);
		game.Frames(30);
		Assert.EndsWith("CaptureState", StateOf(three[0]));
		Assert.EndsWith("CaptureState", StateOf(three[1]));
		Assert.DoesNotContain("Capture", StateOf(three[2]));

		game.RunUntil(() => SwGameUtils.LevelEventsInfo.numSoulCaps == 2);
		Assert.Equal(24, Souls);
		Assert.Equal("24/25", Element<iGUILabel>("lbl_SoulCount").label.text);

		// One more soul fills it; the next enemy dropped in is refused and the soul count flashes red.
		game.RunUntil(() => Enemies.Any(e => Reachable(e) && StateOf(e).EndsWith("ChargingState")));
		SwEnemyFsm fourth = Enemies.First(e => Reachable(e) && StateOf(e).EndsWith("ChargingState"));
		Drop(fourth, 100);
		game.RunUntil(() => SwGameUtils.LevelEventsInfo.numSoulCaps == 3);
		Assert.Equal(25, Souls);
		game.RunUntil(() => Enemies.Any(e => Reachable(e) && StateOf(e).EndsWith("ChargingState")));
		SwEnemyFsm fifth = Enemies.First(e => Reachable(e) && StateOf(e).EndsWith("ChargingState"));
		Drop(fifth, 100);
		game.Frames(30);
		Assert.DoesNotContain("Capture", StateOf(fifth));
		Assert.Equal(25, Souls);
		Assert.Equal(new Color(1, 0, 0, 1), Element<iGUILabel>("lbl_SoulCount").color);
	}

	[Fact]
	public void WavesComeAfterTheirPaddingAndSubWavesAfterTheirInterval()
	{
		// Level 1: wave 1 is one sub-wave of 2; wave 2 comes 5 s of padding plus wave 1's 2 s interval later,
		// as 2 then 1 two seconds apart.
		StartLevel(1);
		List<float> times = new List<float>();
		List<int> counts = new List<int>();
		int spawned = 0;
		while (!SwEnemySpawnerFsm.onlyInstance.IsInAllSpawnedState() || spawned < 5)
		{
			int now = Enemies.Count;
			if (now != spawned)
			{
				times.Add(Time.time);
				counts.Add(now - spawned);
				spawned = now;
			}
			game.Frames(1);
			Assert.True(times.Count == 0 || Time.time - times[0] < 30f);
		}
		Assert.Equal(new[] { 2, 2, 1 }, counts);
		Assert.InRange(times[1] - times[0], 7f, 7.1f);
		Assert.InRange(times[2] - times[1], 2f, 2.1f);
	}

	[Fact]
	public void TheArcherDamageGiftTriplesTheArrowsItLooses()
	{
		// One archer's arrow does 49; a level 1 weaponless unit has 104 health, so only a tripled arrow kills.
		StartLevel(1, p => { p.Archers = 1; p.CurrentGift = SwPrizeWheelSceneFsm.GiftType.GIFT_ARCHER_DAMAGE_ONE_HUNDRED; });
		Element<iGUIImage>("img_Gift").Tap();
		game.RunUntil(() => InFlight("DoubleArrowDamagePool"));
		game.Frames(20);
		Assert.Equal(1, SwGameUtils.LevelEventsInfo.numKills);
	}

	[Fact]
	public void TheGiantsBackSetsThePaceOfItsThrows()
	{
		// Back strength level 0 rests the giant 6 s between throws; its arm is at level 3.
		StartLevel(20, p => { p.GiantArmStrengthLevel = 3; p.Archers = 5; p.WallHealthLevel = 4; }, setUpSettings: s => s.GiantCliffUnlocked = true);
		Transform[] rocks = GameObject.Find("RockPool").transform.Cast<Transform>().ToArray();
		List<float> throws = new List<float>();
		bool[] flying = new bool[rocks.Length];
		game.RunUntil(() =>
		{
			for (int i = 0; i < rocks.Length; i++)
			{
				bool now = rocks[i].localPosition != Vector3.zero;
				if (now && !flying[i]) throws.Add(Time.time);
				flying[i] = now;
			}
			return throws.Count == 3;
		});
		Assert.InRange(throws[1] - throws[0], 6f, 7.5f);
		Assert.InRange(throws[2] - throws[1], 6f, 7.5f);
	}

	[Fact]
	public void AnEnemyBackFromThePoolTakesItsFullCountOfThrows()
	{
		// Axemen die on their second hard landing. The first one killed goes back to the pool and is the
		// next axeman to march in; it must again survive its first landing.
		StartLevel(7);
		game.RunUntil(() => Enemies.Any(e => e.type == SwEnemyType.Axeman && Reachable(e)));
		SwEnemyFsm axeman = Enemies.First(e => e.type == SwEnemyType.Axeman && Reachable(e));
		Fling(axeman.GetPosition(), new Vector2(0, 30), 5);
		game.RunUntil(() => StateOf(axeman).EndsWith("ChargingState") && Reachable(axeman));
		Fling(axeman.GetPosition(), new Vector2(0, 30), 5);
		game.RunUntil(() => axeman.isDying);
		game.RunUntil(() => !Enemies.Contains(axeman));

		game.RunUntil(() => Enemies.Contains(axeman) && Reachable(axeman));
		Fling(axeman.GetPosition(), new Vector2(0, 30), 5);
		game.RunUntil(() => !StateOf(axeman).EndsWith("InAirState"));
		Assert.EndsWith("RecoveringState", StateOf(axeman));
		Assert.False(axeman.isDying);
	}

	[Fact]
	public void AFlamerBackFromThePoolComesWithAFullTank()
	{
		// A flamer burns the wall until its fuel is spent, then walks on towards it to blow up. Thrown to its
		// death then, it goes back to the pool and is the next flamer to march in: it must stop to burn the
		// wall again.
		StartLevel(12, p => p.WallHealthLevel = 4);
		Func<SwEnemyFsm, bool> burntOut = e => e.type == SwEnemyType.Flamer && e.GetPosition().x < 70 && StateOf(e).EndsWith("ChargingState") && Reachable(e);
		game.RunUntil(() => Enemies.Any(burntOut));
		SwEnemyFsm flamer = Enemies.First(burntOut);
		Fling(flamer.GetPosition(), new Vector2(0, 30), 5);
		game.RunUntil(() => !Enemies.Contains(flamer));

		game.RunUntil(() => Enemies.Contains(flamer) && StateOf(flamer).EndsWith("ChargingState"));
		game.RunUntil(() => !StateOf(flamer).EndsWith("ChargingState"));
		Assert.EndsWith("AttackingState", StateOf(flamer));
	}

	[Fact]
	public void TheWallsAutoDefenceWaitsOutAPauseAndFiresAgainOnResume()
	{
		// At wall level 5 the wall fires by itself every 30 s of play; a pause holds it and resuming carries on.
		StartLevel(1, p => p.WallHealthLevel = 5);
		Element<iGUIButton>("btn_Pause").Tap();
		game.Frames(1600);
		Assert.False(Playing("WallAutoDefenseParticles"));
		LgiGUIManager.GetElement<iGUIButton>("btn_Resume", Element<iGUIContainer>("PausePopup")).Tap();
		game.RunUntil(() => Playing("WallAutoDefenseParticles"), 1700);
	}

	[Fact]
	public void TheTitansBombsRollToTheWallAndBlowUpThereThrowAfterThrow()
	{
		// With no defences every bomb flies onto the field, lands, rolls left and blows up at x -60 for the
		// damage the titan gives it; a bomb back from the pool is thrown again and does the same.
		StartLevel(60, p => p.WallHealthLevel = 4);
		Transform[] bombs = GameObject.Find("JunkTitanBombPool").transform.Cast<Transform>().ToArray();
		bool[] thrown = bombs.Select(b => b.gameObject.activeSelf).ToArray();
		int[] blasts = new int[bombs.Length];
		float health = SwGameUtils.LevelEventsInfo.health;
		game.RunUntil(() =>
		{
			for (int i = 0; i < bombs.Length; i++)
			{
				if (thrown[i] && !bombs[i].gameObject.activeSelf)
				{
					Assert.InRange(bombs[i].position.x, -61f, -60f);
					Assert.Equal(-SwEnemyJunkTitanFsm.GetProjectileDamage(), health - SwGameUtils.LevelEventsInfo.health, 3);
					blasts[i]++;
				}
				thrown[i] = bombs[i].gameObject.activeSelf;
				if (thrown[i]) Assert.True(bombs[i].position.x > -250f, "bomb " + i + " left the field at " + bombs[i].position);
			}
			health = SwGameUtils.LevelEventsInfo.health;
			return blasts.Any(n => n == 2);
		}, 1000);
	}
}

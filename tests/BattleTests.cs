using System;
using System.Collections.Generic;
using System.Linq;
using EvbeNia;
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

	static GameObject Shown(string name, Transform parent = null)
	{
		GameObject go = Obj(name, parent);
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
		GameObject plane = Obj("SimplePlane", null, far, far);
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
	void StartLevel(int level, Action<SwDataPlayer> setUp = null, bool popups = false)
	{
		Screen.width = 480;
		Screen.height = 320;
		UnityEngine.Random.seed = 1;
		game.BootToIdle(h => PlayerLoop.SceneContents["LevelScene"] = BuildLevelScene);
		SwGameInstance.settings.Popups = popups;
		SwGameInstance.InitPlayer(0);
		SwGameInstance.player.CurrentLevel = level;
		if (setUp != null) setUp(SwGameInstance.player);
		SwGameInstance.SavePlayer();
		LgCore.LoadLevel("LevelScene");
		game.RunUntil(() => SwLevelSceneFsm.onlyInstance != null && InState(popups ? "PreGameHelpState" : "MainGameState"));
	}

	static SwLevelSceneFsm Level { get { return SwLevelSceneFsm.onlyInstance; } }
	static bool InState(string state) { return (Level.GetCurrentStateName() ?? "").EndsWith(state); }
	static List<SwEnemyFsm> Enemies { get { return SwEnemySpawnerFsm.onlyInstance.GetActiveEnemies(); } }

	static T Element<T>(string name) where T : Component { return LgiGUIManager.GetElement<T>(name); }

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
		Assert.EndsWith("AttackingState", first.GetCurrentStateName());
		Assert.Equal("LevelScene", Application.loadedLevelName);
	}

	[Fact]
	public void ATapGrabsAndThrowsAnEnemyAndTheKillIsCredited()
	{
		StartLevel(1);
		game.RunUntil(() => Enemies.Count > 0 && Enemies[0].GetPosition().x < 200);
		SwEnemyFsm enemy = Enemies[0];
		float groundY = enemy.GetPosition().y;

		Fling(enemy.GetPosition(), new Vector2(0, 30), 5);
		Assert.EndsWith("InAirState", enemy.GetCurrentStateName());
		Assert.True(enemy.GetPosition().y > groundY + 100);
		Assert.Equal(0, SwGameUtils.LevelEventsInfo.numKills);

		// It falls back hard enough to die of the throw (crushing a fellow it lands on), and each kill is
		// counted with its credit.
		game.RunUntil(() => enemy.isDying);
		Assert.InRange(SwGameUtils.LevelEventsInfo.numKills, 1, 2);
		Assert.Equal(10 * SwGameUtils.LevelEventsInfo.numKills, SwGameUtils.LevelEventsInfo.killCreditTotal);
		game.RunUntil(() => !Enemies.Contains(enemy));
	}
}

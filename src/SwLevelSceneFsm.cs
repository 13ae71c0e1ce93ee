/*
 * Runs one level scene as a state machine, with the level's managers, power timers and blockers
 * owned by a single static instance. The constructor stores that instance and builds the states
 * and most managers. Start reads the upgrade JSON and builds the upgrade-dependent managers, then
 * enters the waiting state; leaving that state calls Init, which starts the subsystems and sets
 * wall health. The pre-game popup leads to the main game state, whose update counts down power
 * timers, pushes enemies, recomputes the front blocker and checks for victory. Static Trigger and
 * Activate methods let other code drive powers and the level end through the stored instance. The
 * level ends through the white-out, end-game animation and victory states or the defeat state,
 * while the pause and soul bomb popup states pause the core and return to the main game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;

public class SwLevelSceneFsm : LgFsm, IProjectileTarget
{
    // WaitingForGreenLightState     Only used until necessary to wait for other managers to come online.
    // MainGameState                 In progress mission state
    // PreGameHelpState              Popup before mission starts, offers help if they want it
    // VictoryState                  Mission won mode.  Display mission over
    // DefeatState
    // EndGameAnimState              The flying castle end game animation thing..
    // PausedState

    private const float BLOCKERX_NULL_START = -240.0f;

    /// <summary>
    /// Assigned by the constructor and cleared by Destroy. Every static Trigger, Activate and
    /// blocker method dereferences it, so calling any of them while no level scene exists throws a
    /// NullReferenceException.
    /// </summary>
    public static SwLevelSceneFsm onlyInstance;

    /// <summary>
    /// Each state object is built once in the constructor and reused by every SwapState, so
    /// per-state fields such as MainGameState's initialized flag keep their values across pauses
    /// and popups.
    /// </summary>
    private WaitingForGreenLightState waitingForGreenLightState;
    private MainGameState mainGameState;
    private PreGameHelpState preGameHelpState;
    private VictoryState victoryState;
    private DefeatState defeatState;
    private EndGameAnimState endGameAnimState;
    private PausedState pausedState;
    private SoulBombPopupPausedState sbPopupPausedState;
    private WhiteOutState whiteOutState;

    private SwAnimationManager animationManager;

    private SwEnemySpawnerFsm enemySpawner;
    private SwEnemyManager enemyManager;

    private SwHudFsm HUDFsm;
    private SwWallDamageFsm wallDamageFsm;

    private SwSkyFsm skyFsm;

    private SwFlyingCastleFsm flyingCastleFsm;
    private SwLightningManagerFsm lightningFsm;

    private SwProjectileManager projectileManager;

    private SwParticlePoolHolder particleHolder;

    /// <summary>
    /// Static so that GetSoulpitPosition and IsOverSoulpit can work without an instance; the
    /// constructor assigns it from the scene object named "SoulPit".
    /// </summary>
    private static Transform soulPitTransform;

    private SwSoulHarvestFsm soulHarvestFsm;

    private SwTouchManagerFsm touchManager;
    private SwZombieManagerFsm zombieManager;
    private SwNecroFsm necroManager;
    private SwNecroBoltFsm necroBoltFsm;
    private SwNecroPlagueFsm necroPlagueFsm;
    private SwNecroHailStormFsm necroHailFsm;

    private SwReaperFsm reaperManager;
    private SwGiantFsm giantManager;

    private SwPowerGhouGlueFsm ghouGlue;
    private SwPowerSoulBombFsm soulBomb;

    private SwWallAutoDefenseFsm wadFsm;

    private SwDemonSpawnFsm demonSpawnFsm;
    private SwDemonShieldFsm demonShieldFsm;

    /// <summary>
    /// Filled by LoadUpgradeData in Start. Every lookup keys a table by the player's upgrade level
    /// turned into a string, so it must be loaded before Start or Init builds anything that reads
    /// it.
    /// </summary>
    private SwUpgradesConfigHash.UpgradesConfigHash upgradeHash;

    /// <summary>
    /// Together with iceWallFadeTime, this sets the ice wall's alpha curve in
    /// MainGameState.DoUpdate, as well as how long the wall lasts.
    /// </summary>
    private const float iceWallDuration = 8.0f;
    private const float iceWallFadeTime = 2.0f;

    // Used in SoulEssenceBonusData.cs
    public static int numEnemiesInSoulPit;
    /// <summary>
    /// Set true by TriggerVictory, TriggerDefeat and JunkTitanDead, and reset to false in Start,
    /// because static fields outlive a scene.
    /// </summary>
    public static bool endOfLevel;

    // Upgrade value for use in Soulpit.cs
    public static int SoulpitDepthFromUpgrade;
    public static int SoulpitWidthFromUpgrade;

    /// <summary>
    /// Gates the per-frame UpdateBlockers call. It is set by AddBlocker and cleared only when
    /// RemoveBlocker empties the list.
    /// </summary>
    public static bool blockerIsPresent;
    /// <summary>
    /// The x of the front (rightmost accepted) blocker, or BLOCKERX_NULL_START (-240) when there is
    /// none; -240 lies outside the (-50, 250) range that SetBlockerXPosition accepts.
    /// </summary>
    public static float blockerXPosition;

    /// <summary>
    /// Each timed power pairs a flag with a countdown in seconds. An Activate method sets both, and
    /// MainGameState.DoUpdate subtracts the frame delta and clears the flag once the timer drops
    /// below zero.
    /// </summary>
    public bool hailStormActive;
    private float hailStormTimer;

    public bool flickAnythingActive;
    private float flickAnythingTimer;

    public bool soulVoidActive;
    private float soulVoidTimer;

    public bool wallInvulnerabilityActive;
    private float wallInvulnerabilityTimer;

    public bool infiniteManaActive;
    private float infiniteManaTimer;

    public bool doubleArcherDamageActive;
    private float doubleArcherDamageTimer;

    /// <summary>
    /// These two timers have no flag; their effect runs in DoUpdate for as long as the value stays
    /// above zero.
    /// </summary>
    private float windWallTimer;
    private float updraftTimer;

    /// <summary>
    /// Unlike the sibling flags this one is static, so it can be read without the instance; the
    /// constructor resets it for each scene.
    /// </summary>
    public static bool bombArrowsActive;
    private float bombArrowsTimer;

    /// <summary>
    /// The bone wall has no timer; it stays active until RemoveWallOfBone is called.
    /// </summary>
    public bool boneWallActive;
    public bool iceWallActive;
    private float iceWallTimer;

    private MeshRenderer iceWallRenderer;
    private MeshRenderer boneWallRenderer;

    /// <summary>
    /// Keyed by the name passed to AddBlocker. Dictionary.Add throws ArgumentException if a name is
    /// added twice without removal.
    /// </summary>
    private Dictionary<string, IBlocker> blockerList;
    /// <summary>
    /// Assigned only by UpdateBlockers, so it stays null after AddBlocker until the next main-game
    /// update runs.
    /// </summary>
    private IBlocker blockerInFront;

    private string buttonPressSFX;

    public SwParticlePoolFsm plagueEffectParticles;
    public SwParticlePoolFsm hailStormEffectParticles;

    public SwParticlePoolFsm mediumBloodEffectParticles;
    public SwParticlePoolFsm highBloodEffectParticles;

    public SwParticlePoolFsm mediumBloodEffectParticlesArrow;
    public SwParticlePoolFsm highBloodEffectParticlesArrow;

    public SwParticlePoolFsm lightningStrikeParticles;

    /// <summary>
    /// Raised by TriggerSoulBomb the first time the bomb is used; MainGameState.DoUpdate consumes
    /// it to open the popup state.
    /// </summary>
    private bool showSoulBombPopup;

    /// <summary>
    ///     The main SwLevelScene startup.  But really goes in order of
    ///     Enter, then Init
    /// </summary>
    public SwLevelSceneFsm() : base("SWLevelScene")
    {
        // A previous scene's instance must have been cleared by Destroy before this constructor
        // runs, or the assert fires.
        LgBaseClass.DebugAssert(onlyInstance == null, "Can only have one instance of SwLevelSceneFsm");

        onlyInstance = this;

        // Each state receives this instance as its parent and casts it back to reach the shared
        // fields.
        mainGameState = new MainGameState(this);
        preGameHelpState = new PreGameHelpState(this);
        victoryState = new VictoryState(this);
        defeatState = new DefeatState(this);
        endGameAnimState = new EndGameAnimState(this);
        waitingForGreenLightState = new WaitingForGreenLightState(this);
        pausedState = new PausedState(this);
        sbPopupPausedState = new SoulBombPopupPausedState(this);
        whiteOutState = new WhiteOutState(this);

        enemyManager = new SwEnemyManager();
        enemySpawner = new SwEnemySpawnerFsm();
        touchManager = new SwTouchManagerFsm();
        reaperManager = new SwReaperFsm();

        skyFsm = new SwSkyFsm();
        flyingCastleFsm = new SwFlyingCastleFsm();
        lightningFsm = new SwLightningManagerFsm();
        demonShieldFsm = new SwDemonShieldFsm();
        demonSpawnFsm = new SwDemonSpawnFsm();
        projectileManager = new SwProjectileManager();
        particleHolder = new SwParticlePoolHolder();
        soulHarvestFsm = new SwSoulHarvestFsm();

        // Availability flags depend only on CurrentLevel and are read later by
        // SetBuildingMaterialsFromUpgradeLevels in Init.
        SetBuildingAvailTogglesbyCurrentLevel();

        soulPitTransform = FindGameObject("SoulPit").transform;

        flickAnythingActive = false;
        flickAnythingTimer = 0;
        soulVoidActive = false;
        soulVoidTimer = 0;
        wallInvulnerabilityActive = false;
        wallInvulnerabilityTimer = 0;
        infiniteManaActive = false;
        infiniteManaTimer = 0;
        doubleArcherDamageActive = false;
        doubleArcherDamageTimer = 0;

        bombArrowsActive = false;
        bombArrowsTimer = 0;

        windWallTimer = 0.0f;
        updraftTimer = 0.0f;

        iceWallActive = false;
        iceWallTimer = 0.0f;

        boneWallActive = false;

        hailStormActive = false;
        hailStormTimer = 0.0f;

        buttonPressSFX = "ButtonPress";

        showSoulBombPopup = false;

        // The pools are only named here; Start binds them to scene effects once the scene is
        // running.
        plagueEffectParticles = new SwParticlePoolFsm("PlagueEffectPool Fsm");
        hailStormEffectParticles = new SwParticlePoolFsm("HailStormEffectPool Fsm");

        mediumBloodEffectParticles = new SwParticlePoolFsm("MediumBloodEffectPool Fsm");
        highBloodEffectParticles = new SwParticlePoolFsm("HighBloodEffectPool Fsm");

        mediumBloodEffectParticlesArrow = new SwParticlePoolFsm("MediumBloodEffectPoolArrow Fsm");
        highBloodEffectParticlesArrow = new SwParticlePoolFsm("HighBloodEffectPoolArrow Fsm");

        lightningStrikeParticles = new SwParticlePoolFsm("ChainLightningEffectPool Fsm");
    }

    public override void Destroy()
    {
        // Clearing the static reference lets the next level scene's constructor pass its
        // single-instance assert.
        onlyInstance = null;
        base.Destroy();
    }

    /// <summary>
    ///     Wait for other managers to come online, when all available jump into Init.
    ///     This is the second part of the entering/setup of SwLevelSceneFsm.  Super
    ///     minimal.
    /// </summary>
    public override void Start()
    {
        base.Start();

        LgiGUIManager.Init(false);
        // Must run before the zombie, necro and giant constructors below, because each of them
        // reads upgradeHash.
        LoadUpgradeData();

        animationManager = new SwAnimationManager();

        // Reads the draw speed for the player's boneyard level (level 2 reads key "2"), along with
        // a sprite tier from CalculateZombieLevelForSprites.
        zombieManager = new SwZombieManagerFsm(
            upgradeHash.Boneyard.Drawspeed.GetProperty(SwGameInstance.player.BoneyardDrawspeedLevel.ToString()).Value,
            CalculateZombieLevelForSprites());

        // The willpower entry supplies two values, Amount and Rate, from the same level key.
        necroManager = new SwNecroFsm(
            upgradeHash.Necrotower.Health.GetProperty(SwGameInstance.player.NecroHealthLevel.ToString()).Value,
            upgradeHash.Necrotower.Intelligence.GetProperty(SwGameInstance.player.NecroIntelligenceLevel.ToString()).Value,
            upgradeHash.Necrotower.Willpower.GetProperty(SwGameInstance.player.NecroWillpowerLevel.ToString()).Amount,
            upgradeHash.Necrotower.Willpower.GetProperty(SwGameInstance.player.NecroWillpowerLevel.ToString()).Rate,
            CalculateNecroLevelForSprites());

        necroBoltFsm = new SwNecroBoltFsm();
        necroPlagueFsm = new SwNecroPlagueFsm();
        necroHailFsm = new SwNecroHailStormFsm();

        giantManager = new SwGiantFsm(
            upgradeHash.Giantscliff.Armstrength.GetProperty(SwGameInstance.player.GiantArmStrengthLevel.ToString()).Value,
            upgradeHash.Giantscliff.Backstrength.GetProperty(SwGameInstance.player.GiantBackStrengthLevel.ToString()).Value,
            SwGameInstance.player.GiantShaleHailUnlocked);

        particleHolder.Init();
        // Publishes the pit depth and width into static fields for code that has no instance
        // reference.
        SetSoulPitValues();

        HUDFsm = new SwHudFsm();
        wallDamageFsm = new SwWallDamageFsm();
        // These statics survive from any earlier level, so they are reset here before any blocker
        // or soul-pit event can arrive.
        numEnemiesInSoulPit = 0;
        blockerIsPresent = false;
        blockerXPosition = BLOCKERX_NULL_START;
        blockerList = new Dictionary<string, IBlocker>();
        endOfLevel = false;

        // Cached so that the ice wall and bone wall powers can toggle visibility and colour
        // without looking the objects up again.
        iceWallRenderer = FindGameObject("IceWall").GetComponent<MeshRenderer>();
        boneWallRenderer = FindGameObject("WallofBone").GetComponent<MeshRenderer>();


        plagueEffectParticles.Start("PlagueEffectParticles", 1, false);
        hailStormEffectParticles.Start("BlizzardEffectParticles", 1, false);

        mediumBloodEffectParticles.Start("MediumBloodEffectParticles", 10, false);
        highBloodEffectParticles.Start("HeavyBloodEffectParticles", 10, false);

        mediumBloodEffectParticlesArrow.Start("MediumBloodEffectParticlesArrow", 5, false);
        highBloodEffectParticlesArrow.Start("HeavyBloodEffectParticlesArrow", 5, false);

        lightningStrikeParticles.Start("ChainLightning", 10, false);

        // Init does not run here; it is deferred until the waiting state exits on the green light.
        SwapState(waitingForGreenLightState);
    }

    public static SwEnemySpawnerFsm GetSpawnerInstance()
    {
        return onlyInstance.enemySpawner;
    }

    /** Returns a ref to the existing SwLevelSceneFsm.  Primarily used for
        getting to enemySpawner
    */

    public static SwLevelSceneFsm GetInstance()
    {
        return onlyInstance;
    }

    public static Vector3 GetSoulpitPosition()
    {
        return soulPitTransform.position;
    }

    /// <summary>
    /// endOfLevel is always set, but the swap to white-out happens only from the main game state,
    /// so calls made during a pause or after the level has ended do not change state.
    /// </summary>
    public static void JunkTitanDead()
    {
        endOfLevel = true;

        if (onlyInstance.CurrentState == onlyInstance.mainGameState)
        {
            onlyInstance.SwapState(onlyInstance.whiteOutState);
        }
    }

    private void LoadUpgradeData()
    {
        EvbeNia.FileIO.LgTxtFileReader upgradeText = new EvbeNia.FileIO.LgTxtFileReader();
        string upgradeTextString = upgradeText.ReadFile("ConfigFiles/MaelnikUpgrades");
        upgradeHash = EvbeNia.LGJSONNODES.SimpleNode.CreateFromJsonString<SwUpgradesConfigHash.UpgradesConfigHash>(upgradeTextString);
    }

    private void SetSoulPitValues()
    {
        // The cast drops any fractional part of the configured value.
        SoulpitDepthFromUpgrade = (int)upgradeHash.Soulpit.Depth.GetProperty(SwGameInstance.player.SoulpitDepthLevel.ToString()).Value;
        SoulpitWidthFromUpgrade = (int)upgradeHash.Soulpit.Width.GetProperty(SwGameInstance.player.SoulpitWidthLevel.ToString()).Value;
    }

    public static void SetBlockerXPosition(float posX)
    {
        // A new x is accepted only if it lies strictly between -50 and 250 and is further right
        // than the stored one. For example, with a stored x of 30, the value 80 is taken and units
        // are slid, 20 is ignored, and 300 only logs a warning.
        if (posX > -50.0f && posX < 250.0f)
        {
            if (posX > blockerXPosition)
            {
                blockerXPosition = posX;
                SlideAllGroundUnitsRightOfBlocker();
            }
        }
        else
        {
            LgBaseClass.DebugLogWarning("WARN: Blocker set in Level may be out of Play Area: " + posX);
        }
    }

    /**
     *  Initialization Function.
     */

    public void Init()
    {
        // Clears per-level counters and the player's action flags before the managers that report
        // into them start.
        SwGameUtils.LevelEventsInfo.ResetLevelInfo();
        SwGameInstance.player.necroActionTaken = false;
        SwGameInstance.player.zombieActionTaken = false;

        HUDFsm.Start();
        // The glue and bomb powers are built here rather than in the constructor, so
        // TriggerGhouGlue and TriggerSoulBomb need Init to have run first.
        ghouGlue = new SwPowerGhouGlueFsm(upgradeHash.Lab.Ghouglue.GetProperty(SwGameInstance.player.LabGhouglueLevel.ToString()).Value);
        soulBomb = new SwPowerSoulBombFsm();

        wallDamageFsm.Start();
        zombieManager.Start();
        // The necro panel starts hidden; MainGameState re-checks it on first entry through
        // CheckActivateNecroPanel.
        SwHudFsm.DisableNecroPanel();
        necroBoltFsm.Start();
        necroPlagueFsm.Start();
        necroHailFsm.Start();
        giantManager.Start();
        soulHarvestFsm.Start();
        demonSpawnFsm.Start();
        lightningFsm.Start();

        // Initialization Function fired from the second part of the READY phase which is
        // just waiting until managers are available
        SwGameUtils.LevelEventsInfo.maxHealth = (int)upgradeHash.Wall.Health.GetProperty((SwGameInstance.player.WallHealthLevel + 1).ToString()).Value;
        // Health starts full at the maximum above, which is read with the key WallHealthLevel + 1
        // (level 0 reads "1"), the same offset the wall material uses.
        SwGameUtils.LevelEventsInfo.health = SwGameUtils.LevelEventsInfo.maxHealth;
        SwWallDamageFsm.UpdateHealthPercentage();
        projectileManager.InitializeProjectiles();

        // At wall level 5 this also creates and starts wadFsm, which MainGameState's enter and
        // exit later restart and stop.
        SetWallMaterialFromUpgradeLevel();
        SetBuildingMaterialsFromUpgradeLevels();
    }

    public override void Stop()
    {
        base.Stop();
    }

    /// <summary>
    /// Shared by EndGameAnimState and DefeatState to clear the battlefield once the level is over.
    /// </summary>
    private void HideBuildingsAndSprites()
    {
        FindGameObject("Boneyard").GetComponent<MeshRenderer>().enabled = false;
        FindGameObject("SoulPit").GetComponent<MeshRenderer>().enabled = false;
        FindGameObject("Cliff").GetComponent<MeshRenderer>().enabled = false;
        FindGameObject("Lab").GetComponent<MeshRenderer>().enabled = false;
        FindGameObject("NecroTower").GetComponent<MeshRenderer>().enabled = false;

        necroManager.Stop();
        necroBoltFsm.Stop();
        giantManager.Stop();
        zombieManager.Stop();
        enemySpawner.Stop();
        projectileManager.UnloadProjectiles();

        SwParticlePoolHolder.onlyInstance.flamerAttackPool.Stop();
        SwParticlePoolHolder.onlyInstance.wallAutoDefensePool.Stop();
        plagueEffectParticles.Stop();
    }

    public SwEnemySpawnerFsm GetEnemySpawner()
    {
        return enemySpawner;
    }

    // Static fire and forget methods
    public static void TriggerZombiePuke(int cost)
    {
        // While soul void is active, powers cost nothing; the puke event fires either way.
        if(!onlyInstance.soulVoidActive)
        {
            SwGameUtils.LevelEventsInfo.DecrimentSouls(cost);
            SwHudFsm.UpdateSoulInfoString();
        }
        SwZombieManagerFsm.TriggerPukeEvent();
    }

    public static void TriggerGhouGlue(int cost)
    {
        // The glue starts before the cost check, so it runs even when no souls are charged.
        onlyInstance.ghouGlue.Start();
        if (!onlyInstance.soulVoidActive)
        {
            SwGameUtils.LevelEventsInfo.DecrimentSouls(cost);
            SwHudFsm.UpdateSoulInfoString();
        }
    }

    public static void TriggerSoulBomb(int cost)
    {
        // If this is the first time the player has used this power, we want to show a popup
        if(SwGameInstance.player.BombTabPopupSeen == false)
        {
            // This only sets a flag. The popup state opens on the next main-game update, after the
            // bomb below has already started.
            onlyInstance.showSoulBombPopup = true;

            SwGameInstance.player.BombTabPopupSeen = true;
        }

        // Works as a two-press power: the first press starts the bomb and charges the cost, and a
        // press while it is still running detonates it without any charge.
        if (!onlyInstance.soulBomb.IsInRunningState())
        {
            onlyInstance.soulBomb.Start();
            if (!onlyInstance.soulVoidActive)
            {
                SwGameUtils.LevelEventsInfo.DecrimentSouls(cost);
                SwHudFsm.UpdateSoulInfoString();
            }
        }
        else
        {
            onlyInstance.soulBomb.DetonateSoulBomb();
        }
    }

    // Turns on the DemonShieldFsm, signalling all to initialize.
    public static void ActivateDemonShield()
    {
        onlyInstance.demonShieldFsm.Start();
    }

    public static void ActivateBombArrows()
    {
        // The volley is triggered immediately so that the bomb arrows take effect at once rather
        // than at the next scheduled volley.
        bombArrowsActive = true;
        SwZombieManagerFsm.TriggerVolleyNow();
        onlyInstance.bombArrowsTimer = 10.0f;
    }

    public static void ActivateFlickAnyting()
    {
        onlyInstance.flickAnythingActive = true;
        onlyInstance.flickAnythingTimer = 10.0f;
    }

    public static void ActivateSoulVoid()
    {
        onlyInstance.soulVoidActive = true;
        onlyInstance.soulVoidTimer = 10.0f;
    }

    // Sets BuildingHealthFsm damage to 0
    public static void ActivateWallInvulnerability()
    {
        onlyInstance.wallInvulnerabilityActive = true;
        onlyInstance.wallInvulnerabilityTimer = 10.0f;
    }

    // Sets DamageControl to apply damage to archers X2
    public static void ActivateDoubleArcherDamage()
    {
        onlyInstance.doubleArcherDamageActive = true;
        SwZombieManagerFsm.TriggerVolleyNow();
        onlyInstance.doubleArcherDamageTimer = 10.0f;
    }

    public static void ActivateHailStorm()
    {
        onlyInstance.hailStormActive = true;
        onlyInstance.hailStormTimer = 7.0f;
    }

    // Kills siege vehicles
    public static void ActivateDestroySiegeEngines()
    {
        // Four enemy types count as siege engines here: Hammer, Cannon, and both Bigstick
        // variants.
        SwEnemySpawnerFsm.DestroyAllEnemiesOfType(SwEnemyType.Hammer);
        SwEnemySpawnerFsm.DestroyAllEnemiesOfType(SwEnemyType.Cannon);
        SwEnemySpawnerFsm.DestroyAllEnemiesOfType(SwEnemyType.BigstickMelee);
        SwEnemySpawnerFsm.DestroyAllEnemiesOfType(SwEnemyType.BigstickRanged);
    }

    // Kills flyers
    public static void ActivateDestroyFlyers()
    {
        SwEnemySpawnerFsm.DestroyAllEnemiesOfType(SwEnemyType.Flyer);
    }

    // Full mana regen for 10 secs
    public static void ActivateInfiniteMana()
    {
        onlyInstance.infiniteManaActive = true;
        onlyInstance.infiniteManaTimer = 10.0f;
        // On expiry, DoUpdate calls TriggerMaelnik(false) and refreshes the power buttons.
        SwNecroFsm.TriggerMaelnik(true);
        SwNecroFsm.SetMaxMana();
    }

    // Pushes all ground units in the center back toward the soulpit,
    // which can be used to get them out of the blocker while it is regenerating, or protect the building
    public static void ActivateWindWall()
    {
        // The push itself happens in DoUpdate for 2.5 seconds; this only starts the timer and
        // plays the effect at a fixed position.
        onlyInstance.windWallTimer = 2.5f;
        SwParticlePoolHolder.onlyInstance.windWallPool.PlayParticleAtPosition(new Vector3(-120.0f, 128.0f, 10.0f));
    }

    // Stops all ground units from moving (except the juggernaut)
    public static void ActivateIceWall()
    {
        onlyInstance.iceWallTimer = iceWallDuration;
        onlyInstance.iceWallActive = true;
        // The wall starts fully transparent; DoUpdate fades it in and out over its eight-second
        // life.
        onlyInstance.iceWallRenderer.material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        onlyInstance.iceWallRenderer.enabled = true;
    }

    public static void ActivateUpdraft()
    {
        onlyInstance.updraftTimer = 2.5f;
        SwParticlePoolHolder.onlyInstance.updraftPool.PlayParticleAtPosition(new Vector3(-25.0f, -100.0f, 0.0f));
    }

    public static void ActivateWallOfBone()
    {
        // Stays active until RemoveWallOfBone is called, since nothing counts it down.
        SwNecroFsm.TriggerBoneWall();
        onlyInstance.boneWallActive = true;
        onlyInstance.boneWallRenderer.enabled = true;
    }

    public static void RemoveWallOfBone()
    {
        onlyInstance.boneWallActive = false;
        onlyInstance.boneWallRenderer.enabled = false;
    }

    public static void SummonReaper(int cost)
    {
        // The reaper starts before the cost check, as with the other paid powers.
        onlyInstance.reaperManager.Start();
        if (!onlyInstance.soulVoidActive)
        {
            SwGameUtils.LevelEventsInfo.DecrimentSouls(cost);
            SwHudFsm.UpdateSoulInfoString();
        }
    }

    private void UpdateBlockers()
    {
        float xPos;
        // Starting from the -240 sentinel, the highest x wins. On a tie, the entry met first in
        // enumeration order is kept, and an empty list leaves -240 with a null front.
        float soonestBlocker = BLOCKERX_NULL_START;
        IBlocker blockerFront = null;

        foreach(var blocker in blockerList)
        {
            xPos = blocker.Value.GetBlockerXPosition();

            if (xPos > soonestBlocker)
            {
                soonestBlocker = xPos;
                blockerFront = blocker.Value;
            }
        }

        // Because SetBlockerXPosition takes only a larger value inside (-50, 250), the stored x
        // changes only when the front lies further right; blockerInFront is assigned either way.
        SetBlockerXPosition(soonestBlocker);
        blockerInFront = blockerFront;
    }

    public static void RemoveBlocker(string name)
    {
        // Removing a name that is not present leaves the list unchanged, and the count check below
        // still runs.
        onlyInstance.blockerList.Remove(name);

        // When the last blocker goes, the sentinel is restored directly. Otherwise the front is
        // recomputed from the remaining entries.
        if (onlyInstance.blockerList.Count == 0)
        {
            blockerIsPresent = false;
            blockerXPosition = BLOCKERX_NULL_START;
        }
        else
        {
            onlyInstance.UpdateBlockers();
        }
    }

    public static void AddBlocker(string name, IBlocker fsm)
    {
        if (!blockerIsPresent)
        {
            blockerIsPresent = true;
        }

        // Throws ArgumentException if the name is already present.
        onlyInstance.blockerList.Add(name, fsm);

        float posX = fsm.GetBlockerXPosition();

        // Only a blocker further right than the current front can move the stored x; a blocker
        // further left is stored but leaves the position unchanged.
        if (posX > blockerXPosition)
        {
            SetBlockerXPosition(posX);
        }
    }

    public static void DamageBlocker(float dmg)
    {
        // The front is null until UpdateBlockers has run, and damage sent before then is dropped.
        if (onlyInstance.blockerInFront != null)
        {
            onlyInstance.blockerInFront.DealDamage(dmg);
        }
    }

    public static void SlideAllGroundUnitsRightOfBlocker()
    {
        List<SwEnemyFsm> enemies = onlyInstance.enemySpawner.GetActiveEnemies();

        foreach (SwEnemyFsm obj in enemies)
        {
            if (obj.type != SwEnemyType.Flyer && obj.IsBlockable())
            {
                // Flyers and units that report themselves as not blockable are never moved. Any
                // other unit strictly left of the blocker x is forced into its blocked state.
                if (obj.GetGameObject().transform.position.x < blockerXPosition)
                {
                    obj.ForceToBlockedState();
                }
            }
        }
    }

    // This is for the LgDebugPlayMyLevel.cs class. We need to know when the levelscene is done starting
    // before we can call a "play" event on the tools, but I wanted to keep this class as internal as possible
    public static bool IsReady()
    {
        bool isReady = false;

        // Ready means the scene exists and is still waiting for the green light, before Init has
        // run.
        if (onlyInstance != null && onlyInstance.CurrentState == onlyInstance.waitingForGreenLightState)
        {
            isReady = true;
        }

        return isReady;
    }

    public static void FireBoltAtPosition(Color color, kRect area, float damage, bool shouldFreeze)
    {
        // The bolt goes from a fixed origin at (-120, 128) to the area centre, dropped by a random
        // 0 to 35 units.
        SwLightningManagerFsm.CreateBolt(new Vector2(-120, 128),
            area.center + new Vector2(0, LgBaseClass.RandomFloat(-35.0f,0.0f)), color, 50.0f);

        if (shouldFreeze)
        {
            // Every enemy in the full area is frozen for 3 seconds, but damage lands only in the
            // inner rect computed below.
            List<SwEnemyFsm> enemyList = SwEnemySpawnerFsm.onlyInstance.GetEnemiesInArea(area);
            foreach (SwEnemyFsm enemy in enemyList)
            {
                enemy.Freeze(3.0f);
            }

            float areaPercent = 0.3f;
            // Taking the arguments as left, top, width and height, as the projectile hit area
            // does, this gives a rect 30% of the size sharing the same centre. For example, width
            // 100 centred on x = 0 gives left -15 and width 30.
            kRect newArea = new kRect(
                Mathf.Lerp(area.center.x, area.left, areaPercent), 
                Mathf.Lerp(area.center.y, area.top, areaPercent), 
                area.width * areaPercent,
                area.height * areaPercent);
            SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(newArea, damage, DamageSource.Spell, false);
        }
        else
        {
            SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(area, damage, DamageSource.Spell, false);
        }
    }

    private void SetBuildingAvailTogglesbyCurrentLevel()
    {
        // The thresholds are cumulative and only ever set flags true. For example, level 12
        // unlocks the boneyard, lab and soul pit but not the necro tower or giant.
        if (SwGameInstance.player.CurrentLevel >= 20)
        {
            SwGameInstance.player.giantAvailable = true;
        }
        if (SwGameInstance.player.CurrentLevel >= 15)
        {
            SwGameInstance.player.necrotowerAvailable = true;
        }
        if (SwGameInstance.player.CurrentLevel >= 10)
        {
            SwGameInstance.player.boneyardAvailable = true;
        }
        if (SwGameInstance.player.CurrentLevel >= 5)
        {
            SwGameInstance.player.labAvailable = true;

            // Important to call after the labAvailable is set to true though, so the correct equation is used
            SwGameUtils.SetSoulBombCost();
        }
        if (SwGameInstance.player.CurrentLevel >= 3)
        {
            SwGameInstance.player.soulpitAvailable = true;
        }
    }

    /// <summary>
    /// Originally had the material naming 0 - 4 <-this incorrectly built without level 0
    /// Can no longer adjust this reference due to it being used in multiple levels at this time
    /// Thus there is still the weird '+ 1'
    /// </summary>
    private void SetWallMaterialFromUpgradeLevel()
    {
        // Allows upgrade levels 0 to 5, which map to the materials wall_level1 through
        // wall_level6.
        LgBaseClass.DebugAssert(SwGameInstance.player.WallHealthLevel < 6, "STOP: Wall upgrade level exceeds expected max!");
        string materialName = "wall_level";
        

        // For example, level 2 builds "wall_level3", and the texture comes from material
        // "wall_level3a".
        materialName = materialName + (SwGameInstance.player.WallHealthLevel + 1).ToString();

        GameObject wallBackObject = FindGameObject("WallBack");
        
        wallBackObject.GetComponent<MeshRenderer>().material.mainTexture = FindMaterial(materialName + "a").mainTexture;

        // Level 5 is the only level that creates wadFsm, and MainGameState enters and exits with
        // the same check before touching it.
        if (SwGameInstance.player.WallHealthLevel == 5)
        {
            wadFsm = new SwWallAutoDefenseFsm();
            wadFsm.Start();
        }
    }

    private void SetBuildingMaterialsFromUpgradeLevels()
    {
        GameObject boneyardObject = FindGameObject("Boneyard");
        GameObject soulpitObject = FindGameObject("SoulPit");
        GameObject cliffObject = FindGameObject("Cliff");
        GameObject labObject = FindGameObject("Lab");
        GameObject necroObject = FindGameObject("NecroTower");

        // Each building gets its texture and is shown if available, or is hidden otherwise, so the
        // scene's default visibility does not matter.
        if (SwGameInstance.player.labAvailable)
        {
            labObject.GetComponent<MeshRenderer>().material.mainTexture = FindMaterial("lab_L3").mainTexture;
            labObject.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            labObject.GetComponent<MeshRenderer>().enabled = false;
        }

        if (SwGameInstance.player.boneyardAvailable)
        {
            boneyardObject.GetComponent<MeshRenderer>().material.mainTexture = FindMaterial("boneyard_L3").mainTexture;
            boneyardObject.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            boneyardObject.GetComponent<MeshRenderer>().enabled = false;
        }

        if (SwGameInstance.player.soulpitAvailable)
        {
            // An unlocked Ph takes priority over width. For example, width level 2 without Ph
            // gives "soulpit_L2", and no upgrades give "soulpit_L1".
            int soulpitLevel  = 0;
            if (SwGameInstance.player.SoulpitPhUnlocked)
            {
                soulpitLevel = 3;
            }
            else if (SwGameInstance.player.SoulpitWidthLevel >= 1)
            {
                soulpitLevel = 2;
            }
            else
            {
                soulpitLevel = 1;
            }
            soulpitObject.GetComponent<MeshRenderer>().material.mainTexture = FindMaterial("soulpit_L" + soulpitLevel).mainTexture;
            soulpitObject.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            soulpitObject.GetComponent<MeshRenderer>().enabled = false;
        }

        if (SwGameInstance.player.giantAvailable)
        {
            cliffObject.GetComponent<MeshRenderer>().material.mainTexture = FindMaterial("cliff").mainTexture;
            cliffObject.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            cliffObject.GetComponent<MeshRenderer>().enabled = false;
        }

        if (SwGameInstance.player.necrotowerAvailable)
        {
            necroObject.GetComponent<MeshRenderer>().material.mainTexture = FindMaterial("necrotower_default").mainTexture;
            necroObject.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            necroObject.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    private int CalculateZombieLevelForSprites()
    {
        int zombieLevel = 1;
        // One flag comes from player data and the other from settings: both give tier 3, either
        // one gives tier 2, and neither gives tier 1.
        if(SwGameInstance.player.BoneyardPukeUnlocked && SwGameInstance.settings.BoneyardFlamingArrowsUnlocked)
        {
            zombieLevel = 3;
        }
        else if(SwGameInstance.player.BoneyardPukeUnlocked || SwGameInstance.settings.BoneyardFlamingArrowsUnlocked)
        {
            zombieLevel = 2;
        }

        return zombieLevel;
    }

    private int CalculateNecroLevelForSprites()
    {
        int necroLevel = 1;
        // The first matching branch wins regardless of the other levels. For example, health 3
        // with willpower 1 gives tier 4, and health 2 alone gives tier 2.
        if (SwGameInstance.player.NecroWillpowerLevel >= 1)
        {
            necroLevel = 4;
        }
        else if (SwGameInstance.player.NecroIntelligenceLevel >= 1)
        {
            necroLevel = 3;
        }
        else if (SwGameInstance.player.NecroHealthLevel >= 1)
        {
            necroLevel = 2;
        }

        return necroLevel;
    }

    //Called by RewardPopupState.cs, TutorialEndCutsceneState.cs, TutorialEndCutsceneState2.cs
    public static void TriggerDefeat()
    {
        // endOfLevel is always set, but only the main game state swaps to defeat.
        endOfLevel = true;

        if (onlyInstance.CurrentState == onlyInstance.mainGameState)
        {
            onlyInstance.SwapState(onlyInstance.defeatState);
        }
    }
    
    //Called by SwWallDamageFsm.cs, TutorialEndCutsceneState1.cs
    public static void TriggerVictory()
    {
        // Victory goes first through the flying castle animation, which then leads to
        // VictoryState.
        endOfLevel = true;

        if (onlyInstance.CurrentState == onlyInstance.mainGameState)
        {
            onlyInstance.SwapState(onlyInstance.endGameAnimState);
        }
    }

    public static bool IsOverSoulpit(Vector3 position)
    {
        bool isOverSoulpit = false;

        Transform spTransform = soulPitTransform;

        // The area spans the pit's scaled width around its x, with a fixed 320-unit vertical band;
        // z is ignored. For example, pit x 100 with scale 40 covers x 80 to 120.
        kRect soulpitPlayArea = new kRect(
            spTransform.position.x - spTransform.localScale.x / 2.0f,
            160.0f,
            spTransform.localScale.x,
            320.0f);

        Vector2 enemyPositionToVec2 = new Vector2(position.x, position.y);

        if (soulpitPlayArea.Contains(enemyPositionToVec2))
        {
            isOverSoulpit = true;
        }

        return isOverSoulpit;
    }

    public bool HandleHitByProjectile(object data, Transform projTransform)
    {
        bool result = false;

        if (data is FriendlyProjectileData)
        {
            FriendlyProjectileData fpData = (FriendlyProjectileData)data;
            // A square of side 2r centred on the hit point. For example, a hit at (50, 20) with
            // radius 10 gives left 40, top 30, and 20 by 20.
            kRect area = new kRect(fpData.pos.x - fpData.radius, fpData.pos.y + fpData.radius, fpData.radius * 2.0f, fpData.radius * 2.0f);
            List<SwEnemyFsm> enemies = enemySpawner.GetEnemiesInArea(area);
            SwParticlePoolHolder.onlyInstance.debreePool.PlayParticleAtPosition(projTransform.position);

            foreach (SwEnemyFsm enemy in enemies)
            {
                enemy.DealDamage(fpData.damage, fpData.damageSource);
            }

            // Returns true for any friendly projectile, even when no enemy is hit; any other data
            // type returns false and does nothing.
            result = true;
        }

        return result;
    }

    // -----------    START STATES

    private class MainGameState : LgFsmState
    {
        private SwLevelSceneFsm mainFsm;
        private SwAnimatedSprite animMultiSheetTest;
        private List<SwAnimatedSprite> animTestPool;

        /// <summary>
        /// The first entry starts the spawner, sky and necro. Re-entries after a pause or popup
        /// skip that and only restart the wall auto defence.
        /// </summary>
        private bool initialized = false;

        public MainGameState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwLevelSceneFsm)parent;
        }

        public override void EnterState()
        {
            // Click events reach iGUIClickEvent only while registered; ExitState removes the
            // listener.
            LgiGUIManager.onlyInstance.AddListener(this);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_MainGame").setEnabled(true);
            mainFsm.touchManager.Start();
            // The win and lose shortcut buttons are usable only when cheats are enabled.
            LgiGUIManager.GetElement<iGUIButton>("btn_Lose").enabled = LgDebugManager.IsCheatsEnabled();
            LgiGUIManager.GetElement<iGUIButton>("btn_Win").enabled = LgDebugManager.IsCheatsEnabled();

            if (!initialized)
            {
                mainFsm.enemySpawner.Start();
                mainFsm.skyFsm.Start();
                mainFsm.necroManager.Start();
                SwHudFsm.CheckActivateSoulMeter();
                SwHudFsm.CheckActivateNecroPanel();
                initialized = true;
            }
            else if (SwGameInstance.player.WallHealthLevel == 5)
            {
                // ExitState stopped the wall's auto defence for the pause or popup.
                mainFsm.wadFsm.Start();
            }
        }

        public override void OnApplicationPaused()
        {
            // Losing application focus moves straight into the pause menu.
            SwapState(mainFsm.pausedState);
        }

        public override void OnApplicationResumed()
        {
            base.OnApplicationResumed();
        }

        public override void DoUpdate()
        {
            // Timers advance only while this state updates, so pauses and popups freeze every
            // power's remaining time.
            if(bombArrowsActive)
            {
                mainFsm.bombArrowsTimer -= GetDeltaTime();

                if(mainFsm.bombArrowsTimer < 0.0f)
                {
                    bombArrowsActive = false;
                }
            }

            if (mainFsm.flickAnythingActive)
            {
                mainFsm.flickAnythingTimer -= GetDeltaTime();

                if (mainFsm.flickAnythingTimer < 0.0f)
                {
                    mainFsm.flickAnythingActive = false;
                }
            }

            if (mainFsm.soulVoidActive)
            {
                mainFsm.soulVoidTimer -= GetDeltaTime();

                if (mainFsm.soulVoidTimer < 0.0f)
                {
                    mainFsm.soulVoidActive = false;
                    SwHudFsm.CheckActivatePowerButtons();
                }
            }

            if (mainFsm.wallInvulnerabilityActive)
            {
                mainFsm.wallInvulnerabilityTimer -= GetDeltaTime();

                if (mainFsm.wallInvulnerabilityTimer < 0.0f)
                {
                    mainFsm.wallInvulnerabilityActive = false;
                }
            }

            if (mainFsm.iceWallActive)
            {
                mainFsm.iceWallTimer -= GetDeltaTime();
                // The interpolation input is 2 - |(timer - 4) / 2|. It rises from 0 at activation
                // (timer 8) to 1 at timer 6 and 2 at timer 4, then falls back to 0 at timer 0;
                // timer 7 gives 0.5.
                mainFsm.iceWallRenderer.material.color = new Color(1.0f, 1.0f, 1.0f, 
                    LgMath.InterpOnType(EvbeNia.InterpType.Linear, 0.0f, 1.0f, iceWallFadeTime - Mathf.Abs((mainFsm.iceWallTimer - (iceWallDuration / 2.0f)) / iceWallFadeTime), true));
                
                if (mainFsm.iceWallTimer < 0.0f)
                {
                    mainFsm.iceWallActive = false;
                    mainFsm.iceWallRenderer.enabled = false;
                }
            }

            if (mainFsm.infiniteManaActive)
            {
                mainFsm.infiniteManaTimer -= GetDeltaTime();

                if (mainFsm.infiniteManaTimer < 0.0f)
                {
                    mainFsm.infiniteManaActive = false;
                    SwNecroFsm.TriggerMaelnik(false);
                    SwHudFsm.CheckActivatePowerButtons();
                }
            }

            if (mainFsm.doubleArcherDamageActive)
            {
                mainFsm.doubleArcherDamageTimer -= GetDeltaTime();

                if (mainFsm.doubleArcherDamageTimer < 0.0f)
                {
                    mainFsm.doubleArcherDamageActive = false;
                }
            }

            if (mainFsm.windWallTimer > 0.0f)
            {
                mainFsm.windWallTimer -= GetDeltaTime();
                // This central strip starts at x -60 and is 80 wide. Each enemy in it gets a push
                // of 3.5 to 5.0 in x and 7 to 9 in y every frame while the timer runs.
                List<SwEnemyFsm> enemiesInMiddleOfScreen = SwEnemySpawnerFsm.onlyInstance.GetEnemiesInArea(new kRect(-60.0f, 160.0f, 80.0f, 320.0f));

                foreach (SwEnemyFsm enemy in enemiesInMiddleOfScreen)
                {
                    enemy.AffectUnitWithWind(new Vector2(3.5f + LgBaseClass.RandomFloat(0.0f, 1.5f), 8.0f + LgBaseClass.RandomFloat(-1.0f,1.0f)));
                }
            }

            if (mainFsm.hailStormActive)
            {
                mainFsm.hailStormTimer -= GetDeltaTime();

                if (mainFsm.hailStormTimer < 0.0f)
                {
                    mainFsm.hailStormActive = false;
                }
            }

            if (mainFsm.updraftTimer > 0.0f)
            {
                mainFsm.updraftTimer -= GetDeltaTime();
                // The updraft uses the same strip as the wind wall but pushes mostly upward: 0.5
                // to 1.0 in x and 11 to 13 in y.
                List<SwEnemyFsm> enemiesInMiddleOfScreen = SwEnemySpawnerFsm.onlyInstance.GetEnemiesInArea(new kRect(-60.0f, 160.0f, 80.0f, 320.0f));

                foreach (SwEnemyFsm enemy in enemiesInMiddleOfScreen)
                {
                    enemy.AffectUnitWithWind(new Vector2(0.75f + LgBaseClass.RandomFloat(-0.25f, 0.25f), 12.0f + LgBaseClass.RandomFloat(-1.0f, 1.0f)));
                }
            }

            if (SwLevelSceneFsm.blockerIsPresent)
            {
                // Recomputing every frame tracks blockers whose x changes while they stand.
                mainFsm.UpdateBlockers();
            }

            // Victory requires spawning to be finished and every remaining active enemy to be
            // counted in the soul pit. For example, 3 active enemies with 3 in the pit wins.
            if (mainFsm.enemySpawner.IsInAllSpawnedState() &&
                mainFsm.enemySpawner.GetNumActiveEnemies() <= SwLevelSceneFsm.numEnemiesInSoulPit)
            {
                SwLevelSceneFsm.TriggerVictory();
            }

            if(mainFsm.showSoulBombPopup)
            {
                // The flag is cleared after the swap so the popup opens only once.
                SwapState(mainFsm.sbPopupPausedState);
                mainFsm.showSoulBombPopup = false;
            }
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_MainGame").setEnabled(false);

            // The auto defence stops whenever this state is left and restarts in EnterState when
            // the game resumes.
            if(SwGameInstance.player.WallHealthLevel == 5)
            {
                mainFsm.wadFsm.Stop();
            }
            mainFsm.touchManager.Stop();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            // Names are matched by substring, and the checks are independent ifs, so a name
            // containing two tokens triggers both.
            if (caller.name.Contains("btn_Win"))
            {
                // Swaps directly rather than through TriggerVictory or TriggerDefeat.
                mainFsm.SwapState(mainFsm.endGameAnimState);
                handled = true;
            }
            if (caller.name.Contains("btn_Lose"))
            {
                mainFsm.SwapState(mainFsm.defeatState);
                handled = true;
            }
            if (caller.name.Contains("btn_Pause"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                mainFsm.SwapState(mainFsm.pausedState);
                handled = true;
            }

            return handled;
        }
    }

    private class WaitingForGreenLightState : LgFsmState
    {
        private SwLevelSceneFsm mainFsm;

        public WaitingForGreenLightState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwLevelSceneFsm)parent;
        }

        public override void EnterState()
        {
            base.EnterState();
        }

        public override void DoUpdate()
        {
            //Wait until when either:
            //1. starting game
            //2. loading back
            if (SwGameUtils.LevelGreenLight && !LgCore.IsLoadingLevel())
            {
                // Once the green light is on and no level load is in progress, the game moves to
                // the pre-game help.
                mainFsm.SwapState(mainFsm.preGameHelpState);
            }
        }

        public override void ExitState()
        {
            // Leaving this state removes the loading object, hides the progress indicator and runs
            // Init, so Init happens exactly when the green light is taken.
            GameObject.Destroy(GameObject.Find("LoadingAssets"));
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
            mainFsm.Init();
        }
    }

    private class PreGameHelpState : SwTipPopupState
    {
        private SwLevelSceneFsm mainFsm;
        public PreGameHelpState(LgFsm parent) : base(parent) 
        {
            mainFsm = (SwLevelSceneFsm)parent;
            // Marks this tip popup as one that can be toggled off, which gives the base popup
            // state the SkipPopup path below.
            canBeToggledOff = true;
        }

        public override void EnterState()
        {
            base.EnterState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        protected override void ShowPopup()
        {
            String titleKey, bodyKey;
            String levelString = SwGameInstance.player.CurrentLevel.ToString();
            // For example, level 7 looks up "PopupL7Title" and "PopupL7Body".
            titleKey = "PopupL" + levelString + "Title";
            bodyKey = "PopupL" + levelString + "Body";
            CreatePopup(SwGameStrings.GetString(titleKey), SwGameStrings.GetString(bodyKey));
        }

        protected override void HandleOkClick()
        {
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
            mainFsm.SwapState(mainFsm.mainGameState);
        }

        protected override void SkipPopup()
        {
            // Skipping goes straight to the main game with no button sound.
            mainFsm.SwapState(mainFsm.mainGameState);
        }
    }

    private class EndGameAnimState : LgFsmState
    {
        private SwLevelSceneFsm mainFsm;
        public EndGameAnimState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwLevelSceneFsm)parent;
        }

        public override void EnterState()
        {
            // Buildings and units are hidden while the castle animation plays.
            mainFsm.flyingCastleFsm.Start();
            mainFsm.HideBuildingsAndSprites();
            LgDynamicMusicHelper.ApplySettings("VictoryBGM");

            // Add all maelnik souls to stat tracking
            SwGameUtils.LevelEventsInfo.currentSouls += SwLevelSceneFsm.numEnemiesInSoulPit;
            // For example, 4 enemies in the pit add 4 to both currentSouls and numSoulCaps.
            SwGameUtils.LevelEventsInfo.numSoulCaps += SwLevelSceneFsm.numEnemiesInSoulPit;
        }

        public override void DoUpdate()
        {
            // When the animation completes, Maelnik is hidden and VictoryState follows.
            if(SwFlyingCastleFsm.onlyInstance.completed)
            {
                SwFlyingCastleFsm.onlyInstance.HideMaelnik();
                SwapState(mainFsm.victoryState);
            }
            else if (UnityEngine.Input.touchCount > 0 || UnityEngine.Input.GetMouseButton(0))
            {
                // load other scene
                if (SwGameInstance.player.CurrentLevel >= 16)
                {
                    // A tap during the animation skips VictoryState and loads the next scene at
                    // once: the prize wheel from level 16, otherwise the war report.
                    LgCore.LoadLevel("PrizeWheelScene");
                }
                else
                {
                    LgCore.LoadLevel("WarReportScene");
                }
            }
        }
    }

    private class WhiteOutState : LgFsmState
    {
        private iGUIImage whitePlane;

        private const float FADE_TIME = 2.0f;

        private SwLevelSceneFsm mainFsm;

        public WhiteOutState(LgFsm parent) : base (parent)
        {
            mainFsm = (SwLevelSceneFsm)parent;
        }

        public override void EnterState()
        {
            // The white plane starts enabled but fully transparent.
            whitePlane = LgiGUIManager.GetElement<iGUIImage>("img_WhiteOut");
            whitePlane.setEnabled(true);
            whitePlane.setOpacity(0.0f);
        }

        public override void DoUpdate()
        {
            // Opacity follows time since entry over two seconds. For example, 1 second gives 0.5.
            whitePlane.setOpacity(LgMath.InterpOnType(InterpType.Linear, 0.0f, 1.0f, GetDeltaTimeSinceLastState() / FADE_TIME, true));
            if (GetDeltaTimeSinceLastState() > FADE_TIME)
            {
                LgCore.LoadLevel("TitanDefeatCutscene");
            }
        }
    }

    private class PausedState : LgFsmState
    {
        private SwLevelSceneFsm mainFsm;

        public PausedState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwLevelSceneFsm)parent;
        }

        public override void EnterState()
        {
            // The main container is re-enabled because MainGameState.ExitState disabled it on the
            // way in.
            LgiGUIManager.GetElement<iGUIContainer>("PausePopup").setEnabled(true);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_MainGame").setEnabled(true);
            LgiGUIManager.onlyInstance.AddListener(this);
            // The core stays paused until ExitState or one of the load buttons clears it.
            LgCore.SetPaused(true);
        }

        public override void ExitState()
        {
            LgiGUIManager.GetElement<iGUIContainer>("PausePopup").setEnabled(false);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_MainGame").setEnabled(false);
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgCore.SetPaused(false);
        }

        public override void DoUpdate()
        {
        }

        public override void DoPausedUpdate()
        {
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            if (caller.name.Contains("btn_Resume"))
            {
            	LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                mainFsm.SwapState(mainFsm.mainGameState);
                handled = true;
            }
            // Restart clears the pause and loads LoadingScene with LevelScene as its target.
            if (caller.name.Contains("btn_Restart"))
            {
            	LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                LgCore.SetPaused(false);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgSilentSceneLoader.SceneToLoad = "LevelScene";
                LgCore.LoadLevel("LoadingScene");
                handled = true;
            }
            if (caller.name.Contains("btn_MainMenu"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                LgCore.SetPaused(false);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("MainMenuScene");
                handled = true;
            }

            return handled;
        }
    }

    private class SoulBombPopupPausedState : SwInfoPopupState
    {
        private SwLevelSceneFsm mainFsm;

        public SoulBombPopupPausedState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwLevelSceneFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            // The popup container is looked up once and cached for later entries.
            if (popupContainer == null)
            {
                popupContainer = GameObject.Find("InfoPopup").GetComponent<iGUIContainer>();
            }

            this.CreatePopup(SwGameStrings.GetString("PopupFirstSoulBombTitle"),
                SwGameStrings.GetString("PopupFirstSoulBombBody"), FindTexture("soul_bomb_button_active"));

            LgCore.SetPaused(true);
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            popupContainer.setEnabled(false);
            LgCore.SetPaused(false);
        }

        public override void DoUpdate()
        {
        }

        public override void DoPausedUpdate()
        {
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            if(caller.name.Contains("btn_Okay"))
            {
                HandleOkClick();
                handled = true;
            }

            return handled;
        }

        protected override void HandleOkClick()
        {
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
            // The container is disabled here and again in ExitState.
            popupContainer.setEnabled(false);
            mainFsm.SwapState(mainFsm.mainGameState);
        }
    }

    private class VictoryState : LgFsmState
    {
        private String victoryBGM;

        public VictoryState(LgFsm parent)
            : base(parent)
        {
            victoryBGM = "VictoryBGM";
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_Victory").setEnabled(true);
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_Victory").setEnabled(false);
            base.ExitState();
        }

        public override void DoUpdate()
        {
            // The scene advances automatically after 4 seconds in this state, or earlier on any
            // click.
            if (GetDeltaTimeSinceLastState() > 4)
            {
                // load other scene
                if (SwGameInstance.player.CurrentLevel >= 16)
                {
                    LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                    LgCore.LoadLevel("PrizeWheelScene");
                }
                else
                {
                    LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                    LgCore.LoadLevel("WarReportScene");
                }
            }
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            // Every click is handled and advances the scene, whatever element was pressed.
            bool handled = true;
            // load other scene
            if (SwGameInstance.player.CurrentLevel >= 16)
            {
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("PrizeWheelScene");
            }
            else
            {
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("WarReportScene");
            }
            return handled;
        }
    }

    private class DefeatState : LgFsmState
    {
        /// <summary>
        /// The number of closed-eye blinks played before the defeat image stays open.
        /// </summary>
        private const int MAX_BLINKS = 2;
        
        private SwLevelSceneFsm mainFsm;
        private String buttonPressSFX;
        private iGUIContainer popupContainer;
        private iGUIImage maelnikImage;
        private int blinkCount;
        private float blinkTimer;
        private bool midBlink;

        private String image1;
        private String image2;

        public DefeatState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwLevelSceneFsm)parent;
            buttonPressSFX = "ButtonPress";

            image1 = "maelnik_loss01";
            image2 = "maelnik_loss02";
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            // Tell tools we've lost this level.
            SwPersistentFsm.TrackGameEvent("PlayerDefeated", null);

            // The defeat screen applies the same music setting as victory.
            LgDynamicMusicHelper.ApplySettings("VictoryBGM");

            // Base InitPopup and CreatePopup were not used here for various reasons.
            base.EnterState();
            popupContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Defeat");
            maelnikImage = LgiGUIManager.GetElement<iGUIImage>("ImgMaelnickDef",popupContainer);

            // Special case
            maelnikImage.image = LgBaseClass.FindTexture(image1);

            // Blink state is reset on each entry, since the state object is reused.
            blinkCount = 0;
            blinkTimer = 0.0f;
            midBlink = false;

            // The popup is shown before the battlefield is hidden.
            TogglePopupContainers(true); 
            mainFsm.HideBuildingsAndSprites();
        }

        private void TogglePopupContainers(bool enable)
        {
            // Also kinda difficult to use generically, as each element is referenced somewhere else.
            popupContainer.setEnabled(enable); // Parent

            iGUIElement temp;

            // Level children
            temp = LgiGUIManager.GetElement<iGUIImage>("img_ObscureLayer",popupContainer);
            temp.setEnabled(enable);

            temp = LgiGUIManager.GetElement<iGUIImage>("ImgMaelnickDef",popupContainer);
            temp.setEnabled(enable);

            iGUIContainer popupState = LgiGUIManager.GetElement<iGUIContainer>("ctn_State", popupContainer);
            temp = LgiGUIManager.GetElement<iGUIImage>("ImgDefeat", popupState);
            temp.setEnabled(enable);

            iGUIContainer popupButtons = LgiGUIManager.GetElement<iGUIContainer>("ctn_Buttons", popupContainer);
            temp = LgiGUIManager.GetElement<iGUIButton>("btn_Rebuild", popupButtons);
            temp.setEnabled(enable);

            temp = LgiGUIManager.GetElement<iGUIButton>("btn_MainMenu", popupButtons);
            temp.setEnabled(enable);

            temp = LgiGUIManager.GetElement<iGUIButton>("btn_Retry", popupButtons);
            temp.setEnabled(enable);
        }

        public override void ExitState()
        {
            TogglePopupContainers(false);
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_Defeat").setEnabled(false);
            base.ExitState();
        }

        public override void DoUpdate()
        {
            // System for allowing Maelnik to blink upon defeat.
            if (blinkCount < MAX_BLINKS && GetDeltaTimeSinceLastState() >= 1.4f)
            {
                // After a 1.4-second delay, the eyes stay open for 0.5 seconds, then closed for
                // 0.2 seconds, twice. For example, the first blink closes near 1.9 seconds and
                // reopens near 2.1 seconds.
                blinkTimer += GetDeltaTime();

                if (!midBlink)
                {
                    if (blinkTimer >= 0.5f)
                    {
                        blinkTimer = 0.0f;

                        midBlink = true;

                        maelnikImage.image = LgBaseClass.FindTexture(image2);
                    }
                }
                else
                {
                    if (blinkTimer >= 0.2f)
                    {
                        blinkTimer = 0.0f;
                        midBlink = false;
                        maelnikImage.image = LgBaseClass.FindTexture(image1); 
                        blinkCount += 1;
                    }
                }
            }
            
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            if (caller.name.Contains("btn_Rebuild"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                // Rebuild reloads the player from the last played slot before returning to the
                // campaign menu.
                SwGameInstance.InitPlayer(SwGameInstance.settings.LastPlayedSlot);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("CampaignMenuScene");
                handled = true;
            }
            if (caller.name.Contains("btn_Retry"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("LevelScene");
                handled = true;
            }
            if (caller.name.Contains("btn_MainMenu"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("MainMenuScene");
                handled = true;
            }

            return handled;
        }
    }
}

/*
 * Tracks the wall's health during a level and shows it as one of four front-wall textures, moving
 * the state machine between stages as the health percentage falls or rises. Enemy projectile hits
 * arrive through HandleHitByProjectile, and both hits and heals go through DamageCastle.
 * DamageCastle changes the shared level health, recomputes the static percentage, refreshes the
 * HUD and lets CheckForWallTextureUpdate pick the matching state, whose EnterState loads the
 * texture. Health at or below zero triggers defeat.
 */
using EvbeNia.FsmManagement;
using EvbeNia;
using UnityEngine;

/// <summary>
/// Wall damage FSM
/// NOTE: This FSM manages the wall's damage states, based on its HP.  It also has the functions
/// to adjust the wall's HP for purchases and launcher defense.  In addition, it contains all
/// the reactions for what happens once the wall HP reaches 0.
/// </summary>
public class SwWallDamageFsm : LgFsm, IProjectileTarget 
{
    /// <summary>
    /// Set by the constructor and cleared in Destroy; the static methods reach the states through
    /// it, so they need a live instance.
    /// </summary>
    public static SwWallDamageFsm onlyInstance;
    private StartState startState;
    private SecondState secondState;
    private ThirdState thirdState;
    private FinalState finalState;

    private Material wallFrontMat;

    /// <summary>
    /// Last stage applied, from 0 (undamaged) to 3; as a static it starts at 0, which matches
    /// startState.
    /// </summary>
    private static int currentWallGraphicalStage;

    private static float healthPercentage;

    private string wallString;

    public SwWallDamageFsm()
        : base("SwWallDamageFsm")
    {
        onlyInstance = this;
        startState = new StartState(this);
        secondState = new SecondState(this);
        thirdState = new ThirdState(this);
        finalState = new FinalState(this);
    }

    public override void Start()
    {
        LgFsmManager.onlyInstance.AddListener(this);
        // Hides every wall model from Wall_Lvl1 to Wall_Lvl6 except the one for the player's level
        // plus one, e.g. level 2 keeps only Wall_Lvl3.
        for (int i = 1; i < 7; i++)
        {
            if (i != SwGameInstance.player.WallHealthLevel + 1)
            {
                LgBaseClass.FindGameObject("Wall_Lvl" + i).SetActiveRecursively(false);
            }
        }
        // The states read this base name, so it must be built for the current wall level.
        wallString = SetWallBaseString();
        onlyInstance.SwapState(onlyInstance.startState);
        wallFrontMat = LgBaseClass.FindGameObject("WallFront").GetComponent<MeshRenderer>().material;
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void Destroy()
    {
        onlyInstance = null;
        base.Destroy();
    }

    private string SetWallBaseString()
    {
        // Builds "wall_level" + (level + 1) + "b", e.g. level 0 gives "wall_level1b"; the damage
        // states append "damage1" to "damage3" to it.
        LgBaseClass.DebugAssert(SwGameInstance.player.WallHealthLevel < 6, "STOP: Wall upgrade level exceeds expected max!");
        string tempString = "wall_level";
        tempString += (SwGameInstance.player.WallHealthLevel + 1);
        tempString += "b";
        return tempString;
    }

    public static void DamageCastle(float damage)
    {
        if (damage > 0)
        {
            // Positive damage is ignored entirely while either wall protection flag is set,
            // including the damage indicator.
            if (!SwLevelSceneFsm.onlyInstance.wallInvulnerabilityActive && !SwLevelSceneFsm.onlyInstance.iceWallActive)
            {
                SwGameUtils.LevelEventsInfo.health -= damage;
                UpdateHealthPercentage();
                SwHudFsm.UpdateHealthIndicator();
                CheckForWallTextureUpdate();
                SwHudDamageIndicatorFsm.TriggerDamageIndicator();
            }
        }
        else if (damage < 0)
        {
            //this is for healing
            SwGameUtils.LevelEventsInfo.health -= damage;
            UpdateHealthPercentage();
            SwHudFsm.UpdateHealthIndicator();
            CheckForWallTextureUpdate();
        }

        // Checked after both branches, so a call with zero damage still triggers defeat when
        // health is already at or below zero.
        if (SwGameUtils.LevelEventsInfo.health <= 0)
        {
            SwLevelSceneFsm.TriggerDefeat();
        }
    }

    public static void UpdateHealthPercentage()
    {
        // Percentage from 0 to 100, e.g. 30 of 120 health gives 25.
        healthPercentage = SwGameUtils.LevelEventsInfo.health / SwGameUtils.LevelEventsInfo.maxHealth * 100;
        CheckForWallTextureUpdate();
    }

    private static void CheckForWallTextureUpdate()
    {
        int currentState;
        // Bands: below 26 is stage 3, below 51 stage 2, below 76 stage 1, otherwise 0; e.g. 50
        // gives 2 and 75.5 gives 1.
        if (healthPercentage < 26)
        {
            currentState = 3;
        }
        else if (healthPercentage < 51)
        {
            currentState = 2;
        }
        else if (healthPercentage < 76)
        {
            currentState = 1;
        }
        else
        {
            currentState = 0;
        }

        // Swaps state only when the band changes, so repeated hits within one band do not reload
        // the texture.
        if (currentState != currentWallGraphicalStage)
        {
            ChangeWallState(currentState);
            currentWallGraphicalStage = currentState;
        }
    }

    public static void ChangeWallState(int state)
    {
        // Values outside 0 to 3 are ignored and leave the current state unchanged.
        if (state >= 0 && state < 4)
        {
            switch (state)
            {
                case 0:
                    onlyInstance.SwapState(onlyInstance.startState);
                    break;
                case 1:
                    onlyInstance.SwapState(onlyInstance.secondState);
                    break;
                case 2:
                    onlyInstance.SwapState(onlyInstance.thirdState);
                    break;
                case 3:
                    onlyInstance.SwapState(onlyInstance.finalState);
                    break;
            }
        }
    }

    public bool HandleHitByProjectile(object data, Transform projTransform = null)
    {
        bool handled = false;

        // Any other data is left unhandled and returns false; for enemy projectile data,
        // projTransform is read, so callers must pass it.
        if (data is EnemyProjectileData)
        {
            DamageCastle(((EnemyProjectileData)data).wallDamage);
            SwZombieManagerFsm.ReduceArcherHPWithValue(((EnemyProjectileData)data).supportUnitDamage);
            SwParticlePoolHolder.onlyInstance.debreePool.PlayParticleAtPosition(projTransform.position);
            handled = true;
        }

        return handled;
    }

    public class StartState : LgFsmState
    {
        protected SwWallDamageFsm mainFsm;
        public StartState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwWallDamageFsm)parent;
        }

        public override void EnterState()
        {
            // Stage 0 uses the base texture name with no damage suffix; each state only swaps the
            // texture on the cached front material.
            mainFsm.wallFrontMat.mainTexture = LgBaseClass.FindMaterial(mainFsm.wallString).mainTexture;
        }

        public override void ExitState()
        {
            
        }
    }

    public class SecondState : LgFsmState
    {
        protected SwWallDamageFsm mainFsm;
        public SecondState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwWallDamageFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.wallFrontMat.mainTexture = LgBaseClass.FindMaterial(mainFsm.wallString + "damage1").mainTexture;
        }

        public override void ExitState()
        {

        }
    }

    public class ThirdState : LgFsmState
    {
        protected SwWallDamageFsm mainFsm;
        public ThirdState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwWallDamageFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.wallFrontMat.mainTexture = LgBaseClass.FindMaterial(mainFsm.wallString + "damage2").mainTexture;
        }

        public override void ExitState()
        {

        }
    }

    public class FinalState : LgFsmState
    {
        protected SwWallDamageFsm mainFsm;
        public FinalState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwWallDamageFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.wallFrontMat.mainTexture = LgBaseClass.FindMaterial(mainFsm.wallString + "damage3").mainTexture;
        }

        public override void ExitState()
        {

        }
    }
}

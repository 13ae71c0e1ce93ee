/*
 * Runs one zombie archer on the wall. It idles until enough time has passed since its last shot,
 * asks the zombie manager for a target, plays its attack clip and launches a pooled projectile
 * when the clip ends. fireDelta counts time since the last shot and keeps growing in every state,
 * and the manager's draw speed sets the threshold it must pass. The manager can force a volley or
 * a puke attack; puking blocks volleys, deals four area damage ticks and then returns to idle.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;
using System.Collections.Generic;

public class SwZombieArcherFsm : LgFsm
{
    private const int atkRadius = 50;
    private const float arrowTravelTime = 0.3f;
    private IdleState idleState;
    private FiringState firingState;
    private PukingState pukingState;

    private float fireDelta; //time since the last shot

    /// <summary>
    /// Public so SwZombieManagerFsm.GetAvailableTarget can see which enemies are already claimed;
    /// FiringState clears it on exit.
    /// </summary>
    public SwEnemyFsm myCurTargetFsm;
    private SwAnimatedSprite sprite;

    private List<SwEnemyFsm> myPotentialTargetList;

    public SwZombieArcherFsm() : base("SwZombieArcherFsm")
    {
        idleState = new IdleState(this);
        firingState = new FiringState(this);
        pukingState = new PukingState(this);
    }

    public override void Destroy()
    {

        base.Destroy();
    }

    public void Start(GameObject parentObject, Vector3 loc)
    {
        myCurTargetFsm = null;
        sprite = new SwAnimatedSprite(SetSpriteByUpgradeLevel());
        sprite.animatedObject.transform.parent = parentObject.transform;
        sprite.animatedObject.transform.position = loc;

        SetMyOffsetTime();
        SwapState(idleState);
        base.Start();
    }

    public override void Stop()
    {
        sprite.HideSprite( true, 0f );
        base.Stop();
    }
    /*
     * helper methods
     */

    private void SetMyOffsetTime()
    {
        // A random head start between 0.05 and 0.2, which staggers archers started together.
        fireDelta = LgBaseClass.RandomFloat(0.05f, 0.2f);
    }

    public void TriggerFiringState()
    {
        // A volley request is ignored while puking, so the puke runs all four ticks;
        // TriggerPukeState below interrupts any state.
        if (CurrentState != pukingState)
        {
            SwapState(firingState);
        }
    }
    public void TriggerPukeState()
    {
        SwapState(pukingState);
    }

    private string SetSpriteByUpgradeLevel()
    {
       // Appends the level number, so level 2 gives SW_Sprite_Zombie_Archer2.
       return "SW_Sprite_Zombie_Archer" + SwZombieManagerFsm.GetZombieLevel();
    }

    /***********************************************/
    /*
     * idle state
     */
    private class IdleState : LgFsmState
    {
        private const float checkFrequency = 0.2f;

        private SwZombieArcherFsm mainFsm;
        private float checkDelta;

        public IdleState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwZombieArcherFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Idle);
        }

        public override void DoUpdate()
        {
            mainFsm.fireDelta += GetDeltaTime();
            mainFsm.sprite.UpdateAnimaton(GetDeltaTime());

            // checkDelta grows only while at or below 0.2. Once it is over, one check runs and 0.2
            // is subtracted, so 0.23 leaves 0.03.
            if (checkDelta > checkFrequency)
            {
                checkDelta -= checkFrequency; //check then subtract (rather than zeroing) to preserve check cadence
                if (mainFsm.fireDelta > SwZombieManagerFsm.GetDrawSpeed())
                {
                    mainFsm.SwapState(mainFsm.firingState);
                }
            }
            else
            {
                checkDelta += GetDeltaTime();
            }

            base.DoUpdate();
        }

        public override void ExitState()
        {
            base.ExitState();
        }
    }

    private class FiringState : LgFsmState
    {
        private SwZombieArcherFsm mainFsm;

        public FiringState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwZombieArcherFsm)parent;
        }

        public override void EnterState()
        {
            // With no target, the archer drops straight back to idle without resetting fireDelta,
            // so it tries again at its next check.
            mainFsm.myCurTargetFsm = SwZombieManagerFsm.GetAvailableTarget();

            if (mainFsm.myCurTargetFsm != null)
            {
                mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Atack);
            }
            else
            {
                SwapState(mainFsm.idleState);
            }


        }

        public override void DoUpdate()
        {

            mainFsm.fireDelta += GetDeltaTime();

            //check if target is still alive
            if ((mainFsm.myCurTargetFsm == null) || (mainFsm.myCurTargetFsm.isDead) || 
                (mainFsm.myCurTargetFsm.isDying) || (mainFsm.myCurTargetFsm.isInFlight) || 
                (mainFsm.myCurTargetFsm.isPickedUp) || (mainFsm.myCurTargetFsm.GetPosition().x > 240f))
            {
                // A target that is dead, dying, in flight, picked up or beyond x = 240 is
                // replaced; the attack clip is not advanced on that frame.
                mainFsm.myCurTargetFsm = SwZombieManagerFsm.GetAvailableTarget();

                //check for another and return to idle if not
                if (mainFsm.myCurTargetFsm == null)
                {
                    SwapState(mainFsm.idleState);
                }
            }
            else if (mainFsm.sprite.UpdateAnimaton(GetDeltaTime() ))
            {
                // ExecuteShot reads myCurTargetFsm, so it must run before the swap, because
                // ExitState clears the target.
                ExecuteShot();
                SwapState(mainFsm.idleState);
            }
            
        }

        public override void ExitState()
        {
            mainFsm.myCurTargetFsm = null;
        }

        void ExecuteShot()
        {
            mainFsm.fireDelta = 0f;

            //determine damage
            float arrowDamage = SwZombieManagerFsm.GetAtkFromNumZombies();
            FriendlyProjectileData infoToPass;
            SwProjectilePoolFsm projToFire;
            IProjectileTarget arrowTarget;
            // Only one arrow kind fires, checked in this order: bomb, then the prize triple
            // damage, then flaming, then plain. Bomb arrows carry Spell damage aimed at the
            // target's position, with the level scene as the projectile target. The others carry
            // Arrow damage and target the enemy itself.
            if (SwLevelSceneFsm.bombArrowsActive)
            {
                infoToPass = new FriendlyProjectileData(DamageSource.Spell, arrowDamage, mainFsm.myCurTargetFsm.GetPosition(), 50f);
                projToFire = SwProjectileManager.onlyInstance.bombArrowPool;
                arrowTarget = SwLevelSceneFsm.GetInstance();
            }
            else if (SwLevelSceneFsm.onlyInstance.doubleArcherDamageActive)
            {
                // Tripled before infoToPass is built, so the projectile carries the gift's damage.
                arrowDamage *= 3;
                infoToPass = new FriendlyProjectileData(DamageSource.Arrow, arrowDamage, default(Vector3), 0f);
                projToFire = SwProjectileManager.onlyInstance.doubleArrowPool;
                arrowTarget = mainFsm.myCurTargetFsm;
            }
            else if (SwZombieManagerFsm.GetFlamingArrow())
            {
                // No bonus is added here; GetAtkFromNumZombies already applies the 1.5 multiplier
                // when flaming arrows are unlocked.
                infoToPass = new FriendlyProjectileData(DamageSource.Arrow, arrowDamage, default(Vector3), 0f);
                projToFire = SwProjectileManager.onlyInstance.flamingArrowPool;
                arrowTarget = mainFsm.myCurTargetFsm;
            }
            else
            {
                infoToPass = new FriendlyProjectileData(DamageSource.Arrow, arrowDamage, default(Vector3), 0f);
                projToFire = SwProjectileManager.onlyInstance.arrowPool;
                arrowTarget = mainFsm.myCurTargetFsm;
            }

            //fire!
            projToFire.FireProjectile(mainFsm.sprite.animatedObject.transform.position,
                                      mainFsm.myCurTargetFsm.GetPosition(),
                                      SwZombieArcherFsm.arrowTravelTime,
                                      arrowTarget,
                                      infoToPass);
        }
    }

    /*
     * puking state
     */
    private class PukingState : LgFsmState
    {
        private const float PUKE_DURATION = 4f;
        private const float DAMAGE_PER_TICK = 25f;
        private const float TICK_INTERVAL = 1f;
        private const int TICK_COUNT = 4;

        private SwZombieArcherFsm mainFsm;
        float damageTimer;
        int tickCount;

       

        public PukingState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwZombieArcherFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Vomit);
            SwParticlePoolHolder.onlyInstance.zombiePukePool.PlayParticleAtPosition(mainFsm.sprite.animatedObject.transform.position + new Vector3(15f, 5f, 2f));

            // Starting the timer full delays the first 25-damage tick by one second. The swap
            // comes on the update after the fourth tick, so the state lasts just over 4 seconds.
            damageTimer = TICK_INTERVAL;
            tickCount = 0;
        }

        public override void DoUpdate()
        {

            mainFsm.fireDelta += GetDeltaTime();

            if (tickCount >= TICK_COUNT)
            {
                SwapState(mainFsm.idleState);
            }
            else
            {
                if (mainFsm.sprite.UpdateAnimaton(GetDeltaTime()))
                {
                    mainFsm.sprite.SetFrame(3); //hold in last frame
                }

                damageTimer -= GetDeltaTime();

                if (damageTimer <= 0f)
                {
                    tickCount++;
                    // Adds TICK_INTERVAL, so any overshoot carries into the next tick.
                    damageTimer += TICK_INTERVAL; //to preserve accuratr timing if GetDeltaTime() > TICK_INTERVAL
                    // The area is fixed and not tied to this archer, so archers puking together
                    // stack on it: five archers deal 125 per tick.
                    SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(new kRect(-70f, 80f, 80f, 240f), DAMAGE_PER_TICK, DamageSource.Spell, false);
                }

            }
        }

        public override void ExitState()
        {
        }
    }
}

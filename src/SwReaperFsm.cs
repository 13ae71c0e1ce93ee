/*
 * Drives a single ally that flies in, walks right across the board and cuts down enemies in a
 * narrow zone just ahead of it, paying for every strike with its own health. The constructor
 * records the one live instance in a static field, which DealDamageToSelf and the blocker
 * registration rely on, and builds the states. Start must then create the sprite, since every
 * state reads it. Control runs from StartState to MovingState, switches between MovingState and
 * MeleeState as enemies enter and leave the kill zone, and ends in DyingState, which stops the
 * machine.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;
using System.Collections.Generic;

public class SwReaperFsm : LgFsm, IBlocker
{
    private const string fsmName = "SwReaperFsm";
    /// <summary>
    /// With REAPER_SELF_DAMAGE at 75, 500 health lasts seven strikes: after the seventh it is 500 -
    /// 525 = -25, and DealDamageToSelf moves to the dying state.
    /// </summary>
    private const int REAPER_HEALTH = 500;
    private const int REAPER_SPEED = 80; //pixels per second
    private const int REAPER_DAMAGE = 75; //melee
    private const int REAPER_SELF_DAMAGE = 75;
    private const float REAPER_INTERVAL = 0.55f; //melee
    /// <summary>
    /// Sets the front edge: with a width of 100, x + (100 / 2 - 25) puts the edge 25 units ahead of
    /// the sprite's x. The kill zone and the blocker position both use this edge.
    /// </summary>
    private const float EXTENT_X_OFFSET = -25f;

    //can't figure out how to find an object by type, so I'll add an instance variable to do it manually
    private static SwReaperFsm onlyInstance;

    private SwEnemySpawnerFsm enemySpawner;

    //states
    private StartState startState;
    private MeleeState meleeState;
    private MovingState movingState;
    private DyingState dyingState;

    //instance variables
    private int myHealth;
    private kRect KILL_ZONE;

    private GameObject myCurrentTarget;
    private SwEnemyFsm myCurTargetFsm;
    private List<SwEnemyFsm> potentialTargetList;
    private List<SwEnemyFsm> potentialSiegeTargetList;
    private SwAnimatedSprite sprite;
    private Vector2 myExtents;

    //end

    public SwReaperFsm()
        : base(fsmName)
    {
        //can't figure out how to find an object by type, so I'll add an instance variable to do it manually
        if (onlyInstance != null)
        {
            // A second instance only triggers the assert; onlyInstance keeps pointing at the
            // first.
            LgBaseClass.DebugAssert(false, "Can't have another SwReaperFsm!");
        }
        else
        {
            onlyInstance = this;
        }


        startState = new StartState(this);
        meleeState = new MeleeState(this);
        movingState = new MovingState(this);
        dyingState = new DyingState(this);

        potentialTargetList = new List<SwEnemyFsm>();
        potentialSiegeTargetList = new List<SwEnemyFsm>();
	}

    public override void Destroy()
    {
        // Cleared so a later Reaper can register; after this, a call to DealDamageToSelf would
        // reach a null onlyInstance.
        onlyInstance = null;
        base.Destroy();
    }

    public override void Start()
    {
        myHealth = REAPER_HEALTH;
        myExtents = new Vector2(100f, 78f);
        sprite = new SwAnimatedSprite( "SW_Sprite_Reaper" );
        sprite.animatedObject.transform.parent = LgBaseClass.FindGameObject( "ReaperParent" ).transform;
        sprite.animatedObject.transform.position = new Vector3(0f, -50f, 0f);

        enemySpawner = SwLevelSceneFsm.GetSpawnerInstance();

        SwapState( startState );
        base.Start();
    }

    public override void Stop()
    {
        base.Stop();
    }

    //damage to reaper itself
    public static void DealDamageToSelf(float dmg)
    {
        // Health is an int, so the damage is truncated first (75.9 takes 75). At or below zero the
        // state changes at once, whatever state is current.
        onlyInstance.myHealth -= (int)dmg;

        if (onlyInstance.myHealth <= 0)
        {
            onlyInstance.SwapState(onlyInstance.dyingState);
        }
    }


    /*
     * Helper functions
     */
    private bool CheckForTargetsInRect(kRect rect)
    {
        bool retVal = false;

        // Returns true only when the spawner reports at least one enemy. Only then are both lists
        // cleared and refilled, so an empty query leaves their previous contents in place.
        List<SwEnemyFsm> potenList = enemySpawner.GetEnemiesInArea(rect);

        if (potenList.Count > 0)
        {
            potentialTargetList.Clear();
            potentialSiegeTargetList.Clear();
            foreach (SwEnemyFsm fsm in potenList)
            {
                // Hammers, cannons and flamers are sorted into the siege list, which
                // FindTargetInUnitList prefers over the other enemy types.
                if ((fsm.type == SwEnemyType.Hammer) || (fsm.type == SwEnemyType.Cannon) || (fsm.type == SwEnemyType.Flamer))
                {
                    potentialSiegeTargetList.Add(fsm);
                }
                else
                {
                    potentialTargetList.Add(fsm);
                }
            }
            retVal = true;
        }

        return retVal;
    }
    private void FindTargetInUnitList()
    {
        // After CheckForTargetsInRect returns true, at least one list is non-empty, so falling
        // through to potentialTargetList never meets an empty list.
        if (potentialSiegeTargetList.Count > 0)
        {
            pickUnitToDamage(potentialSiegeTargetList);
        }
        else
        {
            pickUnitToDamage(potentialTargetList);
        }
    }
    private void pickUnitToDamage(List<SwEnemyFsm> targets)
    {
        // Needs a non-empty list. The index comes from RandomInt between 0 and Count - 1, and the
        // chosen enemy's game object is cached with it.
        int randomIndex = LgBaseClass.RandomInt(0, targets.Count - 1);
        myCurTargetFsm = targets[randomIndex];
        myCurrentTarget = myCurTargetFsm.GetGameObject();
    }

    public void SetTarget(GameObject go)
    {
        myCurrentTarget = go;
    }

    public void SetTargetFsm(SwEnemyFsm theFsm)
    {
        myCurTargetFsm = theFsm;
    }

    private void UpdateKillZonePosition()
    {
        // Anchored at the front edge (x + 25) and at y plus half the height of 78 (y + 39), with a
        // fixed 32 by 100 size. At the start position (0, -50) this gives kRect(25, -11, 32, 100).
        // Only StartState and MovingState recompute it.
        KILL_ZONE = new kRect(sprite.animatedObject.transform.position.x + ((myExtents.x / 2f) + EXTENT_X_OFFSET), sprite.animatedObject.transform.position.y + (myExtents.y / 2f), 32f, 100f );
    }

    /*
     * IBlocker
     */
    public float GetBlockerXPosition()
    {
        return sprite.animatedObject.transform.position.x + ((myExtents.x / 2f) + EXTENT_X_OFFSET);
    }

    /// <summary>
    /// Empty, so hits through the blocker interface don't hurt the Reaper; in this class health
    /// changes only through DealDamageToSelf.
    /// </summary>
    public void DealDamage(float dmg) { }

    /***********************************************/
    /*
     * start state (walking off screen)
     */

    private class StartState : LgFsmState
    {
        // NOTE: This is a convenience. Cast the parent to the type
        // that this state belongs to.
        private SwReaperFsm mainFsm;

        public StartState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwReaperFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Fly);
            mainFsm.UpdateKillZonePosition();
            // Registered under fsmName; DyingState removes the same key.
            SwLevelSceneFsm.AddBlocker(fsmName, SwReaperFsm.onlyInstance);
            base.EnterState();
        }

        public override void DoUpdate()
        {
            if( mainFsm.sprite.UpdateAnimaton( GetDeltaTime() ) )
            {
                SwapState( mainFsm.movingState );
            }
            
            base.DoUpdate();
        }

        public override void ExitState()
        {
            base.ExitState();
        }
    }

    private class MeleeState : LgFsmState
    {
        private SwReaperFsm mainFsm;
        private float deltaTime;

        public MeleeState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwReaperFsm)parent;
        }
        public override void EnterState()
        {
            mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Atack );
            // Restarts the strike timer, so the first strike of each melee bout comes only after
            // more than 0.55 s.
            deltaTime = 0.0f;
            base.EnterState();
        }

        public override void DoUpdate()
        {
            deltaTime += GetDeltaTime();
            mainFsm.sprite.UpdateAnimaton( GetDeltaTime() );
            if (mainFsm.myHealth == 0)
            {
                SwapState(mainFsm.dyingState);
            }
            if (mainFsm.CheckForTargetsInRect(mainFsm.KILL_ZONE))
            {
                // A second probe, one unit wide at the sprite's own x. If nothing stands there,
                // the Reaper creeps forward at walking speed. If it finds enemies, it refills the
                // target lists with them, so the pick below comes from those enemies; otherwise
                // the lists still hold the kill-zone result.
                if (!mainFsm.CheckForTargetsInRect(new kRect((mainFsm.sprite.animatedObject.transform.position.x),(mainFsm.sprite.animatedObject.transform.position.y + (mainFsm.myExtents.y / 2f) ), 1 ,100f)))
                {
                    Vector3 posAfterMove = mainFsm.sprite.animatedObject.transform.position;
                    posAfterMove.x += (REAPER_SPEED * GetDeltaTime());
                    mainFsm.sprite.animatedObject.transform.position = posAfterMove;
                }
                mainFsm.FindTargetInUnitList();
                if (deltaTime > REAPER_INTERVAL)
                {
                    deltaTime = 0.0f;

                    // Each strike deals 75 splash damage to the picked enemy, then costs the
                    // Reaper 75 health.
                    mainFsm.myCurTargetFsm.DealDamage(REAPER_DAMAGE, DamageSource.Splash);
                    SwReaperFsm.DealDamageToSelf(REAPER_SELF_DAMAGE);
                }

            }
            else
            {
                SwapState(mainFsm.movingState);
            }
            
            base.DoUpdate();
        }

        public override void ExitState()
        {
            mainFsm.myCurrentTarget = null;
            mainFsm.myCurTargetFsm = null;
            base.ExitState();
        }
    }

    private class MovingState : LgFsmState
    {
        private SwReaperFsm mainFsm;

        public MovingState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwReaperFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Run);
            mainFsm.UpdateKillZonePosition();
            base.EnterState();
        }
        public override void DoUpdate()
        {
            mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
            // Dies when health is zero or once it walks past x = 260; the move below still runs on
            // that frame.
            if ((mainFsm.myHealth == 0) || (mainFsm.sprite.animatedObject.transform.position.x > 260f))
            {
                SwapState(mainFsm.dyingState);
            }
            Vector3 posAfterMove = mainFsm.sprite.animatedObject.transform.position;
            // 80 units per second, about 1.33 per frame at 60 frames per second. The kill zone
            // follows the sprite before the target check.
            posAfterMove.x += (REAPER_SPEED * GetDeltaTime());
            mainFsm.sprite.animatedObject.transform.position = posAfterMove;
            mainFsm.UpdateKillZonePosition();

            if (mainFsm.CheckForTargetsInRect(mainFsm.KILL_ZONE))
            {
                SwapState(mainFsm.meleeState);
            }

            base.DoUpdate();
        }

        public override void ExitState()
        {
            base.ExitState();
        }
    }

    private class DyingState : LgFsmState
    {
        private SwReaperFsm mainFsm;


        public DyingState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwReaperFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Die_By_Arrow );
            SwLevelSceneFsm.RemoveBlocker(fsmName);
            base.EnterState();
        }

        public override void DoUpdate()
        {
            // Only when the death clip reports finished are the sprite hidden and the machine
            // stopped.
            if (mainFsm.sprite.UpdateAnimaton( GetDeltaTime() ))
            {
                mainFsm.sprite.HideSprite( true );
                mainFsm.Stop();
                SwapState(null);//stops finite state machine
            }

            base.DoUpdate();
        }

        public override void ExitState()
        {
            base.ExitState();
        }
    }
}

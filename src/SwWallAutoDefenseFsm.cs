/*
 * Fires a timed area attack from the wall. It waits 30 seconds, then for about 5 seconds hits
 * every enemy inside a fixed rectangle with 100 splash damage once a second, then waits again,
 * over and over. The constructor records the single instance and builds both states. Start sets
 * the kill zone and the spawner reference before entering the wait state, and the two states then
 * hand control back and forth.
 */
using System.Collections.Generic;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public class SwWallAutoDefenseFsm : LgFsm
{
    private const float WAD_INTERVAL = 30f;
    private const float WAD_DURATION = 5f;
    private const float WAD_TICK = 1f;
    private const float WAD_DAMAGE = 100f;


    //can't figure out how to find an object by type, so I'll add an instance variable to do it manually
    private static SwWallAutoDefenseFsm onlyInstance;

    private SwEnemySpawnerFsm enemySpawner;

    //states
    private WaitState waitState;
    private FiringState fireState;

    //instance variables
    private kRect KILL_ZONE;
    private List<SwEnemyFsm> potentialTargetList;

    //end

    public SwWallAutoDefenseFsm()
        : base("SwWallAutoDefenseFsm")
    {
        //can't figure out how to find an object by type, so I'll add an instance variable to do it manually
        if (onlyInstance != null)
        {
            LgBaseClass.DebugAssert(false, "Can't have another SwWallAutoDefenseFsm!");
        }
        else
        {
            onlyInstance = this;
        }

        waitState = new WaitState(this);
        fireState = new FiringState(this);

        potentialTargetList = new List<SwEnemyFsm>();
    }

    public override void Destroy()
    {
        onlyInstance = null;
        base.Destroy();
    }

    public override void Start()
    {
        enemySpawner = SwLevelSceneFsm.GetSpawnerInstance();
        // Fixed; nothing in this class moves it.
        KILL_ZONE = new kRect(-80f, 60f, 100f, 220f);

        SwapState(waitState);
        base.Start();
    }

    public override void Stop()
    {
        base.Stop();
    }

    /*
     * helper functions
     */
    private bool CheckForTargetsInRect(kRect rect)
    {
        bool retVal = false;

        // potentialTargetList is refreshed only when the query finds enemies. FiringState reads it
        // only after a true result, so an old list is never used.
        List<SwEnemyFsm> potenList = enemySpawner.GetEnemiesInArea(rect);

        if (potenList.Count > 0)
        {
            potentialTargetList.Clear();
            foreach (SwEnemyFsm fsm in potenList)
            {
                    potentialTargetList.Add(fsm);
            }
            retVal = true;
        }

        return retVal;
    }



    /***********************************************/
    /*
     * Wait state
     */
    private class WaitState : LgFsmState
    {
        // NOTE: This is a convenience. Cast the parent to the type
        // that this state belongs to.
        SwWallAutoDefenseFsm mainFsm;
        private float deltaTime;

        public WaitState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwWallAutoDefenseFsm)parent;
        }

        public override void EnterState()
        {
            deltaTime = 0.0f;
            base.EnterState();
        }

        public override void DoUpdate()
        {

            deltaTime += GetDeltaTime();

            // Strictly greater than 30, counted from each entry into this state, so each volley
            // starts just after 30 seconds of waiting.
            if (deltaTime > WAD_INTERVAL)
            {
                SwapState(mainFsm.fireState);
            }
            
            base.DoUpdate();
        }

        public override void ExitState()
        {
            base.ExitState();
        }
    }

    /*
     * firing state
     */
    private class FiringState : LgFsmState
    {
        // NOTE: This is a convenience. Cast the parent to the type
        // that this state belongs to.
        SwWallAutoDefenseFsm mainFsm;
        float deltaTime;
        float tickTime;

        public FiringState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwWallAutoDefenseFsm)parent;
        }

        public override void EnterState()
        {
            deltaTime = tickTime = 0.0f;
            base.EnterState();
            
            // Both effects play once per volley at fixed positions.
            SwParticlePoolHolder.onlyInstance.wallAutoDefensePool.PlayParticleAtPosition(new Vector3(-21f, 15f, 20f));
            SwParticlePoolHolder.onlyInstance.wallAutoDefensePool.PlayParticleAtPosition(new Vector3(-50f, -69f, 20f));
        }

        public override void DoUpdate()
        {

            deltaTime += GetDeltaTime();
            tickTime += GetDeltaTime();

            // tickTime is reset to zero rather than reduced by WAD_TICK, so each frame's overshoot
            // is dropped and ticks drift late. Over the 5 second volley this gives four or five
            // damage ticks, depending on frame timing.
            if (tickTime > WAD_TICK)
            {
                if (mainFsm.CheckForTargetsInRect(mainFsm.KILL_ZONE))
                {
                    foreach (SwEnemyFsm target in mainFsm.potentialTargetList)
                    {
                        // Every enemy in the zone takes the damage, not one picked target.
                        target.DealDamage(WAD_DAMAGE, DamageSource.Splash);
                    }
                }
                tickTime = 0.0f;
            }

            // Checked after the tick, so a last tick and the end of the volley can fall on the
            // same frame.
            if (deltaTime > WAD_DURATION)
            {
                SwapState(mainFsm.waitState);
            }

            
            base.DoUpdate();
        }

        public override void ExitState()
        {
            base.ExitState();
        }
    }
}

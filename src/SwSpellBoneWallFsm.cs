using System.Collections.Generic;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Temporary wall that deals one burst of WOB_DAMAGE in its zone on entry, blocks enemies for
/// WOB_DURATION seconds, then removes itself.
/// </summary>
public class SwSpellBoneWallFsm : LgFsm, IBlocker
{

    private const string fsmName = "SwSpellBoneWallFsm";
    private const int WOB_DAMAGE = 5;
    private const float WOB_INTERVAL = 0.1f;
    private const float WOB_DURATION = 3f;

    //can't figure out how to find an object by type, so I'll add an instance variable to do it manually
    private static SwSpellBoneWallFsm onlyInstance;

    private SwEnemySpawnerFsm enemySpawner;
    private Vector3 wallPosition;

    //states
    private ActiveState activeState;

    //instance variables
    private kRect KILL_ZONE;
    private List<SwEnemyFsm> targetList;
    private Vector2 myExtents;
    //end

    public SwSpellBoneWallFsm()
        : base(fsmName)
    {
        //can't figure out how to find an object by type, so I'll add an instance variable to do it manually
        if (onlyInstance != null)
        {
            // Only asserts; the extra instance still runs but onlyInstance is the one registered
            // as a blocker.
            LgBaseClass.DebugAssert(false, "Can't have another SwSpellBoneWallFsm!");
        }
        else
        {
            onlyInstance = this;
        }

        activeState = new ActiveState(this);

        targetList = new List<SwEnemyFsm>();
    }

    public override void Destroy()
    {
        // Cleared so a later wall can register.
        onlyInstance = null;
        base.Destroy();
    }

    public override void Start()
    {
        myExtents = new Vector2(80f, 146f);
        wallPosition = new Vector3();
        // Needs a scene object named "WallofBone"; without it this line fails.
        wallPosition = LgBaseClass.FindGameObject("WallofBone").transform.position;
        enemySpawner = SwLevelSceneFsm.GetSpawnerInstance();

        SwapState(activeState);
        base.Start();
    }

    public override void Stop()
    {
        base.Stop();
    }

    /*
     * helper functions
     */
    private void SetKillZonePosition()
    {
        //this is trickier than I thought it would be
        KILL_ZONE = new kRect(wallPosition.x + (myExtents.x / 2f), wallPosition.y - (myExtents.y / 2f), 90f, 240f);
    }

    /*
     * IBlocker
     */
    public float GetBlockerXPosition()
    {
        // Blocking line at the wall's right edge, half its 80-unit width past its centre.
        return wallPosition.x + (myExtents.x / 2f);
    }

    /// <summary>
    /// The wall takes no damage; only its duration ends it.
    /// </summary>
    public void DealDamage(float dmg) { }

    /***********************************************/
    /*
     * active state
     */
    private class ActiveState : LgFsmState
    {
        // NOTE: This is a convenience. Cast the parent to the type
        // that this state belongs to.
        private SwSpellBoneWallFsm mainFsm;
        float deltaTime;
        float tickTime;

        public ActiveState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwSpellBoneWallFsm)parent;
        }

        public override void EnterState()
        {
            deltaTime = tickTime = 0.0f;
            mainFsm.SetKillZonePosition();
            // Damage is applied once, on entry; WOB_INTERVAL and tickTime are never used to repeat
            // it.
            SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(mainFsm.KILL_ZONE, SwSpellBoneWallFsm.WOB_DAMAGE, DamageSource.Spell, false);
            SwLevelSceneFsm.AddBlocker(fsmName, SwSpellBoneWallFsm.onlyInstance);
            base.EnterState();
        }

        public override void DoUpdate()
        {
            deltaTime += GetDeltaTime();

            if (deltaTime > WOB_DURATION)
            {
                // Blocker is removed before the scene removes the wall, so enemies are not held by
                // a wall that has been removed.
                SwLevelSceneFsm.RemoveBlocker(fsmName);
                SwLevelSceneFsm.RemoveWallOfBone();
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

//***************************************************************************************************************************
//*                                         SwSoulHarvestFsm
//*
//*		ActiveState is pretty basic, waiting till it is told what to do.
//***************************************************************************************************************************
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Class that holds single shard and creates animations
/// </summary>
public class SoulShard : SwTouchable
{
    /// <summary>
    /// Wraps an animated sprite so it can be tapped. A 65 by 65 box collider goes on the sprite
    /// object's first child, and a touch linker on the sprite object points back to this shard, so
    /// touches reach DoTouchDragBegin.
    /// </summary>
    public SoulShard(SwAnimatedSprite mySprite) : base("Soul Shard")
    {
        sprite = mySprite;
        collider = sprite.animatedObject.transform.GetChild(0).gameObject.AddComponent<BoxCollider>();
        collider.size = new Vector3(65f, 65f, 1f);
        SwTouchLinkerMB myTouchable = sprite.animatedObject.AddComponent<SwTouchLinkerMB>();
        myTouchable.myTouchableObject = this;
    }

    /// <summary>
    /// Only puts the sprite back at the origin of its parent, which for pooled shards is the
    /// SoulShardPool object set in FillShardPool. Handing the shard back to the pool is left to
    /// DeSpawnShard.
    /// </summary>
    public void DeSpawn()
    {
        sprite.animatedObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Restarts the clip but keeps it paused, so the shard stays still until tapped. It clears
    /// tapped and turns the collider back on because the pool reuses shards that an earlier tap
    /// disabled. Depth is always SHARD_Z.
    /// </summary>
    public void CreateAtPosition(Vector2 position)
    {
        sprite.PlayClip();
        sprite.PauseAnimation(true);
        tapped = false;
        collider.enabled = true;
        sprite.animatedObject.transform.position = new Vector3(position.x, position.y, SHARD_Z);
    }
    const float MOVE_SPEED_Y = 66.4f;
    const float SHARD_Z = 15;
    bool tapped;
    SwAnimatedSprite sprite;
    BoxCollider collider;


    /// <summary>
    /// The tapped flag makes each shard count once. The first touch adds one soul shard to the HUD,
    /// disables the collider so later touches miss, and unpauses the burst animation.
    /// </summary>
    public override void DoTouchDragBegin()
    {
        if (!tapped)
        {
            tapped = true;
            SwHudFsm.AddSoulShard();
            collider.enabled = false;
            sprite.PauseAnimation(false);
        }
    }

    /// <summary>
    /// Returns true when the shard should go back to the pool: either the sprite reports its
    /// animation done, or the shard has passed world y 180. It moves along its own y axis at 66.4
    /// units per second, tapped or not. With no parent rotation or scaling, a shard made at y 0
    /// passes 180 after about 2.7 seconds.
    /// </summary>
    public bool Update(float deltaTime)
    {
        bool finished = sprite.UpdateAnimaton(deltaTime);

        sprite.animatedObject.transform.Translate(0, MOVE_SPEED_Y * deltaTime, 0);
        if (sprite.animatedObject.transform.position.y > 180)
        {
            finished = true;
        }
        return finished;
    }
}

public class SwSoulHarvestFsm : LgFsm
{
    /// <summary>
    /// Caps how many shards can be on screen at once. SpawnShardAtPosition drops a request when no
    /// pooled shard is free.
    /// </summary>
    const int SHARD_COUNT = 40;
    ActiveState activeState;
    LgObjectPool<SoulShard> shardPool;
    //State Variables
    bool soulHarvestActive;
    bool soulStormActive;
    /// <summary>
    /// Backs the static Activate and Spawn calls. The constructor asserts there is only one
    /// instance, and Destroy clears it.
    /// </summary>
    static SwSoulHarvestFsm onlyInstance;

    public SwSoulHarvestFsm() : base("SwSoulHarvestFsm")
    {
        //Create States
        activeState = new ActiveState(this);
        LgBaseClass.DebugAssert(onlyInstance == null, "Can only create one instance of SwSoulHarvestFsm");
        onlyInstance = this;

        soulHarvestActive = false;
        soulStormActive   = false;
    }

    public override void Destroy()
    {
        onlyInstance = null;
        base.Destroy();
    }
    public override void Start()
    {
        FillShardPool();
        base.Start();
        // The FSM starts with no current state. Both Activate methods test for that null and swap
        // to ActiveState before starting a power.
        SwapState(null); // No construction required...
    }

    public override void Stop()
    {
        base.Stop();
    }
    /// <summary>
    /// A storm that is already running is not restarted, so repeated calls neither reset its five
    /// second timer nor replay the particle effect.
    /// </summary>
    public static void ActivateSoulStorm()
    {
        if (onlyInstance.CurrentState == null)
        {
            onlyInstance.SwapState(onlyInstance.activeState);
        }
        if (!onlyInstance.soulStormActive)
        {
            onlyInstance.activeState.ActivateSoulStorm();
        }
    }
    /// <summary>
    /// Like ActivateSoulStorm, a harvest that is already running keeps its remaining time instead
    /// of going back to 30 seconds.
    /// </summary>
    public static void ActivateSoulHarvest()
    {
        if (onlyInstance.CurrentState == null)
        {
            onlyInstance.SwapState(onlyInstance.activeState);
        }
        if (!onlyInstance.soulHarvestActive)
        {
            onlyInstance.activeState.ActivateSoulHarvest();
        }
    }
    public static void SpawnShardAtPosition(Vector2 position)
    {

        // A shard appears only when the level is not ending, at least one power is active and the
        // pool has a free shard. Otherwise the request is silently ignored.
        if (!SwLevelSceneFsm.endOfLevel)
        {
            if (onlyInstance.soulHarvestActive || onlyInstance.soulStormActive)
            {
                if (onlyInstance.shardPool.GetFreeCount() > 0)
                {
                    SoulShard newShard = onlyInstance.shardPool.UseObject();
                    newShard.CreateAtPosition(position);
                }
            }
        }
    }
    // Each state can use this it will update all objects the same way.
    void DeSpawnShard(SoulShard shard)
    {
        shard.DeSpawn();
        shardPool.FreeObject(shard);
    }

    void UpdateShards(float deltaTime)
    {
        foreach (SoulShard shard in shardPool.GetUsedObjects())
        {
            if (shard.Update(deltaTime))
                DeSpawnShard(shard);
        }
    }
    void FillShardPool()
    {
        shardPool = new LgObjectPool<SoulShard>("ShardPool");

        Transform parentTransform = LgBaseClass.FindGameObject("SoulShardPool").transform;

        // The ShardBurst animation has to exist before the SwAnimatedSprite objects below are
        // built from it.
        SwAnimationManager.CreateAnimationFromMaterial("ShardBurst", "SoulShard", new Vector2(65, 65), 3, 3, 8);

        for (int i = 0; i < SHARD_COUNT; i++)
        {
            SwAnimatedSprite shard = new SwAnimatedSprite("ShardBurst");
            shard.animatedObject.transform.parent = parentTransform;
            shard.animatedObject.transform.localPosition = new Vector3(0, 0, 0);
            shardPool.AddObject(new SoulShard(shard));
        }
    }

    #region State Definition
    //***************************************************************************************************************************
    //*
    //*  Active State
    //*
    //***************************************************************************************************************************
    class ActiveState : LgFsmState
    {
        const float SOULSTORM_DURATION = 5;
        const float DAMAGE_PER_TICK = 100f;
        const float TICK_INTERVAL = 1f;

        const float SOULHARVEST_DURATION = 30f;


        SwSoulHarvestFsm mainFsm;
        float soulStormDamageTicker;
        float soulStormTime;
        float soulHarvestTime;

        public ActiveState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwSoulHarvestFsm)parent;
            soulHarvestTime = 0;
            soulStormTime = 0;
            soulStormDamageTicker = 0;
        }
        public override void EnterState()
        {
        }
        public override void ExitState()
        {
        }
        /// <summary>
        /// Resetting the ticker means the first damage lands one full interval after activation.
        /// </summary>
        public void ActivateSoulStorm()
        {
            soulStormTime = SOULSTORM_DURATION;
            SwParticlePoolHolder.onlyInstance.soulStormPool.PlayParticleAtPosition(new Vector3(50, -50, 200));
            mainFsm.soulStormActive = true;// If you reactivate it, it will say it isn't done yet.
            soulStormDamageTicker = 0;
        }

        public void ActivateSoulHarvest()
        {
            soulHarvestTime = SOULHARVEST_DURATION;
            mainFsm.soulHarvestActive = true;
        }

        /// <summary>
        /// Shards update every frame, even after both powers end. In a storm, damage follows the
        /// ticker: with five seconds of time and a one second interval, ticks fire near 1, 2, 3, 4
        /// and 5 seconds. That gives about five hits of 100 across the rectangle at x -240, y 160,
        /// size 480 by 320. The storm flag only clears once the time drops below zero.
        /// </summary>
        public override void DoUpdate()
        {
            mainFsm.UpdateShards(GetDeltaTime());
            if (mainFsm.soulStormActive)
            {
                soulStormDamageTicker += GetDeltaTime();
                if (soulStormDamageTicker >= TICK_INTERVAL)
                {
                    // Subtract one interval rather than resetting, so time over the interval
                    // carries into the next tick.
                    soulStormDamageTicker -= TICK_INTERVAL;
                    SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(new kRect(-240, 160, 480, 320), DAMAGE_PER_TICK, DamageSource.Spell, false);
                }
                soulStormTime -= GetDeltaTime();
                if (soulStormTime < 0)
                {
                    mainFsm.soulStormActive = false;
                }
            }
            if (mainFsm.soulHarvestActive)
            {
                soulHarvestTime -= GetDeltaTime();
                if (soulHarvestTime < 0)
                {
                    mainFsm.soulHarvestActive = false;
                }
            }
            // Goes back to the null state only when no shard is still in use and both powers have
            // ended. Shards spawned near the end therefore finish their flight before the FSM goes
            // idle.
            if (mainFsm.shardPool.GetUsedCount() == 0 && !mainFsm.soulHarvestActive && !mainFsm.soulStormActive)
            {
                mainFsm.SwapState(null);
            }
        }
    }
    #endregion
}

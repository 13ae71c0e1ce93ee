/*
 * Drives one pooled junk bomb thrown by a junk titan. Spawn places it at a fixed depth and starts
 * it flying, moved each physics step under gravity. On reaching the ground, a bomb the player
 * touched explodes, while an untouched one rolls toward the wall until it passes a limit and
 * explodes. Dragging switches it to the grabbed state, and releasing throws it back into flight
 * with the release velocity. Exploding damages units in an area if the player touched the bomb,
 * otherwise the castle, then returns the bomb to the titan's pool.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;

public class SwJunkProjectileFsm : SwTouchable
{
    /// <summary>
    /// This depth is forced whenever the bomb's position is set, both on spawn and while dragged.
    /// </summary>
    private const float Z_POS = 35f;
    /// <summary>
    /// This is the ground height. A flying bomb below it lands, and a dragged bomb below it
    /// explodes.
    /// </summary>
    private const float MIN_Y = -80f;

    protected RollingState rollingState;
    protected InAirState inAirState;
    protected GrabbedState grabbedState;

    private SwEnemyJunkTitanFsm junkTitan;

    private GameObject bombObject;

    /// <summary>
    /// Set when a grab begins and cleared on each Spawn. It decides whether landing explodes or
    /// rolls, and whether an explosion hurts units or the castle.
    /// </summary>
    private bool touchedByPlayer;

    private string explodeSFX;

    public SwJunkProjectileFsm(GameObject myGameObject, SwEnemyJunkTitanFsm junkTitan)
        : base("JunkProjectile") 
    {
        rollingState = new RollingState(this);
        inAirState = new InAirState(this);
        grabbedState = new GrabbedState(this);

        bombObject = myGameObject;
        this.junkTitan = junkTitan;

        explodeSFX = "AllyExplosion";
    }

    public override void DoTouchDragBegin()
    {
        // A repeated drag-begin while already grabbed is ignored, so the drag offset is not
        // recomputed mid-drag.
        if (CurrentState != grabbedState)
        {
            SwapState(grabbedState);
        }
    }

    public override void DoTouchDragging()
    {
    }

    public override void DoTouchDragEnd()
    {
        // A drag end outside the grabbed state does nothing.
        if (CurrentState == grabbedState)
        {
            grabbedState.ThrowEnemy();
        }
    }

    public override void Start()
    {
        bombObject.transform.localPosition = Vector3.zero;
        base.Start();
    }


    public override void Stop()
    {
        base.Stop();
    }

    public virtual void Spawn(Vector2 position, Vector2 velocity)
    {
        bombObject.transform.position = new Vector3(position.x, position.y, Z_POS);
        // The velocity is stored in the flight state before the swap, so the first physics step
        // already uses it.
        inAirState.SetMotionVelocity(velocity);

        // A pooled bomb keeps the turn it picked up while rolling; its flight moves along its own axes.
        bombObject.transform.localRotation = Quaternion.identity;
        bombObject.active = true;
        touchedByPlayer = false;

        SwapState(inAirState);
    }

    public virtual void DeSpawn()
    {
        // Swapping to null first stops the state updates. The object is then hidden and handed
        // back to the titan's pool for a later Spawn.
        SwapState(null);
        bombObject.active = false;
        junkTitan.ReturnBombToPool(this);
    }

    public void Explode()
    {
        SwParticlePoolHolder.onlyInstance.debreePool.PlayParticleAtPosition(bombObject.transform.position);
        LgAudioManager.PlaySfx(explodeSFX, 0);

        // The projectile damage is passed to DamageCastle with its sign flipped.
        float damage = -SwEnemyJunkTitanFsm.GetProjectileDamage();

        if (touchedByPlayer)
        {
            // A touched bomb hurts units in an area around its position instead of the castle, so
            // the damage value above goes unused on this branch.
            SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(SwGameUtils.Vec3ToVec2(bombObject.transform.position), new Vector2(47, 50), 100, DamageSource.Splash);
        }
        else
        {
            SwWallDamageFsm.DamageCastle(damage);
        }    

        // After this call, no state is active and the bomb is back in the pool.
        DeSpawn();
    }

     protected class RollingState : LgFsmState
    {
        SwJunkProjectileFsm mainFsm;
    
        public RollingState(LgFsm parent)
             : base(parent)
        {
            mainFsm = (SwJunkProjectileFsm)parent;
        }

        public override void EnterState() { }
        public override void ExitState() { }
        
        public override void DoUpdate()
        {   
            // Negative speed along Vector3.back combined with a leftward translate of 200 units
            // per second in world space makes it roll toward the wall.
            mainFsm.bombObject.transform.RotateAroundLocal(Vector3.back, -10*GetDeltaTime());
            mainFsm.bombObject.transform.Translate(-200 * GetDeltaTime(), 0, 0, Space.World);
            
            // With a blocker present, the rolling bomb explodes once it passes the blocker's x
            // position; otherwise it explodes at x -60.
            if (SwLevelSceneFsm.blockerIsPresent)
            {
                if(mainFsm.bombObject.transform.position.x < SwLevelSceneFsm.blockerXPosition)
                {
                    mainFsm.Explode();
                }
            }
            else if (mainFsm.bombObject.transform.position.x < -60f)
            {
                mainFsm.Explode();
            }
        }
    }
    
    protected class GrabbedState : LgFsmState
    {
        SwJunkProjectileFsm mainFsm;

        /// <summary>
        /// The gap between the bomb and the touch point is captured at grab time, so the bomb keeps
        /// its place relative to the finger rather than jumping to it.
        /// </summary>
        Vector2 dragOffset;


        public GrabbedState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwJunkProjectileFsm)parent;
        }

        public override void EnterState()
        {
            dragOffset = mainFsm.bombObject.transform.position - SwGameUtils.ToDroidScreenCoords(mainFsm.myTouchTracker.touchData.position);
            // This flag stays set until the next Spawn, even if the bomb is thrown and lands
            // later.
            mainFsm.touchedByPlayer = true;
        }

        public override void DoUpdate()
        {
            // The offset is added to the raw touch coordinates before conversion, and z is
            // replaced with Z_POS.
            var newPosition = SwGameUtils.ToDroidScreenCoords(mainFsm.myTouchTracker.touchData.position.x + dragOffset.x, mainFsm.myTouchTracker.touchData.position.y + dragOffset.y, 0);
            mainFsm.bombObject.transform.position = new Vector3(newPosition.x, newPosition.y, Z_POS);
            
            // Pulling the bomb below ground level detonates it while it is still held.
            if (mainFsm.bombObject.transform.position.y < MIN_Y)
            {
                mainFsm.Explode();
            }
        }

        public override void ExitState()
        {
            // The tracker may be null here; when it exists, its drag is halted on leaving this
            // state.
            if (mainFsm.myTouchTracker != null)
            {
                mainFsm.myTouchTracker.HaltObjectDrag();
            }
        }

        public void ThrowEnemy()
        {
            // With no tracker, the bomb is thrown with zero velocity and simply falls under
            // gravity.
            if (mainFsm.myTouchTracker != null)
            {
                mainFsm.inAirState.SetMotionVelocity(mainFsm.myTouchTracker.ReleaseVelocity());
            }
            else
            {
                mainFsm.inAirState.SetMotionVelocity(new Vector2(0, 0));
            }

            mainFsm.SwapState(mainFsm.inAirState);
        }
    }
    
    protected class InAirState : LgFsmState
    {
        /// <summary>
        /// This is the ceiling. At or above it, horizontal motion stops and vertical motion is
        /// reset to GRAVITY_VECTOR.y.
        /// </summary>
        private const float MAX_Y = 3040f;

        /// <summary>
        /// This is a displacement applied once per physics step. Gravity, scaled by delta, builds
        /// up in it.
        /// </summary>
        Vector2 motion;
        SwJunkProjectileFsm mainFsm;

        public InAirState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwJunkProjectileFsm)parent;
            motion = Vector2.zero;
        }

        public void SetMotionVelocity(Vector2 velocity)
        {
            motion = velocity;
        }

        public override void EnterState() { }
        public override void DoUpdate() { }

        public override void DoPhysicsUpdate()
        {
            // Movement happens only in the physics update and is skipped entirely while paused.
            if (!LgCore.IsPaused())
            {
                UpdateInFlightPosition(GetDeltaTime());
            }
        }

        public override void ExitState() { }

        private void UpdateInFlightPosition(float delta)
        {
            // currentPosition is only a predicted position used for the bounds checks. The real
            // move is the Translate at the end, done in the bomb's own space.
            Vector3 currentPosition = mainFsm.bombObject.transform.position;

            motion += SwGameUtils.GRAVITY_VECTOR * delta;
            currentPosition += new Vector3(motion.x, motion.y, 0);

            // Beyond x 240, horizontal motion stops. Beyond -240, it reverses at half speed: for
            // example, -8 becomes 4.
            if (currentPosition.x > 240)
            {
                motion.x = 0;
            }
            else if (currentPosition.x < -240)
            {
                motion.x = -0.5f * motion.x;
            }

            if (currentPosition.y >= MAX_Y)
            {
                motion.y = SwGameUtils.GRAVITY_VECTOR.y;
                motion.x = 0;
            }
            else if ((currentPosition.y < MIN_Y))
            {
                // A touched bomb explodes on landing, and an untouched one starts rolling. Motion
                // is zeroed in both cases, so the final Translate moves nothing.
                if (mainFsm.touchedByPlayer)
                {
                    mainFsm.Explode();
                }
                else
                {
                    SwapState(mainFsm.rollingState);
                }

                motion.y = 0;
                motion.x = 0;
            }

            mainFsm.bombObject.transform.Translate(motion.x, motion.y, 0);
        }
    }
}

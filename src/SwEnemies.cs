/*
 * Defines six enemy kinds as subclasses of SwEnemyFsm, plus a drag-target base class and hazard
 * data types. Each enemy constructor picks a sprite and attribute set by name and replaces some
 * inherited states with nested state classes. Start assigns sounds, and Spawn places the unit and
 * sets its attack distance, speed and floor before calling base.Spawn. Once spawned, the current
 * state's DoUpdate advances timers and the animation, hits the castle, archers, necromancer or
 * blocker, and swaps to the next state. Each DealDamage override accepts damage only in listed
 * states.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;


/* ---------------------------------------------------------------
             SwEnemyAxemanFsm

          Created:  10/05/15
------------------------------------------------------------------ */

public class SwEnemyAxemanFsm : SwEnemyFsm
{
  /// <summary>
  /// The sprite and the unit attributes are both loaded by the same sprite key.
  /// </summary>
  public SwEnemyAxemanFsm() : base( "SwEnemyAxemanFsm" )
  {
    sprite = new SwAnimatedSprite( "SW_Sprite_Otto_Axeman" );

    LoadUnitAttributes( "SW_Sprite_Otto_Axeman" );

    type = SwEnemyType.Axeman;
  }

  public override void Start( GameObject parentObject )
  {
    base.Start( parentObject );

    // These sounds are set after base.Start has run, so they replace anything base.Start assigns
    // to the same fields.
    splashDeathSFX = "AxemanDeath";
    spellDeathSFX = "AxemanDeath";

    attackSFX = "AttackWithWeapon";
  }

  public override void Stop()
  {
    base.Stop();
  }

  public override void Spawn()
  {
    // Position, attack distance, speed and floor are set before base.Spawn so the shared spawn
    // logic finds them in place.
    SetGroundSpawnPosition();
    SetAttackDistanceWithOffset( 0.0f );
    SetGroundMoveSpeed();
    SetFloorForUnit();

    base.Spawn();
  }
}
/* ---------------------------------------------------------------
             SwEnemyBigstickMeleeFsm

          Created:  10/14/15
------------------------------------------------------------------ */

public class SwEnemyBigstickMeleeFsm : SwEnemyFsm
{
  /// <summary>
  /// Melee attack loop for the big-stick enemy: it hits the castle and the archers on a timer and,
  /// after six hits, moves to a rest state.
  /// </summary>
  protected class AttackingState : SwEnemyFsm.AttackingState
  {
    private SwEnemyBigstickMeleeFsm mainFsm;

    /// <summary>
    /// Accumulates modified time between hits, and keeps any remainder after each hit.
    /// </summary>
    protected  float attackTimer;
  /// <summary>
  /// Counts hits since this state was last entered, and is reset in EnterState.
  /// </summary>
  private int punchTally;

    public AttackingState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyBigstickMeleeFsm)parent;
    }

    public override void EnterState()
    {
      base.EnterState();

    // Resetting here gives every return from the rest state a fresh run of six hits.
    punchTally = 0;
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );

      mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() );

      attackTimer += mainFsm.GetModifiedDeltaTime();

      // Subtracting attackRate instead of zeroing keeps the overshoot. For example, with an
      // attackRate of 1.0 and steps of 0.4 the timer goes 0.4, 0.8, 1.2, then one hit lands and
      // 0.2 carries into the next interval.
      if( attackTimer > mainFsm.attackRate ) {
        attackTimer -= mainFsm.attackRate;

        SwWallDamageFsm.DamageCastle( -mainFsm.attackDamage );

        LgAudioManager.PlaySfx( mainFsm.attackSFX );

      // Every castle hit also takes a fixed 100 from the archers.
      SwZombieManagerFsm.ReduceArcherHPWithValue( SUPPORT_UNIT_DMG_GUESS );

      ++punchTally;

      // After the sixth hit the unit rests, and it is only blockable and draggable while resting.
      if( punchTally >= 6 ) {
        SwapState( mainFsm.punchRestState );
      }
      }
    }

    public override void ExitState()
    {
      base.ExitState();
    }
  }

  /// <summary>
  /// Behaviour while a blocker stands in front of the castle: the unit keeps a little clearance
  /// from the blocker and damages it on the attack timer.
  /// </summary>
  protected class BlockedState : SwEnemyFsm.BlockedState
  {
    /// <summary>
    /// The slide-back speed is in units per second of modified time. The buffer is how far past the
    /// blocker's x the unit keeps sliding back.
    /// </summary>
    private const float slideBackSpeed = 20.0f;
    private const float slideBackBuffer = 35.0f;

    private SwEnemyBigstickMeleeFsm mainFsm;
    private float attackTimer;

    public BlockedState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyBigstickMeleeFsm)parent;
    }

    public override void EnterState()
    {
      base.EnterState();

      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Block );
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );

      mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() );

      attackTimer += mainFsm.GetModifiedDeltaTime();

      if( SwLevelSceneFsm.blockerIsPresent ) {

        // Slide back a tad, if we're too close to the wall.
        if( mainFsm.GetGameObject().transform.position.x < SwLevelSceneFsm.blockerXPosition ) {
          // A unit that is already beyond the blocker's x is pushed back in the positive-x
          // direction at three times its own speed.
          mainFsm.GetGameObject().transform.Translate( mainFsm.unitHash.unitSpeedX * 3 * mainFsm.GetModifiedDeltaTime(), 0.0f, 0.0f );
        }
        else if( mainFsm.GetGameObject().transform.position.x < SwLevelSceneFsm.blockerXPosition + slideBackBuffer ) {
          // Within the buffer zone it eases back more slowly. For example, with the blocker at x
          // 100, a unit at 120 slides at 20 per second, and one at 140 stays put.
          mainFsm.GetGameObject().transform.Translate( slideBackSpeed * mainFsm.GetModifiedDeltaTime(), 0.0f, 0.0f );
        }

        // Damage the blocker.
        if( mainFsm.GetGameObject().transform.position.x >= SwLevelSceneFsm.blockerXPosition ) {
          // Damage is dealt only while the unit is at or behind the blocker's x, so a unit still
          // being pushed out does no harm.
          if( attackTimer > mainFsm.attackRate ) {
            attackTimer -= mainFsm.attackRate;

            SwLevelSceneFsm.DamageBlocker( -mainFsm.attackDamage );
          }
        }
      }
      else {
        // When the blocker is gone, the unit goes back to charging.
        mainFsm.SwapState( mainFsm.chargingState );
      }
    }

    public override void ExitState()
    {
      base.ExitState();
    }
  }

  /// <summary>
  /// Pause between hit sequences. It plays the recover clip and returns to attacking once the clip
  /// update reports true.
  /// </summary>
  protected class PunchRestState : LgFsmState
  {
    private SwEnemyBigstickMeleeFsm mainFsm;

    public PunchRestState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyBigstickMeleeFsm)parent;
    }

    public override void EnterState()
    {
      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Recover );
    // These two flags are raised only here and cleared in ExitState, so the unit can be blocked or
    // dragged only during the rest.
    mainFsm.isBlockable = true;
    mainFsm.isInDraggableState = true;
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );

      // UpdateAnimaton's result decides when the rest ends, so the rest lasts as long as the
      // recover clip.
      if( mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() ) ) {
        SwapState( mainFsm.attackingState );
      }
    }

    public override void ExitState()
    {
    mainFsm.isBlockable = false;
    mainFsm.isInDraggableState = false;
    }
  }

  /// <summary>
  /// A fixed amount taken from the archers on each melee hit.
  /// </summary>
  private const int SUPPORT_UNIT_DMG_GUESS = 100;

  private PunchRestState punchRestState;

  public SwEnemyBigstickMeleeFsm() : base( "SwEnemyBigstickMeleeFsm" )
  {
    sprite = new SwAnimatedSprite( "SW_Sprite_Otto_Bigstick_Melee" );

    LoadUnitAttributes( "SW_Sprite_Otto_Bigstick_Melee" );

    type = SwEnemyType.BigstickMelee;

    // This enemy cannot be captured, crushed, thrown or flicked. It flashes when hit.
    canBeCaptured = false;
    canBeCrushed = false;
    isThrowable = false;
    isAffectedByFlickAnything = false;
    flashesWhenDamaged = true;

    // These nested states replace the inherited attacking and blocked states, and punchRestState
    // is added only for this enemy.
    attackingState = new AttackingState( this );
    blockedState = new BlockedState( this );
    punchRestState = new PunchRestState( this );

    defaultAnim = SwAnimationType.SW_Action_Run;
  }

  public override void Start( GameObject parentObject )
  {
    base.Start( parentObject );

    splashDeathSFX = "BossDeath";
    spellDeathSFX = "BossDeath";
    archerDeathSFX = "BossDeath";
  }

  public override void Stop()
  {
    base.Stop();
  }

  public override void Spawn()
  {
    SetGroundSpawnPosition();
    SetAttackDistanceWithOffset( 0.0f );
    SetGroundMoveSpeed();
    SetFloorForUnit();

    base.Spawn();
  }
}
/* ---------------------------------------------------------------
             SwEnemyBigstickRangedFsm

          Created: 07/23/15
------------------------------------------------------------------ */

public class SwEnemyBigstickRangedFsm : SwEnemyFsm
{
  /// <summary>
  /// Ranged attack cycle: play the target clip, then loop the attack clip and fire a cannonball on
  /// frames 2, 8 and 14. Between passes the clip waits paused for one second, and once at least six
  /// shots are counted at the end of a pass the unit moves to the blocking state.
  /// </summary>
  protected class AttackingState : SwEnemyFsm.AttackingState
  {
    private SwEnemyBigstickRangedFsm mainFsm;

    private bool isAiming;
    private bool isFiring;
    /// <summary>
    /// Counts shots since EnterState. It is compared against 6 only when a pass of the attack clip
    /// completes.
    /// </summary>
    private int fireCount;
    /// <summary>
    /// Time left before a paused clip is allowed to resume. It is set to 1.0 after each pass that
    /// stays under six shots.
    /// </summary>
    private float delayTimer;

    public AttackingState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyBigstickRangedFsm)parent;
    }

    public override void EnterState()
    {
      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Target );

      isFiring = false;
      fireCount = 0;
      delayTimer = 0.0f;
      // aw is the inherited attack accumulator. It is cleared here even though this cycle runs on
      // frames and timers.
      aw = 0.0f;
    }

    public override void ExitState()
    {
      // Unpauses the sprite so the next state does not start frozen.
      mainFsm.sprite.PauseAnimation( false );
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );

      // The first completed clip is the target clip and it starts the firing. Each later
      // completion ends one pass of the attack clip.
      if( mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() ) ) {
        if( !isFiring ) {
          isFiring = true;
          mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Atack );
        }
        else {
          // launch into block state after number of shots fired
          mainFsm.sprite.PauseAnimation( true );
          // default back to the first frame until the next cannon fires
          mainFsm.sprite.SetFrame( 0 );

          // With three firing frames per pass, and each counted once, six shots take two passes of
          // the clip.
          if( fireCount < 6 ) {
            delayTimer = 1.0f;
          }
          else {
            mainFsm.SwapState( mainFsm.blockingState );
          }
        }
      }
      else {
        // Enemies wait a second before shooting all the catapult frames.
        if( delayTimer > 0.0f ) {
          // While the delay runs the sprite stays paused on frame 0. Once it reaches zero the
          // animation is released for the next pass.
          delayTimer -= mainFsm.GetModifiedDeltaTime();
        }
        else {
          mainFsm.sprite.PauseAnimation( false );
        }

        // fireCount rises on each update where one of these frames is current and firing has
        // begun. No shots are fired during the target clip.
        if( mainFsm.sprite.IsNowFrame( 2 ) ||
            mainFsm.sprite.IsNowFrame( 8 ) ||
            mainFsm.sprite.IsNowFrame( 14 ) ) {
          if( isFiring ) {
            fireNextGuy();

            ++fireCount;
          }
        }
      }
    }

    /// <summary>
    /// Fires one cannonball from just in front of the unit toward a point at x -50 on its own
    /// height and depth, aimed at the wall. It carries the absolute attack damage for the wall.
    /// </summary>
    private void fireNextGuy()
    {
      EnemyProjectileData data;
      data.wallDamage = Mathf.Abs( mainFsm.attackDamage );
      // Support units take 150 from this shot, against 50 from the plain cannon.
      data.supportUnitDamage = 150.0f;

      SwProjectileManager.onlyInstance.cannonballPool.FireProjectile( mainFsm.GetPosition() + new Vector3( -45.0f, 15.0f, 0.0f ),
                                                                      new Vector3( -50.0f, mainFsm.GetPosition().y, mainFsm.GetPosition().z ),
                                                                      1.0f,
                                                                      SwWallDamageFsm.onlyInstance,
                                                                      data );

      LgAudioManager.PlaySfx( mainFsm.attackSFX );
    }
  }

  /// <summary>
  /// Shield phase after a volley: the block clip plays up to frame 8 and holds there, resumes for
  /// the last half second, and then the unit goes back to attacking after four seconds.
  /// </summary>
  protected class BlockingState : LgFsmState
  {
    private SwEnemyBigstickRangedFsm mainFsm;
    private float blockTimer;

    public BlockingState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyBigstickRangedFsm)parent;
    }

    public override void EnterState()
    {
      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Block );

      blockTimer = 4.0f;
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );
      mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() );

      // Pausing on frame 8 holds the block pose for most of the timer.
      if( mainFsm.sprite.IsNowFrame( 8 ) ) {
        mainFsm.sprite.PauseAnimation( true );
      }

      blockTimer -= mainFsm.GetModifiedDeltaTime();

      // In the final 0.5 seconds the clip is released so it can play out before the state ends.
      if( blockTimer > 0.0f && blockTimer <= 0.5f ) {
        mainFsm.sprite.PauseAnimation( false );
      }

      // Re-entering attackingState runs its EnterState, which starts a new target clip and resets
      // fireCount.
      if( blockTimer <= 0.0f ) {
        mainFsm.SwapState( mainFsm.attackingState );
      }
    }
  }

  /// <summary>
  /// This state is added only for this enemy. DealDamage treats it as nearly immune.
  /// </summary>
  protected BlockingState blockingState;

  public SwEnemyBigstickRangedFsm() : base( "SwEnemyBigstickRangedFsm" )
  {
    sprite = new SwAnimatedSprite( "SW_Sprite_Otto_Bigstick_Ranged" );

    LoadUnitAttributes( "SW_Sprite_Otto_Bigstick_Ranged" );

    type = SwEnemyType.BigstickRanged;

    canBeCaptured = false;
    canBeCrushed = false;
    isThrowable = false;
    isAffectedByFlickAnything = false;
    flashesWhenDamaged = true;

    // Attack damage comes from a scale factor of -40. fireNextGuy uses its absolute value for wall
    // damage.
    SetDamageWithScaleFactor( -40.0f );

    defaultAnim = SwAnimationType.SW_Action_Run;

    attackingState = new AttackingState( this );
    blockingState = new BlockingState( this );
  }

  public override void Start( GameObject parentObject )
  {
    base.Start( parentObject );

    splashDeathSFX = "BossDeath";
    spellDeathSFX = "BossDeath";
    archerDeathSFX = "BossDeath";
  }

  public override void Stop()
  {
    base.Stop();
  }

  public override void Spawn()
  {
    SetGroundSpawnPosition();
    // An offset of 200 makes this enemy stop and fire from farther out than the melee units, which
    // use an offset of 0.
    SetAttackDistanceWithOffset( 200.0f );
    SetGroundMoveSpeed();
    SetFloorForUnit();

    base.Spawn();
  }

  /// <summary>
  /// Damage applies only in the charging, attacking, blocked and recovering states. In the blocking
  /// state it applies only when a single hit is larger than unitMaxHealth. In any other state the
  /// hit is ignored entirely, including the red flash.
  /// </summary>
  public override void DealDamage( float damage, DamageSource source )
  {
    // NOTE: The Boss has an extra state that is immune
    //       to damage unless the amount is a One Hit.
    if( CurrentState == chargingState ||
        CurrentState == attackingState ||
        CurrentState == blockedState   ||
        CurrentState == recoveringState ||
        ( CurrentState == blockingState && damage > unitMaxHealth ) ) {
      FlashRed();

      unitHealth -= damage;

      // Death needs health strictly below zero. For example, 100 health minus 100 damage leaves 0
      // and the unit stays alive. isDead stops a second lethal hit from switching state again.
      if( unitHealth < 0.0f && !isDead ) {
        isDead = true;

        // Only Splash, Spell and Arrow sources switch to the archer death state here.
        switch( source ) {
          case DamageSource.Splash:
          case DamageSource.Spell:
          case DamageSource.Arrow:
            SwapState( archerDeathState );
            break;
        }
      }
    }
  }
}
/* ---------------------------------------------------------------
             SwEnemyCannonFsm
     Created fresh:    02/17/15
     Original Created: 08/13/14
------------------------------------------------------------------ */

public class SwEnemyCannonFsm : SwEnemyFsm
{
  /// <summary>
  /// Cannon attack: the attack clip runs and a cannonball is launched whenever frame 3 is current.
  /// The unit can be dragged for the whole attack.
  /// </summary>
  protected class AttackingState : SwEnemyFsm.AttackingState
  {
    private SwEnemyCannonFsm mainFsm;

    public AttackingState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyCannonFsm)parent;
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );

      mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() );

      // Firing is tied to the animation frame rather than a timer, so the rate of fire follows the
      // clip's length and the modified time step.
      if( mainFsm.sprite.IsNowFrame( 3 ) ) {
        EnemyProjectileData data;
        data.wallDamage = Mathf.Abs( mainFsm.attackDamage );
        // This shot carries 50 support-unit damage and the absolute attack damage for the wall.
        data.supportUnitDamage = 50.0f;

        SwProjectileManager.onlyInstance.cannonballPool.FireProjectile( mainFsm.GetPosition() + new Vector3( -45.0f, 15.0f, 0.0f ),
                                                                        new Vector3( -50.0f, mainFsm.GetPosition().y, mainFsm.GetPosition().z ),
                                                                        1.0f,
                                                                        SwWallDamageFsm.onlyInstance,
                                                                        data );

        LgAudioManager.PlaySfx( mainFsm.attackSFX );
      }
    }

    public override void EnterState()
    {
      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Atack );

      aw = 0.0f;

      // Dragging is allowed only while attacking, and ExitState clears the flag again.
      mainFsm.isInDraggableState = true;
    }

    public override void ExitState()
    {
      mainFsm.isInDraggableState = false;
    }
  }

  public SwEnemyCannonFsm() : base( "SwEnemyCannonFsm" )
  {
    sprite = new SwAnimatedSprite( "SW_Sprite_Otto_Cannon" );

    LoadUnitAttributes( "SW_Sprite_Otto_Cannon" );

    type = SwEnemyType.Cannon;

    canBeCrushed = false;
    canBeCaptured = false;
    isThrowable = false;

    SetDamageWithScaleFactor( -40.0f );

    defaultAnim = SwAnimationType.SW_Action_Run;
    attackingState = new AttackingState( this );
  }

  public override void Start( GameObject parentObject )
  {
    base.Start( parentObject );

    attackSFX = "CatapultAttack";
  }

  public override void Stop()
  {
    base.Stop();
  }

  public override void Spawn()
  {
    // The cannon uses its own placement instead of SetGroundSpawnPosition: a fixed X of 550 and a
    // random Y between 90 and 105.
    float randomXpos = 550.0f;
    float randomYpos = LgBaseClass.RandomFloat( 90.0f,   105.0f );
    // The Y offset is divided by 50, so ratioInRange only spans 0 to 0.3. For example, a Y of 100
    // gives 0.2, which is passed with 40 and 60 to a linear interpolation to produce zPos.
    float ratioInRange = ( randomYpos - 90.0f ) / 50.0f;

    zPos = LgMath.InterpOnType( InterpType.Linear, 40.0f, 60.0f, ratioInRange, false );
    SetPosition( SwGameUtils.ToDroidScreenCoords( randomXpos, randomYpos, zPos ) );

    // The larger offset keeps the cannon firing from range.
    SetAttackDistanceWithOffset( 201.71f );
    SetGroundMoveSpeed();
    SetFloorForUnit();

    base.Spawn();
  }

  /// <summary>
  /// Same damage gate as the other ranged units, without a flash: hits outside the four listed
  /// states are ignored. Lethal Splash, Spell or Arrow damage switches to the archer death state.
  /// </summary>
  public override void DealDamage( float damage, DamageSource source )
  {
    if( CurrentState == chargingState ||
        CurrentState == attackingState ||
        CurrentState == blockedState   ||
        CurrentState == recoveringState ) {
      unitHealth -= damage;

      if( unitHealth < 0.0f && !isDead ) {
        isDead = true;

        switch( source ) {
          case DamageSource.Splash:
          case DamageSource.Spell:
          case DamageSource.Arrow:
            SwapState( archerDeathState );
            break;
        }
      }
    }
  }
}
/* ---------------------------------------------------------------
              SwEnemyFlamerFsm

            Created: 08/03/15
------------------------------------------------------------------ */

public class SwEnemyFlamerFsm : SwEnemyFsm
{
  /// <summary>
  /// Seconds of modified time the flamer can keep attacking. It drains only in AttackingState and
  /// decides whether the flamer attacks or explodes.
  /// </summary>
  private float flamerFuel;
  /// <summary>
  /// The x at which a flamer with no fuel explodes. It is the attack distance with a zero offset.
  /// </summary>
  private float impactPoint;

  public SwEnemyFlamerFsm() : base( "SwEnemyFlamerFsm" )
  {
    sprite = new SwAnimatedSprite( "SW_Sprite_Otto_Flamer" );

    LoadUnitAttributes( "SW_Sprite_Otto_Flamer" );

    type = SwEnemyType.Flamer;

    canBeCaptured = false;

    SetDamageWithScaleFactor( -25.0f );

    attackRate = 0.3f;
    // With a 0.3 second attackRate, a 3.1 second tank gives ten castle hits in one continuous
    // attack (3.1 / 0.3 is about 10.3).
    flamerFuel = 3.1f;

    // All three states are replaced, which changes the flamer's charge, attack and recovery flow.
    recoveringState = new RecoveringState( this );
    attackingState = new AttackingState( this );
    chargingState = new ChargingState( this );
  }

  public override void Start( GameObject parentObject )
  {
    base.Start( parentObject );

    attackSFX = "CatapultAttack";
  }

  public override void Stop()
  {
    base.Stop();
  }

  public override void Spawn()
  {
    SetGroundSpawnPosition();
    SetAttackDistanceWithOffset( 0.0f );

    // attackDistance is read between the two calls, so impactPoint keeps the zero-offset distance
    // before the 122.55 offset replaces it.
    impactPoint = attackDistance;

    SetAttackDistanceWithOffset( 122.55f );
    SetGroundMoveSpeed();
    SetFloorForUnit();

    // A pooled flamer comes back with a full tank.
    flamerFuel = 3.1f;

    base.Spawn();
  }

  public override void DealDamage( float damage, DamageSource source )
  {
    if( CurrentState == chargingState ||
        CurrentState == attackingState ||
        CurrentState == blockedState   ||
        CurrentState == recoveringState ) {
      unitHealth -= damage;

      if( unitHealth < 0.0f && !isDead ) {
        isDead = true;

        switch( source ) {
          case DamageSource.Splash:
          case DamageSource.Spell:
          case DamageSource.Arrow:
            // Lethal hits from these sources send the flamer to splash death, so it explodes
            // instead of dying like an archer victim.
            SwapState( splashDeathState );
            break;
        }
      }
    }
  }

  /// <summary>
  /// The flamer's explosion applies 1000 Splash damage through the spawner to units inside a
  /// rectangle built from its x minus 50 and fixed sizes.
  /// </summary>
  protected override void DealSplashDamage()
  {
    SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea( new kRect( GetPosition().x - 50.0f,
                                                              160.0f,
                                                              100.0f,
                                                              320.0f ),
                                                   1000.0f,
                                                   DamageSource.Splash,
                                                   false );
  }

  /// <summary>
  /// The flamer skips recovery: entering this state hands control straight back to charging.
  /// </summary>
  protected class RecoveringState : SwEnemyFsm.RecoveringState
  {
    private SwEnemyFlamerFsm mainFsm;

    public RecoveringState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyFlamerFsm)parent;
    }

    public override void DoUpdate()
    {
    }

    public override void EnterState()
    {
        SwapState( mainFsm.chargingState );

      mainFsm.isInDraggableState = true;
    }

    public override void ExitState()
    {
      mainFsm.isInDraggableState = false;
    }
  }

  /// <summary>
  /// The flamer keeps moving every update and decides by fuel whether to stop and attack or to run
  /// in and explode.
  /// </summary>
  protected class ChargingState : SwEnemyFsm.ChargingState
  {
    private SwEnemyFlamerFsm mainFsm;

    public ChargingState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyFlamerFsm)parent;
    }

    public override void EnterState()
    {
      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Run );

      mainFsm.isInDraggableState = true;
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );
      mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() );

      mainFsm.GetGameObject().transform.Translate( mainFsm.moveSpeed * mainFsm.GetModifiedDeltaTime(), 0.0f, 0.0f );

      // While a blocker is present, reaching it leads to the blocked state if fuel remains, and to
      // an explosion if not.
      if( SwLevelSceneFsm.blockerIsPresent ) {
        if( mainFsm.GetGameObject().transform.position.x < SwLevelSceneFsm.blockerXPosition ) {
          if( mainFsm.flamerFuel > 0.0f ) {
            SwapState( mainFsm.blockedState );
          }
          else {
            SwapState( mainFsm.splashDeathState );
          }
        }
      }
      else if( mainFsm.GetPosition().x < mainFsm.attackDistance ) {
        // Without a blocker, a fuelled flamer stops at the offset attack distance to flame the
        // castle.
        if( mainFsm.flamerFuel > 0.0f ) {
          SwapState( mainFsm.attackingState );
        }
        else if( mainFsm.GetPosition().x < mainFsm.impactPoint ) {
          SwapState( mainFsm.splashDeathState );
        }
      }
    }

    public override void ExitState()
    {
      mainFsm.isInDraggableState = false;
    }
  }

  /// <summary>
  /// Flame attack: it burns fuel every update, damages the castle on the attack timer and owns a
  /// particle ticket for the flame effect.
  /// </summary>
  protected class AttackingState : SwEnemyFsm.AttackingState
  {
    private SwEnemyFlamerFsm mainFsm;
    private ISwParticleTicket particleTicket;

    public AttackingState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyFlamerFsm)parent;
    }

    public override void EnterState()
    {
      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Atack );

      aw = 0.0f;

      mainFsm.isInDraggableState = true;

      // The flame effect is attached to the sprite's transform at a fixed offset. The ticket is
      // returned in ExitState.
      particleTicket = SwParticlePoolHolder.onlyInstance.flamerAttackPool.RequestTicket( mainFsm.sprite.animatedObject.transform,
                                                                                            new Vector3( -28.0f, -15.0f, 0.0f ) );
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );
      mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() );

      // Fuel drains only here, so it lasts across attack spells until Spawn refills it.
      mainFsm.flamerFuel -= mainFsm.GetModifiedDeltaTime();

      // Once the fuel runs out the flamer returns to charging, and the charging state then sends
      // it on toward impactPoint to explode.
      if( mainFsm.flamerFuel < 0.0f ) {
        mainFsm.SwapState( mainFsm.chargingState );
      }

      aw += mainFsm.GetModifiedDeltaTime();

      if( aw > mainFsm.attackRate ) {
        aw -= mainFsm.attackRate;

        SwWallDamageFsm.DamageCastle( -mainFsm.attackDamage );

        LgAudioManager.PlaySfx( mainFsm.attackSFX );
      }
    }

    public override void ExitState()
    {
      // Returning the ticket ends the flame effect whenever the state is left for any reason.
      particleTicket.ReturnTicket();

      mainFsm.isInDraggableState = false;
    }
  }
}
/* ---------------------------------------------------------------
             SwEnemyFlyerFsm

          Created: 08/03/15
------------------------------------------------------------------ */

public class SwEnemyFlyerFsm : SwEnemyFsm
{
  /// <summary>
  /// What a flyer attacks. The choice is made each time its attacking state is entered.
  /// </summary>
  public enum FlyerTarget
  {
    Necromancer,
    Archers,
    Wall,
  };

  protected class AttackingState : SwEnemyFsm.AttackingState
  {
    private SwEnemyFlyerFsm mainFsm;
    /// <summary>
    /// Chosen in EnterState and fixed until the state is entered again.
    /// </summary>
    private FlyerTarget target;

    public AttackingState( LgFsm parent ) : base( parent )
    {
      mainFsm = (SwEnemyFlyerFsm)parent;
    }

    public override void DoUpdate()
    {
      mainFsm.UpdateFlashAndFrozenTimer( GetDeltaTime() );

      mainFsm.sprite.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() );

      // The reticle plays once and then hides itself when its clip update reports true.
      if( mainFsm.aimingReticle.UpdateAnimaton( mainFsm.GetModifiedDeltaTime() ) ) {
        mainFsm.aimingReticle.HideSprite( true, 0.0f );
      }

      aw += mainFsm.GetModifiedDeltaTime();

      // Each time aw reaches attackRate, the chosen target takes one hit: 100 to the necromancer
      // or the archers, or the attack damage to the castle.
      if( aw >= mainFsm.attackRate ) {
        aw -= mainFsm.attackRate;

        if( target == FlyerTarget.Necromancer ) {
          SwNecroFsm.DealDamage( 100.0f );
        }

        if( target == FlyerTarget.Archers ) {
        SwZombieManagerFsm.ReduceArcherHPWithValue( 100.0f );
        }

        if( target == FlyerTarget.Wall ) {
          SwWallDamageFsm.DamageCastle( -mainFsm.attackDamage );
        }

        LgAudioManager.PlaySfx( mainFsm.attackSFX );
      }

      // We're chasing after a dead necromancer, reset to not waste damage.
      if( target == FlyerTarget.Necromancer && SwGameUtils.LevelEventsInfo.necroKilled ) {
        // Swapping to the same state lets EnterState pick a new target once the necromancer is
        // dead.
        mainFsm.SwapState( mainFsm.attackingState );
      }

      // The same re-pick happens when no zombies are left to hit as archers.
      if( target == FlyerTarget.Archers && SwGameUtils.LevelEventsInfo.currentZombies == 0 ) {
        mainFsm.SwapState( mainFsm.attackingState );
      }
    }

    public override void EnterState()
    {
      mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Atack );

      aw = 0.0f;

      mainFsm.isInDraggableState = true;

      // Target priority: the necromancer while the player has a wizard and it lives, then the
      // archers while zombies exist, and otherwise the wall. The reticle is moved over the chosen
      // target.
      if( SwGameInstance.player.Wizard && !SwGameUtils.LevelEventsInfo.necroKilled ) {
        target = FlyerTarget.Necromancer;
        mainFsm.aimingReticle.animatedObject.transform.position = new Vector3( -120.0f, 128.0f, 0.0f );
      }
      else if( SwGameUtils.LevelEventsInfo.currentZombies > 0 ) {
        target = FlyerTarget.Archers;
        mainFsm.aimingReticle.animatedObject.transform.position = new Vector3( -48.0f, 54.08f, 0.0f );
      }
      else {
        target = FlyerTarget.Wall;
        mainFsm.aimingReticle.animatedObject.transform.position = new Vector3( -50.0f, -20.0f, 0.0f );
      }

      mainFsm.aimingReticle.PlayClip();
      mainFsm.aimingReticle.HideSprite( false, 0.0f );
    }

    public override void ExitState()
    {
      mainFsm.isInDraggableState = false;

      mainFsm.aimingReticle.HideSprite( true, 0.0f );
    }
  }

  /// <summary>
  /// Created in Start and used by AttackingState, so Start must run before the flyer attacks.
  /// </summary>
  private SwAnimatedSprite aimingReticle;

  public SwEnemyFlyerFsm() : base( "SwEnemyFlyerFsm" )
  {
    sprite = new SwAnimatedSprite( "SW_Sprite_Otto_Flyer" );

    LoadUnitAttributes( "SW_Sprite_Otto_Flyer" );

    type = SwEnemyType.Flyer;

    canBeCrushed = false;
    canBeCaptured = false;
    isThrowable = false;

    SetDamageWithScaleFactor( -40.0f );

    // One hit every 0.96 seconds of modified time.
    attackRate = 0.96f;

    defaultAnim = SwAnimationType.SW_Action_Run;
    attackingState = new AttackingState( this );

    splashDeathSFX = "FlierDeath";
    spellDeathSFX = "FlierDeath";
    archerDeathSFX = "FlierDeath";

    attackSFX = "FlierAttack";
  }

  public override void Start( GameObject parentObject )
  {
    base.Start( parentObject );

    aimingReticle = new SwAnimatedSprite( "AimingReticule" );
  }

  public override void Stop()
  {
    base.Stop();
  }

  public override void Spawn()
  {
    // Flyers use a fixed depth of 60 and a random height between 230 and 263, higher than the
    // ground spawns.
    zPos = 60.0f;

    SetPosition( SwGameUtils.ToDroidScreenCoords( 550.0f,
                                                  LgBaseClass.RandomFloat( 230.0f, 263.0f ),
                                                  zPos ) );

    // The stop point is the screen x for 320 plus a random 0 to 75, so flyers spread out instead
    // of stacking at one distance.
    attackDistance = SwGameUtils.ToDroidScreenCoords( 320.0f, 0.0f, 0.0f ).x;
    attackDistance += LgBaseClass.RandomFloat( 0.0f, 75.0f );

    SetGroundMoveSpeed();
    SetFloorForUnit();

    base.Spawn();
  }

  /// <summary>
  /// Damage applies only in the four listed states. Lethal Splash, Spell or Arrow damage switches
  /// to the archer death state.
  /// </summary>
  public override void DealDamage( float damage, DamageSource source )
  {
    if( CurrentState == chargingState ||
        CurrentState == attackingState ||
        CurrentState == blockedState   ||
        CurrentState == recoveringState ) {
      unitHealth -= damage;

      if( unitHealth < 0.0f && !isDead ) {
        isDead = true;

        switch( source ) {
          case DamageSource.Splash:
          case DamageSource.Spell:
          case DamageSource.Arrow:
            SwapState( archerDeathState );
            break;
        }
      }
    }
  }
}
/* ---------------------------------------------------------------
              SwTouchableFsm
              Created 06/22/16
------------------------------------------------------------------ */


/* ---------------------------------------------------------------
                   SwTouchable
------------------------------------------------------------------ */
public class SwTouchable : LgFsm
{
  /// <summary>
  /// The tracker currently dragging this object. It is null when not linked.
  /// </summary>
  public SwTouchTracker myTouchTracker;

  public bool beingDragged = false;

  public SwTouchable( string name ) : base( name ) {}

  /// <summary>
  /// Marks the object as dragged and stores the tracker. It returns this object so the caller can
  /// keep it from the same call.
  /// </summary>
  public SwTouchable LinkTouchTracker( SwTouchTracker thisTracker )
  {
    beingDragged = true;
    myTouchTracker = thisTracker;

    return this;
  }

  /// <summary>
  /// Clears both the tracker and the dragged flag. It must be paired with LinkTouchTracker to end a
  /// drag.
  /// </summary>
  public void UnlinkTouchTracker()
  {
    beingDragged = false;
    myTouchTracker = null;
  }

  /// <summary>
  /// Empty hooks for the start, middle and end of a drag. Subclasses override the ones they need.
  /// </summary>
  public virtual void DoTouchDragBegin()
  {
  }

  public virtual void DoTouchDragging()
  {
  }

  public virtual void DoTouchDragEnd()
  {
  }
}

/* ---------------------------------------------------------------
                   SwHazards
                Created 11/29/16
------------------------------------------------------------------ */
public struct SwAffectedZone
{
  /// <summary>
  /// The two ends of the range a hazard affects.
  /// </summary>
  public float fromPoint;
  public float toPoint;

  public SwAffectedZone( float from, float to )
  {
    fromPoint = from;
    toPoint = to;
  }
}

/// <summary>
/// Settings for one hazard: each effect amount has a matching Var field, a zone it affects, and
/// flags for which unit kinds and projectiles it touches.
/// </summary>
public class SwHazard : LgFsm
{
  public float duration;

  public float speed;
  public float speedVar;

  public float liftUp;
  public float liftUpVar;

  public float pushBack;
  public float pushBackVar;

  public float moveSideways;
  public float moveSidewaysVar;

  public float damage;
  public float damageVar;

  public float acceleration;
  public float accelerationVar;

  public SwAffectedZone affectZone;

  public bool shouldAffectLandUnits;
  public bool shouldAffectSiegeEngines;
  public bool shouldAffectDragons;

  public bool shouldAffectFormations;

  public bool shouldAffectRocks;
  public bool shouldAffectArrows;

  public bool shouldProtectCastle;

  public bool shouldMakeStrongPushback;

  /// <summary>
  /// Every setting starts at zero or false, so a new hazard has no effect until its fields are
  /// filled. speedVar is not assigned here and keeps its field default of zero.
  /// </summary>
  public SwHazard( string name ) : base( name )
  {
    duration = 0.0f;

    speed = 0.0f;
    liftUp = 0.0f;
    liftUpVar = 0.0f;

    pushBack = 0.0f;
    pushBackVar = 0.0f;

    moveSideways = 0.0f;
    moveSidewaysVar = 0.0f;

    damage = 0.0f;
    damageVar = 0.0f;

    acceleration = 0.0f;
    accelerationVar = 0.0f;

    affectZone = new SwAffectedZone( 0.0f, 0.0f );

    shouldAffectLandUnits = false;
    shouldAffectSiegeEngines = false;
    shouldAffectDragons = false;

    shouldAffectFormations = false;

    shouldAffectRocks = false;
    shouldAffectArrows = false;

    shouldProtectCastle = false;

    shouldMakeStrongPushback = false;
  }
}

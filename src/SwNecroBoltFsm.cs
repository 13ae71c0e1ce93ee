using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Drives the draggable bolt orb through NotReady, Idle, Following and Returning. The spell fires
/// either while dragging over an enemy or below ORB_Y_CAST, or on release when the orb's projected
/// path crosses that line.
/// </summary>
public class SwNecroBoltFsm : SwTouchable {
  // Member Constants
  public const float ORB_HOME_X = -95.0f;
  public const float ORB_HOME_Y = 131.0f;
  public const float ORB_Z = 40.0f;
  public const float ORB_Y_CAST = -40.0f;

  // Member Variables
  public static SwNecroBoltFsm onlyInstance;

  // MAIN STATES
  // State: NotReady
  private NotReadyState notReadyState;

  // State: Idle
  private IdleState idleState;

  // State: Following
  private FollowingState followingState;

  // State: Returning
  private ReturningState returningState;

  private GameObject spellOrb;
  private GameObject orbParent;
  private Vector2 velocity;

  // Member Functions
  public SwNecroBoltFsm() : base("SwNecroBoltFsm") {
    // Only one instance is registered in onlyInstance. A second constructor call asserts and
    // leaves the first one registered.
    if (onlyInstance != null) {
      DebugAssert(false, "Can't have another SwNecroBoltFsm!");
    } else {
      onlyInstance = this;
    }

    idleState = new IdleState(this);
    followingState = new FollowingState(this);
    returningState = new ReturningState(this);
    notReadyState = new NotReadyState(this);
  }

  public override void Destroy() {
    onlyInstance = null;

    base.Destroy();
  }

  public override void Start() {
    // "SpellOrbs" is the parent which contains the blue/green orbs
    orbParent = FindGameObject("SpellOrbs");

    // Set the appropriate "XXXOrb" as active to display overlay
    switch (SwGameInstance.player.EquippedSpellbook) {
      case SwGlobals.Spellbook.BookOfTheDead:
        spellOrb = FindChildObject(orbParent, "NecroOrb", false);
        break;
      case SwGlobals.Spellbook.BookOfIce:
        spellOrb = FindChildObject(orbParent, "IceOrb", false);
        break;
      case SwGlobals.Spellbook.BookOfThunder:
        spellOrb = FindChildObject(orbParent, "ThunderOrb", false);
        break;
      case SwGlobals.Spellbook.BookOfWind:
        spellOrb = FindChildObject(orbParent, "WindOrb", false);
        break;
    }

    // Get the fsm's parent and set it to active
    spellOrb.SetActiveRecursively(true);
    // This hides every child orb, including the one just activated, and then re-enables only the
    // parent. That leaves the chosen orb hidden until NotReadyState exits.
    orbParent.SetActiveRecursively(false);
    orbParent.active = true;

    // Touch input reaches this fsm through the linker on the orb parent, so drags anywhere on that
    // parent drive the orb.
    SwTouchLinkerMB touchLinker = orbParent.AddComponent<SwTouchLinkerMB>();
    touchLinker.myTouchableObject = this;

    if (!SwGameInstance.player.necrotowerAvailable) {
      // have to be root fsm, and when necro tower arent available we wont find bolt orb
      SwapState(null);
    } else {
      // Go to the NotReady state to wait for the button to come off of cooldown
      SwapState(notReadyState);
    }
    base.Start();
  }


  public override void Stop() {
    if (orbParent != null) {
      orbParent.SetActiveRecursively(false);
    }
    base.Stop();
  }

  public override void DoTouchDragBegin() {
    // A drag can start only from Idle or mid-return. NotReady ignores touches, so the orb cannot
    // be grabbed while the bolt button is on cooldown.
    if (CurrentState == idleState || CurrentState == returningState ) {
      SwapState(followingState);
    }
  }

  public override void DoTouchDragging() {
  }

  public override void DoTouchDragEnd() {
    if (CurrentState == followingState) {
      SwapState(returningState);
    }
  }


  // NotReadyState
  private class NotReadyState : LgFsmState {
    private SwNecroBoltFsm mainFsm;

    public NotReadyState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroBoltFsm)parent;
    }

    public override void EnterState() {
      // Hide the spell orb sprite while the button is on cooldown
      mainFsm.spellOrb.SetActiveRecursively(false);
    }

    public override void DoUpdate() {
      // Return to the idle state when the button is back to normal
      if (SwHudFsm.GetReadyStateByName("BoltSpell")) {
        mainFsm.SwapState(mainFsm.idleState);
      }
    }

    public override void ExitState() {
      // Make the bolt spell orb visible
      mainFsm.spellOrb.SetActiveRecursively(true);
    }
  }

  // IdleState
  private class IdleState : LgFsmState {
    private SwNecroBoltFsm mainFsm;


    public IdleState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroBoltFsm)parent;
    }


    public override void EnterState() {
      // Entering Idle snaps the orb home and clears velocity, so a return that never quite arrived
      // leaves no drift.
      mainFsm.spellOrb.transform.position = new Vector3(ORB_HOME_X, ORB_HOME_Y, ORB_Z);
      mainFsm.velocity = Vector2.zero;
    }


    public override void DoUpdate() {
      // Go back to the not ready state when the button goes on cooldown
      if (!SwHudFsm.GetReadyStateByName("BoltSpell")) {
        mainFsm.SwapState(mainFsm.notReadyState);
      }
    }

    public override void ExitState() {
    }
  }

  // CLASS ReturningState
  private class ReturningState : LgFsmState {
    /// <summary>
    /// These values are per-frame. Acceleration is scaled by delta time, but the 0.95 damping is
    /// applied once per frame, so the return speed depends on frame rate.
    /// </summary>
    private const float acceleration = 40.0f;
    private const float deacceleration = 0.95f;
    private const float orbCastLead = 0.5f; // Seconds

    private SwNecroBoltFsm mainFsm;

    public ReturningState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroBoltFsm)parent;
    }


    public override void EnterState() {
      Vector2 orbLocation = new Vector2(mainFsm.spellOrb.transform.position.x, mainFsm.spellOrb.transform.position.y);
      // Velocity is stored per frame. Dividing by delta time gives units per second, and
      // multiplying by orbCastLead projects 0.5 s ahead. For example, a velocity y of -3 at 0.02 s
      // per frame projects 75 units downward. From y = 20 that reaches -55, which is below -40, so
      // the bolt fires on release.
      if (orbLocation.y + mainFsm.velocity.y/this.GetDeltaTime() * orbCastLead < ORB_Y_CAST) {
        // The x target is projected the same way, but y is pinned to the cast line.
        SwNecroFsm.FireBoltSpell(new Vector2(orbLocation.x + mainFsm.velocity.x/this.GetDeltaTime() * orbCastLead, ORB_Y_CAST));
        SwHudFsm.CheckEnablePowerButtonByName("BoltSpell");
        mainFsm.SwapState(mainFsm.notReadyState);
      }
    }


    public override void DoUpdate() {
      Vector2 orbLocation = new Vector2(mainFsm.spellOrb.transform.position.x, mainFsm.spellOrb.transform.position.y);
      Vector2 orbHome = new Vector2(ORB_HOME_X, ORB_HOME_Y);

      Vector2 accelVec = orbHome - orbLocation;
      accelVec = accelVec.normalized * (acceleration * GetDeltaTime());

      // With the thunder book the orb bounces between x = -240 and 240: the sign of the x velocity
      // flips toward the centre while its magnitude is kept.
      if (SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfThunder) {
        if (orbLocation.x > 240.0f) {
          mainFsm.velocity.x = Mathf.Abs(mainFsm.velocity.x) * -1.0f;
        }

        if (orbLocation.x < -240.0f) {
          mainFsm.velocity.x = Mathf.Abs(mainFsm.velocity.x);
        }
      }

      // Acceleration is added before damping, so the pull toward home is also damped by 0.95 that
      // frame.
      mainFsm.velocity += accelVec;
      mainFsm.velocity *= deacceleration;

      orbLocation += mainFsm.velocity;


      mainFsm.spellOrb.transform.position = new Vector3(orbLocation.x, orbLocation.y, ORB_Z);

      // Once within one frame's pull of home, hand over to Idle, which snaps the orb home.
      if ((orbHome - orbLocation).magnitude < acceleration * GetDeltaTime()) {
        mainFsm.SwapState(mainFsm.idleState);
      }
    }


    public override void ExitState() {
    }
  }

  // CLASS FollowingState
  private class FollowingState : LgFsmState {
    /// <summary>
    /// Each frame the orb moves 1/7 of the way to the finger. For example, with the orb at x 0 and
    /// the finger at x 70, it moves to x 10.
    /// </summary>
    private const int snapToFrames = 7;
    private SwNecroBoltFsm mainFsm;

    public FollowingState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroBoltFsm)parent;
    }


    public override void EnterState() {
    }


    public override void DoUpdate() {
      // Set position
      Vector2 nextOrbLocation = new Vector2(mainFsm.spellOrb.transform.position.x, mainFsm.spellOrb.transform.position.y);
      Vector2 targetLoc = (Vector2)SwGameUtils.ToDroidScreenCoords(mainFsm.myTouchTracker.touchData.position);
      bool fire = false;

      // Firstly, determine if an enemy is at the pointer, and if so fire at it.
      SwEnemyFsm enemyAtPointer = SwEnemySpawnerFsm.GetUnitOfTypeInArea(SwEnemyType.Flyer, new kRect(targetLoc.x - 5, targetLoc.y + 5, 10, 10));
      if (enemyAtPointer == null) {
        enemyAtPointer = SwEnemySpawnerFsm.GetUnitOfTypeInArea(SwEnemyType.Wizard, new kRect(targetLoc.x - 5, targetLoc.y + 5, 10, 10));
      }

      if (enemyAtPointer != null) {
        SwNecroFsm.FireBoltSpell(SwGameUtils.Vec3ToVec2(enemyAtPointer.GetPosition()));
        fire = true;
      } else if (targetLoc.y < ORB_Y_CAST) {
        // Dragging below the cast line fires at once, with the target clamped onto that line.
        SwNecroFsm.FireBoltSpell(new Vector2(targetLoc.x, ORB_Y_CAST));
        fire = true;
      } else {
        nextOrbLocation = (nextOrbLocation * (snapToFrames - 1) + targetLoc) / snapToFrames;
        // Velocity is recorded as this frame's displacement, so ReturningState can project a
        // release throw from it.
        mainFsm.velocity = new Vector2(nextOrbLocation.x - mainFsm.spellOrb.transform.position.x, nextOrbLocation.y - mainFsm.spellOrb.transform.position.y);
        mainFsm.spellOrb.transform.position = new Vector3(nextOrbLocation.x, nextOrbLocation.y, ORB_Z);
      }


      if (fire) {
        SwHudFsm.CheckEnablePowerButtonByName("BoltSpell");
        mainFsm.SwapState(mainFsm.notReadyState);
      }
    }


    public override void ExitState() {
    }
  }
}

/*
 * Runs the plague ultimate as a singleton state machine. It moves between NotReady and Idle by the
 * HUD ready flag of "UltimateSpell", and FirePlague, which SwNecroFsm.FireUltimateSpell calls
 * under BookOfTheDead, enters Active. Active grows a damage rectangle rightward from x = -30 for
 * six seconds and hits units inside it every half second. It then returns to NotReady and gives
 * back its particle ticket on exit.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public class SwNecroPlagueFsm : LgFsm {
  // Consts
  private const float X_OFFSET = 50f;

  // Member Variables
  private static SwNecroPlagueFsm onlyInstance;

  // MAIN STATES
  // State: NotReady
  private NotReadyState notReadyState;

  // State: Idle
  private IdleState idleState;

  // State: Active
  private ActiveState activeState;


  private float dotTime;
  /// <summary>
  /// Width of effectArea; the area is rebuilt from this value as a new kRect rather than resized in
  /// place.
  /// </summary>
  private float width;
  private kRect effectArea;

  private ISwParticleTicket particleEffect;

  // Member Functions
  public SwNecroPlagueFsm() : base("SwNecroPlagueFsm") {
    DebugAssert(onlyInstance == null, "There can only be one instance of SwNecroPlagueFsm.");
    onlyInstance = this;

    width = 0f;

    notReadyState = new NotReadyState(this);
    idleState = new IdleState(this);
    activeState = new ActiveState(this);

    effectArea = new kRect(-30f, 160, width, 320);
  }


  public override void Destroy() {
    onlyInstance = null;
    base.Destroy();
  }


  public static SwNecroPlagueFsm GetInstance() {
    return onlyInstance;
  }


  public override void Start() {
    dotTime = 0.0f;
    // Start gives the area a width of 120, which Active overwrites on its first update.
    width = 120f;
    effectArea = new kRect(effectArea.left, effectArea.top, width, effectArea.height);

    if (!SwGameInstance.player.necrotowerAvailable) {
      SwapState(null);
    } else {
      SwapState(notReadyState);
    }
    base.Start();
  }


  public override void Stop() {
    base.Stop();
  }


  public void FirePlague() {
    SwapState(activeState);
  }

  #region INTERNAL

  private class NotReadyState : LgFsmState {
    private SwNecroPlagueFsm mainFsm;
    public NotReadyState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroPlagueFsm)parent;
    }
    public override void DoUpdate() {
      if (SwHudFsm.GetReadyStateByName("UltimateSpell")) {
        mainFsm.SwapState(mainFsm.idleState);
      }
    }
  }

  private class IdleState : LgFsmState {
    private SwNecroPlagueFsm mainFsm;
    public IdleState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroPlagueFsm)parent;
    }
    public override void EnterState() {
      base.EnterState();
    }
    public override void DoUpdate() {
      if (!SwHudFsm.GetReadyStateByName("UltimateSpell")) {
        mainFsm.SwapState(mainFsm.notReadyState);
      }
    }
    public override void ExitState() {
      base.ExitState();
    }
  }


  private class ActiveState : LgFsmState {
    private SwNecroPlagueFsm mainFsm;
    private float tickTime;
    public ActiveState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroPlagueFsm)parent;
    }
    public override void EnterState() {
      mainFsm.dotTime = 0f;
      tickTime = 0.5f;
      base.EnterState();

      // Set Necro Plague's particle effect at the left edge of the effect area
      mainFsm.particleEffect = SwLevelSceneFsm.onlyInstance.plagueEffectParticles.RequestTicket(new Vector3(mainFsm.effectArea.left, -20.0f, 0f));
    }

    public override void DoUpdate() {
      mainFsm.dotTime += GetDeltaTime();

      if (mainFsm.dotTime < 6.0f) {
        // The area grows at 100 units per second from its left edge; for example, at 3 s the width
        // is 300, covering x = -30 to 270.
        mainFsm.width = 100f * mainFsm.dotTime;
        mainFsm.effectArea = new kRect(mainFsm.effectArea.left, mainFsm.effectArea.top, mainFsm.width, mainFsm.effectArea.height);
        tickTime -= GetDeltaTime();
        // Each tick deals 100 damage to units in the current rectangle, so early ticks cover a
        // narrow strip and later ones a wide span; the first tick, at 0.5 s, spans about 50 units.
        if (tickTime <= 0f) {
          tickTime = 0.5f;
          SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(mainFsm.effectArea, 100f, DamageSource.Spell, false);
        }
      } else {
        // After six seconds the width is reset and the machine goes back to waiting for the
        // cooldown.
        mainFsm.width = 0f;
        mainFsm.SwapState(mainFsm.notReadyState);
      }

      base.DoUpdate();
    }

    /// <summary>
    /// The ticket is returned here so that it is released whenever the state is left.
    /// </summary>
    public override void ExitState() {
      // Return the plague particle effect
      if (mainFsm.particleEffect != null)
        mainFsm.particleEffect.ReturnTicket();

      base.ExitState();
    }
  }

  #endregion
}

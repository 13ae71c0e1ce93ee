/*
 * Runs the ice ultimate as a singleton state machine. It waits in NotReady or Idle according to
 * the HUD ready flag of "PushbackSpell", and FireHailStorm, which SwNecroFsm.FireUltimateSpell
 * calls under BookOfIce, jumps to Active. Active fades in the ice sheet and deals area damage on a
 * half-second tick for five seconds. It then returns its particle ticket, and at seven seconds it
 * drops back to NotReady. The elapsed time lives on the outer fsm in dotTime, while the tick
 * countdown lives in the state.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public class SwNecroHailStormFsm : LgFsm {
  // Member Variables
  private static SwNecroHailStormFsm onlyInstance;


  // MAIN STATES
  // State: NotReady
  private NotReadyState notReadyState;

  // State: Idle
  private IdleState idleState;

  // State: Active
  private ActiveState activeState;


  /// <summary>
  /// Seconds since Active was entered; reset to zero on each entry and compared with the 5 s damage
  /// limit and the 7 s end limit.
  /// </summary>
  private float dotTime;
  private kRect effectArea;

  private ISwParticleTicket particleEffect;

  // Member Functions
  public SwNecroHailStormFsm() : base("SwNecroHailStormFsm") {
    DebugAssert(onlyInstance == null, "There can only be one instance of SwNecroHailStormFsm");
    onlyInstance = this;

    notReadyState = new NotReadyState(this);
    idleState = new IdleState(this);
    activeState = new ActiveState(this);

    // Width is 240 + 80 = 320, so the area runs from x = -80 to x = 240, with top 160 and height
    // 320.
    effectArea = new kRect(-80f, 160, Mathf.Abs(240) + Mathf.Abs(-80), 320);
  }


  public override void Destroy() {
    onlyInstance = null;
    base.Destroy();
  }


  public static SwNecroHailStormFsm GetInstance() {
    return onlyInstance;
  }


  public override void Start() {
    // Without the necro tower the machine is parked with no state, so no readiness polling
    // happens.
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


  public void FireHailStorm() {
    SwapState(activeState);
  }

  #region INTERNAL

  private class NotReadyState : LgFsmState {
    private SwNecroHailStormFsm mainFsm;
    public NotReadyState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroHailStormFsm)parent;
    }
    public override void DoUpdate() {
      if (SwHudFsm.GetReadyStateByName("PushbackSpell")) {
        mainFsm.SwapState(mainFsm.idleState);
      }
    }
  }

  private class IdleState : LgFsmState {
    private SwNecroHailStormFsm mainFsm;
    public IdleState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroHailStormFsm)parent;
    }
    public override void EnterState() {
      base.EnterState();
  
    }
    public override void DoUpdate() {
      if (!SwHudFsm.GetReadyStateByName("PushbackSpell")) {
        mainFsm.SwapState(mainFsm.notReadyState);
      }
    }
    public override void ExitState() {
      base.ExitState();
    }
  }


  private class ActiveState : LgFsmState {
    private const float FADE_TIME = 2.0f;

    private SwNecroHailStormFsm mainFsm;
    private float tickTime;
    private float postTimer;

    private Material battlefieldIce;
    private GameObject iceGameObject;

    public ActiveState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroHailStormFsm)parent;
    }

    public override void EnterState() {
      battlefieldIce = FindMaterial("BattlefieldIce");
      iceGameObject = FindGameObject("HailStormSheet");
      mainFsm.dotTime = 0.0f;
      tickTime = 0.5f;

      base.EnterState();

      // The emitter sits at the horizontal middle of the area: -80 + 320/2 = 80.
      mainFsm.particleEffect = SwLevelSceneFsm.onlyInstance.hailStormEffectParticles.RequestTicket(new Vector3(mainFsm.effectArea.left + mainFsm.effectArea.width/2.0f, 100f, 0f));

      // Alpha starts at zero so the sheet can fade in below.
      battlefieldIce.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 0));
      iceGameObject.GetComponent<MeshRenderer>().enabled = true;

      postTimer = FADE_TIME;
    }

    public override void DoUpdate() {
      mainFsm.dotTime += GetDeltaTime();

      // Alpha rises linearly with time in this state until FADE_TIME; for example, 1 s gives 0.5.
      if (GetDeltaTimeSinceLastState() < FADE_TIME) {
        float fade = LgMath.InterpOnType(InterpType.Linear, 0f, 1f, GetDeltaTimeSinceLastState() / FADE_TIME, true);
        battlefieldIce.SetColor("_Color", new Color(1, 1, 1, fade));
      }

      if (mainFsm.dotTime < 7.0f) {
        if (mainFsm.dotTime < 5.0f) {
          // The countdown starts at 0.5 s, so the first 4-damage hit lands half a second after
          // entry and then about every half second until dotTime reaches 5.
          tickTime -= GetDeltaTime();
          if (tickTime <= 0.0f) {
            tickTime = 0.5f;
            SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(mainFsm.effectArea, 4.0f, DamageSource.Spell, true);
          }
        } else if (mainFsm.particleEffect != null){
          // particleEffect is cleared after ReturnTicket, so the ticket is returned once.
          mainFsm.particleEffect.ReturnTicket();
          mainFsm.particleEffect = null;
        }
      } else {
        mainFsm.SwapState(mainFsm.notReadyState);
      }

      base.DoUpdate();
    }

    /// <summary>
    /// Hides the ice sheet whichever way the state is left.
    /// </summary>
    public override void ExitState() {
      iceGameObject.GetComponent<MeshRenderer>().enabled = false;

      base.ExitState();
    }
  }



  #endregion
}

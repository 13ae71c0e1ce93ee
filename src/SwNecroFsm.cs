using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Handles the caster's health, mana, sprite swap and spell casting. Other code reaches it through
/// static methods that all use onlyInstance, so those methods require a live instance.
/// </summary>
public class SwNecroFsm : LgFsm {
  // Constants
  public const float NECRO_POS_X = -120.0f;
  public const float NECRO_POS_Y = 128.0f;
  private const float NECRO_BASE_MANA = 750;

  // Member Variables
  private static SwNecroFsm onlyInstance;
  private SwSpellBoneWallFsm boneWallFsm;

  // STATES //
  // State: Idle
  private IdleState idleState;

  // State: Casting
  private CastingState castingState;

  // State: Dying
  private DyingState dyingState;

  private float myHealth;
  private float myHealthMax;
  private float myRegenRate; // how much is added to our health bar per second

  // Mana
  private float myMana;
  private float myManaMax;

  private int myLevel;

  //isMaelnik bools
  private bool maelnikActivated;
  private SwAnimatedSprite sprite;
  private SwAnimatedSprite maelnikSprite;

  private string injuredSFX;
  private string deathSFX;


  // Member Functions
  public SwNecroFsm(float health, float mana, float regenAmt, float regenInterval, int level) : base("SwNecroFsm") {
    if (onlyInstance != null) {
      DebugAssert(false, "Can't have another SwNecroFsm!");
    } else {
      onlyInstance = this;
    }

    // Health starts full, but mana starts at 0 and regenerates at regenAmt/regenInterval per
    // second. For example, 30 per 2 s gives 15 per second.
    myHealthMax = myHealth = health;
    myManaMax = mana;
    myMana = 0;
    myRegenRate = regenAmt/regenInterval;

    myLevel = level; //options for Necro: 1,2,3

    idleState = new IdleState(this);
    castingState = new CastingState(this);
    dyingState = new DyingState(this);

    injuredSFX = "WizardInjured";
    deathSFX = "WizardDeath";
  }


  public override void Destroy() {
    onlyInstance = null;

    base.Destroy();
  }

  public override void Start() {
    // Without the tower or wizard, the fsm goes to the null state and creates no sprites. Anything
    // later that touches sprite or boneWallFsm relies on this branch having run.
    if (!SwGameInstance.player.necrotowerAvailable || !SwGameInstance.player.Wizard) {
      SwapState(null);
    } else {

      // spawn sprite of necro on correct location - hardcoded Vector3.
      sprite = new SwAnimatedSprite(SetSpriteByUpgradeLevel());
      	
      GameObject parent = FindGameObject("NecroParent");
      GameObject animObject = sprite.animatedObject;
      animObject.transform.parent = parent.transform;
      Vector3 direPosition = new Vector3(NECRO_POS_X, NECRO_POS_Y, 0);
      animObject.transform.position = direPosition;

      // spawn sprite for maelnik and turn off
      maelnikSprite = new SwAnimatedSprite("SW_Sprite_Maelnik");
      GameObject animObject2 = maelnikSprite.animatedObject;
      animObject2.transform.parent = parent.transform;
      animObject2.transform.position = direPosition;

      // turn Maelnik off until triggered
      maelnikSprite.SetFPS(12.0f);
      maelnikSprite.HideSprite(true);
      maelnikActivated = false;

      // scale it to smaller size
      animObject2.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);


      // The bone wall fsm exists only with the Book of the Dead, so TriggerBoneWall requires that
      // book.
      if (SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfTheDead) {
        boneWallFsm = new SwSpellBoneWallFsm();
      }

      SwapState(idleState);
      base.Start();
    }
  }

  public override void Stop() {
    if (sprite != null) {
      sprite.HideSprite(true);
    }
    if (maelnikSprite != null) {
      maelnikSprite.HideSprite(true);
    }
    base.Stop();
  }

  // This function can be called when the Necromancer should take damage even if
  // his fsm doesn't currently exist
  public static void DealDamage(float dmg) {
    // A negative dmg heals. Health is capped at max below, and only positive damage plays the
    // injured sound.
    onlyInstance.myHealth -= dmg;

    // Play wizard damaged sound effect
    if(dmg > 000f)
      LgAudioManager.PlaySfx(onlyInstance.injuredSFX);

    if (onlyInstance.myHealth > onlyInstance.myHealthMax) {
      onlyInstance.myHealth = onlyInstance.myHealthMax;
    }

    SwHudFsm.UpdateNecroHealthIndicator(onlyInstance.myHealth / onlyInstance.myHealthMax);

    if (onlyInstance.myHealth <= 0) {
      onlyInstance.KillNecro();
    }
  }

  private void KillNecro() {
    // The dying-state guard stops repeated damage from re-triggering death, the HUD disable, or
    // stopping the bolt orb again.
    if (CurrentState != dyingState) {
      // Signal to the level events that the necromancer died
      SwGameUtils.LevelEventsInfo.necroKilled = true;

      // Disable the n'crow panel
      // NecroHealthIndicator fsm plays an animation every two seconds, throwing exceptions after its death.
      SwHudFsm.DisableNecroPanel();

      SwapState(dyingState);

      // We don't need to do damage to the bolt orb if the necro is dead
      SwNecroBoltFsm.onlyInstance.Stop();
    }
  }

  // This function is used to set the necromancer's mana to its max value,
  // it is mainly used for debugging
  public static void SetMaxMana() {
    onlyInstance.myMana = onlyInstance.myManaMax;
  }

  // This function returns whether or not the necromancer has enough mana to cast
  // the given spell
  public static bool HasEnoughMana(float manaRequired) {
    if (SwLevelSceneFsm.onlyInstance.infiniteManaActive)
      return true;

    return onlyInstance.myMana >= manaRequired;
  }

  //------------------------------------------------------------------/
  /////// NECROMANCER'S SPELLS ///////////////////////////////////////
  // The necromancer's pushback spell is a bone wall
  // The necromancer's bolt spell is projectile
  // The necromancer's ult is a plague
  //------------------------------------------------------------------/

  public static void FirePushbackSpell() { // shoots a bone wall
    // A cast never fails for lack of mana. A short pool is just emptied to 0 and the spell still
    // fires.
    if (HasEnoughMana(300)) {
      if (!SwLevelSceneFsm.onlyInstance.infiniteManaActive)
        onlyInstance.myMana -= 300;
    }
    else {
      onlyInstance.myMana = 0;
    }

    if(SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfWind) {
      SwLevelSceneFsm.ActivateWindWall();
    }
    else if(SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfThunder) {
      SwLevelSceneFsm.ActivateUpdraft();
    }
    else if (SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfIce) {
      SwLevelSceneFsm.ActivateIceWall();
    }
    else if (SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfTheDead) {
      SwLevelSceneFsm.ActivateWallOfBone();
    }

    onlyInstance.SwapState(onlyInstance.castingState);
  }

  public static void FireBoltSpell(Vector2 target) { // shoots a homing bolt
    if (HasEnoughMana(450)) {
      if (!SwLevelSceneFsm.onlyInstance.infiniteManaActive)
        onlyInstance.myMana -= 450;
    }
    else {
      onlyInstance.myMana = 0;
    }

    Vector2 boltSpellDim = new Vector2(60, 120);
    // The hitbox is 60 wide and 120 tall, centred on the target, using kRect's top-left
    // convention.
    kRect TargetHitbox = new kRect(target.x - boltSpellDim.x/2f, target.y + boltSpellDim.y/2f, boltSpellDim.x, boltSpellDim.y);

    switch (SwGameInstance.player.EquippedSpellbook) {
      case SwGlobals.Spellbook.BookOfIce:
        SwLevelSceneFsm.FireBoltAtPosition(new Color(0.39f, 0.39f, 0.78f, 1.0f), TargetHitbox, 350f, true);
        break;
      case SwGlobals.Spellbook.BookOfTheDead:
        SwLevelSceneFsm.FireBoltAtPosition(new Color(0.39f, 0.78f, 0.39f, 1.0f), TargetHitbox, 350f, false);
        break;
      case SwGlobals.Spellbook.BookOfThunder:
        SwLevelSceneFsm.FireBoltAtPosition(new Color(0.39f, 0.39f, 0.78f, 1.0f), TargetHitbox, 350f, false);
        break;
      case SwGlobals.Spellbook.BookOfWind:
        SwLevelSceneFsm.FireBoltAtPosition(new Color(0.39f, 0.39f, 0.78f, 1.0f), TargetHitbox, 350f, false);
        break;
    }

    onlyInstance.SwapState(onlyInstance.castingState);
  }

  public static void FireUltimateSpell() { // causes a plague
    // The ultimate costs NECRO_BASE_MANA, which is also the denominator of the mana bar. A full
    // bar therefore means exactly enough mana for the ultimate.
    if (HasEnoughMana(NECRO_BASE_MANA)) {
      if (!SwLevelSceneFsm.onlyInstance.infiniteManaActive)
        onlyInstance.myMana -= NECRO_BASE_MANA;
    }
    else {
      onlyInstance.myMana = 0;
    }

    switch (SwGameInstance.player.EquippedSpellbook) {
      case SwGlobals.Spellbook.BookOfTheDead:
        DebugAssert(SwNecroPlagueFsm.GetInstance() != null, "Necro Plague Fsm has not been initialized!");
        SwNecroPlagueFsm.GetInstance().FirePlague();
        break;
      case SwGlobals.Spellbook.BookOfWind:
        SwLightningManagerFsm.ActivateLightningStorm();
        break;
      case SwGlobals.Spellbook.BookOfThunder:
        SwLightningManagerFsm.ActivateChainLightning();
        break;
      case SwGlobals.Spellbook.BookOfIce:
        SwNecroHailStormFsm.GetInstance().FireHailStorm();
        // The ice ultimate drives both the local hail storm fsm and the scene's hail storm.
        SwLevelSceneFsm.ActivateHailStorm();
        break;
    }

    onlyInstance.SwapState(onlyInstance.castingState);
  }

  public static void TriggerBoneWall() {
    onlyInstance.boneWallFsm.Start();
  }

  public static void TriggerMaelnik(bool isMaelnik) {
    
    // hide necrowizard's old skin and show/hide appropriately
    onlyInstance.sprite.HideSprite(isMaelnik);
    onlyInstance.sprite.PauseAnimation(isMaelnik);
    
    // handle Maelnik's switch and sprite stuff
    onlyInstance.maelnikActivated = isMaelnik;
    onlyInstance.maelnikSprite.HideSprite(!isMaelnik);
    onlyInstance.maelnikSprite.PauseAnimation(!isMaelnik);
    
    // keep NecroIt back into its state
    onlyInstance.SwapState(onlyInstance.idleState);
  }

  //////////////////////////////////// INTERNAL WORKINGS SECTION /////////////////////////////////////

  //////////////// SPELL IMPLEMENTATIONS ///////////////-Power upgraded CONSTANTS

  private void UpdateManaBar(float deltaTime) {

    // Regen can overshoot myManaMax for one frame. The next call clamps it back down.
    if (myMana < myManaMax)
      myMana += myRegenRate * deltaTime;
    else
      myMana = myManaMax;

    // The bar is scaled by 750, not myManaMax, so it reads full at 750 mana whatever the max. The
    // value is clamped to 0..1.
    SwHudFsm.UpdateNecroManaIndicator(Mathf.Clamp01(myMana / NECRO_BASE_MANA));

  }//UpdateManaBar

  ////////////// sprite display + upgrade //////////
  private string SetSpriteByUpgradeLevel() {
    string SpriteClip;
	// Levels above 3 use the level-3 sprite, and anything below 2 uses the base sprite.
	if (myLevel >= 3) {
      SpriteClip = "SW_Sprite_Necro3";
	}
   	else if(myLevel == 2){
    SpriteClip = "SW_Sprite_Necro2";
	}
	else {
	SpriteClip = "SW_Sprite_Necro";
	}

    return SpriteClip;
  }


/////////////////////////////////////////////////// INTERNAL STATES STRUCT ////////////////////////////////////

  // IdleState
  private class IdleState : LgFsmState {
    private SwNecroFsm mainFsm;

    private float deltaTime;

    public IdleState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroFsm)parent;
    }

    public override void EnterState() {
      mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Run);
      if (mainFsm.maelnikActivated) {
        mainFsm.maelnikSprite.PlayClip(SwAnimationType.SW_Action_Idle);
      }
    }

    public override void DoUpdate() {
      mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
      if (mainFsm.maelnikActivated) {
        mainFsm.maelnikSprite.UpdateAnimaton(GetDeltaTime());
      }

      mainFsm.UpdateManaBar(GetDeltaTime());

    }


    public override void ExitState() {
      base.ExitState();
    }
  }


  // DyingState
  private class DyingState : LgFsmState {
    private SwNecroFsm mainFsm;

    public DyingState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroFsm)parent;
    }

    public override void EnterState() {
      mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Die_By_Arrow);
      LgAudioManager.PlaySfx(mainFsm.deathSFX);
    }

    public override void DoUpdate() {
      mainFsm.sprite.UpdateAnimaton(GetDeltaTime());

      // Let the death animation linger for a little bit
      if (GetDeltaTimeSinceLastState() > 1.0f)
        mainFsm.Stop();
    }
  }


  // CastingState
  private class CastingState : LgFsmState {
    private SwNecroFsm mainFsm;

    public CastingState(LgFsm parent) : base(parent) {
      mainFsm = (SwNecroFsm)parent;
    }

    public override void EnterState() {
      mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Atack);
      if (mainFsm.maelnikActivated) {
        mainFsm.maelnikSprite.PlayClip(SwAnimationType.SW_Action_Target, SwAnimationType.SW_Action_Cast_Spell);
      }
    }

    public override void DoUpdate() {
      // Casting returns to Idle when either sprite's clip reports that it has finished.
      if (mainFsm.sprite.UpdateAnimaton(GetDeltaTime()))
        SwapState(mainFsm.idleState);
      if (mainFsm.maelnikActivated) {
        if (mainFsm.maelnikSprite.UpdateAnimaton(GetDeltaTime()))
          SwapState(mainFsm.idleState);
      }

      mainFsm.UpdateManaBar(GetDeltaTime());

      base.DoUpdate();
    }

    public override void ExitState() {
      base.ExitState();
    }
  }

}

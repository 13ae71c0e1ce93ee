/*
 * Each enemy is driven through a finite-state machine of nested state objects. Between them they
 * cover charging, pushing on a blocker, attacking the wall, being dragged, flying after a throw,
 * recovering, three death variants and capture in the soul pit. Touch callbacks, wind, crushes,
 * damage and projectile hits only trigger swaps between the state instances built in the
 * constructor. The states move the sprite through timing helpers that apply freeze and hailstorm
 * slow-down, and they share flags (draggable, crushable, blockable, dying) that every enter and
 * exit method sets or clears. The expected order is LoadUnitAttributes, then Start, then Spawn; a
 * spawn ends in DeSpawn, which returns the unit to the spawner pool.
 */
#define ENABLE_ASSERTS
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// \brief Class that manages the finite states (FSM) of the goblin type enemies.
///
public abstract class SwEnemyFsm : SwTouchable, IProjectileTarget
{
	// Damage flash constants
	private const float	DAMAGE_FLASH_TIME		= 0.15f;
	private const float DAMAGE_FLASH_INTERVAL	= 0.00f;
	
	// State definitions
    protected ChargingState chargingState       = null;
    /// <summary>
    /// Every state object is created once per enemy in the constructor and reused each time the
    /// enemy is spawned from the pool, so per-visit values must be reset in EnterState.
    /// </summary>
    protected BlockedState blockedState       = null;
    protected InAirState inAirState             = null;
    protected GrabbedState grabbedState		    = null;
    protected SplashDeathState splashDeathState = null;
    protected ArcherDeathState archerDeathState = null;
    protected SpellDeathState  spellDeathState  = null;
    protected AttackingState attackingState     = null;
    protected RecoveringState recoveringState	= null;
    protected CaptureState captureState         = null;

    /// <summary>
    /// Key used both to return the enemy to its pool in DeSpawn and to credit kills by type;
    /// ForceToBlockedState also reads it to exempt some types.
    /// </summary>
    public SwEnemyType type;

    protected string myWalkingAnimation     = null;
    protected string myIdleAnimation        = null;
    protected string myInAirAnimation       = null;
    protected string mySplashDeathAnimation = null;
    protected string myArcherDeathAnimation = null;
    protected string mySpellDeathAnimation  = null;
    protected string myAttackingAnimation   = null;
    protected string myRecoveringAnimation  = null;
    protected string myCaptureAnimation     = null;
    /// <summary>
    /// Fallback clip for PlayEnemyAnim; while it stays SW_Action_Unknown, the requested clip is
    /// played even if the sprite lacks it.
    /// </summary>
    protected SwAnimationType defaultAnim   = SwAnimationType.SW_Action_Unknown;

    public SwAnimatedSprite sprite;
    protected BoxCollider boxCollider;

    protected string splashDeathSFX;
    protected string archerDeathSFX;
    protected string spellDeathSFX;
    protected string stunnedSFX;
    protected string capturedSFX;
    protected string chargeSFX;
    protected string attackSFX;
    
    protected bool isThrowable              = true;
    protected bool isAffectedByFlickAnything = true;
    protected bool canBeCaptured            = true;
    protected bool isBlockable              = true;
    /// <summary>
    /// Together with isInCrushableState below, these flags are read by other parts of the game; the
    /// state classes here rewrite the state-dependent ones on every enter and exit.
    /// </summary>
    public bool canBeCrushed                = true;   

    private int objectType;
    private float objectDensity;
    private float objectFriction;
    private float objectRestitution;

    public kRect hitArea;
    
    // Motion variables
    private float launchedAtPosition;
    private Vector3 startPositionInWorld;
    /// <summary>
    /// Counts down once per hard landing; when it reaches zero the unit dies by splash instead of
    /// recovering.
    /// </summary>
    protected int numThrowsToKill;
    
    // Event flags
    private bool unitWasThrownUpwards;
    private bool unitTeleported;
    private bool unitWasSummoned;
    private bool unitShouldHaveBox;
    
    // Data driven Unit Attributes
    private float xSpeedBase;
    private float xSpeedVar;
    private float speedFactorVar;
    
    protected float unitHealth;
    protected float unitMaxHealth;
    protected bool flashesWhenDamaged;
    private float damageFlashTimer;
    public bool isInCrushableState;
    protected float attackRate;
    protected float attackDamage;
    public bool isPickedUp;
    public bool isInFlight;
    public bool isDying;

    /// <summary>
    /// True only while in a state that allows dragging (charging, blocked, attacking, recovering,
    /// in air); DoTouchDragBegin and AffectUnitWithWind both require it.
    /// </summary>
    protected bool isInDraggableState;
	
	// Hazard states
	protected bool isHazardActive;
    protected bool isChilled;

    protected float attackDistance;
    /// <summary>
    /// Horizontal speed in units per second, negative so charging units move toward smaller x,
    /// where the wall and blocker checks sit.
    /// </summary>
    protected float moveSpeed;
    /// <summary>
    /// Floor height: falling below it ends a drag or a flight, and RepositionEnemyAtGround snaps
    /// the unit back onto it.
    /// </summary>
    protected float minY;
    protected float zPos;
    /// <summary>
    /// Absolute time in seconds from the epoch until which the unit stays frozen; Start sets it to
    /// 0, so an unfrozen unit always compares as past it.
    /// </summary>
    private double frozenTime;
    /// <summary>
    /// Value handed back by GetModifiedDeltaTimeSinceLastState while frozen, captured when Freeze
    /// was called.
    /// </summary>
    private float elapsedAtFrozenTime;
    private bool isBlue;
    /// <summary>
    /// Time scale applied to all modified deltas while a hailstorm is active, so 0.5 halves
    /// movement, animation and attack timers.
    /// </summary>
    private float chillModifier		= 0.5f;

    public bool isDead              = false;
    protected Vector2 dragOffset;

    protected SwUnitsAttributesHash.UnitHash unitHash;

    protected SwHazard currentHazard    = null;
	
	/// <summary>
	/// The states receive this object as their parent and cast it back to SwEnemyFsm to reach the
	/// protected fields.
	/// </summary>
	public SwEnemyFsm(string name) : base(name)
	{
        chargingState		= new ChargingState(this);
        blockedState        = new BlockedState(this);
		inAirState			= new InAirState(this);
		grabbedState		= new GrabbedState(this);
        splashDeathState    = new SplashDeathState(this);
        archerDeathState    = new ArcherDeathState(this);
        spellDeathState     = new SpellDeathState(this);
		attackingState		= new AttackingState(this);
		recoveringState	    = new RecoveringState(this);
        captureState        = new CaptureState(this);
	}
	
	
    protected void PlayEnemyAnim(SwAnimationType animType)
    {
        // The requested clip wins when the sprite has it or when no fallback has been set;
        // otherwise defaultAnim is played. With defaultAnim left unknown, a missing clip is still
        // requested.
        if (sprite.animation.HasClip(animType) || defaultAnim == SwAnimationType.SW_Action_Unknown)
        {
            sprite.PlayClip(animType);
        }
        else
        {
            sprite.PlayClip(defaultAnim);
        }
    }

	/* This function is called when the player has touched and begun to drag the object. */
	public override void DoTouchDragBegin()
	{
        // A second drag begin while already held is ignored, so the grab offset taken on entering
        // the grabbed state is not recomputed.
        if (CurrentState == grabbedState)
            return;
	
        // Dragging needs a draggable state plus either a throwable unit or an active
        // flick-anything power that affects this unit; otherwise the tracker is told to stop
        // dragging so the touch does not keep pulling it.
        if ((isThrowable || (SwLevelSceneFsm.onlyInstance.flickAnythingActive && isAffectedByFlickAnything)) && isInDraggableState == true)
		{
			SwapState(grabbedState);
		}
		else
		{
			myTouchTracker.HaltObjectDrag();
		}
	}
	
	/* This function is called when they object move while touching. */
	public override void DoTouchDragging ()
    {
    }
	
	/* This function is called when they object has stopped being touched. */
	public override void DoTouchDragEnd ()
	{
		// Attempt to throw enemy on re-touch release
		// This is used solely when shaking the device from within GrabbedState
		if(CurrentState == grabbedState)
		{
            // Only a release while grabbed throws; releases in any other state do nothing.
            grabbedState.ThrowEnemy();
        }
	}
    
    public GameObject GetGameObject() { return sprite.animatedObject; }
    public Vector3 GetPosition() { return sprite.animatedObject.transform.position; }
    public void SetPosition(Vector3 position) { sprite.animatedObject.transform.position = position; }
	public bool IsThrowable() { return isThrowable; }
    public bool IsBlockable() { return isBlockable; }
    public void SetPosition(float x, float y)
    {
        // Keeps the depth chosen at spawn time, so units stay on their own layer while moved in
        // 2D.
        sprite.animatedObject.transform.position = new Vector3(x, y, zPos);
    }

    public void PickupEnemy()
    { 
    }

    public void ThrowEnemy( Vector2 velocity)
    {
    }

    protected float GetModifiedDeltaTimeSinceLastState()
    {   
		// While frozen, the value captured at freeze time is returned unchanged; once past
		// frozenTime the real value is used, halved by chillModifier during a hailstorm.
		if (LgBaseClass.GetSecondsFromEpoch() > frozenTime)
		{
            if(!SwLevelSceneFsm.onlyInstance.hailStormActive)
            {
				return GetDeltaTimeSinceLastState();
            }
			else
			{
				return GetDeltaTimeSinceLastState() * chillModifier;
			}
		}

		return elapsedAtFrozenTime;
    }

    protected float GetModifiedDeltaTime()
    {
        // Per-frame step for movement, animation and attack timers. It is 0 while frozen, so
        // frozen units stand still and stop attacking; with a hailstorm a 0.02 s frame counts as
        // 0.01 s.
        if (LgBaseClass.GetSecondsFromEpoch() > frozenTime)
        {
            if (!SwLevelSceneFsm.onlyInstance.hailStormActive)
            {
                return GetDeltaTime();
            }
            else
            {
                return GetDeltaTime() * chillModifier;
            }
        }

        return 0f;
    }

	/* Loads enemy sfx or uses default enemy sfx.
	 * Currently is not data-driven. */
    private void InitializeSFX()
    {
        // default sfx for a generic enemy
        splashDeathSFX = "GenericDeath";
        archerDeathSFX = "GenericArrowDeath";
        spellDeathSFX = "GenericDeath";
        stunnedSFX = "GenericStunned";
        capturedSFX = "Captured";
        attackSFX = "WeaponlessAttack";
    }

	/* Adds a FSM box collider to sprite and passes it to the
	 * walk state. */
	public virtual void Start(GameObject parentObject)
	{
        // Preconditions: the parent and the sprite must exist. unitHash must already be loaded
        // through LoadUnitAttributes, because the frame rate below divides by its animationSpeed.
        LgBaseClass.DebugAssert(parentObject != null, "Parent is null!");
        LgBaseClass.DebugAssert(sprite != null, "Sprite is null!");
		
        isInDraggableState = false;
        frozenTime = 0f;
        isHazardActive = false;

        // Parents the sprite under the given object and zeroes its local offset, so the spawn
        // helpers later set its world position.
        sprite.animatedObject.transform.parent		= parentObject.transform;
        sprite.animatedObject.transform.localPosition= new Vector3(0,0,0);

        // Use the box collider on the enemy prefab instead of adding a new one
        boxCollider  = sprite.animatedObject.transform.GetChild(0).GetComponent<BoxCollider>();

        // The hit rectangle is centred on the unit: it starts half the collider width to the left
        // and half its height up. The fallback of 53 by 50 matches the area used by
        // DealSplashDamage.
        if (boxCollider != null)
        {
            hitArea = new kRect(-(boxCollider.size.x / 2.0f), (boxCollider.size.y / 2.0f), boxCollider.size.x, boxCollider.size.y);
        }
        else
        {
            hitArea = new kRect(-26.5f, 25f, 53f, 50f);
        }
        
        // The linker component routes touch events on the sprite back to this object's DoTouchDrag
        // methods.
        SwTouchLinkerMB SwTouchable			=sprite.animatedObject.AddComponent<SwTouchLinkerMB>();
        SwTouchable.myTouchableObject		=this;

        isInCrushableState = true;

        // The frame rate is the inverse of the per-frame time in the attributes, so an
        // animationSpeed of 0.1 gives 10 frames per second.
        InitializeSFX();
        // Match animation speed with the one provided in the unit attributes
        sprite.SetFPS(1.0f / this.unitHash.animationSpeed);
        isBlue = false;

        base.Start();
	}
	
	public override void Stop()
	{
		// Hides both the unit's sprite and any soul dissolve sprite a capture may have created, so
		// neither stays visible after stopping.
		sprite.HideSprite(true,0);
        captureState.HideSoulAnim();
		base.Stop();
		
	}

	public virtual void Spawn ()
	{
        // Health is refilled from unitMaxHealth, which LoadUnitAttributes computed, and the
        // collider that every death and capture state disables is switched back on. Start must
        // have run first, or boxCollider is unset.
        unitHealth = unitMaxHealth;
        numThrowsToKill = unitHash.numberOfThrows;
        isDead = false;
        isDying = false;
        boxCollider.enabled = true;
        SwapState(chargingState);
	}

    public virtual void DeSpawn ()
	{
        // Clearing the state first stops all per-frame updates before the unit goes back to the
        // pool under its type.
        SwapState(null);
		// Return to enemy pool 
		SwEnemySpawnerFsm.ReturnToPool(this,type);
	}

    // Added as a temporary measure to move Flyers 180 pixels closer to
    // the wall on iPad resolution
    protected void SetAttackDistanceWithOffset(float offset)
    {
        float iosYPos = SwGameUtils.ToiOSScreenCoords(0f, sprite.animatedObject.transform.position.y, 0f).y;
        // The distance is worked out in iOS screen coordinates and then converted: at an iOS
        // height of 180, 175 + 43 + offset gives 218 + offset before conversion to Android x.
        float iOSAttackDistance = 175.0f + iosYPos / 180.0f * 43.0f + offset;
        attackDistance = SwGameUtils.ToDroidScreenCoords(iOSAttackDistance, 0f, 0f).x;
    }

    protected void SetGroundMoveSpeed()
    {
		// A random spread is added to the base speed, then the result is negated, with the factor
		// added to the magnitude: base 30, var 10, a roll of 0.5 and a factor of 2 give -(30 + 5)
		// - 2 = -37.
		moveSpeed    = -(xSpeedBase +  xSpeedVar * LgBaseClass.RandomFloat01() ) - speedFactorVar;
    }
     
    protected void SetFloorForUnit()
    {
        // The floor is the spawn height, except that units spawned above the converted height of
        // 140 get their floor lowered to the converted height of 115.
        minY = sprite.animatedObject.transform.position.y;

        if (minY > SwGameUtils.ToDroidScreenCoords(0,140f).y)
        {
            minY = SwGameUtils.ToDroidScreenCoords(0,115f).y;
        }
    }

    protected void SetGroundSpawnPosition()
    {
        float xPos		= 550.0f;
		// The random height of 90 to 140 maps to a 0 to 1 fraction that picks the depth of 40 to
		// 60. For example, y = 115 gives 0.5 and z = 50, so higher spawns sit deeper.
		float randY		= LgBaseClass.RandomFloat(90f,140f);
		float randDelta	= (randY - 90.0f) / 50.0f;
        zPos            = LgMath.InterpOnType(InterpType.Linear, 40f, 60f, randDelta, false);
		Vector3 position= SwGameUtils.ToDroidScreenCoords(xPos,randY,zPos);
        GetGameObject().transform.position = position;
    }
    
	protected virtual void RepositionEnemyAtWall()
	{
		// Reposition the enemy so that they're at the right height & their distance
		// from the wall is 0
        Vector3 currentPosition		= new Vector3();
		// x becomes the attack distance, the line that ChargingState uses to switch to attacking.
		currentPosition.x			= attackDistance;
        currentPosition.y			= minY;
        currentPosition.z           = zPos;
		GetGameObject().transform.position = currentPosition;
	}
	
	protected virtual void RepositionEnemyAtGround()
	{
		// Reposition the enemy so that they're at the right height & their distance
		// from the wall is 0
		Vector3 currentPosition		= new Vector3();
		// Only height and depth are snapped; the horizontal position where the unit landed is
		// kept.
		currentPosition.x			= sprite.animatedObject.transform.position.x;
		currentPosition.y			= minY;
		currentPosition.z			= zPos;
		GetGameObject().transform.position = currentPosition;		
	}
	
	public void Freeze(float duration)
	{
		// The freeze ends at an absolute time, so repeated calls extend or shorten it to the
		// latest duration rather than adding up.
		frozenTime			= LgBaseClass.GetSecondsFromEpoch() + duration;
		elapsedAtFrozenTime	= GetDeltaTimeSinceLastState();
		
		// The blue tint is undone by UpdateFlashAndFrozenTimer once the freeze time has passed;
		// isBlue makes that reset happen only once.
		sprite.SetColor(new Color(0.0f,0.8f,1.0f,1.0f));
		isBlue = true;
	}
	
	public void Chill()
	{
		isChilled = true;
	}
	
	/* Turn unit red when damaged */
	protected void FlashRed()
	{
		// A new flash starts only after the previous one has run out, so rapid hits do not restart
		// the 0.15 s timer.
		if (flashesWhenDamaged && damageFlashTimer <= 0.0f )
		{
			damageFlashTimer	= DAMAGE_FLASH_TIME;
			sprite.SetColor(new Color(1.0f,0.0f,0.0f,1.0f));			
		}
	}
	
	/* Turn unit white again (ie, stop flashing red) */
	protected  void UpdateFlashAndFrozenTimer(float deltaTime)
	{
		// The timer is decremented with the unscaled delta the states pass in, so freezing does
		// not lengthen the flash. For example, 0.15 minus 0.1 leaves 0.05; on the next 0.1 step
		// the result would drop to zero or below, so the colour resets and the timer ends at
		// -0.05.
		if (damageFlashTimer > 0.0f )
		{
			// Unit finished flashing red, return to somewhat normal
			if( damageFlashTimer > 0.0f && (damageFlashTimer - deltaTime) <= 0.0f)
			{
				sprite.SetColor(new Color(1.0f,1.0f,1.0f,1.0f));
			}
			
			damageFlashTimer -= deltaTime;
		}
        
        // Runs every update but only changes the colour once per freeze, when the freeze time has
        // passed and the tint is still on.
        if(LgBaseClass.GetSecondsFromEpoch() >= frozenTime)
        {
            if(isBlue == true)
            {
                sprite.SetColor(new Color(1.0f,1.0f,1.0f,1.0f));
                isBlue = false;
            }
        }
	}

	/* Enemy is damaged from shooting a weapon. */
	public virtual void DealDamage (float damage, DamageSource source)
	{
        // Damage counts only in the ground states; held, flying, dying or capturing units ignore
        // it.
        if (CurrentState == chargingState || CurrentState == attackingState || CurrentState == blockedState || CurrentState == recoveringState)
        {
            FlashRed();

            unitHealth -= damage;
            // isDead guards the death swap so further hits on a unit at or below zero health do
            // not restart its death; Spawn clears it.
            if (unitHealth <= 0.0f && !isDead)
            {
                isDead = true;

                switch (source)
                {
                    case DamageSource.Arrow:
                        SwapState(archerDeathState);
                        break;
                    case DamageSource.Spell:
                        SwapState(spellDeathState);
                        break;
                    case DamageSource.Splash:
                        SwapState(splashDeathState);
                        break;
                }
            }
        }
	}

    public virtual void CrushEnemy()
    {
        // Bypasses health and the isDead check and goes straight into the splash death.
        SwapState(splashDeathState, true);
    }
    
    protected virtual void DealSplashDamage()
    {
        // Looks for a unit nearest this one within a 53 by 50 area, passing itself as the third
        // argument.
        SwEnemySpawnerFsm.CrushNearestUnitInArea(SwGameUtils.Vec3ToVec2(GetPosition()), new Vector2(53.0f,50.0f) , this); 
    }
    
    /* Enemy is effected by wind from summoned patjr. */
	public virtual void AffectUnitWithWind(Vector2 windVelocity)
	{
        // Wind launches only draggable, throwable units not already airborne, and it sets the
        // launch velocity right after the swap into flight.
        if (isInDraggableState && isThrowable && CurrentState != inAirState)
		{
			SwapState(inAirState);
			inAirState.SetMotionVelocity(windVelocity);
        }
    }
	
    /* Builds a unit's attribute hash and sets the attributes accordingly*/
    protected void LoadUnitAttributes ( string unitID)
    {
        // unitHash must be loaded before the scale helpers and Start use it. Only unitMaxHealth is
        // set here; unitHealth is copied from it on Spawn.
        this.unitHash       = SwEnemyManager.GetUnitAttributes(unitID);
        this.xSpeedBase     = SwEnemyManager.GetUnitXSpeedBase(unitID);
        this.xSpeedVar      = SwEnemyManager.GetUnitXSpeedVar(unitID);
        this.speedFactorVar = SwEnemyManager.GetUnitSpeedFactorVar(unitID);
        this.numThrowsToKill = unitHash.numberOfThrows;
        SetHealthWithScaleFactor(unitHash.unitHealth);
		SetDamageWithScaleFactor (unitHash.wallDamage);
        // attackRate is treated as an interval in seconds by the attack timers, so it is the
        // swing delay itself.
        attackRate          = unitHash.swingAttackDelay;
    }


    /* Calculate the enemy's damage based on player's current level, 
     * the game's current difficulty, and to a set 
     * damage factor found in SwEnemyManager. */
    protected void SetDamageWithScaleFactor(float baseDamage)
    {
        // The difficulty multiplier scales the per-level damage factor; the product times the
        // player's level is then taken off the base damage.
        float locDifficultyMultiplier = SwEnemyManager.difficultyHash.levelDifficultyMultiplyer.GetValueForDifficulty(SwGameInstance.player.Difficulty);

        float locDamageFactor = SwEnemyManager.difficultyHash.damageIncreaseFactor.GetValueForDifficulty(SwGameInstance.player.Difficulty) * locDifficultyMultiplier;

		float locDamageBonus = (locDamageFactor * SwGameInstance.player.CurrentLevel);

        attackDamage = baseDamage - locDamageBonus;
    }

    /* Calculate the enemy's health based on player's current level, 
     * the game's current difficulty, and to a set 
     * health factor found in SwEnemyManager. */
    protected void SetHealthWithScaleFactor(float baseHealth)
    {
		// Health grows linearly with the player's level: a base of 100, a factor of 2, a
		// multiplier of 1.5 and level 4 give 100 + 2 × 1.5 × 4 = 112.
		float locDifficultyMultiplier = SwEnemyManager.difficultyHash.levelDifficultyMultiplyer.GetValueForDifficulty(SwGameInstance.player.Difficulty);

        float locHealthFactor = SwEnemyManager.difficultyHash.healthIncreaseFactor.GetValueForDifficulty(SwGameInstance.player.Difficulty) * locDifficultyMultiplier ;
                               
        float locHealthBonus = (locHealthFactor * SwGameInstance.player.CurrentLevel);
  
        unitMaxHealth = baseHealth + locHealthBonus;
    }

    /* Check if the enemy has recieved enough throws to die,
     * otherwise, simply throw them back. */
    protected void CheckNumThrowsAndCheckForKill()
    {
        // The count is decremented on every hard landing. Spawn resets it, so a pooled unit comes
        // back with its full count.
        numThrowsToKill--;
        // A remaining count means a stun and return to charging; at zero the unit deals splash
        // damage around itself before dying.
        if (numThrowsToKill > 0)
        {
            SwapState(recoveringState);
        }
        else
        {
            DealSplashDamage();
            SwapState(splashDeathState);
        }
    }

    /* Return if soulpit can accept any more units. */
    protected bool CanAddUnitInSoulPit()
    {
        // Three limits are checked in order: the soul pit must be unlocked, fewer units may be
        // spiralling in it than its width allows, and the souls already held plus those on the way
        // must stay below its depth.
        if(SwGameInstance.player.soulpitAvailable == false)
            return false;
        else if (SwLevelSceneFsm.numEnemiesInSoulPit >= SwLevelSceneFsm.SoulpitWidthFromUpgrade)
            return false;
        else if ((SwGameUtils.LevelEventsInfo.currentSouls +
            SwLevelSceneFsm.numEnemiesInSoulPit) >= SwLevelSceneFsm.SoulpitDepthFromUpgrade)
        {
			// Only the depth limit flashes the meter. For example, a depth of 10 with 8 souls and
			// 2 units in the pit gives 10 >= 10, so the meter flashes and the unit is refused.
			SwHudFsm.SoulMeterFlashRed();
            return false;
        }

        return true;
    }
    
    /* Changes state so that enemy can no longer be thrown,
     * manually force to blocked state. */
    public void ForceToBlockedState()
    {
        // Flyer, Wizard and JunkTitan units never enter the blocked state this way.
        if (type != SwEnemyType.Flyer &&
			type != SwEnemyType.Wizard &&
            type != SwEnemyType.JunkTitan)
        {
            SwapState(blockedState);
        }
    }

    /* Passes spell data to enemy to determine how it will react.
     * Currently data passes only damage data. */
    public bool HandleHitByProjectile(object data, Transform projTransform = null)
    {
        bool projectileHandled = false;

        //	Check that the projectile data is as we were expecting
        if (data is FriendlyProjectileData)	//	Test for standard iOS projectiles
        {
            // Any friendly projectile counts as handled, even when bomb arrows replace its direct
            // damage with area damage.
            projectileHandled = true;
            if(SwLevelSceneFsm.bombArrowsActive == true)
            {
                // In bomb-arrow mode projTransform must not be null. A 25 by 25 area, shifted half
                // its size left and up from the projectile, takes 100 spell damage, which can
                // include this unit.
                kRect explodeRect =
                    new kRect(
                        projTransform.position.x - 12.5f,
                        projTransform.position.y + 12.5f,
                        25f,
                        25f
                    );

                SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(explodeRect, 100f, DamageSource.Spell, false);
                SwParticlePoolHolder.onlyInstance.debreePool.PlayParticleAtPosition(projTransform.position);
            }
            else
            {
                // Plain projectiles pass their own damage and source, which choose the death state
                // in DealDamage.
                DealDamage( ((FriendlyProjectileData)data).damage, ((FriendlyProjectileData)data).damageSource );
            }
        }
        return projectileHandled;
    }
    
    // Default state
    protected class ChargingState : LgFsmState
    {
        private SwEnemyFsm mainFsm;
        
        public ChargingState( LgFsm parent ): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
        }


        public override void EnterState()
        {
            // Charging makes the unit draggable and blockable; ExitState clears the draggable flag
            // again.
            mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Run);
            mainFsm.isBlockable = true;
            mainFsm.isInDraggableState = true;
        }

        public override void DoUpdate()
        {
            // The flash timer runs on real time while animation and movement use the modified
            // delta, so frozen units stop moving but still lose the red flash.
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime());
            mainFsm.GetGameObject().transform.Translate(mainFsm.moveSpeed * mainFsm.GetModifiedDeltaTime(), 0, 0);

            // Check blocker position first to puts unit in blocked state if necessary
            if ( SwLevelSceneFsm.blockerIsPresent )
            {
                // A present blocker takes priority: while it stands, the unit goes to the blocked
                // state once past it and never switches to attacking here.
                if(mainFsm.GetGameObject().transform.position.x < SwLevelSceneFsm.blockerXPosition)
                {
                    SwapState(mainFsm.blockedState);
                }
            }
            else if (mainFsm.GetGameObject().transform.position.x < mainFsm.attackDistance)
            {
                // With no blocker, crossing the attack distance starts the wall attack.
                SwapState(mainFsm.attackingState);
            }
        }

        public override void ExitState()
        {
            mainFsm.isInDraggableState = false;
        }
    }

    // Blocked by a "wall" state
    protected class BlockedState : LgFsmState
    {
        private SwEnemyFsm mainFsm;
        private float attackTimer;
        public BlockedState( LgFsm parent ): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
        }

        public override void EnterState()
        {
            mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Run);
            // The attack timer restarts on every entry, so the first hit on the blocker comes one
            // full attackRate after arriving.
            attackTimer     = 0f;
            mainFsm.isInDraggableState = true;
            mainFsm.isBlockable = true;
        }

        public override void DoUpdate()
        {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime());

            // Time keeps building up while the unit is being pushed back, so it may strike as soon
            // as it reaches the blocker.
            attackTimer += mainFsm.GetModifiedDeltaTime();

            if(SwLevelSceneFsm.blockerIsPresent )
            {
                if(mainFsm.GetGameObject().transform.position.x < SwLevelSceneFsm.blockerXPosition)
                {
                    // Units left of the blocker are pushed right at three times their base speed
                    // per second until they are level with it.
                    mainFsm.GetGameObject().transform.Translate(mainFsm.unitHash.unitSpeedX * 3 * mainFsm.GetModifiedDeltaTime(),0,0);
                }
                if (mainFsm.GetGameObject().transform.position.x >= SwLevelSceneFsm.blockerXPosition)
                {
                    if (attackTimer > mainFsm.attackRate)
                    {
                        // Subtracting rather than zeroing keeps any overshoot: a rate of 1.0 and a
                        // timer of 1.3 leave 0.3 toward the next hit.
                        attackTimer -= mainFsm.attackRate;
                        SwLevelSceneFsm.DamageBlocker(-mainFsm.attackDamage);
                    }
                }
            }
            else
            {
                // Once the blocker is gone the unit goes back to charging, which picks up the
                // attack distance check again.
                mainFsm.SwapState(mainFsm.chargingState);               
            }
        }

        public override void ExitState()
        {
            mainFsm.isInDraggableState = false;
        }

    }

    // Being dragged state
    //  - enemy waits to be released to suffer projectile motion
    protected class GrabbedState : LgFsmState
    {
        private SwEnemyFsm mainFsm;
        private Vector2 dragOffset;
    
        public GrabbedState( LgFsm parent): base(parent)
        {
            mainFsm = (SwEnemyFsm)parent;
        }
    
        public override void EnterState()
        {
            mainFsm.PlayEnemyAnim(SwAnimationType.SW_Action_Fly);
            mainFsm.isPickedUp = true;
            
            // Stores the gap between the unit and the touch point at grab time, kept in this
            // state's own dragOffset field, so the unit does not jump to the finger.
            dragOffset = (Vector2)(mainFsm.GetGameObject().transform.position - SwGameUtils.ToDroidScreenCoords((Vector3)mainFsm.myTouchTracker.touchData.position));
            
            mainFsm.isBlockable = false;
            // A held unit can neither be blocked nor crushed; ExitState restores crushability.
            mainFsm.isInCrushableState = false;
        }
    
        public override void DoUpdate()
        {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());	
            mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime());
    
            // Follow player drag
	        Vector2 touchWorldPosition = SwGameUtils.ToDroidScreenCoords(mainFsm.myTouchTracker.touchData.position.x + dragOffset.x,mainFsm.myTouchTracker.touchData.position.y + dragOffset.y, 0f);
            
            // The unit follows the finger at its own spawn depth.
            mainFsm.GetGameObject().transform.position = new Vector3(touchWorldPosition.x,touchWorldPosition.y,mainFsm.zPos);
                                                
            // Dragging below the floor ends the hold: a capture if the unit can be captured, is
            // over the soul pit and there is room, otherwise a hard landing when the release speed
            // is below -30, which uses up a throw, otherwise a plain stun.
            if(mainFsm.GetGameObject().transform.position.y < mainFsm.minY)
            {
                if (mainFsm.canBeCaptured && SwLevelSceneFsm.IsOverSoulpit(mainFsm.GetGameObject().transform.position) 
                    && mainFsm.CanAddUnitInSoulPit())
                {
                    mainFsm.SwapState(mainFsm.captureState);
                }
                else if (mainFsm.myTouchTracker.ReleaseVelocity().y < -30f)
                {
                    mainFsm.RepositionEnemyAtGround();
                    mainFsm.CheckNumThrowsAndCheckForKill();
                }
                else
                {
                    mainFsm.RepositionEnemyAtGround();
                    SwapState(mainFsm.recoveringState);
                }
            }

			// Throw the enemy once all touches are released
            if(Input.touchCount == 0)
            {
                // Lifting every finger throws the unit with the tracker's release velocity.
                ThrowEnemy();
            }
        }
    
        public override void ExitState()
        {
            if (mainFsm.myTouchTracker != null)
            {
                // Stopping the drag on exit keeps the tracker from moving the unit once another
                // state owns it.
                mainFsm.myTouchTracker.HaltObjectDrag();
            }
            mainFsm.isPickedUp = false;
            mainFsm.isInCrushableState = true;
        }

        public void ThrowEnemy()
        {	
            if(mainFsm.myTouchTracker != null)
            {
                // The velocity is set before the swap, and EnterState in flight does not reset
                // motion, so this value is what the first physics step starts from; without a
                // tracker the unit just drops.
                mainFsm.inAirState.SetMotionVelocity(mainFsm.myTouchTracker.ReleaseVelocity());
            }
            else
            {
                mainFsm.inAirState.SetMotionVelocity(new Vector2(0,0));
            }

            mainFsm.SwapState(mainFsm.inAirState);				
        }
    }

    // Launched state
    //  - simple projectile motion updates
    //  - can become grab-able for wind power
    protected class InAirState : LgFsmState
    {
        /// <summary>
        /// Height past which upward motion is cancelled and the unit starts falling.
        /// </summary>
        private const float MAX_Y = 3040.0f;
        /// <summary>
        /// Per-step displacement added straight to the position, while gravity is scaled by the
        /// delta before being added to it.
        /// </summary>
        Vector2 motion;
        private SwEnemyFsm mainFsm;
        
        public InAirState( LgFsm parent ): base(parent)
        {
            mainFsm = (SwEnemyFsm)parent;
            motion  = Vector2.zero;
        }

        public void SetMotionVelocity ( Vector2 velocity )
        {
            motion = velocity;
        }

        public override void EnterState()
        {
            mainFsm.PlayEnemyAnim(SwAnimationType.SW_Action_Fly);
            // An airborne unit stays draggable so it can be caught again, but it cannot be blocked
            // or crushed.
            mainFsm.isInDraggableState = true;
            mainFsm.isInCrushableState = false;
            mainFsm.isBlockable = false;
			mainFsm.isInFlight = true;
        }
    
        public override void DoUpdate()
        {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime());
         }

        public override void DoPhysicsUpdate()	
        {
            // Flight moves in the physics update and is skipped while the game is paused.
            if (LgCore.IsPaused() == false )
            {
                UpdateInFlightPosition(mainFsm.GetModifiedDeltaTime());
            }
        }
    
        public override void ExitState()
        {
            mainFsm.isInDraggableState = false;
            mainFsm.isInCrushableState = true;
			mainFsm.isInFlight = false;
        }

        void UpdateInFlightPosition(float delta)
        {
            Vector3 position = mainFsm.sprite.animatedObject.transform.position;
            
            // Gravity is applied first, so the landing speed tested below already includes this
            // step's pull.
            motion += SwGameUtils.GRAVITY_VECTOR * delta;
            position += new Vector3(motion.x, motion.y, 0.0f);
            
            // Test simple side boundaries using original settings
            if (position.x > 240f)
            {
                // Hitting the right edge reverses and damps horizontal motion to 5%, so 20 becomes
                // -1; the left edge keeps 15%, so -20 becomes 3.
                motion.x = -0.05f * motion.x;
            }
            else if ( position.x < -240f )
            {
                motion.x = -0.15f * motion.x; 
            }
            
            
             // Test if up against the ceiling
            if (position.y >= MAX_Y )
            {
                // At the ceiling, horizontal motion is dropped and vertical motion restarts from
                // one unscaled gravity vector, so the unit falls straight down.
                motion.y = SwGameUtils.GRAVITY_VECTOR.y;
                motion.x = 0f;
                
            }
            else if ( position.y < mainFsm.minY )
            {
                // Landing follows the same three outcomes as dropping a held unit, but a hard
                // landing here needs a vertical motion below -10.
                if (mainFsm.canBeCaptured && SwLevelSceneFsm.IsOverSoulpit(position) 
                    && mainFsm.CanAddUnitInSoulPit() )
                {
                        mainFsm.SwapState(mainFsm.captureState);
                }
                else if (motion.y < -10f)
                {
                    mainFsm.RepositionEnemyAtGround();
                    mainFsm.CheckNumThrowsAndCheckForKill();
                }
                else
                {
                    mainFsm.RepositionEnemyAtGround();
                    SwapState(mainFsm.recoveringState);
                }

                // Motion is zeroed so the Translate below does not move the unit away from the
                // position the landing just set.
                motion.y = 0f;
                motion.x = 0f;
            }
            
            // Update position based on cummulative motion
            mainFsm.sprite.animatedObject.transform.Translate(motion.x,motion.y,0f);
        }
    }

    protected class SplashDeathState : LgFsmState
    {
        private SwEnemyFsm mainFsm;

        public SplashDeathState(LgFsm parent): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
        }
        
        public override void DoUpdate()
        {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            		
		    // The death clip runs on the unmodified delta, so freezing or a hailstorm does not
		    // slow dying. When the clip reports it has finished, a soul shard drops at the body
		    // and the unit goes back to the pool.
		    if (mainFsm.sprite.UpdateAnimaton(GetDeltaTime()))
		    {
                SwSoulHarvestFsm.SpawnShardAtPosition(SwGameUtils.Vec3ToVec2(mainFsm.GetPosition()));
			    mainFsm.DeSpawn();
		    }
        }

        public override void EnterState()
        {
            // Default to die by Splash animation, else use arrow death
            if (mainFsm.sprite.animation.HasClip(SwAnimationType.SW_Action_Die))
            {
                // Units without a generic death clip use the arrow death clip instead.
                mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Die);
            }
            else
            {
                mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Die_By_Arrow);
            }

            LgAudioManager.PlaySfx(mainFsm.splashDeathSFX, 0.0f);
            // Blood particles depend on the gore setting; other gore levels play none.
            if (SwGameInstance.settings.Gore == GoreLevel.Medium)
            {
                SwLevelSceneFsm.onlyInstance.mediumBloodEffectParticles.PlayParticleAtPosition(mainFsm.sprite.animatedObject.transform.position);
            }
            else if (SwGameInstance.settings.Gore == GoreLevel.High)
            {
                SwLevelSceneFsm.onlyInstance.highBloodEffectParticles.PlayParticleAtPosition(mainFsm.sprite.animatedObject.transform.position);
            }

            SwGameUtils.CreditKillByType(mainFsm.type);
            mainFsm.isInCrushableState = false;
            mainFsm.isBlockable = false;
			mainFsm.isDying = true;
            // With the collider off, the dying unit takes no more hits; Spawn turns it back on.
            mainFsm.boxCollider.enabled = false;
        }

        public override void ExitState()
        {
            // Exit undoes the crushable and dying flags so a pooled unit comes back in a normal
            // state.
            mainFsm.isInCrushableState = true;
			mainFsm.isDying = false;
        }
    }

    protected class ArcherDeathState : LgFsmState
    {
        private SwEnemyFsm mainFsm;

        public ArcherDeathState( LgFsm parent ): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
        }
        
        public override void DoUpdate()
        {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            		
		    // Same finish rule as the splash death: when the clip reports it is done, a shard is
		    // spawned and the unit is despawned.
		    if (mainFsm.sprite.UpdateAnimaton(GetDeltaTime()))
		    {
                SwSoulHarvestFsm.SpawnShardAtPosition(SwGameUtils.Vec3ToVec2(mainFsm.GetPosition()));
			    mainFsm.DeSpawn();
		    }
        }

        public override void EnterState()
        {
            // Default to die by archer, else use splash death
            if (mainFsm.sprite.animation.HasClip(SwAnimationType.SW_Action_Die_By_Arrow))
            {
                // Arrow deaths prefer the arrow clip and fall back to the generic death.
                mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Die_By_Arrow);
            }
            else 
            {
                mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Die);
            }


            LgAudioManager.PlaySfx(mainFsm.archerDeathSFX, 0.0f);
            
            if (SwGameInstance.settings.Gore == GoreLevel.Medium)
            {
                // Arrow deaths use their own blood particle effects, chosen by the same gore
                // levels.
                SwLevelSceneFsm.onlyInstance.mediumBloodEffectParticlesArrow.PlayParticleAtPosition(mainFsm.sprite.animatedObject.transform.position);
            }
            else if (SwGameInstance.settings.Gore == GoreLevel.High)
            {
                SwLevelSceneFsm.onlyInstance.highBloodEffectParticlesArrow.PlayParticleAtPosition(mainFsm.sprite.animatedObject.transform.position);
            }

            SwGameUtils.CreditKillByType(mainFsm.type);
            mainFsm.isInCrushableState = false;
            mainFsm.isBlockable = false;
			mainFsm.isDying = true;
            mainFsm.boxCollider.enabled = false;
        }

        public override void ExitState()
        {
            mainFsm.isInCrushableState = true;
			mainFsm.isDying = false;
        }
    }

protected class SpellDeathState : LgFsmState
{
	private SwEnemyFsm mainFsm;

        public SpellDeathState( LgFsm parent ): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
        }

        public override void EnterState()
        {
            // Default to die by Spell animation, but use Arrow death anim
            // if not present
            if (mainFsm.sprite.animation.HasClip(SwAnimationType.SW_Action_Die))
            {
                // The spell death has no blood effect; it only chooses a clip, plays its sound and
                // credits the kill.
                mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Die);
            }
            else
            {
                mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Die_By_Arrow);
            }

            LgAudioManager.PlaySfx(mainFsm.spellDeathSFX, 0.0f);
            SwGameUtils.CreditKillByType(mainFsm.type);

            mainFsm.isInCrushableState = false;
            mainFsm.isBlockable = false;
			mainFsm.isDying = true;
            mainFsm.boxCollider.enabled = false;
        }

	    public override void DoUpdate ()
	    {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());

		    // Ends like the other deaths, on the unscaled delta.
		    if (mainFsm.sprite.UpdateAnimaton(GetDeltaTime()))
		    {
                SwSoulHarvestFsm.SpawnShardAtPosition(SwGameUtils.Vec3ToVec2(mainFsm.GetPosition()));
			    mainFsm.DeSpawn();
		    }
	    }

        public override void ExitState()
        {
            mainFsm.isInCrushableState = true;
            mainFsm.isDying = false;
        }   
}

    // AttackingState
    //  - goblin toss animation & alley oop damage
    protected class AttackingState : LgFsmState
    {
        private SwEnemyFsm mainFsm;
        /// <summary>
        /// Time built up toward the next wall hit, reset to 0 on every entry.
        /// </summary>
        protected float aw; // attack wait time

        public AttackingState(LgFsm parent): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
        }

        public override void EnterState()
        {            
            mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Atack);
            aw = 0f;
            mainFsm.isInDraggableState = true;
            mainFsm.isBlockable = true;
        }
        
        public override void DoUpdate()
        {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime());
            
            // Damage the wall once per attack interval.
            aw += mainFsm.GetModifiedDeltaTime();
            // The hit lands when the built-up time passes attackRate, keeping the remainder, and
            // each hit negates attackDamage for the castle and plays the attack sound.
            if(aw > mainFsm.attackRate)
            {
                aw -= mainFsm.attackRate;
                SwWallDamageFsm.DamageCastle( -mainFsm.attackDamage );
                LgAudioManager.PlaySfx(mainFsm.attackSFX, 0.0f);
            }
        }
        
        public override void ExitState()
        {
            mainFsm.isInDraggableState = false;
        }		
    }

	// Handles return to charging after being dropped
	protected class RecoveringState : LgFsmState
	{
        private SwEnemyFsm mainFsm;
	    
        public RecoveringState(LgFsm parent): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
        }
	    
	    public override void DoUpdate ()
	    {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            // The unit stays put until the recover clip reports it has finished, then it is
            // clamped to the attack line and the floor if it ended past them, and it goes back to
            // charging.
            if (mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime()))
            {
			
                // Check for new position
                if(mainFsm.sprite.animatedObject.transform.position.x < mainFsm.attackDistance)
                {
                    mainFsm.RepositionEnemyAtWall();
                }
                if(mainFsm.sprite.animatedObject.transform.position.y < mainFsm.minY)
                {
	                mainFsm.RepositionEnemyAtGround();
                }

                SwapState(mainFsm.chargingState);

            }
	    }
	    
	    public override void EnterState()
	    {
            // Uses the fallback-aware player, so units lacking a recover clip play their default.
            mainFsm.PlayEnemyAnim(SwAnimationType.SW_Action_Recover);

            LgAudioManager.PlaySfx(mainFsm.stunnedSFX, 0.0f);
            // A recovering unit can be picked up or blocked again.
            mainFsm.isInDraggableState = true;
            mainFsm.isBlockable = true;
	    }
	    
	    public override void ExitState ()
	    {
            mainFsm.isInDraggableState = false;
	    }
	}

// Capture State
    //  - spirals the unit into the soul pit and dissolves it
    protected class CaptureState : LgFsmState
    {
		/// <summary>
		/// The spiral radius shrinks from 30 to 5; reaching 5 starts the dissolve.
		/// </summary>
		const float RADIUS_MAX = 30.0f;
		const float RADIUS_MIN = 5.0f;
        SwEnemyFsm mainFsm;
        Vector3 rotation_center;
        float soulpitRotationAngle;
        float soulpitRotationRadius;
        float soulpitRotationSpeed;
        float soulpitTimeElapsed;
        SwAnimatedSprite soulDissolve;
        bool  soulIsPlaying;

        public CaptureState(LgFsm parent): base(parent)
        {
            this.mainFsm = (SwEnemyFsm)parent;
            
			// The centre is read once, when the enemy is built, and sits 20 left of and 10 above
			// the soul pit position.
			rotation_center = new Vector3(SwLevelSceneFsm.GetSoulpitPosition().x - 20f,
                SwLevelSceneFsm.GetSoulpitPosition().y + 10f);
            soulpitRotationAngle = 0.0f;
            soulpitRotationRadius = 0.0f;
            soulpitRotationSpeed = 0.0f;
            soulIsPlaying = false;
        }

        public void HideSoulAnim()
        {
            if (soulDissolve != null)
            {
                // Safe before any capture, since the dissolve sprite only exists after the first
                // EnterState.
                soulDissolve.HideSprite(true, 0);
            }
        }

        void InitDissolveAnimation()
        {
            // A new dissolve sprite is created on every capture, parented next to the enemy, then
            // started, hidden and paused until the spiral is done.
            soulDissolve = new SwAnimatedSprite("SoulDissolve");
            soulDissolve.animatedObject.transform.parent = mainFsm.sprite.animatedObject.transform.parent;
            soulDissolve.PlayClip();
            soulDissolve.HideSprite(true,0);
            soulDissolve.PauseAnimation(true);
        }

        public override void DoUpdate()
        {
            mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
            mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime());

            // The unit is despawned when the dissolve clip reports it has finished, or right away
            // at the end of the level.
            if(soulDissolve.UpdateAnimaton(mainFsm.GetModifiedDeltaTime()) || SwLevelSceneFsm.endOfLevel)
            {
                mainFsm.DeSpawn();
            }

            if(!soulIsPlaying)
            {
                // Spiral time uses the unscaled delta, so the radius shrinks at the same rate even
                // while frozen.
                soulpitTimeElapsed += GetDeltaTime();
                if (soulpitRotationRadius <= RADIUS_MIN)
                {
                    EnableSoulAnimation(true);
                    soulDissolve.PlayClip();
                }
                else
                {
                    // The path is an ellipse 1.8 times wider than tall. At the entry angle of 270
                    // degrees the unit sits straight below the centre, 30 lower.
                    Vector3 newPosition = new Vector3(rotation_center.x + Mathf.Cos(soulpitRotationAngle * 
					                                  Mathf.Deg2Rad) * soulpitRotationRadius * 1.8f,
					                                  rotation_center.y + Mathf.Sin(soulpitRotationAngle * 
						                              Mathf.Deg2Rad) * soulpitRotationRadius);

				    mainFsm.SetPosition(newPosition.x, newPosition.y);
				    soulDissolve.animatedObject.transform.position = new Vector3(newPosition.x,newPosition.y);
                    // Angle and speed change by fixed amounts each update rather than scaled by
                    // time: the angle moves by the speed times 0.1667, and the speed grows by
                    // about 0.17% per update.
                    soulpitRotationAngle += soulpitRotationSpeed * 0.1667f;
                    soulpitRotationSpeed += soulpitRotationSpeed * 0.01f * 0.1667f;
                    // The radius is interpolated from 30 down to 5 by the fraction of the soul-pit
                    // time that has passed.
                    soulpitRotationRadius = LgMath.InterpOnType(InterpType.Lerp, RADIUS_MAX, RADIUS_MIN, 
                                                    soulpitTimeElapsed / SwGameUtils.GetSoulPitPH(), true);
                }
            }

            // End of level criteria is met, despawn to return to pool
            if (SwLevelSceneFsm.endOfLevel)
		    {
                // At the end of the level the sprites are also hidden through Stop.
                mainFsm.Stop();
            }

            // The angle wraps to 0 after a full turn.
            if (soulpitRotationAngle > 360.0f)
		    {
			    soulpitRotationAngle = 0.0f;
		    }
        }

		void EnableSoulAnimation(bool isEnabled)
		{
            // Shows and runs the dissolve while hiding and pausing the enemy sprite, and the
            // reverse for false; soulIsPlaying stops the spiral from moving further.
            soulDissolve.HideSprite(!isEnabled, 0);
			soulDissolve.PauseAnimation(!isEnabled);
			soulIsPlaying = isEnabled;	
			mainFsm.sprite.HideSprite(isEnabled,0);
			mainFsm.sprite.PauseAnimation(isEnabled);
		}

		void ResetRotationVars()
		{
            // Each capture starts at the bottom of the ellipse with the widest radius and a speed
            // of 5.
            soulpitRotationAngle = 270f;
            soulpitRotationRadius = RADIUS_MAX;
            soulpitRotationSpeed = 5f;
            soulpitTimeElapsed = 0.0f;	
		}

        public override void EnterState()
        {
			// Rotation must be reset before the first position is worked out, because that
			// position reads the reset angle and radius.
			ResetRotationVars();	
			InitDissolveAnimation();
			
			Vector3 newPosition				= new Vector3(0,0,0);
            newPosition.x					= rotation_center.x + Mathf.Cos(soulpitRotationAngle * Mathf.Deg2Rad) * 
			                                  soulpitRotationRadius * 1.8f;
            newPosition.y					= rotation_center.y + Mathf.Sin(soulpitRotationAngle * Mathf.Deg2Rad) * 
			                                  soulpitRotationRadius;
				
			mainFsm.SetPosition(newPosition.x, newPosition.y);

            mainFsm.sprite.PlayClip( SwAnimationType.SW_Action_Capture );
            LgAudioManager.PlaySfx(mainFsm.capturedSFX, 0.0f);

            soulIsPlaying = false;
            mainFsm.isInCrushableState = false;
            mainFsm.isBlockable = false;
            // Counts this unit as on its way into the pit; CanAddUnitInSoulPit checks this count,
            // and ExitState takes it off again.
            SwLevelSceneFsm.numEnemiesInSoulPit++;
			mainFsm.isDying = true;
            mainFsm.boxCollider.enabled = false;
        }

        public override void ExitState()
        {			
			EnableSoulAnimation(false);

            // Leaving the capture state turns the unit into a stored soul, credits the kill and
            // refreshes the power buttons and the soul display.
            ++SwGameUtils.LevelEventsInfo.numSoulCaps;
            ++SwGameUtils.LevelEventsInfo.currentSouls;
			SwGameUtils.CreditKillByType(mainFsm.type);
            SwLevelSceneFsm.numEnemiesInSoulPit--;
            SwHudFsm.CheckActivatePowerButtons();
            SwHudFsm.UpdateSoulInfoString();
            mainFsm.isInCrushableState = true;
			mainFsm.isDying = false;
        }
    }	

}

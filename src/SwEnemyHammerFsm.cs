/*
 * Defines two boss-level enemy controllers: a ground hammer unit that ignores damage outside a few
 * combat states, and a junk titan boss run by its own set of nested states. The titan cycles
 * through the same loop: walk left to the ranged line, fire five bomb volleys, retreat off screen
 * and summon a wave while immune, then walk in to melee for five punches and fall back to the
 * ranged line. Each titan state keeps a reference to the owning controller and swaps to the next
 * state by reading its fields. Bombs come from a fixed pool that is built in Start, so Start must
 * run before any volley.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public class SwEnemyHammerFsm : SwEnemyFsm
{


	/// <summary>
	/// Crushing, capturing and throwing are all switched off, and the unit runs by default.
	/// </summary>
	public SwEnemyHammerFsm() : base("SwEnemyHammerFsm")
	{
		sprite = new SwAnimatedSprite("SW_Sprite_Otto_Hammer");
		LoadUnitAttributes("SW_Sprite_Otto_Hammer");
		type = SwEnemyType.Hammer;

		canBeCrushed = false;
		canBeCaptured = false;
		isThrowable = false;

		defaultAnim = SwAnimationType.SW_Action_Run;
		
	}



	public override void Start (GameObject parentObject)
	{
		base.Start (parentObject);
	}

	public override void Stop ()
	{
		base.Stop ();
	}

	#region Public Methods

	/// <summary>
	/// Position, attack distance, speed and floor are all set before base.Spawn is called last.
	/// </summary>
	public override void Spawn ()
	{
		SetGroundSpawnPosition(); // set Y

		SetAttackDistanceWithOffset(0f);

		SetGroundMoveSpeed();
		SetFloorForUnit();

		base.Spawn();

	}

	public override void DealDamage (float damage, DamageSource source)
	{

		// hammer enemies only take damage while charging, attacking, blocked or recovering
		if(CurrentState != chargingState && CurrentState != attackingState && CurrentState != blockedState && CurrentState != recoveringState)
			return;

		unitHealth -= damage;
		// Health at exactly zero counts as death, and the isDead guard means the death swap
		// happens only on the first lethal hit.
		if(unitHealth <= 0f && !isDead)
		{
			isDead = true;
			// Splash, Spell and Arrow all swap to archerDeathState here.
			switch(source)
			{
				case DamageSource.Splash:
				{
					SwapState(archerDeathState);
					break;
				}

				case DamageSource.Spell:
				{
					SwapState(archerDeathState);
					break;
				}

				case DamageSource.Arrow:
				{
					SwapState(archerDeathState);
					break;
				}
			}
		}
	}


	#endregion

}

/// <summary>
/// The static onlyInstance is set in the constructor and cleared in Destroy, so one titan is
/// reachable from static code at a time.
/// </summary>
public class SwEnemyJunkTitanFsm : SwEnemyFsm
{
	public static SwEnemyJunkTitanFsm onlyInstance;

	/// <summary>
	/// Each state object is created once in the constructor and reused on every visit, so counters
	/// inside a state carry over from one cycle to the next.
	/// </summary>
	private SwEnemyJunkTitanFsm.PunchingState				punchingState						= null;
	private SwEnemyJunkTitanFsm.LaunchingBombsState			launchingBombsState					= null;

	private SwEnemyJunkTitanFsm.AdvanceToMeleeState			advanceToMeleeState					= null;
	private SwEnemyJunkTitanFsm.AdvanceToRangedState		advanceToRangedState				= null;

	private SwEnemyJunkTitanFsm.RetreatOffScreenState		retreatOffScreenState				= null;
	private SwEnemyJunkTitanFsm.RetreatToRangedState		retreatToRangedState				= null;

	private SwEnemyJunkTitanFsm.SpawnEnemiesState			spawnEnemiesState					= null;

	private SwEnemyJunkTitanFsm.ArmingBombsState			armingBombsState					= null;
	private SwEnemyJunkTitanFsm.ArmingPunchState			armingPunchState					= null;

	#region Projectile Stuff
	
	/// <summary>
	/// Shared x threshold: the advance and retreat states both stop at this line and switch to bomb
	/// attacks.
	/// </summary>
	private const float rangedPosX = 200f;
	/// <summary>
	/// Pool size; each volley fires three bombs, so six bombs cover two volleys in flight at once.
	/// </summary>
	private const int bombCount = 6;

	/// <summary>
	/// Recorded from the spawn x in Spawn; RetreatOffScreenState walks right until it passes this
	/// value.
	/// </summary>
	private float offScreenX;

	private LgObjectPool<SwJunkProjectileFsm>			bombPool							= null;
	#endregion

	public SwEnemyJunkTitanFsm() : base("SwEnemyJunkTitanFsm")
	{
		onlyInstance = this;
		sprite = new SwAnimatedSprite("SW_Sprite_Otto_Junk_Titan");
		LoadUnitAttributes("SW_Sprite_Otto_Junk_Titan");
		type = SwEnemyType.JunkTitan;

		canBeCrushed = false;
		canBeCaptured = false;
		isThrowable = false;
		flashesWhenDamaged = true;

		SetDamageWithScaleFactor(-100f);
		
		defaultAnim = SwAnimationType.SW_Action_Run;

		// The base charging and attacking states are cleared; the titan drives itself only through
		// the nested states below.
		attackingState = null;
		chargingState = null;

		advanceToMeleeState		= new SwEnemyJunkTitanFsm.AdvanceToMeleeState(this);
		advanceToRangedState	= new SwEnemyJunkTitanFsm.AdvanceToRangedState(this);

		retreatOffScreenState	= new SwEnemyJunkTitanFsm.RetreatOffScreenState(this);
		retreatToRangedState	= new SwEnemyJunkTitanFsm.RetreatToRangedState(this);

		punchingState			= new SwEnemyJunkTitanFsm.PunchingState(this);
		launchingBombsState		= new SwEnemyJunkTitanFsm.LaunchingBombsState(this);
		spawnEnemiesState		= new SwEnemyJunkTitanFsm.SpawnEnemiesState(this);

		armingBombsState		= new SwEnemyJunkTitanFsm.ArmingBombsState(this);
		armingPunchState		= new SwEnemyJunkTitanFsm.ArmingPunchState(this);

		// The pool starts empty here and is filled by InitBombPool during Start.
		bombPool = new LgObjectPool<SwJunkProjectileFsm> ("JunkProjectile");
	}

	public override void Start(GameObject parentObject)
	{
		base.Start (parentObject);

		spellDeathSFX = "BossDeath";
		splashDeathSFX = "BossDeath";
		archerDeathSFX = "BossDeath";

		// This needs a scene object named JunkTitanBombPool with at least one child to serve as
		// the bomb template.
		InitBombPool();
	}

	public override void Stop ()
	{
		base.Stop ();
	}

	public override void Destroy()
	{	
		// GetProjectileDamage reads through onlyInstance, so it must not be called once this has
		// run.
		onlyInstance = null;

		base.Destroy();
	}

	#region Public Methods

	/// <summary>
	/// Does not call base.Spawn; it sets position, health, state and death flags directly.
	/// </summary>
	public override void Spawn ()
	{
		SetPosition(SwGameUtils.ToDroidScreenCoords(550,150, 40)); // <--- starting location
		attackDistance = -10f;
		moveSpeed = 0f;

		// minY and offScreenX are taken from the fixed start position, so the off-screen retreat
		// returns the titan to where it spawned.
		minY = GetPosition().y;
		offScreenX = GetPosition ().x;

		unitHealth = unitMaxHealth;
		SwapState(advanceToRangedState);

		isDead	 = false;
		isDying	 = false;
	}

	public static float GetProjectileDamage()
	{
		// Needs a live titan; onlyInstance is null before construction and after Destroy.
		return SwEnemyJunkTitanFsm.onlyInstance.attackDamage;
	}

	private void InitBombPool()
	{
		Transform bombPoolParent = LgBaseClass.FindGameObject("JunkTitanBombPool").transform;
		GameObject bombObject =  bombPoolParent.GetChild(0).gameObject;

		// The linker is added before cloning so every Instantiate copy already carries one.
		bombObject.AddComponent<SwTouchLinkerMB>();

		for(int i = 0; i < bombCount; i++)
		{
			GameObject newBombObject;

			// Slot 0 reuses the template object itself, so the loop yields the template plus five
			// clones.
			if(i == 0)
			{
				newBombObject = bombObject;
			}
			else
			{
				newBombObject = (GameObject)GameObject.Instantiate(bombObject);
			}

			newBombObject.transform.parent = bombPoolParent;

			SwJunkProjectileFsm projectile = new SwJunkProjectileFsm(newBombObject, this);

			SwTouchLinkerMB touchLinker = newBombObject.GetComponent<SwTouchLinkerMB>();
			// The linker points back at its projectile so touches on the bomb object reach the
			// projectile controller.
			touchLinker.myTouchableObject = projectile;

			projectile.Start();
			bombPool.AddObject(projectile);
		}
	}


	public void ReturnBombToPool(SwJunkProjectileFsm thisBomb)
	{
		// Puts a used bomb back so a later volley can take it again.
		bombPool.FreeObject(thisBomb);
	}

	private void SpawnBomb(Vector2 position, Vector2 velocity)
	{
		SwJunkProjectileFsm thisBomb = bombPool.UseObject();
		// If the pool hands back null, the bomb is skipped.
		if(thisBomb != null)
		{
			thisBomb.Spawn(position, velocity);
		}
	}

	#endregion
	#region Damage

	public override void DealDamage (float damage, DamageSource source)
	{

		// titan is immune to damage during spawn phase
		if(CurrentState == spawnEnemiesState)
			return;

		// damage taken while advancing to melee can make the titan fall back to ranged attacks. See AdvanceToMeleeState.RecordDamageTaken
		if(CurrentState == advanceToMeleeState){

			advanceToMeleeState.RecordDamageTaken(damage);
		}

		// The HUD bar gets the remaining fraction of health, for example 2500 of 5000 shows as
		// 0.5.
		FlashRed();
		unitHealth -= damage;
		SwHudFsm.UpdateTitanHealthBar (unitHealth/unitMaxHealth);

		// Death needs health strictly below zero, and the isDead guard makes JunkTitanDead run
		// only once; no death state is entered here.
		if(unitHealth < 0f && !isDead)
		{
			isDead = true;
			SwLevelSceneFsm.JunkTitanDead();
		}
	}

	#endregion

	/// <summary>
	/// Walks left at 40 units per second toward melee range; if more than 1000 damage builds up
	/// during one approach, it falls back to ranged attacks.
	/// </summary>
	protected class AdvanceToMeleeState : SwEnemyFsm.ChargingState
	{
		
		private float damageTaken;
		
		private SwEnemyJunkTitanFsm mainFsm;

		public AdvanceToMeleeState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
		}

		public override void EnterState ()
		{
			// The damage tally starts fresh on every approach.
			damageTaken = 0f;
			
			base.EnterState ();
		}

		public void RecordDamageTaken(float damage)
		{
			damageTaken += damage;
		}

		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());

			mainFsm.GetGameObject().transform.Translate(-40f*GetDeltaTime(), 0f, 0f);

			// For example, 1200 damage taken at x 150 sends the titan back right to the 200 line;
			// taken at x 260, it keeps walking left as a ranged attacker.
			if(damageTaken > 1000f)
			{

				if(mainFsm.GetPosition().x < rangedPosX){
					SwapState(mainFsm.retreatToRangedState);
				}else{
					SwapState(mainFsm.advanceToRangedState);
				}
			}
			
			// Past x -10, it starts the punch cycle.
			if(mainFsm.GetPosition().x < -10)
			{
				// melee attack mode
				mainFsm.SwapState(mainFsm.armingPunchState);
			}
		}
	}
	
	/// <summary>
	/// Walks left at 40 units per second from the spawn point until it crosses the 200 line.
	/// </summary>
	protected class AdvanceToRangedState : SwEnemyFsm.ChargingState
	{

		private SwEnemyJunkTitanFsm	mainFsm;

		public AdvanceToRangedState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());

			mainFsm.GetGameObject().transform.Translate(-40f*GetDeltaTime(), 0f, 0f);
			
			if(mainFsm.GetPosition().x < rangedPosX)
			{
				// ranged attack mode
				SwapState(mainFsm.armingBombsState);
			}
		}
	}
	
	/// <summary>
	/// Faces right by flipping the sprite and moves right at 125 units per second; ExitState flips
	/// it back.
	/// </summary>
	protected class RetreatToRangedState : LgFsmState
	{
		private SwEnemyJunkTitanFsm	mainFsm;

		public RetreatToRangedState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
		}

		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Run);
			mainFsm.sprite.FlipHorizontally(true);
		}

		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());

			mainFsm.GetGameObject().transform.Translate(125f*GetDeltaTime(), 0f, 0f);

			if(mainFsm.GetPosition().x > rangedPosX)
			{
				// ranged attack mode
				SwapState(mainFsm.armingBombsState);
			}
		}

		public override void ExitState ()
		{
			mainFsm.sprite.FlipHorizontally(false);
		}
	}
	
	/// <summary>
	/// Uses the same right-facing walk as RetreatToRangedState, but stops at the spawn x instead of
	/// the ranged line.
	/// </summary>
	protected class RetreatOffScreenState : LgFsmState
	{
		private SwEnemyJunkTitanFsm	mainFsm;

		public RetreatOffScreenState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
		}

		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Run);
			mainFsm.sprite.FlipHorizontally(true);
		}

		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());

			mainFsm.GetGameObject().transform.Translate(125f*GetDeltaTime(), 0f, 0f);

			if(mainFsm.GetPosition().x > mainFsm.offScreenX)
			{
				// spawn minions
				SwapState(mainFsm.spawnEnemiesState);
			}
		}

		public override void ExitState ()
		{
			mainFsm.sprite.FlipHorizontally(false);
		}
	}

	/// <summary>
	/// Summons one wave on entry, then waits 30 seconds before walking back in to melee; DealDamage
	/// ignores all hits while this state is active.
	/// </summary>
	protected class SpawnEnemiesState : LgFsmState
	{
		private float waitDuration = 30f;
		private SwEnemyJunkTitanFsm	mainFsm;
		
		public SpawnEnemiesState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
		}

		public override void EnterState ()
		{
			SwEnemySpawnerFsm.onlyInstance.ManuallySpawnWave(1);
		}

		public override void DoUpdate ()
		{
			if(GetDeltaTimeSinceLastState() > waitDuration)
			{
				// go back to position
				SwapState(mainFsm.advanceToMeleeState);
			}
		}

		public override void ExitState ()
		{
		}
	}
	
	/// <summary>
	/// Frame 3 of the summon clip hits the castle and plays the attack sound; when the clip ends,
	/// the titan goes back to ArmingPunchState.
	/// </summary>
	protected class PunchingState : SwEnemyFsm.AttackingState
	{

		private SwEnemyJunkTitanFsm	mainFsm;
		
		public PunchingState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
		}

		public override void DoUpdate()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());

			if(mainFsm.sprite.UpdateAnimaton(GetDeltaTime()))
			{
				SwapState (mainFsm.armingPunchState);
			}
			else if(mainFsm.sprite.IsNowFrame(3))
			{
				SwWallDamageFsm.DamageCastle(-mainFsm.unitHash.wallDamage);
				LgAudioManager.PlaySfx(mainFsm.attackSFX, 0f);
			}
		}

		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Summon);
			mainFsm.isInDraggableState = true;
		}

		public override void ExitState ()
		{
			mainFsm.isInDraggableState = false;
		}
	}
	
	/// <summary>
	/// Idles for 0.5 seconds, plays the target clip, then punches when that clip finishes.
	/// </summary>
	protected class ArmingPunchState : LgFsmState
	{
		private SwEnemyJunkTitanFsm	mainFsm;

		private const int punchAttacks = 5;
		private int punchAttackCount;
		private float delayBeforeAttack = 0.5f;
		private bool idleing;

		public ArmingPunchState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
			punchAttackCount = punchAttacks;
		}

		public override void DoUpdate()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			bool animCompleted = mainFsm.sprite.UpdateAnimaton(GetDeltaTime());

			if(GetDeltaTimeSinceLastState() > delayBeforeAttack && idleing)
			{
				if(punchAttackCount < 0)
				{
					punchAttackCount = punchAttacks;
					SwapState(mainFsm.retreatToRangedState);
					return;
				}

				idleing = false;
				mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Target);
			}

			// animCompleted reflects the clip that was running before this update, so the target
			// clip has to finish before the punch starts.
			if(!idleing && animCompleted)
			{
				SwapState(mainFsm.punchingState);
			}		
		}

		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Idle);
			mainFsm.isInDraggableState = true;
			// The counter starts at 5 and drops on each entry, giving 4, 3, 2, 1, 0; these five
			// visits lead to a punch each, and the sixth visit, at -1, resets the counter and
			// retreats.
			punchAttackCount--;
			idleing = true;
		}

		public override void ExitState ()
		{
			mainFsm.isInDraggableState = false;
		}
	}
	
	/// <summary>
	/// Fires one bomb on each of frames 2, 5 and 9, using the three launch velocities in order, and
	/// returns to arming when the clip ends.
	/// </summary>
	protected class LaunchingBombsState : SwEnemyFsm.AttackingState
	{
		private Vector2[]	launchVelocity;
		private SwEnemyJunkTitanFsm	mainFsm;

		public LaunchingBombsState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;

			launchVelocity = new Vector2[3];
			launchVelocity[0] = new Vector2(-4, 0);
			launchVelocity[1] = new Vector2(-4, 2);
			launchVelocity[2] = new Vector2(-6, 6);
		}

		public override void DoUpdate()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());

			// The else-if chain allows at most one action per update, and the end of the clip
			// takes priority over the frame checks.
			if(mainFsm.sprite.UpdateAnimaton(GetDeltaTime()))
			{
				SwapState (mainFsm.armingBombsState);
			}
			else if(mainFsm.sprite.IsNowFrame(2))
			{
				mainFsm.SpawnBomb(mainFsm.GetPosition(), launchVelocity[0]);
			}
			else if(mainFsm.sprite.IsNowFrame(5))
			{
				mainFsm.SpawnBomb(mainFsm.GetPosition(), launchVelocity[1]);
			}
			else if(mainFsm.sprite.IsNowFrame(9))
			{
				mainFsm.SpawnBomb(mainFsm.GetPosition(), launchVelocity[2]);
			}
		}

		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Atack);
			mainFsm.isInDraggableState = true;
		}

		public override void ExitState ()
		{
			mainFsm.isInDraggableState = false;
		}
	}
	
	/// <summary>
	/// Works like ArmingPunchState but idles for 0.9 seconds, so five volleys run before the titan
	/// retreats off screen.
	/// </summary>
	protected class ArmingBombsState : LgFsmState
	{
		private SwEnemyJunkTitanFsm	mainFsm;

		private const int bombSets = 5;
		private int bombSetCount;
		private float delayBeforeAttack = 0.9f;
		private bool idleing;

		public ArmingBombsState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyJunkTitanFsm)parent;
			bombSetCount = bombSets;
		}

		public override void DoUpdate()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			bool animCompleted = mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			
			if(GetDeltaTimeSinceLastState() > delayBeforeAttack && idleing)
			{
				if(bombSetCount < 0)
				{
					bombSetCount = bombSets;
					SwapState(mainFsm.retreatOffScreenState);
					return;
				}


				idleing = false;
				mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Target);
			}

			if(!idleing && animCompleted)
			{
				SwapState(mainFsm.launchingBombsState);
			}	
		}

		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Idle);
			mainFsm.isInDraggableState = true;
			// From 5, the counter runs 4 down to 0 across five volleys; the entry that reaches -1
			// resets it to 5 and starts the retreat.
			bombSetCount--;
			idleing = true;
		}

		public override void ExitState ()
		{
			mainFsm.isInDraggableState = false;
		}
	}
}

/*
 * Drives a single demon spawn effect that stays idle after Start until ActivateDemonSpawn puts it
 * in the attacking state. On entry the attacking state plays the sprite clip. Each frame it
 * advances the animation and adds up elapsed time, and each full second it applies 200 splash
 * damage to units inside the fixed damageArea. After more than 10 seconds it swaps to the null
 * state, and ExitState hides the sprite.
 */
using UnityEngine;

using EvbeNia;
using EvbeNia.FsmManagement;


public class SwDemonSpawnFsm : LgFsm
{
	#region Instance Variables

	// Constant
	private const float DEMON_SPAWN_DURATION = 10.0f;
	private const float DEMON_SPAWN_ATTACK_INTERVAL = 1.0f;
	private const int DEMON_SPAWN_DAMAGE = 200;

	private static SwDemonSpawnFsm onlyInstance;

	// State
	private AttackingState attackingState;

	private kRect damageArea;

	private SwAnimatedSprite sprite;
	#endregion
	
	#region Constructor

	public SwDemonSpawnFsm() : base("SwDemonSpawnFsm")
	{
		// A second construction only asserts, so ActivateDemonSpawn keeps driving the first
		// instance.
		if (onlyInstance != null)
		{	LgBaseClass.DebugAssert(false, "Can't have another SwDemonSpawnFsm!");	}
		else
		{	onlyInstance = this;	}
		
		attackingState = new AttackingState(this);
	}
	
	#endregion
	
	public override void Destroy()
	{
		onlyInstance = null;
		base.Destroy();
	}

	#region LgFsm overrides

	public override void Start()
	{
		SwAnimationManager.CreateAnimationFromMaterial("DemonSpawn", "DemonSpawn", new UnityEngine.Vector2(268.0f, 215.0f), /* X */3, /* Y */3, 8);
		sprite = new SwAnimatedSprite("DemonSpawn");
		sprite.animatedObject.transform.parent = LgBaseClass.FindGameObject("AllyPools").transform;
		sprite.animatedObject.transform.position = SwGameUtils.ToDroidScreenCoords(265, 125, -1);
		sprite.SetFPS(15.384616f);
		
		damageArea = new kRect(-80, 160, 250, 320);

		// Starts with no active state, so no damage is dealt until ActivateDemonSpawn is called.
		SwapState(null);
		base.Start();
	}
	
	public override void Stop()
	{
		base.Stop();
	}

	public static void ActivateDemonSpawn()
	{
		// Needs a constructed instance, or onlyInstance is null. Needs Start to have run first,
		// because EnterState uses the sprite that Start creates.
		onlyInstance.SwapState(onlyInstance.attackingState);
	}

	#endregion
	#region States

	private class AttackingState : LgFsmState
	{
		private SwDemonSpawnFsm mainFsm;
		private float attackTimer;

		public AttackingState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwDemonSpawnFsm) parent;
		}

		#region LgFsmState overrides

		public override void EnterState()
		{
			mainFsm.sprite.PlayClip();
			attackTimer = 0.0f;
		}

		public override void DoUpdate()
		{
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			attackTimer += GetDeltaTime();
			if (attackTimer >= DEMON_SPAWN_ATTACK_INTERVAL)
			{
				// Subtracting rather than zeroing keeps the leftover time: 1.03 s becomes 0.03 s.
				// Only one hit is dealt per frame, so a 2.5 s frame hits once and the next frame
				// hits again from 1.5 s.
				attackTimer -= DEMON_SPAWN_ATTACK_INTERVAL;
				SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(mainFsm.damageArea, DEMON_SPAWN_DAMAGE, DamageSource.Splash, false);
			}
			if (GetDeltaTimeSinceLastState() > DEMON_SPAWN_DURATION)
			{	SwapState(null);	}
		}

		public override void ExitState()
		{
			mainFsm.sprite.HideSprite(true);
		}

		#endregion

	}

	#endregion

} 

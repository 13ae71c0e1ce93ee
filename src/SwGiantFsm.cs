/*
 * Runs the cliff giant, but only when the player has the giant and the cliff is unlocked.
 * Otherwise it clears its state and creates no sprite. The giant alternates between two states. In
 * the idle state it loops the run clip for just over throwInterval seconds. In the hurling state
 * it plays the attack clip, throws boulders from its own position when the clip reaches frame 6,
 * and returns to idle when the clip finishes. With the triple option each throw may instead send
 * boulders at all three targets.
 */
using UnityEngine;

using EvbeNia;
using EvbeNia.FsmManagement;


public class SwGiantFsm : LgFsm
{
	#region Instance Variables
	private const float GIANT_POS_X = -60.0f;
	private const float GIANT_POS_Y = 56.0f;
	private const float BOULDER_DMG = 100;
	
	private static SwGiantFsm onlyInstance;

	// State
	
	private Vector3[] baseTarget;
	private IdleState idleState;
	private HurlingState hurlingState;
	private float atkRadius;
	private float throwInterval;
	private bool shaleHail;

	private SwAnimatedSprite sprite;
	#endregion
	
	#region Constructor

	public SwGiantFsm(float arm, float back, bool triple) : base("SwGiantFsm")
	{
		if (onlyInstance != null)
		{	LgBaseClass.DebugAssert(false, "Can't have another SwGiantFsm!");	}
		else
		{	onlyInstance = this;	}
		
		idleState = new IdleState(this);
		hurlingState = new HurlingState(this);

		// arm is halved into the splash radius each boulder carries, and back is used directly as
		// the idle time in seconds before a throw.
		atkRadius = arm/2.0f;
		throwInterval = back;
		shaleHail = triple;
		// The single-target case fills only index 0, and only index 0 is read when goShaleHail is
		// false.
		if (!shaleHail)
		{
			baseTarget = new Vector3[] { new Vector3(150.0f, -70.0f, 0.0f) };
		}
		else
		{
			baseTarget = new Vector3[] { new Vector3(150.0f, -70.0f, 0.0f), new Vector3(BOULDER_DMG, -70.0f, 0.0f), new Vector3(200.0f, -70.0f, 0.0f) };
		}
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
		// When this check fails, sprite stays null, no state is entered and base.Start is not
		// called.
		if (SwGameInstance.player.giantAvailable && SwGameInstance.settings.GiantCliffUnlocked)
		{
			sprite = new SwAnimatedSprite( "SW_Sprite_Giant");
			GameObject parent = LgBaseClass.FindGameObject("GiantParent");
			sprite.animatedObject.transform.parent = parent.transform;
			Vector3 pos = new Vector3(GIANT_POS_X, GIANT_POS_Y, 0.0f);
			sprite.animatedObject.transform.position = pos;

			SwapState(idleState);
			base.Start();
		}
		else
		{ SwapState(null); }
	}
	
	public override void Stop()
	{
		// The null check covers the locked case, where Start never created a sprite.
		if (sprite != null)
		{
			sprite.HideSprite(true);
		}
		base.Stop();
	}

	#endregion
	#region States

	private class IdleState : LgFsmState
	{
		private SwGiantFsm mainFsm;
		private float deltaTime;

		public IdleState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwGiantFsm) parent;
		}

		#region LgFsmState overrides

		public override void EnterState()
		{
			// Resetting on every entry makes each idle period start from zero after a throw.
			deltaTime = 0.0f;
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Run);
			base.EnterState();
		}

		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			// The strict comparison swaps on the first frame where idle time exceeds
			// throwInterval, so idle lasts slightly longer than back seconds.
			if (deltaTime > mainFsm.throwInterval)
			{
				SwapState(mainFsm.hurlingState);
			}
			base.DoUpdate();
		}

		public override void ExitState()
		{
			base.ExitState();
		}
		#endregion
	}

	private class HurlingState : LgFsmState
	{
		private SwGiantFsm mainFsm;
		
		private bool goShaleHail;

		public HurlingState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwGiantFsm) parent;
		}

		#region LgFsmState overrides

		public override void EnterState()
		{
			base.EnterState();

			// Reset on each entry so that one triple throw does not carry over to the next.
			goShaleHail = false;
			if (mainFsm.shaleHail)
			{
				// Only a roll of 0 selects the triple throw, and only when the giant was built
				// with triple set.
				int attackChance = LgBaseClass.RandomInt(0, 3);
				if (attackChance == 0)
				{
					goShaleHail = true;
				}
			}

			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Atack);
		}

		public override void DoUpdate()
		{
			// UpdateAnimaton's result marks the end of the attack clip and triggers the return to
			// idle.
			bool finished = mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			if (finished)
			{
				SwapState(mainFsm.idleState);
			}
			if (mainFsm.sprite.IsNowFrame(6))
			{
				if (!goShaleHail)
				{
					// The single boulder goes to baseTarget[0] with 100 splash damage and radius
					// atkRadius, starting from the giant's current position.
					FriendlyProjectileData data = new FriendlyProjectileData(DamageSource.Splash, BOULDER_DMG, mainFsm.baseTarget[0], mainFsm.atkRadius);
					SwProjectileManager.onlyInstance.rockPool.FireProjectile(mainFsm.sprite.animatedObject.transform.position, mainFsm.baseTarget[0], 0.75f, SwLevelSceneFsm.GetInstance(), data);
				}
				else
				{
					// Loops over exactly three targets. The triple array is the only one with that
					// many entries, and goShaleHail is only set when shaleHail is true.
					for (int i = 0; i < 3; i++)
					{
						FriendlyProjectileData data = new FriendlyProjectileData(DamageSource.Splash, BOULDER_DMG, mainFsm.baseTarget[i], mainFsm.atkRadius);
						SwProjectileManager.onlyInstance.rockPool.FireProjectile(mainFsm.sprite.animatedObject.transform.position, mainFsm.baseTarget[i], 0.75f, SwLevelSceneFsm.GetInstance(), data);
					}
				}
			}
			base.DoUpdate();
		}

		public override void ExitState()
		{
			base.ExitState();
		}
		#endregion
	}

	#endregion

} 

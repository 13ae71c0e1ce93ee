/*
 * Runs a single demon shield that blocks for a fixed time. Start builds and places the sprite,
 * then enters the animating state. On entry that state plays the clip and registers the shield as
 * a blocker with the level scene under fsmName. When the animation reaches frame 6 it switches to
 * the defending state. While defending, DealDamage shows a timed hurt frame. After more than 6
 * seconds DieCleanup removes the blocker, hides the sprite and clears the state.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;

public class SwDemonShieldFsm : LgFsm, IBlocker
{

	#region Instance Variables

	// Constant
	private const float DEMON_SHIELD_HEALTH = 500.0f;

	private const string fsmName = "SwDemonShieldFsm"; 
	private static SwDemonShieldFsm onlyInstance;

	// State
	private AnimatingState startState;
	private DefendingState defendingState;
	private SwAnimatedSprite sprite;
	private float myHealth;

	private Vector2 myExtents;
	#endregion
	
	#region Constructor

	public SwDemonShieldFsm() : base(fsmName)
	{
		// A second construction only raises the debug assert; onlyInstance keeps the first shield,
		// and that instance is the one AddBlocker registers.
		if (onlyInstance != null)
		{	LgBaseClass.DebugAssert(false, "Can't have another SwDemonShieldFsm!");	}
		else
		{	onlyInstance = this;	}
		
		startState = new AnimatingState(this);
		defendingState = new DefendingState(this);
	}
	
	#endregion
	
	public override void Destroy()
	{
		// Clearing the singleton lets a later shield be constructed without tripping the assert.
		onlyInstance = null;
		base.Destroy();
	}

	#region LgFsm overrides

	public override void Start()
	{
		// These extents size the animation frames and also set the blocker edge used by
		// GetBlockerXPosition.
		myExtents = new Vector2(217.0f, 233.0f);
		SwAnimationManager.CreateAnimationFromMaterial("DemonShield", "DemonShield", myExtents, 3, 3, 8);
		sprite = new SwAnimatedSprite("DemonShield");
		sprite.animatedObject.transform.parent = LgBaseClass.FindGameObject("AllyPools").transform;
		sprite.animatedObject.transform.position = SwGameUtils.ToDroidScreenCoords(285, 150, -1);
		sprite.SetFPS(20.0f);
		myHealth = DEMON_SHIELD_HEALTH;

		SwapState(startState);
		base.Start();
	}
	
	public override void Stop()
	{
		base.Stop();
	}

	private void DieCleanup()
	{
		SwLevelSceneFsm.RemoveBlocker(fsmName);
		sprite.HideSprite(true);
		SwapState(null);
	}

	public float GetBlockerXPosition()
	{
		// Adds half the 217 width to the sprite's x, so a sprite at x = 100 reports 208.5.
		return sprite.animatedObject.transform.position.x + myExtents.x / 2.0f;
	}

	public void DealDamage(float dmg)
	{
		// Hits during the entry animation, or after DieCleanup has cleared the state, have no
		// effect.
		if (CurrentState == defendingState)
		{
			defendingState.HurtDemon();
		}
	}

	#endregion

	#region States

	private class AnimatingState : LgFsmState
	{
		private SwDemonShieldFsm mainFsm;
		private bool animComplete;

		public AnimatingState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwDemonShieldFsm) parent;
		}

		#region LgFsmState overrides

		public override void EnterState()
		{
			mainFsm.sprite.PlayClip();
			// Registers under fsmName, the same key DieCleanup passes to RemoveBlocker.
			SwLevelSceneFsm.AddBlocker(fsmName, onlyInstance);
		}

		public override void DoUpdate()
		{
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			if (mainFsm.sprite.IsNowFrame(6))
			{	SwapState(mainFsm.defendingState);	}
		}

		public override void ExitState()
		{
		}

		#endregion

	}

	private class DefendingState : LgFsmState
	{
		private const float hurtFrameHold = 0.5f;
	
		private SwDemonShieldFsm mainFsm;
		private float attackTimer;
		private float hurtTimer;

		public DefendingState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwDemonShieldFsm) parent;
		}

		#region LgFsmState overrides

		public override void EnterState()
		{
			hurtTimer = 0.0f;
		}

		public override void DoUpdate()
		{
			hurtTimer -= GetDeltaTime();
			// Detects the step where hurtTimer falls through 0.5 and puts frame 6 back: 0.52 minus
			// a 0.05 step gives 0.47, and 0.47 + 0.05 ≥ 0.5, so the swap fires exactly once.
			if (hurtTimer < hurtFrameHold && hurtTimer + GetDeltaTime() >= hurtFrameHold)
			{	mainFsm.sprite.SetFrame(6);	}
			if (GetDeltaTimeSinceLastState() > 6.0f)
			{	mainFsm.DieCleanup();	}
		}

		public override void ExitState()
		{
			mainFsm.sprite.HideSprite(true);
		}

		public void HurtDemon()
		{
			// A hit shows frame 7 and sets the timer to 1.0. Frame 7 stays for about 0.5 s, and
			// further hits are ignored until the timer drops below 0, about 1 s later.
			if (hurtTimer < 0.0f)
			{
				hurtTimer = hurtFrameHold * 2.0f;
				mainFsm.sprite.SetFrame(7);
				mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			}
		}

		#endregion

	}

	#endregion

} 

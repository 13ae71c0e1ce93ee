// this is the SoulBomb Power Fsm

using System.Collections.Generic;
using EvbeNia.FsmManagement;
using EvbeNia;
using UnityEngine;

public class SwPowerSoulBombFsm : LgFsm
{
	public const float START_POS_X = -50.0f;
	public const float START_POS_Y = -40.0f;
	public const float MOVE_SPEED = 80.0f;

	public const float BOMB_DAMAGE = 750.0f;
	public const float BOMB_RADIUS = 55.0f;


	/// <summary>
	/// Registers itself as onlyInstance unless one exists already, in which case it trips the debug
	/// assert and stays unregistered.
	/// </summary>
	public SwPowerSoulBombFsm() : base("SwPowerSoulBombFsm")
	{

		if (onlyInstance != null)
		{
			LgBaseClass.DebugAssert(false, "Can't have another SwPowerSoulBombFsm!");
		}
		else
		{
			onlyInstance = this;
		}

		SwAnimationManager.CreateAnimationFromMaterial("SoulBomb", "soul_bomb", new Vector2(46.0f, 32.0f), 5, 1, 5);

		runState = new RunningState(this);
		boomState = new BoomState(this);

		explosionSFX = "AllyExplosion";
		bomberEnterSFX = "SoulBombRelease";
	}


	public override void Destroy()
	{
		onlyInstance = null;
		base.Destroy();
	}

	/// <summary>
	/// Only sets a flag; RunningState checks it on its next update and switches to the explosion
	/// there.
	/// </summary>
	public void DetonateSoulBomb()
	{
		triggerNow = true;
	}

	public bool IsInRunningState()
	{
		return(CurrentState == runState);
	}

	/// <summary>
	/// Only with the lab available and level at least 1 is a new sprite placed at the start
	/// position and set moving. triggerNow is cleared after entering RunningState, so a detonate
	/// call made before Start is dropped.
	/// </summary>
	public override void Start()
	{
		if(SwGameInstance.player.labAvailable && SwGameInstance.player.LabSoulbombLevel >= 1)
		{
			sprite = new SwAnimatedSprite("SoulBomb");
		    sprite.animatedObject.transform.parent = LgBaseClass.FindGameObject("AnimationParent").transform;

		    Vector3 pos = new Vector3(START_POS_X, START_POS_Y, 0.0f);
		    sprite.animatedObject.transform.position = pos;

		    LgAudioManager.PlaySfx(bomberEnterSFX);

		    SwapState(runState);

			if (!startedBefore)
			{
				base.Start();
				startedBefore = true;
			}

			triggerNow = false;
		}
		else
		{
			SwapState(null);
		}
	}

	public override void Stop()
	{
		base.Stop();
	}


	private class RunningState : LgFsmState
	{
	    public RunningState(LgFsm parent) : base(parent)
	    {
	    	mainFsm = (SwPowerSoulBombFsm)parent;
	    }

		public override void EnterState()
		{
			mainFsm.sprite.PlayClip();

			base.EnterState();
			deltaTime = 0.0f;
		}

		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			
			Vector3 newPos = mainFsm.sprite.animatedObject.transform.position;
			// Moves right at MOVE_SPEED units per second; starting from x of -50 it passes 260
			// after 310 units, about 3.9 seconds, and is then hidden and lost without exploding.
			newPos.x += MOVE_SPEED * GetDeltaTime();
			mainFsm.sprite.animatedObject.transform.position = newPos;

			if (mainFsm.sprite.animatedObject.transform.position.x > 260.0f) // out of screen, non detonated soulbomb are lost
			{
				mainFsm.sprite.HideSprite(true);
				SwapState(null);
			}

			// Checked on each update while flying; the sprite is hidden but keeps its position,
			// which BoomState reads for the blast.
			if (mainFsm.triggerNow)
			{
				// you run into this state when you detonate purposefully
				mainFsm.sprite.HideSprite(true);
				SwapState(mainFsm.boomState);
			}

			base.DoUpdate();
		}

		public override void ExitState()
		{

			base.ExitState();
		}

		private SwPowerSoulBombFsm mainFsm;
		private float deltaTime;
	}


	private class BoomState : LgFsmState
	{
	    public BoomState(LgFsm parent) : base(parent)
	    {
	    	mainFsm = (SwPowerSoulBombFsm)parent;
	    }


		public override void EnterState()
		{
			base.EnterState();

			// show boom effect
			SwParticlePoolHolder.onlyInstance.soulBombPool.PlayParticleAtPosition(mainFsm.sprite.animatedObject.transform.position);

			Vector3 worldSpacePosition = mainFsm.sprite.animatedObject.transform.position;
			// The left edge is x minus the radius and the second argument is y plus the radius,
			// with width and height both twice the radius, 110.
			kRect area = new kRect(worldSpacePosition.x - BOMB_RADIUS, worldSpacePosition.y + BOMB_RADIUS, BOMB_RADIUS * 2, BOMB_RADIUS * 2);

			LgAudioManager.PlaySfx(mainFsm.explosionSFX);

			// damage all enemies in radius
			List<SwEnemyFsm> enemiesInArea = SwLevelSceneFsm.GetSpawnerInstance().GetEnemiesInArea(area);
			// Every enemy the spawner reports in that area takes the full BOMB_DAMAGE as splash
			// damage, with no falloff by distance.
			foreach(SwEnemyFsm enemy in enemiesInArea)
			{
				enemy.DealDamage(BOMB_DAMAGE, DamageSource.Splash);
			}
			// then we're done
			SwapState(null);
		}

		public override void ExitState()
		{
			base.ExitState();
		}

		private SwPowerSoulBombFsm mainFsm;
	}

	private static SwPowerSoulBombFsm onlyInstance = null;
	private bool startedBefore = false;

	private bool triggerNow = false;

	private RunningState runState;
	private BoomState boomState;
	private SwAnimatedSprite sprite;
	private string explosionSFX;
	private string bomberEnterSFX;
}

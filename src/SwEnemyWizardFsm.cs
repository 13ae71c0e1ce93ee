/*
 * Runs a teleporting caster through a fixed loop of nested states. It appears at a random spot,
 * holds frame 0 for a second, casts one fireball at the wall, pauses, vanishes, stays hidden for
 * four seconds and then reappears. Spawn enters this loop at the appear state. DealDamage and
 * DoTouchDragBegin read the current state to decide whether a hit counts and whether a drag makes
 * the wizard teleport away. Animation and delay timers use the unit's modified delta time, while
 * the flash and frozen timer uses the raw delta.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

public class SwEnemyWizardFsm : SwEnemyFsm
{
	private const float DELAY_BEFORE_FIREING 	= 1f;
	private const float DELAY_AFTER_FIREING		= 0.35f;
	private const float FIREBALL_DAMAGE 		= 175f;
	/// <summary>
	/// X coordinate where every fireball lands, at the wizard's own height.
	/// </summary>
	private const float FIREBALL_WALL_HIT_X		= -40f;

	private SwEnemyWizardFsm.CastingState castingState;
	private SwEnemyWizardFsm.TeleportAppearState teleportAppearState;
	private SwEnemyWizardFsm.TeleportDisappearState teleportDisappearState;
	private SwEnemyWizardFsm.DelayBetweenTeleportsState delayBetweenTeleportsState;
	private SwEnemyWizardFsm.AfterCastDelayState afterCastDelayState;
	private SwEnemyWizardFsm.ChargingFireballState chargingFireballState;

	private string teleportSFX;

	public SwEnemyWizardFsm() : base("SwEnemyWizardFsm")
	{
		sprite = new SwAnimatedSprite("SW_Sprite_Otto_Wizard");
		LoadUnitAttributes("SW_Sprite_Otto_Wizard");
		type = SwEnemyType.Wizard;
		
		canBeCaptured = false;
		isThrowable = false;

		defaultAnim = SwAnimationType.SW_Action_Atack;

		castingState = new SwEnemyWizardFsm.CastingState(this);
		teleportAppearState = new SwEnemyWizardFsm.TeleportAppearState(this);
		teleportDisappearState = new SwEnemyWizardFsm.TeleportDisappearState(this);
		delayBetweenTeleportsState = new SwEnemyWizardFsm.DelayBetweenTeleportsState(this);
		afterCastDelayState = new SwEnemyWizardFsm.AfterCastDelayState(this);
		chargingFireballState = new SwEnemyWizardFsm.ChargingFireballState(this);
	}
	
	public override void Start(GameObject parentObject)
	{
		base.Start (parentObject);
		
		splashDeathSFX = "NecromancerDeath";
		spellDeathSFX = "NecromancerDeath";
		teleportSFX = "NecromancerTeleport";
	}
	
	public override void Stop ()
	{
		base.Stop ();
	}
	
	/// <summary>
	/// Health and death flags are reset, and the collider is turned back on, because
	/// TeleportDisappearState turns it off.
	/// </summary>
	public override void Spawn ()
	{
		unitHealth = unitMaxHealth;

		SwapState(teleportAppearState);

		isDead = false;
		isDying = false;
		boxCollider.enabled = true;
	}

	public override void DealDamage (float damage, DamageSource source)
	{
		// Hits count in every state except DelayBetweenTeleportsState, where the wizard is hidden.
		if(CurrentState == teleportAppearState || CurrentState == teleportDisappearState || CurrentState == castingState || CurrentState == chargingFireballState || CurrentState == afterCastDelayState)
		{
			unitHealth -= damage;
	
			// Death needs health strictly below zero, and the isDead guard keeps the death swap to
			// the first lethal hit.
			if(unitHealth < 0f && !isDead)
			{
				isDead = true;
				switch(source)
				{
					case DamageSource.Arrow:
					{
						SwapState(archerDeathState);
						break;
					}
					
					case DamageSource.Spell:
					{
						SwapState(spellDeathState);
						break;
					}
					
					case DamageSource.Splash:
					{
						SwapState(splashDeathState);
						break;
					}
				}
			}
		}
	}
	
	public override void DoTouchDragBegin ()
	{
		// Any drag is always halted. In a visible state, a drag also makes a living wizard
		// teleport away, which cuts short a charge or cast.
		if(CurrentState == teleportAppearState || CurrentState == castingState || CurrentState == chargingFireballState || CurrentState == afterCastDelayState)
		{
			myTouchTracker.HaltObjectDrag();
			
			if(!isDead)
				SwapState(teleportDisappearState);
		}
		else // in disappear state or delayBetweenTeleport state
		{
			myTouchTracker.HaltObjectDrag();
		}
	}

	#region States

	public class TeleportAppearState : LgFsmState
	{
		private SwEnemyWizardFsm mainFsm;
		
		public TeleportAppearState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyWizardFsm)parent;
		}
		
		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Teleport_appear);
			
			// For y the lerp input is (y - 90) / 50, so y from 100 to 220 gives inputs from 0.2 to
			// 2.6; for example, y = 140 gives 1.0.
			Vector3 newPos = new Vector3(LgBaseClass.RandomFloat(350f,450f), LgBaseClass.RandomFloat(100f,220f), 0f);
			
			LgAudioManager.PlaySfx(mainFsm.teleportSFX, 0f);
			// The collider is turned back on here, after TeleportDisappearState turned it off.
			mainFsm.boxCollider.enabled = true;
			
			float y = (newPos.y-90f)/50f;
			newPos.z = LgMath.InterpOnType(InterpType.Linear, 40f,60f, y, false);
			
			mainFsm.GetGameObject().transform.position = SwGameUtils.ToDroidScreenCoords(newPos);
		}
		
		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			
			if(mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime()))
			{
				mainFsm.SwapState(mainFsm.chargingFireballState);
			}
		}
		
		public override void ExitState ()
		{
			
		}
	}
	
	public class ChargingFireballState : LgFsmState
	{
		private SwEnemyWizardFsm mainFsm;
		
		public ChargingFireballState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyWizardFsm)parent;
		}
		
		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Atack);
			// The attack clip is frozen on frame 0 during the one-second charge; ExitState
			// unpauses it.
			mainFsm.sprite.SetFrame(0);
			mainFsm.sprite.PauseAnimation(true);
		}
		
		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			
			if(mainFsm.GetModifiedDeltaTimeSinceLastState() > DELAY_BEFORE_FIREING)
			{
				mainFsm.SwapState(mainFsm.castingState);
			}
		}
		
		public override void ExitState ()
		{
			mainFsm.sprite.PauseAnimation(false);
		}
	}
	
	public class CastingState : LgFsmState
	{
		private SwEnemyWizardFsm mainFsm;
		
		public CastingState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyWizardFsm)parent;
		}
		
		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Atack);
		}
		
		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			
			// This runs before the animation advances, so firing happens on an update where frame
			// 10 is already showing.
			if(mainFsm.sprite.IsNowFrame(10))
			{
				FireFireBall();
			}
			
			if(mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime()))
			{
				mainFsm.SwapState(mainFsm.afterCastDelayState);
			}
		}
		
		public override void ExitState ()
		{
			
		}
		
		private void FireFireBall()
		{
			EnemyProjectileData amountOfDamage;
			amountOfDamage.wallDamage = FIREBALL_DAMAGE;
			amountOfDamage.supportUnitDamage = 0f;

			// The fireball starts 10 units left of the wizard and lands at x -40. For example, a
			// wizard at x 400 starts it at 390, which is 430 units away, so it flies for about 3.6
			// seconds at 120 units per second.
			Vector3 fireballStartPosition = mainFsm.GetGameObject().transform.position + new Vector3(-10f, 0f, 0f);
			Vector3 fireballTargetPosition = new Vector3(FIREBALL_WALL_HIT_X, mainFsm.GetGameObject().transform.position.y, 10f);
			
			float xDistance = Mathf.Abs(fireballStartPosition.x - fireballTargetPosition.x);
			
			float moveDuration = xDistance/120f;
			
			SwProjectileManager.onlyInstance.fireballPool.FireProjectile(fireballStartPosition, fireballTargetPosition, moveDuration, SwWallDamageFsm.onlyInstance, amountOfDamage);
		}
	}
	
	public class AfterCastDelayState : LgFsmState
	{
		private SwEnemyWizardFsm mainFsm;
		
		public AfterCastDelayState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyWizardFsm)parent;
		}
		
		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Teleport_disappear);
			mainFsm.sprite.SetFrame(0);
			// Shows the first frame of the disappear clip, paused, for 0.35 seconds before the
			// actual teleport plays.
			mainFsm.sprite.PauseAnimation(true);
		}
		
		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			
			if(mainFsm.GetModifiedDeltaTimeSinceLastState() > DELAY_AFTER_FIREING)
			{
				mainFsm.SwapState(mainFsm.teleportDisappearState);
			}
		}
		
		public override void ExitState ()
		{
			mainFsm.sprite.PauseAnimation(false);
		}
	}
	
	public class TeleportDisappearState : LgFsmState
	{
		private SwEnemyWizardFsm mainFsm;
		
		public TeleportDisappearState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyWizardFsm)parent;
		}
		
		public override void EnterState ()
		{
			mainFsm.sprite.PlayClip(SwAnimationType.SW_Action_Teleport_disappear);
			// With the collider off, the wizard can no longer be clicked or hit through it until
			// TeleportAppearState turns it back on.
			mainFsm.boxCollider.enabled = false;
		}
		
		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			
			if(mainFsm.sprite.UpdateAnimaton(mainFsm.GetModifiedDeltaTime()))
			{
				mainFsm.SwapState(mainFsm.delayBetweenTeleportsState);
			}
		}
		
		public override void ExitState ()
		{
			
		}
	}
	
	public class DelayBetweenTeleportsState : LgFsmState
	{
		private SwEnemyWizardFsm mainFsm;
		
		public DelayBetweenTeleportsState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwEnemyWizardFsm)parent;
		}
		
		public override void EnterState ()
		{
			// isInFlight stays set, and the sprite stays hidden, for the whole four-second wait;
			// ExitState restores both.
			mainFsm.isInFlight = true;
			mainFsm.sprite.HideSprite(true, 0f);
		}
		
		public override void DoUpdate ()
		{
			mainFsm.UpdateFlashAndFrozenTimer(GetDeltaTime());
			
			// need enough delay so the AOE projectile has a chance to hit the unit if it is near
			if(mainFsm.GetModifiedDeltaTimeSinceLastState() > 4f)
			{
				mainFsm.SwapState(mainFsm.teleportAppearState);
			}
		}
		
		public override void ExitState ()
		{
			mainFsm.isInFlight = false;
			mainFsm.sprite.HideSprite(false, 0f);
		}
	}

	#endregion
}

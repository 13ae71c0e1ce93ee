// this is the GhouGlue Power Fsm

using EvbeNia.FsmManagement;
using EvbeNia;
using UnityEngine;

public class SwPowerGhouGlueFsm : LgFsm
{
	public const float EFFECT_POS_X = -115.0f;
	public const float EFFECT_POS_Y = 52.0f;
	public const float EFFECT_DURATION = 5.0f;

	/// <summary>
	/// Only the first instance is registered in onlyInstance; a second one trips the debug assert
	/// and is not registered. totalHeal is the heal over the whole effect, so 10 per second gives
	/// 50.
	/// </summary>
	public SwPowerGhouGlueFsm(float healPerSec) : base("SwPowerGhouGlueFsm")
	{

		if (onlyInstance != null)
		{
			LgBaseClass.DebugAssert(false, "Can't have another SwPowerGhouGlueFsm!");
		}
		else
		{
			onlyInstance = this;
		}

		totalHeal = healPerSec * EFFECT_DURATION;

		// Loads seven materials named with suffixes 1 to 7 and registers them as the GhouGlue
		// animation that Start instantiates.
		Material[] animationMaterials = new Material[7];
		for (int i = 0; i < 7; i ++)
		{
			string materialName = "skeleton_crew_" + (i+1);
			animationMaterials[i] = LgBaseClass.FindMaterial(materialName);
		}
		SwAnimationManager.CreateAnimationFromMaterial("GhouGlue", animationMaterials, new Vector2(179.0f, 69.0f), 1, 1, 7);

		runState = new RunningState(this);

		healSFX = "GlueHeal";
	}


	public override void Destroy()
	{
		onlyInstance = null;
		base.Destroy();
	}

	public override void Start()
	{
		// Without the lab, or with level 0, the machine goes to the null state and nothing is
		// shown. Each call that passes the check builds a new sprite, but base.Start runs only on
		// the first such call.
		if(SwGameInstance.player.labAvailable && SwGameInstance.player.LabGhouglueLevel >= 1)
		{
			sprite = new SwAnimatedSprite("GhouGlue");
		sprite.animatedObject.transform.parent = LgBaseClass.FindGameObject("AnimationParent").transform;
	    
	    Vector3 pos = new Vector3(EFFECT_POS_X, EFFECT_POS_Y, 0.0f);
	    sprite.animatedObject.transform.position = pos;

		SwapState(runState);

			if (!startedBefore)
			{
				base.Start();
				startedBefore = true;
			}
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
	    	mainFsm = (SwPowerGhouGlueFsm)parent;
	    }

		public override void EnterState()
		{
			mainFsm.sprite.PlayClip();
			LgAudioManager.PlaySfx(mainFsm.healSFX);

			base.EnterState();
			deltaTime = 0.0f;
			negativeDamage = 0.0f;
		}

		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
			mainFsm.sprite.UpdateAnimaton(GetDeltaTime());
			
			// Heals by dealing negative damage each update: delta time times totalHeal over
			// EFFECT_DURATION, which is healPerSec again, so 10 per second with a 0.02 second
			// frame gives -0.2.
			negativeDamage = -(GetDeltaTime() * (mainFsm.totalHeal / EFFECT_DURATION));
			SwWallDamageFsm.DamageCastle(negativeDamage);

			if(SwGameInstance.player.necrotowerAvailable && SwGameInstance.player.Wizard && !SwGameUtils.LevelEventsInfo.necroKilled)
			{
				SwNecroFsm.DealDamage(negativeDamage);
			}

			// Ends once more than EFFECT_DURATION seconds have passed since the state was entered.
			if (deltaTime > EFFECT_DURATION)
			{
				mainFsm.sprite.HideSprite(true);
				SwapState(null);
			}

			base.DoUpdate();
		}

		public override void ExitState()
		{
			base.ExitState();
		}

		private SwPowerGhouGlueFsm mainFsm;
		private float deltaTime;
		private float negativeDamage; 
	}

	private static SwPowerGhouGlueFsm onlyInstance = null;
	private bool startedBefore = false;

	private float totalHeal;

	private RunningState runState;
	private SwAnimatedSprite sprite;
	private string healSFX;
}

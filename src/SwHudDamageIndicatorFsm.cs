/*
 * Flashes a hit image on the HUD wall element when damage is reported, with a cooldown between
 * flashes. TriggerDamageIndicator only sets a flag. IdleState moves to FlashState when that flag
 * is set and more than 1 second has passed since idle was entered. FlashState shows the texture
 * and returns to idle after more than 0.33 s, clearing the image again. Entering idle clears the
 * flag, so triggers that arrive during a flash are dropped.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;

public class SwHudDamageIndicatorFsm : LgFsm {

	public static SwHudDamageIndicatorFsm onlyInstance;
	
	private IdleState idleState;
	private FlashState flashState;
	
	private bool shouldFlash;
	
	private iGUI.iGUIImage flashIndicator;
	private Texture flashTexture;
	
	public SwHudDamageIndicatorFsm() : base("SwHudDamageIndicatorFsm")
	{
		onlyInstance = this;
		flashState = new FlashState(this);
		idleState 	 = new IdleState(this);
	}
	
	public override void Start ()
	{
		LgFsmManager.onlyInstance.AddListener(this);
		
		flashIndicator = LgiGUIManager.GetElement<iGUI.iGUIImage>("img_HealthTowers");
		// The texture is picked once at Start, so a wall level change during play is not
		// reflected.
		SetFlashTexture();
		
		SwapState(idleState);
	}
	
	public override void Stop ()
	{
		base.Stop ();
	}
	
	public override void Destroy ()
	{
		onlyInstance = null;
		base.Destroy ();
	}
	
	public static void TriggerDamageIndicator()
	{
		onlyInstance.shouldFlash = true;
	}
	
	private void SetFlashTexture()
	{
		int currentWallLevel = SwGameInstance.player.WallHealthLevel;
		// Uses the wall level plus one, so level 2 looks up "wall_level3_hit".
		string flashTexName = "wall_level" + (currentWallLevel + 1) + "_hit";
		
		flashTexture = LgBaseClass.FindMaterial(flashTexName).mainTexture;
	}
	
	public class IdleState : LgFsmState
	{
		protected SwHudDamageIndicatorFsm mainFsm;
		
		public IdleState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwHudDamageIndicatorFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			// A trigger that arrives within the first second of idle is kept and fires once the
			// second has passed.
			if(mainFsm.shouldFlash && GetDeltaTimeSinceLastState () > 1f)
			{
				mainFsm.SwapState(mainFsm.flashState);
			}
		}
		
		public override void EnterState ()
		{
			mainFsm.shouldFlash = false;
			LgiGUIManager.onlyInstance.AddListener(this);
		}
		
		public override void ExitState ()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
	
	public class FlashState : LgFsmState
	{
		protected SwHudDamageIndicatorFsm mainFsm;
		
		/// <summary>
		/// Only compared against the 0.33 s limit; EnterState resets it to 0.
		/// </summary>
		private float deltaTime;
		
		public FlashState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwHudDamageIndicatorFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			deltaTime = GetDeltaTimeSinceLastState();
			
			if(deltaTime > 0.33f)
			{
				mainFsm.SwapState(mainFsm.idleState);
			}
		}
		
		public override void EnterState ()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			
			mainFsm.flashIndicator.image = mainFsm.flashTexture;
			
			deltaTime = 0f;
		}
		
		public override void ExitState ()
		{
			mainFsm.flashIndicator.image = null;
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
}

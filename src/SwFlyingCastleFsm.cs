/*
 * Plays a timed scripted sequence. The Maelnik sprite runs in and casts, a dust cloud plays, and
 * then the scene's "Castle" object rises. Start builds the dust animation and both sprites, finds
 * the castle, parents the Maelnik sprite to it and enters the walk-on state. Each state moves to
 * the next once the time since it was entered passes its own fixed duration. The final state sets
 * completed and never leaves, so completed is the flag other code can poll.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public class SwFlyingCastleFsm : LgFsm {

	/// <summary>
	/// Set by the constructor and cleared by Destroy.
	/// </summary>
	public static SwFlyingCastleFsm onlyInstance;

	private MaelnikCastingState maelnikCastingState;
	private MaelnikWalkOnState maelnikWalkOnState;
	private DustCloudState    dustCloudState;
	private CastleRisesState  castleRisesState;
	private MaelnikLaughingState maelnikLaughingState;	
	
	private GameObject castle;
	private SwAnimatedSprite maelnikSprite;
	private SwAnimatedSprite dustCloudSprite;
	
	
	/// <summary>
	/// Becomes true when the final state is entered; nothing here resets it.
	/// </summary>
	public bool completed;
	
	public SwFlyingCastleFsm() : base("SwFlyingCastleFsm")
	{
		onlyInstance = this;
		maelnikWalkOnState = new MaelnikWalkOnState(this);
		maelnikCastingState = new MaelnikCastingState(this);
		dustCloudState = new DustCloudState(this);
		castleRisesState = new CastleRisesState(this);
		maelnikLaughingState = new MaelnikLaughingState(this);
	}

	public override void Start ()
	{
		LgFsmManager.onlyInstance.AddListener(this);
		
		// Make animations
		SwAnimationManager.CreateAnimationFromMaterial("DustCloud", "WallDust", new Vector2(143,295), 4, 3, 12);
		
		// Make animated sprites
		maelnikSprite = new SwAnimatedSprite("SW_Sprite_Maelnik");
		maelnikSprite.SetFPS(12f);
		maelnikSprite.animatedObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		dustCloudSprite = new SwAnimatedSprite("DustCloud");
		
		// Find Castle GameObject (the one in the scene)
		castle = LgBaseClass.FindGameObject("Castle");
		
		// We will use this for scaling and distances
		maelnikSprite.animatedObject.transform.parent = castle.transform;
		
		SwapState(maelnikWalkOnState);
		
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
	
	public void HideMaelnik ()
	{
		maelnikSprite.HideSprite(true, 0);
	}
	
	public class MaelnikWalkOnState : LgFsmState
	{
		const float MAELNIK_START_X = -315f;
		const float MAELNIK_START_Y = 0f;
		const float MAELNIK_Z = 20f;
		
		const float MAELNIK_END_X = -100f;
		const float MAELNIK_END_Y = 0f;
		
		const float MAELNIK_WALK_TIME = 3f;
		
		protected SwFlyingCastleFsm mainFsm;
		public MaelnikWalkOnState(LgFsm parent): base(parent)
		{
			mainFsm = (SwFlyingCastleFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			mainFsm.maelnikSprite.UpdateAnimaton(GetDeltaTime());
			
			// Moves linearly from x -315 to -100 over 3 seconds with t = elapsed / 3; at 1.5 s, x
			// = -315 + 0.5 × 215 = -207.5.
			mainFsm.maelnikSprite.animatedObject.transform.position = LgMath.InterpOnType(
																			InterpType.Linear,
																			new Vector3(MAELNIK_START_X, 0f, MAELNIK_Z),
																			new Vector3(MAELNIK_END_X, 0f, MAELNIK_Z),
																			GetDeltaTimeSinceLastState() / MAELNIK_WALK_TIME,
																			true);
			
			// Leaves only once the walk time is strictly exceeded.
			if(GetDeltaTimeSinceLastState() > MAELNIK_WALK_TIME)
			{
				SwapState(mainFsm.maelnikCastingState);
			}
		}
		
		public override void EnterState ()
		{
			// Each state adds itself as a GUI listener on entry and removes itself on exit; the
			// two calls stay paired.
			LgiGUIManager.onlyInstance.AddListener(this);
			mainFsm.maelnikSprite.PlayClip(SwAnimationType.SW_Action_Run);
			mainFsm.maelnikSprite.animatedObject.transform.position = new Vector3(MAELNIK_START_X, 0f, MAELNIK_Z);
		}
		
		public override void ExitState ()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
	
	public class MaelnikCastingState : LgFsmState
	{
		const float CAST_TIME = 1f;
		
		protected SwFlyingCastleFsm mainFsm;
		public MaelnikCastingState(LgFsm parent): base(parent)
		{
			mainFsm = (SwFlyingCastleFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			mainFsm.maelnikSprite.UpdateAnimaton(GetDeltaTime());
			
			if(GetDeltaTimeSinceLastState() > CAST_TIME) {
				SwapState(mainFsm.dustCloudState);
			}
		}
		
		public override void EnterState ()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			mainFsm.maelnikSprite.PlayClip(SwAnimationType.SW_Action_Target, SwAnimationType.SW_Action_Cast_Spell);
		}
		
		public override void ExitState ()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
	
	public class DustCloudState : LgFsmState
	{
		const float DUST_TIME = 1.5f;
		
		protected SwFlyingCastleFsm mainFsm;
		public DustCloudState(LgFsm parent): base(parent)
		{
			mainFsm = (SwFlyingCastleFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			// Only the dust cloud is animated here; the Maelnik sprite's frames are not advanced
			// in this state.
			mainFsm.dustCloudSprite.UpdateAnimaton(GetDeltaTime());
			
			if(GetDeltaTimeSinceLastState() > DUST_TIME) {
				SwapState(mainFsm.castleRisesState);
			}
		}
		
		public override void EnterState ()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			mainFsm.dustCloudSprite.PlayClip();
			// The dust cloud is placed at a fixed world position.
			mainFsm.dustCloudSprite.animatedObject.transform.position = new Vector3(-25f, -100f, 498);
		}
		
		public override void ExitState ()
		{
			mainFsm.dustCloudSprite.HideSprite(true, 0.5f);
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
	
	public class CastleRisesState : LgFsmState
	{
		const float CASTLE_RISE_TIME = 2.5f;
		const float CASTLE_TARGET_Y = 90f;
		
		Vector3 startPos;
		
		protected SwFlyingCastleFsm mainFsm;
		public CastleRisesState(LgFsm parent): base(parent)
		{
			mainFsm = (SwFlyingCastleFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			// Both sprites keep animating while the castle's y moves linearly from its start to 90
			// with x and z unchanged; for example, a start y of 0 reaches 45 after 1.25 s.
			mainFsm.maelnikSprite.UpdateAnimaton(GetDeltaTime());
			mainFsm.dustCloudSprite.UpdateAnimaton(GetDeltaTime());
			
			mainFsm.castle.transform.position = LgMath.InterpOnType(InterpType.Linear,
			                                            startPos,
			                                            new Vector3(startPos.x, CASTLE_TARGET_Y, startPos.z),
			                                            GetDeltaTimeSinceLastState() / CASTLE_RISE_TIME,
			                                            true);
			if(GetDeltaTimeSinceLastState() > CASTLE_RISE_TIME) {
				SwapState(mainFsm.maelnikLaughingState);
			}
		}
		
		public override void EnterState ()
		{
			mainFsm.maelnikSprite.PlayClip(SwAnimationType.SW_Action_Idle);
			LgiGUIManager.onlyInstance.AddListener(this);
			// The rise starts from wherever the castle is on entry.
			startPos = mainFsm.castle.transform.position;
		}
		
		public override void ExitState ()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
	
	public class MaelnikLaughingState : LgFsmState
	{
		protected SwFlyingCastleFsm mainFsm;
		
		public MaelnikLaughingState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwFlyingCastleFsm)parent;
		}
		
		public override void DoUpdate ()
		{
			// Only animates; this state has no exit condition.
			mainFsm.maelnikSprite.UpdateAnimaton(GetDeltaTime());
		}
		
		public override void EnterState ()
		{
			mainFsm.completed = true;
		}
		
		public override void ExitState ()
		{
		}
	}
}

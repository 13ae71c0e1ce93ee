/*
 * Moves a camera toward a target object on each physics step and then keeps it inside optional
 * axis bounds. Start stores the camera and target, can snap the camera onto the target's position
 * and rotation, and swaps in the single following state. That state's DoPhysicsUpdate reads the
 * camera, target, attenuation tuning and lock settings from the owning machine. Stop clears the
 * references, so physics steps must not run between Stop and the next Start. The Lock methods set
 * a bound and turn its flag on, and nothing shown turns a flag off again.
 */
using UnityEngine;

using EvbeNia.FsmManagement;

namespace EvbeNia.InternalizedFsms {
	[System.Serializable]
	public class LgBasicCameraRigFsm : LgFsm {
		
		#region FsmStates
		public class LgCamRigFollowingState : LgFsmState {
			LgBasicCameraRigFsm cameraFsm;
			
			float lastAttenuation;
			
			public LgCamRigFollowingState(LgFsm parent)
				: base(parent) 
			{
				// The parent must be a LgBasicCameraRigFsm, or this cast throws
				// InvalidCastException.
				cameraFsm = (LgBasicCameraRigFsm)parent;	
			}
			
			public override void DoUpdate(){}
			public override void DoPhysicsUpdate(){
				Vector3 deltaPos = cameraFsm.moveToObject.transform.position - cameraFsm.camera.transform.position;

				float	attenLerpScaler; 
				// Squared distance over squared range gives the blend factor without a square
				// root. For a 40-unit gap and the default 80: 1600 / 6400 = 0.25. A gap of 80 or
				// more gives 1 once clamped.
				attenLerpScaler = deltaPos.sqrMagnitude / (cameraFsm.DistanceForMaxAttenuation * cameraFsm.DistanceForMaxAttenuation);
				attenLerpScaler = Mathf.Clamp(attenLerpScaler, 0.0f, 1.0f);

				// Near targets get a value near MinAttenuation and far targets one near
				// MaxAttenuation, so the camera closes a larger share of a big gap.
				float attentuationScaler = Mathfx.Lerp(cameraFsm.MinAttenuation, cameraFsm.MaxAttenuation, attenLerpScaler);
				// Keeps 90% of the new value and 10% of the last one to damp sudden jumps. For
				// example, a new value of 0.2 after a last value of 0.1 gives 0.19.
				attentuationScaler = Mathf.Lerp(attentuationScaler, lastAttenuation, .1f);
				
				// Only x and y are eased. Z keeps the full delta, so the camera's z lands on the
				// target's z every step.
				deltaPos.x *= attentuationScaler;
				deltaPos.y *= attentuationScaler;

				lastAttenuation = attentuationScaler;				
				cameraFsm.camera.transform.Translate(deltaPos, Space.World);
				Vector3 pos = cameraFsm.camera.transform.position;
				
				// Bounds are applied after the move, so a target beyond a lock drags the camera
				// only as far as the lock.
				if(cameraFsm.bMinYLock != false)
					pos.y = Mathf.Max(pos.y, cameraFsm.MinYLock);
				if(cameraFsm.bMaxYLock != false)
					pos.y = Mathf.Min(pos.y, cameraFsm.MaxYLock);

				if(cameraFsm.bMinXLock != false)
					pos.x = Mathf.Max(pos.x, cameraFsm.MinXLock);
				if(cameraFsm.bMaxXLock != false)
					pos.x = Mathf.Min(pos.x, cameraFsm.MaxXLock);
				
				cameraFsm.camera.transform.position = pos;
			}	
			public override void DoPausedUpdate(){}
			public override void EnterState(){
				// Starting from 0 makes the first step use 90% of the computed attenuation.
				lastAttenuation = 0.0f;	
			}
			public override void ExitState(){}
			
		}
		
		#endregion
		
		protected LgCamRigFollowingState FollowingState = null;

		
		/// <summary>
		/// Null until Start. DoPhysicsUpdate dereferences camera and moveToObject without checks.
		/// </summary>
		protected Camera camera = null;
		protected GameObject moveToObject = null;
		protected GameObject lookAtObject = null; 

		protected float MinYLock;
		protected bool bMinYLock;
		protected float MinXLock;
		protected bool bMinXLock;
		
		protected float MaxYLock;
		protected bool bMaxYLock;
		protected float MaxXLock;
		protected bool bMaxXLock;		
		
		public float MinAttenuation = .1f;
		public float MaxAttenuation = .25f;
		public float DistanceForMaxAttenuation = 80f;
		
		public LgBasicCameraRigFsm(string name) : base(name){
			bMinYLock = false;
			bMaxYLock = false;
			bMinXLock = false;
			bMaxXLock = false;
			
			FollowingState = new LgCamRigFollowingState(this);
		}
		
		/// <summary>
		/// Only the overloads that take a camera and objects are valid. This one just raises an
		/// assertion.
		/// </summary>
		public override void Start(){
			DebugAssert(false, "This start() format not supported.");
		}
		
		public void Start(Camera cam, GameObject moveTo, GameObject lookAt){
			Start(cam,moveTo,lookAt, true, true);	
		}
		
		public void Start(Camera cam, GameObject moveTo, GameObject lookAt, bool initPos, bool initOrientation){
			// The base start runs before the references are set and before SwapState enters the
			// following state.
			base.Start();
			camera = cam;
			moveToObject = moveTo;
			lookAtObject = lookAt;	
			
			if(initPos)
				camera.transform.position = moveToObject.transform.position;
			if(initOrientation)
				camera.transform.rotation = moveToObject.transform.rotation;
			
			SwapState(FollowingState);
		}
		
		public override void Stop(){
			camera = null;
			moveToObject = null;
			lookAtObject = null;
			
			base.Stop();
		}
		
		public void LockMinY(float value){ 
			MinYLock = value;
			bMinYLock = true;
		}
		public void LockMinX(float value){
			MinXLock = value;
			bMinXLock = true;	
		}
		public void LockMaxY(float value){
			MaxYLock = value;
			bMaxYLock = true;
		}	
		public void LockMaxX(float value){
			MaxXLock = value;
			bMaxXLock = true;
		}
	}
}

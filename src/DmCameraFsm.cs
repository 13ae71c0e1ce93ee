/*
 * Drives one scene camera through a small state machine: the constructor finds the scene objects,
 * builds the camera hierarchy and creates three states, and Start enters the main state. In the
 * main state, device tilt or a touch drag moves a follow object within limits taken from marker
 * objects, and the camera parent eases toward that object while the camera aims at a look-at
 * target. The panel-menu state shrinks the camera viewport over half a second. The leaving state
 * grows it back and then returns to the main state. The static methods reach the camera through
 * the single shared instance, so they need the constructor to have run first.
 */
using System;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;

public class DmCameraFsm : LgFsm
{
	/// <summary>
	/// Single shared instance: the constructor asserts it is still null, Destroy clears it, and
	/// SetFOV and SetNewCamera go through it.
	/// </summary>
	public static DmCameraFsm onlyInstance = null;

	/************************************************************************
	 * private class vars
	 ************************************************************************/
    private GameObject minExtents;
    private GameObject maxExtents;

	private GameObject thisCamera;
	private GameObject objectToFollow;

	private GameObject cameraHierarchyParent;
	private GameObject animatedCameraObj;
	private GameObject cameraParent;

	private Transform lookAtTarget;

	private GameObject		extentsParent;
	/// <summary>
	/// Bounds recomputed on every physics step: the centre of the extents, plus or minus half their
	/// span times 1.2.
	/// </summary>
	private Vector2			minExtentsMaxDistance;
	private Vector2			maxExtentsMaxDistance;
	private Vector2  		distanceModifier;
	
	/// <summary>
	/// Rolling set of direction samples, built with 120, whose average is the resting baseline that
	/// tilt or drag is measured against.
	/// </summary>
	private LgSampleSet sampleSet;

	// State instances
	private MainState mainState;
	private PanelMenuState panelMenuState;
	private LeavingPanelMenuState leavingPanelMenuState;
	
	public DmCameraFsm(string name, GameObject camObj) : base(name)
    {
		LgBaseClass.DebugAssert(onlyInstance == null, "Can't create multiple ByCameraFsm");
		onlyInstance = this;

		sampleSet = new LgSampleSet(120);
		
		thisCamera = camObj;
		thisCamera.GetComponent<Camera>().fieldOfView = 35f;
		
		objectToFollow = LgBaseClass.FindGameObject("CameraFollowObject");
		
		cameraHierarchyParent = LgBaseClass.FindGameObject("Camera01Follower");
		cameraParent = LgBaseClass.FindGameObject("CameraParent");
		
		animatedCameraObj = LgBaseClass.FindGameObject("Camera01");
		
		// Must run after animatedCameraObj is found, because the limit markers are searched among
		// its children.
		SetNewExtents("Camera01");
		
		// Without a target in the scene, one is made under the follower, 350 units ahead on local
		// z, so LookAt always has something to aim at.
		if (GameObject.Find("Camera01.Target") != null) {
			lookAtTarget = GameObject.Find("Camera01.Target").transform;
		} else {
			LgBaseClass.DebugLogWarning("No Camera01.Target found in the scene. Creating a dynamic one, need to fix this.");
			lookAtTarget = new GameObject("Camera01.Target").transform;
			lookAtTarget.parent = cameraHierarchyParent.transform;
			lookAtTarget.transform.localPosition = new Vector3(0, 0, 350);
		}
		
		// The follower becomes a child of the animated camera, so it moves with it; its position
		// is snapped to it and its rotation is zeroed.
		cameraHierarchyParent.transform.parent = animatedCameraObj.transform;
		cameraHierarchyParent.transform.position = animatedCameraObj.transform.position;
		cameraHierarchyParent.transform.localRotation = Quaternion.Euler(0, 0, 0);
		
		objectToFollow.transform.localRotation = Quaternion.Euler(0, 0, 0);
		cameraParent.transform.localRotation = Quaternion.Euler(0, 180, 0);
		
		thisCamera.transform.position = objectToFollow.transform.position;
		thisCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
		
		// Create states
		mainState = new MainState(this);
		panelMenuState = new PanelMenuState(this);
		leavingPanelMenuState = new LeavingPanelMenuState(this);
	}

	public override void Destroy()
	{
		onlyInstance = null;
		sampleSet = null;
		
		base.Destroy();
	}
	
	public override void Start()
	{
		base.Start();
		
		// The main state becomes the active state only once Start has run.
		SwapState(mainState);
	}
	
	public GameObject GetThisCamera()
	{
		return thisCamera;
	}

	public				void			PanelMenuActive( ) {
		SwapState( panelMenuState );
	}
	
	/// <summary>
	/// Unlike the panel-menu state, which stays until told otherwise, the leaving state switches
	/// back to the main state by itself.
	/// </summary>
	public				void			InactivePanelMenu( ) {
		SwapState( leavingPanelMenuState );
	}
	
	public static		void			SetFOV( float val )
	{
		LgBaseClass.DebugAssert(onlyInstance != null, "Camera is null");
		onlyInstance.thisCamera.GetComponent<Camera>().fov = val;
	}

	/// <summary>
	/// Builds the marker names from the suffix, so "Camera01" looks up "Limit00_Camera01",
	/// "Limit11_Camera01" and their _BOX_ variants. It hides the box meshes so the markers are not
	/// drawn.
	/// </summary>
	public		void		SetNewExtents( string name ) {
		
		maxExtents = LgBaseClass.FindChildObject( animatedCameraObj, "Limit00_" + name, true );
		minExtents = LgBaseClass.FindChildObject( animatedCameraObj, "Limit11_" + name, true );
		
		GameObject maxBox = LgBaseClass.FindChildObject( animatedCameraObj, "Limit00_BOX_" + name, true );
		GameObject minBox = LgBaseClass.FindChildObject( animatedCameraObj, "Limit11_BOX_" + name, true );
		maxBox.GetComponent<MeshRenderer>().enabled = false;
		minBox.GetComponent<MeshRenderer>().enabled = false;
	}

	/// <summary>
	/// Does nothing when there is no instance, when animatedCameraObj is null, or when it already
	/// has this name. Otherwise it moves the follower to the named camera, uses name + ".Target" as
	/// the look-at target and reloads the limits.
	/// </summary>
	public static		void			SetNewCamera( string name ) {
		if ( onlyInstance != null ) {
			if ( onlyInstance.animatedCameraObj != null && !onlyInstance.animatedCameraObj.name.Equals( name ) ) {
				
				onlyInstance.animatedCameraObj = LgBaseClass.FindGameObject( name );
				onlyInstance.lookAtTarget = LgBaseClass.FindGameObject( name + ".Target" ).transform;
				onlyInstance.cameraHierarchyParent.transform.parent = onlyInstance.animatedCameraObj.transform;
				onlyInstance.cameraHierarchyParent.transform.position = onlyInstance.animatedCameraObj.transform.position;
				
				onlyInstance.SetNewExtents( name );
			}
		}
	} 
	
	//----------------------------
	// Main state
	//----------------------------
	private class MainState : LgFsmState
	{
		/// <summary>
		/// A modifier of 1.2 widens the allowed range by 20% past the markers. A sensitivity of 2.2
		/// scales how far the input strays from its average. An attenuation of 0.2 moves the camera
		/// a fifth of the remaining gap each step.
		/// </summary>
		private const float MAX_EXTENTS_MODIFIER	= 1.2f;
		private const float ANGLE_SENSITIVITY 		= 2.2f;
		private const float CAM_POS_ATTENUATION		= 0.2f;
		
		protected DmCameraFsm mainFsm;
		
		// Local vars
		private Vector2 extentsDistMid;
		private Vector2 centerPos;
		
		private float deltaTime = 0;

		private Vector2 dir;
		private Vector2 touchDir;
		private Vector2 avgSample;
		
		private bool useDragForCam = false;
		private Vector2 thisDelta;
		
		private bool bHasInit = false;
		
		public MainState(LgFsm parent) :
			base(parent)
		{
			mainFsm = (DmCameraFsm)parent;
		}
		
		public override void DoPhysicsUpdate()
		{
			// centerPos is the true midpoint only when the Limit00 marker is at or above the
			// Limit11 one on each axis. With x at 10 and -10 the half-span is 10 and the centre is
			// 0.
			extentsDistMid = new Vector2(Mathf.Abs(mainFsm.minExtents.transform.localPosition.x - mainFsm.maxExtents.transform.localPosition.x)/2, Mathf.Abs(mainFsm.minExtents.transform.localPosition.y - mainFsm.maxExtents.transform.localPosition.y)/2);
			centerPos = new Vector2(mainFsm.maxExtents.transform.localPosition.x - extentsDistMid.x, mainFsm.maxExtents.transform.localPosition.y - extentsDistMid.y);
			
			mainFsm.minExtentsMaxDistance = new Vector2(centerPos.x - extentsDistMid.x*MAX_EXTENTS_MODIFIER, centerPos.y - extentsDistMid.y*MAX_EXTENTS_MODIFIER);
			mainFsm.maxExtentsMaxDistance = new Vector2(centerPos.x + extentsDistMid.x*MAX_EXTENTS_MODIFIER, centerPos.y + extentsDistMid.y*MAX_EXTENTS_MODIFIER);
			
			// Half-span of the widened range. In the example, the range is -12 to 12, so this is
			// 12.
			extentsDistMid = new Vector2( Mathf.Abs(mainFsm.minExtentsMaxDistance.x - mainFsm.maxExtentsMaxDistance.x)/2, Mathf.Abs(mainFsm.minExtentsMaxDistance.y - mainFsm.maxExtentsMaxDistance.y)/2);
			
			// Tilt input swaps the axes: horizontal comes from negated acceleration y, and
			// vertical from acceleration x.
			if ( !useDragForCam ) {
				dir.x = Input.acceleration.y * -1;
				dir.y = Input.acceleration.x;
			} else {
				// Dragging adds the last drag delta and then doubles the sum on every step, so the
				// direction soon reaches the clamp at plus or minus 1.
				dir.x = dir.x+touchDir.x;
				dir.y = dir.y+touchDir.y;
				dir = dir*2;
			}
			
			dir.x = Mathf.Clamp( dir.x, -1, 1 );
			dir.y = Mathf.Clamp( dir.y, -1, 1 );
			
			mainFsm.sampleSet.AddToDataSets(dir);
			
			// On the first step the set is initialised from the current reading, right after that
			// reading was added.
			if ( !bHasInit ) {
				mainFsm.sampleSet.InitDataSets(dir);
				bHasInit = true;
			}
			
			avgSample = mainFsm.sampleSet.GetV2Average();
			
			// Only the deviation from the rolling average moves the camera. For example, dir.x 0.5
			// and average 0.2 give 0.3 × 2.2 = 0.66, and 0.66 × 12 puts the follow object at x
			// 7.92.
			thisDelta  = dir - avgSample;
			thisDelta *= ANGLE_SENSITIVITY;
			
			thisDelta.x = Mathf.Clamp( thisDelta.x, -1, 1 );
			thisDelta.y = Mathf.Clamp( thisDelta.y, -1, 1 );
			
			mainFsm.objectToFollow.transform.localPosition = new Vector3( thisDelta.x * extentsDistMid.x, thisDelta.y * extentsDistMid.y, 0 );
			
			UpdateCameraPosition();
		}
		
		public override bool DoClick(Vector2 screenPos)
		{
			// The result is always false; a click on an element whose name contains
			// "InputReceiver" only switches input from tilt to drag.
			bool retVal = false;
			iGUI.iGUIElement il = LgiGUIManager.GetIguiInputControlAtPosition( screenPos, false );
			
			if ( il != null && il.name.Contains("InputReceiver") ) {
				useDragForCam = true;
			}
			
			return retVal;
		}
		
		public override void DoDragging( Vector2 deltaPos, Vector2 screenPos ) {
			if ( useDragForCam ) {
				touchDir = deltaPos;	
			}
		}
		
		/// <summary>
		/// Ending a drag returns to tilt, but touchDir keeps its last value until the next drag.
		/// </summary>
		public override void DoDragEnd( Vector2 screenPos ) {
			useDragForCam = false;
		}
		
		public override void DoDragBegin( Vector2 screenPos ) {
			iGUI.iGUIElement il = LgiGUIManager.GetIguiInputControlAtPosition( screenPos, false );
			if ( il != null && il.name.Contains("InputReceiver") ) {
				useDragForCam = true;
			}
		}
		
		private void UpdateCameraPosition() 
		{
			// deltaTime is reset in EnterState, so the camera stays still for the first second
			// after each entry into this state.
			deltaTime += GetDeltaTime();
			
			if ( deltaTime <= 1.0f ) {
				return;
			}
			
			Vector3 currentPos	= mainFsm.cameraParent.transform.localPosition;
			Vector3 destPos		= mainFsm.objectToFollow.transform.localPosition;
			Vector3 delta		= destPos - currentPos;
			
			// Moves a fifth of the gap per call in x and y only. A gap of 10 gives moves of 2,
			// then 1.6, and so on.
			delta *= CAM_POS_ATTENUATION;
			delta.z = 0;
			
			mainFsm.cameraParent.transform.localPosition += delta;
			
			// The up vector runs from a point 10 units below the centre height, in camera-parent
			// space, to the camera.
			Vector3 orthPos			= new Vector3(mainFsm.thisCamera.transform.localPosition.x, centerPos.y-10, mainFsm.thisCamera.transform.localPosition.z);
			Vector3 localRelOrthPos = mainFsm.cameraParent.transform.TransformPoint( orthPos );
			
			mainFsm.thisCamera.transform.LookAt( mainFsm.lookAtTarget, mainFsm.thisCamera.transform.position - localRelOrthPos );
		}
		
		public override void EnterState()
		{
			// The state listens for clicks and drags only while active; ExitState removes the
			// listener.
			LgInputManager.onlyInstance.AddListener(this);
			
			deltaTime = 0;
			
			useDragForCam = false;
			touchDir	 = Vector2.zero;
		}
		
		public override void ExitState()
		{
			LgInputManager.onlyInstance.RemoveListener(this);
		}
	};
	
	//----------------------------
	// Panel Menu State
	//----------------------------
	private class PanelMenuState : LgFsmState
	{
		private const float CAM_POS_ATTENUATION = 0.2f;
		
		protected DmCameraFsm mainFsm;
		
		private float deltaTime = 0;
		private Vector2 origViewportPos;
		private Vector2 origViewportSize;
		private Vector2 targetPos;
		private Vector2 targetSize;
		private Camera  cam;
		
		public PanelMenuState(LgFsm parent) :
			base(parent)
		{
			mainFsm = (DmCameraFsm)parent;
		}	
		
		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
			
			Vector2 newPos;
			Vector2 newSize;
			
			// The viewport change takes 0.5 s, and Mathf.Lerp clamps lerpVal to [0,1], so the rect
			// then stays put. At 0.25 s the rect is x 0.0875, y 0.1525, size 0.825.
			float lerpVal = deltaTime / 0.5f;
			
			newPos.x = Mathf.Lerp(origViewportPos.x, targetPos.x, lerpVal);
			newPos.y = Mathf.Lerp(origViewportPos.y, targetPos.y, lerpVal);
			newSize.x = Mathf.Lerp(origViewportSize.x, targetSize.x, lerpVal);
			newSize.y = Mathf.Lerp(origViewportSize.y, targetSize.y, lerpVal);
			
			cam.rect = new Rect( newPos.x, newPos.y, newSize.x, newSize.y );
			
			Vector3 currentPos	= mainFsm.thisCamera.transform.position;
			Vector3 destPos		= mainFsm.objectToFollow.transform.position;
			Vector3 delta		= destPos - currentPos;
			
			// The camera moves a fifth of the way toward the follow object's world position each
			// frame.
			delta *= CAM_POS_ATTENUATION;
			
			mainFsm.thisCamera.transform.position += delta;
		}
		
		public override void EnterState()
		{
			cam = mainFsm.thisCamera.GetComponent<Camera>();
			
			origViewportPos 	= new Vector2(0.0f, 0.0f);
			origViewportSize 	= new Vector2(1.0f, 1.0f);
			
			// The shrunken viewport spans x 0.175 to 0.825 and y 0.305 to 0.955.
			targetPos = new Vector2( 0.175f, 0.305f );
			targetSize = new Vector2( 0.65f, 0.65f );
			
			deltaTime = 0;
		}
		
		public override void ExitState()
		{
		}
	};
	
	//----------------------------
	// Leaving Panel Menu State
	//----------------------------
	private class LeavingPanelMenuState : LgFsmState
	{
		private const float CAM_POS_ATTENUATION = 0.2f;
		
		protected DmCameraFsm mainFsm;
		
		private float deltaTime = 0;
		private Vector2 origViewportPos;
		private Vector2 origViewportSize;
		private Vector2 targetPos;
		private Vector2 targetSize;
		private Camera  cam;
		
		public LeavingPanelMenuState(LgFsm parent) :
			base(parent)
		{
			mainFsm = (DmCameraFsm)parent;
		}	
		
		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
			
			Vector2 newPos;
			Vector2 newSize;
			
			float lerpVal = deltaTime / 0.5f; 
			
			newPos.x = Mathf.Lerp(origViewportPos.x, targetPos.x, lerpVal);
			newPos.y = Mathf.Lerp(origViewportPos.y, targetPos.y, lerpVal);
			newSize.x = Mathf.Lerp(origViewportSize.x, targetSize.x, lerpVal);
			newSize.y = Mathf.Lerp(origViewportSize.y, targetSize.y, lerpVal);
			
			cam.rect = new Rect( newPos.x, newPos.y, newSize.x, newSize.y );
			
			// The swap happens once the animation is complete, but the rest of this update,
			// including the camera move, still runs after it.
			if ( lerpVal >= 1.0f ) {
				mainFsm.SwapState( mainFsm.mainState );
			}
			
			Vector3 currentPos	= mainFsm.thisCamera.transform.position;
			Vector3 destPos		= mainFsm.objectToFollow.transform.position;
			Vector3 delta		= destPos - currentPos;
			
			delta *= CAM_POS_ATTENUATION;
			
			mainFsm.thisCamera.transform.position += delta;
		}
		
		public override void EnterState()
		{
			cam = mainFsm.thisCamera.GetComponent<Camera>();
			
			// The animation starts from the fixed panel rect, not the current one, so leaving
			// mid-shrink makes the viewport jump to the panel size first.
			origViewportPos 	= new Vector2(0.175f, 0.305f);
			origViewportSize 	= new Vector2(0.65f, 0.65f);
			
			targetPos = new Vector2( 0.0f, 0.0f );
			targetSize = new Vector2( 1.0f, 1.0f );
			
			deltaTime = 0;
		}
		
		public override void ExitState()
		{
		}
	};
}

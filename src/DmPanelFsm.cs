#define ENABLE_ASSERTS
using System;

using System.Collections;
using ArrayList = System.Collections.ArrayList;

using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;
using EvbeNia.Brariren;
using EvbeNia.HelperStates;

using iGUI;

using UnityEngine;

/// <summary>
/// Base FSM for one story panel. Subclasses build their part and idle states in constructor order,
/// and that order is the playback order kept in orderedStatesList.
/// </summary>
public class DmPanelFsm : LgFsm
{
	private const string DEFAULT_CAMERA_NAME = "Camera01";
	/// <summary>
	/// Set by the most recent constructor and cleared in Destroy, so it refers to the panel created
	/// last.
	/// </summary>
	private static DmPanelFsm onlyInstance;
	
	// Initial
	protected InitState	initState;
	
	// Play State
	protected BasePartState partState;
	
	// Idle State
	protected BaseIdleState idleState;
	
	// Frequently Used Objects
	protected GameObject parentObject;
	protected Animation animation;
	protected string nextScene;
	
	// Cameras
	protected GameObject cameraFadeObject;
	
	/// <summary>
	/// Part and idle states add themselves here from their constructors. Start asserts that it is
	/// not empty, and InitState begins with element 0.
	/// </summary>
	protected ArrayList orderedStatesList;
	
	// useful state machines to switch between within the storyboard
	protected DmChatObjectsFsm chatObjectsFsm;
	/// <summary>
	/// Created in InitState once level loading has finished, so StartFadingOut must not be called
	/// before the first state runs.
	/// </summary>
	protected DmFadeFsm fadeFsm;
	
	// A collection of all the AnimationStates in an FBX. This allows us to
	// decouple the concept of a state in the state machine itself from 
	// specific timings within an FBX
	protected AnimationState[] animationStates;
	/// <summary>
	/// Scene loaded additively before InitState runs. InitState then looks up its letterbox
	/// containers through LgiGUIManager.
	/// </summary>
	protected string additiveScene = "Hud";
	
	// Runs alongside the panel and loads the next scene once one has been requested
	protected BackgroundProcessesFsm backgroundProcessesFsm;
	
	/// <summary>
	/// The background FSM is started here rather than in Start, so it is already polling for a
	/// scene to load before the panel starts.
	/// </summary>
	public DmPanelFsm( string name, bool playChapterMusic = true ) : base(name)
	{
		LgBaseClass.DebugLog( "Created DmPanelFsm for : " + name );
		
		if( playChapterMusic )
		{
			LgDynamicMusicHelper.ApplySettings( "ChapterMusic0.7" );
		}
		
		orderedStatesList = new ArrayList();
		nextScene = string.Empty;
		backgroundProcessesFsm = new BackgroundProcessesFsm(this);
		backgroundProcessesFsm.Start();
		onlyInstance = this;
		initState     = new InitState(this);
	}
	
	public override void Destroy()
	{
		base.Destroy();
		onlyInstance = null;
	}
	
	public override void Start()
	{
		LgBaseClass.DebugLog( "Start() invoked of DmPanelFsm" );
		base.Start();
		
		// At least one part or idle state must have been constructed before Start, because
		// InitState swaps straight to element 0.
		LgBaseClass.DebugAssert( orderedStatesList.Count > 0, "No states have been set up in the ordered states list." );
		
		// The additive scene is loaded first and then hands control to initState, so the GUI
		// elements it needs exist before initialisation.
		SwapState(new LgAdditiveLoadState(this, initState, new string[]{ additiveScene } ) );
	}
	
	public override void Stop()
	{
		base.Stop();
	}
	
	// Initialize graphics and references.
	protected void InitWithFBXNameAndNextScene( string name, string nextScene )
	{
		parentObject = LgBaseClass.FindGameObject( name );
		
		// Identify animation
		animation = parentObject.GetComponent<Animation>();
		
		this.nextScene = nextScene;
	}
	
	// Monitoring: What frame has the callback enumerated for this state. Frame value defined in the listener's parameters.
	public virtual void AnimationFrameCallback( int frame )
	{
	}
	
	// Monitor: Animation completed.
	public virtual void AnimationComplete( bool willLoop )
	{
	}
	
	/// <summary>
	/// FadeComplete is subscribed after the fade is started. SceneDoneFading unsubscribes itself,
	/// so each call to this method adds exactly one handler.
	/// </summary>
	protected void StartFadingOut( float time )
	{
		fadeFsm.FadeSceneOut(time);
		fadeFsm.FadeComplete += SceneDoneFading;
	}
	
	/// <summary>
	/// The helper FSMs created below are started and then not kept, so this class has no way to
	/// stop them later.
	/// </summary>
	protected void CreateTextureAnimation( string topRootParentName, string gameObjectName, int fps, int frames, int columnsX, int rowsY, bool animateVertical, bool playOnce, bool animateBackwards )
	{
		DmAnimateTextureSpriteFsm tempFsm = new DmAnimateTextureSpriteFsm( LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true ), fps, frames, columnsX, rowsY, animateVertical, animateBackwards, playOnce );
		tempFsm.Start();
	}
	
	protected void CreateTextureAnimation( string topRootParentName, string gameObjectName, float xOffset, float yOffset, int fps )
	{
		DmAnimateTextureOffsetFsm tempFsm = new DmAnimateTextureOffsetFsm( LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true ), xOffset, yOffset, fps );
		tempFsm.Start();
	}
	
	protected void CreateAngularMeshAnimation( string topRootParentName, string gameObjectName, bool animateClockwise, float timeForFullCycle )
	{
		DmAngularAnimateMeshFsm tempFsm = new DmAngularAnimateMeshFsm( LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true ), animateClockwise, timeForFullCycle );
		tempFsm.Start();
	}
	
	protected void CreateAnimationFsm( string topRootParentName, string gameObjectName, string animationToPlay, float delayToStart )
	{
		AnimationFsm tempFsm = new AnimationFsm( LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true ), animationToPlay );
		tempFsm.Start( delayToStart );
	}
	
	protected void CreateColorAnimation( string topRootParentName, string gameObjectName, Color color, float timeToFade )
	{
		DmARGBAnimationFsm tempFsm = new DmARGBAnimationFsm( LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true ), color );
		tempFsm.Start( timeToFade );
	}
	
	// topRootParentName is typically the top-most object within the dreamoscene
	// gameObjectName is the name of the object within the dreamoscene
	protected void ToggleVisibility( string topRootParentName, string gameObjectName, bool beVisible )
	{
		GameObject go = LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true );
		MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
		if( meshRenderer != null )
		{
			meshRenderer.enabled = beVisible;
		}
		
		SkinnedMeshRenderer skinnedMeshRenderer = go.GetComponent<SkinnedMeshRenderer>();
		if( skinnedMeshRenderer != null )
		{
			skinnedMeshRenderer.enabled = beVisible;
		}
	}
	
	// topRootParentName is typically the top-most object within the dreamoscene
	// gameObjectName is the name of the object within the dreamoscene
	// gameObjectNameHousingTextures is the Take object within the dreamoscene which houses a DmDataArray needed to swap new textures
	// newTextureName is the name of a texture now housed within a DmDataArray on the Take within the dreamoscene
	protected void ToggleActiveTexture( string topRootParentName, string gameObjectName, string gameObjectNameHousingTextures, string newTextureName )
	{
		GameObject go = LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true );
		Texture newTexture = LgBaseClass.FindGameObject( gameObjectNameHousingTextures ).GetComponent<DmDataArray>().GetTextureByName( newTextureName );
		
		bool rendererFound = false;
		MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
		if( meshRenderer != null )
		{
			rendererFound = true;
			meshRenderer.material.SetTexture( "_MainTex", newTexture );
		}
		
		SkinnedMeshRenderer skinnedMeshRenderer = go.GetComponent<SkinnedMeshRenderer>();
		if( skinnedMeshRenderer != null )
		{
			rendererFound = true;
			skinnedMeshRenderer.material.SetTexture( "_MainTex", newTexture );
		}
		
		// Only asserts; when the object has no renderer, the texture is looked up and then
		// ignored.
		LgBaseClass.DebugAssert( rendererFound, "Did not succesfully find renderer." );
	}
	
	// topRootParentName is typically the top-most object within the dreamoscene
	// gameObjectName is the name of the object within the dreamoscene
	// gameObjectNameHousingTextures is the Take object within the dreamoscene which houses a DmDataArray needed to swap new textures
	// newTextureName is the name of a texture now housed within a DmDataArray on the Take within the dreamoscene
	protected void ToggleActiveCubemap( string topRootParentName, string gameObjectName, string gameObjectNameHousingTextures, string newTextureName )
	{
		GameObject go = LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true );
		Texture newTextureCubemap = LgBaseClass.FindGameObject( gameObjectNameHousingTextures ).GetComponent<DmDataArray>().GetTextureByName( newTextureName );
		
		bool rendererFound = false;
		MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
		if( meshRenderer != null )
		{
			rendererFound = true;
			meshRenderer.material.SetTexture( "_Cube", newTextureCubemap );
		}
		
		SkinnedMeshRenderer skinnedMeshRenderer = go.GetComponent<SkinnedMeshRenderer>();
		if( skinnedMeshRenderer != null )
		{
			rendererFound = true;
			skinnedMeshRenderer.material.SetTexture( "_Cube", newTextureCubemap );
		}
		
		LgBaseClass.DebugAssert( rendererFound, "Did not succesfully find renderer." );
	}
	
	// topRootParentName is typically the top-most object within the dreamoscene
	// gameObjectName is the name of the object within the dreamoscene which houses the particle system
	// play specifies whether or not to immediately start processing particles simulation
	protected void ToggleParticle( string topRootParentName, string gameObjectName, bool play )
	{
		GameObject go = LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true );
		ParticleSystem particleSys =  go.GetComponent<ParticleSystem>();
		// GetComponentsInChildren also returns the root's own system, so the root gets Play or
		// Stop twice. The root must have a ParticleSystem, because it is used without a null
		// check.
		ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>();
		
		if( play )
		{
			particleSys.Play();
			if( particleSystems != null && particleSystems.Length > 0  )
			{
				foreach( ParticleSystem ps in particleSystems )
				{
					ps.Play();
				}
			}
		}
		else
		{
			particleSys.Stop();
			if( particleSystems != null && particleSystems.Length > 0  )
			{
				foreach( ParticleSystem ps in particleSystems )
				{
					ps.Stop();
				}
			}
		}
	}
	
	// topRootParentName is typically the top-most object within the dreamoscene
	// gameObjectName is the name of the object within the dreamoscene which houses the particle system
	// play specifies whether or not to immediately start processing particles simulation
	// newParentTopRootParentName is typically the top-most object within the dreamoscene which we want to parent the gameObject we are using for the particle to
	// newParentGameObjectName is the name of the object within the dreamoscene which we want to parent the gameObject we are using for the particle to
	protected void ToggleAndPositionParticle( string topRootParentName, string gameObjectName, bool play, string newParentTopRootParentName, string newParentGameObjectName, float newLocalXPosition, float newLocalYPosition, float newLocalZPosition )
	{
		GameObject go = LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true );
		GameObject goLocal = LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( newParentTopRootParentName ), newParentGameObjectName, true );
		
		// Reparenting comes before setting localPosition, so the given coordinates are relative to
		// the new parent.
		go.transform.parent = goLocal.transform;
		go.transform.localPosition = new Vector3( newLocalXPosition, newLocalYPosition, newLocalZPosition );
		
		ParticleSystem particleSys =  go.GetComponent<ParticleSystem>();
		ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>();
		
		if( play )
		{
			particleSys.Play();
			if( particleSystems != null && particleSystems.Length > 0  )
			{
				foreach( ParticleSystem ps in particleSystems )
				{
					ps.Play();
				}
			}
		}
		else
		{
			particleSys.Stop();
			if( particleSystems != null && particleSystems.Length > 0  )
			{
				foreach( ParticleSystem ps in particleSystems )
				{
					ps.Stop();
				}
			}
		}
	}
	
	/// <summary>
	/// Turning auto play off is only recorded on the part state and takes effect the next time that
	/// state is entered. Turning it on takes effect immediately on chatObjectsFsm.
	/// </summary>
	protected void ToggleChatAutoPlay( bool bAutoOn, BasePartState thisPartState )
	{
		if( bAutoOn == false )
		{
			if( thisPartState != null )
			{
				thisPartState.ToggleOnChatInvokeRequired();
			}
			else
			{
				LgBaseClass.DebugAssert( false, "Did not pass a valid state in that can turn off auto play on chats. Only Idle states cannot do this." );
			}
		}
		else
		{
			chatObjectsFsm.ToggleNeedInvoke( false );
		}
	}
	
	/// <summary>
	/// Overload for callers with no part state, such as idle states, which can only turn auto play
	/// on.
	/// </summary>
	protected void ToggleChatAutoPlay( bool bAutoOn )
	{
		if( bAutoOn == true )
		{
			chatObjectsFsm.ToggleNeedInvoke( false );
		}
		else
		{
			LgBaseClass.DebugAssert( false, "Can't call ToggleChatAutoPlay() to turn off AutoPlay." );
		}
	}
	
	protected void MoveGameObject( string topRootParentName, string gameObjectName, bool isLocal, float newX, float newY, float newZ )
	{
		GameObject go = LgBaseClass.FindChildObjectAssert( LgBaseClass.FindGameObject( topRootParentName ), gameObjectName, true );
		Vector3 newPos = new Vector3( newX, newY, newZ );
		if( isLocal )
		{
			go.transform.localPosition = newPos;
		}
		else
		{
			go.transform.position = newPos;
		}
	}
	
	/// <summary>
	/// Advances to the state after CurrentState in orderedStatesList. After the last state, or when
	/// CurrentState is not in the list, nothing changes, because nextState is null.
	/// </summary>
	protected void SwapState()
	{
		LgFsmState nextState = null;
		
		for( int c = 0; c < orderedStatesList.Count; c++ )
		{
			nextState = (LgFsmState)orderedStatesList[c];
			if( CurrentState == nextState )
			{
				if( c == orderedStatesList.Count - 1 )
				{
					// At the end of the list the loop keeps running, but it never breaks, so
					// nextState ends as null.
					nextState = null;
				}
				else
				{
					nextState = (LgFsmState)orderedStatesList[c+1];
					if( c+1 == orderedStatesList.Count - 1 )
					{
					}
					break;
				}
			}
		}
		
		if( nextState != null )
		{
			SwapState( nextState );
		}
	}
	
	// Callbacks
	private void SceneDoneFading()
	{
		LgBaseClass.DebugLog( "SceneDoneFading" );
		fadeFsm.FadeComplete -= SceneDoneFading;
		
		// With no next scene configured, the panel falls back to the title screen.
		if( string.IsNullOrEmpty( nextScene ) )
		{
			nextScene = "00_TitleScreen";
		}
		
		// Setting this is what triggers the load; BackgroundProcessesFsm waits until the menu is
		// closed.
		backgroundProcessesFsm.sceneToLoad = nextScene;
	}
	
	/// <summary>
	/// Appends the clip with this name to animationStates, which is rebuilt each time. When no clip
	/// matches, nothing is added, so array positions stay matched to constructor order only if
	/// every name exists.
	/// </summary>
	private void AddAnimationStateByAnimationName( string name )
	{
		ArrayList animationCollection = new ArrayList();
		if( animationStates != null )
		{
			animationCollection = new ArrayList( animationStates );
		}
		
		// Requires InitWithFBXNameAndNextScene to have run before any state is constructed,
		// because animation must already be set.
		foreach( AnimationState state in animation )
		{
			if( state.name.Equals( name ) )
			{
				animationCollection.Add( state );
				break;
			}
		}
		animationStates = (AnimationState[])animationCollection.ToArray( typeof( AnimationState ) );
	}
	
	private string GetNextSceneToLoad()
	{
		return nextScene;
	}
	
	// Every play state and idle state below has the 
	// ability to play animations to completion and
	// for subclasses to know when those animations
	// have completed. Completed is based on reaching
	// specific frames within the animations.
	//
	//
	protected abstract class AnimationListenerState : LgFsmState, ILgAnimationListener
	{
		protected LgAnimationManager.AnimationListener thisListenerObject;
		
		public AnimationListenerState( LgFsm parent ) : base( parent )
		{
		}
		
		public virtual void AnimationCallback( int frame )
		{
			
		}
		
		public virtual void AnimationComplete( bool bWIllLoop )
		{
			
		}
		
		public override void EnterState()
		{
			base.EnterState ();
			
			// Subclasses must set thisListenerObject before calling base.EnterState, because
			// registration uses it.
			LgBaseClass.DebugAssert( thisListenerObject != null, "thisListenerObject is null. Have you set the correct values before invoking base.EnterState()?" );
			LgAnimationManager.onlyInstance.AddListener( thisListenerObject );
		}
		
		public override void ExitState()
		{
			base.ExitState ();
			LgAnimationManager.onlyInstance.RemoveListener( thisListenerObject );
		}
	}
	
	protected class InitState : LgFsmState
	{
		private DmPanelFsm mainFsm;
		
		protected float deltaTime;
		
		public bool toggleChatInvoke;
		
		public InitState( LgFsm parent ) : base( parent )
		{
			mainFsm = (DmPanelFsm)parent;
		}
		
		/// <summary>
		/// Waits each frame until no level is loading, then runs the one-time setup and leaves for
		/// the first ordered state.
		/// </summary>
		public override void DoUpdate ()
		{
			// Note that this must be done because Application.isLoadingLevelAdditive is false while they are loading
			// "isLoadingLevel" and "isLoadingLevelAdditive" will have to remain mutually exclusive at this time in
			// order to retain functionality. However, for this workflow - since we are using LoadLevelAdditive - we 
			// should wait to invoke our initialization states until "isLoadingLevel" is false.
			if( !Application.isLoadingLevel )
			{
				LgiGUIManager.Init( false );
				
				// Shows the letterbox bars only on the tablet screen classes listed here.
				if( LgCore.GetiGeneration() == LgCore.iGeneration.iPad_iPad2 || LgCore.GetiGeneration() == LgCore.iGeneration.iPad3 || LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes )
				{
					LgiGUIManager.GetElement<iGUIContainer>( "BottomLetterboxContainer" ).setEnabled( true );
					LgiGUIManager.GetElement<iGUIContainer>( "TopLetterboxContainer" ).setEnabled( true );
				}
				
				//
				// Set up camera fade. Typically this is a white plane that fades in transparency
				mainFsm.cameraFadeObject = LgBaseClass.FindGameObject( "FadeObject" );
				// The fade plane starts hidden, and fadeFsm then fades the scene in over 1 second.
				mainFsm.cameraFadeObject.GetComponent<MeshRenderer>().enabled = false;
				mainFsm.fadeFsm = new DmFadeFsm();
				mainFsm.fadeFsm.Start();
				mainFsm.fadeFsm.FadeSceneIn(1);
				SwapState( mainFsm.orderedStatesList[0] as LgFsmState );
			}
		}
		
		public override void EnterState ()
		{
			LgBaseClass.DebugLog( "EnterState of InitState : " + mainFsm.ToString() );
		}
		
		public override void ExitState ()
		{
			LgBaseClass.DebugLog( "ExitState of InitState : " + mainFsm.ToString() );
		}
	};
	
	// Define state which animates and can make callbacks at certain frames in the animation
	protected class BasePartState : AnimationListenerState
	{
		protected DmPanelFsm mainFsm;
		
		protected float deltaTime;
		
		protected string animationToPlay;
		protected string cameraName;
		
		protected int chatPauseAtIndex;
		
		protected bool needInvokeForChat;
		
		public BasePartState( LgFsm parent, string animation, string camera )
			: base( parent )
		{
			mainFsm = (DmPanelFsm)parent;
			animationToPlay = animation;
			
			if( string.IsNullOrEmpty( camera ) )
			{
				camera = DEFAULT_CAMERA_NAME;
			}
			
			cameraName = camera;
			chatPauseAtIndex = 0;
			mainFsm.AddAnimationStateByAnimationName( animation );
			mainFsm.orderedStatesList.Add( this );
		}
		
		public BasePartState( LgFsm parent, string animation, string camera, int chatPauseAtIndex )
			: base( parent )
		{
			mainFsm = (DmPanelFsm)parent;
			animationToPlay = animation;
			
			if( string.IsNullOrEmpty( camera ) )
			{
				camera = DEFAULT_CAMERA_NAME;
			}
			
			cameraName = camera;
			this.chatPauseAtIndex = chatPauseAtIndex;
			mainFsm.AddAnimationStateByAnimationName( animation );
			mainFsm.orderedStatesList.Add( this );
		}
		
		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
		}
		
		/// <summary>
		/// Converts a frame local to this clip into a frame across all registered clips, so
		/// subclasses can handle every callback in one frame numbering.
		/// </summary>
		public override void AnimationCallback( int frame )
		{
			int globalFrame = LgAnimationManager.onlyInstance.GetGlobalFrameForAnimationState( mainFsm.animationStates, frame, animationToPlay );
			
			mainFsm.AnimationFrameCallback ( globalFrame );
		}
		
		/// <summary>
		/// A part state always moves to the next ordered state as soon as its clip completes.
		/// </summary>
		public override void AnimationComplete (bool bWIllLoop)
		{
			mainFsm.AnimationComplete( bWIllLoop );
			
			mainFsm.SwapState();
		}
		
		public void ToggleOnChatInvokeRequired()
		{
			LgBaseClass.DebugLog( "Need invoke triggered" );
			needInvokeForChat = true;
		}

		
		public override void EnterState ()
		{
			LgBaseClass.DebugLog( "EnterState of PartState : " + mainFsm.ToString() + " Using camera : " + cameraName );
			
			// Start listening to events.
			LgiGUIManager.onlyInstance.AddListener( this );
			LgInputManager.onlyInstance.AddListener( this );
			
			if (mainFsm.chatObjectsFsm != null)
			{
				if( needInvokeForChat )
				{
					mainFsm.chatObjectsFsm.ToggleNeedInvoke( true );
				}
				
				// chatPauseAtIndex limits how far the chat objects may go while this state plays.
				// The default is 0.
				mainFsm.chatObjectsFsm.SetCurrentLimitForChatObjs( chatPauseAtIndex );
			}
			
			AnimationState animationState = LgAnimationManager.onlyInstance.GetAnimationStateByName( animationToPlay, mainFsm.animation );
			
			LgBaseClass.DebugAssert( animationState != null, "Cant locate this animation by name: " + animationToPlay );
			
			// The listener is built without looping (false); the idle state passes true instead.
			thisListenerObject = new LgAnimationManager.AnimationListener( this, animationState, 30, false );
			
			mainFsm.animation.Play( animationToPlay );
			
			deltaTime = 0;
			
			base.EnterState ();
		}
		
		public override void ExitState ()
		{
			LgBaseClass.DebugLog( "ExitState of PartState : " + mainFsm.ToString() + " Using camera : " + cameraName );
			
			// Stop listening to events.
			LgiGUIManager.onlyInstance.RemoveListener( this );
			LgInputManager.onlyInstance.RemoveListener( this );
			
			base.ExitState ();
		}
	};
	
	// Define state which animates and can make callbacks at certain frames in the animation
	protected class BaseIdleState : AnimationListenerState
	{
		protected DmPanelFsm mainFsm;
		
		protected float deltaTime;
		
		protected string animationToPlay;
		protected string cameraName;
		
		protected int chatPauseAtIndex;
		
		protected int advanceAtDialogueIndex;
		
		protected bool freeToAdvance;

		public BaseIdleState( LgFsm parent, string animation, string camera ) : base( parent )
		{
			mainFsm = (DmPanelFsm)parent;
			animationToPlay = animation;
			
			if( string.IsNullOrEmpty( camera ) )
			{
				camera = DEFAULT_CAMERA_NAME;
			}
				
			cameraName = camera;
			chatPauseAtIndex = 0;
			advanceAtDialogueIndex = -1;
			mainFsm.AddAnimationStateByAnimationName( animation );
			mainFsm.orderedStatesList.Add( this );
		}
		
		public BaseIdleState( LgFsm parent, string animation, string camera, int chatPauseAtIndex ) : base( parent )
		{
			mainFsm = (DmPanelFsm)parent;
			animationToPlay = animation;
			
			if( string.IsNullOrEmpty( camera ) )
			{
				camera = DEFAULT_CAMERA_NAME;
			}
				
			cameraName = camera;
			this.chatPauseAtIndex = chatPauseAtIndex;
			advanceAtDialogueIndex = -1;
			mainFsm.AddAnimationStateByAnimationName( animation );
			mainFsm.orderedStatesList.Add( this );
		}
		
		/// <summary>
		/// Passing the pause index as a float also makes it the dialogue index the idle must wait
		/// for. The int overload leaves that index at -1, which means the idle does not wait.
		/// </summary>
		public BaseIdleState( LgFsm parent, string animation, string camera, float chatPauseAtIndex ) : base( parent )
		{
			mainFsm = (DmPanelFsm)parent;
			animationToPlay = animation;
			
			if( string.IsNullOrEmpty( camera ) )
			{
				camera = DEFAULT_CAMERA_NAME;
			}
				
			cameraName = camera;
			this.chatPauseAtIndex = (int) chatPauseAtIndex;
			advanceAtDialogueIndex = (int) chatPauseAtIndex;
			mainFsm.AddAnimationStateByAnimationName( animation );
			mainFsm.orderedStatesList.Add( this );
		}
		
		public override void DoUpdate()
		{}

		public override void DoPhysicsUpdate()
		{}
		
		public override bool iGUIClickEvent( iGUIElement caller )
		{
			return false;
		}
		
		public override void DoDragBegin( Vector2 screenPos )
		{}
		
		public override void DoDragging( Vector2 deltaPos, Vector2 screenPos )
		{}
		
		public override void DoDragEnd( Vector2 screenPos )
		{}
		
		public void RequiredDialogueFinished()
		{
			mainFsm.chatObjectsFsm.dialogueIndexAction -= RequiredDialogueFinished;
			
			freeToAdvance = true;
		}
		
		/// <summary>
		/// Not subscribed anywhere in this class. If it is subscribed elsewhere, it removes its own
		/// handler and allows advancing.
		/// </summary>
		public void ChatObjectFinished()
		{
			mainFsm.chatObjectsFsm.chatObjectFinishedAction -= ChatObjectFinished;
			
			freeToAdvance = true;
		}

		public override void AnimationCallback( int frame )
		{
			int globalFrame = LgAnimationManager.onlyInstance.GetGlobalFrameForAnimationState( mainFsm.animationStates, frame, animationToPlay );

			mainFsm.AnimationFrameCallback( globalFrame );
		}

		/// <summary>
		/// Checked only when a loop finishes. The idle replays its clip until the required dialogue
		/// is done and the menu is closed, so it leaves only at a loop boundary.
		/// </summary>
		public override void AnimationComplete( bool bWIllLoop )
		{
			mainFsm.AnimationComplete( bWIllLoop );
			
			if( advanceAtDialogueIndex == -1 )
			{
				mainFsm.SwapState();
			}
			else
			{
				if( freeToAdvance && !DmPanelMenuFsm.IsActive() )
				{
					mainFsm.SwapState();
				}
				else
				{
					mainFsm.animation.Play( animationToPlay );
				}
			}
		}

		public override void EnterState ()
		{
			LgBaseClass.DebugLog( "EnterState of IdleState : " + mainFsm.ToString() + " Using camera : " + cameraName );
			
			// Start listening to events.
			LgiGUIManager.onlyInstance.AddListener( this );
			LgInputManager.onlyInstance.AddListener( this );
			
			if (mainFsm.chatObjectsFsm != null)
			{
				mainFsm.chatObjectsFsm.SetCurrentLimitForChatObjs( chatPauseAtIndex );
				
				// So we know if we can exit this Idle state, we now must wait till the objects assigned to the required dialogueIndexAction
				// tell us that they are done and then we can consider if the menu is turned off and we can escape... Upon the next animation complete
				// this needs to be true
				if( advanceAtDialogueIndex != -1 )
				{
					// Subscribed only when chatObjectsFsm exists. Without it, an idle that waits
					// for a dialogue index never becomes free to advance and keeps looping.
					mainFsm.chatObjectsFsm.dialogueIndexAction += RequiredDialogueFinished;
				}
			}
			
			// Reset on every entry. RequiredDialogueFinished sets it and unsubscribes itself, so
			// the flag must be reset before the dialogue can finish again.
			freeToAdvance = false;
			
			// Configure animation.
			thisListenerObject = new LgAnimationManager.AnimationListener( this, LgAnimationManager.onlyInstance.GetAnimationStateByName( animationToPlay, mainFsm.animation ), 30, true );
			
			mainFsm.animation.Play( animationToPlay );

			deltaTime = 0.0f;
			
			base.EnterState ();
		}
		
		public override void ExitState()
		{
			LgBaseClass.DebugLog( "ExitState of IdleState : " + mainFsm.ToString() + " Using camera : " + cameraName );
			
			// Stop listening to events.
			LgiGUIManager.onlyInstance.RemoveListener( this );
			LgInputManager.onlyInstance.RemoveListener( this );
			
			base.ExitState ();
		}
	};

	// Loads the requested scene once the menu is no longer active
	public class BackgroundProcessesFsm : LgFsm
	{
		private MainState mainState;
		private DmPanelFsm parentFsm;
		
		public string sceneToLoad;

		public BackgroundProcessesFsm( DmPanelFsm parentFsm ) : base( "BackgroundProcessesFsm" )
		{
			this.parentFsm = parentFsm;
			mainState = new MainState( this );
		}

		public override void Start()
		{
			base.Start();
			SwapState( mainState );
		}

		// Main state loop.
		public class MainState : LgFsmState
		{
			private DmPanelFsm.BackgroundProcessesFsm mainFsm;
			
			// Constructors
			public MainState( LgFsm parent ) : base( parent )
			{
				mainFsm = (DmPanelFsm.BackgroundProcessesFsm)parent;
			}
			
			// State machine loop
			public override void DoUpdate ()
			{
				// This check runs on every update and nothing clears sceneToLoad, so the load is
				// requested on every frame until the scene changes. The scene name comes from the
				// parent's nextScene, not from sceneToLoad.
				if( !string.IsNullOrEmpty( mainFsm.sceneToLoad ) && !DmPanelMenuFsm.IsActive() )
				{
					DmStaticArgs.LoadLevel( mainFsm.parentFsm.GetNextSceneToLoad(), string.Empty, false, false, true );
				}
			}
		};
	};
	public class AnimationFsm : LgFsm
	{
		private IdleState idleState;
		
		private GameObject thisObject;
		private Animation thisAnimation;
		private string animationName;
		
		public AnimationFsm( GameObject thisObject, string animationName ) : base ( "AnimationFsm" )
		{
			this.thisObject = thisObject;
			this.animationName = animationName;

			thisAnimation = this.thisObject.GetComponent<Animation>();
			// The clip is not played automatically and plays once, so IdleState controls when each
			// play starts.
			thisAnimation.playAutomatically = false;
			thisAnimation.wrapMode = WrapMode.Once;
			
			idleState = new IdleState( this );
		}
		
		/// <summary>
		/// A delay of -1 starts the animation immediately on entry, because -1 is the value that
		/// means no delay is pending.
		/// </summary>
		public void Start( float delay )
		{
			base.Start();
			idleState.initialDelay = delay;
			SwapState( idleState );
		}
		
		// Required to play rotorscope
		public class IdleState : LgFsmState, ILgAnimationListener
		{
			private AnimationFsm mainFsm;
			private float elapsedTime;
			private float animationDelay;
			public float initialDelay;
			
			private LgAnimationManager.AnimationListener thisListenerObject;
			
			public IdleState( LgFsm parent ) : base( parent )
			{
				mainFsm = (AnimationFsm)parent;
			}
			
			/// <summary>
			/// An elapsed time of -1 means the clip is playing. AnimationComplete resets it to 0,
			/// which starts a random wait before the next play.
			/// </summary>
			public override void DoUpdate ()
			{
				if( initialDelay != -1 )
				{
					elapsedTime += GetDeltaTime();
					if( elapsedTime >= initialDelay )
					{
						initialDelay = -1;
						// The -1 is set before SetUpAnimation, so the second branch does not count
						// time while the clip is playing.
						elapsedTime = -1;
						
						SetUpAnimation();
					}
				}
				else if( elapsedTime != -1 )
				{
					elapsedTime += GetDeltaTime();
					if( elapsedTime >= animationDelay )
					{
						SetUpAnimation();
						elapsedTime = -1;
					}
				}
			}
			
			public void AnimationComplete( bool bWIllLoop )
			{
				LgAnimationManager.onlyInstance.RemoveListener( thisListenerObject );
				
				elapsedTime = 0;
				mainFsm.thisAnimation.Stop();
			}

			public void AnimationCallback ( int frame )
			{
			}

			private void SetUpAnimation()
			{
				// Random gap of 0 to 1.5 seconds between replays, so that several props do not
				// play in lockstep.
				animationDelay = UnityEngine.Random.Range( 0.0f, 1.5f );
				
				mainFsm.thisAnimation.wrapMode = WrapMode.Once;
				mainFsm.thisAnimation.Play( mainFsm.animationName );
				
				thisListenerObject = new LgAnimationManager.AnimationListener( this, new int[]{}, LgAnimationManager.onlyInstance.GetAnimationStateByName( mainFsm.animationName, mainFsm.thisAnimation ), 30, false );
				
				LgAnimationManager.onlyInstance.AddListener( thisListenerObject );
			}

			public override void EnterState ()
			{
				elapsedTime = ( initialDelay == -1 ) ? -1 : 0;
				if( initialDelay == -1 )
				{
					SetUpAnimation();
				}
			}
			
			public override void ExitState ()
			{
			}
		};
	};
};

using UnityEngine;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;
using iGUI;
using System;

#region FSM
public class DmChatObjectsFsm : LgFsm
{
	#region Members

	//constants
	const int			MAX_SAMPLE_SIZE = 15;
	const float			FADE_IN_TIME = 0.5f;
	const float			FADE_OUT_TIME = 0.5f;
	const float			MAX_DISTANCE_FADE = 1.2f;
	const int			POS_COUNT = 10;
	const float			FLICK_THRESHOLD = 150.0f;
	const float			FLICK_ACCELERATE = 1.03f;
	const float			FLICK_DECELERATE = 0.92f;

	const string SPLAT_PREFIX = "chatSplat";

	static DmChatObjectsFsm 	onlyInstance;
	
	private SplatAnimateState splatAnimateState;
	private FadeInChatState fadeInChatState;
	private IdleState idleState;
	private FadeOutState fadeOutState;
	private PausedState pausedState;
	
	private iGUIImage chatImage;
	private iGUIImage splatImage;
	private iGUITextureAnimation animatedImage;
	private iGUIContainer thisContainer;
	
	private Texture[] loadedChatObjTextures;
	
	// "Splat Animation Parent" object
	private GameObject splatAnimationParent;
	
	private Vector2 currentTextPosition;
	
	private bool chatFsmComplete = false;

	private bool needInvokeToAdvance = false;
	
	private Vector2[] dragPositions;
	private Vector2 FlickVector;
	
	private int currentChatObjextIndex;
	private int pauseAtIndex;
	
	private Vector2 screenRatioDifference;
	
	public event Action dialogueIndexAction;
	public event Action chatObjectFinishedAction;

	#endregion
	
	#region MonoBehaviour
	public DmChatObjectsFsm()
		: base("ByChatObjectFsm")
	{
		LgBaseClass.DebugAssert(onlyInstance == null, "Can't create multiple ByChatObjectsFsm");
		onlyInstance = this;
		
		screenRatioDifference = new Vector2(1.0f, 1.0f);
		
		currentChatObjextIndex = 0;
		
		LgiGUIManager.UserData dragOnlyUserData = new LgiGUIManager.UserData();
		dragOnlyUserData.bAcceptDrag = true;
		dragOnlyUserData.bTriggerClick = false;
		
		chatImage = LgiGUIManager.GetElement<iGUIImage>("Text0");
		chatImage.userData = dragOnlyUserData;
		
		splatImage = LgiGUIManager.GetElement<iGUIImage>("SplatImage");
		splatImage.userData = dragOnlyUserData;
		animatedImage = splatImage.getTextureAnimation("animation1");
		
		thisContainer = LgiGUIManager.GetElement<iGUIContainer>("TextParent");
		thisContainer.userData = dragOnlyUserData;

		// find the "Splat Animation Parent" object
		splatAnimationParent = GameObject.Find("SplatAnimationParent");
		// An early return leaves the textures, drag buffer and states null; Start and later calls
		// would then fail.
		if (splatAnimationParent == null)
		{
			return;
		}
		
		// find the "Chat Parent" object
		GameObject _chatParent = GameObject.Find("ChatParent");
		if (_chatParent == null)
		{
			return;
		}
		
		// load the chat textures
		loadedChatObjTextures = _chatParent.GetComponent<DmDataArray>().GetObjectsAsTexture();

		dragPositions = new Vector2[POS_COUNT];

		// construct states
		splatAnimateState = new SplatAnimateState( this );
		fadeInChatState = new FadeInChatState( this );
		idleState = new IdleState( this );
		fadeOutState = new FadeOutState( this );
		pausedState = new PausedState( this );
	}

	override public void Destroy()
	{
		onlyInstance = null;
		
		base.Destroy();
	}

	override public void Start()
	{
		base.Start();

		// Starts paused when pauseAtIndex is 0 or not yet set; SetCurrentLimitForChatObjs should
		// be called before Start.
		if (currentChatObjextIndex < pauseAtIndex)
		{
			SwapState(splatAnimateState);
		}
		else
		{
			SwapState(pausedState);
		}
	}
	#endregion
	
	#region Used by the states
	/// <summary>
	/// Fills every slot with the start point, so a drag of only a few events yields a delta
	/// measured from where the touch began.
	/// </summary>
	public void InitDragPositionArray(Vector2 startPos)
	{
		for (int i = 0; i < dragPositions.Length; i++)
		{
			dragPositions[i] = startPos;
		}
	}
	
	public void UpdateDragPositionArray(Vector2 newPos)
	{
		// Shifts the ring one step toward older samples, newest at index 0. It iterates from the
		// top so each slot copies its neighbour before that neighbour is overwritten.
		for (int i = dragPositions.Length - 1; i >= 0; i--)
		{
			if (i != 0)
			{
				dragPositions[i] = dragPositions[i-1];
			}
			else
			{
				dragPositions[0] = newPos;
			}
		}
	}
	
	public Vector2 DragPositionDelta()
	{
		// Delta from the oldest sample to the newest, spanning POS_COUNT - 1 drag events. With 10
		// samples that is nine events, so this is the total travel over the last nine moves, not a
		// per-frame speed.
		return dragPositions[0] - dragPositions[dragPositions.Length - 1];
	}
	
	public bool DragPositionExceedsThreshhold()
	{
		float dist = Vector2.Distance(dragPositions[0], dragPositions[dragPositions.Length - 1]);
		return dist > FLICK_THRESHOLD;
	}
	
	public void InitNextChatDialogue()
	{
		// Does nothing when textures failed to load or the index is past the end, leaving the
		// previous bubble's layout in place.
		if (loadedChatObjTextures != null && loadedChatObjTextures.Length > currentChatObjextIndex)
		{
			chatImage.image = loadedChatObjTextures[currentChatObjextIndex];
			
			// texture name should be in the following format:
			// XXXXX#YYYYY#PPPP#PPPP#SSSS#SSSS
			// X - Root name
			// Y - Splat Animation Root name
			// P - Text Pos x and y
			// S - Splat Size x and y
			string[] _nameParts = chatImage.image.name.Split('#');
			
			// save off the current chat position
			currentTextPosition = new Vector2((float)Convert.ToDouble(_nameParts[2], System.Globalization.CultureInfo.InvariantCulture), (float)Convert.ToDouble(_nameParts[3], System.Globalization.CultureInfo.InvariantCulture));
			
			// taper some positions for ipads
			if( LgCore.GetiGeneration() == LgCore.iGeneration.iPad_iPad2 ||
			    LgCore.GetiGeneration() == LgCore.iGeneration.iPad3 ||
			    LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes)
			{
				// Positions are screen fractions; the 0.5 split moves upper bubbles down and lower
				// ones up by 5.5% of screen height.
				if( currentTextPosition.y >= 0.5f )
				{
					// above the top line
					currentTextPosition.y -= 0.055f;
				}
				else
				{
					// below the bottom line
					currentTextPosition.y += 0.055f;
				}
			}
			
			// splat dmensions
			Vector2 _splatDimensions = new Vector2((float)Convert.ToDouble(_nameParts[4], System.Globalization.CultureInfo.InvariantCulture), (float)Convert.ToDouble(_nameParts[5], System.Globalization.CultureInfo.InvariantCulture));
			
			// if the sizes are between 0 - 1.0 then they are percentages
			// turn into real values based on screen width
			if (_splatDimensions.x <= 1.0f)
			{
				_splatDimensions.x = Screen.width * _splatDimensions.x;
			}
			
			if (_splatDimensions.y <= 1.0f)
			{
				_splatDimensions.y = Screen.width * _splatDimensions.y;
			}
			
			// get the splat animation name
			string _splatAnimationRootName = SPLAT_PREFIX + _nameParts[1];
			
			// find the array on the parent called the same thing as the texture name
			animatedImage.images = LgBaseClass.FindChildObject(splatAnimationParent, _splatAnimationRootName, true).GetComponent<DmDataArray>().getObjectsAsTextureList();
			// Assumes the named splat data holds at least one frame.
			splatImage.image = animatedImage.images[0];
			
			// update the text container
			Rect r = new Rect(currentTextPosition.x * Screen.width - _splatDimensions.x * 0.5f,
			                  currentTextPosition.y * Screen.height - _splatDimensions.y * 0.5f,
			                  _splatDimensions.x, _splatDimensions.y );
			thisContainer.setPositionAndSize(r);
			thisContainer.refreshRect();
			
			// set the splat image to the proper size
			splatImage.setWidth(_splatDimensions.x);
			splatImage.setHeight(_splatDimensions.y);
			
			// xIphone 5 fix: need to reset the position and refresh the rect
			// even though nothing is changing.  The splat image rect gets set wrong
			// somehow
			splatImage.setPosition(new Vector2(0.5f, 0.5f));
			splatImage.refreshRect();
			
			// set the chat image to the proper size
			// it may have been hidden with the previous dlg obj
			chatImage.setWidth(chatImage.image.width * screenRatioDifference.x);
			chatImage.setHeight(chatImage.image.height * screenRatioDifference.y);
			
			// xIphone 5 fix: need to reset the position and refresh the rect
			// even though nothing is changing.  The splat image rect gets set wrong
			// somehow
			chatImage.setPosition(new Vector2(0.5f, 0.5f));
			chatImage.refreshRect();
		}
	}
	
	public bool GetIsComplete()
	{
		return( chatFsmComplete );
	}
	
	public bool CheckIfSpecificObjectByNameIsFinished(string textObjectName)
	{
		bool bSpecificObjFinished = false;
		int dialogueIndex = 0;
		for(int i = 0; i < loadedChatObjTextures.Length; i++)
		{
			if(loadedChatObjTextures[i].name.Contains(textObjectName))
			{
				dialogueIndex = i;
				break;
			}
		}
		
		// When no name matches, dialogueIndex stays 0, so any name counts as finished once the
		// first bubble has gone.
		if(dialogueIndex < currentChatObjextIndex)
		{
			bSpecificObjFinished = true;
		}
		return bSpecificObjFinished;
	}
	
	public void ToggleNeedInvoke(bool toggleNeedInvoke)
	{
		needInvokeToAdvance = toggleNeedInvoke;
	}
	
	public void Advance(bool toggleNeedInvoke)
	{
		needInvokeToAdvance = toggleNeedInvoke;
		// Matches on the state's type name; from any other state only the flag changes.
		if(CurrentState.ToString().Contains("PausedState"))
		{
			SwapState(splatAnimateState);
		}
	}
	
	public void SetCurrentLimitForChatObjs(int pauseAtIndex)
	{
		this.pauseAtIndex = pauseAtIndex;
	}
	
	public void NotifyDialogueComplete()
	{
		if(dialogueIndexAction != null)
		{
			dialogueIndexAction();
		}
	}
	
	public void NotifyChatComplete()
	{
		if(chatObjectFinishedAction != null)
		{
			chatObjectFinishedAction();
		}
	}
	#endregion
	
	#region Inner class SplatAnimateState
	class SplatAnimateState : LgFsmState
	{
		protected DmChatObjectsFsm mainFsm;
		
		private float		deltaTime;
		private float 		animationTime;
		float 				timeToAnimate;
		
		public SplatAnimateState(LgFsm parent)
				: base(parent)
		{
			mainFsm = (DmChatObjectsFsm)parent;
		}

		public override void DoUpdate()
		{
			if (DmPanelMenuFsm.IsActive())
			{
				mainFsm.splatImage.opacity = 0.0f;
				return;
			}
			else
			{
				mainFsm.splatImage.opacity = 1.0f;
			}
			
			deltaTime += GetDeltaTime();
			
			animationTime += GetDeltaTime();
			
			// set the animated image
			mainFsm.splatImage.image = mainFsm.animatedImage.images[Mathf.FloorToInt(Mathf.Clamp((mainFsm.animatedImage.images.Count - 1) * animationTime, 0, mainFsm.animatedImage.images.Count - 1))];
			
			// once it's finished, just set the default image and move on
			if (animationTime >= timeToAnimate)
			{
				mainFsm.splatImage.image = mainFsm.animatedImage.images[mainFsm.animatedImage.images.Count - 1];
			
				SwapState(mainFsm.fadeInChatState);
			}
		}
		
		// click event - if we click the splat or the text, complete the splat animation
		// to the final state
		// happens when you feather through firstRun splats quickly - goes wonky
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool bRetVal = false;
			if (caller.name.Contains("-Text") || caller.name.Contains("Splat"))
			{
				// Makes FadeInChatState jump straight to idle on entry; ExitState there clears the
				// flag again.
				mainFsm.fadeInChatState.skip = true;
				SwapState(mainFsm.fadeInChatState);
				bRetVal = true;
			}
			return bRetVal;
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLogWarning("EnterState of SplatAnimateState in DmChatObjectsFsm");

			deltaTime = 0.0f;
			animationTime = 0.0f;
			
			mainFsm.InitNextChatDialogue();
			
			// If images.Count and framesPerSecond are both ints, this division truncates toward
			// zero; a result of 0 swaps to fade-in on the first update.
			timeToAnimate = mainFsm.animatedImage.images.Count / mainFsm.animatedImage.framesPerSecond;
			
			mainFsm.splatImage.opacity = 1.0f;
			mainFsm.splatImage.image = mainFsm.animatedImage.images[0];

			LgiGUIManager.onlyInstance.AddListener(this);
		}

		public override void ExitState()
		{
			LgBaseClass.DebugLogWarning("ExitState of SplatAnimateState in DmChatObjectsFsm");
			
			mainFsm.animatedImage.stop();
			mainFsm.splatImage.image = mainFsm.animatedImage.images[mainFsm.animatedImage.images.Count - 1];
			
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
	#endregion
	
	#region Inner class FadeInChatState
	class FadeInChatState : LgFsmState
	{
		protected DmChatObjectsFsm mainFsm;
		
		private float		deltaTime;
		public bool 		skip;
		
		public FadeInChatState(LgFsm parent)
				: base(parent)
		{
			mainFsm = (DmChatObjectsFsm)parent;
		}

		public override void DoUpdate()
		{
			if (DmPanelMenuFsm.IsActive())
			{
				mainFsm.splatImage.opacity = 0.0f;
				mainFsm.chatImage.opacity = 0.0f;
				return;
			}
			else
			{
				mainFsm.splatImage.opacity = 1.0f;
			}
			deltaTime += GetDeltaTime();
			
			float p = deltaTime / FADE_IN_TIME;
			
			mainFsm.chatImage.opacity = p;
			
			// when it's faded completely, swap to the idle state
			if (p >= 1.0f)
			{
				SwapState(mainFsm.idleState);
			}
		}
		
		// click event - if we click the splat or the text, complete the history fade in
		// to the final state
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool bRetVal = false;
			if (caller.name.Contains("-Text") || caller.name.Contains("Splat"))
			{
				SwapState(mainFsm.idleState);
				bRetVal = true;
			}
			return bRetVal;
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLogWarning("EnterState of FadeInChatState in DmChatObjectsFsm");
			// When the menu panel is open on entry, the listener is not added and the timer is not
			// reset, but DoUpdate still runs the fade later.
			if (DmPanelMenuFsm.IsActive())
			{
				mainFsm.splatImage.opacity = 0.0f;
				mainFsm.chatImage.opacity = 0.0f;
				return;
			}
			
			LgiGUIManager.onlyInstance.AddListener(this);

			deltaTime = 0.0f;
			
			mainFsm.FlickVector = Vector2.zero;
			
			// if we hit up on the splat during the animation to immediately pop the text up
			if (skip)
			{
				SwapState(mainFsm.idleState);
			}
		}

		public override void ExitState()
		{
			LgBaseClass.DebugLogWarning("ExitState of FadeInChatState in DmChatObjectsFsm");
			LgiGUIManager.onlyInstance.RemoveListener(this);
			
			skip = false;
			mainFsm.chatImage.opacity = 1.0f;
		}
	}
	#endregion
	
	#region Inner class IdleState
	class IdleState : LgFsmState
	{
		protected DmChatObjectsFsm mainFsm;
		
		private float	deltaTime;
		private float 	wasDraggingDelay;
		
		private bool 	clickedTextObject;
		private bool	dragging;
		
		private Vector2 currentDragPos;
		private Vector2 lastDragPos;
		private Vector2 iGUIScreenRatio;
		
		private bool 	flinging;
		
		public IdleState(LgFsm parent)
				: base(parent)
		{
			mainFsm = (DmChatObjectsFsm)parent;
		}

		public override void DoPhysicsUpdate()
		{
			wasDraggingDelay -= GetDeltaTime();
			
			if (DmPanelMenuFsm.IsActive())
			{
				mainFsm.chatImage.opacity = 0.0f;
				mainFsm.splatImage.opacity = 0.0f;
				return;
			}
			else
			{
				mainFsm.chatImage.opacity = 1.0f;
				mainFsm.splatImage.opacity = 1.0f;
			}
			deltaTime += GetDeltaTime();
			
			#region Chat Dialogue Flick

			Vector2 posDelta = new Vector2();
			if (flinging)
			{
				// While flinging, the step grows by 3% every physics tick and the edge clamps
				// below are skipped, so a fling always carries the bubble off screen.
				mainFsm.FlickVector *= FLICK_ACCELERATE;
				// FlickVector covers about nine drag events; dividing by POS_COUNT turns it into a
				// rough per-frame step. Negated because the step is later subtracted from the
				// position, so the bubble keeps moving in the flick direction.
				posDelta = -(mainFsm.FlickVector / (float)POS_COUNT);
			}
			else
			{
				// When not flinging, the leftover flick decays by 8% per tick, giving a short
				// glide after a slow release.
				mainFsm.FlickVector *= FLICK_DECELERATE;
				// Direct finger tracking wins only while the text is held and this frame's drag is
				// larger than the decaying glide step; otherwise the glide keeps moving the
				// bubble.
				if ((lastDragPos - currentDragPos).magnitude > (-mainFsm.FlickVector / (float)POS_COUNT).magnitude && clickedTextObject) // magnitude of this frame's drag is greater than that of the last frame
				{
					posDelta = lastDragPos - currentDragPos;
				}
				else
				{
					posDelta = -(mainFsm.FlickVector / (float)POS_COUNT);
				}
			}
			
			Vector2 currentPos = new Vector2(mainFsm.thisContainer.positionAndSize.x, 
											 mainFsm.thisContainer.positionAndSize.y);
			currentPos -= posDelta;
			
			// Snaps values within 2 pixels of zero to exactly zero, so small float drift near the
			// edge does not jitter.
			if (currentPos.x < 2.0f && currentPos.x > -2.0f)
			{
				currentPos.x = 0.0f;
			}
			
			if (currentPos.y < 2.0f && currentPos.y > -2.0f)
			{
				currentPos.y = 0.0f;
			}
			
			// Each axis can add at most one to this count. A flung bubble is off screen once it is
			// past half its size on either axis; otherwise it takes both x and y at once. When not
			// flinging, the clamps hold the position on the limit, so the strict comparisons below
			// fail on later ticks.
			int coverOppositeScreenCount = 0;
			// check if left of the current position is off screen, prevent from going off
			if (currentPos.x < -(mainFsm.thisContainer.positionAndSize.width / 2.0f))
			{
				if (!flinging)
				{
					currentPos.x = -(mainFsm.thisContainer.positionAndSize.width / 2.0f);
				}
				coverOppositeScreenCount++;
			}
			
			// check if right of the current position is off screen, prevent from going off
			if (currentPos.x > Screen.width - (mainFsm.thisContainer.positionAndSize.width / 2.0f))
			{
				if (!flinging)
				{
					currentPos.x = Screen.width - (mainFsm.thisContainer.positionAndSize.width / 2.0f);
				}
				coverOppositeScreenCount++;
			}
			
			// check if top of the current position is off screen, prevent from going off
			if (currentPos.y < -(mainFsm.thisContainer.positionAndSize.height / 2.0f))
			{
				if (!flinging)
				{
					currentPos.y = -(mainFsm.thisContainer.positionAndSize.height / 2.0f);
				}
				coverOppositeScreenCount++;
			}
			
			// check if bottom of the current position is off screen, prevent from going off
			if (currentPos.y > Screen.height - (mainFsm.thisContainer.positionAndSize.height / 2.0f))
			{
				if (!flinging)
				{
					currentPos.y = Screen.height - (mainFsm.thisContainer.positionAndSize.height / 2.0f);
				}
				coverOppositeScreenCount++;
			}
			
			// we're off screen, swap to the next state
			if (coverOppositeScreenCount >= 2 || (flinging && coverOppositeScreenCount > 0))
			{
				SwapState(mainFsm.fadeOutState);
			}
			
			mainFsm.thisContainer.setPosition(currentPos);


			#endregion
		}
		
		public override void DoDragging(Vector2 deltaPos, Vector2 screenPos)
		{
			if (clickedTextObject)
			{
				lastDragPos = currentDragPos;
				// Drag input has y measured from the bottom; it is flipped to GUI space, where y
				// grows downward.
				screenPos.y = 1.0f - screenPos.y;
				currentDragPos = new Vector2(screenPos.x * Screen.width, screenPos.y * Screen.height);
				mainFsm.UpdateDragPositionArray(currentDragPos);
				wasDraggingDelay = 0.25f;
			}
		}
		
		public override void DoDragBegin(Vector2 screenPos)
		{
			LgBaseClass.DebugLogWarning("DoDragBegin");
			Vector2 vec;
			vec = new Vector2();
			// Hit tests use the scaled GUI size, but drag positions use Screen size, so both must
			// match for drags to line up with the container rect.
			vec.x = LgiGUIManager.GetScreenScaledWidth() * screenPos.x;
			vec.y = LgiGUIManager.GetScreenScaledHeight() * (1.0f - screenPos.y);
			
			if (mainFsm.thisContainer.rect.Contains(vec))
			{
				clickedTextObject = true;

				lastDragPos = vec;
				currentDragPos = vec;
				
				mainFsm.InitDragPositionArray(vec);
			}
		}
		
		public override void DoDragEnd(Vector2 screenPos)
		{
			clickedTextObject = false;
			// Must be read before FlickVector is set, since both use the same sample ring; the
			// threshold is in pixels over the whole ring span.
			if (mainFsm.DragPositionExceedsThreshhold())
			{
				flinging = true;
			}
			mainFsm.FlickVector = mainFsm.DragPositionDelta();
		}
		
		public override bool DoClick(Vector2 screenPos)
		{
			LgBaseClass.DebugLogWarning("DoClick");
			
			bool	bHitTextObject = false;
			Vector2 vec;
			vec = new Vector2();
			vec.x = LgiGUIManager.GetScreenScaledWidth() * screenPos.x;
			vec.y = LgiGUIManager.GetScreenScaledHeight() * (1.0f - screenPos.y);
			
			if (mainFsm.thisContainer.rect.Contains(vec))
			{
				bHitTextObject = true;
				// wasDraggingDelay is reset to 0.25 s on every drag event and counts down each
				// physics tick, so the release at the end of a drag is not taken as a tap to
				// dismiss.
				if (wasDraggingDelay < 0.0f)
				{
					mainFsm.SwapState(mainFsm.fadeOutState, true);
				}
			}
			return bHitTextObject;
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLogWarning("EnterState of IdleState in DmChatObjectsFsm");
			
			deltaTime = 0.0f;
			
			clickedTextObject = false;
			flinging = false;

			LgInputManager.onlyInstance.AddListener(this);
		}

		public override void ExitState()
		{
			LgBaseClass.DebugLogWarning("ExitState of IdleState in DmChatObjectsFsm");
			LgInputManager.onlyInstance.RemoveListener(this);
		}
	}
	#endregion
	
	#region Inner class FadeOutState
	class FadeOutState : LgFsmState
	{
		protected DmChatObjectsFsm mainFsm;
		
		private float		deltaTime;
		
		public FadeOutState(LgFsm parent)
				: base(parent)
		{
			mainFsm = (DmChatObjectsFsm)parent;
		}

		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLogWarning("EnterState of FadeOutState in DmChatObjectsFsm");

			deltaTime = 0.0f;
			mainFsm.chatImage.opacity = 0.0f;
			mainFsm.splatImage.opacity = 0.0f;
			// The index advances before the completion checks, so pauseAtIndex means "stop after
			// this many bubbles".
			mainFsm.currentChatObjextIndex++;
			
			// we played through all the chats, stop the DmChatObjectsFsm
			if (mainFsm.currentChatObjextIndex >= mainFsm.loadedChatObjTextures.Length)
			{
				mainFsm.NotifyChatComplete();
				// Every path into PausedState leaves pauseAtIndex reporting to
				// PausedState.DoUpdate, which fires again on every frame while the index equals
				// the limit, so dialogueIndexAction handlers must tolerate repeat calls.
				if(mainFsm.currentChatObjextIndex == mainFsm.pauseAtIndex)
				{
					mainFsm.NotifyDialogueComplete();
				}
				mainFsm.chatFsmComplete = true;
				SwapState(mainFsm.pausedState);
			}
			else if(!mainFsm.needInvokeToAdvance)
			{
				if(mainFsm.currentChatObjextIndex == mainFsm.pauseAtIndex)
				{
					mainFsm.NotifyDialogueComplete();
				}
				if(mainFsm.currentChatObjextIndex >= mainFsm.pauseAtIndex)
				{
					// if we've just played the pauseAtIndex Chat, go to paused state
					SwapState(mainFsm.pausedState);
				}
				else
				{
					SwapState(mainFsm.splatAnimateState);
				}
			}
			else if(mainFsm.needInvokeToAdvance)
			{
				SwapState(mainFsm.pausedState);
			}
		}

		public override void ExitState()
		{
			LgBaseClass.DebugLogWarning("ExitState of FadeOutState in DmChatObjectsFsm");
			
		}
	}
	#endregion
	
	#region Inner class PausedState
	class PausedState : LgFsmState
	{
		protected DmChatObjectsFsm mainFsm;
		
		private float		deltaTime;
		
		public PausedState(LgFsm parent)
				: base(parent)
		{
			mainFsm = (DmChatObjectsFsm)parent;
		}

		public override void DoUpdate()
		{
			deltaTime += GetDeltaTime();
			
			if(mainFsm.currentChatObjextIndex == mainFsm.pauseAtIndex)
			{
				mainFsm.NotifyDialogueComplete();
			}
			// After the last bubble the machine stays paused for good; Advance would re-enter the
			// splat state past the end of the data.
			if(mainFsm.chatFsmComplete)
			{
				// do nothing, we are waiting for a user input to call the disable fsm function)
			}
			else if(!mainFsm.needInvokeToAdvance)
			{
				if(mainFsm.currentChatObjextIndex < mainFsm.pauseAtIndex)
				{
					SwapState(mainFsm.splatAnimateState);
				}
			}
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLogWarning("EnterState of PausedState in DmChatObjectsFsm");
			
			deltaTime = 0.0f;
		}

		public override void ExitState()
		{
			LgBaseClass.DebugLogWarning("ExitState of PausedState in DmChatObjectsFsm");
			
		}
	}
	#endregion
}
#endregion

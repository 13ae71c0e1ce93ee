using System.Collections.Generic;
using UnityEngine;
using EvbeNia.FsmManagement;
using EvbeNia;

/// <summary>
/// The touch manager fsm.  This class handles the interval between two touches, so you can get things like swipe decline.
/// </summary>
public class SwTouchManagerFsm : LgFsm 
{
	private DetectingTouchesState detectingState;
	
	private List<SwTouchTracker> trackers;
	private Dictionary<int, SwTouchTracker> trackerLookup;

	private Vector2 lastMousePos;
	
	private int fingerId;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="SwTouchManagerFsm"/> class.
	/// </summary>
	public SwTouchManagerFsm() : base("SWTouchManagerFsm")
	{
		// Built once here and reused; Start swaps back to this same state each time, so its
		// EnterState clears both tracker collections.
		detectingState = new DetectingTouchesState(this);
		trackers = new List<SwTouchTracker>();
		trackerLookup = new Dictionary<int, SwTouchTracker>();
	}
	
	/// <summary>
	/// Start Touch Manager
	/// </summary>
	public override void Start()
	{
		base.Start();
		
		SwapState(detectingState);
	}
	
	/// <summary>
	/// Stop Touch Manager
	/// </summary>
	public override void Stop()
	{
		base.Stop();
	}

	/// <summary>
	/// Given a touch, spin up a touch tracker for it.
	/// </summary>
	/// <param name="newTouch"></param>
	void BeginTracking(SwSimTouch newTouch)
	{
		// The tracker's constructor already runs Update on this first touch, so a touched object
		// can get DoTouchDragBegin before the tracker is even added to the list.
		SwTouchTracker newTracker = new SwTouchTracker(newTouch);
		
		trackers.Add(newTracker);
		
		//Go map this thing to its finger id.
		if (trackerLookup.ContainsKey(newTouch.fingerId))
		{
			trackerLookup[newTouch.fingerId] = newTracker;
		}
		else
		{
			trackerLookup.Add(newTouch.fingerId, newTracker);
		}
		
	}
	
	/// <summary>
	/// Remove a given touch tracker.
	/// </summary>
	/// <param name="oldTracker"></param>
	void EndTracking(SwTouchTracker oldTracker)
	{
		//boost the tracker across all the thresholds.
		oldTracker.End();
		
		trackers.Remove(oldTracker);
		
		// Removal goes by fingerId, so if a later tracker has replaced this one in the lookup,
		// that newer entry is dropped too.
		trackerLookup.Remove(oldTracker.fingerId);
	}
	
	
	/// <summary>
	/// This state processes every touch that Unity hands it.  These are real concrete touches,
	/// and they are in the queue for one frame.  We mirror them with our SwSimTouch class, which
	/// gives us some more to play with for tracking, such as intervals between touches and coping
	/// with multiple fingers that are touching it at the same time.
	/// </summary>
	private class DetectingTouchesState : LgFsmState
	{
		private SwTouchManagerFsm mainFsm;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DetectingTouchesState"/> class.
		/// </summary>
		/// <param name="parent">
		/// A <see cref="LgFsm"/>
		/// </param>
		public DetectingTouchesState(LgFsm parent): base(parent)
		{
			mainFsm = (SwTouchManagerFsm)parent;
		}
		
		/// <summary>
		/// OnEnter, clean scorched earth, as it were.
		/// </summary>
		public override void EnterState ()
		{
			mainFsm.trackers.Clear();
			mainFsm.trackerLookup.Clear();
		}
		
		/// <summary>
		/// Given a touch, process it by creating a SwSimTouch based on it,
		/// </summary>
		/// <param name="thisTouch">
		/// A <see cref="SwSimTouch"/>
		/// </param>
		public void ProcessTouch(SwSimTouch thisTouch)
		{
			//if new finger, new tracker - otherwise Update the relevant Finger.
			if(mainFsm.trackerLookup.ContainsKey(thisTouch.fingerId))
			{
				// Touches are polled in the physics update, so the frame's delta time, not the
				// touch's own deltaTime, feeds totalTime.
				mainFsm.trackerLookup[thisTouch.fingerId].Update(thisTouch, GetDeltaTime());
			}
			else
			{
				mainFsm.BeginTracking(thisTouch);
			}
		}
		
		/// <summary>
		/// Physics update.
		/// </summary>
		public override void DoPhysicsUpdate ()
		{
			//clean all trackers
			foreach(SwTouchTracker theTracker in mainFsm.trackers)
			{
				// Every tracker is marked not dirty first; only trackers whose finger appears in
				// this poll get marked dirty again by Update.
				theTracker.Clean();	
			}
			
			// Main Touch Processing

			//iterate over the touches in this frame, and make a new touch tracker for each one
			foreach(Touch newTouch in Input.touches)
			{
				ProcessTouch(new SwSimTouch(newTouch));
			}
			
			//prune any dead ends
			List<SwTouchTracker> pruneList = new List<SwTouchTracker>();
			// Pruning goes through a separate list because EndTracking removes from trackers, and
			// changing a List inside foreach over it throws.
			foreach(SwTouchTracker theTracker in mainFsm.trackers)
			{
				// A tracker is ended only when its finger is absent from Input.touches, so a touch
				// in the Ended phase still updates it one last time.
				if(!theTracker.isDirty)
				{
					pruneList.Add(theTracker);	
				}
			}
			
			foreach(SwTouchTracker deadTracker in pruneList)
			{
				mainFsm.EndTracking(deadTracker);	
			}
		}
		
		/// <summary>
		/// Cleanup 
		/// </summary>
		public override void ExitState()
		{
			
		}
	}
	
	
}

//saner version of a unity TOUCH.
/// <summary>
/// sander version of a unity touch.
/// </summary>
public struct SwSimTouch
{
	public readonly int fingerId;
	public readonly Vector2 position;
	public readonly Vector2 deltaPosition;
	public readonly float deltaTime;
	public readonly int tapCount;
	public readonly TouchPhase phase;
	
	public SwSimTouch(Touch realTouch)
	{
		fingerId = realTouch.fingerId;
		position = realTouch.position;
		deltaPosition = realTouch.deltaPosition;
		deltaTime = realTouch.deltaTime;
		tapCount = realTouch.tapCount;
		phase = realTouch.phase;
	}
	
	public SwSimTouch(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, int tapCount = 1, TouchPhase phase = TouchPhase.Began)
	{
		this.fingerId = fingerId;
		this.position = position;
		this.deltaPosition = deltaPosition;
		this.deltaTime = deltaTime;
		this.tapCount = tapCount;
		this.phase = phase;
	}	
}

/// <summary>
/// A touch tracker tracks the state of a given finger.  As a touch progresses, it checks
/// to see if it bumps any interesting touch-driven objects (buttons, dpads, dic) and triggers
/// them if appropriate.
/// </summary>
public class SwTouchTracker
{
	//////
	////// Deceleration stuff
	//////
	/// <summary>
	/// How long do we retain position history for?
	/// </summary>
	private const float DURATION_TO_STORE_HISTORY = .10f;	//.1 sec
	
	/// <summary>
	/// A wrapper for the state of the finger
	/// </summary>
	public int fingerId;
	/// <summary>
	/// Our relevant data about this touch.
	/// </summary>
	public SwSimTouch touchData;
	/// <summary>
	/// Is this finger still touching the screen?
	/// </summary>
	public bool isDirty;
	/// <summary>
	/// How long have we been touching the screen?
	/// </summary>
	public float totalTime;
	/// <summary>
	/// The first touch object that initialized this tracker.
	/// </summary>
	public SwSimTouch firstTouch;
	
	private Queue<Vector2> positionHistory;
	private int numHistPositions;
	
	private SwTouchable myTouchedObject;
	private bool hasTouchedObject;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="T:SwTouchTracker"/> class.
	/// </summary>
	/// <param name="firstTouch">
	/// A <see cref="SwSimTouch"/>
	/// </param>
	public SwTouchTracker(SwSimTouch firstTouch)
	{
		fingerId = firstTouch.fingerId;
		this.firstTouch = firstTouch;
		
		touchData = firstTouch;
		
		positionHistory = new Queue<Vector2>();
		// With a fixed step of 0.02 this gives 0.10 / 0.02 = 5, but float rounding can truncate it
		// to 4; a fixed step above 0.10 gives 0 and history is never kept.
		numHistPositions = (int)(DURATION_TO_STORE_HISTORY / Time.fixedDeltaTime);	//4 when fixed at .02

		// Begin must run before Update, since Update may link and start dragging an object
		// straight away.
		Begin();
		
		Update(firstTouch, 0);

	}
	
	/// <summary>
	/// Given the finger's position history, calculate its velocity.
	/// Get the velocity of the finger at release.
	/// </summary>
	/// <returns>
	/// A <see cref="Vector2"/>
	/// </returns>
	public Vector2 ReleaseVelocity()
	{
		Vector2 velocity;
		
		// With fewer than two stored positions there is no direction to take, so the last
		// per-frame delta stands in as velocity.
		if(positionHistory.Count < 2)
		{
			velocity = touchData.deltaPosition;
		}
		else
		{
			Vector2[] positionHistArr = positionHistory.ToArray();
			
			// Speed is the whole span divided by the number of samples, not intervals: with 4
			// samples 30 pixels apart, (90 / 4) gives 22.5 per sample rather than 30.
			float speed = ((positionHistArr[positionHistArr.Length -1] - positionHistArr[0])/positionHistArr.Length).magnitude;
			// Direction comes only from the last two samples, so a late turn sets the heading
			// while the size still reflects the whole history.
			Vector2 direction = (positionHistArr[positionHistArr.Length -1] - positionHistArr[positionHistArr.Length - 2]).normalized;
			
			velocity = speed * direction;
		}
		
		return velocity;
	}
	
	/// <summary>
	/// Given a touch and a timing pair, update this tracker's state.
	/// </summary>
	/// <param name="latestTouch">
	/// A <see cref="SwSimTouch"/>
	/// </param>
	/// <param name="deltaTime">
	/// A <see cref="System.Single"/>
	/// </param>
	public void Update(SwSimTouch latestTouch, float deltaTime)
	{
		//only add direction change
		if(touchData.position != latestTouch.position)
		{
			positionHistory.Enqueue(latestTouch.position);
			if(positionHistory.Count > numHistPositions)
			{
				positionHistory.Dequeue();	
			}
		}
		
		touchData = latestTouch;
		
		isDirty = true;
		totalTime+=deltaTime;
		
		// Once an object is linked, no more raycasts happen for this finger; the object keeps
		// receiving drag events until End or HaltObjectDrag.
		if(myTouchedObject == null)
		{
			RaycastHit hit;
	        Ray ray = Camera.main.ScreenPointToRay (latestTouch.position);
			if(Physics.Raycast (ray, out hit))
			{
				SwTouchLinkerMB theTouchLink;
								
				// The linker is looked for on the parent first and on the hit transform only as a
				// fallback, so a linker on the parent takes priority over one on the child.
				if(hit.transform.parent == null)
					theTouchLink = hit.transform.GetComponent<SwTouchLinkerMB>();
				else
				{
					theTouchLink = hit.transform.parent.GetComponent<SwTouchLinkerMB>();
					if(theTouchLink == null)
					{
						theTouchLink = hit.transform.GetComponent<SwTouchLinkerMB>();
					}
				}
							
				if(theTouchLink != null)
				{			
					myTouchedObject = theTouchLink.myTouchableObject.LinkTouchTracker(this);
					myTouchedObject.DoTouchDragBegin();
				}
			}
		}
		else
		{
			myTouchedObject.DoTouchDragging();			
		}
	}
	
	/// <summary>
	/// This should only be called for cleaning up REPEATED touches
	/// </summary>
	public void Clean()
	{
		isDirty = false;
	}
	
	/// <summary>
	/// Begin is called once when the tracker first arrives, so poke any novel data structures
	/// </summary>
	public void Begin()
	{
	}
	
	/// <summary>
	/// Abort any action you are taking - that amounts to just ignoring it, not a descril.
	/// </summary>
	public void HaltObjectDrag()
	{
		// Unlike End, this unlinks without DoTouchDragEnd, so the object gets no end event.
		if(myTouchedObject != null)
		{
			myTouchedObject.UnlinkTouchTracker();
			myTouchedObject = null;
		}
	}
	
	/// <summary>
	/// If you are carrying a touched object, end it and unlink it.
	/// </summary>
	public void End()
	{
		if(myTouchedObject != null)
		{
			myTouchedObject.DoTouchDragEnd();
			myTouchedObject.UnlinkTouchTracker();
			myTouchedObject = null;
		}
	}
}

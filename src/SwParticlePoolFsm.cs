/*
 * Pools copies of a particle effect and lends them out on request. SwParticleInstance wraps one
 * effect object and all its child particle systems; the pool keeps idle instances deactivated in a
 * stack and playing ones in a list ordered by when they were last handed out. Callers get a ticket
 * for a continuous or timed effect, or fire a one-off effect; when the stack is empty the oldest
 * playing instance is taken over, and a ticket that loses its instance is refilled later.
 * RunningState ticks lifetimes, recycles finished one-shot effects and switches to the null state
 * once nothing is in use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EvbeNia;
using EvbeNia.FsmManagement;

public class SwParticleInstance
{
	public SwParticleInstance(GameObject myGameObject)
	{
		particleObject = myGameObject;
		// Collects every ParticleSystem under the object once; Play, Stop and StillEmitting all
		// act on this array.
		particles = particleObject.GetComponentsInChildren<ParticleSystem>();
	}
	
	public void SetParentAndPosition(Transform parentTransform, Vector3 localPosition)
	{
		particleObject.transform.parent = parentTransform;
		particleObject.transform.localPosition = localPosition;
	}
	
	public void SetWorldPosition(Vector3 worldPosition)
	{
		particleObject.transform.position = worldPosition;
	}
	
	/// <summary>
	/// IsAlive(false) checks each system on its own, without its children; the instance counts as
	/// emitting while any one of them is alive.
	/// </summary>
	public bool StillEmitting()
	{
		foreach (ParticleSystem particle in particles)
		{
			if (particle.IsAlive(false))
			{
				return true;
			}
		}
		return false;
	}
	
	public void Play()
	{
		// isActive tracks whether playback was requested, not whether particles remain; the pool's
		// update also clears it directly when it stops emission without clearing.
		isActive = true;
		foreach (ParticleSystem particle in particles)
		{
			particle.Play();
		}
	}
	
	public void Stop()
	{
		isActive = false;
		foreach (ParticleSystem particle in particles)
		{
			// Clear removes particles already emitted, so Stop ends the effect at once rather than
			// letting it fade.
			particle.Stop();
			particle.Clear();
		}
	}
	
	public ParticleSystem[] GetParticles()
	{
		return particles;
	}
	
	public GameObject GetGameObject()
	{
		return particleObject;
	}
	
	public bool isActive;
	public float timeAlive;
	
	private GameObject particleObject;
	private ParticleSystem[] particles;
}
	
public class SwParticlePoolFsm : LgFsm
{
	public class SwParticleTicket : ISwParticleTicket
	{
		/// <summary>
		/// A duration of zero means the ticket never expires and stays active until ReturnTicket;
		/// any other value counts down in RunningState.
		/// </summary>
		public SwParticleTicket(SwParticlePoolFsm pool, Transform anchorTransform, Vector3 position, float duration)
		{
			this.anchorTransform = anchorTransform;
			this.position = position;
			myPool = pool;
			attachedParticle = null;
			remainingLife = duration;
			if (remainingLife == 0)
			{
				hasLifeSpan = false;
			}
			else
			{
				hasLifeSpan = true;
			}
		}
		
		/// <summary>
		/// Drops only the reference; the instance stays in the pool's active list and the caller
		/// handles it, as PlayParticleAtPosition and GiveTicketInUseParticle do.
		/// </summary>
		public void TakeParticle()
		{
			if (attachedParticle == null)
			{
				LgBaseClass.DebugAssert(false, "Attempting to Remove a particle from a ticket that has no attached particle");
			}
			
			// do nothing with the particle, since its on the active list, we just need to remove
			// the reference
			attachedParticle = null;
		}
		
		/// <summary>
		/// Always true here, so GiveTicketInUseParticle takes over an attached instance only when
		/// told to take from visible tickets.
		/// </summary>
		public bool IsVisible()
		{
			return true;
		}
		
		public void GiveParticle(SwParticleInstance particle)
		{
			if (attachedParticle != null)
			{
				LgBaseClass.DebugAssert(false, "Attempting to Add a particle to a ticket that already has attached particle");
			}
			
			attachedParticle = particle;
			// With an anchor the instance is parented to it and position is local to the anchor;
			// without one it is placed in world space and keeps its current parent.
			if (anchorTransform != null)
			{
				attachedParticle.SetParentAndPosition(anchorTransform, position);
			}
			else
			{
				attachedParticle.SetWorldPosition(position);	
			}
		}
		
		public void ReturnTicket()
		{
			myPool.ReturnTicket(this);
		}
		
		/// <summary>
		/// Both accessors read through the attached instance, so they need one to be attached.
		/// </summary>
		public ParticleSystem[] GetParticles()
		{
			return attachedParticle.GetParticles();
		}

		public GameObject GetGameObject()
		{
			return attachedParticle.GetGameObject();
		}

		public float remainingLife;
		public bool hasLifeSpan;
		public SwParticleInstance attachedParticle;
		public SwParticlePoolFsm myPool;
		private Transform anchorTransform;
		private Vector3 position;
	}

	class RunningState : LgFsmState
	{
		public RunningState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwParticlePoolFsm)parent;
		}
		
		public override void DoUpdate()
		{

			// Walks backwards because ReturnTicket removes the ticket from this list during the
			// loop.
			for (int i = mainFsm.activeTickets.Count - 1; i >= 0 ; --i)
			{
				if (mainFsm.activeTickets[i].hasLifeSpan)
				{
					mainFsm.activeTickets[i].remainingLife -= GetDeltaTime();

					if (mainFsm.activeTickets[i].attachedParticle != null)
					{
						// when our lifespan gets close to expiring we want to stop the particle
						if (mainFsm.activeTickets[i].remainingLife - mainFsm.activeTickets[i].myPool.maxLifeTime <= 0)
						{
							if (mainFsm.activeTickets[i].attachedParticle.isActive)
							{
								mainFsm.activeTickets[i].attachedParticle.isActive = false;
								foreach (ParticleSystem particle in mainFsm.activeTickets[i].attachedParticle.GetParticles())
								{
									particle.Stop();
								}
							}
						}
						else
						{
							// Restarts a held instance whose isActive is false, for example one
							// taken over from a ticket that had already stopped its emission.
							if (!mainFsm.activeTickets[i].attachedParticle.isActive)
							{
								mainFsm.activeTickets[i].attachedParticle.Play();
							}
						}
					}

					// An expired ticket returns its own instance to the stack and leaves
					// activeTickets.
					if (mainFsm.activeTickets[i].remainingLife <= 0)
					{
						mainFsm.activeTickets[i].ReturnTicket();
					}
				}				
			}

			// Runs the recycle pass every recycleTime seconds; subtracting rather than zeroing
			// keeps the leftover time, so 0.3 seconds gives one pass and carries 0.05 forward.
			checkTime += GetDeltaTime();
			if (checkTime > mainFsm.recycleTime)
			{
				// Only when no template system loops; finished instances with no ticket, such as
				// those from PlayParticleAtPosition, go back to the stack.
				if (mainFsm.allOneShot)
				{
					for (int i = mainFsm.activeParticles.Count - 1; i >= 0 ; --i)
					{
						if (!mainFsm.activeParticles[i].StillEmitting() && mainFsm.FindAttachedTicket(mainFsm.activeParticles[i]) == null)
						{
							mainFsm.ReturnParticleToAvailablePool(mainFsm.activeParticles[i]);
						}
					}
				}
				checkTime -= mainFsm.recycleTime;
			}
			
			// Refills tickets left without an instance after another request took theirs. The flag
			// is cleared first and set again if a ticket still gets nothing, so the refill retries
			// on the next update.
			if (mainFsm.particleNeeded)
			{
				mainFsm.particleNeeded = false;
				List<SwParticlePoolFsm.SwParticleTicket> tempList = new List<SwParticlePoolFsm.SwParticleTicket>();
				foreach(SwParticlePoolFsm.SwParticleTicket ticket in mainFsm.activeTickets)
				{
					if (ticket.attachedParticle == null)
					{
						tempList.Add(ticket);
					}
				}
				
				for (int i = tempList.Count - 1; i >= 0 ; --i)
				{
					if (mainFsm.availableParticles.Count > 0 )
					{
						mainFsm.GiveTicketAvailableParticle(tempList[i]);
					}
					else
					{
						// Takes over the oldest playing instance only when share is true, since
						// GiveTicketInUseParticle hands over nothing otherwise while IsVisible
						// returns true.
						mainFsm.GiveTicketInUseParticle(tempList[i], mainFsm.share);
						if (tempList[i].attachedParticle == null)
						{
							mainFsm.particleNeeded = true;
						}
					}
				}
			}
			
			// With nothing in use the machine enters the null state; GrantTicket and
			// PlayParticleAtPosition switch it back to runningState.
			if(mainFsm.activeTickets.Count == 0 && mainFsm.activeParticles.Count == 0)
			{
				mainFsm.SwapState(null);
			}
		}
		
		public override void EnterState()
		{
			checkTime = 0f;
		}
		
		public override void ExitState()
		{
		
		}
		
		protected SwParticlePoolFsm mainFsm;
		private float checkTime;
	}
	private const float CHECK_COMPLETED_FREQUENCY = 0.25f;	
	
	public SwParticlePoolFsm(string name) : base(name)
	{
		runningState = new RunningState(this);
		availableParticles = new Stack<SwParticleInstance>();
		activeParticles = new List<SwParticleInstance>();
		activeTickets = new List<SwParticleTicket>();
	}

	/// <summary>
	/// Needs a scene object named parentObject whose first child is the template effect. The
	/// template itself becomes the first pooled instance and maxParticles minus one copies are
	/// made, so 4 gives the template plus 3 clones. share decides whether refills may take over
	/// instances already held by tickets.
	/// </summary>
	public void Start(string parentObject, int maxParticles, bool share)
	{
		base.Start();
		this.share = share;
		parentGameObject = LgBaseClass.FindGameObject(parentObject);

		// get the template particle GameObject
     	GameObject particleObject = parentGameObject.transform.GetChild(0).gameObject;
	
		availableParticles = new Stack<SwParticleInstance>();
     	
     	PushToAvailable(new SwParticleInstance(particleObject));
     	// allOneShot and maxLifeTime come from the template alone; the clones copy its settings.
     	allOneShot = true;
     	maxLifeTime = 0f;
     	foreach(ParticleSystem system in particleObject.GetComponentsInChildren<ParticleSystem>())
     	{
     		if (system.loop)
     		{
     			allOneShot = false;
     		}
     		if (system.startLifetime > maxLifeTime)
     		{	
     			maxLifeTime = system.startLifetime;
     		}
     	}
     	
     	for (int i = 1; i < maxParticles; i++)
     	{
     		GameObject childObject = (GameObject)GameObject.Instantiate(particleObject);
    		
     		PushToAvailable(new SwParticleInstance(childObject));
     		// Clones sit under the same parent at its origin, where returned instances are also
     		// placed.
     		childObject.transform.parent = parentGameObject.transform;
     		childObject.transform.localPosition = Vector3.zero;
     	}
     	// The pool idles in the null state until the first request.
     	SwapState(null);
	}
	
	/// <summary>
	/// Stops and clears each playing instance but leaves it in the active list, with its ticket in
	/// place.
	/// </summary>
	public override void Stop()
	{
		foreach (SwParticleInstance childInstance in activeParticles)
		{
			childInstance.Stop();;
		}
	}
	
	/// <summary>
	/// Instances in the stack are kept as inactive GameObjects; PopFromAvailable reactivates them.
	/// </summary>
	private void PushToAvailable(SwParticleInstance item)
	{
		item.GetGameObject().SetActive(false);
		availableParticles.Push(item);
	}
	
	private SwParticleInstance PopFromAvailable()
	{
		SwParticleInstance item = availableParticles.Pop();
		item.GetGameObject().SetActive(true);
		return item;
	}
	
	// this situation is the 'always on' situation
	public ISwParticleTicket RequestTicket(Vector3 worldPosition)
	{
		return RequestTicket(null, worldPosition);
	}
	
	// this situation is the 'always on' situation
	public ISwParticleTicket RequestTicket(Transform anchorTransform, Vector3 localPosition)
	{
		return GrantTicket(anchorTransform, localPosition, 0);
	}
	
	// this situation is the 'not always on' situation
	public void EmitAtPositionForDuration(Vector3 worldPosition, float durationInSeconds)
	{
		GrantTicket(null, worldPosition, durationInSeconds);
	}
	
	// this guarantees that a particle will be shown with a long enough lifetime to make it appear
	public void PlayParticleAtPosition(Vector3 worldPosition)
	{
		// With no free instance the oldest playing one is reused. If a ticket held it, that ticket
		// loses it and is refilled on a later update, and the instance is first moved back under
		// the pool parent so it no longer follows the anchor.
		if (availableParticles.Count > 0)
		{
			SwParticleInstance instance = PopFromAvailable();
			instance.SetWorldPosition(worldPosition);
			instance.Play();
			activeParticles.Add(instance);
		}
		else
		{
			SwParticleInstance instance = activeParticles[0];
			activeParticles.RemoveAt(0);
			SwParticleTicket attachedTicket = FindAttachedTicket(instance);
			if (attachedTicket != null)
			{
				attachedTicket.TakeParticle();
				particleNeeded = true;
				instance.SetParentAndPosition(parentGameObject.transform, Vector3.zero);
			}
			instance.Stop();
			instance.SetWorldPosition(worldPosition);
			instance.Play();
			// Appending keeps the most recently started instance last, so index 0 is the next one
			// to be reused.
			activeParticles.Add(instance);
		}
		if(IsNullState())
		{
			SwapState(runningState);
		}
	}
	
	/// <summary>
	/// The ticket is added to activeTickets before it gets an instance; when the stack is empty it
	/// takes over the oldest playing instance even if a ticket holds it.
	/// </summary>
	private ISwParticleTicket GrantTicket(Transform anchorTransform, Vector3 localPosition, float duration)
	{
		SwParticleTicket newTicket = new SwParticleTicket(this, anchorTransform, localPosition, duration);
		activeTickets.Add(newTicket);
		if (availableParticles.Count > 0 )
		{
			GiveTicketAvailableParticle(newTicket);
		}
		else
		{
			GiveTicketInUseParticle(newTicket, true);
		}
		if(IsNullState())
		{
			SwapState(runningState);
		}

		return newTicket;
	}
	
	private SwParticleTicket FindAttachedTicket(SwParticleInstance particle)
	{
		foreach (SwParticleTicket ticket in activeTickets)
		{
			if (ticket.attachedParticle == particle)
			{
				return ticket;
			}
		}
		return null;
	}
	
	private void ReturnParticleToAvailablePool(SwParticleInstance particle)
	{
		activeParticles.Remove(particle);
		PushToAvailable(particle);
		particle.Stop();
		particle.SetParentAndPosition(parentGameObject.transform, new Vector3(0,0,0));
	}

	private void GiveTicketAvailableParticle(SwParticleTicket ticket)
	{
		SwParticleInstance instance = PopFromAvailable();
		ticket.GiveParticle(instance);
		activeParticles.Add(instance);
		instance.Play();
	}
	
	/// <summary>
	/// Removes the oldest instance and appends it again whether or not it is handed over, so
	/// repeated calls rotate through the active list.
	/// </summary>
	private void GiveTicketInUseParticle(SwParticleTicket ticket, bool takeFromVisible)
	{
		SwParticleInstance instance = activeParticles[0];
		activeParticles.RemoveAt(0);
		SwParticleTicket attachedTicket = FindAttachedTicket(instance);
		
		if (takeFromVisible || (attachedTicket != null && !attachedTicket.IsVisible()))
		{
			if (attachedTicket != null)
			{
				attachedTicket.TakeParticle();
				particleNeeded = true;
			}
			ticket.GiveParticle(instance);
		}
		activeParticles.Add(instance);
	}
	
	/// <summary>
	/// The attached instance goes back to the stack; a ticket whose instance was taken over just
	/// leaves the list.
	/// </summary>
	public void ReturnTicket(SwParticleTicket ticket)
	{
		if (ticket.attachedParticle != null)
		{
			ReturnParticleToAvailablePool(ticket.attachedParticle);
		}
		activeTickets.Remove(ticket);
	}
	
	private RunningState runningState;
	private GameObject parentGameObject;
	private Stack<SwParticleInstance> availableParticles;
	private List<SwParticleInstance> activeParticles;
	private List<SwParticleTicket> activeTickets;
	private bool allOneShot;
	private bool share;
	private float maxLifeTime;
	private float recycleTime = CHECK_COMPLETED_FREQUENCY;
	private bool particleNeeded;
}

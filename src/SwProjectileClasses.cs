using UnityEngine;
using System.Collections.Generic;
using EvbeNia.FsmManagement;
using EvbeNia;

/// <summary>
/// Represtents a single projectile instance as it flies through space.
/// Does not inherit from any of Qualezo code to be quick and dirty.
/// </summary>
public class SwProjectileInstance : LgObject
{
	#region Member Variables
	
	private SwProjectilePoolFsm poolFsm = null;
	private GameObject projectileObject = null;
	
	private Vector3 startPos = Vector3.zero;
	private Vector3 targetPos = Vector3.zero;
	private float time = 0;
	private float travelTime;
	private bool firedEvent = false;
	public bool readyToBeRecycled = false;
	
	private object objectData;
	private IProjectileTarget targetObject;
	
	#endregion
	
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="myGameObject">My game object.</param>
	/// <param name="poolFsm">Owning pool.</param>
	public SwProjectileInstance(GameObject myGameObject, SwProjectilePoolFsm poolFsm) : base("ProjectileInstance")
	{
		projectileObject = myGameObject;
		this.poolFsm = poolFsm;
		projectileObject.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Creates the at position.
	/// </summary>
	/// <param name="worldPosition">Where to Create the Projectile</param>
	/// <param name="targetPos">Where To Go</param>
	/// <param name="travelTime">How long should this Take</param>
	/// <param name="targetObject">IProjectileTarget -Can be null</param>
	public void CreateAtPosition( Vector3 worldPosition, Vector3 targetPos, float travelTime,
		IProjectileTarget targetObject = null, object data = null )
	{
		if( projectileObject != null )
		{
			this.startPos = worldPosition;
			this.targetPos = targetPos;
			this.travelTime = travelTime;
			// Every per-flight field is reset here, because a reused instance would otherwise keep
			// its old flags and timer. With stale flags it would be recycled or skip its hit at
			// once.
			this.firedEvent = false;
			this.targetObject = targetObject;
			this.objectData = data;
			//Move us to where we need to be...
			projectileObject.transform.position = this.startPos;
			readyToBeRecycled = false;
			time = 0;
		}
		else
		{
			//Should Never Happen!!!
			LgBaseClass.DebugLogWarning( "ProjectileObject is NULL. How did this happen!? -Sam" );
		}
	}
	
	/// <summary>
	/// Recycle this instance.
	/// </summary>
	private void RecycleMe()
	{
		// The projectile is parked at its parent's origin until it is fired again.
		// readyToBeRecycled only flags it, and the pool frees it in RunningState.
		projectileObject.transform.localPosition = Vector3.zero;
		readyToBeRecycled = true;
	}
	
	/// <summary>
	/// Hides the forever.
	/// </summary>
	public void HideForever()
	{
		projectileObject.SetActiveRecursively( false );
	}

	
	/// <summary>
	/// Handles the expiration.
	/// </summary>
	private void HandleExpiration()
	{
		//if we have traveled the right amount of time
		if( (time/travelTime) >= 1 && !firedEvent)
		{
			if( targetObject != null)
			{
				//If The Hit Is Processed, Recycle This
				if( targetObject.HandleHitByProjectile(objectData,projectileObject.transform) )
				{
					RecycleMe();				
				}
			}
			else
			{
				RecycleMe();
			}
			
			// This is set whether or not the target handled the hit, so the hit is reported only
			// once. An unhandled projectile keeps moving and is recycled only once it leaves the
			// screen.
			firedEvent = true;
		}
		
		//If We go offscreen, recycle
		if(SwGameUtils.IsOutsideScreen(projectileObject.transform.position))
		{
			RecycleMe();
		}
		
	}
	
	/// <summary>
	/// Updates the position.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void UpdatePos(float deltaTime)
	{
		time += deltaTime;
		
		//Determine What our T is...
		float t = time/travelTime;
		
		//if We Have An Arch
		if(poolFsm.archHeight != 0)
		{
			Vector3 thisPos = new Vector3();
			float yLinear = LgMath.InterpOnType(InterpType.Lerp,startPos.y,targetPos.y,t);
			thisPos.x = LgMath.InterpOnType(InterpType.Lerp,startPos.x,targetPos.x,t);
			// Passing t*2 means the full arch height is added at half the travel time. For
			// example, with travelTime 2 and time 1, t is 0.5 and the eased input is 1. The x
			// position still lerps over the whole flight, and z stays at the start depth.
			thisPos.y = LgMath.InterpOnType(InterpType.EaseOutQuad,yLinear,yLinear + poolFsm.archHeight, t*2);
			thisPos.z = startPos.z;
			projectileObject.transform.position = thisPos;
		}
		else
		{
			//Interpolate Linearly
			projectileObject.transform.position = LgMath.InterpOnType(InterpType.Lerp,startPos, targetPos, t);
		}
		
		HandleExpiration();
	}
	
	
}

/// <summary>
/// Represents the Pool of SwProjectileInstances.
/// </summary>
public class SwProjectilePoolFsm : LgFsm
{
	#region Member Variables
	
	private RunningState runningState;
	
	private LgObjectPool<SwProjectileInstance> pool = new LgObjectPool<SwProjectileInstance>("ProjectilePool");
	
	private Transform parentTransform;
	
	private string parentName;
	
	private int count;
	
	private bool poolInitted = false;
	
	#endregion
	
	
	//Magnitude of Arch Height. 0 = NO ARCH
	public float archHeight = 0;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="SwProjectilePoolFsm"/> class.
	/// </summary>	
	public SwProjectilePoolFsm(string parentName, int count,float archHeight = 0) : base("ProjectilePool")
	{
		// The running state is built once here and swapped in on each Start.
		runningState = new RunningState(this);
		this.archHeight = archHeight;
		this.parentName = parentName;
		this.count = count;
	}
	
	/// <summary>
	/// Inits The Pool.
	/// </summary>
	private void InitPool()
	{
		// The guard makes repeated Start calls reuse the existing objects instead of building
		// another set.
		if(poolInitted == false)
		{
			parentTransform = LgBaseClass.FindGameObject(parentName).transform;
			GameObject prefab = parentTransform.GetChild(0).gameObject;
			for(int i=0; i<count; i++)
			{
				SwProjectileInstance projectile;
				GameObject newObject;
				if(i == 0)
				{
					// The first instance reuses the parent's first child itself, so count is the
					// total number of projectiles including that child. The parent must have at
					// least one child.
					newObject = prefab;	
				}
				else
				{
					newObject = (GameObject)MonoBehaviour.Instantiate(prefab,prefab.transform.position,prefab.transform.rotation);					
				}
				newObject.transform.parent = parentTransform;
				projectile = new SwProjectileInstance(newObject, this);
				pool.AddObject( projectile );
			}
			poolInitted = true;
		}
	}
	
	
	/// <summary>
	/// Start when Activated
	/// </summary>
	public override void Start()
	{
		base.Start();
		InitPool();
		SwapState(runningState);
	}
	
	/// <summary>
	/// Stop when Deactivated
	/// </summary>
	public override void Stop()
	{
		List<SwProjectileInstance> items = pool.GetUsedObjects();
		foreach(SwProjectileInstance item in items )
		{
			Recycle(item);
			// After Stop, instances are deactivated as well as freed, so they stay hidden.
			item.HideForever();
		}
		base.Stop();
	}
	
	/// <summary>
	/// Free up an instance.
	/// </summary>
	/// <param name="instance"></param>
	public void Recycle(SwProjectileInstance instance)
	{
		pool.FreeObject(instance);
	}
	
	/// <summary>
	/// Use an instance.
	/// </summary>
	/// <param name="startingPos">Starting position.</param>
	public void FireProjectile(Vector3 startingPos, Vector3 targetPos, float travelTime,
		IProjectileTarget targetObject = null, object data = null )
	{
		// When every instance is in flight, the fire request is dropped without notice.
		if( pool.GetFreeCount() > 0 )
		{
			SwProjectileInstance projectile = pool.UseObject();
			projectile.CreateAtPosition(startingPos,targetPos,travelTime,targetObject, data );
		}
	}
	
	
	/// <summary>
	/// Running State
	/// </summary>
	public class RunningState : LgFsmState
	{
		private SwProjectilePoolFsm mainFsm;
		
		public RunningState(LgFsm parent):base(parent)
		{
			mainFsm = (SwProjectilePoolFsm)parent;
		}
		
		public override void DoUpdate()
		{
			if(mainFsm.pool.GetUsedCount() > 0)
			{
				
				// Instances are collected first and freed after the loop, so the used list is not
				// changed while it is being iterated.
				List<SwProjectileInstance> recyclables = new List<SwProjectileInstance>();
				
				List<SwProjectileInstance> insts = mainFsm.pool.GetUsedObjects();
				for(int i=0; i<insts.Count; i++)
				{
					insts[i].UpdatePos(GetDeltaTime());
					
					if(insts[i].readyToBeRecycled)
						recyclables.Add(insts[i]);
				}
				
				foreach( SwProjectileInstance recycle in recyclables )
				{
					mainFsm.Recycle( recycle );
				}
			}
		}
	}
}

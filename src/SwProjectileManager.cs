/*
 * Owns the projectile pools through one registered instance. The constructor records itself in
 * onlyInstance and builds seven named pools, InitializeProjectiles starts them, UnloadProjectiles
 * stops them and Destroy clears the static slot. Calls are expected in that order: construct,
 * initialize, unload, destroy.
 */
using UnityEngine;
using EvbeNia;

public class SwProjectileManager : LgObject {
	public static SwProjectileManager onlyInstance;
	
	public SwProjectilePoolFsm    arrowPool;
	public SwProjectilePoolFsm flamingArrowPool;
	public SwProjectilePoolFsm   bombArrowPool;
	public SwProjectilePoolFsm doubleArrowPool;
	
	public SwProjectilePoolFsm   fireballPool;
	public SwProjectilePoolFsm cannonballPool;
	public SwProjectilePoolFsm       rockPool;
	
	public SwProjectileManager() : base("ProjectileManager") {
		// Building a second manager while one is registered trips this assert. Resetting
		// onlyInstance in Destroy is what allows a later rebuild.
		LgBaseClass.DebugAssert(SwProjectileManager.onlyInstance == null, "Can't have two Projectile Managers");
		SwProjectileManager.onlyInstance = this;
		
		arrowPool = new SwProjectilePoolFsm("ArrowPool",                           8, 0.0f);
		flamingArrowPool = new SwProjectilePoolFsm("FlamingArrowPool", 8, 0.0f);
		doubleArrowPool = new SwProjectilePoolFsm("DoubleArrowDamagePool", 8, 0.0f);
		bombArrowPool = new SwProjectilePoolFsm("BombArrowPool", 8, 0.0f);
		fireballPool = new SwProjectilePoolFsm("FireballPool", 3, 0.0f);
		cannonballPool = new SwProjectilePoolFsm("CannonballPool", 8, 55.0f);
		rockPool = new SwProjectilePoolFsm("RockPool", 4, 60.0f);
	}
	
	/// <summary>
	/// Goes through onlyInstance without a null check, so it needs a manager that has been
	/// constructed and not yet destroyed.
	/// </summary>
	public void InitializeProjectiles() {
		SwProjectileManager.onlyInstance.arrowPool.Start();
		SwProjectileManager.onlyInstance.flamingArrowPool.Start();
		SwProjectileManager.onlyInstance.bombArrowPool.Start();
		SwProjectileManager.onlyInstance.doubleArrowPool.Start();
		SwProjectileManager.onlyInstance.fireballPool.Start();
		SwProjectileManager.onlyInstance.cannonballPool.Start();
		SwProjectileManager.onlyInstance.rockPool.Start();
	}
	
	/// <summary>
	/// The null check makes this a no-op after Destroy.
	/// </summary>
	public void UnloadProjectiles() {
		if (SwProjectileManager.onlyInstance != null) {
			SwProjectileManager.onlyInstance.arrowPool.Stop();
			SwProjectileManager.onlyInstance.flamingArrowPool.Stop();
			SwProjectileManager.onlyInstance.bombArrowPool.Stop();
			SwProjectileManager.onlyInstance.doubleArrowPool.Stop();
			SwProjectileManager.onlyInstance.fireballPool.Stop();
			SwProjectileManager.onlyInstance.cannonballPool.Stop();
			SwProjectileManager.onlyInstance.rockPool.Stop();
		}
	}
	
	/// <summary>
	/// The static slot is cleared before the base teardown.
	/// </summary>
	public override void Destroy() {
		SwProjectileManager.onlyInstance = null;
		
		base.Destroy();
	}
}

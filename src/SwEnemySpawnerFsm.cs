/*
 * Runs a stage's enemy spawning as a state machine on top of one object pool per enemy type. Start
 * reads the player's current stage and loads its level data. SetStage then turns every wave into a
 * shuffled stack of enemy types and adds up per-type counts, which are used to pre-fill the pools.
 * SpawningSubWaveState pops and spawns one sub-wave, then hands off to SubWavesDelayState,
 * WaveDelayState or AllSpawnedState. Spawned enemies stay in activeEnemyPool, which the static
 * area queries and damage helpers scan, until ReturnToPool removes them. Every static member goes
 * through onlyInstance, so a spawner must already be constructed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public class SwEnemySpawnerFsm : LgFsm
{
	/// <summary>
	/// Set by the constructor and cleared by Destroy; the static helpers dereference it without a
	/// null check.
	/// </summary>
	public static SwEnemySpawnerFsm onlyInstance;
	
	/// <summary>
	/// Entry 0 holds the level data's wave 1, because SetStage reads GetWave(i+1).
	/// </summary>
	private List<SwEnemyWaves> waves;
	private SwNewLevelHash.LevelHash levelHash;
	
	/// <summary>
	/// Index into waves of the wave being spawned; SpawningSubWaveState advances it and
	/// ManuallySpawnWave can set it directly.
	/// </summary>
	private int waveIndex;
	
	/// <summary>
	/// Each type's quantity summed over all waves, used as that type's pool fill size; for example,
	/// 3 Axemen in wave 1 and 4 in wave 2 prime 7 Axemen.
	/// </summary>
	private Dictionary<SwEnemyType, int> maxUnitsInPool;
	
	private EnemyPool<SwEnemyWeaponlessFsm> weaponlessPool;
	private EnemyPool<SwEnemySpearmanFsm> spearmanPool;
	private EnemyPool<SwEnemyAxemanFsm> axemanPool;
	private EnemyPool<SwEnemySwordmanFsm> swordmanPool;
	private EnemyPool<SwEnemyFlamerFsm> flamerPool;
	private EnemyPool<SwEnemyWizardFsm> wizardPool;
	private EnemyPool<SwEnemyCannonFsm> cannonPool;
	private EnemyPool<SwEnemyHammerFsm> hammerPool;
	private EnemyPool<SwEnemyFlyerFsm> flyerPool;
	private EnemyPool<SwEnemyBigstickMeleeFsm> bigstickMeleePool;
	private EnemyPool<SwEnemyBigstickRangedFsm> bigstickRangedPool;
	private EnemyPool<SwEnemyJunkTitanFsm> junkTitanPool;
	
	/// <summary>
	/// totalUnits is counted in SetStage and unitsSpawned grows by one per successful spawn;
	/// PercentageSpawned divides the two.
	/// </summary>
	private int totalUnits;
	private int unitsSpawned;
	
	/// <summary>
	/// While true, WaveDelayState never starts the next wave on its own, so waves begin only
	/// through ManuallySpawnWave.
	/// </summary>
	private bool manualSpawnEnabled;
	
	/// <summary>
	/// Enemies that have been spawned and not yet handed back through ReturnToPool.
	/// </summary>
	public List<SwEnemyFsm> activeEnemyPool;
	
	#region States for EnemySpawner functionality
	private WaveDelayState waveDelayState;
	private SubWavesDelayState subWavesDelayState;
	private AllSpawnedState allSpawnedState;
	private SpawningSubWaveState spawningSubWaveState;
	#endregion
	
	
	public SwEnemySpawnerFsm() : base ("EnemySpawnerFsm")
	{
		LgBaseClass.DebugAssert(onlyInstance == null, "Cannot have more than one EnemySpawnerFsm");
		onlyInstance = this;
		weaponlessPool = new EnemyPool<SwEnemyWeaponlessFsm>(SwEnemyType.Weaponless);
		spearmanPool = new EnemyPool<SwEnemySpearmanFsm>(SwEnemyType.Spearman);
		axemanPool = new EnemyPool<SwEnemyAxemanFsm>(SwEnemyType.Axeman);
		swordmanPool = new EnemyPool<SwEnemySwordmanFsm>(SwEnemyType.Swordman);
		flamerPool = new EnemyPool<SwEnemyFlamerFsm>(SwEnemyType.Flamer);
		wizardPool = new EnemyPool<SwEnemyWizardFsm>(SwEnemyType.Wizard);
		cannonPool = new EnemyPool<SwEnemyCannonFsm>(SwEnemyType.Cannon);
		hammerPool = new EnemyPool<SwEnemyHammerFsm>(SwEnemyType.Hammer);
		flyerPool = new EnemyPool<SwEnemyFlyerFsm>(SwEnemyType.Flyer);
		bigstickMeleePool = new EnemyPool<SwEnemyBigstickMeleeFsm>(SwEnemyType.BigstickMelee);
		bigstickRangedPool = new EnemyPool<SwEnemyBigstickRangedFsm>(SwEnemyType.BigstickRanged);
		junkTitanPool = new EnemyPool<SwEnemyJunkTitanFsm>(SwEnemyType.JunkTitan);
		
		maxUnitsInPool = new Dictionary<SwEnemyType, int>();
		
		levelHash = new SwNewLevelHash.LevelHash();
		activeEnemyPool = new List<SwEnemyFsm>();
		
		waveDelayState = new WaveDelayState(this);
		subWavesDelayState = new SubWavesDelayState(this);
		allSpawnedState = new AllSpawnedState(this);
		spawningSubWaveState = new SpawningSubWaveState(this);
		// Set false because manual spawning is currently only enabled for stage 60
		// If this changes, remove this line
		manualSpawnEnabled = false;
		
		unitsSpawned = 0;
		totalUnits = 0;
	}
	
	public override void Destroy()
	{
		onlyInstance = null;
		base.Destroy();
	}
	
	public override void Start()
	{
		int stageToPlay = SwGameInstance.player.CurrentLevel;
		LgBaseClass.DebugAssert(stageToPlay >= 1 && stageToPlay <= 60, "Stage #" + stageToPlay +" Falls Outside Range.");
		
		if(stageToPlay == 60)
		{
			manualSpawnEnabled = true;
		}
		
		// The level file name is built from the stage number, so each stage from 1 to 60 needs its
		// own file.
		levelHash = SwGameUtils.LoadHashFromFile<SwNewLevelHash.LevelHash>("Levels/Level_Otto_"+stageToPlay);
		
		// Make the Animations
		SwAnimationManager.CreateAnimationFromMaterial("SoulDissolve", "soul_dissolve", new Vector2(23,51), 5, 2, 7);
		SwAnimationManager.CreateAnimationFromMaterial("AimingReticule", "aiming_reticule", new Vector2(92,92), 4, 4, 11);
		
		// The waves must be built and waveIndex reset before the swap, because the spawning state
		// reads waves[waveIndex] as soon as it is entered.
		SetStage(levelHash);
		waveIndex = 0;
		SwapState(spawningSubWaveState);
		
		base.Start();
	}
	
	public override void Stop()
	{
		// Each active enemy is stopped before the spawner itself stops.
		if(activeEnemyPool != null)
		{
			foreach(SwEnemyFsm enemy in activeEnemyPool)
			{
				enemy.Stop();
			}
		}
		base.Stop();
	}

	
	/// ADDITIONAL PUBLIC FUNCTIONALITY
	public List<SwEnemyFsm> GetActiveEnemies()
	{
		// Returns the live list itself, so a caller that changes it changes the spawner's
		// tracking.
		return activeEnemyPool;
	}
	
	public int GetNumActiveEnemies()
	{
		return activeEnemyPool.Count;
	}
	
	/// <summary>
	/// Fraction of the stage's units spawned so far; for example, 15 spawned of 60 total gives
	/// 0.25.
	/// </summary>
	public static float PercentageSpawned()
	{
		return (float)onlyInstance.unitsSpawned / (float)onlyInstance.totalUnits;
	}
	
	/// <summary>
	/// Builds each enemy's world-space box by offsetting its local hitArea by its position, then
	/// tests it against area; matches go into a new list in activeEnemyPool order.
	/// </summary>
	public List<SwEnemyFsm> GetEnemiesInArea(kRect area)
	{
		List<SwEnemyFsm> enemiesInArea = new List<SwEnemyFsm>();
		foreach(SwEnemyFsm enemy in activeEnemyPool)
		{
			// do the math to change the hitArea's local coords to world coords
			kRect enemyArea = new kRect(enemy.hitArea.left + enemy.GetPosition().x, 
										enemy.hitArea.top + enemy.GetPosition().y, 
										enemy.hitArea.width, enemy.hitArea.height);
			if(area.Intersects(enemyArea))
			{ 
				enemiesInArea.Add(enemy);
			}
		}
		return enemiesInArea;
	}
	
	/// <summary>
	/// Returns the first enemy of the given type, in list order, whose box meets searchArea. It is
	/// not the nearest one, and the result is null if nothing matches.
	/// </summary>
	public static SwEnemyFsm GetUnitOfTypeInArea(SwEnemyType type, kRect searchArea)
	{
		SwEnemyFsm foundUnit = null;
		
		foreach(SwEnemyFsm enemy in onlyInstance.activeEnemyPool)
		{
			if(enemy.type == type)
			{
				kRect enemyArea = new kRect(enemy.hitArea.left + enemy.GetPosition().x, 
											enemy.hitArea.top + enemy.GetPosition().y, 
											enemy.hitArea.width, enemy.hitArea.height);
				if(searchArea.Intersects(enemyArea))
				{ 
					foundUnit = enemy;
					break;
				}
			}
		}
		return foundUnit;
	}
	
	public static void ApplyAOEDamageToUnitsInArea(kRect affectedArea, float damage, DamageSource damageSource, bool shouldChill = false)
	{
		// Matches are collected first and damaged afterwards; shouldChill also chills each damaged
		// enemy.
		List<SwEnemyFsm> enemiesInArea = onlyInstance.GetEnemiesInArea(affectedArea);
		foreach(SwEnemyFsm enemy in enemiesInArea)
		{
			enemy.DealDamage(damage, damageSource);
			if(shouldChill)
			{
				enemy.Chill();
			}
		}
	}
	
	public static void ApplyAOEDamageToUnitsInArea(Vector2 originPoint, Vector2 areaSize, float damage, DamageSource damageSource)
	{
		// Centres the box horizontally on the origin and places its top half a height above it.
		// For example, origin (0,0) and size (100,40) give left -50, top 20, width 100, height 40.
		// This overload never chills.
		kRect searchArea = new kRect(originPoint.x - (areaSize.x / 2), originPoint.y + (areaSize.y / 2), 
									areaSize.x, areaSize.y);
		ApplyAOEDamageToUnitsInArea(searchArea, damage, damageSource);
	}
	
	public static void DestroyAllEnemiesOfType(SwEnemyType type)
	{
		foreach(SwEnemyFsm enemy in onlyInstance.activeEnemyPool)
		{
			if(enemy.type == type)
			{
				// A fixed 1000000 damage, tagged as Spell, is dealt to every active enemy of the
				// type.
				enemy.DealDamage(1000000, DamageSource.Spell);
			}
		}
	}
	
	public static void CrushNearestUnitInArea(Vector2 originPoint, Vector2 areaSize, SwEnemyFsm callingEnemy = null)
	{
		// Same centred box as the AOE overload.
		kRect area = new kRect(originPoint.x - (areaSize.x / 2), originPoint.y + (areaSize.y / 2), 
									areaSize.x, areaSize.y);
		List<SwEnemyFsm> enemiesInArea = onlyInstance.GetEnemiesInArea(area);
		SwEnemyFsm enemyToCrush = null;
		
		foreach(SwEnemyFsm enemy in enemiesInArea)
		{
			// Skips the caller itself and any enemy not marked crushable or not in a crushable
			// state.
			if(enemy != callingEnemy && enemy.canBeCrushed && enemy.isInCrushableState)
			{
				// Keeps the candidate whose transform is closest to originPoint; on equal distance
				// the one found first stays. Only that single enemy is crushed.
				if(enemyToCrush == null || 
				Vector2.Distance(SwGameUtils.Vec3ToVec2(enemyToCrush.GetGameObject().transform.position), originPoint) > Vector2.Distance(SwGameUtils.Vec3ToVec2(enemy.GetGameObject().transform.position), originPoint))
				{
					enemyToCrush = enemy;
				}
			}
		}
		
		if(enemyToCrush != null)
		{
			enemyToCrush.CrushEnemy();
		}
	}
	
	//Local
	private void AddMaxUnits(SwEnemyType enemyType, int ammount)
	{
		// Adds to any earlier count, so the same type across several waves accumulates.
		if(maxUnitsInPool.ContainsKey(enemyType))
		{
			maxUnitsInPool[enemyType] += ammount;
		}
		else
		{
			maxUnitsInPool.Add (enemyType, ammount);
		}
	}
	
	private int GetMaxUnits(SwEnemyType enemyType)
	{
		// A type that appears in no wave yields 0, so its pool is filled with zero units.
		if(maxUnitsInPool.ContainsKey(enemyType))
		{
			return maxUnitsInPool[enemyType];
		}
		return 0;
	}
	
	public static void ReturnToPool(SwEnemyFsm myFsm, SwEnemyType enemyType)
	{
		// The enemy leaves the active list first, then goes to the pool chosen by enemyType. myFsm
		// must really be of that type's class for the cast to work; a type missing from the switch
		// is only removed from the list.
		onlyInstance.activeEnemyPool.Remove(myFsm);		
		switch (enemyType)
        {
        case SwEnemyType.Weaponless:
            onlyInstance.weaponlessPool.Push((SwEnemyWeaponlessFsm)myFsm);
		break;
		case SwEnemyType.Spearman:
			onlyInstance.spearmanPool.Push((SwEnemySpearmanFsm)myFsm);
		break;
		case SwEnemyType.Axeman:
			onlyInstance.axemanPool.Push((SwEnemyAxemanFsm)myFsm);
		break;
		case SwEnemyType.Swordman:
			onlyInstance.swordmanPool.Push((SwEnemySwordmanFsm)myFsm);
		break;
		case SwEnemyType.Flamer:
			onlyInstance.flamerPool.Push((SwEnemyFlamerFsm)myFsm);
		break;
		case SwEnemyType.Wizard:
			onlyInstance.wizardPool.Push((SwEnemyWizardFsm)myFsm);
		break;
		case SwEnemyType.Cannon:
			onlyInstance.cannonPool.Push((SwEnemyCannonFsm)myFsm);
		break;
		case SwEnemyType.Hammer:
			onlyInstance.hammerPool.Push((SwEnemyHammerFsm)myFsm);
		break;
		case SwEnemyType.Flyer:
			onlyInstance.flyerPool.Push((SwEnemyFlyerFsm)myFsm);
		break;
		case SwEnemyType.BigstickMelee:
			onlyInstance.bigstickMeleePool.Push((SwEnemyBigstickMeleeFsm)myFsm);
		break;
		case SwEnemyType.BigstickRanged:
			onlyInstance.bigstickRangedPool.Push((SwEnemyBigstickRangedFsm)myFsm);
		break;
		case SwEnemyType.JunkTitan:
			onlyInstance.junkTitanPool.Push((SwEnemyJunkTitanFsm)myFsm);
		break;
		}
	}

	
	private void SpawnEnemy(SwEnemyType enemyType)
	{
		SwEnemyFsm newFsm = null;
		switch (enemyType)
		{
		case SwEnemyType.Weaponless:
			newFsm = weaponlessPool.Spawn();
			break;
		case SwEnemyType.Spearman:
			newFsm = spearmanPool.Spawn ();
			break;	
		case SwEnemyType.Axeman:
			newFsm = axemanPool.Spawn ();
			break;
		case SwEnemyType.Swordman:
			newFsm = swordmanPool.Spawn ();
			break;	
		case SwEnemyType.Flamer:
			newFsm = flamerPool.Spawn ();
			break;	
		case SwEnemyType.Wizard:
			newFsm = wizardPool.Spawn ();
			break;
		case SwEnemyType.Cannon:
			newFsm = cannonPool.Spawn ();
			break;
		case SwEnemyType.Hammer:
			newFsm = hammerPool.Spawn ();
			break;	
		case SwEnemyType.Flyer:
			newFsm = flyerPool.Spawn ();
			break;	
		case SwEnemyType.BigstickMelee:
			newFsm = bigstickMeleePool.Spawn ();
			break;	
		case SwEnemyType.BigstickRanged:
			newFsm = bigstickRangedPool.Spawn ();
			break;
		case SwEnemyType.JunkTitan:
			newFsm = junkTitanPool.Spawn ();
			break;	
		}
		// Only a non-null result from the pool is counted and tracked.
		if(newFsm != null)
		{
			unitsSpawned++;
			activeEnemyPool.Add(newFsm);
		}
	}
	
	public void SetStage(SwNewLevelHash.LevelHash stageHash)
	{
		// Rebuilds waves, but totalUnits and maxUnitsInPool are only ever added to here, never
		// reset.
		waves = new List<SwEnemyWaves>();
		for(int i = 0; i<stageHash.waves.numberOfWaves;++i)
		{
			SwNewLevelHash.WaveHash waveHash = stageHash.waves.GetWave(i+1);
			
			waves.Add(new SwEnemyWaves());
			waves[i].unitsPerSubWave = waveHash.unitPerSubwave;
			waves[i].timeBetweenSubWaves = waveHash.timeBetweenSubWave;
			waves[i].wavePadding = waveHash.wavePadding;
			// Unit types in a wave are numbered from 1.
			for(int j = 1; j <= waveHash.numberTypesOfUnits; j++)
			{
				waves[i].unitCount.Add(SwStaticData.EnemyTypeDict[waveHash.GetUnitType(j)], waveHash.GetUnitQuantity(j));
				AddMaxUnits(SwStaticData.EnemyTypeDict[waveHash.GetUnitType(j)], waveHash.GetUnitQuantity(j));
				// Pushes one stack entry per unit, so a quantity of 4 adds four copies of that
				// type.
				for(int k = 0; k < waveHash.GetUnitQuantity(j); k++)
				{
					totalUnits++;
					waves[i].unitTypes.Push(SwStaticData.EnemyTypeDict[waveHash.GetUnitType(j)]);
				}
			}
			// unitTypes is kept intact as the wave's master list; remainingUnits is the working
			// copy that spawning pops, and ManuallySpawnWave rebuilds it.
			waves[i].remainingUnits = new Stack<SwEnemyType>(waves[i].unitTypes);
			
			RandomizeUnitsInWave(i);
		}
		
		// PRIME THE POOLS
		weaponlessPool.FillPool("WeaponlessParent", this.GetMaxUnits(SwEnemyType.Weaponless));
		spearmanPool.FillPool("SpearmanParent", this.GetMaxUnits(SwEnemyType.Spearman));
		axemanPool.FillPool("AxemanParent", this.GetMaxUnits(SwEnemyType.Axeman));
		swordmanPool.FillPool("SwordmanParent", this.GetMaxUnits(SwEnemyType.Swordman));
		flamerPool.FillPool("FlamerParent", this.GetMaxUnits(SwEnemyType.Flamer));
		wizardPool.FillPool("WizardParent", this.GetMaxUnits(SwEnemyType.Wizard));
		cannonPool.FillPool("CannonParent", this.GetMaxUnits(SwEnemyType.Cannon));
		hammerPool.FillPool("HammerParent", this.GetMaxUnits(SwEnemyType.Hammer));
		flyerPool.FillPool("FlyerParent", this.GetMaxUnits(SwEnemyType.Flyer));
		bigstickMeleePool.FillPool("BigstickMeleeParent", this.GetMaxUnits(SwEnemyType.BigstickMelee));
		bigstickRangedPool.FillPool("BigstickRangedParent", this.GetMaxUnits(SwEnemyType.BigstickRanged));
		junkTitanPool.FillPool("JunkTitanParent", this.GetMaxUnits(SwEnemyType.JunkTitan));
	}
	
	/// <summary>
	/// Empties the wave's stack and refills it by repeatedly drawing a random index from a
	/// shrinking copy. On each pass the copy holds i+1 entries and the index is drawn between 0 and
	/// i.
	/// </summary>
	private void RandomizeUnitsInWave(int wIndex)
	{
		List<SwEnemyType> unitsCopy = new List<SwEnemyType>(waves[wIndex].remainingUnits);
		waves[wIndex].remainingUnits.Clear();
		
		for( int i = unitsCopy.Count-1; i>= 0; --i )
		{
			int random = LgBaseClass.RandomInt(0, i);
			waves[wIndex].remainingUnits.Push(unitsCopy[random]);
			unitsCopy.RemoveAt(random);
		}
	}
	
	public bool IsInAllSpawnedState()
	{
		bool isInState = false;
		if(this.CurrentState == allSpawnedState)
		{
			isInState = true;
		}
		return isInState;
	}
	
	/// Uses current wave hash times
	public void ManuallySpawnWave(int waveIndex)
	{
		// Does nothing unless manual spawning is on and the spawner is waiting between waves or
		// has spawned everything.
		if(manualSpawnEnabled)
		{
			if(this.CurrentState == waveDelayState || this.CurrentState == allSpawnedState)
			{
				// The parameter shadows the field, hence this.waveIndex.
				this.waveIndex = waveIndex;
				
				// Refills the wave from unitTypes and reshuffles it, so a wave that was already
				// spawned can be played again.
				waves[waveIndex].remainingUnits = new Stack<SwEnemyType>(waves[waveIndex].unitTypes);
				this.RandomizeUnitsInWave(waveIndex);
				SwapState(spawningSubWaveState);
			}
		}
	}
	
	/// END PUBLIC FUNCTIONALITY
	
	/// EnemySpawnerFsm STATES FOLLOW
	public class SpawningSubWaveState : LgFsmState
	{
		protected SwEnemySpawnerFsm mainFsm;
		
		public SpawningSubWaveState(LgFsm parent)
			: base(parent)
		{
			mainFsm = (SwEnemySpawnerFsm)parent;
		}

		/// <summary>
		/// Pops up to unitsPerSubWave types, fewer if the stack runs out. For example, 7 remaining
		/// at 3 per sub-wave spawns 3, 3 and then 1 over three entries.
		/// </summary>
		public override void EnterState ()
		{
			// Just spawn some enemies!
			for(int i=0; i < mainFsm.waves[mainFsm.waveIndex].unitsPerSubWave; ++i)
			{
				if(mainFsm.waves[mainFsm.waveIndex].remainingUnits.Count > 0 )
				{
					mainFsm.SpawnEnemy(mainFsm.waves[mainFsm.waveIndex].remainingUnits.Pop());
				}
			}
			// Check to see if this was the last subwave and set the state accordingly
			if(mainFsm.waves[mainFsm.waveIndex].remainingUnits.Count == 0)
			{
				// The last wave is emptied, so spawning ends.
				if(mainFsm.waveIndex + 1 >= mainFsm.waves.Count)
				{
					mainFsm.SwapState(mainFsm.allSpawnedState);
				}
				else
				{
					// waveIndex moves on before the swap, so WaveDelayState reads the new wave's
					// padding and the previous wave's sub-wave time.
					mainFsm.waveIndex++;
					mainFsm.SwapState(mainFsm.waveDelayState);
				}
			}
			else
			{
				mainFsm.SwapState(mainFsm.subWavesDelayState);
			}
			
			base.EnterState ();
		}
	}
	
	public class SubWavesDelayState : LgFsmState
	{
		protected SwEnemySpawnerFsm mainFsm;
		
		public SubWavesDelayState(LgFsm parent)
			: base(parent)
		{
			mainFsm = (SwEnemySpawnerFsm)parent;
		}
		
		public override void EnterState ()
		{
			
		}

		/// <summary>
		/// Waits for both the sub-wave time and room on screen. Active enemies plus a full sub-wave
		/// must stay strictly below maxUnitsOnScreen: with a cap of 10 and 3 per sub-wave, 6 active
		/// proceeds (9) but 7 waits (10).
		/// </summary>
		public override void DoUpdate()
		{
			if(GetDeltaTimeSinceLastState() >= (mainFsm.waves[mainFsm.waveIndex].timeBetweenSubWaves)
				&& (mainFsm.activeEnemyPool.Count + mainFsm.waves[mainFsm.waveIndex].unitsPerSubWave < mainFsm.levelHash.spawningTimers.maxUnitsOnScreen))
			{
				mainFsm.SwapState(mainFsm.spawningSubWaveState);
			}
		}
	}
	
	public class WaveDelayState : LgFsmState
	{
		protected SwEnemySpawnerFsm mainFsm;
		/// <summary>
		/// The previous wave's timeBetweenSubWaves is added to this wave's wavePadding; it is 0
		/// when waveIndex is 0.
		/// </summary>
		float subWaveAddedPadding;
		
		public WaveDelayState(LgFsm parent)
			: base(parent)
		{
			mainFsm = (SwEnemySpawnerFsm)parent;
		}

		public override void EnterState ()
		{
			if(mainFsm.waveIndex > 0)
			{
				subWaveAddedPadding = mainFsm.waves[mainFsm.waveIndex - 1].timeBetweenSubWaves;
			}
			else
			{
				subWaveAddedPadding = 0;
			}
			base.EnterState();
		}
		
		public override void DoUpdate()
		{
			// Uses a strict comparison, and it never fires while manual spawning is on.
			if(GetDeltaTimeSinceLastState () > mainFsm.waves[mainFsm.waveIndex].wavePadding + subWaveAddedPadding && !mainFsm.manualSpawnEnabled)
			{
				mainFsm.SwapState(mainFsm.spawningSubWaveState);
			}
			base.DoUpdate();
		}
		
		public override void ExitState()
		{
			base.ExitState();
		}
	}
	
	public class AllSpawnedState : LgFsmState
	{
		protected SwEnemySpawnerFsm mainFsm;
		
		public AllSpawnedState(LgFsm parent)
			: base(parent)
		{
			mainFsm = (SwEnemySpawnerFsm)parent;
		}
		
		/// <summary>
		/// A terminal state with no behaviour of its own; IsInAllSpawnedState lets other code
		/// detect it.
		/// </summary>
		public override void DoUpdate()
		{
			
			base.DoUpdate();
		}
	}
	/// END EnemySpawnerFsm STATES
} 

/*
 * Manages a single scene-wide instance that owns a pool of 13 lightning bolts and runs two spells:
 * a lightning storm and chain lightning. The static CreateBolt takes a free bolt from the pool. If
 * none is free, that bolt is not drawn. Every state calls UpdateBolts each frame, so fades keep
 * advancing while a spell runs, and each spell swaps back to the plain updating state when it
 * finishes. Start must run before any bolt or spell is requested, because the pool is filled there
 * and the machine begins in the null state.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;
using System.Collections.Generic;

public class SwLightningManagerFsm : LgFsm
{
	private const int BOLT_POOL_COUNT = 13;

	public static SwLightningManagerFsm onlyInstance = null;

	private UpdatingLightningState updatingLightningState = null;	/* updating lightning bolts animation. */
	private LightningStormState lightningStormState = null;		/* summon multiple lightning bolts for a short duration. */
	private ChainLightningState chainLightningState = null;		/* summon chain lightning jumping between random enemies. */

	private LgObjectPool<SwLightningBolt> Bolts;

	public SwLightningManagerFsm(): base("SWLightningManagerFsm")
	{
		// The static methods reach the manager through this reference; Destroy clears it.
		onlyInstance = this;

		updatingLightningState = new UpdatingLightningState(this);
		lightningStormState = new LightningStormState(this);
		chainLightningState = new ChainLightningState(this);

		Bolts = new LgObjectPool<SwLightningBolt>("BoltPool");
	}

	public override void Destroy()
	{
		onlyInstance = null;
		base.Destroy();
	}

	public override void Start()
	{
		base.Start();

		InitializePool();

		// With the null state set, nothing updates until the first bolt is requested.
		SwapState(null);
	}

	private void InitializePool()
	{
		Transform boltParent = FindGameObject("LightningPool").transform;
		Material boltMaterial = FindMaterial("LightningStrike");

		for (int i = 0; i < BOLT_POOL_COUNT; ++i) {
			GameObject boltObject = new GameObject();
			GameObject boltDupObject = new GameObject();
			boltObject.transform.parent = boltParent;
			// The copy is parented to the bolt object, so SwLightningBolt finds it with
			// GetChild(0).
			boltDupObject.transform.parent = boltObject.transform;

			LineRenderer boltRenderer = boltObject.AddComponent<LineRenderer>();
			LineRenderer boltDupRenderer = boltDupObject.AddComponent<LineRenderer>();
			boltRenderer.material = boltMaterial;
			boltDupRenderer.material = boltMaterial;

			SwLightningBolt newBolt = new SwLightningBolt(boltObject);
			Bolts.AddObject(newBolt);
		}
	}

	public override void Stop()
	{
		base.Stop();
	}

	public static void CreateBolt(Vector2 startPos, Vector2 endPos, Color color, float arcHeight = SwLightningBolt.ARC_HEIGHT)
	{
		SwLightningBolt newBolt = onlyInstance.Bolts.UseObject();

		if (newBolt != null) {
			newBolt.CreateBolt(startPos, endPos, color, arcHeight);

			// Only the null state is replaced, so a running spell is not cut short by its own
			// bolts.
			if (onlyInstance.IsNullState() == true) {
				onlyInstance.SwapState(onlyInstance.updatingLightningState);
			}
		}
	}

	public static void ActivateLightningStorm()
	{
		// If the same spell is already running it is not restarted, so its strike or jump count
		// continues.
		if (onlyInstance.CurrentState != onlyInstance.lightningStormState) {
			onlyInstance.SwapState(onlyInstance.lightningStormState);
		}
	}

	public static void ActivateChainLightning()
	{
		if (onlyInstance.CurrentState != onlyInstance.chainLightningState) {
			onlyInstance.SwapState(onlyInstance.chainLightningState);
		}
	}

	private void UpdateBolts(float deltaTime)
	{
		List<SwLightningBolt> updatingBolts = Bolts.GetUsedObjects();
		// Finished bolts are gathered first and freed in a second pass, so the pool is not changed
		// while its used list is being walked.
		List<SwLightningBolt> boltsToRecycle = new List<SwLightningBolt>();
		foreach (SwLightningBolt bolt in updatingBolts) {
			if (bolt.Update(deltaTime) == true) {
				boltsToRecycle.Add(bolt);
			}
		}
		
		foreach (SwLightningBolt bolt in boltsToRecycle) {
			bolt.RecycleBolt();
			Bolts.FreeObject(bolt);
		}
	}

	private class UpdatingLightningState : LgFsmState
	{
		SwLightningManagerFsm mainFsm;

		public UpdatingLightningState(LgFsm parent): base(parent)
		{
			mainFsm = (SwLightningManagerFsm)parent;
		}

		public override void EnterState()
		{
		}

		public override void DoUpdate()
		{
			mainFsm.UpdateBolts(GetDeltaTime());
		}

		public override void ExitState()
		{
		}
	}

	private class LightningStormState : LgFsmState
	{
		private const int STRIKE_COUNT = 12;
		private const float MIN_STRIKE_X = -100f;
		private const float MAX_STRIKE_X = 240f;
		private const float STRIKE_TOP_Y = 40f;
		/// <summary>
		/// The strike Y range runs from the top, 40, down to -125.
		/// </summary>
		private const float STRIKE_BOTTOM_Y = -125f;
		private const float MIN_ORIGIN_X = -100f;
		private const float MAX_ORIGIN_X = 120f;
		private const float ORIGIN_Y = 200f;
		private const float STRIKE_INTERVAL = 0.25f;
		private const float STRIKE_DAMAGE = 600f;

		SwLightningManagerFsm mainFsm;
		private float strikeTime;
		/// <summary>
		/// This counter goes one past STRIKE_COUNT; that extra tick ends the storm.
		/// </summary>
		private float strikeNum;
		private readonly Color boltColor;
		private readonly Vector2 damageArea;

		public LightningStormState(LgFsm parent): base(parent)
		{
			mainFsm = (SwLightningManagerFsm)parent;
			boltColor = new Color(0.39f, 0.39f, 1.0f);
			// Each strike hurts units in a box 60 wide and 120 tall centered on the strike point.
			damageArea = new Vector2(60.0f, MAX_ORIGIN_X);
		}

		public override void EnterState()
		{
			strikeTime = 0f;
			strikeNum = 0f;
		}

		public override void DoUpdate()
		{
			mainFsm.UpdateBolts(GetDeltaTime());

			strikeTime -= GetDeltaTime();
			// strikeTime starts at 0, so the first strike lands on the first update. Twelve
			// strikes follow at 0.25 s intervals, and the thirteenth tick swaps back to the
			// updating state.
			if (strikeTime < 0f) {
				++strikeNum;
				if (strikeNum <= STRIKE_COUNT) {
					strikeTime += STRIKE_INTERVAL;

					Vector2 endStrikePos = new Vector2(LgBaseClass.RandomFloat(MIN_STRIKE_X, MAX_STRIKE_X), 
						                                 LgBaseClass.RandomFloat(STRIKE_TOP_Y, STRIKE_BOTTOM_Y));

					// Storm bolts fall from y = 200 with an arc height of 0, so they are jagged
					// but straight.
					SwLightningManagerFsm.CreateBolt(new Vector2(LgBaseClass.RandomFloat(MIN_STRIKE_X, MAX_ORIGIN_X), ORIGIN_Y), endStrikePos, boltColor, 0f);

					// The box is built from its left edge and from y plus half its height, so it
					// is centered on endStrikePos.
					kRect damageRect = new kRect(endStrikePos.x - damageArea.x / 2, endStrikePos.y + damageArea.y / 2, damageArea.x, damageArea.y);
					SwEnemySpawnerFsm.ApplyAOEDamageToUnitsInArea(damageRect, STRIKE_DAMAGE, DamageSource.Spell);

					SwLevelSceneFsm.onlyInstance.lightningStrikeParticles.PlayParticleAtPosition(new Vector3(endStrikePos.x, endStrikePos.y, 0f));
					LgAudioManager.PlaySfx("LightningStrike");
				}
				else {
					SwapState(mainFsm.updatingLightningState);
				}
			}
		}

		public override void ExitState()
		{
		}
	}

	/// <summary>
	/// Compare returns 1 when x lies left of y, so sorting puts enemies with larger x first.
	/// </summary>
	private class EnemySorter : IComparer<SwEnemyFsm>
	{
		public EnemySorter()
		{
		}

		public int Compare(SwEnemyFsm x, SwEnemyFsm y)
		{
			if (x.GetPosition().x < y.GetPosition().x) {
				return 1;
				}

			return -1;
		}
	}

	private class ChainLightningState : LgFsmState
	{
		private const int MAX_JUMPS = 10;		/* max amount of jumps allowed. */
		private const float JUMP_INTERVAL = 0.25f;		/* time between jumps. */
		private const float JUMP_DAMAGE = 600f;		/* damage dealt per jump. */
		private const float ARC_HEIGHT = 40f;			/* max height of bolt jump arc. */

		SwLightningManagerFsm mainFsm;
		private float jumpTimer;						/* countdown timer until next jump. Starts off immediately. */
		private int jumpNum;							/* count number of jumps executed. */
		private float totalJumps;						/* total jumps. */
		private Vector2 lastJumpPos;						/* store the last targeted position. */
		private List<SwEnemyFsm> targetList;			/* randomly selected list of target enemies. */
		private readonly Color boltColor;				/* color of the lightning bolts. */
		private readonly Vector2 damageArea;

		public ChainLightningState(LgFsm parent): base(parent)
		{
			mainFsm = (SwLightningManagerFsm)parent;
			targetList = new List<SwEnemyFsm>();
			boltColor = new Color(0.39f, 0.39f, 1.0f);
			damageArea = new Vector2(60.0f, 120.0f);
		}

		public override void EnterState()
		{
			// The picks below call RemoveAt on a copy, so the spawner's live list keeps every enemy.
			List<SwEnemyFsm> enemies = new List<SwEnemyFsm>(SwEnemySpawnerFsm.onlyInstance.GetActiveEnemies());

			int enemyPicked = 0;
			targetList.Clear();
			// This picks up to 10 random enemies, each removed from the copy after being picked so
			// it is not picked twice.
			for (int i = enemies.Count - 1; i >= 0 && enemyPicked < MAX_JUMPS; --i) {
				int randomPick = LgBaseClass.RandomInt(0, i);
				targetList.Add(enemies[randomPick]);
				++enemyPicked;
				enemies.RemoveAt(randomPick);
			}
			targetList.Sort(new EnemySorter());
			
			jumpTimer = 0f;
			jumpNum = 0;
			// The first jump starts from this fixed point; later jumps start where the previous
			// one hit.
			lastJumpPos = new Vector2(-120f, 128f);
			totalJumps = targetList.Count;
		}

		public override void DoUpdate()
		{
			mainFsm.UpdateBolts(GetDeltaTime());

			jumpTimer -= GetDeltaTime();
			if (jumpTimer < 0f) {
				++jumpNum;
				// totalJumps is the number of picked targets, so with no enemies the state returns
				// to updating on its first tick.
				if (jumpNum <= totalJumps) {
					jumpTimer += JUMP_INTERVAL;

					Vector2 targetPos = Vector2.zero;
					bool enemyDead = false;
					SwEnemyFsm enemyObj = targetList[jumpNum-1];
					if (enemyObj != null) {
						targetPos = SwGameUtils.Vec3ToVec2(enemyObj.GetPosition());
						// A target outside x -100..240 or y -125..40 counts as gone. ARC_HEIGHT,
						// which is 40, serves as the top bound here.
						if (targetPos.x > 240f || targetPos.x < -100f || targetPos.y > ARC_HEIGHT || targetPos.y < -125f) {
							enemyDead = true;
						}
					}
					else {
						enemyDead = true;
					}

					if (enemyDead) {
						// A gone or null target still gets a bolt, aimed at a random point in the
						// same box, so the chain keeps its rhythm.
						targetPos = new Vector2(LgBaseClass.RandomFloat(-100f, 240f), LgBaseClass.RandomFloat(ARC_HEIGHT, -125f));
					}

					SwLightningManagerFsm.CreateBolt(lastJumpPos, targetPos, boltColor, ARC_HEIGHT);
					lastJumpPos = targetPos;

					// Damage goes only to the picked enemy, even when the bolt was sent to a
					// random point.
					if (enemyObj != null) {
						enemyObj.DealDamage(JUMP_DAMAGE, DamageSource.Spell);
					}
					SwLevelSceneFsm.onlyInstance.lightningStrikeParticles.PlayParticleAtPosition(new Vector3(targetPos.x, targetPos.y, 0f));
					LgAudioManager.PlaySfx("LightningStrike");
				}
				else {
					SwapState(mainFsm.updatingLightningState);
				}
			}
		}

		public override void ExitState()
		{
		}
	}
}

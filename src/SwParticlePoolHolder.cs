using EvbeNia;

/// <summary>
/// Owner of the level's particle pools that several FSMs share, reached through onlyInstance. The
/// level scene builds it in its constructor and calls Init in Start; each pool takes the first child
/// of its parent object as the template, as the level scene's own pools do.
/// </summary>
public class SwParticlePoolHolder : LgObject
{
	public static SwParticlePoolHolder onlyInstance;

	public SwParticlePoolFsm debreePool;
	public SwParticlePoolFsm flamerAttackPool;
	public SwParticlePoolFsm wallAutoDefensePool;
	public SwParticlePoolFsm windWallPool;
	public SwParticlePoolFsm updraftPool;
	public SwParticlePoolFsm soulStormPool;
	public SwParticlePoolFsm soulBombPool;
	public SwParticlePoolFsm zombiePukePool;

	public SwParticlePoolHolder() : base("ParticlePoolHolder")
	{
		onlyInstance = this;

		debreePool = new SwParticlePoolFsm("DebreePool Fsm");
		flamerAttackPool = new SwParticlePoolFsm("FlamerAttackPool Fsm");
		wallAutoDefensePool = new SwParticlePoolFsm("WallAutoDefensePool Fsm");
		windWallPool = new SwParticlePoolFsm("WindWallPool Fsm");
		updraftPool = new SwParticlePoolFsm("UpdraftPool Fsm");
		soulStormPool = new SwParticlePoolFsm("SoulStormPool Fsm");
		soulBombPool = new SwParticlePoolFsm("SoulBombPool Fsm");
		zombiePukePool = new SwParticlePoolFsm("ZombiePukePool Fsm");
	}

	/// <summary>
	/// Fills the pools from their scene parents. The count is how many effects of a kind may show at
	/// once: two for the auto defense (it plays two at a time), one per visible archer (five) for the
	/// puke, one for each single spell or power.
	/// </summary>
	public void Init()
	{
		debreePool.Start("DebreeParticles", 5, false);
		flamerAttackPool.Start("FlamerAttackParticles", 5, false);
		wallAutoDefensePool.Start("WallAutoDefenseParticles", 2, false);
		windWallPool.Start("WindWallParticles", 1, false);
		updraftPool.Start("UpdraftParticles", 1, false);
		soulStormPool.Start("SoulStormParticles", 1, false);
		soulBombPool.Start("SoulBombParticles", 1, false);
		zombiePukePool.Start("ZombiePukeParticles", 5, false);
	}

	public override void Destroy()
	{
		onlyInstance = null;
		base.Destroy();
	}
}

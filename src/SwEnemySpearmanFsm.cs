/*
 * Each instance of this ground enemy loads the spearman sprite and attributes and sets its death
 * and attack sounds. On spawn it places itself on the ground, sets its speed and floor, then hands
 * off to the base spawn.
 */
using UnityEngine;

public class SwEnemySpearmanFsm : SwEnemyFsm
{
	public SwEnemySpearmanFsm() : base("SwEnemySpearmanFsm")
	{
		sprite = new SwAnimatedSprite("SW_Sprite_Otto_Spearman");
		LoadUnitAttributes("SW_Sprite_Otto_Spearman");
		type = SwEnemyType.Spearman;
	}

	public override void Start (GameObject parentObject)
	{
		base.Start (parentObject);
		splashDeathSFX = "SpearmanDeath";
		spellDeathSFX = "SpearmanDeath";
		attackSFX = "AttackWithWeapon";
	}
	
	public override void Stop ()
	{
		base.Stop ();
	}

	#region Public Methods

	public override void Spawn ()
	{
		SetGroundSpawnPosition(); // set Y

		SetAttackDistanceWithOffset(0f);

		SetGroundMoveSpeed();
		SetFloorForUnit();

		base.Spawn();
	}

	#endregion
}

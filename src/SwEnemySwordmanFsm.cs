/*
 * Works like the spearman: it loads the swordman sprite and attributes and sets the matching
 * sounds. On spawn it sets ground position, speed and floor before calling the base spawn.
 */
using UnityEngine;

public class SwEnemySwordmanFsm : SwEnemyFsm
{
	public SwEnemySwordmanFsm() : base("SwEnemySwordmanFsm")
	{
		sprite = new SwAnimatedSprite("SW_Sprite_Otto_Swordman");
		LoadUnitAttributes("SW_Sprite_Otto_Swordman");
		type = SwEnemyType.Swordman;
	}
	
	public override void Start (GameObject parentObject)
	{
		base.Start (parentObject);
		splashDeathSFX = "SwordmanDeath";
		spellDeathSFX = "SwordmanDeath";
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

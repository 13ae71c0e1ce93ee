/*
 * Sets up a plain ground enemy from the weaponless sprite and attributes. On spawn it sets ground
 * position, speed and floor, then calls the base spawn, and it keeps the base sounds.
 */
using UnityEngine;

public class SwEnemyWeaponlessFsm : SwEnemyFsm
{
	public SwEnemyWeaponlessFsm() : base("SwEnemyWeaponlessFsm")
	{
		sprite = new SwAnimatedSprite("SW_Sprite_Otto_Weaponless");
		LoadUnitAttributes("SW_Sprite_Otto_Weaponless");
		type = SwEnemyType.Weaponless;
	}
	
	public override void Start (GameObject parentObject)
	{
		base.Start (parentObject);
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

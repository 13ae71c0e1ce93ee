/*
 * Carries one friendly hit's damage source, damage amount, and optionally a position and radius
 * that default to zero.
 */
using UnityEngine;

public struct FriendlyProjectileData {
	public DamageSource damageSource;
	public float        damage;
	public Vector3      pos;
	public float        radius;
	
	public FriendlyProjectileData(DamageSource dS, float dmg, Vector3 p = new Vector3(), float rad = 0.0f) {
		damageSource     = dS;
		damage           = dmg;
		pos              = p;
		radius           = rad;
	}
}

/*
 * Declares shared game enums, small structs and interfaces: enemy kinds, power sources, animation
 * actions, damage sources and gore levels as enums; SwAnimFrame and EnemyProjectileData as value
 * records; and IProjectileTarget, IBlocker and ISwParticleTicket as contracts that other classes
 * implement.
 */
using UnityEngine;
using System;

using iGUI;
using EvbeNia.UI;
using EvbeNia;
using EvbeNia.FsmManagement;

// ============================================================
// Sword & Wizard — Core Game Enumeration & Data Type Definitions
// Pure data types — no MonoBehaviour dependencies.
// ============================================================


public enum SwEnemyType
{
    /// <summary>
    /// Values are explicit, from 0 to 11, so reordering the lines does not change them.
    /// </summary>
    Hammer = 0, Cannon = 1, Flyer = 2, Wizard = 3,
    BigstickMelee = 4, BigstickRanged = 5, Weaponless = 6,
    Swordman = 7, Spearman = 8, Axeman = 9, Flamer = 10, JunkTitan = 11,
}

public enum PowerSource
{
    /// <summary>
    /// Implicit values 0 to 2, so an unset PowerSource reads as Souls.
    /// </summary>
    Souls, Mana, None,
}

public struct SwAnimFrame
{
    /// <summary>
    /// A struct default holds an empty rect and sheet 0.
    /// </summary>
    public Rect frameBounds;
    public int sheetIndex;
}

public enum SwAnimationType
{
    /// <summary>
    /// Only the first member is numbered; each later one is one more than the previous, ending with
    /// Only_Anim at 40. Inserting a member shifts every value after it.
    /// </summary>
    SW_Action_Unknown = 0,
    SW_Action_Run,
    SW_Action_Recover,
    SW_Action_Atack,
    SW_Action_Fly,
    SW_Action_Die_By_Arrow,
    SW_Action_Die,
    SW_Action_Die_By_Explode,
    SW_Action_Capture,
    SW_Action_Capture_By_Wizard,
    SW_Action_Teleport_disappear,
    SW_Action_Teleport_appear,
    SW_Action_Summon,
    SW_Action_Sway,
    SW_Action_Block,
    SW_Action_Target,
    SW_Action_Bite,
    SW_Action_Wake_Up,
    SW_Action_Fall_Asleep,
    SW_Action_Sleeping,
    SW_Action_Retreat,
    SW_Action_Recharge,
    SW_Action_Entrance_S1,
    SW_Action_Entrance_S2,
    SW_Action_Entrance_S3,
    SW_Action_Idle,
    SW_Action_Hit,
    SW_Action_Attack_Before_Particles,
    SW_Action_Attack_After_Particles,
    SW_Action_Idle_Repetitive_Frame,
    SW_Action_Hide,
    SW_Action_Cast_Spell,
    SW_Action_Transformation,
    SW_Action_Big_Idle,
    SW_Action_Big_Cast_Spell,
    SW_Action_Big_Run,
    SW_Action_Big_Attack,
    SW_Action_Big_Recover,
    SW_Action_Soul_Capture,
    SW_Action_Vomit,
    Only_Anim,
}

public struct EnemyProjectileData
{
    public float wallDamage;
    public float supportUnitDamage;
}

public interface IProjectileTarget
{
    /// <summary>
    /// The payload is untyped object, so implementers must cast it to the kind they expect.
    /// </summary>
    bool HandleHitByProjectile(object data, Transform projTransform);
}

public enum DamageSource
{
    /// <summary>
    /// Implicit values 0 to 2, with Splash as the default.
    /// </summary>
    Splash, Spell, Arrow,
}

public interface IBlocker
{
    float GetBlockerXPosition();

    void DealDamage(float dmg);
}

public enum GoreLevel
{
    /// <summary>
    /// Low is 0 and is the default level.
    /// </summary>
    Low, Medium, High,
}

public interface ISwParticleTicket
{
    /// <summary>
    /// GetParticles returns an array, so one ticket can cover several particle systems.
    /// </summary>
    void ReturnTicket();
    ParticleSystem[] GetParticles();
    GameObject GetGameObject();
}

/*
 * Holds per-session game state as static fields on a MonoBehaviour. Any script can read or write
 * the same values without holding a reference to an instance, and the values persist across scene
 * loads for as long as the app runs.
 */
using UnityEngine;

public class SwSessionData : MonoBehaviour {
	public static int   Archers;
	public static int   Wizards;
	public static int   Repairmen;	
	public static bool  PlasmaBallOnCooldown;
	public static bool  Cheated;
	public static bool  SoulHarvestModeActivated;
	public static float DamageTaken;
	public static bool  NoDamageCheat;
	public static float MaxWizardHP;
	public static float CurrentWizardHP;
	/// <summary>
	/// Mana starts at 200 out of 1000.
	/// </summary>
	public static float CurrentMana        = 200;
	public static float MaxMana            = 1000;
	public static bool  SoulpitAvailable;
	public static bool  NecrotowerAvailable;
	public static bool  BoneyardAvailable;
	public static bool  GiantAvailable;
	public static bool 	WoDAvailable;
	public static bool  WallFlameAvailable;
	/// <summary>
	/// Save slot starts at 1 and the cash multiplier at 1.0. Every field without an initializer
	/// starts at zero or false.
	/// </summary>
	public static int   SavingSlot	       = 1;
	public static int   RepairmanLevel;
	public static int   WizardLevel;
	public static float ManaRegenerationRate;
	public static float ManaRegenerationAmmount;
	public static float FormationKillBonus;
	public static float WallHealthbonus;
	public static float NoSpellBonus;
	public static float NoSpecialAttackBonus;
	public static int   ConvertedEnemiesCountBeforeTimerGoesAway;
	public static bool  RepairmensAreVisible;
	/// <summary>
	/// The Level and ForCurrentLevel counters track one level, while the Total counters accumulate
	/// across levels. Nothing in this class resets either kind, so whatever starts a level must
	/// zero the per-level ones.
	/// </summary>
	public static int   EnemiesKilledForCurrentLevel;
	public static int   EnemiesCapturedForCurrentLevel;
	public static int   EarnedCashForCurrentLevel;
	public static float CashMultiplier     = 1.0f;
	public static int	NoSpellUsageMoneyBonus;
	public static int   NoSpecialsMoneyBonus;
	public static int   WallHealthMoneybonus;
	public static int   PrisonersMoneybonus;
	public static int   NumberOfKilledArchers;
	public static int   NumberOfKilledRepairmens;
	public static bool  WizardWasKilled;
	public static int   TotalKilledByArrow;
	public static int   TotalRepairAmmount;
	public static int   LevelRepairAmmount;
	
	public static int   BombersDeployedLevel;
	public static int   TotalFireballsUsed;
	public static int   TotalHazardsUsed;
	public static int   TotalUltimatesUsed;
	public static int   TotalRainOfArrowsUsed;
	public static int   LevelRainOfArrowsUsed;
	public static int   TotalRepairFrenzyUsed;
	public static int   LevelRepairFrenzyUsed;
	public static int   TotalNumberOfBombersUsed;
	public static int   TotalNumberOfBombersUnused;
	public static int   TotalFlamersDeployed;
	public static int   LevelFlamersDeployed;
	public static int   LevelUltimatesUsed;
	
	/// <summary>
	/// The flags below are plain statics with no change notification, so code that depends on them
	/// has to poll their values.
	/// </summary>
	public static bool  JuggledTwoSameTime;
	public static bool  ManaRegenerationIsFrozen;
	public static bool 	DungeonIsLocked;
	public static bool 	WorkshopIsLocked;
	public static bool  ArcherBaracksIsLocked;
	
	public static bool	IsIceShieldActive;
	
	public static bool IsPopupActive;
}

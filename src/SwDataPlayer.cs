/*
 * Holds one save slot's progress as a typed layer over a JSON hash. Every property getter reads
 * one string key through TryGetValue, passing a per-key default, and its setter writes that same
 * key back through SetValue. SwGameInstance.InitPlayer builds an instance from the PlayerPrefs
 * string for a slot, game code reads and changes these properties, and SwGameInstance.SavePlayer
 * encodes the hash back into that slot. Enum values are kept as their member names. Upgrade state
 * sits under keys with an "Upgrade:" prefix, which SwGameInstance.ForceUpgradeSaveToPlayer also
 * writes directly.
 */
using System;
using EvbeNia.LGJSONNODES;

/// <summary>
/// The key strings, not the property names, are what persist. Renaming a key leaves values from
/// earlier saves unread, and the getter returns its default instead.
/// </summary>
public class SwDataPlayer : HashNode {

    public SwDataPlayer() : base(){

	}

	/// <summary>
	/// Meant to change through SwGameInstance.UpdateCurrency, which asserts the balance stays at or
	/// above zero and adds positive amounts to TotalGoldGained. Assigning here directly skips both
	/// the total and the DoCurrencyUpdate callbacks.
	/// </summary>
	public int Gold {
		get { return TryGetValue<int>("Gold",0); }
                set { SetValue<int>("Gold", value); }
	}
	
	/// <summary>
	/// Same pattern as Gold, with TotalSoulsGained as its running total.
	/// </summary>
	public int Souls {
		get { return TryGetValue<int>("Souls",0); }
                set { SetValue<int>("Souls", value); }
	}

        /// <summary>
        /// Defaults to 1, not 0. SwGameInstance writes it into the slot label as "Stage N".
        /// SwEnemyManager multiplies it into an enemy type's speed factor the first time that type
        /// is asked for and caches the product for the life of that manager. For example, factors
        /// 0.5 and 2 at level 3 give 3.0, and that value stays cached after the level changes.
        /// </summary>
        public int CurrentLevel {
                get { return TryGetValue<int>("CurrentLevel",1); }
                set { SetValue<int>("CurrentLevel", value); }
        }

        /// <summary>
        /// Stored as the member's name, so Enum.Parse throws on saved text it cannot map to a
        /// LevelDifficulty member, and renaming a member breaks older saves. Defaults to Medium.
        /// SwEnemyManager uses this value to pick its per-difficulty factors.
        /// </summary>
        public SwGlobals.LevelDifficulty Difficulty {
                get { return (SwGlobals.LevelDifficulty) Enum.Parse(typeof(SwGlobals.LevelDifficulty), 
                        TryGetValue<string>("Difficulty",SwGlobals.LevelDifficulty.Medium.ToString())); }
                set { SetValue<string>("Difficulty", value.ToString()); }
        }

        /// <summary>
        /// Same string storage as Difficulty, defaulting to BookOfTheDead. InitPlayer also replaces
        /// a stored DEBUG_NONE with BookOfTheDead on load.
        /// </summary>
        public SwGlobals.Spellbook EquippedSpellbook {
                get { return (SwGlobals.Spellbook) Enum.Parse(typeof(SwGlobals.Spellbook), 
                        TryGetValue<string>("EquippedSpellbook", SwGlobals.Spellbook.BookOfTheDead.ToString())); }
                set { SetValue<string>("EquippedSpellbook", value.ToString()); }
        }

        /// <summary>
        /// Same string storage, defaulting to GIFT_NONE from the prize wheel scene's GiftType.
        /// </summary>
        public SwPrizeWheelSceneFsm.GiftType CurrentGift {
                get { return (SwPrizeWheelSceneFsm.GiftType) Enum.Parse(typeof(SwPrizeWheelSceneFsm.GiftType), 
                        TryGetValue<string>("CurrentGift",SwPrizeWheelSceneFsm.GiftType.GIFT_NONE.ToString())); }
                set { SetValue<string>("CurrentGift", value.ToString()); }
        }

        public int Archers {
                get { return TryGetValue<int>("Archers",0); }
                set { SetValue<int>("Archers", value); }
        }
		
	public bool Wizard {
		get { return TryGetValue<bool>("Wizard",false); }
                set { SetValue<bool>("Wizard", value); }
	}

        /// <summary>
        /// The key is capitalised, unlike the property. The default is true, so a new save counts
        /// as a first visit until SwGameInstance.ShowPrizeWheelPopup writes false.
        /// </summary>
        public bool firstPrizeWheelVisit {
                get { return TryGetValue<bool>("FirstPrizeWheelVisit",true); }
                set { SetValue<bool>("FirstPrizeWheelVisit", value); }
        }
	
	
	/// <summary>
	/// ForceUpgradeSaveToPlayer prepends "Upgrade:" to an upgrade ID, so the ID "WallHealth" lands
	/// on this property's key. Levels here default to 0 and unlock flags to false.
	/// </summary>
	public int WallHealthLevel {
		get { return TryGetValue<int>("Upgrade:WallHealth",0); }
                set { SetValue<int>("Upgrade:WallHealth", value); }
	}
	
	public bool WallAutoDefenseUnlocked {
		get { return TryGetValue<bool>("Upgrade:WallAutoDefense",false); }
                set { SetValue<bool>("Upgrade:WallAutoDefense", value); }
	}



	public int SoulpitDepthLevel {
		get { return TryGetValue<int>("Upgrade:SoulpitDepth",0); }
                set { SetValue<int>("Upgrade:SoulpitDepth", value); }
	}

	/// <summary>
	/// SwDataSettings stores a bool under this same key. Each class reads its own hash, saved under
	/// a different PlayerPrefs key, so the per-slot level and the global flag never overwrite each
	/// other.
	/// </summary>
	public int SoulpitWidthLevel {
		get { return TryGetValue<int>("Upgrade:SoulpitWidth",0); }
                set { SetValue<int>("Upgrade:SoulpitWidth", value); }
	}

	public bool SoulpitPhUnlocked {
		get { return TryGetValue<bool>("Upgrade:SoulpitPh",false); }
                set { SetValue<bool>("Upgrade:SoulpitPh", value); }
	}



	public int LabSoulbombLevel {
		get { return TryGetValue<int>("Upgrade:LabSoulbomb",0); }
                set { SetValue<int>("Upgrade:LabSoulbomb", value); }
	}
	
	public int LabGhouglueLevel {
		get { return TryGetValue<int>("Upgrade:LabGhouglue",0); }
                set { SetValue<int>("Upgrade:LabGhouglue", value); }
	}

	public bool LabSoulstormUnlocked {
		get { return TryGetValue<bool>("Upgrade:LabSoulstorm",false); }
                set { SetValue<bool>("Upgrade:LabSoulstorm", value); }
	}



	public int GiantBackStrengthLevel {
		get { return TryGetValue<int>("Upgrade:GiantBackStrength",0); }
                set { SetValue<int>("Upgrade:GiantBackStrength", value); }
	}
	
	public int GiantArmStrengthLevel {
		get { return TryGetValue<int>("Upgrade:GiantArmStrength",0); }
                set { SetValue<int>("Upgrade:GiantArmStrength", value); }
	}
	
	public bool GiantShaleHailUnlocked {
		get { return TryGetValue<bool>("Upgrade:GiantShaleHail",false); }
                set { SetValue<bool>("Upgrade:GiantShaleHail", value); }
	}



	public bool BoneyardPukeUnlocked {
		get { return TryGetValue<bool>("Upgrade:BoneyardPuke",false); }
                set { SetValue<bool>("Upgrade:BoneyardPuke", value); }
	}

	public bool BoneyardFlamingArrowsUnlocked {
		get { return TryGetValue<bool>("Upgrade:BoneyardFlamingArrows",false); }
                set { SetValue<bool>("Upgrade:BoneyardFlamingArrows", value); }
	}
	
	public int BoneyardBunkbedsLevel {
		// The key is "Upgrade:BoneyardLevel", not the property name, so an upgrade ID sent through
		// ForceUpgradeSaveToPlayer for this property must be "BoneyardLevel".
		get { return TryGetValue<int>("Upgrade:BoneyardLevel",0); }
                set { SetValue<int>("Upgrade:BoneyardLevel", value); }
	}
	
	public int BoneyardDrawspeedLevel {
		get { return TryGetValue<int>("Upgrade:BoneyardDrawspeed",0); }
                set { SetValue<int>("Upgrade:BoneyardDrawspeed", value); }
	}



	public int NecroWillpowerLevel {
		// This is an int level here, while SwDataSettings keeps a bool flag under the same key in
		// its own hash.
		get { return TryGetValue<int>("Upgrade:NecroWillpower",0); }
                set { SetValue<int>("Upgrade:NecroWillpower", value); }
	}
	
	public int NecroHealthLevel {
		get { return TryGetValue<int>("Upgrade:NecroHealth",0); }
                set { SetValue<int>("Upgrade:NecroHealth", value); }
	}

	public int NecroIntelligenceLevel {
		get { return TryGetValue<int>("Upgrade:NecroIntelligence",0); }
                set { SetValue<int>("Upgrade:NecroIntelligence", value); }
	}
	
	//------ UI Tutorial Popups ------
	public bool CampaignPopupSeen {
		// Popup flags are stored per slot, so each new slot starts with every flag false. The
		// Popups switch in SwDataSettings, by contrast, is shared by all slots.
		get { return TryGetValue<bool>("CampaignPopupSeen",false); }
                set { SetValue<bool>("CampaignPopupSeen", value); }
	}

	public bool ResearchPopupSeen {
		get { return TryGetValue<bool>("ResearchPopupSeen",false); }
                set { SetValue<bool>("ResearchPopupSeen", value); }
	}

	public bool ArmyPopupSeen {
		get { return TryGetValue<bool>("ArmyPopupSeen",false); }
                set { SetValue<bool>("ArmyPopupSeen", value); }
	}
	
	public bool StorePopupSeen {
		get { return TryGetValue<bool>("StorePopupSeen",false); }
                set { SetValue<bool>("StorePopupSeen", value); }
	}
	
	public bool WallPopupSeen {
		get { return TryGetValue<bool>("WallPopupSeen",false); }
                set { SetValue<bool>("WallPopupSeen", value); }
	}
	
	public bool SoulpitPopupSeen {
		get { return TryGetValue<bool>("SoulpitPopupSeen",false); }
                set { SetValue<bool>("SoulpitPopupSeen", value); }
	}
	
	public bool LabPopupSeen {
		get { return TryGetValue<bool>("LabPopupSeen",false); }
                set { SetValue<bool>("LabPopupSeen", value); }
	}
	
	public bool BoneyardPopupSeen {
		get { return TryGetValue<bool>("BoneyardPopupSeen",false); }
                set { SetValue<bool>("BoneyardPopupSeen", value); }
	}
	
	public bool NecroTowerPopupSeen {
		get { return TryGetValue<bool>("NecroTowerPopupSeen",false); }
                set { SetValue<bool>("NecroTowerPopupSeen", value); }
	}
	
	public bool GiantPopupSeen {
		get { return TryGetValue<bool>("GiantPopupSeen",false); }
                set { SetValue<bool>("GiantPopupSeen", value); }
	}
	
	public bool BombTabPopupSeen {
		get { return TryGetValue<bool>("BombTabPopupSeen",false); }
                set { SetValue<bool>("BombTabPopupSeen", value); }
	}

	public bool SoulpitUnlockPopupSeen {
		get { return TryGetValue<bool>("SoulpitUnlockPopupSeen",false); }
                set { SetValue<bool>("SoulpitUnlockPopupSeen", value); }
	}
	
	public bool LabUnlockPopupSeen {
		get { return TryGetValue<bool>("LabUnlockPopupSeen",false); }
                set { SetValue<bool>("LabUnlockPopupSeen", value); }
	}
	
	public bool BoneyardUnlockPopupSeen {
		get { return TryGetValue<bool>("BoneyardUnlockPopupSeen",false); }
                set { SetValue<bool>("BoneyardUnlockPopupSeen", value); }
	}
	
	public bool NecroTowerUnlockPopupSeen {
		get { return TryGetValue<bool>("NecroTowerUnlockPopupSeen",false); }
                set { SetValue<bool>("NecroTowerUnlockPopupSeen", value); }
	}
	
	public bool GiantUnlockPopupSeen {
		get { return TryGetValue<bool>("GiantUnlockPopupSeen",false); }
                set { SetValue<bool>("GiantUnlockPopupSeen", value); }
	}

	//------ Upgrades Unlocked? (Only Required For Branches) ------
	
	public bool soulpitAvailable {
		// The key is spelled "soulPitAvailable" with a capital P, unlike the property; saves match
		// on the key.
		get { return TryGetValue<bool>("soulPitAvailable",false); }
                set { SetValue<bool>("soulPitAvailable", value); }
	}
	
	public bool necrotowerAvailable {
		get { return TryGetValue<bool>("necrotowerAvailable",false); }
                set { SetValue<bool>("necrotowerAvailable", value); }
	}
	
	public bool boneyardAvailable {
		get { return TryGetValue<bool>("boneyardAvailable",false); }
                set { SetValue<bool>("boneyardAvailable", value); }
	}
	
	public bool labAvailable {
		get { return TryGetValue<bool>("labAvailable",false); }
                set { SetValue<bool>("labAvailable", value); }
	}
	
	public bool giantAvailable {
		get { return TryGetValue<bool>("giantAvailable",false); }
                set { SetValue<bool>("giantAvailable", value); }
	}
	
	public bool necroActionTaken {
		get { return TryGetValue<bool>("necroActionTaken",false); }
                set { SetValue<bool>("necroActionTaken", value); }
	}
	
	public bool zombieActionTaken {
		get { return TryGetValue<bool>("zombieActionTaken",false); }
                set { SetValue<bool>("zombieActionTaken", value); }
	}
	
	
	
	public int TotalGoldGained {
		// UpdateCurrency raises this only for positive amounts. For example, +50 then -20 gold
		// moves Gold by 30 but this total by 50.
		get { return TryGetValue<int>("TotalGoldGained",0); }
                set { SetValue<int>("TotalGoldGained", value); }
	}
	
	public int TotalSoulsGained {
		get { return TryGetValue<int>("TotalSoulsGained",0); }
                set { SetValue<int>("TotalSoulsGained", value); }
	}
}

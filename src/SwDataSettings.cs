/*
 * Holds data shared by every save slot, saved as one JSON string under the SETTINGSDATA_PREF
 * PlayerPrefs key by SwGameInstance.SaveSettings. Properties follow the same key-per-value pattern
 * as SwDataPlayer, and the sound, music and popup switches default to on. The diamond balance,
 * some upgrade unlocks and the per-slot text labels live here rather than in any one slot.
 */
using System;
using EvbeNia.LGJSONNODES;

public class SwDataSettings : HashNode {

	public SwDataSettings() : base(){

	}

	public bool SoundEffects {
		get { return TryGetValue<bool>("SoundEffects",true); }
                set { SetValue<bool>("SoundEffects", value); }
	}

	public bool Music {
		get { return TryGetValue<bool>("Music",true); }
                set { SetValue<bool>("Music", value); }
	}

	public bool Popups {
		get { return TryGetValue<bool>("Popups",true); }
                set { SetValue<bool>("Popups", value); }
	}

	public GoreLevel Gore {
                get { return (GoreLevel) Enum.Parse(typeof(GoreLevel),
                        TryGetValue<string>("Gore",GoreLevel.Medium.ToString())); }
                set { SetValue<string>("Gore", value.ToString()); }
	}

        /// <summary>
        /// Set to the slot passed to the latest InitPlayer. CreateSaveSlotString and both Force
        /// methods in SwGameInstance use it to choose which slot to label or read.
        /// </summary>
        public int LastPlayedSlot {
                get { return TryGetValue<int>("LastPlayedSlot",0); }
                set { SetValue<int>("LastPlayedSlot", value); }
        }

        public int Diamonds {
            // A fresh settings hash reports 10 diamonds. The balance is shared across slots and
            // persists whenever SaveSettings runs, which SavePlayer also triggers.
            get { return TryGetValue<int>("Diamonds",10); }
            set { SetValue<int>("Diamonds",value); }
        }



	//------ Upgrades (Some Required For Branches) ------
	public bool GiantCliffUnlocked {
		// Unlocks here are global across slots. Several keys match SwDataPlayer keys but live in
		// this separate hash.
		get { return TryGetValue<bool>("Upgrade:GiantCliff",false); }
                set { SetValue<bool>("Upgrade:GiantCliff", value); }
	}

	public bool BookOfIceUnlocked {
		get { return TryGetValue<bool>("Upgrade:BookOfIce",false); }
                set { SetValue<bool>("Upgrade:BookOfIce", value); }
	}

	public bool BookOfThunderUnlocked {
		get { return TryGetValue<bool>("Upgrade:BookOfThunder",false); }
                set { SetValue<bool>("Upgrade:BookOfThunder", value); }
	}

	public bool BookOfWindUnlocked {
		get { return TryGetValue<bool>("Upgrade:BookOfWind",false); }
                set { SetValue<bool>("Upgrade:BookOfWind", value); }
	}

	public bool WallAutoDefenseUnlocked {
		get { return TryGetValue<bool>("Upgrade:WallAutoDefense",false); }
                set { SetValue<bool>("Upgrade:WallAutoDefense", value); }
	}

	public bool SoulpitWidthUnlocked {
		// This is a bool here, while SwDataPlayer keeps an int level under the same key.
		get { return TryGetValue<bool>("Upgrade:SoulpitWidth",false); }
                set { SetValue<bool>("Upgrade:SoulpitWidth", value); }
	}

	public bool SoulpitPhUnlocked {
		get { return TryGetValue<bool>("Upgrade:SoulpitPh",false); }
                set { SetValue<bool>("Upgrade:SoulpitPh", value); }
	}

	public bool LabSoulstormUnlocked {
		get { return TryGetValue<bool>("Upgrade:LabSoulstorm",false); }
                set { SetValue<bool>("Upgrade:LabSoulstorm", value); }
	}

	public bool BoneyardPukeUnlocked {
		get { return TryGetValue<bool>("Upgrade:BoneyardPuke",false); }
                set { SetValue<bool>("Upgrade:BoneyardPuke", value); }
	}

	public bool BoneyardFlamingArrowsUnlocked {
		get { return TryGetValue<bool>("Upgrade:BoneyardFlamingArrows",false); }
                set { SetValue<bool>("Upgrade:BoneyardFlamingArrows", value); }
	}

	public bool NecroWillpowerUnlocked {
		get { return TryGetValue<bool>("Upgrade:NecroWillpower",false); }
                set { SetValue<bool>("Upgrade:NecroWillpower", value); }
	}




	//------ Mixpanel Tracked ------

	public int HighestLevelReached {
		// These counters use a prefixed key, default to 0 and change only through their setters.
		get { return TryGetValue<int>("MixPanel:HighestLevelReached",0); }
                set { SetValue<int>("MixPanel:HighestLevelReached", value); }
	}

	public int GameLaunchCount {
		get { return TryGetValue<int>("MixPanel:GameLaunchCount",0); }
                set { SetValue<int>("MixPanel:GameLaunchCount", value); }
	}

	public int StoreVisits {
		get { return TryGetValue<int>("MixPanel:StoreVisits",0); }
                set { SetValue<int>("MixPanel:StoreVisits", value); }
	}

	public int PurchasesMade {
		get { return TryGetValue<int>("MixPanel:PurchasesMade",0); }
                set { SetValue<int>("MixPanel:PurchasesMade", value); }
	}

	public int W3iOffersCompleted {
		get { return TryGetValue<int>("MixPanel:W3iOffersCompleted",0); }
                set { SetValue<int>("MixPanel:W3iOffersCompleted", value); }
	}
	
	
	
	public int TotalDiamondsGained {
		// UpdateCurrency adds positive diamond amounts here, so spending leaves it unchanged.
		get { return TryGetValue<int>("TotalDiamondsGained",0); }
                set { SetValue<int>("TotalDiamondsGained", value); }
	}



	public SimpleArrayNode<string> SlotStrings {
		get {
			// The child array is stored under "SlotString", not the property name.
			SimpleArrayNode<string> temp = GetOrCreateChild<SimpleArrayNode<string>>("SlotString");
			// Runs on every get but pads only an empty array. It adds four "<empty>" labels to
			// match the four slots FirstFreeSlot checks, so indexes 0 to 3 work on a fresh
			// install; a partly filled array is returned as is.
			if(temp.Count() == 0) {
				temp.Add("<empty>");
				temp.Add("<empty>");
				temp.Add("<empty>");
				temp.Add("<empty>");
			}

			return temp;
		}
	}
}

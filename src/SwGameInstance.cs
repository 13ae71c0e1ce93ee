/*
 * Loads, saves and edits game state in PlayerPrefs: one JSON string per save slot under a prefixed
 * key, plus one settings string. InitSettings must run before InitPlayer, because InitPlayer
 * writes settings.LastPlayedSlot and saves settings; SavePlayer then needs a loaded player. Gold
 * and Souls live in slot data and Diamonds in settings. UpdateCurrency changes all three and then
 * notifies registered callbacks. The Force methods rewrite the stored slot string directly, so a
 * change persists without a full SavePlayer.
 */
using System;
using UnityEngine;
using EvbeNia;
using EvbeNia.LGJSONNODES;

public class SwGameInstance : LgBaseClass {


	public enum Currency {
		Gold,
		Souls,
		Diamonds
	}


	/// <summary>
	/// Slot N is stored under this prefix followed by N, so slot 2 uses "SwPlayerData:2".
	/// </summary>
	public const string PLAYERDATA_PREF_PREFIX = "SwPlayerData:";
	public const string SETTINGSDATA_PREF = "SwSettingsData";

        public static SwDataPlayer player = null;
        public static SwDataSettings settings;

        private static bool playerInitialized;
        public static int playerSaveSlot;
        

        // Load saved game data
        public static void InitPlayer(int saveSlot) {
                DebugLog("Initializing Player #" + saveSlot);

                object temp = null;

                // GetString returns an empty string for a missing key, so an unused slot hands
                // null to HashNode.Create.
                string s = PlayerPrefs.GetString(PLAYERDATA_PREF_PREFIX + saveSlot);
                if(s.Length > 0) {
                        temp = JSON.JsonDecode(s);
                }

		player = HashNode.Create<SwDataPlayer>(temp, null, "root");

                playerInitialized = true;
                playerSaveSlot = saveSlot;

                // Needs settings, so InitSettings must already have run. CreateSaveSlotString and
                // the Force methods later read the slot recorded here.
                settings.LastPlayedSlot = playerSaveSlot;
                SaveSettings();

                // A stored DEBUG_NONE book is replaced before SetSoulBombCost runs.
                if(player.EquippedSpellbook == SwGlobals.Spellbook.DEBUG_NONE)
                        player.EquippedSpellbook = SwGlobals.Spellbook.BookOfTheDead;
                SwGameUtils.SetSoulBombCost();

	}

        public static bool SaveSlotUsed(int saveSlot) {
                return PlayerPrefs.HasKey(PLAYERDATA_PREF_PREFIX + saveSlot);
        }

        public static int FirstFreeSlot() {
                // Checks slots 0 to 3 in order and returns the first one with no stored key, or -1
                // when all four are taken. With slots 0 and 1 used, it returns 2.
                for(int i = 0; i < 4; i++) {
                        if(!SaveSlotUsed(i)) {
                                return i;
                        }
                }
                return -1;
        }

        public static void InitSettings() {
                DebugLog("Initializing Settings");
                object temp = null;

                string s = PlayerPrefs.GetString(SETTINGSDATA_PREF);
                if(s.Length > 0) {
                        temp = JSON.JsonDecode(s);
                }

                settings = HashNode.Create<SwDataSettings>(temp, null, "root");
        }

        //Save the currently loaded game
        public static void SavePlayer() {

                DebugAssert(playerInitialized, "Must first Load a Player's Game before Saving. Call InitPlayer(int) first.");

                string s = JSON.JsonEncode(player.json);
                PlayerPrefs.SetString(PLAYERDATA_PREF_PREFIX + playerSaveSlot, s);

                // The label is rebuilt after the slot string is written, then SaveSettings
                // persists it, because labels are stored in settings.
                CreateSaveSlotString();
                SaveSettings();
        }

        public static void DeletePlayer(int saveSlot) {
                PlayerPrefs.DeleteKey(PLAYERDATA_PREF_PREFIX + saveSlot);
                // The label is saved with the settings, so a cleared slot stays "<empty>" after a
                // restart.
                settings.SlotStrings[saveSlot] = "<empty>";
                SaveSettings();
        }

        public static bool IsPlayerInitialized() {
                return playerInitialized;
        }

        public static void PrintCurrentPlayer() {
                DebugLog("Player Save Data: " + player.DebugPrint(true));
                DebugLog("Settings Save Data: " + settings.DebugPrint(true));
        }

        public static void SaveSettings() {
                DebugLog("Saving Settings");
                string s = JSON.JsonEncode(settings.json);
                PlayerPrefs.SetString(SETTINGSDATA_PREF, s);
        }

        // For future implementation of Prize Wheel popup
		public static void ShowPrizeWheelPopup (bool showPopup){
			player.firstPrizeWheelVisit = showPopup;
		}
		
		public static bool IsFirstPrizeWheelVisit () {
			return player.firstPrizeWheelVisit;
		}

	
        private static void CreateSaveSlotString() {

                string s = "Stage ";
                s += player.CurrentLevel;
                s += " - ";
                // Level 7 gives "Stage 7 - " followed by the abbreviated month and day.
                s += System.DateTime.Now.ToString("MMM d");

                // Written at LastPlayedSlot, which InitPlayer sets to playerSaveSlot.
                settings.SlotStrings[settings.LastPlayedSlot] = s;
        }



        public static bool HasSufficientCurrency(Currency currencyType, int neededAmount) {
            
            bool hasSufficient = true;

            switch(currencyType) {
                case Currency.Gold:
                    // Each case tests the balance minus the amount against zero. With 30 gold and
                    // 50 needed, the result is -20, so the check fails.
                    hasSufficient = player.Gold - neededAmount >= 0;
                    break;
                case Currency.Souls:
                    hasSufficient = player.Souls - neededAmount >= 0;
                    break;
                case Currency.Diamonds:
                    hasSufficient = settings.Diamonds - neededAmount >= 0;
                    break;
            }

            return hasSufficient;
        }

        /// <summary>
        /// Updates the currency.
	/// This is the only way to update currency values. 
        /// addedAmount value should be negative when deducting currency.
        /// </summary>
        public static void UpdateCurrency(Currency currencyType, int addedAmount, bool forceSave = false) {

            // Negating turns a deduction into the needed amount: adding -40 souls checks that at
            // least 40 are held.
            DebugAssert(HasSufficientCurrency(currencyType, -addedAmount), "Attempt to change currency would bring ammount to less than 0.");

            switch(currencyType) {
                case Currency.Diamonds:
                    settings.Diamonds += addedAmount;
                    if(addedAmount > 0) settings.TotalDiamondsGained += addedAmount;
                    break;
                case Currency.Gold:
                    player.Gold += addedAmount;
                    if(addedAmount > 0) player.TotalGoldGained += addedAmount;
                    break;
                case Currency.Souls:
                    player.Souls += addedAmount;
                    if(addedAmount > 0) player.TotalSoulsGained += addedAmount;
                    break;
            }

            // Other changes stay in memory until a save; forceSave also writes this change
            // straight into the stored slot string.
            if(forceSave) ForceCurrencySaveToPlayer(currencyType, addedAmount);

            // Callbacks fire after the balance and totals are updated, so they see the new values.
            if(DoCurrencyUpdate != null) DoCurrencyUpdate();
        }

        //only call if game is interupted by store purchase; If done on every currency change, is wasteful
        private static void ForceCurrencySaveToPlayer(Currency currencyType, int addedAmount) {

            DebugAssert(currencyType != Currency.Diamonds,"You are using this wrong. This is intended to only be used when purchasing souls or gold with diamonds. Talk to Robin.");

            //initialize temp player
            object temp = null;
            int lastPlayed = settings.LastPlayedSlot;
            // Loads the stored copy of the slot rather than the in-memory player, so only this
            // change is added to what was last saved.
            string playerString = PlayerPrefs.GetString(PLAYERDATA_PREF_PREFIX + lastPlayed);
            if(playerString.Length > 0) 
                temp = JSON.JsonDecode(playerString);
            SwDataPlayer tempPlayer = HashNode.Create<SwDataPlayer>(temp, null, "root");

            //make changes to temp player
            switch(currencyType) {
                case Currency.Gold:
                    tempPlayer.Gold += addedAmount;
                    tempPlayer.TotalGoldGained += addedAmount;
                    break;
                case Currency.Souls:
                    tempPlayer.Souls += addedAmount;
                    tempPlayer.TotalSoulsGained += addedAmount;
                    break;
            }

            //save temp player
            string tempPlayerString = JSON.JsonEncode(tempPlayer.json);
            PlayerPrefs.SetString(PLAYERDATA_PREF_PREFIX + playerSaveSlot, tempPlayerString);
        }

		public static void ForceUpgradeSaveToPlayer(string upgradeID, object value){
			object temp = null;
            int lastPlayed = settings.LastPlayedSlot;
            string playerString = PlayerPrefs.GetString(PLAYERDATA_PREF_PREFIX + lastPlayed);
            if(playerString.Length > 0) 
                temp = JSON.JsonDecode(playerString);
            SwDataPlayer tempPlayer = HashNode.Create<SwDataPlayer>(temp, null, "root");
			
			// Uses the same prefix as SwDataPlayer, so "LabSoulbomb" updates LabSoulbombLevel's
			// key. An existing key is overwritten and a missing one is added.
			string upgradeAsString = "Upgrade:" + upgradeID;
			if ( tempPlayer.hash.ContainsKey(upgradeAsString) ){
				tempPlayer.hash[upgradeAsString] = value;
			} else {
				tempPlayer.hash.Add(upgradeAsString, value);
			}
			
			//save temp player
            string tempPlayerString = JSON.JsonEncode(tempPlayer.json);
            PlayerPrefs.SetString(PLAYERDATA_PREF_PREFIX + playerSaveSlot, tempPlayerString);
		}




        /// <summary>
        /// Removing a callback that was never added leaves the multicast delegate unchanged.
        /// </summary>
        public static void AddCurrencyCallback(Action callback) { DoCurrencyUpdate += callback; }
        public static void RemoveCurrencyCallback(Action callback) { DoCurrencyUpdate -= callback; }
        /// <summary>
        /// Null until a callback is added and again after all are removed, which is why
        /// UpdateCurrency checks it before invoking.
        /// </summary>
        public static Action DoCurrencyUpdate;
}

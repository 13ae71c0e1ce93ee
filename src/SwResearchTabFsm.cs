/*
 * Runs the research tab as a state machine. Start reads the upgrade table and the upgrade config
 * as JSON, darkens sub-tab buttons above the player's level and fills the border colour list.
 * ShowTab then enters either the one-time research help popup or the wall sub-tab. Each sub-tab
 * state redraws its info panel from the player's upgrade levels, records itself in
 * lastSubTabState, and sends clicks to another sub-tab (through a one-time help popup), to a
 * purchase popup, or to the spellbook list. Purchase states take prices and shown values mostly
 * from upgradeConfig, pick gold or diamonds with the matching shortfall popup, and write the new
 * level or unlock flag to the player and, for some top tiers, to shared settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.FileIO;
using EvbeNia.LGJSONNODES;
using EvbeNia.UI;

/// <summary>
/// Every nested state is built once in the constructor and reused for the life of this object. Each
/// one reaches back here through its mainFsm field for the parsed config, the colour list, the
/// click sound, lastSubTabState and the other states it swaps to, so those members are internal or
/// nested-visible rather than passed around.
/// </summary>
public class SwResearchTabFsm : SwTabFsm {

	// Sub fsm's
	SwResearchTabFsm.WallSubTabState wallState;
	SwResearchTabFsm.LabSubTabState labState;
	SwResearchTabFsm.PitSubTabState pitState;
	SwResearchTabFsm.ZombieSubTabState zombieState;
	SwResearchTabFsm.NecroSubTabState necroState;
	SwResearchTabFsm.GiantSubTabState giantState;
	SpellbookStates.SpellbookListState spellBookState;
	/// <summary>
	/// Entered from ShowTab only while the player's ResearchPopupSeen flag is still false; ShowTab
	/// sets that flag before the swap.
	/// </summary>
	SwFirstVisitState firstVisitState;
	SwResearchTabFsm.WallFirstVisitState wallPopupState;
	SwResearchTabFsm.LabFirstVisitState labPopupState;
	SwResearchTabFsm.PitFirstVisitState pitPopupState;
	SwResearchTabFsm.ZombieFirstVisitState zombiePopupState;
	SwResearchTabFsm.NecroFirstVisitState necroPopupState;
	SwResearchTabFsm.GiantFirstVisitState giantPopupState;
	/// <summary>
	/// Both shortfall popups are handed to the purchase states. All of them except
	/// PurchaseWallAutoDefenseState overwrite the one they use inside SetCostsAndCurrancy, so the
	/// constructor argument is only a starting value.
	/// </summary>
	SwResearchTabFsm.InsufficientCurrencyState insufficientCurrencyState;
	SwResearchTabFsm.InsufficientDiamondsState insufficientDiamondsState;

	/// <summary>
	/// One purchase state per upgrade button. The sub-tab states call SetAvailability(true) on them
	/// when the prerequisites are met and swap into them from their click handlers.
	/// </summary>
	SwResearchTabFsm.PurchaseWallHealthState				purchaseWallHealth;
	SwResearchTabFsm.PurchaseWallAutoDefenseState			purchaseWallAutoDefense;
	SwResearchTabFsm.PurchaseSoulPitDepthState				purchaseSoulPitDepth;
	SwResearchTabFsm.PurchaseSoulPitPhState					purchaseSoulPitPh;
	SwResearchTabFsm.PurchaseSoulPitWidthState				purchaseSoulPitWidth;
	SwResearchTabFsm.PurchaseLabGhouGlueState				purchaseLabGhouGlue;
	SwResearchTabFsm.PurchaseLabSoulBombState				purchaseLabSoulBomb;
	SwResearchTabFsm.PurchaseLabSoulStormState				purchaseLabSoulStorm;
	SwResearchTabFsm.PurchaseBoneyardPukeState				purchaseBoneyardPuke;
	SwResearchTabFsm.PurchaseBoneyardFireArrowsState		purchaseBoneyardFireArrows;
	SwResearchTabFsm.PurchaseBoneyardBunkBedsState			purchaseBoneyardBunkBeds;
	SwResearchTabFsm.PurchaseBoneyardDrawSpeedState			purchaseBoneyardDrawSpeed;
	SwResearchTabFsm.PurchaseNecroHealthState				purchaseNecroHealth;
	SwResearchTabFsm.PurchaseNecroIntelligenceState			purchaseNecroIntelligence;
	SwResearchTabFsm.PurchaseNecroWillpowerState			purchaseNecroWillpower;
	SwResearchTabFsm.PurchaseGiantArmStrengthState			purchaseGiantArmStrength;
	SwResearchTabFsm.PurchaseGiantBackStrengthState			purchaseGiantBackStrength;
	SwResearchTabFsm.PurchaseGiantShaleHailState			purchaseGiantShaleHail;

	/// <summary>
	/// Found in Start under tabPanel. ActivateTabsByUpgradeLevel and every sub-tab state search for
	/// their tab buttons and arrows beneath it, so it is null, and those lookups cannot work, until
	/// Start has run.
	/// </summary>
	public iGUIContainer subTabContainer;
	/// <summary>
	/// Written by each sub-tab's EnterState. Both shortfall popups return here when OK is pressed,
	/// which lands the player back on the sub-tab they were browsing. It stays null until the first
	/// sub-tab is entered.
	/// </summary>
	LgFsmState	lastSubTabState = null;

	internal LgFsmState wallUpgradeState;

	/// <summary>
	/// Parsed in Start only while null and reset to null in Stop, so the first Start after a Stop
	/// parses the file text again instead of reusing the old object.
	/// </summary>
	internal SwUpgradesHash.UpgradesHash	 upgrades = null;
	/// <summary>
	/// Supplies every config-based price, currency flag and bonus value used by the purchase
	/// states. Rows are fetched with GetProperty using a level number turned into a string, e.g.
	/// "1".
	/// </summary>
	internal SwUpgradesConfigHash.UpgradesConfigHash	 upgradeConfig = null;
	LgTxtFileReader	fileReader = new LgTxtFileReader();


	// Display Stuff
	Color				colorL0;
	Color				colorL1;
	Color				colorL2;
	Color				colorL3;

	/// <summary>
	/// Border shades indexed by upgrade level. SetDisplayColorValues appends colorL0 to colorL3 in
	/// that order, so index 2 is colorL2. The pit, lab, zombie, necro and giant sub-tabs index it
	/// directly with a 0-to-3 upgrade level.
	/// </summary>
	List<Color>			colorVals = new List<Color>();

	/// <summary>
	/// Name of the click sound. The nested states reach it through mainFsm and play it before
	/// handling a button.
	/// </summary>
	string				buttonPressSFX = "ButtonPress";

	/// <summary>
	/// Order matters here. The sub-tab states are created first because the purchase states take
	/// them as return targets and the spellbook state takes necroState. The two shortfall popups
	/// must exist before the purchase states that receive them; building any of these later would
	/// pass null fields in.
	/// </summary>
	public SwResearchTabFsm() : base ("SwResearchTabFsm", "pnl_ResearchTab") {
		wallState			= new WallSubTabState(this);
		labState			= new LabSubTabState(this);
		pitState			= new PitSubTabState(this);
		zombieState			= new ZombieSubTabState(this);
		necroState			= new NecroSubTabState(this);
		giantState			= new GiantSubTabState(this);
		// The spellbook list is given necroState; the necro sub-tab is the state that swaps into
		// it.
		spellBookState		= new SpellbookStates.SpellbookListState(this, necroState);

		wallPopupState		= new WallFirstVisitState(this);
		labPopupState		= new LabFirstVisitState(this);
		pitPopupState		= new PitFirstVisitState(this);
		zombiePopupState	= new ZombieFirstVisitState(this);
		necroPopupState		= new NecroFirstVisitState(this);
		giantPopupState		= new GiantFirstVisitState(this);

		// The research help popup is built with the localized title and body, wallPopupState and a
		// texture name.
		firstVisitState		=
		new SwFirstVisitState(this, SwGameStrings.GetString("HelpPopupEnterResearchTitle"),
		                      SwGameStrings.GetString("HelpPopupEnterResearchBody"),
							  wallPopupState, "GhouGlueButtonNormal");

		insufficientCurrencyState = new InsufficientCurrencyState(this);
		insufficientDiamondsState = new InsufficientDiamondsState(this);

		// Most purchase states start out pointing at the gold warning. They swap in the diamond
		// warning themselves when the cost for the next step is charged in diamonds.
		purchaseWallHealth			=
		new PurchaseWallHealthState
			(this, wallState, insufficientCurrencyState);
		purchaseWallAutoDefense		=
		new PurchaseWallAutoDefenseState
			(this, wallState, insufficientCurrencyState);
		purchaseSoulPitDepth		=
		new PurchaseSoulPitDepthState
			(this, pitState, insufficientCurrencyState);
		// Soul pit pH starts on the diamond warning. Its SetCostsAndCurrancy moves to the gold
		// warning once the SoulpitPhUnlocked settings flag is set.
		purchaseSoulPitPh			=
		new PurchaseSoulPitPhState
			(this, pitState, insufficientDiamondsState);
		purchaseSoulPitWidth		=
		new PurchaseSoulPitWidthState
			(this, pitState, insufficientCurrencyState);
		purchaseLabGhouGlue			=
		new PurchaseLabGhouGlueState
			(this, labState, insufficientCurrencyState);
		purchaseLabSoulBomb			=
		new PurchaseLabSoulBombState
			(this, labState, insufficientCurrencyState);
		// Soul storm also starts on the diamond warning. Its SetCostsAndCurrancy switches to gold
		// once LabSoulstormUnlocked is set in settings.
		purchaseLabSoulStorm		=
		new PurchaseLabSoulStormState
			(this, labState, insufficientDiamondsState);
		purchaseBoneyardBunkBeds	=
		new PurchaseBoneyardBunkBedsState
			(this, zombieState, insufficientCurrencyState);
		purchaseBoneyardDrawSpeed	=
		new PurchaseBoneyardDrawSpeedState
			(this, zombieState, insufficientCurrencyState);
		// Fire arrows starts on the diamond warning as well. It is replaced by the gold warning
		// after BoneyardFlamingArrowsUnlocked is set in settings.
		purchaseBoneyardFireArrows	=
		new PurchaseBoneyardFireArrowsState
			(this, zombieState, insufficientDiamondsState);
		purchaseBoneyardPuke		=
		new PurchaseBoneyardPukeState
			(this, zombieState, insufficientCurrencyState);
		purchaseNecroHealth			=
		new PurchaseNecroHealthState
			(this, necroState, insufficientCurrencyState);
		purchaseNecroIntelligence	=
		new PurchaseNecroIntelligenceState
			(this, necroState, insufficientCurrencyState);
		purchaseNecroWillpower		=
		new PurchaseNecroWillpowerState
			(this, necroState, insufficientCurrencyState);
		purchaseGiantArmStrength	=
		new PurchaseGiantArmStrengthState
			(this, giantState, insufficientCurrencyState);
		purchaseGiantBackStrength	=
		new PurchaseGiantBackStrengthState
			(this, giantState, insufficientCurrencyState);
		purchaseGiantShaleHail		=
		new PurchaseGiantShaleHailState
			(this, giantState, insufficientCurrencyState);
	}

	/// <summary>
	/// subTabContainer is fetched before ActivateTabsByUpgradeLevel because that method searches
	/// under it. The colour list is filled before any sub-tab can be entered because each sub-tab's
	/// SetBorderColors reads it.
	/// </summary>
	public override void Start() {
		base.Start();

		subTabContainer = LgiGUIManager.GetElement<iGUIContainer>("pnl_ResearchTab", tabPanel);

		// Both files are read on every Start, but their text is parsed below only when the
		// matching field is still null.
		string upgradesFile		= fileReader.ReadFile("Upgrades/Upgrades_Maelnik");
		string configFile		= fileReader.ReadFile("ConfigFiles/MaelnikUpgrades");

		if (upgrades == null)
			upgrades = SimpleNode.CreateFromJsonString<SwUpgradesHash.UpgradesHash>(upgradesFile);
		if (upgradeConfig == null)
			upgradeConfig = SimpleNode.CreateFromJsonString<SwUpgradesConfigHash.UpgradesConfigHash>(configFile);

		upgradeConfig.DebugPrint(true);

		ActivateTabsByUpgradeLevel();
		SetDisplayColorValues();

		// null is swapped in, so no sub-tab is active yet; ShowTab chooses the first state when
		// the tab is opened.
		SwapState(null);
	}

	/// <summary>
	/// Clearing both tables makes the next Start parse fresh copies from the files.
	/// </summary>
	public override void Stop() {
		base.Stop();
		upgrades = null;
		upgradeConfig = null;
	}

	/// <summary>
	/// Builds four shades from white to strong green. Green and alpha stay at 1, while red and blue
	/// drop together through 1.0, 0.83, 0.66 and 0.33. A deeper green therefore marks a higher
	/// upgrade level on the borders.
	/// </summary>
	void SetDisplayColorValues() {
		colorL0 = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		colorVals.Add(colorL0);
		colorL1 = new Color(0.83f, 1.0f, 0.83f, 1.0f);
		colorVals.Add(colorL1);
		colorL2 = new Color(0.66f, 1.0f, 0.66f, 1.0f);
		colorVals.Add(colorL2);
		colorL3 = new Color(0.33f, 1.0f, 0.33f, 1.0f);
		colorVals.Add(colorL3);
	}

	/// <summary>
	/// The seen flag is written before the swap, so the research help popup appears only on the
	/// first visit and later openings go straight to the wall sub-tab. base.ShowTab runs after the
	/// first state has been chosen.
	/// </summary>
	public override void ShowTab() {
		// Display first visit popup

		if(SwGameInstance.player.ResearchPopupSeen == false) {
			SwGameInstance.player.ResearchPopupSeen = true;
			SwapState(firstVisitState);
		} else {
			SwapState(wallState);
		}
		base.ShowTab();

	}

	/// <summary>
	/// Called first by each sub-tab's click handler. A click counts as a sub-tab switch when the
	/// element name contains img_Enabled or img_Disabled. The target is chosen by the parent
	/// container's name, so a darkened tab image switches tabs just like a lit one. handled is set
	/// true for any such image, even when the parent matches none of the six containers.
	/// </summary>
	public override void CheckForSubTabChange(iGUIElement caller, ref bool handled) {
		if (caller.name.Contains("img_Enabled") || caller.name.Contains("img_Disabled")) {
			handled = true;
			if (caller.transform.parent.name.Contains("ctn_NecroSubTab")) {
				LgAudioManager.PlaySfx(buttonPressSFX, 0);
				// While the sub-tab's seen flag is false, the click goes to its help popup. That
				// popup sets the flag on entry and lands on the sub-tab from OK or skip; later
				// clicks go straight to the sub-tab.
				if (SwGameInstance.player.NecroTowerPopupSeen == false)
					SwapState(necroPopupState);
				else
					SwapState(necroState);
			}
			// The wall tab uses the same rule: the help popup is shown once, then the sub-tab
			// opens directly.
			if (caller.transform.parent.name.Contains("ctn_WallSubTab")) {
				LgAudioManager.PlaySfx(buttonPressSFX, 0);
				if (SwGameInstance.player.WallPopupSeen == false)
					SwapState(wallPopupState);
				else
					SwapState(wallState);
			}
			// The giant tab uses GiantPopupSeen. Opening it below level 20 is still allowed; the
			// giant sub-tab then shows its locked description.
			if (caller.transform.parent.name.Contains("ctn_GiantSubTab")) {
				LgAudioManager.PlaySfx(buttonPressSFX, 0);
				if (SwGameInstance.player.GiantPopupSeen == false)
					SwapState(giantPopupState);
				else
					SwapState(giantState);
			}
			// Lab switches follow the same flag-then-sub-tab rule, using LabPopupSeen.
			if (caller.transform.parent.name.Contains("ctn_LabSubTab")) {
				LgAudioManager.PlaySfx(buttonPressSFX, 0);
				if (SwGameInstance.player.LabPopupSeen == false)
					SwapState(labPopupState);
				else
					SwapState(labState);
			}
			// The pit tab is tied to SoulpitPopupSeen, which PitFirstVisitState sets when it is
			// entered.
			if (caller.transform.parent.name.Contains("ctn_PitSubTab")) {
				LgAudioManager.PlaySfx(buttonPressSFX, 0);
				if (SwGameInstance.player.SoulpitPopupSeen == false)
					SwapState(pitPopupState);
				else
					SwapState(pitState);
			}
			// The zombie container is tied to BoneyardPopupSeen, the flag that
			// ZombieFirstVisitState sets.
			if (caller.transform.parent.name.Contains("ctn_ZombieSubTab")) {
				LgAudioManager.PlaySfx(buttonPressSFX, 0);
				if (SwGameInstance.player.BoneyardPopupSeen == false)
					SwapState(zombiePopupState);
				else
					SwapState(zombieState);
			}
		}
	}

	/// <summary>
	/// This method only darkens. For each tab whose minimum player level is not reached, it shows
	/// img_Disabled and hides img_Enabled, and it never switches them back here. Example at level
	/// 12: giant (needs 20) and necro (needs 15) are darkened, while zombie (10), lab (5) and pit
	/// (3) keep their current images. The wall tab has no threshold and is not looked up.
	/// </summary>
	void ActivateTabsByUpgradeLevel() {
		iGUIContainer	GiantSubTabButton = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab", subTabContainer);
		iGUIContainer	NecroSubTabButton = LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab", subTabContainer);
		iGUIContainer	ZombieSubTabButton = LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab", subTabContainer);
		iGUIContainer	PitSubTabButton = LgiGUIManager.GetElement<iGUIContainer>("ctn_PitSubTab", subTabContainer);
		iGUIContainer	LabSubTabButton = LgiGUIManager.GetElement<iGUIContainer>("ctn_LabSubTab", subTabContainer);

		iGUIImage	GiantImgEnabled = LgiGUIManager.GetElement<iGUIImage>("img_Enabled", GiantSubTabButton);
		iGUIImage	GiantImgDisabled = LgiGUIManager.GetElement<iGUIImage>("img_Disabled", GiantSubTabButton);
		iGUIImage	NecroImgEnabled = LgiGUIManager.GetElement<iGUIImage>("img_Enabled", NecroSubTabButton);
		iGUIImage	NecroImgDisabled = LgiGUIManager.GetElement<iGUIImage>("img_Disabled", NecroSubTabButton);
		iGUIImage	ZombieImgEnabled = LgiGUIManager.GetElement<iGUIImage>("img_Enabled", ZombieSubTabButton);
		iGUIImage	ZombieImgDisabled = LgiGUIManager.GetElement<iGUIImage>("img_Disabled", ZombieSubTabButton);
		iGUIImage	PitImgEnabled = LgiGUIManager.GetElement<iGUIImage>("img_Enabled", PitSubTabButton);
		iGUIImage	PitImgDisabled = LgiGUIManager.GetElement<iGUIImage>("img_Disabled", PitSubTabButton);
		iGUIImage	LabImgEnabled = LgiGUIManager.GetElement<iGUIImage>("img_Enabled", LabSubTabButton);
		iGUIImage	LabImgDisabled = LgiGUIManager.GetElement<iGUIImage>("img_Disabled", LabSubTabButton);

		// Set Enable/Disable state for each tab
		//  img_Disabled is a darkening of the gfx, so we disable the tab if we are
		//  below the min level for that tab
		if (SwGameInstance.player.CurrentLevel < 20) {
			GiantImgDisabled.setEnabled(true);
			GiantImgEnabled.setEnabled(false);
		}
		if (SwGameInstance.player.CurrentLevel < 15) {
			NecroImgDisabled.setEnabled(true);
			NecroImgEnabled.setEnabled(false);
		}
		if (SwGameInstance.player.CurrentLevel < 10) {
			ZombieImgDisabled.setEnabled(true);
			ZombieImgEnabled.setEnabled(false);
		}
		if (SwGameInstance.player.CurrentLevel < 5) {
			LabImgDisabled.setEnabled(true);
			LabImgEnabled.setEnabled(false);
		}
		if (SwGameInstance.player.CurrentLevel < 3) {
			PitImgDisabled.setEnabled(true);
			PitImgEnabled.setEnabled(false);
		}
	}

	#region Purchase States
	/// <summary>
	/// Wall health differs from the other levelled upgrades in two ways. Its config rows sit one
	/// above the level, so the data for level n is row n+1. The base is given 0 and 5, matching the
	/// "/5" shown on the wall sub-tab. The top step is paid in diamonds until the shared settings
	/// flag is set, and reaching it unlocks auto defense.
	/// </summary>
	class PurchaseWallHealthState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseWallHealthState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 5) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			LgBaseClass.DebugLog("WALL " + currentLevel.ToString() + " " + nextLevel.ToString() + " " + maxLevel.ToString());
			return SwGameInstance.player.WallHealthLevel;
		}
		/// <summary>
		/// Three cases for the step to nextLevel. At the top step with WallAutoDefenseUnlocked
		/// false in settings, the price is the row's Cost in diamonds. At the top step after that
		/// flag is set, it is SecondaryCost in gold. Any lower step costs Cost in gold. Example:
		/// nextLevel 3 reads Cost from row "4" in gold.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			LgBaseClass.DebugLog("Next Level = " + nextLevel);
			LgBaseClass.DebugLog("Cost = " + mainFsm.upgradeConfig.Wall.Health.GetProperty(nextLevel.ToString()).Cost);
			// Swapping the shortfall state together with the currency keeps the warning shown in
			// line with the currency being charged.
			if (nextLevel == maxLevel && SwGameInstance.settings.WallAutoDefenseUnlocked == false) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
				upgradeCost = mainFsm.upgradeConfig.Wall.Health.GetProperty((nextLevel+1).ToString()).Cost;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
				if (nextLevel == maxLevel && SwGameInstance.settings.WallAutoDefenseUnlocked == true) {
					upgradeCost = mainFsm.upgradeConfig.Wall.Health.GetProperty((nextLevel+1).ToString()).SecondaryCost;
				} else {
					upgradeCost = mainFsm.upgradeConfig.Wall.Health.GetProperty((nextLevel+1).ToString()).Cost;
				}

			}
		}
		/// <summary>
		/// The current value comes from row currentLevel+1 and the next from row nextLevel+1, the
		/// same offset as SetCostsAndCurrancy. Going from level 2 to 3, the popup shows the Values
		/// of rows "3" and "4". The same bonus string formats both values.
		/// </summary>
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Wall.Health.GetProperty((currentLevel+1).ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Wall.Health.GetProperty((nextLevel+1).ToString()).Value.ToString();
			}
			CreatePopup (
			             SwGameStrings.GetString("PopupPurchWallHealthTitle"),
			             SwGameStrings.GetString("PopupPurchWallHealthBody"),
			             LgBaseClass.FindTexture("WallHealthIcon"),
			             SwGameStrings.GetString("PopupPurchWallHealthBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchWallHealthBonus", nextValStr)
			);
		}
		/// <summary>
		/// Stores nextLevel first. At the top level, both branches set the player's auto defense
		/// flag. Only the first time, while the settings flag is false, does it also force-save the
		/// health level and the auto defense unlock and set the settings flag. Setting that flag is
		/// what moves later top-step purchases to the gold SecondaryCost branch above.
		/// </summary>
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.WallHealthLevel = nextLevel;
			if (SwGameInstance.player.WallHealthLevel == maxLevel) {
				if (SwGameInstance.settings.WallAutoDefenseUnlocked == false) {
					SwGameInstance.ForceUpgradeSaveToPlayer("WallHealth", maxLevel);
					SwGameInstance.ForceUpgradeSaveToPlayer("WallAutoDefense", true);
					SwGameInstance.settings.WallAutoDefenseUnlocked = true;
					SwGameInstance.player.WallAutoDefenseUnlocked = true;
				} else {
					SwGameInstance.player.WallAutoDefenseUnlocked = true;
				}
			}
		}
	}

	/// <summary>
	/// Soul pit depth keys its config rows by the level itself, unlike wall health. The base is
	/// given 0 and 3, matching the "/3" label on the pit sub-tab.
	/// </summary>
	class PurchaseSoulPitDepthState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseSoulPitDepthState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.SoulpitDepthLevel;
		}
		/// <summary>
		/// Each row chooses its own currency through UsesDiamond, and the shortfall warning that
		/// goes with it.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Soulpit.Depth.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Soulpit.Depth.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		/// <summary>
		/// Rows are read at currentLevel and nextLevel directly. At level 0 the current value comes
		/// from row "0"; going from 1 to 2 the popup shows the Values of rows "1" and "2".
		/// </summary>
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Soulpit.Depth.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Soulpit.Depth.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchSPDepthTitle"),
			             SwGameStrings.GetString("PopupPurchSPDepthBody"),
			             LgBaseClass.FindTexture("SoulpitDepthIcon"),
			             SwGameStrings.GetString("PopupPurchSPDepthBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchSPDepthBonus", nextValStr)
			);
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.SoulpitDepthLevel = nextLevel;
		}
	}

	/// <summary>
	/// Width follows the same diamond-then-gold rule for its top level as wall health, but its rows
	/// are keyed by the level itself and the rule hangs on the SoulpitWidthUnlocked settings flag.
	/// </summary>
	class PurchaseSoulPitWidthState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseSoulPitWidthState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.SoulpitWidthLevel;
		}
		/// <summary>
		/// The first purchase of the top level costs that row's Cost in diamonds. After
		/// SoulpitWidthUnlocked is set, the same step costs its SecondaryCost in gold. Lower steps
		/// cost Cost in gold. Example: nextLevel 2 below the top reads Cost from row "2".
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			if (nextLevel == maxLevel && SwGameInstance.settings.SoulpitWidthUnlocked == false) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
				upgradeCost = mainFsm.upgradeConfig.Soulpit.Width.GetProperty(nextLevel.ToString()).Cost;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
				if (nextLevel == maxLevel && SwGameInstance.settings.SoulpitWidthUnlocked == true) {
					upgradeCost = mainFsm.upgradeConfig.Soulpit.Width.GetProperty(nextLevel.ToString()).SecondaryCost;
				} else {
					upgradeCost = mainFsm.upgradeConfig.Soulpit.Width.GetProperty(nextLevel.ToString()).Cost;
				}
			}
		}
		/// <summary>
		/// Current and next Values come from rows currentLevel and nextLevel; going from 0 to 1
		/// they come from rows "0" and "1".
		/// </summary>
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Soulpit.Width.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Soulpit.Width.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchSPWidthTitle"),
			             SwGameStrings.GetString("PopupPurchSPWidthBody"),
			             LgBaseClass.FindTexture("SoulpitWidthIcon"),
			             SwGameStrings.GetString("PopupPurchSPWidthBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchSPWidthBonus", nextValStr)
			);
		}
		/// <summary>
		/// On reaching the top level, the level is force-saved and the settings flag is set. That
		/// flag is the one SetCostsAndCurrancy tests, so this is the point where the top-level
		/// price turns from diamonds into gold. No player flag is changed here.
		/// </summary>
		protected override void IncrimentUpgradeLevel() {

			SwGameInstance.player.SoulpitWidthLevel = nextLevel;
			if (SwGameInstance.player.SoulpitWidthLevel == maxLevel) {
				SwGameInstance.ForceUpgradeSaveToPlayer("SoulpitWidth", maxLevel);
				SwGameInstance.settings.SoulpitWidthUnlocked = true;
			}
		}
	}

	/// <summary>
	/// A one-off unlock whose price, currency and reported state all hinge on the SoulpitPhUnlocked
	/// settings flag combined with the player's own flag.
	/// </summary>
	public class PurchaseSoulPitPhState : SwUnlockingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseSoulPitPhState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrency) : base (parent, returnState,
										inCurrency) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		/// <summary>
		/// Reports unlocked only when both flags are true. With settings false it returns that
		/// false whatever the player flag holds; with settings true the player flag decides.
		/// </summary>
		protected override bool SetUnlockedState() {
			if (SwGameInstance.settings.SoulpitPhUnlocked == true) {
				return SwGameInstance.player.SoulpitPhUnlocked;
			} else {
				return SwGameInstance.settings.SoulpitPhUnlocked;
			}
		}
		/// <summary>
		/// Both branches set the player flag. Only the first unlock, made while the settings flag
		/// is false, also force-saves the unlock and sets settings, which switches later prices to
		/// gold.
		/// </summary>
		protected override void UnlockUpgrade() {
			if (SwGameInstance.settings.SoulpitPhUnlocked == false) {
				SwGameInstance.ForceUpgradeSaveToPlayer("SoulpitPh", true);
				SwGameInstance.settings.SoulpitPhUnlocked = true;
				SwGameInstance.player.SoulpitPhUnlocked = true;
			} else {
				SwGameInstance.player.SoulpitPhUnlocked = true;
			}
		}
		/// <summary>
		/// Only row "1" is consulted. Before the settings flag is set the price is its Cost in
		/// diamonds; afterwards it is its SecondaryCost in gold, with the gold warning.
		/// </summary>
		protected override void SetCostsAndCurrancy() {

			if (SwGameInstance.settings.SoulpitPhUnlocked == false) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
				upgradeCost = mainFsm.upgradeConfig.Soulpit.PH.GetProperty("1").Cost;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
				upgradeCost = mainFsm.upgradeConfig.Soulpit.PH.GetProperty("1").SecondaryCost;
			}
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("PopupPurchSPPhTitle"),
			             SwGameStrings.GetString("PopupPurchSPPhBody"),
			             LgBaseClass.FindTexture("SoulPitPhIcon")
			);
		}
	}

	/// <summary>
	/// Reads and writes only the player's auto defense flag and sets no price or currency of its
	/// own. PurchaseWallHealthState sets the same flag when wall health reaches its top level, and
	/// the wall sub-tab makes this state available only at wall health 5.
	/// </summary>
	public class PurchaseWallAutoDefenseState : SwUnlockingPurchasePopup {

		public PurchaseWallAutoDefenseState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrency) : base (parent, returnState,
										inCurrency) {
		}
		protected override bool SetUnlockedState() {
			return SwGameInstance.player.WallAutoDefenseUnlocked;
		}
		protected override void UnlockUpgrade() {
			SwGameInstance.player.WallAutoDefenseUnlocked = true;
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("PopupPurchWADTitle"),
			             SwGameStrings.GetString("PopupPurchWADBody"),
			             LgBaseClass.FindTexture("WallAutoDefenceIcon")
			);
		}
	}

	/// <summary>
	/// Soul bomb has config rows for price and currency, but its popup shows the live soul cost
	/// held by SwGameUtils rather than a config Value.
	/// </summary>
	class PurchaseLabSoulBombState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseLabSoulBombState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return	SwGameInstance.player.LabSoulbombLevel;
		}
		/// <summary>
		/// Row nextLevel sets the price, and its UsesDiamond chooses diamonds or gold together with
		/// the matching warning. Buying level 1 from 0 reads row "1".
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Lab.Soulbomb.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Lab.Soulbomb.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		/// <summary>
		/// Shows the current soul cost and that cost minus one as the next value. With a current
		/// cost of 5, the two bonus lines read 5 and 4.
		/// </summary>
		protected override void ShowPopup() {
			string curValStr = SwGameUtils.curSoulBombSoulCost.ToString();
			string nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = (SwGameUtils.curSoulBombSoulCost-1).ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchLabSoulBombTitle"),
			             SwGameStrings.GetString("PopupPurchLabSoulBombBody"),
			             LgBaseClass.FindTexture("LabSoulBombIcon"),
			             SwGameStrings.GetString("PopupPurchLabSoulBombBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchLabSoulBombBonus", nextValStr)
			);
		}
		/// <summary>
		/// SetSoulBombCost is called after the new level is stored, so anything it reads from the
		/// player already includes this purchase, and the next popup shows the refreshed cost.
		/// </summary>
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.LabSoulbombLevel = nextLevel;
			SwGameUtils.SetSoulBombCost();
		}
	}

	/// <summary>
	/// Ghou glue is bought in three levels like soul bomb, with price and currency from row
	/// nextLevel, and its displayed bonus scaled from the config Value.
	/// </summary>
	class PurchaseLabGhouGlueState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseLabGhouGlueState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return	SwGameInstance.player.LabGhouglueLevel;
		}
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Lab.Ghouglue.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Lab.Ghouglue.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		/// <summary>
		/// Shown values are the row Value multiplied by 5. At level 0, the current slot shows the
		/// locked string instead of a number. With a Value of 2 on row "1", the first purchase
		/// offers 10.
		/// </summary>
		protected override void ShowPopup() {
			string curValStr = (mainFsm.upgradeConfig.Lab.Ghouglue.GetProperty(currentLevel.ToString()).Value*5f).ToString();
			string nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = (mainFsm.upgradeConfig.Lab.Ghouglue.GetProperty(nextLevel.ToString()).Value*5f).ToString();
			}
			if (currentLevel == 0) {
				CreatePopup (
				             SwGameStrings.GetString("PopupPurchLabGGTitle"),
				             SwGameStrings.GetString("PopupPurchLabGGBody"),
				             LgBaseClass.FindTexture("LabGhouGlueIcon"),
				             SwGameStrings.GetString("PopupPurchLocked"),
				             SwGameStrings.GetString("PopupPurchLabGGBonus", nextValStr)
				);
			} else {
				CreatePopup (
				             SwGameStrings.GetString("PopupPurchLabGGTitle"),
				             SwGameStrings.GetString("PopupPurchLabGGBody"),
				             LgBaseClass.FindTexture("LabGhouGlueIcon"),
				             SwGameStrings.GetString("PopupPurchLabGGBonus", curValStr),
				             SwGameStrings.GetString("PopupPurchLabGGBonus", nextValStr)
				);
			}
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.LabGhouglueLevel = nextLevel;
		}
	}

	/// <summary>
	/// Soul storm is a one-off lab unlock that uses the same two-flag scheme as soul pit pH, built
	/// on LabSoulstormUnlocked.
	/// </summary>
	public class PurchaseLabSoulStormState : SwUnlockingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseLabSoulStormState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrency) : base (parent, returnState,
										inCurrency) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		/// <summary>
		/// Settings false means locked regardless of the player flag. Once settings is true, the
		/// player's own flag is returned.
		/// </summary>
		protected override bool SetUnlockedState() {
			if (SwGameInstance.settings.LabSoulstormUnlocked == true) {
				return SwGameInstance.player.LabSoulstormUnlocked;
			} else {
				return SwGameInstance.settings.LabSoulstormUnlocked;
			}
		}
		/// <summary>
		/// The force-save and settings write happen only on the first unlock. Every path ends with
		/// the player flag true.
		/// </summary>
		protected override void UnlockUpgrade() {
			if (SwGameInstance.settings.LabSoulstormUnlocked == false) {
				SwGameInstance.ForceUpgradeSaveToPlayer("LabSoulstorm", true);
				SwGameInstance.settings.LabSoulstormUnlocked = true;
				SwGameInstance.player.LabSoulstormUnlocked = true;
			} else {
				SwGameInstance.player.LabSoulstormUnlocked = true;
			}
		}
		/// <summary>
		/// Only row "1" applies: Cost in diamonds while the settings flag is false, SecondaryCost
		/// in gold afterwards.
		/// </summary>
		protected override void SetCostsAndCurrancy() {

			if (SwGameInstance.settings.LabSoulstormUnlocked == false) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
				upgradeCost = mainFsm.upgradeConfig.Lab.Soulstorm.GetProperty("1").Cost;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
				upgradeCost = mainFsm.upgradeConfig.Lab.Soulstorm.GetProperty("1").SecondaryCost;
			}
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("PopupPurchLabSoulStormTitle"),
			             SwGameStrings.GetString("PopupPurchLabSoulStormBody"),
			             LgBaseClass.FindTexture("LabSoulStormIcon")
			);
		}
	}

	/// <summary>
	/// Bunk beds opens the zombie chain. Its rows are keyed by level, and the base is given 0 and
	/// 3.
	/// </summary>
	class PurchaseBoneyardBunkBedsState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseBoneyardBunkBedsState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.BoneyardBunkbedsLevel;
		}
		/// <summary>
		/// Row nextLevel decides both price and currency; going from 0 to 1 reads row "1" and its
		/// UsesDiamond.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Boneyard.Bunkbeds.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Boneyard.Bunkbeds.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		/// <summary>
		/// Current and next Values come from rows currentLevel and nextLevel, each turned into a
		/// string with the default format.
		/// </summary>
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Boneyard.Bunkbeds.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Boneyard.Bunkbeds.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchZBunkBedsTitle"),
			             SwGameStrings.GetString("PopupPurchZBunkBedsBody"),
			             LgBaseClass.FindTexture("ArcherBunkBedsIcon"),
			             SwGameStrings.GetString("PopupPurchZBunkBedsBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchZBunkBedsBonus", nextValStr)
			);
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.BoneyardBunkbedsLevel = nextLevel;
		}
	}

	/// <summary>
	/// Draw speed is levelled like bunk beds, and it is the level that opens puke and fire arrows
	/// on the zombie sub-tab.
	/// </summary>
	class PurchaseBoneyardDrawSpeedState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseBoneyardDrawSpeedState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.BoneyardDrawspeedLevel;
		}
		/// <summary>
		/// Price and currency follow row nextLevel's Cost and UsesDiamond, and the shortfall popup
		/// is switched with the currency.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Boneyard.Drawspeed.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Boneyard.Drawspeed.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		/// <summary>
		/// The current and next values are formatted by their own level tests. Levels above 1 use
		/// "0.#", at most one decimal, so a Value of 1.66 shows as 1.7. Levels 0 and 1 use the
		/// default ToString.
		/// </summary>
		protected override void ShowPopup() {
			string	curValStr;
			if (currentLevel > 1)
				curValStr = mainFsm.upgradeConfig.Boneyard.Drawspeed.GetProperty(currentLevel.ToString()).Value.ToString("0.#");
			else
				curValStr = mainFsm.upgradeConfig.Boneyard.Drawspeed.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else if (nextLevel > 1) {
				nextValStr = mainFsm.upgradeConfig.Boneyard.Drawspeed.GetProperty(nextLevel.ToString()).Value.ToString("0.#");
			} else {
				nextValStr = mainFsm.upgradeConfig.Boneyard.Drawspeed.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchZDrawSpeedTitle"),
			             SwGameStrings.GetString("PopupPurchZDrawSpeedBody"),
			             LgBaseClass.FindTexture("ArcherDrawSpeedIcon"),
			             SwGameStrings.GetString("PopupPurchZDrawSpeedBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchZDrawSpeedBonus", nextValStr)
			);
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.BoneyardDrawspeedLevel = nextLevel;
		}
	}

	/// <summary>
	/// Puke is a one-off zombie unlock using the settings-plus-player flag pair
	/// BoneyardPukeUnlocked.
	/// </summary>
	public class PurchaseBoneyardPukeState : SwUnlockingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseBoneyardPukeState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrency) : base (parent, returnState,
										inCurrency) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		/// <summary>
		/// Locked unless both the settings flag and the player flag are set.
		/// </summary>
		protected override bool SetUnlockedState() {
			if (SwGameInstance.settings.BoneyardPukeUnlocked == true) {
				return SwGameInstance.player.BoneyardPukeUnlocked;
			} else {
				return SwGameInstance.settings.BoneyardPukeUnlocked;
			}
		}
		/// <summary>
		/// The first unlock also force-saves and sets settings; any unlock sets the player flag.
		/// </summary>
		protected override void UnlockUpgrade() {
			if (SwGameInstance.settings.BoneyardPukeUnlocked == false) {
				SwGameInstance.ForceUpgradeSaveToPlayer("BoneyardPuke", true);
				SwGameInstance.settings.BoneyardPukeUnlocked = true;
				SwGameInstance.player.BoneyardPukeUnlocked = true;
			} else {
				SwGameInstance.player.BoneyardPukeUnlocked = true;
			}
		}
		/// <summary>
		/// Row "1" Cost in diamonds until the settings flag is set, then row "1" SecondaryCost in
		/// gold.
		/// </summary>
		protected override void SetCostsAndCurrancy() {

			if (SwGameInstance.settings.BoneyardPukeUnlocked == false) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
				upgradeCost = mainFsm.upgradeConfig.Boneyard.Puke.GetProperty("1").Cost;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
				upgradeCost = mainFsm.upgradeConfig.Boneyard.Puke.GetProperty("1").SecondaryCost;
			}
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("PopupPurchZPukeTitle"),
			             SwGameStrings.GetString("PopupPurchZPukeBody"),
			             LgBaseClass.FindTexture("ArcherPukeIcon")
			);
		}
	}

	/// <summary>
	/// Fire arrows is the second one-off zombie unlock, opened together with puke once draw speed
	/// reaches 1.
	/// </summary>
	public class PurchaseBoneyardFireArrowsState : SwUnlockingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseBoneyardFireArrowsState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrency) : base (parent, returnState,
										inCurrency) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		/// <summary>
		/// With BoneyardFlamingArrowsUnlocked false in settings, this reports locked even when the
		/// player flag is set.
		/// </summary>
		protected override bool SetUnlockedState() {
			if (SwGameInstance.settings.BoneyardFlamingArrowsUnlocked == true) {
				return SwGameInstance.player.BoneyardFlamingArrowsUnlocked;
			} else {
				return SwGameInstance.settings.BoneyardFlamingArrowsUnlocked;
			}
		}
		/// <summary>
		/// Setting the settings flag on the first unlock is what later moves the price to the gold
		/// branch of SetCostsAndCurrancy.
		/// </summary>
		protected override void UnlockUpgrade() {
			if (SwGameInstance.settings.BoneyardFlamingArrowsUnlocked == false) {
				SwGameInstance.ForceUpgradeSaveToPlayer("BoneyardFlamingArrows", true);
				SwGameInstance.settings.BoneyardFlamingArrowsUnlocked = true;
				SwGameInstance.player.BoneyardFlamingArrowsUnlocked = true;
			} else {
				SwGameInstance.player.BoneyardFlamingArrowsUnlocked = true;
			}
		}
		/// <summary>
		/// Reads only row "1": Cost in diamonds before the settings flag is set, SecondaryCost in
		/// gold after.
		/// </summary>
		protected override void SetCostsAndCurrancy() {

			if (SwGameInstance.settings.BoneyardFlamingArrowsUnlocked == false) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
				upgradeCost = mainFsm.upgradeConfig.Boneyard.Flamingarrows.GetProperty("1").Cost;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
				upgradeCost = mainFsm.upgradeConfig.Boneyard.Flamingarrows.GetProperty("1").SecondaryCost;
			}
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("PopupPurchZFireArrowsTitle"),
			             SwGameStrings.GetString("PopupPurchZFireArrowsBody"),
			             LgBaseClass.FindTexture("ArcherFireArrowsIcon")
			);
		}
	}

	/// <summary>
	/// Necro health opens the necro chain. Its rows are keyed by level, and the base is given 0 and
	/// 3.
	/// </summary>
	class PurchaseNecroHealthState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseNecroHealthState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.NecroHealthLevel;
		}
		/// <summary>
		/// Row nextLevel's Cost and UsesDiamond set the price, the currency and the warning used on
		/// a shortfall.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Necrotower.Health.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Necrotower.Health.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		/// <summary>
		/// Values come from rows currentLevel and nextLevel; at level 0 the current value is read
		/// from row "0".
		/// </summary>
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Necrotower.Health.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Necrotower.Health.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchNecroHealthTitle"),
			             SwGameStrings.GetString("PopupPurchNecroHealthBody"),
			             LgBaseClass.FindTexture("NecroHealthIcon"),
			             SwGameStrings.GetString("PopupPurchNecroHealthBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchNecroHealthBonus", nextValStr)
			);
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.NecroHealthLevel = nextLevel;
		}
	}

	/// <summary>
	/// Intelligence is available once necro health is at least 1, and it gates willpower.
	/// </summary>
	class PurchaseNecroIntelligenceState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseNecroIntelligenceState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.NecroIntelligenceLevel;
		}
		/// <summary>
		/// Buying level 2 from 1 reads Cost and UsesDiamond from row "2".
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Necrotower.Intelligence.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Necrotower.Intelligence.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Necrotower.Intelligence.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Necrotower.Intelligence.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchNecroIntTitle"),
			             SwGameStrings.GetString("PopupPurchNecroIntBody"),
			             LgBaseClass.FindTexture("NecroIntelligenceIcon"),
			             SwGameStrings.GetString("PopupPurchNecroIntBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchNecroIntBonus", nextValStr)
			);
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.NecroIntelligenceLevel = nextLevel;
		}
	}

	/// <summary>
	/// Willpower's top level uses the diamond-then-gold rule keyed on the NecroWillpowerUnlocked
	/// settings flag, with rows keyed by level.
	/// </summary>
	class PurchaseNecroWillpowerState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseNecroWillpowerState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.NecroWillpowerLevel;
		}
		/// <summary>
		/// The first top-level purchase costs row Cost in diamonds. Once the settings flag is set,
		/// the same step costs SecondaryCost in gold. Lower steps cost Cost in gold.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			if (nextLevel == maxLevel && SwGameInstance.settings.NecroWillpowerUnlocked == false) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
				upgradeCost = mainFsm.upgradeConfig.Necrotower.Willpower.GetProperty(nextLevel.ToString()).Cost;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
				if (nextLevel == maxLevel && SwGameInstance.settings.NecroWillpowerUnlocked == true) {
					upgradeCost = mainFsm.upgradeConfig.Necrotower.Willpower.GetProperty(nextLevel.ToString()).SecondaryCost;
				} else {
					upgradeCost = mainFsm.upgradeConfig.Necrotower.Willpower.GetProperty(nextLevel.ToString()).Cost;
				}
			}
		}
		/// <summary>
		/// Each level has two values, Amount and Rate, passed as two arguments to one bonus string.
		/// Only the next rate is formatted with "0.#"; the current rate uses the default ToString.
		/// </summary>
		protected override void ShowPopup() {
			string	curValStrAmount = mainFsm.upgradeConfig.Necrotower.Willpower.GetProperty(currentLevel.ToString()).Amount.ToString();
			string	curValStrRate = mainFsm.upgradeConfig.Necrotower.Willpower.GetProperty(currentLevel.ToString()).Rate.ToString();
			string	nextValStrAmount;
			string	nextValStrRate;
			if (currentLevel == maxLevel) {
				nextValStrAmount = "FIXME";
				nextValStrRate = "FIXME";
			} else {
				nextValStrAmount = mainFsm.upgradeConfig.Necrotower.Willpower.GetProperty(nextLevel.ToString()).Amount.ToString();
				nextValStrRate = mainFsm.upgradeConfig.Necrotower.Willpower.GetProperty(nextLevel.ToString()).Rate.ToString("0.#");
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchNecroWillTitle"),
			             SwGameStrings.GetString("PopupPurchNecroWillBody"),
			             LgBaseClass.FindTexture("NecroWillpowerIcon"),
			             SwGameStrings.GetString("PopupPurchNecroWillBonus", curValStrAmount, curValStrRate),
			             SwGameStrings.GetString("PopupPurchNecroWillBonus", nextValStrAmount, nextValStrRate)
			);
		}
		/// <summary>
		/// At the top level, only the settings flag is set and the level force-saved; no player
		/// unlock flag exists for willpower. The flag is what moves later top-level purchases to
		/// gold.
		/// </summary>
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.NecroWillpowerLevel = nextLevel;
			if (SwGameInstance.player.NecroWillpowerLevel == maxLevel) {
				SwGameInstance.ForceUpgradeSaveToPlayer("NecroWillpower", maxLevel);
				SwGameInstance.settings.NecroWillpowerUnlocked = true;
			}
		}
	}

	/// <summary>
	/// Arm strength opens the giant chain. Its rows are keyed by level, and the base is given 0 and
	/// 3.
	/// </summary>
	class PurchaseGiantArmStrengthState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseGiantArmStrengthState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.GiantArmStrengthLevel;
		}
		/// <summary>
		/// Row nextLevel decides price and currency; a true UsesDiamond also selects the diamond
		/// warning.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Giantscliff.Armstrength.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Giantscliff.Armstrength.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Giantscliff.Armstrength.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Giantscliff.Armstrength.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchGiantArmTitle"),
			             SwGameStrings.GetString("PopupPurchGiantArmBody"),
			             LgBaseClass.FindTexture("GiantArmStrengthIcon"),
			             SwGameStrings.GetString("PopupPurchGiantArmBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchGiantArmBonus", nextValStr)
			);
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.GiantArmStrengthLevel = nextLevel;
		}
	}

	/// <summary>
	/// Back strength becomes available once arm strength reaches 1, and it gates shale hail.
	/// </summary>
	class PurchaseGiantBackStrengthState : SwUpgradingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseGiantBackStrengthState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrencyState) : base (parent, returnState,
										inCurrencyState, 0, 3) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override int SetCurrentLevel() {
			return SwGameInstance.player.GiantBackStrengthLevel;
		}
		/// <summary>
		/// Going from 0 to 1 reads row "1"'s Cost and UsesDiamond.
		/// </summary>
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Giantscliff.Backstrength.GetProperty(nextLevel.ToString()).Cost;
			if (mainFsm.upgradeConfig.Giantscliff.Backstrength.GetProperty(nextLevel.ToString()).UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		protected override void ShowPopup() {
			string	curValStr = mainFsm.upgradeConfig.Giantscliff.Backstrength.GetProperty(currentLevel.ToString()).Value.ToString();
			string	nextValStr;
			if (currentLevel == maxLevel) {
				nextValStr = "FIXME";
			} else {
				nextValStr = mainFsm.upgradeConfig.Giantscliff.Backstrength.GetProperty(nextLevel.ToString()).Value.ToString();
			}

			CreatePopup (
			             SwGameStrings.GetString("PopupPurchGiantBackTitle"),
			             SwGameStrings.GetString("PopupPurchGiantBackBody"),
			             LgBaseClass.FindTexture("GiantBackStrengthIcon"),
			             SwGameStrings.GetString("PopupPurchGiantBackBonus", curValStr),
			             SwGameStrings.GetString("PopupPurchGiantBackBonus", nextValStr)
			);
		}
		protected override void IncrimentUpgradeLevel() {
			SwGameInstance.player.GiantBackStrengthLevel = nextLevel;
		}
	}

	/// <summary>
	/// Shale hail is a one-off unlock that reads only the player flag. Its currency comes from the
	/// UsesDiamond field of row "1", not from a settings flag; the shortfall warning follows it.
	/// </summary>
	public class PurchaseGiantShaleHailState : SwUnlockingPurchasePopup {

		SwResearchTabFsm						mainFsm;

		public PurchaseGiantShaleHailState(LgFsm parent, LgFsmState returnState,
										LgFsmState inCurrency) : base (parent, returnState,
										inCurrency) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		protected override bool SetUnlockedState() {
			return SwGameInstance.player.GiantShaleHailUnlocked;
		}
		protected override void UnlockUpgrade() {
			SwGameInstance.player.GiantShaleHailUnlocked = true;
		}
		protected override void SetCostsAndCurrancy() {
			upgradeCost = mainFsm.upgradeConfig.Giantscliff.Shalehail.GetProperty("1").Cost;
			if (mainFsm.upgradeConfig.Giantscliff.Shalehail.GetProperty("1").UsesDiamond == true) {
				upgradeCurrency = SwGameInstance.Currency.Diamonds;
				insuficiantCurrencyState = mainFsm.insufficientDiamondsState;
			} else {
				upgradeCurrency = SwGameInstance.Currency.Gold;
				insuficiantCurrencyState = mainFsm.insufficientCurrencyState;
			}
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("PopupPurchGiantSHTitle"),
			             SwGameStrings.GetString("PopupPurchGiantSHBody"),
			             LgBaseClass.FindTexture("GiantShaleHailIcon")
			);
		}
	}

	/// <summary>
	/// Gold shortfall popup. OK goes back to lastSubTabState rather than to a purchase state's
	/// return target. Since purchase states are entered only from sub-tab clicks, that is the
	/// sub-tab the purchase was opened from.
	/// </summary>
	class InsufficientCurrencyState : SwInfoPopupState {

		SwResearchTabFsm						mainFsm;

		public InsufficientCurrencyState( LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		public override void EnterState() {
			base.EnterState();
			CreatePopup (
			             SwGameStrings.GetString("PopupCurrencyInsuffTitle"),
			             SwGameStrings.GetString("PopupCurrencyInsuffBody"),
			             LgBaseClass.FindTexture("CoinsButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			// return to sub tabs
			mainFsm.SwapState(mainFsm.lastSubTabState);
		}
	}

	/// <summary>
	/// Diamond shortfall popup. Besides purchase states, the giant sub-tab's unlock button swaps
	/// here directly when 35 diamonds are not available.
	/// </summary>
	class InsufficientDiamondsState : SwInfoPopupState {

		SwResearchTabFsm						mainFsm;

		public InsufficientDiamondsState( LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}
		public override void EnterState() {
			base.EnterState();
			CreatePopup (
			             SwGameStrings.GetString("PopupDiamondsInsuffTitle"),
			             SwGameStrings.GetString("PopupDiamondsInsuffBody"),
			             LgBaseClass.FindTexture("DiamondsButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			// return to sub tabs
			mainFsm.SwapState(mainFsm.lastSubTabState);
		}
	}
	#endregion Purchase States

	#region SubTab States

	/// <summary>
	/// The wall sub-tab has no player-level lock. It shows the wall health level out of 5 and opens
	/// auto defense once health is at 5.
	/// </summary>
	class WallSubTabState : LgFsmState {

		SwResearchTabFsm						mainFsm;

		/// <summary>
		/// Suffix for the level label; wall health 3 reads "3/5".
		/// </summary>
		string		str_WallHealthLvlBase = "/5";

		public WallSubTabState(LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}

		/// <summary>
		/// Records itself as lastSubTabState before anything else, so a shortfall popup opened from
		/// here returns to this sub-tab, and registers for click events. ExitState removes the
		/// listener and hides the arrow and panel again.
		/// </summary>
		public override void EnterState()
		{
			mainFsm.lastSubTabState = this;
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_WallSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = true;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer	localSubArea		= LgiGUIManager.GetElement<iGUIContainer>("ctn_WallInfo", localArea);
			localSubArea.enabled = true;

			iGUIContainer	lvlInfo				= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoWallHealth", localSubArea);
			lvlInfo.enabled = true;
			iGUILabel		lvlInfoLabel		= LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoWallHealth", lvlInfo);
			lvlInfoLabel.label.text = SwGameInstance.player.WallHealthLevel.ToString() + str_WallHealthLvlBase;

			iGUILabel		descLabel			= LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea);
			descLabel.label.text = SwGameStrings.GetString("ResearchWallSubDescOnly");

			// Wall health is always offered here. Every SetAvailability call in this class passes
			// true, so availability is only ever switched on.
			mainFsm.purchaseWallHealth.SetAvailability(true);
			// 5 is the same value passed as PurchaseWallHealthState's last base argument; the auto
			// defense button lights up and is offered at that level.
			if (SwGameInstance.player.WallHealthLevel == 5) {
				LgiGUIManager.GetElement<iGUIImage>("img_WallAutoDefenseDark", localSubArea).enabled = false;
				mainFsm.purchaseWallAutoDefense.SetAvailability(true);
			}

			SetBorderColors(localSubArea);

			base.EnterState();
		}

		public override void ExitState() {

			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_WallSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = false;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_WallInfo", localArea).enabled = false;

			base.ExitState();
		}

		/// <summary>
		/// Wall health spans six levels but only four shades exist, so levels pair up: 0 white, 1–2
		/// light, 3–4 middle, 5 full green. At level 4, the border and its connector take colorL2.
		/// Auto defense turns full green once the player flag is set.
		/// </summary>
		void SetBorderColors(iGUIContainer ctn) {
			switch(SwGameInstance.player.WallHealthLevel) {
			case 5:
				LgiGUIManager.GetElement<iGUIImage>("img_borderWallHealth", ctn).setColor(mainFsm.colorL3);
				LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorL3);
				break;
			case 3:
			case 4:
				LgiGUIManager.GetElement<iGUIImage>("img_borderWallHealth", ctn).setColor(mainFsm.colorL2);
				LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorL2);
				break;
			case 1:
			case 2:
				LgiGUIManager.GetElement<iGUIImage>("img_borderWallHealth", ctn).setColor(mainFsm.colorL1);
				LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorL1);
				break;
			default:
				LgiGUIManager.GetElement<iGUIImage>("img_borderWallHealth", ctn).setColor(mainFsm.colorL0);
				LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorL0);
				break;
			}
			if (SwGameInstance.player.WallAutoDefenseUnlocked) {
				LgiGUIManager.GetElement<iGUIImage>("img_borderWallAutoDefense", ctn).setColor(mainFsm.colorL3);
			}
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// Sub-tab switches are checked first. The button tests that follow are independent ifs
		/// matched by name substring, so handled ends true if any test matched.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);

			if(caller.name.Contains("btn_WallHealth")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseWallHealth);
				handled = true;
			}
			if(caller.name.Contains("btn_WallAutoDefense")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseWallAutoDefense);
				handled = true;
			}
			return handled;
		}
	}

	/// <summary>
	/// The pit sub-tab unlocks as a chain: player level 3 opens depth, depth 1 opens width, and
	/// width 1 (or the shared pH settings flag) opens pH.
	/// </summary>
	class PitSubTabState : LgFsmState {

		SwResearchTabFsm						mainFsm;

		/// <summary>
		/// Level label suffixes; depth 2 reads "2/3".
		/// </summary>
		string		str_PitDepthLvlBase = "/3";
		string		str_PitWidthLvlBase = "/3";
		string		str_PitPHLvlBase = "/3";

		public PitSubTabState(LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}

		/// <summary>
		/// Registers as lastSubTabState and as a click listener first, then redraws labels,
		/// darkening and availability from the player's current levels.
		/// </summary>
		public override void EnterState()
		{
			mainFsm.lastSubTabState = this;
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_PitSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = true;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer	localSubArea		= LgiGUIManager.GetElement<iGUIContainer>("ctn_PitInfo", localArea);
			localSubArea.enabled = true;

			iGUIContainer	lvlInfo				= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoSPDepth", localSubArea);
			iGUILabel		lvlInfoLabel		= LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoSPDepth", lvlInfo);
			// The depth label is written even when its container is hidden below player level 3.
			lvlInfoLabel.label.text = SwGameInstance.player.SoulpitDepthLevel.ToString() + str_PitDepthLvlBase;

			iGUIContainer	lvlInfoW			= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoSPWidth", localSubArea);

			iGUIContainer	lvlInfoPh			= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoSPPh", localSubArea);
			iGUILabel		lvlInfoLabelPh		= LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea);
			// This text is overwritten just below by either branch of the player-level check.
			lvlInfoLabelPh.label.text = SwGameStrings.GetString("ResearchWallSubDescOnly");

			if (SwGameInstance.player.CurrentLevel >= 3) { // minimum level to unlock is 3
				lvlInfo.enabled = true;
				LgiGUIManager.GetElement<iGUIImage>("img_DepthDark", localSubArea).enabled = false;
				mainFsm.purchaseSoulPitDepth.SetAvailability(true);
				lvlInfoLabelPh.label.text = SwGameStrings.GetString("ResearchPitSubDescUnlocked");
			} else {
				lvlInfo.enabled = false;
				lvlInfoLabelPh.label.text = SwGameStrings.GetString("ResearchGenericSubDescLocked", (3).ToString());
			}
			// Width opens once depth is at least 1, independently of the player-level test above,
			// and its label shows the width level out of 3.
			if (SwGameInstance.player.SoulpitDepthLevel >= 1) {
				mainFsm.purchaseSoulPitWidth.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_WidthDark", localSubArea).enabled = false;
				lvlInfoW.enabled = true;
				iGUILabel lvlInfoW1 = LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoSPWidth", lvlInfoW);
				lvlInfoW1.label.text = SwGameInstance.player.SoulpitWidthLevel.ToString() + str_PitWidthLvlBase;
			} else {
				lvlInfoW.enabled = false;
			}
			// pH opens once width is at least 1, and also whenever the shared settings flag is
			// set, even with width at 0.
			if (SwGameInstance.player.SoulpitWidthLevel >= 1) {
				mainFsm.purchaseSoulPitPh.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_PhDark", localSubArea).enabled = false;
			}
			if (SwGameInstance.settings.SoulpitPhUnlocked == true) {
				mainFsm.purchaseSoulPitPh.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_PhDark", localSubArea).enabled = false;
				lvlInfoPh.enabled = false;
			} else {
				lvlInfoPh.enabled = false;
			}

			SetBorderColors(localSubArea);

			base.EnterState();
		}

		public override void ExitState() {

			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_PitSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = false;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_PitInfo", localArea).enabled = false;

			base.ExitState();
		}

		/// <summary>
		/// Borders take colorVals at the depth and width levels directly; depth 2 and width 0 give
		/// colorL2 and colorL0. pH turns full green only once the player's own pH flag is set.
		/// </summary>
		void SetBorderColors(iGUIContainer ctn) {
			LgiGUIManager.GetElement<iGUIImage>("img_borderSPDepth", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.SoulpitDepthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.SoulpitDepthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_borderSPWidth", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.SoulpitWidthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_2connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.SoulpitWidthLevel]);
			if (SwGameInstance.player.SoulpitPhUnlocked) {
				LgiGUIManager.GetElement<iGUIImage>("img_borderSPPh", ctn).setColor(mainFsm.colorL3);
			}
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// After the sub-tab check, each of the three buttons swaps into its own purchase state.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);

			if(caller.name.Contains("btn_Depth")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseSoulPitDepth);
				handled = true;
			}
			if(caller.name.Contains("btn_Ph")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseSoulPitPh);
				handled = true;
			}
			if(caller.name.Contains("btn_Width")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseSoulPitWidth);
				handled = true;
			}
			return handled;
		}
	}

	/// <summary>
	/// The lab sub-tab unlocks as a chain: player level 5 opens soul bomb, bomb 1 opens ghou glue,
	/// glue 1 opens soul storm.
	/// </summary>
	class LabSubTabState : LgFsmState {

		SwResearchTabFsm						mainFsm;

		string		str_LabBombLvlBase = "/3";
		string		str_LabGlueLvlBase = "/3";

		public LabSubTabState(LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}

		public override void EnterState()
		{
			mainFsm.lastSubTabState = this;
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_LabSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = true;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer	localSubArea		= LgiGUIManager.GetElement<iGUIContainer>("ctn_LabInfo", localArea);
			localSubArea.enabled = true;

			iGUIContainer	lvlInfo				= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoSoulBomb", localSubArea);
			iGUILabel		lvlInfoLabel		= LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoSoulBomb", lvlInfo);
			// The soul bomb label is filled before the level check, which only decides whether its
			// container is visible.
			lvlInfoLabel.label.text = SwGameInstance.player.LabSoulbombLevel.ToString() + str_LabBombLvlBase;

			iGUIContainer	lvlInfoG			= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoGhouGlue", localSubArea);

			if (SwGameInstance.player.CurrentLevel >= 5) { // minimum level is 5
				LgiGUIManager.GetElement<iGUIImage>("img_SoulBombDark", localSubArea).enabled = false;
				LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchLabSubDescUnlocked");
				mainFsm.purchaseLabSoulBomb.SetAvailability(true);
				lvlInfo.enabled = true;
			} else {
				LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchGenericSubDescLocked", (5).ToString());
				lvlInfo.enabled = false;
			}
			// Ghou glue opens after the first soul bomb level. Its label is filled only here, so
			// it shows the glue level out of 3 only while visible.
			if (SwGameInstance.player.LabSoulbombLevel >= 1) {
				mainFsm.purchaseLabGhouGlue.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_GhouGlueDark", localSubArea).enabled = false;
				lvlInfoG.enabled = true;
				iGUILabel lvlInfoLabelG = LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoGhouGlue", lvlInfoG);
				lvlInfoLabelG.label.text = SwGameInstance.player.LabGhouglueLevel.ToString() + str_LabGlueLvlBase;
			} else {
				lvlInfoG.enabled = false;
			}
			// Soul storm becomes purchasable once ghou glue reaches 1; it has no level label
			// because it is a single unlock.
			if (SwGameInstance.player.LabGhouglueLevel >= 1) {
				mainFsm.purchaseLabSoulStorm.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_SoulStormDark", localSubArea).enabled = false;
			}

			SetBorderColors(localSubArea);

			base.EnterState();
		}

		public override void ExitState() {

			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_LabSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = false;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_LabInfo", localArea).enabled = false;

			base.ExitState();
		}

		/// <summary>
		/// Bomb and glue borders, and their connectors, take the shade at their own levels; soul
		/// storm goes full green once the player flag is set.
		/// </summary>
		void SetBorderColors(iGUIContainer ctn) {
			LgiGUIManager.GetElement<iGUIImage>("img_borderSoulBomb", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.LabSoulbombLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.LabSoulbombLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_borderGhouGlue", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.LabGhouglueLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_2connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.LabGhouglueLevel]);
			if (SwGameInstance.player.LabSoulstormUnlocked) {
				LgiGUIManager.GetElement<iGUIImage>("img_borderSoulStorm", ctn).setColor(mainFsm.colorL3);
			}
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// After the sub-tab check, ghou glue, soul bomb and soul storm each route to their
		/// purchase state.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);

			if(caller.name.Contains("btn_GhouGlue")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseLabGhouGlue);
				handled = true;
			}
			if(caller.name.Contains("btn_SoulBomb")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseLabSoulBomb);
				handled = true;
			}
			if(caller.name.Contains("btn_SoulStorm")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseLabSoulStorm);
				handled = true;
			}
			return handled;
		}
	}

	/// <summary>
	/// The zombie sub-tab unlocks as a chain: player level 10 opens bunk beds, bunk beds 1 opens
	/// draw speed, and draw speed 1 opens puke and fire arrows together.
	/// </summary>
	class ZombieSubTabState : LgFsmState {

		SwResearchTabFsm						mainFsm;

		string		str_BunkBedsLvlBase = "/3";
		string		str_DrawSpeedLvlBase = "/3";

		public ZombieSubTabState(LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}

		public override void EnterState()
		{ 
			mainFsm.lastSubTabState = this;
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = true;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer	localSubArea		= LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieInfo", localArea);
			localSubArea.enabled = true;

			iGUIContainer	lvlInfo				= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoBunkBeds", localSubArea);
			iGUILabel		lvlInfoLabel		= LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoBunkBeds", lvlInfo);
			lvlInfoLabel.label.text = SwGameInstance.player.BoneyardBunkbedsLevel.ToString() + str_BunkBedsLvlBase;

			iGUIContainer	lvlInfoDS			= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoDrawSpeed", localSubArea);

			if (SwGameInstance.player.CurrentLevel >= 10) { // minimum level is 10
				LgiGUIManager.GetElement<iGUIImage>("img_BunkBedsDark", localSubArea).enabled = false;
				LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchZombSubDescUnlocked");
				mainFsm.purchaseBoneyardBunkBeds.SetAvailability(true);
				lvlInfo.enabled = true;
			} else {
				LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchGenericSubDescLocked", (10).ToString());
				lvlInfo.enabled = false;
			}
			// Draw speed opens after the first bunk beds level, and its label shows the draw speed
			// level out of 3.
			if (SwGameInstance.player.BoneyardBunkbedsLevel >= 1) {
				mainFsm.purchaseBoneyardDrawSpeed.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_DrawSpeedDark", localSubArea).enabled = false;
				lvlInfoDS.enabled = true;
				iGUILabel lvlInfoLabelDS = LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoDrawSpeed", lvlInfoDS);
				lvlInfoLabelDS.label.text = SwGameInstance.player.BoneyardDrawspeedLevel.ToString() + str_DrawSpeedLvlBase;
			} else {
				lvlInfoDS.enabled = false;
			}
			// Both one-off unlocks are offered at once as soon as draw speed reaches 1.
			if (SwGameInstance.player.BoneyardDrawspeedLevel >= 1) {
				mainFsm.purchaseBoneyardFireArrows.SetAvailability(true);
				mainFsm.purchaseBoneyardPuke.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_ZombiePukeDark", localSubArea).enabled = false;
				LgiGUIManager.GetElement<iGUIImage>("img_FireArrowsDark", localSubArea).enabled = false;
			}

			SetBorderColors(localSubArea);

			base.EnterState();
		}

		public override void ExitState() {

			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = false;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieInfo", localArea).enabled = false;

			base.ExitState();
		}

		/// <summary>
		/// The draw speed shade is applied to two connectors as well as its border; the unlocks go
		/// full green from their player flags.
		/// </summary>
		void SetBorderColors(iGUIContainer ctn) {
			LgiGUIManager.GetElement<iGUIImage>("img_borderBunkBeds", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.BoneyardBunkbedsLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.BoneyardBunkbedsLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_borderDrawSpeed", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.BoneyardDrawspeedLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_2hconnector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.BoneyardDrawspeedLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_2lconnector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.BoneyardDrawspeedLevel]);
			if (SwGameInstance.player.BoneyardPukeUnlocked) {
				LgiGUIManager.GetElement<iGUIImage>("img_borderZombiePuke", ctn).setColor(mainFsm.colorL3);
			}
			if (SwGameInstance.player.BoneyardFlamingArrowsUnlocked) {
				LgiGUIManager.GetElement<iGUIImage>("img_borderFireArrows", ctn).setColor(mainFsm.colorL3);
			}
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// Four purchase buttons follow the sub-tab check, each swapping into its own purchase
		/// state.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);

			if(caller.name.Contains("btn_BunkBeds")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseBoneyardBunkBeds);
				handled = true;
			}
			if(caller.name.Contains("btn_DrawSpeed")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseBoneyardDrawSpeed);
				handled = true;
			}
			if(caller.name.Contains("btn_FireArrows")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseBoneyardFireArrows);
				handled = true;
			}
			if(caller.name.Contains("btn_ZombiePuke")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseBoneyardPuke);
				handled = true;
			}
			return handled;
		}
	}

	/// <summary>
	/// The necro sub-tab unlocks as a chain: player level 15 opens health, health 1 opens
	/// intelligence, intelligence 1 opens willpower. It also hosts the spellbook button.
	/// </summary>
	class NecroSubTabState : LgFsmState {

		SwResearchTabFsm						mainFsm;

		string		str_NecroHealthLvlBase = "/3";
		string		str_NecroIntLvlBase = "/3";
		string		str_NecroWillLvlBase = "/3";

		public NecroSubTabState(LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}

		public override void EnterState()
		{
			mainFsm.lastSubTabState = this;
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = true;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer	localSubArea		= LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroInfo", localArea);
			localSubArea.enabled = true;

			iGUIContainer	lvlInfo				= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoHealth", localSubArea);
			iGUILabel		lvlInfoLabel		= LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoHealth", lvlInfo);
			lvlInfoLabel.label.text = SwGameInstance.player.NecroHealthLevel.ToString() + str_NecroHealthLvlBase;

			iGUIContainer	lvlInfoInt			= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoIntelligence", localSubArea);
			// The intelligence label appears once health is above 0, and the willpower label once
			// intelligence is above 0, matching the purchase chain set up further down.
			if (SwGameInstance.player.NecroHealthLevel > 0) {
				lvlInfoInt.enabled = true;
				iGUILabel lvlInfoLabelInt = LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoIntelligence", lvlInfoInt);
				lvlInfoLabelInt.label.text = SwGameInstance.player.NecroIntelligenceLevel.ToString() + str_NecroIntLvlBase;
			} else {
				lvlInfoInt.enabled = false;
			}

			iGUIContainer	lvlInfoWill			= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoWillpower", localSubArea);
			if (SwGameInstance.player.NecroIntelligenceLevel > 0) {
				lvlInfoWill.enabled = true;
				iGUILabel lvlInfoLabelWill = LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoWillpower", lvlInfoWill);
				lvlInfoLabelWill.label.text = SwGameInstance.player.NecroWillpowerLevel.ToString() + str_NecroWillLvlBase;
			} else {
				lvlInfoWill.enabled = false;
			}

			// The spellbook button is searched under the whole info area rather than the necro
			// panel.
			SetNecroSpellBookGfx(localArea);

			
			if (SwGameInstance.player.CurrentLevel >= 15) { // minimum level is 15
				lvlInfo.enabled = true;
				LgiGUIManager.GetElement<iGUIImage>("img_HealthDark", localSubArea).enabled = false;
				mainFsm.purchaseNecroHealth.SetAvailability(true);
				LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchNecroSubDescUnlocked");
			} else {
				LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchGenericSubDescLocked", (15).ToString());
				lvlInfo.enabled = false;
			}
			// Intelligence is offered once health is at least 1, whatever the player level.
			if (SwGameInstance.player.NecroHealthLevel >= 1) {
				mainFsm.purchaseNecroIntelligence.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_IntelligenceDark", localSubArea).enabled = false;
			}
			if (SwGameInstance.player.NecroIntelligenceLevel >= 1) {
				mainFsm.purchaseNecroWillpower.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_WillpowerDark", localSubArea).enabled = false;
			}

			SetBorderColors(localSubArea);

			base.EnterState();
		}

		public override void ExitState() {

			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = false;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroInfo", localArea).enabled = false;

			base.ExitState();
		}

		void SetBorderColors(iGUIContainer ctn) {
			// Each border takes the shade at its own level; health 3 gives colorL3 on the health
			// border and its connector.
			LgiGUIManager.GetElement<iGUIImage>("img_borderHealth", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.NecroHealthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.NecroHealthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_borderIntelligence", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.NecroIntelligenceLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_2hconnector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.NecroIntelligenceLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_borderWillpower", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.NecroWillpowerLevel]);
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);

			// The spellbook button leaves this sub-tab for the spellbook list, which was built
			// with necroState.
			if(caller.name.Contains("btn_EnterSpellbook")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.spellBookState);
				handled = true;
			}
			if(caller.name.Contains("btn_Health")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseNecroHealth);
				handled = true;
			}
			if(caller.name.Contains("btn_Intelligence")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseNecroIntelligence);
				handled = true;
			}
			if(caller.name.Contains("btn_Willpower")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseNecroWillpower);
				handled = true;
			}
			return handled;
		}

		/// <summary>
		/// The normal and pressed backgrounds get the same icon. Book of the Dead and any value not
		/// listed share the dead-book icon.
		/// </summary>
		void SetNecroSpellBookGfx(iGUIContainer localSubArea) {
			iGUIButton btn = LgiGUIManager.GetElement<iGUIButton>("btn_EnterSpellbook", localSubArea);
			switch (SwGameInstance.player.EquippedSpellbook) {
			case SwGlobals.Spellbook.BookOfWind:
				btn.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("WindBookIcon").mainTexture;
				btn.style.active.background = (Texture2D)LgBaseClass.FindMaterial("WindBookIcon").mainTexture;
				break;
			case SwGlobals.Spellbook.BookOfThunder:
				btn.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("ThunderBookIcon").mainTexture;
				btn.style.active.background = (Texture2D)LgBaseClass.FindMaterial("ThunderBookIcon").mainTexture;
				break;
			case SwGlobals.Spellbook.BookOfIce:
				btn.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("IceBookIcon").mainTexture;
				btn.style.active.background = (Texture2D)LgBaseClass.FindMaterial("IceBookIcon").mainTexture;
				break;
			case SwGlobals.Spellbook.BookOfTheDead:
			default:
				btn.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("DeadBookIcon").mainTexture;
				btn.style.active.background = (Texture2D)LgBaseClass.FindMaterial("DeadBookIcon").mainTexture;
				break;
			}
		}
	}

	/// <summary>
	/// The giant sub-tab needs both player level 20 and the shared GiantCliffUnlocked settings
	/// flag, which its own unlock button buys for 35 diamonds.
	/// </summary>
	class GiantSubTabState : LgFsmState {

		SwResearchTabFsm						mainFsm;

		string		str_GiantArmStrLvlBase = "/3";
		string		str_GiantBackStrLvlBase = "/3";

		public GiantSubTabState(LgFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
		}

		public override void EnterState()
		{
			mainFsm.lastSubTabState = this;
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = true;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer	localSubArea		= LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantInfo", localArea);
			localSubArea.enabled = true;

			iGUIContainer	lvlInfo				= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoArmStrength", localSubArea);
			iGUILabel		lvlInfoLabel		= LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoArmStrength", lvlInfo);
			lvlInfoLabel.label.text = SwGameInstance.player.GiantArmStrengthLevel.ToString() + str_GiantArmStrLvlBase;

			iGUIContainer	lvlInfoBack			= LgiGUIManager.GetElement<iGUIContainer>("ctn_lvlinfoBackStrength", localSubArea);
			// The back strength label appears once arm strength is above 0 and shows the back
			// strength level out of 3.
			if (SwGameInstance.player.GiantArmStrengthLevel > 0) {
				lvlInfoBack.enabled = true;
				iGUILabel lvlInfoLabelBack = LgiGUIManager.GetElement<iGUILabel>("lbl_lvlinfoBackStrength", lvlInfoBack);
				lvlInfoLabelBack.label.text = SwGameInstance.player.GiantBackStrengthLevel.ToString() + str_GiantBackStrLvlBase;
			} else {
				lvlInfoBack.enabled = false;
			}

			// remove unlock info
			if (SwGameInstance.settings.GiantCliffUnlocked) {
				LgiGUIManager.GetElement<iGUIContainer>("ctn_UnlockInfo", localSubArea).enabled = false;
			}

			// The two conditions give four outcomes. Level 20 or above and unlocked opens arm
			// strength. Level 20 or above but not unlocked shows the hire text and the unlock
			// panel. Below 20, the generic or the giant locked text names level 20. In every case
			// except the first, the arm strength label stays hidden.
			if (SwGameInstance.player.CurrentLevel >= 20) { // minimum level is 20
				if (SwGameInstance.settings.GiantCliffUnlocked) {
					LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchGiantSubDescUnlocked");
					mainFsm.purchaseGiantArmStrength.SetAvailability(true);
					LgiGUIManager.GetElement<iGUIImage>("img_ArmStrengthDark", localSubArea).enabled = false;
					lvlInfo.enabled = true;
				} else {
					LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchGiantSubDescLockedHire");
					LgiGUIManager.GetElement<iGUIContainer>("ctn_UnlockInfo", localSubArea).enabled = true;
					lvlInfo.enabled = false;
				}
			} else {
				if (SwGameInstance.settings.GiantCliffUnlocked) {
					LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchGenericSubDescLocked", (20).ToString());
				} else {
					LgiGUIManager.GetElement<iGUILabel>("lbl_SubTabDescription", localSubArea).label.text = SwGameStrings.GetString("ResearchGiantSubDescLocked", (20).ToString());
				}
				lvlInfo.enabled = false;
			}
			// Back strength opens after arm strength 1, and shale hail after back strength 1,
			// regardless of the cliff unlock.
			if (SwGameInstance.player.GiantArmStrengthLevel >= 1) {
				mainFsm.purchaseGiantBackStrength.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_BackStrengthDark", localSubArea).enabled = false;
			}
			if (SwGameInstance.player.GiantBackStrengthLevel >= 1) {
				mainFsm.purchaseGiantShaleHail.SetAvailability(true);
				LgiGUIManager.GetElement<iGUIImage>("img_ShaleHailDark", localSubArea).enabled = false;
			}

			SetBorderColors(localSubArea);

			base.EnterState();
		}

		public override void ExitState() {

			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer	subTab		= LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab", mainFsm.subTabContainer);
			iGUIImage		subTabArrow	= LgiGUIManager.GetElement<iGUIImage>("img_Arrow", subTab);
			subTabArrow.enabled = false;

			iGUIContainer localArea				= LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantInfo", localArea).enabled = false;

			base.ExitState();
		}

		/// <summary>
		/// Arm and back strength borders use the shade at their level; shale hail goes full green
		/// once the player flag is set.
		/// </summary>
		void SetBorderColors(iGUIContainer ctn) {
			LgiGUIManager.GetElement<iGUIImage>("img_borderArmStrength", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.GiantArmStrengthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_1connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.GiantArmStrengthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_borderBackStrength", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.GiantBackStrengthLevel]);
			LgiGUIManager.GetElement<iGUIImage>("img_2connector", ctn).setColor(mainFsm.colorVals[SwGameInstance.player.GiantBackStrengthLevel]);
			if (SwGameInstance.player.GiantShaleHailUnlocked) {
				LgiGUIManager.GetElement<iGUIImage>("img_borderShaleHail", ctn).setColor(mainFsm.colorL3);
			}
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);

			// Checks for 35 diamonds before changing anything. On success, the settings flag is
			// set, 35 diamonds are taken and settings are saved, all before the swap, so
			// giantState's EnterState reads GiantCliffUnlocked as true. On failure, the diamond
			// warning opens, and its OK comes back here through lastSubTabState.
			if(caller.name.Contains("btn_Unlock")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				if (SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Diamonds, 35)) {
					SwGameInstance.settings.GiantCliffUnlocked = true;
					SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, -35, false);
					SwGameInstance.SaveSettings();
					mainFsm.SwapState(mainFsm.giantState);
				} else {
					mainFsm.SwapState(mainFsm.insufficientDiamondsState);
				}
				handled = true;
			}
			if(caller.name.Contains("btn_ArmStrength")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseGiantArmStrength);
				handled = true;
			}
			if(caller.name.Contains("btn_BackStrength")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseGiantBackStrength);
				handled = true;
			}
			if(caller.name.Contains("btn_ShaleHail")) {
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
				mainFsm.SwapState(mainFsm.purchaseGiantShaleHail);
				handled = true;
			}

			return handled;
		}
	}
	#endregion SubTab States

	#region First Visit States

	/// <summary>
	/// One-time help popup for the wall sub-tab. EnterState sets WallPopupSeen before the base
	/// runs, so the popup is not offered again even if skipped. OK plays the click sound and opens
	/// the wall sub-tab; skip opens it silently.
	/// </summary>
	public class WallFirstVisitState : SwInfoPopupState {

		SwResearchTabFsm mainFsm;

		public WallFirstVisitState(SwResearchTabFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
			canBeToggledOff = true;
		}
		
		public override void EnterState() {
			SwGameInstance.player.WallPopupSeen = true;
			base.EnterState();
		}
		
		public override void DoUpdate() {
			base.DoUpdate();
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("HelpPopupEnterWallTitle"),
			             SwGameStrings.GetString("HelpPopupEnterWallBody"),
			             LgBaseClass.FindTexture("WallButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			SwapState(mainFsm.wallState);
		}
		protected override void SkipPopup() {
			SwapState(mainFsm.wallState);
		}
	}

	/// <summary>
	/// Lab help popup on the same pattern. LabPopupSeen is set on entry, and both OK and skip land
	/// on the lab sub-tab.
	/// </summary>
	public class LabFirstVisitState : SwInfoPopupState {
		
		SwResearchTabFsm mainFsm;
		
		public LabFirstVisitState(SwResearchTabFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
			canBeToggledOff = true;
		}
		
		public override void EnterState() {
			SwGameInstance.player.LabPopupSeen = true;
			base.EnterState();
		}
		
		public override void DoUpdate() {
			base.DoUpdate();
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("HelpPopupEnterLabTitle"),
			             SwGameStrings.GetString("HelpPopupEnterLabBody"),
			             LgBaseClass.FindTexture("GhouGlueButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			SwapState(mainFsm.labState);
		}
		protected override void SkipPopup() {
			SwapState(mainFsm.labState);
		}
	}

	/// <summary>
	/// Pit help popup. It sets SoulpitPopupSeen, the flag CheckForSubTabChange tests for the pit
	/// container, and leads to the pit sub-tab.
	/// </summary>
	public class PitFirstVisitState : SwInfoPopupState {
		
		SwResearchTabFsm mainFsm;
		
		public PitFirstVisitState(SwResearchTabFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
			canBeToggledOff = true;
		}
		
		public override void EnterState() {
			SwGameInstance.player.SoulpitPopupSeen = true;
			base.EnterState();
		}
		
		public override void DoUpdate() {
			base.DoUpdate();
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("HelpPopupEnterSoulpitTitle"),
			             SwGameStrings.GetString("HelpPopupEnterSoulpitBody"),
			             LgBaseClass.FindTexture("SoulpitButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			SwapState(mainFsm.pitState);
		}
		protected override void SkipPopup() {
			SwapState(mainFsm.pitState);
		}
	}

	/// <summary>
	/// Giant help popup. It sets GiantPopupSeen on entry and ends on the giant sub-tab, which may
	/// still show its locked text.
	/// </summary>
	public class GiantFirstVisitState : SwInfoPopupState {
		
		SwResearchTabFsm mainFsm;
		
		public GiantFirstVisitState(SwResearchTabFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
			canBeToggledOff = true;
		}
		
		public override void EnterState() {
			SwGameInstance.player.GiantPopupSeen = true;
			base.EnterState();
		}
		
		public override void DoUpdate() {
			base.DoUpdate();
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("HelpPopupEnterGiantTitle"),
			             SwGameStrings.GetString("HelpPopupEnterGiantBody"),
			             LgBaseClass.FindTexture("GiantButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			SwapState(mainFsm.giantState);
		}
		protected override void SkipPopup() {
			SwapState(mainFsm.giantState);
		}
	}

	/// <summary>
	/// Necro help popup. It sets NecroTowerPopupSeen, the flag CheckForSubTabChange tests for the
	/// necro container, and leads to the necro sub-tab.
	/// </summary>
	public class NecroFirstVisitState : SwInfoPopupState {
		
		SwResearchTabFsm mainFsm;
		
		public NecroFirstVisitState(SwResearchTabFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
			canBeToggledOff = true;
		}
		
		public override void EnterState() {
			SwGameInstance.player.NecroTowerPopupSeen = true;
			base.EnterState();
		}
		
		public override void DoUpdate() {
			base.DoUpdate();
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("HelpPopupEnterNecroTitle"),
			             SwGameStrings.GetString("HelpPopupEnterNecroBody"),
			             LgBaseClass.FindTexture("NecroButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			SwapState(mainFsm.necroState);
		}
		protected override void SkipPopup() {
			SwapState(mainFsm.necroState);
		}
	}

	/// <summary>
	/// Help popup for the zombie sub-tab. It sets BoneyardPopupSeen on entry, and both OK and skip
	/// land on the zombie sub-tab.
	/// </summary>
	public class ZombieFirstVisitState : SwInfoPopupState {
		
		SwResearchTabFsm mainFsm;
		
		public ZombieFirstVisitState(SwResearchTabFsm parent) : base (parent) {
			mainFsm = (SwResearchTabFsm)parent;
			canBeToggledOff = true;
		}
		
		public override void EnterState() {
			SwGameInstance.player.BoneyardPopupSeen = true;
			base.EnterState();
		}
		
		public override void DoUpdate() {
			base.DoUpdate();
		}
		protected override void ShowPopup() {
			CreatePopup (
			             SwGameStrings.GetString("HelpPopupEnterBoneyardTitle"),
			             SwGameStrings.GetString("HelpPopupEnterBoneyardBody"),
			             LgBaseClass.FindTexture("ArcherButtonNormal")
			             );
		}
		protected override void HandleOkClick() {
			LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0);
			SwapState(mainFsm.zombieState);
		}
		protected override void SkipPopup() {
			SwapState(mainFsm.zombieState);
		}
	}
	#endregion First Visit States
}

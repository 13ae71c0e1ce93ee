/*
 * Adds level tracking to purchase popups. On entry it reads the subclass's current level, clamps
 * it between minLevel and maxLevel, works out the next level and lets the subclass set the price.
 * CreatePopup then fills the level, bonus and cost labels. A purchase deducts the price, raises
 * the level through a hook, saves and returns to the previous state.
 */
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;
using SpellbookStates;

public abstract class SwUpgradingPurchasePopup : SwPurchasePopupState {
	/// <summary>
	/// Lower bound for the level shown. maxLevel marks the last upgrade; once it is reached the
	/// popup shows Max and disables buying.
	/// </summary>
	int minLevel;
	public   int maxLevel;
	protected int currentLevel;
	protected int nextLevel;
	string purchaseSFX;
	string buttonPressSFX;
	
	public SwUpgradingPurchasePopup(LgFsm parent, LgFsmState returnState, LgFsmState inCurrencyState, int minLevel, int maxLevel) : base(parent, returnState, inCurrencyState) {
		this.minLevel = minLevel;
		this.maxLevel = maxLevel;
		purchaseSFX     = "BuyUpgrade";
		buttonPressSFX  = "ButtonPress";
	}
	
	/// <summary>
	/// Example with minLevel 1 and maxLevel 5: a stored level of 0 shows as 1 with next level 2,
	/// and a stored level of 7 is clamped to 5 with next level 5 and a zero gold cost.
	/// </summary>
	public override void EnterState() {
		currentLevel    = SetCurrentLevel();
		if (currentLevel < minLevel) {
			currentLevel = minLevel;
		}
		
		if (currentLevel >= maxLevel) {
			currentLevel = maxLevel;
			nextLevel    = maxLevel;
		
			upgradeCost = 0;
			upgradeCurrency = SwGameInstance.Currency.Gold;
		}
		else {
			nextLevel = currentLevel + 1;
		}
		// Runs after the max-level default, so a subclass can still overwrite that zero cost. It
		// also runs before base.EnterState looks up the container.
		SetCostsAndCurrancy();
		base.EnterState();
	}

	/// <summary>
	/// Subclasses return the stored level of their upgrade; the default of 0 is raised to minLevel.
	/// </summary>
	virtual protected int SetCurrentLevel() {
		return 0;
	}
	
	/// <summary>
	/// Call after EnterState, because it reads currentLevel, nextLevel, upgradeCost and
	/// upgradeCurrency.
	/// </summary>
	protected void CreatePopup(string title, string description, Texture icon, string currentText, string nextText) {
		LgiGUIManager.GetElement<iGUIPanel>("pnl_Popup", popupContainer).label.text  = title;
		LgiGUIManager.GetElement<iGUILabel>("lbl_Description", popupContainer).label.text = description;
		
		//	Set Icon
		if (icon != null) {
			LgiGUIManager.GetElement<iGUIImage>("img_UpgradeIcon", popupContainer  ).image = icon;
		}
		else {
			LgBaseClass.DebugAssert("Icon's Texture Cannot be Null for Popup: " + title);
		}

		//	Set the Cost
		if (upgradeCurrency == SwGameInstance.Currency.Diamonds) {
			LgiGUIManager.GetElement<iGUILabel>("lbl_DiamondCost", popupContainer).enabled = true;
			LgiGUIManager.GetElement<iGUILabel>("lbl_DiamondCost", popupContainer).label.text = upgradeCost.ToString();
			LgiGUIManager.GetElement<iGUILabel>("lbl_GoldCost", popupContainer).enabled = false;
		}
		if (upgradeCurrency == SwGameInstance.Currency.Gold) {
			LgiGUIManager.GetElement<iGUILabel>("lbl_GoldCost", popupContainer).enabled = true;
			LgiGUIManager.GetElement<iGUILabel>("lbl_GoldCost", popupContainer).label.text = upgradeCost.ToString();
			LgiGUIManager.GetElement<iGUILabel>("lbl_DiamondCost", popupContainer).enabled = false;
		}
		
		//	Set Current Level
		LgiGUIManager.GetElement<iGUILabel>("lbl_CurrentLevel", popupContainer).label.text = "Level: " + currentLevel;
		
		//	Set Current Bonus
		LgiGUIManager.GetElement<iGUILabel>("lbl_CurrentBonus", popupContainer).label.text = currentText;
		
		//	Set Next Level
		if (currentLevel == maxLevel) {
			LgiGUIManager.GetElement<iGUILabel>("lbl_NextLevel", popupContainer).enabled = false;
			LgiGUIManager.GetElement<iGUILabel>("lbl_NextBonus", popupContainer).enabled = true;
			LgiGUIManager.GetElement<iGUILabel>("lbl_NextBonus", popupContainer).label.text = "Max";
			LgiGUIManager.GetElement<iGUILabel>("lbl_DiamondCost", popupContainer).enabled = false;
			LgiGUIManager.GetElement<iGUILabel>("lbl_GoldCost", popupContainer).enabled = false;
		}
		else {
			LgiGUIManager.GetElement<iGUILabel>("lbl_NextLevel", popupContainer).enabled = true;
			LgiGUIManager.GetElement<iGUILabel>("lbl_NextLevel", popupContainer).label.text = "Level " + nextLevel;
			LgiGUIManager.GetElement<iGUILabel>("lbl_NextBonus", popupContainer).enabled = true;
			LgiGUIManager.GetElement<iGUILabel>("lbl_NextBonus", popupContainer).label.text = nextText;
		}
		
		LgiGUIManager.GetElement<iGUIContainer>("ctn_LowerContents", popupContainer).enabled = true;
		LgiGUIManager.GetElement<iGUILabel>("lbl_Unlocked", popupContainer).enabled = false;

		//	Setting what happens when buy is Available
		if (isAvailable) {
			LgiGUIManager.GetElement<iGUILabel>("lbl_Unavailable", popupContainer).enabled = false;
			if (currentLevel == maxLevel) {
				LgiGUIManager.GetElement<iGUIButton>("btn_Buy", popupContainer).enabled = false;
			}
			else {
                LgiGUIManager.GetElement<iGUIButton>("btn_Buy", popupContainer).enabled = true;
            }
		}
		else {
			LgiGUIManager.GetElement<iGUILabel>("lbl_Unavailable", popupContainer).enabled = true;
			
			LgiGUIManager.GetElement<iGUIButton>("btn_Buy", popupContainer).enabled = false;
		}
		
		popupContainer.setEnabled(true);
	}
	
	/// <summary>
	/// The cost is deducted before the level goes up, and one SaveSettings call then stores both
	/// changes. Short funds leave everything unchanged and open the insufficient-currency state.
	/// </summary>
	protected override void HandleBuyClick() {
		if (SwGameInstance.HasSufficientCurrency(upgradeCurrency, upgradeCost)) {
			SwGameInstance.UpdateCurrency(upgradeCurrency, -upgradeCost, false);
			IncrimentUpgradeLevel();
			SwGameInstance.SaveSettings();
			
			LgAudioManager.PlaySfx(purchaseSFX);
			
			parentFsm.SwapState(returnState);
		}
		else {
			parentFsm.SwapState(insuficiantCurrencyState);
			LgAudioManager.PlaySfx(buttonPressSFX);
		}
	}
	
	/// <summary>
	/// Hook for subclasses to raise their stored level; the base version does nothing.
	/// </summary>
	virtual protected void IncrimentUpgradeLevel() {
	}
	
}

/*
 * Base for purchase popups that unlock a one-time upgrade. EnterState records whether the upgrade
 * is already unlocked and sets cost and currency before the base entry runs; CreatePopup fills the
 * shared iGUI layout from title, description, icon, cost, unlock and availability state; a buy
 * click either pays and unlocks or routes to the insufficient-currency state.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;
using UnityEngine;

public abstract class SwUnlockingPurchasePopup : SwPurchasePopupState
{
    private bool isUnlocked;
	
	public SwUnlockingPurchasePopup(LgFsm parent, LgFsmState returnState, LgFsmState inCurrencyState) : base(parent, returnState, inCurrencyState)
	{
	}
	
    /// <summary>
    /// SetUnlockedState and SetCostsAndCurrancy run before base.EnterState, so isUnlocked,
    /// upgradeCost and upgradeCurrency are already set when the base entry shows the popup.
    /// </summary>
    public override void EnterState()
    {
        isUnlocked = SetUnlockedState();
        SetCostsAndCurrancy();
        base.EnterState();
    }

    /// <summary>
    /// The cost is taken as a negative update, e.g. 50 diamonds becomes UpdateCurrency(Diamonds,
    /// -50, false); the subclass's UnlockUpgrade runs after payment and before settings are saved
    /// and the return state is entered.
    /// </summary>
    protected override void HandleBuyClick()
    {
        if (SwGameInstance.HasSufficientCurrency(upgradeCurrency, upgradeCost))
        {
            SwGameInstance.UpdateCurrency(upgradeCurrency, -(upgradeCost), false);
            UnlockUpgrade();
            SwGameInstance.SaveSettings();
            parentFsm.SwapState(returnState);
        }
        else
        {
            parentFsm.SwapState(insuficiantCurrencyState);
        }
    }

    /// <summary>
    /// Defaults to false, so a subclass that does not override it always gets the locked layout.
    /// </summary>
    protected virtual bool SetUnlockedState()
    {
        return false;
    }

    protected virtual void UnlockUpgrade()
    {

    }

    protected void CreatePopup(string title, string description, Texture icon)
    {
        LgiGUIManager.GetElement<iGUIPanel>("pnl_Popup", popupContainer).label.text = title;
        LgiGUIManager.GetElement<iGUILabel>("lbl_Description", popupContainer).label.text = description;

        if (icon != null)
        {
            LgiGUIManager.GetElement<iGUIImage>("img_UpgradeIcon", popupContainer).image = icon;
        }
        else
        {
            LgBaseClass.DebugAssert("Icon's Texture cannot be Null for Popup: " + title);
        }

        // Only Diamonds and Gold select a cost label; each shows its own label and hides the
        // other, and any other currency leaves both labels as they were.
        if (upgradeCurrency == SwGameInstance.Currency.Diamonds)
        {
            LgiGUIManager.GetElement<iGUILabel>("lbl_DiamondCost", popupContainer).enabled = true;
            LgiGUIManager.GetElement<iGUILabel>("lbl_DiamondCost", popupContainer).label.text = upgradeCost.ToString();
            LgiGUIManager.GetElement<iGUILabel>("lbl_GoldCost", popupContainer).enabled = false;
        }
        if (upgradeCurrency == SwGameInstance.Currency.Gold)
        {
            LgiGUIManager.GetElement<iGUILabel>("lbl_GoldCost", popupContainer).enabled = true;
            LgiGUIManager.GetElement<iGUILabel>("lbl_GoldCost", popupContainer).label.text = upgradeCost.ToString();
            LgiGUIManager.GetElement<iGUILabel>("lbl_DiamondCost", popupContainer).enabled = false;
        }
        
        // An unlocked upgrade hides the lower contents and shows the unlocked label; otherwise the
        // level labels show the locked and unlocked strings with both bonus labels hidden.
        if (isUnlocked)
        {
            LgiGUIManager.GetElement<iGUIContainer>("ctn_LowerContents", popupContainer).enabled = false;
            LgiGUIManager.GetElement<iGUILabel>("lbl_Unlocked", popupContainer).enabled = true;
        }
        else
        {
            LgiGUIManager.GetElement<iGUIContainer>("ctn_LowerContents", popupContainer).enabled = true;
            LgiGUIManager.GetElement<iGUILabel>("lbl_Unlocked", popupContainer).enabled = false;
            LgiGUIManager.GetElement<iGUILabel>("lbl_CurrentLevel", popupContainer).label.text = SwGameStrings.GetString("PopupPurchLocked");
            LgiGUIManager.GetElement<iGUILabel>("lbl_CurrentBonus", popupContainer).enabled = false;
            LgiGUIManager.GetElement<iGUILabel>("lbl_NextLevel", popupContainer).label.text = SwGameStrings.GetString("PopupPurchUnlocked");
            LgiGUIManager.GetElement<iGUILabel>("lbl_NextBonus", popupContainer).enabled = false;
        }

        // Availability alone decides the buy button, independently of isUnlocked; when unavailable
        // the button is disabled and the unavailable label shown.
        if (isAvailable)
        {
            LgiGUIManager.GetElement<iGUILabel>("lbl_Unavailable", popupContainer).enabled = false;
            LgiGUIManager.GetElement<iGUIButton>("btn_Buy", popupContainer).enabled = true;
        }
        else
        {
            LgiGUIManager.GetElement<iGUILabel>("lbl_Unavailable", popupContainer).enabled = true;
            LgiGUIManager.GetElement<iGUIButton>("btn_Buy", popupContainer).enabled = false;
        }       

        popupContainer.setEnabled(true);
    }
}

/*
 * Base for buy popups that run inside a parent FSM. It binds the PurchasePopup container on entry
 * and routes btn_Buy and btn_Close clicks to hooks. Closing swaps back to returnState.
 */
using System;
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;

public abstract class SwPurchasePopupState : SwPopupState {
	protected LgFsm      parentFsm;
	protected LgFsmState returnState;
	/// <summary>
	/// Kept for subclasses to swap to when funds are short; this class never uses it itself.
	/// </summary>
	protected LgFsmState insuficiantCurrencyState;
	
	protected int upgradeCost;
	protected SwGameInstance.Currency upgradeCurrency;
	
	/// <summary>
	/// False until SetAvailability is called, so a new popup starts as unavailable.
	/// </summary>
	protected bool isAvailable;
	
	public SwPurchasePopupState(LgFsm parent, LgFsmState returnState, LgFsmState inCurrencyState) : base(parent) {
		parentFsm = parent;
		this.returnState        = returnState;
		insuficiantCurrencyState = inCurrencyState;
		isAvailable = false;
	}
	
	public override void EnterState() {
		if (popupContainer == null) {
			popupContainer = GameObject.Find("PurchasePopup").GetComponent<iGUIContainer>();
		}
		base.EnterState();
	}
	
	public void SetAvailability(bool isAvailable) {
		this.isAvailable    = isAvailable;
	}

	/// <summary>
	/// Hook for subclasses to fill in upgradeCost and upgradeCurrency.
	/// </summary>
	virtual protected void SetCostsAndCurrancy() {}
	
	public override bool iGUIClickEvent(iGUIElement caller) {
		bool found = false;
		
		if (caller.name.Contains("btn_Buy")) {
			HandleBuyClick();
			found = true;
		}
		
		if (caller.name.Contains("btn_Close")) {
			HandleCloseClick();
			found = true;
		}
		
		return  found;
	}
	
	virtual protected void HandleBuyClick() {
	}
	
	virtual protected void HandleCloseClick() {
		parentFsm.SwapState(returnState);
	}
}

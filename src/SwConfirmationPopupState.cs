/*
 * Base for yes/no popups. On entry it binds the ConfirmationPopup container, sends btn_Yes and
 * btn_No clicks to overridable hooks, and shows the popup with a description through CreatePopup.
 */
using System;
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public abstract class SwConfirmationPopupState : SwPopupState {
	
	public SwConfirmationPopupState(LgFsm parent) : base(parent) {
	}
	
	public override void EnterState() {
        if (popupContainer == null) {
			// The container is found once and kept; this lookup happens before base.EnterState so
			// the base sees a non-null container.
			popupContainer = GameObject.Find("ConfirmationPopup").GetComponent<iGUIContainer>();
		}

		base.EnterState();
	}

	public override bool iGUIClickEvent(iGUIElement caller) {
		bool found = false;
		
		if (caller.name.Contains("btn_Yes")) {
			HandleYesClick();
			found = true;
		}
		
		if (caller.name.Contains("btn_No")) {
			HandleNoClick();
			found = true;
		}
		
		return  found;
	}
	
	virtual protected void HandleYesClick() {
	}
	
	virtual protected void HandleNoClick() {
	}
	
	/// <summary>
	/// Call after EnterState, since it relies on popupContainer already being found.
	/// </summary>
	protected void CreatePopup(string description) {
		LgiGUIManager.GetElement<iGUILabel>("lbl_Description", popupContainer).label.text = description;

		popupContainer.setEnabled(true);
	}
}

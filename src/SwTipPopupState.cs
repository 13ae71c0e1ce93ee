/*
 * Base for tip popups. It binds the TipPopup container on entry, routes btn_Okay to HandleOkClick
 * and shows a title and description through CreatePopup.
 */
using System;
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public abstract class SwTipPopupState : SwPopupState {
	
	public SwTipPopupState(LgFsm parent) : base(parent) {
	}
	
	public override void EnterState() {
        if (popupContainer == null) {
			popupContainer = GameObject.Find("TipPopup").GetComponent<iGUIContainer>();
		}
		base.EnterState();
	}

	public override bool iGUIClickEvent(iGUIElement caller) {
		bool found = false;

		if (caller.name.Contains("btn_Okay")) {
			HandleOkClick();
			found = true;
		}
		
		return  found;
	}
	
	virtual protected void HandleOkClick() {
	}
	
	/// <summary>
	/// Needs popupContainer to be set. Subclasses that skip this EnterState have to find the
	/// container themselves.
	/// </summary>
	protected void CreatePopup(string title, string description) {
		LgiGUIManager.GetElement<iGUIPanel>("pnl_Popup",    popupContainer).label.text    = title;
		LgiGUIManager.GetElement<iGUILabel>("lbl_Description", popupContainer).label.text = description;

		popupContainer.setEnabled(true);
	}
}

/*
 * Base for single-button info popups. It binds the InfoPopup container on entry, routes btn_Okay
 * to HandleOkClick and fills the popup's title, description and icon through CreatePopup.
 */
using System;
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public abstract class SwInfoPopupState : SwPopupState {
	
	public SwInfoPopupState(LgFsm parent) : base(parent) {
	}
	
	public override void EnterState() {
        if (popupContainer == null) {
			popupContainer = GameObject.Find("InfoPopup").GetComponent<iGUIContainer>();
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
	/// Needs EnterState to have run first so popupContainer is set.
	/// </summary>
	protected void CreatePopup(string title, string description, Texture icon) {
		LgiGUIManager.GetElement<iGUIPanel>("pnl_Popup", popupContainer).label.text = title;
		LgiGUIManager.GetElement<iGUILabel>("lbl_Description", popupContainer).label.text = description;
		
		//	Set Icon
		if (icon != null) {
			LgiGUIManager.GetElement<iGUIImage>("img_UpgradeIcon",   popupContainer).image = icon;
		}
		else {
			// A null icon only triggers the debug assert. The image element keeps whatever texture
			// the previous popup left there, and the popup still opens.
			LgBaseClass.DebugAssert("Icon's Texture Can't Be Null For Popup: " + title);
		}
		
		popupContainer.setEnabled(true);
	}
}

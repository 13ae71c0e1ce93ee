/*
 * A popup state that shows a title, body text and an icon found by texture name; both OK and skip
 * swap to the state given at construction.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FileIO;
using EvbeNia.FsmManagement;

public class SwFirstVisitState : SwInfoPopupState{
	
	private string titleText;
	private string bodyText;
	private LgFsmState nextState;
	private string iconTexture;
	
	public SwFirstVisitState(LgFsm parent, string title,string bodytxt, LgFsmState followstate, string iconTexture):base(parent){
		titleText = title;
		bodyText = bodytxt;
		nextState = followstate;
		this.iconTexture = iconTexture;
		canBeToggledOff = true;
	}
	
	public override void EnterState()
	{
		base.EnterState();
	}
	
	public override void DoUpdate(){
		base.DoUpdate();
	}
	
	protected override void ShowPopup(){
		CreatePopup(titleText,bodyText,LgBaseClass.FindTexture(iconTexture));
	}

	#region implemented abstract members of SwInfoPopupState

	protected override void HandleOkClick ()
	{
		// OK and skip lead to the same state.
		SwapState(nextState);
	}

	protected override void SkipPopup ()
	{
		SwapState(nextState);
	}

	#endregion
	
	
}

/*
 * Shows a four-page help panel for the Lab building in one GUI container: a description page
 * followed by upgrade pages for glue, bomb and storm. Each nested state rewrites the shared title,
 * subtitle and body labels and sets which labels and arrow buttons are enabled when it is entered.
 * Clicks reach the active state through iGUIClickEvent. btn_right and btn_left move one page
 * forward or back along desc → glue → bomb → storm. Start must be called first so the container is
 * known before the first page enters.
 */
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using UI = EvbeNia.UI;

public class SwHelpBuildingsLabInfoFsm : LgFsm
{
    /// <summary>
    /// Reused state instances, built once in the constructor; SwapState targets these fields
    /// directly.
    /// </summary>
    LabDescState			descState;
	LabUpgradesGhouglueState upgGlueState;	
	LabUpgradesSoulbombState upgBombState;
	LabUpgradesSoulstormState upgStormState;
	/// <summary>
	/// Assigned in Start and read by each state's EnterState; entering a state before Start would
	/// pass a null container to GetElement.
	/// </summary>
	iGUIContainer infoContainer;
	
	public SwHelpBuildingsLabInfoFsm(string name): base(name) 
	{
        descState = new LabDescState(this);
		upgGlueState = new LabUpgradesGhouglueState(this);
		upgBombState = new LabUpgradesSoulbombState(this);
		upgStormState = new LabUpgradesSoulstormState(this);
	}
	
	/// <summary>
	/// The container is looked up before base.Start and SwapState(descState) because the
	/// description state reads it as soon as it enters.
	/// </summary>
	public void Start(string containerName)
	{
		infoContainer = UI.LgiGUIManager.GetElement<iGUIContainer>(containerName);
		base.Start();
		SwapState(descState);
	}
	
	public override void Stop()
	{
		base.Stop();
	}
	
	private class LabDescState : LgFsmState
    {
		SwHelpBuildingsLabInfoFsm mainFsm;
		iGUILabel lblTitle, lblDesc;
        /// <summary>
        /// The downcast gives the state access to the outer FSM's private fields (the container and
        /// sibling states); it throws if given any other LgFsm.
        /// </summary>
        public LabDescState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsLabInfoFsm)parent;
        }

        public override void EnterState()
        {
			// Listener registration is paired with RemoveListener in ExitState.
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer);
			
			// Text comes from SwGameStrings by key; the body goes in lbl_Desc, while upgrade pages
			// use lbl_UpgDesc instead.
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgLabDescTitle");
			lblDesc.label.text = SwGameStrings.GetString("HelpBldgLabDescBody");
			
			lblTitle.setEnabled(true);
			lblDesc.setEnabled(true);
			
			// Upgrade pages leave the subtitle and upgrade body enabled, so the description page
			// turns them off on every entry.
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer).setEnabled(false);
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer).setEnabled(false);
			
			// First page: back is disabled and forward enabled.
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(false);
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);
			
			base.EnterState();
        }

        public override void ExitState()
        {
            UI.LgiGUIManager.onlyInstance.RemoveListener(this);
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }
		
		/// <summary>
		/// Substring match on the element name; only a name containing "btn_right" moves to the
		/// glue page, and anything else returns false.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_right"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgGlueState);
				handled = true;
			}			
			return handled; 
        }
    }
	
	private class LabUpgradesGhouglueState : LgFsmState
    {
		SwHelpBuildingsLabInfoFsm mainFsm;
		iGUILabel lblTitle, lblSubtitle, lblUpgDesc;
        public LabUpgradesGhouglueState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsLabInfoFsm)parent;
        }

        public override void EnterState()
        {
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgLabUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgLabUpgGlueSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgLabUpgGlueBody");
			
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			// Turns off the description body that may still be showing after stepping forward from
			// the first page.
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);
			
			base.EnterState();
        }

        public override void ExitState()
        {
            UI.LgiGUIManager.onlyInstance.RemoveListener(this);
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }
		
		/// <summary>
		/// Right advances to the bomb page and left returns to the description page; the check
		/// order does not matter for a name containing only one of the two.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_right"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgBombState);
				handled = true;
			}
			if(caller.name.Contains("btn_left"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.descState);
				handled = true;
			}
			return handled; 
        }
    }
	
	private class LabUpgradesSoulbombState : LgFsmState
    {
		SwHelpBuildingsLabInfoFsm mainFsm;
		iGUILabel lblTitle, lblSubtitle, lblUpgDesc;
        public LabUpgradesSoulbombState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsLabInfoFsm)parent;
        }

        public override void EnterState()
        {
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgLabUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgLabUpgBombSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgLabUpgBombBody");
			
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			// Entry can come from the glue or storm page, so the description label is hidden again
			// even though neither neighbour shows it.
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);
			
			base.EnterState();
        }

        public override void ExitState()
        {
            UI.LgiGUIManager.onlyInstance.RemoveListener(this);
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }
		
		/// <summary>
		/// Right goes to the storm page and left back to the glue page.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_right"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgStormState);
				handled = true;
			}
			if(caller.name.Contains("btn_left"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgGlueState);
				handled = true;
			}
			return handled; 
        }
    }
	
	private class LabUpgradesSoulstormState : LgFsmState
    {
		SwHelpBuildingsLabInfoFsm mainFsm;
		iGUILabel lblTitle, lblSubtitle, lblUpgDesc;
        public LabUpgradesSoulstormState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsLabInfoFsm)parent;
        }

        public override void EnterState()
        {
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgLabUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgLabUpgStormSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgLabUpgStormBody");
			
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			// Last page: forward is disabled so the chain ends here.
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(false);
			
			base.EnterState();
        }

        public override void ExitState()
        {
            UI.LgiGUIManager.onlyInstance.RemoveListener(this);
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }
		
		/// <summary>
		/// Only btn_left is acted on, stepping back to the bomb page; every other caller returns
		/// false.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_left"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgBombState);
				handled = true;
			}
			return handled; 
        }
    }
}

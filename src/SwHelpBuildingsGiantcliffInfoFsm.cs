/*
 * Shows a four-page help panel for the Giant building inside one GUI container: a description page
 * followed by three upgrade pages (ArmStr, BackStr, Shalehail). Each page is a nested state object
 * built once in the constructor and reused each time it is visited. Start must run first, because
 * it looks up the container that every state reads its labels and buttons from. The pages form a
 * chain: btn_right steps forward and btn_left steps back. The first page disables btn_left and the
 * last page disables btn_right, so neither end can step past the chain.
 */
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using UI = EvbeNia.UI;

public class SwHelpBuildingsGiantcliffInfoFsm : LgFsm
{
    /// <summary>
    /// Page states created once in the constructor and kept for the life of this FSM; revisiting a
    /// page runs EnterState again on the same object.
    /// </summary>
    GiantDescState			descState;
	GiantUpgradesArmStrState upgArmStrState;	
	GiantUpgradesBackStrState upgBackStrState;
	GiantUpgradesShalehailState upgShalehailState;
	/// <summary>
	/// Set only by Start; every state reads it to find its labels and buttons, so it is null until
	/// Start has run.
	/// </summary>
	iGUIContainer infoContainer;
	
	public SwHelpBuildingsGiantcliffInfoFsm(string name): base(name) 
	{
        descState = new GiantDescState(this);
		upgArmStrState = new GiantUpgradesArmStrState(this);
		upgBackStrState = new GiantUpgradesBackStrState(this);
		upgShalehailState = new GiantUpgradesShalehailState(this);
	}
	
	/// <summary>
	/// The container is looked up before base.Start and SwapState because entering descState reads
	/// infoContainer immediately.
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
	
	private class GiantDescState : LgFsmState
    {
		SwHelpBuildingsGiantcliffInfoFsm mainFsm;
		iGUILabel lblTitle, lblDesc;
        /// <summary>
        /// The cast throws InvalidCastException if the parent is not a
        /// SwHelpBuildingsGiantcliffInfoFsm, which the outer constructor guarantees by passing
        /// this.
        /// </summary>
        public GiantDescState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsGiantcliffInfoFsm)parent;
        }

        public override void EnterState()
        {
			// Registers this state with the GUI manager's listener list; the RemoveListener call
			// in ExitState undoes it, so each entry must be matched by an exit to keep
			// registrations balanced.
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgGiantDescTitle");
			lblDesc.label.text = SwGameStrings.GetString("HelpBldgGiantDescBody");
			
			lblTitle.setEnabled(true);
			lblDesc.setEnabled(true);
			
			// All pages share the same labels, so enabled flags left by an upgrade page persist;
			// the description page must hide the subtitle and upgrade body itself.
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer).setEnabled(false);
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer).setEnabled(false);
			
			// First page in the chain, so the back button is disabled and only btn_right leads
			// anywhere.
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
		/// Matches by substring, so any element whose name contains "btn_right" counts; clicks from
		/// any other element return false.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_right"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgArmStrState);
				handled = true;
			}			
			return handled; 
        }
    }
	
	private class GiantUpgradesArmStrState : LgFsmState
    {
		SwHelpBuildingsGiantcliffInfoFsm mainFsm;
		iGUILabel lblTitle, lblSubtitle, lblUpgDesc;
        public GiantUpgradesArmStrState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsGiantcliffInfoFsm)parent;
        }

        public override void EnterState()
        {
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgGiantUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgGiantUpgArmStrSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgGiantUpgArmStrBody");
			
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			// Hides the description body that the first page enabled; the subtitle and upgrade
			// body are enabled just above because the description page may have disabled them.
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			// Middle page, so both directions stay enabled.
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
		/// The two checks are independent ifs rather than else-if; a left click returns to the
		/// description page and a right click advances to BackStr.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_left"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.descState);
				handled = true;
			}
			if(caller.name.Contains("btn_right"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgBackStrState);
				handled = true;
			}	
			return handled; 
        }
    }
	
	private class GiantUpgradesBackStrState : LgFsmState
    {
		SwHelpBuildingsGiantcliffInfoFsm mainFsm;
		iGUILabel lblTitle, lblSubtitle, lblUpgDesc;
        public GiantUpgradesBackStrState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsGiantcliffInfoFsm)parent;
        }

        public override void EnterState()
        {
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgGiantUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgGiantUpgBackStrSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgGiantUpgBackStrBody");
			
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			// Same shared-label reset as the ArmStr page, needed because entry can come from
			// either neighbouring page.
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
		/// Left goes back to ArmStr and right advances to Shalehail, making this the third of the
		/// four pages.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_left"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgArmStrState);
				handled = true;
			}
			if(caller.name.Contains("btn_right"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgShalehailState);
				handled = true;
			}	
			return handled; 
        }
    }
	
	private class GiantUpgradesShalehailState : LgFsmState
    {
		SwHelpBuildingsGiantcliffInfoFsm mainFsm;
		iGUILabel lblTitle, lblSubtitle, lblUpgDesc;
        public GiantUpgradesShalehailState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsGiantcliffInfoFsm)parent;
        }

        public override void EnterState()
        {
			UI.LgiGUIManager.onlyInstance.AddListener(this);
			
			lblTitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = UI.LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgGiantUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgGiantUpgShalehailSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgGiantUpgShalehailBody");
			
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			UI.LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			UI.LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			// Last page in the chain, so btn_right is disabled and only the left handler below has
			// a target.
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
		/// Only btn_left is handled; any other caller, including a right-button name, returns
		/// false.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
        {
			bool handled = false;
			if(caller.name.Contains("btn_left"))
			{
				LgAudioManager.PlaySfx("ButtonPress",0);
				SwapState(mainFsm.upgBackStrState);
				handled = true;
			}
			return handled; 
        }
    }
}

/*
 * Shows a four-page help panel for the Soulpit building using a state machine, with one nested
 * state per page. Each page, on entry, looks up shared labels and buttons inside one container,
 * fills them from localized strings and sets which of them are visible. Start must be called with
 * the container name before any page runs, because every page reads infoContainer. The left and
 * right buttons move through the pages in a fixed order: description, depth, width, then PH. Each
 * page registers itself as a GUI listener on entry and unregisters on exit.
 */
using System;
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using UnityEngine;

public class SwHelpBuildingsSoulpitInfoFsm : LgFsm
{
	// Fsm
	SoulpitDescState descState;
	SoulpitUpgradesDepthState upgDepthState;
	SoulpitUpgradesWidthState upgWidthState;
	SoulpitUpgradesPHState upgPHState;

	// GUI
	iGUIContainer infoContainer;

	// Init
	public SwHelpBuildingsSoulpitInfoFsm(string name)
		:base(name)
	{
		// All four pages are built once here and reused, and click handlers reach their
		// neighbouring pages through these fields.
		descState = new SoulpitDescState(this);
		upgDepthState = new SoulpitUpgradesDepthState(this);
		upgWidthState = new SoulpitUpgradesWidthState(this);
		upgPHState = new SoulpitUpgradesPHState(this);
	}

	/// <summary>
	/// containerName must name an iGUIContainer; it is looked up before base.Start, so the first
	/// page can find its labels inside it.
	/// </summary>
	public void Start(string containerName)
	{
		// Initialize GUI
		infoContainer = LgiGUIManager.GetElement<iGUIContainer>(containerName);

		// Init with start state
		base.Start();
		// The description page is always the first page shown.
		SwapState(descState);
	}

	public override void Stop()
	{
		base.Stop();
	}

	// States
	class SoulpitDescState : LgFsmState
	{
		SwHelpBuildingsSoulpitInfoFsm mainFsm;

		iGUILabel lblTitle;
		iGUILabel lblDesc;

		public SoulpitDescState(LgFsm parent)
			:base (parent)
		{
			// Every page casts its parent this way, so passing any other LgFsm throws
			// InvalidCastException at construction.
			mainFsm = (SwHelpBuildingsSoulpitInfoFsm)parent;
		}

		public override void EnterState()
		{
			// Paired with RemoveListener in ExitState, so this page's registration lasts only
			// while it is the active page.
			LgiGUIManager.onlyInstance.AddListener(this);

			// Init text
			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title",mainFsm.infoContainer);
			// Labels are looked up on each entry rather than in the constructor, because
			// infoContainer is only set in Start, after all pages exist.
			lblDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_Desc",mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgPitDescTitle");
			lblDesc.label.text = SwGameStrings.GetString("HelpBldgPitDescBody");

			// Adjust visibility of GUI elements
			lblTitle.setEnabled(true);
			lblDesc.setEnabled(true);
			
			// The same labels and buttons are shared by every page and keep their state between
			// pages, so each page must set the visibility of each element it doesn't use; here
			// that means the subtitle and upgrade text the upgrade pages turn on.
			LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle",mainFsm.infoContainer).setEnabled(false);
			LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc",mainFsm.infoContainer).setEnabled(false);
			
			// The first page has no previous page, so left is disabled.
			LgiGUIManager.GetElement<iGUIButton>("btn_left",mainFsm.infoContainer).setEnabled(false);
			LgiGUIManager.GetElement<iGUIButton>("btn_right",mainFsm.infoContainer).setEnabled(true);

			base.EnterState();
		}

		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
			base.ExitState();
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		// Event handlers
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			
			// Contains is a substring match, so any element whose name includes "btn_right" (e.g.
			// "btn_right_2") triggers the page change.
			if(caller.name.Contains("btn_right"))
			{
				// Play sound
				LgAudioManager.PlaySfx("ButtonPress");
				
				// Go to next page
				SwapState(mainFsm.upgDepthState);
				
				handled = true;
			}
			
			// Clicks on any other element, including btn_left, return false here.
			return handled;
		}
	}

	class SoulpitUpgradesDepthState : LgFsmState
	{
		SwHelpBuildingsSoulpitInfoFsm mainFsm;
		
		iGUILabel lblTitle;
		iGUILabel lblSubtitle;
		iGUILabel lblUpgDesc;

		public SoulpitUpgradesDepthState(LgFsm parent)
			:base (parent)
		{
			mainFsm = (SwHelpBuildingsSoulpitInfoFsm)parent;
		}

		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			
			// Init text
			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title",mainFsm.infoContainer);
			// The three upgrade pages fill the same title, subtitle and body labels and differ
			// only in their subtitle and body strings.
			lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle",mainFsm.infoContainer);
			lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc",mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgPitUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgPitUpgDepthSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgPitUpgDepthBody");
			
			// Adjust visibility of GUI elements
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			// lbl_Desc is the only shared label the upgrade pages don't use, so it is the only one
			// they hide.
			LgiGUIManager.GetElement<iGUILabel>("lbl_Desc",mainFsm.infoContainer).setEnabled(false);
			
			LgiGUIManager.GetElement<iGUIButton>("btn_left",mainFsm.infoContainer).setEnabled(true);
			LgiGUIManager.GetElement<iGUIButton>("btn_right",mainFsm.infoContainer).setEnabled(true);
			
			base.EnterState();
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			base.DoUpdate();
		}
		
		// Event handlers
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			
			// Left returns to the description page and right advances to the width page; the two
			// checks are separate ifs, not else-if.
			if(caller.name.Contains("btn_left"))
			{
				// Play sound
				LgAudioManager.PlaySfx("ButtonPress");
				
				// Go to previous page
				SwapState(mainFsm.descState);
				
				handled = true;
			}
			if(caller.name.Contains("btn_right"))
			{
				// Play sound
				LgAudioManager.PlaySfx("ButtonPress");
				
				// Go to next page
				SwapState(mainFsm.upgWidthState);
				
				handled = true;
			}
			
			return handled;
		}
	}

	class SoulpitUpgradesWidthState : LgFsmState
	{
		SwHelpBuildingsSoulpitInfoFsm mainFsm;
		
		iGUILabel lblTitle;
		iGUILabel lblSubtitle;
		iGUILabel lblUpgDesc;
		
		public SoulpitUpgradesWidthState(LgFsm parent)
			:base (parent)
		{
			mainFsm = (SwHelpBuildingsSoulpitInfoFsm)parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			
			// Init text
			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title",mainFsm.infoContainer);
			// Same layout as the depth page, with width strings; it sits between depth and PH.
			lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle",mainFsm.infoContainer);
			lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc",mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgPitUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgPitUpgWidthSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgPitUpgWidthBody");
			
			// Adjust visibility of GUI elements
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			LgiGUIManager.GetElement<iGUILabel>("lbl_Desc",mainFsm.infoContainer).setEnabled(false);
			
			LgiGUIManager.GetElement<iGUIButton>("btn_left",mainFsm.infoContainer).setEnabled(true);
			LgiGUIManager.GetElement<iGUIButton>("btn_right",mainFsm.infoContainer).setEnabled(true);
			
			base.EnterState();
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			base.DoUpdate();
		}
		
		// Event handlers
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			
			// Left goes back to the depth page, right forward to the PH page.
			if(caller.name.Contains("btn_left"))
			{
				// Play sound
				LgAudioManager.PlaySfx("ButtonPress");
				
				// Go to previous page
				SwapState(mainFsm.upgDepthState);
				
				handled = true;
			}
			if(caller.name.Contains("btn_right"))
			{
				// Play sound
				LgAudioManager.PlaySfx("ButtonPress");
				
				// Go to next page
				SwapState(mainFsm.upgPHState);
				
				handled = true;
			}
			
			return handled;
		}
	}

	class SoulpitUpgradesPHState : LgFsmState
	{
		SwHelpBuildingsSoulpitInfoFsm mainFsm;
		
		iGUILabel lblTitle;
		iGUILabel lblSubtitle;
		iGUILabel lblUpgDesc;
		
		public SoulpitUpgradesPHState(LgFsm parent)
			:base (parent)
		{
			mainFsm = (SwHelpBuildingsSoulpitInfoFsm)parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			
			// Init text
			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title",mainFsm.infoContainer);
			lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle",mainFsm.infoContainer);
			lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc",mainFsm.infoContainer);
			
			lblTitle.label.text = SwGameStrings.GetString("HelpBldgPitUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgPitUpgPHSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgPitUpgPHBody");
			
			// Adjust visibility of GUI elements
			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			
			LgiGUIManager.GetElement<iGUILabel>("lbl_Desc",mainFsm.infoContainer).setEnabled(false);
			
			LgiGUIManager.GetElement<iGUIButton>("btn_left",mainFsm.infoContainer).setEnabled(true);
			// PH is the last page, so right is disabled and only left is enabled.
			LgiGUIManager.GetElement<iGUIButton>("btn_right",mainFsm.infoContainer).setEnabled(false);
			
			base.EnterState();
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			base.DoUpdate();
		}
		
		// Event handlers
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			
			// Only btn_left is handled here, returning to the width page; every other click
			// returns false.
			if(caller.name.Contains("btn_left"))
			{
				// Play sound
				LgAudioManager.PlaySfx("ButtonPress");
				
				// Go to previous page
				SwapState(mainFsm.upgWidthState);
				
				handled = true;
			}
			
			return handled;
		}
	}
}

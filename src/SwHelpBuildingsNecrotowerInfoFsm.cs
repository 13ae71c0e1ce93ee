/*
 * Runs a five-page help panel for one building as a finite state machine. Each nested state fills
 * shared labels inside one container with localized strings, and shows or hides labels and the two
 * arrow buttons. The pages are chained in a fixed order: description, health, int, wis, books.
 * btn_right steps forward and btn_left steps back, and the first and last pages disable the arrow
 * that would run past the ends. Start must be called with the container name before any state
 * enters, because every state looks up its elements inside infoContainer.
 */
using UnityEngine;
using System;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public class SwHelpBuildingsNecrotowerInfoFsm : LgFsm
{
	/// <summary>
	/// Each page state is built once in the constructor and reused, so going back to a page
	/// re-enters the same instance. The states read these fields through mainFsm to find their
	/// neighbours.
	/// </summary>
	private NecroDescState				descState;
	private NecroUpgradesHealthState	upgHealthState;
	private NecroUpgradesIntState		upgIntState;
	private NecroUpgradesWisState		upgWisState;
	private NecroUpgradesBooksState		upgBooksState;

	/// <summary>
	/// The container that holds every label and arrow the states touch. It stays null until Start
	/// assigns it.
	/// </summary>
	private iGUIContainer infoContainer;

	/// <summary>
	/// Each state is handed this instance as its parent and casts it back. This lets the states
	/// reach the sibling states and infoContainer.
	/// </summary>
	public SwHelpBuildingsNecrotowerInfoFsm(string name) : base(name)
	{
		descState		= new NecroDescState(this);
		upgHealthState	= new NecroUpgradesHealthState(this);
		upgIntState		= new NecroUpgradesIntState(this);
		upgWisState		= new NecroUpgradesWisState(this);
		upgBooksState	= new NecroUpgradesBooksState(this);
	}

	/// <summary>
	/// The container is looked up before base.Start and SwapState. The first page's EnterState
	/// finds its labels inside infoContainer, so it must already be set.
	/// </summary>
	public void Start(string containerName)
	{
		infoContainer = LgiGUIManager.GetElement<iGUIContainer>(containerName);
		
		base.Start();
		SwapState(descState);
	}

	public override void Stop()
	{
		base.Stop();
	}

	/// <summary>
	/// The first page shows the building description. It uses lbl_Desc, which the upgrade pages
	/// hide, and it can only move right.
	/// </summary>
	class NecroDescState : LgFsmState
	{
		private SwHelpBuildingsNecrotowerInfoFsm mainFsm;
		
		private iGUILabel lblTitle;
		private iGUILabel lblDesc;

	    public NecroDescState(LgFsm parent)
	        : base(parent)
	    {
	    	mainFsm = (SwHelpBuildingsNecrotowerInfoFsm)parent;
	    }

		/// <summary>
		/// Registers as a GUI listener on entry, so clicks reach iGUIClickEvent while this page is
		/// active. ExitState removes the listener again.
		/// </summary>
		public override void EnterState ()
		{
		    LgiGUIManager.onlyInstance.AddListener(this);

			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer);

			lblTitle.label.text = SwGameStrings.GetString("HelpBldgNecroDescTitle");
			lblDesc.label.text = SwGameStrings.GetString("HelpBldgNecroDescBody");

			lblTitle.setEnabled(true);
			lblDesc.setEnabled(true);
			// lbl_Subtitle and lbl_UpgDesc belong to the upgrade pages. They are disabled here so
			// their text from the health page does not stay visible after stepping back.
			LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer).setEnabled(false);
			LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer).setEnabled(false);
			
			// This is the first page, so the back arrow is disabled and only btn_right leads
			// anywhere.
			LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(false);
			LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);


			base.EnterState ();
		}

		public override void ExitState ()
		{
		    LgiGUIManager.onlyInstance.RemoveListener(this);

			base.ExitState ();
		}

		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}


		/// <summary>
		/// Buttons are matched by substring, so any element whose name contains "btn_right" counts.
		/// The method returns true only when it played the sound and swapped to the health page,
		/// and false for every other caller.
		/// </summary>
		public override bool iGUIClickEvent (iGUIElement caller)
		{
			bool returnVal = false;

			if( caller.name.Contains("btn_right") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.upgHealthState);
			    returnVal = true;
			}

			return returnVal;
		}
	}

	/// <summary>
	/// The second page, and the first of four upgrade pages. Its back arrow returns to the
	/// description and its forward arrow goes to the int page.
	/// </summary>
	class NecroUpgradesHealthState : LgFsmState
	{
		private SwHelpBuildingsNecrotowerInfoFsm mainFsm;

		private iGUILabel lblTitle;
		private iGUILabel lblSubtitle;
		private iGUILabel lblUpgDesc;

	    public NecroUpgradesHealthState(LgFsm parent)
	        : base(parent)
	    {
	    	mainFsm = (SwHelpBuildingsNecrotowerInfoFsm)parent;
	    }

		/// <summary>
		/// All four upgrade pages set the same title key and only change the subtitle and body.
		/// They disable lbl_Desc because the description page left it enabled.
		/// </summary>
		public override void EnterState ()
		{
		    LgiGUIManager.onlyInstance.AddListener(this);

			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

			lblTitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgHealthSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgNecroUpgHealthBody");

			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			// Both arrows are enabled here. This undoes the disabled back arrow left by the
			// description page.
			LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);

			base.EnterState ();
		}

		public override void ExitState ()
		{
		    LgiGUIManager.onlyInstance.RemoveListener(this);

			base.ExitState ();
		}

		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}


		/// <summary>
		/// The two checks are independent. A caller whose name contains both substrings would play
		/// the sound twice and end on upgIntState, because the second swap runs last.
		/// </summary>
		public override bool iGUIClickEvent (iGUIElement caller)
		{
			bool returnVal = false;

			if( caller.name.Contains("btn_left") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.descState);
			    returnVal = true;
			}

			if( caller.name.Contains("btn_right") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.upgIntState);
			    returnVal = true;
			}
			
			return returnVal;
		}
	}

	/// <summary>
	/// The third page. btn_left goes back to health and btn_right goes on to wis.
	/// </summary>
	class NecroUpgradesIntState : LgFsmState
	{
		private SwHelpBuildingsNecrotowerInfoFsm mainFsm;

		private iGUILabel lblTitle;
		private iGUILabel lblSubtitle;
		private iGUILabel lblUpgDesc;

	    public NecroUpgradesIntState(LgFsm parent)
	        : base(parent)
	    {
	    	mainFsm = (SwHelpBuildingsNecrotowerInfoFsm)parent;
	    }

		/// <summary>
		/// Fills and enables the same three labels as the other upgrade pages, with the int
		/// subtitle and body keys.
		/// </summary>
		public override void EnterState ()
		{
		    LgiGUIManager.onlyInstance.AddListener(this);

			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

			lblTitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgIntSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgNecroUpgIntBody");

			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);

			base.EnterState ();
		}

		public override void ExitState ()
		{
		    LgiGUIManager.onlyInstance.RemoveListener(this);

			base.ExitState ();
		}

		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}


		/// <summary>
		/// Handles the arrows for the int page: btn_left swaps to upgHealthState and btn_right
		/// swaps to upgWisState. It returns true if either one matched.
		/// </summary>
		public override bool iGUIClickEvent (iGUIElement caller)
		{
			bool returnVal = false;

			if( caller.name.Contains("btn_left") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.upgHealthState);
			    returnVal = true;
			}

			if( caller.name.Contains("btn_right") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.upgWisState);
			    returnVal = true;
			}
			
			return returnVal;
		}
	}

	/// <summary>
	/// The fourth page. btn_left goes back to int and btn_right goes on to books.
	/// </summary>
	class NecroUpgradesWisState : LgFsmState
	{
		private SwHelpBuildingsNecrotowerInfoFsm mainFsm;

		private iGUILabel lblTitle;
		private iGUILabel lblSubtitle;
		private iGUILabel lblUpgDesc;

	    public NecroUpgradesWisState(LgFsm parent)
	        : base(parent)
	    {
	    	mainFsm = (SwHelpBuildingsNecrotowerInfoFsm)parent;
	    }

		/// <summary>
		/// Fills and enables the same three labels as the other upgrade pages, with the wis
		/// subtitle and body keys.
		/// </summary>
		public override void EnterState ()
		{
		    LgiGUIManager.onlyInstance.AddListener(this);

			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

			lblTitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgTitle");
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgWisSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgNecroUpgWisBody");

			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);

			base.EnterState ();
		}

		public override void ExitState ()
		{
		    LgiGUIManager.onlyInstance.RemoveListener(this);

			base.ExitState ();
		}

		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}


		/// <summary>
		/// Handles the arrows for the wis page: btn_left swaps to upgIntState and btn_right swaps
		/// to upgBooksState.
		/// </summary>
		public override bool iGUIClickEvent (iGUIElement caller)
		{
			bool returnVal = false;

			if( caller.name.Contains("btn_left") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.upgIntState);
			    returnVal = true;
			}

			if( caller.name.Contains("btn_right") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.upgBooksState);
			    returnVal = true;
			}
			
			return returnVal;
		}
	}

	/// <summary>
	/// The last page, which only leads back to the wis page.
	/// </summary>
	class NecroUpgradesBooksState : LgFsmState
	{
		private SwHelpBuildingsNecrotowerInfoFsm mainFsm;

		private iGUILabel lblTitle;
		private iGUILabel lblSubtitle;
		private iGUILabel lblUpgDesc;

	    public NecroUpgradesBooksState(LgFsm parent)
	        : base(parent)
	    {
	    	mainFsm = (SwHelpBuildingsNecrotowerInfoFsm)parent;
	    }

		public override void EnterState ()
		{
		    LgiGUIManager.onlyInstance.AddListener(this);

			lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
			lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
			lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

			lblTitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgTitle");
			// The keys here use "Book" in the singular, unlike the class name.
			lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgNecroUpgBookSubtitle");
			lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgNecroUpgBookBody");

			lblTitle.setEnabled(true);
			lblSubtitle.setEnabled(true);
			lblUpgDesc.setEnabled(true);
			LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
			
			LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
			// This is the end of the chain, so the forward arrow is disabled. Wis re-enables it
			// when the user steps back.
			LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(false);

			base.EnterState ();
		}

		public override void ExitState ()
		{
		    LgiGUIManager.onlyInstance.RemoveListener(this);

			base.ExitState ();
		}

		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}


		/// <summary>
		/// Only btn_left is matched here. A click from any other element, btn_right included,
		/// leaves the state unchanged and returns false.
		/// </summary>
		public override bool iGUIClickEvent (iGUIElement caller)
		{
			bool returnVal = false;

			if( caller.name.Contains("btn_left") == true )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				SwapState(mainFsm.upgWisState);
			    returnVal = true;
			}
			
			return returnVal;
		}
	}
}

/*
 * Drives the spells help tab as a state machine with one sub-tab state per book: death, ice,
 * thunder and wind. Start looks up the sub-tab container and leaves no book active, and every
 * ShowTab enters the death book. Clicks on a sub-tab's img_Disabled image reach
 * CheckForSubTabChange through the active book state, which picks the next book from the image's
 * parent name. Each book state fills its own info container with localized text, then shows that
 * container and its sub-tab's img_Enabled image on entry. It hides both on exit.
 */
using EvbeNia.FsmManagement;
using EvbeNia;
using EvbeNia.UI;
using iGUI;

public class SwHelpSpellsTabFsm : SwTabFsm
{
	#region SETUP
	/// <summary>
	/// Created in the constructor with this FSM as parent; only the active one is registered as a
	/// GUI listener.
	/// </summary>
	private BoDSubTabState bookofDeathState = null;
	private BoISubTabState bookofIceState = null;
	private BoTSubTabState bookofThunderState = null;
	private BoWSubTabState bookofWindState = null;

	/// <summary>
	/// Every book state looks up its sub-tab button inside this container, so Start must run before
	/// any book state is entered.
	/// </summary>
	public iGUIContainer subTabContainer = null;

	public SwHelpSpellsTabFsm() : base("SwHelpSpellsTabFsm", "pnl_SpellsTab")
	{
		bookofDeathState = new BoDSubTabState(this);
		bookofIceState = new BoISubTabState(this);
		bookofThunderState = new BoTSubTabState(this);
		bookofWindState = new BoWSubTabState(this);
	}

	public override void Start()
	{
		base.Start();
		// The lookup is scoped to tabPanel, which this class uses but does not declare, so only
		// the element named pnl_SpellsTab inside this tab's panel is found.
		subTabContainer = LgiGUIManager.GetElement<iGUIContainer>("pnl_SpellsTab", tabPanel);

		// Leaves no book state active until ShowTab picks one.
		SwapState(null);
	}

	public override void Stop()
	{
		base.Stop();
	}

	public override void ShowTab()
	{
		// Swapping before the base ShowTab means reopening the tab always returns to the death
		// book, whatever book was shown last.
		SwapState(bookofDeathState);
		base.ShowTab();
	}

	/// <summary>
	/// Only elements whose name contains img_Disabled count as sub-tab buttons, and the name of the
	/// image's parent container picks the book. The sound plays and the event is handled even when
	/// that parent matches none of the four names; the current state is then kept.
	/// </summary>
	public override void CheckForSubTabChange(iGUIElement caller, ref bool handled)
	{
		if (caller.name.Contains("img_Disabled"))
		{
			handled = true;
			LgAudioManager.PlaySfx("ButtonPress");

			if (caller.transform.parent.name.Contains("ctn_BoDeadSubTab")) { SwapState(bookofDeathState); }
			if (caller.transform.parent.name.Contains("ctn_BoIceSubTab")) { SwapState(bookofIceState); }
			if (caller.transform.parent.name.Contains("ctn_BoThunderSubTab")) { SwapState(bookofThunderState); }
			if (caller.transform.parent.name.Contains("ctn_BoWindSubTab")) { SwapState(bookofWindState); }

		}
	}
	#endregion

	#region BoDSubTabState

	/// <summary>
	/// Death book state, using the ctn_BoDeadSubTab button and the ctn_BoDeadInfo container.
	/// </summary>
	private class BoDSubTabState : LgFsmState
	{
		SwHelpSpellsTabFsm mainFsm = null;

		public BoDSubTabState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwHelpSpellsTabFsm)parent;
		}

		public override void EnterState()
		{
			// Registered first, so this state receives clicks from the sub-tab buttons while it is
			// active.
			LgiGUIManager.onlyInstance.AddListener(this);

			// The sub-tab button is searched under subTabContainer, while the info area is
			// searched under the whole tabPanel.
			iGUIContainer tabContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoDeadSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer spellContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoDeadInfo", infoContainer);

			// Every book's info container holds labels with these same names; scoping the lookup
			// to spellContainer selects this book's copy.
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookTitle", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDTitle");
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookDesc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDDesc");

			// Each of the three spells gets a title and a description, read from keys named
			// HelpSpellsBoDSpell1Title, HelpSpellsBoDSpell1Desc and so on up to 3.
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDSpell1Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDSpell1Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDSpell2Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDSpell2Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDSpell3Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoDSpell3Desc");

			// The container is shown only after its labels are filled; the img_Enabled image marks
			// this book's sub-tab as selected.
			spellContainer.enabled = true;
			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = true;

			base.EnterState();
		}

		/// <summary>
		/// Undoes EnterState: drops the listener and hides the info container and the selected
		/// image. The label text stays in place for the next entry to overwrite.
		/// </summary>
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer tabContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoDeadSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_BoDeadInfo", infoContainer).enabled = false;


			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = false;

			base.ExitState();
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// Book states handle only clicks; value-change events go to other listeners, such as the
		/// scene's active tab state.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);
			return handled;
		}
	}
	#endregion

	#region BoISubTabState

	/// <summary>
	/// Ice book state, built like the death state but with ctn_BoIceSubTab and ctn_BoIceInfo.
	/// </summary>
	private class BoISubTabState : LgFsmState
	{
		SwHelpSpellsTabFsm mainFsm = null;

		public BoISubTabState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwHelpSpellsTabFsm)parent;
		}

		public override void EnterState()
		{
			// Lets this state receive sub-tab clicks until ExitState removes it.
			LgiGUIManager.onlyInstance.AddListener(this);

			// The containers are looked up again on each entry rather than kept in fields.
			iGUIContainer tabContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoIceSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer spellContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoIceInfo", infoContainer);

			// Same label names as the other books, filled from keys with the BoI prefix.
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookTitle", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoITitle");
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookDesc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoIDesc");

			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoISpell1Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoISpell1Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoISpell2Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoISpell2Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoISpell3Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoISpell3Desc");

			// Shown only once its labels hold the ice book text.
			spellContainer.enabled = true;
			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = true;

			base.EnterState();
		}

		/// <summary>
		/// Hides what EnterState showed, so the next book starts with no other sub-tab marked.
		/// </summary>
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer tabContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoIceSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_BoIceInfo", infoContainer).enabled = false;

			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = false;

			base.ExitState();
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// The shared handler may swap this state out, which calls ExitState above.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);
			return handled;
		}
	}
	#endregion

	#region BoTSubTabState

	/// <summary>
	/// Thunder book state, using ctn_BoThunderSubTab and ctn_BoThunderInfo.
	/// </summary>
	private class BoTSubTabState : LgFsmState
	{
		SwHelpSpellsTabFsm mainFsm = null;

		public BoTSubTabState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwHelpSpellsTabFsm)parent;
		}

		public override void EnterState()
		{
			// Registered so sub-tab clicks reach CheckForSubTabChange while this book is shown.
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer tabContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoThunderSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer spellContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoThunderInfo", infoContainer);

			// Keys with the BoT prefix fill the shared label names inside ctn_BoThunderInfo.
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookTitle", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTTitle");
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookDesc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTDesc");

			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTSpell1Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTSpell1Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTSpell2Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTSpell2Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTSpell3Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoTSpell3Desc");

			// Shows the thunder info and marks its sub-tab as selected.
			spellContainer.enabled = true;
			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = true;

			base.EnterState();
		}

		/// <summary>
		/// Hides the thunder info and clears the selected mark before another book is entered.
		/// </summary>
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer tabContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoThunderSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_BoThunderInfo", infoContainer).enabled = false;

			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = false;

			base.ExitState();
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// Returns whether CheckForSubTabChange consumed the click.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);
			return handled;
		}
	}
	#endregion

	#region BoWSubTabState

	/// <summary>
	/// Wind book state, using ctn_BoWindSubTab and ctn_BoWindInfo.
	/// </summary>
	private class BoWSubTabState : LgFsmState
	{
		SwHelpSpellsTabFsm mainFsm = null;

		public BoWSubTabState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwHelpSpellsTabFsm)parent;
		}

		public override void EnterState()
		{
			// Added here and removed in ExitState, so only the shown book listens.
			LgiGUIManager.onlyInstance.AddListener(this);

			iGUIContainer tabContainer = LgiGUIManager.GetElement <iGUIContainer>("ctn_BoWindSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			iGUIContainer spellContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoWindInfo", infoContainer);

			// Keys with the BoW prefix fill the shared label names inside ctn_BoWindInfo.
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookTitle", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWTitle");
			LgiGUIManager.GetElement<iGUILabel>("lbl_BookDesc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWDesc");

			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWSpell1Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell1Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWSpell1Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWSpell2Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell2Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWSpell2Desc");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Title", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWSpell3Title");
			LgiGUIManager.GetElement<iGUILabel>("lbl_Spell3Desc", spellContainer).label.text = SwGameStrings.GetString("HelpSpellsBoWSpell3Desc");

			// Shows the wind info and marks its sub-tab as selected.
			spellContainer.enabled = true;
			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = true;

			base.EnterState();
		}

		/// <summary>
		/// Hides the wind info container and clears the img_Enabled mark on its sub-tab.
		/// </summary>
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);

			iGUIContainer tabContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BoWindSubTab", mainFsm.subTabContainer);
			iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
			LgiGUIManager.GetElement<iGUIContainer>("ctn_BoWindInfo", infoContainer).enabled = false;

			LgiGUIManager.GetElement<iGUIImage>("img_Enabled", tabContainer).enabled = false;

			base.ExitState();
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		/// <summary>
		/// Like the other books, this forwards clicks to the shared handler and reports whether it
		/// took them.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			mainFsm.CheckForSubTabChange(caller, ref handled);
			return handled;
		}
	}
	#endregion
}

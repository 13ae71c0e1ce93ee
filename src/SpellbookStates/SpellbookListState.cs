/*
 * Runs the spellbook screen as a set of FSM states that share one SwTabFsm. The list state owns
 * one detail state per book, plus shared auto-equip and insufficient-diamonds states, and swaps
 * among them as buttons are clicked. Each state registers itself as a GUI listener on entry,
 * unregisters on exit and shows or hides its own container, so only the active state reacts to
 * clicks. Detail states keep a reference to the list state so they can return to it and reach its
 * shared states. Buying and equipping write directly to the global player and settings objects.
 */
using System;
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;
using SpellbookStates;

namespace SpellbookStates
{	
	/// <summary>
	/// Entry point of the spellbook tab. The constructor builds every child state once, and they
	/// are reused on each visit.
	/// </summary>
	public class SpellbookListState : LgFsmState {
		private SwTabFsm mainFsm;
		private LgFsmState returnState;
		private IceBookState iceBookState;
		private DeadBookState deadBookState;
		private ThunderBookState thunderBookState;
		private WindBookState windBookState;

	    /// <summary>
	    /// Public so the book detail states can swap to these states after a purchase attempt.
	    /// </summary>
	    public AutoEquipState           autoEquipState;
		public InsufficiantDiamondsState insDiamondsState;
		/// <summary>
		/// Set by a detail state just before it swaps to autoEquipState, so that state knows which
		/// book was bought.
		/// </summary>
		public SwGlobals.Spellbook selectedSpellbook;
	
		/// <summary>
		/// The parent must be a SwTabFsm or the cast throws. A null returnState hides the back
		/// button.
		/// </summary>
		public SpellbookListState(LgFsm parent, LgFsmState returnState) : base(parent) {
			mainFsm = (SwTabFsm)parent;
			this.returnState = returnState;
			
			iceBookState = new IceBookState(mainFsm, this);
			deadBookState = new DeadBookState(mainFsm, this);
			thunderBookState = new ThunderBookState(mainFsm, this);
			windBookState = new WindBookState(mainFsm, this);

            autoEquipState  = new AutoEquipState(mainFsm, this);
			insDiamondsState = new InsufficiantDiamondsState(mainFsm, this);
		}
		
		public override void EnterState() {
			LgiGUIManager.onlyInstance.AddListener(this);
			
			LgiGUIManager.GetElement<iGUIContainer>("ctn_Spellbooks").enabled = true;
			// The back button is only shown when there is a state to go back to. ExitState applies
			// the same check.
			if (returnState != null) {
				LgiGUIManager.GetElement<iGUIButton>("btn_SpellbooksBack").enabled = true;
			}
			// Each icon's img_Equipped mark is tied to one enum value, so at most one of the four
			// marks is lit.
			LgiGUIManager.GetElement<iGUIImage>("img_Equipped", LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfDeadIcon")   ).enabled = 
				SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfTheDead;
			LgiGUIManager.GetElement<iGUIImage>("img_Equipped", LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfIceIcon")   ).enabled = 
				SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfIce;
			LgiGUIManager.GetElement<iGUIImage>("img_Equipped", LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfThunderIcon")).enabled = 
				SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfThunder;
			LgiGUIManager.GetElement<iGUIImage>("img_Equipped", LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfWindIcon")   ).enabled = 
				SwGameInstance.player.EquippedSpellbook == SwGlobals.Spellbook.BookOfWind;
		}
		public override void ExitState() {
			LgiGUIManager.onlyInstance.RemoveListener(this);
			
			LgiGUIManager.GetElement<iGUIContainer>("ctn_Spellbooks").enabled = false;
			if (returnState != null) {
				LgiGUIManager.GetElement<iGUIButton>("btn_SpellbooksBack").enabled = false;
			}
		}
		
		public override void DoUpdate() {
		}
		
		/// <summary>
		/// Returns true when a click was handled. Every check runs independently, so a name
		/// containing several of these substrings triggers each matching swap in turn.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller) {
			bool found = false;
			
			// The tab FSM may set found through the ref parameter when the click switches
			// sub-tabs.
			mainFsm.CheckForSubTabChange(caller, ref found);
			
			if (caller.name.Contains("btn_SpellbooksBack")) {
				mainFsm.SwapState(returnState);	
				found = true;
			}
			if (caller.name.Contains("btn_BookOfDead")) {
				mainFsm.SwapState(deadBookState);	
				found = true;
			}
			if (caller.name.Contains("btn_BookOfIce")) {
				mainFsm.SwapState(iceBookState);	
				found = true;
			}
			if (caller.name.Contains("btn_BookOfThunder")) {
				mainFsm.SwapState(thunderBookState);	
				found = true;
			}
			if (caller.name.Contains("btn_BookOfWind")) {
				mainFsm.SwapState(windBookState);	
				found = true;
			}
			
			return found;
		}
	}

	/// <summary>
	/// Detail page for the Book of Ice, the only book shown here that has to be bought before it
	/// can be equipped.
	/// </summary>
	internal class IceBookState : SwTipPopupState {
		private SwTabFsm mainFsm;
		private SpellbookListState returnState;

		public IceBookState(LgFsm parent, SpellbookListState returnState) : base(parent) {
			mainFsm = (SwTabFsm)parent;
			this.returnState = returnState;
		}

		/// <summary>
		/// Does not call the base EnterState, so it finds the TipPopup container itself the first
		/// time.
		/// </summary>
		public override void EnterState() {
			LgiGUIManager.onlyInstance.AddListener(this);
			
			iGUIContainer iceBookWindow = LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfIce");
			iceBookWindow.enabled = true;
			
			// The unlocked flag decides which panel shows: Equip when owned, Purchase otherwise.
			// The two panels are never shown together.
			bool hasBookOfIce = SwGameInstance.settings.BookOfIceUnlocked;
			LgiGUIManager.GetElement<iGUIContainer>("ctn_Equip",    iceBookWindow).enabled = hasBookOfIce;
			LgiGUIManager.GetElement<iGUIContainer>("ctn_Purchase", iceBookWindow).enabled = !hasBookOfIce;
			
			if (popupContainer == null) {
				popupContainer = GameObject.Find("TipPopup").GetComponent<iGUIContainer>();
			}
		}
		public override void ExitState() {
			LgiGUIManager.onlyInstance.RemoveListener(this);
			
			LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfIce").enabled = false;
		}
		
		public override bool iGUIClickEvent(iGUIElement caller) {
			bool found = false;
			
			mainFsm.CheckForSubTabChange(caller, ref found);
			
			if (caller.name.Contains("btn_BookBack")) {
				mainFsm.SwapState(returnState);	
			}
			
			// Equipping writes to the player and then goes back to the list, whose EnterState
			// redraws the equipped marks.
			if (caller.name.Contains("btn_BookEquip")) {
				SwGameInstance.player.EquippedSpellbook = SwGlobals.Spellbook.BookOfIce;
				mainFsm.SwapState(returnState);
			}
				
			// Costs 50 diamonds. With 60 diamonds the book is unlocked, the balance drops to 10
			// and settings are saved before the auto-equip prompt opens. With 40 diamonds nothing
			// changes and the insufficient-diamonds state opens instead.
			if (caller.name.Contains("btn_BookPurchase")) {
				if (SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Diamonds, 50)) {
					SwGameInstance.settings.BookOfIceUnlocked = true;
					SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, -50, false);
					SwGameInstance.SaveSettings();
					
					// This must be set before the swap, because autoEquipState reads it from the
					// list state.
					returnState.selectedSpellbook = SwGlobals.Spellbook.BookOfIce;
					mainFsm.SwapState(returnState.autoEquipState);
				}
				else {
					mainFsm.SwapState(returnState.insDiamondsState);
				}
			}
			
			// Each spell button opens the shared tip popup with the localized title and
			// description for that spell.
			if (caller.name.Contains("btn_IceShield")) {
				CreatePopup(SwGameStrings.GetString("HelpSpellsBoISpell1Title"), SwGameStrings.GetString("HelpSpellsBoISpell1Desc"));
				found = true;
			}
			if (caller.name.Contains("btn_IceBolt")) {
				CreatePopup(SwGameStrings.GetString("HelpSpellsBoISpell2Title"), SwGameStrings.GetString("HelpSpellsBoISpell2Desc"));
				found = true;
			}
			if (caller.name.Contains("btn_HailStorm")) {
				CreatePopup(SwGameStrings.GetString("HelpSpellsBoISpell3Title"), SwGameStrings.GetString("HelpSpellsBoISpell3Desc"));
				found = true;
			}
			
			if (caller.name.Contains("btn_Okay")) {
				HandleOkClick();
				found = true;
			}
			
			return found;
		}
		
		/// <summary>
		/// Only hides the popup and stays on this page.
		/// </summary>
		protected override void HandleOkClick() {
			popupContainer.setEnabled(false);
		}
	}

	/// <summary>
	/// Detail page for the Book of the Dead. It has no unlock check, so its Equip panel is always
	/// shown and its Purchase panel hidden.
	/// </summary>
	internal class DeadBookState : SwTipPopupState {
		private SwTabFsm mainFsm;
		private SpellbookListState returnState;
	
		public DeadBookState(LgFsm parent, SpellbookListState returnState) : base(parent) {
			mainFsm = (SwTabFsm)parent;
			this.returnState = returnState;
		}
		
		/// <summary>
		/// Like IceBookState, it looks up the TipPopup container itself instead of going through
		/// the base EnterState.
		/// </summary>
		public override void EnterState() {
			LgiGUIManager.onlyInstance.AddListener(this);
			
			iGUIContainer deadBookWindow = LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfDead");
			deadBookWindow.enabled = true;
			LgiGUIManager.GetElement<iGUIContainer>("ctn_Equip",    deadBookWindow ).enabled = true;
			LgiGUIManager.GetElement<iGUIContainer>("ctn_Purchase", deadBookWindow ).enabled = false;
			
			if (popupContainer == null) {
				popupContainer = GameObject.Find("TipPopup").GetComponent<iGUIContainer>();
			}
		}
		public override void ExitState() {
			LgiGUIManager.onlyInstance.RemoveListener(this);
			
			LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfDead").enabled = false;
		}
		
		public override bool iGUIClickEvent(iGUIElement caller) {
			bool found = false;
			
			mainFsm.CheckForSubTabChange(caller, ref found);
			
			if (caller.name.Contains("btn_BookBack")) {
				mainFsm.SwapState(returnState);	
				found = true;
			}
			
			// Same flow as the Ice book's equip: set the enum value, then return to the list so
			// the equipped marks refresh.
			if (caller.name.Contains("btn_BookEquip")) {
				SwGameInstance.player.EquippedSpellbook = SwGlobals.Spellbook.BookOfTheDead;
				found = true;
				mainFsm.SwapState(returnState);
			}
				
			if (caller.name.Contains("btn_BoneWall")) {
				CreatePopup(SwGameStrings.GetString("HelpSpellsBoDSpell1Title"), SwGameStrings.GetString("HelpSpellsBoDSpell1Desc"));
				found = true;
			}
			if (caller.name.Contains("btn_NecroBolt")) {
				CreatePopup(SwGameStrings.GetString("HelpSpellsBoDSpell2Title"), SwGameStrings.GetString("HelpSpellsBoDSpell2Desc"));
				found = true;
			}
			if (caller.name.Contains("btn_Plague")) {
				CreatePopup(SwGameStrings.GetString("HelpSpellsBoDSpell3Title"), SwGameStrings.GetString("HelpSpellsBoDSpell3Desc"));
				found = true;
			}
			
			if (caller.name.Contains("btn_Okay")) {
				HandleOkClick();
				found = true;
			}
			return found;
		}
		
		protected override void HandleOkClick() {
			popupContainer.setEnabled(false);
		}
	}
}

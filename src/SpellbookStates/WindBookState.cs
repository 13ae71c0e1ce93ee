/*
 * Runs the Book of Wind detail view, a sibling of the thunder view, in the spellbook tab's state
 * machine. On entry it listens for iGUI events, enables the wind panel and shows either the equip
 * or the purchase container according to the stored unlock flag; on exit it stops listening and
 * disables the panel. A click can equip the book, spend 50 diamonds to unlock it and continue to
 * returnState.autoEquipState, divert to returnState.insDiamondsState, or show one of three spell
 * tips. The purchase path sets returnState.selectedSpellbook before swapping.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;
using System;
using SpellbookStates;

namespace SpellbookStates
{
    /// <summary>
    /// Sub-state shown when the player is browsing or managing the Book of Wind.
    /// Handles the equip button, unlock/purchase flow, and spell-info popups.
    /// </summary>
    internal class WindBookState : SwTipPopupState
    {
        /// <summary>
        /// Kept as SwTabFsm for sub-tab checks and state swaps.
        /// </summary>
        private SwTabFsm mainFsm;
        private SpellbookListState returnState;

        /// <param name="parent">FSM that owns this state.</param>
        /// <param name="returnState">The spellbook list state to return to.</param>
        public WindBookState(EvbeNia.FsmManagement.LgFsm parent, SpellbookListState returnState)
            : base(parent)
        {
            // An InvalidCastException is thrown here when the parent is a different LgFsm type.
            mainFsm = (SwTabFsm)parent;
            this.returnState = returnState;
        }

        /// <inheritdoc/>
        public override void EnterState()
        {
            EvbeNia.UI.LgiGUIManager.onlyInstance.AddListener(this);
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfWind").enabled = true;
            bool flag = SwGameInstance.settings.BookOfWindUnlocked;
            // The two containers share the unlock flag inverted, so equip and purchase never show
            // together.
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_Equip", EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfWind")).enabled = flag;
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_Purchase", EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfWind")).enabled = !flag;
            // The first entry finds TipPopup by name; later entries reuse the stored component.
            if (popupContainer == null)
            {
                popupContainer = GameObject.Find("TipPopup").GetComponent<iGUIContainer>();
            }
        }

        /// <inheritdoc/>
        public override void ExitState()
        {
            EvbeNia.UI.LgiGUIManager.onlyInstance.RemoveListener(this);
            // The tip container is not touched on exit.
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfWind").enabled = false;
        }

        /// <inheritdoc/>
        public override bool iGUIClickEvent(iGUI.iGUIElement caller)
        {
            bool consumed = false;
            // CheckForSubTabChange can mark the click consumed before any button below is tested.
            mainFsm.CheckForSubTabChange(caller, ref consumed);
            // Tests use substring matching with no else, so one name can satisfy more than one
            // branch. The navigation and purchase branches do not set consumed themselves.
            if (caller.name.Contains("btn_BookBack"))
            {
                mainFsm.SwapState(returnState);
            }
            if (caller.name.Contains("btn_BookEquip"))
            {
                SwGameInstance.player.EquippedSpellbook = SwGlobals.Spellbook.BookOfWind;
                mainFsm.SwapState(returnState);
            }
            if (caller.name.Contains("btn_BookPurchase"))
            {
                // When funds suffice, the book is unlocked, 50 diamonds are deducted as a -50
                // update, and settings are saved before the state change. selectedSpellbook is
                // then set so the following equip prompt knows which book was bought.
                if (SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Diamonds, 50))
                {
                    SwGameInstance.settings.BookOfWindUnlocked = true;
                    SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, -50, false);
                    SwGameInstance.SaveSettings();
                    returnState.selectedSpellbook = SwGlobals.Spellbook.BookOfWind;
                    // The equip question comes next rather than the list itself.
                    mainFsm.SwapState(returnState.autoEquipState);
                }
                else
                {
                    // A shortfall leaves the flag and the balance untouched and shows the diamonds
                    // popup.
                    mainFsm.SwapState(returnState.insDiamondsState);
                }
            }
            // The three spell buttons each fill the tip popup from their own string keys and mark
            // the click consumed.
            if (caller.name.Contains("btn_WallOfWind"))
            {
                CreatePopup(SwGameStrings.GetString("HelpSpellsBoWSpell1Title"),
                            SwGameStrings.GetString("HelpSpellsBoWSpell1Desc"));
                consumed = true;
            }
            if (caller.name.Contains("btn_LightningBolt"))
            {
                CreatePopup(SwGameStrings.GetString("HelpSpellsBoWSpell2Title"),
                            SwGameStrings.GetString("HelpSpellsBoWSpell2Desc"));
                consumed = true;
            }
            if (caller.name.Contains("btn_LightningStorm"))
            {
                CreatePopup(SwGameStrings.GetString("HelpSpellsBoWSpell3Title"),
                            SwGameStrings.GetString("HelpSpellsBoWSpell3Desc"));
                consumed = true;
            }
            if (caller.name.Contains("btn_Okay"))
            {
                // Closing the tip keeps this book view active.
                HandleOkClick();
                consumed = true;
            }
            return consumed;
        }

        /// <summary>Closes the tip popup container.</summary>
        protected override void HandleOkClick()
        {
            // Disables the container cached on entry.
            popupContainer.setEnabled(false);
        }
    }
}

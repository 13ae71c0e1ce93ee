/*
 * Drives the Book of Thunder detail panel inside the spellbook tab's state machine. EnterState
 * registers with the iGUI manager, shows the panel and picks between the equip and purchase
 * containers from the saved unlock flag; ExitState unregisters and hides the panel again. Clicks
 * equip the book, buy it for 50 diamonds and then move to the state held in
 * returnState.autoEquipState, move to returnState.insDiamondsState when the player is short, or
 * open spell tips. returnState is shared, and a purchase writes selectedSpellbook on it before the
 * swap.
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
    /// Sub-state shown when the player is browsing or managing the Book of Thunder.
    /// Handles the equip button, unlock/purchase flow, and spell-info popups.
    /// </summary>
    internal class ThunderBookState : SwTipPopupState
    {
        /// <summary>
        /// Typed as SwTabFsm so that CheckForSubTabChange can be called on it.
        /// </summary>
        private SwTabFsm mainFsm;
        private SpellbookListState returnState;

        /// <param name="parent">FSM that owns this state.</param>
        /// <param name="returnState">The spellbook list state to return to.</param>
        public ThunderBookState(EvbeNia.FsmManagement.LgFsm parent, SpellbookListState returnState)
            : base(parent)
        {
            // The cast throws InvalidCastException if parent is not an SwTabFsm.
            mainFsm = (SwTabFsm)parent;
            this.returnState = returnState;
        }

        /// <inheritdoc/>
        public override void EnterState()
        {
            EvbeNia.UI.LgiGUIManager.onlyInstance.AddListener(this);
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfThunder").enabled = true;
            bool flag = SwGameInstance.settings.BookOfThunderUnlocked;
            // Exactly one of the two child containers is enabled: equip once unlocked, purchase
            // until then.
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_Equip", EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfThunder")).enabled = flag;
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_Purchase", EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfThunder")).enabled = !flag;
            // The tip container is looked up only once and then kept for later entries.
            if (popupContainer == null)
            {
                popupContainer = GameObject.Find("TipPopup").GetComponent<iGUIContainer>();
            }
        }

        /// <inheritdoc/>
        public override void ExitState()
        {
            EvbeNia.UI.LgiGUIManager.onlyInstance.RemoveListener(this);
            // Only the book panel is hidden here; the tip popup keeps whatever enabled state it
            // had.
            EvbeNia.UI.LgiGUIManager.GetElement<iGUI.iGUIContainer>("ctn_BookOfThunder").enabled = false;
        }

        /// <inheritdoc/>
        public override bool iGUIClickEvent(iGUI.iGUIElement caller)
        {
            bool consumed = false;
            // The sub-tab check may already set consumed. The later branches only ever set it to
            // true and never reset it.
            mainFsm.CheckForSubTabChange(caller, ref consumed);
            // Matching uses Contains and the branches are separate ifs, so any name holding one of
            // these substrings triggers that branch. The back, equip and purchase branches leave
            // consumed as the sub-tab check set it.
            if (caller.name.Contains("btn_BookBack"))
            {
                mainFsm.SwapState(returnState);
            }
            if (caller.name.Contains("btn_BookEquip"))
            {
                SwGameInstance.player.EquippedSpellbook = SwGlobals.Spellbook.BookOfThunder;
                mainFsm.SwapState(returnState);
            }
            if (caller.name.Contains("btn_BookPurchase"))
            {
                // The order is unlock, deduct by passing -50, save, set the selected book, then
                // swap. Recording selectedSpellbook before the swap lets the confirm state equip
                // the right book.
                if (SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Diamonds, 50))
                {
                    SwGameInstance.settings.BookOfThunderUnlocked = true;
                    SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, -50, false);
                    SwGameInstance.SaveSettings();
                    returnState.selectedSpellbook = SwGlobals.Spellbook.BookOfThunder;
                    // Goes to the confirm prompt instead of straight back to the list, so the
                    // player chooses whether to equip.
                    mainFsm.SwapState(returnState.autoEquipState);
                }
                else
                {
                    mainFsm.SwapState(returnState.insDiamondsState);
                }
            }
            // Each spell button opens the shared tip popup with its own title and description
            // keys.
            if (caller.name.Contains("btn_Updraft"))
            {
                CreatePopup(SwGameStrings.GetString("HelpSpellsBoTSpell1Title"),
                            SwGameStrings.GetString("HelpSpellsBoTSpell1Desc"));
                consumed = true;
            }
            if (caller.name.Contains("btn_BallLightning"))
            {
                CreatePopup(SwGameStrings.GetString("HelpSpellsBoTSpell2Title"),
                            SwGameStrings.GetString("HelpSpellsBoTSpell2Desc"));
                consumed = true;
            }
            if (caller.name.Contains("btn_ChainLightning"))
            {
                CreatePopup(SwGameStrings.GetString("HelpSpellsBoTSpell3Title"),
                            SwGameStrings.GetString("HelpSpellsBoTSpell3Desc"));
                consumed = true;
            }
            if (caller.name.Contains("btn_Okay"))
            {
                // Ok only closes the popup and stays in this state.
                HandleOkClick();
                consumed = true;
            }
            return consumed;
        }

        /// <summary>Closes the tip popup container.</summary>
        protected override void HandleOkClick()
        {
            // Hides the cached container found in EnterState.
            popupContainer.setEnabled(false);
        }
    }
}

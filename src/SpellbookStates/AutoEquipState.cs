using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;
using SpellbookStates;

namespace SpellbookStates
{
    /// <summary>
    /// Confirmation popup shown immediately after a new book is purchased,
    /// asking the player whether they want to equip it now.
    /// </summary>
    public class AutoEquipState : SwConfirmationPopupState
    {
        private SwTabFsm mainFsm;
        private SpellbookListState returnState;

        /// <summary>
        /// The parent must be a SwTabFsm, or the cast throws InvalidCastException.
        /// </summary>
        public AutoEquipState(LgFsm parent, SpellbookListState returnState)
            : base(parent)
        {
            mainFsm = (SwTabFsm)parent;
            this.returnState = returnState;
        }

        protected override void ShowPopup()
        {
            CreatePopup("Would you like to equip this now?");
        }

        /// <summary>
        /// Declining leaves the book unlocked but keeps the current equipped book.
        /// </summary>
        protected override void HandleNoClick()
        {
            mainFsm.SwapState(returnState);
        }

        protected override void HandleYesClick()
        {
            // Equips whatever selectedSpellbook holds, so the purchasing state must set it before
            // swapping here.
            SwGameInstance.player.EquippedSpellbook = returnState.selectedSpellbook;
            mainFsm.SwapState(returnState);
        }
    }
}

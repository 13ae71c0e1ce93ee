using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;
using SpellbookStates;

namespace SpellbookStates
{
    /// <summary>
    /// Popup shown when the player tries to purchase a spellbook but does not
    /// have enough diamonds.  Dismissing it returns to the spellbook list.
    /// </summary>
    public class InsufficiantDiamondsState : SwInfoPopupState
    {
        private SpellbookListState returnState;
        private LgFsm mainFsm;

        /// <summary>
        /// The parent is kept as a plain LgFsm because this state needs only SwapState from it.
        /// </summary>
        public InsufficiantDiamondsState(LgFsm parent, SpellbookListState returnState)
            : base(parent)
        {
            mainFsm = parent;
            this.returnState = returnState;
        }

        protected override void ShowPopup()
        {
            CreatePopup("Not Enough Diamonds",
                        "You do not have enough diamonds to buy this. Visit the store to get more.",
                        LgBaseClass.FindTexture("DiamondsButtonNormal"));
        }

        /// <summary>
        /// Dismissing the popup always returns to the list and never to the book view that raised
        /// it.
        /// </summary>
        protected override void HandleOkClick()
        {
            mainFsm.SwapState(returnState);
        }
    }
}

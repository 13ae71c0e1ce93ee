/*
 * Fills the basic help tab's three paragraph labels with localized text each time the tab is
 * shown. Start leaves the machine with no active state. ShowTab then enters the single idle state,
 * which registers itself as a GUI listener while it is active.
 */
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using UnityEngine;

public class SwHelpBasicTabFsm : SwTabFsm
{
    private IdleState idleState;

    public SwHelpBasicTabFsm() : base("SwHelpBasicTabFsm", "pnl_BasicTab")
    {
        idleState = new IdleState(this);
    }

    public override void Start()
    {
        base.Start();
        // With no state active after Start, the labels stay unfilled until ShowTab enters the idle
        // state.
        SwapState(null);
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void ShowTab()
    {
        // The idle state is entered before the base call, so the labels already hold their text
        // when base.ShowTab runs.
        SwapState(idleState);
        base.ShowTab();
    }

    class IdleState : LgFsmState 
    {
        SwHelpBasicTabFsm mainFsm;
        
        public IdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBasicTabFsm)parent;
        }
        
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            // Lookups are limited to this tab's own panel. The local variable names are not tied
            // to the paragraph keys; each label simply gets the string whose number matches its
            // name.
            iGUILabel lblTitle     = LgiGUIManager.GetElement<iGUILabel>("lbl_paragraph1", mainFsm.tabPanel);
            iGUILabel lblSubtitle  = LgiGUIManager.GetElement<iGUILabel>("lbl_paragraph2", mainFsm.tabPanel);
            iGUILabel lblUpgDescrp = LgiGUIManager.GetElement<iGUILabel>("lbl_paragraph3", mainFsm.tabPanel);

            lblTitle.label.text = SwGameStrings.GetString("HelpBasicTabPara1");
            lblSubtitle.label.text = SwGameStrings.GetString("HelpBasicTabPara2");
            lblUpgDescrp.label.text = SwGameStrings.GetString("HelpBasicTabPara3");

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

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            // No caller is handled here, so every click returns false.
            bool res = false;

            return res;
        }
    }
}

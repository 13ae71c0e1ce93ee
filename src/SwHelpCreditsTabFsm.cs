/*
 * Shows the credits tab of the help screen through a single idle state that fills two titled lists
 * from game strings. ShowTab enters that state each time the tab opens, and Start leaves no state
 * selected until then.
 */
using iGUI;
using UnityEngine;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public class SwHelpCreditsTabFsm : SwTabFsm
{
    // Sub States
    private IdleState           idleState;
    
    public SwHelpCreditsTabFsm() : base("SwHelpCreditsTabFsm", "pnl_CreditsTab")
    {
        idleState = new IdleState(this);
    }

    public override void Start()
    {
        base.Start();

        SwapState(null);
    }
    
    public override void Stop()
    {
        base.Stop();
    }

    public override void ShowTab()
    {
        // The swap comes before base.ShowTab, so the labels are filled each time the tab opens.
        SwapState(idleState);

        base.ShowTab();
    }

    private class IdleState : LgFsmState
    {
        private SwHelpCreditsTabFsm mainFsm;
        
        public IdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpCreditsTabFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            // All four labels are rewritten on every entry from the HelpCreditsTab string keys, so
            // they show whatever SwGameStrings returns at that moment.
            LgiGUIManager.GetElement<iGUILabel>("lbl_leftList", mainFsm.tabPanel).label.text    = SwGameStrings.GetString("HelpCreditsTabList1");
            LgiGUIManager.GetElement<iGUILabel>("lbl_leftTitle", mainFsm.tabPanel).label.text   = SwGameStrings.GetString("HelpCreditsTabTitle1");
            LgiGUIManager.GetElement<iGUILabel>("lbl_rightList", mainFsm.tabPanel).label.text   = SwGameStrings.GetString("HelpCreditsTabList2");
            LgiGUIManager.GetElement<iGUILabel>("lbl_rightTitle", mainFsm.tabPanel).label.text  = SwGameStrings.GetString("HelpCreditsTabTitle2");
            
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
            // This state handles no element, so every click it receives while registered is
            // reported as not handled.
            bool handled = false;


            return handled;
        }


    }
}

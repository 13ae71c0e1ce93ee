/*
 * Pages through the wall's help text inside one info container. There are two pages, a description
 * page and an upgrade page for health, and the right and left arrow buttons move between them.
 * Start stores the container that both pages read and then opens the description page, so it must
 * run before either state enters. Both pages reuse the same title label and differ only in which
 * other labels and which arrow button they enable.
 */
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;


public class SwHelpBuildingsWallInfoFsm : LgFsm
{
    // States

    private WallDescState   descState;
    /// <summary>
    /// Both page states are built once in the constructor, and each one reaches the other through
    /// these fields on the owning machine.
    /// </summary>
    private WallUpgradesHealthState       upgHealthState;

    
    // iGUI

    private iGUIContainer infoContainer;



    public SwHelpBuildingsWallInfoFsm(string name) : base(name)
    {

        descState       = new WallDescState(this);
        upgHealthState = new WallUpgradesHealthState(this);
    }

    public void Start(string containerName)
    {
        // The container is found by name alone, with no parent given, so the name passed in must
        // identify the intended container. Both pages look up their labels and buttons inside it.
        infoContainer = LgiGUIManager.GetElement<iGUIContainer>(containerName);

        base.Start();
        // Every Start opens the description page, whichever page was showing when the machine was
        // last stopped.
        SwapState(descState);
    }

    public override void Stop()
    {
        base.Stop();
    }



    private class WallDescState : LgFsmState
    {
        private SwHelpBuildingsWallInfoFsm mainFsm;
        private iGUILabel lblTitle;
        private iGUILabel lblDesc;

        public WallDescState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsWallInfoFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
            lblDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer);

            lblTitle.label.text = SwGameStrings.GetString("HelpBldgWallDescTitle");
            lblDesc.label.text = SwGameStrings.GetString("HelpBldgWallDescBody");

            lblTitle.setEnabled(true);
            lblDesc.setEnabled(true);

            // Hides the subtitle and upgrade body that WallUpgradesHealthState turns on, because
            // both pages draw into the same container.
            LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer).setEnabled(false);
            LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer).setEnabled(false);

            // Only the right arrow is on here, since the description is the first of the two
            // pages.
            LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(false);
            LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);
            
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
            bool handled = false;



            // Only the right arrow is handled; any other click returns false.
            if (caller.name.Contains("btn_right"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgHealthState);
                handled = true;
            }


            return handled;
        }


    }

    private class WallUpgradesHealthState : LgFsmState
    {
        private SwHelpBuildingsWallInfoFsm mainFsm;
        private iGUILabel lblTitle;
        private iGUILabel lblSubtitle;
        private iGUILabel lblUpgDesc;

        public WallUpgradesHealthState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsWallInfoFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
            lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
            lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);
            

            lblTitle.label.text = SwGameStrings.GetString("HelpBldgWallUpgTitle");
            lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgWallUpgHealthSubtitle");
            lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgWallUpgHealthBody");

            lblTitle.setEnabled(true);
            lblSubtitle.setEnabled(true);
            lblUpgDesc.setEnabled(true);

            // Hides the description body from the first page. The title label stays enabled and is
            // given new text above.
            LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);
            
            LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
            // Only the left arrow is on here, because this is the last page.
            LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(false);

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
            bool handled = false;
            
            // Only the left arrow is handled and leads back to the description page; any other
            // click returns false.
            if (caller.name.Contains("btn_left"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.descState);
                handled = true;
            }


            return handled;
        }


    }
}

/*
 * Runs a paged help view for the boneyard building: one description page followed by four upgrade
 * pages, stepped through with left and right arrow buttons. Start(containerName) must run first,
 * because every page looks up its labels and buttons inside that container. Each page is a nested
 * state that, on entry, registers as a GUI listener, writes localized text into labels it shares
 * with the other pages, and enables only the labels it uses. It also sets both arrows for its
 * place in the chain and unregisters on exit. The chain is description, bunkbeds, drawspeed, puke,
 * arrows, with left disabled on the first page and right on the last.
 */
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;

public class SwHelpBuildingsBoneyardInfoFsm : LgFsm 
{
    /// <summary>
    /// There is one instance per page, built once and reused on every visit, so click handlers can
    /// swap to a sibling page by reference through mainFsm.
    /// </summary>
    private BoneyardDescState descState;
    private BoneyardUpgradesBunkbedsState upgBunkbedsState;
    private BoneyardUpgradesDrawspeedState upgDrawspeedState;
    private BoneyardUpgradesPukeState upgPukeState;
    private BoneyardUpgradesArrowsState upgArrowsState;

    /// <summary>
    /// Holds every page label and both arrow buttons. It is null until Start(string) runs, so no
    /// page state may be entered before that.
    /// </summary>
    private iGUIContainer infoContainer;

    /// <summary>
    /// Each state receives this machine as parent and casts it back, which is how it reaches the
    /// container and its sibling states.
    /// </summary>
    public SwHelpBuildingsBoneyardInfoFsm(string name) : base(name)
    {
        descState = new BoneyardDescState(this);
        upgBunkbedsState = new BoneyardUpgradesBunkbedsState(this);
        upgDrawspeedState = new BoneyardUpgradesDrawspeedState(this);
        upgPukeState = new BoneyardUpgradesPukeState(this);
        upgArrowsState = new BoneyardUpgradesArrowsState(this);
    }

    /// <summary>
    /// The container is resolved before base.Start and the first swap because the description
    /// page's EnterState immediately queries labels inside it.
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
    /// The first page shows the building description and offers only the right arrow.
    /// </summary>
    class BoneyardDescState : LgFsmState
    {
        SwHelpBuildingsBoneyardInfoFsm mainFsm;

        iGUILabel lblTitle;
        iGUILabel lblDesc;


        public BoneyardDescState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsBoneyardInfoFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            // Labels are fetched again on each entry rather than in the constructor, since the
            // container only exists after Start.
            lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
            lblDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer);

            lblTitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardDescTitle");
            lblDesc.label.text = SwGameStrings.GetString("HelpBldgBoneyardDescBody");

            lblTitle.setEnabled(true);
            lblDesc.setEnabled(true);

            // The subtitle and upgrade labels belong to the upgrade pages and are still enabled
            // when coming back from the bunkbeds page, so they are switched off here.
            LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer).setEnabled(false);
            LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer).setEnabled(false);

            // Left is disabled because no page precedes this one. Right leads to the bunkbeds
            // page.
            LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(false);
            LgiGUIManager.GetElement<iGUIButton>("btn_right", mainFsm.infoContainer).setEnabled(true);

            base.EnterState();
        }

        public override void ExitState()
        {
            // Removing the listener on exit stops this page from reacting to arrow clicks once
            // another page has taken over.
            LgiGUIManager.onlyInstance.RemoveListener(this);
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool res = false;

            // Names are matched with Contains, so any element whose name includes btn_right
            // triggers the swap. res becomes true only when a page change happened.
            if (caller.name.Contains("btn_right"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgBunkbedsState);
                res = true;
            }

            return res;
        }
    }

    /// <summary>
    /// The second page describes the bunkbeds upgrade. Left goes back to the description page and
    /// right moves on to drawspeed.
    /// </summary>
    class BoneyardUpgradesBunkbedsState : LgFsmState
    {
        SwHelpBuildingsBoneyardInfoFsm mainFsm;

        iGUILabel lblTitle;
        iGUILabel lblSubtitle;
        iGUILabel lblUpgDesc;

        public BoneyardUpgradesBunkbedsState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsBoneyardInfoFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
            lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
            lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

            lblTitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgTitle");
            // All four upgrade pages share the title key; only the subtitle and body keys differ
            // per upgrade.
            lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgBunkbedsSubtitle");
            lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgBunkbedsBody");

            lblTitle.setEnabled(true);
            lblSubtitle.setEnabled(true);
            lblUpgDesc.setEnabled(true);

            // The description body was enabled by the first page, so it is hidden here. The
            // subtitle and upgrade labels above are re-enabled because that page turned them off.
            LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);

            LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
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
            bool res = false;

            // Each branch plays the button sound before swapping. Left returns to the description
            // page and right advances to drawspeed.
            if (caller.name.Contains("btn_left"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.descState);
                res = true;
            }

            if (caller.name.Contains("btn_right"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgDrawspeedState);
                res = true;
            }

            return res;
        }
    }

    /// <summary>
    /// The third page describes drawspeed and sits between the bunkbeds and puke pages.
    /// </summary>
    class BoneyardUpgradesDrawspeedState : LgFsmState
    {
        SwHelpBuildingsBoneyardInfoFsm mainFsm;

        iGUILabel lblTitle;
        iGUILabel lblSubtitle;
        iGUILabel lblUpgDesc;


        public BoneyardUpgradesDrawspeedState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsBoneyardInfoFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
            lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
            lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

            lblTitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgTitle");
            lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgDrawspdSubtitle");
            lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgDrawspdBody");

            lblTitle.setEnabled(true);
            lblSubtitle.setEnabled(true);
            lblUpgDesc.setEnabled(true);

            // Every upgrade page repeats the hiding of lbl_Desc and enables its own labels, so it
            // shows correctly whichever neighbour it was reached from.
            LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);

            // Both arrows stay active because this page has a neighbour on each side.
            LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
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
            bool res = false;

            // Left returns to bunkbeds and right advances to puke.
            if (caller.name.Contains("btn_left"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgBunkbedsState);
                res = true;
            }

            if (caller.name.Contains("btn_right"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgPukeState);
                res = true;
            }

            return res;
        }
    }

    /// <summary>
    /// The fourth page describes puke and sits between the drawspeed and arrows pages.
    /// </summary>
    class BoneyardUpgradesPukeState : LgFsmState
    {
        SwHelpBuildingsBoneyardInfoFsm mainFsm;

        iGUILabel lblTitle;
        iGUILabel lblSubtitle;
        iGUILabel lblUpgDesc;


        public BoneyardUpgradesPukeState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsBoneyardInfoFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            
            lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
            lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
            lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

            lblTitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgTitle");
            lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgPukeSubtitle");
            lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgPukeBody");

            lblTitle.setEnabled(true);
            lblSubtitle.setEnabled(true);
            lblUpgDesc.setEnabled(true);

            LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);

            // Both arrows are enabled again, in case the last page had left right disabled.
            LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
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
            bool res = false;

            // Left returns to drawspeed and right advances to the last page, arrows.
            if (caller.name.Contains("btn_left"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgDrawspeedState);
                res = true;
            }

            if (caller.name.Contains("btn_right"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgArrowsState);
                res = true;
            }

            return res;
        }
    }

    /// <summary>
    /// The last page describes the arrows upgrade; only the left arrow leads anywhere.
    /// </summary>
    class BoneyardUpgradesArrowsState : LgFsmState
    {
        SwHelpBuildingsBoneyardInfoFsm mainFsm;

        iGUILabel lblTitle;
        iGUILabel lblSubtitle;
        iGUILabel lblUpgDesc;


        public BoneyardUpgradesArrowsState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsBoneyardInfoFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            lblTitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Title", mainFsm.infoContainer);
            lblSubtitle = LgiGUIManager.GetElement<iGUILabel>("lbl_Subtitle", mainFsm.infoContainer);
            lblUpgDesc = LgiGUIManager.GetElement<iGUILabel>("lbl_UpgDesc", mainFsm.infoContainer);

            lblTitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgTitle");
            lblSubtitle.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgArrowsSubtitle");
            lblUpgDesc.label.text = SwGameStrings.GetString("HelpBldgBoneyardUpgArrowsBody");

            lblTitle.setEnabled(true);
            lblSubtitle.setEnabled(true);
            lblUpgDesc.setEnabled(true);

            LgiGUIManager.GetElement<iGUILabel>("lbl_Desc", mainFsm.infoContainer).setEnabled(false);

            LgiGUIManager.GetElement<iGUIButton>("btn_left", mainFsm.infoContainer).setEnabled(true);
            // Right is disabled because no page follows, and the click handler below has no
            // btn_right branch.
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
            bool res = false;

            // Only a left click changes the page, going back to puke. Any other caller returns
            // false.
            if (caller.name.Contains("btn_left"))
            {
                LgAudioManager.PlaySfx("ButtonPress");
                SwapState(mainFsm.upgPukeState);
                res = true;
            }

            return res;
        }
    }
    
}

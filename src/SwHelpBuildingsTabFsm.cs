/*
 * Drives the buildings page of the help screen as a tab state machine with six sub states, each
 * showing one building's info panel inside a shared info area. ShowTab always selects the wall sub
 * tab. Clicking another sub tab's img_Disabled image reaches CheckForSubTabChange through the
 * current sub state's click handler, which then swaps to the matching state. Entering a sub state
 * registers it for clicks, starts its own info state machine on a named container, and enables
 * that container and its tab's img_Enabled image. Exiting reverses these steps and clears and
 * stops the inner machine. Start must run before any sub state enters, because the sub states read
 * subTabContainer, which Start sets.
 */
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public class SwHelpBuildingsTabFsm : SwTabFsm
{
    
    // Sub States
    private WallSubTabState               wallState;
    /// <summary>
    /// The sub states are created once in the constructor and reused on every swap, so each one
    /// keeps the same inner info state machine between visits.
    /// </summary>
    private LabSubTabState                labState;
    private PitSubTabState                pitState;

    private ZombieSubTabState       zombieState;
    private NecroSubTabState        necroState;
    private GiantSubTabState        giantState;


    
    // iGUI
    public iGUIContainer subTabContainer;
    
    /// <summary>
    /// Builds all six sub states up front. Each one casts its parent back to SwHelpBuildingsTabFsm,
    /// so this class is the only parent they accept.
    /// </summary>
    public SwHelpBuildingsTabFsm() : base("SwHelpBuildingsTabFsm", "pnl_BuildingsTab")
    {
        wallState = new WallSubTabState(this);
        labState = new LabSubTabState(this);
        pitState = new PitSubTabState(this);
        zombieState = new ZombieSubTabState(this);
        necroState = new NecroSubTabState(this);
        giantState = new GiantSubTabState(this);
    }

    public override void Start()
    {
        base.Start();
       // Looks up an element named like the tab panel itself inside tabPanel. Every sub state
       // finds its ctn_*SubTab container under this element, so the lookup has to happen before
       // the first sub state is entered.
       subTabContainer = LgiGUIManager.GetElement<iGUIContainer>("pnl_BuildingsTab", tabPanel);

       // Passes null so that no sub state is selected until ShowTab picks one.
       SwapState(null);
    }
    
    public override void Stop()
    {
        base.Stop();
    }

    public override void ShowTab()
    {
        // The swap comes before base.ShowTab, so the wall sub tab is selected each time the tab is
        // shown, whichever sub tab was open when it was last left.
        SwapState(wallState);

        base.ShowTab();
    }




    /// <summary>
    /// Every sub state's iGUIClickEvent calls this with the clicked element. Only elements whose
    /// name contains img_Disabled count, and the target sub tab is chosen by the name of that
    /// element's parent container. For any such click, handled is set to true and the sound plays.
    /// If the parent name matches none of the six containers, the flag is still true but no swap
    /// happens.
    /// </summary>
    public override void CheckForSubTabChange(iGUIElement caller, ref bool handled)
    {

        if (caller.name.Contains("img_Disabled"))
        {
            
            handled = true;
            LgAudioManager.PlaySfx("ButtonPress");

            // These checks are separate ifs, not else-ifs, so the six container names must not
            // contain one another. A parent whose name matched two of them would be swapped twice
            // and end on the later one.
            if (caller.transform.parent.name.Contains("ctn_NecroSubTab"))
            {
                SwapState(necroState);
            }

            if (caller.transform.parent.name.Contains("ctn_WallSubTab"))
            {
                SwapState(wallState);
            }

            if (caller.transform.parent.name.Contains("ctn_GiantSubTab"))
            {
                SwapState(giantState);
            }

            if (caller.transform.parent.name.Contains("ctn_LabSubTab"))
            {
                SwapState(labState);
            }

            if (caller.transform.parent.name.Contains("ctn_PitSubTab"))
            {
                SwapState(pitState);
            }

            if (caller.transform.parent.name.Contains("ctn_ZombieSubTab"))
            {
                SwapState(zombieState);
            }
        }
    }

    // ===================================================================
    // SUB STATES
    // ===================================================================

    private class WallSubTabState : LgFsmState
    {
        private SwHelpBuildingsTabFsm mainFsm;
        /// <summary>
        /// The wall info machine is created once here and then started on every enter and stopped
        /// on every exit of this sub state.
        /// </summary>
        private SwHelpBuildingsWallInfoFsm wallInfoFsm;

        public WallSubTabState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsTabFsm)parent;
            wallInfoFsm = new SwHelpBuildingsWallInfoFsm("SwHelpBuildingsWallInfoFsm");
        }

        public override void EnterState()
        {
            // Registering here and removing in ExitState means only the sub state that is
            // currently entered receives clicks, and it forwards them to the tab FSM.
            LgiGUIManager.onlyInstance.AddListener(this);

            // subTab is searched under the container found in Start, while infoArea is searched
            // under the whole tab panel. Both lookups are repeated in ExitState instead of being
            // cached.
            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_WallSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            
            // SwHelpBuildingsWallInfoFsm.Start finds ctn_WallInfo by name and opens its
            // description page. This is why the name must match the container enabled just below.
            wallInfoFsm.Start("ctn_WallInfo");

            LgiGUIManager.GetElement<iGUIContainer>("ctn_WallInfo", infoArea).enabled = true;
            // img_Enabled inside the wall sub tab marks it as the selected sub tab. ExitState
            // turns it off again.
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = true;

            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_WallSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            LgiGUIManager.GetElement<iGUIContainer>("ctn_WallInfo", infoArea).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = false;

            // The inner machine's state is cleared before it is stopped. On the next EnterState,
            // Start runs again and opens the description page, not the page the user last viewed.
            wallInfoFsm.SwapState(null);
            wallInfoFsm.Stop();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            // Returns whatever flag CheckForSubTabChange set, which is false for any click that is
            // not on a sub tab's img_Disabled image.
            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }


    }





    /// <summary>
    /// Boneyard sub tab. It follows the same enter and exit steps as WallSubTabState, using
    /// ctn_ZombieSubTab, ctn_ZombieInfo and a SwHelpBuildingsBoneyardInfoFsm built once in the
    /// constructor.
    /// </summary>
    private class ZombieSubTabState : LgFsmState
    {
        private SwHelpBuildingsTabFsm mainFsm;
        private SwHelpBuildingsBoneyardInfoFsm boneyardInfoFsm;

        public ZombieSubTabState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsTabFsm)parent;
            boneyardInfoFsm = new SwHelpBuildingsBoneyardInfoFsm("SwHelpBuildingsBoneyardInfoFsm");
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            // The container name given to Start has to match ctn_ZombieInfo, which is enabled
            // below; otherwise the inner machine would work on a different panel than the one
            // shown.
            boneyardInfoFsm.Start("ctn_ZombieInfo");

            LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieInfo", infoArea).enabled = true;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = true;

            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieInfo", infoArea).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = false;

            // Cleared and then stopped, in the same order as the wall sub state, after the panel
            // and highlight image are hidden.
            boneyardInfoFsm.SwapState(null);
            boneyardInfoFsm.Stop();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }


    }

    /// <summary>
    /// Necro tower sub tab, using ctn_NecroSubTab, ctn_NecroInfo and a
    /// SwHelpBuildingsNecrotowerInfoFsm. Its enter, exit and click steps match the wall sub state.
    /// </summary>
    private class NecroSubTabState : LgFsmState
    {
        private SwHelpBuildingsTabFsm           mainFsm;
        private SwHelpBuildingsNecrotowerInfoFsm necroInfoFsm;

        public NecroSubTabState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsTabFsm)parent;
            necroInfoFsm = new SwHelpBuildingsNecrotowerInfoFsm("SwHelpBuildingsNecrotowerInfoFsm");
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            // Started on ctn_NecroInfo, the same container this state enables in EnterState and
            // disables in ExitState.
            necroInfoFsm.Start("ctn_NecroInfo");

            LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroInfo", infoArea).enabled = true;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = true;

            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroInfo", infoArea).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = false;

            necroInfoFsm.SwapState(null);
            necroInfoFsm.Stop();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }


    }

    /// <summary>
    /// Giant cliff sub tab, using ctn_GiantSubTab, ctn_GiantInfo and a
    /// SwHelpBuildingsGiantcliffInfoFsm built once and reused.
    /// </summary>
    private class GiantSubTabState : LgFsmState
    {
        private SwHelpBuildingsTabFsm               mainFsm;
        private SwHelpBuildingsGiantcliffInfoFsm    giantInfoFsm;

        public GiantSubTabState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsTabFsm)parent;
            giantInfoFsm = new SwHelpBuildingsGiantcliffInfoFsm("SwHelpBuildingsGiantcliffInfoFsm");
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            giantInfoFsm.Start("ctn_GiantInfo");

            LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantInfo", infoArea).enabled = true;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = true;

            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantInfo", infoArea).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = false;

            giantInfoFsm.SwapState(null);
            giantInfoFsm.Stop();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            // Like the other sub states, this one forwards every click to the tab FSM, so sub tab
            // switching is decided in one place.
            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }


    }




    /// <summary>
    /// Soul pit sub tab, where the Pit-named GUI elements, ctn_PitSubTab and ctn_PitInfo, belong to
    /// a SwHelpBuildingsSoulpitInfoFsm.
    /// </summary>
    private class PitSubTabState : LgFsmState
    {
        private SwHelpBuildingsTabFsm               mainFsm;
        private SwHelpBuildingsSoulpitInfoFsm       soulpitInfoFsm;

        public PitSubTabState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsTabFsm)parent;
            soulpitInfoFsm = new SwHelpBuildingsSoulpitInfoFsm("SwHelpBuildingsSoulpitInfoFsm");
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_PitSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            soulpitInfoFsm.Start("ctn_PitInfo");

            LgiGUIManager.GetElement<iGUIContainer>("ctn_PitInfo", infoArea).enabled = true;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = true;


            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_PitSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            LgiGUIManager.GetElement<iGUIContainer>("ctn_PitInfo", infoArea).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = false;


            // The inner machine is cleared and stopped only after its panel and the tab's
            // highlight image are disabled.
            soulpitInfoFsm.SwapState(null);
            soulpitInfoFsm.Stop();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }


    }






    /// <summary>
    /// Lab sub tab, using ctn_LabSubTab, ctn_LabInfo and a SwHelpBuildingsLabInfoFsm. Its steps
    /// match the other five sub states.
    /// </summary>
    private class LabSubTabState : LgFsmState
    {
        private SwHelpBuildingsTabFsm       mainFsm;
        private SwHelpBuildingsLabInfoFsm   labInfoFsm;

        public LabSubTabState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpBuildingsTabFsm)parent;
            labInfoFsm = new SwHelpBuildingsLabInfoFsm("SwHelpBuildingsLabInfoFsm");
        }

        public override void EnterState()
        {
                LgiGUIManager.onlyInstance.AddListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_LabSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            labInfoFsm.Start("ctn_LabInfo");

            LgiGUIManager.GetElement<iGUIContainer>("ctn_LabInfo", infoArea).enabled = true;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = true;


            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer subTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_LabSubTab", mainFsm.subTabContainer);
            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);

            LgiGUIManager.GetElement<iGUIContainer>("ctn_LabInfo", infoArea).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Enabled", subTab).enabled = false;


            // Clearing before Stop lets the next entry start the lab info machine fresh through
            // Start.
            labInfoFsm.SwapState(null);
            labInfoFsm.Stop();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }


    }

}

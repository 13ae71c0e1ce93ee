/*
 * Runs the help menu scene as a state machine with one idle state per tab (basic, buildings,
 * spells, credits). Each state shows its own tab FSM when entered and hides it when left. Start
 * initialises the GUI manager, collects the four tab checkboxes and the frame renderer, and starts
 * all four tab FSMs before entering the basic state. The active state is the only one of these
 * registered as a GUI listener. It forwards clicks to CheckForMainMenuClick and value changes to
 * CheckForTabChange, which reverts changes instead of switching while tabsLocked is set.
 */
using EvbeNia.FsmManagement;
using EvbeNia;
using EvbeNia.UI;
using UnityEngine;
using iGUI;

public class SwHelpMenuSceneFsm : LgFsm
{
    #region SETUP
    /// <summary>
    /// LockTabs reaches the scene only through this static field.
    /// </summary>
    public static SwHelpMenuSceneFsm onlyInstance = null;
    /// <summary>
    /// Each state gets this FSM as its parent and casts it back to reach the tab FSMs and the frame
    /// below.
    /// </summary>
    private BasicIdleState basicState = null;
    private BuildingsIdleState buildingsState = null;
    private SpellsIdleState spellsState = null;
    private CreditsIdleState creditsState = null;

    /// <summary>
    /// The matching idle state calls ShowTab on entry and HideTab on exit.
    /// </summary>
    private SwHelpBasicTabFsm basicTab = null;
    private SwHelpBuildingsTabFsm buildingsTab = null;
    private SwHelpSpellsTabFsm spellsTab = null;
    private SwHelpCreditsTabFsm creditsTab = null;
    /// <summary>
    /// Only the buildings and spells states enable this renderer, and each disables it again on
    /// exit.
    /// </summary>
    private MeshRenderer frame = null;

    private bool tabsLocked = false;
    /// <summary>
    /// Filled in Start in the order basic, buildings, spells, credits; ToggleOffTabs walks all
    /// four.
    /// </summary>
    private iGUICheckboxGroup[] tabs = new iGUICheckboxGroup[4];

    public SwHelpMenuSceneFsm() : base("SWHelpMenuScene")
    {
        basicState = new BasicIdleState(this);
        buildingsState = new BuildingsIdleState(this);
        spellsState = new SpellsIdleState(this);
        creditsState = new CreditsIdleState(this);

        basicTab = new SwHelpBasicTabFsm();
        buildingsTab = new SwHelpBuildingsTabFsm();
        spellsTab = new SwHelpSpellsTabFsm();
        creditsTab = new SwHelpCreditsTabFsm();
    }

    public override void Start()
    {
        base.Start();
        // Must run before the GetElement lookups below.
        LgiGUIManager.Init();
        tabs[0] = LgiGUIManager.GetElement<iGUICheckboxGroup>("chk_BasicTab");
        tabs[1] = LgiGUIManager.GetElement<iGUICheckboxGroup>("chk_BuildingsTab");
        tabs[2] = LgiGUIManager.GetElement<iGUICheckboxGroup>("chk_SpellsTab");
        tabs[3] = LgiGUIManager.GetElement<iGUICheckboxGroup>("chk_CreditsTab");

        frame = LgBaseClass.FindGameObject("Frame").GetComponent<MeshRenderer>();

        // Started before SwapState below, because entering the basic state calls basicTab.ShowTab.
        basicTab.Start();
        buildingsTab.Start();
        spellsTab.Start();
        creditsTab.Start();

        // Hides the loading indicator that CheckForMainMenuClick turns on before loading the main
        // menu.
        LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);

        SwapState(basicState);
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    /// <summary>
    /// Writes to the instance held in onlyInstance; while true, tab checkbox changes are undone.
    /// </summary>
    public static void LockTabs(bool lockedStatus)
    {
        onlyInstance.tabsLocked = lockedStatus;
    }

    /// <summary>
    /// Any element whose name contains chk is cast to a checkbox group. When unlocked, the sound
    /// plays and the event is handled: a box now false is set back to true, so the current tab
    /// can't be unchecked, and a box now true becomes the new tab. When locked, handled stays
    /// false.
    /// </summary>
    public void CheckForTabChange(iGUIElement caller, ref bool handled)
    {
        if (caller.name.Contains("chk"))
        {
            iGUICheckboxGroup button = (iGUICheckboxGroup)caller;
            if (!tabsLocked)
            {
                LgAudioManager.PlaySfx("ButtonPress");
                handled = true;
                if (!button.values[0])
                {
                    button.values[0] = true;
                }
                else
                {
                    SwapTab(button);
                }
            }
            else
            {
                // Flips the value back, so the checkbox does not move and no sound plays.
                button.values[0] = !button.values[0];
            }
        }
    }

    private void ToggleOffTabs(iGUICheckboxGroup excludedTab)
    {
        foreach (iGUICheckboxGroup tab in tabs)
        {
            if (tab != excludedTab)
            {
                tab.values[0] = false;
            }
        }
    }

    /// <summary>
    /// Picks the state from the clicked checkbox's name; a name matching none of the four keeps the
    /// current state but still unchecks the other tabs.
    /// </summary>
    private void SwapTab(iGUICheckboxGroup clickedTab)
    {
        if (clickedTab.name.Contains("chk_BasicTab")) { SwapState(basicState); }
        if (clickedTab.name.Contains("chk_BuildingsTab")) { SwapState(buildingsState); }
        if (clickedTab.name.Contains("chk_SpellsTab")) { SwapState(spellsState); }
        if (clickedTab.name.Contains("chk_CreditsTab")) { SwapState(creditsState); }
        // Runs after the swap, leaving the clicked tab as the only checked one.
        ToggleOffTabs(clickedTab);
    }

    /// <summary>
    /// Other clicks are left unhandled so other listeners can take them.
    /// </summary>
    public void CheckForMainMenuClick(iGUIElement caller, ref bool handled)
    {
        if (caller.name.Contains("SWMainMenuButton"))
        {
            LgAudioManager.PlaySfx("ButtonPress");
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
            LgCore.LoadLevel("MainMenuScene");
            handled = true;
        }
    }

    #endregion

    #region BasicState
    /// <summary>
    /// Basic tab state; unlike the buildings and spells states it never touches the frame.
    /// </summary>
    private class BasicIdleState : LgFsmState
    {
        private SwHelpMenuSceneFsm mainFsm = null;

        public BasicIdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            // Adding on entry and removing on exit keeps this state receiving GUI events only
            // while it is active.
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.basicTab.ShowTab();
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.basicTab.HideTab();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForMainMenuClick(caller, ref handled);
            return handled;
        }

        /// <summary>
        /// Tab checkboxes arrive as value-change events, not clicks.
        /// </summary>
        public override bool iGUIValueChangeEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForTabChange(caller, ref handled);
            return handled;
        }
    }
    #endregion

    #region BuildingsState
    /// <summary>
    /// Buildings tab state; it also shows the frame while active.
    /// </summary>
    private class BuildingsIdleState : LgFsmState
    {
        private SwHelpMenuSceneFsm mainFsm = null;

        public BuildingsIdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.buildingsTab.ShowTab();
            // Disabled again in ExitState, so the frame shows only during the buildings and spells
            // tabs.
            mainFsm.frame.enabled = true;
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.buildingsTab.HideTab();
            mainFsm.frame.enabled = false;
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForMainMenuClick(caller, ref handled);
            return handled;
        }

        public override bool iGUIValueChangeEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForTabChange(caller, ref handled);
            return handled;
        }
    }
    #endregion

    #region SpellsState
    /// <summary>
    /// Spells tab state; it shows the frame like the buildings state.
    /// </summary>
    private class SpellsIdleState : LgFsmState
    {
        private SwHelpMenuSceneFsm mainFsm = null;

        public SpellsIdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            // On the spells tab FSM this also resets the view to its first book.
            mainFsm.spellsTab.ShowTab();
            mainFsm.frame.enabled = true;
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.spellsTab.HideTab();
            mainFsm.frame.enabled = false;
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForMainMenuClick(caller, ref handled);
            return handled;
        }

        public override bool iGUIValueChangeEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForTabChange(caller, ref handled);
            return handled;
        }
    }
    #endregion

    #region CreditsState
    /// <summary>
    /// Credits tab state; like the basic state it leaves the frame alone.
    /// </summary>
    private class CreditsIdleState : LgFsmState
    {
        private SwHelpMenuSceneFsm mainFsm = null;

        public CreditsIdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHelpMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.creditsTab.ShowTab();
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.creditsTab.HideTab();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForMainMenuClick(caller, ref handled);
            return handled;
        }

        public override bool iGUIValueChangeEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForTabChange(caller, ref handled);
            return handled;
        }
    }
    #endregion
}

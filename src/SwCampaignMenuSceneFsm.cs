/*
 * Runs the campaign menu scene as a state machine with four idle states, one per tab (campaign,
 * research, army, store). Each state shows its tab when entered and hides it when exited, and
 * forwards GUI clicks and value changes to shared checks on the outer class. Those checks switch
 * states from the tab checkboxes, or load the main menu, unless tabs are locked by the obscure
 * layer. Start must run before any state is used, because it looks up the GUI elements and starts
 * the tab FSMs that the states show and hide.
 */
using System;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using UnityEngine;

public class SwCampaignMenuSceneFsm : LgFsm
{
    public static SwCampaignMenuSceneFsm onlyInstance;

    /// <summary>
    /// Default tab state; unlike the other three it never touches the frame renderer, so after
    /// leaving another tab the frame stays disabled.
    /// </summary>
    class CampaignIdleState : LgFsmState
    {
        SwCampaignMenuSceneFsm mainFsm;
        
        public CampaignIdleState(LgFsm parent)
            : base(parent)
        {
            // The parent is cast so the state can reach the private tabs, frame and shared click
            // checks of the outer class.
            mainFsm = (SwCampaignMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            // Registering as a listener on entry and removing it on exit means only the active
            // state receives GUI events.
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.campaignTab.ShowTab();
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.campaignTab.HideTab();
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            // Returns whatever the main FSM set; handled stays false when the click was not on the
            // main menu button or tabs are locked.
            mainFsm.CheckForMainMenuClick(caller, ref handled);

            return handled;
        }

        public override bool iGUIValueChangeEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForTabChange(caller, ref handled);

            return handled;
        }
    }

    class ResearchIdleState : LgFsmState
    {
        SwCampaignMenuSceneFsm mainFsm;
        
        public ResearchIdleState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwCampaignMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.researchTab.ShowTab();
            // The research, army and store tabs show the frame while active, and their ExitState
            // turns it off again.
            mainFsm.frame.enabled = true;
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.researchTab.HideTab();
            mainFsm.frame.enabled = false;
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForMainMenuClick(caller, ref handled);

            return handled;
        }

        public override bool iGUIValueChangeEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForTabChange(caller, ref handled);

            return handled;
        }
    }

    class ArmyIdleState : LgFsmState
    {
        SwCampaignMenuSceneFsm mainFsm;
        
        public ArmyIdleState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwCampaignMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.armyTab.ShowTab();
            mainFsm.frame.enabled = true;
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.armyTab.HideTab();
            mainFsm.frame.enabled = false;
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForMainMenuClick(caller, ref handled);

            return handled;
        }

        public override bool iGUIValueChangeEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForTabChange(caller, ref handled);

            return handled;
        }
    }

    class StoreIdleState : LgFsmState
    {
        SwCampaignMenuSceneFsm mainFsm;
        
        public StoreIdleState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwCampaignMenuSceneFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.storeTab.ShowTab();
            mainFsm.frame.enabled = true;
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            mainFsm.storeTab.HideTab();
            mainFsm.frame.enabled = false;
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override bool iGUIClickEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForMainMenuClick(caller, ref handled);

            return handled;
        }

        public override bool iGUIValueChangeEvent(iGUI.iGUIElement caller)
        {
            bool handled = false;

            mainFsm.CheckForTabChange(caller, ref handled);

            return handled;
        }
    }
    
    /// <summary>
    /// One state object per tab, created once in the constructor and reused on every swap.
    /// </summary>
    private CampaignIdleState campaignState;
    private ResearchIdleState researchState;
    private ArmyIdleState armyState;
    private StoreIdleState storeState;

    private SwCampaignTabFsm campaignTab;
    private SwResearchTabFsm researchTab;
    private SwArmyTabFsm armyTab;
    private SwStoreTabFsm storeTab;

    private iGUI.iGUILabel goldLabel;
    private iGUI.iGUILabel soulLabel;
    private iGUI.iGUILabel diamondLabel;

    private iGUI.iGUIImage obscureImage;

    private MeshRenderer frame;

    /// <summary>
    /// When true, tab checkboxes and the main menu button are ignored; set through LockTabs or
    /// ObscureLayerShown.
    /// </summary>
    private bool tabsLocked = false;

    /// <summary>
    /// Index order matches Start: 0 campaign, 1 research, 2 army, 3 store; ToggleOffTabs walks all
    /// four.
    /// </summary>
    private iGUI.iGUICheckboxGroup[] tabs = new iGUI.iGUICheckboxGroup[4];

    private string campaignBGM = "CampaignMusic";
    /// <summary>
    /// Ticket from the bubble fog pool; Destroy returns it if one was granted.
    /// </summary>
    private ISwParticleTicket particleEffect;

    private SwParticlePoolFsm bubbleFogParticles;
    
    public SwCampaignMenuSceneFsm()
        : base("SwCampaignMenuScene")
    {
        // Asserts that only one menu exists at a time; Destroy clears onlyInstance so a later menu
        // passes this check.
        LgBaseClass.DebugAssert(onlyInstance == null, "Don't have two campaign menus");

        onlyInstance = this;

        campaignState = new CampaignIdleState(this);
        researchState = new ResearchIdleState(this);
        armyState = new ArmyIdleState(this);
        storeState = new StoreIdleState(this);

        campaignTab = new SwCampaignTabFsm();
        researchTab = new SwResearchTabFsm();
        armyTab = new SwArmyTabFsm();
        storeTab = new SwStoreTabFsm();

        bubbleFogParticles = new SwParticlePoolFsm("BubbleFogPool Fsm");
    }

    public override void Start()
    {
        base.Start();
        
        // The GUI manager is initialised before any GetElement lookups below.
        LgiGUIManager.Init(false);

        LgDynamicMusicHelper.ApplySettings(campaignBGM);

        tabs[0] = LgiGUIManager.GetElement<iGUI.iGUICheckboxGroup>("chk_CampaignTab");
        tabs[1] = LgiGUIManager.GetElement<iGUI.iGUICheckboxGroup>("chk_ResearchTab");
        tabs[2] = LgiGUIManager.GetElement<iGUI.iGUICheckboxGroup>("chk_ArmyTab");
        tabs[3] = LgiGUIManager.GetElement<iGUI.iGUICheckboxGroup>("chk_StoreTab");

        iGUI.iGUIButton earnDiamondsButton = LgiGUIManager.GetElement<iGUI.iGUIButton>("btn_EarnDiamonds");
        LgiGUIManager.onlyInstance.InstallClickEventOverride(earnDiamondsButton, EarnDiamondsClickEvent);

        frame = LgBaseClass.FindGameObject("Frame").GetComponent<MeshRenderer>();

        goldLabel = LgiGUIManager.GetElement<iGUI.iGUILabel>("lbl_Coins");
        soulLabel = LgiGUIManager.GetElement<iGUI.iGUILabel>("lbl_Souls");
        diamondLabel = LgiGUIManager.GetElement<iGUI.iGUILabel>("lbl_Diamonds");
        // Fills the labels once right away, then the callback refreshes them when currency
        // changes; Stop removes it again.
        UpdateCurrencyLabels();
        SwGameInstance.AddCurrencyCallback(UpdateCurrencyLabels);

        // The tab FSMs are started before the first SwapState, because the campaign state's
        // EnterState calls campaignTab.ShowTab.
        campaignTab.Start();
        researchTab.Start();
        armyTab.Start();
        storeTab.Start();

        SwGameInstance.PrintCurrentPlayer();
        
        obscureImage = LgiGUIManager.GetElement<iGUI.iGUIImage>("img_ObscureLayer");
        
        bubbleFogParticles.Start("BubbleFog", 1, false);
        // Requests a single fog effect from a pool started with a count of 1.
        particleEffect = bubbleFogParticles.RequestTicket(new Vector3(0.0f, -130f, 0.0f));

        // Hides the loading indicator; CheckForMainMenuClick shows it again before leaving the
        // scene.
        LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
        
        SwapState(campaignState);
    }

    public override void Stop()
    {
        // Unregisters the callback that Start added, so currency changes stop writing to this
        // scene's labels.
        SwGameInstance.RemoveCurrencyCallback(UpdateCurrencyLabels);
        
        base.Stop();
    }

    /// <summary>
    /// Installed in Start as the click override for the earn diamonds button. It shows the offer
    /// wall when that API is available, otherwise an error alert when the alert API is available,
    /// and does nothing when neither is.
    /// </summary>
    public void EarnDiamondsClickEvent(iGUI.iGUIElement caller)
    {
        if (LgW3iPublisherManager.GetApi().IsAvailable())
        {
            SwPersistentFsm.TrackGameEvent("W3iOfferWallEntered", null);
            LgW3iPublisherManager.GetApi().ShowOfferWall();
        }
        else if (LgEtceteraWrapper.GetApi().IsAvailable())
        {
            LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error",
                                                                          "This feature is currently not available. Please try again later",
                                                                          "Ok");
        }
    }

    /// <summary>
    /// Static, so it needs a live instance: onlyInstance must be set by the constructor.
    /// </summary>
    public static void LockTabs(bool lockedStatus)
    {
        SwCampaignMenuSceneFsm.onlyInstance.tabsLocked = lockedStatus;
    }
    
    public override void Destroy()
    {
        SwCampaignMenuSceneFsm.onlyInstance = null;

        if (particleEffect != null)
        {
            particleEffect.ReturnTicket();
        }
        
        base.Destroy();
    }
    
    /// <summary>
    /// Gold and souls come from the player, while diamonds come from the settings object.
    /// </summary>
    void UpdateCurrencyLabels()
    {
        goldLabel.label.text = SwGameInstance.player.Gold.ToString();
        soulLabel.label.text = SwGameInstance.player.Souls.ToString();
        diamondLabel.label.text = SwGameInstance.settings.Diamonds.ToString();
    }

    /// <summary>
    /// Handles value changes on any element whose name contains "chk", treating it as a tab
    /// checkbox. Unlocked: if the click unchecked the tab (the active tab clicked again), it is
    /// re-checked so one tab always stays selected; if it checked a new tab, a sound plays and the
    /// state swaps. Locked: the value is flipped back to undo the click, and handled stays false.
    /// </summary>
    public void CheckForTabChange(iGUI.iGUIElement caller, ref Boolean handled)
    {
        if (caller.name.Contains("chk"))
        {
            iGUI.iGUICheckboxGroup tab = (iGUI.iGUICheckboxGroup)caller;

            if (!tabsLocked)
            {
                handled = true;

                if (tab.values[0] == false)
                {
                    tab.values[0] = true;
                }
                else
                {
                    LgAudioManager.PlaySfx("ButtonPress");
                    SwapTab(tab);
                }
            }
            else
            {
                // For example, a click on an unchecked tab sets values[0] to true, and this sets
                // it back to false.
                tab.values[0] = !tab.values[0];
            }
        }
    }

    /// <summary>
    /// Leaves only the excluded tab checked, so the four checkboxes act like radio buttons.
    /// </summary>
    void ToggleOffTabs(iGUI.iGUICheckboxGroup excludedTab)
    {
        foreach (iGUI.iGUICheckboxGroup tab in tabs)
        {
            if (tab != excludedTab)
            {
                tab.values[0] = false;
            }
        }
    }

    /// <summary>
    /// Picks the state by matching the checkbox name against each tab's name; checks are separate
    /// ifs, not else-if. The other tabs are unchecked after the swap.
    /// </summary>
    void SwapTab(iGUI.iGUICheckboxGroup clickedTab)
    {
        if (((UnityEngine.Object)clickedTab).name.Contains("chk_CampaignTab"))
        {
            SwapState(campaignState);
        }

        if (((UnityEngine.Object)clickedTab).name.Contains("chk_ResearchTab"))
        {
            SwapState(researchState);
        }

        if (((UnityEngine.Object)clickedTab).name.Contains("chk_ArmyTab"))
        {
            SwapState(armyState);
        }

        if (((UnityEngine.Object)clickedTab).name.Contains("chk_StoreTab"))
        {
            SwapState(storeState);
        }

        ToggleOffTabs(clickedTab);
    }

    /// <summary>
    /// Shows or hides the obscure image and locks or unlocks tabs to match, so tab and main menu
    /// clicks are ignored while it is shown. Needs Start to have run so obscureImage is set.
    /// </summary>
    public static void ObscureLayerShown(bool isShown)
    {
        SwCampaignMenuSceneFsm.onlyInstance.obscureImage.enabled = isShown;
        SwCampaignMenuSceneFsm.LockTabs(isShown);
    }

    /// <summary>
    /// Leaves handled untouched unless the main menu button was clicked while tabs are unlocked;
    /// then it plays a sound, shows the loading indicator and loads the main menu scene.
    /// </summary>
    public void CheckForMainMenuClick(iGUI.iGUIElement caller, ref Boolean handled)
    {
        if (caller.name.Contains("SWMainMenuButton") && !tabsLocked)
        {
            LgAudioManager.PlaySfx("ButtonPress");
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);            
            LgCore.LoadLevel("MainMenuScene");
            handled = true;
        }
    }
}

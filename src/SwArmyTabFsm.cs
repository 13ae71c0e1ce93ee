/*
 * Drives the army tab of the game UI as a state machine whose states are four sub-tabs (wall,
 * zombie, necro, giant), a one-time first-visit help popup and a not-enough-gold popup. Start
 * loads the upgrade table from a JSON config file and enables sub-tab containers by player level.
 * ShowTab then picks either the first-visit popup or the wall sub-tab. Each sub-tab state
 * registers for clicks on entry, fills its info panel from the upgrade table and player data,
 * records itself in lastSubTabState, and hands clicks it does not use to CheckForSubTabChange. The
 * zombie and necro states spend gold and fall back to the popup state, whose OK button returns to
 * lastSubTabState.
 */
using UnityEngine;

using iGUI;


using EvbeNia.FsmManagement;
using EvbeNia.FileIO;
using EvbeNia.UI;
using EvbeNia;
using EvbeNia.LGJSONNODES;


/// <summary>
/// Owns the sub-tab states, the shared upgrade table and the sub-tab containers, which the nested
/// states read through their mainFsm reference.
/// </summary>
public class SwArmyTabFsm : SwTabFsm
{
    //States
    private WallSubTabState wallState;
    private ZombieSubTabState zombieState;
    private NecroSubTabState necroState;
    private GiantSubTabState giantState;    
    
    private SwFirstVisitState firstVisitState;
    /// <summary>
    /// The sub-tab state most recently entered; each sub-tab EnterState writes it so
    /// InsufficientCurrencyState can return there after its OK click. The first-visit and popup
    /// states do not set it.
    /// </summary>
    public LgFsmState lastSubTabState;

    private InsufficientCurrencyState insufficientCurrencyState;

    //Parents
    public iGUIContainer subTabContainer;
    /// <summary>
    /// The giant, necro and zombie containers are filled in by ActivateTabsByUpgradeLevel, which
    /// enables them by player level.
    /// </summary>
    public iGUIContainer GiantTab;
    public iGUIContainer NecroTab;
    public iGUIContainer WallTab;
    public iGUIContainer ZombieTab;


    /// <summary>
    /// Upgrade table parsed from JSON in LoadUpgradeData; the zombie cap and most stat labels read
    /// from it, so it must be loaded before ActivateTabsByUpgradeLevel or any sub-tab EnterState
    /// runs.
    /// </summary>
    SwUpgradesConfigHash.UpgradesConfigHash upgradeHash;

    /// <summary>
    /// Sound effect name played on sub-tab switches, buy and revive clicks, and the popup OK click.
    /// </summary>
    string buttonPressSFX;


    /// <summary>
    /// Every state object is created once here and reused on each visit; their EnterState methods
    /// fetch their labels and rewrite them each time.
    /// </summary>
    public SwArmyTabFsm()
        : base("SwArmyTabFsm", "pnl_ArmyTab")
    {
        this.wallState = new WallSubTabState(this);
        this.zombieState = new ZombieSubTabState(this);
        this.necroState = new NecroSubTabState(this);
        this.giantState = new GiantSubTabState(this);


        // The first-visit popup is given localized title and body strings, wallState and a button
        // name as arguments.
        this.firstVisitState = new SwFirstVisitState(this,
            SwGameStrings.GetString("HelpPopupEnterArmyTitle"), SwGameStrings.GetString("HelpPopupEnterArmyBody"),
            this.wallState, "WallButtonNormal");

        this.insufficientCurrencyState = new InsufficientCurrencyState(this);

        this.buttonPressSFX = "ButtonPress";
    }


    #region LgobjectFSM implementation
    public override void Start()
    {
        // Loaded before base.Start and before ActivateTabsByUpgradeLevel, which reads the bunkbed
        // cap from upgradeHash.
        LoadUpgradeData();
        
        base.Start();

        //Containers
        this.subTabContainer = LgiGUIManager.GetElement<iGUIContainer>("pnl_ArmyTab", tabPanel);        
        ActivateTabsByUpgradeLevel();
        
        // Passes null rather than a sub-tab state; choosing between the wall and first-visit
        // states is left to ShowTab.
        SwapState(null);

    }

    private void LoadUpgradeData()
    {
        LgTxtFileReader fileReader = new LgTxtFileReader();
        // Reads the raw JSON text of the upgrade config.
        string upgradeJson = fileReader.ReadFile("ConfigFiles/MaelnikUpgrades");
        // Maps the JSON into the typed UpgradesConfigHash, whose sections hold per-level entries
        // looked up with the level number as a string key.
        this.upgradeHash = SimpleNode.CreateFromJsonString<SwUpgradesConfigHash.UpgradesConfigHash>(upgradeJson);

    }

    public override void ShowTab()
    {
        // The flag is set true before the swap, so the first-visit popup appears once per player;
        // later visits open on the wall sub-tab.
        if (SwGameInstance.player.ArmyPopupSeen == false)
        {
            SwGameInstance.player.ArmyPopupSeen = true;
            SwapState(firstVisitState);
        }
        else
        {
            SwapState(wallState);
        }

        // base.ShowTab runs after the state has been chosen.
        base.ShowTab();
    }


    /// <summary>
    /// Level 10 unlocks the zombie sub-tab, 15 adds necro and 20 adds giants, so a level 17 player
    /// gets zombie and necro but not giant. The wall tab is not touched here. This runs only from
    /// Start, so level changes after that do not alter which tabs are enabled until Start runs
    /// again.
    /// </summary>
    void ActivateTabsByUpgradeLevel()
    {

        GiantTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab",
                                                                subTabContainer);
        NecroTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab",
                                                                subTabContainer);
        ZombieTab = LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab",
                                                                subTabContainer);
        if (SwGameInstance.player.CurrentLevel >= 20)
        {
            GiantTab.setEnabled(true);
        }
        if (SwGameInstance.player.CurrentLevel >= 15)
        {
            NecroTab.setEnabled(true);
            // The necro alert shows when Wizard is false and the necro sub-tab has not been opened
            // yet; NecroSubTabState.EnterState sets necroActionTaken.
            if (SwGameInstance.player.Wizard == false && SwGameInstance.player.necroActionTaken == false)
            {
                LgiGUIManager.GetElement<iGUIImage>("img_Alert", NecroTab).enabled = true;
            }
        }
        if (SwGameInstance.player.CurrentLevel >= 10)
        {
            ZombieTab.setEnabled(true);
            //Check if zombies need workin
            int maxZombies = (int)upgradeHash.Boneyard.Bunkbeds.GetProperty(SwGameInstance.player.BoneyardBunkbedsLevel.ToString()).Value;
            // Archers holds the count shown as zombies; the alert shows while there is free room
            // and zombieActionTaken is still false.
            if (SwGameInstance.player.Archers < maxZombies && SwGameInstance.player.zombieActionTaken == false)
            {
                LgiGUIManager.GetElement<iGUIImage>("img_Alert", ZombieTab).enabled = true;
            }
             
        }


    }

    public override void Stop()
    {        
        base.Stop();
    }

    /// <summary>
    /// Handles the clicks shared by every sub-tab. Any element whose name contains "img_Enabled"
    /// claims the click, even when its parent matches none of the four containers, and the parent
    /// container name picks the state. Each match plays the button sound before swapping. Sub-tab
    /// states call this for clicks they do not handle themselves.
    /// </summary>
    public override void CheckForSubTabChange(iGUIElement caller, ref bool handled)
    {
        if (caller.name.Contains("img_Enabled"))
        {
            //figure out which sub tab it is and tell fsm to go there
            handled = true;
            
            if (caller.transform.parent.name.Contains("ctn_NecroSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(necroState);
            }
            if (caller.transform.parent.name.Contains("ctn_WallSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(wallState);
            }
            if (caller.transform.parent.name.Contains("ctn_GiantSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(giantState);
            }
            if (caller.transform.parent.name.Contains("ctn_ZombieSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(zombieState);
            }
        }
    }
    #endregion


    #region private class WallSubTabState :
    /// <summary>
    /// Shows wall health and, once auto-defense is unlocked, its damage and tick interval.
    /// </summary>
    class WallSubTabState : LgFsmState
    {
        private SwArmyTabFsm mainFsm;

        iGUILabel wallHealth;
        iGUILabel waitMessage;
        iGUILabel wallSpd;
        iGUILabel wallAtk;            
		
		
        public WallSubTabState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwArmyTabFsm)parent;
        }
		
		
        #region FsmState Overrides
        /// <summary>
        /// Registering as a listener here and removing it in ExitState ties this state's click
        /// handling to the time it is active.
        /// </summary>
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.lastSubTabState = this;

            //Now switch the arrow to the current tab
            iGUIContainer wallContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_WallSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", wallContainer).enabled = true;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            iGUIContainer wallInfo = LgiGUIManager.GetElement<iGUIContainer>("ctn_WallInfo", infoArea);

            //WALL handling:
            wallHealth = LgiGUIManager.GetElement<iGUILabel>("lbl_health", wallInfo);
            // Health is read for WallHealthLevel + 1, e.g. level 0 reads key "1", while the necro
            // and giant labels use the level as it is. The value is also written to the shared
            // SwGameUtils.LevelEventsInfo.maxHealth, so entering this sub-tab changes that field
            // as well as the label.
            SwGameUtils.LevelEventsInfo.maxHealth = mainFsm.upgradeHash.Wall.Health.GetProperty((SwGameInstance.player.WallHealthLevel + 1).ToString()).Value;
            wallHealth.label.text = SwGameUtils.LevelEventsInfo.maxHealth.ToString();

            // Without auto-defense, the wait, speed and attack labels are left as they are; with
            // it, the wait message is hidden and the speed and attack labels are shown.
            if (SwGameInstance.player.WallAutoDefenseUnlocked == true)
            {
                waitMessage = LgiGUIManager.GetElement<iGUILabel>("lbl_wait", wallInfo);
                wallSpd = LgiGUIManager.GetElement<iGUILabel>("lbl_spd", wallInfo);
                wallAtk = LgiGUIManager.GetElement<iGUILabel>("lbl_atk", wallInfo);
                waitMessage.setEnabled(false);
                wallAtk.label.text = mainFsm.upgradeHash.Wall.Autodefense.Damagepertick.ToString();
                // The interval is formatted with one decimal plus "s", e.g. 1.5 becomes "1.5s".
                wallSpd.label.text = mainFsm.upgradeHash.Wall.Autodefense.Timeinterval.ToString("0.0") + "s";
                wallSpd.setEnabled(true);
                wallAtk.setEnabled(true);
            }


            wallInfo.enabled = true;

            // base.EnterState runs last, after the panel is filled.
            base.EnterState();
        }	
		
        public override void ExitState()
        {
            // Undoes the AddListener from EnterState; the arrow and info panel are hidden so the
            // next sub-tab can show its own.
            LgiGUIManager.onlyInstance.RemoveListener(this);
            //Hide the arrow on this tab
            iGUIContainer wallContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_WallSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", wallContainer).enabled = false;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_WallInfo", infoArea).enabled = false;

            base.ExitState();
        }
		 
        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// The wall tab has no buttons of its own, so every click goes to the shared sub-tab
        /// switch.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }
        #endregion
    }//end wall state
    #endregion



    #region private class ZombieSubTabState : LgFsmState
    /// <summary>
    /// Zombie sub-tab: shows the zombie count against the bunkbed cap and sells one zombie, an
    /// Archers increment, for 200 gold per click.
    /// </summary>
    class ZombieSubTabState : LgFsmState
    {
        private SwArmyTabFsm mainFsm;

        iGUILabel zombieCount;
        iGUILabel zombieSpeed;
        iGUILabel zombieAtk;
        iGUILabel zombieHealth;
        iGUILabel zombieBuyCost;

        iGUIButton zombieBuy;
        /// <summary>
        /// Cached result of CheckZombieBuyActivation from the last UpdateZombieBuyUI;
        /// iGUIClickEvent reads it to decide whether a buy click proceeds.
        /// </summary>
        bool zombieBuyOK;
			
        public ZombieSubTabState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwArmyTabFsm)parent;
        }

        /// <summary>
        /// Gold is checked first, so under 200 opens the not-enough-gold popup even at the cap.
        /// With enough gold and room, one zombie is added, 200 gold is deducted and the buy UI is
        /// refreshed; with enough gold but no room, nothing happens.
        /// </summary>
        void HandleZombiePurchase()
        {
            int maxZombies = (int)mainFsm.upgradeHash.Boneyard.Bunkbeds.GetProperty(SwGameInstance.player.BoneyardBunkbedsLevel.ToString()).Value;
            if (SwGameInstance.player.Gold >= 200)
            {
                if (SwGameInstance.player.Archers < maxZombies)
                {
                    SwGameInstance.player.Archers++;
                    SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, -200);
                    UpdateZombieBuyUI(zombieBuy);
                }
            }
            else
            {
                SwapState(mainFsm.insufficientCurrencyState);
            }
            
        }
                    
        /// <summary>
        /// True only while Archers is below the bunkbed cap. Gold is not considered here, so the
        /// buy button stays enabled when the player cannot afford a zombie, and
        /// HandleZombiePurchase opens the popup in that case.
        /// </summary>
        bool CheckZombieBuyActivation()
        {
            bool canBuy = false;
            int maxZombies = (int)mainFsm.upgradeHash.Boneyard.Bunkbeds.GetProperty(SwGameInstance.player.BoneyardBunkbedsLevel.ToString()).Value;
            if (SwGameInstance.player.Archers < maxZombies)
            {
                canBuy = true;
            }
            
            return canBuy;
        }
        
        /// <summary>
        /// Maps the fill ratio to a label colour: 0.8 and up is green, 0.6 up to 0.8 yellow, 0.4 up
        /// to 0.6 orange, and anything lower red. E.g. 3 of 5 zombies gives 0.6, which is yellow.
        /// </summary>
        Color GetZombieCountLabelColor(float ratio)
        {
            Color color = Color.white;
		
            if (ratio >= 0.8f)
            {
                color = Color.green;
            }
            else if (ratio >= 0.6)
            {
                color = Color.yellow;
            }
            else if (ratio >= 0.4)
            {
                color = new Color(1.0f, 0.5f, 0.0f);  //orange
            }
            else
            {
                color = Color.red;
            }
			
            return color;
        }
		
        /// <summary>
        /// Recomputes the cap and refreshes zombieBuyOK, the button state, the cost text ("Max" at
        /// the cap, otherwise 200), the "current/max" count label with its colour, and the attack
        /// label.
        /// </summary>
        void UpdateZombieBuyUI(iGUIButton zombieBuy)
        {
            int maxZombies = (int)mainFsm.upgradeHash.Boneyard.Bunkbeds.GetProperty(SwGameInstance.player.BoneyardBunkbedsLevel.ToString()).Value;
            // Float division, so 3 of 4 gives 0.75 rather than the 0 an integer division would
            // give.
            float ratio = SwGameInstance.player.Archers / (float)maxZombies;

            zombieBuyOK = CheckZombieBuyActivation();

            if (zombieBuyOK == false)
            {
                zombieBuy.setEnabled(false);
                zombieBuyCost.label.text = "Max";
            }
            else
            {
                zombieBuy.setEnabled(true);
                zombieBuyCost.label.text = (200).ToString();
            }

            zombieCount.label.text = SwGameInstance.player.Archers+ "/" + maxZombies;
            zombieCount.setColor(GetZombieCountLabelColor(ratio));

            // This overwrites the attack text EnterState set from
            // SwZombieManagerFsm.GetAtkFromNumZombies, because EnterState calls this method
            // afterwards.
            zombieAtk.label.text = ArmyTabGetAtkFromNumZombies().ToString();
        }
            
        /// <summary>
        /// Base attack is 45 plus 4.5 per zombie, times 1.5 if flaming arrows are unlocked,
        /// truncated to int. E.g. 3 zombies give 45 + 13.5 = 58.5, shown as 58, or 87.75 and thus
        /// 87 with flaming arrows.
        /// </summary>
        private int ArmyTabGetAtkFromNumZombies()
        {
            float atk = 45;
            int zombs = SwGameInstance.player.Archers;
            if (zombs > 0)
            {
                for (int i = 0; i < zombs; i++)
                {
                    atk += 4.5f;
                }
            }
            if (SwGameInstance.settings.BoneyardFlamingArrowsUnlocked == true)
            {
                atk *= 1.5f;
            }

            return (int)atk;
        }


        #region LgFsmState Overrides
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.lastSubTabState = this;

            //Update our the alert and arrow to the current tab
            iGUIContainer zombContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Alert", zombContainer).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", zombContainer).enabled = true;

            // Marks the zombie alert as dealt with; ActivateTabsByUpgradeLevel checks this flag
            // before showing the alert again.
            SwGameInstance.player.zombieActionTaken = true;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            iGUIContainer zombieInfo = LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieInfo", infoArea);

            //ZOMBIES handling:
            zombieCount = LgiGUIManager.GetElement<iGUILabel>("lbl_count", zombieInfo);
            zombieBuyCost = LgiGUIManager.GetElement<iGUILabel>("lbl_BuyCost", zombieInfo);
            zombieHealth = LgiGUIManager.GetElement<iGUILabel>("lbl_health", zombieInfo);

            zombieSpeed = LgiGUIManager.GetElement<iGUILabel>("lbl_speed", zombieInfo);
            zombieAtk = LgiGUIManager.GetElement<iGUILabel>("lbl_attack", zombieInfo);

            // Zombie health is a fixed 110 here and is not read from the upgrade table.
            int zombieHealthAmount = 110;
            // Draw speed comes from the Boneyard table at the current draw-speed level and is
            // shown with one decimal and "s".
            float zombieSpeedAmount = mainFsm.upgradeHash.Boneyard.Drawspeed.GetProperty(SwGameInstance.player.BoneyardDrawspeedLevel.ToString()).Value;
            int zombieAtkAmount = SwZombieManagerFsm.GetAtkFromNumZombies();


            zombieHealth.label.text = zombieHealthAmount.ToString();
            zombieSpeed.label.text = zombieSpeedAmount.ToString("0.0") + "s";
            zombieAtk.label.text = zombieAtkAmount.ToString();

            zombieBuy = LgiGUIManager.GetElement<iGUIButton>("btn_Buy", zombieInfo);

            // Must run after zombieBuy and the count, cost and attack labels are fetched, since it
            // writes to all of them.
            UpdateZombieBuyUI(zombieBuy);

            zombieInfo.enabled = true;

            base.EnterState();
        }	
		
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            //Hide the arrow on this tab
            iGUIContainer NecroContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", NecroContainer).enabled = false;
            // The alert is cleared on exit too, matching EnterState.
            LgiGUIManager.GetElement<iGUIImage>("img_Alert", NecroContainer).enabled = false;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_ZombieInfo", infoArea).enabled = false;

            base.ExitState();
        }
		 
        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// A buy click always plays the sound but counts as handled only when zombieBuyOK is true;
        /// when it is false, the click is neither handled nor passed to CheckForSubTabChange. Any
        /// other element goes to the shared sub-tab switch.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            if (caller.name.Contains("btn_Buy"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                if (zombieBuyOK == true)
                {                   
                    HandleZombiePurchase();                    
                    handled = true;
                }
            }
            else
            {
                mainFsm.CheckForSubTabChange(caller, ref handled);
            }
            
            return handled;
        }
        #endregion		
    }//end zombie state
    #endregion

    #region class NecroSubTabState :
    /// <summary>
    /// Necro sub-tab: shows necro tower stats and the equipped spellbook, and offers a 2500-gold
    /// revive when the tower is available and Wizard is false.
    /// </summary>
    class NecroSubTabState : LgFsmState
    {
        private SwArmyTabFsm mainFsm;

        iGUIButton necroRevive;
        iGUILabel necroStatus;
        iGUILabel necroCost;
        /// <summary>
        /// Result of CheckNecroReviveActivation from the last UpdateNecroReviveUI; it drives the
        /// button, status and cost labels.
        /// </summary>
        bool necroReviveOK;

        iGUILabel necroMana;
        iGUILabel necroManaRegen;
        iGUILabel necroHealth;
		
		
        public NecroSubTabState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwArmyTabFsm)parent;
        }


        /// <summary>
        /// With at least 2500 gold, sets Wizard true and deducts the gold; otherwise opens the
        /// not-enough-gold popup. The UI refresh follows in both branches, so after a revive the
        /// button turns off and the status reads "Alive".
        /// </summary>
        void HandleNecroRevive()
        {
            if (SwGameInstance.player.Gold >= 2500)
            {
                SwGameInstance.player.Wizard = true;
                SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, -2500);
            }
            else
            {
                SwapState(mainFsm.insufficientCurrencyState);
            }
            UpdateNecroReviveUI(necroRevive);
        }
		
        /// <summary>
        /// The status text follows the activation check rather than Wizard alone: when
        /// necrotowerAvailable is false, the label reads "Alive" and the cost "N/A" whatever Wizard
        /// holds.
        /// </summary>
        void UpdateNecroReviveUI(iGUIButton necroRevive)
        {            
            necroReviveOK = CheckNecroReviveActivation();

            if (necroReviveOK == false)
            {                
                necroRevive.setEnabled(false);
                necroStatus.label.text = "Alive";
                necroCost.label.text = "N/A";
            }
            else
            {
                necroRevive.setEnabled(true);
                necroStatus.label.text = "Dead";
                necroCost.label.text = (2500).ToString();
            }
        }
		
        bool CheckNecroReviveActivation()
        {
            bool canRevive = false;

            if (SwGameInstance.player.necrotowerAvailable == true && SwGameInstance.player.Wizard == false)
            {
                canRevive = true;
            }
            
            return canRevive;
        }

        /// <summary>
        /// Swaps the book image for the equipped spellbook; BookOfTheDead and any value not listed
        /// both use the dead-book icon.
        /// </summary>
        void SetNecroSpellBookGfx(iGUIContainer localSubArea)
        {
            iGUIImage bk = LgiGUIManager.GetElement<iGUIImage>("img_book", localSubArea);

            switch (SwGameInstance.player.EquippedSpellbook)
            {
                case SwGlobals.Spellbook.BookOfWind:
                    bk.image = LgBaseClass.FindMaterial("WindBookIcon").mainTexture;
                    break;
                case SwGlobals.Spellbook.BookOfThunder:
                    bk.image = LgBaseClass.FindMaterial("ThunderBookIcon").mainTexture;
                    break;
                case SwGlobals.Spellbook.BookOfIce:
                    bk.image = LgBaseClass.FindMaterial("IceBookIcon").mainTexture;
                    break;
                case SwGlobals.Spellbook.BookOfTheDead:
                default:
                    bk.image = LgBaseClass.FindMaterial("DeadBookIcon").mainTexture;
                    break;
            }
        }

        #region LgFsmState Overrides
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.lastSubTabState = this;

            //Update NecroTabAlert and necroTabArrow
            iGUIContainer NecroContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Alert", NecroContainer).enabled = false;
            // Marks the necro alert as dealt with, so ActivateTabsByUpgradeLevel does not show it
            // again.
            SwGameInstance.player.necroActionTaken = true;

            //Now switch the arrow to the current tab
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", NecroContainer).enabled = true;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            iGUIContainer necroInfo = LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroInfo", infoArea);

            //necro handling:
            necroHealth = LgiGUIManager.GetElement<iGUILabel>("lbl_health", necroInfo);
            necroMana = LgiGUIManager.GetElement<iGUILabel>("lbl_mana", necroInfo);
            necroManaRegen = LgiGUIManager.GetElement<iGUILabel>("lbl_regen", necroInfo);
            necroStatus = LgiGUIManager.GetElement<iGUILabel>("lbl_count", necroInfo);
            necroCost = LgiGUIManager.GetElement<iGUILabel>("lbl_ReviveCost", necroInfo);
            necroRevive = LgiGUIManager.GetElement<iGUIButton>("btn_Revive", necroInfo);

            // Called after the status label, cost label and revive button are fetched, since it
            // writes to all three.
            UpdateNecroReviveUI(necroRevive);

            SetNecroSpellBookGfx(necroInfo);
			
			
			// Health and mana use the level itself as the key, e.g. NecroHealthLevel 3 reads "3".
			necroHealth.label.text = mainFsm.upgradeHash.Necrotower.Health.GetProperty(SwGameInstance.player.NecroHealthLevel.ToString()).Value.ToString();
			necroMana.label.text = mainFsm.upgradeHash.Necrotower.Intelligence.GetProperty(SwGameInstance.player.NecroIntelligenceLevel.ToString()).Value.ToString();
			// Regen shows amount per interval from the same Willpower entry, e.g. Amount 5 and
			// Rate 2 read "5/2.0s".
			necroManaRegen.label.text = mainFsm.upgradeHash.Necrotower.Willpower.GetProperty(SwGameInstance.player.NecroWillpowerLevel.ToString()).Amount.ToString() + "/" + mainFsm.upgradeHash.Necrotower.Willpower.GetProperty(SwGameInstance.player.NecroWillpowerLevel.ToString()).Rate.ToString("0.0") + "s";

            necroInfo.enabled = true;

            base.EnterState();
        }	
		
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);       

            //Hide the arrow on this tab
            iGUIContainer NecroContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", NecroContainer).enabled = false;
            LgiGUIManager.GetElement<iGUIImage>("img_Alert", NecroContainer).enabled = false;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_NecroInfo", infoArea).enabled = false;

            base.ExitState();
        }
		 
        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// Revive clicks play the sound and go to HandleNecroRevive without checking necroReviveOK;
        /// other clicks go to the shared sub-tab switch.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            if (caller.name.Contains("btn_Revive"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                HandleNecroRevive();
                handled = true;
            }
            else
            {
                mainFsm.CheckForSubTabChange(caller, ref handled);
            }
            
            return handled;
        }
        #endregion		
    }//end necro state
    #endregion

    #region class GiantSubTabState :
    /// <summary>
    /// Giant sub-tab: a read-only display of speed and attack from the Giantscliff table, with no
    /// purchases.
    /// </summary>
    class GiantSubTabState : LgFsmState
    {
        private SwArmyTabFsm mainFsm;

        iGUILabel giantSpeed;
        iGUILabel giantAtk;
		
		
        public GiantSubTabState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwArmyTabFsm)parent;
        }

        #region LgFsmState Overrides
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.lastSubTabState = this;

            //Now switch the arrow to the current tab
            iGUIContainer giantContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", giantContainer).enabled = true;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            iGUIContainer giantInfo = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantInfo", infoArea);

            //GIANTS handlings
            giantSpeed = LgiGUIManager.GetElement<iGUILabel>("lbl_spd", giantInfo);
            giantAtk = LgiGUIManager.GetElement<iGUILabel>("lbl_atk", giantInfo);

            // The back-strength value is shown with one decimal and "s" and the arm-strength value
            // as it is; both are keyed by their current level string.
            giantSpeed.label.text = mainFsm.upgradeHash.Giantscliff.Backstrength.GetProperty(SwGameInstance.player.GiantBackStrengthLevel.ToString()).Value.ToString("0.0") + "s";
			giantAtk.label.text = mainFsm.upgradeHash.Giantscliff.Armstrength.GetProperty(SwGameInstance.player.GiantArmStrengthLevel.ToString()).Value.ToString();

            giantInfo.enabled = true;

            base.EnterState();
        }	
		
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            //Hide the arrow on this tab
            iGUIContainer giantContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", giantContainer).enabled = false;

            iGUIContainer infoArea = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_GiantInfo", infoArea).enabled = false;

            base.ExitState();
        }
		 
        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// No buttons of its own; every click goes to the shared sub-tab switch.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForSubTabChange(caller, ref handled);
            return handled;
        }
        #endregion		
    }//end giant state
    #endregion



    /// <summary>
    /// Popup state entered by the zombie and necro purchases when gold is short.
    /// </summary>
    class InsufficientCurrencyState : SwInfoPopupState
    {
        private SwArmyTabFsm mainFsm;
        public InsufficientCurrencyState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwArmyTabFsm)parent;
        }
        public override void EnterState()
        {
            // base.EnterState runs before CreatePopup builds the popup.
            base.EnterState();
            this.CreatePopup("Not Enough Gold",
            "You do not have enough gold to buy this. Earn some more or visit the store.", LgBaseClass.FindTexture("CoinsButtonNormal"));
        }

        protected override void HandleOkClick()
        {   
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
            // Returns to the sub-tab the player came from; re-entering it runs its EnterState
            // again, which refreshes its labels.
            mainFsm.SwapState(mainFsm.lastSubTabState);
        }
        
        
    }//end insufficient currency state

}//end Army tab fsm

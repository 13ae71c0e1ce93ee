/*
 * Runs the store tab as a state machine. On start, one state sets up the purchase manager with six
 * configurable diamond product ids. Showing the tab then opens a first-visit help popup or the
 * diamond sub-tab. Clicking a sub-tab's enabled image swaps between the gold, soul, diamond and
 * spellbook sub-tabs. Diamond offers are real-money purchases: the pending offer waits in
 * currentOffer until the purchase manager calls PurchaseSuccess or PurchaseFailed. Gold and soul
 * offers cost diamonds: the sub-tab writes the chosen amounts into shared fields, then a
 * confirmation or insufficient-diamonds popup acts on them and returns to the sub-tab saved in
 * lastSubTabState.
 */
using UnityEngine;
using System.Collections.Generic;
using iGUI;
using EvbeNia;
using EvbeNia.Audio;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

/// <summary>
/// Implements ILgPurchaseListener so the purchase manager can report results; the constructor
/// registers this instance and Destroy unregisters it.
/// </summary>
public class SwStoreTabFsm : SwTabFsm, ILgPurchaseListener
{
    /// <summary>
    /// Pairs a store product id with the number of diamonds the offer grants; PurchaseSuccess
    /// credits amount, not a value looked up from the product id.
    /// </summary>
    public class StoreOffers
    {
        public StoreOffers(string productId, int amount)
        {
            this.productID = productId;
            this.amount = amount;
        }
        public string productID;
        public int amount;
    }

    //state stuff
    private InitState initState;
    /// <summary>
    /// Each state is built once in the constructor and given this FSM as parent; the nested states
    /// cast it back to SwStoreTabFsm to reach its private fields.
    /// </summary>
    private GoldSubTabState goldState;
    private SoulSubTabState soulState;
    private DiamondSubTabState diamondState;
    private SpellbookStates.SpellbookListState necroState;
    private SwFirstVisitState firstVisitState;
    private AreYouSureState areYouSureState;
    private InsufficientDiamondsState insufficientDiamondsState;
    /// <summary>
    /// Filled by LoadUpgradeData each time the soul sub-tab is entered; GetSoulPitCapacity reads
    /// from it, so it needs a load first.
    /// </summary>
    private SwUpgradesConfigHash.UpgradesConfigHash upgradeHash;

    //GUI stuff
    public iGUIContainer subTabContainer;

    //Store stuff
    private LgFsmState lastSubTabState;
    /// <summary>
    /// goldGained, soulsGained and diamondCost hold one pending diamond exchange; a gold or soul
    /// sub-tab click writes them, and AreYouSureState.HandleYesClick applies them.
    /// </summary>
    private int goldGained;
    private int soulsGained;
    private int diamondCost;
    private string buttonPressSFX = "ButtonPress";
    /// <summary>
    /// Set when a purchase request is sent and read by both purchase callbacks; PurchaseSuccess
    /// clears it.
    /// </summary>
    private StoreOffers currentOffer;


    /// <summary>
    /// Passes the store panel name to the base class, which resolves it into tabPanel in Start.
    /// </summary>
    public SwStoreTabFsm() : base("SwStoreTabFsm", "pnl_StoreTab")
    {
        initState = new InitState(this);
        goldState = new GoldSubTabState(this);
        soulState = new SoulSubTabState(this);
        diamondState = new DiamondSubTabState(this);
        necroState = new SpellbookStates.SpellbookListState(this, null);
        firstVisitState = new SwFirstVisitState(this, SwGameStrings.GetString("HelpPopupEnterStoreTitle"), SwGameStrings.GetString("HelpPopupEnterStoreBody"), diamondState, "CoinsButtonNormal");
        areYouSureState = new AreYouSureState(this);
        insufficientDiamondsState = new InsufficientDiamondsState(this);

        // Registered here, not in a state, so purchase callbacks arrive whichever sub-tab or popup
        // is active.
        LgPurchaseManager.onlyInstance.AddListener(this);
    }

    public override void Start()
    {
        // base.Start resolves tabPanel, which the sub-tab container lookup just below searches in,
        // so it must run first.
        base.Start();
        subTabContainer = LgiGUIManager.GetElement<iGUIContainer>("pnl_StoreTab", tabPanel);
        // InitState sets up the purchase manager and then swaps to no state, so no sub-tab is
        // shown until ShowTab picks one.
        SwapState(initState);
    }

    public override void Destroy()
    {
        LgBaseClass.DebugLogWarning("Destroy called in SwStoreTabFsm");
        // Shuts the purchase API down before this listener is removed, then lets the base class
        // finish.
        LgPurchaseManager.GetApi().UnInit();
        LgPurchaseManager.onlyInstance.RemoveListener(this);
        base.Destroy();
    }

    /// <summary>
    /// Starts a real-money purchase only when online (or in the editor) and when the purchase API
    /// is available and not busy. If either check fails, it shows an error alert, but only if the
    /// alert wrapper is available; otherwise nothing visible happens.
    /// </summary>
    public void PurchaseOfferClickEvent(StoreOffers thisOffer)
    {
        if (LgOnlineManager.IsOnline() || LgBaseClass.IsEditor())
        {
            if (LgPurchaseManager.GetApi().IsAvailable() && !LgPurchaseManager.GetApi().IsBusy())
            {

                Dictionary<string, object> eventParam = new Dictionary<string, object>();
                eventParam.Add("ProductID", thisOffer.productID);
                eventParam.Add("OfferAmount", thisOffer.amount);
                SwPersistentFsm.TrackGameEvent("PurchaseAttempted", eventParam);

                // Covers the menu while the purchase is in progress; both purchase callbacks hide
                // it again.
                SwCampaignMenuSceneFsm.ObscureLayerShown(true);
                // Kept so the callbacks know which offer to credit or report.
                currentOffer = thisOffer;
                Dictionary<string, string> args = new Dictionary<string, string>();
                string lookupProductID = thisOffer.productID;
                LgBaseClass.DebugLogWarning("Args : " + thisOffer.productID + " : " + thisOffer.amount);
                // The billing portal picks the key for the product id, "GoogleId" or "AmazonId";
                // for any other portal args stays empty and Purchase is still called with it.
                switch (LgCore.EngineParams.BillingPortal)
                {
                    case EvbeNiaParams.BillingPortals.Google:
                        args.Add("GoogleId", lookupProductID);
                        break;
                    case EvbeNiaParams.BillingPortals.Amazon:
                        args.Add("AmazonId", lookupProductID);
                        break;
                }
                LgPurchaseManager.GetApi().Purchase(args);
            }
            else
            {
                if (LgEtceteraWrapper.GetApi().IsAvailable())
                {
                    LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error", "This feature is currently unavailable. Please try again later.", "Ok");
                }
            }
        }
        else
        {
            if (LgEtceteraWrapper.GetApi().IsAvailable())
            {
                LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Offline", "You appear to be offline. Please reconnect and try again.", "Ok");
            }

        }
    }


    #region ILGPURCHASELISTENER IMPLEMENTATION

    /// <summary>
    /// Credits currentOffer.amount diamonds, counts the purchase and saves settings before hiding
    /// the cover layer. Then it tracks the event and shows a success alert. The productId argument
    /// is only logged. Example: offer C gives 300 diamonds and the alert reads "You received 300
    /// diamonds!".
    /// </summary>
    public void PurchaseSuccess(string productId)
    {
        SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, currentOffer.amount,false);
        SwGameInstance.settings.PurchasesMade++;
        SwGameInstance.SaveSettings();
        LgBaseClass.DebugLogWarning("PurchaseSuccess : " + productId);
        SwCampaignMenuSceneFsm.ObscureLayerShown(false);

        Dictionary<string, object> eventParam = new Dictionary<string, object>();
        eventParam.Add("ProductID", currentOffer.productID);
        eventParam.Add("OfferAmount", currentOffer.amount);
        SwPersistentFsm.TrackGameEvent("PurchaseSuccessful", eventParam);
        LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Success", "You received " + currentOffer.amount + " diamonds!", "Ok");
        // Cleared only after the offer has been credited and reported.
        currentOffer = null;
    }

    /// <summary>
    /// Hides the cover layer, tracks the failure with the pending offer's id and amount, and shows
    /// an error alert; it reads currentOffer, so it expects a request sent by
    /// PurchaseOfferClickEvent.
    /// </summary>
    public void PurchaseFailed(string productId)
    {
        LgBaseClass.DebugLogWarning("PurchaseFailed : " + productId);
        SwCampaignMenuSceneFsm.ObscureLayerShown(false);

        Dictionary<string, object> eventParam = new Dictionary<string, object>();
        eventParam.Add("ProductID", currentOffer.productID);
        eventParam.Add("OfferAmount", currentOffer.amount);
        SwPersistentFsm.TrackGameEvent("PurchaseFailed", eventParam);
        LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error", "There was an error completing your purchase. Your account has not been charged. Please try again later.", "Ok");
        // The offer is kept: a purchase failed by the response timeout may still be answered paid.
    }

    #endregion

    /// <summary>
    /// Counts every showing of the tab. On the first visit it marks the store popup as seen and
    /// opens the first-visit help state; otherwise it opens the diamond sub-tab.
    /// </summary>
    public override void ShowTab()
    {
        SwGameInstance.settings.StoreVisits++;
        if (!SwGameInstance.player.StorePopupSeen)
        {
            SwGameInstance.player.StorePopupSeen = true;
            SwapState(firstVisitState);
        }
        else
        {
            SwapState(diamondState);
        }
        // The base call enables the tab panel after the state has been chosen.
        base.ShowTab();
    }

    public override void Stop()
    {
        base.Stop();
    }


    /// <summary>
    /// Reacts only to clicked elements whose name contains "img_Enabled", and marks those handled
    /// even when the parent matches no sub-tab. The parent container's name picks the sub-tab.
    /// Example: img_Enabled inside ctn_GoldSubTab plays the press sound and swaps to goldState. The
    /// checks are separate ifs, so a parent name matching several containers swaps more than once
    /// and the last match wins.
    /// </summary>
    public override void CheckForSubTabChange(iGUIElement caller, ref bool handled)
    {
        if (caller.name.Contains("img_Enabled"))
        {
            handled = true;
            if (caller.transform.parent.name.Contains("ctn_DiamondSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(diamondState);
            }
            if (caller.transform.parent.name.Contains("ctn_GoldSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(goldState);

            }
            if (caller.transform.parent.name.Contains("ctn_NecroSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(necroState);

            }
            if (caller.transform.parent.name.Contains("ctn_SoulSubTab"))
            {
                LgAudioManager.PlaySfx(buttonPressSFX);
                SwapState(soulState);
            }
        }
    }

    /// <summary>
    /// Reads the ConfigFiles/MaelnikUpgrades text file and parses its JSON into upgradeHash,
    /// replacing any earlier copy.
    /// </summary>
    private void LoadUpgradeData()
    {
        EvbeNia.FileIO.LgTxtFileReader textReader = new EvbeNia.FileIO.LgTxtFileReader();
        string serializedFile = textReader.ReadFile("ConfigFiles/MaelnikUpgrades");
        upgradeHash = EvbeNia.LGJSONNODES.SimpleNode.CreateFromJsonString<SwUpgradesConfigHash.UpgradesConfigHash>(serializedFile);
    }

    /// <summary>
    /// Looks up the soulpit depth property keyed by the player's depth level as a string and
    /// truncates its value to int. Example: level 3 reads the property named "3".
    /// </summary>
    private int GetSoulPitCapacity()
    {
        int soulpitCapacity = (int)upgradeHash.Soulpit.Depth.GetProperty(SwGameInstance.player.SoulpitDepthLevel.ToString()).Value;
        return soulpitCapacity;
    }

    //***********************************************************************
    //Sub tab states
    //***********************************************************************
    private class InitState : LgFsmState
    {
        SwStoreTabFsm mainFsm;

        public InitState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwStoreTabFsm)parent;
        }

        /// <summary>
        /// Builds the purchase parameters from six online custom params, A to F, with
        /// "invalidOffer" for any param that is not set, plus the Google Play public key. It
        /// initializes the purchase API and leaves the state at once. The order matches the six
        /// diamond offers in DiamondSubTabState.
        /// </summary>
        public override void EnterState()
        {
            LgPurchaseManagerParams pmParams = new LgPurchaseManagerParams();


            pmParams.skusToInitWith = new string[]{LgOnlineManager.GetCustomParam("DiamondPurchaseOfferA", "invalidOffer"), 
            LgOnlineManager.GetCustomParam("DiamondPurchaseOfferB", "invalidOffer"), 
            LgOnlineManager.GetCustomParam("DiamondPurchaseOfferC", "invalidOffer"),
            LgOnlineManager.GetCustomParam("DiamondPurchaseOfferD", "invalidOffer"),
            LgOnlineManager.GetCustomParam("DiamondPurchaseOfferE", "invalidOffer"),
            LgOnlineManager.GetCustomParam("DiamondPurchaseOfferF", "invalidOffer")};

            pmParams.googleAndroidPublicKey = LgCore.EngineParams.GooglePlayPublicKey;
            LgPurchaseManager.GetApi().Init(pmParams);
            // Swapping to no state ends initialization right away; Start runs it again on each
            // start.
            SwapState(null);
        }

        public override void ExitState()
        {

        }
    }

    /// <summary>
    /// Shows the gold sub-tab. Entering enables its arrow and info area, leaving disables them, and
    /// clicks on coin offers lead to the confirmation or insufficient-diamonds popup.
    /// </summary>
    private class GoldSubTabState : LgFsmState
    {
        SwStoreTabFsm mainFsm;

        public GoldSubTabState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwStoreTabFsm)parent;
        }

        /// <summary>
        /// Listens for GUI clicks only while active and saves itself as the sub-tab the popups
        /// return to.
        /// </summary>
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            //Switch the panel around
            mainFsm.lastSubTabState = this;


            iGUIContainer arrowContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_GoldSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", arrowContainer).enabled = true;
            iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_GoldInfo", infoContainer).enabled = true;

            base.EnterState();
        }

        /// <summary>
        /// Undoes EnterState: stops listening and hides the arrow and gold info area.
        /// </summary>
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer arrowContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_GoldSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", arrowContainer).enabled = false;
            iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_GoldInfo", infoContainer).enabled = false;
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// Sub-tab switching is checked first; then a coin offer button chooses gold and diamond
        /// cost: A gives 10000 gold for 10 diamonds, B gives 25000 for 20, C gives 50000 for 35. A
        /// coin offer name matching none of these leaves both at zero.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForSubTabChange(caller, ref handled);

            #region TAB ELEMENT LOGIC
            if (caller.name.Contains("btn_CoinOffer"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                int offerGoldAmt = 0;
                int diamondCost = 0;
                if (caller.name.Contains("OfferA"))
                {
                    offerGoldAmt = 10000;
                    diamondCost = 10;
                }
                else if (caller.name.Contains("OfferB"))
                {
                    offerGoldAmt = 25000;
                    diamondCost = 20;
                }
                else if (caller.name.Contains("OfferC"))
                {
                    offerGoldAmt = 50000;
                    diamondCost = 35;
                }
                // Example: with 15 diamonds, offer B (cost 20) opens the insufficient-diamonds
                // popup, while offer A (cost 10) stores the exchange and asks for confirmation.
                if (SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Diamonds, diamondCost))
                {
                    mainFsm.goldGained = offerGoldAmt;
                    // Souls are zeroed so the confirmation grants only gold, even if a soul offer
                    // was chosen earlier.
                    mainFsm.soulsGained = 0;
                    mainFsm.diamondCost = diamondCost;
                    SwapState(mainFsm.areYouSureState);
                }
                else
                {
                    SwapState(mainFsm.insufficientDiamondsState);
                }
                handled = true;
            }
            #endregion
            return handled;
        }
    }

    /// <summary>
    /// Shows the soul sub-tab the same way as the gold one, and also reloads the upgrade data on
    /// each entry.
    /// </summary>
    private class SoulSubTabState : LgFsmState
    {
        SwStoreTabFsm mainFsm;

        public SoulSubTabState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwStoreTabFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            // Reloads the upgrade config file on every entry to this sub-tab.
            mainFsm.LoadUpgradeData();

            //Switch the panel around
            mainFsm.lastSubTabState = this;
            iGUIContainer arrowContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_SoulSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", arrowContainer).enabled = true;
            iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_SoulInfo", infoContainer).enabled = true;

            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);

            iGUIContainer arrowContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_SoulSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", arrowContainer).enabled = false;
            iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_SoulInfo", infoContainer).enabled = false;
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// Soul offers: A gives 10 souls for 10 diamonds, B gives 25 for 20, C gives 50 for 35;
        /// enough diamonds leads to confirmation, otherwise to the insufficient-diamonds popup.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForSubTabChange(caller, ref handled);

            #region TAB ELEMENT LOGIC
            if (caller.name.Contains("btn_SoulOffer"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                int offerSouls = 0;
                int diamondCost = 0;
                if (caller.name.Contains("OfferA"))
                {
                    offerSouls = 10;
                    diamondCost = 10;
                }
                else if (caller.name.Contains("OfferB"))
                {
                    offerSouls = 25;
                    diamondCost = 20;
                }
                else if (caller.name.Contains("OfferC"))
                {
                    offerSouls = 50;
                    diamondCost = 35;
                }

                if (SwGameInstance.HasSufficientCurrency(SwGameInstance.Currency.Diamonds, diamondCost))
                {
                    // Gold is zeroed so the confirmation grants only souls.
                    mainFsm.goldGained = 0;
                    mainFsm.soulsGained = offerSouls;
                    mainFsm.diamondCost = diamondCost;
                    SwapState(mainFsm.areYouSureState);
                }
                else
                {
                    SwapState(mainFsm.insufficientDiamondsState);
                }
                handled = true;
            }
            #endregion
            return handled;
        }
    }

    /// <summary>
    /// Shows the diamond sub-tab, where clicks on offer images start real-money purchases instead
    /// of diamond exchanges.
    /// </summary>
    private class DiamondSubTabState : LgFsmState
    {
        SwStoreTabFsm mainFsm;

        public DiamondSubTabState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwStoreTabFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            //Switch the panel around
            mainFsm.lastSubTabState = this;
            
            iGUIContainer arrowContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_DiamondSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", arrowContainer).enabled = true;
            iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_DiamondInfo", infoContainer).enabled = true;

            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            
            iGUIContainer arrowContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_DiamondSubTab", mainFsm.subTabContainer);
            LgiGUIManager.GetElement<iGUIImage>("img_Arrow", arrowContainer).enabled = false;
            iGUIContainer infoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_InfoArea", mainFsm.tabPanel);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_DiamondInfo", infoContainer).enabled = false; 
            base.ExitState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// An offer image or frame click is matched by its parent's name. Each branch clears the
        /// caller's userData, reads the product id from the matching custom param (default
        /// "invalidOffer") and calls PurchaseOfferClickEvent. Diamonds granted: A 75, B 150, C 300,
        /// D 500, E 800, F 1200. The click is marked handled even if no parent name matches.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;
            mainFsm.CheckForSubTabChange(caller, ref handled);

            #region TAB ELEMENT LOGIC
            if (caller.name.Contains("img_OfferImage") || caller.name.Contains("img_OfferFrame"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
                if (caller.transform.parent.name.Contains("OfferA"))
                {
                    caller.userData = null;

                    string token = LgOnlineManager.GetCustomParam("DiamondPurchaseOfferA", "invalidOffer");
                    // With cheats enabled, the configured product id is replaced by a fixed test
                    // product id.
                    if (LgDebugManager.IsCheatsEnabled())
                    {
                        token = "android.test.purchased";
                    }

                    var thisOffer = new StoreOffers(token,75);
                    mainFsm.PurchaseOfferClickEvent(thisOffer);
                }
                else if (caller.transform.parent.name.Contains("OfferB"))
                {
                    caller.userData = null;

                    string token = LgOnlineManager.GetCustomParam("DiamondPurchaseOfferB", "invalidOffer");
                    if (LgDebugManager.IsCheatsEnabled())
                    {
                        token = "android.test.purchased";
                    }
                    var thisOffer = new StoreOffers(token,150);
                    mainFsm.PurchaseOfferClickEvent(thisOffer);
                }
                else if (caller.transform.parent.name.Contains("OfferC"))
                {
                    caller.userData = null;

                    string token = LgOnlineManager.GetCustomParam("DiamondPurchaseOfferC", "invalidOffer");
                    if (LgDebugManager.IsCheatsEnabled())
                    {
                        token = "android.test.purchased";
                    }
                    var thisOffer = new StoreOffers(token,300);
                    mainFsm.PurchaseOfferClickEvent(thisOffer);
                }
                else if (caller.transform.parent.name.Contains("OfferD"))
                {
                    caller.userData = null;

                    string token = LgOnlineManager.GetCustomParam("DiamondPurchaseOfferD", "invalidOffer");
                    if (LgDebugManager.IsCheatsEnabled())
                    {
                        token = "android.test.purchased";
                    }

                    var thisOffer = new StoreOffers(token,500);
                    mainFsm.PurchaseOfferClickEvent(thisOffer);
                }
                else if (caller.transform.parent.name.Contains("OfferE"))
                {
                    caller.userData = null;

                    string token = LgOnlineManager.GetCustomParam("DiamondPurchaseOfferE", "invalidOffer");
                    if (LgDebugManager.IsCheatsEnabled())
                    {
                        token = "android.test.purchased";
                    }

                    var thisOffer = new StoreOffers(token, 800);
                    mainFsm.PurchaseOfferClickEvent(thisOffer);
                }
                else if (caller.transform.parent.name.Contains("OfferF"))
                {
                    caller.userData = null;

                    string token = LgOnlineManager.GetCustomParam("DiamondPurchaseOfferF", "invalidOffer");
                    if (LgDebugManager.IsCheatsEnabled())
                    {
                        token = "android.test.purchased";
                    }
                    var thisOffer = new StoreOffers(token,1200);
                    mainFsm.PurchaseOfferClickEvent(thisOffer);
                }
                handled = true;
            }
            #endregion
            return handled;
        }
    }

    /// <summary>
    /// Confirmation popup for a diamond-to-gold or diamond-to-soul exchange.
    /// </summary>
    private class AreYouSureState : SwConfirmationPopupState
    {
        SwStoreTabFsm mainFsm;

        public AreYouSureState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwStoreTabFsm)parent;
        }

        /// <summary>
        /// Declining returns to the saved sub-tab with no currency change.
        /// </summary>
        protected override void HandleNoClick()
        {
            SwapState(mainFsm.lastSubTabState);

            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
        }

        /// <summary>
        /// Deducts diamondCost, then grants souls or gold, whichever is above zero, tracks the
        /// matching exchange event, saves and returns to the saved sub-tab. Example: gold offer B
        /// deducts 20 diamonds, adds 25000 gold and tracks GoldExchange with both numbers.
        /// </summary>
        protected override void HandleYesClick()
        {
            SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, -mainFsm.diamondCost, false);
            if (mainFsm.soulsGained > 0)
            {
                SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Souls, mainFsm.soulsGained, true);
                SwPersistentFsm.TrackGameEvent("SoulExchange", new Dictionary<string, object>() { { "DiamondCost", mainFsm.diamondCost }, { "SoulsGained", mainFsm.soulsGained} } );
            }
            if (mainFsm.goldGained > 0)
            {
                SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, mainFsm.goldGained, true);
                SwPersistentFsm.TrackGameEvent("GoldExchange", new Dictionary<string, object>() { { "DiamondCost", mainFsm.diamondCost }, { "GoldGained", mainFsm.goldGained } });
            }
            // Saved once, after every currency update for the exchange.
            SwGameInstance.SaveSettings();
            SwapState(mainFsm.lastSubTabState);

            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
        }

        public override void EnterState()
        {
            base.EnterState();
            // The popup is created after the base state has entered.
            CreatePopup("Are You Sure?");
        }

    }

    /// <summary>
    /// Tells the player they lack diamonds for an exchange; OK returns to the saved sub-tab.
    /// </summary>
    private class InsufficientDiamondsState : SwInfoPopupState
    {
        SwStoreTabFsm mainFsm;

        public InsufficientDiamondsState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwStoreTabFsm)parent;
        }

        public override void EnterState()
        {
            base.EnterState();
            CreatePopup("Not Enough Diamonds", "You do not have enough diamonds to buy this. You can go to the store tab to get some, though.", LgBaseClass.FindTexture("DiamondsButtonNormal"));
        }

        protected override void HandleOkClick()
        {
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
            SwapState(mainFsm.lastSubTabState);
        }
    }

}

/*
 * Runs the app-wide state machine that survives scene changes. Its constructor registers it as
 * listener with the Etcetera, W3i publisher, Parse and AdColony managers and defines the named
 * dynamic-music mixes, and Start hands the persistent music scene and LoadState to
 * LgAdditiveLoadState. LoadState initialises the third-party services and audio mutes, waits for
 * level loading to finish, then swaps to IdleState, which marks the machine initialised. The
 * listener callbacks turn app ratings, rewarded videos and offer-wall balances into currency
 * changes on SwGameInstance and save them. TrackGameEvent sends Mixpanel events enriched with
 * player and settings attributes, bucketing amounts through CurrencyTier.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.HelperStates;
using EvbeNia.UI;
using EvbeNia.LGJSONNODES;
using EvbeNia.ExternalIntegration;

public class SwPersistentFsm : LgPersistentFsm
    , ILgAdColonyListener
    , ILgEtceteraListener
    , ILgParseListener
    , ILgW3iPublisherListener
{
	/// <summary>
	/// The constructor asserts this is still null before storing itself here, so only one instance
	/// is expected per run.
	/// </summary>
	private static SwPersistentFsm onlyInstance = null;
	
	// State Stuff
	private LoadState     loadState;
	private IdleState     idleState;
    
    /// <summary>
    /// Stays false through the whole load phase; only IdleState.EnterState sets it, and
    /// IsInitialized reports it.
    /// </summary>
    private bool isInitialized = false;
    
    public SwPersistentFsm() : base("SWPersistentFsm")
    {
        LgCore.DebugAssert(onlyInstance == null, "Can't create multiple ApPersistentFsm");
        
        onlyInstance = this;

        isInitialized = false;

        // InitSettings runs first, before the states that read SwGameInstance.settings on entry
        // are even created.
        SwGameInstance.InitSettings();
        // Each registration routes that manager's callbacks to the methods in the Listener
        // Callbacks region below.
        LgEtceteraWrapper.onlyInstance.AddListener(this);
        LgW3iPublisherManager.onlyInstance.AddListener(this);
        LgParseManager.onlyInstance.AddListener(this);
        LgAdColonyManager.onlyInstance.AddListener(this);
        loadState               = new LoadState(this);
        idleState               = new IdleState(this);

        // GetGameContext is static and reads only SwGameInstance, so the callback does not depend
        // on which state this machine is in.
        LgCore.onlyInstance.OnCrashGetGameData = GetGameContext;

        // Each AddSettings call registers a named mix as a list of track settings: every mix gives
        // its own track 1 and the other tracks it lists 0, StopAll gives every track it lists 0,
        // and a track left out of a mix is not mentioned by it at all, e.g. VictoryBGM lists only
        // the two battlefield tracks beside itself.
        LgDynamicMusicHelper.AddSettings("StopAll", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM1",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM2",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("CampaignMusic",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("DemonWheelBGM",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("MainMenuBGM",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("WarReportMusic",0,true)
                                                                                    });
        LgDynamicMusicHelper.AddSettings("BattlefieldBGM1", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM1",1,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("CampaignMusic",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("MainMenuBGM",0,true)
                                                                                    });
        LgDynamicMusicHelper.AddSettings("BattlefieldBGM2", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM2",1,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("CampaignMusic",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("MainMenuBGM",0,true)
                                                                                    });
        LgDynamicMusicHelper.AddSettings("CampaignMusic", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("CampaignMusic",1,true)
                                                                                    ,new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM1",0,true)
                                                                                    ,new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM2",0,true)
                                                                                    ,new LgDynamicMusicHelper.TrackSetting("MainMenuBGM",0,true)
                                                                                    ,new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    ,new LgDynamicMusicHelper.TrackSetting("WarReportMusic",0,true)
                                                                                    });
        LgDynamicMusicHelper.AddSettings("WarReportMusic", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("WarReportMusic",1,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("DemonWheelBGM",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    });
        LgDynamicMusicHelper.AddSettings("MainMenuBGM", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("MainMenuBGM",1,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("CampaignMusic",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM1",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM2",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    });        
        LgDynamicMusicHelper.AddSettings("DemonWheelBGM", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("DemonWheelBGM",1,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("VictoryBGM",0,true)
                                                                                    });
        LgDynamicMusicHelper.AddSettings("VictoryBGM", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("VictoryBGM",1,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM1",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM2",0,true)
                                                                                    });
        LgDynamicMusicHelper.AddSettings("LossBGM", new LgDynamicMusicHelper.TrackSetting[] { new LgDynamicMusicHelper.TrackSetting("LossBGM",1,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM1",0,true)
                                                                                    , new LgDynamicMusicHelper.TrackSetting("BattlefieldBGM2",0,true)
                                                                                    });
    }
    
    /// <summary>
    /// Other code can poll this to learn whether loading has finished and IdleState has been
    /// entered.
    /// </summary>
    public override bool IsInitialized()
    {
        return isInitialized;
    }
    
    public override void Destroy()
    {
        base.Destroy();
        LgEtceteraWrapper.onlyInstance.RemoveListener(this);
        LgAdColonyManager.onlyInstance.RemoveListener(this);
    }
    
    public override void Start()
    {
        base.Start();
        // LoadState is not swapped in directly: it is passed to LgAdditiveLoadState together with
        // the PersistentMusicScene name, and LoadState.EnterState then looks up
        // PersistentMusicGameObject by name.
        SwapState(new LgAdditiveLoadState(this, loadState, new string[] { "PersistentMusicScene" }));
    }
    
    /// <summary>
    /// Entered once at start-up; it initialises services in EnterState and leaves on the first
    /// update in which Unity reports no level loading.
    /// </summary>
    public class LoadState : LgFsmState
    {
        protected SwPersistentFsm mainFsm;
        
        public LoadState(LgFsm parent) : base(parent)
        {
            // The as cast gives null for any other parent type and DoUpdate dereferences mainFsm,
            // so only a SwPersistentFsm should construct this state.
            mainFsm = parent as SwPersistentFsm;
        }
        
        public override void DoUpdate()
        {
            // Checked on every update while this state is active; nothing else moves the machine
            // out of LoadState.
            if (!Application.isLoadingLevel)
            {
                mainFsm.SwapState(mainFsm.idleState);
            }
        }
        
        /// <summary>
        /// DontDestroyOnLoad keeps the music object alive through later scene loads. Services are
        /// then initialised in a fixed order: Etcetera with default parameters, W3i publisher,
        /// Mixpanel, Parse, and finally the audio mutes.
        /// </summary>
        public override void EnterState()
        {
            // Do Persistent Load stuff.
            UnityEngine.Object.DontDestroyOnLoad(LgBaseClass.FindGameObject("PersistentMusicGameObject"));
            
            LgEtceteraManagerParams etceteraParams = new LgEtceteraManagerParams();
            
            LgEtceteraWrapper.GetApi().Init(etceteraParams);
            
            LgW3iPublisherManagerParams w3iParams = new LgW3iPublisherManagerParams();
            w3iParams.AppId = LgCore.EngineParams.W3iPublisherAppId;
            w3iParams.AppName = LgCore.EngineParams.W3iPublisherDisplayName;
            w3iParams.AppPackageName = LgCore.EngineParams.W3iPublisherPackageName;
            w3iParams.PublisherId = LgCore.EngineParams.W3iPublisherId;
            
            LgW3iPublisherManager.GetApi().Init(w3iParams);
            
            // Mixpanel is initialised before the Parse parameters are built, and the push channel
            // string below calls LgMixpanel.GetSegmentWeekOfYear.
            LgMixpanel.Init(LgCore.EngineParams.MixPanelAppId);
            
            LgParseManagerParams parseParams = new LgParseManagerParams();
            parseParams.AppId = LgCore.EngineParams.ParseAppId;
            parseParams.ClientKey = LgCore.EngineParams.ParseClientKey;
            parseParams.RestApiKey = LgCore.EngineParams.ParseRestApiKey;
            parseParams.MasterKey = LgCore.EngineParams.ParseMasterKey;
            parseParams.FacebookAppId = LgCore.EngineParams.ParseFacebookId;
            parseParams.FacebookPermissions = new string[] { "email" };
            // Joins two channel tokens with ###: for GameVersion 1.4 and week segment 12 the
            // string is version1.4###segmentWeekOfYear12.
            parseParams.PushChannels = "version" + LgCore.EngineParams.GameVersion + "###segmentWeekOfYear" + LgMixpanel.GetSegmentWeekOfYear();
            
            // InitResult, further down, registers for push notifications only when it reports
            // success. The audio mutes that follow invert the saved flags, so a Music setting of
            // false mutes music.
            LgParseManager.GetApi().Init(parseParams);

            //Setup audio
            LgAudioManager.MuteSfx(!SwGameInstance.settings.SoundEffects);
            LgAudioManager.MuteMusic(!SwGameInstance.settings.Music);
        }
        
        public override void ExitState()
        {
        }

        /// <summary>
        /// Reapplies whichever mix was last applied and then runs the base handler; IdleState does
        /// the same reapply but skips the base call.
        /// </summary>
        public override void OnApplicationResumed()
        {
            LgDynamicMusicHelper.ApplySettings(LgDynamicMusicHelper.LastSettingsApplied);
            base.OnApplicationResumed();
        }

        public override void OnApplicationPaused()
        {
            base.OnApplicationPaused();
        }
    }
    
    /// <summary>
    /// Resting state after loading: entering it is the only place isInitialized becomes true, and
    /// it listens to input only while it is the active state.
    /// </summary>
    public class IdleState : LgFsmState
    {
        protected SwPersistentFsm mainFsm;
        protected bool checkBalanceFlag = false;
        
        public IdleState(LgFsm parent) : base(parent)
        {
            mainFsm = parent as SwPersistentFsm;
        }

        public override void EnterState()
        {
            mainFsm.isInitialized = true;
            // Paired with the removal in ExitState so input callbacks stop once the state is left.
            LgInputManager.onlyInstance.AddListener(this);
        }
        
        public override void DoUpdate()
        {
            
        }

        public override void ExitState()
        {
            LgInputManager.onlyInstance.RemoveListener(this);
        }

        public override void OnApplicationResumed()
        {
            LgDynamicMusicHelper.ApplySettings(LgDynamicMusicHelper.LastSettingsApplied);
        }

        public override void OnApplicationPaused()
        {
        }

        public override void OnApplicationQuit()
        {
        }
        
        /// <summary>
        /// Returns false for every click; the state registers for input but acts on none of it.
        /// </summary>
        public override bool DoClick(Vector2 screenPos)
        {
            return false;
        }
    }
	
    /// <summary>
    /// Builds a text snapshot only when both settings and player exist, otherwise returning the
    /// fixed text Context is null. Each hash is JSON-encoded and then Base64-encoded, giving
    /// Settings: X&lt;br/&gt;Player2: Y for save slot 2, where X and Y are the encoded hashes.
    /// </summary>
    private static string GetGameContext()
    {
        string context = string.Empty;

        if (SwGameInstance.settings != null && SwGameInstance.player != null)
        {
            context += "Settings: ";
            context += SimpleNode.EncodeTo64(JSON.JsonEncode(SwGameInstance.settings.hash)) + "<br/>";
            context += "Player" + SwGameInstance.playerSaveSlot + ": ";
            context += SimpleNode.EncodeTo64(JSON.JsonEncode(SwGameInstance.player.hash));
        }
        else
        {
            context = "Context is null";
        }


        return context;
    }
    
    /********************
    
        Listener Callbacks
    
    ********************/
    #region Listener Callbacks

    public void ReturnedFromWeb()
    {
    }
    /// <summary>
    /// The event is tracked before the 3-diamond award, so its attributes are read before
    /// UpdateCurrency runs; settings rather than the player are saved, and TrackGameEvent reads
    /// diamonds from settings.Diamonds.
    /// </summary>
    public void RatingComplete()
    {
        TrackGameEvent("RatedApp");

        SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, 3, false);
        SwGameInstance.SaveSettings();
    }

    public void MailComposerComplete()
    {
    }

    public void SMSComposerComplete()
    {
    }

    /// <summary>
    /// Only success triggers push registration; a failed init does nothing further here.
    /// </summary>
    public void InitResult(bool bSuccess)
    {
        if (bSuccess)
        {
            //registers for push notifications on the Parse server
            LgParseManager.GetApi().RegisterForPushNotifications();
        }
    }

    public void LoginResult(bool bSuccess, string error)
    {
    }

    public void CreateAccountResult(bool bSuccess, string error)
    {
    }

    public void CreateClassOnServerResult(bool bSuccess, string error)
    {
    }

    public void GetClassFromServerResult(bool bSuccess, string error)
    {
    }


    public void PushRegisterResult(bool bSuccess)
    {
    }

    public void PostMessageResult(bool bSuccess)
    {
    }

    public void AdFinished()
    {
    }

    /// <summary>
    /// Reward names are matched exactly and case-sensitively; an unmatched name changes no currency
    /// but the player is still saved. On failure the alert appears only when the Etcetera API
    /// reports it is available, otherwise the warning above is the only trace.
    /// </summary>
    public void V4VCFinished(bool success, string name, int amount)
    {
        LgBaseClass.DebugLogWarning("V4VCFinished with success : " + success + " name : " + name + " amount : " + amount);
        if (success)
        {
            if (name == "Gold")
            {
                SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, amount, false);
            }
            else if (name == "Diamonds")
            {
                SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, amount, false);
            }
            else if (name == "Souls")
            {
                SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Souls, amount, false);
            }
            SwGameInstance.SavePlayer();
        }
        else if(LgEtceteraWrapper.GetApi().IsAvailable())
        {
            LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error", "There was an issue communicating with our server. Please report this as a bug.", "Ok");
        }
    }

    /// <summary>
    /// Called in response to UpdateCurrentBalance. LgParamsArray contains keys defined by the
    /// Server.
    /// </summary>
    /// <param name="currencies">Brings in json of currenices and their amounts.</param>
    public void CurrentBalance(LgParamsArray currencies)
    {
        //Update settings
        int diamonds = currencies.GetParamInt("diamonds", 0);
        // Each currency is read under a lowercase key and, when that gives 0 (missing or zero),
        // under the capitalised key; e.g. a balance of {Gold: 500} yields gold 500 on the second
        // lookup.
        if (diamonds == 0) { diamonds = currencies.GetParamInt("Diamonds", 0); }
        int gold = currencies.GetParamInt("gold", 0);
        if (gold == 0) { gold = currencies.GetParamInt("Gold", 0); }
        int souls = currencies.GetParamInt("souls", 0);
        if (souls == 0) { souls = currencies.GetParamInt("Souls", 0); }

        // Any non-zero amount is applied, negative ones included. Diamonds are applied without
        // loading a player, while gold and souls first initialise the player from
        // settings.LastPlayedSlot if needed; TrackGameEvent reads gold and souls from the player
        // and diamonds from settings.
        if (diamonds != 0)
        {
            SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Diamonds, diamonds, false);
        }
        if (gold != 0)
        {
            if (!SwGameInstance.IsPlayerInitialized()) SwGameInstance.InitPlayer(SwGameInstance.settings.LastPlayedSlot);
            SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, gold, false);
        }
        if (souls != 0)
        {
            if (!SwGameInstance.IsPlayerInitialized()) SwGameInstance.InitPlayer(SwGameInstance.settings.LastPlayedSlot);
            SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Souls, souls, false);
        }

        //Increment W3iOffers completed
        if (diamonds != 0 || gold != 0 || souls != 0 )
        {
            // Counts one offer per call that carried any non-zero amount, however many currencies
            // it held; e.g. 50 diamonds and 200 gold in one balance count as one.
            SwGameInstance.settings.W3iOffersCompleted++;

            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("DiamondsGained", diamonds);
            data.Add("GoldGained", gold);
            data.Add("SoulsGained", souls);

            TrackGameEvent("W3iOfferRedeemed", data);
            // Saved as V4VCFinished saves: the offer wall does not pay a balance twice.
            if (SwGameInstance.IsPlayerInitialized()) SwGameInstance.SavePlayer(); else SwGameInstance.SaveSettings();
        }
    }

    /// <summary>
    /// Determines player's current tier based on current currency amount.
    /// </summary>
    /// <param name="playersCurrency"></param>
    /// <param name="minReportable"></param>
    /// <param name="likelyMaximum"></param>
    /// <param name="tierCount"></param>
    /// <returns></returns>
    public static string CurrencyTier(int playersCurrency, int minReportable, int likelyMaximum, int tierCount = 10)
    {
        // tiers starts as 0 then minReportable; boundaries are appended until the last one is at
        // or above playersCurrency, so the amount always lies between the final two entries.
        List<int> tiers = new List<int>();

        tiers.Add(0);
        tiers.Add(minReportable);

        int tierCounter = 1;

        while (playersCurrency > tiers[tiers.Count - 1])
        {
            // This eases from minReportable toward likelyMaximum as tierCounter/tierCount goes
            // from 0 toward 1, and keeps growing past likelyMaximum after that (unclamped), so an
            // amount above the maximum still finds a boundary at or above it.
            int valueToGreatest5 = (int)LgMath.InterpOnType(InterpType.EaseInExpo, minReportable, likelyMaximum, (float)tierCounter / (float)tierCount, false);
            // Rounds down to a multiple of 5 times ten to the power one below the value's
            // magnitude: 1234 has magnitude 3 and step 500, giving 1000; 87 has magnitude 1 and
            // step 5, giving 85.
            int magnitude = Mathf.FloorToInt(Mathf.Log10(valueToGreatest5));
            float roundingStep = 5 * Mathf.Pow(10, magnitude - 1);
            valueToGreatest5 = (int)(Mathf.FloorToInt(valueToGreatest5 / roundingStep) * roundingStep);

            // A rounded value that is not above the last boundary is dropped while tierCounter
            // still advances, keeping tiers strictly increasing.
            if (valueToGreatest5 > tiers[tiers.Count - 1])
            {
                tiers.Add(valueToGreatest5);
            }

            tierCounter++;
        }

        string tierString = string.Empty;

        // Amounts at or below minReportable never enter the loop and get Tier 0. Otherwise the
        // label names the boundary just below the final one: with tiers 0, 5, 10, 25 and 20 souls,
        // the loop stops at 25 and the result is Tier 2: > 10, while exactly 10 would stop at 10
        // and give Tier 1: > 5.
        if (playersCurrency <= minReportable)
        {
            tierString = "Tier 0: <= " + minReportable;
        }
        else
        {
            tierString = "Tier " + (tiers.Count - 2) + ": > " + tiers[tiers.Count - 2];
        }

        return tierString;
    }

    /// <summary>
    /// Handles Full EventTracking (Mixpanel). This should be called
    /// from Game Instance. 
    /// </summary>
    /// <param name="eventType">Event classification to SwGameInstance.TrackingRecords.Events</param>
    /// <param name="data">Optional data attributes to track with event. Include player specific
    /// attributes automatically.</param>
    public static void TrackGameEvent(string eventType, Dictionary<string, object> data = null)
    {
        // When tracking is off, nothing is sent and the caller's data is ignored.
        if (!LgMixpanel.Track_Events)
        {
            LgBaseClass.DebugLogWarning("Mixpanel is turned off by the server script.");
            return;
        }

        Dictionary<string, object> eventData = new Dictionary<string, object>();

        // Player attributes are added only when a player exists, and SwCurrentPlayerSlot only when
        // settings exist too. Raw amounts go through CurrencyTier so each is sent as a bucket
        // label, e.g. 3000 gold against a minimum of 5000 becomes Tier 0: <= 5000.
        if (SwGameInstance.player != null)
        {
            //Sw Player Attributes go here

            eventData.Add("SwPlayerLevel", SwGameInstance.player.CurrentLevel);
            eventData.Add("SwPlayerSouls", CurrencyTier(SwGameInstance.player.Souls, 5, 200, 10));
            eventData.Add("SwPlayerGold", CurrencyTier(SwGameInstance.player.Gold, 5000, 150000, 10));
            eventData.Add("SwPlayerDifficulty", SwGameInstance.player.Difficulty);
            eventData.Add("SwPlayerSpellbook", SwGameInstance.player.EquippedSpellbook);
            eventData.Add("SwPlayerPrize", SwGameInstance.player.CurrentGift);
            eventData.Add("SwPlayerArchers", CurrencyTier(SwGameInstance.player.Archers, 4, 30, 6));
            eventData.Add("SwPlayerNecro", SwGameInstance.player.Wizard);

            // Each attribute has its own minimum, likely maximum and tier count, so the buckets
            // are not comparable across currencies; lifetime gold is split into 20 tiers.
            eventData.Add("SwPlayerLifetimeGold", CurrencyTier(SwGameInstance.player.TotalGoldGained, 15000, 350000, 20));
            eventData.Add("SwPlayerLifetimeSouls", CurrencyTier(SwGameInstance.player.TotalSoulsGained, 10, 7500, 10));
            
            //Player progression
            eventData.Add("SwPlayerUnlock:WallHealth", SwGameInstance.player.WallHealthLevel);
            eventData.Add("SwPlayerUnlock:WallAutoDefense", SwGameInstance.player.WallAutoDefenseUnlocked);

            eventData.Add("SwPlayerUnlock:SoulPitDepth", SwGameInstance.player.SoulpitDepthLevel);
            eventData.Add("SwPlayerUnlock:SoulPitWidth", SwGameInstance.player.SoulpitWidthLevel);
            eventData.Add("SwPlayerUnlock:SoulPitPH", SwGameInstance.player.SoulpitPhUnlocked);

            eventData.Add("SwPlayerUnlock:LabSoulBomb", SwGameInstance.player.LabSoulbombLevel);
            eventData.Add("SwPlayerUnlock:LabGhouGlue", SwGameInstance.player.LabGhouglueLevel);
            eventData.Add("SwPlayerUnlock:LabSoulStorm", SwGameInstance.player.LabSoulstormUnlocked);

            eventData.Add("SwPlayerUnlock:BoneyardBunkBeds", SwGameInstance.player.BoneyardBunkbedsLevel);
            eventData.Add("SwPlayerUnlock:BoneyardDrawspeed", SwGameInstance.player.BoneyardDrawspeedLevel);
            eventData.Add("SwPlayerUnlock:BoneyardFireArrows", SwGameInstance.player.BoneyardFlamingArrowsUnlocked);
            eventData.Add("SwPlayerUnlock:BoneyardPuke", SwGameInstance.player.BoneyardPukeUnlocked);

            eventData.Add("SwPlayerUnlock:NecroHealth", SwGameInstance.player.NecroHealthLevel);
            eventData.Add("SwPlayerUnlock:NecroIntelligence", SwGameInstance.player.NecroIntelligenceLevel);
            eventData.Add("SwPlayerUnlock:NecroWillpower", SwGameInstance.player.NecroWillpowerLevel);

            eventData.Add("SwPlayerUnlock:GiantBackStrength", SwGameInstance.player.GiantBackStrengthLevel);
            eventData.Add("SwPlayerUnlock:GiantArmStrength", SwGameInstance.player.GiantArmStrengthLevel);
            eventData.Add("SwPlayerUnlock:GiantShaleHail", SwGameInstance.player.GiantShaleHailUnlocked);

            if (SwGameInstance.settings != null)
            {
                eventData.Add("SwCurrentPlayerSlot", SwGameInstance.settings.LastPlayedSlot);
            }
        }

        // Settings attributes do not depend on the player, so an event fired before a player is
        // loaded still carries diamond tiers and the launch, store and offer counters.
        if (SwGameInstance.settings != null)
        {
            eventData.Add("SwDiamonds", CurrencyTier(SwGameInstance.settings.Diamonds, 10, 1200, 10));
            eventData.Add("SwLifetimeDiamonds", CurrencyTier(SwGameInstance.settings.TotalDiamondsGained, 10, 3600, 10));

            eventData.Add("SwSettingsUnlock:GiantCliff", SwGameInstance.settings.GiantCliffUnlocked);
            eventData.Add("SwSettingsUnlock:BookOfIce", SwGameInstance.settings.BookOfIceUnlocked);
            eventData.Add("SwSettingsUnlock:BookOfThunder", SwGameInstance.settings.BookOfThunderUnlocked);
            eventData.Add("SwSettingsUnlock:BookOfWind", SwGameInstance.settings.BookOfWindUnlocked);

            eventData.Add("SwGameLaunches", SwGameInstance.settings.GameLaunchCount);
            eventData.Add("SwHighestLevelReached", SwGameInstance.settings.HighestLevelReached);

            eventData.Add("SwStoreVisits", SwGameInstance.settings.StoreVisits);
            eventData.Add("SwPurchasesMade", SwGameInstance.settings.PurchasesMade);
            eventData.Add("SwW3iOffersCompleted", SwGameInstance.settings.W3iOffersCompleted);
        }

        // Caller entries are merged with Dictionary.Add, so their keys must differ from the
        // built-in attribute names such as SwPlayerLevel, and values must be non-null for the
        // ToString in the debug text; the debug line is logged only when data is given.
        if (data != null)
        {
            string debugAdditions = "(";
            foreach (KeyValuePair<string, object> kvp in data)
            {
                eventData.Add(kvp.Key, kvp.Value);
                debugAdditions += kvp.Key + "=" + kvp.Value.ToString() + ",";
            }

            debugAdditions += ")";

            LgBaseClass.DebugLog("Tracking event: " + eventType + debugAdditions);
        }

        // Sent even when neither player nor settings exist, carrying only the caller's data.
        LgMixpanel.TrackEventWithProperties(eventType, eventData);
    }

    #endregion
}

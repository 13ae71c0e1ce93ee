/*
 * Runs the game's long-lived startup and session state machine, and gives static access to the
 * configuration data it loads. Start enters LoadState, which sets up music and third-party SDKs
 * and, once no level is loading, hands over to GetParseClassesState. That state waits for the
 * online manager, takes serialized data from the server or a local file, and on exit builds the
 * named data objects that the static getters return. IdleState then sets up player instance data,
 * logs the launch, starts the user FSM, syncs once, and saves on pause and quit. The static
 * currency and tracking helpers all read or write the shared DmInstanceData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.ExternalIntegration;
using EvbeNia.Brariren;
using EvbeNia.UI;
using EvbeNia.DataManagement;
using EvbeNia.Parse;

// We use this base class for any global game object or game object that will live throughout the
// duration of the game.  It will NOT be destroyed when loading levels.
public abstract class DmPersistentFsm : LgPersistentFsm
{
    protected const string W3iAdvertiserURL = "http://api.w3i.com/PublicServices/MobileTrackingApiRestV1.svc/AppWasRunV2/Put";
    private static DmPersistentFsm onlyInstance = null;
    /// <summary>
    /// Each getter reads a field of the single instance. The fields stay null until
    /// GetParseClassesState.ExitState fills them. If no instance has been constructed, onlyInstance
    /// is null and the call throws a NullReferenceException.
    /// </summary>
    public static DmDownloadAssetsData GetPanelAssetData() { return onlyInstance.PanelAssetData; }
    public static DmStoreOffersData GetStoreOffersData() { return onlyInstance.StoreOffersData; }
    public static DmBrarirenAdvertData GetBrarirenAdvertData() { return onlyInstance.BrarirenAdvertData; }
    public static DmIncentedOffersData GetIncentedOffersData() { return onlyInstance.IncentedOffersData; }
    public static DmUserFlagsData GetUserFlagsData() { return onlyInstance.UserFlagsData; }
    public static LgParseGameParamsData GetGameParams() { return onlyInstance.GameParams; }
    public static DmCardsData GetCardsParams() { return onlyInstance.CardsData; }
    public static DmCardUnlockablesData GetCardsUnlockablesParams() { return onlyInstance.CardUnlockablesData; }
    private static void IncreaseCredits(int amount)
    {
        // Credits are added to StarsLocalUnreported, not to Stars. So the PlayerCredits value that
        // TrackEvent reports does not change here.
        DmInstanceData.data.StarsLocalUnreported += amount;
    }

    #region States

    /// <summary>
    /// Load state - This state is for custom things that need to be run outside of the constructor, basically stuff that doesn't require staying in another or holding up InitState
    /// </summary>
    public class LoadState : LgFsmState
    {
        protected DmPersistentFsm mainFsm;

        public LoadState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmPersistentFsm)parent;
        }

        public override void DoUpdate()
        {
            // Waits every frame until no level load is in progress before moving on to fetching
            // the serialized data.
            if(LgCore.IsLoadingLevel() == false)
                mainFsm.SwapState(mainFsm.getParseClassesState);
        }

        public override void EnterState()
        {
            // Create our music FSM, must be after LgCore has been initialized because it uses it.

            DmPersistentMusicFsm dmPersistentMusicFsm = new DmPersistentMusicFsm();
            dmPersistentMusicFsm.Start();

            // Play some menu music by default.

            LgDynamicMusicHelper.ApplySettings("MenuMusic");

            //Setup Mixpanel

            LgMixpanel.Init(LgCore.EngineParams.MixPanelAppId);

            //Setup W3i

            var W3iPublisherManagerParams = new LgW3iPublisherManagerParams();

            W3iPublisherManagerParams.AppName = LgCore.EngineParams.W3iPublisherDisplayName;
            W3iPublisherManagerParams.AppId = LgCore.EngineParams.W3iPublisherAppId;
            W3iPublisherManagerParams.AppPackageName = LgCore.EngineParams.W3iPublisherPackageName;
            W3iPublisherManagerParams.PublisherId = LgCore.EngineParams.W3iPublisherId;

            LgW3iPublisherManager.GetApi().Init(W3iPublisherManagerParams);

            //Setup AdColony

            var adColonyManagerParams = new LgAdColonyManagerParams();

            adColonyManagerParams.AppId = LgCore.EngineParams.AdColonyAppId;
            // Both ad zones are registered in one Init call, so each zone the game shows must be
            // listed here.
            adColonyManagerParams.ZoneIds = new string[] { DmStaticData.INCENTIVE_SCREEN_AD_ID, DmStaticData.SPLASH_SCREEN_AD_ID};

            LgAdColonyManager.GetApi().Init(adColonyManagerParams);
            
            //Setup Etcetera Wrapper

            var etceteraManagerParams = new LgEtceteraManagerParams();

            LgEtceteraWrapper.GetApi().Init(etceteraManagerParams);

            //Setup Parse Manager for getting Serializations

            var parseManagerParams = new LgParseManagerParams();

            parseManagerParams.AppId = "YOUR_PARSE_APP_ID";
            parseManagerParams.ClientKey = "YOUR_PARSE_CLIENT_KEY";
            parseManagerParams.RestApiKey = "YOUR_PARSE_REST_API_KEY";
            parseManagerParams.MasterKey = "YOUR_PARSE_MASTER_KEY";
            parseManagerParams.FacebookAppId = LgCore.EngineParams.FacebookAppId;
            parseManagerParams.FacebookPermissions = new string[] { "email" };
            // Two push channel names joined by "###": the game version and the Mixpanel
            // week-of-year segment. Mixpanel is initialized a few lines earlier, before this
            // segment is read.
            parseManagerParams.PushChannels = "version" + LgCore.EngineParams.GameVersion + "###" + "segmentWeekOfYear" + LgMixpanel.GetSegmentWeekOfYear();
            
            LgParseManager.GetApi().Init(parseManagerParams);
        }

        public override void ExitState()
        {
            // Sets the default button click sound once loading is over, before any menu is shown.
            LgiGUIManager.SetButtonClickSound("panelmenu_click");

            // This is a one-time migration: a runtime-variable tree stored under the PlayerPrefs
            // key is loaded, saved through LgRuntimeVars, and then the key is deleted. Later
            // launches find an empty string and skip the block.
            var serialization = PlayerPrefs.GetString("LgRuntimeVarsSerial", String.Empty);
            if (serialization.Length > 0)
            {
                LgRuntimeVars.LoadRuntimeTree(serialization);
                LgRuntimeVars.SaveRuntimeTree();
                PlayerPrefs.DeleteKey("LgRuntimeVarsSerial");
            }
        }
    }

    /// <summary>
    /// This grabs Parse classes that will be used again and again from the Global class but only on launch.  That way they don't keep getting called.
    /// </summary>
    public class GetParseClassesState : LgFsmState
    {
        protected DmPersistentFsm mainFsm;
        private bool initializedParseDataFromServer = false;
        private float timeOut = 0;
        private bool bMadeRequest = false;

        public GetParseClassesState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmPersistentFsm)parent;
        }

        public override void DoUpdate()
        {
            // Nothing happens while an online request is still pending, so the choice between
            // server data and local data waits for that answer.
            if(LgOnlineManager.IsWaitingResponse() == false)
            {
                string parseData = string.Empty;
                bool storedLocally = false;

                // When online, the server's "SerializedData" custom parameter is used. If it is
                // empty, or the device is offline, the local file is read instead, and
                // storedLocally records which source was used.
                if(LgOnlineManager.IsOnline())
                {
                    parseData = LgOnlineManager.GetCustomParam("SerializedData");

                    if(String.IsNullOrEmpty(parseData))
                    {
                        parseData = LgParseSerializedClassData.ReadParseData64FromFile("SerializedData");
                        storedLocally = true;
                    }
                }
                else
                {
                    parseData = LgParseSerializedClassData.ReadParseData64FromFile("SerializedData");
                    storedLocally = true;
                }

                // Only an assert: empty data still goes on to InitFromString64 below.
                LgDebug.DebugAssert(String.IsNullOrEmpty(parseData) == false, "Serialized data is somehow empty");
                // The last argument passes along whether Mixpanel detected a version upgrade on
                // this launch.
                mainFsm.SerializedParseData.InitFromString64(parseData, storedLocally, true, LgMixpanel.DidJustUpgradeVersion);
                // The swap to idle takes place in the same frame the data is read, so this state
                // lasts until the online response arrives.
                SwapState(mainFsm.idleState);
            }
        }

        public override void EnterState()
        {
            // These fields are reset on every entry, so re-entering the state starts from a clean
            // state.
            timeOut = 0;
            initializedParseDataFromServer = false;
            bMadeRequest = false;

            string serializedClassName = "SerializedClassData";
            serializedClassName += DmStaticArgs.PRODUCT_NAME;
            LgDebug.DebugLogWarning("SerializedClassName : " + serializedClassName);
            // A new container is created on each entry. Its class name is "SerializedClassData"
            // followed by the product name, so each product reads its own serialized class.
            mainFsm.SerializedParseData = new LgParseSerializedClassData(serializedClassName);
        }

        public override void ExitState()
        {
            // Each data object gets its content from the container by the same name as the object,
            // plus the game version. The panel and card names come from dmParams, so they depend
            // on the static names set before construction. Every getter on the outer class returns
            // one of the objects built here.
            mainFsm.PanelAssetData = new DmDownloadAssetsData(mainFsm.dmParams.PanelParamsName);
            mainFsm.PanelAssetData.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64(mainFsm.dmParams.PanelParamsName, LgCore.EngineParams.GameVersion), false, false);

            mainFsm.CardsData = new DmCardsData(mainFsm.dmParams.CardsParamsName);
            mainFsm.CardsData.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64(mainFsm.dmParams.CardsParamsName, LgCore.EngineParams.GameVersion), false, false);

            mainFsm.StoreOffersData = new DmStoreOffersData("InAppOffers");
            mainFsm.StoreOffersData.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64("InAppOffers", LgCore.EngineParams.GameVersion), false, false);

            mainFsm.BrarirenAdvertData = new DmBrarirenAdvertData("BrarirenAdvert");
            mainFsm.BrarirenAdvertData.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64("BrarirenAdvert", LgCore.EngineParams.GameVersion), false, false);

            mainFsm.IncentedOffersData = new DmIncentedOffersData("IncentedOffers");
            mainFsm.IncentedOffersData.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64("IncentedOffers", LgCore.EngineParams.GameVersion), false, false);

            mainFsm.UserFlagsData = new DmUserFlagsData("BrarirenUserFlags");
            mainFsm.UserFlagsData.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64("BrarirenUserFlags", LgCore.EngineParams.GameVersion), false, false);

            mainFsm.GameParams = new LgParseGameParamsData("DmGameParams");
            mainFsm.GameParams.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64("DmGameParams", LgCore.EngineParams.GameVersion), false, false);

            mainFsm.CardUnlockablesData = new DmCardUnlockablesData("DmCardUnlockables");
            mainFsm.CardUnlockablesData.InitFromString64(mainFsm.SerializedParseData.GetSerializedClass64("DmCardUnlockables", LgCore.EngineParams.GameVersion), false, false);
        }
    }

    /// <summary>
    /// Idle state - This will allow the FSM to stay open for events that need to be responded to such as registering for a notification strictly for the game and not a level.
    /// </summary>
    public class IdleState : LgFsmState
    {
        protected DmPersistentFsm mainFsm;
        protected bool checkBalanceFlag;
        bool bDoOneSynch = false;

        public IdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmPersistentFsm)parent;
        }

        public override void DoUpdate()
        {
            // bDoOneSynch is set only in EnterState and cleared before Synch is called. So exactly
            // one sync is requested per entry, as soon as the user FSM reports ready.
            if(bDoOneSynch && DmParseUserFsm.IsReady())
            {
                bDoOneSynch = false;

                DmParseUserFsm.onlyInstance.Synch(SynchResult);
            }
        }

        public override void EnterState()
        {
            bDoOneSynch = true;

            // Instance data must be initialized before the launch counter and the user flag below
            // touch DmInstanceData.data.
            DmInstanceData.Init();
            // This counter in DmInstanceData goes up on each entry into idle. It is separate from
            // the PlayerPrefs "NumberOfLaunches" counter that OnApplicationResumed increments.
            ++DmInstanceData.data.NumberOfLaunches;

            // track that game is loaded
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("NumberOfLaunches", DmInstanceData.data.NumberOfLaunches);
            TrackEvent("FinishedLoadingGame", data);

            // The flag name is looked up in game params under the product name followed by
            // "FreeCardFlag", and the user flag with that name is set to true on every launch.
            DmInstanceData.data.SetUserFlag(LgParseGameParamsData.GetStringValue(DmStaticArgs.PRODUCT_NAME+"FreeCardFlag"), true);

            //start up user fsm
            var dmParseUserFsm = new DmParseUserFsm();
            dmParseUserFsm.Start();
            
            // IsInitialized only returns true from this point on, after instance data exists and
            // the user FSM has started.
            mainFsm.isInitialized = true;
        }

        public override void ExitState()
        {
        }

        public override void OnApplicationPaused()
        {
            // Pausing saves instance data without forcing PlayerPrefs to disk. Quitting, below,
            // forces the disk write.
            DmPersistentFsm.Save();
        }

        public override void OnApplicationQuit()
        {
            DmPersistentFsm.Save(true);
        }

        public override void OnApplicationResumed()
        {
            // The stored value is a UTC day of year, not a count of days. For example, if it is 40
            // and today is day 45, DaysSinceLastLaunch is 5. If nothing is stored yet, the value
            // is 0, and the property equals today's day of year.
            int daysSinceLastLaunch = PlayerPrefs.GetInt("LastDayLaunched", 0);
            // Only the first resume on a new UTC day, with Mixpanel enabled, is logged. If
            // UseMixpanel is false, neither PlayerPrefs value is updated.
            if (DateTime.UtcNow.DayOfYear != daysSinceLastLaunch && LgCore.EngineParams.UseMixpanel)
            {
                Dictionary<string, object> props = new Dictionary<string, object>();
                props.Add("DaysSinceLastLaunch", DateTime.UtcNow.DayOfYear - daysSinceLastLaunch);
                int numLaunches = PlayerPrefs.GetInt("NumberOfLaunches", 0);
                PlayerPrefs.SetInt("NumberOfLaunches", ++numLaunches);
                props.Add("NumberOfLaunches", numLaunches);
                props.Add("Resumed", "Yes");
                LgMixpanel.TrackEventWithProperties("AppLaunched", props);
                PlayerPrefs.SetInt("LastDayLaunched", DateTime.UtcNow.DayOfYear);
            }
        }

        public void SynchResult(bool bSuccess, string error, object result)
        {
            LgDebug.DebugLogWarning("Synch account with parse result: " + bSuccess);
        }
    }

    #endregion //States

    #region Internal Class Structures
    /// <summary>
    /// Holds the default serialized data and the names under which the panel and card data are
    /// stored.
    /// </summary>
    public class DmParams 
    {
        public string DefaultParseData64;
        public string PanelParamsName;
        public string CardsParamsName;
        public DmParams(string defParse, string panelParamsName, string cardsParamsName)
        {
            DefaultParseData64 = defParse;
            PanelParamsName = panelParamsName;
            CardsParamsName = cardsParamsName;
        }
    };

    #endregion //Structures

    #region Variables

    public static bool offerWallAvailable = false;
    public static bool w3iPublisherSdkReady = false;
    protected bool sendToW3iAdvertiserFlag = false; // when set to true, changelevel will do it

    private LoadState loadState;
    protected IdleState idleState;
    private GetParseClassesState getParseClassesState;

    LgParseSerializedClassData SerializedParseData;

    protected DmPersistentFsm.DmParams dmParams;

    private DmDownloadAssetsData PanelAssetData;
    private DmStoreOffersData StoreOffersData;
    private DmBrarirenAdvertData BrarirenAdvertData;
    private DmIncentedOffersData IncentedOffersData;
    private DmUserFlagsData UserFlagsData;

    LgParseGameParamsData GameParams;
    private DmCardsData CardsData;
    DmCardUnlockablesData CardUnlockablesData;

    private bool isInitialized;

    GameObject persistantMusicObj;

    private DmPopupDialogueFsm popupFsm;

    /// <summary>
    /// These must be set before the constructor runs, because the constructor copies them into
    /// dmParams. Later changes do not reach dmParams.
    /// </summary>
    public static string PanelParamsName;
    public static string CardsParamsName;

    #endregion //Variables

    #region Public Methods

    /// <summary>
    /// Default constructor
    /// </summary>
    public DmPersistentFsm() : base("DmPersistentFsm")
    {
        // The static getters and helpers all go through onlyInstance, so they assume a single
        // instance.
        LgDebug.DebugAssert(onlyInstance == null, "Can't create multiple DmPersistentFsm");
        onlyInstance = this;
        isInitialized = false;

        // Registers five named music presets, each giving volumes for the MenuMusic and
        // ChapterMusic tracks. For example, "ChapterMusic0.7" silences the menu track and plays
        // the chapter track at 0.7. LoadState applies "MenuMusic" at startup.
        LgDynamicMusicHelper.AddSettings("MenuMusic", new[] { new LgDynamicMusicHelper.TrackSetting("MenuMusic", 0.7f, true), new LgDynamicMusicHelper.TrackSetting("ChapterMusic", 0.0f, true) });
        LgDynamicMusicHelper.AddSettings("MusicOff", new[] { new LgDynamicMusicHelper.TrackSetting("MenuMusic", 0.0f, true), new LgDynamicMusicHelper.TrackSetting("ChapterMusic", 0.0f, true) });
        LgDynamicMusicHelper.AddSettings("ChapterMusic0.5", new[] { new LgDynamicMusicHelper.TrackSetting("MenuMusic", 0.0f, true), new LgDynamicMusicHelper.TrackSetting("ChapterMusic", 0.5f, true) });
        LgDynamicMusicHelper.AddSettings("ChapterMusic0.7", new[] { new LgDynamicMusicHelper.TrackSetting("MenuMusic", 0.0f, true), new LgDynamicMusicHelper.TrackSetting("ChapterMusic", 0.7f, true) });
        LgDynamicMusicHelper.AddSettings("ChapterMusic1.0", new[] { new LgDynamicMusicHelper.TrackSetting("MenuMusic", 0.0f, true), new LgDynamicMusicHelper.TrackSetting("ChapterMusic", 1.0f, true) });

        // Setup the states.

        loadState = new LoadState(this);
        idleState = new IdleState(this);
        getParseClassesState = new GetParseClassesState(this);
        // The popup FSM is started here, in the constructor, so popups such as those from
        // EarnedCurrency work before the main FSM has been started.
        popupFsm = new DmPopupDialogueFsm("PopupFsm");
        popupFsm.Start();

        LgDebug.DebugAssert(!String.IsNullOrEmpty(PanelParamsName) && !String.IsNullOrEmpty(CardsParamsName), "Set these from your core loader when you init engine params!");
        // The constructor gives DmStaticArgs.DefaultParseData64 together with the current static
        // names.
        dmParams = new DmParams(DmStaticArgs.DefaultParseData64, PanelParamsName, CardsParamsName);
    }

    public override bool IsInitialized()
    {
        return isInitialized;
    }

    public override void Start()
    {
        LgDebug.DebugAssert(dmParams != null, "You must provide dmParams in the subclass constructor!");

        // The base class must start before the first state swap. Entering loadState then begins
        // the chain load, then fetch serialized data, then idle.
        base.Start();

        SwapState(loadState);
    }

    public static void Save(bool bForceToDevice = false)
    {
        // DmInstanceData.Save runs every time. PlayerPrefs.Save, which writes to disk right away,
        // runs only when bForceToDevice is true.
        DmInstanceData.Save();
        if (bForceToDevice)
        {
            PlayerPrefs.Save();
        }
    }
    public override void DoOnApplicationLoadScene()
    {
        // The null check covers scene loads that happen before IdleState has initialized
        // DmInstanceData. The flag is cleared before saving, so each pending change is saved once
        // per scene load.
        if (DmInstanceData.data != null && DmInstanceData.data.NeedToSave)
        {
            DmInstanceData.data.NeedToSave = false;
            DmPersistentFsm.Save(false);
        }
    }

    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

  // Every bundle in DmStaticArgs.bundles is unloaded with Unload(true), which in Unity also
  // destroys objects already loaded from that bundle.
  foreach (var bundle in DmStaticArgs.bundles)
  {
      LgDebug.DebugLogWarning("Unloading asset bundle : " + bundle.name);
      bundle.Unload(true);
  }

    }

    /// <summary>
    /// Credits earned in play go into TotalCreditsEarned. Purchased credits go through
    /// AwardCurrency instead. In both cases the balance change itself goes through IncreaseCredits.
    /// </summary>
    public static void EarnedCurrency(int amount, bool display = true)
    {
        // Track this event.

        DmInstanceData.data.TotalCreditsEarned += amount;

        // Display a message.
        if (display)
        {
            // The null arguments leave the popup with only the single "Ok" button.
            DmPopupDialogueFsm.DisplayPopup("Success",
                                     "You received " + amount + " credits!",
                                     "Ok", null, null, DmPopupSize.Small);
        }
        IncreaseCredits(amount);
    }

    /// <summary>
    /// Looks up the store offer by its object id in the loaded store data, so store data must
    /// already be loaded. Its Quantity is added both to the purchase total and to the credits.
    /// </summary>
    public static void AwardCurrency(string objectId, bool display = true)
    {
        // Find the credits from the server.

        DmOffersParams param = GetStoreOffersData().GetByIdAs<DmOffersParams>(objectId);

        // Track this event.
        string message = "You received " + param.Quantity + " of " + param.Currency;

        DmInstanceData.data.TotalCreditsPurchased += param.Quantity;

        // Display a message.
        if (display)
        {
            DmPopupDialogueFsm.DisplayPopup("Success", message, "Ok", null, null, DmPopupSize.Small);
        }

        IncreaseCredits(param.Quantity);
    }

    public static void TrackEvent(string eventName, Dictionary<string, object> data = null)
    {
        // When tracking is off, the method returns at once and DmInstanceData is not read.
        if (LgMixpanel.Track_Events == false)
        {
            return;
        }

        // Every event carries the player's current earned, purchased and held credits.
        Dictionary<string, object> eventData = new Dictionary<string, object>() 
        {
            { "TotalCreditsEarned", DmInstanceData.data.TotalCreditsEarned },
            { "TotalCreditsPurchase", DmInstanceData.data.TotalCreditsPurchased },
            { "PlayerCredits", DmInstanceData.data.Stars }
        };

        if (data != null)
        {
            foreach (KeyValuePair<string, object> pair in data)
            {
                // Dictionary.Add throws an ArgumentException on a duplicate key. So caller data
                // must not reuse any of the three standard keys above.
                eventData.Add(pair.Key, pair.Value);
            }
        }

        LgMixpanel.TrackEventWithProperties(eventName, eventData);
    }

    #endregion //Public Methods
}

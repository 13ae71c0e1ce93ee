using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.HelperStates;
using static EvbeNia.LgiGUIAnimationManager;
using EvbeNia.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if (UNITY_5 || UNITY_5_3_OR_NEWER)
using UnityEngine.SceneManagement;
#endif
using EvbeNia.Brariren;
using System;

public class DmSplashScreenFsm : LgFsm
{
    public static DmSplashScreenFsm onlyInstance = null;

    private ServerMessageCheckState serverMessageCheckState;
    private DisplayServerMessageState displayServerMessageState;
    private ParseFbLoginState parseFbLoginState;
    private SynchParseAccountState synchParseAccountState;
    private CheckBrarirenAdvertState checkBrarirenAdvertState;
    private ShowBrarirenAdvertState showBrarirenAdvertState;
	private FinalLoadingState finalLoadingState;

    private DmAdvertParams advertToShow;

    private ArrayList requestData = null;
    private DmDownloadAssetsData assetData = null;

    private iGUIProgressBar loadingIndicator;
    private DmDataArray brarirenAdvertHandler;
    private iGUIElement brarirenAdvertContainer;
    private iGUIImage advertBackground;
    private iGUIImage advertButton;
    private iGUIImage advertContinueButton;
    private DmAssetBundleDownloader assetDownloader;

	public DmSplashScreenFsm() : base ("LgSplashScreenFsm")
	{
		LgBaseClass.DebugAssert(onlyInstance == null, "Can't create multiple ByMainMenuFsm");
		onlyInstance = this;

        LgiGUIManager.Init(false);

        brarirenAdvertContainer = LgiGUIManager.GetElement<iGUIElement>("BrarirenAdvertContainer");
        advertBackground = LgiGUIManager.GetElement<iGUIImage>("AdvertBackground", brarirenAdvertContainer);
        advertButton = LgiGUIManager.GetElement<iGUIImage>("AdvertButton", brarirenAdvertContainer);
        advertContinueButton = LgiGUIManager.GetElement<iGUIImage>("AdvertContinueButton", brarirenAdvertContainer);

        //Add flashing continue button
        var flash = new LgiGUIScaleAnimation(0.6f, LgLoopType.pingpong, LgInterpType.linear, advertButton, null, 1.0f, 0.9f);
        LgiGUIAnimationManager.onlyInstance.AddListener(flash);
        flash = new LgiGUIScaleAnimation(0.6f, LgLoopType.pingpong, LgInterpType.linear, advertContinueButton, null, 1.0f, 0.9f);
        LgiGUIAnimationManager.onlyInstance.AddListener(flash);

		requestData = new ArrayList();
		
		serverMessageCheckState = new ServerMessageCheckState(this);
		displayServerMessageState = new DisplayServerMessageState(this);
		parseFbLoginState = new ParseFbLoginState(this);
		finalLoadingState = new FinalLoadingState(this);
        synchParseAccountState = new SynchParseAccountState(this);
        checkBrarirenAdvertState = new CheckBrarirenAdvertState(this);
        showBrarirenAdvertState = new ShowBrarirenAdvertState(this);

		advertToShow = DmPersistentFsm.GetBrarirenAdvertData().GetAdvert();
		assetData = DmPersistentFsm.GetPanelAssetData();
		InitPanelData();
	}
	
	public override void Destroy()
	{
		onlyInstance = null;
		base.Destroy();
	}

	public override void Start()
	{
		base.Start();
		SwapState(new LgAdditiveLoadState(this, serverMessageCheckState, "MenuMusic"));
	}


	public void LoadingPopupResponse(DmPopupDialogueFsm.PopupReturnValue response)
	{
        DmPersistentFsm.TrackEvent("AssetDownloadFinishedSuccess", null);
		LgBaseClass.DebugLogWarning("LoadingPopupResponse called.");
        DmInstanceData.data.HasLoadedFilesOnce = true;
		SwapState(null);
	}

    public void ContinueToTitle() 
	{
		if (DmPersistentFsm.GetPanelAssetData().GetAssetByBundleType(DmBundleType.ThirdPartyAdvert) == null)
		{
			DmStaticArgs.LoadLevel("TitleScreen", string.Empty, false, false, false);
		}
        else
        {
			DmStaticArgs.LoadLevel(DmPersistentFsm.GetPanelAssetData().GetAssetByBundleType(DmBundleType.ThirdPartyAdvert).BundleId, string.Empty, false, false, false);
        }
    }

    public void InitPanelData()
    {
        Dictionary<string, DmDownloadAssetsHash> assetHashData = assetData.GetBundleIdList();

        if (advertToShow != null)
        {
            requestData.Add(new DmAssetBundleDownloader.RequestData(advertToShow.Scene.url, 0));
        }

        foreach (KeyValuePair<string, DmDownloadAssetsHash> data in assetHashData)
        {
            LgBaseClass.DebugLog("Creating RequestData with : " + data.Value.BundleId);
            requestData.Add(new DmAssetBundleDownloader.RequestData(data.Value.PanelsBundle.url, data.Value.AssetVersion));
        }

        assetDownloader = new DmAssetBundleDownloader(requestData, LoadingPopupResponse);
        assetDownloader.Start();

        DmPersistentFsm.TrackEvent("AssetDownloadStarted", null);
    }

    private class ServerMessageCheckState : LgFsmState
    {
        protected DmSplashScreenFsm mainFsm;

        public ServerMessageCheckState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmSplashScreenFsm)parent;
        }

        public override void DoUpdate()
        {
            if (!LgOnlineManager.IsWaitingResponse())
            {
                if (LgOnlineManager.IsOnline())
                {
                    if (LgOnlineManager.CheckDisplayFlag())
                    {
                        SwapState(mainFsm.displayServerMessageState);
                    }
                    else
                    {
                        SwapState(mainFsm.checkBrarirenAdvertState);
                    }
                }
                else
                {
                    SwapState(mainFsm.checkBrarirenAdvertState);
                }
            }
        }

        public override void EnterState()
        {
            GameObject musicScript = LgBaseClass.FindGameObject("MenuMusic");
            
            // Persist the menu music so that it plays on multiple screens
            UnityEngine.Object.DontDestroyOnLoad(musicScript);

            LgDynamicMusicHelper.ApplySettings("MenuMusic");

            LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
        }

        public override void ExitState()
        {
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
        }
    }

    private class DisplayServerMessageState : LgFsmState
    {
        protected DmSplashScreenFsm mainFsm;

        private string urlString;

        public DisplayServerMessageState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmSplashScreenFsm)parent;
        }

        public override void DoUpdate()
        {
            DmPopupDialogueFsm.PopupReturnValue response = DmPopupDialogueFsm.QueryPopup();

            switch (response)
            {
                case DmPopupDialogueFsm.PopupReturnValue.CancelHit:
                    SetNextState();
                    break;

                case DmPopupDialogueFsm.PopupReturnValue.OkHit:
                    if (LgOnlineManager.GetMessageType() == LgOnlineManager.ServerMessageTypes.SOLICIT)
                    {
                        if (urlString == string.Empty)
                        {
                            SetNextState();
                        }
                        else
                        {
                            Dictionary<string, object> linkToggleParameters = new Dictionary<string, object>();
                            linkToggleParameters.Add("URL Clicked", urlString);
                            Application.OpenURL(urlString);
                            SetNextState();
                        }
                    }
                    else if (LgOnlineManager.GetMessageType() == LgOnlineManager.ServerMessageTypes.HALT)
                    {
                        if (!string.IsNullOrEmpty(urlString))
                        {
                            Dictionary<string, object> linkToggleParameters = new Dictionary<string, object>();
                            linkToggleParameters.Add("URL Clicked", urlString);

                            Application.OpenURL(urlString);
                        }

                        SwapState(null);
                    }
                    else if (LgOnlineManager.GetMessageType() == LgOnlineManager.ServerMessageTypes.NOTICE)
                    {
                        SetNextState();
                    }
                    break;
            }
        }

        public override void EnterState()
        {
            LgBaseClass.DebugLog("EnterState of DisplayServerMessageState in DmSplashScreenFsm");
            urlString = string.Empty;
            switch (LgOnlineManager.GetMessageType())
            {
                case LgOnlineManager.ServerMessageTypes.HALT:
                    string halt_button_text_one = LgOnlineManager.GetButtonOneText();
                    urlString = LgOnlineManager.GetURLString();

                    if (String.IsNullOrEmpty(halt_button_text_one))
                    {
                        urlString = string.Empty;
                        DmPopupDialogueFsm.DisplayPopup(LgOnlineManager.GetMessageTitle(), LgOnlineManager.GetMessageBody());
                        iGUIButton theOkButton = LgiGUIManager.GetElement<iGUIButton>("0-ButtonOne");
                        theOkButton.setEnabled(false);
                    }
                    else
                    {
                        DmPopupDialogueFsm.DisplayPopup(LgOnlineManager.GetMessageTitle(), LgOnlineManager.GetMessageBody(), halt_button_text_one);
                    }
                    break;

                case LgOnlineManager.ServerMessageTypes.NOTICE:
                    DmPopupDialogueFsm.DisplayPopup(LgOnlineManager.GetMessageTitle(), LgOnlineManager.GetMessageBody(), LgOnlineManager.GetButtonOneText());
                    break;

                case LgOnlineManager.ServerMessageTypes.SOLICIT:
                    urlString = LgOnlineManager.GetURLString();
                    DmPopupDialogueFsm.DisplayPopup(LgOnlineManager.GetMessageTitle(), LgOnlineManager.GetMessageBody(), LgOnlineManager.GetButtonOneText(), LgOnlineManager.GetButtonTwoText());
                    break;

                default:
                    LgBaseClass.DebugAssert(false, "Got unknown type for our server message type");
                    break;
            }
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLog("ExitState of DisplayServerMessageState in DmSplashScreenFsm");
        }

        public void SetNextState()
        {
			LgFsmState nextState = mainFsm.checkBrarirenAdvertState;
            SwapState(nextState);
        }
    }

    private class ParseFbLoginState : LgFsmState, ILgParseListener
    {
        protected DmSplashScreenFsm mainFsm;

        private float delay = 0.0f;
        private LgFsmState nextState = null;

        public ParseFbLoginState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (DmSplashScreenFsm)parent;
        }

        public override void DoUpdate()
        {
            //don't run our delay till LoginResult has been called
            if (delay != -1.0f)
            {
                delay += GetDeltaTime();
            }

            //wait a moment to allow for facebook to be ready, then move to state
            if (delay >= 1.0f)
            {
                SwapState(nextState);
            }
        }

        public void LoginResult(bool bSuccess, string error)
        {
            LgBaseClass.DebugLog("Parse facebook LoginResult : " + bSuccess);
            delay = 0.0f;

            if (bSuccess)
            {
				nextState = mainFsm.synchParseAccountState;
            }
            else
            {
				nextState = mainFsm.checkBrarirenAdvertState;
            }
        }

        public void InitResult(bool bSuccess)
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

        public override void EnterState()
        {
            LgBaseClass.DebugLog("EnterState of ParseFbLoginState in DmSplashScreenFsm");
            LgParseManager.onlyInstance.AddListener(this);

            //Set this as -1 to deactivate delay option until we get the result back
            delay = -1.0f;

            LgParseManager.GetApi().LoginFacebookUser();
            if (LgBaseClass.IsEditor())
            {
                Application.OpenURL("http:\\login.example\\FacebookApps\\BrarirenLogin.html");
            }
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLog("ExitState of ParseFbLoginState in DmSplashScreenFsm");
            LgParseManager.onlyInstance.RemoveListener(this);
        }
    }

    private class SynchParseAccountState : LgFsmState
    {
        protected DmSplashScreenFsm mainFsm;

        public SynchParseAccountState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (DmSplashScreenFsm)parent;
        }

        public override void DoUpdate()
        {
        }

        public override void EnterState()
        {
            base.EnterState();
            //make sure parse has access to the network, and is not busy
            if (LgParseManager.GetApi().IsAvailable() && !LgParseManager.GetApi().IsBusy())
            {
                //get the full user information using the connected user id
                LgParseManager.GetApi().GetUser(LgParseManager.GetApi().GetUserId(), GetUserCallback);
            }
            else
            {
				SwapState(mainFsm.checkBrarirenAdvertState);
            }
        }

        public void GetUserCallback(bool bSuccess, string error, object data)
        {
            LgBaseClass.DebugLog("LgParseManager.GetUser returned: " + bSuccess + " with error: " + error);
			SwapState(mainFsm.checkBrarirenAdvertState);
        }
    }

    private class CheckBrarirenAdvertState : LgFsmState
	{
		protected DmSplashScreenFsm mainFsm;

		private float deltaTime = 0.0f;
        private bool loadOnce = false;

		public CheckBrarirenAdvertState(LgFsm parent)
			: base(parent)
		{
			mainFsm = (DmSplashScreenFsm)parent;
		}

        public override void DoUpdate()
        {
			float progress = mainFsm.assetDownloader.GetProgress();
			mainFsm.loadingIndicator.value = progress;

			if (loadOnce)
            {
				if (Application.CanStreamedLevelBeLoaded(mainFsm.advertToShow.AdditiveSceneName))
                {
					LgBaseClass.DebugLogWarning(mainFsm.advertToShow.AdditiveSceneName + " can be loaded");
					loadOnce = false;
					DmStaticArgs.LoadLevel(mainFsm.advertToShow.AdditiveSceneName, mainFsm.advertToShow.AdditiveSceneName, true, false, false);
                }
                else if(progress >= 1.0f || mainFsm.assetDownloader.Bailout()) 
				{
					LgBaseClass.DebugLogWarning(mainFsm.advertToShow.AdditiveSceneName + " cannot be loaded");
					SwapState(mainFsm.finalLoadingState);
				}
					
            }
			else if(!Application.isLoadingLevel)
			{
				SwapState(mainFsm.showBrarirenAdvertState);
			}
        }

        public override void EnterState()
        {
            LgBaseClass.DebugLog("EnterState of CheckBrarirenAdvertState in DmSplashScreenFsm");
			loadOnce = true;

			DmPopupDialogueFsm.DisplayPopupWithProgress("Downloading Assets", "Continue", new Action<DmPopupDialogueFsm.PopupReturnValue>(mainFsm.LoadingPopupResponse), out mainFsm.loadingIndicator);

			//If we ahve no data to load, just continue on to the next phase.
			if(mainFsm.advertToShow == null)
			{
				LgBaseClass.DebugLogWarning("Advert is null, leaving CheckBrarirenAdvertState");
				SwapState(mainFsm.finalLoadingState);
			}
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLog("ExitState of CheckBrarirenAdvertState in DmSplashScreenFsm");
        }
	}

    private class ShowBrarirenAdvertState : LgFsmState
    {
        protected DmSplashScreenFsm mainFsm;

        private float deltaTime = 0.0f;

        public ShowBrarirenAdvertState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (DmSplashScreenFsm)parent;
        }

        public override void DoUpdate()
        {
			float progress = mainFsm.assetDownloader.GetProgress();
			mainFsm.loadingIndicator.value = progress;

            deltaTime += GetDeltaTime();

            if (deltaTime >= 7.0f)
            {
				SwapState(mainFsm.finalLoadingState);
            }
        }

        public override void EnterState()
        {
            LgBaseClass.DebugLog("EnterState of ShowBrarirenAdvertState in DmSplashScreenFsm");

			mainFsm.brarirenAdvertHandler = LgBaseClass.FindGameObject("BrarirenAdvertParent").GetComponent<DmDataArray>();
            mainFsm.advertBackground.image = mainFsm.brarirenAdvertHandler.GetTextureByName(mainFsm.advertToShow.BackgroundImageName);
            mainFsm.advertButton.image = mainFsm.brarirenAdvertHandler.GetTextureByName(mainFsm.advertToShow.ButtonImageName);
            mainFsm.advertContinueButton.image = mainFsm.brarirenAdvertHandler.GetTextureByName(mainFsm.advertToShow.ButtonContinueImageName);

            //install new events
            LgiGUIManager.onlyInstance.InstallClickEventOverride(mainFsm.advertButton, AdvertButtonClickeEvent);
            LgiGUIManager.onlyInstance.InstallClickEventOverride(mainFsm.advertContinueButton, ContinueButtonClickEvent);
		
            float widthScale = LgiGUIManager.GetScreenScaledWidth() / mainFsm.advertBackground.image.width;

            mainFsm.brarirenAdvertContainer.setScale(widthScale);
            mainFsm.brarirenAdvertContainer.setEnabled(true);

            DmPopupDialogueFsm.ForceHidePopup();
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLog("ExitState of ShowBrarirenAdvertState in DmSplashScreenFsm");
            mainFsm.brarirenAdvertContainer.setEnabled(false);
        }

        public void AdvertButtonClickeEvent(iGUIElement caller)
        {
            Dictionary<string, object> linkParams = new Dictionary<string, object>();
			linkParams.Add("Link", mainFsm.advertToShow.Link);
            DmPersistentFsm.TrackEvent("BrarirenAdvertLinkClicked", linkParams);

			Application.OpenURL(mainFsm.advertToShow.Link);
			SwapState(mainFsm.finalLoadingState);
        }

        public void ContinueButtonClickEvent(iGUIElement caller)
        {
			SwapState(mainFsm.finalLoadingState);
        }
    }

	private class FinalLoadingState : LgFsmState, ILgAdColonyListener
	{
		private readonly string[] messages = new string[] {"Trust me, the wait is worth it!",
		"You've got a lot of patience, very proud of you!",
		"Good thing this will only happen once!",
		"So...how's your day going?",
		"You're going to have so much fun...when this is done!"};
		private readonly string lastMessage = "Looks like it's finished! Click continue!";
		private readonly string firstMessage = "Have to download all the assets...please wait!";

		protected DmSplashScreenFsm mainFsm;
		private float deltaTime = 0.0f;
		private float popupMessageTimer = 0.0f;
		private float verifyDelay = 0.0f;
		private bool verifiedAssets = false;

		public FinalLoadingState(LgFsm parent)
			: base(parent)
		{
			mainFsm = (DmSplashScreenFsm)parent;
		}

		public override void DoUpdate()
		{
			if (popupMessageTimer != -1.0f)
			{
				popupMessageTimer += GetDeltaTime();
			}

			float progress = mainFsm.assetDownloader.GetProgress();
			mainFsm.loadingIndicator.value = progress;

			if (mainFsm.assetDownloader.Bailout() || mainFsm.assetDownloader.Error())
			{
				if(DmPopupDialogueFsm.IsAvailable())
				{
					DmPersistentFsm.TrackEvent("AssetDownloadFinishedWithErrorOrBailout", null);
					DmPopupDialogueFsm.DisplayPopup("Error", "There was an error communicating with our server. Quit the application, verify a valid network connection, and relaunch the application. Having a valid network connection will ensure that you have our latest updates!", "Quit", null, BailoutResponse, DmPopupSize.Large);
					SwapState(null);
				}
				else
				{
					DmPopupDialogueFsm.ForceHidePopup();
				}
			}
			else if (progress < 1.0f)
			{
				if(popupMessageTimer >= 10.0f)
				{
					popupMessageTimer = 0.0f;
					DmPopupDialogueFsm.SetDialogText(LgBaseClass.RandomString(messages));
				}
			}
			else
			{
				if(verifyDelay != -1.0f)
				{
					verifyDelay += GetDeltaTime();
				}

				if(verifyDelay >= 0.5f)
				{
					verifyDelay = -1.0f;
					if(!DmPersistentFsm.GetPanelAssetData().VerifyAvailableScenes())
					{
						DmPersistentFsm.TrackEvent("ForcingErrorForAssetDownloader", null);
						mainFsm.assetDownloader.ForceError();
					}
					else
					{
						popupMessageTimer = -1.0f;
						DmPopupDialogueFsm.SetDialogText(lastMessage);
					}
				}

			}

		}

		public void BailoutResponse(DmPopupDialogueFsm.PopupReturnValue param)
		{
			DmPersistentFsm.TrackEvent("BailoutQuitInvoked", null);
			LgCore.Quit();
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState of FinalLoadingState in DmSplashScreenFsm");
            verifiedAssets = false;

			if(DmPopupDialogueFsm.IsAvailable())
			{
				DmPopupDialogueFsm.DisplayPopupWithProgress("Downloading Assets", "Continue", new Action<DmPopupDialogueFsm.PopupReturnValue>(mainFsm.LoadingPopupResponse), out mainFsm.loadingIndicator);
			}
			
			DmPopupDialogueFsm.SetDialogText(firstMessage);
			popupMessageTimer = 0.0f;
			verifyDelay = 0.0f;

            // Start push notification support
            if (!LgBaseClass.IsEditor())
            {
                string pushApi = LgOnlineManager.GetCustomParam("PushApi");

                if (pushApi != null && pushApi.Length > 0)
                {
                    if (pushApi == "Pulse")
                    {
                        LgBaseClass.DebugLog("Init push for pulse");
                        lgUnityCommons.LgPulseBinding.init(LgCore.EngineParams.PulseplayAppId);
                    }
                    else if (pushApi == "Parse")
                    {
                        if (LgParseManager.GetApi().IsBusy())
                        {
                            LgBaseClass.DebugLogWarning("Parse shouldnt be busy");
                        }
                        else
                        {
                            LgBaseClass.DebugLog("Init push for parse");
                            LgParseManager.GetApi().RegisterForPushNotifications();
                        }
                    }
                }
            }

			LgAdColonyManager.onlyInstance.AddListener(this);
			if(Convert.ToBoolean(PlayerPrefs.GetString("FirstTimeLaunch", "true")) || LgBaseClass.IsEditor())
				PlayerPrefs.SetString("FirstTimeLaunch", "false");
			else if(LgAdColonyManager.GetApi().IsAdAvailable(DmStaticData.SPLASH_SCREEN_AD_ID))
				LgAdColonyManager.GetApi().PlayAd(DmStaticData.SPLASH_SCREEN_AD_ID);
			else
				LgDynamicMusicHelper.ApplySettings("MenuMusic");
		}

		public override void ExitState()
		{
			LgBaseClass.DebugLog("ExitState of FinalLoadingState in DmSplashScreenFsm");
			LgAdColonyManager.onlyInstance.RemoveListener(this);
			
			if(!mainFsm.assetDownloader.Bailout() && !mainFsm.assetDownloader.Error())
			{
	            DmStaticArgs.InitializedAssets = true;
				mainFsm.ContinueToTitle();
			}
		}

		public void V4VCFinished(bool success, string name, int amount) { }

        public void AdFinished()
        {
            LgDynamicMusicHelper.ApplySettings("MenuMusic");
        }
	}
}

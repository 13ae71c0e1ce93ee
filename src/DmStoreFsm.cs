/*
 * Runs the in-game currency store screen as a state machine that walks Load, FadeIn,
 * PromptForLogin, Idle and FadeOut in that order, with the login step able to loop back to itself
 * or skip ahead. On entry it initialises the purchase API and fills a pool of pre-built offer
 * panels with the offers that pass product, platform, version, duration and dev checks. The screen
 * then fades in and requires a Facebook login before the idle state shows the star count and waits
 * for the back button. Purchase and login results arrive through listener callbacks. Leaving the
 * screen returns every panel to the pool, shuts the purchase API down and hands control back to
 * the parent menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using iGUI;

using EvbeNia;
using EvbeNia.Brariren;
using EvbeNia.FsmManagement;
using EvbeNia.UI;

using Ionic.Zlib;

/// <summary>
/// Implements both listener interfaces so the parse manager and the purchase manager can call back
/// into the store with login and purchase results.
/// </summary>
public class DmStoreFsm : LgFsm, ILgParseListener, ILgPurchaseListener {
	/// <summary>
	/// Set by the constructor and cleared by Destroy; PromptForLoginState reads its idle state
	/// through this reference instead of through its own mainFsm field.
	/// </summary>
	private static DmStoreFsm onlyInstance;
	/// <summary>
	/// Pairs an offer's data with the panel showing it, so the buy button and the fade-out cleanup
	/// can reach both from one value.
	/// </summary>
	private struct StoreOffers
	{
		public DmOffersParams offerParams;
		public iGUIElement offerGui;

		public StoreOffers(DmOffersParams offerParams, iGUIElement offerGui) {
			this.offerParams = offerParams;
			this.offerGui = offerGui;
		}
	}

	private LoadState loadState;
	private FadeInState fadeInState;
	private PromptForLoginState promptForLoginState;
	private IdleState idleState;
	private FadeOutState fadeOutState;

	private DmDataArray storeTexturesHandler;

	//GUI
	private iGUIButton backButton;
	private iGUIElement currencyContainer;
	private iGUIElement offersListBox;
	/// <summary>
	/// Pool of unused offer panels, taken from the front and returned to the back.
	/// </summary>
	private ArrayList availableOffers;
	/// <summary>
	/// Holds only the offers shown in the current visit; it is null before the first offer is added
	/// and again after FadeOutState clears it.
	/// </summary>
	private StoreOffers[] storeOffers;
	private iGUILabel pointsLabel;

	private DmTitleScreenFsm parentFsm;
	private DmFadeFsm fadeFsm;

	public DmStoreFsm(DmTitleScreenFsm parentFsm) : base("LgIncentivePortalFsm") {
		onlyInstance = this;

		this.parentFsm = parentFsm;

		currencyContainer = LgiGUIManager.GetElement<iGUIElement>("CurrencyContainer");
		offersListBox = LgiGUIManager.GetElement<iGUIElement>("CurrencyListBox", currencyContainer);
		pointsLabel = LgiGUIManager.GetElement<iGUILabel>("TokenCount");
		// Every existing child of the list box becomes a pool entry, so the number of children
		// caps how many offers can be shown at once.
		availableOffers = new ArrayList();
		for(int i = 0; i < offersListBox.transform.GetChildCount(); i++) {
			availableOffers.Add(offersListBox.transform.GetChild(i).GetComponent<iGUIElement>());
		}

		backButton = LgiGUIManager.GetElement<iGUIButton>("BackButton");
		storeTexturesHandler = LgBaseClass.FindGameObject("StoreTexturesParent").GetComponent<DmDataArray>();

		fadeFsm = new DmFadeFsm();
		fadeFsm.Start();

		loadState = new LoadState(this);
		fadeInState = new FadeInState(this);
		promptForLoginState = new PromptForLoginState(this);
		idleState = new IdleState(this);
		fadeOutState = new FadeOutState(this);

		// The purchase listener is registered once for the object's lifetime, while the parse
		// listener below is added and removed with each Start and Stop.
		LgPurchaseManager.onlyInstance.AddListener(this);
	}

	public override void Destroy() {
		base.Destroy();

		onlyInstance = null;
	}

	public override void Start() {
		LgBaseClass.DebugLog("Start called in StoreFsm.");
		base.Start();

		LgParseManager.onlyInstance.AddListener(this);

		DmPersistentFsm.TrackEvent("EnteredStore");

		SwapState(loadState);
	}

	public override void Stop() {
		LgBaseClass.DebugLog("Stop called in StoreFsm.");
		base.Stop();

		LgParseManager.onlyInstance.RemoveListener(this);
	}

	public void SetCreditLabelAmount(int amount) {
		pointsLabel.label.text = amount.ToString();
	}
		
	/// <summary>
	/// Takes the first free panel; if the pool is empty, indexing an empty ArrayList throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private iGUIElement GetAvailableGui() {
		iGUIElement availableItem = (iGUIElement)availableOffers[0];
		availableOffers.RemoveAt(0);

		return availableItem;
	}

	/// <summary>
	/// Disables the panel before appending it, so a reused panel stays hidden until
	/// SetUpStoreOffers fills it and enables it again.
	/// </summary>
	private void ReturnGui(iGUIElement elt) {
		elt.setEnabled(false);
		availableOffers.Add(elt);
	}

	/// <summary>
	/// Walks every store offer in data order, uses continue to drop any offer that fails a check,
	/// and fills a pooled panel for each survivor.
	/// </summary>
	private void SetUpStoreOffers() {
		
		for(int i = 0; i < DmPersistentFsm.GetStoreOffersData().GetElementCount(); i++) {
			
			DmOffersParams offer = DmPersistentFsm.GetStoreOffersData().GetElementAs<DmOffersParams>(i);
			LgBaseClass.DebugLogWarning("Checking offer : " + offer.DisplayName);
			
			if(!offer.Active) {
				continue;
			}
            
			bool showOnProduct = false;
			
			LgBaseClass.DebugLogWarning("Products : " + string.Join("-", offer.Products));
			// A null or empty product list means the offer appears in every product; otherwise the
			// list must contain this product's name exactly.
			if ((offer.Products != null) && (offer.Products.Length > 0)) {
				foreach(string offerProd in offer.Products) {
					if (offerProd.Equals(DmStaticArgs.PRODUCT_NAME)) {
						showOnProduct = true;
						break;
					}
				}
			} else { 
                //Show by default
                showOnProduct = true;
            }
			
			if(!showOnProduct) {
				LgBaseClass.DebugLogWarning("Wrong product");
				continue;
			}
			
			string platformstr = offer.Platform;
			
			// Platform is a '#'-separated list such as "Apple#Android", and a match on any entry
			// is enough. "Android" covers the Google, Amazon and Nvidia portals, and unknown names
			// match nothing. A null or empty Platform skips the whole check, so the offer is shown
			// everywhere.
			if(!string.IsNullOrEmpty(platformstr) && platformstr.Length > 0) {
				string[] platformnames = platformstr.Split('#');
				bool showOnPlatform = false;
				
				foreach(string platformname in platformnames) {
					switch(platformname) {
						case "Apple":
							if(LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Apple) {
								showOnPlatform = true;
							}
							break;
						case "Amazon":
							if(LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Amazon) {
								showOnPlatform = true;
							}
							break;
						case "Google":
							if(LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Google) {
								showOnPlatform = true;
							}
							break;
						case "Nvidia":
							if(LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Nvidia) {
								showOnPlatform = true;
							}
							break;
						case "Android":
							if(LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Google
							   || LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Amazon
							   || LgCore.EngineParams.DistributionPortal == EvbeNiaParams.DistributionPortals.Nvidia) {
									showOnPlatform = true;
							}
							break;
					}
					
					if(showOnPlatform) {
						break;
					}
				}
				
				if(!showOnPlatform) {
					LgBaseClass.DebugLogWarning("Can not be displayed");
					continue;
				}
			}
			
			bool showOnVersion = false;
			
			string minVersion = offer.MinVersion;
			
			// An offer without a MinVersion is never shown.
			if(string.IsNullOrEmpty(minVersion)) {
				continue;
			}
			
			ArrayList OfferStore_array = new ArrayList(minVersion.Split('.'));
			ArrayList GameSelfVersion_array = new ArrayList(LgCore.EngineParams.GameVersion.Split('.'));
			// The shorter version is padded with "0" parts so both arrays have the same length.
			// For example, offer "1.2" against game "1.10.3" becomes "1.2.0" against "1.10.3".
			int values_diff = OfferStore_array.Count - GameSelfVersion_array.Count;
			
			if(values_diff < 0) {
				for(int iii = 0; iii < Mathf.Abs(values_diff); iii++) {
					OfferStore_array.Add("0");
				}
			} else if(values_diff > 0) {
				for(int iii = 0; iii < values_diff; iii++) {
					GameSelfVersion_array.Add("0");
				}
			}
			
			string[] OfferStore_array_result = (string[])OfferStore_array.ToArray(typeof(string));
			string[] GameSelfVersion_array_result = (string[])GameSelfVersion_array.ToArray(typeof(string));
			
			// Compares part by part from the left as integers. A larger game part accepts the
			// offer and an equal part moves on to the next one. A smaller part rejects it. Tracing
			// 1.2.0 against 1.10.3: 1 equals 1, then 10 is greater than 2, so the offer is shown.
			// A non-numeric part makes Convert.ToInt32 throw FormatException.
			for(int i2 = 0; i2 < OfferStore_array_result.Length; i2++) {
				if(GameSelfVersion_array_result != null && GameSelfVersion_array_result.Length >= i2) {
					if(Convert.ToInt32(GameSelfVersion_array_result[i2]) > Convert.ToInt32(OfferStore_array_result[i2])) {
						showOnVersion = true;
						break;
					} else if(Convert.ToInt32(GameSelfVersion_array_result[i2]) == Convert.ToInt32(OfferStore_array_result[i2])) {
						showOnVersion = true;
					} else if(Convert.ToInt32(GameSelfVersion_array_result[i2]) < Convert.ToInt32(OfferStore_array_result[i2])) {
						showOnVersion = false;
						break;
					}
				}
			}
			
			if(!showOnVersion) {
				LgBaseClass.DebugLogWarning("Not the right version");
				continue;
			}
			
			int hours = offer.DurationHours;
			string offerhours = hours.ToString();
			
			// DurationHours has three cases. A value of -1 hides the offer, and zero or less than
			// -1 means no time limit. A positive value starts a countdown on the first visit,
			// stored in PlayerPrefs under "SpecialOfferId:DisplayName" as an epoch-millisecond
			// expiry. For example, 24 hours gives now plus 86,400,000 ms. Later visits reuse that
			// stored expiry and hide the offer once it has passed.
			if(!string.IsNullOrEmpty(offerhours) && offerhours.Length > 0) {
				
				string specialOfferId = offer.SpecialOfferId;
				
				double h = Convert.ToDouble(offerhours);
				if(h == -1) {
					continue;
				} else if(h > 0) {
					double specialRefdate = Convert.ToDouble(PlayerPrefs.GetString("" + specialOfferId + ":" + offer.DisplayName, "0"));
					if(specialRefdate == 0) {
						specialRefdate = LgBaseClass.GetMillisecondsFromEpoch() + (h * 3600000);
						PlayerPrefs.SetString("" + specialOfferId + ":" + offer.DisplayName, specialRefdate.ToString());
					}
					
					if(specialRefdate < LgBaseClass.GetMillisecondsFromEpoch()) {
						continue;
					}
				}
			}
			
			// Offers flagged Dev appear only when cheats are enabled.
			if(offer.Dev && !LgDebugManager.IsCheatsEnabled()) {
				continue;
			}
			
			iGUIElement newOfferGui = GetAvailableGui();
			int iOrder = offer.StoreOrder;
			// The object name joins StoreOrder with the cost rounded up plus 100, written one
			// after the other as text. For example, order 3 and cost "4.99" give "3" followed by
			// "105", which is 3105, so the panel is named "3105StoreOffer". The cost is parsed
			// with the invariant culture, so it must use a dot as the decimal separator.
			iOrder = Convert.ToInt32(iOrder.ToString() + (Mathf.CeilToInt((float)Convert.ToDouble(offer.Cost, System.Globalization.CultureInfo.InvariantCulture)) + 100).ToString());
			newOfferGui.gameObject.name = iOrder + "StoreOffer";
			
			iGUIImage upgradeImage = LgiGUIManager.GetElement<iGUIImage>("UpgradeImage", newOfferGui);
			upgradeImage.image = storeTexturesHandler.GetTextureByName(offer.StoreIcon);
			
			LgiGUIManager.GetElement<iGUIElement>("UpgradeDescription", newOfferGui).label.text = offer.Description;
			LgiGUIManager.GetElement<iGUIElement>("UpgradeName", newOfferGui).label.text = offer.DisplayName;
			LgiGUIManager.GetElement<iGUIElement>("CostLabel", newOfferGui).label.text = offer.Cost;
			
			StoreOffers newStoreOffer = new StoreOffers(offer, newOfferGui);
			
			iGUIButton buyButton = LgiGUIManager.GetElement<iGUIButton>("BuyButton", newOfferGui);
			// The button's userData receives a boxed copy of the struct, which
			// PurchaseOfferClickEvent unboxes to find the offer that was clicked.
			buyButton.userData = newStoreOffer;
			buyButton.clickCallback = PurchaseOfferClickEvent;
			
			// The array is rebuilt by copying on every added offer, which keeps storeOffers a
			// plain array for FadeOutState to walk.
			ArrayList storeOfferArrayList = new ArrayList();
			if (storeOffers != null) {
				storeOfferArrayList = new ArrayList(storeOffers);
			}
			storeOfferArrayList.Add(newStoreOffer);
			storeOffers = (StoreOffers[])storeOfferArrayList.ToArray(typeof(StoreOffers));
			
			newOfferGui.setEnabled(true);
		}
	}

	public void PurchaseOfferClickEvent(iGUIElement caller) {
		// A purchase starts only when the API is available and not already busy; otherwise the
		// player sees an error popup, if the popup system is available.
		if ((LgPurchaseManager.GetApi().IsAvailable() == true) && (LgPurchaseManager.GetApi().IsBusy() == false)) {
			
			StoreOffers storeOffer = (StoreOffers)caller.userData;
			Dictionary<string, string> osProductIds = new Dictionary<string, string>();
			// All three store ids are passed together, and which one is used is left to the
			// purchase API.
			osProductIds.Add("GoogleId", storeOffer.offerParams.GoogleId);
			osProductIds.Add("AmazonId", storeOffer.offerParams.AmazonId);
			osProductIds.Add("AppleId", storeOffer.offerParams.AppleId);
			
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			eventData.Add("IAPName", storeOffer.offerParams.DisplayName);
			DmPersistentFsm.TrackEvent("IAPPurchaseClick", eventData);
			LgPurchaseManager.GetApi().Purchase(osProductIds);
			return;
		} else {
			
			if (DmPopupDialogueFsm.IsAvailable() == true) {
				DmPopupDialogueFsm.DisplayPopup("Error", "There is an issue communicating with the server. Try again later!",
				                                "Ok", null, null, DmPopupSize.Small);
			}
		}
	}

	/// <summary>
	/// Maps the store's product id back to its offer and awards currency by the offer's objectId;
	/// this method does not check whether the lookup found an offer.
	/// </summary>
	public void PurchaseSuccess(string productId) {
		LgBaseClass.DebugLogWarning("PurchaseSuccess : " + productId);
		DmOffersParams offerParams = DmStoreOffersData.GetOfferByDistributionId(productId);
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("IAPName", offerParams.DisplayName);
		DmPersistentFsm.TrackEvent("IAPPurchaseSuccess", eventData);
		DmPersistentFsm.AwardCurrency(offerParams.objectId, true);
	}
	
	public void PurchaseFailed(string productId) {
		LgBaseClass.DebugLogWarning("PurchaseFailed : " + productId);
		DmOffersParams offerParams = DmStoreOffersData.GetOfferByDistributionId(productId);
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("IAPName", offerParams.DisplayName);
		DmPersistentFsm.TrackEvent("IAPPurchaseFail", eventData);
		if (DmPopupDialogueFsm.IsAvailable() == true) {
			DmPopupDialogueFsm.DisplayPopup("Error", "Your purchase did not complete successfully! Try again later!", "Ok", null, null, DmPopupSize.Small);
		}
	}

	/// <summary>
	/// Reached after the OK button in PromptForLoginState, or after the automatic re-login on
	/// entry. Success records the login in PlayerPrefs so later visits log in without asking, then
	/// goes to the idle state. Failure shows a popup whose answer is handled by PopupCallback.
	/// </summary>
	public void LoginResult(bool bSuccess, string error) {
		LgBaseClass.DebugLogWarning("LoginResult! : " + bSuccess);
		if (bSuccess) {
			PlayerPrefs.SetString("LoggedInFacebook", "true");
			DmPersistentFsm.Save(false);
			SwapState(idleState);
		} else {
			DmPopupDialogueFsm.DisplayPopup("Error", "There was an issue logging into Facebook. Try again?", "Ok", "Cancel", PopupCallback, DmPopupSize.Large);
		}
	}
	
	public void InitResult(bool bSuccess) { }
	
	public void CreateAccountResult(bool bSuccess, string error) { }
	
	public void CreateClassOnServerResult(bool bSuccess, string error) {}
	
	public void GetClassFromServerResult(bool bSuccess, string error) { }
	
	public void PushRegisterResult(bool bSuccess) { }
	
	public void PostMessageResult(bool bSuccess) { }

	/// <summary>
	/// OK retries by entering the login prompt state again, and any other answer leaves the store
	/// through the fade-out.
	/// </summary>
	public void PopupCallback(DmPopupDialogueFsm.PopupReturnValue response) {
		if(response == DmPopupDialogueFsm.PopupReturnValue.OkHit) {
			SwapState(promptForLoginState);
		} else {
			SwapState(fadeOutState);
		}
	}

	public class LoadState : LgFsmState
	{
		DmStoreFsm mainFsm;
		
		public LoadState(LgFsm parent)
			:
				base(parent)
		{
			mainFsm = (DmStoreFsm)parent;
		}
		
		public override void DoUpdate() {}

		/// <summary>
		/// Initialises the purchase API with every product id from the offer data before any buy
		/// button becomes usable, then builds the offer panels and moves straight on to the
		/// fade-in.
		/// </summary>
		public override void EnterState() {
			LgBaseClass.DebugLog("EnterState of LoadState in DmStoreFsm");

			LgPurchaseManagerParams purchaseParams = new LgPurchaseManagerParams();
			purchaseParams.skusToInitWith = DmStoreOffersData.GetProductIds();
			purchaseParams.googleAndroidPublicKey = LgCore.EngineParams.GooglePlayPublicKey;

			LgPurchaseManager.GetApi().Init(purchaseParams);

			LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);

			mainFsm.SetUpStoreOffers();

			SwapState(mainFsm.fadeInState);
		}

		public override void ExitState() {
			LgBaseClass.DebugLog("ExitState of LoadState in DmStoreFsm");
			LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
		}
	}
	
	public class FadeInState : LgFsmState
	{
		DmStoreFsm mainFsm;
		
		public FadeInState(LgFsm parent)
			:
				base(parent)
		{
			mainFsm = (DmStoreFsm)parent;
		}
		
		public override void DoUpdate() {}

		public override void EnterState() {
			LgBaseClass.DebugLog("EnterState of FadeInState in DmStoreFsm");

			LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
			mainFsm.currencyContainer.setEnabled(true);
			mainFsm.fadeFsm.FadeSceneIn(0.5f);
			// The handler is attached after the fade is started; the code relies on FadeComplete
			// not being raised before this line runs.
			mainFsm.fadeFsm.FadeComplete += FadeComplete;

			mainFsm.backButton.setEnabled(true);
		}

		public override void ExitState() {
			LgBaseClass.DebugLog("ExitState of FadeInState in DmStoreFsm");
			LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
		}

		private void FadeComplete() {
			// Unsubscribes itself because FadeOutState subscribes to the same event; a handler
			// left attached here would fire again at the end of the later fade.
			mainFsm.fadeFsm.FadeComplete -= FadeComplete;
			SwapState(mainFsm.promptForLoginState);
		}
	}
	
	public class PromptForLoginState : LgFsmState
	{
		DmStoreFsm mainFsm;
		
		public PromptForLoginState(LgFsm parent)
			:
				base(parent)
		{
			mainFsm = (DmStoreFsm)parent;
		}
		
		/// <summary>
		/// Polls the popup result each frame because the login popup opened in EnterState has no
		/// callback. After OK, SwapState(null) leaves the machine with no active state until
		/// LoginResult selects the next one.
		/// </summary>
		public override void DoUpdate() {
			DmPopupDialogueFsm.PopupReturnValue returnValue = DmPopupDialogueFsm.QueryPopup();
			switch(returnValue) {
				case DmPopupDialogueFsm.PopupReturnValue.CancelHit:
					DmPersistentFsm.TrackEvent("StoreScreenFacebookOptOut");
					SwapState(mainFsm.fadeOutState);
					break;
				case DmPopupDialogueFsm.PopupReturnValue.OkHit:
					LgParseManager.GetApi().LoginFacebookUser();
					
					if (LgBaseClass.IsEditor() == true) {
						Application.OpenURL("http:\\snips.example\\FacebookApps\\BrarirenLogin.html");
					}
					
					DmPersistentFsm.TrackEvent("StoreScreenFacebookOptIn");
					SwapState(null);
					break;
			}
		}

		public override void EnterState() {
			LgBaseClass.DebugLog("EnterState of PromptForLoginState in DmStoreFsm");

			// Goes straight to idle if Facebook is already logged in. If an earlier visit recorded
			// a login, it logs in again silently and waits for LoginResult. Otherwise it shows the
			// popup that DoUpdate polls.
			if (LgParseManager.GetApi().IsFacebookLoggedIn() == true) {
				SwapState(onlyInstance.idleState);
			} else if (Convert.ToBoolean(PlayerPrefs.GetString("LoggedInFacebook", "false")) == true) {
				LgParseManager.GetApi().LoginFacebookUser();
				if (LgBaseClass.IsEditor() == true) {
					Application.OpenURL("http:\\snips.example\\FacebookApps\\BrarirenLogin.html");
				}
			} else {
				DmPopupDialogueFsm.DisplayPopup("Facebook Required!", "Please log in to Facebook to continue. Logging in to Facebook will allow you to link all current and future Brightwave Studios Brariren products together.",
				                                "Ok", "Cancel");
			}
		}

		public override void ExitState() {
			LgBaseClass.DebugLog("ExitState of PromptForLoginState in DmStoreFsm");
		}
	}
	
	public class IdleState : LgFsmState
	{
		DmStoreFsm mainFsm;
		
		public IdleState(LgFsm parent)
			:
				base(parent)
		{
			mainFsm = (DmStoreFsm)parent;
		}
		
		/// <summary>
		/// Refreshes the star label every frame, so currency awarded by PurchaseSuccess appears
		/// without any explicit update.
		/// </summary>
		public override void DoUpdate() {
			mainFsm.SetCreditLabelAmount(DmInstanceData.data.Stars);
		}

		public override bool iGUIClickEvent(iGUIElement caller) {
			
			bool handled = false;
			
			// Matches any element whose name contains "BackButton".
			if(caller.name.Contains("BackButton")) {
				handled = true;
				SwapState(mainFsm.fadeOutState);
			}
			
			return handled;
		}

		public override void EnterState() {
			LgBaseClass.DebugLog("EnterState of IdleState in DmStoreFsm");
			// Click events reach this state only while it is the active state, because it
			// registers on entry and unregisters on exit.
			LgiGUIManager.onlyInstance.AddListener(this);
		}

		public override void ExitState() {
			LgBaseClass.DebugLog("ExitState of IdleState in DmStoreFsm");
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}
	
	public class FadeOutState : LgFsmState
	{
		DmStoreFsm mainFsm;
		
		public FadeOutState(LgFsm parent)
			:
				base(parent)
		{
			mainFsm = (DmStoreFsm)parent;
		}
		
		public override void DoUpdate() {}

		public override void EnterState() {
			LgBaseClass.DebugLog("EnterState of FadeOutState in DmStoreFsm");

			mainFsm.fadeFsm.FadeSceneOut(0.5f);
			mainFsm.fadeFsm.FadeComplete += FadeComplete;

			// Returns every shown panel to the pool and clears the list, so the next visit's
			// SetUpStoreOffers starts from the full pool.
			if (mainFsm.storeOffers != null) {
				foreach(StoreOffers offer in mainFsm.storeOffers) {
					mainFsm.ReturnGui(offer.offerGui);
				}
			}
			mainFsm.storeOffers = null;

			mainFsm.backButton.setEnabled(false);
			mainFsm.currencyContainer.setEnabled(false);
			// The purchase API is shut down here and initialised again by LoadState on the next
			// Start.
			LgPurchaseManager.GetApi().UnInit();
		}

		public override void ExitState() {
			LgBaseClass.DebugLog("ExitState of FadeOutState in DmStoreFsm");
		}

		private void FadeComplete() {
			mainFsm.fadeFsm.FadeComplete -= FadeComplete;
			// Hands control back to the menu before stopping this machine, and Stop removes the
			// parse listener.
			mainFsm.parentFsm.ReturnToMenu();
			mainFsm.Stop();
		}
	}
}

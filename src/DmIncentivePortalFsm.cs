/*
 * Runs the incentive offers screen, where the player can earn currency by watching a rewarded
 * video, liking or posting on Facebook, rating the app or opening an offer wall. Start registers
 * this object with the ad, Parse, W3i and Etcetera managers, whose callbacks land in the public
 * result methods, and Stop unregisters it. The states run in order: fade in and build the offer
 * rows, ask for a Facebook login, idle until the back button, then fade out and hand control back
 * to the title screen. Completed offers hide their row through RemoveOffer and set PlayerPrefs
 * flags that keep non-repeatable offers hidden on later visits.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.Audio;
using EvbeNia.Brariren;
using EvbeNia.UI;
using iGUI;

/// <summary>
/// The state machine for the incentive offers screen of the
/// game's front end.
/// </summary>
public class DmIncentivePortalFsm : LgFsm, ILgAdColonyListener, ILgEtceteraListener, ILgParseListener, ILgW3iPublisherListener {
	/// <summary>
	/// The single instance of this state machine.
	/// </summary>
	static DmIncentivePortalFsm onlyInstance;

	/// <summary>
	/// First state to establish the screen.
	/// </summary>
	FadeInState fadeInState;

	/// <summary>
	/// Entered after the fade in completes and again when the player retries a failed Facebook
	/// login from the error popup.
	/// </summary>
	PromptForLoginState promptForLoginState;

	/// <summary>
	/// Idle state.
	/// </summary>
	IdleState idleState;

	/// <summary>
	/// State used to transition out of the menu.
	/// </summary>
	FadeOutState fadeOutState;

	/// <summary>
	/// Looked up once in the constructor; incentivesScroll is the parent of both the offer row
	/// template and its clones.
	/// </summary>
	iGUIContainer incentivesContainer;
	iGUIElement incentivesPanel;
	iGUIScrollView incentivesScroll;

	iGUIButton backButton;

	/// <summary>
	/// Rows built by the latest PopulateIncentiveOffers call, in offer order; RemoveOffer searches
	/// it and reads the row height from each entry.
	/// </summary>
	IncentiveOffer[] currentOffers;

	iGUILabel pointsLabel;

	/// <summary>
	/// Offer whose Post button was pressed, kept until PostMessageResult reports success so its
	/// user flag can be set then.
	/// </summary>
	DmIncentedOffersParams facebookOffer;

	/// <summary>
	/// Pairs a cloned row with the offer data it was built from, so a row can be found and hidden
	/// by offer type.
	/// </summary>
	public class IncentiveOffer {
		public iGUIElement guiObject;
		public DmIncentedOffersParams thisOfferParam;

		public IncentiveOffer(iGUIElement guiObject, DmIncentedOffersParams thisOfferParam) {
			this.guiObject = guiObject;
			this.thisOfferParam = thisOfferParam;
		}
	}

	DmTitleScreenFsm parentFsm;
	DmFadeFsm fadeFsm;

	/// <summary>
	/// Construct a new instance of the state machine.
	/// </summary>
	/// <param name="parentFsm">The hosting object.</param>
	public DmIncentivePortalFsm(DmTitleScreenFsm parentFsm) : base("LgIncentivePortalFsm") {
		// The login prompt state reaches the idle state through this static field, not through its
		// own mainFsm.
		onlyInstance = this;
		this.parentFsm = parentFsm;
		// This screen has its own fade machine, started here so the fade states can swap in as
		// soon as FadeSceneIn or FadeSceneOut is called.
		fadeFsm = new DmFadeFsm();
		fadeFsm.Start();

		incentivesContainer = LgiGUIManager.GetElement<iGUIContainer>("IncentivesContainer");
		incentivesPanel = LgiGUIManager.GetElement<iGUIElement>("IncentivesPanel", incentivesContainer);
		incentivesScroll = LgiGUIManager.GetElement<iGUIScrollView>("IncentivesScrollView", incentivesContainer);

		backButton = LgiGUIManager.GetElement<iGUIButton>("BackButton");
		pointsLabel = LgiGUIManager.GetElement<iGUILabel>("TokenCount");

		// States are built after the GUI lookups because they hold this machine and use its fields
		// once entered.
		fadeInState = new FadeInState(this);
		promptForLoginState = new PromptForLoginState(this);
		idleState = new IdleState(this);
		fadeOutState = new FadeOutState(this);
	}

	/// <summary>
	/// Shut the state machine down, destroying it.
	/// </summary>
	public override void Destroy() {
		base.Destroy();
		onlyInstance = null;
	}

	/// <summary>
	/// Start the state machine, establishing the
	/// initial state.
	/// </summary>
	public override void Start() {
		EvbeNia.LgBaseClass.DebugLog("Start called in LgIncentivePortal.");
		base.Start();
		// Stop removes this object from each manager registered here, so Start and Stop must be
		// called in pairs.
		LgAdColonyManager.onlyInstance.AddListener(this);
		// AdColony events are static, so this handler stays attached until Stop removes it. A rewarded
		// video's result reaches V4VCFinished once, through the LgAdColonyManager listener above.
		AdColony.OnVideoFinished +=new AdColony.VideoFinishedDelegate(AdFinished);
		LgParseManager.onlyInstance.AddListener(this);
		LgW3iPublisherManager.onlyInstance.AddListener(this);
		LgEtceteraWrapper.onlyInstance.AddListener(this);
		DmPersistentFsm.TrackEvent("EnteredIncentives");
        SwapState(fadeInState);
    }

	/// <summary>
	/// Stop the state machine.
	/// </summary>
	public override void Stop() {
		EvbeNia.LgBaseClass.DebugLog("Stop called in LgIncentivePortal.");
		// Listeners come off after base.Stop, so no manager callback reaches this screen once it
		// has left.
		base.Stop();

		LgParseManager.onlyInstance.RemoveListener(this);
		LgAdColonyManager.onlyInstance.RemoveListener(this);
		LgEtceteraWrapper.onlyInstance.RemoveListener(this);
		LgW3iPublisherManager.onlyInstance.RemoveListener(this);
		AdColony.OnVideoFinished -=new AdColony.VideoFinishedDelegate(AdFinished);
	}

	/// <summary>
	/// Shows the value as plain digits, for example 1250 as "1250".
	/// </summary>
	public void SetCreditLabelAmount(int amount) {
		pointsLabel.label.text = amount.ToString();
	}

	/// <summary>
	/// W3i balance callback; only a positive "Credits" entry is credited, so a missing entry (read
	/// as 0) or a zero balance does nothing.
	/// </summary>
	public void CurrentBalance(LgParamsArray balancesArray) {
		EvbeNia.LgBaseClass.DebugLog("Got currencies from w3i: " + balancesArray.Serialize());

		int creditsAmount = balancesArray.GetParamInt("Credits", 0);
		if(creditsAmount > 0) {
			DmPersistentFsm.TrackEvent("ReceivedCurrencyFromW3i");
			DmPersistentFsm.EarnedCurrency(creditsAmount, true);
		}
	}

	/// <summary>
	/// Rewarded video callback; the event is tracked whether or not the video succeeded.
	/// </summary>
	public void V4VCFinished(bool success, string name, int amount) {
		DmPersistentFsm.TrackEvent("VideoComplete");
		if(success) {
			// Only a currency named "credits" or "Credits" is credited; any other name is ignored.
			switch(name) {
				case "credits" :
				case "Credits" :
					EvbeNia.LgBaseClass.DebugLogWarning("Earned : " + amount + " of " + name);
					DmPersistentFsm.EarnedCurrency(amount, false);
					break;
			}
		}
		// Runs after every video, successful or not, so the Watch row disappears once no more
		// rewarded videos can be played.
		if(!LgAdColonyManager.GetApi().IsV4VCAvailable(DmStaticData.INCENTIVE_SCREEN_AD_ID)) {
			RemoveOffer(DmOfferType.AdColony);
		}
	}

	public void AdFinished() {
	}

	/// <summary>
	/// Reward for the Like offer comes here, on return from the web page; its row was already
	/// hidden when the Like button was pressed.
	/// </summary>
	public void ReturnedFromWeb() {
		DmPersistentFsm.TrackEvent("LikeUsComplete");
		EvbeNia.LgBaseClass.DebugLogWarning("ReturnedFromWeb!");
		// Flags are stored as the strings "true" or "false" because PopulateIncentiveOffers reads
		// them back with bool.Parse.
		PlayerPrefs.SetString("LikeUs", "true");
		DmPersistentFsm.Save(false);
		DmPersistentFsm.EarnedCurrency(250, true);
	}

	/// <summary>
	/// Rating reward: the flag is saved, the Rate row is hidden, and 250 credits are granted.
	/// </summary>
	public void RatingComplete() {
		DmPersistentFsm.TrackEvent("RatingComplete");
		EvbeNia.LgBaseClass.DebugLogWarning("RatingComplete!");
		PlayerPrefs.SetString("RatedUs", "true");
		DmPersistentFsm.Save(false);
		RemoveOffer(DmOfferType.Rate);
		DmPersistentFsm.EarnedCurrency(250, true);
	}

	public void MailComposerComplete() {
		EvbeNia.LgBaseClass.DebugLogWarning("MailComposerComplete!");
	}

	public void SMSComposerComplete() {
		EvbeNia.LgBaseClass.DebugLogWarning("SMSComposerComplete!");
	}

	/// <summary>
	/// On success the login flag is saved so later visits can log in without the prompt, and the
	/// screen goes straight to idle.
	/// </summary>
	public void LoginResult(bool bSuccess, string error) {
		EvbeNia.LgBaseClass.DebugLogWarning("LoginResult! : " + bSuccess);
		if(bSuccess) {
			PlayerPrefs.SetString("LoggedInFacebook", "true");
			DmPersistentFsm.Save(false);
			SwapState(idleState);
		} else {
			// PopupCallback decides what follows: Ok returns to the login prompt, any other answer
			// fades the screen out.
			DmPopupDialogueFsm.DisplayPopup("Error", "There was an issue logging into Facebook. Try again?", "Ok", "Cancel", PopupCallback, DmPopupSize.Large);
		}
	}

	public void InitResult(bool bSuccess) {

	}

	public void CreateAccountResult(bool bSuccess, string error) {

	}

	public void CreateClassOnServerResult(bool bSuccess, string error) {

	}

	public void GetClassFromServerResult(bool bSuccess, string error) {

	}

	public void PushRegisterResult(bool bSuccess) {

	}

	/// <summary>
	/// Hides the loading indicator shown when Post was pressed, whether or not the post succeeded.
	/// </summary>
	public void PostMessageResult(bool bSuccess) {
		DmPersistentFsm.TrackEvent("PostMessageComplete");
		EvbeNia.LgBaseClass.DebugLogWarning("PostMessageResult!");
		LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
		if(bSuccess) {
			PlayerPrefs.SetString("PostedMessage", "true");
			DmPersistentFsm.Save(false);
			RemoveOffer(DmOfferType.FacebookPost);
			DmPersistentFsm.EarnedCurrency(250, true);

			// facebookOffer is null if no Post button was pressed on this screen, in which case no
			// user flag is set.
			if(facebookOffer != null && !string.IsNullOrEmpty(facebookOffer.FlagName)) {
				DmInstanceData.data.SetUserFlag(facebookOffer.FlagName, true);
			}
			facebookOffer = null;

		} else {
			DmPopupDialogueFsm.DisplayPopup("Error", "Did not post to Facebook successfully. Try again later.", "Ok", null);
		}
	}

	/// <summary>
	/// Only OkHit retries the login; every other return value leaves the screen.
	/// </summary>
	public void PopupCallback(DmPopupDialogueFsm.PopupReturnValue response) {
		if(response == DmPopupDialogueFsm.PopupReturnValue.OkHit) {
			SwapState(promptForLoginState);
		} else {
			SwapState(fadeOutState);
		}
	}

	/// <summary>
	/// Rebuilds the offer list on each visit: clones the row template once per available offer,
	/// fills its labels, attaches a click handler by offer type, and sizes the scroll area to the
	/// total height of the rows shown.
	/// </summary>
	public void PopulateIncentiveOffers() {
		ArrayList offers = new ArrayList();
		// Template row; each offer gets a clone of it, and the template itself is never added to
		// currentOffers.
		iGUIContainer iapItemPrefab = LgiGUIManager.GetElement<iGUIContainer>("IAPStoreOfferPrefab", incentivesScroll);

		DmIncentedOffersData offerData = DmPersistentFsm.GetIncentedOffersData();
		DmIncentedOffersParams[] institialParams = offerData.GetAvailableOffers();
		// Rows cloned on an earlier visit are hidden, so each visit shows one row per offer.
		if(currentOffers != null) { foreach(IncentiveOffer oldOffer in currentOffers) { oldOffer.guiObject.setEnabled(false); } }
		incentivesScroll.ignoreDisabledElements = false;
		// Height is rebuilt from zero by adding each shown row, for example three rows of height
		// 80 give an area height of 240.
		incentivesScroll.areaHeight = 0;
		for(int x = 0; x < institialParams.Length; x++) {
			DmIncentedOffersParams offerParams = institialParams[x];

			EvbeNia.LgBaseClass.DebugLogWarning("Working on offer : " + offerParams.DisplayName);

			iGUIContainer newIAPContainer = (iGUIContainer)LgiGUIManager.CloneElement(iapItemPrefab);

			iGUILabel nameLabel = LgiGUIManager.GetElement<iGUILabel>("UpgradeName", newIAPContainer);
			nameLabel.label.text = offerParams.DisplayName;

			iGUILabel descLabel = LgiGUIManager.GetElement<iGUILabel>("UpgradeDescription", newIAPContainer);
			descLabel.label.text = offerParams.Description;

			iGUILabel costLabel = LgiGUIManager.GetElement<iGUILabel>("CostLabel", newIAPContainer);
			iGUIButton buyButton = LgiGUIManager.GetElement<iGUIButton>("BuyButton", newIAPContainer);

			// The button carries its offer so WatchVideoClickEvent and FacebookPostClickEvent can
			// read the offer's FlagName from caller.userData.
			buyButton.userData = offerParams;

			// Like, Post and Rate offers that are not repeatable are skipped once their
			// PlayerPrefs flag is "true"; Watch, Game of Day and Offerwall offers are shown
			// whenever the data lists them.
			switch(offerParams.OfferType) {
				case DmOfferType.AdColony :
					costLabel.label.text = "WATCH";
					LgiGUIManager.onlyInstance.InstallClickEventOverride(buyButton, WatchVideoClickEvent);
					break;

				case DmOfferType.FacebookLike :
					// continue skips the rest of the loop body, so the offer is not added to
					// currentOffers and adds nothing to the area height.
					if(!offerParams.Repeatable && bool.Parse(PlayerPrefs.GetString("LikeUs", "false"))) {
						continue;
					}
					costLabel.label.text = "LIKE";
					LgiGUIManager.onlyInstance.InstallClickEventOverride(buyButton, FacebookLikeClickEvent);
					break;

				case DmOfferType.FacebookPost :
					if(!offerParams.Repeatable && bool.Parse(PlayerPrefs.GetString("PostedMessage", "false"))) {
						continue;
					}
					costLabel.label.text = "POST";
					LgiGUIManager.onlyInstance.InstallClickEventOverride(buyButton, FacebookPostClickEvent);
					break;

				case DmOfferType.GameOfDay :
					costLabel.label.text = "VIEW";
					LgiGUIManager.onlyInstance.InstallClickEventOverride(buyButton, null);
					break;

				case DmOfferType.Offerwall :
					costLabel.label.text = "VIEW";
					LgiGUIManager.onlyInstance.InstallClickEventOverride(buyButton, OfferwallClickEvent);
					break;

				case DmOfferType.Rate :
					if(!offerParams.Repeatable && bool.Parse(PlayerPrefs.GetString("RatedUs", "false"))) {
						continue;
					}
					costLabel.label.text = "RATE";
					LgiGUIManager.onlyInstance.InstallClickEventOverride(buyButton, RateClickEvent);
					break;
			}

			// Only offers that reach this point can later be found by RemoveOffer.
			offers.Add(new IncentiveOffer(newIAPContainer, offerParams));
			newIAPContainer.setEnabled(true);
			incentivesScroll.areaHeight += newIAPContainer.positionAndSize.height;
		}
		// ArrayList.ToArray with a type gives a typed array; with no offers it is empty, not null.
		currentOffers = (IncentiveOffer[])offers.ToArray(typeof(IncentiveOffer));
		incentivesScroll.ignoreDisabledElements = true;
		incentivesScroll.refreshRect();
	}

	/// <summary>
	/// Posting needs Parse available and a logged in Facebook user; otherwise only an error alert
	/// is shown.
	/// </summary>
	public void FacebookPostClickEvent(iGUIElement caller) {
		if(LgParseManager.GetApi().IsAvailable() && LgParseManager.GetApi().IsFacebookLoggedIn()) {
			LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
			LgParseManager.GetApi().PostFacebookMessage(LgParseManager.GetApi().GetFacebookUsername() + DmStaticArgs.FB_POST_MESSAGE, DmStaticArgs.PROMO_PAGE, DmStaticArgs.FB_POST_TITLE, DmStaticArgs.FB_POST_ICON, "Download the app right now for your mobile device!");
			// Saved after the post request is sent, so PostMessageResult can set this offer's flag
			// when the result arrives.
			facebookOffer = (DmIncentedOffersParams)caller.userData;
		} else {
			LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error", "This feature doesn't seem to be avaialable right now. Try again later!", "Ok");
		}
	}

	public void FacebookLikeClickEvent(iGUIElement caller) {
		if(LgEtceteraWrapper.GetApi().IsAvailable()) {
			LgEtceteraWrapper.GetApi().ShowWebPage(DmStaticArgs.FB_PRODUCT_PAGE);
			// The row is hidden when the page opens, before ReturnedFromWeb grants the reward.
			RemoveOffer(DmOfferType.FacebookLike);
		}
	}

	/// <summary>
	/// Nothing happens if Etcetera is unavailable; the reward comes later through RatingComplete.
	/// </summary>
	public void RateClickEvent(iGUIElement caller) {
		if(LgEtceteraWrapper.GetApi().IsAvailable()) {
			LgEtceteraWrapper.GetApi().AskForReviewNow("Rate Us!",
				"Give us a 5 star rating to recieve 250 credits!",
				LgCore.EngineParams.W3iPublisherPackageName,
				LgCore.EngineParams.AppleUrl);
		}
	}

	public void OfferwallClickEvent(iGUIElement caller) {
		if(LgW3iPublisherManager.GetApi().IsAvailable()) {
			LgW3iPublisherManager.GetApi().ShowOfferWall();
		} else {
			LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error", "This feature doesn't seem to be avaialable right now. Try again later!", "Ok");
		}
	}

	public void GameOfDayClickEvent(iGUIElement caller) {
	}

	/// <summary>
	/// The offer's user flag is set when the video starts, not when V4VCFinished reports the
	/// result.
	/// </summary>
	public void WatchVideoClickEvent(iGUIElement caller) {
		if(LgAdColonyManager.GetApi().IsAvailable()) {
			LgAdColonyManager.GetApi().PlayV4VC(DmStaticData.INCENTIVE_SCREEN_AD_ID);
			DmIncentedOffersParams offerParams = (DmIncentedOffersParams)caller.userData;
			// Offers with no FlagName set no user flag.
			if(!string.IsNullOrEmpty(offerParams.FlagName)) {
				DmInstanceData.data.SetUserFlag(offerParams.FlagName, true);
			}
        } else {
			LgEtceteraWrapper.GetApi().ShowAlertWithTitleMessageAndButton("Error", "This feature doesn't seem to be avaialable right now. Try again later!", "Ok");
		}
	}

	/// <summary>
	/// Hides the first row of the given type and shrinks the scroll area by its height; a type with
	/// no row changes nothing.
	/// </summary>
	public void RemoveOffer(DmOfferType type) {
		for(int x = 0; x < currentOffers.Length; x++) {
			IncentiveOffer thisOffer = currentOffers[x];
			if(thisOffer.thisOfferParam.OfferType == type) {
				thisOffer.guiObject.setEnabled(false);
				// Keeps areaHeight equal to the sum of the visible rows, matching how
				// PopulateIncentiveOffers built it.
				incentivesScroll.areaHeight -= thisOffer.guiObject.positionAndSize.height;
				incentivesScroll.refreshRect();
				break;
			}
		}
	}

	/// <summary> 
	/// State used to fade the incentives container in.
	/// </summary>
	public class FadeInState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmIncentivePortalFsm mainFsm;

		/// <summary>
		/// Construct a new fade in state.
		/// </summary>
		/// <param name="parent">State machine hosting this state.</param>
		public FadeInState(LgFsm parent) : base(parent) {
			mainFsm = (DmIncentivePortalFsm)parent;
		}

		/// <summary>
		/// Called once every game loop.
		/// </summary>
		public override void DoUpdate() {
		}

		/// <summary>
		/// Called when state is entered.
		/// </summary>
		public override void EnterState() {
			EvbeNia.LgBaseClass.DebugLog("EnterState of FadeInState in DmIncentivesPortalFsm");
			LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
			// Reads the current balance from instance data before the screen fades in, so the
			// label is right on the first visible frame.
			mainFsm.SetCreditLabelAmount(DmInstanceData.data.Stars);
			// Rows are built before the container is enabled and the fade starts.
			mainFsm.PopulateIncentiveOffers();
			mainFsm.incentivesContainer.setEnabled(true);
			mainFsm.fadeFsm.FadeSceneIn(.5f);
			// Subscribed per entry and removed in FadeComplete, so each fade in moves to the login
			// prompt only once.
			mainFsm.fadeFsm.FadeComplete += FadeComplete;
			LgiGUIManager.GetElement<iGUIContainer>("3-CurrencyCount").setEnabled(true);
			mainFsm.backButton.setEnabled(true);
		}

		/// <summary>
		/// Called when state is exited.
		/// </summary>
		public override void ExitState() {
			EvbeNia.LgBaseClass.DebugLog("ExitState of FadeInState in DmIncentivesPortalFsm");
			LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
		}

		void FadeComplete() {
			mainFsm.fadeFsm.FadeComplete -= FadeComplete;
			// Every fade in leads to the login prompt, which goes on to idle at once when Facebook
			// is already logged in.
			SwapState(mainFsm.promptForLoginState);
		}
	}

	/// <summary>
	/// Prompt for login state.
	/// </summary>
	public class PromptForLoginState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmIncentivePortalFsm mainFsm;

		/// <summary>
		/// Construct a new PromptForLoginState.
		/// </summary>
		/// <param name="parent">State machine hosting this state.</param>
		public PromptForLoginState(LgFsm parent) : base(parent) {
			mainFsm = (DmIncentivePortalFsm)parent;
		}

		/// <summary>
		/// Called when every game loop.
		/// </summary>
		public override void DoUpdate() {
			// Polled each frame because the prompt popup is shown without a callback; return
			// values other than OkHit and CancelHit leave the state waiting.
			DmPopupDialogueFsm.PopupReturnValue lastPopupResponse = DmPopupDialogueFsm.QueryPopup();
			switch(lastPopupResponse) {
				case DmPopupDialogueFsm.PopupReturnValue.CancelHit :
					DmPersistentFsm.TrackEvent("IncentiveScreenFacebookOptOut");
					SwapState(mainFsm.fadeOutState);
					break;

				case DmPopupDialogueFsm.PopupReturnValue.OkHit:
					// The login result arrives later in LoginResult; swapping to no state here
					// stops the polling until then.
					LgParseManager.GetApi().LoginFacebookUser();
					if(EvbeNia.LgBaseClass.IsEditor()) {
						Application.OpenURL("http:\\login.example\\FacebookApps\\BrarirenLogin.html");
					}
					DmPersistentFsm.TrackEvent("IncentiveScreenFacebookOptIn");
					SwapState(null);
					break;
			}
		}

		/// <summary>
		/// Called when entering the state.
		/// </summary>
		public override void EnterState() {
			EvbeNia.LgBaseClass.DebugLog("EnterState of PromptForLoginState in DmIncentivesPortalFsm");
			// Three cases: already logged in goes to idle, a saved earlier login logs in again
			// without asking, and otherwise the player is asked with a popup.
			if(LgParseManager.GetApi().IsFacebookLoggedIn()) {
				SwapState(DmIncentivePortalFsm.onlyInstance.idleState);
			} else if(System.Convert.ToBoolean(PlayerPrefs.GetString("LoggedInFacebook", "false"))) {
				LgParseManager.GetApi().LoginFacebookUser();
				if(EvbeNia.LgBaseClass.IsEditor()) {
					Application.OpenURL("http:\\login.example\\FacebookApps\\BrarirenLogin.html");
				}
			} else {
				DmPopupDialogueFsm.DisplayPopup("Facebook Required!", "Please log in to Facebook to continue. Logging in to Facebook will allow you to link all current and future Northwind Studio Brariren products together.", "Ok", "Cancel");
			}
		}

		/// <summary>
		/// Called when exiting the state.
		/// </summary>
		public override void ExitState() {
			EvbeNia.LgBaseClass.DebugLog("ExitState of PromptForLoginState in DmIncentivesPortalFsm");
		}
	}

	/// <summary>
	/// Idle state.
	/// </summary>
	public class IdleState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmIncentivePortalFsm mainFsm;

		/// <summary>
		/// Construct a new idle state instance.
		/// </summary>
		/// <param name="parent">The hosting instance.</param>
		public IdleState(LgFsm parent) : base(parent) {
			mainFsm = (DmIncentivePortalFsm)parent;
		}

		/// <summary>
		/// Called once every game loop.
		/// </summary>
		public override void DoUpdate() {
			// Refreshed every frame so credits granted by any callback show while the screen is
			// idle.
			mainFsm.SetCreditLabelAmount(DmInstanceData.data.Stars);
		}

		/// <summary>
		/// iGUI event callback.
		/// </summary>
		/// <param name="caller">The element that broadcast the event.</param>
		/// <returns>True if the event is to be consumed, false otherwise.</returns>
		public override bool iGUIClickEvent(iGUIElement caller) {
			EvbeNia.LgBaseClass.DebugLogWarning("ClickEvent : " + caller.name);
			bool toReturn = false;
			// Any element whose name contains "BackButton" counts; other clicks are not consumed
			// and go on to the next handler.
			if(caller.name.Contains("BackButton")) {
				toReturn = true;
                SwapState(mainFsm.fadeOutState);
			}
			return toReturn;
		}

		/// <summary>
		/// Called when state is entered.
		/// </summary>
		public override void EnterState() {
			EvbeNia.LgBaseClass.DebugLog("EnterState of IdleState in DmIncentivesPortalFsm");
			LgiGUIManager.onlyInstance.AddListener(this);
		}

		/// <summary>
		/// Called when state is exited.
		/// </summary>
		public override void ExitState() {
			EvbeNia.LgBaseClass.DebugLog("ExitState of IdleState in DmIncentivesPortalFsm");
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}

	/// <summary>
	/// Fade out state used.
	/// </summary>
	public class FadeOutState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmIncentivePortalFsm mainFsm;

		/// <summary>
		/// Construct a new FadeOutState.
		/// </summary>
		/// <param name="parent">State machine hosting this state.</param>
		public FadeOutState(LgFsm parent) : base(parent) {
			mainFsm = (DmIncentivePortalFsm)parent;
		}

		/// <summary>
		/// Called when every game loop.
		/// </summary>
		public override void DoUpdate() {
		}

		/// <summary>
		/// Called when entering the state.
		/// </summary>
		public override void EnterState() {
			EvbeNia.LgBaseClass.DebugLog("EnterState of FadeOutState in DmIncentivesPortalFsm");
			// Container and back button are hidden as the fade out starts, so no further clicks
			// reach the rows.
			mainFsm.fadeFsm.FadeSceneOut(.5f);
			mainFsm.fadeFsm.FadeComplete += FadeComplete;
			mainFsm.incentivesContainer.setEnabled(false);
			mainFsm.backButton.setEnabled(false);
		}

		/// <summary>
		/// Called when exiting the state.
		/// </summary>
		public override void ExitState() {
			EvbeNia.LgBaseClass.DebugLog("ExitState of FadeOutState in DmIncentivesPortalFsm");
		}

		void FadeComplete() {
			mainFsm.fadeFsm.FadeComplete -= FadeComplete;
			// Stop runs first so this screen's listeners are removed before the title screen takes
			// over.
			mainFsm.Stop();
			mainFsm.parentFsm.ReturnToMenu();
		}
	}
}

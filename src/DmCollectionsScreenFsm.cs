/*
 * Runs the card collection screen as a state machine. The constructor looks up the UI elements by
 * name, installs the button handlers and creates the states. Start enters the loading state, which
 * loads two asset bundles, waits until no level is loading plus one more second, fetches the
 * texture arrays and clones one card view per card, then hands over to fade-in, idle (drag, snap
 * and buttons), optional Facebook login, and fade-out back to the title screen. The states share
 * the outer instance's fields: cardsList and currentCardIndex pick the shown card, playerCards
 * maps each card's objectId to its cloned view, and cardToPurchase carries the card from the buy
 * click to the star-spend callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using EvbeNia.Parse;
using EvbeNia.Brariren;
using iGUI;

/// <summary>
/// Every state holds a cast reference to this object and reads its private fields directly; the
/// static onlyInstance is set in the constructor and cleared in Destroy.
/// </summary>
public class DmCollectionsScreenFsm : LgFsm
{
    /// <summary>
    /// Pairs a cloned card view with its card data and that clone's description list; it is stored
    /// in playerCards and handed to the enable button as userData so the click handler can recover
    /// the card.
    /// </summary>
    public class PlayerCards
    {
        public iGUIElement element;
        public DmCardHash cardHash;
        public iGUIListBox descriptionList;

        public PlayerCards(iGUIElement element, DmCardHash cardHash, iGUIListBox descriptionList)
        {
            this.element = element;
            this.cardHash = cardHash;
            this.descriptionList = descriptionList;
        }
    }

    /// <summary>
    /// All element lookups happen here, before Start, so every field the states use is filled
    /// before WaitForLoadState runs.
    /// </summary>
    public DmCollectionsScreenFsm() : base("LgCollectionsScreenFsm")
    {
        onlyInstance = this;

        // The manager is initialised before any GetElement call below, since every lookup goes
        // through it.
        LgiGUIManager.Init(false);
        fadeFsm = new DmFadeFsm();
        fadeFsm.Start();

        assetData = DmPersistentFsm.GetPanelAssetData();
        cardSceneHash = assetData.GetAssetByBundleType(DmBundleType.CardAssets);
        conceptSceneHash = assetData.GetAssetByBundleType(DmBundleType.ConceptArt);

        // Copies the cards out of the persistent params in index order; this order fixes each
        // card's scroll page and the value of currentCardIndex.
        ArrayList cardList = new ArrayList();
        for (int i = 0; i < DmPersistentFsm.GetCardsParams().GetCardCount(); ++i)
        {
            cardList.Add(DmPersistentFsm.GetCardsParams().GetCard(i));
        }
        cardsList = (DmCardHash[])cardList.ToArray(typeof(DmCardHash));

        // setup details
        cardParent = LgiGUIManager.GetElement<iGUIContainer>("CardParent");
        cardScrollView = LgiGUIManager.GetElement<iGUIScrollView>("CardScrollView", cardParent);
        // CardContainer is the template that SetUpCards clones once per card.
        cardContainer = LgiGUIManager.GetElement<iGUIElement>("CardContainer", cardScrollView);
        indicatorLeft = LgiGUIManager.GetElement<iGUIImage>("IndicatorLeft", cardParent);
        indicatorRight = LgiGUIManager.GetElement<iGUIImage>("IndicatorRight", cardParent);

        var descList = LgiGUIManager.GetElement<iGUIListBox>("DescriptionList", cardContainer);

        unlockableContainer = LgiGUIManager.GetElement<iGUIElement>("UnlockableContainer");
        unlockableScroll = LgiGUIManager.GetElement<iGUIScrollView>("UnlockableScroll", unlockableContainer);
        unlockableImageAsset = LgiGUIManager.GetElement<iGUIImage>("ImageAsset", unlockableScroll);

        unlockableBackButton = LgiGUIManager.GetElement<iGUIButton>("BackButton", unlockableContainer);
        // The unlockable viewer's BackButton is looked up under unlockableContainer, separate from
        // the screen-level BackButton fetched further down.
        LgiGUIManager.onlyInstance.InstallClickEventOverride(unlockableBackButton, this.UnlockableBackButtonClickEvent);

        LgiGUIManager.DisableElementTrigger(cardScrollView);
        LgiGUIManager.DisableElementTrigger(descList);

        // Each arrow indicator gets its own looping ping-pong scale animation, registered with the
        // animation manager.
        LgiGUIAnimationManager.LgiGUIScaleAnimation animation =
                new LgiGUIAnimationManager.LgiGUIScaleAnimation(0.3f, LgiGUIAnimationManager.LgLoopType.pingpong, LgiGUIAnimationManager.LgInterpType.linear,
                                                                indicatorLeft, null, 0.85f, 1);
        LgiGUIAnimationManager.onlyInstance.AddListener(animation);

        animation = new LgiGUIAnimationManager.LgiGUIScaleAnimation(0.3f, LgiGUIAnimationManager.LgLoopType.pingpong, LgiGUIAnimationManager.LgInterpType.linear,
                                                                    indicatorRight, null, 0.85f, 1);
        LgiGUIAnimationManager.onlyInstance.AddListener(animation);

        statsContainer = LgiGUIManager.GetElement<iGUIElement>("StatsContainer");
        cardInformationPanel = LgiGUIManager.GetElement<iGUIElement>("CardInformationPanel", statsContainer);
        cardTitleLabel = LgiGUIManager.GetElement<iGUILabel>("CardTitleLabel", cardInformationPanel);
        cardNumberLabel = LgiGUIManager.GetElement<iGUILabel>("CardNumberLabel", cardInformationPanel);
        unlockDescriptionLabel = LgiGUIManager.GetElement<iGUILabel>("UnlockDescriptionLabel", cardInformationPanel);
        unlocksHeader = LgiGUIManager.GetElement<iGUILabel>("UnlocksHeader", cardInformationPanel);
        enableButton = LgiGUIManager.GetElement<iGUIButton>("EnableButton", cardInformationPanel);
        buyButton = LgiGUIManager.GetElement<iGUIButton>("BuyButton", cardInformationPanel);
        unlockImage = LgiGUIManager.GetElement<iGUIImage>("UnlockedImage", cardInformationPanel);
        preReqLabel = LgiGUIManager.GetElement<iGUILabel>("PreReqHeader", cardInformationPanel);

        LgiGUIManager.DisableElementTrigger(statsContainer);
        LgiGUIManager.DisableElementTrigger(cardInformationPanel);
        LgiGUIManager.DisableElementTrigger(cardNumberLabel);
        LgiGUIManager.DisableElementTrigger(unlockDescriptionLabel);
        LgiGUIManager.DisableElementTrigger(unlocksHeader);

        LgBaseClass.DebugLogWarning("GetType : " + cardScrollView.userData.GetType().ToString());
        LgBaseClass.DebugLogWarning("UserData isSubClass : " + cardScrollView.userData.GetType().IsSubclassOf(typeof(LgiGUIManager.UserData)));
        LgBaseClass.DebugLogWarning("UserData isType : " + (cardScrollView.userData.GetType() == typeof(LgiGUIManager.UserData)));

        // reqsScroll holds the numbered requirement rows that UpdateStatCard fills and hides.
        reqsScroll = LgiGUIManager.GetElement<iGUIContainer>("CardReqsScroll", cardInformationPanel);

        backButton = LgiGUIManager.GetElement<iGUIButton>("BackButton");
        LgiGUIManager.onlyInstance.InstallClickEventOverride(backButton, this.BackButtonClickEvent);

        LgiGUIManager.onlyInstance.InstallClickEventOverride(enableButton, this.EnableButtonClickEvent);
        LgiGUIManager.onlyInstance.InstallClickEventOverride(buyButton, this.BuyButtonClickEvent);

        pointsLabel = LgiGUIManager.GetElement<iGUILabel>("TokenCount");

        playerCards = new Dictionary<string, PlayerCards>();

        // The states are built last because each constructor casts this parent and keeps the
        // reference.
        waitForLoadState = new WaitForLoadState(this);
        fadeInState = new FadeInState(this);
        idleState = new IdleState(this);
        fadeOutState = new FadeOutState(this);
        logInFacebookState = new LogInFacebookState(this);

        DmPersistentFsm.TrackEvent("EnteredCollections");
    }

    /// <summary>
    /// Clears the static reference after the base teardown.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();

        onlyInstance = null;
    }

    /// <summary>
    /// Start only enters the loading state; card cloning is deferred until the bundles have loaded.
    /// </summary>
    public override void Start()
    {
        base.Start();

        SwapState(waitForLoadState);
    }

    /// <summary>
    /// Hides the full-screen unlockable viewer opened by the image case of EnableButtonClickEvent.
    /// </summary>
    public void UnlockableBackButtonClickEvent(iGUIElement caller)
    {
        unlockableContainer.setEnabled(false);
    }

    /// <summary>
    /// Relies on UpdateStatCard having stored a PlayerCards in enableButton.userData; the card's
    /// UnlockType picks the action, and UnlockNone does nothing.
    /// </summary>
    public void EnableButtonClickEvent(iGUIElement caller)
    {
        PlayerCards playerCard = (PlayerCards)caller.userData;
        LgBaseClass.DebugLogWarning("Enable clicked for card : " + playerCard.cardHash.Title);

        DmCardHash cardHash = playerCard.cardHash;

        switch (cardHash.UnlockItem.UnlockType)
        {
            case DmUnlockType.UnlockImage:
            {
                Texture texture = conceptArtTextureHandler.GetTextureByName(cardHash.UnlockItem.Image);

                // The scroll area is at least screen size in each axis while the image keeps its
                // own size; e.g. an 800x2000 image on a 1024x768 screen gives an area of
                // 1024x2000.
                int height = (int)cardHash.UnlockItem.SizeXY.y;
                int width = (int)cardHash.UnlockItem.SizeXY.x;

                if (height < Screen.height)
                {
                    height = Screen.height;
                }

                if (width < Screen.width)
                {
                    width = Screen.width;
                }

                unlockableScroll.areaHeight = height;
                unlockableScroll.areaWidth = width;

                unlockableImageAsset.setHeight(cardHash.UnlockItem.SizeXY.y);
                unlockableImageAsset.setWidth(cardHash.UnlockItem.SizeXY.x);

                unlockableImageAsset.image = texture;

                unlockableContainer.setEnabled(true);
            }
            break;

            case DmUnlockType.UnlockMusic:
            {
                // Toggles music: if this card's track is already active it switches to "Default"
                // and labels the button "Set", otherwise it activates the track and labels it
                // "Disable".
                string fileName = cardHash.UnlockItem.Music;

                string enableButtonDisplayName = "Disable";
                if (DmInstanceData.data.ActiveMusicFile.Equals(cardHash.UnlockItem.Music))
                {
                    enableButtonDisplayName = "Set";

                    // stop the music
                    fileName = "Default";
                }

                DmInstanceData.SetActiveMusicFile(fileName);
                // The label written here stays until UpdateStatCard runs again, which replaces
                // "Set" with the unlock item's DisplayName.
                enableButton.label.text = enableButtonDisplayName;
            }
            break;

            case DmUnlockType.UnlockUrl:
            {
                Application.OpenURL(cardHash.UnlockItem.Url);
            }
            break;

            case DmUnlockType.UnlockNone:
            {
            }
            break;
        }
    }

    /// <summary>
    /// Relies on UpdateStatCard having stored the DmCardHash in buyButton.userData. The checks run
    /// in order: online, logged in, enough stars. Only the last path spends; stars equal to the
    /// cost are enough, e.g. 5 stars buy a card costing 5.
    /// </summary>
    public void BuyButtonClickEvent(iGUIElement caller)
    {
        DmPersistentFsm.TrackEvent("BuyButtonClickStart");

        DmCardHash card = (DmCardHash)caller.userData;
        LgBaseClass.DebugLogWarning("Buy clicked for card : " + card.Title);

        if (!LgOnlineManager.IsOnline())
        {
            DmPopupDialogueFsm.DisplayPopup("Error", "Can't communicate with the server. Check your Internet connection.", "Ok", null, null, DmPopupSize.Small);
        }
        else if (!DmParseUserFsm.IsReady())
        {
            DmPopupDialogueFsm.DisplayPopup("Error", "You need to be logged into Facebook to make purchases.", "Login", "Cancel", BuyButtonFacebookLoginCallback, DmPopupSize.Large);
        }
        else if (DmInstanceData.data.Stars >= card.Cost)
        {
            // The progress indicator shown here is hidden again at the start of SpenStarsCallback,
            // whatever the result.
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
            // Remembered because the spend callback only receives success, error and an opaque
            // param.
            cardToPurchase = card;
            DmParseUserFsm.onlyInstance.SpendStars(card.Cost, SpenStarsCallback);
        }
        else
        {
            DmPersistentFsm.TrackEvent("BuyNotEnoughFail");
            DmPopupDialogueFsm.DisplayPopup("Error", "Not enough currency!", "Ok", null, null, DmPopupSize.Small);
        }
    }

    /// <summary>
    /// Handles the login prompt from BuyButtonClickEvent: "Login" (OkHit) enters
    /// LogInFacebookState, and any other value leaves the screen unchanged.
    /// </summary>
    public void BuyButtonFacebookLoginCallback(DmPopupDialogueFsm.PopupReturnValue value)
    {
        switch (value)
        {
            case DmPopupDialogueFsm.PopupReturnValue.OkHit:
            {
                SwapState(logInFacebookState);
            }
            break;

            case DmPopupDialogueFsm.PopupReturnValue.CancelHit:
            {
                // nothing to do
            }
            break;

        }
    }

    /// <summary>
    /// On success the purchased card's user flag is set, which IsCardUnlocked treats as unlocked
    /// even when prerequisites are unmet, then the panel is rebuilt for currentCardIndex.
    /// </summary>
    public void SpenStarsCallback(bool success, string error, object param)
    {        
        LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);

        if (success)
        {
            DmPersistentFsm.TrackEvent("BuySuccess");

            DmPopupDialogueFsm.DisplayPopup("Success", "Card unlocked!", "Ok", null, null, DmPopupSize.Small);
            DmInstanceData.data.SetUserFlag(cardToPurchase.UserFlag, false);
            UpdateStatCard(false);
        }
        else
        {
            DmPersistentFsm.TrackEvent("BuySpendStarsFail");

            DmPopupDialogueFsm.DisplayPopup("Error", error);
        }
    }

    public void BackButtonClickEvent(iGUIElement caller)
    {
        SwapState(fadeOutState);
    }

    /// <summary>
    /// Lays the cards out side by side, one page of cardParent's width apart, and sizes the scroll
    /// area to fit all of them; it must run after the texture handlers are assigned because
    /// unlocked cards load their artwork here.
    /// </summary>
    public void SetUpCards()
    {
        cardScrollView.ignoreDisabledElements = false;

        // we need to iterate through the loop and set up the actual cards per offset
        cardScrollView.areaWidth = 0.0f;
        for (int i = 0; i < cardsList.Length; ++i)
        {
            DmCardHash cardHash = cardsList[i];
            LgBaseClass.DebugLogWarning("card : " + cardHash.Title);

            // clone
            iGUIElement element = LgiGUIManager.CloneElement(cardContainer);
            // The index prefix gives each clone a distinct name.
            element.name = i + "-" + element.name;

            // x = i * page + page/2 - cardWidth/2, where page = cardParent width fraction *
            // Screen.width; e.g. a 0.5 fraction on a 1000 px screen with a 200 px card puts card 0
            // at 150 and card 1 at 650.
            element.setPosition(new Vector2(i * (cardParent.positionAndSize.width * Screen.width) + (cardParent.positionAndSize.width * Screen.width * 0.5f - (element.positionAndSize.width * 0.5f)), 0.5f));

            var descList = LgiGUIManager.GetElement<iGUIListBox>("DescriptionList", element);
            var descListLabel = LgiGUIManager.GetElement<iGUILabel>("CardDescription", descList);

            // Card text stores line breaks as the two characters backslash and n; they become real
            // newlines here.
            string cardText = cardHash.CardText.Replace("\\n", string.Empty + '\n');
            descListLabel.label.text = cardText;

            // set up tier element
            iGUIContainer tierContainer = LgiGUIManager.GetElement<iGUIContainer>(cardHash.CardTier + "TierContainer", element);
            tierContainer.setEnabled(true);

            bool metPreReqs = IsCardUnlocked(cardHash);
            LgBaseClass.DebugLogWarning("metPreReqs : " + metPreReqs);

            // An unlocked card has its user flag set at setup, so later checks of that flag alone
            // see it as owned.
            if (metPreReqs)
            {
                DmInstanceData.data.SetUserFlag(cardHash.UserFlag, false);
            }

            // Only unlocked cards get their artwork and description; locked clones keep whatever
            // the template shows.
            if (metPreReqs)
            {
                // unlocked
                iGUIImage image = LgiGUIManager.GetElement<iGUIImage>("CardImage", element);
                image.image = cardsTextureHandler.GetTextureByName(cardHash.TextureName);

                // set up container
                LgiGUIManager.GetElement<iGUIElement>("DescriptionList", element).setEnabled(true);
            }

            element.refreshRect();
            element.setEnabled(true);
            // Dictionary.Add throws on a repeated key, so objectIds must be unique across
            // cardsList.
            playerCards.Add(cardHash.objectId, new PlayerCards(element, cardHash, descList));

            // The scroll area grows by one page per card, so n cards give an area n pages wide.
            cardScrollView.areaWidth += cardParent.positionAndSize.width * Screen.width;
        }

        cardScrollView.ignoreDisabledElements = true;
        cardScrollView.refreshRect();
    }

    // cleaning and updating the card
    public void UpdateStatCard(bool turnOff = false)
    {
        DmCardHash cardHash = cardsList[currentCardIndex];
        PlayerCards playerCard = playerCards[cardHash.objectId];

        bool metPreReqs = true;

        // reqs
        int reqCount = cardHash.GetPrereqCount();
        string reqText = string.Empty;
        // Prerequisite i fills the row named "(i+1)-ReqContainer", and its checkmark shows whether
        // that flag is set.
        for (int i = 0; i < reqCount; ++i)
        {
            DmUserFlagHash reqHash = cardHash.GetPrereq(i);

            iGUIContainer reqContainer = LgiGUIManager.GetElement<iGUIContainer>((i + 1) + "-ReqContainer", cardInformationPanel);
            iGUILabel reqLabel = LgiGUIManager.GetElement<iGUILabel>("CardReqsLabel", reqContainer);
            iGUIImage checkMark = LgiGUIManager.GetElement<iGUIImage>("Checkmark", reqContainer);

            reqContainer.setEnabled(true);

            reqLabel.label.text = reqHash.Description;

            if (!DmInstanceData.data.GetUserFlag(reqHash.FlagName))
            {
                metPreReqs = false;
                checkMark.setEnabled(false);
            }
            else
            {
                checkMark.setEnabled(true);
            }
        }

        // hide all requirements when turned off
        if (turnOff)
        {
            reqCount = 0;
        }

        // Hides the unused rows out of three; e.g. one prerequisite leaves rows 2 and 3 hidden.
        for (int i = reqCount; i < 3; ++i)
        {
            iGUIContainer reqContainer = LgiGUIManager.GetElement<iGUIContainer>((i + 1) + "-ReqContainer", cardInformationPanel);
            reqContainer.setEnabled(false);
        }

        // A failed prerequisite can still be overridden by the card's own user flag, for example
        // after a purchase.
        if (!metPreReqs)
        {
            metPreReqs = IsCardUnlocked(cardHash);
        }

        // Unlocked shows the artwork and the unlocked image and hides the requirement list; locked
        // shows the list and its header instead.
        if (metPreReqs)
        {
            iGUIImage image = LgiGUIManager.GetElement<iGUIImage>("CardImage", playerCard.element);
            image.image = cardsTextureHandler.GetTextureByName(cardHash.TextureName);

            unlockImage.setEnabled(true);
            reqsScroll.setEnabled(false);
            preReqLabel.setEnabled(false);
        }
        else
        {
            unlockImage.setEnabled(false);
            reqsScroll.setEnabled(true);
            preReqLabel.setEnabled(true);
        }

        LgiGUIManager.GetElement<iGUIElement>("DescriptionList", playerCard.element).setEnabled(metPreReqs);

        cardTitleLabel.label.text = !turnOff ? cardHash.Title : string.Empty;
        cardNumberLabel.label.text = !turnOff ? cardHash.CardId.ToString() : string.Empty;

        // Buy is offered only while the card's own flag is unset; a cost of -1 keeps the button
        // disabled, though its label still reads "x-1 BUY".
        if (!DmInstanceData.data.GetUserFlag(cardHash.UserFlag) && !turnOff)
        {
            buyButton.userData = cardHash;

            int cost = cardHash.Cost;
            buyButton.label.text = "x" + cost + " BUY";

            if (cost != -1)
            {
                buyButton.setEnabled(true);
            }
            else
            {
                buyButton.setEnabled(false);
            }
        }
        else
        {
            buyButton.setEnabled(false);
        }

        // set up enable button
        if (cardHash.UnlockItem != null && !turnOff)
        {
            unlockDescriptionLabel.label.text = cardHash.UnlockItem.Description;
            enableButton.userData = playerCard;

            if (metPreReqs)
            {
                string buttonText = cardHash.UnlockItem.DisplayName;

                if (cardHash.UnlockItem.UnlockType == DmUnlockType.UnlockMusic)
                {
                    LgBaseClass.DebugLogWarning("Current music file : " + DmInstanceData.data.ActiveMusicFile);

                    // When this card's track is the active music the button offers "Disable"
                    // instead of the item's display name.
                    if (DmInstanceData.data.ActiveMusicFile.Equals(cardHash.UnlockItem.Music))
                    {
                        buttonText = "Disable";
                    }
                }

                enableButton.label.text = buttonText;
                enableButton.setEnabled(true);
            }
        }
        else
        {
            enableButton.setEnabled(false);
            unlockDescriptionLabel.label.text = "None";
        }

        // unlockImage is only forced off here; otherwise it keeps the state chosen by the lock
        // check above.
        if (turnOff)
        {
            unlockDescriptionLabel.setEnabled(false);
            unlockImage.setEnabled(false);
            unlocksHeader.setEnabled(false);
        }
        else
        {
            unlockDescriptionLabel.setEnabled(true);
            unlocksHeader.setEnabled(true);
        }
    }

    /// <summary>
    /// A card is unlocked when every prerequisite flag is set, or failing that when its own user
    /// flag is set; a card with no prerequisites is always unlocked, and one with two prerequisites
    /// where only one is set depends on its own flag.
    /// </summary>
    public bool IsCardUnlocked(DmCardHash card)
    {
        bool metPreReqs = true;

        // detect if card should be in locked or unlocked mode
        int reqCount = card.GetPrereqCount();
        for (int i = 0; i < reqCount; ++i)
        {
            DmUserFlagHash reqHash = card.GetPrereq(i);
            if (!DmInstanceData.data.GetUserFlag(reqHash.FlagName))
            {
                metPreReqs = false;
            }
        }

        if (!metPreReqs)
        {
            metPreReqs = DmInstanceData.data.GetUserFlag(card.UserFlag);
        }

        return metPreReqs;
    }

    public void SetCreditLabelAmount(int amount)
    {
        pointsLabel.label.text = amount.ToString();
    }

    /// <summary>
    /// Starts both bundle loads on entry, then waits in DoUpdate until the level load finishes and
    /// one more second has passed before building the cards and moving to FadeInState.
    /// </summary>
    public class WaitForLoadState : LgFsmState
    {
        private DmCollectionsScreenFsm mainFsm;
        private float delay = 0.0f;

        public WaitForLoadState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmCollectionsScreenFsm)parent;
        }

        public override void DoUpdate()
        {
            if (!Application.isLoadingLevel)
            {
                // Time only accumulates on frames with no level loading, and it is not reset if
                // loading starts again.
                delay += GetDeltaTime();
                if (delay >= 1.0f)
                {
                    // The parent objects come from the loaded bundles, so they are looked up only
                    // after the wait; SetUpCards needs cardsTextureHandler.
                    mainFsm.cardsTextureHandler = LgBaseClass.FindGameObject("CardsParent").GetComponent<DmDataArray>();
                    mainFsm.conceptArtTextureHandler = LgBaseClass.FindGameObject("ConceptArtParent").GetComponent<DmDataArray>();

                    mainFsm.SetUpCards();

                    SwapState(mainFsm.fadeInState);
                }
            }
        }

        public override void EnterState()
        {
            LgBaseClass.DebugLogWarning("EnterState of WaitForLoadState in DmCollectionsScreenFsm");

            // The bundle id is passed as both of the first two arguments.
            DmStaticArgs.LoadLevel(mainFsm.cardSceneHash.BundleId, mainFsm.cardSceneHash.BundleId, true, false, false);
            DmStaticArgs.LoadLevel(mainFsm.conceptSceneHash.BundleId, mainFsm.conceptSceneHash.BundleId, true, false, false);

            mainFsm.SetCreditLabelAmount(DmInstanceData.data.Stars);

            delay = 0.0f;
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLogWarning("ExitState of WaitForLoadState in DmCollectionsScreenFsm");

            // Hides any loading indicator on the way out.
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
        }
    }

    public class FadeInState : LgFsmState
    {
        private DmCollectionsScreenFsm mainFsm;

        public FadeInState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmCollectionsScreenFsm)parent;
        }

        public override void DoUpdate()
        {
        }

        /// <summary>
        /// Resets to the first card and fills its panel before the containers are shown, so the
        /// fade reveals a filled panel.
        /// </summary>
        public override void EnterState()
        {
            LgBaseClass.DebugLogWarning("EnterState of FadeInState in DmCollectionsScreenFsm");

            mainFsm.fadeFsm.FadeSceneIn(0.2f);
            mainFsm.fadeFsm.FadeComplete += FadeComplete;

            mainFsm.currentCardIndex = 0;
            mainFsm.UpdateStatCard(false);

            mainFsm.cardParent.setEnabled(true);
            mainFsm.statsContainer.setEnabled(true);
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLogWarning("ExitState of FadeInState in DmCollectionsScreenFsm");
        }

        /// <summary>
        /// Unsubscribing matters because FadeOutState subscribes to the same fadeFsm event; left
        /// subscribed, the fade-out's completion would also swap back to IdleState.
        /// </summary>
        private void FadeComplete()
        {
            mainFsm.fadeFsm.FadeComplete -= FadeComplete;

            SwapState(mainFsm.idleState);
        }
    }

    /// <summary>
    /// delayTimer is -1 when no snap is pending; after a snap starts it counts up to 0.35 s, the
    /// length of the scroll animation, and then refreshes the panel. Drags are only applied while
    /// it is -1, so input during a snap is ignored.
    /// </summary>
    public class IdleState : LgFsmState
    {
        private DmCollectionsScreenFsm mainFsm;
        bool canSnap;

        float targetXScrollPos;

        float delayTimer;

        public IdleState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmCollectionsScreenFsm)parent;
        }

        public override void DoUpdate()
        {
            // Refreshed every frame so any star change appears without a screen reload.
            mainFsm.SetCreditLabelAmount(DmInstanceData.data.Stars);

            if (delayTimer != -1.0f) 
            {
                delayTimer += GetDeltaTime();
            }

            if (delayTimer >= 0.35f)
            {
                mainFsm.UpdateStatCard(false);
                delayTimer = -1.0f;
            }

            // Evaluated on the first update after a drag ends; if the view has moved off the last
            // target it snaps to the nearest page, otherwise it only restores the panel that the
            // drag blanked.
            if (mainFsm.cardScrollView.scrollPosition.x != targetXScrollPos && canSnap)
            {
                // detect snap frame
                canSnap = false;
                delayTimer = 0.0f;
                int index = GetCurrentIndex();
                mainFsm.currentCardIndex = index;
                // The target x is the snapped index times the page width, animated over 0.35 s.
                targetXScrollPos = index * (mainFsm.cardParent.positionAndSize.width * LgiGUIManager.GetScreenScaledWidth());
                mainFsm.cardScrollView.scrollTo(new Vector2(targetXScrollPos, 0.0f), 0.35f);

                // The arrows hide at the ends: no left arrow on the first card, no right arrow on
                // the last.
                if (mainFsm.currentCardIndex == 0)
                {
                    mainFsm.indicatorLeft.setEnabled(false);
                }
                else
                {
                    mainFsm.indicatorLeft.setEnabled(true);
                }

                if (mainFsm.currentCardIndex == (mainFsm.cardsList.Length - 1))
                {
                    mainFsm.indicatorRight.setEnabled(false);
                }
                else
                {
                    mainFsm.indicatorRight.setEnabled(true);
                }

            }
            else if (canSnap == true)
            {
                canSnap = false;
                mainFsm.UpdateStatCard(false);
            }
        }

        /// <summary>
        /// Rounds the scroll position to the nearest page: floor to an index, then step up once
        /// past that page's midpoint. With 500 px pages, x=740 gives 1 and x=760 gives 2; x=-100
        /// floors to -1, clears the -250 midpoint and gives 0. The result is not clamped to
        /// cardsList here.
        /// </summary>
        public int GetCurrentIndex()
        {
            // - detect index of element based on position
            float scrollPosX = mainFsm.cardScrollView.scrollPosition.x;
            float elementWidth = mainFsm.cardParent.positionAndSize.width * LgiGUIManager.GetScreenScaledWidth();
            
            int index = Mathf.FloorToInt(scrollPosX / elementWidth);

            int snappedIndex = index;
            float midpointElementCheck = (index * elementWidth) + elementWidth*0.5f;

            if (scrollPosX >= midpointElementCheck)
            {
                snappedIndex = index + 1;
            }

            return snappedIndex;
        }

        public override void DoDragging(Vector2 deltaPos, Vector2 screenPos)
        {
            if (delayTimer == -1.0f)
            {
                // Horizontal movement is scaled by 4.5 times the template card's width; moves
                // under 0.1 are ignored.
                float dragDelta = deltaPos.x * (mainFsm.cardContainer.positionAndSize.width * 4.5f);

                DmCardHash cardHash = mainFsm.cardsList[mainFsm.currentCardIndex];
                PlayerCards playerCard = mainFsm.playerCards[cardHash.objectId];

                // check if scrolling the description
                iGUIListBox descList = playerCard.descriptionList;

                // Vertical movement scrolls the current card's own description list, scaled by 2.9
                // times its height; changes under 0.5 are ignored so a sideways swipe does not
                // also scroll the text.
                float descDragDelta = deltaPos.y * (descList.getAbsoluteRect().height * 2.9f);
                if (Mathf.Abs(descDragDelta) >= 0.5f)
                {
                    descList.scrollPosition.y -= descDragDelta;
                }

                if (Mathf.Abs(dragDelta) >= 0.1f)
                {
                    mainFsm.cardScrollView.scrollPosition.x -= dragDelta;
                }
            }
        }

        /// <summary>
        /// Only arms the snap; the snap itself happens in the next DoUpdate.
        /// </summary>
        public override void DoDragEnd(Vector2 screenPos)
        {
            canSnap = true;
        }

        /// <summary>
        /// Blanks the stats panel and disarms any pending snap for the length of the drag.
        /// </summary>
        public override void DoDragBegin(Vector2 screenPos)
        {
            mainFsm.UpdateStatCard(true);
            canSnap = false;
        }

        public override void EnterState()
        {
            LgBaseClass.DebugLogWarning("EnterState of IdleState in DmCollectionsScreenFsm");

            // Taking the current position as the target means entering idle never triggers a snap
            // by itself.
            targetXScrollPos = mainFsm.cardScrollView.scrollPosition.x;
            delayTimer = -1.0f;

            mainFsm.indicatorRight.setEnabled(true);

            // The input listener is removed in ExitState, so drag callbacks reach this state only
            // while it is active.
            LgInputManager.onlyInstance.AddListener(this);

            // The intro popup shows once; the flag is cleared before the popup is displayed.
            if (DmInstanceData.data.FirstTimeCollection)
            {
                DmInstanceData.data.FirstTimeCollection = false;
                DmPopupDialogueFsm.DisplayPopup("Card Collection", LgParseGameParamsData.GetStringValue("CollectionIntroDialog"), "Ok", null);
            }
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLogWarning("ExitState of IdleState in DmCollectionsScreenFsm");

            LgInputManager.onlyInstance.RemoveListener(this);
        }
    }

    /// <summary>
    /// Registers as a Parse listener and starts the Facebook login on entry; whatever the result,
    /// LoginResult returns to IdleState and the purchase is not resumed, so the player has to press
    /// Buy again. The other listener callbacks do nothing here.
    /// </summary>
    public class LogInFacebookState : LgFsmState, ILgParseListener
    {
        private DmCollectionsScreenFsm mainFsm;

        public LogInFacebookState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmCollectionsScreenFsm)parent;
        }

        public override void DoUpdate()
        {
        }

        #region ILgParseListener implementation

        public void InitResult (bool bSuccess)
        {
        }

        public void LoginResult (bool bSuccess, string error)
        {
            LgBaseClass.DebugLogWarning("LoginResult in DmCollectionSceenFsm LogInFacebookState with success : " + bSuccess);

            if (!bSuccess)
            {
                // The error popup is shown only if the popup system reports itself available.
                if (DmPopupDialogueFsm.IsAvailable())
                {
                    DmPopupDialogueFsm.DisplayPopup("Error", "Issue logging into Facebook. Verify you have a valid network connection", "Ok", null, null, DmPopupSize.Small);
                }
            }

            SwapState(mainFsm.idleState);
        }

        public void CreateAccountResult (bool bSuccess, string error)
        {
        }

        public void CreateClassOnServerResult (bool bSuccess, string error)
        {
        }

        public void GetClassFromServerResult (bool bSuccess, string error)
        {
        }

        public void PushRegisterResult (bool bSuccess)
        {
        }

        public void PostMessageResult (bool bSuccess)
        {
        }

        #endregion

        public override void EnterState()
        {
            LgBaseClass.DebugLogWarning("EnterState of LogInFacebookState in DmCollectionsScreenFsm");

            LgParseManager.onlyInstance.AddListener(this);

            LgParseManager.GetApi().LoginFacebookUser();
        }

        public override void ExitState()
        {
            LgBaseClass.DebugLogWarning("ExitState of LogInFacebookState in DmCollectionsScreenFsm");

            // The listener is dropped on exit, so results that arrive later are not delivered to
            // this state.
            LgParseManager.onlyInstance.RemoveListener(this);
        }
    }

    public class FadeOutState : LgFsmState
    {
        private DmCollectionsScreenFsm mainFsm;

        public FadeOutState(LgFsm parent) : base(parent)
        {
            mainFsm = (DmCollectionsScreenFsm)parent;
        }

        public override void DoUpdate()
        {
        }

        /// <summary>
        /// Hides the card and stats containers at once, with a 0.5 s fade; the title screen loads
        /// only when the fade completes.
        /// </summary>
        public override void EnterState()
        {
            mainFsm.fadeFsm.FadeSceneOut(0.5f);
            mainFsm.fadeFsm.FadeComplete += FadeComplete;

            mainFsm.cardParent.setEnabled(false);
            mainFsm.statsContainer.setEnabled(false);
        }

        public override void ExitState()
        {
        }

        private void FadeComplete()
        {
            mainFsm.fadeFsm.FadeComplete -= FadeComplete;

            // move to next scene
            DmStaticArgs.LoadLevel("TitleScreen", string.Empty);
        }
    }

    /// <summary>
    /// Set in the constructor and cleared in Destroy.
    /// </summary>
    private static DmCollectionsScreenFsm onlyInstance;

    #region State

    private WaitForLoadState waitForLoadState;
    private FadeInState fadeInState;
    private IdleState idleState;
    private FadeOutState fadeOutState;
    private LogInFacebookState logInFacebookState;

    #endregion

    private DmDownloadAssetsHash cardSceneHash;
    private DmDownloadAssetsHash conceptSceneHash;
    private DmDownloadAssetsData assetData;

    /// <summary>
    /// Null until WaitForLoadState finds them after the bundles load.
    /// </summary>
    private DmDataArray cardsTextureHandler;
    private DmDataArray conceptArtTextureHandler;

    private iGUIElement statsContainer;
    private iGUIElement cardInformationPanel;
    private iGUILabel unlocksHeader;

    private iGUILabel cardTitleLabel;
    private iGUILabel cardNumberLabel;

    private iGUIContainer reqsScroll;
    private iGUIImage unlockImage;
    private iGUILabel unlockDescriptionLabel;
    private iGUILabel preReqLabel;

    private iGUIContainer cardParent;
    private iGUIElement cardContainer;
    private iGUIScrollView cardScrollView;

    private iGUIButton enableButton;
    private iGUIButton buyButton;
    private iGUIButton backButton;
    /// <summary>
    /// Index into cardsList of the card on screen; set to 0 by FadeInState and updated by each
    /// snap.
    /// </summary>
    private int currentCardIndex;

    private DmCardHash[] cardsList;

    private iGUILabel pointsLabel;

    /// <summary>
    /// Keyed by card objectId; filled once by SetUpCards.
    /// </summary>
    private Dictionary<string, PlayerCards> playerCards;

    /// <summary>
    /// Set just before SpendStars and read by SpenStarsCallback.
    /// </summary>
    private DmCardHash cardToPurchase;

    private iGUIImage indicatorLeft;
    private iGUIImage indicatorRight;

    private iGUIScrollView unlockableScroll;
    private iGUIImage unlockableImageAsset;
    private iGUIElement unlockableContainer;
    private iGUIButton unlockableBackButton;

    private DmFadeFsm fadeFsm;
}

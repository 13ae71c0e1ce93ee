using System;
using UnityEngine;
using iGUI;

using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using EvbeNia.Brariren;

/// <summary>
/// Title screen finite state machine.
/// The state machine flows through init, then the title screen and incentive portal..
/// </summary>
public class DmTitleScreenFsm : LgFsm
{
	// Declared states for this FSM
    TitleInitState titleInitState;
    TitleIdleState titleIdleState;
	TitleInactiveState titleInactiveState;
	
	/// Stores total number of credits.
	public static int PlayerCredits;
	
	// Callback for play button
    Action PlayCallback;
	
	// Callback for resume button
    Action ResumeCallback;
	
	// Label to display player credits
    protected iGUILabel pointsLabel;
	
	// Back button (invisible)
    iGUIButton backButton;
	
	// Main button container
    iGUIContainer mainMenuContainer;
	
	// Secondary button container
	iGUIContainer supportContainer;
	
	// Top left button container
    iGUIContainer topLeftContainer;

    // The fadeFSM is used for multiple portals.
    DmFadeFsm fadeFsm;

    // The incentive FSM
    DmIncentivePortalFsm incentivePortalFsm;

    // The credits FSM
    DmCreditsFsm creditsFsm;
	
	// The store FSM
    DmStoreFsm storeFsm;

    /// <summary>
    /// Initializes a new instance of the DmTitleScreenFsm class.
    /// </summary>
    public DmTitleScreenFsm (Action playCallback, Action resumeCallback) : base ("LgTitleScreenFsm")
    {
        PlayCallback = playCallback;
        ResumeCallback = resumeCallback;
        // Letterbox containers are switched on only for these iPad generations and extra-large
        // Android screens; on other devices they keep whatever state the scene gave them.
        if (LgCore.GetiGeneration () == LgCore.iGeneration.iPad_iPad2 || LgCore.GetiGeneration () == LgCore.iGeneration.iPad3 || LgCore.GetAndroidScreen () == LgCore.AndroidScreens.XLargeRes)
        {
            LgiGUIManager.GetElement<iGUIContainer> ("BottomLetterboxContainer").setEnabled (true);
            LgiGUIManager.GetElement<iGUIContainer> ("TopLetterboxContainer").setEnabled (true);
        }

        // Need to be done as iGUI elements are needed in the InitState Enter State
        LgiGUIManager.GetElement<iGUIButton> ("PlayButton").clickCallback = PlayButtonClickEvent;
        LgiGUIManager.GetElement<iGUIButton> ("ResumeButton").clickCallback = ResumeButtonClickEvent;
        LgiGUIManager.GetElement<iGUIButton> ("EarnPointsButton").clickCallback = EarnPointsButtonClickEvent;
        LgiGUIManager.GetElement<iGUIButton> ("CollectionButton").clickCallback = CollectionsButtonClickEvent;
        LgiGUIManager.GetElement<iGUIButton> ("StoreButton").clickCallback = StoreButtonClickEvent;
        LgiGUIManager.GetElement<iGUIButton> ("1-BugButton").clickCallback = BugButtonClickEvent;
        LgiGUIManager.GetElement<iGUIButton> ("1-CreditsButton").clickCallback = CreditsButtonClickEvent;

        backButton = LgiGUIManager.GetElement<iGUIButton> ("BackButton");
        pointsLabel = LgiGUIManager.GetElement<iGUILabel> ("TokenCount");
        mainMenuContainer = LgiGUIManager.GetElement<iGUIContainer> ("MainMenuContainer");
        supportContainer = LgiGUIManager.GetElement<iGUIContainer> ("ButtonContainer", mainMenuContainer);
        topLeftContainer = LgiGUIManager.GetElement<iGUIContainer> ("IconButtonContainer");

        // States are built after all element lookups, because the init state reads the points
        // label as soon as it is entered.
        titleInitState = new TitleInitState (this);
        titleIdleState = new TitleIdleState (this);
        titleInactiveState = new TitleInactiveState (this);
    }

    /// <summary>
    /// Start this instance.
    /// Sets up state and listeners
    /// </summary>
    public override void Start ()
    {
        LgBaseClass.DebugLog ("Start() invoked of DmTitleScreenFsm");
        // Registers with the FSM manager before the first swap so the init state receives updates
        // from its first frame.
        LgFsmManager.onlyInstance.AddListener (this);
        // The fade, incentive, credits and store FSMs are created only when the init state
        // finishes, about 2.5 s after loading ends. Button handlers that use fadeFsm ignore taps
        // until then.
        SwapState (titleInitState);
    }

    /// <summary>
    /// Swaps to the idle FSM state
    /// </summary>
    public void ReturnToMenu ()
    {
        SwapState (titleIdleState);
    }

    /// <summary>
    /// Updates the credit label to a given amount.
    /// </summary>
    public void SetCreditLabelAmount (int amount)
    {
        // The amount is shown as a plain integer, e.g. 120 becomes "120".
        pointsLabel.label.text = amount.ToString ();
    }

    /// <summary>
    /// Event called when ResumeButton is clicked.
    /// </summary>
    public void ResumeButtonClickEvent (iGUIElement caller)
    {
        LgiGUIManager.PlayButtonClickSound ();
        // Without downloaded data, Resume only shows the caution popup and the screen stays idle.
        // Before the init state has made the fade, a tap is ignored.
        if (fadeFsm != null && HasAssets ())
        {
            // Swapping first makes the inactive state start the 0.5 s fade out. The handler added
            // next runs when that fade completes.
            SwapState (titleInactiveState);
            fadeFsm.FadeComplete += titleInactiveState.FadeForResume;
        }
    }

    /// <summary>
    /// Event that fires when the play button is clicked.
    /// </summary>
    public void PlayButtonClickEvent (iGUIElement caller)
    {
        LgiGUIManager.PlayButtonClickSound ();
        if (HasAssets ())
        {
            // The init state reads this flag on the next launch to decide whether the Resume
            // button is shown.
            PlayerPrefs.SetString ("ShowResume", "true");
            // Progress is saved before control is handed to the play callback.
            DmPersistentFsm.Save (false);
            PlayCallback.Invoke ();
        }
    }

    /// <summary>
    /// Determines whether this instance has downloaded at least one asset to the device.
    /// </summary>
    /// <returns>True if we've downloaded at least one asset.</returns>
    public bool HasAssets ()
    {
        var data = DmInstanceData.data;
        // False until data has been downloaded at least once. In that case a popup is shown and
        // the caller must not continue.
        bool toReturn = data.HasLoadedFilesOnce;
        if (!toReturn)
        {
            DmPopupDialogueFsm.DisplayPopup ("Caution", "You have not downloaded the necessary assets to continue." +
            " You must have a valid network connection to download assets from our server before you continue the" +
            " first time. Quit the app, verify a valid network connection, and relaunch the application to download" +
            " the necessary assets", "Ok");
        }

        return toReturn;
    }

    // Event fired when the earn points button is clicked.
    public void EarnPointsButtonClickEvent (iGUIElement caller)
    {
        LgiGUIManager.PlayButtonClickSound ();
        // The fade is made when the init state ends; a tap before that is ignored.
        if (fadeFsm == null)
        {
            return;
        }
        // Every portal button follows the same order: fade out, then the matching handler runs on
        // FadeComplete.
        SwapState (titleInactiveState);
        fadeFsm.FadeComplete += titleInactiveState.FadeForIncentivePortalComplete;
    }

    // Event that fires when the store button is clicked.
    public void StoreButtonClickEvent (iGUIElement caller)
    {
        LgiGUIManager.PlayButtonClickSound ();
        if (fadeFsm == null)
        {
            return;
        }
        SwapState (titleInactiveState);
        fadeFsm.FadeComplete += titleInactiveState.FadeForStoreComplete;
    }

    // Event fired when the collections button is clicked.
    public void CollectionsButtonClickEvent (iGUIElement caller)
    {
        LgiGUIManager.PlayButtonClickSound ();
        if (fadeFsm == null)
        {
            return;
        }
        SwapState (titleInactiveState);
        fadeFsm.FadeComplete += titleInactiveState.FadeForCollectionsPortalComplete;
    }

    // Event fired when the credit button is clicked.
    public void CreditsButtonClickEvent (iGUIElement caller)
    {
        LgiGUIManager.PlayButtonClickSound ();
        if (fadeFsm == null)
        {
            return;
        }
        SwapState (titleInactiveState);
        fadeFsm.FadeComplete += titleInactiveState.FadeForCreditsComplete;
    }

    // Event fired when the user wants to email bugs.
    public void BugButtonClickEvent (iGUIElement caller)
    {
        LgiGUIManager.PlayButtonClickSound ();
        DmPopupDialogueFsm.DisplayPopup (string.Empty, 
            "Thank you for wanting to give feedback regarding this product. " +
            "If you would like to send us an email regarding a bug, crash, " +
            "or anything else that is malicious in this app, click 'Ok'. " +
            "If you require support, please visit our support site.", 
            "Ok", "Cancel", BugButtonPopupResponse, DmPopupSize.Large);
    }
    
    // Response to the bug button popup.
    public void BugButtonPopupResponse (DmPopupDialogueFsm.PopupReturnValue response)
    {
        // Any response other than Cancel opens the mail composer.
        if (response == DmPopupDialogueFsm.PopupReturnValue.CancelHit)
        {
            return;
        }

        LgEtceteraWrapper.GetApi ().ShowMailComposer (
            "bugs@studio.example", 
            "Bug in Bane Of Yoto", 
            LgCore.onlyInstance.GetEmailBody ("Please describe your bug: "), 
            true);
    }

    /// <summary>
    /// Disables certain elements that are missing on other screens.
    /// </summary>
    public void LeavingTitleScreen ()
    {
        // Hidden while another screen is shown. The idle state turns them back on through
        // EnteringTitleScreen.
        topLeftContainer.setEnabled (false);
        supportContainer.setEnabled (false);
    }

    /// <summary>
    /// Enables elements that would normally be disabled on other screens.
    /// </summary>
    public void EnteringTitleScreen ()
    {
        topLeftContainer.setEnabled (true);
        supportContainer.setEnabled (true);
    }

    /// <summary>
    /// A FSM state for the title screen initialization.
    /// </summary>
    private class TitleInitState : LgFsmState
    {
        protected DmTitleScreenFsm mainFsm;
        private GameObject oldMusicFile;
        private float delay;
        
        /// <summary>
        /// Initializes a new instance of the TitleInitState class.
        /// </summary>
        public TitleInitState (LgFsm parent) : base (parent)
        {
            mainFsm = (DmTitleScreenFsm)parent;
        }

        /// <summary>
        /// Method called periodically when this state is active.
        /// Waits for things to initialize before transitioning to the idle state. 
        /// </summary>
        public override void DoUpdate ()
        {
            // No time accumulates while a level is still loading, so the 2.5 s wait counts only
            // from when loading ends.
            if (!Application.isLoadingLevel)
            {
                delay += GetDeltaTime ();
                if (delay >= 2.5f)
                {
                    // Keeps the music object alive across level loads until the next init state
                    // replaces it.
                    UnityEngine.Object.DontDestroyOnLoad (LgBaseClass.FindGameObject ("ChapterMusic"));
                    LgDynamicMusicHelper.ApplySettings ("MenuMusic");
                    
                    // Check to see if there is a valid resume point or not.
                    bool showResume = Convert.ToBoolean (PlayerPrefs.GetString ("ShowResume", "false"));
                    LgiGUIManager.GetElement<iGUIButton> ("ResumeButton").setEnabled (showResume);
                    LgBaseClass.DebugLog ("showResume : " + showResume);

                    // Create the FSMs for the fade, incentives portal, credits portal and store.
                    mainFsm.fadeFsm = new DmFadeFsm ();
                    mainFsm.fadeFsm.Start ();
                    mainFsm.incentivePortalFsm = new DmIncentivePortalFsm (mainFsm);
                    mainFsm.creditsFsm = new DmCreditsFsm (mainFsm);
					mainFsm.storeFsm = new DmStoreFsm (mainFsm);
                    
                    // Leaving this state hides the loading spinner and runs the launch-number
                    // checks.
                    SwapState (mainFsm.titleIdleState);
                }
            }
        }

        /// <summary>
        /// A method that executes upon entering this state.
        /// Removes all prior music objects and loads the main menu music.
        /// </summary>
        public override void EnterState ()
        {
            LgBaseClass.DebugLog ("EnterState of InitState : " + mainFsm.ToString ());
            // Reset so that re-entering this state waits the full delay again.
            delay = 0f;

            // Any music object left from a chapter is destroyed before the menu music bundle is
            // loaded. Unity defers the destruction to the end of the frame.
            oldMusicFile = GameObject.Find ("ChapterMusic");

            // We have to do this in order to get dynamic music to play 
            // since we tear down the music gameObject between chapters.
            if (oldMusicFile != null)
            {
                UnityEngine.Object.Destroy (oldMusicFile);
            }

            // The setting "Default" maps to the bundle named DefaultMusic. Any other value is used
            // as the bundle name directly.
            string assetBundleName = DmInstanceData.data.ActiveMusicFile.Equals ("Default") ? "DefaultMusic" : DmInstanceData.data.ActiveMusicFile;
            
            // Start the music
            DmStaticArgs.LoadLevel (assetBundleName, "DefaultMusic", true, true, false);
            DmInstanceData.data.SetUserFlag ("Flag" + DmStaticArgs.PRODUCT_NAME + "Launched", true);

            mainFsm.SetCreditLabelAmount (DmInstanceData.data.Stars);

            // The spinner stays visible until ExitState hides it.
            LgEtceteraWrapper.GetApi ().ShowLoadingProgress (true);
        }

        /// <summary>
        /// Method that executes when exiting this state.
        /// Disables loading spinner and performs launch logic based on the launch data.
        /// </summary>
        public override void ExitState ()
        {
            LgBaseClass.DebugLog ("ExitState of InitState : " + mainFsm.ToString ());
            LgEtceteraWrapper.GetApi ().ShowLoadingProgress (false);
            DmPersistentFsm.GetUserFlagsData ().CheckUserFlagsForLaunchNumbers ();
        }
    }

    /// <summary>
    /// The state for when the title screen is in an idle state.
    /// </summary>
    private class TitleIdleState : LgFsmState
    {
        protected DmTitleScreenFsm mainFsm;

        /// <summary>
        /// Initializes a new instance of the TitleIdleState class.
        /// </summary>
        public TitleIdleState (LgFsm parent) : base (parent)
        {
            mainFsm = (DmTitleScreenFsm)parent;
        }

        /// <summary>
        /// Method that executes upon entering the state.
        /// </summary>
        public override void EnterState ()
        {
            LgBaseClass.DebugLog ("EnterState of TitleIdleState : " + mainFsm.ToString ());
            // The back button is never usable on the title screen itself.
            mainFsm.backButton.setEnabled (false);
            mainFsm.EnteringTitleScreen ();
        }

        /// <summary>
        /// Method that executes upon exiting the state.
        /// </summary>
        public override void ExitState ()
        {
            LgBaseClass.DebugLog ("EnterState of TitleIdleState : " + mainFsm.ToString ());
        }
    }

    /// <summary>
    /// The state for when the title screen is inactive and waiting to transition.
    /// </summary>
    private class TitleInactiveState : LgFsmState
    {
        protected DmTitleScreenFsm mainFsm;

        /// <summary>
        /// Initializes a new instance of the TitleInactiveState class.
        /// </summary>
        public TitleInactiveState (LgFsm parent) : base (parent)
        {
            mainFsm = (DmTitleScreenFsm)parent;
        }

        /// <summary>
        /// Method that executes once the fade is completed for the incentive portal.
        /// Disables its own listeners and enables the incentive fsm.
        /// </summary>
        public void FadeForIncentivePortalComplete ()
        {
            // The handler is removed before the portal starts, so a later fade does not start the
            // portal a second time.
            mainFsm.fadeFsm.FadeComplete -= FadeForIncentivePortalComplete;
            mainFsm.incentivePortalFsm.Start ();
        }

		public void FadeForStoreComplete () {
			// Unsubscribed for the same reason as the incentive handler.
			mainFsm.fadeFsm.FadeComplete -= FadeForStoreComplete;
			mainFsm.storeFsm.Start ();
		}

		public void FadeForCollectionsPortalComplete()  {
			// The spinner covers the wait while the collections level loads.
			LgEtceteraWrapper.GetApi ().ShowLoadingProgress (true);
			DmStaticArgs.LoadLevel ("CollectionsScreen", string.Empty, false, false, false);
		}

		public void FadeForCreditsComplete () {
            // Unsubscribed for the same reason as the incentive handler.
            mainFsm.fadeFsm.FadeComplete -= FadeForCreditsComplete;
            mainFsm.creditsFsm.Start ();
        }

        public void FadeForPlay ()
        {
            mainFsm.fadeFsm.FadeComplete -= FadeForPlay;
            LgDynamicMusicHelper.ApplySettings ("MusicOff");
            mainFsm.PlayCallback.Invoke ();
        }

        public void FadeForResume ()
        {
            mainFsm.fadeFsm.FadeComplete -= FadeForResume;
            LgDynamicMusicHelper.ApplySettings ("MusicOff");
            mainFsm.ResumeCallback.Invoke ();
        }

        /// <summary>
        /// Method that executes upon entering the state.
        /// Calls to start the fade out.
        /// </summary>
        public override void EnterState ()
        {
            LgBaseClass.DebugLog ("EnterState of TitleInactiveState : " + mainFsm.ToString ());
            // Added here and removed in ExitState, so the listener is registered only while this
            // state is active.
            LgiGUIManager.onlyInstance.AddListener (this);
            // Fade out takes 0.5 s. When it completes, FadeComplete fires the handler a button
            // subscribed.
            mainFsm.fadeFsm.FadeSceneOut (0.5f);
            mainFsm.LeavingTitleScreen ();
        }

        /// <summary>
        /// Method that executes upon exiting the state.
        /// Fades the screen back in and removes all fsm state listeners.
        /// </summary>
        public override void ExitState ()
        {
            LgBaseClass.DebugLog ("EnterState of TitleInactiveState : " + mainFsm.ToString ());

            LgiGUIManager.onlyInstance.RemoveListener (this);
            // Leaving this state fades the scene back in over 0.5 s.
            mainFsm.fadeFsm.FadeSceneIn (0.5f);
        }
    }
}

/*
 * Runs the main menu scene as a state machine whose nested states each drive one screen: a server
 * message check, an optional message of the day, the title screen, options, difficulty choice,
 * save slot choice, slot clearing or replacing with confirmation popups, and a bug report panel.
 * Start sets up the shared background and lightning images and enters the server message check,
 * which then hands control to the title screen. Moves between sliding panels go through
 * SwapToHideState, which stores the target in desiredState and passes through a hide state that
 * plays a casting animation. Each state sets needToHide as it appears, so the hide state knows
 * whether a panel must slide away first. The slot pickers share selectedSlot with the confirmation
 * popups.
 */
using UnityEngine;
using EvbeNia.UI;
using EvbeNia;
using EvbeNia.FsmManagement;
using iGUI;

/// <summary>
/// Each nested state keeps a back reference to this machine and reads its private fields and
/// helpers directly, as nested classes may.
/// </summary>
public class SwMainMenuSceneFsm : LgFsm
{
    private TitleScreenState titleScreenState;
    private DifficultySelectState selectDifficultyState;
    private OptionsTombstoneState optionsTombstoneState;
    private SelectSaveSlotState selectSaveSlotState;
    private ConfirmClearSaveSlot confirmClearSaveSlotState;
    private ConfirmReplaceSaveSlot confirmReplaceSaveSlotState;
    private ClearSaveSlotState clearSaveSlotState;
    private SubmitBugReportState submitBugState;
    private CheckServerMessageState checkServerMessageState;
    private DisplayServerMessageState displayServerMessageState;
    private HideTombstoneState hideTombstoneState;

    /// <summary>
    /// Zero-based index of the slot chosen on a slot panel. It is written before swapping to either
    /// confirmation popup and read there by DeletePlayer; a button ending in 3 stores 2.
    /// </summary>
    protected int selectedSlot;

    /// <summary>
    /// Two background images meant to show one at a time: SetBackgroundIdle and
    /// SetBackgroundCasting each enable one and disable the other.
    /// </summary>
    private iGUIImage maelnikIdle;
    private iGUIImage maelnikCast;

    private string menuBGM;
    private string buttonPressSFX;
    private string tombstoneSFX;

    /// <summary>
    /// Target of the pending SwapToHideState. HideTombstoneState asserts on entry that it was set
    /// and swaps to it when the hide ends.
    /// </summary>
    private LgFsmState desiredState;

    /// <summary>
    /// Seconds of lightning left after a hide. HideTombstoneState.ExitState sets it to HIDE_TIME
    /// and UpdateMaelnikCast counts it down; it does nothing while the value is zero or below.
    /// </summary>
    private float maelnikCastTimer;
    /// <summary>
    /// Which of the two lightning images is lit; FlickerLightning flips it on each call.
    /// </summary>
    private bool lightningOne;
    
    private iGUIImage lightning1;
    private iGUIImage lightning2;
    
    /// <summary>
    /// Set as each state appears (in EnterState, or in ShowPopup for the popups), except
    /// HideTombstoneState: true when that state slides a panel in, false otherwise. The hide state
    /// reads it while it still holds the previous state's value.
    /// </summary>
    private bool needToHide;
	
	//============================================================
	// Constructor:		SwMainMenuSceneFsm
	//============================================================
	public SwMainMenuSceneFsm() : base ("SWMainMenuScene")
    {
        // All states are built once here with this machine as parent and are reused on every
        // visit, so panels they cache lazily survive later visits.
        titleScreenState = new TitleScreenState(this);
        selectDifficultyState = new DifficultySelectState(this);
        optionsTombstoneState = new OptionsTombstoneState(this);
        selectSaveSlotState = new SelectSaveSlotState(this);
        confirmClearSaveSlotState = new ConfirmClearSaveSlot(this);
        confirmReplaceSaveSlotState = new ConfirmReplaceSaveSlot(this);
        clearSaveSlotState = new ClearSaveSlotState(this);
        submitBugState = new SubmitBugReportState(this);
        checkServerMessageState = new CheckServerMessageState(this);
        displayServerMessageState = new DisplayServerMessageState(this);
        hideTombstoneState = new HideTombstoneState(this);
        
        // Names handed to LgDynamicMusicHelper and LgAudioManager rather than loaded clips.
        menuBGM = "MainMenuBGM";
		
		buttonPressSFX = "ButtonPress";
        tombstoneSFX = "TombstoneSFX";
	} // SwMainMenuSceneFsm()
	
	//============================================================
	// Function:		Start
	//============================================================
    public override void Start()
    {
        base.Start();
        
        // Init comes before the GetElement lookups below, which go through the same manager.
        LgiGUIManager.Init(false);
        LgDynamicMusicHelper.ApplySettings(menuBGM);
        
        maelnikIdle = LgiGUIManager.GetElement<iGUIImage>("img_MaelnikIdle");
        maelnikCast = LgiGUIManager.GetElement<iGUIImage>("img_MaelnikCasting");
        // The casting image starts hidden so the idle pose shows first.
        maelnikCast.setEnabled(false);
        
        lightning1 = LgiGUIManager.GetElement<iGUIImage>("img_Lightning1");
        lightning2 = LgiGUIManager.GetElement<iGUIImage>("img_Lightning2");
        // Because lightningOne starts false, the first FlickerLightning lights lightning1.
        // HideLightning then keeps both images off until a hide ends.
        lightningOne = false;
        
        HideLightning();
        // The loading indicator is turned off here; CheckServerMessageState turns it back on while
        // it waits for the server.
        LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
        // Every entry into this scene starts with the server message check, which later hands over
        // to the title screen.
        SwapState(checkServerMessageState);
    } // Start()
	
	//============================================================
	// Function:		Stop
	//============================================================
    public override void Stop ()
    {
        base.Stop();
    } // Stop()
	
	//============================================================
	// Function:		Destroy
	//============================================================
    public override void Destroy ()
    {
        base.Destroy();
    } // Destroy()
    
    /// <summary>
    /// Shows the casting pose for the length of a hide. SetBackgroundIdle undoes it once
    /// UpdateMaelnikCast runs its timer out.
    /// </summary>
    private void SetBackgroundCasting()
    {
        maelnikIdle.setEnabled(false);
        maelnikCast.setEnabled(true);
    }
    
    private void SetBackgroundIdle()
    {
        maelnikIdle.setEnabled(true);
        maelnikCast.setEnabled(false);
    }
    
    /// <summary>
    /// Alternates the two images on each call. Starting from lightningOne false, the first call
    /// lights lightning1, the second lights lightning2, and so on.
    /// </summary>
    private void FlickerLightning()
    {
        lightningOne = !lightningOne;
        lightning1.setEnabled(lightningOne);
        lightning2.setEnabled(!lightningOne);
    }
    
    private void HideLightning()
    {
        lightning1.setEnabled(false);
        lightning2.setEnabled(false);
    }
    
    /// <summary>
    /// desiredState must be stored before the swap, because the hide state asserts on entry that it
    /// is set and swaps to it from its update.
    /// </summary>
    private void SwapToHideState(LgFsmState followingState)
    {
        desiredState = followingState;
        SwapState(hideTombstoneState);
    }
    
    /// <summary>
    /// Called from the DoUpdate of each sliding-panel state to finish the effect begun when a hide
    /// ends. With the timer at 1.0 and 0.016-second frames, the lightning flickers every frame. On
    /// the 63rd frame the timer reaches -0.008, so the lightning is hidden and the idle pose
    /// returns. After that the method does nothing until the next hide.
    /// </summary>
    private void UpdateMaelnikCast(float deltaTime)
    {
        if (maelnikCastTimer > 0.0f)
        {
            maelnikCastTimer -= deltaTime;
            FlickerLightning();
            if (maelnikCastTimer <= 0.0f)
            {
                HideLightning();
                SetBackgroundIdle();
            }    
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class CheckServerMessageState : LgFsmState
    {
        private SwMainMenuSceneFsm mainFsm;
        
        public CheckServerMessageState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        /// <summary>
        /// Polls every frame and stays in this state while the online manager is still waiting for
        /// a response. When online, with the display flag raised and no message seen yet, it shows
        /// the server message. In every other case, including offline, it goes to the title screen.
        /// </summary>
        public override void DoUpdate()
        {
            if (!LgOnlineManager.IsWaitingResponse())
            {
                if (LgOnlineManager.IsOnline())
                {
                    if (LgOnlineManager.CheckDisplayFlag() && !SwGlobals.messageSeenThisSession)
                    {
                        // The flag is set before the swap, so a later return to this scene in the
                        // same run goes straight to the title screen.
                        SwGlobals.messageSeenThisSession = true;
                        SwapState(mainFsm.displayServerMessageState);
                    } 
                    else
                    {
                        SwapState(mainFsm.titleScreenState);
                    }
                }
                else
                {
                    SwapState(mainFsm.titleScreenState);
                }
            }
        }
        
        public override void EnterState()
        {
            EvbeNia.LgBaseClass.DebugLogWarning("EnterState of CheckServerMessageState in SwMaineMenuSceneFsm");
            // The indicator stays up for the whole wait, and ExitState takes it down whichever way
            // the check ends.
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
            mainFsm.needToHide = false;
        }
        
        public override void ExitState()
        {
            EvbeNia.LgBaseClass.DebugLogWarning("ExitState of CheckServerMessageState in SwMaineMenuSceneFsm");
            LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class DisplayServerMessageState : LgFsmState
    {
        private iGUIPanel messagePanel;
        private iGUILabel messageLabel;
        
        private SwMainMenuSceneFsm mainFsm;
        
        public DisplayServerMessageState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        /// <summary>
        /// Only the OK button is handled. Other clicks return false and leave the message up.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool processed = false;
            if (caller.name.Contains("btn_MOTDOk"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                SwapState(mainFsm.titleScreenState);
                processed = true;
            }
            return processed;
        }
        
        public override void EnterState()
        {
            EvbeNia.LgBaseClass.DebugLogWarning("EnterState of DisplayServerMessageState in SwMaineMenuSceneFsm");
            // Registering with the GUI manager is what routes clicks to iGUIClickEvent. ExitState
            // removes the listener, so this state stops getting clicks once it leaves.
            LgiGUIManager.onlyInstance.AddListener(this);
            messagePanel = LgiGUIManager.GetElement<iGUIPanel>("pnl_MessageOfTheDay");
            // The label is looked up inside the message panel, and its text is replaced with the
            // server's message body on each entry.
            messageLabel = LgiGUIManager.GetElement<iGUILabel>("lbl_MOTDText",messagePanel);
            messageLabel.label.text = LgOnlineManager.GetMessageBody();
            messagePanel.setEnabled(true);
            mainFsm.needToHide = false;
        }
        
        public override void ExitState()
        {
            EvbeNia.LgBaseClass.DebugLogWarning("ExitState of DisplayServerMessageState in SwMaineMenuSceneFsm");
            LgiGUIManager.onlyInstance.RemoveListener(this);
            // Pairs with the enable on entry; this panel is switched on and off rather than slid,
            // which is why needToHide is false here.
            messagePanel.setEnabled(false);
        }
    }
    
	//**************************************************************
	//**************************************************************
	private class TitleScreenState : LgFsmState
    {
        private SwMainMenuSceneFsm mainFsm;
		
		public TitleScreenState (LgFsm parent) : base(parent) 
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        public override void EnterState()
        {
            // The campaign tab reads the launch count under this key: it is the count the pre-title
            // scene keeps in the settings, so returns from other menus are not counted as launches.
            PlayerPrefs.SetInt("NumLaunches", SwGameInstance.settings.GameLaunchCount);
            // As in the other click-handling states here, the listener is added on entry and
            // removed on exit, so only the current state reacts to buttons.
            LgiGUIManager.onlyInstance.AddListener(this);
            // The title screen slides no panel, so a hide started from here passes through on its
            // first update.
            mainFsm.needToHide = false;
            base.EnterState();
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            base.ExitState();
        }
		
		public override void DoUpdate ()
		{
			base.DoUpdate();
		}
        
        /// <summary>
        /// Buttons are matched by a substring of their name, and the first match wins. The method
        /// returns true only when a button was handled.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool processed = false;
            if (caller.name.Contains("SWNewGameButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                // FirstFreeSlot returns -1 when no slot is free. In that case the player is sent
                // to pick a slot to overwrite instead of going straight to difficulty choice.
                if (SwGameInstance.FirstFreeSlot() != -1)
                {
                    mainFsm.SwapToHideState(mainFsm.selectDifficultyState);
                }
                else
                {
                    mainFsm.SwapToHideState(mainFsm.clearSaveSlotState);
                }
                processed = true;
            }
            else if (caller.name.Contains("SWContinueButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                mainFsm.SwapToHideState(mainFsm.selectSaveSlotState);
                processed = true;
            }
            else if (caller.name.Contains("SWOptionsButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                mainFsm.SwapToHideState(mainFsm.optionsTombstoneState);
                processed = true;
            }
            else if (caller.name.Contains("img_Facebook"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                // Opens the game's social page through the platform; the menu stays in this state.
                Application.OpenURL("http://www.facebook.com/examplegamepage");
                processed = true;
            }
            else if (caller.name.Contains("img_Twitter"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                Application.OpenURL("http://twitter.com/examplegamepage");
                processed = true;
            } 
            else if (caller.name.Contains("img_BugReport"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                // A plain swap, not a hide: the bug report panel is enabled and disabled rather
                // than slid.
                SwapState(mainFsm.submitBugState);
                processed = true;
            }
            return processed;
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class HideTombstoneState : LgFsmState
    {
        /// <summary>
        /// Length of a hide in seconds. It is also how long the lightning keeps flickering after
        /// the hide, and it equals the 1.0f passed for the panels' exit slides.
        /// </summary>
        public const float HIDE_TIME = 1.0f;
        
        private SwMainMenuSceneFsm mainFsm;
        
        public HideTombstoneState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        /// <summary>
        /// This state does not register as a click listener, so it handles no buttons while it
        /// runs.
        /// </summary>
        public override void EnterState()
        {
            mainFsm.SetBackgroundCasting();
            LgBaseClass.DebugAssert(mainFsm.desiredState != null, "Must set desiredState before swapping to hideTombstoneState");
        }
        
        public override void DoUpdate()
        {
            // Waits the full HIDE_TIME only when the previous state slid a panel in (needToHide
            // true), giving that panel time to move away. Otherwise it leaves on its first update.
            // Entry does not touch needToHide, so the previous state's value is still in place.
            if (GetDeltaTimeSinceLastState() > HIDE_TIME || !mainFsm.needToHide)
            {
                SwapState(mainFsm.desiredState);
            }
        }
        
        public override void ExitState()
        {
            // One flicker now starts the lightning. The timer then lets UpdateMaelnikCast in the
            // next state flicker it every frame for HIDE_TIME seconds, and the casting pose set on
            // entry stays until that timer runs out.
            mainFsm.FlickerLightning();
            mainFsm.maelnikCastTimer = HIDE_TIME;
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class OptionsTombstoneState : LgFsmState
    {
        /// <summary>
        /// Looked up on the first visit and kept, since the state object is reused.
        /// </summary>
        private iGUIPanel optionsPanel;
        
        private SwMainMenuSceneFsm mainFsm;
        
        public OptionsTombstoneState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            if (optionsPanel == null)
            {
                optionsPanel = LgiGUIManager.GetElement<iGUIPanel>("pnl_Options");
            }
            optionsPanel.setEnabled(true);
            // Slides the panel in from y 320 to y 1 while keeping its x. ExitState slides it from
            // y 1 to y 360, where the other panels leave to 320.
            optionsPanel.positionTo(new Vector2(optionsPanel.positionAndSize.x,320.0f),new Vector2(optionsPanel.positionAndSize.x,1.0f),1.0f);
            
            LgAudioManager.PlaySfx(mainFsm.tombstoneSFX, 0.0f);
            
            // The version label is rewritten from the engine parameters on each entry.
            LgiGUIManager.GetElement<iGUILabel>("lbl_Version").label.text = "Version " + LgCore.EngineParams.GameVersion;
            
            // True because this state leaves by sliding its panel out, so a hide that follows
            // waits HIDE_TIME.
            mainFsm.needToHide = true;
            base.EnterState();
        }
        
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            optionsPanel.positionTo(new Vector2(optionsPanel.positionAndSize.x,1.0f),new Vector2(optionsPanel.positionAndSize.x,360.0f),1.0f);
            base.ExitState();
        }
        
        public override void DoUpdate()
        {
            // Drives the lightning left over from the hide that led here.
            mainFsm.UpdateMaelnikCast(GetDeltaTime());
        }
        
        /// <summary>
        /// The title buttons stay clickable while this panel is up, so this method repeats their
        /// handling. Only btn_Options and btn_Help are its own, and each shows the loading
        /// indicator before loading another scene.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool processed = false;
            if (caller.name.Contains("btn_Options"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("OptionsMenuScene");
                processed = true;
            }
            else if (caller.name.Contains("btn_Help"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgCore.LoadLevel("HelpMenuScene");
                processed = true;
            }
            else if (caller.name.Contains("SWContinueButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                mainFsm.SwapToHideState(mainFsm.selectSaveSlotState);
                processed = true;
            }
            else if (caller.name.Contains("SWNewGameButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                if (SwGameInstance.FirstFreeSlot() != -1)
                {
                    mainFsm.SwapToHideState(mainFsm.selectDifficultyState);
                }
                else
                {
                    mainFsm.SwapToHideState(mainFsm.clearSaveSlotState);
                }
                processed = true;
            }
            else if (caller.name.Contains("img_Facebook"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                Application.OpenURL("http://www.facebook.com/examplegamepage");
                processed = true;
            }
            else if (caller.name.Contains("img_Twitter"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                Application.OpenURL("http://twitter.com/examplegamepage");
                processed = true;
            }   
            else if (caller.name.Contains("img_BugReport"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                SwapState(mainFsm.submitBugState);
                processed = true;
            }
            return processed;
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class DifficultySelectState : LgFsmState
    {
        
        private iGUIPanel difficultyPanel;
        
        private SwMainMenuSceneFsm mainFsm;
        
        public DifficultySelectState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        // Creates an empty save in the first open save slot
        private void CreateNewSaveWithDifficulty (SwGlobals.LevelDifficulty difficulty)
        {
            // The new save takes whatever slot FirstFreeSlot reports now. This state is reached
            // only after FirstFreeSlot was not -1, or after DeletePlayer in the replace popup.
            SwGameInstance.InitPlayer (SwGameInstance.FirstFreeSlot());
            SwGameInstance.player.Difficulty = difficulty;
            // The difficulty is set on the player before SavePlayer so that it is written with the
            // new save.
            SwGameInstance.SavePlayer();
            
            SwPersistentFsm.TrackGameEvent("StartedNewGame", null);
        } // CreateNewSaveWithDifficulty()
        
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            if (difficultyPanel == null)
            {
                difficultyPanel = LgiGUIManager.GetElement<iGUIPanel>("pnl_SelectDifficulty");
            }
            difficultyPanel.setEnabled(true);
            difficultyPanel.positionTo(new Vector2(difficultyPanel.positionAndSize.x,320.0f),new Vector2(difficultyPanel.positionAndSize.x,1.0f),1.0f);
            
            LgAudioManager.PlaySfx(mainFsm.tombstoneSFX, 0.0f);
            mainFsm.needToHide = true;
            
            base.EnterState();
        }
        
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            difficultyPanel.positionTo(new Vector2(difficultyPanel.positionAndSize.x,1.0f),new Vector2(difficultyPanel.positionAndSize.x,320.0f),1.0f);
            base.ExitState();
        }
        
        public override void DoUpdate()
        {
            mainFsm.UpdateMaelnikCast(GetDeltaTime());
        }
        
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool processed = false;
            // Each difficulty button saves first, then sets SceneToLoad before LoadLevel, so the
            // level scene is named by the time the loading scene runs. The three buttons map to
            // Easy, Medium and Hard.
            if (caller.name.Contains("btn_Wimpy"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                CreateNewSaveWithDifficulty(SwGlobals.LevelDifficulty.Easy);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgSilentSceneLoader.SceneToLoad = "LevelScene";
                LgCore.LoadLevel("LoadingScene");
                processed = true;
            }
            else if (caller.name.Contains("btn_Normal"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                CreateNewSaveWithDifficulty(SwGlobals.LevelDifficulty.Medium);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgSilentSceneLoader.SceneToLoad = "LevelScene";
                LgCore.LoadLevel("LoadingScene");
                processed = true;
            }
            else if (caller.name.Contains("btn_Hardcore"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                CreateNewSaveWithDifficulty(SwGlobals.LevelDifficulty.Hard);
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                LgSilentSceneLoader.SceneToLoad = "LevelScene";
                LgCore.LoadLevel("LoadingScene");
                processed = true;
            }
            else if (caller.name.Contains("btn_Back"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                // Back swaps straight to the title screen without going through a hide.
                mainFsm.SwapState(mainFsm.titleScreenState);
                processed = true;
            }
            return processed;
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class SelectSaveSlotState : LgFsmState
    {
        
        /// <summary>
        /// The same panel that ClearSaveSlotState uses; the two states differ in which of its
        /// containers they show.
        /// </summary>
        private iGUIPanel savePanel;
        
        private SwMainMenuSceneFsm mainFsm;
        
        public SelectSaveSlotState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            if (savePanel == null)
            {
                savePanel = LgiGUIManager.GetElement<iGUIPanel>("pnl_SaveSlots");
            }
            savePanel.setEnabled(true);
            savePanel.positionTo(new Vector2(savePanel.positionAndSize.x,320.0f),new Vector2(savePanel.positionAndSize.x,1.0f),1.0f);
            
            LgAudioManager.PlaySfx(mainFsm.tombstoneSFX, 0.0f);

            // Shows the per-slot clear buttons and hides the text that ClearSaveSlotState shows in
            // their place.
            LgiGUIManager.GetElement<iGUIContainer>("ctn_ClearButtons").setEnabled(true);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_SSClearText").setEnabled(false);
            
            mainFsm.needToHide = true;
            
            // Refreshes all four slots on each entry, so after a deletion the labels and clear
            // buttons match the current saves. A clear button is enabled only for a used slot.
            for (int i = 0; i < 4; i++)
            {
                LgiGUIManager.GetElement<iGUIButton>("btn_Slot"+(i+1)).label.text = SwGameInstance.settings.SlotStrings[i];
                LgiGUIManager.GetElement<iGUIButton>("btn_ClearSlot"+(i+1)).setEnabled(SwGameInstance.SaveSlotUsed(i));
            }
            
            base.EnterState();
        }
        
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            savePanel.positionTo(new Vector2(savePanel.positionAndSize.x,1.0f),new Vector2(savePanel.positionAndSize.x,320.0f),1.0f);
            base.ExitState();
        }
        
        public override void DoUpdate()
        {
            mainFsm.UpdateMaelnikCast(GetDeltaTime());
        }
        
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool processed = false;
            // btn_ClearSlot names do not contain btn_Slot, so the two checks never match the same
            // button.
            if (caller.name.Contains("btn_Slot"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                // The slot number is the last character of the name: btn_Slot3 gives 3 and index
                // 2. Clicking an empty slot only plays the sound, yet the click is still reported
                // as handled.
                int slotNumber = int.Parse(caller.name.Substring(caller.name.Length-1));
                if (SwGameInstance.SaveSlotUsed(slotNumber-1))
                {
                    SwGameInstance.InitPlayer(slotNumber-1);
                    SwPersistentFsm.TrackGameEvent("ContinuedGame", null);
                    LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
                    LgCore.LoadLevel("CampaignMenuScene");
                }
                
                processed = true;
            }
            else if (caller.name.Contains("btn_ClearSlot"))
            {
                // Parsed the same way. The index goes into selectedSlot before the popup opens,
                // because the popup's Yes handler deletes that slot.
                int slotNumber = int.Parse(caller.name.Substring(caller.name.Length-1));
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                if (SwGameInstance.SaveSlotUsed(slotNumber-1))
                {
                    mainFsm.selectedSlot = slotNumber-1;
                    mainFsm.SwapState(mainFsm.confirmClearSaveSlotState);
                }
                processed = true;
            }
            else if (caller.name.Contains("SWOptionsButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                mainFsm.SwapToHideState(mainFsm.optionsTombstoneState);
                processed = true;
            }
            else if (caller.name.Contains("SWNewGameButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                if (SwGameInstance.FirstFreeSlot() != -1)
                {
                    mainFsm.SwapToHideState(mainFsm.selectDifficultyState);
                }
                else
                {
                    mainFsm.SwapToHideState(mainFsm.clearSaveSlotState);
                }
                processed = true;
            }
            else if (caller.name.Contains("img_Facebook"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                Application.OpenURL("http://www.facebook.com/examplegamepage");
                processed = true;
            }
            else if (caller.name.Contains("img_Twitter"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                Application.OpenURL("http://twitter.com/examplegamepage");
                processed = true;
            }  
            else if (caller.name.Contains("img_BugReport"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                SwapState(mainFsm.submitBugState);
                processed = true;
            }
            
            return processed;
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class ConfirmClearSaveSlot : SwConfirmationPopupState
    {
        private SwMainMenuSceneFsm mainFsm;
        
        public ConfirmClearSaveSlot(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        protected override void ShowPopup()
        {
            // False because the popup slides nothing, so the No path through the hide state passes
            // on its first update.
            mainFsm.needToHide = false;
            CreatePopup("Are you sure? Your old save file will be erased.");
        }

        protected override void HandleNoClick()
        {
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
            mainFsm.SwapToHideState(mainFsm.selectSaveSlotState);
        }

        protected override void HandleYesClick()
        {
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
            // Yes deletes and returns with a plain swap. SelectSaveSlotState's entry then rebuilds
            // the slot labels and clear buttons from the saves as they now are.
            SwGameInstance.DeletePlayer(mainFsm.selectedSlot);
            mainFsm.SwapState(mainFsm.selectSaveSlotState);
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class ConfirmReplaceSaveSlot : SwConfirmationPopupState
    {
        private SwMainMenuSceneFsm mainFsm;
        
        public ConfirmReplaceSaveSlot(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        protected override void ShowPopup()
        {
            // True, so after Yes the hide state waits the full HIDE_TIME before the difficulty
            // panel comes in.
            mainFsm.needToHide = true;
            CreatePopup("Are you sure? Your old save file will be replaced.");
        }
        
        protected override void HandleNoClick()
        {
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
            // No returns to the slot picker for replacing, not to the title screen.
            mainFsm.SwapState(mainFsm.clearSaveSlotState);
        }

        protected override void HandleYesClick()
        {
            LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
            // Deletes the slot chosen in ClearSaveSlotState before difficulty choice, where
            // CreateNewSaveWithDifficulty asks FirstFreeSlot for the slot to use.
            SwGameInstance.DeletePlayer(mainFsm.selectedSlot);
            mainFsm.SwapToHideState(mainFsm.selectDifficultyState);
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class ClearSaveSlotState : LgFsmState
    {
        
        /// <summary>
        /// Shares pnl_SaveSlots with SelectSaveSlotState and caches it separately.
        /// </summary>
        private iGUIPanel savePanel;
        
        private SwMainMenuSceneFsm mainFsm;
        
        public ClearSaveSlotState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            if (savePanel == null)
            {
                savePanel = LgiGUIManager.GetElement<iGUIPanel>("pnl_SaveSlots");
            }
            savePanel.setEnabled(true);
            savePanel.positionTo(new Vector2(savePanel.positionAndSize.x,320.0f),new Vector2(savePanel.positionAndSize.x,1.0f),1.0f);
            
            LgAudioManager.PlaySfx(mainFsm.tombstoneSFX, 0.0f);

            // Hides the clear buttons and shows the text, the reverse of SelectSaveSlotState.
            LgiGUIManager.GetElement<iGUIContainer>("ctn_ClearButtons").setEnabled(false);
            LgiGUIManager.GetElement<iGUIContainer>("ctn_SSClearText").setEnabled(true);
            
            mainFsm.needToHide = true;
            
            // Labels all four slots; no slot is checked for use here, since any slot can be picked
            // for replacing.
            for (int i = 0; i < 4; i++)
            {
                LgiGUIManager.GetElement<iGUIButton>("btn_Slot"+(i+1)).label.text = SwGameInstance.settings.SlotStrings[i];
            }
            
            base.EnterState();
        }
        
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            savePanel.positionTo(new Vector2(savePanel.positionAndSize.x,1.0f),new Vector2(savePanel.positionAndSize.x,320.0f),1.0f);
            base.ExitState();
        }
        
        public override void DoUpdate()
        {
            mainFsm.UpdateMaelnikCast(GetDeltaTime());
        }
        
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool processed = false;
            if (caller.name.Contains("btn_Slot"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                
                // Any slot, used or empty, goes to the replace popup with its zero-based index in
                // selectedSlot; btn_Slot4 stores 3.
                int slotNumber = int.Parse(caller.name.Substring(caller.name.Length-1));
                mainFsm.selectedSlot = slotNumber-1;
                mainFsm.SwapState(mainFsm.confirmReplaceSaveSlotState);
                
                processed = true;
            }
            else if (caller.name.Contains("SWOptionsButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                mainFsm.SwapToHideState(mainFsm.optionsTombstoneState);
                processed = true;
            }
            else if (caller.name.Contains("SWContinueButton"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                mainFsm.SwapToHideState(mainFsm.selectSaveSlotState);
                processed = true;
            }
            else if (caller.name.Contains("img_Facebook"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                Application.OpenURL("http://www.facebook.com/examplegamepage");
                processed = true;
            }
            else if (caller.name.Contains("img_Twitter"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                Application.OpenURL("http://twitter.com/examplegamepage");
                processed = true;
            } 
            else if (caller.name.Contains("img_BugReport"))
            {
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
                SwapState(mainFsm.submitBugState);
                processed = true;
            }
            return processed;
        }
    }
    
    //**************************************************************
    //**************************************************************
    private class SubmitBugReportState : LgFsmState
    {
        
        private SwMainMenuSceneFsm mainFsm;
        
        public SubmitBugReportState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwMainMenuSceneFsm)parent;
        }
        
        public override void EnterState()
        {
			LgiGUIManager.onlyInstance.AddListener(this);
			// The panel is enabled directly rather than slid, which matches needToHide being
			// false.
			LgiGUIManager.GetElement<iGUIPanel>("pnl_BugReport").setEnabled(true);
            mainFsm.needToHide = false;
        }
        
        public override bool iGUIClickEvent (iGUIElement caller)
        {
            bool processed = false;
			if (caller.name.Contains("btn_BugReportSubmit"))
			{
				// Submit opens the mail composer with a subject and a body built by the core's
				// email helper, then returns to the title screen; each of the three buttons ends
				// there.
				LgEtceteraWrapper.GetApi().ShowMailComposer("bugs@studio.example", "StickWars Bug", 
                    LgCore.onlyInstance.GetEmailBody("Please describe your bug: "), true);
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
				SwapState(mainFsm.titleScreenState);
				processed = true;
			}
			if (caller.name.Contains("btn_BugReportCancel"))
			{
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
				SwapState(mainFsm.titleScreenState);
				processed = true;
			}
			if (caller.name.Contains("btn_BugReportFacebook"))
			{
				Application.OpenURL("http://www.facebook.com/examplegamepage");
				LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0.0f);
				SwapState(mainFsm.titleScreenState);
				processed = true;
			}
			return processed;
        }
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
			// The panel is disabled on exit, whichever button led out.
			LgiGUIManager.GetElement<iGUIPanel>("pnl_BugReport").setEnabled(false);	
		}
    }
}

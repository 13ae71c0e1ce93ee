/*
 * Runs the options menu scene as a state machine with one idle state. Start initializes the iGUI
 * layer, caches the four setting buttons by element name, hides the loading indicator and only
 * then enters the idle state, whose entry reads those cached buttons. While idle, the state
 * listens for iGUI clicks, flips the matching setting on SwGameInstance.settings, applies it to
 * the audio manager where relevant, and swaps the button textures to match. The back button saves
 * settings and loads the main menu scene.
 */
using UnityEngine;
using System;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;
using iGUI;

public class SwOptionsMenuSceneFsm : LgFsm
{
	/// <summary>
	/// The only state of this machine; it reaches the cached buttons through the parent reference
	/// stored in its constructor.
	/// </summary>
	class OptionsIdleState : LgFsmState
	{
		public OptionsIdleState( LgFsm parent ) : base(parent) 
		{
			idleParent = (SwOptionsMenuSceneFsm)parent;
		}
		
		// LgFsmState Overrides
		public override void EnterState()
		{	
			// Listening starts on entry and stops in ExitState, so clicks reach this state only
			// while it is current.
			LgiGUIManager.onlyInstance.AddListener(this);
		    // Button textures are set from the stored settings on each entry, before any click can
		    // arrive.
		    this.SetupButtonGfx();
			base.EnterState();
		}
		
		public override void ExitState()
		{	
			LgiGUIManager.onlyInstance.RemoveListener(this);
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			base.DoUpdate();
		}
		
		/// <summary>
		/// Matches on substrings of the clicked element's name, so any element whose name contains
		/// one of these tokens is handled here. Returns true only when a branch ran, leaving other
		/// clicks unconsumed.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			// do things based on name of button pressed
			bool consumeEvent = false;
			if( caller.name.Contains("btn_Back") )
			{
				LgAudioManager.PlaySfx("ButtonPress");
				// Settings are saved before the scene load starts, so toggles made on this screen
				// are kept when leaving it.
				SwGameInstance.SaveSettings();
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
				LgCore.LoadLevel("MainMenuScene");
				consumeEvent = true;
			}
			else if (caller.name.Contains("btn_Soundfx"))
			{
				// The flag is flipped first and the mute call takes its inverse, so turning
				// effects off mutes them and turning them on unmutes them.
				SwGameInstance.settings.SoundEffects = !SwGameInstance.settings.SoundEffects;
                LgAudioManager.PlaySfx("ButtonPress");
				LgAudioManager.MuteSfx(!SwGameInstance.settings.SoundEffects);
				SetOnOffButtonGfx(SwGameInstance.settings.SoundEffects, idleParent.sfxButton);
				consumeEvent = true;
			}
			else if (caller.name.Contains("btn_Music"))
			{
                LgAudioManager.PlaySfx("ButtonPress");
				SwGameInstance.settings.Music = !SwGameInstance.settings.Music;
				// Muting follows the inverted flag, as in the sound effects branch, but here the
				// click sound plays before the music flag changes.
				LgAudioManager.MuteMusic(!SwGameInstance.settings.Music);
				SetOnOffButtonGfx(SwGameInstance.settings.Music, idleParent.musicButton);
				consumeEvent = true;
			}
			else if (caller.name.Contains("btn_Popups"))
			{
                LgAudioManager.PlaySfx("ButtonPress");
				// Popups has no audio side effect; only the setting and its button texture change.
				SwGameInstance.settings.Popups = !SwGameInstance.settings.Popups;
				SetOnOffButtonGfx(SwGameInstance.settings.Popups, idleParent.popupsButton);
				consumeEvent = true;
			}
			else if (caller.name.Contains("btn_Gore"))
			{
				// Cycles High to Low, Low to Medium, and Medium to High; any other value falls
				// into the default with Low and becomes Medium. For example, three clicks starting
				// from Low give Medium, High, then Low.
				switch(SwGameInstance.settings.Gore)
				{
				case GoreLevel.High:
					SwGameInstance.settings.Gore = GoreLevel.Low;
					break;
				case GoreLevel.Low:
				default:
					SwGameInstance.settings.Gore = GoreLevel.Medium;
					break;
				case GoreLevel.Medium:
					SwGameInstance.settings.Gore = GoreLevel.High;
					break;
				}
				LgAudioManager.PlaySfx("ButtonPress");
				// Uses SetGoreButtonGfx rather than the setup code because after a click Medium
				// needs its own texture as well.
				SetGoreButtonGfx(SwGameInstance.settings.Gore);
				consumeEvent = true;
			}
			return consumeEvent;
		}

        // Private Methods
        

        private void SetupButtonGfx()
        {
            // Only settings that are off, and gore at High or Low, get textures here; buttons for
            // settings that are on and for Medium gore keep the textures they already have.
            if (!SwGameInstance.settings.SoundEffects)
            {
                idleParent.sfxButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
                idleParent.sfxButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
                idleParent.sfxButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonSelected").mainTexture;
            }
            if (!SwGameInstance.settings.Music)
            {
				idleParent.musicButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
				idleParent.musicButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
				idleParent.musicButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonSelected").mainTexture;
            }
            if (!SwGameInstance.settings.Popups)
            {
				idleParent.popupsButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
				idleParent.popupsButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
				idleParent.popupsButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonSelected").mainTexture;
            }
            switch (SwGameInstance.settings.Gore)
            {
                case GoreLevel.High:
					idleParent.goreButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("HighButtonNormal").mainTexture;
					idleParent.goreButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("HighButtonNormal").mainTexture;
					idleParent.goreButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("HighButtonSelected").mainTexture;
                    break;
                case GoreLevel.Low:
					idleParent.goreButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("LowButtonNormal").mainTexture;
					idleParent.goreButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("LowButtonNormal").mainTexture;
					idleParent.goreButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("LowButtonSelected").mainTexture;
                    break;
                default:
                    break;
            }
            
        }
        /// <summary>
        /// Normal and hover get the same Normal texture and active gets the Selected texture, taken
        /// from the On or Off set according to value.
        /// </summary>
        private void SetOnOffButtonGfx(bool value, iGUIButton btn)
		{
			if(value)
			{
				btn.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("OnButtonNormal").mainTexture;
				btn.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("OnButtonNormal").mainTexture;
				btn.style.active.background = (Texture2D)LgBaseClass.FindMaterial("OnButtonSelected").mainTexture;
			}
			else
			{
				btn.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
				btn.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonNormal").mainTexture;
				btn.style.active.background = (Texture2D)LgBaseClass.FindMaterial("OffButtonSelected").mainTexture;
			}
		}
        /// <summary>
        /// Unlike the setup switch, the default case covers Medium and any other value with the
        /// Medium textures.
        /// </summary>
        private void SetGoreButtonGfx(GoreLevel gl)
		{
			switch (gl)
			{
            case GoreLevel.High:
				idleParent.goreButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("HighButtonNormal").mainTexture;
				idleParent.goreButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("HighButtonNormal").mainTexture;
				idleParent.goreButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("HighButtonSelected").mainTexture;
                break;
            case GoreLevel.Low:
				idleParent.goreButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("LowButtonNormal").mainTexture;
				idleParent.goreButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("LowButtonNormal").mainTexture;
				idleParent.goreButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("LowButtonSelected").mainTexture;
                break;
            default:
				idleParent.goreButton.style.normal.background = (Texture2D)LgBaseClass.FindMaterial("MediumButtonNormal").mainTexture;
				idleParent.goreButton.style.hover.background = (Texture2D)LgBaseClass.FindMaterial("MediumButtonNormal").mainTexture;
				idleParent.goreButton.style.active.background = (Texture2D)LgBaseClass.FindMaterial("MediumButtonSelected").mainTexture;
                break;
			}
		}
        /// <summary>
        /// Parent machine, cast once in the constructor; it holds the buttons cached by Start.
        /// </summary>
        private SwOptionsMenuSceneFsm idleParent;
	}

	
	// Main Class ~ SwOptionsMenuSceneFsm

	public SwOptionsMenuSceneFsm() : base("SWOptionsMenuScene")
    {
        // The idle state is built here but entered only at the end of Start.
        idleState = new OptionsIdleState(this);
	}
	
	public override void Start()
	{
		base.Start();
        // initialize the gui
        LgiGUIManager.Init(false);
        // get shortcuts to guielements
        this.sfxButton = LgiGUIManager.GetElement<iGUIButton>("btn_Soundfx");
        this.musicButton = LgiGUIManager.GetElement<iGUIButton>("btn_Music");
        this.popupsButton = LgiGUIManager.GetElement<iGUIButton>("btn_Popups");
        this.goreButton = LgiGUIManager.GetElement<iGUIButton>("btn_Gore");
        //turn off the loading indicator
        LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
        base.SwapState( idleState );
	}
	
	public override void Stop()
	{
		base.Stop();
	}

	// private members
	OptionsIdleState idleState;

	// button shortcuts - iGUI
	iGUIButton sfxButton;
	iGUIButton musicButton;
	iGUIButton popupsButton;
	iGUIButton goreButton;
}

/*
 * Plays the pre-title intro and then loads the main menu, on top of a DmPanelFsm base that runs an
 * animation of the introScene model. The constructor names the model and the next scene, adds
 * texture animations to the two smoke layers and creates a part state for the main camera. Start
 * counts and saves the launch before handing off to the base. AnimationFrameCallback receives
 * frame numbers and uses a switch on them to start color animations on named layers and play
 * sounds. A touch, a held left mouse button or the end of the animation loads the main menu.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using iGUI;
using Ionic.Zlib;

public class SwPreTitleAnimationSceneFsm : DmPanelFsm
{
	protected BasePartState part1State;
	private bool playOnce;
	/// <summary>
	/// Sound name passed to PlaySfx at frames 20, 209 and 288, each time with a second argument of
	/// 0f.
	/// </summary>
	private string lightningStrikeSfx;
	
	/// <summary>
	/// Passes the scene name and true to the base. The two smoke layers given texture animations
	/// here are the same two that frame 106 brings up to white and frame 350 takes to black.
	/// </summary>
	public SwPreTitleAnimationSceneFsm() : base( "SwPreTitleAnimationSceneFsm", true )
	{
		playOnce = true;
		this.InitWithFBXNameAndNextScene(  "introScene", "MainMenuScene" );
		CreateTextureAnimation( "introScene", "smoke_alphaADD_50", 0.002f, 0, 30);
		CreateTextureAnimation( "introScene", "smoke_alpha_60", 0.001f, 0, 30);
		part1State = new BasePartState( this, "part1", "Main Camera" );
		lightningStrikeSfx = "LightningStrike";
	}
	
	public override void Start ()
	{
		// The launch is counted before base.Start runs, so it is counted once each time this scene
		// starts, even if the intro is later skipped. It is saved at once, so a launch with no
		// other save still counts (the main menu hands this count to the campaign's rate prompt).
		SwGameInstance.settings.GameLaunchCount++;
		SwGameInstance.SaveSettings();
		SwPersistentFsm.TrackGameEvent("FinishedLoadingGame", null);
		
		base.Start ();
	}		
	
	/// <summary>
	/// Ignores willLoop and loads the same scene as the skip path and as the next-scene name given
	/// in the constructor, so the intro ends at the main menu whether it plays through or is cut
	/// short.
	/// </summary>
	public override void AnimationComplete(  bool willLoop  )
	{
		LgBaseClass.DebugLogWarning("AnimationComplete called");
		LgCore.LoadLevel("MainMenuScene");
	}
	
	public override void AnimationFrameCallback(  int frame  )
	{
		// Checked before the switch on every callback. Nothing returns after the load call, so
		// this frame's cue below still runs. GetMouseButton stays true for as long as the button
		// is held, not only on the press.
		if(Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			LgCore.LoadLevel("MainMenuScene");		
		}
		
		// Frames with no case start nothing.
		switch ( frame )
		{
			case 1:
				
				break;
			case 2:
				CreateColorAnimation( "introScene", "BlackFade_alpha_05", new Color(0, 0, 0, 0), 0.066f );
				break;
			case 5:
				CreateColorAnimation( "introScene", "TelvalixLogo_noAlphaRGB_10", new Color(0, 0, 0, 0), 0.066f );
				break;
			// Frames 20 to 29 bring the seven Lightning layers, 01 to 07, to Color(1,1,1,1) one
			// step at a time, with 04 and 05 sharing frame 25.
			case 20:
				CreateColorAnimation( "introScene", "Lightning01_alpha_70", new Color(1, 1, 1, 1), 0.066f );
				LgAudioManager.PlaySfx(lightningStrikeSfx, 0f);
				break;
			case 22:
				CreateColorAnimation( "introScene", "Lightning02_alpha_60", new Color(1, 1, 1, 1), 0.066f );
				break;
			case 23:
				CreateColorAnimation( "introScene", "Lightning03_alpha_50", new Color(1, 1, 1, 1), 0.066f );
				break;
			case 25:
				CreateColorAnimation( "introScene", "Lightning04_alpha_40", new Color(1, 1, 1, 1), 0.033f );
				CreateColorAnimation( "introScene", "Lightning05_alpha_30", new Color(1, 1, 1, 1), 0.066f );
				break;
			case 27:
				CreateColorAnimation( "introScene", "Lightning06_alpha_20", new Color(1, 1, 1, 1), 0.066f );
				break;
			case 29:
				CreateColorAnimation( "introScene", "Lightning07_alpha_10", new Color(1, 1, 1, 1), 0.033f );
				CreateColorAnimation( "introScene", "Flash01_alpha_05", new Color(1, 1, 1, 1), 0.033f );
				break;
			case 30:
				CreateColorAnimation( "introScene", "Flash02_alpha_00", new Color(1, 1, 1, 1), 0.066f );
				break;
			// Undoes frames 20 to 29. Flash01 and all seven Lightning layers return to
			// Color(0,0,0,0). The lightning layers use 0.001f, the smallest value in the table,
			// while Flash01 uses 0.066f.
			case 33:
				CreateColorAnimation( "introScene", "Flash01_alpha_05", new Color(0, 0, 0, 0), 0.066f );
				CreateColorAnimation( "introScene", "Lightning07_alpha_10", new Color(0, 0, 0, 0), 0.001f );
				CreateColorAnimation( "introScene", "Lightning06_alpha_20", new Color(0, 0, 0, 0), 0.001f );
				CreateColorAnimation( "introScene", "Lightning05_alpha_30", new Color(0, 0, 0, 0), 0.001f );
				CreateColorAnimation( "introScene", "Lightning04_alpha_40", new Color(0, 0, 0, 0), 0.001f );
				CreateColorAnimation( "introScene", "Lightning03_alpha_50", new Color(0, 0, 0, 0), 0.001f );
				CreateColorAnimation( "introScene", "Lightning02_alpha_60", new Color(0, 0, 0, 0), 0.001f );
				CreateColorAnimation( "introScene", "Lightning01_alpha_70", new Color(0, 0, 0, 0), 0.001f );
				break;
			case 34:
				CreateColorAnimation( "introScene", "TelvalixLogo_noAlphaRGB_10", new Color(1, 1, 1, 1), 0.033f );
				break;
			case 35:
				CreateColorAnimation( "introScene", "Flash02_alpha_00", new Color(1, 1, 1, 0), 0.75f );
				break;
			case 72:
				CreateColorAnimation( "introScene", "BlackFade_alpha_05", new Color(1, 1, 1, 0.5f), 0.566f );
				break;
			case 90:
				CreateColorAnimation( "introScene", "TelvalixLogo_noAlphaRGB_10", new Color(0, 0, 0, 0), 0.533f );
				break;
			// All four layers share the last argument 0.200f. The tombstone starts at half grey,
			// Color(0.5f, 0.5f, 0.5f, 1). Frame 213 sets it to white, frame 246 puts it back to
			// grey with 1, and frame 288 makes it white again.
			case 105:
				CreateColorAnimation( "introScene", "BlackFade_alpha_05", new Color(0, 0, 0, 0), 0.033f );
				break;
			case 106:
				CreateColorAnimation( "introScene", "Bg_noAlphaRGB_100", new Color(1, 1, 1, 1), 0.200f );
				CreateColorAnimation( "introScene", "smoke_alphaADD_50", new Color(1, 1, 1, 1), 0.200f );
				CreateColorAnimation( "introScene", "smoke_alpha_60", new Color(1, 1, 1, 1), 0.200f );
				CreateColorAnimation( "introScene", "Tombstone_alpha_80", new Color(0.5f, 0.5f, 0.5f, 1), 0.200f );
				break;
			case 209:
				CreateColorAnimation( "introScene", "Flash01_alpha_05", new Color(1, 1, 1, 1), 0.033f );
				LgAudioManager.PlaySfx(lightningStrikeSfx, 0f);
				break;
			case 210:
				CreateColorAnimation( "introScene", "Flash02_alpha_00", new Color(1, 1, 1, 1), 0.066f );
				break;
			case 213:
				CreateColorAnimation( "introScene", "Flash01_alpha_05", new Color(0, 0, 0, 0), 0.033f );
				CreateColorAnimation( "introScene", "Tombstone_alpha_80", new Color(1, 1, 1, 1), 0.001f );
				break;
			case 225:
				CreateColorAnimation( "introScene", "LightningBolt01_alpha_90", new Color(1, 1, 1, 1), 0.01f );
				break;
			case 226:
				CreateColorAnimation( "introScene", "Flash02_alpha_00", new Color(0, 0, 0, 0), 0.566f );
				break;
			case 240:
				CreateColorAnimation( "introScene", "LightningBolt01_alpha_90", new Color(0, 0, 0, 0), 0.400f );
				break;
			case 246:
				CreateColorAnimation( "introScene", "Tombstone_alpha_80", new Color(0.5f, 0.5f, 0.5f, 1), 1 );
				break;
			case 284:
				CreateColorAnimation( "introScene", "Flash01_alpha_05", new Color(1, 1, 1, 1), 0.033f );
				break;
			case 285:
				CreateColorAnimation( "introScene", "Flash02_alpha_00", new Color(1, 1, 1, 1), 0.066f );
				break;
			case 288:
				CreateColorAnimation( "introScene", "Flash01_alpha_05", new Color(1, 1, 1, 0), 0.066f );
				CreateColorAnimation( "introScene", "Arm_alpha_70", new Color(1, 1, 1, 1), 0.066f );
				CreateColorAnimation( "introScene", "LightningBolt02_alpha_90", new Color(1, 1, 1, 1), 0.066f );
				CreateColorAnimation( "introScene", "Tombstone_alpha_80", new Color(1, 1, 1, 1), 0.066f );
				
				// Two sounds start on the same frame: the strike with 0f and a second sound with
				// 0.1f.
				LgAudioManager.PlaySfx(lightningStrikeSfx, 0f);
				LgAudioManager.PlaySfx("MaelnikCasting", 0.1f);
				break;
			case 297:
				CreateColorAnimation( "introScene", "Flash02_alpha_00", new Color(1, 1, 1, 0), 0.66f );
				break;
			case 317:
				CreateColorAnimation( "introScene", "LightningBolt02_alpha_90", new Color(0, 0, 0, 0), 0.266f );
				break;
			// Takes the five scene layers to opaque black, Color(0,0,0,1), with last arguments
			// rising from 0.700f on the background to 0.933f on the smoke layers. This is the last
			// cue, so after it only the end of the animation or a touch leads on.
			case 350:
				CreateColorAnimation( "introScene", "Bg_noAlphaRGB_100", new Color(0, 0, 0, 1), 0.700f );
				CreateColorAnimation( "introScene", "Tombstone_alpha_80", new Color(0, 0, 0, 1), 0.766f );
				CreateColorAnimation( "introScene", "Arm_alpha_70", new Color(0, 0, 0, 1), 0.833f );
				CreateColorAnimation( "introScene", "smoke_alphaADD_50", new Color(0, 0, 0, 1), 0.933f );
				CreateColorAnimation( "introScene", "smoke_alpha_60", new Color(0, 0, 0, 1), 0.933f );
				break;
		}	
	}
}

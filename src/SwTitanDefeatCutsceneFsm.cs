/*
 * Plays the end cutscene after the titan is defeated. It sets up the "endScene" model, a texture
 * animation and one part state, and tracks an event on start. Frame callbacks drive the music
 * changes and color animations, then load the main menu, which AnimationComplete also loads.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.Audio;
using EvbeNia.FsmManagement;

public class SwTitanDefeatCutsceneFsm : DmPanelFsm
{
    //states
    protected BasePartState part1State;

    private bool playOnce = true;

    public SwTitanDefeatCutsceneFsm()
        : base("SwTitanDefeatCutsceneFsm", true)
    {

        // The next scene is left empty; AnimationComplete and the frame callback load the main
        // menu instead.
        InitWithFBXNameAndNextScene("endScene", string.Empty);
        CreateTextureAnimation("endScene", "MaelnikAnimation_alpha_90", 12, 6, 3, 2, false, false, false);
        
        part1State = new BasePartState(this, "part1", "Main Camera");
    }

    public override void Start()
    {
        SwPersistentFsm.TrackGameEvent("DefeatedJunkTitan", null);
        base.Start();
    }

    /// <summary>
    /// Loads the main menu whatever willLoop is.
    /// </summary>
    public override void AnimationComplete(bool willLoop)
    {
        LgBaseClass.DebugLogWarning("AnimationComplete called");
        LgCore.LoadLevel("MainMenuScene");
    }

    /// <summary>
    /// Frame 1 starts the victory music. Frames 367 to 885 start color animations toward black or
    /// white on named layers. Frame 810 also stops all music and plays a laugh. Frame 1000 loads
    /// the main menu. Frames with no case do nothing.
    /// </summary>
    public override void AnimationFrameCallback(int frame)
    {
        switch (frame)
        {
            case 1:
                LgDynamicMusicHelper.ApplySettings("VictoryBGM");
                break;
            case 367:
                CreateColorAnimation("endScene", "TitanBackground_noAlphaRGB_100", new Color(0, 0, 0), 0.966f);
                CreateColorAnimation("endScene", "TitanForegroundBodies_alpha_10", new Color(0, 0, 0), 0.966f);
                break;
            case 399:
                CreateColorAnimation("endScene", "TopDownScene_noAlphaRGB_100", new Color(1, 1, 1), 0.866f);
                break;
            case 581:
                CreateColorAnimation("endScene", "TopDownScene_noAlphaRGB_100", new Color(0, 0, 0), 1f);
                break;
            case 612:
                CreateColorAnimation("endScene", "MaelnikThrone_noAlphaRGB_100", new Color(1, 1, 1), 0.433f);
                break;
            case 810:
                LgDynamicMusicHelper.ApplySettings("StopAll");
                LgAudioManager.PlaySfx("MaelnikLaugh", 0.2f);
                CreateColorAnimation("endScene", "MaelnikGrin_alphaADD_40", new Color(1, 1, 1), 1.166f);
                break;
            case 820:
                CreateColorAnimation("endScene", "MaelnikGrin_alpha_50", new Color(1, 1, 1), 1.5f);
                break;
            case 874:
                CreateColorAnimation("endScene", "ToBeContinued_alphaADD_20", new Color(1, 1, 1), 0.533f);
                break;
            case 885:
                CreateColorAnimation("endScene", "ToBeContinued_alpha_30", new Color(1, 1, 1), 1.166f);
                break;
            case 1000:
                
                // Loads the scene through Unity's Application directly, while AnimationComplete
                // goes through LgCore.LoadLevel.
                Application.LoadLevel("MainMenuScene");
                      break;
        }
    }
}

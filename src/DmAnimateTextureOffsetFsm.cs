using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Fsm animation for animating a texture on a object.
/// Useful for scrolling water textures.
/// </summary>
public class DmAnimateTextureOffsetFsm : LgFsm
{
    MainState mainState;
    GameObject thisAnimatedObj;
    float yOffset;
    float xOffset;
    int fps;
    Material thisMat;
    
    /// <summary>
    /// Initializes a new instance of the DmAnimateTextureOffsetFsm class.
    /// </summary>
    /// <param name="thisAnimObj"> The object to get the material of. </param>
    /// <param name="thisX"> The offset in the X axis. </param>
    /// <param name="thisY"> The offset in the Y axis. </param>
    /// <param name="thisFPs"> The FPS. </param>
    public DmAnimateTextureOffsetFsm(GameObject thisAnimObj, float thisX, float thisY, int thisFPs) : base("LgAnimateObjectFsm")
    {
        thisAnimatedObj = thisAnimObj;
        yOffset = thisY;
        xOffset = thisX;
        fps = thisFPs;
        if(thisAnimatedObj.GetComponent<SkinnedMeshRenderer>() != null)
        {
            thisMat = thisAnimatedObj.GetComponent<SkinnedMeshRenderer>().material;
        }
        else
        {
            thisMat = thisAnimatedObj.GetComponent<MeshRenderer>().material;
        }
        LgBaseClass.DebugAssert(thisMat != null, "Did not find a Renderer to get material from.");
        
        mainState = new MainState (this);
    }
    
    /// <summary>
    /// Start this instance.
    /// </summary>
    public override void Start ()
    {
        base.Start ();
        SwapState (mainState);
    }

    /// <summary>
    /// Stop this instance.
    /// </summary>
    public override void Stop ()
    {
        base.Stop ();   
    }

    /// <summary>
    /// Gets the offsets.
    /// </summary>
    /// <returns>x and y offsets as a vector 2.</returns>
    public Vector2 GetOffsets()
    {
        return new Vector2(xOffset, yOffset);
    }

    /// <summary>
    /// Main state for animated texture.
    /// </summary>
    private class MainState : LgFsmState
    {
        protected DmAnimateTextureOffsetFsm mainFsm;

        private float deltaTime = 0;
        
        public MainState (LgFsm parent) : base (parent)
        {
            mainFsm = (DmAnimateTextureOffsetFsm)parent;
        }

        /// <summary>
        /// Method called periodically when this state is active.
        /// </summary>
        public override void DoPhysicsUpdate ()
        {
            deltaTime += GetDeltaTime ();
            // One step per 1/fps seconds. At 30 fps that is every 0.033 s. The remainder carries
            // over, so slow frames do not lose steps.
            if (deltaTime >= (1f / mainFsm.fps))
            {
                deltaTime -= 1f / mainFsm.fps;
                            
                float scale = 1;
                
                // Each step adds xOffset and yOffset in texture units to the current offset.
                mainFsm.thisMat.mainTextureOffset = new Vector2(mainFsm.thisMat.mainTextureOffset.x + (mainFsm.xOffset * scale), mainFsm.thisMat.mainTextureOffset.y + (mainFsm.yOffset * scale));
                // These checks wrap the offset back into the range 0 to 1, e.g. 1.1 becomes 0.1
                // and -0.2 becomes 0.8.
                if (mainFsm.thisMat.mainTextureOffset.x > 1)
                    mainFsm.thisMat.mainTextureOffset = new Vector2(mainFsm.thisMat.mainTextureOffset.x-1, mainFsm.thisMat.mainTextureOffset.y);
                if (mainFsm.thisMat.mainTextureOffset.y > 1)
                    mainFsm.thisMat.mainTextureOffset = new Vector2(mainFsm.thisMat.mainTextureOffset.x, mainFsm.thisMat.mainTextureOffset.y-1);
                if (mainFsm.thisMat.mainTextureOffset.x < 0)
                    mainFsm.thisMat.mainTextureOffset = new Vector2(mainFsm.thisMat.mainTextureOffset.x+1, mainFsm.thisMat.mainTextureOffset.y);
                if (mainFsm.thisMat.mainTextureOffset.y < 0)
                    mainFsm.thisMat.mainTextureOffset = new Vector2(mainFsm.thisMat.mainTextureOffset.x, mainFsm.thisMat.mainTextureOffset.y+1);
            }
        }

        /// <summary>
        /// Method that executes upon entering the state.
        /// </summary>
        public override void EnterState ()
        {
            // Each entry into this state starts timing from zero.
            deltaTime = 0;
        }
    }
}

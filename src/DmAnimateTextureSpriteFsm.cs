using System;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Fsm animation for animating any object that has a single texture. Each frame is added to the texture to create animations
/// Example : An animated fire texture.
/// </summary>
public class DmAnimateTextureSpriteFsm : LgFsm
{
    MainState mainState;
    GameObject thisAnimatedObj;
    float deltaTime;
    float xOffset;
    float yOffset;
    float totalTime;
    int fps;
    int maxFrames;
    int currFrame;
    int lastFrame;
    int numRows;
    int numColumns;

    Material thisMat;
    MeshRenderer thisRenderer;
    SkinnedMeshRenderer thisSkinnedRenderer;
    // The mesh whose UVs are animated: the MeshFilter's, or the skinned renderer's shared mesh.
    Mesh thisMesh;
    int topLeftIndex;

    bool playOnce;
    bool animateVertical;
    bool animateBackwards;
    bool bPaused;

    int currColumn;
    int currRow;
    
    /// <summary>
    /// Initializes a new instance of the DmAnimateTextureSpriteFsm class.
    /// </summary>
    /// <param name="thisAnimObj"> The object using the texture to animate. </param>
    /// <param name="thisFPs"> The rate at which to animate (fps). </param>
    /// <param name="frames"> The total number of frames to animate per cycle. </param>
    /// <param name="columnsX"> Number of columns of frames in the texture. (width) </param>
    /// <param name="rowsY"> Number of rows of frames in the texture. (height) </param>
    /// <param name="animVert"> If true, will animate in a vertical pattern. If false will animate in a horizontal pattern. </param>
    /// <param name="animBackwards"> If true, will animate from the last frame to the first. </param>
    /// <param name="doOnce"> If true, will animate once. If false will animate in a loop </param>
    public DmAnimateTextureSpriteFsm(GameObject thisAnimObj, int thisFPs, int frames, int columnsX, int rowsY, bool animVert, bool animBackwards, bool doOnce) : base("LgAnimateTexture")
    {
        LgBaseClass.DebugLog("thisAnimObj : " + thisAnimObj.name);
        thisAnimatedObj = thisAnimObj;
        numColumns = columnsX;
        numRows = rowsY;
        // Size of one frame in UV units. For example, 4 columns gives frames 0.25 wide.
        yOffset = 1.0f / rowsY;
        xOffset = 1.0f / columnsX;

        animateVertical = animVert;
        playOnce = doOnce;
        animateBackwards = animBackwards;
        bPaused = false;

        if (thisAnimatedObj.GetComponent<MeshRenderer>() != null)
        {
            thisRenderer = thisAnimatedObj.GetComponent<MeshRenderer>();
            thisMesh = thisAnimatedObj.GetComponent<MeshFilter>().mesh;
        }
        else
        {
            thisSkinnedRenderer = thisAnimatedObj.GetComponent<SkinnedMeshRenderer>();
            thisMesh = thisSkinnedRenderer.sharedMesh;
        }

        // Always set UVs before doing anything
        thisMesh.uv = new Vector2[4] { new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1) };

        LgBaseClass.DebugAssert(thisRenderer != null || thisSkinnedRenderer != null, "Did not find any kind of renderer on object : " + thisAnimatedObj.name);
        LgBaseClass.DebugAssert(thisMesh.uv.Length == 4, "Only supports 4 vert animation");
        // We need to find the vertex that is at the top left corner of the mesh, animation must start at that point.
        // Nobody knows what verts spans what area of the box, so do logic to deduce it instead of assuming it to be one set
        // 0, 1, 2, or 3
        float eps = 0.001f;// <-- anything smaller than this will not really be the corner from what I can see in 3dsMax
        for (int i = 0; i < 4; i++)
        {
            Vector2 vec = thisMesh.uv[i];
            if (Mathf.Abs(vec.x) < eps && Mathf.Abs(vec.y) < eps)
            {
                topLeftIndex = i;
                break;
            }
        }

        // The rate is scaled by a random factor from 0.8 to 1.2 and truncated to an integer. For
        // example, 10 fps becomes somewhere from 8 to 12.
        fps = (int)(thisFPs * UnityEngine.Random.Range(0.8f, 1.2f));// <-- add some random animation time (80% - 120%) to make animations feel less uniform
        currFrame = 0;
        maxFrames = frames;
        lastFrame = frames - 1;

        currColumn = 0;
        currRow = 0;

        // Backwards playback starts from the far end of the frame counters.
        if (animateBackwards)
        {
            currFrame = maxFrames - 1;
            currRow = numRows - 1;
            currColumn = numColumns - 1;
            lastFrame = 0;
        }

        deltaTime = 0;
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
    /// Sets the frame and pause.
    /// </summary>
    /// <param name="whichFrame"> Which frame to set. </param>
    public void SetFrameAndPause(int whichFrame)
    {
        PauseAnimation(true);      
    }

    /// <summary>
    /// Sets wether or not we are paused.
    /// </summary>
    public void PauseAnimation(bool paused)
    {
        // While paused, updates return before any time accumulates, so resuming continues from the
        // same cell.
        bPaused = paused;
    }
    
    /// <summary>
    /// Rewinds the animation.
    /// </summary>
    public void ResetAnimation()
    {
        if(animateBackwards)
        {
            currColumn = numColumns - 1;
            currRow = numRows - 1;
            currFrame = (maxFrames - 1);
            lastFrame = 0;
        }
        else
        {
            currColumn = 0;
            currRow = 0;
            currFrame = 0;
            lastFrame = maxFrames - 1;
        }
    }
    
    
    /// <summary>
    /// Main state for animated texture.
    /// </summary>
    private class MainState : LgFsmState
    {
        protected DmAnimateTextureSpriteFsm mainFsm;
        
        private float deltaTime = 0;
        private float totalTime = 0;
        
        public MainState (LgFsm parent) : base (parent)
        {
            mainFsm = (DmAnimateTextureSpriteFsm)parent;
        }
        
        /// <summary>
        /// Method called periodically when this state is active.
        /// </summary>
        public override void DoPhysicsUpdate ()
        {
            if(mainFsm.bPaused)
            {
                return;
            }
            if(mainFsm.thisRenderer != null)
            {
                // The renderer is enabled on every unpaused update.
                mainFsm.thisRenderer.enabled = true;
            }
            else
            {
                mainFsm.thisSkinnedRenderer.enabled = true;
            }
            totalTime += GetDeltaTime ();
            // Frame index from total play time. For example, at 10 fps 1.25 s gives frame 12.
            int currCheckFrame = (int)(totalTime * mainFsm.fps);
            if(mainFsm.playOnce)
            {
                // With playOnce set, updates stop changing the texture once the index passes
                // maxFrames.
                if(currCheckFrame > mainFsm.maxFrames)
                {
                    return;
                }
            }
            // Wraps the index into 0 to maxFrames-1. For example, 12 with 10 frames gives 2.
            currCheckFrame = currCheckFrame % mainFsm.maxFrames;

            deltaTime += GetDeltaTime ();
            
            // The sprite cell advances by one per 1/fps seconds. The remainder is carried over.
            if (deltaTime >= (1f / mainFsm.fps))
            {
                deltaTime -= 1f / mainFsm.fps;
                mainFsm.lastFrame = currCheckFrame;

                // When animateVertical is true, the cell steps across columns and moves to the
                // next row when a row ends. Otherwise it steps down rows and moves to the next
                // column.
                if(mainFsm.animateVertical)
                {
                    if(mainFsm.animateBackwards)
                    {
                        mainFsm.currColumn--;
                        if(mainFsm.currColumn < 0)
                        {
                            mainFsm.currColumn = mainFsm.numColumns - 1;
                            mainFsm.currRow--;
                        }
                        if(mainFsm.currRow < 0)
                        {
                            mainFsm.currRow = mainFsm.numRows - 1;
                        }
                    }
                    else
                    {
                        mainFsm.currColumn++;
                        if(mainFsm.currColumn >= mainFsm.numColumns)
                        {
                            mainFsm.currColumn = 0;
                            mainFsm.currRow++;
                        }
                        if(mainFsm.currRow >= mainFsm.numRows)
                        {
                            mainFsm.currRow = 0;
                        }
                    }
                }
                else if(!mainFsm.animateVertical)
                {
                    if(mainFsm.animateBackwards)
                    {
                        mainFsm.currRow--;
                        if(mainFsm.currRow < 0)
                        {
                            mainFsm.currRow = mainFsm.numRows - 1;
                            mainFsm.currColumn--;
                        }
                        if(mainFsm.currColumn < 0)
                        {
                            mainFsm.currColumn = mainFsm.numColumns - 1;
                        }
                    }
                    else
                    {
                        mainFsm.currRow++;
                        if(mainFsm.currRow >= mainFsm.numRows)
                        {
                            mainFsm.currRow = 0;
                            mainFsm.currColumn++;
                        }
                        if(mainFsm.currColumn >= mainFsm.numColumns)
                        {
                            mainFsm.currColumn = 0;
                        }
                    }
                }
                              
                // Corners are bottom-left, bottom-right, top-left and top-right of the cell, with
                // row 0 at the top of the texture. In a 4x4 sheet, column 1, row 0 spans x 0.25 to
                // 0.5 and y 0.75 to 1.
                Vector2[] currFrameUvs = new Vector2[]
                {
                    new Vector2((mainFsm.currColumn * mainFsm.xOffset), 1 - ((mainFsm.currRow * mainFsm.yOffset) + mainFsm.yOffset)),
                    new Vector2((mainFsm.currColumn * mainFsm.xOffset) + mainFsm.xOffset, 1 - ((mainFsm.currRow * mainFsm.yOffset) + mainFsm.yOffset)),
                    new Vector2((mainFsm.currColumn * mainFsm.xOffset), 1 - (mainFsm.currRow * mainFsm.yOffset)),
                    new Vector2((mainFsm.currColumn * mainFsm.xOffset) + mainFsm.xOffset, 1 - (mainFsm.currRow * mainFsm.yOffset))
                };
                mainFsm.thisMesh.uv = currFrameUvs;
            }
        }
    }
}

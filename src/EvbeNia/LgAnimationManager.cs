/*
 * Drives frame callbacks for Unity legacy AnimationStates. Callers register AnimationListener
 * records with AddListener. Each DoUpdate advances every record's own clock by Time.deltaTime
 * times the state's speed, fires AnimationCallback for frames crossed since the last update and
 * for listed callback frames, and reports AnimationComplete when the clock nears the clip length.
 * The list is cleared on scene unload, so records must be added again after a scene change. The
 * frame helpers convert between a frame within one state and a running frame count across an
 * ordered array of states at a fixed 30 frames per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeNia
{
    public class LgAnimationManager : LgManager
    {
        /// <summary>
        /// Set by the constructor, which asserts that it was still null before taking it over.
        /// </summary>
        public static LgAnimationManager onlyInstance = null;

        /// <summary>
        /// Processed in list order on each DoUpdate; null entries are skipped, and nothing prevents
        /// duplicates, so a record added twice advances twice per update.
        /// </summary>
        private List<AnimationListener> AnimationListeners;

        public LgAnimationManager()
            : base("LgAnimationManager")
        {
            LgBaseClass.DebugAssert(onlyInstance == null, "Multiple LgAnimationManager instances not supported!");
            onlyInstance = this;
            AnimationListeners = new List<AnimationListener>();
        }

        public override void DoOnApplicationUnloadScene()
        {
            AnimationListeners.Clear();
        }

        public override void DoUpdate()
        {
            for (int i = 0; i < AnimationListeners.Count; i++)
            {
                AnimationListener animationListener = AnimationListeners[i];
                // Records whose state is null stay in the list and are ignored until removed.
                if (animationListener == null || animationListener.animState == null)
                    continue;

                //update animstate time for convenience, keep track of our own time
                animationListener.animationTime += Time.deltaTime * animationListener.animState.speed;

                //catch some wrap around/wrap mode situations
                if (animationListener.animState.time >= animationListener.animationTime + Time.deltaTime * animationListener.animState.speed)
                {
                    // Adopts Unity's state time when it is at least one full step ahead of our
                    // clock; with a clock of 0.2, a state time of 0.5 and a 0.016 step, the clock
                    // jumps to 0.5.
                    animationListener.animationTime = animationListener.animState.time;
                }


                // The length factors cancel, so this is floor(framesPerSecond * animationTime); at
                // 30 fps and a clock of 0.12 s it gives frame 3, the floor of 3.6.
                int frame = Mathf.FloorToInt(animationListener.framesPerSecond * animationListener.animState.length * (animationListener.animationTime / animationListener.animState.length));


                // Fires each frame strictly between the last handled frame and the current one,
                // excluding the current one; going from 0 to 3 fires 1 and 2. When the clock has
                // wrapped and frame is below lastFrameUpdated, nothing fires here.
                for (int j = animationListener.lastFrameUpdated + 1; j < frame; j++)
                {
                    animationListener.listener.AnimationCallback(j);
                }

                // A listed frame fires when its time, callbackFrame / framesPerSecond, falls in
                // the window (lastFrameTimeUpdated, animationTime]; at 30 fps frame 3 sits at 0.1
                // s and fires on the first update whose clock reaches 0.1 s.
                foreach (int callbackFrame in animationListener.callbackFrames)
                {

                    if (animationListener.animationTime >= (callbackFrame) / ((float)animationListener.framesPerSecond) && animationListener.lastFrameTimeUpdated < (callbackFrame) / ((float)animationListener.framesPerSecond))
                    {
                        animationListener.listener.AnimationCallback(callbackFrame);
                    }
                }
                
                // Stored after both callback passes so the next update's sequential loop starts
                // just past this frame.
                animationListener.lastFrameUpdated = frame;


                // Completion triggers 0.01 s before the clip end because the clock rarely lands
                // exactly on length. The clock restarts at 0, the Unity state is rewound only when
                // handleTimeReset is set, and the flag passed tells whether the wrap mode is Loop.
                if (animationListener.animationTime >= animationListener.animState.length - .01)
                {
                    animationListener.animationTime = 0;

                    if (animationListener.handleTimeReset)
                    {
                        animationListener.animState.time = 0;
                    }

                    animationListener.listener.AnimationComplete(animationListener.animState.wrapMode == WrapMode.Loop ? true : false);
                }

                //this solves one limbo case, if length=0,lastTimeUpdated = animState.length, lastFrameUpdated =0
                if (animationListener.lastFrameTimeUpdated == 0 && animationListener.animationTime == 0)
                {
                    // Given the constructor and the update below, lastFrameTimeUpdated stays 0
                    // only for a zero-length state, so such a state reports completion again, with
                    // false, on each update.
                    animationListener.animationTime = 0;
                    animationListener.listener.AnimationComplete(false);
                }
                
                if (animationListener.animationTime != 0)
                {
                    // A completion leaves the clock at 0, so skipping zero keeps the last nonzero
                    // time as the lower bound of the next callback window.
                    animationListener.lastFrameTimeUpdated = animationListener.animationTime;
                }
                if (animationListener.animationTime >= animationListener.animState.length)
                {
                    animationListener.animationTime = animationListener.animationTime - animationListener.animState.length;
                }




            }

        }
        /// <summary>
        /// Linear scan of the Animation component's states; returns the first whose name matches
        /// exactly, or null when none do.
        /// </summary>
        public AnimationState GetAnimationStateByName(string name, Animation myAnimation)
        {
            LgBaseClass.DebugAssert(name.Length > 0, "GetAnimationStateByName(string name), parameter name is bogus value. name : " + name + " myAnimation : " + myAnimation.name + " ");
            AnimationState state = null;
            LgBaseClass.DebugAssert(myAnimation != null, "myAnimation cannot be null");


            foreach (AnimationState aniState in myAnimation)
            {
                if (aniState.name == name)
                {
                    state = aniState;
                    break;
                }
            }

            return state;
        }


        /// <summary>
        /// Each state before animationName adds ceil(length * 30) - 1 frames to the offset, and
        /// localFrame is added last. With earlier lengths 1.0 and 0.5 the offset is 29 + 14 = 43.
        /// If the name is absent, every state is counted.
        /// </summary>
        public int GetGlobalFrameForAnimationState(AnimationState[] states, int localFrame, string animationName)
        {
            int globalAnimFrame = 0;
            for (int q = 0; q < states.Length; q++)
            {
                AnimationState state = states[q];
                if (state.name.Equals(animationName))
                {
                    break;
                }
                globalAnimFrame += Mathf.CeilToInt(state.length * 30);
                // Each state counts one frame fewer than its ceil(length * 30) frames; a
                // zero-length first state would bring the sum to -1, which the clamp turns into 0.
                globalAnimFrame -= 1;
                if (globalAnimFrame < 0)
                {
                    globalAnimFrame = 0;
                }
            }

            globalAnimFrame += localFrame;
            return globalAnimFrame;
        }

        /// <summary>
        /// Inverse of GetGlobalFrameForAnimationState, using the same offset. The result is not
        /// bounded to the state's own frames, so global 40 with offset 43 gives -3.
        /// </summary>
        public int GetLocalFrameForAnimatState(AnimationState[] states, int globalFrame, string animationName)
        {
            int animationFrame = 0;
            for (int q = 0; q < states.Length; q++)
            {
                AnimationState state = states[q];
                if (state.name.Equals(animationName))
                {
                    break;
                }
                animationFrame += Mathf.CeilToInt(state.length * 30);
                animationFrame -= 1;
                if (animationFrame < 0)
                {
                    animationFrame = 0;
                }
            }

            int frame = globalFrame - animationFrame;
            return frame;
        }

        public void AddListener(AnimationListener listener)
        {
            // No null or duplicate check.
            AnimationListeners.Add(listener);
        }

        public void RemoveListener(AnimationListener listener)
        {
            // Removes the first matching entry; a record that is not in the list is left alone.
            AnimationListeners.Remove(listener);
        }

        /// <summary>
        /// Per-registration record: the callback target, the state it tracks, and the bookkeeping
        /// that DoUpdate reads and writes on each update.
        /// </summary>
        public class AnimationListener
        {
            public ILgAnimationListener listener;
            public int[] callbackFrames;
            public AnimationState animState;
            public int framesPerSecond;
            public bool handleTimeReset;

            /// <summary>
            /// Clock value from the last update that ended with a nonzero clock; it is the lower
            /// bound of the callback-frame window.
            /// </summary>
            public float lastFrameTimeUpdated;
            /// <summary>
            /// Frame index computed on the previous update; sequential callbacks resume after it.
            /// </summary>
            public int lastFrameUpdated;
            /// <summary>
            /// Own clock in seconds, advanced by deltaTime times state speed and reset to 0 on
            /// completion.
            /// </summary>
            public float animationTime;

            /// <summary>
            /// Also rewinds the given AnimationState's time to 0, so registering resets its
            /// playback position.
            /// </summary>
            public AnimationListener(ILgAnimationListener listener, int[] callbackFrames, AnimationState animState, int framesPerSecond, bool handleTimeReset)
            {
                this.listener = listener;
                this.callbackFrames = callbackFrames;
                this.animState = animState;
                this.framesPerSecond = framesPerSecond;
                this.handleTimeReset = handleTimeReset;
                //make a cheat so framezero is called
                lastFrameTimeUpdated = this.animState.length;
                animationTime = 0;
                this.animState.time = 0;
                lastFrameUpdated = 0;

            }

            /// <summary>
            /// Builds callbackFrames as 0 through ceil(length * 30) - 1 at a fixed 30 per second,
            /// whatever framesPerSecond is; a 0.5 s state gets frames 0 to 14. lastFrameUpdated
            /// keeps its default of 0.
            /// </summary>
            public AnimationListener(ILgAnimationListener listener, AnimationState animState, int framesPerSecond, bool handleTimeReset)
            {
                this.listener = listener;
                this.animState = animState;
                this.framesPerSecond = framesPerSecond;
                this.handleTimeReset = handleTimeReset;

                //make a cheat so framezero is called
                lastFrameTimeUpdated = this.animState.length;
                animationTime = 0;
                this.animState.time = 0;
                ArrayList list = new ArrayList();
                for (int j = Mathf.CeilToInt(animState.length * 30), q = 0; q < j; q++)
                    list.Add(q);
                this.callbackFrames = (int[])list.ToArray(typeof(int));

            }
        }

    }
}

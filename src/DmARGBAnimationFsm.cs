using System;
using UnityEngine;

using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// Fsm Animation that animates an objects ARGB value 
/// </summary>
public class DmARGBAnimationFsm : LgFsm
{
    FadeState fadeState;

    GameObject targetObject;
    Color objectColor;
    Color targetColor;

    /// <summary>
    /// Called when the animation is complete.
    /// </summary>
    public event Action FadeComplete;

    /// <summary>
    /// Initializes a new instance of the DmARGBAnimationFsm class.
    /// </summary>
    /// <param name="targetObject"> The object that will be animated </param>
    /// <param name="targetColor"> The end color for the animation. </param>
    public DmARGBAnimationFsm (GameObject targetObject, Color targetColor) : base ("LgARGBAnimationFsm")
    {
        this.targetObject = targetObject;

        // Get the color from the target object
        MeshRenderer meshRenderer = targetObject.GetComponent<MeshRenderer> ();
        SkinnedMeshRenderer skinnedMesh = targetObject.GetComponent<SkinnedMeshRenderer> ();
        if (meshRenderer != null)
        {
            // Reading .material gives this renderer its own material instance, so only this object
            // changes colour. With neither renderer present, objectColor stays at its default
            // value.
            objectColor = meshRenderer.material.color;
        }
        else if (skinnedMesh != null)
        {
            objectColor = skinnedMesh.material.color;
        }

        LgBaseClass.DebugAssert (true, "Did not find a color value on object : " + targetObject.transform.name);

        this.targetColor = targetColor;

        // A channel of -1 in the target means "keep the current value". For example, a target of
        // (1, 0, 0, -1) fades to red while alpha stays unchanged.
        if (this.targetColor.a == -1)
        {
            this.targetColor.a = this.objectColor.a;
        }

        if (this.targetColor.r == -1)
        {
            this.targetColor.r = this.objectColor.r;
        }

        if (this.targetColor.g == -1)
        {
            this.targetColor.g = this.objectColor.g;
        }
        if (this.targetColor.b == -1)
        {
            this.targetColor.b = this.objectColor.b;
        }

        fadeState = new FadeState (this);
    }

    /// <summary>
    /// Invokes the action.
    /// </summary>
    public void InvokeAction ()
    {
        // Listeners run before the FSM stops and clears its state, so the animation is already
        // finished when they are called.
        if (FadeComplete != null)
        {
            FadeComplete ();
        }
        Stop ();
        SwapState ((LgFsmState)null);
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    /// <param name="time"> The time that the animation will take to complete. </param>
    public void Start (float time)
    {
        base.Start ();
        // The duration is set before the swap, so the first update already uses it.
        fadeState.timeToFade = time;
        fadeState.elapsedTime = 0f;
        SwapState (fadeState);
    }

    /// <summary>
    /// Sets the color on an object.
    /// </summary>
    private void SetColorOnObject (Color newColor)
    {
        MeshRenderer meshRenderer = targetObject.GetComponent<MeshRenderer> ();
        SkinnedMeshRenderer skinnedMesh = targetObject.GetComponent<SkinnedMeshRenderer> ();

        if (meshRenderer != null)
        {
            meshRenderer.material.color = newColor;
        }
        else if (skinnedMesh != null)
        {
            skinnedMesh.material.color = newColor;
        }
    }

    /// <summary>
    /// Fade state.
    /// </summary>
    public class FadeState : LgFsmState
    {
        private DmARGBAnimationFsm mainFsm;

        public float timeToFade;
        public float elapsedTime;

        /// <summary>
        /// Initializes a new instance of the FadeState class.
        /// </summary>
        public FadeState (LgFsm parent) : base (parent)
        {
            mainFsm = (DmARGBAnimationFsm)parent;
        }

        /// <summary>
        /// Method called periodically when this state is active.
        /// </summary>
        public override void DoUpdate ()
        {
            // Once elapsedTime reaches timeToFade, the next update completes the animation. A
            // duration of 0 completes on the first update.
            if (elapsedTime < timeToFade)
            {
                elapsedTime += GetDeltaTime ();
                // With a duration of 0.5 and 0.25 elapsed, the ratio is 0.5, which is halfway.
                // Mathf.Lerp clamps a ratio above 1 on the last frame.
                float ratio = elapsedTime / timeToFade;
                Color newColor = mainFsm.objectColor;
                newColor.a = Mathf.Lerp (mainFsm.objectColor.a, mainFsm.targetColor.a, ratio);
                newColor.r = Mathf.Lerp (mainFsm.objectColor.r, mainFsm.targetColor.r, ratio);
                newColor.g = Mathf.Lerp (mainFsm.objectColor.g, mainFsm.targetColor.g, ratio);
                newColor.b = Mathf.Lerp (mainFsm.objectColor.b, mainFsm.targetColor.b, ratio);
                mainFsm.SetColorOnObject (newColor);
            }
            else
            {
                mainFsm.InvokeAction ();
            }
        }
    }
}

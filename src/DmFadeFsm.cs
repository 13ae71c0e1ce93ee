using System;
using UnityEngine;
using EvbeNia.FsmManagement;
using EvbeNia.Audio;
using EvbeNia.Brariren;
using EvbeNia.UI;
using iGUI;

/// <summary>
/// The state machine that fades the screen in and out.
/// </summary>
public class DmFadeFsm : LgFsm {
	/// <summary>
	/// Raised once at the end of each fade; subscribers remove themselves in their handler.
	/// </summary>
	public event Action FadeComplete;

	/// <summary>
	/// State when screen is fading in
	/// </summary>
	FadeInState fadeInState;

	/// <summary>
	/// State when screen is fading out
	/// </summary>
	FadeOutState fadeOutState;

	iGUIContainer fadeContainer;

	/// <summary>
	/// Construct a new instance of the state machine.
	/// </summary>
	public DmFadeFsm() : base("ByFadeFsm") {
		fadeContainer = LgiGUIManager.GetElement<iGUIContainer>("FadeContainer");

		fadeInState = new FadeInState(this);
		fadeOutState = new FadeOutState(this);
	}

	/// <summary>
	/// Shut the state machine down, destroying it.
	/// </summary>
	public override void Destroy() {
		base.Destroy();
	}

	/// <summary>
	/// Start the state machine.
	/// </summary>
	public override void Start() {
		base.Start();
	}

	public void InvokeAction() {
		// The null check covers a fade that finishes with no subscribers.
		if(FadeComplete != null) {
			FadeComplete();
		}
	}

	/// <summary>
	/// Setting the duration before SwapState matters, because EnterState resets only the elapsed
	/// time.
	/// </summary>
	public void FadeSceneIn(float time) {
		fadeInState.timeToFade = time;
		SwapState(fadeInState);
	}

	public void FadeSceneOut(float time) {
		fadeOutState.timeToFade = time;
		SwapState(fadeOutState);
	}

	/// <summary> 
	/// State used to fade the scene in.
	/// </summary>
	public class FadeInState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmFadeFsm mainFsm;
		public float timeToFade;
		public float elapsedTime;

		/// <summary>
		/// Construct a new fade in state.
		/// </summary>
		/// <param name="parent">State machine hosting this state.</param>
		public FadeInState(LgFsm parent) : base(parent) {
			mainFsm = (DmFadeFsm)parent;
		}

		/// <summary>
		/// Called once every game loop.
		/// </summary>
		public override void DoUpdate() {
			// With a duration of zero or less the first update goes straight to completion.
			if(elapsedTime < timeToFade) {
				elapsedTime += GetDeltaTime();
				// The fraction can pass 1 on the last step; Mathf.Lerp clamps it, so opacity stays
				// within 0 to 1.
				float percentage = (elapsedTime / timeToFade);
				// Fading in runs the overlay from opaque to transparent, then disables it.
				mainFsm.fadeContainer.opacity = Mathf.Lerp(1f, 0f, percentage);
			} else {
				// Subscribers are told before the overlay is disabled and the machine returns to
				// no state.
				mainFsm.InvokeAction();
				mainFsm.fadeContainer.setEnabled(false);
				SwapState(null);
			}
		}

		/// <summary>
		/// Called when state is entered.
		/// </summary>
		public override void EnterState() {
			elapsedTime = 0f;
			mainFsm.fadeContainer.setEnabled(true);
		}

		/// <summary>
		/// Called when state is exited.
		/// </summary>
		public override void ExitState() {
		}
	}

	/// <summary>
	/// Fade out state used.
	/// </summary>
	public class FadeOutState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmFadeFsm mainFsm;
		public float timeToFade;
		public float elapsedTime;

		/// <summary>
		/// Construct a new FadeOutState.
		/// </summary>
		/// <param name="parent">State machine hosting this state.</param>
		public FadeOutState(LgFsm parent) : base(parent) {
			mainFsm = (DmFadeFsm)parent;
		}

		/// <summary>
		/// Called when every game loop.
		/// </summary>
		public override void DoUpdate() {
			if(elapsedTime < timeToFade) {
				elapsedTime += GetDeltaTime();
				float percentage = (elapsedTime / timeToFade);
				// Fading out leaves the overlay enabled and opaque, covering the screen after
				// completion.
				mainFsm.fadeContainer.opacity = Mathf.Lerp(0f, 1f, percentage);
			} else {
				mainFsm.fadeContainer.opacity = 1f;
				mainFsm.InvokeAction();
				SwapState(null);
			}
		}

		/// <summary>
		/// Called when entering the state.
		/// </summary>
		public override void EnterState() {
			elapsedTime = 0f;
			mainFsm.fadeContainer.setEnabled(true);
		}

		/// <summary>
		/// Called when exiting the state.
		/// </summary>
		public override void ExitState() {
		}
	}
}

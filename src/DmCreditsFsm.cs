using System;
using UnityEngine;
using EvbeNia.FsmManagement;
using EvbeNia.Audio;
using EvbeNia.Brariren;
using EvbeNia.UI;
using iGUI;

/// <summary>
/// The state machine for the credits screen of the
/// game's front end.
/// </summary>
public class DmCreditsFsm : LgFsm {
	/// <summary>
	/// The single instance of this state machine.
	/// </summary>
	static DmCreditsFsm onlyInstance;

	/// <summary>
	/// State when screen is fading in
	/// </summary>
	FadeInState fadeInState;

    /// <summary>
	/// Idle state.
	/// </summary>
	IdleState idleState;

	/// <summary>
	/// State used to transition out of the menu.
	/// </summary>
	FadeOutState fadeOutState;

    iGUIContainer creditsContainer;
    iGUIElement creditsImage;
    iGUIElement creditsScroll;

	DmTitleScreenFsm parentFsm;
	DmFadeFsm fadeFsm;

	/// <summary>
	/// Construct a new instance of the state machine.
	/// </summary>
	/// <param name="parentFsm">The hosting object.</param>
	public DmCreditsFsm(DmTitleScreenFsm parentFsm) : base("LgCreditsFsm") {
		onlyInstance = this;
		this.parentFsm = parentFsm;
		// Each screen starts its own fade machine; it sits idle until FadeSceneIn or FadeSceneOut
		// picks a state.
		fadeFsm = new DmFadeFsm();
		fadeFsm.Start();

        creditsContainer = LgiGUIManager.GetElement<iGUIContainer>("CreditsContainer");
        creditsImage = LgiGUIManager.GetElement<iGUIElement>("CreditsImage", creditsContainer);
        creditsScroll = LgiGUIManager.GetElement<iGUIElement>("CreditsScroll", creditsContainer);

        // Below 854 pixels wide the image and scroll area are scaled so the image fills the screen
        // width, keeping their aspect ratio.
        if (Screen.width < 854) {
            // For example, a 480-wide screen and a 960-wide image give 0.5, so a 960x640 image
            // becomes 480x320.
            float wideRatio = (float)Screen.width/creditsImage.positionAndSize.width;
            float imageWideWidth = creditsImage.positionAndSize.width*wideRatio;
            float imageWideHeight = creditsImage.positionAndSize.height*wideRatio;
            creditsImage.setWidth(imageWideWidth);
            creditsImage.setHeight(imageWideHeight);
            creditsImage.refreshRect();

            // The same ratio is applied to the scroll area so it stays in proportion with the
            // image.
            float scrollWideWidth = creditsScroll.positionAndSize.width*wideRatio;
            float scrollWideHeight = creditsScroll.positionAndSize.height*wideRatio;
            creditsScroll.setWidth(scrollWideWidth);
            creditsScroll.setHeight(scrollWideHeight);
            creditsScroll.refreshRect();
        }

		// States are built last, since they take this instance and use the elements looked up
		// above.
		fadeInState = new FadeInState(this);
		idleState = new IdleState(this);
        fadeOutState = new FadeOutState(this);
	}

	/// <summary>
	/// Shut the state machine down, destroying it.
	/// </summary>
	public override void Destroy() {
		base.Destroy();
		onlyInstance = null;
	}

	/// <summary>
	/// Start the state machine, establishing the
	/// initial state.
	/// </summary>
	public override void Start() {
		base.Start();
        SwapState(fadeInState);
    }

	/// <summary>
	/// Stop the state machine.
	/// </summary>
	public override void Stop() {
		base.Stop();
	}

	/// <summary> 
	/// State used to fade the credits container in.
	/// </summary>
	public class FadeInState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmCreditsFsm mainFsm;

		/// <summary>
		/// Construct a new fade in state.
		/// </summary>
		/// <param name="parent">State machine hosting this state.</param>
		public FadeInState(LgFsm parent) : base(parent) {
			mainFsm = (DmCreditsFsm)parent;
		}

		/// <summary>
		/// Called once every game loop.
		/// </summary>
		public override void DoUpdate() {
		}

		/// <summary>
		/// Called when state is entered.
		/// </summary>
		public override void EnterState() {
			mainFsm.creditsContainer.setEnabled(true);
			mainFsm.fadeFsm.FadeSceneIn(.5f);
			// The handler is attached after the fade begins; the completion event fires on a later
			// update, so it is not missed.
			mainFsm.fadeFsm.FadeComplete += FadeComplete;
		}

		/// <summary>
		/// Called when state is exited.
		/// </summary>
		public override void ExitState() {
		}

		void FadeComplete() {
			// Unsubscribe first so a later fade on the same fade machine does not fire this
			// handler again.
			mainFsm.fadeFsm.FadeComplete -= FadeComplete;
			SwapState(mainFsm.idleState);
		}
	}

	/// <summary>
	/// Idle state.
	/// </summary>
	public class IdleState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmCreditsFsm mainFsm;

		/// <summary>
		/// Construct a new idle state instance.
		/// </summary>
		/// <param name="parent">The hosting instance.</param>
		public IdleState(LgFsm parent) : base(parent) {
			mainFsm = (DmCreditsFsm)parent;
		}

		/// <summary>
		/// Called once every game loop.
		/// </summary>
		public override void DoUpdate() {
		}

		/// <summary>
		/// iGUI event callback.
		/// </summary>
		/// <param name="caller">The element that broadcast the event.</param>
		/// <returns>True if the event is to be consumed, false otherwise.</returns>
		public override bool iGUIClickEvent(iGUIElement caller) {
			bool toReturn = false;
			// Any element whose name contains BackButton counts, not only one exact element.
			if(caller.name.Contains("BackButton")) {
				toReturn = true;
                SwapState(mainFsm.fadeOutState);
			}
			return toReturn;
		}

		/// <summary>
		/// Called when state is entered.
		/// </summary>
		public override void EnterState() {
			// The listener is registered only while idle, so clicks during a fade are ignored.
			LgiGUIManager.onlyInstance.AddListener(this);
		}

		/// <summary>
		/// Called when state is exited.
		/// </summary>
		public override void ExitState() {
			// Must mirror the AddListener in EnterState, or a stale state keeps getting clicks.
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}
	}

	/// <summary>
	/// Fade out state used.
	/// </summary>
	public class FadeOutState : LgFsmState {
		/// <summary>
		/// Reference to the main fsm.
		/// </summary>
		DmCreditsFsm mainFsm;

		/// <summary>
		/// Construct a new FadeOutState.
		/// </summary>
		/// <param name="parent">State machine hosting this state.</param>
		public FadeOutState(LgFsm parent) : base(parent) {
			mainFsm = (DmCreditsFsm)parent;
		}

		/// <summary>
		/// Called when every game loop.
		/// </summary>
		public override void DoUpdate() {
		}

		/// <summary>
		/// Called when entering the state.
		/// </summary>
		public override void EnterState() {
			mainFsm.fadeFsm.FadeSceneOut(.5f);
			mainFsm.fadeFsm.FadeComplete += FadeComplete;
			// The container is hidden straight away; the fade overlay covers the screen as its
			// opacity rises.
			mainFsm.creditsContainer.setEnabled(false);
		}

		/// <summary>
		/// Called when exiting the state.
		/// </summary>
		public override void ExitState() {
		}

		void FadeComplete() {
			mainFsm.fadeFsm.FadeComplete -= FadeComplete;
			// Stop runs before ReturnToMenu so this machine has finished before the menu takes
			// over.
			mainFsm.Stop();
			mainFsm.parentFsm.ReturnToMenu();
		}
	}
}

/*
 * Shows an advert panel, keeps it up for a while, then hides it and loads the title screen. The
 * machine runs three timed states in order: fade-in enables the panel and waits 0.5 s, idle waits
 * 5 s or until any click, and fade-out disables the panel and waits 0.6 s before swapping to no
 * state. Fade-out's exit loads "TitleScreen". Each state casts its parent back to this class to
 * reach the shared container and its sibling states.
 */
using UnityEngine;

using iGUI;

using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;
using EvbeNia.Brariren;

public class DmThirdPartyAdvertFsm : LgFsm {
    private FadeInState fadeInState;
    private IdleState idleState;
    private FadeOutState fadeOutState;

    private iGUIContainer advertContainer;
    private DmDownloadAssetsHash advertHash;

    public DmThirdPartyAdvertFsm() : base("ByFadeFsm") {
        LgiGUIManager.Init(false);

        string sRes = "LowRes";

        // A scaled width of 1024 or more selects "BrarirenAdvertContainerHighRes"; 800 selects the
        // LowRes container.
        if(LgiGUIManager.GetScreenScaledWidth() >= 1024.0f) {
            sRes = "HighRes";
        }

        advertContainer = LgiGUIManager.GetElement<iGUIContainer>("BrarirenAdvertContainer" + sRes);

        advertHash = DmPersistentFsm.GetPanelAssetData().GetAssetByBundleType(DmBundleType.ThirdPartyAdvert);

        fadeInState = new FadeInState(this);
        idleState = new IdleState(this);
        fadeOutState = new FadeOutState(this);
    }

    public override void Destroy() {
        base.Destroy();
    }
        
    public override void Start() {
        base.Start();

        // Fade-in is always the first state after Start.
        SwapState(fadeInState);
    }

    public class FadeInState : LgFsmState {
        DmThirdPartyAdvertFsm mainFsm;

        public float elapsedTime = 0.0f;
        
        public FadeInState(LgFsm parent) : base(parent) {
            mainFsm = (DmThirdPartyAdvertFsm)parent;
        }
        
        public override void DoUpdate() {
            // Frame deltas accumulate until the threshold is reached, so the swap lands one update
            // late. With 0.2 s frames the timer reads 0.2, 0.4, 0.6, and the swap happens on the
            // fourth update.
            if(elapsedTime < 0.5f) {
                elapsedTime += GetDeltaTime();
            } else {
                SwapState(mainFsm.idleState);
            }
        }

        public override void EnterState() {
            mainFsm.advertContainer.setEnabled(true);
            // Resetting here lets the state time correctly if it is entered again.
            elapsedTime = 0.0f;
        }
        
        public override void ExitState() { }
    }

    public class IdleState : LgFsmState {
        DmThirdPartyAdvertFsm mainFsm;
        
        public float delay = 0.0f;
        public float elapsedTime = 0.0f;

        public IdleState(LgFsm parent) : base(parent) {
            mainFsm = (DmThirdPartyAdvertFsm)parent;
        }
        
        public override void DoUpdate() {
            elapsedTime += GetDeltaTime();
            // The comparison is strict, and delay is set to 5 s on each entry.
            if(elapsedTime > delay) {
                SwapState(mainFsm.fadeOutState);
            }
        }

        public override bool iGUIClickEvent(iGUIElement caller) {
            LgBaseClass.DebugLogWarning("iGUIClickEvent");
            SwapState(mainFsm.fadeOutState);
            return true;
        }

        public override bool DoClick(Vector2 screenPos) {
            LgBaseClass.DebugLogWarning("DoClick");
            SwapState(mainFsm.fadeOutState);
            return true;
        }
        
        public override void EnterState() {
            // Listeners exist only while idle, so clicks during either fade are ignored. ExitState
            // removes both listeners, pairing every registration with a removal.
            LgiGUIManager.onlyInstance.AddListener(this);
            LgInputManager.onlyInstance.AddListener(this);
            delay = 5.0f;
            elapsedTime = 0.0f;
        }
        
        public override void ExitState() {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgInputManager.onlyInstance.RemoveListener(this);
        }
    }

    public class FadeOutState : LgFsmState {
        DmThirdPartyAdvertFsm mainFsm;
        
        public float elapsedTime = 0.0f;
        
        public FadeOutState(LgFsm parent) : base(parent) {
            mainFsm = (DmThirdPartyAdvertFsm)parent;
        }
        
        public override void DoUpdate() {
            if(elapsedTime < 0.6f) {
                elapsedTime += GetDeltaTime();
            } else {
                // Swapping to null leaves the machine with no active state.
                SwapState(null);
            }
        }
        
        public override void EnterState() {
            // The panel is hidden at once, so the 0.6 s that follows is only a wait.
            mainFsm.advertContainer.setEnabled(false);
            elapsedTime = 0.0f;
        }
        
        public override void ExitState() {
            DmStaticArgs.LoadLevel("TitleScreen");
        }
    }
}

/*
 * Shows one modal popup at a time by cloning a large or small dialog template into the GUI root
 * and driving it with a persistent state machine whose null state means no popup is showing. The
 * static DisplayPopup methods fill in the clone's title, text and buttons, store an optional
 * callback and swap into DisplayPopupState. That state enables the clone, routes button clicks to
 * the callback and a stored return value, and on exit destroys the clone and clears the OK button
 * and progress bar. Every static call goes through onlyInstance, so the constructor must run
 * before any of them.
 */
using UnityEngine;
using System;
using EvbeNia;
using EvbeNia.FsmManagement;
using iGUI;

using EvbeNia.UI;

public class DmPopupDialogueFsm : LgPersistentFsm {
    
    public enum PopupReturnValue {
        OkHit,
        CancelHit,
        NoResponse
    }

    /// <summary>
    /// Base name of both templates; the DmPopupSize value is appended as its enum name to find the
    /// scene object or load the resource.
    /// </summary>
    private const string popupGameObjectName = "35-Dialog";

    /// <summary>
    /// Assigned in the constructor, so the most recently constructed instance is the one every
    /// static method uses.
    /// </summary>
    public static DmPopupDialogueFsm onlyInstance;

    private GameObject largeDialog;
    private GameObject smallDialog;

    private DisplayPopupState displayPopupState;

    /// <summary>
    /// Reset to NoResponse on each display and on entering the display state, set by a button
    /// click, and read by QueryPopup for callers that poll instead of passing a callback.
    /// </summary>
    private PopupReturnValue returnValue;

    /// <summary>
    /// The clone currently on screen; the two character popup fields below are only nulled in
    /// Start.
    /// </summary>
    private iGUIElement systemPopupElement;
    private iGUIElement bigCharacterPopupElement;
    private iGUIElement smallCharacterPopupElement;

    private DmPopupType currentPopupType;

    /// <summary>
    /// Only DisplayPopupWithProgress sets these two, and ExitState nulls them, so the plain popups
    /// leave both null.
    /// </summary>
    private iGUIProgressBar progressIndicator = null;
    private iGUIButton okButton = null;

    private System.Action<PopupReturnValue> responseCallback = null;

    // Constructor
    public DmPopupDialogueFsm(string name) : base (name){
        onlyInstance = this;

        // An existing scene object is reused and the resource is loaded only when none is found;
        // DontDestroyOnLoad keeps the template alive across scene loads.
        largeDialog = GameObject.Find(popupGameObjectName + DmPopupSize.Large);
        if(largeDialog == null) {
            largeDialog = (GameObject)GameObject.Instantiate(Resources.Load(popupGameObjectName + DmPopupSize.Large));
        }
        GameObject.DontDestroyOnLoad(largeDialog);

        smallDialog = GameObject.Find(popupGameObjectName + DmPopupSize.Small);
        if(smallDialog == null) {
            smallDialog = (GameObject)GameObject.Instantiate(Resources.Load(popupGameObjectName + DmPopupSize.Small));
        }
        GameObject.DontDestroyOnLoad(smallDialog);

        displayPopupState = new DisplayPopupState(this);
    }


    /// <summary>
    /// Registers with the manager, clears all popup state and swaps to the null state so nothing is
    /// shown.
    /// </summary>
    public override void Start() {
        LgFsmManager.onlyInstance.AddListener(this);

        systemPopupElement = null;
        smallCharacterPopupElement = null;
        bigCharacterPopupElement = null;

        currentPopupType = DmPopupType.None;

        returnValue = PopupReturnValue.NoResponse;

        SwapState(null);
    }


    /// <summary>
    /// Removing the listener before Start re-adds it keeps the FSM from being registered twice
    /// after a scene load.
    /// </summary>
    public override void DoOnApplicationLoadScene() {
        LgFsmManager.onlyInstance.RemoveListener(this);
        Start();
    }

    /// <summary>
    /// Swapping to null runs the display state's ExitState, removing the clone without setting a
    /// return value or invoking the callback.
    /// </summary>
    public static void ForceHidePopup() {
        onlyInstance.SwapState(null);
    }

    // Response callback
    public void ResponseCallback(iGUIElement caller){
        // The clicked element's name decides the result, e.g. "1-ButtonTwo" gives CancelHit and
        // "0-ButtonOne" gives OkHit.
        if(responseCallback != null) { responseCallback(caller.name.Contains("Two")?PopupReturnValue.CancelHit:PopupReturnValue.OkHit); }
    }

    /// <summary>
    /// True only when no state is active, that is, when no popup is being displayed.
    /// </summary>
    public static bool IsAvailable() {
        bool returnValue = false;
        if (onlyInstance.CurrentState == null) { returnValue = true; }
        return returnValue;
    }

    /// <summary>
    /// Replaces the message of the clone already on screen, for updating text after a popup is
    /// shown.
    /// </summary>
    public static void SetDialogText(string message){
        iGUILabel dialogText = LgiGUIManager.GetElement<iGUILabel>("DialogText", onlyInstance.systemPopupElement);
        dialogText.label.text = message;
        if (!dialogText.enabled) { dialogText.setEnabled(true); }
    }

    public static void DisplayPopup(string title, string message) {
        DisplayPopup(title, message, null, null);
    }

    public static void DisplayPopup(string title, string message, string okText) {
        DisplayPopup(title, message, okText, null);
    }

    public static void DisplayPopup(string title, string message, string okText, string cancelText) {
        DisplayPopup(title, message, okText, cancelText, null, DmPopupSize.Large);
    }

    /// <summary>
    /// Any previous clone is only disabled here before its reference is replaced by the new clone.
    /// </summary>
    public static void DisplayPopup(string title, string message, string okText, string cancelText, System.Action<PopupReturnValue> callback, DmPopupSize size) {
        LgBaseClass.DebugLog("Display was called!");
        onlyInstance.responseCallback = callback;

        if(onlyInstance.systemPopupElement != null) {
            onlyInstance.systemPopupElement.setEnabled(false);
        }

        // Create display
        if(size == DmPopupSize.Large) {
            onlyInstance.systemPopupElement = LgiGUIManager.CloneElementToRoot(onlyInstance.largeDialog.GetComponent<iGUIElement>());
        } else {
            onlyInstance.systemPopupElement = LgiGUIManager.CloneElementToRoot(onlyInstance.smallDialog.GetComponent<iGUIElement>());
        }
        onlyInstance.returnValue = PopupReturnValue.NoResponse;

        iGUILabel titleLabel = LgiGUIManager.GetElement<iGUILabel>("DialogTitle", onlyInstance.systemPopupElement);
        titleLabel.label.text = title;
        if (!titleLabel.enabled) { titleLabel.setEnabled(true); }

        iGUILabel dialogText = LgiGUIManager.GetElement<iGUILabel>("DialogText", onlyInstance.systemPopupElement);
        dialogText.label.text = message;
        if (!dialogText.enabled) { dialogText.setEnabled(true); }

        iGUIButton cButton = null;
        iGUIButton okButton = LgiGUIManager.GetElement<iGUIButton>("0-ButtonOne", onlyInstance.systemPopupElement);

        // Only the large template is searched for a second button, so small popups show just the
        // OK button regardless of cancelText.
        if(size == DmPopupSize.Large) {
            cButton = LgiGUIManager.GetElement<iGUIButton>("1-ButtonTwo", onlyInstance.systemPopupElement);
        } 
        if(cButton != null) {
            if(cancelText == null) {
                 cButton.setEnabled(false);
            } else {
                cButton.setEnabled(true);
                cButton.label.text = cancelText;
            }
        }
        okButton.setEnabled(true);
        // A null okText falls back to "Ok", while an empty string is kept as is.
        if (okText == null) { okText = "Ok"; }
        okButton.label.text = okText;

        onlyInstance.currentPopupType = DmPopupType.System;

        onlyInstance.SwapState(onlyInstance.displayPopupState);
    }

    /// <summary>
    /// Always uses the small template, hides the message text and keeps OK disabled until DoUpdate
    /// sees the bar full; the out parameter lets the caller drive the bar directly or through
    /// SetProgressIndicator.
    /// </summary>
    public static void DisplayPopupWithProgress(string title, string okText, System.Action<PopupReturnValue> callback, out iGUIProgressBar progressIndicatorObj) {
        LgBaseClass.DebugLog("Display with progress was called!");
        onlyInstance.responseCallback = callback;
        if(onlyInstance.systemPopupElement != null) {
            onlyInstance.systemPopupElement.setEnabled(false);
        }
        
        // Create the dialog
        onlyInstance.systemPopupElement = LgiGUIManager.CloneElementToRoot(onlyInstance.smallDialog.GetComponent<iGUIElement>());

        onlyInstance.returnValue = PopupReturnValue.NoResponse;

        LgBaseClass.FindChildObject(onlyInstance.systemPopupElement.gameObject, "DialogTitle", true).GetComponent<iGUILabel>().label.text = title;
        LgBaseClass.FindChildObject(onlyInstance.systemPopupElement.gameObject, "DialogText", true).GetComponent<iGUILabel>().setEnabled(false);
        iGUIButton okButton = LgBaseClass.FindChildObject(onlyInstance.systemPopupElement.gameObject, "0-ButtonOne", true).GetComponent<iGUIButton>();
        // A null or empty okText keeps the label the template already has.
        if(!string.IsNullOrEmpty(okText)) {
            okButton.label.text = okText;
        }
        okButton.setEnabled(false);
        onlyInstance.okButton = okButton;
        onlyInstance.progressIndicator = LgBaseClass.FindChildObject(onlyInstance.systemPopupElement.gameObject, "7-LoadingProgress", true).GetComponent<iGUIProgressBar>();
        onlyInstance.progressIndicator.value = 0.0f;
        progressIndicatorObj = onlyInstance.progressIndicator;
        progressIndicatorObj.setEnabled(true);

        onlyInstance.currentPopupType = DmPopupType.System;

        onlyInstance.SwapState(onlyInstance.displayPopupState);
    }

    public static void SetProgressIndicator(float value) {
        onlyInstance.progressIndicator.value = value;
    }

    public static PopupReturnValue QueryPopup() {
        return onlyInstance.returnValue;
    }


    public class DisplayPopupState : LgFsmState {
        protected DmPopupDialogueFsm mainFsm;

        LgiGUIAnimationManager.LgiGUIScaleAnimation listener;

        public DisplayPopupState(LgFsm parent) : base(parent) { mainFsm = (DmPopupDialogueFsm)parent; }

        /// <summary>
        /// Enables OK once the bar reaches its maximum, e.g. max 1 and value 1.0, but only if the
        /// button has label text.
        /// </summary>
        public override void DoUpdate() {
            if(mainFsm.progressIndicator != null && mainFsm.progressIndicator.enabled) {
                if(mainFsm.progressIndicator.value >= mainFsm.progressIndicator.max) {
                    if(!string.IsNullOrEmpty(mainFsm.okButton.label.text)) { 
                        mainFsm.okButton.setEnabled(true);
                    }
                }
            }
        }

        /// <summary>
        /// Registering with the GUI manager is what delivers clicks to iGUIClickEvent while the
        /// popup is open.
        /// </summary>
        public override void EnterState() {
            LgBaseClass.DebugLog("PopupDisplay State");
            LgiGUIManager.onlyInstance.AddListener(this);
            mainFsm.returnValue = PopupReturnValue.NoResponse;
            if(mainFsm.currentPopupType == DmPopupType.System) {
                mainFsm.systemPopupElement.setEnabled(true);
            } 
            listener = null;
            // The scale animation is attached only when an OK button is stored, which happens only
            // for the progress popup.
            if(mainFsm.okButton != null) {
                listener = new LgiGUIAnimationManager.LgiGUIScaleAnimation(0.6f, LgiGUIAnimationManager.LgLoopType.pingpong, LgiGUIAnimationManager.LgInterpType.linear, mainFsm.okButton, null, 1.0f, 0.85f);
                LgiGUIAnimationManager.onlyInstance.AddListener(listener);
            }
        }


        /// <summary>
        /// Undoes EnterState: stops click delivery, destroys the clone and drops the progress
        /// references so the next popup starts clean.
        /// </summary>
        public override void ExitState() {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            if(mainFsm.currentPopupType == DmPopupType.System) {
                mainFsm.systemPopupElement.setEnabled(false);
                GameObject.Destroy(mainFsm.systemPopupElement.gameObject);
            }
            if(mainFsm.okButton != null) { 
                mainFsm.okButton.setEnabled(false);
            }
            mainFsm.okButton = null;
            if(mainFsm.progressIndicator != null) {
                mainFsm.progressIndicator.setEnabled(false);
            }
            mainFsm.progressIndicator = null;
            if(listener != null) { LgiGUIAnimationManager.onlyInstance.RemoveListener(listener); }
        }

        /// <summary>
        /// The callback runs before returnValue is set and the state cleared, so QueryPopup called
        /// inside the callback still returns NoResponse. Returning true marks the click as handled;
        /// clicks on other elements return false.
        /// </summary>
        public override bool iGUIClickEvent(iGUIElement caller) {
            LgBaseClass.DebugLog("Click event : " + caller.name);
            if(caller.name.Contains("ButtonOne")) {
                DmPopupDialogueFsm.onlyInstance.ResponseCallback(caller);
                mainFsm.returnValue = PopupReturnValue.OkHit;
                mainFsm.SwapState(null);
                return true;
            }
            if(caller.name.Contains("ButtonTwo")) {
                DmPopupDialogueFsm.onlyInstance.ResponseCallback(caller);
                mainFsm.returnValue = PopupReturnValue.CancelHit;
                mainFsm.SwapState(null);
                return true;
            }
            return false;
        }
    }
}

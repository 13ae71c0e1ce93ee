/*
 * Runs a two-state menu over a horizontal scroll list of level panels. The constructor scales the
 * size and spacing constants to the screen, finds the UI elements, lays out each child whose name
 * contains "Panel" by its two-digit name prefix, and scrolls to the panel saved under the
 * PlayerPrefs key "PanelToLoad". Start enters IdleState, which animates the container scale from 1
 * x 1 to 1.55 x 3 and opens ActiveState when the menu button is clicked. ActiveState animates the
 * scale back to 1 x 1 and fades each panel by its distance from the center. A panel click ramps up
 * the fade image and then loads the scene named by that panel. The static onlyInstance and the
 * isActive flag let other code call IsActive.
 */
using UnityEngine;
using System;
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using EvbeNia.Brariren;

public class DmPanelMenuFsm : LgFsm
{
    /// <summary>
    /// Set by the constructor and cleared in Destroy. IsActive reads through it and returns false
    /// when no menu exists.
    /// </summary>
    public static DmPanelMenuFsm onlyInstance;
	
	//Game Objects
	iGUIScrollView menuPanelList;
	/// <summary>
	/// Parent object whose children are the panel images. Both layout loops and ActiveState's
	/// opacity pass walk its children.
	/// </summary>
	GameObject menuPanelGameobject;
	iGUIButton menuButton;
    /// <summary>
    /// True while ActiveState is open. IdleState sets it back to false only after the collapse
    /// animation has reached its final scale.
    /// </summary>
    bool isActive;
    iGUIContainer menuPanelContainer;
    iGUIImage inPanelMenuBackground;
    iGUIImage panelMenuFade;
    iGUIButton menuHomeButton;
    iGUIButton soundButton;
    /// <summary>
    /// Scene that the HomeButton handler loads, in either state.
    /// </summary>
    string titleSceneName;
    iGUIContainer currencyCountContainer;
    iGUILabel currencyCountLabel;
    iGUIContainer backButtonContainer;
    
    //Panel Menu States
    IdleState idleState;
    ActiveState activeState;
    /// <summary>
    /// Per-axis factor from a 960x640 reference layout to the current scaled screen. It stays 1,1
    /// on XLargeRes screens.
    /// </summary>
    Vector2 screenRatioDifference;
    float screenRatio;
    /// <summary>
    /// These are base sizes in reference-layout units. The constructor multiplies them once by
    /// screenRatioDifference, so they hold scaled values afterward. Widths and spacings take the x
    /// factor and heights take the y factor.
    /// </summary>
    float PANEL_IMAGE_WIDTH_HIGH_RES = 184.3f;
    float PANEL_IMAGE_HEIGHT_HIGH_RES = 122.88f;
    float PANEL_IMAGE_WIDTH_LOW_RES = 172.78f;
    float PANEL_IMAGE_HEIGHT_LOW_RES = 115.2f;
    float PANEL_SPACE_HIGH_RES = 196.8f;
    float PANEL_SPACE_LOW_RES = 184.5f;

    public DmPanelMenuFsm(string name, string titleSceneName): base(name)
    {    
        // Only one menu may exist at a time, because the states and IsActive reach it through the
        // static.
        LgBaseClass.DebugAssert(onlyInstance == null, "Can't create multiple DmPanelMenuFsm"); 
        onlyInstance = this;
        this.titleSceneName = titleSceneName;
		screenRatio=1f;
        screenRatioDifference = new Vector2(1f, 1f);

        // Example: a 1280x720 scaled screen gives factors of 1.333 and 1.125, so
        // PANEL_SPACE_LOW_RES becomes 184.5 * 1.333 ≈ 246.
        if (LgCore.GetAndroidScreen() != LgCore.AndroidScreens.XLargeRes)
        {
            screenRatioDifference.x = LgiGUIManager.GetScreenScaledWidth() / 960f;
            screenRatioDifference.y = LgiGUIManager.GetScreenScaledHeight() / 640f;
        }
        PANEL_IMAGE_WIDTH_HIGH_RES *= screenRatioDifference.x;
        PANEL_IMAGE_HEIGHT_HIGH_RES *= screenRatioDifference.y;
        PANEL_IMAGE_WIDTH_LOW_RES *= screenRatioDifference.x;
        PANEL_IMAGE_HEIGHT_LOW_RES *= screenRatioDifference.y;
        PANEL_SPACE_HIGH_RES *= screenRatioDifference.x;
        PANEL_SPACE_LOW_RES *= screenRatioDifference.x;

        menuPanelContainer = LgiGUIManager.GetElement<iGUIContainer>("MenuPanelContainer");
		menuPanelList = LgiGUIManager.GetElement<iGUIScrollView>("MenuPanelList", menuPanelContainer);
        menuPanelGameobject = LgBaseClass.FindGameObject("7-MenuPanelList");
        menuButton = LgiGUIManager.GetElement<iGUIButton>("InPanelMenuButton");
        inPanelMenuBackground = LgiGUIManager.GetElement<iGUIImage>("InPanelMenuBackground", menuPanelContainer);
        menuHomeButton = LgiGUIManager.GetElement<iGUIButton>("HomeButton", menuPanelContainer);
        panelMenuFade = LgiGUIManager.GetElement<iGUIImage>("PanelMenuFade", menuPanelContainer);
        // The fade image starts hidden. ActiveState enables it and raises its opacity when a panel
        // is picked.
        panelMenuFade.setEnabled(false);
        LgiGUIManager.UserData panelFadeUserData = new LgiGUIManager.UserData();
        panelFadeUserData.bTriggerClick = false;
        panelMenuFade.userData = panelFadeUserData;
        
        //Disable sound
        soundButton = LgiGUIManager.GetElement<iGUIButton>("SoundButton", menuPanelContainer);
        soundButton.setEnabled(false);
        LgiGUIManager.GetElement<iGUIImage>("SoundImage", menuPanelContainer).setEnabled(false);

        currencyCountContainer = LgiGUIManager.GetElement<iGUIContainer>("CurrencyCount", menuPanelContainer);
        currencyCountLabel = LgiGUIManager.GetElement<iGUILabel>("TokenCount", currencyCountContainer);
        backButtonContainer = LgiGUIManager.GetElement<iGUIContainer>("BackButtonContainer", menuPanelContainer);
        backButtonContainer.setEnabled(false);

        //Menu Button
        menuButton.opacity = 0.3f;
        menuButton.setPosition(new Vector2(0.98f, LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? 0.93f : 0.98f));
        menuButton.setEnabled(true);
        menuButton.refreshRect();
        
        //Home Button
        menuHomeButton.opacity = 0.3f;
        menuHomeButton.setPosition(new Vector2(0.05f, LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? 0.1f : 0.05f));
        menuHomeButton.setEnabled(true);
        menuHomeButton.refreshRect();
        
        // Counts the panel children found. After the loop, that count sets the width of the scroll
        // area.
        int i = 0;

        for (int j = 0; j < menuPanelGameobject.transform.GetChildCount(); j++) {
            GameObject panelObject = menuPanelGameobject.transform.GetChild(j).gameObject;
            // Children whose names lack "Panel" are skipped and get no slot.
            if (panelObject.name.Contains("Panel")) {
                iGUIImage iGuiButton = panelObject.GetComponent<iGUIImage>();
                // The first two characters of the name must be a number giving the one-based slot.
                // For example, "03-Panel-X" goes to slot 2 at x = 2 * spacing and is renamed
                // "1-Panel-X". int.Parse throws if those two characters are not digits.
                // ActiveState matches clicks on the shared "1-Panel" prefix and strips it to get
                // the scene name.
                String placeString = iGuiButton.name.Substring(0, 2);
                iGuiButton.name = iGuiButton.name.Replace(placeString + "-Panel", "1-Panel");
                LgBaseClass.DebugLogWarning("placeString : " + placeString);
                int intPlace = (int.Parse(placeString) - 1);
                // Every panel uses y = 0.3. The x spacing depends on the screen class.
                Vector2 newPos = new Vector2(intPlace * (LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? PANEL_SPACE_HIGH_RES : PANEL_SPACE_LOW_RES),  0.3f);
                LgBaseClass.DebugLog(iGuiButton.name + " newPos : " + newPos);
                //Set it's position
                iGuiButton.setPosition(newPos);
                //Change Scale of IGuiButton
                iGuiButton.setWidth(LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? PANEL_IMAGE_WIDTH_HIGH_RES : PANEL_IMAGE_WIDTH_LOW_RES);
                iGuiButton.setHeight(LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? PANEL_IMAGE_HEIGHT_HIGH_RES : PANEL_IMAGE_HEIGHT_LOW_RES);
                i++;
            }
        }

        // Makes the scroll area exactly wide enough for i panels at the chosen spacing; for
        // example, 10 panels at 184.5 gives 1845. This matches the layout only when the name
        // prefixes run from 01 up to the count.
        menuPanelList.areaWidth = (LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? PANEL_SPACE_HIGH_RES : PANEL_SPACE_LOW_RES) * i;
        String panelToLoad = PlayerPrefs.GetString("PanelToLoad", "Panel0a");
        // Now counts panels in child order, which need not match the slot order taken from the
        // name prefix.
        i = 0;

        for (int l = 0; l < menuPanelGameobject.transform.GetChildCount(); l++) {
            GameObject panelObject = menuPanelGameobject.transform.GetChild(l).gameObject;
            if (panelObject.name.Contains("Panel")) {
                // Scrolls to the first panel child whose name contains the saved string. If none
                // matches, the scroll position is left as it is.
                if (panelObject.name.Contains(panelToLoad)) {
					
                    // Puts the chosen panel two spacings in from the left edge. For example, i = 5
                    // at a spacing of 184.5 gives 922.5 - 369 = 553.5. For i below 2 the value is
                    // negative.
                    menuPanelList.setHorizontalScrollPosition(i * (LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? PANEL_SPACE_HIGH_RES : PANEL_SPACE_LOW_RES) - (2 * (LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? PANEL_SPACE_HIGH_RES : PANEL_SPACE_LOW_RES)));
                    break;
                }
                i++;
            }
        }
        if(LgCore.IsEditor())
		{
			LgiGUIManager.GetElement<iGUIScrollView>("MenuPanelList").alwaysShowHorizontalScrollbar=true;
			LgiGUIManager.GetElement<iGUIScrollView>("MenuPanelList").hideScrollBars = false;
		}
        // The menu starts closed, and Start puts the machine into IdleState.
        isActive = false;
        idleState = new IdleState(this);
        activeState = new ActiveState(this);
    }
    
    /// <summary>
    /// Clearing the static lets a new menu be built later without tripping the single-instance
    /// assert.
    /// </summary>
    public override void Destroy()
    {
        onlyInstance = null;
        base.Destroy();
    }
    
    public override void Start()
    {
        base.Start();

        SwapState(idleState);
    }

    public static bool IsActive()
    {
        if(onlyInstance == null)
        {
            return false;
        }

        return onlyInstance.isActive;
    }
    
    private class IdleState : LgFsmState
    {
        protected DmPanelMenuFsm mainFsm;
        /// <summary>
        /// Seconds since entering this state. It drives the 0.5 s collapse animation.
        /// </summary>
        private float deltaTime;
        public IdleState(LgFsm parent): base(parent)
        {
            mainFsm = (DmPanelMenuFsm)parent;
        }
        
        public override bool DoClick(Vector2 screenPos)
        {
            // Reports every tap as unhandled while idle.
            return false;
        }
        
        public override void DoDoubleClick(Vector2 screenPos)
        {
        }
        
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            LgBaseClass.DebugLog("Caller : " + caller.name);

            // Matching uses Contains, so any element whose name includes these strings triggers
            // the action.
            if (caller.name.Contains("InPanelMenuButton")) {
                mainFsm.SwapState(mainFsm.activeState);
                handled = true;
            }

            if (caller.name.Contains("HomeButton")) {
                handled = true;
                DmStaticArgs.LoadLevel(mainFsm.titleSceneName, "", false, false, false);
            }

            return handled;
        }
        
        public override void DoUpdate()
        {
            deltaTime += GetDeltaTime();
            // Mathf.Lerp clamps its factor, so after 0.5 s the scale lands exactly on 1.55 x 3.
            // From then on, the else branch runs every frame, hiding the list and background and
            // showing the menu button. For example, 0.25 s in, the scale is 1.275 x 2.
            if (mainFsm.menuPanelContainer.scale.x != 1.55f) {
                mainFsm.menuPanelContainer.scale.x = Mathf.Lerp(1f, 1.55f, deltaTime / 0.5f);
                mainFsm.menuPanelContainer.scale.y = Mathf.Lerp(1f, 3f, deltaTime / 0.5f);
            } else {
                mainFsm.isActive = false;
                mainFsm.menuPanelList.setEnabled(false);
                mainFsm.menuButton.setEnabled(true);
                mainFsm.inPanelMenuBackground.setEnabled(false);
            }
        }
        
        public override void EnterState()
        {
            LgBaseClass.DebugLogWarning("EnterState of IdleState in DmPanelMenuFsm");
            LgInputManager.onlyInstance.AddListener(this);
            LgiGUIManager.onlyInstance.AddListener(this);
            // The background ignores clicks while idle. ActiveState turns clicks back on so that
            // tapping the background closes the menu.
            mainFsm.inPanelMenuBackground.ignoreClicks = true;
            // Resetting the timer restarts the lerp from 1 x 1, so the collapse always plays from
            // the open size.
            deltaTime = 0;
        }
        
        public override void ExitState()
        {
            LgBaseClass.DebugLogWarning("ExitState of IdleState in DmPanelMenuFsm");
            // Removes the listeners added in EnterState, so input and click events go only to the
            // current state.
            LgInputManager.onlyInstance.RemoveListener(this);
            LgiGUIManager.onlyInstance.RemoveListener(this); 
        }
    }
    
    private class ActiveState : LgFsmState
    {
        protected DmPanelMenuFsm mainFsm;
        private float deltaTime;
        private float fadeTimer;
        /// <summary>
        /// Once a panel click sets this, DoUpdate runs only the fade. The scaling and the opacity
        /// pass stop.
        /// </summary>
        private bool needToTransition;
        private string sceneToLoad = "";
        
        public ActiveState(LgFsm parent): base(parent)
        {
            mainFsm = (DmPanelMenuFsm)parent;
        }
        
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool handled = false;

            if ( caller.name.Contains("1-Panel")) {
                // A click on "1-Panel-Forest" yields "Forest" as the scene to load when the fade
                // finishes.
                sceneToLoad = caller.name.Replace("1-Panel-", "");

                //Start the Fade
                needToTransition = true;
                handled = true;
            }

            // Matches InPanelMenuBackground, whose clicks EnterState switched on. Tapping it
            // returns to IdleState and plays the collapse.
            if ( caller.name.Contains("Background") ) {
                //Back to IdleState
                mainFsm.SwapState(mainFsm.idleState);
                handled = true;
            }

            // Neither this branch nor the HomeButton branch marks the click as handled.
            if ( caller.name.Contains("SoundButton") ) 
            {
                PlayerPrefs.SetString("soundEnabled", "false");
                mainFsm.soundButton.opacity = 0.2f;
            }

            if ( caller.name.Contains("HomeButton") ) 
            {
                //Go to the title scene
                DmStaticArgs.LoadLevel(mainFsm.titleSceneName, "", false, false, false);
            }

            return handled;
        }
        
        public override void DoUpdate()
        { 
            deltaTime += GetDeltaTime();
            
            //Disable the normal update if we're in the middle of a transition
            if (needToTransition) {
                // fadeTimer advances only during the transition. Opacity is fadeTimer / 0.5, so at
                // 0.25 s it is 0.5. The scene load starts once 0.5 s is reached.
                fadeTimer += GetDeltaTime();

                if ( !mainFsm.panelMenuFade.enabled ) {
                    mainFsm.panelMenuFade.setEnabled(true);
                }
                mainFsm.panelMenuFade.opacity = fadeTimer / 0.5f;

                if (fadeTimer >= 0.5f) {
                    DmStaticArgs.LoadLevel(sceneToLoad, "", false, false, true);
                }
            }
            else
            {
                //Scaling
                if (mainFsm.menuPanelContainer.scale.x != 1f) {
                    mainFsm.menuPanelContainer.scale.x = Mathf.Lerp(1.55f, 1f, deltaTime / 0.5f);
                    mainFsm.menuPanelContainer.scale.y = Mathf.Lerp(3f, 1f, deltaTime / 0.5f);
                }

                //Update all the panels opacity depending on how far away they are from the center of the screen
                for (int i = 0; i < mainFsm.menuPanelGameobject.transform.GetChildCount(); ++i) {
                    iGUIImage menuButton = mainFsm.menuPanelGameobject.transform.GetChild(i).gameObject.GetComponent<iGUIImage>();
                    if (menuButton.name.Contains("Panel")) {
                        float xDistance = 0f;
                        // The reference point is the scroll x plus two panel image widths, not two
                        // spacings. The distance is how far the panel's x lies from that point
                        // horizontally.
                        xDistance = Mathf.Abs(menuButton.positionAndSize.x - (mainFsm.menuPanelList.scrollPosition.x + 2 * 
                        (LgCore.GetAndroidScreen() == LgCore.AndroidScreens.XLargeRes ? mainFsm.PANEL_IMAGE_WIDTH_HIGH_RES : mainFsm.PANEL_IMAGE_WIDTH_LOW_RES)));
                        float windowWidth = LgiGUIManager.GetScreenScaledWidth();
                        // All three in-range branches apply the same formula, 1 - (d / (w/2)) *
                        // 0.45. Opacity therefore falls linearly from 1 at the reference point to
                        // 0.1 at one screen width. For example, with w = 960, d = 240 gives 0.775
                        // and d = 960 gives 0.1. Beyond one width, opacity drops straight to 0.
                        if (xDistance <= 0.15f * windowWidth) {		// if its within 15% of the screen width from the middle
                            menuButton.opacity = 1f - ((xDistance / (windowWidth * 0.5f)) * 0.45f);
                        }

                        if (xDistance <= 0.37f * windowWidth && xDistance > 0.15f * windowWidth) {		// if its within 37% of the screen width from the middle
                            menuButton.opacity = 1f - ((xDistance / (windowWidth * 0.5f)) * 0.45f);
                        }

                        if (xDistance <= 1f * windowWidth && xDistance > 0.37f * windowWidth) {		// if its within one screen width from the middle
                            menuButton.opacity =  1f - ((xDistance / (windowWidth * 0.5f)) * 0.45f);
                        }

                        if (xDistance > 1f * windowWidth ) { //If it's more than one width away
                            menuButton.opacity = 0f;		//reduce its opacity to 0
                        }
                    }
                }
            }
        }
        
        public override void EnterState()
        {
            LgBaseClass.DebugLogWarning("EnterState of ActiveState in DmPanelMenuFsm");
            LgiGUIManager.onlyInstance.AddListener(this);
            LgInputManager.onlyInstance.AddListener(this);
            // Tells the camera FSM the menu opened. ExitState tells it the menu closed.
            DmCameraFsm.onlyInstance.PanelMenuActive();
            // The label shows the star count from instance data and is refreshed each time the
            // menu opens.
            mainFsm.currencyCountLabel.label.text = DmInstanceData.data.Stars.ToString();
            mainFsm.inPanelMenuBackground.ignoreClicks = false;
            
            mainFsm.menuButton.setEnabled(false);
            mainFsm.inPanelMenuBackground.setEnabled(true);
            
            mainFsm.isActive = true;
            mainFsm.menuPanelList.setEnabled(true);
            // Restarts the lerp from the collapsed scale back to 1 x 1.
            deltaTime = 0;
        }
        
        public override void ExitState()
        {
            LgBaseClass.DebugLogWarning("ExitState of ActiveState in DmPanelMenuFsm");
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgInputManager.onlyInstance.RemoveListener(this);
            DmCameraFsm.onlyInstance.InactivePanelMenu();
        }
    }
}

/*
 * Wires an iGUI interface tree into the game's event listeners and offers static helpers for
 * working with that tree. One manager instance finds or receives the iGUI root, then walks its
 * elements and subscribes its own dispatch methods to their mouse, click, value, focus, blur,
 * enter-key and tab callbacks. Each event is handed to the manager's eventListeners in turn until
 * one reports it handled. Static helpers find elements by name, clone or add elements and wire
 * their events, hide siblings, scale the UI and hit-test a normalized screen point. Shared state
 * covers onlyInstance, the screen scale, the click sound, per-element UserData flags, click
 * overrides and a timed lockout that every dispatcher checks. The constructor must run before the
 * static helpers are used, and Init or InitWithRoot must set the root before lookups, hit tests or
 * tolerance calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using iGUI;


namespace EvbeNia.UI
{
    public class LgiGUIManager : LgManager
    {
        /// <summary>
        /// Per-element flags read from iGUIElement.userData by the hit test and the dispatchers;
        /// both flags that matter default to true, so attaching a fresh instance changes nothing
        /// until one of them is cleared.
        /// </summary>
        public class UserData
        {
            public bool bAcceptDrag;
            /// <summary>
            /// When false, DoClickSound stays silent for this element; only an exact UserData
            /// instance is honored there, not a subclass.
            /// </summary>
            public bool bTriggerSound = true;
            /// <summary>
            /// When false, the hit test skips this element and its whole subtree.
            /// </summary>
            public bool bTriggerClick = true;
        }

        /// <summary>
        /// One record per element in EventOverrides; DispatchEvent_Click reads click_callback and,
        /// when it is set, calls it instead of the listeners.
        /// </summary>
        public class IguiEventOverride
        {
            public iGUIElement element;
            public Action<iGUIElement> click_callback;
            public Action<iGUIElement> click_down_callback;
            public Action<iGUIElement> click_up_callback;
        }

        /// <summary>
        /// Gates the 'not handled' and 'handled by' diagnostics in the dispatchers; it is private
        /// and nothing in this class sets it to true.
        /// </summary>
        private static bool bDebugOutput = false;

        /// <summary>
        /// Set by the constructor and cleared by DoDestroy; static helpers reach the root, the
        /// override table and the lockout through it, so they need a live manager.
        /// </summary>
        public static LgiGUIManager onlyInstance = null;



        /// <summary>
        /// Shared by all dispatchers; while it is null, clicks are silent. SetButtonClickSound
        /// assigns it and keeps its GameObject across scene loads.
        /// </summary>
        private static AudioSource buttonClickSound;

        /// <summary>
        /// Becomes true only in Init or InitWithRoot and goes back to false in DoDestroy.
        /// </summary>
        public bool IsInit = false;

        /// <summary>
        /// Keyed by element, with at most one override each; GetOrCreateOverride creates entries
        /// lazily.
        /// </summary>
        private System.Collections.Generic.Dictionary<iGUIElement, IguiEventOverride> EventOverrides;


        /// <summary>
        /// Written by GuiDynamicRes and reset to 1 by the constructor; because it is static, it
        /// keeps its value after the manager is destroyed.
        /// </summary>
        public static float CurrentScreenScale = 1.0f;
        /// <summary>
        /// Assigned once per manager by Init or InitWithRoot, and both assert that it is still
        /// null; the hit test, element lookup and tolerance settings all start from it.
        /// </summary>
        private iGUIRoot rootElement;

        /// <summary>
        /// Absolute Time.fixedTime until which input is ignored; it starts at the construction
        /// time, so the UI begins unlocked, because IsUiLocked uses a strict less-than.
        /// </summary>
        private float UiLockoutTimer = 0;


        public LgiGUIManager()
            : base("LgiGUIManager")
        {
            // Only one instance may exist at a time, because static helpers reach the manager's
            // state through onlyInstance.
            DebugAssert(onlyInstance == null, "Multiple LgGUIManager instances not supported!");
            onlyInstance = this;

            CurrentScreenScale = 1.0f;

            EventOverrides = new System.Collections.Generic.Dictionary<iGUIElement, IguiEventOverride>();

            UiLockoutTimer = Time.fixedTime;
        }



        /// <summary>
        /// Clears the singleton and the override table. Until a new manager is built, static
        /// helpers that dereference onlyInstance and the override methods cannot be used.
        /// </summary>
        public override void DoDestroy()
        {
            onlyInstance = null;
            
            EventOverrides = null;

            IsInit = false;

            base.DoDestroy();
        }


        /// <summary>
        /// Returns null instead of throwing when the element has no override; DispatchEvent_Click
        /// relies on this.
        /// </summary>
        private IguiEventOverride GetOverride(iGUIElement elt)
        {
            IguiEventOverride ret = null;
            if (EventOverrides.ContainsKey(elt))
            {
                ret = EventOverrides[elt];
            }
            return ret;
        }

        /// <summary>
        /// Keeps a single override record per element by creating and storing one on first use, so
        /// later installs update the same record.
        /// </summary>
        private IguiEventOverride GetOrCreateOverride(iGUIElement elt)
        {
            IguiEventOverride ret = GetOverride(elt);
            if (ret == null)
            {
                ret = new IguiEventOverride();
                ret.element = elt;
                EventOverrides.Add(elt, ret);
            }
            return ret;
        }

        /// <summary>
        /// Replaces any earlier click callback for the element. Passing null keeps the record, but
        /// DispatchEvent_Click then falls back to the listeners.
        /// </summary>
        public void InstallClickEventOverride(iGUIElement elt, Action<iGUIElement> click_callback)
        {
            IguiEventOverride ovr = GetOrCreateOverride(elt);
            ovr.click_callback = click_callback;
        }

        /// <summary>
        /// Drops the element's whole override record; for an element with no override this does
        /// nothing.
        /// </summary>
        public void RemoveClickEventOverride(iGUIElement elt)
        {
            if(EventOverrides.ContainsKey(elt))
            {
                EventOverrides.Remove(elt);
            }
        }

        /// <summary>
        /// Scales the UI by comparing the screen diagonal with expectedPixelDiagonal. A ratio below
        /// 0.9 is used as it is, which shrinks the UI. From 0.9 up, the ratio is reduced by 0.4 and
        /// floored at 1, so ratios from 0.9 to 1.4 all give 1. At the default 932: 1920x1080 has a
        /// diagonal of about 2203, a ratio of 2.36 and a scale of 1.96. 800x480 gives a ratio of
        /// about 1.0, which becomes 0.6 and is floored to 1. 480x320 gives about 0.62 and keeps it.
        /// The result is stored in CurrentScreenScale and applied to every iGUI root.
        /// </summary>
        public static void GuiDynamicRes(float expectedPixelDiagonal = 932)
        {
            float maxScale = 1.0f;
            float curScale = 1.0f;

            float pixelDiag = Mathf.Sqrt((Screen.width * Screen.width) + (Screen.height * Screen.height));

            curScale = pixelDiag / expectedPixelDiagonal;

            if (curScale >= 0.9f)
            {
                curScale -= 0.4f;
                if (curScale < 1.0f)
                {
                    curScale = 1.0f;
                }
            }


            CurrentScreenScale = curScale;
            iGUIRoot.setAllRootDpiScale(curScale);
        }

        /// <summary>
        /// Screen width multiplied by the current scale; 1920 at scale 1.964 gives about 3770.
        /// Until GuiDynamicRes runs, the scale is 1 and this equals the screen width.
        /// </summary>
        public static float GetScreenScaledWidth()
        {
            return Screen.width * CurrentScreenScale;
        }

        /// <summary>
        /// Height counterpart of GetScreenScaledWidth; 1080 at scale 1.964 gives about 2121.
        /// </summary>
        public static float GetScreenScaledHeight()
        {
            return Screen.height * CurrentScreenScale;
        }

        /// <summary>
        /// Converts a tolerance in inches into a squared pixel distance and gives it to both the
        /// root and iGUIButton. At 160 dpi and the default 0.2, this is 32 pixels, stored as 1024.
        /// Init or InitWithRoot must run first, since this writes to the root. Screen.dpi is 0 when
        /// Unity cannot determine it, and then the tolerance becomes 0.
        /// </summary>
        public static void SetClickTolerance(float tolerance = 0.2f)
        {
            float fTolerance = Screen.dpi * tolerance * Screen.dpi * tolerance;
            DebugLog("iGUITolerance : " + fTolerance);
            onlyInstance.rootElement._buttonClickableAreaTolerance = fTolerance;
            iGUIButton.maxPositionDiffSqr = fTolerance;
            
            onlyInstance.rootElement.refreshRect();
        }

        /// <summary>
        /// Mutes only the click sound; bTriggerClick keeps its value, so the element still receives
        /// clicks and hit tests. Existing userData is kept and must be null or a UserData, because
        /// the cast throws for any other type.
        /// </summary>
        public static void DisableClick(iGUIElement elt)
        {
            DebugAssert(elt != null, "bad args to disable click");
            UserData userData = (UserData)elt.userData;
            if (userData == null)
            {
                userData = new UserData();
            }
            userData.bTriggerSound = false;
            elt.userData = userData;
        }

        /// <summary>
        /// Replaces userData with a fresh UserData that mutes the sound and blocks clicks, so the
        /// hit test skips the element and its children. Any earlier userData values, including
        /// bAcceptDrag, are discarded.
        /// </summary>
        public static void DisableElementTrigger(iGUIElement elt)
        {
            DebugAssert(elt != null, "bad args to disable click");
            UserData userData = new UserData();
            userData.bTriggerSound = false;
            userData.bTriggerClick = false;
            elt.userData = userData;
        }

        /// <summary>
        /// Sets the lockout rather than extending it: a later call with a shorter time shortens it,
        /// and 0 or a negative value unlocks at once.
        /// </summary>
        public static void LockoutUi(float seconds)
        {
            onlyInstance.UiLockoutTimer = Time.fixedTime + seconds;
        }
        /// <summary>
        /// Compares against Time.fixedTime, which advances in fixed-update steps, so the lockout
        /// ends on a fixed-step boundary.
        /// </summary>
        public static bool IsUiLocked()
        {
            return Time.fixedTime < onlyInstance.UiLockoutTimer;
        }


        // Pass Normalized Value - 0 - 1
        public static iGUIElement GetIguiInputControlAtPosition(Vector2 screenPos, bool debug)
        {
            iGUIElement hitElement = null;
            // Converts the normalized point to iGUI pixels, whose y runs down from the top while
            // Unity screen y runs up from the bottom; on an 800x600 screen, (0.25, 0.1) becomes
            // (200, 540).
            Vector2 vecFlippedIgui = new Vector2(screenPos.x * Screen.width, Screen.height - (screenPos.y * Screen.height));

            // Before Init, or after the manager is destroyed, the result is null rather than an
            // error.
            if (onlyInstance != null && onlyInstance.rootElement != null)
            {
                hitElement = onlyInstance.handleClickEventRecursive(onlyInstance.rootElement, vecFlippedIgui, debug);
            }

            return hitElement;
        }


        /// <summary>
        /// Depth-first hit test. A subtree whose own UserData blocks clicks is skipped whole.
        /// Enabled children are searched in transform order and the first hit ends the search, so
        /// an earlier child shadows later overlapping ones. The element itself is tested only when
        /// no descendant hits, and the root is never returned.
        /// </summary>
        private iGUIElement handleClickEventRecursive(iGUIElement elt, Vector2 point, bool debug)
        {
            iGUIElement hitElement = null;

            if (IsDisabledRecursive(elt))
            {
                return hitElement; // ignore
            }

            for (int i = 0; i < elt.transform.childCount; ++i)
            {
                iGUIElement child = elt.transform.GetChild(i).GetComponent<iGUIElement>();
                if (child != null && child.enabled)
                {
                    hitElement = handleClickEventRecursive(child, point, debug);
                    if (hitElement != null)
                    {
                        break;
                    }
                }
            }


            // Containers, progress bars, labels and images marked ignoreClicks never count as hits
            // themselves, but their children still can, because the children were searched above.
            if (hitElement == null && elt.enabled && elt != onlyInstance.rootElement)
            {
                bool bIgnore = false;
                if (elt.GetType() == typeof(iGUIContainer) ||
                   elt.GetType().IsSubclassOf(typeof(iGUIContainer)) || // derived from container
                   elt.GetType() == typeof(iGUIProgressBar) ||
                   elt.GetType().IsSubclassOf(typeof(iGUIProgressBar)) ||
                   elt.GetType() == typeof(iGUILabel) ||
                   elt.GetType().IsSubclassOf(typeof(iGUILabel))
                   )
                {
                    // ignore
                    bIgnore = true;
                }
                else if ((elt.GetType() == typeof(iGUIImage) ||
                         elt.GetType().IsSubclassOf(typeof(iGUIImage))) && ((iGUIImage)elt).ignoreClicks)
                {
                    // ignore
                    bIgnore = true;
                }
                else if (elt.userData != null)
                {
                    if (elt.userData.GetType() == typeof(UserData) ||
                        elt.userData.GetType().IsSubclassOf(typeof(UserData)))
                    {
                        if (((UserData)elt.userData).bTriggerClick == false)
                        {
                            DebugLogWarning("LgiGUIManager is ignoring click for element : " + elt.name + " because of UserData toggle.");
                            bIgnore = true;
                        }
                    }
                }

                // check the element.
                if (!bIgnore && elt.getAbsoluteRect().Contains(point))
                {
                    if (debug)
                    {
                        DebugLog("click intercepted by iGUI: " + elt.name, "LgInputManager");
                    }
                    hitElement = elt;
                }
            }

            return hitElement;
        }


        /// <summary>
        /// Finds the scene's root on the GameObject named "iGUI Root" and wires its events. With
        /// recalc, the screen scale is first recomputed against a 932-pixel diagonal. Call it once
        /// per scene, after the manager is constructed; a second call trips the assert because the
        /// root is already set.
        /// </summary>
        public static void Init(bool recalc = false)
        {
            DebugAssert(onlyInstance.rootElement == null, "Only One Root Object Supported At This Time. Otherwise confirm iGUIManager.Init() is called only once per scene.");

            if (recalc)
            {
                GuiDynamicRes(932);
            }

            onlyInstance.rootElement = FindGameObject("iGUI Root").GetComponent<iGUIRoot>();
            DebugAssert(onlyInstance.rootElement != null, "Cannot find iGUI root in current scene!");

            onlyInstance.IsInit = true;
            // InitEventFunneling wires the root's descendants, not the root itself.
            onlyInstance.InitEventFunneling(onlyInstance.rootElement);
        }

        /// <summary>
        /// Plays the shared sound directly, without the per-element muting that DoClickSound
        /// applies.
        /// </summary>
        public static void PlayButtonClickSound()
        {
            if (buttonClickSound != null)
            {
                buttonClickSound.Play();
            }
        }

        /// <summary>
        /// Looks the object up twice, the first time only to check that it exists; an unknown name
        /// leaves the current sound unchanged. The object must carry an AudioSource, because
        /// DontDestroyOnLoad is called on it straight away.
        /// </summary>
        public static void SetButtonClickSound(string soundGameObjectName)
        {
            DebugLog("Setting ButtonClickSound to : " + soundGameObjectName);
            if (GameObject.Find(soundGameObjectName) != null)
            {
                buttonClickSound = FindGameObject(soundGameObjectName).GetComponent<AudioSource>();
                UnityEngine.Object.DontDestroyOnLoad(buttonClickSound.gameObject);
            }
        }

        /// <summary>
        /// Keeps the given source alive across scene loads; it must not be null, because its
        /// gameObject is read before the assert runs.
        /// </summary>
        public static void SetButtonClickSound(AudioSource soundObject)
        {
            buttonClickSound = soundObject;
            UnityEngine.Object.DontDestroyOnLoad(buttonClickSound.gameObject);
            DebugAssert(buttonClickSound != null, "The AudioSource passed in is null.");
        }

        /// <summary>
        /// Mutes or unmutes the shared source. With no source set this does nothing, and a source
        /// assigned later is not muted by an earlier call.
        /// </summary>
        public static void MuteButtonClickSound(bool muted)
        {
            if (buttonClickSound != null)
            {
                buttonClickSound.mute = muted;
            }
        }

        /// <summary>
        /// Walks allItems recursively and wires each descendant after that descendant's own
        /// children; the element passed in is not wired itself. Running this twice over the same
        /// elements adds the handlers twice, since += appends, and each event would then be
        /// dispatched twice.
        /// </summary>
        private void InitEventFunneling(iGUIElement rootElement)
        {
            foreach (iGUIElement child in rootElement.allItems)
            {
                InitEventFunneling(child);
                FunnelElementEvents(child);
            }

        }

        /// <summary>
        /// Every element gets the mouse over and mouse out handlers. After that, only the first
        /// matching type below gets its specific callbacks, so a type that derives from one listed
        /// earlier is wired as that earlier type. Types that match none, such as labels, get only
        /// the mouse handlers.
        /// </summary>
        private void FunnelElementEvents(iGUIElement element)
        {
            element.mouseOutCallback += new iGUIEventCallback(DispatchEvent_MouseOut);
            element.mouseOverCallback += new iGUIEventCallback(DispatchEvent_MouseOver);

            if (element is iGUIButton)
            {
                ((iGUIButton)element).clickCallback += new iGUIEventCallback(DispatchEvent_Click);
                ((iGUIButton)element).clickDownCallback += new iGUIEventCallback(DispatchEvent_ClickDown);
                ((iGUIButton)element).clickUpCallback += new iGUIEventCallback(DispatchEvent_ClickUp);
                ((iGUIButton)element).doubleClickCallback += new iGUIEventCallback(DispatchEvent_DoubleClick);
            }
            else if (element is iGUICheckboxGroup)
            {
                ((iGUICheckboxGroup)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUIDropDownList)
            {
                ((iGUIDropDownList)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUIFloatHorizontalSlider)
            {
                ((iGUIFloatHorizontalSlider)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUIFloatVerticalSlider)
            {
                ((iGUIFloatVerticalSlider)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUIIntHorizontalSlider)
            {
                ((iGUIIntHorizontalSlider)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUIIntVerticalSlider)
            {
                ((iGUIIntVerticalSlider)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUIImage)
            {
                ((iGUIImage)element).clickCallback += new iGUIEventCallback(DispatchEvent_Click);
                ((iGUIImage)element).doubleClickCallback += new iGUIEventCallback(DispatchEvent_DoubleClick);
            }
            else if (element is iGUINumberField)
            {
                ((iGUINumberField)element).focusCallback += new iGUIEventCallback(DispatchEvent_Focus);
                ((iGUINumberField)element).blurCallback += new iGUIEventCallback(DispatchEvent_Blur);
                ((iGUINumberField)element).enterKeyCallback += new iGUIEventCallback(DispatchEvent_EnterKey);
                ((iGUINumberField)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUIPasswordField)
            {
                ((iGUIPasswordField)element).focusCallback += new iGUIEventCallback(DispatchEvent_Focus);
                ((iGUIPasswordField)element).blurCallback += new iGUIEventCallback(DispatchEvent_Blur);
                ((iGUIPasswordField)element).enterKeyCallback += new iGUIEventCallback(DispatchEvent_EnterKey);
                ((iGUIPasswordField)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUISwitch)
            {
                ((iGUISwitch)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUITabPanel)
            {
                ((iGUITabPanel)element).tabChangeCallback += new iGUIEventCallback(DispatchEvent_TabChange);
            }
            else if (element is iGUITextarea)
            {
                ((iGUITextarea)element).focusCallback += new iGUIEventCallback(DispatchEvent_Focus);
                ((iGUITextarea)element).blurCallback += new iGUIEventCallback(DispatchEvent_Blur);
                ((iGUITextarea)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
            else if (element is iGUITextfield)
            {
                ((iGUITextfield)element).focusCallback += new iGUIEventCallback(DispatchEvent_Focus);
                ((iGUITextfield)element).blurCallback += new iGUIEventCallback(DispatchEvent_Blur);
                ((iGUITextfield)element).enterKeyCallback += new iGUIEventCallback(DispatchEvent_EnterKey);
                ((iGUITextfield)element).valueChangeCallback += new iGUIEventCallback(DispatchEvent_ValueChange);
            }
        }

        /// <summary>
        /// Copies the element under the same parent, refreshes the parent and wires the copy's
        /// descendants; the copy itself is not wired. The source must have a parent that carries an
        /// iGUIElement.
        /// </summary>
        public static iGUIElement CloneElement(iGUIElement elt)
        {
            iGUIElement newClone = (iGUIElement)UnityEngine.Object.Instantiate(elt);
            newClone.transform.parent = elt.transform.parent;
            elt.transform.parent.GetComponent<iGUIElement>().refreshRect();
            onlyInstance.InitEventFunneling(newClone);
            return newClone;
        }

        // Clones an element and attaches it to the iGUI Root. Use when needing to create dialogs or elements not associated within a panel etc.
        public static iGUIElement CloneElementToRoot(iGUIElement elt)
        {
            // Works like CloneElement but parents the copy to the root, which Init or InitWithRoot
            // must already have set; only the copy's descendants are wired.
            iGUIElement newClone = (iGUIElement)UnityEngine.Object.Instantiate(elt);
            newClone.transform.parent = onlyInstance.rootElement.transform;
            onlyInstance.rootElement.refresh();
            onlyInstance.InitEventFunneling(newClone);
            return newClone;
        }

        /// <summary>
        /// Searches a string to see if it matches iGUI naming standards.
        /// This matches the name directly, or the part of the name after the first '-'.
        /// </summary>
        /// <param name="callerName">The name of the GameObject.</param>
        /// <param name="searchString">The string we are looking for.</param>
        /// <returns>true if the name matches directly or the trimmed part after the first '-' matches. false otherwise. </returns>
        private static bool MatchesString(string callerName, string searchString)
        {
            if (callerName == searchString)
            {
                return true;
            }
            string callerString = callerName;
            // IndexOf returns -1 when there is no dash, which gives 0 here. For "3 - OkButton" the
            // dash is at 2, so the text from 3 is " OkButton", trimmed to "OkButton". A name that
            // ends with its first dash, such as "Ok-", leaves nothing to compare and returns
            // false. Only the first dash counts, so "a-b-c" compares "b-c". The comparison is
            // case-sensitive and searchString is not trimmed.
            int tokenPosition = callerString.IndexOf('-') + 1;
            if (tokenPosition == 0 || tokenPosition >= callerString.Length)
            {
                return false;
            }

            callerString = callerString.Substring(tokenPosition);
            callerString = callerString.Trim();

            if (callerString == searchString)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Looks only at direct children that have an iGUIElement. Every child whose name matches
        /// childName is enabled, so several can stay visible, and all others are disabled; a name
        /// that matches nothing disables them all.
        /// </summary>
        public static void HideAllChildrenExcept(iGUIElement parent, string childName)
        {
            for (int i = 0; i < parent.transform.GetChildCount(); i++)
            {
                iGUIElement child = parent.transform.GetChild(i).gameObject.GetComponent<iGUIElement>();
                if (child != null)
                {
                    if (MatchesString(child.name, childName))
                    {
                        child.enabled = true;
                    }
                    else
                    {
                        child.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Places the smart object at order 0.
        /// </summary>
        public static iGUIElement AddSmartObject(string smartObject, iGUIContainer parent)
        {
            return AddSmartObject(smartObject, parent, 0);
        }


        /// <summary>
        /// Logs the request, creates the named smart object in the container, sets its order and
        /// wires the new element's descendants; the name must resolve, because the result is used
        /// at once.
        /// </summary>
        public static iGUIElement AddSmartObject(string smartObject, iGUIContainer parent, int order)
        {
            Debug.Log("About to create SmartObject : " + smartObject + " parent : " + parent.name);
            iGUIElement newElement = parent.addSmartObject(smartObject);
            newElement.setOrder(order);
            onlyInstance.InitEventFunneling(newElement);

            return newElement;

        }

        /// <summary>
        /// List box variant; it asserts that the smart object was found before ordering it and
        /// wiring its descendants.
        /// </summary>
        public static iGUIElement AddSmartObject(string smartObject, iGUIListBox parent, int order)
        {
            iGUIElement newElement = parent.addSmartObject(smartObject);

            DebugAssert(newElement != null, "Got a null object looking for smart object: " + smartObject);
            newElement.setOrder(order);
            onlyInstance.InitEventFunneling(newElement);

            return newElement;
        }

        /// <summary>
        /// Panel variant; it always uses order 0 and is visible only inside this assembly.
        /// </summary>
        internal static iGUIElement AddSmartObject(string smartObject, iGUIPanel parent)
        {
            iGUIElement newElement = parent.addSmartObject(smartObject);

            DebugAssert(newElement != null, "Got a null object looking for smart object: " + smartObject);
            newElement.setOrder(0);
            onlyInstance.InitEventFunneling(newElement);

            return newElement;
        }

        /// <summary>
        /// Order-0 convenience overloads that route to the ordered versions below.
        /// </summary>
        public static elementType AddElement<elementType>(string name, iGUIContainer parent) where elementType : iGUIElement
        {
            return AddElement<elementType>(name, parent, 0);
        }

        public static elementType AddElement<elementType>(string name, iGUIListBox parent) where elementType : iGUIElement
        {
            return AddElement<elementType>(name, parent, 0);
        }

        /// <summary>
        /// Creates the element, wires the new element itself through FunnelElementEvents (not its
        /// descendants) and refreshes the parent's layout.
        /// </summary>
        public static elementType AddElement<elementType>(string name, iGUIContainer parent, int order) where elementType : iGUIElement
        {
            elementType newBase = parent.addElement<elementType>(order, name);
            onlyInstance.FunnelElementEvents(newBase);
            parent.refreshRect();

            return newBase;
        }

        /// <summary>
        /// List box counterpart of the ordered container overload, with the same wiring and
        /// refresh.
        /// </summary>
        public static elementType AddElement<elementType>(string name, iGUIListBox parent, int order) where elementType : iGUIElement
        {
            elementType newBase = parent.addElement<elementType>(order, name);
            onlyInstance.FunnelElementEvents(newBase);
            parent.refreshRect();

            return newBase;
        }

        /// <summary>
        /// Depth-first search in allItems order that tests the starting element first, so it can
        /// return parentElement itself; when several elements share a name, the first match by
        /// MatchesString wins.
        /// </summary>
        private static iGUIElement FindChildOfElement(string childName, iGUIElement parentElement)
        {
            DebugAssert(parentElement != null, "Parent Element Null when Searing for " + childName);

            if (MatchesString(parentElement.name, childName))
            {
                return parentElement;
            }

            // Search recursively
            foreach (iGUIElement child in parentElement.allItems)
            {
                iGUIElement foundChild = FindChildOfElement(childName, child);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the whole tree from the root, so Init or InitWithRoot must have run.
        /// </summary>
        public static elementType GetElement<elementType>(string elementName) where elementType : Component
        {
            DebugAssert(onlyInstance.rootElement != null, "Root Element Null. Ensure iGUIManager has been initialized prior to using GetElement");
            return GetElement<elementType>(elementName, onlyInstance.rootElement);
        }

        /// <summary>
        /// Returns the requested component of the first element whose name matches, and asserts
        /// when the element or the component is missing; use TryGetElement when absence is
        /// expected.
        /// </summary>
        public static elementType GetElement<elementType>(string elementName, iGUIElement parentElement) where elementType : Component
        {
            iGUIElement namedBase = FindChildOfElement(elementName, parentElement);
            DebugAssert(namedBase != null, "No iGUIElements Found by GetElement Named: " + elementName);

            elementType retValue = namedBase.gameObject.GetComponent<elementType>();
            DebugAssert(retValue != null, "Could not find component of type: " + typeof (elementType) + " in element: " + elementName);

            return retValue;
        }

        /// <summary>
        /// Lookup without asserts: returns null when no element matches or the element lacks the
        /// component.
        /// </summary>
        public static elementType TryGetElement<elementType>(string elementName, iGUIElement parentElement) where elementType : Component
        {
            elementType retValue = null;

            iGUIElement namedBase = FindChildOfElement(elementName, parentElement);
            if (namedBase != null)
            {
                retValue = namedBase.gameObject.GetComponent<elementType>();
            }

            return retValue;
        }

        /// <summary>
        /// Delegates to the element's container, which must be set.
        /// </summary>
        public static void RemoveElement(iGUIElement element)
        {
            element.container.removeElement(element);
        }

        /// <summary>
        /// Null until Init or InitWithRoot has run.
        /// </summary>
        public static iGUIRoot GetRoot()
        {
            return onlyInstance.rootElement;
        }

        /* These Functions are used when an iGUI element generates a click but we are filtering clicks for iGUI
         * Though the child class might swallow clicks from the player an iGUI click was expected and needs to fire so we call these functions directly mimicing a click.
         */
        public static void CustomElementDispatchEvent_Click(iGUIElement caller)
        {
            if (bDebugOutput)
            {
                DebugLog("Got custom click event: " + caller.name);
            }
            // Runs the full click path as if the player had clicked, including the lockout check,
            // any override, the sound and the frame block.
            onlyInstance.DispatchEvent_Click(caller);
        }

        /// <summary>
        /// Asks listeners in eventListeners order until one returns true, and later listeners never
        /// see the event. No exception handler wraps this, unlike the click, value, focus, blur,
        /// key and tab dispatchers.
        /// </summary>
        private void DispatchEvent_MouseOut(iGUIElement caller)
        {
            bool bHandled = false;
            if (IsUiLocked() == true)
            {
                return;
            }

            object[] listenerArray = eventListeners.GetElementArray();
            foreach (iGUIListener listener in listenerArray)
            {
                bHandled = listener.iGUIMouseOutEvent(caller);
                if (bHandled)
                {
                    break;
                }
            }
            if (!bHandled && bDebugOutput)
            {
                DebugLog("Input event (DispatchEvent_MouseOut) not handled by any listener");
            }
        }

        /// <summary>
        /// Same pattern as DispatchEvent_MouseOut, for the pointer entering an element.
        /// </summary>
        private void DispatchEvent_MouseOver(iGUIElement caller)
        {
            bool bHandled = false;
            if (IsUiLocked() == true)
            {
                return;
            }

            object[] listenerArray = eventListeners.GetElementArray();
            foreach (iGUIListener listener in listenerArray)
            {
                bHandled = listener.iGUIMouseOverEvent(caller);
                if (bHandled)
                {
                    break;
                }
            }
            if (!bHandled && bDebugOutput)
            {
                DebugLog("Input event (DispatchEvent_MouseOver) not handled by any listener");
            }
        }

        /// <summary>
        /// Plays the shared sound unless the caller carries an exact UserData with bTriggerSound
        /// false. A null caller, no sound set or a muted element all stay silent, while userData of
        /// a UserData subclass is treated as absent and the sound plays.
        /// </summary>
        private void DoClickSound(iGUIElement caller)
        {
            if (caller != null)
            {
                // don't play sounds on invisible buttons
                UserData userData = null;
                if (caller.userData != null && caller.userData.GetType() == typeof(UserData))
                {
                    userData = (UserData)caller.userData;
                }
                if (userData == null || userData.bTriggerSound)
                {
                    if (buttonClickSound != null)
                    {
                        buttonClickSound.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Checks only this element's own flag; handleClickEventRecursive turns it into a subtree
        /// rule by returning before it visits the children. Unlike DoClickSound, this also honors
        /// subclasses of UserData.
        /// </summary>
        private bool IsDisabledRecursive(iGUIElement elt)
        {
            bool ret = false;
            if (elt != null && elt.userData != null)
            {
                if (elt.userData.GetType() == typeof(UserData) ||
                    elt.userData.GetType().IsSubclassOf(typeof(UserData)))
                {
                    if (((UserData)elt.userData).bTriggerClick == false)
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// An override with a click callback takes the click, and the listeners are skipped;
        /// otherwise listeners are asked until one returns true. Only a handled click plays the
        /// sound and stores the next frame number in LgInputManager.BlockClicksForFrame.
        /// Exceptions, including those from overrides and listeners, go to LgCore's handler instead
        /// of escaping into iGUI.
        /// </summary>
        private void DispatchEvent_Click(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                IguiEventOverride ovr = GetOverride(caller);
                if (ovr != null && ovr.click_callback != null)
                {
                    ovr.click_callback(caller);
                    bHandled = true;
                }
                if (!bHandled)
                {
                    object[] listenerArray = eventListeners.GetElementArray();
                    foreach (iGUIListener listener in listenerArray)
                    {
                        bHandled = listener.iGUIClickEvent(caller);
                        if (bHandled)
                        {
                            if (bDebugOutput)
                            {
                                DebugLog("Click Handled By:" + caller.name);
                            }
                            break;
                        }
                    }
                }
                if (bHandled == true)
                {
                    DoClickSound(caller);
                    LgInputManager.BlockClicksForFrame = Time.frameCount + 1;
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_Click) not handled by any listener for element:" + caller.name);
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// Unlike the other dispatchers, this calls every listener even after one returns true.
        /// bHandled keeps only the last listener's answer, so the debug message reflects that last
        /// listener alone.
        /// </summary>
        private void DispatchEvent_DoubleClick(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUIDoubleClickEvent(caller);
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_DoubleClick) not handled by any listener");
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// The listener chain stops at the first true result; a release plays no sound and blocks
        /// no clicks.
        /// </summary>
        private void DispatchEvent_ClickUp(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUIClickUpEvent(caller);
                    if (bHandled)
                    {
                        break;
                    }
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_ClickUp) not handled by any listener");
                }
            }
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// Same chain for the press; the sound plays only for the full click in
        /// DispatchEvent_Click.
        /// </summary>
        private void DispatchEvent_ClickDown(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUIClickDownEvent(caller);
                    if (bHandled)
                    {
                        break;
                    }
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_ClickDown) not handled by any listener");
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// The sound plays before any listener runs and whether or not one handles the change, so a
        /// value change always clicks unless the element is muted.
        /// </summary>
        private void DispatchEvent_ValueChange(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                DoClickSound(caller);

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUIValueChangeEvent(caller);
                    if (bHandled)
                    {
                        break;
                    }
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_ValueChange) not handled by any listener");
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// Focus uses the same first-handler-wins chain and plays no sound.
        /// </summary>
        private void DispatchEvent_Focus(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUIFocusEvent(caller);
                    if (bHandled)
                    {
                        break;
                    }
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_Focus) not handled by any listener");
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// Blur counterpart of DispatchEvent_Focus, wired for the same text, password and number
        /// fields.
        /// </summary>
        private void DispatchEvent_Blur(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUIBlurEvent(caller);
                    if (bHandled)
                    {
                        break;
                    }
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_Blur) not handled by any listener");
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// Raised only by text, password and number fields, as wired in FunnelElementEvents.
        /// </summary>
        private void DispatchEvent_EnterKey(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUIEnterKeyEvent(caller);
                    if (bHandled)
                    {
                        break;
                    }
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_EnterKey) not handled by any listener");
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// Tab changes click like value changes do: the sound plays before the listeners and
        /// whether or not one handles the change.
        /// </summary>
        private void DispatchEvent_TabChange(iGUIElement caller)
        {
			try
			{
                bool bHandled = false;
                if (IsUiLocked() == true)
                {
                    return;
                }

                DoClickSound(caller);

                object[] listenerArray = eventListeners.GetElementArray();
                foreach (iGUIListener listener in listenerArray)
                {
                    bHandled = listener.iGUITabChangeEvent(caller);
                    if (bHandled)
                    {
                        break;
                    }
                }
                if (!bHandled && bDebugOutput)
                {
                    DebugLog("Input event (DispatchEvent_TabChange) not handled by any listener");
                }
			}
			catch (Exception e)
			{
				LgCore.onlyInstance.HandleException(e);
			}
        }

        /// <summary>
        /// Variant of Init for callers that already hold a root, with no name lookup and no
        /// rescale; it asserts that the manager has no root yet, then wires the root's descendants.
        /// </summary>
        internal static void InitWithRoot(iGUIRoot iGUIRoot)
        {
            DebugAssert(onlyInstance.rootElement == null, "Only One Root Object Supported At This Time");

            onlyInstance.IsInit = true;
            onlyInstance.rootElement = iGUIRoot;
            onlyInstance.InitEventFunneling(onlyInstance.rootElement);
        }
    }


}

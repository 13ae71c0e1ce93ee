/*
 * Tracks one button through a per-frame state machine that Update drives by polling
 * GetButtonIsDown. Each release calls ClickHandler, and DoubleClickHandler also runs when a second
 * press starts within 0.25 seconds of the first release and is released within 0.25 seconds.
 * Update must be called once per frame, since all timing adds Time.deltaTime on each call.
 */
using UnityEngine;

namespace EvbeNia.UI
{
    //Should be used in an inheritance type of way.  Keeps representation of our custom buttons up to date for
    //state changes, so the button can handle its own input.
    public class LgInputButtonInfo : LgBaseClass
    {
        private enum LgInputButtonState
        {
            WAITING,
            BTN_DOWN,
            WAITING_FOR_DOUBLE_CLICK,
            BTN_DOWN_POSSIBLE_DOUBLE_CLICK
        }

        private const float DOUBLE_CLICK_INTERVAL = 0.25f;
        private LgInputButtonState state;
        /// <summary>
        /// Grows while the first press is held and is zeroed only after ClickHandler runs, so the
        /// click handler can read how long the button was held.
        /// </summary>
        public float btnDownDuration;
        private float doubleClickTimeout;
        public string name;

        public GetButtonIsDown GetButtonIsDown;
        public DispatchClickHandler ClickHandler, DoubleClickHandler;

        public LgInputButtonInfo(string name, GetButtonIsDown buttonIsDown, DispatchClickHandler clickHandler, DispatchClickHandler doubleClickHandler)
        {
            this.name = name;
            this.GetButtonIsDown = buttonIsDown;
            DebugAssert(buttonIsDown != null, "These handlers cant be null");
            ClickHandler = clickHandler;
            DoubleClickHandler = doubleClickHandler;
            Reset();
        }

        private void Reset()
        {
            state = LgInputButtonState.WAITING;
            btnDownDuration = 0.0f;
            doubleClickTimeout = 0.0f;
        }

        public void Update()
        {
            switch (state)
            {
                case LgInputButtonState.WAITING:
                    if (GetButtonIsDown(this))
                    {
                        state = LgInputButtonState.BTN_DOWN;
                    }
                    break;
                case LgInputButtonState.BTN_DOWN:
                    btnDownDuration += Time.deltaTime;

                    // The first press has no time limit; releasing it always fires ClickHandler.
                    if (!GetButtonIsDown(this))
                    {
                        if (ClickHandler != null)
                        {
                            ClickHandler(this);
                        }
                        btnDownDuration = 0.0f;
                        state = LgInputButtonState.WAITING_FOR_DOUBLE_CLICK;
                    }
                    break;
                case LgInputButtonState.WAITING_FOR_DOUBLE_CLICK:
                    doubleClickTimeout += Time.deltaTime;
                    if (doubleClickTimeout > DOUBLE_CLICK_INTERVAL)
                    {
                        Reset();
                    }
                    else if (GetButtonIsDown(this))
                    {
                        state = LgInputButtonState.BTN_DOWN_POSSIBLE_DOUBLE_CLICK;
                    }
                    break;
                case LgInputButtonState.BTN_DOWN_POSSIBLE_DOUBLE_CLICK:
                    btnDownDuration += Time.deltaTime;
                    // A second press held past the interval is reset without any event; if the
                    // button is still held, WAITING sees it on the next frame and its later
                    // release fires a plain click.
                    if (btnDownDuration > DOUBLE_CLICK_INTERVAL)
                    {
                        Reset();
                    }
                    else if (!GetButtonIsDown(this))
                    {
                        //Button has been let go
                        if (ClickHandler != null)
                        {
                            ClickHandler(this);
                        }
                        // A double click therefore gives two ClickHandler calls, one per release,
                        // followed by one DoubleClickHandler call.
                        if (DoubleClickHandler != null)
                        {
                            DoubleClickHandler(this);
                        }
                        Reset();
                    }
                    break;
            }
        }
    }//Class
}//Namespace

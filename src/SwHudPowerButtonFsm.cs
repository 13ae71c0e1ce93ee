/*
 * Runs one HUD power button as a state machine with disabled, ready, fill and active-mode states,
 * where each state's EnterState shows or hides the button's images. A button is affordable when
 * the current souls reach powerCostInSouls (or soul void is active) and HasEnoughMana accepts
 * powerCostInMana. Start registers the machine with the shared manager and picks ready or
 * disabled. A click in ReadyState runs the effect chosen by thisButtonName, then moves to fill,
 * disabled, active mode or no state. FillState grows the fill image over fillTimerDuration and
 * then returns to ready, while DisabledState polls each update until the button becomes
 * affordable.
 */
using UnityEngine;
using EvbeNia.FsmManagement;
using EvbeNia;
using EvbeNia.UI;
using iGUI;


public class SwHudPowerButtonFsm : LgFsm
{
    /// <summary>
    /// The four states are built once in the constructor and reused on every swap; each one keeps a
    /// back-reference to this machine so it can reach the images and costs.
    /// </summary>
    public DisabledState disabledState = null;
    private ReadyState readyState = null;
    public FillState fillState = null;
    private ActiveModeState activeState = null;

    /// <summary>
    /// EnterState null-checks btn_frameImage before toggling it, but the other images are used with
    /// no check, so they have to be supplied.
    /// </summary>
    private iGUIContainer btn_Container = null;
    private iGUIImage btn_frameImage = null;
    private iGUIImage btn_stdImage = null;
    private iGUIImage btn_activeImage = null;
    private iGUIImage btn_fillImage = null;

    private PowerSource source = PowerSource.None;
    /// <summary>
    /// The constructor sets at most one of these two costs to a nonzero value.
    /// </summary>
    public int powerCostInSouls = 0;
    public int powerCostInMana = 0;
    /// <summary>
    /// The cooldown length, compared in FillState against GetDeltaTimeSinceLastState.
    /// </summary>
    private float fillTimerDuration = 0;
    /// <summary>
    /// ReadyState picks the effect to run by matching this name, sometimes by substring and
    /// sometimes exactly.
    /// </summary>
    public string thisButtonName;

    /// <summary>
    /// The key passed to LgAudioManager.PlaySfx after each click that triggers a power.
    /// </summary>
    private string buttonPressSFX = null;

    //------------------------------------------------------------

	public SwHudPowerButtonFsm(string name, iGUIContainer pb_container, iGUIImage pb_frameimg, iGUIImage pb_stdimg, iGUIImage pb_activeimg, iGUIImage pb_fillimg, PowerSource source, int pb_cost, float pb_fillTimer) : base(name)
	{
        disabledState = new DisabledState(this);
        readyState = new ReadyState(this);
        fillState = new FillState(this);
        activeState = new ActiveModeState(this);

        btn_Container = pb_container;
        btn_frameImage = pb_frameimg;
        btn_stdImage = pb_stdimg;
        btn_activeImage = pb_activeimg;
        btn_fillImage = pb_fillimg;

        // For example, source Mana with pb_cost 30 gives mana cost 30 and soul cost 0; any other
        // source, such as None, leaves both costs at 0.
        if (source == PowerSource.Souls)
        {
            powerCostInSouls = pb_cost;
            powerCostInMana = 0;
        }
        else if (source == PowerSource.Mana)
        {
            powerCostInMana = pb_cost;
            powerCostInSouls = 0;
        }
        else
        {
            powerCostInMana = 0;
            powerCostInSouls = 0;
        }
        fillTimerDuration = pb_fillTimer;
        thisButtonName = name;
        buttonPressSFX = "ButtonPress";
    }

    //------------------------------------------------------------

    public override void Start ()
	{
		// Registers with the shared manager, shows the container, then picks the first state from
		// current affordability.
		LgFsmManager.onlyInstance.AddListener(this);
        btn_Container.setEnabled(true);
        CheckEnablePowerButton();
	}

    //------------------------------------------------------------

    public override void Stop()
    {
        base.Stop();
    }

    public string GetButtonName()
    {
        return thisButtonName;
    }

    public bool IsInReadyState()
    {
        return CurrentState == readyState;
    }

    public void CheckEnablePowerButton()
    {
        // Outside the fill state the button goes to ready or disabled. While filling, it only
        // drops to disabled when it can no longer be afforded, so a running cooldown is not
        // restarted; that condition is the exact negation of the ready test. For example, with a
        // soul cost of 50, 40 souls and no soul void, the button goes to disabled.
        if (CurrentState != fillState)
        {
            if( ((SwGameUtils.LevelEventsInfo.currentSouls >= powerCostInSouls) ||
                (SwLevelSceneFsm.onlyInstance.soulVoidActive == true))
                && (SwNecroFsm.HasEnoughMana(powerCostInMana) == true))
            {
                SwapState(readyState);
            }
            else
            {
                SwapState(disabledState);
            }
        }
        else
        {
            if (((SwGameUtils.LevelEventsInfo.currentSouls < powerCostInSouls) &&
                (SwLevelSceneFsm.onlyInstance.soulVoidActive == false))
                || (SwNecroFsm.HasEnoughMana(powerCostInMana) == false))
            {
                SwapState(disabledState);
            }
        }
    }

    //------------------------------------------------------------

    public class ReadyState : LgFsmState
    {
        /// <summary>
        /// The ready state shows only the active image and listens for GUI and input events.
        /// </summary>
        protected SwHudPowerButtonFsm mainFsm;

        public ReadyState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHudPowerButtonFsm)parent;
        }

        //------------------------------------------------------------


        public override void EnterState()
        {
            // Listeners are added on enter and removed on exit, so clicks reach this state only
            // while it is current.
            LgiGUIManager.onlyInstance.AddListener(this);
            LgInputManager.onlyInstance.AddListener(this);

            mainFsm.btn_activeImage.setEnabled(true);
            if(mainFsm.btn_frameImage != null)
            {
                mainFsm.btn_frameImage.setEnabled(false);
            }
            mainFsm.btn_stdImage.setEnabled(false);
            mainFsm.btn_fillImage.setEnabled(false);
            
            mainFsm.btn_Container.setEnabled(true);
        }
        
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgInputManager.onlyInstance.RemoveListener(this);
        }

        public override bool iGUIClickEvent (iGUIElement caller)
        {
            bool consumed = false;

            bool start = false;
            bool resumeLastMode = false;
            bool soulStorm = false;

            // The three spell buttons share the img_SpellActive name, so both the parent container
            // and the exact button name are checked. A click on img_SpellActive under
            // ctn_SpellBolt starts only the machine named BoltSpell, and the other spell machines
            // ignore it.
            if(caller.name.Contains("img_SpellActive") == true)
            {
                if((caller.transform.parent.name.Contains("ctn_SpellPushback") == true) && (mainFsm.thisButtonName == "PushbackSpell"))
                {
                    start = true;
                }
                else if((caller.transform.parent.name.Contains("ctn_SpellBolt") == true) && (mainFsm.thisButtonName == "BoltSpell"))
                {
                    start = true;
                }
                else if((caller.transform.parent.name.Contains("ctn_SpellUltimate") == true) && (mainFsm.thisButtonName == "UltimateSpell"))
                {
                    start = true;
                }
                else
                {
                    start = false;
                }
            }
            else if (caller.name.Contains(mainFsm.btn_activeImage.name))
            {
                start = true;
            }
            else
            {
                start = false;
            }

            if(start == true)
            {
                // Branches are tested in order and the first match wins. Most use Contains, so a
                // name holding two keywords runs only the earlier one.
                if(mainFsm.thisButtonName.Contains("Reaper") == true)
                {
                    SwLevelSceneFsm.SummonReaper(mainFsm.powerCostInSouls);
                }
                else if (mainFsm.thisButtonName.Contains("Puke") == true)
                {
                    SwLevelSceneFsm.TriggerZombiePuke(mainFsm.powerCostInSouls);
                }
                else if (mainFsm.thisButtonName.Contains("SkelCrew") == true)
                {
                    SwLevelSceneFsm.TriggerGhouGlue(mainFsm.powerCostInSouls);
                }
                else if (mainFsm.thisButtonName.Contains("Soulbomb") == true)
                {
                    SwLevelSceneFsm.TriggerSoulBomb(mainFsm.powerCostInSouls);
                    // Soulbomb goes into active mode instead of a cooldown.
                    resumeLastMode = true;
                }
                else if(mainFsm.thisButtonName == "SoulstormBtnFsm")
                {
                    SwSoulHarvestFsm.ActivateSoulStorm();

                    // The soulstorm branch restores the standard and frame look, hides the active
                    // and fill images, and stops the machine.
                    mainFsm.btn_activeImage.enabled = false;
                    mainFsm.btn_fillImage.enabled = false;
                    mainFsm.btn_stdImage.enabled = true;
                    mainFsm.btn_frameImage.enabled = true;
                    mainFsm.Stop();
                }
                else if (mainFsm.thisButtonName.Contains("PushbackSpell") == true)
                {
                    SwNecroFsm.FirePushbackSpell();
                    SwGameUtils.LevelEventsInfo.anySpellUsed = true;
                }
                else if (mainFsm.thisButtonName.Contains("BoltSpell") == true)
                {
                    SwNecroFsm.FireBoltSpell(Vector3.zero);
                    SwGameUtils.LevelEventsInfo.anySpellUsed = true;
                }
                else if (mainFsm.thisButtonName.Contains("UltimateSpell") == true)
                {
                    SwNecroFsm.FireUltimateSpell();
                    SwGameUtils.LevelEventsInfo.anySpellUsed = true;
                }
                else if (mainFsm.thisButtonName.Contains("Gift") == true)
                {
                    // Gift names are compared exactly, but the red sky, the special-used flag and
                    // hiding the active image's container run for any name containing Gift, even
                    // one that matches none of these.
                    if (mainFsm.thisButtonName == "GiftDoubleArcherDamage")
                    {
                        SwLevelSceneFsm.ActivateDoubleArcherDamage();
                    }
                    else if (mainFsm.thisButtonName == "GiftSoulVoid")
                    {
                        SwLevelSceneFsm.ActivateSoulVoid();
                    }
                    else if (mainFsm.thisButtonName == "GiftBombArrows")
                    {
                        SwLevelSceneFsm.ActivateBombArrows();
                    }
                    else if (mainFsm.thisButtonName == "GiftDemonShield")
                    {
                        SwLevelSceneFsm.ActivateDemonShield();
                    }
                    else if (mainFsm.thisButtonName == "GiftDemonSpawn")
                    {
                        SwDemonSpawnFsm.ActivateDemonSpawn();
                    }
                    else if (mainFsm.thisButtonName == "GiftFlickEverything")
                    {
                        SwLevelSceneFsm.ActivateFlickAnyting();
                    }
                    else if (mainFsm.thisButtonName == "GiftDestroyFliers")
                    {
                        SwLevelSceneFsm.ActivateDestroyFlyers();
                    }
                    else if (mainFsm.thisButtonName == "GiftInfiniteMana")
                    {
                        SwLevelSceneFsm.ActivateInfiniteMana();
                    }
                    else if (mainFsm.thisButtonName == "GiftDestroySiegeEngines")
                    {
                        SwLevelSceneFsm.ActivateDestroySiegeEngines();
                    }
                    else if (mainFsm.thisButtonName == "GiftSoulHarvest")
                    {
                        SwSoulHarvestFsm.ActivateSoulHarvest();
                    }
                    else if (mainFsm.thisButtonName == "GiftWallInvulnerability")
                    {
                        SwLevelSceneFsm.ActivateWallInvulnerability();
                    }
                    SwSkyFsm.TriggerRedSky();
                    SwGameUtils.LevelEventsInfo.anySpecialUsed = true;
                    mainFsm.btn_activeImage.container.setEnabled(false);

                    // Marks the gift path, so the machine is later swapped to no state instead of
                    // fill or disabled.
                    soulStorm = true;
                }

                if (resumeLastMode == false)
                {
                    if (soulStorm == false)
                    {
                        // Other buttons are refreshed first, then affordability is read again
                        // after the effect ran. If it still passes, the cooldown fill starts;
                        // otherwise the button shows as disabled.
                        SwHudFsm.CheckActivatePowerButtons();
                        if (((SwGameUtils.LevelEventsInfo.currentSouls >= mainFsm.powerCostInSouls) ||
                            (SwLevelSceneFsm.onlyInstance.soulVoidActive == true))
                            && (SwNecroFsm.HasEnoughMana(mainFsm.powerCostInMana) == true))
                        {
                            mainFsm.SwapState(mainFsm.fillState, true);
                        }
                        else
                        {
                            mainFsm.SwapState(mainFsm.disabledState, true);
                        }
                    }
                    else
                    {
                        // Gifts leave the machine with no current state.
                        mainFsm.SwapState(null, true);
                    }
                }
                else
                {
                    // The Soulbomb name is passed to the refresh, and this button stays lit in
                    // active mode.
                    SwHudFsm.CheckActivatePowerButtons("Soulbomb");
                    mainFsm.SwapState(mainFsm.activeState);
                }

                // The sound plays and the click counts as consumed only when a power started;
                // other clicks return false so they can reach other listeners.
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);

                consumed = true;
            }
            
            return consumed;
        }
    }
	
    //------------------------------------------------------------

    public class DisabledState : LgFsmState
    {
        /// <summary>
        /// The disabled state shows the frame and standard images with the active and fill images
        /// hidden.
        /// </summary>
        protected SwHudPowerButtonFsm mainFsm;

        public DisabledState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHudPowerButtonFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);

            if (mainFsm.btn_frameImage != null)
            {
                mainFsm.btn_frameImage.setEnabled(true);
            }
            mainFsm.btn_stdImage.setEnabled(true);
            mainFsm.btn_fillImage.setEnabled(false);

            mainFsm.btn_activeImage.setEnabled(false);
            mainFsm.btn_Container.setEnabled(true);
        }
 
        /// <summary>
        /// Affordability is polled each update, so the button relights by itself when souls, soul
        /// void or mana change.
        /// </summary>
        public override void DoUpdate()
        {
            if (((SwGameUtils.LevelEventsInfo.currentSouls >= mainFsm.powerCostInSouls) ||
                (SwLevelSceneFsm.onlyInstance.soulVoidActive == true))
                && (SwNecroFsm.HasEnoughMana(mainFsm.powerCostInMana) == true))
            {
                mainFsm.SwapState(mainFsm.readyState);
            }
        }
     
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
        }
    }
	
    //------------------------------------------------------------

    public class FillState : LgFsmState
    {
        protected SwHudPowerButtonFsm mainFsm;
        /// <summary>
        /// Holds the time elapsed since this state was entered, refreshed each update.
        /// </summary>
        private float deltaTime = 0;

        public FillState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHudPowerButtonFsm)parent;
        }

        public override void DoUpdate()
        {

            deltaTime = GetDeltaTimeSinceLastState();

            // Once elapsed time reaches the duration, the button becomes ready again.
            if(deltaTime >= mainFsm.fillTimerDuration)
            {
                mainFsm.SwapState(mainFsm.readyState);
            }
            else
            {
                // gradually increase the height of the fill image
                float newHeight = (deltaTime / mainFsm.fillTimerDuration);

                if(newHeight > 1.0f)
                {
                    newHeight = 1.0f;
                }

                mainFsm.btn_fillImage.setHeight(newHeight);
            }
        }
        
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            // Each time the state is entered, the fill restarts at zero, so a new cooldown begins
            // empty.
            deltaTime = 0;

            // start empty
            mainFsm.btn_fillImage.setHeight(0);

            if(mainFsm.btn_frameImage != null)
            {
                mainFsm.btn_frameImage.setEnabled(true);
            }
            // During the fill, the frame, standard and fill images show together, and the active
            // image is hidden so the button can't be clicked through it.
            mainFsm.btn_stdImage.setEnabled(true);
            mainFsm.btn_fillImage.setEnabled(true);

            mainFsm.btn_activeImage.setEnabled(false);
            mainFsm.btn_Container.setEnabled(true);
        }

        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
        }
    }
	
    //------------------------------------------------------------

    public class ActiveModeState : LgFsmState
    {
        protected SwHudPowerButtonFsm mainFsm;

        public ActiveModeState(LgFsm parent) : base(parent)
        {
            mainFsm = (SwHudPowerButtonFsm)parent;
        }
        
        /// <summary>
        /// Active mode has no timer; it stays until the active image is clicked.
        /// </summary>
        public override void DoUpdate()
        {

        }
    	
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            LgInputManager.onlyInstance.AddListener(this);

            // Unlike ready, active mode keeps the frame visible next to the active image.
            mainFsm.btn_activeImage.setEnabled(true);
            if (mainFsm.btn_frameImage != null)
            {
                mainFsm.btn_frameImage.setEnabled(true);
            }
            mainFsm.btn_stdImage.setEnabled(false);
            mainFsm.btn_fillImage.setEnabled(false);
            
            mainFsm.btn_Container.setEnabled(true);
        }
        
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
            LgInputManager.onlyInstance.RemoveListener(this);
        }
    	
        public override bool iGUIClickEvent(iGUIElement caller)
        {
            bool consumed = false;

            // A click on the lit image fires another soul bomb at the same soul cost, then returns
            // to ready or disabled depending on affordability after that bomb.
            if (caller.name.Contains(mainFsm.btn_activeImage.name))
            {
                SwLevelSceneFsm.TriggerSoulBomb(mainFsm.powerCostInSouls);

                if (((SwGameUtils.LevelEventsInfo.currentSouls >= mainFsm.powerCostInSouls) ||
                    (SwLevelSceneFsm.onlyInstance.soulVoidActive == true))
                    && (SwNecroFsm.HasEnoughMana(mainFsm.powerCostInMana) == true))
                {
                    mainFsm.SwapState(mainFsm.readyState);
                }
                else
                {
                    mainFsm.SwapState(mainFsm.disabledState);
                }

                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX);
            }

            return consumed;
        }
    }
}

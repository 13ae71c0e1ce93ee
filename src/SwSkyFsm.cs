//***************************************************************************************************************************
//*                                         SwSkyFsm
//*
//*	The Fsm
//*		 \DefaultState -- Places the moon, checks to see if power activated
//*		  PowerActivatedState -- Shows the red sky and fades it out.
//* 
//*
//***************************************************************************************************************************
using UnityEngine;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;

public class SwSkyFsm : LgFsm
{
    const float START_X = -240;
    const float END_X = 240;
    const float START_Y = 80;
    const float ARC_MAX_Y = 80; // Add this to move the max up;
    const int SNAP_TO_RATE = 40; // Higher makes it slower to reach end of arc, but it will still get there.
    const float START_Z = 505;
    public static SwSkyFsm onlyInstance;
    

    private DefaultState defaultState;
    private PowerActivatedState powerActivatedState;

    private bool showRedSky;
    private float positionInArc;
    private GameObject moon;

    private MeshRenderer autumnSkyRenderer;
        
    public SwSkyFsm()
        : base("SwSkyFsm")
    {
        // The constructor registers the static instance, so the Fsm must be built before
        // TriggerRedSky is called.
        onlyInstance = this;

        powerActivatedState = new PowerActivatedState(this);
        defaultState = new DefaultState(this);
    }

    /// <summary>
    /// Called When Fsm Starts Running States
    /// </summary>
    public override void Start()
    {
        LgFsmManager.onlyInstance.AddListener(this);

        autumnSkyRenderer = FindGameObject("AutumnSky").GetComponent<MeshRenderer>();
        moon = FindGameObject("Moon");

        // The moon starts each run at the left end of its arc, matching positionInArc 0.
        moon.transform.position = new Vector3(START_X, START_Y, START_Z);

        showRedSky = false;

        positionInArc = 0;

        SwapState(defaultState);
    }

    /// <summary>
    /// Called When Fsm Stops All States
    /// </summary>
    public override void Stop()
    {
        base.Stop();
    }

    public override void Destroy()
    {
        onlyInstance = null;
        base.Destroy();
    }

    public static void TriggerRedSky()
    {
        // Set a flag. On Default Display the red sky by :
        // If PowerActivatedState is inactive. Set it active. Display red sky.

        // Incase default state is not active
        onlyInstance.showRedSky = true;
    }
    private void UpdateMoonPosition()
    {
        // Default updates but,
        // Place the moon
        // Check the spawn wave total versus spawned enemies
        // to set it's x.
        // Use y as a lerp ease in quad function for the arc.
        // 1 cycle up and down.
        float percentage = SwEnemySpawnerFsm.PercentageSpawned();
        // Only moves forward; if the spawned percentage drops, the moon stays where it is.
        if (percentage > positionInArc)
        {
            // Moves a fortieth of the way toward the spawned percentage each frame, so the moon
            // eases in and never passes it. From 0 toward 0.5: 0.0125, then about 0.0247.
            positionInArc = ((positionInArc * 39) + percentage) / SNAP_TO_RATE;

            Vector3 temp;
            temp = new Vector3();

            temp.x = LgMath.InterpOnType(InterpType.Lerp, START_X, END_X, positionInArc, true);
            // Y is driven by twice the arc position without clamping, so the ease rises for the
            // first half of the wave; how it behaves past 1 depends on LgMath.InterpOnType.
            temp.y = LgMath.InterpOnType(InterpType.EaseOutQuad, START_Y, START_Y + (ARC_MAX_Y * 2), positionInArc * 2f, false);
            temp.z = START_Z;

            moon.transform.position = temp;
        }
    }
    //***************************************************************************************************************************
    //*
    //*  DefaultState : LgFsmState
    //*
    //***************************************************************************************************************************
    public class DefaultState : LgFsmState
    {
        protected SwSkyFsm mainFsm;
        public DefaultState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwSkyFsm)parent;
        }

        public override void DoUpdate()
        {
            // Update Moon.
            mainFsm.UpdateMoonPosition();

            // See if we are supposed to red sky.
            if (mainFsm.showRedSky)
            {
                // Clear before swapping so one trigger gives exactly one red sky.
                mainFsm.showRedSky = false;
                mainFsm.SwapState(mainFsm.powerActivatedState);
            }
        }
        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
        }
        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
        }
    }
    //***************************************************************************************************************************
    //*
    //*  PowerActivatedState : LgFsmState
    //*
    //***************************************************************************************************************************
    public class PowerActivatedState : LgFsmState
    {
        private float fadeTime;
        protected SwSkyFsm mainFsm;
        public PowerActivatedState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwSkyFsm)parent;
        }

        public override void DoUpdate()
        {
            // Update Moon.
            mainFsm.UpdateMoonPosition();

            // Fade out the red sky.
            mainFsm.autumnSkyRenderer.material.color = new Color(1, 1, 1, LgMath.InterpOnType(InterpType.EaseInQuint, 1, 0, GetDeltaTimeSinceLastState() / fadeTime, true));

            if (GetDeltaTimeSinceLastState() > fadeTime)
                mainFsm.SwapState(mainFsm.defaultState);
        }
        public override void EnterState()
        {
            // The red sky lasts 30 seconds with the soul harvest gift, 10 otherwise.
            if (SwGameInstance.player.CurrentGift != SwPrizeWheelSceneFsm.GiftType.GIFT_SOUL_HARVEST)
            {
                fadeTime = 10;
            }
            else
            {
                fadeTime = 30;
            }
            // The sky renderer is shown only while this state is active; ExitState hides it again.
            mainFsm.autumnSkyRenderer.enabled = true;
        }
        public override void ExitState()
        {
            mainFsm.autumnSkyRenderer.enabled = false;
        }
    }
}

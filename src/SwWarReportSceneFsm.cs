/*
 * Runs the end-of-level war report as a chain of states. The calc state works out the gold reward
 * and pays it. Each display state then reveals one part of the report and moves on after a short
 * wait or a tap on the foreground image. The order is calc, kills, souls, wall bonus, spell bonus,
 * special bonus, total, wall repair, and then either the necro alert popup or idle, where the Next
 * button loads the campaign menu. All states read and write the parent's shared fields: the GUI
 * elements looked up in Start, the reward figures set by the calc state, and the quick-through and
 * necro-alert flags.
 */
using System;
using UnityEngine;

using iGUI;
using EvbeNia;
using EvbeNia.UI;
using EvbeNia.FsmManagement;


public class SwWarReportSceneFsm : LgFsm
{
	/// <summary>
	/// Time a reveal state waits before moving on by itself, compared against the value
	/// GetDeltaTimeSinceLastState returns.
	/// </summary>
	private const float WR_TICK_DURATION = 1f;
	/// <summary>
	/// Length of the total's count-up; the fraction deltaTime / 5 drives the interpolation, so at
	/// 2.5 the counter is half way through its curve.
	/// </summary>
	private const float WR_TOTAL_COUNT_UP_TIME = 5f;

	/// <summary>
	/// One instance of each state is built in the constructor and reused; transitions pass these
	/// references to SwapState.
	/// </summary>
	private WarReportCalcState calcState;
	private WarReportIdleState idleState;
    private WarReportKillsCountState killsState;
	private WarReportSoulCountState soulsState;
	private WarReportBonusesWallState wallBonusState;
	private WarReportBonusesSpellsState spellBonusState;
	private WarReportBonusesSpecialState specialBonusState;
	private WarReportTotalState totalState;
    private WarReportWallRepairState wallRepairState;
	private WarReportNecroAlertState necroPopState;

	//State InformationControls
	private iGUIContainer killContainer;
	/// <summary>
	/// Filled in Start by element name; the states only enable them or set their text, so Start
	/// must run before any state touches them.
	/// </summary>
	private iGUIContainer soulContainer;
	private iGUIContainer casualtiesContainer;
	private iGUIContainer giantContainer;
	private iGUIContainer necroContainer;
	private iGUIContainer archerContainer;

	private iGUIContainer wallContainer;
	private iGUIContainer buttonContainer;
	private iGUIContainer totalContainer;

	private iGUIImage lblCasualties;
	private iGUIImage lblKills;
	private iGUIImage lblSouls;

	private iGUILabel lblBonuses;
	private iGUILabel lblWallhealth;
	private iGUILabel lblWallhealthInfo;
	private iGUIContainer WallhealthContainer;
	private iGUILabel lblNospells;
	private iGUILabel lblNospellsInfo;
	private iGUIContainer NospellsContainer;
	private iGUILabel lblNospecials;
	private iGUILabel lblNospecialsInfo;
	private iGUIContainer NospecialsContainer;

	private iGUIButton btnNext;

	//Calculations
	private int wrKillsReward;
	/// <summary>
	/// Reward parts are computed once in the calc state; the display states only print them, and
	/// wrTotalReward is their sum.
	/// </summary>
	private int wrSoulsReward;
	private int wrWallReward;
	private int wrSpelluseReward;
	private int wrSpecialuseReward;
	private int wrTotalReward;
	/// <summary>
	/// Wall health at calc time, cast to int before storing, used as the starting figure in the
	/// wall repair state.
	/// </summary>
	private float wrStartDisplayWallHealth;


    /// <summary>
    /// Set by a tap on the foreground image; while true, every timed state moves on at its first
    /// DoUpdate, so one tap skips ahead to the total. The total state clears it so its count-up
    /// plays unless tapped again.
    /// </summary>
    private bool quickThroughActive;
	/// <summary>
	/// Cleared in Start and set by the calc state when the necro was killed; the wall repair state
	/// reads it to choose between the necro popup and idle.
	/// </summary>
	private bool necroDownAlertActive;

    private String warReportBGM;

    private String buttonPressSFX;

	/// <summary>
	/// Passes the scene name to the base FSM and builds every state up front, each holding this
	/// object as its parent.
	/// </summary>
	public SwWarReportSceneFsm() : base("SWWarReportScene")
	{
		// Register New States
		idleState = new WarReportIdleState(this);
		calcState = new WarReportCalcState(this);
        killsState = new WarReportKillsCountState(this);
		soulsState = new WarReportSoulCountState(this);

		wallBonusState = new WarReportBonusesWallState(this);
		spellBonusState = new WarReportBonusesSpellsState(this);
		specialBonusState = new WarReportBonusesSpecialState(this);

		totalState = new WarReportTotalState(this);
        wallRepairState = new WarReportWallRepairState(this);

		necroPopState = new WarReportNecroAlertState (this);

        warReportBGM = "WarReportMusic";

        buttonPressSFX = "ButtonPress";
	}

	// FSM API
	public override void Start()
    {
		base.Start();

		// The GUI manager is initialised before any element lookup; the lookups use element names
		// from the scene.
		LgiGUIManager.Init (false);
		killContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_Kills");
		soulContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_Souls");
		giantContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Giant");
		necroContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_Necro");
		archerContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_Zombies");
		wallContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_Wall");
		buttonContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_NextButton");
		totalContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_bottomleft");

		lblKills = LgiGUIManager.GetElement<iGUIImage> ("img_LabelKills");
		lblSouls = LgiGUIManager.GetElement<iGUIImage> ("img_LabelSouls");
		lblCasualties = LgiGUIManager.GetElement<iGUIImage> ("img_LabelCasualties");

		lblBonuses = LgiGUIManager.GetElement<iGUILabel> ("lbl_Bonuses");
		lblWallhealth = LgiGUIManager.GetElement<iGUILabel> ("lbl_Wallhealth");
		lblWallhealthInfo = LgiGUIManager.GetElement<iGUILabel> ("lbl_valueWallhealth");
		WallhealthContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_wallhealth");
		lblNospells = LgiGUIManager.GetElement<iGUILabel> ("lbl_Nospells");
		lblNospellsInfo = LgiGUIManager.GetElement<iGUILabel> ("lbl_valueNospells");
		NospellsContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_nospells");
		lblNospecials = LgiGUIManager.GetElement<iGUILabel> ("lbl_Nospecials");
		lblNospecialsInfo = LgiGUIManager.GetElement<iGUILabel> ("lbl_valueNospecials");
		NospecialsContainer = LgiGUIManager.GetElement<iGUIContainer> ("ctn_nospecials");

		btnNext = LgiGUIManager.GetElement<iGUIButton> ("btn_WRNext");

        SwGameUtils.UpdateKillCreditForDiff ();

        LgDynamicMusicHelper.ApplySettings(this.warReportBGM);

        this.necroDownAlertActive = false;

        // Hides the loading indicator; the idle state shows it again just before loading the next
        // scene.
        LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);

		// The calc state is entered last, after every field above is set, because the chain of
		// states it starts dereferences those elements.
		SwapState(this.calcState);
    }

	public override void Stop()
    {
		base.Stop();
	}
	public override void Destroy()
    {
		base.Destroy();
	}

	private class WarReportCalcState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;

		public WarReportCalcState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}

		public override void EnterState()
		{
			// The level is advanced first, so SetSpecialLevelUpdates, the special-use bonus check
			// and the highest-level check all see the new level.
			SwGameInstance.player.CurrentLevel++;

			// The necro flag is read before the level info is committed to the player save.
			if(SwGameUtils.LevelEventsInfo.necroKilled)
			{
				mainFsm.necroDownAlertActive = true;
			}

			SwGameUtils.LevelEventsInfo.CommitLevelInfoToPlayerSave();

			this.SetSpecialLevelUpdates();

            // If health has a fraction the cast drops it, so 73.6 is stored as 73.
            mainFsm.wrStartDisplayWallHealth = (int)SwGameUtils.LevelEventsInfo.health;
			mainFsm.wrKillsReward = SwGameUtils.LevelEventsInfo.killCreditTotal;
			// Each captured soul is worth 100 gold: 3 souls give 300.
			mainFsm.wrSoulsReward = SwGameUtils.LevelEventsInfo.numSoulCaps * 100;

			// The wall bonus is 10% of kill credit, only when health is strictly above three
			// quarters of max; with max 100, health 76 earns it and 75 does not. The cast
			// truncates: credit 1005 gives (int)100.5 = 100.
			if(SwGameUtils.LevelEventsInfo.health > SwGameUtils.LevelEventsInfo.maxHealth * 0.75f)
			{
				mainFsm.wrWallReward = (int)(SwGameUtils.LevelEventsInfo.killCreditTotal * 0.1f);
			}
			else
			{
				mainFsm.wrWallReward = 0;
			}

			 // The spell bonus is 15% of kill credit and needs the necro tower available and no
			 // spell used in the level; credit 1000 gives 150.
			 if(SwGameInstance.player.necrotowerAvailable && !SwGameUtils.LevelEventsInfo.anySpellUsed)
			{
				mainFsm.wrSpelluseReward = (int)(SwGameUtils.LevelEventsInfo.killCreditTotal * 0.15f);
			}
			else
			{
				mainFsm.wrSpelluseReward = 0;
			}

			// The special bonus is 10% of kill credit and needs the incremented level to be at
			// least 16 and no special used.
			if(SwGameInstance.player.CurrentLevel >= 16 && !SwGameUtils.LevelEventsInfo.anySpecialUsed)
			{
				mainFsm.wrSpecialuseReward = (int)(SwGameUtils.LevelEventsInfo.killCreditTotal * 0.1f); 
			}
			else
			{
				mainFsm.wrSpecialuseReward = 0;
			}

			// Worked example: credit 1000, 3 souls, health 80 of 100, tower available with no
			// spells, and level 16 with no specials give 1000 + 300 + 100 + 150 + 100 = 1650.
			mainFsm.wrTotalReward = mainFsm.wrKillsReward + mainFsm.wrSoulsReward + mainFsm.wrWallReward + mainFsm.wrSpelluseReward + mainFsm.wrSpecialuseReward;

            // Gold is added here once, before the display begins; none of the display states touch
            // currency, so skipping through the report doesn't change what the player gets.
            SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Gold, mainFsm.wrTotalReward, false);

            SwGameInstance.SavePlayer();

            // Only a level above the stored best updates the setting and sends the ReachedNewLevel
            // event; reaching an equal or lower level sends nothing.
            if(SwGameInstance.player.CurrentLevel > SwGameInstance.settings.HighestLevelReached)
            {
                SwGameInstance.settings.HighestLevelReached = SwGameInstance.player.CurrentLevel;
                SwPersistentFsm.TrackGameEvent("ReachedNewLevel", null);
            }

            // All the work is done inside EnterState, so the calc state hands over to the kills
            // display at once.
            SwapState (mainFsm.killsState);            
		}

		public override void ExitState()
		{
			base.ExitState ();
		}

		public override void DoUpdate()
		{
			base.DoUpdate ();
		}

		/// <summary>
		/// Runs after the increment, so the cases match the level just reached: reaching 10 sets
		/// the archer count to 5 and reaching 15 sets the wizard flag. Other levels change nothing.
		/// </summary>
		private void SetSpecialLevelUpdates()
		{
			switch(SwGameInstance.player.CurrentLevel)
			{
				case 10:
                    SwGameInstance.player.Archers = 5;
					break;
				case 15:
				    SwGameInstance.player.Wizard = true;
					break;
			}
		}

		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;

			if (caller.name.Contains("img_Foreground"))
			{
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				mainFsm.quickThroughActive = true;
				wasClicked = true;
			}

			return wasClicked;
		}
	}

	private class WarReportKillsCountState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;

		private float deltaTime = 0;
		iGUILabel lblKillCount;
		iGUILabel lblKillCountGold;

		public WarReportKillsCountState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}

		public override void EnterState()
		{
			// Registration pairs with RemoveListener in ExitState, so this state gets click
			// callbacks only while it is current.
			LgiGUIManager.onlyInstance.AddListener (this);

			deltaTime = 0;

			base.EnterState ();

			// Labels are looked up by name on each entry and filled with the kill count and its
			// gold value.
			lblKillCount = LgiGUIManager.GetElement<iGUILabel>("lbl_KillCount");
			lblKillCountGold = LgiGUIManager.GetElement<iGUILabel>("lbl_valueKillCount");

            lblKillCount.label.text = SwGameUtils.LevelEventsInfo.numKills.ToString();
            lblKillCountGold.label.text = mainFsm.wrKillsReward.ToString();

			mainFsm.killContainer.setEnabled(true);
			mainFsm.lblKills.setEnabled(true);
		}

		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener (this);

			base.ExitState();
		}

		public override void DoUpdate()
		{
			// Time since this state was entered, compared with the one-tick wait; if quick-through
			// is already set, the swap happens on the first update.
			deltaTime = GetDeltaTimeSinceLastState();

			if(mainFsm.quickThroughActive || deltaTime > WR_TICK_DURATION)
			{
				SwapState(mainFsm.soulsState);
			}
		}

		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;

			// A tap swaps at once and turns on quick-through, so each later timed state passes
			// through on its first update.
			if (caller.name.Contains("img_Foreground"))
			{
				SwapState (mainFsm.soulsState);
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				mainFsm.quickThroughActive = true;
				wasClicked = true;
			}

			return wasClicked;
		}
	}

	private class WarReportSoulCountState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;

		private float deltaTime = 0;
		iGUILabel lblSoulCount;
		iGUILabel lblSoulCountGold;

		public WarReportSoulCountState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}

		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener (this);
			
			deltaTime = 0;
			
			base.EnterState ();
			
			lblSoulCount = LgiGUIManager.GetElement<iGUILabel>("lbl_SoulCount");
			lblSoulCountGold = LgiGUIManager.GetElement<iGUILabel>("lbl_valueSoulCount");
			
			// Shows the captured soul count beside its gold value, which is the count times 100.
			lblSoulCount.label.text = SwGameUtils.LevelEventsInfo.numSoulCaps.ToString();
			lblSoulCountGold.label.text = mainFsm.wrSoulsReward.ToString();

			mainFsm.soulContainer.setEnabled(true);
			mainFsm.lblSouls.setEnabled(true);
		}
	
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener (this);
			
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			deltaTime = GetDeltaTimeSinceLastState();

			// Same timing rule as the kills state, leading to the wall bonus.
			if(mainFsm.quickThroughActive || deltaTime > WR_TICK_DURATION)
			{
				SwapState(mainFsm.wallBonusState);
			}
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains("img_Foreground"))
			{
				SwapState (mainFsm.wallBonusState);
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				mainFsm.quickThroughActive = true;
				wasClicked = true;
			}
			
			return wasClicked;
		}
	}

	private class WarReportBonusesWallState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;
		private float deltaTime = 0;
		
		public WarReportBonusesWallState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener (this);
			
			deltaTime = 0;
			
			base.EnterState ();

			mainFsm.lblBonuses.setEnabled(true);
			// Shows the wall bonus, which is 0 when the wall ended at or below three quarters of
			// max health.
			mainFsm.lblWallhealthInfo.label.text = mainFsm.wrWallReward.ToString();
			mainFsm.lblWallhealth.setEnabled(true);
			mainFsm.WallhealthContainer.setEnabled(true);
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener (this);
			
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			deltaTime = GetDeltaTimeSinceLastState();
			
			if(mainFsm.quickThroughActive || deltaTime > WR_TICK_DURATION)
			{
				SwapState(mainFsm.spellBonusState);
			}
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains("img_Foreground"))
			{
				SwapState (mainFsm.spellBonusState);
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				mainFsm.quickThroughActive = true;
				wasClicked = true;
			}
			
			return wasClicked;
		}
	}

	private class WarReportBonusesSpellsState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;
		private float deltaTime = 0;
		
		public WarReportBonusesSpellsState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener (this);
			
			deltaTime = 0;
			
			base.EnterState ();
			
			// Shows the spell bonus, which is 0 if a spell was used or the necro tower is
			// unavailable.
			mainFsm.lblNospellsInfo.label.text = mainFsm.wrSpelluseReward.ToString();
			mainFsm.lblNospells.setEnabled(true);
			mainFsm.NospellsContainer.setEnabled(true);
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener (this);
			
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			deltaTime = GetDeltaTimeSinceLastState();
			
			if(mainFsm.quickThroughActive || deltaTime > WR_TICK_DURATION)
			{
				SwapState(mainFsm.specialBonusState);
			}
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains("img_Foreground"))
			{
				SwapState (mainFsm.specialBonusState);
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				mainFsm.quickThroughActive = true;
				wasClicked = true;
			}
			
			return wasClicked;
		}
	}

	private class WarReportBonusesSpecialState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;
		private float deltaTime = 0;
		
		public WarReportBonusesSpecialState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener (this);
			
			deltaTime = 0;
			
			base.EnterState ();
			// Shows the special bonus, which is 0 below level 16 or after any special was used.
			mainFsm.lblNospecialsInfo.label.text = mainFsm.wrSpecialuseReward.ToString();
			mainFsm.lblNospecials.setEnabled(true);
			mainFsm.NospecialsContainer.setEnabled(true);
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener (this);
			
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			deltaTime = GetDeltaTimeSinceLastState();
			
			if(mainFsm.quickThroughActive || deltaTime > WR_TICK_DURATION)
			{
				SwapState(mainFsm.totalState);
			}
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains("img_Foreground"))
			{
				SwapState (mainFsm.totalState);
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				mainFsm.quickThroughActive = true;
				wasClicked = true;
			}
			
			return wasClicked;
		}
	}

	private class WarReportTotalState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;
		private float deltaTime = 0;

		iGUILabel lblWallInfo;
		iGUILabel lblTotal;
		iGUILabel lblZombiesDead;
		iGUILabel lblNecroDead;
		iGUILabel lblGiantDead;

		public WarReportTotalState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener (this);

			// Clearing quick-through makes the count-up play in full even after earlier taps; only
			// a tap in this state skips it.
			mainFsm.quickThroughActive = false;
			
			deltaTime = 0;
			
			base.EnterState ();

			lblWallInfo = LgiGUIManager.GetElement<iGUILabel>("lbl_wall");
			lblTotal= LgiGUIManager.GetElement<iGUILabel>("lbl_valueTotal");

            // Shows health over max health as they stand after the level, before the repair state
            // changes the label.
            String wallHealthData = SwGameUtils.LevelEventsInfo.health.ToString() + "/" + SwGameUtils.LevelEventsInfo.maxHealth.ToString();
            
            lblWallInfo.label.text = wallHealthData;

            // Each casualty row is shown only when that enemy type took part; the zombie count
            // goes in element ctn_Zombies, held in archerContainer.
            if(SwGameUtils.LevelEventsInfo.startingZombies > 0)
			{
				lblZombiesDead = LgiGUIManager.GetElement<iGUILabel>("lbl_casualtyZombies");
				String zombieData = "x" + SwGameUtils.LevelEventsInfo.zombiesKilled.ToString();
				lblZombiesDead.label.text = zombieData;
				mainFsm.archerContainer.setEnabled(true);
			}

            if(SwGameUtils.LevelEventsInfo.necroPresent)
			{
				lblNecroDead = LgiGUIManager.GetElement<iGUILabel>("lbl_casualtyNecro");
				String necroData;
                if(SwGameUtils.LevelEventsInfo.necroKilled)
				{
					necroData = "Dead";
				}
				else
				{
					necroData = "Alive";
				}
				lblNecroDead.label.text = necroData;
				mainFsm.necroContainer.setEnabled(true);
			}

            if(SwGameUtils.LevelEventsInfo.giantPresent)
			{
				lblGiantDead = LgiGUIManager.GetElement<iGUILabel>("lbl_casualtyGiant");
				String giantData = "Alive";
				lblGiantDead.label.text = giantData;
				mainFsm.giantContainer.setEnabled(true);
			}
			
			mainFsm.lblCasualties.setEnabled(true);
			mainFsm.wallContainer.setEnabled(true);

			// The total starts at 0 and DoUpdate counts it up.
			lblTotal.label.text = 0.ToString();
			mainFsm.totalContainer.setEnabled(true);
		}
		
		public override void ExitState()
		{
			// Writing the final figure on exit means a skipped or rounded count-up still ends on
			// the exact total.
			lblTotal.label.text = mainFsm.wrTotalReward.ToString();
			LgiGUIManager.onlyInstance.RemoveListener (this);
			
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			deltaTime = GetDeltaTimeSinceLastState();
			// Interpolates from 0 to the total with fraction deltaTime / 5 on the Sinerp curve and
			// rounds up; at deltaTime 2.5 the fraction passed is 0.5.
			lblTotal.label.text = Mathf.CeilToInt(LgMath.InterpOnType(InterpType.Sinerp, 0f, (float)mainFsm.wrTotalReward, deltaTime / WR_TOTAL_COUNT_UP_TIME, true)).ToString();
			
			// Waits the full count-up time rather than the one-tick wait.
			if(mainFsm.quickThroughActive || deltaTime > WR_TOTAL_COUNT_UP_TIME)
			{
				SwapState(mainFsm.wallRepairState );
			}
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains("img_Foreground"))
			{
				SwapState (mainFsm.wallRepairState );
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				mainFsm.quickThroughActive = true;
				wasClicked = true;
			}
			
			return wasClicked;
		}
	}

	private class WarReportWallRepairState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;
		private float deltaTime = 0;
		private int startWallHP;
		private int finalWallHP;
		iGUILabel lblWallInfo;
		iGUILabel lblTotal;
		string wallData;
		
		public WarReportWallRepairState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener (this);
			
			deltaTime = 0;
			
			lblWallInfo = LgiGUIManager.GetElement<iGUILabel>("lbl_wall");
			
			// Starts from the truncated health saved by the calc state and ends at max health;
			// only these two values are shown, with no steps between them.
			startWallHP = (int)mainFsm.wrStartDisplayWallHealth;
            finalWallHP = (int)SwGameUtils.LevelEventsInfo.maxHealth;
			wallData = startWallHP.ToString() + "/" + SwGameUtils.LevelEventsInfo.maxHealth.ToString();
			lblWallInfo.label.text = wallData;

			base.EnterState ();
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener (this);
			
			// On exit the label jumps to the repaired value, max over max.
			wallData = finalWallHP.ToString() + "/" + SwGameUtils.LevelEventsInfo.maxHealth.ToString();
			lblWallInfo.label.text = wallData;
			
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			deltaTime = GetDeltaTimeSinceLastState();
			
			// After the repair display the flow splits: it goes to the necro popup if the necro
			// was killed, and otherwise straight to idle.
			if(mainFsm.quickThroughActive || deltaTime > WR_TICK_DURATION)
			{
				if(!mainFsm.necroDownAlertActive)
				{
					SwapState(mainFsm.idleState);
				}
				else
				{
					SwapState(mainFsm.necroPopState);
				}
			}
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains("img_Foreground"))
			{
				// A tap here takes the same branch but does not set quick-through.
				if(!mainFsm.necroDownAlertActive)
				{
					SwapState(mainFsm.idleState);
				}
				else
				{
					SwapState(mainFsm.necroPopState);
				}
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
				wasClicked = true;
			}
			
			return wasClicked;
		}
	}


	private class WarReportIdleState : LgFsmState
	{
		private SwWarReportSceneFsm mainFsm;

		public WarReportIdleState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwWarReportSceneFsm) parent;
		}

		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener (this);
			base.EnterState();

			// The Next button container is enabled only now.
			mainFsm.buttonContainer.setEnabled(true);
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener (this);
			base.ExitState();
		}
		
		public override void DoUpdate()
		{
			base.DoUpdate();
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains("btn_WRNext"))
			{
                LgAudioManager.PlaySfx(mainFsm.buttonPressSFX, 0f);
				// Copies the pressed background into the normal style so the button looks held
				// while the next scene loads.
				mainFsm.btnNext.style.normal.background = mainFsm.btnNext.style.active.background;
                // Shows the loading indicator that Start hid, then loads the campaign menu.
                LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
				LgCore.LoadLevel("CampaignMenuScene");
                LgAudioManager.PlaySfx("ButtonPress", 0f);

				wasClicked = true;
			}
			
			return wasClicked;
		}
	}

	private class WarReportNecroAlertState : SwInfoPopupState
	{
        private SwWarReportSceneFsm mainFsm;
		
		public WarReportNecroAlertState (LgFsm parent) : base (parent)
		{
            mainFsm = (SwWarReportSceneFsm) parent;   

            this.canBeToggledOff = true;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();

			// Enables the Next button container behind the popup, as the idle state does.
			mainFsm.buttonContainer.setEnabled(true);
		}

        protected override void ShowPopup()
        {
        	// The popup title and body come from the string table, and the casualties label image
        	// is passed as the picture.
        	CreatePopup(SwGameStrings.GetString("PopupAlertNecroTitle", new object[0]), SwGameStrings.GetString("PopupAlertNecroBody", new object[0]), mainFsm.lblCasualties.image);
        }

		public override void ExitState ()
		{
			base.ExitState ();
		}
		
		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}
		
		/// <summary>
		/// Only the popup's okay button is handled; it leads to HandleOkClick.
		/// </summary>
		public override bool iGUIClickEvent (iGUIElement caller)
		{
			bool wasClicked = false;
			
			if (caller.name.Contains ("btn_Okay")) {
				LgAudioManager.PlaySfx ("ButtonPress", 0f);
                this.HandleOkClick();
				wasClicked = true;
			}
			
			return wasClicked;
		}

        /// <summary>
        /// Both confirming and skipping the popup end in the idle state.
        /// </summary>
        protected override void HandleOkClick()
        {
			SwapState(mainFsm.idleState);
        }

        protected override void SkipPopup()
        {
            SwapState(mainFsm.idleState);
        }
    }
}

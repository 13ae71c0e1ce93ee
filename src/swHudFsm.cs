/*
 * Runs the in-level HUD as a state machine. Start looks up iGUI elements by name, sizes the health
 * bar from the wall upgrade level, and creates one SwHudPowerButtonFsm for each unlocked power,
 * necro spell and usable gift, then swaps into GameplayState. The static methods reach the HUD
 * through onlyInstance, which the constructor sets and Destroy clears, so they need a live
 * instance that has run Start. Other code finds buttons by name in powerButtonList, while
 * GameplayState advances the red/white flash of the soul count label each frame.
 */
#define ENABLE_ASSERTS

using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using UnityEngine;

using System;
using System.Collections.Generic;

using static SwGlobals;

	public class SwHudFsm : LgFsm
	{
		/// <summary>
		/// Assigned in the constructor and set to null in Destroy; every static member dereferences
		/// it, so calling one with no live HUD throws, and building a second HUD replaces the
		/// reference.
		/// </summary>
		public static SwHudFsm onlyInstance;

		GameplayState gameplayState;

		// Health...
		iGUIImage healthbarBackground;
		/// <summary>
		/// Drawn as a fraction of the bar, from 0 at full health to 1 at zero health, by
		/// UpdateHealthIndicator.
		/// </summary>
		iGUIImage healthIndicator;	// this image is offset from the red bar on the UI, it gets larger as health drops
		iGUIContainer healthBar; // this is the parent container, used to calc positions for popup damage indicators

		// Souls...
		iGUIContainer soulInfoContainer;

		// Necro...
		iGUIContainer necroInfoContainer;
		iGUIProgressBar necroHealthIndicator;	
		iGUIProgressBar necroManaIndicator;	

		// Soul bar...
		iGUILabel soulCountLabel;

		// Power Buttons...
		// Power Button containers
		iGUIContainer reaperPowerContainer;
		iGUIContainer pukePowerContainer;
		iGUIContainer skelcrewPowerContainer;
		iGUIContainer soulbombPowerContainer;
		iGUIContainer soulstormPowerContainer;

		// Power Icon Available button images
		iGUIImage btn_reaperPowerAvail;
		iGUIImage btn_pukePowerAvail;
		iGUIImage btn_skelcrewPowerAvail;
		iGUIImage btn_soulbombPowerAvail;
		iGUIImage btn_soulstormPowerAvail;

		// Base Frame Images
		iGUIImage btn_reaperPowerFrame;
		iGUIImage btn_pukePowerFrame;
		iGUIImage btn_skelcrewPowerFrame;
		iGUIImage btn_soulbombPowerFrame;
		iGUIImage btn_soulstormPowerFrame;

		// Background Disabled Images
		iGUIImage btn_reaperPowerDisabled;
		iGUIImage btn_pukePowerDisabled;
		iGUIImage btn_skelcrewPowerDisabled;
		iGUIImage btn_soulbombPowerDisabled;
		iGUIImage btn_soulstormPowerDisabled;

		// Power Fill / Recharge Images
		iGUIImage btn_reaperPowerFill;
		iGUIImage btn_pukePowerFill;
		iGUIImage btn_skelcrewPowerFill;
		iGUIImage btn_soulbombPowerFill;
		iGUIImage btn_soulstormPowerFill;

		/// <summary>
		/// Index i shows the meter at i + 1 shards; AddSoulShard enables one entry at most and
		/// disables the rest.
		/// </summary>
		iGUIImage[] soulMeterFill;	// 3 levels

		/// <summary>
		/// Counts down by frame delta time; UpdateSoulFlashTimer changes the label colour on the
		/// frame it would cross zero.
		/// </summary>
		float		soulFlashTimer; // only has meaning when soulFlashes is 1 - 6 ('Enough Souls' flash)
		/// <summary>
		/// Remaining colour changes in the current flash sequence; 0 means no sequence, and
		/// SoulMeterFlashRed starts one at 6.
		/// </summary>
		int			soulFlashes;

		const float	SOUL_FLASH_TIME = 0.15f;	// time for a single 'Enough Souls' flash

		// Titan Health...
		iGUIProgressBar titanHealthBar;


		// Gifts...
		iGUIImage GiftButton;

		// Alchemy spells...
		int soulShards;
		iGUIContainer spellbookContainer;

		/// <summary>
		/// Filled only in Start; lookups compare thisButtonName, so names passed by callers must
		/// match the strings given to the button constructors here.
		/// </summary>
		List<SwHudPowerButtonFsm>	powerButtonList; // Power Button Fsms


		/// <summary>
		/// Only builds the gameplay state; it is not entered until Start swaps to it, after the
		/// fields it reads have been assigned.
		/// </summary>
		public SwHudFsm() : base("SwHudFsm") 
		{
			onlyInstance = this;

			// Shard count begins at zero, so the first AddSoulShard call shows the first meter
			// segment.
			gameplayState = new GameplayState(this);

			soulShards = 0;
		}
		
		public override void Start()
		{
			LgFsmManager.onlyInstance.AddListener(this);


			// Grab iGUI Elements...

			// Health
			LgiGUIManager.GetElement<iGUIContainer>("ctn_Health").setEnabled(true);
			healthbarBackground = LgiGUIManager.GetElement<iGUIImage>("img_HealthBackground");
			healthIndicator = LgiGUIManager.GetElement<iGUIImage>("img_HealthIndicator");
			healthBar = LgiGUIManager.GetElement<iGUIContainer>("ctn_HealthBar");

			LgiGUIManager.GetElement<iGUIButton>("btn_Pause").setEnabled(true);

			// Souls
			soulInfoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Souls");
			soulCountLabel = LgiGUIManager.GetElement<iGUILabel>("lbl_SoulCount");

			// Necro Gauge
			necroInfoContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Necro");
			necroHealthIndicator = LgiGUIManager.GetElement<iGUIProgressBar>("pgb_NecroHealth", necroInfoContainer);
			necroManaIndicator = LgiGUIManager.GetElement<iGUIProgressBar>("pgb_NecroManaFill", necroInfoContainer);
			


			// Power Buttons
			reaperPowerContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Reaper");;
			pukePowerContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Puke");
			skelcrewPowerContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_SkelCrew");
			soulbombPowerContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Soulbomb");
			soulstormPowerContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_Soulstorm");

			// Available
			btn_reaperPowerAvail = LgiGUIManager.GetElement<iGUIImage>("img_PowerReaperAvail");
			btn_pukePowerAvail = LgiGUIManager.GetElement<iGUIImage>("img_PowerPukeAvail");
			btn_skelcrewPowerAvail = LgiGUIManager.GetElement<iGUIImage>("img_PowerSkelCrewAvail");
			btn_soulbombPowerAvail = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulbombAvail");
			btn_soulstormPowerAvail = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulstormAvail");

			// Frame
			btn_reaperPowerFrame = LgiGUIManager.GetElement<iGUIImage>("img_PowerReaperFrame");
			btn_pukePowerFrame = LgiGUIManager.GetElement<iGUIImage>("img_PowerPukeFrame");
			btn_skelcrewPowerFrame = LgiGUIManager.GetElement<iGUIImage>("img_PowerSkelCrewFrame");
			btn_soulbombPowerFrame = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulbombFrame");
			btn_soulstormPowerFrame = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulstormFrame");

			// Disabled
			btn_reaperPowerDisabled = LgiGUIManager.GetElement<iGUIImage>("img_PowerReaper");
			btn_pukePowerDisabled = LgiGUIManager.GetElement<iGUIImage>("img_PowerPuke");
			btn_skelcrewPowerDisabled = LgiGUIManager.GetElement<iGUIImage>("img_PowerSkelCrew");
			btn_soulbombPowerDisabled = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulbomb");
			btn_soulstormPowerDisabled = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulstorm");

			// Fill
			btn_reaperPowerFill = LgiGUIManager.GetElement<iGUIImage>("img_PowerReaperFill");
			btn_pukePowerFill = LgiGUIManager.GetElement<iGUIImage>("img_PowerPukeFill");
			btn_skelcrewPowerFill = LgiGUIManager.GetElement<iGUIImage>("img_PowerSkelCrewFill");
			btn_soulbombPowerFill = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulbombFill");
			btn_soulstormPowerFill = LgiGUIManager.GetElement<iGUIImage>("img_PowerSoulstormFill");

		

			// 'souls' meter fill levels
			soulMeterFill = new iGUIImage[3];
			soulMeterFill[0] = LgiGUIManager.GetElement<iGUIImage>("img_soulMeterFill1");
			soulMeterFill[1] = LgiGUIManager.GetElement<iGUIImage>("img_soulMeterFill2");
			soulMeterFill[2] = LgiGUIManager.GetElement<iGUIImage>("img_soulMeterFill3");

			// Gifts
			GiftButton = LgiGUIManager.GetElement<iGUIImage>("img_Gift");
			
			// Titan health bar
			titanHealthBar = LgiGUIManager.GetElement<iGUIProgressBar>("pgb_TitanHealth");
			// The titan bar is fetched on every level so UpdateTitanHealthBar always has a target,
			// but its container is shown only on level 60.
			if (SwGameInstance.player.CurrentLevel == 60)
			{
				LgiGUIManager.GetElement<iGUIContainer>("ctn_TitanHealth").enabled = true;
			}

			// Alchemy Spellbook
			switch (SwGameInstance.player.EquippedSpellbook)
			{
				case Spellbook.BookOfIce:
					spellbookContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfIce");
					break;
				case Spellbook.BookOfTheDead:
					spellbookContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfTheDead");
					break;
				case Spellbook.BookOfThunder:
					spellbookContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfThunder");
					break;
				case Spellbook.BookOfWind:
					spellbookContainer = LgiGUIManager.GetElement<iGUIContainer>("ctn_BookOfWind");
					break;

			}
			spellbookContainer.enabled = true;

			// Start damage indicator FSM
			SwHudDamageIndicatorFsm huddmgInd = new SwHudDamageIndicatorFsm();
			huddmgInd.Start();
			
			// Build Health Bar
			SetHealthbarBackgroundFromUpgradeLevel();

			// Create Powerbutton FSMs...
			powerButtonList = new List<SwHudPowerButtonFsm>();

			// ...reaper
			if ( SwGameInstance.player.soulpitAvailable )
			{
				// Arguments are the button name, its container, frame, disabled, available and
				// fill images, the power source, the cost and a final timing value; the reaper
				// costs 5 souls with 8f.
				SwHudPowerButtonFsm powReaper = new SwHudPowerButtonFsm("ReaperBtnFsm", reaperPowerContainer, btn_reaperPowerFrame, btn_reaperPowerDisabled, btn_reaperPowerAvail, btn_reaperPowerFill, PowerSource.Souls, 5, 8f);
				powerButtonList.Add( powReaper );
				powReaper.Start();
			}

			// ...puke
			if (SwGameInstance.player.boneyardAvailable && SwGameInstance.player.BoneyardPukeUnlocked && SwGameInstance.player.Archers > 0)
			{
				SwHudPowerButtonFsm powPuke = new SwHudPowerButtonFsm("PukeBtnFsm", pukePowerContainer, btn_pukePowerFrame, btn_pukePowerDisabled, btn_pukePowerAvail, btn_pukePowerFill, PowerSource.Souls, 5, 2.5f);
				powerButtonList.Add( powPuke );
				powPuke.Start();
			}
			

			// ...skel crew
			if (SwGameInstance.player.labAvailable && SwGameInstance.player.LabGhouglueLevel >= 1)
			{
				SwHudPowerButtonFsm powSkelCrew = new SwHudPowerButtonFsm("SkelCrewBtnFsm", skelcrewPowerContainer, btn_skelcrewPowerFrame, btn_skelcrewPowerDisabled, btn_skelcrewPowerAvail, btn_skelcrewPowerFill, PowerSource.Souls, 5, 7f);
				powerButtonList.Add( powSkelCrew );
				powSkelCrew.Start();
			}

			// ...soulbomb
			if (SwGameInstance.player.labAvailable && SwGameInstance.player.LabSoulbombLevel >= 1)
			{
				// The soulbomb cost is read once from SwGameUtils.curSoulBombSoulCost when the HUD
				// starts.
				SwHudPowerButtonFsm powSoulBomb = new SwHudPowerButtonFsm("SoulbombBtnFsm", soulbombPowerContainer, btn_soulbombPowerFrame, btn_soulbombPowerDisabled, btn_soulbombPowerAvail, btn_soulbombPowerFill, PowerSource.Souls, SwGameUtils.curSoulBombSoulCost, 2.5f);
				powerButtonList.Add( powSoulBomb );
				powSoulBomb.Start();
			}

			// ...soulstorm
			if (SwGameInstance.player.labAvailable && SwGameInstance.player.LabSoulstormUnlocked)
			{
				// PowerSource.None with cost 0, so soulstorm is not tied to souls or mana here.
				SwHudPowerButtonFsm powSoulStorm = new SwHudPowerButtonFsm("SoulstormBtnFsm", soulstormPowerContainer, btn_soulstormPowerFrame, btn_soulstormPowerDisabled, btn_soulstormPowerAvail, btn_soulstormPowerFill, PowerSource.None, 0, 2.5f);
				powerButtonList.Add( powSoulStorm );
				powSoulStorm.Start();
			}
			
			// Necro Spells
			if (SwGameInstance.player.necrotowerAvailable)
			{
				LgiGUIManager.GetElement<iGUIContainer>("ctn_Necro").enabled = true;

				// Bolt is 5f for every book; pushback and ultimate stay 0f unless a case below
				// matches, e.g. BookOfIce gives 8f and 5f.
				float pushbackGestation = 0f;
				float boltGestation = 5f;
				float ultimateGestation = 0f;
				switch (SwGameInstance.player.EquippedSpellbook)
				{
					case Spellbook.BookOfIce:
						pushbackGestation = 8f;
						ultimateGestation = 5f;
						break;
					case Spellbook.BookOfTheDead:
						pushbackGestation = 3f;
						ultimateGestation = 5f;
						break;
					case Spellbook.BookOfThunder:
						pushbackGestation = 2.5f;
						ultimateGestation = 2.5f;
						break;
					case Spellbook.BookOfWind:
						pushbackGestation = 2.5f;
						ultimateGestation = 3f;
						break;
				}

				SwHudPowerButtonFsm powPushback;
				SwHudPowerButtonFsm powBolt;
				SwHudPowerButtonFsm powUltimate;
				{
					var container = LgiGUIManager.GetElement<iGUIContainer>("ctn_SpellPushback", spellbookContainer);
					// Mana costs rise from 300 for pushback to 450 for bolt and 750 for ultimate.
					powPushback = new SwHudPowerButtonFsm("PushbackSpell", container, null, LgiGUIManager.GetElement<iGUIImage>("img_SpellUnavailable", container), LgiGUIManager.GetElement<iGUIImage>("img_SpellActive", container), LgiGUIManager.GetElement<iGUIImage>("img_SpellFillup", container), PowerSource.Mana, 300, pushbackGestation);
				}
				{
					var container = LgiGUIManager.GetElement<iGUIContainer>("ctn_SpellBolt", spellbookContainer);
					powBolt = new SwHudPowerButtonFsm("BoltSpell", container, null, LgiGUIManager.GetElement<iGUIImage>("img_SpellUnavailable", container), LgiGUIManager.GetElement<iGUIImage>("img_SpellActive", container), LgiGUIManager.GetElement<iGUIImage>("img_SpellFillup", container), PowerSource.Mana, 450, boltGestation);
				}
				{
					var container = LgiGUIManager.GetElement<iGUIContainer>("ctn_SpellUltimate", spellbookContainer);
					powUltimate = new SwHudPowerButtonFsm("UltimateSpell", container, null, LgiGUIManager.GetElement<iGUIImage>("img_SpellUnavailable", container), LgiGUIManager.GetElement<iGUIImage>("img_SpellActive", container), LgiGUIManager.GetElement<iGUIImage>("img_SpellFillup", container), PowerSource.Mana, 750, ultimateGestation);
				}

				// ...soulnecro
				powerButtonList.Add(powPushback);
				powerButtonList.Add(powBolt);
				powerButtonList.Add(powUltimate);

				powPushback.Start();
				powBolt.Start();
				powUltimate.Start();
			}
			

			// "NONE" marks that no gift button FSM should be built; each playable gift case below
			// replaces it with the button name.
			string giftButtonName = "NONE";

			LgiGUIManager.GetElement<iGUIContainer>("ctn_GiftButton").setEnabled(true);

			switch( SwGameInstance.player.CurrentGift )
			{
			case SwPrizeWheelSceneFsm.GiftType.GIFT_ARCHER_DAMAGE_ONE_HUNDRED:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_ARCHER_DMG_100");
				giftButtonName = "GiftDoubleArcherDamage";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_BLOOD_BATH:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_BLOOD_BATH");
				giftButtonName = "GiftSoulVoid";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_BOMB_ARROWS:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_BOMB_ARROWS");
				giftButtonName = "GiftBombArrows";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_DEMON_SHIELD_FIVE_HUNDRED:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_DEMON_SHIELD_1000");
				giftButtonName = "GiftDemonShield";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_DEMON_SPAWN:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_DEMON_SPAWN");
				giftButtonName = "GiftDemonSpawn";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_FLICK_EVERYTHING:
				GiftButton.image = LgBaseClass.FindTexture("gift_flick");
				giftButtonName = "GiftFlickEverything";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_FLYER_DESTROY:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_FLYER_DESTROY");
				giftButtonName = "GiftDestroyFliers";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_FREE_SPELLS:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_FREE_SPELLS");
				giftButtonName = "GiftInfiniteMana";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_SIEGE_DESTROY:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_SIEGE_DESTROY");
				giftButtonName = "GiftDestroySiegeEngines";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_SOUL_HARVEST:
				GiftButton.image = LgBaseClass.FindTexture("gift_soulharvest");
				giftButtonName = "GiftSoulHarvest";
				break;

			case SwPrizeWheelSceneFsm.GiftType.GIFT_WALL_INVULNERABLE:
				GiftButton.image = LgBaseClass.FindTexture("GIFT_INVULN");
				giftButtonName = "GiftWallInvulnerability";
				break;

			// These gift types hide the gift button and leave the marker, so no gift FSM is
			// created.
			case SwPrizeWheelSceneFsm.GiftType.GIFT_FIVE_SOULS_LIMIT:
			case SwPrizeWheelSceneFsm.GiftType.GIFT_FIVE_SOULS:
			case SwPrizeWheelSceneFsm.GiftType.GIFT_ADD_DIAMONDS:
			case SwPrizeWheelSceneFsm.GiftType.GIFT_NONE:
				LgiGUIManager.GetElement<iGUIContainer>("ctn_GiftButton").setEnabled(false);
				break;

			default:
				// An unrecognised gift asserts; the marker stays "NONE", so the HUD still starts
				// with no gift button.
				LgBaseClass.DebugAssert("Prize Type Not Recognized");
				break;
			}

			// HACK: the gift needs a properly connected button to function
			if (giftButtonName != "NONE")	
			{
				iGUIImage img_Dummy = LgiGUIManager.GetElement<iGUIImage>("img_GiftDummy");
				iGUIContainer ctn_Dummy = LgiGUIManager.GetElement<iGUIContainer>("ctn_GiftDummy");

				// Proper button (not disabled)
				iGUIImage img_GiftButton = GiftButton;

                SwHudPowerButtonFsm powGift;
                // Only the gift image acts as the available image; the dummy container and image
                // fill the other slots, with no power source, cost 0 and 0f.
                powGift = new SwHudPowerButtonFsm(giftButtonName, ctn_Dummy, img_Dummy, img_Dummy, img_GiftButton, img_Dummy, PowerSource.None, 0, 0f);
                powerButtonList.Add(powGift);
				powGift.Start();
			}

			// Souls...
			soulFlashTimer = 0;

			// Needs soulCountLabel, so it must stay after the soul elements are fetched.
			UpdateSoulInfoString();

			// Entered last, so per-frame updates begin only after every field above is set.
			SwapState(gameplayState);
		}
		
		public override void Stop()
		{
			base.Stop();
		}
		
		public override void Destroy()
		{
			onlyInstance = null;

			base.Destroy();
		}
	

		// --- Soul Related Functions --- //
		
		public static void AddSoulShard()
		{
			// Shards run 1, 2, 3, then back to 1: reaching 3 grants one soul and refreshes the
			// label, and the next call (count 4) resets to 1.
			onlyInstance.soulShards++;
			if (onlyInstance.soulShards == 3)
			{
				SwGameUtils.LevelEventsInfo.currentSouls += 1;
				UpdateSoulInfoString();
			}
			else if (onlyInstance.soulShards > 3)
			{
				onlyInstance.soulShards = 1;
			}

			// Shows only the segment matching the current count, e.g. count 2 enables
			// soulMeterFill[1] alone.
			for (int i = 0; i < 3; i++)
			{
				if (i + 1 == onlyInstance.soulShards)
				{
					onlyInstance.soulMeterFill[i].enabled = true;
				}
				else
				{
					onlyInstance.soulMeterFill[i].enabled = false;
				}

			}
		}

		// make soul meter text flash red when trying to use an ability that you don't have enough souls for
		public static void SoulMeterFlashRed()
		{
			// An active sequence is not restarted; repeated calls while flashes are pending only
			// refresh the timer if it has run out.
			if (onlyInstance.soulFlashes == 0)	// if don't already have flashes active
			{
				onlyInstance.soulFlashes = 6;	// ...trigger 3 on/off flashes
			}
			if (onlyInstance.soulFlashTimer <= 0)	// if don't currently have a flash active
			{
				onlyInstance.soulFlashTimer = SOUL_FLASH_TIME;	// trigger a flash
				onlyInstance.soulCountLabel.setColor(new Color(1f, 0f, 0f, 1f));
			}
		}
		// soulFlash...
		private static void UpdateSoulFlashTimer(float deltaTime)	
		{
			// Trace with flashes 6 starting red: expiries set red (6), white (5), red (4), white
			// (3), red (2), white (1), so the label ends white. When flashes reaches 0 the timer
			// is left near SOUL_FLASH_TIME and stops counting, so the next SoulMeterFlashRed does
			// not turn the label red at once; its first change comes when that leftover time
			// expires.
			if (onlyInstance.soulFlashes > 0)
			{
				// True only on the frame where this subtraction would take the timer from above
				// zero to zero or below.
				if (onlyInstance.soulFlashTimer > 0 && onlyInstance.soulFlashTimer > 0f && (onlyInstance.soulFlashTimer - deltaTime) <= 0f)	// oncounting timerEnd
				{
					if ((onlyInstance.soulFlashes % 2) == 1)	// while flashes odd: white soul label
					{
						// alternate flash images.	Flash even so that the last flash is a 'background' color
						onlyInstance.soulCountLabel.setColor(new Color(1, 1, 1, 1));
					}
					else	// while flashes even: red soul label
					{
						onlyInstance.soulCountLabel.setColor(new Color(1, 0, 0, 1));
					}
					onlyInstance.soulFlashes--;	// one flash has now occurred
					onlyInstance.soulFlashTimer = SOUL_FLASH_TIME;	// start next flash timer
				}
				// Runs on every frame while flashes remain, including right after a reset, so each
				// step lasts SOUL_FLASH_TIME minus one frame's delta.
				onlyInstance.soulFlashTimer -= deltaTime;
			}
		}

		
		// --- PowerButton Related Functions --- //
		
		public static bool GetReadyStateByName(string name)
		{

			// Returns the state of the first button with a matching name.
			foreach(SwHudPowerButtonFsm button in onlyInstance.powerButtonList)
			{
				if (button.thisButtonName == name)
				{
					return button.IsInReadyState();
				}
			}
	
			// An unknown name asserts and reports not ready.
			LgBaseClass.DebugAssert("No button found with name " + name + " in powerButtonList");
			return false;
			
		}

		// Checks both souls and mana
		public static void CheckEnablePowerButtonByName(string name)
		{
			bool foundButton = false;

			foreach (SwHudPowerButtonFsm button in onlyInstance.powerButtonList)
			{
				if (button.thisButtonName == name)
				{
					// The button runs its own check first; the cost test below then picks the
					// state it ends up in.
					button.CheckEnablePowerButton();

					// An active soul void skips the soul cost but not the mana check, e.g. 3 souls
					// against a cost of 5 enables the button only during a soul void with enough
					// mana.
					if ((SwGameUtils.LevelEventsInfo.currentSouls >= button.powerCostInSouls || SwLevelSceneFsm.onlyInstance.soulVoidActive) &&
						SwNecroFsm.HasEnoughMana(button.powerCostInMana))
					{
						// Enable button
						if (!button.IsExitingState()) // if we're not currently shutting down
						{
							button.SwapState(button.fillState);
						}
					}
					else
					{
						// Disable button
						if (!button.IsExitingState()) // if we're not currently shutting down
						{
							button.SwapState(button.disabledState);
						}
					}

					foundButton = true;
				}

			}

			// Asserts after the loop, so each matching button is checked and a name with no match
			// is reported once.
			LgBaseClass.DebugAssert(foundButton, "No button found with name " + name + " in powerButtonList");
		}

		public static void UpdateTitanHealthBar(float healthPercent)
		{
			onlyInstance.titanHealthBar.value = healthPercent;
		}

		public static void UpdateHealthIndicator()
		{
			// Grows as health falls, e.g. health 30 of maxHealth 120 gives 1 - 0.25 = 0.75.
			onlyInstance.healthIndicator.setWidth(1 - SwGameUtils.LevelEventsInfo.health/SwGameUtils.LevelEventsInfo.maxHealth);

			// The two checks below pin the width to 1 at zero or negative health and to 0 at or
			// above max, overriding the computed value.
			if (SwGameUtils.LevelEventsInfo.health <= 0)
			{
				onlyInstance.healthIndicator.setWidth(1);
			}

			if (SwGameUtils.LevelEventsInfo.health >= SwGameUtils.LevelEventsInfo.maxHealth)
			{
				onlyInstance.healthIndicator.setWidth(0);
			}
		}

		public static void UpdateNecroHealthIndicator(float necroHealthPct)
		{
			onlyInstance.necroHealthIndicator.value = necroHealthPct;

			// Negative percentages are clamped to 0; values above the bar's range pass through
			// unchanged.
			if (necroHealthPct <= 0)
			{
				onlyInstance.necroHealthIndicator.value = 0;
			}

		}

		public static void DisableNecroPanel()
		{
			onlyInstance.necroInfoContainer.setEnabled(false);
		}

		public static void UpdateNecroManaIndicator(float necroManaPct)
		{
			onlyInstance.necroManaIndicator.value = necroManaPct;

			// Same lower clamp as the necro health bar: negative mana shows as empty.
			if (necroManaPct <= 0)
			{
				onlyInstance.necroManaIndicator.value = 0;
			}

		}

		private void SetHealthbarBackgroundFromUpgradeLevel()
		{
			// One width per wall level 0 to 5, rising by 24 each level; level 2 selects 138 and
			// the material "wall_level3".
			List<float>		widthList = new List<float>() { 90f, 114f, 138f, 162f, 186f, 210f };

			// The assertion guards the upper bound of the list index used three times below.
			LgBaseClass.DebugAssert(SwGameInstance.player.WallHealthLevel < 6, "STOP: Wall upgrade level exceeds expected max!");

			String materialName = "wall_level";
			materialName += (SwGameInstance.player.WallHealthLevel + 1).ToString();

			healthbarBackground.image = LgBaseClass.FindMaterial(materialName).mainTexture;
			healthbarBackground.setWidth(widthList[SwGameInstance.player.WallHealthLevel]);
			healthBar.setWidth(widthList[SwGameInstance.player.WallHealthLevel]);

			// The towers image, background and container share one width so they stay aligned.
			LgiGUIManager.GetElement<iGUIImage>("img_HealthTowers").setWidth(widthList[SwGameInstance.player.WallHealthLevel]);
		}

		public static void UpdateSoulInfoString()
		{
			// Builds "current/depth", e.g. 4 souls with depth 10 shows "4/10".
			String temp = "/"; // dynamic
			temp = SwGameUtils.LevelEventsInfo.currentSouls.ToString() + temp + SwLevelSceneFsm.SoulpitDepthFromUpgrade.ToString();

			onlyInstance.soulCountLabel.label.text = temp;
		}

		// Souls panel should *only* show up after a player has built the soulpit
		public static void CheckActivateSoulMeter()
		{
			// Only enables the panel; it is never hidden here when the soulpit is unavailable.
			if( SwGameInstance.player.soulpitAvailable )
			{
				onlyInstance.soulInfoContainer.setEnabled(true);
			}
		}
		
		// Necro panel should *only* show up after the player has built the necro tower, and claimed a wizard
		public static void CheckActivateNecroPanel()
		{
			// Needs both the necro tower and a wizard; DisableNecroPanel is the only way this HUD
			// hides the panel again.
			if( SwGameInstance.player.necrotowerAvailable && SwGameInstance.player.Wizard )
			{
				onlyInstance.necroInfoContainer.setEnabled(true);
			}
		}

		// Check all power buttons for enabled status
		public static void CheckActivatePowerButtons()
		{
			// Runs each button's own check without the soul and mana override used by
			// CheckEnablePowerButtonByName.
			for (int i = 0; i < onlyInstance.powerButtonList.Count; i++)
			{
				onlyInstance.powerButtonList[i].CheckEnablePowerButton();
			}
		}
		// Check all power buttons except those whose name contains the given text
		public static void CheckActivatePowerButtons(string exception)
		{
			for (int i = 0; i < onlyInstance.powerButtonList.Count; i++)
			{
				// Case-sensitive substring match, e.g. "Spell" skips PushbackSpell, BoltSpell and
				// UltimateSpell but still checks SoulstormBtnFsm.
				if (!onlyInstance.powerButtonList[i].thisButtonName.Contains(exception))
				{
					onlyInstance.powerButtonList[i].CheckEnablePowerButton();
				}
			}
		}
        
		public class GameplayState : LgFsmState
		{
			protected SwHudFsm mainFsm;
			
			// Time
			private float deltaTime;

			/// <summary>
			/// The parent passed in must be a SwHudFsm, or the cast throws.
			/// </summary>
			public GameplayState(LgFsm parent) : base(parent) { mainFsm = (SwHudFsm)parent; }

			public override void DoUpdate()
			{
				// Advances the soul label flash once per frame while this state is active.
				UpdateSoulFlashTimer(GetDeltaTime());
			}
			
			public override void EnterState()
			{
				// Registers for GUI and input events while active; ExitState removes the same two
				// listeners.
				LgiGUIManager.onlyInstance.AddListener(this);
				LgInputManager.onlyInstance.AddListener(this);

				deltaTime = 0f;
			}
			
			public override void ExitState()
			{
				LgiGUIManager.onlyInstance.RemoveListener(this);
				LgInputManager.onlyInstance.RemoveListener(this);
			}

			// Object Clicks
			public override bool iGUIClickEvent(iGUIElement caller)
			{
				// Both paths return false, so every click, including the pause button, is passed
				// on to the FSM manager.
				bool handled = false; // by default the event is not handled and will bubble upward to the LgFsm Manager
									  
				if (caller.name.Contains("btn_Pause"))
				{
					return handled;
				}

				return handled;
			}
		}
	}

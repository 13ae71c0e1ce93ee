/*
 * Runs the prize-wheel scene as a finite-state machine whose states are nested classes sharing the
 * outer object's fields. Start picks the intro popup on a first visit and the waiting state
 * otherwise. Dragging the lever sprite down through its hit box swaps to the spinning state. That
 * state charges souls, rolls a weighted random gift, and eases the wheel toward the matching angle
 * before the award popup shows it. From waiting, Continue stores the latest gift on the player and
 * loads another scene. The flags firstSpin, canSpin and isSpinning gate every new spin, and each
 * state sets or clears them as it hands over.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.FileIO;
using EvbeNia.FsmManagement;
using EvbeNia.LGJSONNODES;
using EvbeNia.UI;


public class SwPrizeWheelSceneFsm :
SwTouchable
{
	/// <summary>
	/// Half-extents of the lever's touch box: a touch counts only within 50 units either side of
	/// the lever transform's x, and the y bands in DoTouchDragging are cut from 50 above and below
	/// its y.
	/// </summary>
	protected const float leverWidth = 50.0f;
	protected const float leverHeight = 50.0f;
	/// <summary>
	/// Both lever sprites are placed at this same point, so hiding one and showing the other looks
	/// like a single lever changing pose.
	/// </summary>
	const float leverPosX = 162.0f;
	const float leverPosY = 10.0f;
	const float leverPosZ = 15.0f;
	
	#region States

	/// <summary>
	/// Each state is built once in the constructor and reused; SwapState moves between these
	/// instances, so any field a state keeps survives from one visit to the next.
	/// </summary>
	protected WaitingToSpinState waitingToSpinState;
	protected SpinningState spinningState;
	protected AwardPrizeState awardPrizeState;
	protected HelpState helpState;
	protected IntroState introState;
	protected SpinCompleteState spinCompleteState;
	
	#endregion

	/// <summary>
	/// Used as the key into PopupDictionary, and the last won value is written to the player's
	/// CurrentGift when the scene is left through Continue.
	/// </summary>
	public enum GiftType
	{
		GIFT_NONE = 0,
		GIFT_FIVE_SOULS,
		GIFT_FIVE_SOULS_LIMIT,
		GIFT_FLYER_DESTROY,						// Destroys all fliers
		GIFT_SIEGE_DESTROY,						// Destroys all siege weapons
		GIFT_ARCHER_DAMAGE_ONE_HUNDRED,
		GIFT_FREE_SPELLS,						// You can cast magic spells for free for a short while.
		GIFT_WALL_INVULNERABLE,				// Your wall is invulnerable for a short while
		GIFT_DEMON_SHIELD_FIVE_HUNDRED,		// Spawns a demon-shield sprite in front of your wall that lasts until it is destroyed
		GIFT_DEMON_SPAWN,						// Spawn a Demon that attacks all units on the field for a short while
		GIFT_BOMB_ARROWS,
		GIFT_SOUL_HARVEST,						// Killing enemies gives you 1/3 soul without a soulstone spell
		GIFT_BLOOD_BATH,						// Insanely high souls per second generation
		GIFT_FLICK_EVERYTHING,					// Makes everything around the knight flickable
		GIFT_ADD_DIAMONDS,						// Adds fifty diamonds
	}
	/// <summary>
	/// Title, body text and material name shown in the award popup for one GiftType; the help pager
	/// reads imageName only.
	/// </summary>
	protected struct PopupData 
	{
		public string title;
		public string text;
		public string imageName;
		public PopupData(string Title, string Text, string ImageName)
		{
			title = Title;
			text = Text;
			imageName = ImageName;
		}
	}
	
	
	
	#region Communal Variables
	
	protected GameObject prizeLeverGameObject;
	protected GameObject prizeWheelGameObject;
	
	/// <summary>
	/// Lever pull progress: -1 means no pull is armed, 1 to 5 match lever frames 0 to 4 as the
	/// touch moves down, and 6 fires the spin.
	/// </summary>
	protected int LeverPhase;
	private iGUI.iGUILabel soulInfo;
	
	/// <summary>
	/// Screen-space box around the lever, fixed in the constructor from the lever's position at
	/// that moment, so moving the lever later does not move the box.
	/// </summary>
	protected float xMax;
	protected float xMin;
	protected float yMax;
	protected float yMin;
	protected bool alreadyPushedNext = false;	

	/// <summary>
	/// Set by SpinningState when a gift is rolled and cleared by StopWheel; while it is set, new
	/// drags are ignored and GiveAGift returns early.
	/// </summary>
	protected bool isSpinning;
	/// <summary>
	/// Gift rolled by the latest spin; AwardPrizeState reads it for the popup and Continue hands it
	/// to the player.
	/// </summary>
	protected GiftType currentGiftType;
	protected GiftType restartGiftType;
	/// <summary>
	/// Cleared in Phase1 for the length of a spin and set again by the intro, award or
	/// spin-complete states before they return to waiting.
	/// </summary>
	protected bool canSpin = true;
	/// <summary>
	/// While true, a spin needs no souls and none are taken; Phase1 clears it, and the award state
	/// sets it again after a GIFT_FIVE_SOULS_LIMIT result.
	/// </summary>
	protected bool firstSpin = true;

	protected bool leverBeingPulled = false;

	protected Dictionary<GiftType, PopupData> PopupDictionary;

	protected Material[] leverMats;
	protected SwAnimatedSprite leverSprite;
	
	protected Material[] leverUpMats;
	protected SwAnimatedSprite leverUpSprite;
	
	// Lightning stuffs
	protected SwAnimatedSprite lightningSprite;

	private SwTouchManagerFsm touchManager;
	private SwAnimationManager animationManager;
	
	private SwUpgradesConfigHash.UpgradesConfigHash upgradeHash;

	private string buttonPressSFX;
	private string lightningStrikeShortSFX;
	private string wheelSFX;

   
	/// <summary>
	/// Ticket for the particle burst requested when the lever reaches the bottom;
	/// SpinningState.ExitState returns it.
	/// </summary>
	private ISwParticleTicket particleEffect;
	private SwParticlePoolFsm wheelSpinParticles;

	#region CTORS
	/// <summary>
	/// Looks up the lever and wheel objects by name and derives the touch box from the lever's
	/// position, so both objects must exist in the scene when the object is built.
	/// </summary>
	public SwPrizeWheelSceneFsm() : base("SWPrizeWheelScene")
	{
		this.waitingToSpinState = new WaitingToSpinState(this);
		this.spinningState = new SpinningState(this);
		this.awardPrizeState = new AwardPrizeState(this);
		this.helpState = new HelpState(this);
		this.introState = new IntroState(this);
		this.spinCompleteState = new SpinCompleteState(this);
		
		this.prizeLeverGameObject = LgBaseClass.FindGameObject( "PrizeLever" );
		this.prizeWheelGameObject = LgBaseClass.FindGameObject( "PrizeWheel" );


		this.xMax = prizeLeverGameObject.transform.position.x + leverWidth;
		this.xMin = prizeLeverGameObject.transform.position.x - leverWidth;
		this.yMax = prizeLeverGameObject.transform.position.y + leverHeight;
		this.yMin = prizeLeverGameObject.transform.position.y - leverHeight;		

		this.touchManager = new SwTouchManagerFsm();
		this.PopupDictionary = new Dictionary<GiftType, PopupData>();

		this.buttonPressSFX = "ButtonPress";
		this.lightningStrikeShortSFX = "LightningStrikeShort";
		this.wheelSFX = "Wheel";

		this.wheelSpinParticles = new SwParticlePoolFsm("WheelSpinPool Fsm");
	}
	#endregion

	/// <summary>
	/// Links touches on the lever object back to this object, builds the sprites and popup table,
	/// resets every spin flag, then reads the upgrade config and shows the current soul count
	/// before choosing the first state.
	/// </summary>
	public override void Start()
	{
		this.touchManager.Start();
		SwTouchLinkerMB leverTouchLinker = this.prizeLeverGameObject.AddComponent<SwTouchLinkerMB>();
		leverTouchLinker.myTouchableObject = this;

		this.animationManager = new SwAnimationManager();		
		this.InitializeAnimationData();
		this.InitializePopupData();
		
		this.currentGiftType = GiftType.GIFT_NONE;
		this.restartGiftType = GiftType.GIFT_NONE;
		
		this.alreadyPushedNext = false;
		this.isSpinning = false;
		this.leverBeingPulled = false;
		this.LeverPhase = -1;

		base.Start();
		LgiGUIManager.Init(false);
		
		LoadUpgradeData();
		
		// Get SoulCounter element
		this.soulInfo = LgiGUIManager.GetElement<iGUILabel>("lbl_soulCount");

		iGUIElement soulCounter = this.soulInfo;
		soulCounter.label.text = "x" + SwGameUtils.LevelEventsInfo.currentSouls;

       this.wheelSpinParticles.Start("WheelPullParticles", 1, false);

		LgDynamicMusicHelper.ApplySettings("DemonWheelBGM");
		LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);
		
		// A first visit opens the intro popup, which leaves a free first spin in place; later
		// visits go straight to waiting.
		if (SwGameInstance.IsFirstPrizeWheelVisit())
		{
			SwapState(this.introState);
		}
		else
		{
			SwapState(this.waitingToSpinState);
		}
	}
	
	/// <summary>
	/// Parses the upgrade config into upgradeHash; SoulLevelOKForGift depends on this having run.
	/// </summary>
	private void LoadUpgradeData(){
		LgTxtFileReader file = new LgTxtFileReader();
		string upgradesJson = file.ReadFile("ConfigFiles/MaelnikUpgrades");
		upgradeHash = SimpleNode.CreateFromJsonString<SwUpgradesConfigHash.UpgradesConfigHash>(upgradesJson);
	}
	
	/// <summary>
	/// Reports whether five more souls fit under the soul-pit cap for the player's current depth
	/// level. For example, with a cap of 20 and 16 souls held, 16 + 5 = 21 exceeds 20, so it
	/// returns false and the roll becomes GIFT_FIVE_SOULS_LIMIT with no souls added.
	/// </summary>
	private bool SoulLevelOKForGift()
	{
		bool returnValue = true;
		if ((SwGameUtils.LevelEventsInfo.currentSouls + 5) > (int)upgradeHash.Soulpit.Depth.GetProperty(SwGameInstance.player.SoulpitDepthLevel.ToString()).Value)
		{
			returnValue = false;
		}
		
		return returnValue;
	}
	
	#endregion

	/// <summary>
	/// Builds the lever-down, lever-up and lightning animations and their sprites; the lever-down
	/// sprite is left visible and paused so drag handlers can step it with SetFrame.
	/// </summary>
	private void InitializeAnimationData()
	{
		//************************************** Lever animation **************************************
        this.leverMats = new Material[5];
      for (int i = 0; i < 5; ++i)
           this.leverMats[i] = LgBaseClass.FindMaterial("WoDLever" + (i + 1));
		
		SwAnimationManager.CreateAnimationFromMaterial("PrizeLeverDown",
                                                    this.leverMats,
                                                    new Vector2(128.0f, 256.0f),
                                                    1,
                                                    1,
                                                    this.leverMats.Length);

		
		// count runs from 5 down to 1, so the lever-up clip uses the blur materials in reverse
		// order and plays the lever springing back up.
		int count = 5;
		this.leverUpMats = new Material[5];
		for (int i = 0; i < 5; ++i)
		{
			this.leverUpMats[i] = LgBaseClass.FindMaterial("WoDLever" + count + "blur");
			count--;	
		}
		SwAnimationManager.CreateAnimationFromMaterial("PrizeLeverUp",
                                                    this.leverUpMats,
                                                    new Vector2(128.0f, 256.0f),
                                                    1,
                                                    1,
                                                    this.leverUpMats.Length);
		
		this.leverSprite = new SwAnimatedSprite("PrizeLeverDown");
      this.leverSprite.animatedObject.transform.position = new Vector3(leverPosX, leverPosY, leverPosZ);
		this.leverSprite.PlayClip();
		this.leverSprite.PauseAnimation(true); /// Hack to keep animation paused
		
		// The lever-up sprite starts hidden; DoTouchDragging reveals and plays it when the pull
		// completes, and SpinningState hides it again once the clip ends.
		this.leverUpSprite = new SwAnimatedSprite("PrizeLeverUp");
      this.leverUpSprite.animatedObject.transform.position = new Vector3(leverPosX, leverPosY, leverPosZ);
		this.leverUpSprite.HideSprite(true);
		
		//************************************* Lightning animation ********************************
		SwAnimationManager.CreateAnimationFromMaterial("LeverLightning",
                                                    LgBaseClass.FindGameObject("LightningMats").GetComponent<LgMaterialHolder>().materials,
                                                    new Vector2(480.0f, 320.0f),
                                                    1,
                                                    1, 11);
		
		// Played and shown when a spin starts; SpinningState hides it once its 11 frames finish at
		// 12 frames per second.
		this.lightningSprite = new SwAnimatedSprite("LeverLightning");
        this.lightningSprite.animatedObject.transform.position = new Vector3(00, 00, 455f);
		this.lightningSprite.SetFPS(12.0f);
	}
	
	/// <summary>
	/// Gives every GiftType value an entry, so the award state's dictionary lookups find whatever
	/// gift Phase1 picked.
	/// </summary>
	private void InitializePopupData()
	{
		// Clearing first lets this run again without Add throwing on keys that are already
		// present.
		this.PopupDictionary.Clear();
		this.PopupDictionary.Add(GiftType.GIFT_NONE, new PopupData("You Lose!", "You get nothing! \n - Gene Wilder", "GIFT_NONE"));
		this.PopupDictionary.Add(GiftType.GIFT_FIVE_SOULS, new PopupData("+5 Souls", "Going to settle for just five souls? Why not spin again?", "GIFT_5_SOULS"));
		this.PopupDictionary.Add(GiftType.GIFT_FIVE_SOULS_LIMIT, new PopupData("+5 Souls", "You won 5 souls but your soulpit is full, so have a free spin", "GIFT_5_SOULS"));
		this.PopupDictionary.Add(GiftType.GIFT_ARCHER_DAMAGE_ONE_HUNDRED, new PopupData("Double Archer Damage", "Your archers seem to have eaten heartily this morning, for 10 seconds your archers will deal twice their usual damage", "GIFT_ARCHER_DMG_100"));
		this.PopupDictionary.Add(GiftType.GIFT_BLOOD_BATH, new PopupData("Soul Void", "Maelnik grants you access to his private soul reserve, letting you use as many soul-based abilities as you want for 10 seconds!", "GIFT_BLOOD_BATH"));
		this.PopupDictionary.Add(GiftType.GIFT_BOMB_ARROWS, new PopupData("Bomb Arrows", "Why? Because we can! Bomb arrows deal explosive damage for 10 seconds.", "GIFT_BOMB_ARROWS"));
		this.PopupDictionary.Add(GiftType.GIFT_DEMON_SHIELD_FIVE_HUNDRED, new PopupData("Demon Shield", "Maelnik summons forth a demon from the depths of Heck to give your wall some much needed relief for as long as the demon’s 500HP lasts.", "GIFT_DEMON_SHIELD_1000"));
		this.PopupDictionary.Add(GiftType.GIFT_DEMON_SPAWN, new PopupData("Demon Spawn", "Maelnik summons forth a demon from the depths of Heck to deliver Otto’s forces a whoopin’, smashing the ground repeatedly for 10 seconds.", "GIFT_DEMON_SPAWN"));
		this.PopupDictionary.Add(GiftType.GIFT_ADD_DIAMONDS, new PopupData("+50 Diamonds", "Lucky you! You just won 50 of our most prized currency, so you’d best spend it carefully. If you ever need more be sure to come checkout the Store.", "gift_diamond"));
		this.PopupDictionary.Add(GiftType.GIFT_FLICK_EVERYTHING, new PopupData("Flick Everything", "Maelnik turns his attention from levitating his stronghold momentarily, allowing you to flick enemies, hammers, cannons, and fliers alike.", "gift_flick"));
		this.PopupDictionary.Add(GiftType.GIFT_FLYER_DESTROY, new PopupData("Destroy Fliers", "Fliers killing your necromancer and destroying your wall? They can all go away with the press of a button.", "GIFT_FLYER_DESTROY"));
		this.PopupDictionary.Add(GiftType.GIFT_FREE_SPELLS, new PopupData("Infinite Mana", "Our dark hero Maelnik takes to the top of the necromancer's tower, throwing spells with wreckless abandon for a full 10 seconds before getting bored and retiring to the dungeon.", "GIFT_FREE_SPELLS"));
        this.PopupDictionary.Add(GiftType.GIFT_WALL_INVULNERABLE, new PopupData("Wall Invulnerability", "Give your walls some much needed relief by making them invulnerable for 10 seconds - and perhaps consider repairing them with some ghou-glue while you’re at it.", "GIFT_INVULN"));
		this.PopupDictionary.Add(GiftType.GIFT_SIEGE_DESTROY, new PopupData("Destroy Siege Engines", "Saboteurs have rigged Otto’s Hammers and Cannons to blow within range of your wall, just sit back and press a button.", "GIFT_SIEGE_DESTROY"));
		this.PopupDictionary.Add(GiftType.GIFT_SOUL_HARVEST, new PopupData("Soul Harvest", "Draining a soul the regular way takes time, why wait? In soul harvest mode every enemy killed gets a soul shard ripped from his corpse. Three soul shards make one soul.", "gift_soulharvest"));
	}

	public override void Stop()
	{
		this.touchManager.Stop();
		
		base.Stop();
	}

	#region Touch Event Handlers
	
	// Even the first traction is on the up
	public override void DoTouchDragBegin()
	{

		// A drag on the lever during a spin snaps the wheel straight to its final angle rather
		// than starting a new pull.
		if (this.CurrentState == this.spinningState)
		{
			this.spinningState.HaltSpin();
			return;
		}
		
		if (this.CurrentState != this.waitingToSpinState)
		{
			return;
		}

		if (this.alreadyPushedNext)
		{
			return;
		}

		if (canSpin == false)
		{
			return;
		}
		
		if(this.isSpinning)
		{
			return;
		}

		// After the free first spin, a pull is allowed only if five souls are available to pay for
		// it.
		if(!firstSpin)
		{
			// are we able to spend 5 Souls?
			if( SwGameUtils.LevelEventsInfo.currentSouls < 5 )
			{
				return;
			}
		}

		// Arms the pull: DoTouchDragging does nothing while LeverPhase is -1, so a drag that
		// skipped this begin step never moves the lever.
		this.LeverPhase = 1;
		this.leverSprite.HideSprite(false);
		this.leverSprite.SetFrame(0);
	}
	
	// Pulling down... but not down enough
	public override void DoTouchDragging()
	{

		if (this.CurrentState != this.waitingToSpinState)
		{
			return;
		}
		
		if (this.alreadyPushedNext)
		{
			return;
		}
		
		if(this.isSpinning)
		{
			return;
		}

		if (canSpin == false)
		{
			return;
		}

		if (myTouchTracker == null)
		{
			return;
		}

		
	    // The touch position is converted to the coordinate space used for the lever's hit box
	    // before it is compared with xMin, xMax, yMin and yMax.
	    Vector3 touchPosition = SwGameUtils.ToDroidScreenCoords((Vector3)myTouchTracker.touchData.position);
		
		// Each lever frame covers a 20-unit band below yMax; for example, with yMax at 60, a touch
		// at y = 50 falls in [40, 60) and shows frame 1 as phase 2.
		float yOffset = 20.0f;

		if (touchPosition.x >= this.xMin && touchPosition.x <= this.xMax && this.LeverPhase != -1)
		{


			// Touching at or above the top of the box restarts the pull, so leverBeingPulled must
			// be set here before any lower band can advance the lever.
			if (touchPosition.y >= this.yMax)
			{
				this.LeverPhase = 1;
				this.leverBeingPulled = true;
				this.leverSprite.SetFrame(0);
			}
			else
			{
				if ( this.leverBeingPulled == true )
				{
					if ( touchPosition.y >= this.yMax - yOffset && touchPosition.y < this.yMax )
					{
						this.LeverPhase = 2;
						this.leverSprite.SetFrame(1);
					}
					else if ( touchPosition.y >= this.yMax - yOffset*2 && touchPosition.y < this.yMax - yOffset )
					{
						this.LeverPhase = 3;
						this.leverSprite.SetFrame(2);
					}
					else if ( touchPosition.y >= this.yMax - yOffset*3 && touchPosition.y < this.yMax + yOffset*2 )
					{
						this.LeverPhase = 4;
						this.leverSprite.SetFrame(3);
					}
					else if ( touchPosition.y >= this.yMax - yOffset*4 && touchPosition.y < this.yMax + yOffset*3 )
					{
						this.LeverPhase = 5;
						this.leverSprite.SetFrame(4);
					}
				
					// Dropping below yMin completes the pull: the down sprite is hidden and the
					// lever-up clip starts from frame 0.
					if ( touchPosition.y < this.yMin )
					{
						this.LeverPhase = 6;
				
						this.leverSprite.HideSprite(true);
						this.leverSprite.SetFrame(0);	
					
						this.leverUpSprite.HideSprite(false);
						this.leverUpSprite.PlayClip();
						this.leverUpSprite.PauseAnimation(false);
						this.leverUpSprite.SetFrame(0);
                        
						
					}
				}
			}
			
			// Resetting LeverPhase to -1 and leverBeingPulled to false before the swap stops
			// further drag events from firing a second spin.
			if (this.LeverPhase == 6)
			{
				this.LeverPhase = -1;
				this.leverBeingPulled = false;
                
				EvbeNia.LgAudioManager.PlaySfx(this.lightningStrikeShortSFX);
                this.particleEffect = this.wheelSpinParticles.RequestTicket(prizeLeverGameObject.transform, new Vector3(0f, 0f, -1f));
				
				this.SwapState(this.spinningState);
			}
		}
	}
	
	/// <summary>
	/// Letting go ends the pull, so the next drag has to pass through the top band again before the
	/// lever moves.
	/// </summary>
	public override void DoTouchDragEnd()
	{
		this.leverBeingPulled = false;
	}
	
	private void UpdateLocalSoulCounter()
	{
		iGUIElement soulCounter = this.soulInfo;
		soulCounter.label.text = "x" + SwGameUtils.LevelEventsInfo.currentSouls;
	}
	#endregion Touch Event Handlers
	
	#region State Identifiers



	#region WaitingToSpinState

	/// <summary>
	/// Idle state in which the lever can be pulled; it shows the waiting panel and handles the
	/// Continue and Help buttons.
	/// </summary>
	protected class WaitingToSpinState :
	LgFsmState
	{
		private SwPrizeWheelSceneFsm mainFsm;

		public WaitingToSpinState( EvbeNia.FsmManagement.LgFsm parent )
		: base(parent)
		{
			this.mainFsm = (SwPrizeWheelSceneFsm)parent;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener(this);			
			
			iGUIContainer waitingToSpin = LgiGUIManager.GetElement<iGUIContainer>("ctn_WaitingToSpin");
			waitingToSpin.setEnabled(true);
			
			iGUIButton continueBtn = LgiGUIManager.GetElement<iGUIButton>("btn_Continue");
			
			// Continue stays off until at least one spin has happened, so the scene cannot be left
			// before the first free spin.
			if(this.mainFsm.firstSpin)
			{
				continueBtn.enabled = false;	
			}
			else
			{
				continueBtn.enabled = true;	
			}
			
			base.EnterState();
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
			base.ExitState();
		}
		
		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}
		
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;

			// Stores the most recent gift on the player before loading the next scene, so only the
			// latest spin's prize is carried forward.
			if (caller.name.Contains("btn_Continue"))
			{
				SwGameInstance.player.CurrentGift = this.mainFsm.currentGiftType;
				LgAudioManager.PlaySfx("ButtonPress");
				LgEtceteraWrapper.GetApi().ShowLoadingProgress(true);
				LgCore.LoadLevel("WarReportScene");
				
				handled = true;
			}

			if (caller.name.Contains("btn_Help"))
			{
				LgAudioManager.PlaySfx("ButtonPress");
				this.mainFsm.SwapState(this.mainFsm.helpState);
				
				handled = true;				
			}

			return handled;
		}
	}
	#endregion

	#region HelpState

	/// <summary>
	/// Pages through help entries for each gift; index selects both the localized string keys and,
	/// through indexedGTypesForTextures, the icon.
	/// </summary>
	protected class HelpState :
	SwInfoPopupState
	{
		private SwPrizeWheelSceneFsm mainFsm;

		private iGUIPanel popupPanel;
		private iGUILabel descLabel;
		private iGUIImage iconImg;

		private List<GiftType> indexedGTypesForTextures;
		
		private int index;
		
		public HelpState( LgFsm parent)
		: base(parent)
		{
			this.mainFsm = (SwPrizeWheelSceneFsm)parent;
			List<GiftType> tempIndexedGTextures = new List<GiftType>();
			
			// GIFT_NONE appears twice so page 0, the general help page, and page 1 both use its
			// image while the pages after them follow the order below.
			tempIndexedGTextures.Add(GiftType.GIFT_NONE);
			tempIndexedGTextures.Add(GiftType.GIFT_NONE);
			tempIndexedGTextures.Add(GiftType.GIFT_FIVE_SOULS);
			tempIndexedGTextures.Add(GiftType.GIFT_FLYER_DESTROY);
			tempIndexedGTextures.Add(GiftType.GIFT_SIEGE_DESTROY);
			tempIndexedGTextures.Add(GiftType.GIFT_ARCHER_DAMAGE_ONE_HUNDRED);
			tempIndexedGTextures.Add(GiftType.GIFT_FREE_SPELLS);
			tempIndexedGTextures.Add(GiftType.GIFT_WALL_INVULNERABLE);
			tempIndexedGTextures.Add(GiftType.GIFT_DEMON_SHIELD_FIVE_HUNDRED);
			tempIndexedGTextures.Add(GiftType.GIFT_DEMON_SPAWN);
            tempIndexedGTextures.Add(GiftType.GIFT_BOMB_ARROWS);
            tempIndexedGTextures.Add(GiftType.GIFT_SOUL_HARVEST);
			tempIndexedGTextures.Add(GiftType.GIFT_BLOOD_BATH);
			tempIndexedGTextures.Add(GiftType.GIFT_FLICK_EVERYTHING);
			tempIndexedGTextures.Add(GiftType.GIFT_ADD_DIAMONDS);
			
			this.indexedGTypesForTextures = tempIndexedGTextures;
		}
		
		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			
			if(popupContainer == null)
			{
				this.popupContainer = GameObject.Find("PrizeHelpPopup").GetComponent<iGUIContainer>();
			}	
			
 			// Every visit restarts at page 0, which uses the PopupPrize0 strings and the first
 			// entry's icon.
 			this.index = 0;

			string textureName = mainFsm.PopupDictionary[this.indexedGTypesForTextures[ this.index]].imageName;
			
			this.popupPanel = LgiGUIManager.GetElement<iGUIPanel>("pnl_Popup", this.popupContainer);
			this.descLabel = LgiGUIManager.GetElement<iGUILabel>("lbl_Description", this.popupContainer);
			this.iconImg = LgiGUIManager.GetElement<iGUIImage>("img_UpgradeIcon", this.popupContainer);
			// The arrow state is set right away so the left arrow is disabled on page 0 and index
			// cannot go below zero.
			CreatePopup(SwGameStrings.GetString("PopupPrize0HelpTitle"),SwGameStrings.GetString("PopupPrize0HelpBody"), LgBaseClass.FindMaterial(textureName).mainTexture);
	

			this.UpdateArrowControls();
			this.ShowPopup();
		}
		
		public override void ExitState()
		{
			LgiGUIManager.onlyInstance.RemoveListener(this);
			base.ExitState();
		}

		
		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}

		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;

			if (caller.name.Contains("btn_Okay"))
			{
				this.HandleOkClick();
				handled = true;
			}
			if (caller.name.Contains("btn_Left"))
			{
				LgAudioManager.PlaySfx("ButtonPress");

				// The arrows are the only way index changes, and UpdateArrowControls turns off the
				// arrow at either end, which keeps index within the list.
				index -= 1;
				this.UpdateTextElements();
				this.UpdateIconElement();
				this.UpdateArrowControls();
				handled = true;
			}
			if (caller.name.Contains("btn_Right"))
			{
				LgAudioManager.PlaySfx("ButtonPress");
				
				index += 1;	
				this.UpdateTextElements();
				this.UpdateIconElement();
				this.UpdateArrowControls();
				handled = true;
			}
			
			return handled;
		}

		protected override void HandleOkClick()
		{
			LgAudioManager.PlaySfx(this.mainFsm.buttonPressSFX);			
			
			this.popupContainer.setEnabled(false);

			this.mainFsm.SwapState(this.mainFsm.waitingToSpinState);
		}
		
		private void UpdateTextElements()
		{
			// Keys are built from the page number; for example, page 3 reads PopupPrize3HelpTitle
			// and PopupPrize3HelpBody, while its icon comes from GIFT_FLYER_DESTROY.
			string pouptTitle = "PopupPrize" + this.index.ToString() + "HelpTitle";
			string popupText = "PopupPrize" + this.index.ToString() + "HelpBody";
			this.descLabel.label.text = SwGameStrings.GetString(popupText);
			this.popupPanel.label.text =  SwGameStrings.GetString(pouptTitle);
		}
		
		private void UpdateIconElement()
		{
			string textureName = mainFsm.PopupDictionary[this.indexedGTypesForTextures[ this.index]].imageName;
			this.iconImg.image =  LgBaseClass.FindMaterial(textureName).mainTexture;
		}
		
		/// <summary>
		/// Disables Left on the first page and Right on the last; the last page is index Count - 1,
		/// which is 14 for the 15 entries.
		/// </summary>
		private void UpdateArrowControls()
		{
			if(this.index == 0)
			{
				LgiGUIManager.GetElement<iGUIButton>("btn_Left", this.popupContainer).setEnabled(false);
				LgiGUIManager.GetElement<iGUIButton>("btn_Right", this.popupContainer).setEnabled(true);
			}
			else if (this.index == this.indexedGTypesForTextures.Count - 1)
			{
				LgiGUIManager.GetElement<iGUIButton>("btn_Left", this.popupContainer).setEnabled(true);
				LgiGUIManager.GetElement<iGUIButton>("btn_Right", this.popupContainer).setEnabled(false);
			}
			else
			{
				LgiGUIManager.GetElement<iGUIButton>("btn_Left", this.popupContainer).setEnabled(true);
				LgiGUIManager.GetElement<iGUIButton>("btn_Right", this.popupContainer).setEnabled(true);
			}
		}
	}

	#endregion
	
	#region SpinningState

	protected class SpinningState :
	LgFsmState
	{
		/// <summary>
		/// Pointer animation state: the pointer swings from 0 down to -8 degrees and back, and each
		/// swing takes a little longer so the ticking slows as the wheel slows.
		/// </summary>
		private struct Ticker
		{
			const float startDuration = 0.05f;
			const float minAngle = -8.0f;
			public float tickSpeed;
			public const float maxAngle = 8.0f;
			
			public float directionCoefficient;
			
			public float currentTickTime;
			
			public float tickDuration;
			public float zAngle;
			public GameObject tickerObject;
			
			
			public float GetMaxAngle()
			{
				return 8.0f;
			}
			
			public float GetMinAngle()
			{
				return -8.0f;
			}
			
			public float GetStartDuration()
			{
				return startDuration;
			}
			
			public void Initialize()
			{


				this.tickSpeed = 0.0f;
				this.tickerObject = LgBaseClass.FindGameObject("Ticker");
				this.directionCoefficient = 1.0f;
				this.zAngle = 0.0f;
				this.currentTickTime = 0.0f;
				// tickDuration restarts at 0.05 seconds on every spin and grows by 0.02 after each
				// full swing in AnimateTicker.
				this.tickDuration = startDuration;
			}
		}

		private Ticker ticker;
		private SwPrizeWheelSceneFsm mainFsm;
			
		private float degreesPerItem;
		private float newAngle;
		private float currentDegree;
		private float currentSpinRotation;
		private float spinDuration;
		private float currentSpinTime;
		private int wheelID;
		
		public SpinningState(LgFsm parent) : base(parent)
		{
			this.mainFsm = (SwPrizeWheelSceneFsm)parent;
			// Width of one wheel slot in degrees; gift offsets in Phase1 are multiples of it.
			this.degreesPerItem = 20;
			// Seconds the eased spin lasts before StopWheel hands over to the award state.
			this.spinDuration = 7;
			this.ticker = new Ticker();
			this.wheelID = -1;
		}
		
		/// <summary>
		/// Hides the waiting panel, starts the lightning, charges the spin if it is not free, and
		/// then rolls the gift, so souls are taken before any prize souls are added.
		/// </summary>
		public override void EnterState()
		{
			iGUIContainer waitingToSpin = LgiGUIManager.GetElement<iGUIContainer>("ctn_WaitingToSpin");
			waitingToSpin.setEnabled(false);


			this.currentDegree = 0;
			this.currentSpinRotation = 0;

			this.mainFsm.lightningSprite.PlayClip();
			this.mainFsm.lightningSprite.HideSprite(false);

			// A free first spin costs nothing; later spins take five souls only if at least five
			// are held, and the counter is refreshed either way.
			if(!this.mainFsm.firstSpin)
			{
				if(SwGameUtils.LevelEventsInfo.currentSouls >= 5)
				{
					SwGameUtils.LevelEventsInfo.DecrimentSouls(5);
				}
			
				this.mainFsm.UpdateLocalSoulCounter();	
			}

			this.ticker.Initialize();
			
			this.GiveAGift();
			
			base.EnterState();
		}
		
		public override void ExitState ()
		{
            if (this.mainFsm.particleEffect != null)
                this.mainFsm.particleEffect.ReturnTicket();

			base.ExitState ();
		}


		/// <summary>
		/// The isSpinning guard makes a second call return without rolling again or moving the
		/// target angle.
		/// </summary>
		private void GiveAGift()
		{
			if(this.mainFsm.isSpinning)
			{
				return;
			}

			this.mainFsm.isSpinning = true;
			
			this.Phase1();
			this.StartTicker();
		}
		
		/// <summary>
		/// Resets the pointer to its rest angle and first swing duration so every spin's ticking
		/// starts the same way.
		/// </summary>
		private void StartTicker()
		{
			this.ticker.tickSpeed = SwPrizeWheelSceneFsm.leverPosY;
			this.ticker.directionCoefficient = 1.0f;
			this.ticker.tickDuration = this.ticker.GetStartDuration();
			this.ticker.currentTickTime = 0.0f;
			Vector3 rotation = this.ticker.tickerObject.transform.eulerAngles;
			rotation.z = 0.0f;
			this.ticker.tickerObject.transform.eulerAngles = rotation;
		}
		
		/**
	 * Phase 1 : Prepare for the wheel spin by 
	 */
		private void Phase1()
		{
			// Player no longer has the ability to get 5 'free' souls
			this.mainFsm.firstSpin = false;
			
			// They can't spin while the wheel is spinning
			this.mainFsm.canSpin = false;


			// One random draw picks the gift by band: 0–399 gives nothing, 400–499 five souls, and
			// the narrower bands after it the rarer gifts, down to 1000 and above for diamonds.
			int giftNumber = LgBaseClass.RandomInt(0, 1001);

			// Two full turns plus the distance back to a whole turn. currentDegree is reset to 0
			// on entry, so 0 % 360 = 0 and the base is 720 + 360 = 1080 degrees.
			this.newAngle = 720;
			float tempCap = this.currentDegree % 360;
			tempCap = 360 - tempCap;



			this.newAngle = this.newAngle + tempCap;


			//phase2
			if( giftNumber >= 0 && giftNumber <= 399 ) // GIFT_NONE
			{
				
				// Values 1 to 4 land on one of four losing slots, at 6, 9, 12 or 3 slot widths;
				// any other value adds no offset.
				int spin = LgBaseClass.RandomInt(0, 4);

				switch (spin)
				{
				   case 1:
						this.newAngle = this.newAngle + ( this.degreesPerItem * 6);
					break;
				case 2:
						this.newAngle = this.newAngle + ( this.degreesPerItem * 9);
					break;
				case 3:
						this.newAngle = this.newAngle + ( this.degreesPerItem * 12);
					break;
				case 4:
						this.newAngle = this.newAngle + ( this.degreesPerItem * 3);
					break;
				}

				this.mainFsm.currentGiftType = GiftType.GIFT_NONE;
				this.mainFsm.restartGiftType = GiftType.GIFT_NONE;
			}
			
			if( giftNumber >= 400 && giftNumber <= 499 )//GIFT_FIVE_SOULS
			{

				this.newAngle = this.newAngle + ( this.degreesPerItem * 1);

				// Five souls are added only if they fit under the soul-pit cap; otherwise the gift
				// becomes the LIMIT variant, which adds nothing and later makes the next spin
				// free.
				if (this.mainFsm.SoulLevelOKForGift())
				{
					this.mainFsm.currentGiftType = GiftType.GIFT_FIVE_SOULS;
					this.mainFsm.restartGiftType = GiftType.GIFT_FIVE_SOULS;
					SwGameUtils.LevelEventsInfo.currentSouls += 5;
				}
				else
				{
					this.mainFsm.currentGiftType = GiftType.GIFT_FIVE_SOULS_LIMIT;
					this.mainFsm.restartGiftType = GiftType.GIFT_FIVE_SOULS_LIMIT;
				}

			}
			if( giftNumber >= 500 && giftNumber <= 559 )//GIFT_FLYER_DESTROY
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 10);

				this.mainFsm.currentGiftType = GiftType.GIFT_FLYER_DESTROY;
				this.mainFsm.restartGiftType = GiftType.GIFT_FLYER_DESTROY;
			}
			if( giftNumber >= 560 && giftNumber <= 619 )//GIFT_SIEGE_DESTROY
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 14);

				this.mainFsm.currentGiftType = GiftType.GIFT_SIEGE_DESTROY;
				this.mainFsm.restartGiftType = GiftType.GIFT_SIEGE_DESTROY;
			}
			if( giftNumber >= 620 && giftNumber <= 679 )//GIFT_ARCHER_DAMAGE_ONE_HUNDRED
			{

				this.newAngle = this.newAngle + ( this.degreesPerItem * 2);

				this.mainFsm.currentGiftType = GiftType.GIFT_ARCHER_DAMAGE_ONE_HUNDRED;
				this.mainFsm.restartGiftType = GiftType.GIFT_ARCHER_DAMAGE_ONE_HUNDRED;
			}
			if( giftNumber >= 680 && giftNumber <= 729 )//GIFT_FREE_SPELLS
			{

				this.newAngle = this.newAngle + ( this.degreesPerItem * 4);

				this.mainFsm.currentGiftType = GiftType.GIFT_FREE_SPELLS;
				this.mainFsm.restartGiftType = GiftType.GIFT_FREE_SPELLS;
			}
			if( giftNumber >= 730 && giftNumber <= 779 )//GIFT_WALL_INVULNERABLE
			{


				this.newAngle = this.newAngle + ( this.degreesPerItem * 5);

				this.mainFsm.currentGiftType = GiftType.GIFT_WALL_INVULNERABLE;
				this.mainFsm.restartGiftType = GiftType.GIFT_WALL_INVULNERABLE;
			}
			if( giftNumber >= 780 && giftNumber <= 829 )//GIFT_DEMON_SHIELD_FIVE_HUNDRED
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 8);

				this.mainFsm.currentGiftType = GiftType.GIFT_DEMON_SHIELD_FIVE_HUNDRED;
				this.mainFsm.restartGiftType = GiftType.GIFT_DEMON_SHIELD_FIVE_HUNDRED;
			}
			if( giftNumber >= 830 && giftNumber <= 869 )//GIFT_DEMON_SPAWN
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 7);

				this.mainFsm.currentGiftType = GiftType.GIFT_DEMON_SPAWN;
				this.mainFsm.restartGiftType = GiftType.GIFT_DEMON_SPAWN;
			}
			if( giftNumber >= 870 && giftNumber <= 909 )//GIFT_BOMB_ARROWS
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 16);
                
				this.mainFsm.currentGiftType = GiftType.GIFT_BOMB_ARROWS;
				this.mainFsm.restartGiftType = GiftType.GIFT_BOMB_ARROWS;
			}
			if( giftNumber >= 910 && giftNumber <= 949 )//GIFT_SOUL_HARVEST
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 11);
				
				this.mainFsm.currentGiftType = GiftType.GIFT_SOUL_HARVEST;
				this.mainFsm.restartGiftType = GiftType.GIFT_SOUL_HARVEST;
			}
			if( giftNumber >= 950 && giftNumber <= 979 )//GIFT_BLOOD_BATH
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 13);

				this.mainFsm.currentGiftType = GiftType.GIFT_BLOOD_BATH;
				this.mainFsm.restartGiftType = GiftType.GIFT_BLOOD_BATH;
			}
			if( giftNumber >= 980 && giftNumber <= 999 )//GIFT_FLICK_EVERYTHING
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 17);

				this.mainFsm.currentGiftType = GiftType.GIFT_FLICK_EVERYTHING;
				this.mainFsm.restartGiftType = GiftType.GIFT_FLICK_EVERYTHING;
			}
			// The diamonds are credited and the event is tracked right away during the roll,
			// before the wheel has finished turning.
			if( giftNumber >= 1000 && giftNumber <= 1001 )//GIFT_ADD_DIAMONDS
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 15);

				this.mainFsm.currentGiftType = GiftType.GIFT_ADD_DIAMONDS;
				this.mainFsm.restartGiftType = GiftType.GIFT_ADD_DIAMONDS;
				SwGameInstance.UpdateCurrency( SwGameInstance.Currency.Diamonds, 50 );
                SwPersistentFsm.TrackGameEvent("Won50Diamonds", null);
			}
			
			//phase final
			this.newAngle = this.newAngle - ( this.degreesPerItem / 2 );
			// Offsets 0, 1 and 2 add a third, half or three quarters of a slot, so the final angle
			// sits 3.33 before, at, or 5 past the slot multiple.
			int innerOffset = LgBaseClass.RandomInt(0,2);
			if(innerOffset == 0)
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem / 3);
			}
			else if(innerOffset == 1)
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem / 2);
			}
			else if(innerOffset == 2)
			{
				this.newAngle = this.newAngle + ( this.degreesPerItem * 0.75f);
			}


			this.wheelID = EvbeNia.LgAudioManager.PlaySfx(this.mainFsm.wheelSFX);

			// The eased spin starts from the wheel's current z angle, so each spin carries on from
			// where the last one stopped.
			this.currentSpinRotation = this.mainFsm.prizeWheelGameObject.transform.eulerAngles.z;
			this.currentSpinTime = 0;
			// This value is kept only inside SpinningState and is reset to 0 on each entry.
			this.currentDegree = this.currentDegree + this.newAngle;


		}
		
		private void StopWheel()
		{
			this.mainFsm.isSpinning = false;
			
			this.mainFsm.SwapState(this.mainFsm.awardPrizeState);
		}
		
		/// <summary>
		/// Swings the pointer toward -8 degrees over tickDuration, then back to 0 over the fixed
		/// start duration; reaching either end flips the direction and resets the swing timer.
		/// </summary>
		private void AnimateTicker()
		{
			if( this.ticker.directionCoefficient > 0.0f)
					{
				this.ticker.zAngle = Mathfx.Lerp(0.0f, this.ticker.GetMinAngle(), this.ticker.currentTickTime/this.ticker.tickDuration);
				Vector3 rotation = this.ticker.tickerObject.transform.eulerAngles;
				rotation.z = this.ticker.zAngle;
				this.ticker.tickerObject.transform.eulerAngles = rotation;
				if( this.ticker.zAngle <= this.ticker.GetMinAngle())
				{
					this.ticker.directionCoefficient = this.ticker.directionCoefficient * -1;
					this.ticker.currentTickTime = 0.0f;
				}
			}
			else
			{
				this.ticker.zAngle = Mathfx.Lerp(this.ticker.GetMinAngle(), 0.0f, this.ticker.currentTickTime/this.ticker.GetStartDuration());
				Vector3 rotation = this.ticker.tickerObject.transform.eulerAngles;
				rotation.z = this.ticker.zAngle;
				this.ticker.tickerObject.transform.eulerAngles = rotation;
				if( this.ticker.zAngle >= 0.0f)
				{
					this.ticker.directionCoefficient = this.ticker.directionCoefficient * -1;
					this.ticker.currentTickTime = 0.0f;
					// Each full swing adds 0.02 seconds, so the swings take 0.05, 0.07, 0.09
					// seconds and so on, and the pointer slows as the spin goes on.
					this.ticker.tickDuration = this.ticker.tickDuration + 0.02f;
				}
			}
			this.ticker.currentTickTime += GetDeltaTime();
			
		}
		
		/// <summary>
		/// Setting currentSpinTime to spinDuration makes the next DoUpdate take the finishing
		/// branch, and the wheel is placed at its target angle at once, with its sound stopped.
		/// </summary>
		public void HaltSpin()
		{
			this.currentSpinTime = this.spinDuration;
			this.currentSpinRotation = this.newAngle;
			Vector3 rotation = this.mainFsm.prizeWheelGameObject.transform.eulerAngles;
			rotation.z = this.currentSpinRotation;
			this.mainFsm.prizeWheelGameObject.transform.eulerAngles = rotation;
			LgAudioManager.StopSfx(this.wheelID);
		}
		
		/// <summary>
		/// Steps the lightning and lever clips every frame, then moves the wheel while isSpinning
		/// is set; once the spin time runs out it goes on to the award state.
		/// </summary>
		public override void DoUpdate ()
		{

			if (this.mainFsm.lightningSprite.UpdateAnimaton(GetDeltaTime()) == true )
			{
				this.mainFsm.lightningSprite.HideSprite(true);
			}


			this.mainFsm.leverSprite.UpdateAnimaton(GetDeltaTime());
			// When the lever-up clip ends, the lever-down sprite is shown again at frame 0 so the
			// lever is ready for the next pull.
			if (this.mainFsm.leverUpSprite.UpdateAnimaton(GetDeltaTime()) == true )
			{
				this.mainFsm.leverUpSprite.HideSprite(true);
				this.mainFsm.leverUpSprite.PauseAnimation(true);
				this.mainFsm.leverUpSprite.SetFrame(0);
				this.mainFsm.leverSprite.HideSprite(false);
				this.mainFsm.leverSprite.SetFrame(0);
				
			}
			

			if(this.mainFsm.isSpinning)
			{
				if(this.currentSpinTime < this.spinDuration)
				{
					this.currentSpinTime = this.currentSpinTime + GetDeltaTime();
					// Sinerp eases out from the start angle to newAngle as currentSpinTime /
					// spinDuration goes from 0 to 1, so the wheel turns fast at first and settles
					// on the rolled slot.
					float cutAngle = Mathfx.Sinerp(this.currentSpinRotation, this.newAngle, this.currentSpinTime/this.spinDuration);
					AnimateTicker();
					Vector3 rotation = this.mainFsm.prizeWheelGameObject.transform.eulerAngles;
					rotation.z = cutAngle;
					this.mainFsm.prizeWheelGameObject.transform.eulerAngles = rotation;

				}
				else
				{
					// Clearing LeverPhase here keeps a leftover drag from moving the lever until a
					// new drag begins.
					this.mainFsm.LeverPhase = -1;
					this.currentSpinTime = 0;
					StopWheel();
				}
			}
			base.DoUpdate ();
		}
	}
	#endregion

	#region IntroState


	/// <summary>
	/// First-visit popup explaining the lever; closing it in either way grants the free first spin
	/// and opens the waiting state.
	/// </summary>
	protected class IntroState :
	SwInfoPopupState
	{
		private SwPrizeWheelSceneFsm mainFsm;

		public IntroState(LgFsm parent) : base(parent)
		{
			this.mainFsm = (SwPrizeWheelSceneFsm)parent;
			this.canBeToggledOff = true;
		}
		
		public override void EnterState()
		{
			this.popupContainer = LgiGUIManager.GetElement<iGUIContainer>("WoDPopup");
			this.popupContainer.setEnabled(true);
			this.popupContainer.GetComponentInChildren<iGUILabel>().label.text = "You're invited to play Wheel of \nDespair! Pull down on the lever to \nspin the wheel.";
			base.EnterState();
		}

		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}
		
		public override void ExitState()
		{
			this.popupContainer.setEnabled(false);
			
			base.ExitState();
		}

		/// <summary>
		/// Sets firstSpin and canSpin so the first pull after the intro is free and allowed.
		/// </summary>
		protected override void HandleOkClick()
		{
			LgAudioManager.PlaySfx("ButtonPress");			
			
			this.mainFsm.firstSpin = true;
			this.mainFsm.canSpin = true;			
			
			this.mainFsm.SwapState(this.mainFsm.waitingToSpinState);
		}
		
		protected override void SkipPopup()
		{
			this.mainFsm.firstSpin = true;
			this.mainFsm.canSpin = true;
			this.SwapState(this.mainFsm.waitingToSpinState);
		}
	}

	#endregion
	
	#region SpinCompleteState

	/// <summary>
	/// Shown once after the first spin of a first visit; it also re-enables the waiting panel and
	/// Continue before going back to waiting.
	/// </summary>
	protected class SpinCompleteState :
	SwTipPopupState
	{
		private SwPrizeWheelSceneFsm mainFsm;

		public SpinCompleteState(LgFsm parent) : base(parent)
		{
			this.mainFsm = (SwPrizeWheelSceneFsm)parent;
			this.canBeToggledOff = true;
		}
		
		public override void EnterState()
		{
			this.popupContainer = LgiGUIManager.GetElement<iGUIContainer>("SpinCompletePopup");
			this.popupContainer.setEnabled(true);
			this.popupContainer.GetComponentInChildren<iGUILabel>().label.text = "Congrats, you just played your \nfirst round of the Wheel of \nDespair. Would you like to spin \nagain? It only costs 5 souls per \nadditional spin (and your most \nrecent prize)!";
		
			// Called with false here, which appears to mark the first-visit prompt as already
			// shown.
			SwGameInstance.ShowPrizeWheelPopup(false);
			
			base.EnterState();
		}
		
		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}

		public override void ExitState()
		{
			this.popupContainer.setEnabled(false);

			base.ExitState();
		}

		/// <summary>
		/// The waiting panel is shown again and Continue enabled here in case they are still off
		/// after the spin.
		/// </summary>
		protected override void HandleOkClick()
		{
			if (LgiGUIManager.GetElement<iGUIContainer>("ctn_WaitingToSpin").enabled == false)
			{
				LgAudioManager.PlaySfx("ButtonPress");		
				LgiGUIManager.GetElement<iGUIContainer>("ctn_WaitingToSpin").setEnabled(true);
				LgiGUIManager.GetElement<iGUIButton>("btn_Continue").setEnabled(true);
			}
			
			// Spinning is unlocked only once the popup is closed, so the lever stays locked while
			// it is open.
			this.mainFsm.canSpin = true;
			this.mainFsm.SwapState(this.mainFsm.waitingToSpinState);
		}
		
		protected override void SkipPopup()
		{
			this.mainFsm.canSpin = true;
			this.SwapState(this.mainFsm.waitingToSpinState);
		}
	}

	#endregion
	
	#region AwardPrizeState

	/// <summary>
	/// Shows the title, text and image of the gift Phase1 picked, refreshes the soul counter, and
	/// on close re-arms spinning.
	/// </summary>
	protected class AwardPrizeState :
	SwTipPopupState
	{
		private SwPrizeWheelSceneFsm mainFsm;

		public AwardPrizeState(LgFsm parent) : base(parent)
		{
			this.mainFsm = (SwPrizeWheelSceneFsm)parent;
			this.canBeToggledOff = true;
		}
		
		public override void EnterState()
		{
			this.popupContainer = LgiGUIManager.GetElement<iGUIContainer>("TipPopup");
			this.popupContainer.setEnabled(true);
		
			// Every GiftType has a PopupDictionary entry, so each of these lookups finds a value
			// for whatever gift was rolled.
			string textureName = mainFsm.PopupDictionary[this.mainFsm.currentGiftType].imageName;
			LgiGUIManager.GetElement<iGUIPanel>("pnl_Popup", this.popupContainer).label.text = mainFsm.PopupDictionary[mainFsm.currentGiftType].title;
			LgiGUIManager.GetElement<iGUILabel>("lbl_GiftDescription", this.popupContainer).label.text = mainFsm.PopupDictionary[mainFsm.currentGiftType].text;

			LgiGUIManager.GetElement<iGUIImage>("GiftImage", this.popupContainer).image = LgBaseClass.FindMaterial(textureName).mainTexture;
			
			this.mainFsm.UpdateLocalSoulCounter();
			base.EnterState();
		}

		public override void ExitState()
		{
			this.popupContainer.setEnabled(false);
			
			base.ExitState();
		}			
		
		public override void DoUpdate ()
		{
			base.DoUpdate ();
		}

		/// <summary>
		/// Shared by both ways of closing the award popup, so OK and skip leave the spin flags the
		/// same.
		/// </summary>
		void HandleGifts()
		{

			// A roll that could not add souls because the pit was full makes the next spin free
			// again; every other result makes later spins cost five souls.
			if (mainFsm.currentGiftType == GiftType.GIFT_FIVE_SOULS_LIMIT)
			{
				this.mainFsm.firstSpin = true;
			}
			else
			{
				this.mainFsm.firstSpin = false;
			}

			this.mainFsm.canSpin = true;
			

			// On a first visit the spin-complete popup comes next, before waiting; later visits go
			// straight back to waiting.
			if (SwGameInstance.IsFirstPrizeWheelVisit())
			{
				this.mainFsm.SwapState(this.mainFsm.spinCompleteState);
			}
			else
			{
				this.mainFsm.SwapState(this.mainFsm.waitingToSpinState);
			}
		}

		protected override void HandleOkClick()
		{
			LgAudioManager.PlaySfx("ButtonPress");			
			HandleGifts();
		}
		
		protected override void SkipPopup()
		{
			HandleGifts();
		}
	}

	#endregion
	
	#endregion
}

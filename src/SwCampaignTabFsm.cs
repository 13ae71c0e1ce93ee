/*
 * Runs the campaign map tab as a state machine. Start builds the village map once, with crushed
 * villages for levels already passed and normal ones after. ShowTab then picks a first-visit help
 * popup, a building-unlock popup or the idle state. From idle, the play button either animates the
 * castle from the previous map slot to the current one and waits briefly, or from level 51 on
 * fades a countdown digit; both end by queuing LevelScene and loading LoadingScene. The animation,
 * delay and countdown states lock the menu tabs while they run, and states reach the tab's shared
 * objects through the parent cast to this class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;

public class SwCampaignTabFsm : SwTabFsm
{
	/// <summary>
	/// One leg of the castle animation: start and end screen positions, the leg's length in
	/// seconds, and the easing used between them.
	/// </summary>
	public struct CastleEasingPhase
	{
		public UnityEngine.Vector2 startPoint;
		public UnityEngine.Vector2 endPoint;
		public float duration;
		public InterpType interpolation;

		public CastleEasingPhase(UnityEngine.Vector2 sPoint, UnityEngine.Vector2 ePoint, float d, InterpType interp)
		{
			this.startPoint = sPoint;
			this.endPoint = ePoint;
			this.duration = d;
			this.interpolation = interp;
		}
	}





	private class CampaignTabIdleState : LgFsmState
	{
		private SwCampaignTabFsm mainFsm;

		/// <summary>
		/// Lives on the state object rather than in PlayerPrefs, so it lasts only as long as this
		/// tab machine.
		/// </summary>
		private bool hasSeenW3iOffer;

        public CampaignTabIdleState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwCampaignTabFsm)parent;
        }

        public override void EnterState()
        {
            LgiGUIManager.onlyInstance.AddListener(this);
            // The launch count defaults to 1 when missing, so the rating prompt needs a stored
            // count of at least 2.
            int numRuns = UnityEngine.PlayerPrefs.GetInt("NumLaunches", 1);

            // Stored as the text "true" or "false" and parsed back; a missing key reads as not
            // seen.
            bool hasSeenLinkPopup = bool.Parse(UnityEngine.PlayerPrefs.GetString("HasSeenRate", "false"));
            // The rating prompt needs a second or later launch, no earlier prompt and level 11 or
            // above. The flag is saved before asking, so the prompt appears once.
            if (numRuns >= 2 && !hasSeenLinkPopup && SwGameInstance.player.CurrentLevel >= 11)
            {
                UnityEngine.PlayerPrefs.SetString("HasSeenRate", "true");
                LgEtceteraWrapper.GetApi().AskForReviewNow("Rate us", "Please let us know what you think about StickWars 3 by rating this App! You'll earn 3 Diamonds as a thank you for supporting us!", LgCore.EngineParams.W3iPublisherPackageName, string.Empty);
            }
            else
            {
                // The very first idle entry only clears the first-time flag. The next entry shows
                // the featured offer if the service reports one, and marks it seen either way so
                // this state object does not try again.
                if (!SwGlobals.firstTimeAtCampaignTab && !hasSeenW3iOffer)
                {
                    if (LgW3iPublisherManager.GetApi().IsAvailable())
                    {
                        LgW3iPublisherManager.GetApi().ShowFeaturedOffer();
                    }
                    hasSeenW3iOffer = true;
                }
                else
                {
                    SwGlobals.firstTimeAtCampaignTab = false;
                }
            }

        }


        public override void ExitState()
        {
            LgiGUIManager.onlyInstance.RemoveListener(this);
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

		/// <summary>
		/// Buttons are matched by a substring of their name. Only the play button reports the click
		/// as handled.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;

			if (caller.name.Contains("SWPlayButton"))
			{
				LgAudioManager.PlaySfx("ButtonPress", 0.0f);
				// Levels below StageCuttoff (51) fly the castle to the next map slot; from 51 on
				// the countdown plays instead. Level 50 animates, 51 counts down.
				if (SwGameInstance.player.CurrentLevel < SwCampaignTabFsm.StageCuttoff)
				{
					this.mainFsm.SwapState(this.mainFsm.animateCastleState);
				}
				else
				{
					mainFsm.SwapState(mainFsm.countdownState);
				}

				handled = true;
			}

			if (caller.name.Contains("btn_LevelUp"))
			{
				// The level buttons are enabled only with cheats on (see Start); each changes the
				// level and reloads the campaign menu scene.
				SwGameInstance.player.CurrentLevel++;
                LgCore.LoadLevel("CampaignMenuScene");
			}
			
			if (caller.name.Contains("btn_LevelDown"))
			{
				SwGameInstance.player.CurrentLevel--;
                LgCore.LoadLevel("CampaignMenuScene");
			}

			return handled;
		}
	}





	private class AnimatingCastleState : LgFsmState
	{
		/// <summary>
		/// Lift in screen units used by the rise, hover and drop phases.
		/// </summary>
		const int castleFloatHeight = 25;

		private SwCampaignTabFsm mainFsm;
		private List<CastleEasingPhase> phaseList;
		/// <summary>
		/// phaseIndex picks the entry of phaseList being played; phaseTime is the seconds spent in
		/// it so far.
		/// </summary>
		private int phaseIndex;
		private float phaseTime;

		public AnimatingCastleState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwCampaignTabFsm)parent;
			this.phaseList = new List<CastleEasingPhase>();
		}

		public override void EnterState()
		{
			LgiGUIManager.onlyInstance.AddListener(this);
			// Tabs stay locked until ExitState unlocks them.
			SwCampaignMenuSceneFsm.LockTabs(true);

			//create phase list
			phaseList.Clear();
			// The castle goes from the previous level's slot to the current one. Start raises the
			// level to at least 2, so the start index is at least 1. The four phases run in order:
			// rise 1.5 s, glide 1.0 s, hover 0.3 s, drop 0.9 s, 3.7 s in all.
			UnityEngine.Vector2 startCoords = SwGameUtils.ToDroidScreenCoords(SwGlobals.mapPositions[SwGameInstance.player.CurrentLevel - 1]);
			UnityEngine.Vector2 endCoords = SwGameUtils.ToDroidScreenCoords(SwGlobals.mapPositions[SwGameInstance.player.CurrentLevel]);

			//move up
			this.phaseList.Add(new CastleEasingPhase(startCoords, 
			                                    startCoords + new UnityEngine.Vector2(0.0f, castleFloatHeight),
			                                    1.5f,
			                                    InterpType.Sinerp));

			//move over
			this.phaseList.Add(new CastleEasingPhase(startCoords + new UnityEngine.Vector2(0.0f, castleFloatHeight), 
			                                    endCoords + new UnityEngine.Vector2(0.0f, castleFloatHeight),
			                                    1.0f,
			                                    InterpType.Hermitite));
			
			//wait in place for a while
			this.phaseList.Add(new CastleEasingPhase(endCoords + new UnityEngine.Vector2(0.0f, castleFloatHeight),
			                                    endCoords + new UnityEngine.Vector2(0.0f, castleFloatHeight),
			                                    0.3f,
			                                    InterpType.Linear));

			//slam down
			this.phaseList.Add(new CastleEasingPhase(endCoords + new UnityEngine.Vector2(0.0f, castleFloatHeight), 
			                                    endCoords,
			                                    0.9f,
			                                    InterpType.EaseInBack));
			//initialize vars
			this.phaseIndex = 0;

			//cloud puff
			mainFsm.cloudPuff = LgBaseClass.FindGameObject("Particle_CastlePound").GetComponent<UnityEngine.ParticleSystem>();
            // The particle effect sits at the landing point, 5 units further along z than the
            // castle; SlightDelayState plays it on entry.
            mainFsm.cloudPuff.transform.position = new UnityEngine.Vector3(endCoords.x, endCoords.y, mainFsm.castle.transform.position.z + 5f);
		}


		public override void DoUpdate()
		{
			//at the end of all phases, go straight to loading scene
			if (this.phaseIndex >= phaseList.Count)
			{
				// Once the drop phase is done, the next update moves to the delay state, which
				// plays the puff and the landing sound.
				SwapState(mainFsm.slightDelayState);
				return;
			}

			
			//update the phase time
			this.phaseTime += this.GetDeltaTime();
            
            //update the position, based on the current phase
            UnityEngine.Vector2 newPos = new UnityEngine.Vector2();
			// x and y are eased separately with t = phaseTime / duration. For example, 0.75 s into
			// the 1.5 s rise gives t = 0.5.
			newPos.x = LgMath.InterpOnType(phaseList[phaseIndex].interpolation, phaseList[phaseIndex].startPoint.x, phaseList[phaseIndex].endPoint.x, this.phaseTime/phaseList[phaseIndex].duration, true);
			newPos.y = LgMath.InterpOnType(phaseList[phaseIndex].interpolation, phaseList[phaseIndex].startPoint.y, phaseList[phaseIndex].endPoint.y, this.phaseTime/phaseList[phaseIndex].duration, true);
			mainFsm.castle.transform.position = new UnityEngine.Vector3(newPos.x, newPos.y, mainFsm.castle.transform.position.z);

			//test if we should transition to the next phase
			if (this.phaseTime > phaseList[phaseIndex].duration)
			{
				phaseIndex++;
				this.phaseTime = 0.0f;
			}

		}

		public override void ExitState()
		{
			SwCampaignMenuSceneFsm.LockTabs(false);
			LgiGUIManager.onlyInstance.RemoveListener(this);
		}

		/// <summary>
		/// Any click jumps to the drop phase (index 3) with its time already at the full 0.9 s. The
		/// next update draws the drop with t just past 1 and then moves past the last phase. The
		/// click is still reported as not handled.
		/// </summary>
		public override bool iGUIClickEvent(iGUIElement caller)
		{
			bool handled = false;
			//jump all phases to their last point
			phaseIndex = 3;
			phaseTime = phaseList[phaseIndex].duration;


			return handled;
		}
	}




	private class SlightDelayState : LgFsmState
	{
		private SwCampaignTabFsm mainFsm;
		private string castleLandingSFX;

		public SlightDelayState(LgFsm parent) : base(parent)
		{
			mainFsm = (SwCampaignTabFsm)parent;
			// Sound effect name passed to the audio manager when the castle lands.
			castleLandingSFX = "CastleLand";
		}

		public override void EnterState()
		{
			SwCampaignMenuSceneFsm.LockTabs(true);

            mainFsm.cloudPuff.Play();
			LgAudioManager.PlaySfx(castleLandingSFX, 0.0f);
		}


		public override void DoUpdate()
		{
			// Once more than 1.1 s have passed by GetDeltaTimeSinceLastState, letting the puff and
			// sound play, LevelScene is queued and the loading scene loads.
			if (this.GetDeltaTimeSinceLastState() > 1.1f)
			{
				LgSilentSceneLoader.SceneToLoad = "LevelScene";
				LgCore.LoadLevel("LoadingScene");
			}
		}

		public override void ExitState()
		{
			SwCampaignMenuSceneFsm.LockTabs(false);
		}
	}


		private class Final10CountdownState : LgFsmState
	{
		private iGUIImage countdownNumber;

        public Final10CountdownState(LgFsm parent)
            : base(parent) { }

        public override void EnterState()
		{
			SwCampaignMenuSceneFsm.LockTabs(true);

			// The digit image is chosen by levels left until 60: level 51 gives img_Digit9 and
			// level 59 gives img_Digit1.
			int level = 60 - SwGameInstance.player.CurrentLevel;
			this.countdownNumber = LgiGUIManager.GetElement<iGUIImage>("img_Digit" + level);
			this.countdownNumber.enabled = true;
		}


		public override void DoUpdate()
		{
			// Opacity drops linearly from 1 to 0 over the first second of the state, and after
			// that second the level scene loads.
			this.countdownNumber.opacity = LgMath.InterpOnType(InterpType.Linear, 1.0f, 0.0f, this.GetDeltaTimeSinceLastState(), true);

			if (this.GetDeltaTimeSinceLastState() > 1.0f)
			{
				LgSilentSceneLoader.SceneToLoad = "LevelScene";
				LgCore.LoadLevel("LoadingScene");
			}
		}

		public override void ExitState()
		{
			SwCampaignMenuSceneFsm.LockTabs(false);
		}
	}


	/// <summary>
	/// Fills the title, body and icon for the current level before the base popup logic runs, and
	/// marks that level's popup as seen at once. Both the ok and the skip paths return to idle.
	/// </summary>
	public class UnlockPopupState : SwInfoPopupState
	{
		private SwCampaignTabFsm mainFsm;
		private string titleText;
		private string bodyText;
		private string iconTexture;

        public UnlockPopupState(LgFsm parent)
            : base(parent)
        {
            mainFsm = (SwCampaignTabFsm)parent;
            this.canBeToggledOff = true;
        }

        public override void EnterState()
        {
            // Texts are set before base.EnterState so that ShowPopup reads this level's values.
            SetPopupInfo();
            base.EnterState();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        protected override void ShowPopup()
        {
            base.CreatePopup(titleText, bodyText, LgBaseClass.FindTexture(iconTexture));
        }

        protected override void HandleOkClick()
        {
            LgAudioManager.PlaySfx("ButtonPress", 0.0f);
            SwapState(mainFsm.idleState);
        }

        protected override void SkipPopup()
        {
            SwapState(mainFsm.idleState);
        }

        /// <summary>
        /// The cases are the same levels as in TestCurrentLevelForPopup. Level 20 picks unlocked or
        /// locked wording from the game settings. Other levels get placeholder text and keep
        /// iconTexture as it was.
        /// </summary>
        private void SetPopupInfo()
        {
            switch (SwGameInstance.player.CurrentLevel)
            {
                case 3:
                    titleText = SwGameStrings.GetString("HelpPopupUnlockSoulpitTitle");
                    bodyText = SwGameStrings.GetString("HelpPopupUnlockSoulpitBody");
                    iconTexture = "SoulpitButtonNormal";
                    SwGameInstance.player.SoulpitUnlockPopupSeen = true;
                    break;
                case 5:
                    titleText = SwGameStrings.GetString("HelpPopupUnlockLabTitle");
                    bodyText = SwGameStrings.GetString("HelpPopupUnlockLabBody");
                    iconTexture = "GhouGlueButtonNormal";
                    SwGameInstance.player.LabUnlockPopupSeen = true;
                    break;
                case 10:
                    titleText = SwGameStrings.GetString("HelpPopupUnlockBoneyardTitle");
                    bodyText = SwGameStrings.GetString("HelpPopupUnlockBoneyardBody");
                    iconTexture = "ArcherButtonNormal";
                    SwGameInstance.player.BoneyardUnlockPopupSeen = true;
                    break;
                case 15:
                    titleText = SwGameStrings.GetString("HelpPopupUnlockNecroTitle");
                    bodyText = SwGameStrings.GetString("HelpPopupUnlockNecroBody");
                    iconTexture = "NecroButtonNormal";
                    SwGameInstance.player.NecroTowerUnlockPopupSeen = true;
                    break;
                case 20:
                    if (SwGameInstance.settings.GiantCliffUnlocked)
                    {
                        titleText = SwGameStrings.GetString("HelpPopupUnlockGiantCliffTitle");
                        bodyText = SwGameStrings.GetString("HelpPopupUnlockGiantCliffBody");
                    }
                    else
                    {
                        titleText = SwGameStrings.GetString("HelpPopupUnlockGiantCliffLockedTitle");
                        bodyText = SwGameStrings.GetString("HelpPopupUnlockGiantCliffLockedBody");
                    }
                    iconTexture = "GiantButtonNormal";
                    SwGameInstance.player.GiantUnlockPopupSeen = true;
                    break;
                default:
                    titleText = "Oops";
                    bodyText = "You should never see this message, but nothing important is broken. Thanks and have a nice day.";
                    break;
            }
        }

	}

	//general constants
	private const int StageCuttoff = 51;

	//state objects
	private CampaignTabIdleState idleState;
	private AnimatingCastleState animateCastleState;
	private Final10CountdownState countdownState;
	private UnlockPopupState popupState;
	private SwFirstVisitState firstVisitState;
	private SlightDelayState slightDelayState;

	//stuff
	private bool isIntitialized;
	/// <summary>
	/// Parent of the cloned villages, shown and hidden with the tab.
	/// </summary>
	private UnityEngine.GameObject villageParent;
	private UnityEngine.GameObject campaignMapTrail;
	/// <summary>
	/// Map shown instead of the trail, castle and villages from level 51 on.
	/// </summary>
	private UnityEngine.GameObject campaignMapL10;
	private UnityEngine.GameObject castle;
    private UnityEngine.ParticleSystem cloudPuff;
	private iGUILabel nextLevel;
	
	
	/// <summary>
	/// Every state is created once here and reused; the first-visit state is given idleState as the
	/// state it goes to next.
	/// </summary>
	public SwCampaignTabFsm() : base("SwCampaignTabFsm", "pnl_CampaignTab")
	{

		this.idleState = new CampaignTabIdleState(this);
		this.animateCastleState = new AnimatingCastleState (this);
		this.countdownState = new Final10CountdownState(this);
		this.popupState = new UnlockPopupState(this);
		this.firstVisitState = new SwFirstVisitState(this, SwGameStrings.GetString("HelpPopupEnterCampaignTitle"), SwGameStrings.GetString("HelpPopupEnterCampaignBody"), this.idleState, "WarButtonNormal1");
		this.slightDelayState = new SlightDelayState(this);
		
	}

	public override void Start()
	{
		
		base.Start();
		
		// The current state is cleared first; the setup below runs only on the first Start of this
		// instance.
		SwapState(null);

		if (!this.isIntitialized)
		{
			if (SwGameInstance.player.CurrentLevel < 2)
			{
				// Raising the level to 2 keeps CurrentLevel - 1 at 1 or above when it is used as a
				// map index.
				SwGameInstance.player.CurrentLevel = 2;
			}
			
			this.campaignMapTrail = LgBaseClass.FindGameObject("CampaignMapTrail");
			this.campaignMapL10 = LgBaseClass.FindGameObject("CampaignMapL10");
			this.villageParent = LgBaseClass.FindGameObject("Villages");
			this.castle = LgBaseClass.FindGameObject("Castle");
			
			this.nextLevel = LgiGUIManager.GetElement<iGUILabel>("lbl_NextLevel");
			
			//initialize the map
			UnityEngine.GameObject normalVillage = LgBaseClass.FindGameObject("VillageNormal");
			UnityEngine.GameObject crushedVillage = LgBaseClass.FindGameObject("VillageCrushed");
			float zPos = normalVillage.transform.position.z;

			// One village per map slot: slots below CurrentLevel are crushed and the rest are
			// normal. At level 4, slots 0 to 3 are crushed and slot 4 onward normal.
			for (int i = 0; i < SwGlobals.mapPositions.Length; i++)
			{
				UnityEngine.GameObject village;
				if (i < SwGameInstance.player.CurrentLevel)
				{
					village = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(crushedVillage);
				}
				else
				{
					village = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(normalVillage);
				}
				village.transform.parent = villageParent.transform;
				village.transform.position = SwGameUtils.ToDroidScreenCoords(SwGlobals.mapPositions[i].x, SwGlobals.mapPositions[i].y, zPos);
			}
			// The templates stay in the scene but are hidden, and the clones stay inactive until
			// ShowTab.
			normalVillage.GetComponent<UnityEngine.MeshRenderer>().enabled = false;
			crushedVillage.GetComponent<UnityEngine.MeshRenderer>().enabled = false;
			this.villageParent.SetActiveRecursively(false);
			
			LgiGUIManager.GetElement<iGUIButton>("btn_LevelDown").enabled = LgDebugManager.IsCheatsEnabled();
			LgiGUIManager.GetElement<iGUIButton>("btn_LevelUp").enabled = LgDebugManager.IsCheatsEnabled();

			if (SwGameInstance.player.CurrentLevel < SwCampaignTabFsm.StageCuttoff)
			{
				// From the cutoff on the castle is not placed, because the L10 map is shown
				// instead.
				castle.transform.position = SwGameUtils.ToDroidScreenCoords(SwGlobals.mapPositions[SwGameInstance.player.CurrentLevel - 1].x, SwGlobals.mapPositions[SwGameInstance.player.CurrentLevel - 1].y, castle.transform.position.z);
			}

			// The label shows CurrentLevel as it stands after the raise to at least 2.
			this.nextLevel.label.text = "Next Level: " + SwGameInstance.player.CurrentLevel;

			this.isIntitialized = true;
		}
		
	}
	
	/// <summary>
	/// The first visit comes before unlock popups; next is an unseen popup for this level,
	/// otherwise idle. Below 51 the villages, castle and trail are shown; from 51 on only the L10
	/// map.
	/// </summary>
	public override void ShowTab()
	{
		if (!SwGameInstance.player.CampaignPopupSeen)
		{
			SwGameInstance.player.CampaignPopupSeen = true;
			this.SwapState(this.firstVisitState);
		}
		else if (this.TestCurrentLevelForPopup(SwGameInstance.player.CurrentLevel))
		{
			this.SwapState(this.popupState);
		}
		else
		{
			this.SwapState(this.idleState);
		}

		if (SwGameInstance.player.CurrentLevel < SwCampaignTabFsm.StageCuttoff)
		{
			this.villageParent.SetActiveRecursively(true);

			this.castle.GetComponent<UnityEngine.MeshRenderer>().enabled = true;
			this.campaignMapTrail.GetComponent<UnityEngine.MeshRenderer>().enabled = true;
		}
		else
		{
			this.campaignMapL10.GetComponent<UnityEngine.MeshRenderer>().enabled = true;
		}
		
		base.ShowTab();
	}
	
	public override void HideTab()
	{
		// Hiding turns every map visual off, whichever set ShowTab turned on.
		this.villageParent.SetActiveRecursively(false);


		this.campaignMapTrail.GetComponent<UnityEngine.MeshRenderer>().enabled = false;
		this.campaignMapL10.GetComponent<UnityEngine.MeshRenderer>().enabled = false;
		this.castle.GetComponent<UnityEngine.MeshRenderer>().enabled = false;
		base.HideTab();
	}
	
	public override void Stop()
	{
		
		base.Stop();
		
	}

	/// <summary>
	/// True only when the level is 3, 5, 10, 15 or 20 and that building's seen flag is false. Level
	/// 10 with BoneyardUnlockPopupSeen false gives true; level 11 gives false.
	/// </summary>
	private bool TestCurrentLevelForPopup(int level)
	{
		List<int> popupLevels = new List<int>{3,5,10,15,20};
		Dictionary<int, bool> popupsSeen = new Dictionary<int, bool>{{3, SwGameInstance.player.SoulpitUnlockPopupSeen}, {5, SwGameInstance.player.LabUnlockPopupSeen}, {10, SwGameInstance.player.BoneyardUnlockPopupSeen}, {15, SwGameInstance.player.NecroTowerUnlockPopupSeen}, {20, SwGameInstance.player.GiantUnlockPopupSeen}};
		bool showPopup = false;

		foreach (int i in popupLevels)
		{
			if (level == i)
			{
				bool seen;
				// Every listed level has an entry, so the lookup always finds one.
				popupsSeen.TryGetValue(i, out seen);
				if (!seen)
				{
					showPopup = true;
				}
				break;
			}
		}

		return showPopup;
	}
}

using Ionic.Zlib;
using iGUI;
using UnityEngine;
using System;
using System.IO;
using System.Collections; 
using System.Collections.Generic;
using System.Reflection;
using EvbeNia.FsmManagement;
using EvbeNia.DataManagement;
using EvbeNia.ExternalIntegration;
using EvbeNia.DeviceCommunication;
using EvbeNia.UI;
using System.Linq;
using System.Runtime.Remoting;
using EvbeNia.Networking;

namespace EvbeNia
{
	/// <summary>
	/// EvbeNia's Core singleton object (WE ARE NOT A SINGLETON). 
	/// This class is instantiation from Init.cs. 
	/// 
	/// Specifically, the static function Create() is called by Init.cs to create the core
	/// object. Lg Core is reactive to Unity messages, and calls predefined handling code for 
	/// managers including: Audio, Animation, FSM, I/O, Web Services, and whatever other game-specific managers have been defined.
	/// 
	/// Do not construct an instance of this class by any other means.
	/// </summary>
	public sealed class LgCore
	{
		public const string EXCEPTION_PREF = "LgCoreException";
		public const string POLITE_QUIT_PREF = "LgCorePoliteQuit";
		public const string UNCAUGHT_CRASHES_PREF = "LgCoreUncaughtCrashes";
		public const string TOTAL_CRASHES_PREF = "LgCoreTotalCrashes";
		public const float SAVE_RUNTIME_INTERVAL_SECONDS = 300f;

		private static LgCore _onlyInstance;
		
		public static LgCore onlyInstance
		{
			get{ return _onlyInstance; }
			private set{ _onlyInstance = value; }
		}
		
		public string GetEmailBody(string body = "Please describe your bug: ")
		{
			int fsmCount = 0;
			string emailBody = "<html><head></head><body>" + 
									body + "<br/><br/><br/><br/>" + 
									"User ID ===================================== <br/>" +
									(LgParseManager.onlyInstance != null && LgParseManager.GetApi().IsFacebookLoggedIn() ? 
									"PID : " + LgParseManager.GetApi().GetUserId() + "<br/>" + "FID : " + LgParseManager.GetApi().GetUserFacebookId() + "<br/>" : 
									"PID and FID not available.<br/>") +
									"Device Stats ===================================== <br/>" +
									"UUID : " + SystemInfo.deviceUniqueIdentifier + "<br/>" +
									"Platform : " + Application.platform + "<br/>" +
									"OS : " + SystemInfo.operatingSystem + "<br/>" +
									"Device Model : " + SystemInfo.deviceModel + "<br/>" +
									"Device Name : " + SystemInfo.deviceName + "<br/>" +
									"Screen : " + Screen.width + "x" + Screen.height + "<br/>" +
									"System Stats ===================================== <br/>" +
									"System Memory : " + SystemInfo.systemMemorySize + "<br/>" +
									"Graphics Memory : " + SystemInfo.graphicsMemorySize + "<br/>" +
									"Graphics Device ID: " + SystemInfo.graphicsDeviceID + "<br/>" +
									"Graphics Device Name : " + SystemInfo.graphicsDeviceName + "<br/>" +
									"Graphics Device Version : " + SystemInfo.graphicsDeviceVersion + "<br/>" +
									"Processor Type: " + SystemInfo.processorType + "<br/>" +
									"Caching Space Available: " + Caching.spaceFree + "<br/>" +
									"Caching Space Used: " + Caching.spaceOccupied + "<br/>" +
									"Game Specific Stats ===================================== <br/>" +
									"GameFsm : " + PersistentFsmName + "<br/>" +
									"Game Version : " + EngineParams.GameVersion + "<br/>" +
									"Release Date : " + EngineParams.buildDate + "<br/>" +
									"Distribution Portal : " + EngineParams.DistributionPortal + "<br/>" +
									"Active FSMs ===================================== <br/>" +
									LgFsmManager.ListActiveFsms(out fsmCount) + "<br/>";

			// If we have a callback registered, call it
			if (OnCrashGetGameData != null)
			{
				try
				{
					emailBody += "Game Context ===================================== <br/>";
					emailBody += OnCrashGetGameData() + "<br/>";
				}
				catch (Exception e)
				{
					Debug.LogError("Game crash context threw exception: " + e.Message);
					emailBody += "Game crash context threw exception: " + e.Message;
					emailBody += "<br/>";
				}
			}

			emailBody += "</body></html>";
			
			return emailBody;
		}

		private LgCore(EvbeNiaParams eParams)
		{
			// No errors expected in this function
			EngineParams = eParams;

			if (eParams.runtimeVarsName.Length == 0)
			{
				eParams.runtimeVarsName = eParams.persistentFsmName + "RuntimeVars";
			}
			
			DebugAssert(eParams.buildDate.Length != 0, "Must set game buildDate in engine params");

			if (PlayerPrefs.GetInt(EXCEPTION_PREF, 0) == 1)
			{
				PlayerPrefs.SetInt(EXCEPTION_PREF, 0);
				PlayerPrefs.Save();
				Debug.LogWarning("Detected bad shutdown last session.");
			}

			if (PlayerPrefs.GetInt(POLITE_QUIT_PREF, 0) == 1)
			{
				// Log to mixpanel
				LgBaseClass.DebugLogWarning("Tracking event on MixPanel \'UncaughtCrash\'");
				int total = PlayerPrefs.GetInt(UNCAUGHT_CRASHES_PREF, 0);
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties.Add("TotalUncaughtCrashes", ++total);
				LgMixpanel.TrackEventWithProperties("UncaughtCrash", properties, true, true, true);
				PlayerPrefs.SetInt(UNCAUGHT_CRASHES_PREF, total);
			}

			PlayerPrefs.SetInt(POLITE_QUIT_PREF, 1);
			PlayerPrefs.Save();

			// set up runtime data
			RuntimeVars = new LgRuntimeVars( eParams.runtimeVarsVersionArray );

			// Store when the core started.
			LgRuntimeVars.PrintSaveTime();
		}

		// Create is call from init.cs
		public static void Create(EvbeNiaParams eParams)
		{
			// NOTE: This handles all errors, hence the "No errors expected in this function" comment
			// No errors expected in this function
			try
			{
				GameObject go = GameObject.Find("LgCoreLoader");

				if (eParams == null)
				{
					Debug.LogError("null eParams passed to EvbeNia.Create()");
					return;
				}

				if ((go != null) || (onlyInstance != null))
				{
					Debug.LogError("LgCore already created.");
					return;
				}

				onlyInstance = new LgCore(eParams);
				
				go = new GameObject("EvbeNia");
				go.AddComponent("LgCoreMonobehavior");
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			catch(Exception e)
			{
				Debug.LogError("Crash creating LgCore:" + e.Message);
			}
		}
		
		// Managers register themselves into a list that's instantiated inside the singleton. This allows
		// subclasses to override the list creation functions and add custom managers based on project. :)
		public static void AddManager(LgManager manager)
		{
			DebugAssert(onlyInstance != null, "LgCore is null");
			DebugAssert(onlyInstance.ManagerList != null, "Manager list is null");
			DebugAssert(manager != null, "Manager is null");
			onlyInstance.ManagerList.Add(manager);
		}

		// Accessor and mutator for the persistent FSM.
		public static LgPersistentFsm CorePersistentFsm
		{
			get{ return singletonPersistentFsm; }
			set{ singletonPersistentFsm = value; }
		}

		//Returns the static runtime data
		public LgRuntimeVars GetRuntimeVars()
		{
			// No errors expected in this function
			DebugAssert(onlyInstance != null, "Engine not initialized");
			return onlyInstance.RuntimeVars;
		}
		
		// Checks if debug tools are enabled
		public static bool IsDebug()
		{
			return EngineParams.ShowDebugOutput;
		}

		private static void RecordCrash(string type, Exception e)
		{
			int total = PlayerPrefs.GetInt(TOTAL_CRASHES_PREF, 0);

			Dictionary<string, object> properties = new Dictionary<string, object>();

			total += 1;
			properties.Add("TotalCrashes", string.Empty + total);
			properties.Add("TimeSinceGameStart", string.Empty + Time.fixedTime);
			properties.Add("SceneLoaded", Application.loadedLevelName);

			// Get open fsms, split them up into LgFsms, DmFsms and GameFsms
			int dummy = 0;
			string LgFsms = string.Empty;
			string DmFsms = string.Empty;
			string GameFsms = string.Empty;
			try
			{
				SplitFsmList(out LgFsms, out DmFsms, out GameFsms);
				LgFsms = LgFsms.Replace("EvbeNia.", string.Empty);
				LgFsms = LgFsms.Replace("Lg", string.Empty);
				LgFsms = LgFsms.Replace("Fsm", string.Empty);
				LgFsms = LgFsms.Replace("State", string.Empty);
				if (LgFsms.Length > 0)
				{
					properties.Add("ActiveLgFsms", LgFsms);
				}

				DmFsms = DmFsms.Replace("Dm", string.Empty);
				DmFsms = DmFsms.Replace("Fsm", string.Empty);
				DmFsms = DmFsms.Replace("State", string.Empty);
				if (DmFsms.Length > 0)
				{
					properties.Add("ActiveDmFsms", DmFsms);
				}

				GameFsms = GameFsms.Replace("Fsm", string.Empty);
				GameFsms = GameFsms.Replace("State", string.Empty);
				if (GameFsms.Length > 0)
				{
					properties.Add("ActiveGameFsms", GameFsms);
				}
			}
			catch (Exception)
			{
				// no need
			}

			string callstack = "unavailable";
			string exceptionMessage = string.Empty;
			if (e != null)
			{
				exceptionMessage = e.Message;
				properties.Add("ExceptionMessage", e.Message);
				if (e.InnerException != null && e.InnerException.StackTrace != null && e.InnerException.StackTrace.Length > 0)
				{
					properties.Add("ExceptionInnerMessage", e.InnerException.Message);
					LgBaseClass.DebugLog("orig inner string: " + e.InnerException.StackTrace);
					callstack = LgBaseClass.ParseCaller(e.InnerException.StackTrace, false);
				}
				else if (e.StackTrace != null && e.StackTrace.Length > 0)
				{
					LgBaseClass.DebugLog("orig string: " + e.StackTrace);
					callstack = LgBaseClass.ParseCaller(e.StackTrace, false);
				}
				else
				{
					callstack = LgBaseClass.GetCaller();
				}
			}
			else
			{
				callstack = LgBaseClass.GetCaller();
			}

			properties.Add("Callstack", callstack);

			LgBaseClass.DebugLog("Tracking CRASH EVENT on mixpanel of type: " + type + " with callstack: " + callstack + " and message: " + exceptionMessage);

			if (EngineParams.MixpanelErrorReport)
			{
				LgMixpanel.TrackEventWithProperties(type, properties, true, true, true);
			}

			PlayerPrefs.SetInt(TOTAL_CRASHES_PREF, total);
		}

		private static void SplitFsmList(out string LgFsms, out string DmFsms, out string GameFsms)
		{
			int dummy = 0;
			string list = LgFsmManager.ListActiveFsms(out dummy);
			DmFsms = string.Empty;
			LgFsms = string.Empty;
			GameFsms = string.Empty;

			string[] tokens = list.Split(new char[]{'[',']'},StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < tokens.Length; ++i)
			{
				string fsm = tokens[i];
				if (fsm.Contains('+'))
				{
					fsm = fsm.Substring(0, fsm.IndexOf(','));
					if (fsm.StartsWith("Lg"))
					{
						LgFsms += fsm + ",";
					}
					else if (fsm.StartsWith("Dm"))
					{
						DmFsms += fsm + ",";
					}
					else
					{
						GameFsms += fsm + ",";
					}
				}
			}
		}

		// DebugAssert - Tell the user if we've got a condition that shouldn't happen, throwing an exception if so
		// Assert function
		public static void DebugAssert(bool condition, string message){
			if (!condition)
			{
				Exception e = new Exception("LgAssertion failed: " + message + " in " + LgBaseClass.GetCaller());

				// If no exception was thrown already in this session (prevent this from showing more then once in a row)
				if (onlyInstance != null && onlyInstance.bExceptionThrown == false)
				{
					RecordCrash("Assertion", e);
				}
				throw e;
			}
		}

		// ------------------------------
		// Engine status
		// ------------------------------
		// We're running in the editor, not in a built package
		public static bool IsEditor()
		{
			return Application.isEditor;
		}

		public static bool isUsingiPhoneRemote()
		{

			if(LgCore.onlyInstance != null)
			{
				return LgCore.onlyInstance.UsingIphoneRemote;
			}else{
				return false;
			}
			


		}

		// isMobileParadigm - We're either on an iDevice, running on an android device, or running in the editor on Android.
		public static bool isMobile(){
			return ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android));
		}

		// Helper for target platform
		// (use if(#define USE_IPHONE_SECTION) { ...}  #else #endif
		public static bool IsiPlatform()
		{
			bool bUseiPlatform = false;
			#if UNITY_IPHONE
			bUseiPlatform = true;
			#endif
			return bUseiPlatform;
		}

		// Helper for target platform
		// (use if(#define USE_IPHONE_SECTION) { ...}  #else #endif
		public static bool IsAndroid()
		{
			bool bUseAndroid = false;
			#if UNITY_ANDROID
			bUseAndroid = true;
			#endif
			return bUseAndroid;
		}


		public static int GetSystemMemory()
		{
			return SystemInfo.systemMemorySize;
		}
		
		public enum iGeneration
		{
			iPodTouch_iPhone3GS,
			iPhone4,
			iPad_iPad2,
			iPad3,			
			Other
		}

		public enum AndroidScreens
		{
			SmallRes,
			MidRes,
			LargeRes,
			XLargeRes,
			Other
		}

		public static iGeneration GetiGeneration()
		{
			if((Screen.width == 480) || (Screen.width == 320))
			{
				return iGeneration.iPodTouch_iPhone3GS;
			}
			else if((Screen.width == 960) || (Screen.width == 640))
			{
				return iGeneration.iPhone4;
			}
			else if((Screen.width == 1024) || (Screen.width == 768))
			{
				return iGeneration.iPad_iPad2;
			}
			else if(Screen.width == 2048)
			{
				return iGeneration.iPad3;
			}
			else
			{
				return iGeneration.Other;
			}
			
		}

		public static AndroidScreens GetAndroidScreen()
		{
			if((Screen.width == 480) || (Screen.width == 320))
			{
				if((Screen.height == 480) || (Screen.height == 320))
				{
					return AndroidScreens.SmallRes;
				}
			}
			if((Screen.width == 480) || (Screen.width == 800))
			{
				if((Screen.height == 480) || (Screen.height == 800))
				{
					return AndroidScreens.MidRes;
				}
			}
			if((Screen.width == 480) || (Screen.width == 854))
			{
				if((Screen.height == 480) || (Screen.height == 854))
				{
					return AndroidScreens.LargeRes;
				}
			}
			if((Screen.width == 1024) || (Screen.width == 600))
			{
				if((Screen.height == 1024) || (Screen.height == 600))
				{
					return AndroidScreens.XLargeRes;
				}
			}
			return AndroidScreens.XLargeRes;
		}
		
		public static bool IsWeb()
		{
			return (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) ? true : false;
		}

		public static bool IsPaused()
		{
			return onlyInstance.bIsPaused;
		}
		
		public static void SetPaused(bool bVal)
		{
			onlyInstance.bIsPaused = bVal;
		}
		
		// Is the UnityEngine loading a level directly or additively?
		// Additive is when two levels are loaded at the same time
		// This function will return false if the level is first being loaded additively, and Unity has not called the normal setup functions yet.
		// During that process the user should not yet attempt to Find scene objects.
		public static bool IsLoadingLevel()
		{
			return Application.isLoadingLevel || onlyInstance.bFindAssets;
		}

		public static void LoadLevelAdditive(string scenename)
		{
			LgBaseClass.DebugLog("LgCore loading level additive: " + scenename, "LgCore");
			Application.LoadLevelAdditive(scenename);
			onlyInstance.bFindAssets = true;
			onlyInstance.StallRefresh = 0;
		}

		public static AsyncOperation LoadLevelAdditiveAsynch(string scenename)
		{
			LgBaseClass.DebugLog("LgCore loading level additive asynch: " + scenename, "LgCore");
			AsyncOperation ao = Application.LoadLevelAdditiveAsync(scenename);

			onlyInstance.bFindAssets = true;
			onlyInstance.StallRefresh = 0;
			return ao;
		}
		
		public static void LoadLevel(int levelIndex)
		{
			onlyInstance.LastLoadedLevel = Application.loadedLevelName;
			LgBaseClass.DebugLog("LgCore loading level index: " + levelIndex, "LgCore");
			Application.LoadLevel( levelIndex );
		}
		
		// By default we use a silent loader
		public static void LoadLevel(string levelName)
		{
			LoadLevel(levelName, true);
		}	
		
		public static void LoadLevelAsynch(string levelName)
		{
			onlyInstance.LastLoadedLevel = Application.loadedLevelName;
			LgBaseClass.DebugLog("LgCore ASYNCH loading level name: " + levelName, "LgCore");
			Application.LoadLevelAsync(levelName);
		}
		
		public static void LoadLevel(string levelName, bool useSilentLoader)
		{
			onlyInstance.LastLoadedLevel = Application.loadedLevelName;
			LgBaseClass.DebugLog("LgCore loading level name: " + levelName, "LgCore");
			Application.LoadLevel(levelName);
		}

		public static string GetLastLoadedLevel()
		{
			return onlyInstance.LastLoadedLevel;
		}
		
		// Quits the game
		public static void Quit()
		{
			EngineParams.MixpanelErrorReport = false;
			Application.Quit();
		}
		
		// Opens another web page, ideally without minimizing the iPhone app
		public static void OpenUrl(string URL)
		{
			Application.OpenURL(URL);
		}
		
		// ------------------------------
		// Monobehaviour fake-overloads that are invoked from EvbeNiaHandler's monobehaviours
		// ------------------------------
		
		// awake
		public void DoAwake()
        {
			bool meetsMemoryRequirements = true;
			if (EngineParams.MinMemoryRequired > SystemInfo.graphicsMemorySize + SystemInfo.systemMemorySize)
			{
				meetsMemoryRequirements = false;
			}

            try
            {
                DateTime startupTime = DateTime.Now;
                LgBaseClass.DebugLog("DoAwake() at " + startupTime.ToLocalTime(), "LgCore");
                
                // Add in non-project-specific evbenia managers
                ManagerList = new ArrayList(15);
                AddManager(new LgInputManager());
                AddManager(new LgFsmManager());
                AddManager(new LgiGUIManager());
                AddManager(new LgAssetManager());
                AddManager(new LgMessageHandler());
                AddManager(new LgWebManager());
                AddManager(new LgDebugManager());
                AddManager(new LgAudioManager());
            	AddManager(new LgAnimationManager());
                AddManager(new LgiGUIAnimationManager());
                AddManager(new LgOnlineManager());
                
                // Add in project-specific managers with custom handling
                if (EngineParams.UseLgSocialNetworking)
                {
                	AddManager(CreateManagerByName("LgSocialNetworking"));
                }
                
                if (EngineParams.UseLgW3iPublisherManager)
                {
                	AddManager(CreateManagerByName("LgW3iPublisherManager"));
                }
                
                if (EngineParams.UseLgEtcetera)
                {
                	AddManager(CreateManagerByName("LgEtceteraWrapper"));
                }
                
                if (EngineParams.UseLgPurchaseManager)
                {
                    AddManager(CreateManagerByName("LgPurchaseManager"));
                }

                if (EngineParams.UseLgParseManager)
                {
                    AddManager(CreateManagerByName("LgParseManager"));
                }

                if (EngineParams.UseAdColonyManager)
                {
                    AddManager(CreateManagerByName("LgAdColonyManager"));
                }

                if (EngineParams.UseGameCircle)
                {
                    AddManager(CreateManagerByName("LgGameCircleManager"));
                }

				if (meetsMemoryRequirements)
				{
					// Get the persistent fsm (which is project specific) and run it regardless of
					// which scene is being shown.
					DebugAssert(singletonPersistentFsm == null, "Why isn't the persistent fsm null?");
					DebugAssert(EngineParams.persistentFsmName.Length > 0, "No persistent FSM specified.");
					LgBaseClass.DebugLog("Creating the persistent fsm: " + EngineParams.persistentFsmName, "LgCore");
					singletonPersistentFsm = (LgPersistentFsm) CreateFsmByName(EngineParams.persistentFsmName);
					singletonPersistentFsm.Start();
					LgBaseClass.DebugLog("Created fsm: " + EngineParams.persistentFsmName);
				}
				else
				{
					LgCrashScene.StopMessage = "Device not supported - This game requires " + EngineParams.MinMemoryRequired + "MBs of RAM to run.";
					LoadLevel("LgCrashScene");
				}
            }
            catch(Exception e)
            {
                HandleException(e);
            }
		}
		
		// start
		public void DoStart() { }
		
		// enable
		public void DoEnable() { }
		
		// disable - THIS IS CALLED EVERY TIME YOU RELOAD THE SCENE, NOT ON DESTRUCTION!
		public void DoDisable()
		{			
			if (bExceptionThrown == false && onlyInstance != null)
			{
				LgBaseClass.DebugLog("DoOnApplicationUnloadScene()", "LgCore");
				try
				{
					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						managerListElement.DoOnApplicationUnloadScene();
					}

					LgRuntimeVars.SaveRuntimeTree();
					LgObject.DestroyAllObjects(false); // Scene object destruction

					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						managerListElement.RemovedDestroyedListeners();
					}

					bSceneNotLoaded = true;
				}
				catch(Exception e)
				{
					HandleException(e);
				}
			}
		}
		
		// update
		public void DoUpdate(){
			if (bExceptionThrown == false && onlyInstance != null)
			{
				try
				{
					// Do we need to call OnApplicationLoadScene?
					if(bSceneNotLoaded)
					{
						bSceneNotLoaded = false;
						LgBaseClass.DebugLog("DoOnApplicationLoadScene()", "LgCore");
						
						try
						{
							// User functionality that happens when a scene is loaded
							for (int i = 0; i < ManagerList.Count; i++)
							{
								LgManager managerListElement = (LgManager) ManagerList[i];
								managerListElement.DoOnApplicationLoadScene();
							}
						}
						catch(Exception e)
						{
							HandleException(e);
						}
					}
				
					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						// Allow us to pause game but allow events when paused. Useful for doing a dark screen with an in-game menu
						// when in develop mode
						if (IsPaused())
						{
							managerListElement.DoPausedUpdate();
						}
						else
						{
							managerListElement.DoUpdate();
						}
					}
				}
				catch(Exception e)
				{
					HandleException(e);
				}
			}
		}
		
		public void DoLateUpdate(){
			if (bExceptionThrown == false && onlyInstance != null)
			{
				try
				{
					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						managerListElement.DoLateUpdate();
					}
				}
				catch(Exception e)
				{
					HandleException(e);
				}
				
				// Make sure the unity engine has really started up scenes. This is a bit of an obtuse hack.
				if(bFindAssets && !Application.isLoadingLevel)
				{
					StallRefresh++;
				}
				
				// stall for ten frames to handle silly issues where unity reports IsLoadingScene is false before
				// any actual scene objects are post-instantiated.
				if(bFindAssets && !Application.isLoadingLevel && StallRefresh == 10)
				{
					bFindAssets = false;

					try
					{
						for (int i = 0; i < ManagerList.Count; i++)
						{
							LgManager managerListElement = (LgManager) ManagerList[i];
							managerListElement.DoOnApplicationLoadAdditiveScene();
						}
					}
					catch(Exception e)
					{
						HandleException(e);
					}
				}
				
			}
		}
		
		public void DoFixedUpdate(){
			if (bExceptionThrown == false && onlyInstance != null)
			{
				try
				{
					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						managerListElement.DoFixedUpdate();
					}
				}
				catch(Exception e)
				{
					HandleException(e);
				}
			}
		}

		
		public void DoOnGUI(){
			if (bExceptionThrown == false && onlyInstance != null)
			{
				try
				{
					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						managerListElement.DoOnGUI();
					}

					if (OnGUI != null)
					{
						OnGUI();
					}
				}
				catch(Exception e)
				{
					HandleException(e);
				}
			}
			else if (LgDebugManager.onlyInstance != null)
			{
				LgDebugManager.onlyInstance.DoOnGUI();
			}
		}
		
		public void DoOnApplicationPause(bool paused)
		{
			// Make sure we know whether the game was closed correctly or not (i.e uncaught exception)
			if (paused)
			{
				PlayerPrefs.SetInt(POLITE_QUIT_PREF, 0);
				PlayerPrefs.Save();
			}
			else
			{
				PlayerPrefs.SetInt(POLITE_QUIT_PREF, 1);
				PlayerPrefs.Save();
			}
			
			LgBaseClass.DebugLog("DoOnApplicationPause(" + paused + ")", "LgCore");
			if (bExceptionThrown == false && onlyInstance != null)
			{
				try
				{
					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						if(paused)
						{
							managerListElement.DoOnApplicationPause();
						}
						else
						{
							managerListElement.DoOnApplicationResume();
						}
					}
				}
				catch(Exception e)
				{
					HandleException(e);
				}
			}
			
			if(paused)
			{
			}
		}
		
		public void DoOnApplicationQuit()
		{
			DateTime startupTime = DateTime.Now;
            LgBaseClass.DebugLog("DoOnApplicationQuit() at " + startupTime.ToLocalTime(), "LgCore");
			
			PlayerPrefs.SetInt(POLITE_QUIT_PREF, 0);
			PlayerPrefs.Save();
			
			if (bExceptionThrown == false && onlyInstance != null)
			{
				try
				{
				
					for (int i = 0; i < ManagerList.Count; i++)
					{
						LgManager managerListElement = (LgManager) ManagerList[i];
						managerListElement.DoOnApplicationQuit();
					}
				}
				catch(Exception e)
				{
					HandleException(e);
				}
			}
            // global destroy
            LgObject.DestroyAllObjects(true);
			
			// Reverse order, so that dependencies are less likely to be shut down before dependees.
			while (ManagerList.Count > 0)
			{
				LgManager managerListElement = (LgManager) ManagerList[ManagerList.Count - 1];
				ManagerList.RemoveAt(ManagerList.Count - 1);
				managerListElement.DoDestroy();
				DebugAssert(managerListElement.WasDestroyed(), "Destroy chain broken for manager - make sure to call base.DoDestroy()");
			}
			
			ManagerList = null;
			onlyInstance = null;

			EngineParams = null;
            RuntimeVars = null;
		}
		
		
		// Called when a function throws an exception
		public void HandleException(Exception e)
		{
			if (bExceptionThrown == false && e.Message.Contains("LgAssertion") == false) 
			{
				RecordCrash("Exception", e);
			}
			bExceptionThrown = true;
			
			LgBaseClass.DebugLogWarning("Exception thrown: [" + e.Message + "] at: " + e.StackTrace, "LgCore");

			PlayerPrefs.SetInt(EXCEPTION_PREF, 1);
			PlayerPrefs.Save();

			// If we haven't already thrown the exception we care about, don't 
			// allow this new exception to mask it. This block also ensures we don't recursively
			// throw exceptions when handling them. Once an exception has been caught,
			// we lock in. The next load is the crash scene, and it's the last thing
			// the engine runs.
			if (CrashException == null)
			{
				CrashException = e;
				CrashCallstack = "Callstack not available";
				if (!string.IsNullOrEmpty(e.StackTrace))
				{
					CrashCallstack = LgBaseClass.ParseCaller(e.StackTrace, false);
				}
				if (iGUIRoot.instance != null)
				{
					GameObject.Destroy(iGUIRoot.instance.gameObject);
				}
				Application.LoadLevel("LgCrashScene");
			}
			else
			{
				Debug.LogWarning("DOUBLE EXCEPTION IGNORED: " + e.Message);
			}
		}
		
		// This is somewhat redundant with info asset manager, but designed to provide constuctors to the FSMs allocted on the stack
		// It hides the object instantiation away.
		// allocates a fresh instance of fsmName.
		public static LgFsm CreateFsmByName(string fsmName)
		{
			LgFsm fsmToRun = null;
			
			try
			{
				ObjectHandle handle = Activator.CreateInstance(typeof(LgCore).Assembly.FullName, fsmName);
				fsmToRun = (LgFsm) handle.Unwrap();
			}
			catch(Exception e)
			{
				onlyInstance.HandleException(e);
			}

			// If the fsm hasn't been allocated yet, and this is the persistent fsm...
			if (PersistentFsmName.Length == 0 && fsmToRun != null && fsmToRun.IsPersistent())
			{
				// ...then note the name.
				PersistentFsmName = fsmToRun.GetName();
			}

			return fsmToRun;
		}

		private static string PersistentFsmName = string.Empty;
				
		private static LgManager CreateManagerByName(string managerName)
		{
			LgManager managerToRun = null;
			
			try
			{
				ObjectHandle handle = Activator.CreateInstance(typeof(LgCore).Assembly.FullName, managerName);
				managerToRun = (LgManager) handle.Unwrap();
			}
			catch(Exception e)
			{
				onlyInstance.HandleException(e);
			}
			
			return managerToRun;
		}

		
		// singleton core data
		private string LastLoadedLevel = string.Empty;



		// Events and changes we're watching for, & Registered listeners
		
		public static System.Exception CrashException;
		public static string CrashCallstack;		
		private static LgPersistentFsm singletonPersistentFsm;

		// Derived classes should register their managers here, specified by fully-qualified class name.
		// instantiated at runtime by call to Activator.CreateInstance(Assembly.GetExecutingAssembly().FullName, managerName)
		private ArrayList ManagerList;

		public static EvbeNia.EvbeNiaParams EngineParams; // public for debugging
		private LgRuntimeVars RuntimeVars;
		
		// Exception handling
		private bool bExceptionThrown = false;
		
		// Level loading
		private bool bSceneNotLoaded = true;

		public bool UsingIphoneRemote;

		// Adititive loading
		private bool bFindAssets;
		private int StallRefresh;

		// Is the game paused?
		private bool bIsPaused;
		
		public Action OnGUI;
		public Func<string> OnCrashGetGameData;
	}
}

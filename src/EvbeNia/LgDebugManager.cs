/*
 * Runs an in-game debug console. DoUpdate watches for a held gesture and sets bShowDebugMenu,
 * DoOnGUI then draws the window through WindowUpdate, and HandleDebugLog feeds the text it shows.
 * Per-channel on/off toggles live in runtimeParams, which the constructor loads from
 * LgCoreRuntimeData, and the same flags filter which channels reach the log. Window buttons can
 * wipe prefs or the cache, print the environment, or set bForceThrowException, which DoOnGUI turns
 * into a crash after the window is drawn. The static helpers reach the instance through
 * onlyInstance, so the constructor must have run first.
 */
using System;
using System.Text;
using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

namespace EvbeNia
{
	public class LgDebugManager : LgManager
	{
		public static LgDebugManager onlyInstance = null;
		private const int WINDOW_PADDING = 50;
		private const int WINDOW_SMALL = 450;
		/// <summary>
		/// Read from Screen.width once, when the instance is built, so the expanded width does not
		/// follow later screen size changes.
		/// </summary>
		private int WINDOW_BIG = Screen.width - WINDOW_PADDING;
		private const int MAX_LOG_LENGTH = 8000;
		private bool bShowDebugMenu = false;

		private string DebugText = string.Empty;
		
		private Vector2 MainScrollViewOffset = Vector2.zero;
		private Vector2 TextScrollViewOffset = Vector2.zero;
		private const string ParamsVarName = "ParamsSerialization";
		private bool bCheatsEnabled = false;
		private bool bForceThrowException = false;
		public static bool bDebugOutput;

		public LgDebugManager() : 
			base("LgDebugManager")
		{
			LgBaseClass.DebugAssert(onlyInstance == null, "Multiple LgDebugManager instances not supported!");
			onlyInstance = this;

			// The stored params string is read between Start and Stop under this manager's name,
			// and an absent value gives Deserialize an empty string.
			LgCoreRuntimeData.Start(this.GetName());
			this.runtimeParams.Deserialize(LgCoreRuntimeData.GetString(ParamsVarName,""));
			LgCoreRuntimeData.Stop();
			// The cheat flag starts from the saved params and is false when it was never stored.
			this.bCheatsEnabled = this.runtimeParams.GetParamBool("bCheatsEnabled", false);
		}
		
		public override void DoDestroy()
		{
			onlyInstance = null;
			base.DoDestroy();
		}

		int windowWidth = WINDOW_SMALL;
		/// <summary>
		/// Window callback passed to GUILayout.Window in DoOnGUI, so it runs on every GUI pass
		/// while the menu is open.
		/// </summary>
		public void WindowUpdate(int windowID)
		{
			float buttonSize = 40.0f;
			GUILayout.Space(20);

			// These widths are set on the shared GUI.skin, so any other scrollbar drawn with that
			// skin gets them too.
			GUI.skin.verticalScrollbar.fixedWidth = buttonSize;
			GUI.skin.verticalScrollbarThumb.fixedWidth = buttonSize;

			MainScrollViewOffset = GUILayout.BeginScrollView(MainScrollViewOffset, false, true);
			
			GUILayout.BeginVertical("box");
			TextScrollViewOffset = GUILayout.BeginScrollView(TextScrollViewOffset, GUILayout.Height(200));
			GUILayout.Label(DebugText);
			// The label's real size is only known on repaint. Its growth since the last repaint is
			// added to the scroll offset, so the view stays pinned to the newest text. For
			// example, if the label grows from 300 to 320 high, offset.y rises by 20.
			if (Event.current.type == EventType.repaint)
			{
				Rect r = GUILayoutUtility.GetLastRect();
				TextScrollViewOffset.y += r.height - LastRect.height;
				LastRect = r;
			}
			GUILayout.EndScrollView();
			
			GUILayout.BeginHorizontal("box");
			string shrinkPrompt = "<<Shrink";
			if (windowWidth == WINDOW_SMALL)
				shrinkPrompt = "Expand>>";
			// With -1 as the selection nothing stays pressed. The toolbar returns -1 except in the
			// pass where a button is clicked, so it acts as three one-shot buttons.
			int btnSelected = GUILayout.Toolbar(-1, new string[]{ "Clear", "Save", shrinkPrompt }, GUILayout.Height(buttonSize));
			switch (btnSelected)
			{
			case 0:
				DebugText = string.Empty;
				break;
			case 1:
				LgBaseClass.DebugLog("Debug log saving not implemented");
				break;
			case 2:
				if (windowWidth == WINDOW_SMALL)
					windowWidth = WINDOW_BIG;
				else
					windowWidth = WINDOW_SMALL;
				break;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			
			GUILayout.Space(30);
		
			// Dynamic Runtime Params Section
			GUILayout.BeginVertical("box");
			
			int visCount = 0;

			GUILayout.BeginHorizontal();
			// Each param becomes a toggle. A missing value reads as true, which is the same
			// default HandleDebugLog uses for channels.
			for (int i = 0; i < this.runtimeParams.GetCount(); i++ )
			{
				string paramName = this.runtimeParams.GetParamName(i);
				bool paramVal = this.runtimeParams.GetParamBool(paramName, true);
				
				GUIStyle buttonStyle = GUI.skin.button;
				if (paramVal)
					buttonStyle.normal = buttonStyle.active;
				this.runtimeParams.SetParamBool(paramName, GUILayout.Toggle(paramVal, paramName, buttonStyle, GUILayout.Height(buttonSize)));
				
				visCount++;
				// Starts a new row after every third toggle, so seven params lay out as rows of 3,
				// 3 and 1.
				if (visCount == 3)
				{
					visCount = 0;
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
				}
			}
			
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			
			GUILayout.EndScrollView();

			GUILayout.BeginVertical("box");
			GUILayout.BeginHorizontal();
			this.bCheatsEnabled = GUILayout.Toggle(this.bCheatsEnabled, "Cheat", "button", GUILayout.Height(buttonSize));

			// Nuke prefs button
			if (GUILayout.Button("Reset Prefs", GUILayout.Height(buttonSize)))
			{
				// This stops prefs from being written back on exit and queues the same forced
				// crash as Force Crash.
				PlayerPrefs.DeleteAll();
				LgCore.EngineParams.DontSavePrefsOnExit = true;
				bForceThrowException = true;
			}
			// Nuke cache button
			if (GUILayout.Button("Reset Cache", GUILayout.Height(buttonSize)))
			{
				Caching.CleanCache();
				LgBaseClass.DebugLog("Cache has been deleted");
			}

			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Print Active FSMs", GUILayout.Height(buttonSize)))
			{
				LgFsmManager.PrintActiveFsms();
			}
			if (GUILayout.Button("Force Crash", GUILayout.Height(buttonSize)))
			{
				bForceThrowException = true;
			}

			if (GUILayout.Button("Print Env", GUILayout.Height(buttonSize)))
			{
				LgBaseClass.DebugLog("Game Version: " + LgCore.EngineParams.GameVersion);
				LgBaseClass.DebugLog("Build Date: " + LgCore.EngineParams.buildDate);
				LgBaseClass.DebugLog("Billing Portal: " + LgCore.EngineParams.BillingPortal);
				LgBaseClass.DebugLog("Distrib Portal: " + LgCore.EngineParams.DistributionPortal);
				LgBaseClass.DebugLog("FbAppId: " + LgCore.EngineParams.FacebookAppId);
				LgBaseClass.DebugLog("MixpanelAppId: " + LgCore.EngineParams.MixPanelAppId);
				LgBaseClass.DebugLog("PulseAppId: " + LgCore.EngineParams.PulseplayAppId);
				LgBaseClass.DebugLog("ServerUrl: " + LgCore.EngineParams.ServerMessageURL);
				LgBaseClass.DebugLog("W3iAppId: " + LgCore.EngineParams.W3iAppId);
				LgBaseClass.DebugLog("W3iPubId: " + LgCore.EngineParams.W3iPubId);
				LgBaseClass.DebugLog("W3iPublisherId: " + LgCore.EngineParams.W3iPublisherId);
				LgBaseClass.DebugLog("AddColonyId: " + LgCore.EngineParams.AdColonyAppId);
				LgBaseClass.DebugLog("MinMemReq: " + LgCore.EngineParams.MinMemoryRequired);
			}
			
			
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			
			if (GUILayout.Button("Close", GUILayout.Height(buttonSize)))
			{
				bShowDebugMenu = false;
			}
		}

		/// <summary>
		/// Appends a channel-tagged line when debug output is on and the channel is not toggled
		/// off. Channels unknown to runtimeParams count as on.
		/// </summary>
		public void HandleDebugLog(string message, string channel)
		{
			bool paramVal = true;
			if (runtimeParams != null)
				paramVal = this.runtimeParams.GetParamBool(channel, true);
			
			if (LgCore.EngineParams.ShowDebugOutput && paramVal)
			{
				DebugText += "[" + channel + "] " + message;
				// Trimming happens before the newline is added and keeps the last MAX_LOG_LENGTH
				// characters. The text can therefore reach MAX_LOG_LENGTH + 1 characters, and the
				// cut may fall mid-line.
				if (DebugText.Length > MAX_LOG_LENGTH)
				{
					DebugText = DebugText.Substring(DebugText.Length - MAX_LOG_LENGTH);
				}
				DebugText += "\n";
			}
		}
		
		public void HandleDebugLogWarning(string message)
		{
			HandleDebugLog(message, "WARNING");
		}		
		
		public void HandleDebugLogError(string message)
		{
			HandleDebugLog(message, "ERROR");
			// Pauses the player in the editor once the error has been logged.
			Debug.Break();
		}		
		
		/// <summary>
		/// True only when the local Cheat toggle is on and the online custom param DebugMenu is
		/// exactly "true". It throws if no instance exists.
		/// </summary>
		public static bool IsCheatsEnabled()
		{
			bool bEnabled = LgDebugManager.onlyInstance.bCheatsEnabled;
			string debugMenu = LgOnlineManager.GetCustomParam("DebugMenu");
			if (string.IsNullOrEmpty(debugMenu) == false && debugMenu == "true" && bEnabled == true)
			{
				bEnabled = true;
			}
			else
			{
				bEnabled = false;
			}
			return bEnabled;
		}

		public override void DoUpdate()
		{
			// The touch gesture is exactly two fingers, both above the bottom 15% of the screen.
			// The mouse gesture is the right button held within 30 pixels of the bottom-left
			// corner.
			bool bTouch = LgCore.isMobile() == true && Input.touchCount == 2 && Input.touches[0].position.y / Screen.height > 0.15f && Input.touches[1].position.y / Screen.height > 0.15f;
			bool bMouse = !LgCore.isMobile() && Input.GetMouseButton(1) && Input.mousePosition.x < 30 && Input.mousePosition.y < 30;
			// While the gesture is absent, the start time keeps resetting to now. The menu
			// therefore opens only after an unbroken hold of more than three real-time seconds,
			// and nothing here closes it.
			if (!(bTouch || bMouse))
			{
				debugTouchStart = Time.realtimeSinceStartup;
			}
			
			if (Time.realtimeSinceStartup - debugTouchStart > 3.0f)
			{
				bShowDebugMenu = true;
			}
		}
		
		// Cheats and other things should be disabled if in debug window
		public static bool IsDebugWindowVisible()
		{
			return LgDebugManager.onlyInstance.bShowDebugMenu;
		}
		
		public static void ShowDebugWindow(bool bShow)
		{
			LgDebugManager.onlyInstance.bShowDebugMenu = bShow;
		}

		private static Vector2 LastValidTouch;
		public override void DoOnGUI()
		{
			
			if (bShowDebugMenu)
			{
				Rect windowRect = new Rect(WINDOW_PADDING, WINDOW_PADDING, windowWidth, Screen.height - WINDOW_PADDING - WINDOW_PADDING);
				windowRect = GUILayout.Window(0, windowRect, WindowUpdate, "EvbeNia Debug Menu");

				// Checked only while the menu is showing. The flag is cleared before
				// HandleException so the crash is raised once.
				if (bForceThrowException)
				{
					bForceThrowException = false;	// remove so we don't nuke again
					Exception e = new Exception("Forcing crash so current runtime vars are not saved - hit stop in editor.");

					LgCore.onlyInstance.HandleException(e);
				}
			}
		}
		
		private float debugTouchStart = 0.0f;

		private LgParamsArray runtimeParams = new LgParamsArray();
		private Rect LastRect = new Rect();

		/// <summary>
		/// Left empty, so the log text and toggles are not reset when a scene unloads.
		/// </summary>
		public override void DoOnApplicationUnloadScene()
		{
		}
	}
}

/*
 * Acts as the single input manager. On each tick it picks the mouse tracker or the touch tracker
 * for the platform and receives their callbacks to fan events out to registered listeners. Fixed
 * and paused updates run DoUpdate only when no lockout is active. The trackers call back into the
 * Dispatch methods. Clicks count as handled if an iGUI control lies under the point or the frame
 * is blocked, and otherwise go to listeners until one accepts. A drag starts only with no iGUI
 * control under the point or with one whose user data accepts drags. The static IsDragging flag
 * then gates the dragging and drag-end events.
 */
using UnityEngine;

using EvbeNia.Sys.PCMacWeb;
using EvbeNia.Sys.iPhone;

namespace EvbeNia.UI{
	public class LgInputManager : LgManager {
		public static LgInputManager onlyInstance = null;
		public static bool IsDragging = false;
		/// <summary>
		/// Clicks on frames up to and including this frame number count as handled and reach only
		/// DoAllClicks.
		/// </summary>
		public static int BlockClicksForFrame = 0;
		public static bool bDebugOutput = false;

		#region LgBaseClass Methods

		public LgInputManager() : base("LgInputManager"){
			DebugAssert(onlyInstance == null, "Multiple LgInputManager instances not supported!");
			onlyInstance = this;	
			// Setting the timer to the current time leaves input unlocked at start.
			LockoutInputTimer = Time.fixedTime;
			// Seeds both trackers' previous positions so the first delta does not jump.
			ResetInput();		
		}
		public override void DoDestroy(){
			onlyInstance = null;
			
			base.DoDestroy();
		}
		#endregion
		
		#region LgManager implementation
		#endregion
		
		#region Instance Methods
		
		static float LockoutInputTimer;
		static public void LockoutInput(float seconds){
			// For example, at a fixed time of 10, LockoutInput(2) locks input until time 12. A
			// later call replaces the deadline, even with a shorter one.
			LockoutInputTimer = Time.fixedTime + seconds;	
		}
		static public bool IsInputLocked(){
			return Time.fixedTime < LockoutInputTimer;	
		}
		
		/// <summary>
		/// Kept in pixels and updated in DoUpdate, so touch position still has a value after the
		/// finger lifts.
		/// </summary>
		static Vector2 LastValidTouch;
		static public Vector2 GetMousePositionHomogeneous(){
			Vector2 ret = (Vector2)Input.mousePosition;
			// Divides by screen size to get normalized coordinates. For example, (480, 160) on a
			// 960×640 screen becomes (0.5, 0.25).
			ret.y /= Screen.height;
			ret.x /= Screen.width;
			return ret;	
		}
		static public Vector2 GetTouchPositionHomogeneous(){
			Vector2 ret = LastValidTouch;
			if(Input.touchCount > 0){
				ret = Input.GetTouch(0).position;	
			}
			ret.y /= Screen.height;
			ret.x /= Screen.width;
			
			return ret;
		}
		
		/// <summary>
		/// Reverses the normalization, so (0.5, 0.25) on 960×640 gives (480, 160).
		/// </summary>
		static public Vector2 HomogeneousPointToScreenPoint(Vector2 hPoint){
			Vector2 ret = hPoint;
			ret.y *= Screen.height;
			ret.x *= Screen.width;
			return ret;	
		}
		
		static public void ResetInput(){
			LgMouseInput.Reset();
			LgTouchInput.Reset();
			
			// The trackers' own drag flags are cleared by their Reset calls, so both levels start
			// out not dragging.
			IsDragging = false;	
		}
		
		#region ILgUpdateListener
		public override void DoPausedUpdate(){
			if(IsInputLocked() == false)
				DoUpdate();
		}
		public override void DoFixedUpdate(){
			if(IsInputLocked() == false)
				DoUpdate();
		}
		/// <summary>
		/// Has no lockout check of its own. Only the fixed and paused paths check it before
		/// calling.
		/// </summary>
		public override void DoUpdate(){
			if(Input.touchCount > 0){
				LastValidTouch = Input.GetTouch(0).position;
			}
			
			// In the editor on the iPhone platform without the remote, mouse input stands in for
			// touch.
			if(LgCore.IsiPlatform() == true){
				//Check if the Remote is running, if so DO NOTHING
				if(LgCore.IsEditor() && LgCore.isUsingiPhoneRemote() == false){
					Sys.PCMacWeb.LgMouseInput.Update();
				}
				else{
					EvbeNia.Sys.iPhone.LgTouchInput.Update();
				}
			}
			else{
				LgMouseInput.Update();
			}
			
		}
		#endregion
		
		#region EventDispatch
		public void DispatchEvent_Click(Vector2 screenPos){
			object[] theListeners = eventListeners.GetElementArray();
			int len = theListeners.Length;
			
			bool doClickFlag = false;
			
			// A click on an iGUI control counts as handled, so listeners do not get DoClick for
			// it.
			doClickFlag = LgiGUIManager.GetIguiInputControlAtPosition(screenPos, bDebugOutput) != null;
			if(bDebugOutput)
				DebugLog("iGUI handledClick : " + doClickFlag);
			
			if(Time.frameCount <= BlockClicksForFrame)
				doClickFlag = true;
			
			
			// Listeners are asked in array order, and the first one that returns true stops the
			// rest.
			if(doClickFlag == false){
				for(int i = 0; i < len; i++){
					ILgInputListener temp = (ILgInputListener)theListeners[i];
					if(temp.DoClick(screenPos) == true){
						if(bDebugOutput)
							DebugLog("Click handled by input handler: " + temp, "LgInputManager");
						doClickFlag = true;
						break;	
					}
				}
			}
			
			// Every listener gets DoAllClicks, whether or not the click was handled.
			for(int i = 0; i < len; i++){
				ILgInputListener temp = (ILgInputListener)theListeners[i];
				temp.DoAllClicks(screenPos);
			}
			
			if(doClickFlag == false && bDebugOutput)
				DebugLog("Click went unhandled by inputHandler: " + screenPos, "LgInputManager");
		}
		
		public void DispatchEvent_DoubleClick(Vector2 screenPos){
			object[] theListeners = eventListeners.GetElementArray();
			int len = theListeners.Length;
			
			for(int i = 0; i < len; i++){
				ILgInputListener temp = (ILgInputListener)theListeners[i];
				temp.DoDoubleClick(screenPos);
			}
		}
		
		public void DispatchEvent_DragBegin(Vector2 screenPos){
			iGUI.iGUIElement element = LgiGUIManager.GetIguiInputControlAtPosition(screenPos, bDebugOutput);
			// The user data type must match exactly, so subclasses of UserData do not enable
			// dragging.
			if(element == null || 
				(element.userData != null && element.userData.GetType() == typeof(LgiGUIManager.UserData)
					&& ((LgiGUIManager.UserData)element.userData).bAcceptDrag == true)
			){
				IsDragging = true;
				
				object[] theListeners = eventListeners.GetElementArray();
				int len = theListeners.Length;
				
				for(int i = 0; i < len; i++){
					ILgInputListener temp = (ILgInputListener)theListeners[i];
					temp.DoDragBegin(screenPos);
				}	
			}
		}
		public void DispatchEvent_Dragging(Vector2 deltaPos, Vector2 screenPos){
			// If DragBegin was refused, the trackers still report dragging, but this flag drops
			// those events.
			if(IsDragging == false)
				return;
			object[] theListeners = eventListeners.GetElementArray();
			int len = theListeners.Length;
			
			for(int i = 0; i < len; i++){
				ILgInputListener temp = (ILgInputListener)theListeners[i];
				temp.DoDragging(deltaPos, screenPos);
			}	
		}
		public void DispatchEvent_DragEnd(Vector2 screenPos){
			if(IsDragging == false)
				return;
			object[] theListeners = eventListeners.GetElementArray();
			int len = theListeners.Length;
			
			for(int i = 0; i < len; i++){
				ILgInputListener temp = (ILgInputListener)theListeners[i];
				temp.DoDragEnd(screenPos);
			}	
			// Cleared after listeners are notified, so DoDragEnd handlers still see IsDragging as
			// true.
			IsDragging = false;
		}
		#endregion
		
		#endregion
	}
}

/*
 * Does the same press, click and drag tracking as the mouse version, but for the first touch, with
 * larger movement thresholds. Position comes from the input manager's touch helper, which falls
 * back to the last recorded touch when no finger is down. Reset must run first to seed the
 * previous position. Each Update dispatches click, double-click, drag-begin, dragging and drag-end
 * events to the manager's single instance.
 */
using System;
using UnityEngine;

using Color = UnityEngine.Color;

using EvbeNia.UI;

namespace EvbeNia.Sys.iPhone{
	public class LgTouchInput {
		/// <summary>
		/// Compared against btnDownDuration, so it uses the same units.
		/// </summary>
		private const float FINGER_DRAG_INTERVAL_TRIGGER = .3f;  
		/// <summary>
		/// Distances are in normalized screen units.
		/// </summary>
		private const float FINGER_DRAG_TOL = .03f;
		private const float FINGER_DRAG_FORCED = 0.06f;
			
		private static LgInputButtonInfo[] buttons = new LgInputButtonInfo[]{
			new LgInputButtonInfo("Finger0", GetFinger0IsDown, DispatchClickFinger0, DispatchDoubleClickFinger0)
		};
		
		static Vector2 LastPos;
		static Vector2 InputPos;
		static Vector2 DeltaPos;
		
		static bool isDragging;
		static Vector2 DragStart;
		
		public static void Reset(){
			LastPos = LgInputManager.GetTouchPositionHomogeneous();
			InputPos = LgInputManager.GetTouchPositionHomogeneous();
			DeltaPos = Vector2.zero;	
			
			DragStart = Vector2.zero;	
			isDragging = false;
		}
		
		public static void Update(){
			InputPos = LgInputManager.GetTouchPositionHomogeneous();
			// On the frame a finger lifts, the fallback position makes this delta zero or small,
			// not a jump to the origin.
			DeltaPos = InputPos - LastPos;
			
			for(int i = 0; i < buttons.Length; i++){
				LgInputButtonInfo btn = buttons[i];
				btn.Update();
			}			
			
			if(isDragging == true){
				//Get the isDown flag
				if(buttons[0].GetButtonIsDown(buttons[0]) == false){
					if(LgInputManager.bDebugOutput)
						LgBaseClass.DebugLog("Drag End finger 0", "LgInputManager");
					LgInputManager.onlyInstance.DispatchEvent_DragEnd(InputPos);
					isDragging = false;	
				}
				else{
					if(LgInputManager.bDebugOutput)
						LgBaseClass.DebugLog("Dragging finger 0", "LgInputManager");
					
					LgInputManager.onlyInstance.DispatchEvent_Dragging(DeltaPos, InputPos);
				}
			}
			else{
				if(buttons[0].GetButtonIsDown(buttons[0]) == true){
					// A zero vector marks no recorded start, so the first touched frame records
					// the press point.
					if(DragStart.magnitude < .001f)
						DragStart = InputPos;
					
					// A 0.4 hold with a move of 0.04 starts a drag. Any move past 0.06 starts one
					// regardless of hold time.
					if(((buttons[0].btnDownDuration > FINGER_DRAG_INTERVAL_TRIGGER &&
							GetDragDist() > FINGER_DRAG_TOL) || GetDragDist() > FINGER_DRAG_FORCED)){
						if(LgInputManager.bDebugOutput)
							LgBaseClass.DebugLog("Drag Begin finger 0", "LgInputManager");
						LgInputManager.onlyInstance.DispatchEvent_DragBegin(InputPos);
						isDragging = true;
					}
				}
				else{
					// Clearing when no finger is down makes the next touch record a fresh start
					// point.
					DragStart = Vector2.zero;	
				}
			}
			
			LastPos = InputPos;
		}
		
		public static float GetDragDist(){
			return (new Vector2(DragStart.x - InputPos.x, DragStart.y - InputPos.y)).magnitude;
		}
		
		public static bool GetFinger0IsDown(LgInputButtonInfo thisBtn){
			// Any touch counts as finger 0 being down, whatever its finger id.
			if(Input.touchCount > 0){
				return true;
			}else{
				return false;	
			}	
		}	
		/// <summary>
		/// Suppressed while dragging, so lifting after a drag does not also count as a click.
		/// </summary>
		public static void DispatchClickFinger0(LgInputButtonInfo thisBtn){
			if(isDragging == false){
				if(LgInputManager.bDebugOutput)
					LgBaseClass.DebugLog("Click Finger0", "LgInputManager");
				LgInputManager.onlyInstance.DispatchEvent_Click(InputPos);
			}
		}
		public static void DispatchDoubleClickFinger0(LgInputButtonInfo thisBtn){
			if(isDragging == false){
				if(LgInputManager.bDebugOutput)
					LgBaseClass.DebugLog("Double Click Finger0","LgInputManager");
				LgInputManager.onlyInstance.DispatchEvent_DoubleClick(InputPos);
			}
		}
	}
	
}

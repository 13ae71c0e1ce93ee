/*
 * Tracks the left mouse button as static per-frame state and turns it into click, double-click and
 * drag events on the input manager's single instance. Reset must run first so the first delta
 * starts from the current position. Each Update reads the normalized position, computes the delta
 * since the previous call and updates the button info, whose callbacks dispatch clicks. It then
 * runs the drag logic. A drag starts when the button has been held long enough and has moved past
 * a small tolerance, or has moved past a larger distance regardless of time. While dragging, each
 * update dispatches the movement, and release ends the drag. Clicks are dropped while a drag is
 * active.
 */
using System;
using UnityEngine;

using Color = UnityEngine.Color;

using EvbeNia.UI;

namespace EvbeNia.Sys.PCMacWeb{
	public class LgMouseInput {
		/// <summary>
		/// Compared against btnDownDuration, so it uses the same units.
		/// </summary>
		private const float MouseDragRequirement = .3f; 
		/// <summary>
		/// Distances are in normalized screen units, where 1 is the full screen width or height.
		/// </summary>
		private const float MOUSE_DRAG_TOL = .005f;
		private const float MOUSE_DRAG_FORCED = 0.03f;
		
		private static LgInputButtonInfo[] buttons = new LgInputButtonInfo[]{
			new LgInputButtonInfo("LeftMouse", IsMouse0Down, DispatchClickMouse0, DispatchDoubleClickMouse0)
		};
		
		static Vector2 LastPos;
		static Vector2 InputPos;
		static Vector2 DeltaPos;
		
		static bool isDragging;
		static Vector2 DragStart;
		
		
		public static void Reset(){
			LastPos = LgInputManager.GetMousePositionHomogeneous();
			InputPos = LgInputManager.GetMousePositionHomogeneous();
			DeltaPos = Vector2.zero;	
			
			DragStart = Vector2.zero;	
			isDragging = false;
		}
		
		public static void Update(){
			InputPos = LgInputManager.GetMousePositionHomogeneous();
			// Relies on LastPos holding the previous call's position, which is set at the end of
			// Update or by Reset.
			DeltaPos = InputPos - LastPos;

			for(int i = 0; i < buttons.Length; i++){
				LgInputButtonInfo btn = buttons[i];
				btn.Update();
			}
			
			if(isDragging == true){
				//Get the isDown flag
				if(buttons[0].GetButtonIsDown(buttons[0]) == false){
					if(LgInputManager.bDebugOutput)
						LgBaseClass.DebugLog("Drag End Left Mouse", "LgInputManager");
					LgInputManager.onlyInstance.DispatchEvent_DragEnd(InputPos);
					isDragging = false;	
				}
				else{
					if(LgInputManager.bDebugOutput)
						LgBaseClass.DebugLog("Dragging Left Mouse", "LgInputManager");
					
					LgInputManager.onlyInstance.DispatchEvent_Dragging(DeltaPos, InputPos);
				}
			}
			else{
				if(buttons[0].GetButtonIsDown(buttons[0]) == true){
					// A zero vector marks no recorded start, so the first held frame records the
					// press point.
					if(DragStart.magnitude < .001f)
						DragStart = InputPos;
					
					// With these constants, a 0.4 hold with a move of 0.01 starts a drag. A 0.1
					// hold with a move of 0.04 starts one through the forced distance. A 0.1 hold
					// with a move of 0.01 does not.
					if(((buttons[0].btnDownDuration > MouseDragRequirement &&
							GetDragDist() > MOUSE_DRAG_TOL) || GetDragDist() > MOUSE_DRAG_FORCED)){
						if(LgInputManager.bDebugOutput)
							LgBaseClass.DebugLog("Drag Begin Left Mouse", "LgInputManager");
						LgInputManager.onlyInstance.DispatchEvent_DragBegin(InputPos);
						isDragging = true;
					}
				}
				else{
					// Clearing on release makes the next press record a fresh start point.
					DragStart = Vector2.zero;	
				}
			}
			
			LastPos = InputPos;
		}
		
		public static float GetDragDist(){
			// Straight-line distance from the press point to the current position, in normalized
			// units.
			return (new Vector2(DragStart.x - InputPos.x, DragStart.y - InputPos.y)).magnitude;
		}
		
		public static Vector2 GetDeltaPos(){
			return DeltaPos;	
		}
		
		//Utility
		public static bool IsMouse0Down(LgInputButtonInfo thisBtn){
			return Input.GetMouseButton(0);	
		}	
		/// <summary>
		/// Suppressed while dragging, so releasing after a drag does not also count as a click.
		/// </summary>
		public static void DispatchClickMouse0(LgInputButtonInfo thisBtn){
			if(isDragging == false){
				if(LgInputManager.bDebugOutput)
					LgBaseClass.DebugLog("Click Left Mouse", "LgInputManager");
				LgInputManager.onlyInstance.DispatchEvent_Click(InputPos);
			}
		}
		public static void DispatchDoubleClickMouse0(LgInputButtonInfo thisBtn){
			if(isDragging == false){
				if(LgInputManager.bDebugOutput)
					LgBaseClass.DebugLog("Double Click Left Mouse", "LgInputManager");
				LgInputManager.onlyInstance.DispatchEvent_DoubleClick(InputPos);
			}
		}
	}
	
}

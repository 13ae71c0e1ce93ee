/*
 * Fades a named plane's material between transparent black and opaque black over a set time. The
 * constructor finds the plane, takes its material, sets it to black and allows only one live
 * instance through a static field. Start(bool, float) configures the single FadeState and swaps it
 * in. EnterState sets the starting alpha and shows the plane. Each physics step eases the alpha
 * along a Hermite curve. At the end the state writes the final alpha, hides the plane after a
 * fade-in, and swaps to no state. That swap runs ExitState, which stops the machine.
 */
using UnityEngine;


using EvbeNia.FsmManagement;

namespace EvbeNia.InternalizedFsms {
	public class LgFadeInOutFsm : LgFsm {
		private static LgFadeInOutFsm onlyInstance = null;
		
		#region FsmState
		public class FadeState : LgFsmState {
			protected LgFadeInOutFsm mainFsm;
			
			float delta;
			
			public float fadeTime;
			public bool fadeIn;
			
			/// <summary>
			/// Static, so every FadeState shares one alpha, which GetCurrentAlpha reads.
			/// </summary>
			public static float curAlpha;
			
			public FadeState(LgFsm parent):base(parent){
				mainFsm = (LgFadeInOutFsm)parent;	
			}
			
			public override void DoPhysicsUpdate(){ 
				delta += GetDeltaTime();
				
				// A fadeTime of zero or less skips straight to the final branch on the first step.
				if(delta < fadeTime){
					float timePrecentage = delta;
					
					// For example, 0.5 seconds into a 2-second fade gives a fraction of 0.25,
					// eased by the Hermite curve.
					curAlpha = Mathfx.Hermite(0.0f, 1.0f, Mathf.Clamp(timePrecentage / fadeTime, 0.0f, 1.0f));
					
					Color col = Color.black;
					// A fade-in runs opacity from 1 down to 0, and a fade-out runs it from 0 up to
					// 1.
					if(fadeIn)
						col.a = 1.0f - curAlpha;
					else
						col.a = curAlpha;
					
					curAlpha = col.a;
					
					mainFsm.fadeMat.SetColor("_Color", col);
				}
				else{
					// The step that ends the fade sets the final colour; a finished fade-in also
					// hides the plane.
					Color col = Color.black;
					col.a = fadeIn ? 0.0f : 1.0f;
					curAlpha = col.a;
					mainFsm.fadeMat.SetColor("_Color", col);
					if(fadeIn)
						mainFsm.planeObject.active = false;
					mainFsm.SwapState(null);//done
				}
			}
			
			public override void EnterState(){
				delta = 0.0f;
				
				Color col = Color.black;
				if(fadeIn == false)
					col.a = 0.0f;
				if(fadeIn != false)
					col.a = 1.0f;
				
				curAlpha = col.a;
				
				mainFsm.fadeMat.SetColor("_Color", col);
				mainFsm.planeObject.active = true;
				
			}
			/// <summary>
			/// Leaving the state for any reason stops the whole machine.
			/// </summary>
			public override void ExitState(){
				mainFsm.Stop();
			}
		}
		#endregion
		
		FadeState fadeState = null;
		
		GameObject planeObject = null;
		Material fadeMat = null;
		
		public LgFadeInOutFsm(string name, string planeObjectName) : base(name) {
			// onlyInstance is cleared only in Destroy, so a second instance needs the first one
			// destroyed.
			DebugAssert(onlyInstance == null, "Can't create multiple LgFadeInOut");
			onlyInstance = this;	
			
			planeObject = GameObject.Find(planeObjectName);
			DebugAssert(planeObject != null, "Cant locate fade plane!");
			
			// In Unity, renderer.material gives this renderer its own material instance, so colour
			// changes touch only this plane.
			fadeMat = planeObject.renderer.material;
			fadeMat.SetColor("_Color", Color.black);
			
			fadeState = new FadeState(this);
		}
		
		public override void Destroy(){
			onlyInstance = null;
			
			base.Destroy();	
		}
		
		public override void Start(){
			DebugAssert(false, "This Start() not supported");
		}
		public void Start(bool bFadeIn, float fadeTime){
			base.Start();
			
			fadeState.fadeIn = bFadeIn;
			fadeState.fadeTime = fadeTime;
			
			SwapState(fadeState);
		}
		
		public float GetCurrentAlpha(){
			return FadeState.curAlpha;	
		}
		
		/// <summary>
		/// CurrentState becomes null after the final fade step swaps to null, so this reads false
		/// once the fade completes.
		/// </summary>
		public bool IsFading(){
			
			bool ret = false;
			if(CurrentState != null)
				ret = true;
			
			
			return ret;
		}
	}
}

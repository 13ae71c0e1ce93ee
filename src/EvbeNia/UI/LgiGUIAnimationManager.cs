/*
 * Each frame, DoUpdate steps every registered animation by Time.deltaTime. An animation adds to
 * its elapsed time and wraps or stops it at the period end, telling its listener whether it will
 * loop. It then eases time/period through LgMath and sets the target's scale between fromScale and
 * toScale.
 */
using UnityEngine;
using iGUI;

namespace EvbeNia
{
	/// <summary>
	/// Drives iGUI element animations registered as listeners. Animations are scene objects, so a
	/// scene unload destroys them and the manager drops them.
	/// </summary>
	public class LgiGUIAnimationManager : LgManager
	{
		public static LgiGUIAnimationManager onlyInstance = null;

		public enum LgLoopType
		{
			once,
			loop,
			pingpong
		}

		public enum LgInterpType
		{
			linear,
			hermite,
			sinerp,
			coserp
		}

		/// <summary>
		/// Scales an element from fromScale to toScale over period seconds, then once, again from the
		/// start, or back and forth.
		/// </summary>
		public class LgiGUIScaleAnimation : LgObject
		{
			private float period;
			private LgLoopType loopType;
			private LgInterpType interpType;
			private iGUIElement target;
			private ILgiGUIiGUIAnimationListener listener;
			private float fromScale;
			private float toScale;
			private float time;
			/// <summary>
			/// When false, the scale runs from toScale back to fromScale. Only pingpong flips it,
			/// once per period.
			/// </summary>
			private bool bForward = true;
			private bool bFinished;

			public LgiGUIScaleAnimation(float period, LgLoopType loopType, LgInterpType interpType, iGUIElement target,
				ILgiGUIiGUIAnimationListener listener, float fromScale, float toScale)
				: base("LgiGUIScaleAnimation")
			{
				this.period = period;
				this.loopType = loopType;
				this.interpType = interpType;
				this.target = target;
				this.listener = listener;
				this.fromScale = fromScale;
				this.toScale = toScale;
			}

			public void Update(float deltaTime)
			{
				if (bFinished || target == null)
				{
					return;
				}

				time += deltaTime;
				if (time >= period)
				{
					// Example: with period 1, elapsed 0.9 and a 0.3 frame, a looping animation
					// keeps 0.2. A once animation is pinned at 1, so its last frame sets exactly
					// toScale.
					time = loopType == LgLoopType.once ? period : time - period;
					bool willLoop = loopType != LgLoopType.once;
					if (loopType == LgLoopType.pingpong)
					{
						bForward = !bForward;
					}
					bFinished = !willLoop;
					if (listener != null)
					{
						listener.AnimationComplete(willLoop);
					}
				}

				// A zero period jumps straight to the end value instead of dividing by zero.
				float t = period > 0f ? Interp(time / period) : 1f;
				if (!bForward)
				{
					// In pingpong, the frame right after a flip eases 0.2 and then inverts it, so
					// the scale starts heading back toward fromScale.
					t = 1f - t;
				}
				target.setScale(fromScale + (toScale - fromScale) * t);
			}

			private float Interp(float t)
			{
				switch (interpType)
				{
				case LgInterpType.hermite:
					return LgMath.InterpOnType(InterpType.Hermitite, 0f, 1f, t, true);
				case LgInterpType.sinerp:
					return LgMath.InterpOnType(InterpType.Sinerp, 0f, 1f, t, true);
				case LgInterpType.coserp:
					return LgMath.InterpOnType(InterpType.Coserp, 0f, 1f, t, true);
				default:
					return LgMath.InterpOnType(InterpType.Linear, 0f, 1f, t, true);
				}
			}
		}

		public LgiGUIAnimationManager()
			: base("LgiGUIAnimationManager")
		{
			DebugAssert(onlyInstance == null, "Multiple LgiGUIAnimationManager instances not supported!");
			onlyInstance = this;
		}

		public override void DoDestroy()
		{
			onlyInstance = null;
			base.DoDestroy();
		}

		public override void DoUpdate()
		{
			// The foreach cast requires every registered listener to be an LgiGUIScaleAnimation.
			// Any other type throws InvalidCastException.
			foreach (LgiGUIScaleAnimation animation in eventListeners.GetElementArray())
			{
				animation.Update(Time.deltaTime);
			}
		}
	}
}

/*
 * Static math helpers: easing interpolation between two values, float comparison within a
 * tolerance, and random picking without repeats. InterpOnType turns time into an eased fraction of
 * the way from 0 to 1, then maps that fraction into start..end. The Vector2 and Vector3 overloads
 * apply it to each component on its own.
 */
using UnityEngine;
using System.Collections;

namespace EvbeNia {
    public class LgMath
	{

		public const float FTOL = 0.0000001f;

        /// <summary>
        /// The easing cases run with begin 0, change 1 and duration 1, so t/=d leaves t unchanged
        /// and ret is the eased fraction. For example, EaseInQuad from 10 to 20 at time 0.5 gives
        /// 0.25, so the result is 12.5; EaseOutQuad gives 0.75, so 17.5. EaseInBack at 0.5 gives
        /// about -0.088, dipping below start. An unlisted type asserts and leaves ret at 0, so
        /// start is returned.
        /// </summary>
        public static float InterpOnType(InterpType type, float start, float end, float time, bool clamped = true)
		{
			// With clamped false, times outside 0..1 extrapolate past start or end.
			if (clamped)
				time = Mathf.Clamp(time, 0, 1);

			float ret = 0;
			float t = time;
			float b = 0f;
			float c = 1;
			float d = 1;
			float s = 0;

			switch (type)
			{
				case InterpType.Coserp:
					ret = Mathfx.Coserp(0, 1, time);
					break;
				case InterpType.Hermitite:
					ret = Mathfx.Hermite(0, 1, time);
					break;
				case InterpType.Lerp:
				case InterpType.Linear:
					ret = Mathfx.Lerp(0, 1, time);
					break;
				case InterpType.Sinerp:
					ret = Mathfx.Sinerp(0, 1, time);
					break;
				case InterpType.EaseInBack:
					s = 1.70158f;
					ret = (c * (t /= d) * t * ((s + 1) * t - s) + b);
					break;
				case InterpType.EaseInQuad:
					ret = c * (t /= d) * t + b;
					break;
				case InterpType.EaseOutQuad:
					ret = -c * (t /= d) * (t - 2) + b;
					break;
				case InterpType.EaseInQuint:
					ret = c * (t /= d) * t * t * t * t + b;
					break;
				case InterpType.EaseInExpo:
					// Time 0 gives exactly 0, time 1 gives 2^0 = 1, and time 0.5 gives 2^-5 =
					// 0.03125.
					ret = (t == 0) ? b : c * Mathf.Pow(2, 10 * (t / d - 1)) + b;
					break;
                default:
					LgBaseClass.DebugAssert("InterpType: " + type + " not yet implemented. (See commented code below)");
					break;
			}

			return start + ((end - start) * ret);
		}
        
		public static Vector2 InterpOnType(InterpType type, Vector2 start, Vector2 end, float time, bool clamped = true)
		{
			return new Vector2( InterpOnType(type, start.x, end.x, time, clamped), 
			                    InterpOnType(type, start.y, end.y, time, clamped) );
		}

		public static Vector3 InterpOnType(InterpType type, Vector3 start, Vector3 end, float time, bool clamped = true)
		{
			return new Vector3( InterpOnType(type, start.x, end.x, time, clamped), 
			                    InterpOnType(type, start.y, end.y, time, clamped), 
			                    InterpOnType(type, start.z, end.z, time, clamped) );
		}

        /// <summary>
        /// The comparison is strict, so a difference exactly equal to tol counts as not equal.
        /// </summary>
        public static bool FloatsEqual(float a, float b, float tol)
        {
            bool ret = false;

            if( Mathf.Abs( a - b ) < tol )
                ret = true;

            return ret;
        }

        /// <summary>
        /// Works on a copy, so sourceSet is not changed. Each pick removes its entry from the copy,
        /// so no position is chosen twice. Asking for more than the set holds returns an empty list
        /// rather than a partial one; zero or a negative amount also returns empty.
        /// </summary>
        public static ArrayList RandomElementsFromSet(ArrayList sourceSet, int ammount)
        {
            ArrayList destinationArray = new ArrayList();
            ArrayList workingCopyArray = new ArrayList(sourceSet);

            //Too many new values to extract
            if (ammount > workingCopyArray.Count)
                return destinationArray;

            for (int i = 0; i < ammount; i++)
            {
                int index = LgBaseClass.RandomInt(0, workingCopyArray.Count-1);
                destinationArray.Add(workingCopyArray[index]);
                workingCopyArray.RemoveAt(index);
            }

            return destinationArray;
        }
    }
}

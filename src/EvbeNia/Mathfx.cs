using System;


/// <summary>
/// Interpolation from start to end by a factor in [0,1], with different easing. The factor is
/// clamped, so every curve gives exactly start at 0 (or below) and exactly end at 1 (or above).
/// </summary>
public static class Mathfx
{
	/// <summary>
	/// Linear.
	/// </summary>
	public static float Lerp(float start, float end, float value)
	{
		if (value <= 0.0f)
		{
			return start;
		}
		if (value >= 1.0f)
		{
			return end;
		}
		return (float)(start + ((double)end - start) * value);
	}

	/// <summary>
	/// Smooth in and out: factor t*t*(3-2t).
	/// </summary>
	public static float Hermite(float start, float end, float value)
	{
		double t = Clamp01(value);
		return Lerp(start, end, (float)(t * t * (3.0 - 2.0 * t)));
	}

	/// <summary>
	/// Eases out (fast start, slow end): factor sin(t*pi/2).
	/// </summary>
	public static float Sinerp(float start, float end, float value)
	{
		double t = Clamp01(value);
		return Lerp(start, end, (float)Math.Sin(t * Math.PI * 0.5));
	}

	/// <summary>
	/// Eases in (slow start, fast end): factor 1-cos(t*pi/2).
	/// </summary>
	public static float Coserp(float start, float end, float value)
	{
		double t = Clamp01(value);
		return Lerp(start, end, (float)(1.0 - Math.Cos(t * Math.PI * 0.5)));
	}

	private static double Clamp01(float value)
	{
		if (value <= 0.0f)
		{
			return 0.0;
		}
		if (value >= 1.0f)
		{
			return 1.0;
		}
		return value;
	}
}

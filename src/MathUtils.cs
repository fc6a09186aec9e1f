using UnityEngine;

/// <summary>
/// Small numeric helpers: loose float comparison, clamping a vector, wrapping an index and time
/// unit conversions.
/// </summary>
public static class MathUtils
{
	/// <summary>
	/// True when a and b differ by no more than tolerance.
	/// </summary>
	public static bool SloppyCompare(float a, float b, float tolerance)
	{
		return Mathf.Abs(a - b) <= tolerance;
	}

	/// <summary>
	/// Each component of value clamped between the matching components of min and max.
	/// </summary>
	public static Vector3 Clamp(Vector3 value, Vector3 min, Vector3 max)
	{
		return new Vector3(Mathf.Clamp(value.x, min.x, max.x),
		                   Mathf.Clamp(value.y, min.y, max.y),
		                   Mathf.Clamp(value.z, min.z, max.z));
	}

	/// <summary>
	/// Wraps value into the inclusive range min..max: one past max gives min, one below min gives
	/// max.
	/// </summary>
	public static int Wrap(int value, int min, int max)
	{
		int range = max - min + 1;
		if (range <= 0)
		{
			return min;
		}
		int offset = (value - min) % range;
		if (offset < 0)
		{
			offset += range;
		}
		return min + offset;
	}

	public static float HoursToSeconds(float hours)
	{
		return hours * 3600.0f;
	}

	public static float MinutesToSeconds(float minutes)
	{
		return minutes * 60.0f;
	}

	public static float SecondsToHours(float seconds)
	{
		return seconds / 3600.0f;
	}
}

using System;
using UnityEngine;

/// <summary>
/// Wall-clock time in seconds since the Unix epoch (UTC). The device clock can be set by the
/// player, so anything that rewards waiting uses the server time: the device clock corrected by
/// the offset R2TimeSync measured against the server. The "Unsafe" forms do not insist on that.
/// </summary>
public static class CurrentTime
{
	private static readonly DateTime g_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// The device clock as it stands, uncorrected.
	/// </summary>
	public static double GetSystemClockCurrentTimeInSecondsUnsafe()
	{
		return (DateTime.UtcNow - g_epoch).TotalSeconds;
	}

	/// <summary>
	/// The device clock corrected by the last server offset; the plain device clock before the
	/// first sync.
	/// </summary>
	public static double GetCurrentTimeInSecondsUnsafe()
	{
		double now = GetSystemClockCurrentTimeInSecondsUnsafe();
		R2TimeSync timeSync = R2TimeSync.Instance();
		if (timeSync != null)
		{
			now += timeSync.GetLocalTimeDelta();
		}
		return now;
	}

	/// <summary>
	/// The server time. Before the time has synced there is none, so this warns and gives the
	/// device clock.
	/// </summary>
	public static double GetCurrentTimeInSeconds()
	{
		R2TimeSync timeSync = R2TimeSync.Instance();
		if (timeSync == null || !timeSync.HasSynced())
		{
			Debug.LogWarning("CurrentTime: time not synced with the server yet, using the device clock");
		}
		return GetCurrentTimeInSecondsUnsafe();
	}
}

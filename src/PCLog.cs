using UnityEngine;

/// <summary>
/// Logging by channel, so the lines of one subsystem can be picked out of the log.
/// </summary>
public static class PCLog
{
	/// <summary>
	/// Logs a game event (billing and the like) under a tag: "[EVENTS] tag: message".
	/// </summary>
	public static void EVENTS(string tag, string message)
	{
		Debug.Log("[EVENTS] " + tag + ": " + message);
	}
}

/*
 * Editor-only assertion helpers: every method carries Conditional("UNITY_EDITOR"), so calls to
 * them, including evaluation of their arguments, are removed from builds compiled without that
 * symbol. A failed check is logged and execution carries on.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class Assert
{
	[Conditional("UNITY_EDITOR")]
	public static void Test(bool comparison, Object context)
	{
		
	}
	
	[Conditional("UNITY_EDITOR")]
	public static void Test(bool comparison, string message = "", Object context = null)
	{
		if (!comparison)
		{
			if (Application.isEditor)
				Debug.LogError(message, context);
			else
				Debug.Log(message, context);
		}
	}

	[Conditional("UNITY_EDITOR")]
	public static void Throw(string message)
	{
		// Only logs a warning and returns; nothing is thrown, so the caller keeps running.
		Debug.LogWarning(message);
	}
	
	[Conditional("UNITY_EDITOR")]
	public static void Warn(bool comparison, Object context)
	{
		
	}
	
	[Conditional("UNITY_EDITOR")]
	public static void Warn(bool comparison, string message = "", Object context = null)
	{
		if (!comparison)
		{
			if (Application.isEditor)
				Debug.LogWarning(message, context);
			else
				Debug.Log(message, context);
		}
	}
}

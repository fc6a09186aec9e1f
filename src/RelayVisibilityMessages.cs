using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Goes on an object with a renderer and passes the engine's OnBecameVisible and
/// OnBecameInvisible on to whoever registered, so objects without a renderer of their own can
/// follow its visibility.
/// </summary>
public class RelayVisibilityMessages : MonoBehaviour
{
	public delegate void VisibilityCallback();

	public List<VisibilityCallback> m_visibleCallbacks = new List<VisibilityCallback>();
	public List<VisibilityCallback> m_invisibleCallbacks = new List<VisibilityCallback>();

	void OnBecameVisible()
	{
		Relay(m_visibleCallbacks);
	}

	void OnBecameInvisible()
	{
		Relay(m_invisibleCallbacks);
	}

	/// <summary>
	/// Goes through a copy, so a callback may unregister itself.
	/// </summary>
	private static void Relay(List<VisibilityCallback> callbacks)
	{
		foreach (VisibilityCallback callback in callbacks.ToArray())
		{
			callback();
		}
	}
}

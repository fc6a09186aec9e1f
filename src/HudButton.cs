/*
 * Logs a deprecation error, tagged with its game object, on wake and does nothing else.
 */
using UnityEngine;

public class HudButton : MonoBehaviour
{
	void Awake()
	{
		Debug.LogError("SAM: deprecated", gameObject);
	}
}

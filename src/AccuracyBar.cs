/*
 * Logs a deprecation error when the component wakes and does nothing else.
 */
using UnityEngine;

class AccuracyBar : MonoBehaviour
{
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}

/*
 * Logs a deprecation error when the component wakes and does nothing else.
 */
using UnityEngine;

public class FrontEndInit : MonoBehaviour
{	
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}

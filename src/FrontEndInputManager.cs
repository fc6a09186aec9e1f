using UnityEngine;

/// <summary>
/// Logs a deprecation error when the component wakes and does nothing else.
/// </summary>
public class FrontEndInputManager : MonoBehaviour 
{	
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}

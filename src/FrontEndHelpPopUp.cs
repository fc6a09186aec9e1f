using UnityEngine;


/// <summary>
/// Logs a deprecation error when the component wakes and does nothing else.
/// </summary>
internal class FrontEndHelpPopUp : MonoBehaviour
{	
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}

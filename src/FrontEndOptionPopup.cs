using UnityEngine;

/// <summary>
/// Logs a deprecation error when the component wakes and does nothing else.
/// </summary>
public class FrontEndOptionPopup : MonoBehaviour
{
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}

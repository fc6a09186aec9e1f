using UnityEngine;

public class FrontEndConfirmPopup : MonoBehaviour
{
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}

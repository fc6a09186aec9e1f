using UnityEngine;

public class FrontEndButton : MonoBehaviour
{	
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}

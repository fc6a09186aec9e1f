/*
 * Only reports an error on Awake, with the game object as context, marking this component as
 * deprecated.
 */
using UnityEngine;

public class WeaponsPopup : MonoBehaviour
{
	void Awake()
	{
		Debug.LogError("SAM: deprecated", gameObject);
	}
}

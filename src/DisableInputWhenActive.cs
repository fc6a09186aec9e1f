/*
 * Sets NGUI's ignoreInput while this component is enabled and clears it when disabled.
 */
using UnityEngine;

class DisableInputWhenActive : MonoBehaviour
{
	void OnEnable()
	{
		UICamera.ignoreInput = true;
	}
	
	void OnDisable()
	{
		UICamera.ignoreInput = false;
	}
}

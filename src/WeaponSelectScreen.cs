/*
 * Weapon select screen whose only behaviour is popping itself when confirm is clicked; its Awake,
 * transition and Update methods are empty.
 */
using UnityEngine;

internal class WeaponSelectScreen : MonoBehaviour 
{
	#region unity
	private void Awake()
	{
	}

	private void OnTransitionToScreenStarted()
	{
	}

	private void OnConfirmClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}

	private void Update()
	{
	}
	#endregion
}

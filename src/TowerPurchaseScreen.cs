/*
 * Tower purchase screen whose only behaviour is switching to "BuildScreen" when back is clicked.
 */
using UnityEngine;

internal class TowerPurchaseScreen : MonoBehaviour 
{
	#region unity
	private void Awake()
	{
	}
	private void OnTransitionToScreenStarted()
	{
	}
	#endregion
	#region messages
	private void OnBackClicked()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("BuildScreen");
	}
	#endregion
}

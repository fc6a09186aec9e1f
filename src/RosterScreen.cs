/*
 * Roster screen that clears the selected location on entry and moves to the mission screen on
 * confirm.
 */
using UnityEngine;


class RosterScreen : MonoBehaviour 
{
	void OnTransitionToScreenStarted() 
	{
		FrontEndStateController.Instance().SetSelectedLocation(-1);
	}

	void OnConfirmClicked() 
	{ 
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen"); 
	}
}

/*
 * Front-end screen that initialises its child training view with the selected soldier on each
 * transition in, and pops itself when back is clicked.
 */
using UnityEngine;

internal class FESoldierTrainingScreen : MonoBehaviour
{
	private SoldierTrainingScreen m_trainingWidget;
	private void Awake()
	{
		m_trainingWidget = gameObject.GetComponentInChildren<SoldierTrainingScreen>();
	}

	#region messages
	private void OnTransitionToScreenStarted()
	{
		SoldierData soldier = FrontEndStateController.Instance().GetSelectedSoldier();
		// Runs on every transition, so the view shows whichever soldier is selected at that
		// moment.
		m_trainingWidget.Init(soldier);
	}

	private void OnBackClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}
	#endregion
}

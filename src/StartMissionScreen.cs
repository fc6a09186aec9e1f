/*
 * Confirm starts the mission at most once each time the screen is enabled; back pops the screen.
 */
using UnityEngine;

internal class StartMissionScreen : MonoBehaviour
{
	private bool m_started;

	private void OnEnable()
	{
		m_started = false;
	}

	private void OnBackClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}

	private void OnConfirmClicked()
	{
		if (!m_started)
		{
			m_started = true;
			FrontEndStateController.Instance().StartMission();
		}
	}
}

/*
 * When the screen is entered, it switches the music, turns off FETimeManager and shows the
 * campaign location name. The select-location button moves to the location search screen.
 */
using UnityEngine;

internal class StageSelectScreen : MonoBehaviour
{
	private UILabel m_locationLabel;

	private void Awake()
	{
		m_locationLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LocationLabel");
	}

	private void OnTransitionToScreenStarted()
	{
		MusicManager.Instance().OnResourceManaging();
		FETimeManager.Instance().enabled = false;
		m_locationLabel.text = PlayerLocationData.Instance().GetCampaignLocationName();
	}

	private void OnSelectLocationClicked()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("LocationSearchScreen");
	}
}

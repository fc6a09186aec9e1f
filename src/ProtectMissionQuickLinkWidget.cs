/*
 * A quick-link button that counts active protection missions. Each click cycles the globe to the
 * next one and posts a ticker message that depends on whether the location is infected.
 */
using UnityEngine;

class ProtectMissionQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel = null;

	private GlobeProtectionMissionDataController m_missionController = null;
	/// <summary>
	/// Starts at -1 so the first Update always writes the label, even when there are 0 missions.
	/// </summary>
	private int m_currentNumMissions = -1;

	private int m_currentIndex = 0;

	private void Awake()
	{
		m_numMessagesLabel = transform.GetChildComponent<UILabel>("MessageCounterLabel");

		m_missionController = GlobeProtectionMissionDataController.Instance();
	}

	private void Update()
	{
		if ( m_currentNumMissions != m_missionController.GetNumActiveMissions() )
		{
			m_currentNumMissions = m_missionController.GetNumActiveMissions();
			m_numMessagesLabel.text = "" + m_currentNumMissions;
		}
	}

	private void OnClick()
	{
		if ( m_missionController.GetNumActiveMissions() == 0 )
		{
			return;
		}

		// Same cycling as the other quick links: the count is checked for zero first, then the
		// index is advanced and wrapped to 0 at the count.
		m_currentIndex++;
		if ( m_currentIndex >= m_missionController.GetNumActiveMissions() )
		{
			m_currentIndex = 0;
		}

		GlobeLocationData locationData = m_missionController.GetActiveMission(m_currentIndex);

		GlobeController.Instance().SetTarget(locationData.GetCoords(), 0.1f);

		// Infected locations get a clear-the-infection message, and the others get a
		// keep-uninfected message.
		if ( locationData.IsInfected() )
		{
			if (BuildSettings.UseLocalisedStrings()) {
				string locString = Localization.instance.Get("TEXT_Strategic_Infected");
				string msg = string.Format(locString, locationData.GetLocationName());
				BattleLogWidget.Instance().ShowTickerText(msg, locationData);
			} else {
				BattleLogWidget.Instance().ShowTickerText("Strategic Location " + locationData.GetLocationName() + ". Clear the infection.", locationData);
			}
		}
		else
		{
			if (BuildSettings.UseLocalisedStrings()) {
				string locString = Localization.instance.Get("TEXT_Strategic_Uninfected");
				string msg = string.Format(locString, locationData.GetLocationName());
				BattleLogWidget.Instance().ShowTickerText(msg, locationData);
			} else {
				BattleLogWidget.Instance().ShowTickerText("Strategic Location " + locationData.GetLocationName() + ". Keep uninfected.", locationData);
			}
		}
	}
}

/*
 * A quick-link button that counts active side missions. Each click cycles the globe to the next
 * mission's location and posts a contract ticker.
 */
using UnityEngine;

class SideMissionQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel = null;

	private GlobeSideMissionDataController m_sideMissionController = null;
	private int m_currentNumMissions = -1;

	private int m_currentIndex = 0;

	private void Awake()
	{
		m_numMessagesLabel = transform.GetChildComponent<UILabel>("MessageCounterLabel");

		m_sideMissionController = GlobeSideMissionDataController.Instance();
	}

	private void OnEnable()
	{
		// Resetting to -1 makes the next Update rewrite the label after re-enabling.
		m_currentNumMissions = -1;
	}

	private void Update()
	{
		if ( m_currentNumMissions != m_sideMissionController.GetNumActiveMissions() )
		{
			m_currentNumMissions = m_sideMissionController.GetNumActiveMissions();
			m_numMessagesLabel.text = "" + m_currentNumMissions;
		}
	}

	private void OnClick()
	{
		if ( m_sideMissionController.GetNumActiveMissions() == 0 )
		{
			return;
		}

		m_currentIndex++;
		if ( m_currentIndex >= m_sideMissionController.GetNumActiveMissions() )
		{
			m_currentIndex = 0;
		}

		GlobeSideMissionData sideMissionData = m_sideMissionController.GetActiveMission(m_currentIndex);
		// Side mission entries hold only a location ID, so the globe location data is looked up to
		// get coordinates and a name.
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(sideMissionData.GetLocationID());

		GlobeController.Instance().SetTarget(locationData.GetCoords(), 0.1f);

		if (BuildSettings.UseLocalisedStrings()) {
			string locString = Localization.instance.Get("TEXT_Contract_Available");
			string msg = string.Format(locString, locationData.GetLocationName());
			BattleLogWidget.Instance().ShowTickerText(msg, locationData);
		} else {
			BattleLogWidget.Instance().ShowTickerText("Contract in " + locationData.GetLocationName() + ".", locationData);
		}
	}
}

/*
 * A quick-link button that shows how many locations could have an outbreak. Each click moves the
 * globe to the next of them and posts a virus-sighted ticker message.
 */
using UnityEngine;

class PotentialOutbreakQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel = null;

	private OutbreakDataController m_outbreakController = null;
	/// <summary>
	/// The -1 value forces Update to write the label once, and OnEnable sets it again so the label
	/// refreshes after the widget is re-enabled.
	/// </summary>
	private int m_currentNum = -1;

	private int m_currentIndex = 0;

	private void Awake()
	{
		m_numMessagesLabel = transform.GetChildComponent<UILabel>("MessageCounterLabel");

		m_outbreakController = OutbreakDataController.Instance();
	}

	private void OnEnable()
	{
		m_currentNum = -1;

	}

	private void Update()
	{
		if ( m_currentNum != m_outbreakController.GetNumPotentialOutbreakLocations() )
		{
			m_currentNum = m_outbreakController.GetNumPotentialOutbreakLocations();
			m_numMessagesLabel.text = "" + m_currentNum;
		}
	}

	private void OnClick()
	{
		if ( m_outbreakController.GetNumPotentialOutbreakLocations() == 0 )
		{
			return;
		}

		// The index is advanced before use and starts at 0, so with 3 locations clicks visit 1, 2,
		// 0. With a single location the index always wraps to 0.
		m_currentIndex++;
		if ( m_currentIndex >= m_outbreakController.GetNumPotentialOutbreakLocations() )
		{
			m_currentIndex = 0;
		}

		GlobeLocationData locationData = m_outbreakController.GetPotentialOutbreakLocation(m_currentIndex);
		GlobeController.Instance().SetTarget(locationData.GetCoords(), 0.1f);

		if (BuildSettings.UseLocalisedStrings()) {
			string locString = Localization.instance.Get("TEXT_Virus_Sighted");
			string msg = string.Format(locString, locationData.GetLocationName());
			BattleLogWidget.Instance().ShowTickerText(msg, locationData);
		} else {
			BattleLogWidget.Instance().ShowTickerText("Virus sighted in " + locationData.GetLocationName() + ".", locationData);
		}
	}
}

/*
 * Counts helicopters that are ready for a ground mission at a location a ground team can enter,
 * and steps the globe camera through them on each click. Update rebuilds the list every frame, so
 * both the counter and the click target follow the current state. Each click also posts a ticker
 * message that makes the helicopter the battle log's goto target.
 */
using UnityEngine;
using System.Collections.Generic;

class DeployGroundTeamQuickLinkWidget : MonoBehaviour
{
	UILabel						m_numMessagesLabel;
	HelicopterDataController	m_helicopterController;
	List<HelicopterData>		m_helicopters = new List<HelicopterData>(32);

	int							m_currentIndex;

	void Awake()
	{
		m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");

		m_helicopterController = HelicopterDataController.Instance();
	}

	void OnEnable()
	{
		m_currentIndex = 0;
		// Shows the total helicopter count until the first Update replaces it with the filtered
		// count.
		m_numMessagesLabel.text = "" + m_helicopterController.GetNumHelicopters();
	}

	void Update()
	{
		m_helicopters.Clear();
		for(int i = 0; i < m_helicopterController.GetNumHelicopters(); i++)
		{
			HelicopterData helicopterData = m_helicopterController.GetHelicopterByIndex(i);
			if(helicopterData.IsReadyForGroundMission() == true)
			{
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData(helicopterData.GetLocationID());
				if(location.CanAGroundTeamGoIn() == true)
				{
					m_helicopters.Add(helicopterData);
				}
			}
		}
		m_numMessagesLabel.text = "" + m_helicopters.Count;
	}

	void OnClick()
	{
		if(m_helicopters.Count == 0)
		{
			return;
		}
		
		// Advanced before use, so with 3 ready the clicks visit 1, 2, 0. If the list shrinks below
		// the stored index, the wrap check sends it back to 0.
		m_currentIndex++;
		if(m_currentIndex >= m_helicopters.Count)
		{
			m_currentIndex = 0;
		}
		HelicopterData helicopter = m_helicopters[m_currentIndex];
		GlobeController.Instance().SetTarget(helicopter.GetCurrentCoords(), 0.1f);

		if(BuildSettings.UseLocalisedStrings() == true)
		{
			BattleLogWidget.Instance().ShowTickerText(string.Format(Localization.instance.Get("TEXT_Squad_Ready_For_Mission"), helicopter.GetSquadName()), helicopter);
		}
		else
		{
			BattleLogWidget.Instance().ShowTickerText(helicopter.GetSquadName() + " ready for ground mission.", helicopter);
		}
	}
}

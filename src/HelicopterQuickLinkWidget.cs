/*
 * Shows the helicopter count, and on each click pans the globe to the next helicopter in the
 * controller's order. It then posts that squad's name to the battle log with the helicopter as the
 * goto target.
 */
using UnityEngine;

class HelicopterQuickLinkWidget : MonoBehaviour
{
	UILabel						m_numMessagesLabel;
	HelicopterDataController	m_helicopterController;

	int							m_currentIndex;

	void Awake()
	{
		m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");

		m_helicopterController = HelicopterDataController.Instance();
	}

	void OnEnable()
	{
		m_currentIndex = 0;
		m_numMessagesLabel.text = "" + m_helicopterController.GetNumHelicopters();
	}

	void OnClick()
	{
		if(m_helicopterController.GetNumHelicopters() == 0)
		{
			return;
		}
		
		// Advanced before use, so the first click after enable picks index 1 when there are two or
		// more helicopters, and 0 when there is one.
		m_currentIndex++;
		if(m_currentIndex >= m_helicopterController.GetNumHelicopters())
		{
			m_currentIndex = 0;
		}
		HelicopterData helicopter = m_helicopterController.GetHelicopterByIndex(m_currentIndex);
		GlobeController.Instance().SetTarget(helicopter.GetCurrentCoords(), 0.1f);
		BattleLogWidget.Instance().ShowTickerText(helicopter.GetSquadName() + ".", helicopter);
	}
}

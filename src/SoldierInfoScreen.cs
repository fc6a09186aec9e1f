/*
 * Shows the selected soldier's name, level and state. When the screen opens, it fetches the
 * soldier, caches its labels, sends OnSetSoldier to child objects and draws the view. After that,
 * Update redraws only when the soldier's location differs from the last one it saw.
 */
using UnityEngine;

internal class SoldierInfoScreen : MonoBehaviour
{
	private SoldierData m_soldier;
	private UILabel m_nameLabel;
	private UILabel m_levelLabel;
	private UILabel m_StateLabel;
	/// <summary>
	/// Starts at AT_BASE, so Update does not redraw a soldier who is already at base; the first
	/// draw comes from the transition handler.
	/// </summary>
	private eSoldierLocation m_lastState = eSoldierLocation.AT_BASE;

	private void Update()
	{
		if (m_soldier != null && m_lastState != m_soldier.GetLocation())
		{
			m_lastState = m_soldier.GetLocation();
			UpdateView();
		}
	}

	private void OnTransitionToScreenStarted()
	{
		m_soldier = FrontEndStateController.Instance().GetSelectedSoldier();
		m_nameLabel = GameObjectUtils.FindChildTransform(base.transform, "Name").GetComponentInChildren<UILabel>();
		m_levelLabel = GameObjectUtils.FindChildTransform(base.transform, "Level").GetComponentInChildren<UILabel>();
		m_StateLabel = GameObjectUtils.FindChildTransform(base.transform, "State").GetComponentInChildren<UILabel>();
		GameObjectUtils.SendMessageToChildren(base.transform, "OnSetSoldier", m_soldier, true);
		UpdateView();
	}

	private void UpdateView()
	{
		m_nameLabel.text = m_soldier.GetName();
		m_levelLabel.text = m_soldier.GetLevel().ToString();
		m_StateLabel.text = m_soldier.GetDisplayState();
	}

	private void OnTrainClicked()
	{
		FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
		FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
	}

	private void OnBackClicked()
	{
		FrontEndStateController.Instance().PushScreen("SoldierRosterScreen");
	}
}

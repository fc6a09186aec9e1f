/*
 * Tracks how many roster soldiers are assigned to the selected helicopter, shows this as
 * "assigned/capacity" and tells the soldier list whether the helicopter is full. The transition
 * handler sets the starting count. Update recounts every frame but refreshes only when the
 * assigned count or the roster size changes. Confirm goes to a one-time forced screen if one is
 * set, otherwise to the outpost screen.
 */
using UnityEngine;

internal class SquadSelectScreen : MonoBehaviour
{
	private UILabel m_capacityLabel;
	private int m_assignedSoldiers;
	private int m_maxNumSoldiers;
	private int m_numSoldiersInRoster;
	private SquadSelectSoldierList m_soldierList;
	/// <summary>
	/// Empty means no forced return; the value is cleared after one use.
	/// </summary>
	private string m_nextForcedReturnScreen = string.Empty;

	private void Awake()
	{
		m_soldierList = base.gameObject.GetComponentInChildren<SquadSelectSoldierList>();
		m_capacityLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CapacityLabel");
	}

	private void OnTransitionToScreenStarted()
	{
		HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		if (selectedHelicopter != null)
		{
			m_assignedSoldiers = 0;
			m_maxNumSoldiers = selectedHelicopter.m_capacity;
			SoldierRoster soldierRoster = SoldierRoster.Instance();
			foreach (SoldierData soldier in soldierRoster.m_soldiers)
			{
				if (soldier.GetHelicopterID() == selectedHelicopter.GetID())
				{
					m_assignedSoldiers++;
				}
			}
			if (m_assignedSoldiers == m_maxNumSoldiers)
			{
				m_soldierList.OnHelicopterFull();
			}
			else
			{
				m_soldierList.OnHelicopterHasSpace();
			}
		}
		else
		{
			// With no helicopter, the label reads 0/0 and Update does nothing.
			m_assignedSoldiers = 0;
			m_maxNumSoldiers = 0;
		}
		m_capacityLabel.text = m_assignedSoldiers + "/" + m_maxNumSoldiers;
	}

	public void ForceNextReturnScreen(string screenName)
	{
		m_nextForcedReturnScreen = screenName;
	}

	private void OnConfirmClicked()
	{
		if (m_nextForcedReturnScreen != string.Empty)
		{
			FrontEndStateController.Instance().TransitionToNewScreen(m_nextForcedReturnScreen);
			m_nextForcedReturnScreen = string.Empty;
		}
		else
		{
			FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
		}
	}

	private void Update()
	{
		HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		if (!(selectedHelicopter != null))
		{
			return;
		}
		SoldierRoster soldierRoster = SoldierRoster.Instance();
		int numAssigned = 0;
		foreach (SoldierData soldier in soldierRoster.m_soldiers)
		{
			if (soldier.IsAssignedToHelicopter(selectedHelicopter.GetID()))
			{
				numAssigned++;
			}
		}
		// m_numSoldiersInRoster starts at 0, so the first frame with a non-empty roster always
		// refreshes.
		if (numAssigned != m_assignedSoldiers || m_numSoldiersInRoster != soldierRoster.m_soldiers.Count)
		{
			m_numSoldiersInRoster = soldierRoster.m_soldiers.Count;
			// With capacity 4, four assigned gives OnHelicopterFull and "4/4"; three gives
			// OnHelicopterHasSpace and "3/4"; a count above capacity only updates the label.
			if (numAssigned == m_maxNumSoldiers)
			{
				m_soldierList.OnHelicopterFull();
			}
			else if (numAssigned < m_maxNumSoldiers)
			{
				m_soldierList.OnHelicopterHasSpace();
			}
			m_capacityLabel.text = numAssigned + "/" + m_maxNumSoldiers;
			m_assignedSoldiers = numAssigned;
		}
	}
}

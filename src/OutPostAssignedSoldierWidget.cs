/*
 * Soldier slot in an outpost view. It shows the assigned soldier's name and live health, an
 * empty-slot state when given null, or neither state when unavailable.
 */
using UnityEngine;


class OutPostAssignedSoldierWidget : MonoBehaviour
{
    UILabel m_nameLabel;
	UISlider m_healthBar;
    SoldierData m_soldier;
	
	GameObject m_assignedState;
	GameObject m_unassignedState;

    void Awake()
    {
        m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "SoldierNameLabel");
		m_healthBar = gameObject.GetComponentInChildren<UISlider>();
		m_assignedState = GameObjectUtils.FindChildGameObject(transform, "AssignedState");
		m_unassignedState = GameObjectUtils.FindChildGameObject(transform, "UnAssignedState");
    }
	
	public void SetUnavailable()
	{
		// Clearing the soldier stops Update from driving the health bar.
		m_soldier = null;
		GameObjectUtils.SetActiveRecursively(m_assignedState, false);
		GameObjectUtils.SetActiveRecursively(m_unassignedState, false);
	}

    public void OnSetSoldier(SoldierData soldier)
    {
        // Null means an open slot, so the unassigned state is shown instead.
        if (soldier != null)
        {
			m_soldier = soldier;
            m_nameLabel.text = soldier.GetName();
			
			GameObjectUtils.SetActiveRecursively(m_assignedState, true);
			GameObjectUtils.SetActiveRecursively(m_unassignedState, false);
        }
        else 
        { 
			GameObjectUtils.SetActiveRecursively(m_assignedState, false);
			GameObjectUtils.SetActiveRecursively(m_unassignedState, true);
		}
    }
	
	void Update()
	{
		// Health is read every frame so the bar follows damage or healing live.
		if(m_soldier != null)
		{
			m_healthBar.sliderValue = m_soldier.GetHealth();
		}
	}
}

/*
 * One row in the soldier roster. It shows name, level, status and assignment state, and handles
 * training, retiring and unassigning. The list sets it up through Init and sorts it by
 * GetOrderScore. The view refreshes on init, when the screen resumes, and after unassigning.
 */
using UnityEngine;


class SoldierRosterListItem : MonoBehaviour
{
    SoldierData m_soldier;
	UILabel m_nameLabel;
	UILabel m_levelLabel;
	UILabel m_statusLabel;
	GameObject m_assignedState;
	GameObject m_unassignedState;
	GameObject m_retireButton;
	GameObject m_unassignButton;
    int m_orderScore = 0;
	
	void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel");
		m_statusLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "StatusLabel");
		m_assignedState = GameObjectUtils.FindChildGameObject(transform, "AssignedState");
		m_unassignedState = GameObjectUtils.FindChildGameObject(transform, "UnassignedState");
		m_retireButton = GameObjectUtils.FindChildGameObject(transform, "RetireButton");
		m_unassignButton = GameObjectUtils.FindChildGameObject(transform,"UnassignButton");
	}
	
	void OnScreenResumed() { UpdateView(); }

    public void Init(SoldierData soldier, int score)
    {
        // The score only orders this item within the roster grid.
        m_orderScore = score;
        m_soldier = soldier;
        // Passes the soldier to child components through an OnSetSoldier message before the labels
        // are filled in.
        GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", m_soldier, true);
        UpdateView();
    }

    public int GetOutpostID()
    {
        return m_soldier.GetOutpostLocationID();
    }

    public int GetOrderScore()
    {
        return m_orderScore;
    }

    public void UpdateView()
    {
        m_nameLabel.text = m_soldier.GetName();
        // Levels are stored from zero, so level 0 shows as "1".
        m_levelLabel.text = (m_soldier.GetLevel() + 1).ToString();
		// Soldiers at an outpost show that outpost's squad name. Others show their display state.
		if(m_soldier.IsAtOutpost())
		{
            GlobeTowerLocationData locData = TowerLocationDataController.Instance().GetTowerLocation(m_soldier.GetOutpostLocationID());
			GlobeOutPostTowerData outpostData = locData.GetTower().GetComponent<GlobeOutPostTowerData>();
			m_statusLabel.text = outpostData.GetSquadName();
		}
		else
			m_statusLabel.text = m_soldier.GetDisplayState();
		
		// Soldiers on a mission show as assigned with no unassign button. Available soldiers show
		// as unassigned. All others show as assigned.
		if( m_soldier.IsOnMission() ) 
		{
			GameObjectUtils.SetActiveRecursively(m_unassignedState, false);
		    GameObjectUtils.SetActiveRecursively(m_assignedState, true);
			GameObjectUtils.SetActiveRecursively(m_unassignButton, false);
		}
		else if(m_soldier.GetLocation() == SoldierLocation.SL_Available)
		{
			GameObjectUtils.SetActiveRecursively(m_unassignedState, true);
		    GameObjectUtils.SetActiveRecursively(m_assignedState, false);
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(m_unassignedState, false);
		    GameObjectUtils.SetActiveRecursively(m_assignedState, true);
		}
		
		// The retire button is always hidden.
		GameObjectUtils.SetActiveRecursively(m_retireButton, false);
    }
	
    void OnTrainingClicked() 
	{
        // Stores the selected soldier before pushing the training screen.
        FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
        FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
    }
	
	void OnRetireClicked()
	{
		// Reports the soldier to the roster as killed and removes this row.
		SoldierRoster.Instance().SoldierKilled(m_soldier);
		Destroy(gameObject);
	}
	
	void OnUnassignClicked()
	{		
		m_soldier.RemoveFromHelicopter();
		UpdateView();
	}
}

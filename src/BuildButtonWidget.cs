/*
 * Switches a tower build button between an available state and a building state, mirroring
 * TowerLocationDataController. Update polls IsBuilding each frame and rebuilds the state only when
 * it changes, while the ETA label refreshes every frame during a build. Paying zomberries finishes
 * the build instantly.
 */
using UnityEngine;

class BuildButtonWidget : MonoBehaviour
{
	GameObject					m_availableState;
	GameObject					m_buildingState;
	UILabel						m_etaLabel;
	ZomberriesButton			m_zomberryButton;

	TowerLocationDataController	m_towerController;

	bool						m_isBuilding;

	void Awake()
	{
		m_availableState = GameObjectUtils.FindChildGameObject(transform, "BuildButton_Available");
		m_buildingState = GameObjectUtils.FindChildGameObject(transform, "BuildButton_Building");
		m_zomberryButton = gameObject.GetComponentInChildren< ZomberriesButton >();
		m_etaLabel = GameObjectUtils.GetChildComponent<UILabel>(m_buildingState.transform, "ETALabel");

		m_towerController = TowerLocationDataController.Instance();
		UpdateState();
	}

	/// <summary>
	/// Catches changes made while the widget was disabled; Awake has already set m_towerController
	/// by this point.
	/// </summary>
	void OnEnable()
	{
		UpdateState();
	}

	void Update()
	{
		if(m_isBuilding != m_towerController.IsBuilding())
		{
			UpdateState();
		}
		if(m_isBuilding == true)
		{
			m_etaLabel.text = NGUIUtils.GetNiceTime(m_towerController.GetBuildTimeRemaining(), "00:00:00");
		}
	}

	void UpdateState()
	{
		m_isBuilding = m_towerController.IsBuilding();
		GameObjectUtils.SetActiveRecursively(m_availableState, m_isBuilding == false);
		GameObjectUtils.SetActiveRecursively(m_buildingState, m_isBuilding == true);
		// The cost is set each time the building state is entered, not every frame.
		if(m_isBuilding == true)
		{
			int zomberryCost = ZomberryParams.Instance().GetTowerBuildCost();
			m_zomberryButton.SetNumZomberriesNeeded(zomberryCost, "Finish Building");
		}
	}

	void OnBuildClicked()
	{
		FrontEndStateController.Instance().PushScreen("BuildScreen");
	}

	void OnBuildingClicked()
	{
	}

	void OnZomberriesPaid()
	{
		m_towerController.InstantFinishBuild();
	}
}

/*
 * Builds the bought tower at the selected location once its credits are spent, as the turret row
 * does. It also clears the selected tower and helicopter before it opens the mission screen.
 */
using UnityEngine;

internal class OutpostPurchaseListItem : MonoBehaviour
{
	private Equipment m_towerEquipment;

	private void OnSetEquipment(Equipment tower)
	{
		m_towerEquipment = tower;
	}

	private void OnBuyClicked()
	{
		if (GameCurrencyController.Instance().SpendCredits(m_towerEquipment.m_cost, "Buy outpost"))
		{
			int selectedLocation = FrontEndStateController.Instance().GetSelectedLocation();
			TowerLocationDataController.Instance().BuildTower(selectedLocation, m_towerEquipment);
			FrontEndStateController.Instance().SetSelectedTower(null);
			FrontEndStateController.Instance().SetSelectedHelicopter(null);
			FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
	}
}

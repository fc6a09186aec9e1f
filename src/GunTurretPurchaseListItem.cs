/*
 * Remembers the equipment given to a purchase row. When the buy succeeds, it builds that tower at
 * the selected location and opens the mission screen.
 */
using UnityEngine;

internal class GunTurretPurchaseListItem : MonoBehaviour
{
	private Equipment m_towerEquipment;

	private void OnSetEquipment(Equipment tower)
	{
		m_towerEquipment = tower;
	}

	private void OnBuyClicked()
	{
		// If SpendCredits returns false, nothing is built and the screen stays as it is.
		if (GameCurrencyController.Instance().SpendCredits(m_towerEquipment.m_cost, "Buy turret"))
		{
			int selectedLocation = FrontEndStateController.Instance().GetSelectedLocation();
			TowerLocationDataController.Instance().BuildTower(selectedLocation, m_towerEquipment);
			FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
	}
}

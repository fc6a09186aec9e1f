using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of aircraft rows for the selected outpost: one row for each helicopter in the database,
/// the owned ones to buy and the others locked, sorted by the rows' scores, lowest first.
/// </summary>
internal class HelicopterSelectList : MonoBehaviour
{
	public GameObject m_helicopterItem;

	private SRUIGrid m_grid;

	private void Awake()
	{
		m_grid = gameObject.GetComponent<SRUIGrid>();
		m_grid.SetSortFunction(HelicopterComparison);
	}

	private int HelicopterComparison(Transform a, Transform b)
	{
		return a.GetComponent<HelicopterSelectListItem>().GetSortScore() - b.GetComponent<HelicopterSelectListItem>().GetSortScore();
	}

	private void OnTransitionToScreenStarted()
	{
		m_grid.DestroyItems();

		HelicopterData installed = FrontEndStateController.Instance().GetSelectedTower().GetComponent<GlobeOutPostTowerData>().GetHelicopter();
		EquipmentDatabase database = EquipmentDatabase.Instance();
		List<Equipment> helicopters = new List<Equipment>(8);
		database.GetAllItems(Equipment.eType.HELICOPTER, ref helicopters);
		foreach (Equipment equipment in helicopters)
		{
			GameObject item = Instantiate(m_helicopterItem, transform.position, transform.rotation) as GameObject;
			m_grid.AddItem(item.transform);
			HelicopterData helicopter = equipment.GetComponent<HelicopterEquipment>().m_helicopterDataPrefab.GetComponent<HelicopterData>();
			bool currentlyInstalled = installed != null && installed.GetEquipmentID() == equipment.name;
			item.GetComponent<HelicopterSelectListItem>().SetHelicopter(helicopter, equipment, currentlyInstalled, !database.IsOwned(equipment));
		}
		m_grid.repositionNow = true;
	}
}

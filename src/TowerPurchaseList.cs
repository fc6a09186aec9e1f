/*
 * Rebuilds the tower purchase grid. It first makes every tower owned that costs no research points
 * or is unlocked from start. It then adds owned towers by cost, followed by the rest as locked
 * rows by cost. The grid sorts by the insertion order kept in m_sortedTowers, so owned towers stay
 * ahead of locked ones.
 */
using System.Collections.Generic;
using UnityEngine;

internal class TowerPurchaseList : MonoBehaviour
{
	private List<Transform> m_sortedTowers = new List<Transform>(8);

	private void OnTransitionToScreenStarted()
	{
		Reset();
	}

	private void Reset()
	{
		SanityCheckLockedItems();
		SRUIGrid grid = base.gameObject.GetComponent<SRUIGrid>();
		grid.DestroyItems();
		grid.SetSortFunction(SortTowers);
		// Cleared together with the grid, so stale transforms never affect the sort.
		m_sortedTowers.Clear();
		List<Equipment> ownedTowers = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref ownedTowers);
		ownedTowers.Sort(EquipmentDatabase.SortByCost);
		foreach (Equipment tower in ownedTowers)
		{
			AddItem(tower, grid, false);
		}
		List<Equipment> allTowers = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetAllItems(Equipment.eType.TOWER, ref allTowers);
		allTowers.Sort(EquipmentDatabase.SortByCost);
		foreach (Equipment tower in allTowers)
		{
			if (!ownedTowers.Contains(tower))
			{
				AddItem(tower, grid, true);
			}
		}
		UIPanelKeepOnScreen keepOnScreen = GameObjectUtils.FindComponentInParents(base.transform, typeof(UIPanelKeepOnScreen)) as UIPanelKeepOnScreen;
		// The Unity object truth test skips this step when no parent UIPanelKeepOnScreen exists.
		if (keepOnScreen)
		{
			keepOnScreen.Reset();
		}
	}

	private void AddItem(Equipment tower, SRUIGrid grid, bool locked)
	{
		TowerEquipment towerEquipment = tower.GetComponent<TowerEquipment>();
		GameObject itemObject = Object.Instantiate(towerEquipment.m_purchasePrefab, base.transform.position, base.transform.rotation) as GameObject;
		grid.AddItem(itemObject.transform);
		TowerPurchaseListItem listItem = itemObject.GetComponent<TowerPurchaseListItem>();
		listItem.Init(tower, locked);
		m_sortedTowers.Add(itemObject.transform);
	}

	public int SortTowers(Transform a, Transform b)
	{
		// Compares positions in the insertion order. For example, items added 2nd and 5th give 1−4
		// = −3, so the 2nd sorts first.
		return m_sortedTowers.IndexOf(a) - m_sortedTowers.IndexOf(b);
	}

	private void SanityCheckLockedItems()
	{
		List<Equipment> ownedTowers = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref ownedTowers);
		List<Equipment> allTowers = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetAllItems(Equipment.eType.TOWER, ref allTowers);
		foreach (Equipment tower in allTowers)
		{
			// OnResetProfile runs on every tower each time, before ownership is checked.
			tower.OnResetProfile();
			if (tower.m_researchPointCost == 0 || tower.m_unlockFromStart)
			{
				if (!ownedTowers.Contains(tower))
				{
					EquipmentDatabase.Instance().MakeOwned(tower);
				}
			}
		}
	}
}

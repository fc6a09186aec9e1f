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
		// Free or start-unlocked towers are made owned before listing, so they never appear
		// locked.
		SanityCheckLockedItems();
		SRUIGrid component = base.gameObject.GetComponent<SRUIGrid>();
		component.DestroyItems();
		component.SetSortFunction(SortTowers);
		m_sortedTowers.Clear();
		List<Equipment> list = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref list);
		list.Sort(EquipmentDatabase.SortByCost);
		// Owned towers come first, cheapest first, then locked towers, also by cost.
		foreach (Equipment item in list)
		{
			AddItem(item, component, false);
		}
		List<Equipment> list2 = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetAllItems(Equipment.eType.TOWER, ref list2);
		list2.Sort(EquipmentDatabase.SortByCost);
		foreach (Equipment item2 in list2)
		{
			if (!list.Contains(item2))
			{
				AddItem(item2, component, true);
			}
		}
		UIPanelKeepOnScreen uIPanelKeepOnScreen = GameObjectUtils.FindComponentInParents(base.transform, typeof(UIPanelKeepOnScreen)) as UIPanelKeepOnScreen;
		if ((bool)uIPanelKeepOnScreen)
		{
			uIPanelKeepOnScreen.Reset();
		}
	}

	private void AddItem(Equipment tower, SRUIGrid grid, bool locked)
	{
		TowerEquipment component = ((Component)tower).GetComponent<TowerEquipment>();
		GameObject gameObject = Object.Instantiate(component.m_purchasePrefab, base.transform.position, base.transform.rotation) as GameObject;
		grid.AddItem(gameObject.transform);
		TowerPurchaseListItem component2 = gameObject.GetComponent<TowerPurchaseListItem>();
		component2.Init(tower, locked);
		m_sortedTowers.Add(gameObject.transform);
	}

	/// <summary>
	/// Grid order follows insertion order in m_sortedTowers, keeping owned towers before locked
	/// ones.
	/// </summary>
	public int SortTowers(Transform a, Transform b)
	{
		return m_sortedTowers.IndexOf(a) - m_sortedTowers.IndexOf(b);
	}

	private void SanityCheckLockedItems()
	{
		List<Equipment> list = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref list);
		List<Equipment> list2 = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetAllItems(Equipment.eType.TOWER, ref list2);
		foreach (Equipment item in list2)
		{
			// Each tower's profile state is reset on every listing, before ownership is checked.
			item.OnResetProfile();
			if (item.m_researchPointCost == 0 || item.m_unlockFromStart)
			{
				if (!list.Contains(item))
				{
					EquipmentDatabase.Instance().MakeOwned(item);
				}
			}
		}
	}
}

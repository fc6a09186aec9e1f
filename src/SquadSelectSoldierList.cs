/*
 * Rebuilds the squad selection grid each time the screen starts. It adds rows for roster soldiers
 * with no outpost or at the selected tower's location, then rows for each ordinary and premium
 * recruit level. At most one elite recruit is added, picked at random from offers whose soldier is
 * not yet on the roster. Each row is then told whether the selected helicopter has room, and the
 * grid and panel are laid out again. The sort order comes from SoldierListTools.SoldierComparison,
 * set once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

internal class SquadSelectSoldierList : MonoBehaviour
{
	public GameObject m_soldierItem;

	public GameObject m_soldierRecruitItem;

	public IAPEliteSoldierData[] m_specialRecruitItems;

	private SRUIGrid m_grid;

	private UIPanelRebuilder m_panelRebuilder;

	private void Awake()
	{
		m_grid = base.gameObject.GetComponent<SRUIGrid>();
		m_grid.SetSortFunction(SoldierListTools.SoldierComparison);
		m_grid.sorted = true;
		m_panelRebuilder = base.gameObject.AddComponent<UIPanelRebuilder>();
	}

	private void OnTransitionToScreenStarted()
	{
		Reset();
	}

	public void Reset()
	{
		// Old rows are destroyed first, so entering the screen again does not leave duplicates.
		m_grid.DestroyItems();
		HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		// A selected tower is required here, because its location decides which soldiers are
		// listed.
		int locationID = FrontEndStateController.Instance().GetSelectedTower().GetLocationID();
		SoldierRoster soldierRoster = SoldierRoster.Instance();
		foreach (SoldierData soldier in soldierRoster.m_soldiers)
		{
			// An outpost ID of -1 marks a soldier who is tied to no outpost yet.
			if (soldier.GetOutpostLocationID() == -1 || soldier.GetOutpostLocationID() == locationID)
			{
				GameObject soldierItemObject = Object.Instantiate(m_soldierItem, base.transform.position, base.transform.rotation) as GameObject;
				soldierItemObject.name = soldier.GetName();
				m_grid.AddItem(soldierItemObject.transform);
				SquadSelectSoldierItem soldierItem = soldierItemObject.GetComponent<SquadSelectSoldierItem>();
				soldierItem.Init(soldier, selectedHelicopter, SoldierListTools.ScoreSoldier(soldier));
			}
		}
		List<int> availableRecruits = SoldierRoster.Instance().GetAvailableRecruits();
		foreach (int recruitLevel in availableRecruits)
		{
			GameObject recruitObject = Object.Instantiate(m_soldierRecruitItem, base.transform.position, base.transform.rotation) as GameObject;
			recruitObject.name = "Recruit " + recruitLevel;
			m_grid.AddItem(recruitObject.transform);
			SquadSelectRecruitItem recruitItem = recruitObject.GetComponent<SquadSelectRecruitItem>();
			// The flag is false for ordinary recruits and true for premium ones below. Ordinary
			// recruits are priced by level only.
			recruitItem.Init(m_soldierItem, recruitLevel, SoldierRoster.Instance().GetCostToRecruitLevel(recruitLevel), false, selectedHelicopter);
		}
		List<int> availablePremiumRecruits = SoldierRoster.Instance().GetAvailablePremiumRecruits();
		for (int i = 0; i < availablePremiumRecruits.Count; i++)
		{
			int recruitLevel = availablePremiumRecruits[i];
			GameObject recruitObject = Object.Instantiate(m_soldierRecruitItem, base.transform.position, base.transform.rotation) as GameObject;
			recruitObject.name = "Recruit " + recruitLevel;
			m_grid.AddItem(recruitObject.transform);
			SquadSelectRecruitItem recruitItem = recruitObject.GetComponent<SquadSelectRecruitItem>();
			// Premium cost depends on both the offer's position i and its level, so the first
			// premium offer uses index 0.
			recruitItem.Init(m_soldierItem, recruitLevel, ZomberryParams.Instance().GetPremiumRecruitCost(i, recruitLevel), true, selectedHelicopter);
		}
		List<IAPEliteSoldierData> eliteRecruits = new List<IAPEliteSoldierData>(m_specialRecruitItems.Length);
		for (int j = 0; j < m_specialRecruitItems.Length; j++)
		{
			if (SoldierRoster.Instance().FindSoldierByName(m_specialRecruitItems[j].m_soldierName) == null)
			{
				eliteRecruits.Add(m_specialRecruitItems[j]);
			}
		}
		// Integer Random.Range leaves out its upper bound. For example, 3 candidates give index 0,
		// 1 or 2, and the pick can change on every Reset.
		if (eliteRecruits.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, eliteRecruits.Count);
			GameObject eliteRecruitObject = Object.Instantiate(eliteRecruits[index].gameObject, base.transform.position, base.transform.rotation) as GameObject;
			eliteRecruitObject.name = "Recruit " + eliteRecruits[index].name;
			m_grid.AddItem(eliteRecruitObject.transform);
			SquadSelectRecruitItem eliteRecruitItem = eliteRecruitObject.GetComponent<SquadSelectRecruitItem>();
			eliteRecruitItem.InitIAPRecruit(m_soldierItem, selectedHelicopter);
		}
		// Occupancy is sent after every row exists, so each new row gets the flag. With no
		// helicopter, nothing is sent and rows keep their default.
		if (selectedHelicopter != null)
		{
			int numSoldiersOnHelicopter = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(selectedHelicopter.GetID());
			// For example, capacity 4 with 3 soldiers aboard counts as having space, while 4
			// aboard counts as full.
			if (numSoldiersOnHelicopter < selectedHelicopter.m_capacity)
			{
				OnHelicopterHasSpace();
			}
			else
			{
				OnHelicopterFull();
			}
		}
		m_grid.repositionNow = true;
		m_panelRebuilder.Rebuild();
	}

	public void OnHelicopterFull()
	{
		GameObjectUtils.SendMessageToChildren(base.transform, "OnHelicopterFull", false);
	}

	public void OnHelicopterHasSpace()
	{
		GameObjectUtils.SendMessageToChildren(base.transform, "OnHelicopterHasSpace", false);
	}
}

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
		// Items are sorted by the score passed to each item's Init, so Init must run before the
		// grid repositions.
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
		m_grid.DestroyItems();
		HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		int locationID = FrontEndStateController.Instance().GetSelectedTower().GetLocationID();
		SoldierRoster soldierRoster = SoldierRoster.Instance();
		foreach (SoldierData soldier in soldierRoster.m_soldiers)
		{
			// Only unstationed soldiers (-1) or soldiers at the selected tower's location are
			// listed.
			if (soldier.GetOutpostLocationID() == -1 || soldier.GetOutpostLocationID() == locationID)
			{
				GameObject gameObject = Object.Instantiate(m_soldierItem, base.transform.position, base.transform.rotation) as GameObject;
				gameObject.name = soldier.GetName();
				m_grid.AddItem(gameObject.transform);
				SquadSelectSoldierItem component = gameObject.GetComponent<SquadSelectSoldierItem>();
				component.Init(soldier, selectedHelicopter, SoldierListTools.ScoreSoldier(soldier));
			}
		}
		List<int> availableRecruits = SoldierRoster.Instance().GetAvailableRecruits();
		foreach (int item in availableRecruits)
		{
			GameObject gameObject2 = Object.Instantiate(m_soldierRecruitItem, base.transform.position, base.transform.rotation) as GameObject;
			gameObject2.name = "Recruit " + item;
			m_grid.AddItem(gameObject2.transform);
			SquadSelectRecruitItem component2 = gameObject2.GetComponent<SquadSelectRecruitItem>();
			component2.Init(m_soldierItem, item, SoldierRoster.Instance().GetCostToRecruitLevel(item), false, selectedHelicopter);
		}
		List<int> availablePremiumRecruits = SoldierRoster.Instance().GetAvailablePremiumRecruits();
		for (int i = 0; i < availablePremiumRecruits.Count; i++)
		{
			int num = availablePremiumRecruits[i];
			GameObject gameObject3 = Object.Instantiate(m_soldierRecruitItem, base.transform.position, base.transform.rotation) as GameObject;
			gameObject3.name = "Recruit " + num;
			m_grid.AddItem(gameObject3.transform);
			SquadSelectRecruitItem component3 = gameObject3.GetComponent<SquadSelectRecruitItem>();
			// The premium cost depends on the list position i as well as the level, so iteration
			// order matters.
			component3.Init(m_soldierItem, num, ZomberryParams.Instance().GetPremiumRecruitCost(i, num), true, selectedHelicopter);
		}
		List<IAPEliteSoldierData> list = new List<IAPEliteSoldierData>(m_specialRecruitItems.Length);
		for (int j = 0; j < m_specialRecruitItems.Length; j++)
		{
			// Elite soldiers already on the roster are skipped; at most one random remaining offer
			// is shown, and none if all are owned.
			if (SoldierRoster.Instance().FindSoldierByName(m_specialRecruitItems[j].m_soldierName) == null)
			{
				list.Add(m_specialRecruitItems[j]);
			}
		}
		if (list.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, list.Count);
			GameObject gameObject4 = Object.Instantiate(((Component)list[index]).gameObject, base.transform.position, base.transform.rotation) as GameObject;
			gameObject4.name = "Recruit " + ((Object)list[index]).name;
			m_grid.AddItem(gameObject4.transform);
			SquadSelectRecruitItem component4 = gameObject4.GetComponent<SquadSelectRecruitItem>();
			component4.InitIAPRecruit(m_soldierItem, selectedHelicopter);
		}
		// Full or space is broadcast after all items exist so every new item receives it; the
		// count is compared against m_capacity.
		if (selectedHelicopter != null)
		{
			int numSoldiersOnHelicopter = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(selectedHelicopter.GetID());
			if (numSoldiersOnHelicopter < selectedHelicopter.m_capacity)
			{
				OnHelicopterHasSpace();
			}
			else
			{
				OnHelicopterFull();
			}
		}
		// Reposition and panel rebuild come last so the grid includes every item just added.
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

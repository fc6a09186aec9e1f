/*
 * Builds the soldier roster grid. Each rebuild makes one item per roster soldier, then one per
 * available regular recruit and one per premium recruit, and lets the grid sort them. Sorting uses
 * SortSoldierItem: soldiers by the score set in their Init, recruits after them by level, then
 * name.
 */
using UnityEngine;
using System.Collections.Generic;


class SoldierRosterList : MonoBehaviour 
{
	public GameObject m_soldierItem;
	public GameObject m_soldierRecruitItem;

    SRUIGrid m_grid = null;
    UIPanelRebuilder m_panelRebuilder = null;

    /// <summary>
    /// Grid comparer. Any item without SoldierRosterListItem is treated as a recruit and scored
    /// level + 100000, so recruits follow every soldier scoring below 100000. A level-2 recruit
    /// scores 100002. Equal scores fall back to the object name.
    /// </summary>
    static int SortSoldierItem(Transform a, Transform b)
    {
        SoldierRosterListItem aSRLI = a.GetComponent<SoldierRosterListItem>();
        SoldierRosterListItem bSRLI = b.GetComponent<SoldierRosterListItem>();
        int aScore = 0;
        if (aSRLI != null)
            aScore = aSRLI.GetOrderScore();
        else
        {
            SquadSelectRecruitItem aSRI = a.GetComponent<SquadSelectRecruitItem>();
            aScore = aSRI.GetLevel() + 100000;
        }
            

        int bScore = 0;
        if (bSRLI != null)
            bScore = bSRLI.GetOrderScore();
        else
        {
            SquadSelectRecruitItem bSRI = b.GetComponent<SquadSelectRecruitItem>();
            bScore = bSRI.GetLevel() + 100000;
        }
            

        if (aScore < bScore)
            return -1;
        else if (aScore > bScore)
            return 1;
        else
            return a.name.CompareTo(b.name);
    }

    void Awake() 
	{ 
		m_grid = gameObject.GetComponent<SRUIGrid>();
        // The comparer must be installed before sorting is switched on.
        m_grid.SetSortFunction(SortSoldierItem);
        m_grid.sorted = true;

        // Added here rather than expected in the scene. Reset uses it to rebuild the panel after
        // repopulating.
        m_panelRebuilder = gameObject.AddComponent<UIPanelRebuilder>();
	}

	void OnTransitionToScreenStarted() 
	{
		Reset();
	}
	
	public void Reset()
	{
        // Clears old items first, so repeated resets do not duplicate entries.
        m_grid.DestroyItems();
		FrontEndStateController.Instance().SetSelectedLocation(-1);


		SoldierRoster roster = SoldierRoster.Instance();
        foreach (SoldierData s in roster.m_soldiers)
        {
            GameObject newListItem = Instantiate(m_soldierItem, transform.position, transform.rotation) as GameObject;
			newListItem.name = s.GetName();
            m_grid.AddItem(newListItem.transform);
            
            SoldierRosterListItem sri = newListItem.GetComponent<SoldierRosterListItem>();
            // The soldier's ID doubles as its order score, so soldiers sort by ID.
            sri.Init(s, s.GetID());
		}

        List<int> availableRecruits = SoldierRoster.Instance().GetAvailableRecruits();
        foreach (int soldierLevel in availableRecruits)
        {
            GameObject newListItem = Instantiate(m_soldierRecruitItem, transform.position, transform.rotation) as GameObject;
            // The name includes the level, which keeps the comparer's name tiebreak stable between
            // recruits of the same level.
            newListItem.name = "Recruit " + soldierLevel;
            m_grid.AddItem(newListItem.transform);

            SquadSelectRecruitItem ri = newListItem.GetComponent<SquadSelectRecruitItem>();
            ri.Init(m_soldierItem, soldierLevel, SoldierRoster.Instance().GetCostToRecruitLevel(soldierLevel), false, null);
		}

        List<int> availablePremiumRecruits = SoldierRoster.Instance().GetAvailablePremiumRecruits();
		for(int i=0; i<availablePremiumRecruits.Count; i++)
		{
            int soldierLevel = availablePremiumRecruits[i];

			GameObject newListItem = Instantiate(m_soldierRecruitItem, transform.position, transform.rotation) as GameObject;
			newListItem.name = "Recruit " + soldierLevel;
            m_grid.AddItem(newListItem.transform);

            SquadSelectRecruitItem ri = newListItem.GetComponent<SquadSelectRecruitItem>();
			// Premium cost depends on the recruit's position in the list as well as its level, so
			// the index loop is needed. The true flag marks the item as premium.
			ri.Init(m_soldierItem, soldierLevel, ZomberryParams.Instance().GetPremiumRecruitCost(i, soldierLevel), true, null);
		}
        
        // Repositions the grid after all items are added.
        m_grid.repositionNow = true;

        m_panelRebuilder.Rebuild();
	}
}

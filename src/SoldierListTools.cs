/*
 * Sort comparison for squad-select list entries: it orders them by score, then by name.
 */
using UnityEngine;

internal class SoldierListTools : MonoBehaviour
{
	public static int SoldierComparison(Transform a, Transform b)
	{
		SquadSelectSoldierItem soldierItemA = a.GetComponent<SquadSelectSoldierItem>();
		SquadSelectSoldierItem soldierItemB = b.GetComponent<SquadSelectSoldierItem>();
		int scoreA;
		if (soldierItemA != null)
		{
			scoreA = soldierItemA.GetOrderScore();
		}
		else
		{
			SquadSelectRecruitItem recruitItemA = a.GetComponent<SquadSelectRecruitItem>();
			// Recruit slots score 100000 plus their level, so they come after any soldier whose
			// order score is below that; a level 2 recruit scores 100002.
			scoreA = 100000 + recruitItemA.GetLevel();
		}
		int scoreB;
		if (soldierItemB != null)
		{
			scoreB = soldierItemB.GetOrderScore();
		}
		else
		{
			SquadSelectRecruitItem recruitItemB = b.GetComponent<SquadSelectRecruitItem>();
			scoreB = 100000 + recruitItemB.GetLevel();
		}
		if (scoreA < scoreB)
		{
			return -1;
		}
		if (scoreA > scoreB)
		{
			return 1;
		}
		// Equal scores are broken by object name, so entries with the same score still get a fixed
		// order.
		return a.name.CompareTo(b.name);
	}

	public static int ScoreSoldier(SoldierData soldier)
	{
		return soldier.GetID();
	}
}

using UnityEngine;

internal class SoldierListTools : MonoBehaviour
{
	public static int SoldierComparison(Transform a, Transform b)
	{
		SquadSelectSoldierItem component = a.GetComponent<SquadSelectSoldierItem>();
		SquadSelectSoldierItem component2 = b.GetComponent<SquadSelectSoldierItem>();
		int num;
		if (component != null)
		{
			num = component.GetOrderScore();
		}
		else
		{
			SquadSelectRecruitItem component3 = a.GetComponent<SquadSelectRecruitItem>();
			num = 100000 + component3.GetLevel();
		}
		int num2;
		if (component2 != null)
		{
			num2 = component2.GetOrderScore();
		}
		else
		{
			SquadSelectRecruitItem component4 = b.GetComponent<SquadSelectRecruitItem>();
			num2 = 100000 + component4.GetLevel();
		}
		if (num < num2)
		{
			return -1;
		}
		if (num > num2)
		{
			return 1;
		}
		return a.name.CompareTo(b.name);
	}

	public static int ScoreSoldier(SoldierData soldier)
	{
		int result = 0;
		result = soldier.GetID();
		return result;
	}
}

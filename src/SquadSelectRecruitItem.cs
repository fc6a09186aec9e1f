using UnityEngine;

internal class SquadSelectRecruitItem : MonoBehaviour
{
	private GameObject m_soldierItemPrefab;
	private HelicopterData m_helicopterData;
	private int m_numRecruits;
	private int m_soldierLevel;
	private int m_cost;
	private bool m_helicopterFull;
	private IAPEliteSoldierData m_eliteSoldierData;

	public void InitIAPRecruit(GameObject soldierItem, HelicopterData helicopterData)
	{
		m_eliteSoldierData = base.gameObject.GetComponentInChildren<IAPEliteSoldierData>();
		UILabel childComponent = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "NumMissionsLabel");
		int numMissions = m_eliteSoldierData.GetNumMissions();
		if (BuildSettings.UseLocalisedStrings())
		{
			childComponent.text = string.Format(Localization.instance.Get("TEXT_Duration_Missions"), numMissions);
		}
		else
		{
			childComponent.text = numMissions + " Missions";
		}
		Init(soldierItem, -1, m_eliteSoldierData.GetGoldCost(), true, helicopterData);
	}

	public void Init(GameObject soldierItem, int soldierLevel, int cost, bool premium, HelicopterData helicopterData)
	{
		m_soldierLevel = soldierLevel;
		m_cost = cost;
		m_soldierItemPrefab = soldierItem;
		m_helicopterData = helicopterData;
		UILabel childComponent = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LevelLabel");
		if (childComponent != null)
		{
			childComponent.text = string.Empty + (soldierLevel + 1);
		}
		GameObject gameObject = GameObjectUtils.FindChildGameObject(base.transform, "CreditsButton");
		GameObject gameObject2 = GameObjectUtils.FindChildGameObject(base.transform, "ZomberriesButton");
		if (premium)
		{
			GameObjectUtils.SetActiveRecursively(gameObject, false);
			GameObjectUtils.SetActiveRecursively(gameObject2, true);
			ZomberriesButton component = gameObject2.GetComponent<ZomberriesButton>();
			if (m_eliteSoldierData == null)
			{
				component.SetNumZomberriesNeeded(cost, "New Recruit");
			}
			else
			{
				component.SetNumZomberriesNeeded(cost, "Roster Screen " + m_eliteSoldierData.m_soldierName);
			}
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(gameObject, true);
			GameObjectUtils.SetActiveRecursively(gameObject2, false);
			UILabel componentInChildren = gameObject.GetComponentInChildren<UILabel>();
			componentInChildren.text = NGUIUtils.GetNiceCredits(cost);
		}
	}

	public int GetLevel()
	{
		return m_soldierLevel;
	}

	private void OnRecruitClicked()
	{
		if (GameCurrencyController.Instance().SpendCredits(m_cost, "Recruit new soldier"))
		{
			RecruitSoldier();
		}
	}

	private void OnZomberriesPaid()
	{
		RecruitSoldier();
	}

	private void RecruitSoldier()
	{
		SoldierData soldierData;
		if (m_eliteSoldierData == null)
		{
			soldierData = SoldierRoster.Instance().CreateNewSoldier(m_soldierLevel, FrontEndStateController.Instance().GetSelectedLocation());
		}
		else
		{
			soldierData = m_eliteSoldierData.Create(FrontEndStateController.Instance().GetSelectedLocation());
			Object.Destroy(base.gameObject);
		}
		if (m_soldierLevel > SoldierRoster.Instance().GetMaxTrainedSoldierLevel())
		{
			soldierData.SetHigherLevelledRecruit();
		}
		GameObject gameObject = Object.Instantiate(m_soldierItemPrefab, base.transform.position, base.transform.rotation) as GameObject;
		gameObject.name = soldierData.GetName();
		gameObject.transform.parent = base.transform.parent;
		gameObject.transform.localScale = Vector3.one;
		SquadSelectSoldierItem component = gameObject.GetComponent<SquadSelectSoldierItem>();
		if (component != null)
		{
			m_numRecruits++;
			if (!m_helicopterFull)
			{
				soldierData.AssignToHelicopter(m_helicopterData.GetID());
			}
			component.Init(soldierData, m_helicopterData, soldierData.GetID());
		}
		else
		{
			SoldierRosterListItem component2 = gameObject.GetComponent<SoldierRosterListItem>();
			component2.Init(soldierData, soldierData.GetID());
		}
	}

	private void OnHelicopterFull()
	{
		m_helicopterFull = true;
	}

	private void OnHelicopterHasSpace()
	{
		m_helicopterFull = false;
	}
}

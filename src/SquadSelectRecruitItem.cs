/*
 * A recruit slot in a soldier list. Init sets its level label and shows either a credits button or
 * a Zomberries button; InitIAPRecruit first loads elite soldier data and a mission-count label.
 * Paying with credits or Zomberries leads to RecruitSoldier. That method creates the soldier,
 * spawns a list entry from the prefab beside this slot and, for squad entries, assigns the soldier
 * to the helicopter unless it was flagged full.
 */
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
		UILabel numMissionsLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "NumMissionsLabel");
		int numMissions = m_eliteSoldierData.GetNumMissions();
		if (BuildSettings.UseLocalisedStrings())
		{
			numMissionsLabel.text = string.Format(Localization.instance.Get("TEXT_Duration_Missions"), numMissions);
		}
		else
		{
			numMissionsLabel.text = numMissions + " Missions";
		}
		// Elite recruits pass level -1, so the level label shows 0.
		Init(soldierItem, -1, m_eliteSoldierData.GetGoldCost(), true, helicopterData);
	}

	public void Init(GameObject soldierItem, int soldierLevel, int cost, bool premium, HelicopterData helicopterData)
	{
		m_soldierLevel = soldierLevel;
		m_cost = cost;
		m_soldierItemPrefab = soldierItem;
		m_helicopterData = helicopterData;
		UILabel levelLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LevelLabel");
		if (levelLabel != null)
		{
			// The label is one-based: a stored level of 0 shows as 1.
			levelLabel.text = string.Empty + (soldierLevel + 1);
		}
		GameObject creditsButton = GameObjectUtils.FindChildGameObject(base.transform, "CreditsButton");
		GameObject zomberriesButtonObject = GameObjectUtils.FindChildGameObject(base.transform, "ZomberriesButton");
		if (premium)
		{
			GameObjectUtils.SetActiveRecursively(creditsButton, false);
			GameObjectUtils.SetActiveRecursively(zomberriesButtonObject, true);
			ZomberriesButton zomberriesButton = zomberriesButtonObject.GetComponent<ZomberriesButton>();
			// m_eliteSoldierData is set only by InitIAPRecruit, so a plain Init call takes the
			// "New Recruit" text.
			if (m_eliteSoldierData == null)
			{
				zomberriesButton.SetNumZomberriesNeeded(cost, "New Recruit");
			}
			else
			{
				zomberriesButton.SetNumZomberriesNeeded(cost, "Roster Screen " + m_eliteSoldierData.m_soldierName);
			}
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(creditsButton, true);
			GameObjectUtils.SetActiveRecursively(zomberriesButtonObject, false);
			UILabel creditsLabel = creditsButton.GetComponentInChildren<UILabel>();
			creditsLabel.text = NGUIUtils.GetNiceCredits(cost);
		}
	}

	public int GetLevel()
	{
		return m_soldierLevel;
	}

	private void OnRecruitClicked()
	{
		// Recruits only when the credit spend succeeds.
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
			// An elite slot is used once and then destroys itself, whereas a normal slot stays and
			// can recruit again.
			Object.Destroy(base.gameObject);
		}
		if (m_soldierLevel > SoldierRoster.Instance().GetMaxTrainedSoldierLevel())
		{
			soldierData.SetHigherLevelledRecruit();
		}
		GameObject soldierItem = Object.Instantiate(m_soldierItemPrefab, base.transform.position, base.transform.rotation) as GameObject;
		soldierItem.name = soldierData.GetName();
		// Assigning the parent keeps the world scale, so the local scale is reset to one
		// afterwards to undo any parent scaling.
		soldierItem.transform.parent = base.transform.parent;
		soldierItem.transform.localScale = Vector3.one;
		SquadSelectSoldierItem squadItem = soldierItem.GetComponent<SquadSelectSoldierItem>();
		// A prefab with a squad item counts as a recruit and joins the helicopter only while it
		// has space; otherwise the prefab is treated as a roster entry.
		if (squadItem != null)
		{
			m_numRecruits++;
			if (!m_helicopterFull)
			{
				soldierData.AssignToHelicopter(m_helicopterData.GetID());
			}
			squadItem.Init(soldierData, m_helicopterData, soldierData.GetID());
		}
		else
		{
			SoldierRosterListItem rosterItem = soldierItem.GetComponent<SoldierRosterListItem>();
			rosterItem.Init(soldierData, soldierData.GetID());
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

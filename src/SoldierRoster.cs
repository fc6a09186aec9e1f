using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's soldiers, each a SoldierData made from m_soldierPrefab under this object. Recruits
/// are offered for credits up to the level the player's soldiers have trained to, and a few levels
/// above that for zomberries. Soldiers that are killed leave the roster; soldiers on a helicopter
/// that is removed go back to HQ. Game time passes for training and healing here. The roster is
/// saved with the profile.
/// </summary>
public class SoldierRoster : MonoBehaviour
{
	public GameObject m_soldierPrefab;

	public string[] m_soldierNames = new string[] { "Jones", "Smith", "Garcia", "Miller", "Davis", "Wilson", "Moore", "Taylor",
		"Anderson", "Thomas", "Jackson", "White", "Harris", "Martin", "Thompson", "Clark" };

	/// <summary>
	/// Models for ordinary recruits are picked from 1 to this; the higher ones are for elite
	/// soldiers.
	/// </summary>
	public int m_numRecruitModels = 4;

	/// <summary>
	/// Credits to recruit a soldier of each level; the list also sets the highest level offered
	/// for credits.
	/// </summary>
	public int[] m_recruitCosts = new int[] { 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 };

	/// <summary>
	/// Levels above the trained level offered for zomberries.
	/// </summary>
	public int m_numPremiumRecruits = 2;

	public string m_startPrimaryWeapon = string.Empty;
	public string m_startSecondaryWeapon = string.Empty;
	public int m_startGrenades = 2;

	public List<SoldierData> m_soldiers = new List<SoldierData>(16);

	private int m_nextSoldierID = 0;

	private static SoldierRoster g_instance = null;

	public static SoldierRoster Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void Start()
	{
		SigslotController.RegisterSlot(this, "OnHelicopterRemoved");
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnHelicopterRemoved");
	}

	#region Soldiers
	/// <summary>
	/// A recruit with a free name; outpostLocationID -1 puts it at HQ.
	/// </summary>
	public SoldierData CreateNewSoldier(int level, int outpostLocationID)
	{
		return CreateNewSoldier(GetFreeName(), level, outpostLocationID);
	}

	public SoldierData CreateNewSoldier(string soldierName, int level, int outpostLocationID)
	{
		SoldierData soldier = InstantiateSoldier();
		int modelID = Random.Range(1, Mathf.Max(1, m_numRecruitModels) + 1);
		soldier.Init(m_nextSoldierID, soldierName, level, outpostLocationID, modelID);
		++m_nextSoldierID;

		soldier.BuyWeapon(m_startPrimaryWeapon);
		soldier.BuyWeapon(m_startSecondaryWeapon);
		soldier.SetWeapon(m_startPrimaryWeapon, true);
		soldier.SetWeapon(m_startSecondaryWeapon, false);
		soldier.SetNumGrenades(m_startGrenades);

		m_soldiers.Add(soldier);
		return soldier;
	}

	/// <summary>
	/// The soldier leaves the roster for good.
	/// </summary>
	public void SoldierKilled(SoldierData soldier)
	{
		if (soldier != null && m_soldiers.Remove(soldier))
		{
			Destroy(soldier.gameObject);
		}
	}

	public SoldierData FindSoldierByName(string soldierName)
	{
		foreach (SoldierData soldier in m_soldiers)
		{
			if (soldier.GetName() == soldierName)
			{
				return soldier;
			}
		}
		return null;
	}

	public int GetNumSoldiersOnHelicopter(int helicopterID)
	{
		int count = 0;
		foreach (SoldierData soldier in m_soldiers)
		{
			if (soldier.IsAssignedToHelicopter(helicopterID))
			{
				++count;
			}
		}
		return count;
	}

	private SoldierData InstantiateSoldier()
	{
		GameObject soldierObject = Instantiate(m_soldierPrefab) as GameObject;
		soldierObject.transform.parent = transform;
		soldierObject.transform.localPosition = Vector3.zero;
		return soldierObject.GetComponent<SoldierData>();
	}

	/// <summary>
	/// A name from the list that no soldier has; numbered once the list is used up.
	/// </summary>
	private string GetFreeName()
	{
		List<string> freeNames = new List<string>(m_soldierNames.Length);
		foreach (string soldierName in m_soldierNames)
		{
			if (FindSoldierByName(soldierName) == null)
			{
				freeNames.Add(soldierName);
			}
		}

		if (freeNames.Count > 0)
		{
			return freeNames[Random.Range(0, freeNames.Count)];
		}
		return "Soldier " + (m_nextSoldierID + 1);
	}
	#endregion

	#region Recruits
	/// <summary>
	/// The highest level among the soldiers that reached it by training (not elite soldiers or
	/// recruits bought above it).
	/// </summary>
	public int GetMaxTrainedSoldierLevel()
	{
		int maxLevel = 0;
		foreach (SoldierData soldier in m_soldiers)
		{
			if (!soldier.IsPremium() && !soldier.IsHigherLevelledRecruit())
			{
				maxLevel = Mathf.Max(maxLevel, soldier.GetLevel());
			}
		}
		return maxLevel;
	}

	/// <summary>
	/// The levels offered for credits: from 0 up to the trained level, as far as the cost list goes.
	/// </summary>
	public List<int> GetAvailableRecruits()
	{
		List<int> levels = new List<int>(m_recruitCosts.Length);
		int maxLevel = Mathf.Min(GetMaxTrainedSoldierLevel(), m_recruitCosts.Length - 1);
		for (int level = 0; level <= maxLevel; ++level)
		{
			levels.Add(level);
		}
		return levels;
	}

	/// <summary>
	/// The levels offered for zomberries: the next few above the trained level.
	/// </summary>
	public List<int> GetAvailablePremiumRecruits()
	{
		List<int> levels = new List<int>(m_numPremiumRecruits);
		int maxLevel = GetMaxTrainedSoldierLevel();
		for (int i = 1; i <= m_numPremiumRecruits; ++i)
		{
			levels.Add(maxLevel + i);
		}
		return levels;
	}

	public int GetCostToRecruitLevel(int level)
	{
		if (m_recruitCosts.Length == 0)
		{
			return 0;
		}
		return m_recruitCosts[Mathf.Clamp(level, 0, m_recruitCosts.Length - 1)];
	}
	#endregion

	#region Time and signals
	/// <summary>
	/// Game time passes for the soldiers.
	/// </summary>
	private void OnApplyTimeLapse(float dt)
	{
		foreach (SoldierData soldier in m_soldiers.ToArray())
		{
			soldier.ApplyTimeLapse(dt);
		}
	}

	/// <summary>
	/// The helicopter has gone (sold or replaced): its soldiers go back to HQ.
	/// </summary>
	private void OnHelicopterRemoved(HelicopterData helicopter)
	{
		foreach (SoldierData soldier in m_soldiers)
		{
			if (soldier.IsAssignedToHelicopter(helicopter.GetID()))
			{
				soldier.RemoveFromHelicopter();
			}
		}
	}
	#endregion

	#region Profile
	private void OnResetProfile()
	{
		Clear();
		m_nextSoldierID = 0;
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_nextSoldierID", ref m_nextSoldierID);
		profile.AddInt("m_soldiersCount", m_soldiers.Count);

		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			profile.PushPath("Soldier" + i);
			m_soldiers[i].SaveToProfile(profile);
			profile.PopPath();
		}
	}

	/// <summary>
	/// The soldiers in play are replaced by the saved ones.
	/// </summary>
	private void OnLoadProfile(LoadProfileUtil profile)
	{
		Clear();

		profile.SerialiseValue("m_nextSoldierID", ref m_nextSoldierID);
		int count = profile.GetInt("m_soldiersCount", 0);

		for (int i = 0; i < count; ++i)
		{
			profile.PushPath("Soldier" + i);
			SoldierData soldier = InstantiateSoldier();
			soldier.LoadFromProfile(profile);
			m_soldiers.Add(soldier);
			profile.PopPath();
		}
	}

	private void Clear()
	{
		foreach (SoldierData soldier in m_soldiers)
		{
			if (soldier != null)
			{
				Destroy(soldier.gameObject);
			}
		}
		m_soldiers.Clear();
	}
	#endregion
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One soldier of the roster, a child of the SoldierRoster with a SoldierStat child for each stat.
/// XP earned on missions is spent on training a stat: training takes the stat's hours of game time
/// (or finishes at once for zomberries), then the stat goes up a level, and with it the soldier, whose
/// level is the sum of the stat levels. Health is 0..1 and heals over game time while the soldier is
/// not away on a mission; at or below 0 the soldier is dead. A soldier owns the guns bought for it
/// and carries one primary and one secondary, and rides a helicopter of an outpost or waits at HQ.
/// Elite (premium) soldiers serve for a number of missions. The roster saves each soldier with the
/// profile.
/// </summary>
public class SoldierData : MonoBehaviour
{
	public string m_grenadeEquipmentName = "Grenade";

	/// <summary>
	/// Game hours to heal from no health to full.
	/// </summary>
	public float m_hoursToFullyHeal = 4.0f;

	/// <summary>
	/// Soldier levels per look: the model level starts at 1 and rises every this many levels, up to
	/// m_maxModelLevel.
	/// </summary>
	public int m_levelsPerModelLevel = 5;
	public int m_maxModelLevel = 3;

	private int m_id = -1;
	private string m_soldierName = string.Empty;
	private int m_modelID = 1;

	/// <summary>
	/// XP earned and not yet spent on training.
	/// </summary>
	private SecureInt m_availableXP = 0;

	private float m_health = 1.0f;
	private int m_numGrenades = 0;

	private List<string> m_ownedEquipment = new List<string>(8);
	private string m_primaryWeapon = string.Empty;
	private string m_secondaryWeapon = string.Empty;

	private int m_helicopterID = -1;
	private int m_outpostLocationID = -1;

	private eSoldierStat m_trainingStat = eSoldierStat.NONE;
	private float m_trainingTime = 0.0f;
	private float m_trainingTimeRemaining = 0.0f;

	private bool m_isPremium = false;
	private int m_numPremiumMissions = 0;

	/// <summary>
	/// Recruited above the level the player's soldiers had trained to; such a soldier does not count
	/// towards the recruit levels on offer until it has trained itself.
	/// </summary>
	private bool m_higherLevelledRecruit = false;

	/// <summary>
	/// Sets up a new recruit: the roster gives the ID, name, outpost (-1 for HQ) and model, and the
	/// level is shared out over the stats.
	/// </summary>
	public void Init(int id, string soldierName, int level, int outpostLocationID, int modelID)
	{
		m_id = id;
		m_soldierName = soldierName;
		m_outpostLocationID = outpostLocationID;
		m_modelID = modelID;
		name = soldierName;

		List<SoldierStat> stats = GetStats();
		int statIndex = 0;
		int numMaxed = 0;
		while (level > 0 && stats.Count > 0 && numMaxed < stats.Count)
		{
			SoldierStat stat = stats[statIndex % stats.Count];
			++statIndex;
			if (stat.GetLevel() >= stat.GetMaxLevel())
			{
				++numMaxed;
				continue;
			}

			numMaxed = 0;
			stat.SetLevel(stat.GetLevel() + 1);
			--level;
		}
	}

	public int GetID()
	{
		return m_id;
	}

	public string GetName()
	{
		return m_soldierName;
	}

	#region Level, XP and training
	/// <summary>
	/// Zero-based: the sum of the stat levels.
	/// </summary>
	public int GetLevel()
	{
		int level = 0;
		foreach (SoldierStat stat in GetStats())
		{
			level += stat.GetLevel();
		}
		return level;
	}

	public SoldierStat GetStat(eSoldierStat type)
	{
		foreach (SoldierStat stat in GetStats())
		{
			if (stat.m_type == type)
			{
				return stat;
			}
		}
		return null;
	}

	public int GetStatLevel(eSoldierStat type)
	{
		SoldierStat stat = GetStat(type);
		return (stat != null) ? stat.GetLevel() : 0;
	}

	public int GetMaxStatLevel(eSoldierStat type)
	{
		SoldierStat stat = GetStat(type);
		return (stat != null) ? stat.GetMaxLevel() : 0;
	}

	public int GetAvailableXP()
	{
		return m_availableXP;
	}

	/// <summary>
	/// An XP boost adds its share on top (rounded up) and reports it.
	/// </summary>
	public void AwardXP(int xp)
	{
		if (xp <= 0)
		{
			return;
		}

		int bonus = 0;
		if (PlayerData15.Instance() != null)
		{
			float boost = PlayerData15.Instance().GetBoostAmount(PlayerData15.eBoostType.XP);
			if (boost > 0.0f)
			{
				bonus = Mathf.CeilToInt(xp * boost);
			}
		}

		m_availableXP = m_availableXP + xp + bonus;

		if (bonus > 0)
		{
			SigslotController.SendSignal("OnXpBoostAwarded", bonus);
		}
	}

	/// <summary>
	/// A stat can be trained and the soldier has the XP for it, with nothing training yet.
	/// </summary>
	public bool HasAvailableUpgrade()
	{
		if (IsDead() || HasStatSelectedForTraining())
		{
			return false;
		}

		foreach (SoldierStat stat in GetStats())
		{
			if (stat.IsUpgradable() && stat.CanAfford())
			{
				return true;
			}
		}
		return false;
	}

	public bool HasStatSelectedForTraining()
	{
		return m_trainingStat != eSoldierStat.NONE;
	}

	public eSoldierStat GetUpgradingStat()
	{
		return m_trainingStat;
	}

	/// <summary>
	/// Spends the XP and starts training the stat. Refused while another stat trains, for a dead
	/// soldier, for a stat that cannot go up now, and without enough XP.
	/// </summary>
	public bool StartTraining(eSoldierStat type, int xpCost)
	{
		SoldierStat stat = GetStat(type);
		if (stat == null || IsDead() || HasStatSelectedForTraining() || !stat.IsUpgradable() || xpCost < 0 || xpCost > GetAvailableXP())
		{
			return false;
		}

		m_availableXP = m_availableXP - xpCost;
		m_trainingStat = type;

		int index = Mathf.Clamp(stat.GetLevel(), 0, stat.m_hoursToUpgrade.Length - 1);
		m_trainingTime = (stat.m_hoursToUpgrade.Length > 0) ? MathUtils.HoursToSeconds(stat.m_hoursToUpgrade[index]) : 0.0f;
		m_trainingTimeRemaining = m_trainingTime;

		if (m_trainingTimeRemaining <= 0.0f)
		{
			FinishTraining();
		}
		return true;
	}

	/// <summary>
	/// How far the training under way has got, 0..1.
	/// </summary>
	public float GetTrainingPercentage()
	{
		if (!HasStatSelectedForTraining() || m_trainingTime <= 0.0f)
		{
			return 0.0f;
		}
		return Mathf.Clamp01(1.0f - m_trainingTimeRemaining / m_trainingTime);
	}

	/// <summary>
	/// Game seconds until the training under way finishes.
	/// </summary>
	public float GetRemainingTrainingTime()
	{
		return HasStatSelectedForTraining() ? Mathf.Max(0.0f, m_trainingTimeRemaining) : 0.0f;
	}

	public int GetNumZomberriesToFinishTraining()
	{
		return ZomberriesButton.GetNumZomberriesForTime(GetRemainingTrainingTime());
	}

	/// <summary>
	/// Finishes the training under way now; the zomberries have been paid.
	/// </summary>
	public void InstantFinishTraining()
	{
		if (HasStatSelectedForTraining())
		{
			FinishTraining();
		}
	}

	/// <summary>
	/// The stat goes up, and the soldier with it; a soldier that trains counts as trained.
	/// </summary>
	private void FinishTraining()
	{
		SoldierStat stat = GetStat(m_trainingStat);
		m_trainingStat = eSoldierStat.NONE;
		m_trainingTime = 0.0f;
		m_trainingTimeRemaining = 0.0f;

		if (stat != null)
		{
			stat.StatUpgraded();
		}
		m_higherLevelledRecruit = false;

		SigslotController.SendSignal("OnSoldierLevelledUp", this);
	}

	public void SetHigherLevelledRecruit()
	{
		m_higherLevelledRecruit = true;
	}

	/// <summary>
	/// Whether the soldier's level counts as trained, for the recruit levels on offer.
	/// </summary>
	public bool IsHigherLevelledRecruit()
	{
		return m_higherLevelledRecruit;
	}
	#endregion

	#region Health
	public float GetHealth()
	{
		return m_health;
	}

	public void SetHealth(float health)
	{
		m_health = Mathf.Min(health, 1.0f);
	}

	public bool IsDead()
	{
		return m_health <= 0.0f;
	}

	public void ReviveSoldier()
	{
		m_health = 1.0f;
	}

	/// <summary>
	/// Healing goes on while the soldier is alive, hurt and not away on a mission.
	/// </summary>
	public bool IsHealing()
	{
		return !IsDead() && m_health < 1.0f && IsAtBaseOrHQ();
	}

	/// <summary>
	/// Game seconds until fully healed.
	/// </summary>
	public float GetTimeToHeal()
	{
		return IsDead() ? 0.0f : (1.0f - m_health) * MathUtils.HoursToSeconds(m_hoursToFullyHeal);
	}

	/// <summary>
	/// Fully healed now; the zomberries have been paid.
	/// </summary>
	public void InstantFinishHealing()
	{
		if (!IsDead())
		{
			m_health = 1.0f;
		}
	}

	/// <summary>
	/// Back from a mission with the health it ended on (below 0 if killed); an elite soldier has
	/// served one more of its missions.
	/// </summary>
	public void MissionFinished(float health)
	{
		m_health = Mathf.Min(health, 1.0f);

		if (m_isPremium && m_numPremiumMissions > 0)
		{
			--m_numPremiumMissions;
		}
	}
	#endregion

	/// <summary>
	/// Game time passes: training counts down and wounds heal.
	/// </summary>
	public void ApplyTimeLapse(float dt)
	{
		if (HasStatSelectedForTraining())
		{
			m_trainingTimeRemaining -= dt;
			if (m_trainingTimeRemaining <= 0.0f)
			{
				FinishTraining();
			}
		}

		if (IsHealing())
		{
			float healTime = MathUtils.HoursToSeconds(m_hoursToFullyHeal);
			m_health = (healTime > 0.0f) ? Mathf.Min(1.0f, m_health + dt / healTime) : 1.0f;
		}
	}

	#region Equipment
	/// <summary>
	/// The gun becomes the soldier's; whoever calls has taken its price.
	/// </summary>
	public void BuyWeapon(string equipmentName)
	{
		if (!string.IsNullOrEmpty(equipmentName) && !m_ownedEquipment.Contains(equipmentName))
		{
			m_ownedEquipment.Add(equipmentName);
		}
	}

	public bool IsEquipmentOwned(string equipmentName)
	{
		return m_ownedEquipment.Contains(equipmentName);
	}

	public int GetNumOwnedEquipment()
	{
		return m_ownedEquipment.Count;
	}

	public Equipment GetOwnedEquipment(int index)
	{
		return EquipmentDatabase.Instance().FindEquipment(m_ownedEquipment[index]);
	}

	/// <summary>
	/// Carries a gun the soldier owns in the primary or secondary slot; one it does not own is
	/// refused.
	/// </summary>
	public void SetWeapon(string equipmentName, bool isPrimary)
	{
		if (!IsEquipmentOwned(equipmentName))
		{
			return;
		}

		if (isPrimary)
		{
			m_primaryWeapon = equipmentName;
		}
		else
		{
			m_secondaryWeapon = equipmentName;
		}
	}

	public string GetWeapon(bool isPrimary)
	{
		return isPrimary ? m_primaryWeapon : m_secondaryWeapon;
	}

	public string GetPrimaryWeapon()
	{
		return m_primaryWeapon;
	}

	public string GetSecondaryWeapon()
	{
		return m_secondaryWeapon;
	}

	public Equipment GetGrenadeEquipment()
	{
		return EquipmentDatabase.Instance().FindEquipment(m_grenadeEquipmentName);
	}

	public int GetNumGrenades()
	{
		return m_numGrenades;
	}

	public void SetNumGrenades(int numGrenades)
	{
		m_numGrenades = Mathf.Max(0, numGrenades);
	}

	public void AddGrenade()
	{
		++m_numGrenades;
	}
	#endregion

	#region Premium
	/// <summary>
	/// Makes this an elite soldier serving the given number of missions.
	/// </summary>
	public void SetPremiumMissions(int numMissions)
	{
		m_isPremium = true;
		m_numPremiumMissions = numMissions;
	}

	public void AddPremiumMissions(int numMissions)
	{
		m_isPremium = true;
		m_numPremiumMissions += numMissions;
	}

	public bool IsPremium()
	{
		return m_isPremium;
	}

	/// <summary>
	/// An elite soldier with no missions left.
	/// </summary>
	public bool IsPremiumFinished()
	{
		return m_isPremium && m_numPremiumMissions <= 0;
	}
	#endregion

	#region Model
	public int GetModelID()
	{
		return m_modelID;
	}

	public void SetModelID(int modelID)
	{
		m_modelID = modelID;
	}

	/// <summary>
	/// One-based look for the soldier's level.
	/// </summary>
	public int GetModelLevel()
	{
		int levelsPerModel = Mathf.Max(1, m_levelsPerModelLevel);
		return Mathf.Clamp(1 + GetLevel() / levelsPerModel, 1, Mathf.Max(1, m_maxModelLevel));
	}
	#endregion

	#region Helicopter and location
	/// <summary>
	/// Boards the helicopter. Refused for a dead soldier, while away on another helicopter, and when
	/// the helicopter is full.
	/// </summary>
	public void AssignToHelicopter(int helicopterID)
	{
		if (IsDead() || IsOnMission() || m_helicopterID == helicopterID)
		{
			return;
		}

		HelicopterData helicopter = FindHelicopter(helicopterID);
		if (helicopter != null && SoldierRoster.Instance() != null
		    && SoldierRoster.Instance().GetNumSoldiersOnHelicopter(helicopterID) >= helicopter.m_capacity)
		{
			return;
		}

		m_helicopterID = helicopterID;
	}

	/// <summary>
	/// Leaves the helicopter and goes back to HQ; not while the helicopter is away.
	/// </summary>
	public void RemoveFromHelicopter()
	{
		if (IsOnMission())
		{
			return;
		}

		m_helicopterID = -1;
		m_outpostLocationID = -1;
	}

	public bool IsAssignedToHelicopter(int helicopterID)
	{
		return m_helicopterID != -1 && m_helicopterID == helicopterID;
	}

	public int GetHelicopterID()
	{
		return m_helicopterID;
	}

	public void SetOutpost(int outpostLocationID)
	{
		m_outpostLocationID = outpostLocationID;
	}

	public int GetOutpostLocationID()
	{
		return m_outpostLocationID;
	}

	public bool IsAtOutpost()
	{
		return m_outpostLocationID != -1;
	}

	/// <summary>
	/// On a helicopter that has left its outpost.
	/// </summary>
	public bool IsOnMission()
	{
		HelicopterData helicopter = FindHelicopter(m_helicopterID);
		return helicopter != null && !helicopter.IsAtBase();
	}

	public bool IsAtBaseOrHQ()
	{
		return !IsOnMission();
	}

	public eSoldierLocation GetLocation()
	{
		if (IsDead())
		{
			return eSoldierLocation.DEAD;
		}
		if (IsOnMission())
		{
			return eSoldierLocation.ON_MISSION;
		}
		if (m_helicopterID != -1)
		{
			return eSoldierLocation.ON_HELICOPTER;
		}
		return eSoldierLocation.AT_BASE;
	}

	/// <summary>
	/// What the soldier is doing, for the roster lists.
	/// </summary>
	public string GetDisplayState()
	{
		switch (GetLocation())
		{
			case eSoldierLocation.DEAD:
				return "Killed in action";
			case eSoldierLocation.ON_MISSION:
				return "On mission";
		}

		if (HasStatSelectedForTraining())
		{
			return "Training";
		}
		if (IsHealing())
		{
			return "Healing";
		}
		return (m_helicopterID != -1) ? "Assigned" : "Available";
	}

	/// <summary>
	/// The helicopter with the ID, without the error the controller logs for a missing one.
	/// </summary>
	private HelicopterData FindHelicopter(int helicopterID)
	{
		HelicopterDataController controller = HelicopterDataController.Instance();
		if (helicopterID == -1 || controller == null)
		{
			return null;
		}

		for (int i = 0; i < controller.GetNumHelicopters(); ++i)
		{
			HelicopterData helicopter = controller.GetHelicopterByIndex(i);
			if (helicopter != null && helicopter.GetID() == helicopterID)
			{
				return helicopter;
			}
		}
		return null;
	}
	#endregion

	#region Profile
	/// <summary>
	/// Written under the path the roster gives each soldier, as soldier names can repeat.
	/// </summary>
	public void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_soldierName", ref m_soldierName);
		profile.SerialiseValue("m_modelID", ref m_modelID);
		profile.AddInt("m_availableXP", m_availableXP);
		profile.SerialiseValue("m_health", ref m_health);
		profile.SerialiseValue("m_numGrenades", ref m_numGrenades);
		profile.SerialiseValue("m_ownedEquipment", ref m_ownedEquipment);
		profile.SerialiseValue("m_primaryWeapon", ref m_primaryWeapon);
		profile.SerialiseValue("m_secondaryWeapon", ref m_secondaryWeapon);
		profile.SerialiseValue("m_helicopterID", ref m_helicopterID);
		profile.SerialiseValue("m_outpostLocationID", ref m_outpostLocationID);
		profile.AddInt("m_trainingStat", (int)m_trainingStat);
		profile.SerialiseValue("m_trainingTime", ref m_trainingTime);
		profile.SerialiseValue("m_trainingTimeRemaining", ref m_trainingTimeRemaining);
		profile.SerialiseValue("m_isPremium", ref m_isPremium);
		profile.SerialiseValue("m_numPremiumMissions", ref m_numPremiumMissions);
		profile.SerialiseValue("m_higherLevelledRecruit", ref m_higherLevelledRecruit);

		foreach (SoldierStat stat in GetStats())
		{
			profile.PushPath(stat.m_type.ToString());
			stat.SaveToProfile(profile);
			profile.PopPath();
		}
	}

	public void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_soldierName", ref m_soldierName);
		profile.SerialiseValue("m_modelID", ref m_modelID);
		m_availableXP = profile.GetInt("m_availableXP", 0);
		profile.SerialiseValue("m_health", ref m_health);
		profile.SerialiseValue("m_numGrenades", ref m_numGrenades);
		profile.SerialiseValue("m_ownedEquipment", ref m_ownedEquipment);
		profile.SerialiseValue("m_primaryWeapon", ref m_primaryWeapon);
		profile.SerialiseValue("m_secondaryWeapon", ref m_secondaryWeapon);
		profile.SerialiseValue("m_helicopterID", ref m_helicopterID);
		profile.SerialiseValue("m_outpostLocationID", ref m_outpostLocationID);
		m_trainingStat = (eSoldierStat)profile.GetInt("m_trainingStat", (int)eSoldierStat.NONE);
		profile.SerialiseValue("m_trainingTime", ref m_trainingTime);
		profile.SerialiseValue("m_trainingTimeRemaining", ref m_trainingTimeRemaining);
		profile.SerialiseValue("m_isPremium", ref m_isPremium);
		profile.SerialiseValue("m_numPremiumMissions", ref m_numPremiumMissions);
		profile.SerialiseValue("m_higherLevelledRecruit", ref m_higherLevelledRecruit);

		foreach (SoldierStat stat in GetStats())
		{
			profile.PushPath(stat.m_type.ToString());
			stat.LoadFromProfile(profile);
			profile.PopPath();
		}

		name = m_soldierName;
	}
	#endregion

	private List<SoldierStat> GetStats()
	{
		return new List<SoldierStat>(gameObject.GetComponentsInChildren<SoldierStat>(true));
	}
}

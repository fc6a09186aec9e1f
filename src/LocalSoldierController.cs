using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The local squad: its soldiers, which one leads, and what happens to the squad as a whole
/// (ammo, grenades, first aid). When a soldier dies the player is offered a revive, one soldier at
/// a time; a leader that dies hands the lead to the next soldier alive. The controls, target list
/// and hints of the squad sit on this object too.
/// </summary>
public class LocalSoldierController : MonoBehaviour
{
	private static LocalSoldierController g_instance = null;

	public static LocalSoldierController Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// Grenades each living soldier is brought up to by a refill.
	/// </summary>
	public int m_grenadesPerSoldierRefill = 3;

	enum eReviveState
	{
		ALIVE,
		AWAITING_REVIVE,
		NOT_REVIVABLE,
	}

	List<LocalPlayer> m_soldiers = new List<LocalPlayer>(4);
	List<Health> m_healths = new List<Health>(4);
	List<eReviveState> m_reviveStates = new List<eReviveState>(4);
	int m_leaderIndex = -1;
	SelectedTargetRotaryList m_targetList;

	void Awake()
	{
		g_instance = this;
		m_targetList = gameObject.GetComponent<SelectedTargetRotaryList>();
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void AddSoldier(LocalPlayer soldier)
	{
		m_soldiers.Add(soldier);
		m_healths.Add(soldier.GetComponent<Health>());
		m_reviveStates.Add(eReviveState.ALIVE);
	}

	/// <summary>
	/// A dead soldier cannot lead; the request is ignored.
	/// </summary>
	public void SetLeader(int index)
	{
		if (index < 0 || index >= m_soldiers.Count || m_healths[index].IsDead())
		{
			return;
		}

		m_leaderIndex = index;
		m_soldiers[index].MakeLeader();
	}

	public int GetNumSoldiers()
	{
		return m_soldiers.Count;
	}

	public LocalPlayer GetSoldier(int index)
	{
		return m_soldiers[index];
	}

	public Health GetSoldierHealth(int index)
	{
		return m_healths[index];
	}

	public LocalGrenadeLauncher GetSoldierGrenades(int index)
	{
		return GameObjectUtils.GetComponentInChildrenInactive<LocalGrenadeLauncher>(m_soldiers[index].transform);
	}

	/// <summary>
	/// The squad's health as a fraction of full: the dead count as 0.
	/// </summary>
	public float GetTotalSoldierHealth()
	{
		if (m_soldiers.Count == 0)
		{
			return 0.0f;
		}

		float total = 0.0f;
		foreach (Health health in m_healths)
		{
			total += Mathf.Max(health.GetHealth(), 0.0f);
		}
		return total / m_soldiers.Count;
	}

	/// <summary>
	/// True once every soldier is dead and no revive is still on offer.
	/// </summary>
	public bool AreAllDeadAndNotRevivable()
	{
		if (m_soldiers.Count == 0)
		{
			return false;
		}

		foreach (eReviveState state in m_reviveStates)
		{
			if (state != eReviveState.NOT_REVIVABLE)
			{
				return false;
			}
		}
		return true;
	}

	public void SoldierRevived(int index)
	{
		m_reviveStates[index] = eReviveState.ALIVE;
		SoldierData data = m_soldiers[index].GetSoldierData();
		if (data != null)
		{
			data.ReviveSoldier();
		}

		if (m_leaderIndex < 0 || m_healths[m_leaderIndex].IsDead())
		{
			SetLeader(index);
		}
	}

	public void SoldierNotRevived(int index)
	{
		m_reviveStates[index] = eReviveState.NOT_REVIVABLE;
	}

	public bool CanApplyHealthPack()
	{
		foreach (Health health in m_healths)
		{
			if (!health.IsDead() && health.GetHealth() < 1.0f)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Heals every living soldier fully.
	/// </summary>
	public void ApplyHealthPack()
	{
		foreach (Health health in m_healths)
		{
			if (!health.IsDead())
			{
				health.AwardHealth(1.0f);
			}
		}
	}

	public int GetNumGrenades()
	{
		int numGrenades = 0;
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			LocalGrenadeLauncher launcher = GetSoldierGrenades(i);
			if (!m_healths[i].IsDead() && launcher != null)
			{
				numGrenades += launcher.GetAmmo();
			}
		}
		return numGrenades;
	}

	/// <summary>
	/// The leader's launcher when it has grenades, else the first living soldier's that has; null
	/// when nobody has any.
	/// </summary>
	public LocalGrenadeLauncher GetAvailableLauncher()
	{
		if (m_leaderIndex >= 0)
		{
			LocalGrenadeLauncher leaderLauncher = GetSoldierGrenades(m_leaderIndex);
			if (!m_healths[m_leaderIndex].IsDead() && leaderLauncher != null && leaderLauncher.GetAmmo() > 0)
			{
				return leaderLauncher;
			}
		}

		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			LocalGrenadeLauncher launcher = GetSoldierGrenades(i);
			if (!m_healths[i].IsDead() && launcher != null && launcher.GetAmmo() > 0)
			{
				return launcher;
			}
		}
		return null;
	}

	public void RefillGrenades()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			LocalGrenadeLauncher launcher = GetSoldierGrenades(i);
			if (!m_healths[i].IsDead() && launcher != null)
			{
				launcher.SetAmmo(Mathf.Max(launcher.GetAmmo(), m_grenadesPerSoldierRefill));
			}
		}
	}

	public void PickupAmmo()
	{
		foreach (PlayerGunManager guns in GetLivingGunManagers())
		{
			guns.PickupAmmo();
		}
	}

	public void RefillAmmo(bool primary)
	{
		foreach (PlayerGunManager guns in GetLivingGunManagers())
		{
			guns.RefillAmmo(primary);
		}
	}

	/// <summary>
	/// Reloads the gun each living soldier has armed.
	/// </summary>
	public void Reload()
	{
		foreach (PlayerGunManager guns in GetLivingGunManagers())
		{
			if (guns.IsPrimaryArmed())
			{
				guns.PrimaryReload();
			}
			else
			{
				guns.SecondaryReload();
			}
		}
	}

	public bool IsTargeting()
	{
		return m_targetList != null && m_targetList.HasTarget();
	}

	List<PlayerGunManager> GetLivingGunManagers()
	{
		List<PlayerGunManager> guns = new List<PlayerGunManager>(m_soldiers.Count);
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			PlayerGunManager manager = GameObjectUtils.GetComponentInChildrenInactive<PlayerGunManager>(m_soldiers[i].transform);
			if (!m_healths[i].IsDead() && manager != null)
			{
				guns.Add(manager);
			}
		}
		return guns;
	}

	void Update()
	{
		bool reviveOnOffer = m_reviveStates.Contains(eReviveState.AWAITING_REVIVE);

		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (m_reviveStates[i] != eReviveState.ALIVE || !m_healths[i].IsDead())
			{
				continue;
			}

			if (HUDPanelController.Instance() == null)
			{
				m_reviveStates[i] = eReviveState.NOT_REVIVABLE;
			}
			else if (!reviveOnOffer)
			{
				// One offer at a time; other dead soldiers wait for it to be answered.
				m_reviveStates[i] = eReviveState.AWAITING_REVIVE;
				reviveOnOffer = true;
				HUDPanelController.Instance().ShowRevivePanel(i, m_soldiers[i], m_healths[i]);
			}
		}

		if (m_leaderIndex >= 0 && m_healths[m_leaderIndex].IsDead())
		{
			for (int i = 1; i <= m_soldiers.Count; ++i)
			{
				int index = (m_leaderIndex + i) % m_soldiers.Count;
				if (!m_healths[index].IsDead())
				{
					SetLeader(index);
					break;
				}
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// One soldier of the local squad. Instance() is the squad's leader: the one the player moves and
/// the cameras follow. It keeps the soldier's profile data and counts the damage the soldier has
/// done to enemies (its guns report it through OnCausedEnemyDamage).
/// </summary>
public class LocalPlayer : MonoBehaviour
{
	private static LocalPlayer g_instance = null;

	public static LocalPlayer Instance()
	{
		return g_instance;
	}

	SoldierData m_data;
	Health m_health;
	float m_totalDamageCausedToEnemies = 0.0f;

	/// <summary>
	/// The soldier made last leads until the squad controller picks its leader.
	/// </summary>
	void Awake()
	{
		g_instance = this;
		m_health = gameObject.GetComponent<Health>();
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// Called by LocalSoldierController when this soldier takes the lead.
	/// </summary>
	public void MakeLeader()
	{
		g_instance = this;
	}

	public void SetData(SoldierData data)
	{
		m_data = data;
	}

	public SoldierData GetSoldierData()
	{
		return m_data;
	}

	/// <summary>
	/// The soldier's place in the squad, or -1 when it is not in it.
	/// </summary>
	public int GetSoldierIndex()
	{
		LocalSoldierController squad = LocalSoldierController.Instance();
		if (squad != null)
		{
			for (int i = 0; i < squad.GetNumSoldiers(); ++i)
			{
				if (squad.GetSoldier(i) == this)
				{
					return i;
				}
			}
		}
		return -1;
	}

	public float GetTotalDamageCausedToEnemies()
	{
		return m_totalDamageCausedToEnemies;
	}

	void OnCausedEnemyDamage(float damage)
	{
		m_totalDamageCausedToEnemies += damage;
	}

	/// <summary>
	/// The death is written to the soldier's data at once, so it is dead for the rest of the game
	/// even before the mission's results are applied.
	/// </summary>
	void OnKilled(bool causedByPlayer)
	{
		if (m_data != null)
		{
			m_data.SetHealth(m_health.GetHealth());
		}
	}
}

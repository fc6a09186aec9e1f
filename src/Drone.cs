using UnityEngine;

/// <summary>
/// The drone that carries the squad's special weapons, the loadout of the mission's helicopter,
/// and hovers along after the leader.
/// </summary>
public class Drone : MonoBehaviour
{
	private static Drone g_instance = null;

	public static Drone Instance()
	{
		return g_instance;
	}

	public Vector3 m_hoverOffset = new Vector3(0.0f, 6.0f, -3.0f);
	/// <summary>
	/// Fraction of the way to its hover point covered each second.
	/// </summary>
	public float m_followRate = 1.5f;

	int[] m_ammo = new int[0];
	bool[] m_hasWeapon = new bool[0];

	/// <summary>
	/// The loadout is read when the drone wakes, so the mode can ask for it from its first frame.
	/// </summary>
	void Awake()
	{
		g_instance = this;

		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		HelicopterDataController helicopters = HelicopterDataController.Instance();
		HelicopterData helicopter = (setup != null && helicopters != null) ? helicopters.GetHelicopter(setup.GetHeloicopterID()) : null;
		if (helicopter != null)
		{
			m_ammo = new int[helicopter.m_numSpecialWeaponSlots];
			m_hasWeapon = new bool[helicopter.m_numSpecialWeaponSlots];
			for (int slot = 0; slot < m_ammo.Length; ++slot)
			{
				m_hasWeapon[slot] = helicopter.GetSpecialWeapon(slot) != null;
				m_ammo[slot] = m_hasWeapon[slot] ? helicopter.GetNumSpecialWeaponsArmed(slot) : 0;
			}
		}
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public int GetNumSpecialWeaponSlots()
	{
		return m_ammo.Length;
	}

	public bool IsSpecialWeaponAvailable(int slot)
	{
		return slot >= 0 && slot < m_ammo.Length && m_hasWeapon[slot] && m_ammo[slot] > 0;
	}

	/// <summary>
	/// Special weapons left over all slots.
	/// </summary>
	public int GetTotalAmmo()
	{
		int total = 0;
		foreach (int ammo in m_ammo)
		{
			total += ammo;
		}
		return total;
	}

	void Update()
	{
		LocalPlayer leader = LocalPlayer.Instance();
		if (leader == null)
		{
			return;
		}

		Vector3 hoverPoint = leader.transform.position + m_hoverOffset;
		transform.position = Vector3.Lerp(transform.position, hoverPoint, Mathf.Min(1.0f, m_followRate * Time.deltaTime));
	}
}

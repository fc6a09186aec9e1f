using UnityEngine;

/// <summary>
/// A helicopter of an outpost, made by HelicopterDataController from the prefab of its equipment.
/// It waits at its outpost until sent to a location on the globe, flies there at m_speed degrees of
/// the globe per game hour, burning m_fuelPerDegree of fuel for every degree flown, and stays there:
/// a helicopter that carries soldiers waits for its squad's ground mission, one that carries none
/// attacks an infected location until its firepower is spent. Back at its outpost it refuels and
/// rearms over game time, or fills up at once for zomberries. Coordinates are rotations on the globe.
/// Fuel and firepower are shares of the largest tank and armament, 0..1.
/// </summary>
public class HelicopterData : MonoBehaviour
{
	private enum eState
	{
		AT_BASE = 0,
		FLYING_TO_LOCATION,
		AT_LOCATION,
		ATTACKING,
		RETURNING_TO_BASE
	}

	public string m_niceName = string.Empty;
	public string m_modelName = string.Empty;
	public int m_capacity = 4;

	/// <summary>
	/// Degrees of the globe flown per game hour.
	/// </summary>
	public float m_speed = 40.0f;

	public float m_maxFuel = 1.0f;
	public float m_fuelPerDegree = 0.01f;
	public float m_refuelPerHour = 0.25f;

	public float m_maxFirepower = 0.5f;
	public float m_firepowerPerHour = 0.25f;
	public float m_rearmPerHour = 0.25f;

	public int m_numSpecialWeaponSlots = 2;

	/// <summary>
	/// -1 until the controller gives the helicopter its ID, so a prefab shown for purchase has none.
	/// </summary>
	private int m_id = -1;
	private string m_squadName = string.Empty;
	private string m_equipmentID = string.Empty;
	private int m_outpostLocationID = -1;
	private Quaternion m_outpostCoords = Quaternion.identity;
	private Quaternion m_currentCoords = Quaternion.identity;

	/// <summary>
	/// The location the helicopter is sent to, -1 for none.
	/// </summary>
	private int m_locationID = -1;
	private Quaternion m_targetCoords = Quaternion.identity;
	private eState m_state = eState.AT_BASE;

	private float m_fuel = 0.0f;
	private float m_firepower = 0.0f;

	private string[] m_specialWeapons = new string[0];
	private int[] m_numSpecialWeapons = new int[0];

	void Awake()
	{
		m_fuel = m_maxFuel;
		m_firepower = m_maxFirepower;
		m_specialWeapons = new string[m_numSpecialWeaponSlots];
		m_numSpecialWeapons = new int[m_numSpecialWeaponSlots];
		for (int i = 0; i < m_numSpecialWeaponSlots; ++i)
		{
			m_specialWeapons[i] = string.Empty;
		}
	}

	/// <summary>
	/// A new helicopter, full up and at its outpost.
	/// </summary>
	public void Init(string squadName, int id, string equipmentID, int outpostLocationID, Quaternion outpostCoords)
	{
		m_squadName = squadName;
		m_id = id;
		m_equipmentID = equipmentID;
		m_outpostLocationID = outpostLocationID;
		m_outpostCoords = outpostCoords;
		m_currentCoords = outpostCoords;
		m_targetCoords = outpostCoords;
		m_locationID = -1;
		m_state = eState.AT_BASE;
		m_fuel = m_maxFuel;
		m_firepower = m_maxFirepower;
	}

	public int GetID()
	{
		return m_id;
	}

	public string GetNiceName()
	{
		return string.IsNullOrEmpty(m_niceName) ? m_modelName : m_niceName;
	}

	public string GetSquadName()
	{
		return m_squadName;
	}

	public string GetEquipmentID()
	{
		return m_equipmentID;
	}

	public int GetOutpostLocationID()
	{
		return m_outpostLocationID;
	}

	public int GetLocationID()
	{
		return m_locationID;
	}

	public Quaternion GetCurrentCoords()
	{
		return m_currentCoords;
	}

	public Quaternion GetTargetCoords()
	{
		return (m_state == eState.RETURNING_TO_BASE || m_state == eState.AT_BASE) ? m_outpostCoords : m_targetCoords;
	}

	#region State
	public bool IsAtBase()
	{
		return m_state == eState.AT_BASE;
	}

	/// <summary>
	/// Away from its outpost.
	/// </summary>
	public bool IsActive()
	{
		return m_state != eState.AT_BASE;
	}

	public bool IsOnRouteToMission()
	{
		return m_state == eState.FLYING_TO_LOCATION;
	}

	public bool IsAtLocation()
	{
		return m_state == eState.AT_LOCATION;
	}

	public bool IsAttacking()
	{
		return m_state == eState.ATTACKING;
	}

	public bool IsReturningToBase()
	{
		return m_state == eState.RETURNING_TO_BASE;
	}

	/// <summary>
	/// Waiting at its location with a squad on board.
	/// </summary>
	public bool IsReadyForGroundMission()
	{
		return m_state == eState.AT_LOCATION && m_capacity > 0
		       && SoldierRoster.Instance() != null && SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_id) > 0;
	}
	#endregion

	#region Fuel and firepower
	public float GetFuel()
	{
		return m_fuel;
	}

	/// <summary>
	/// Full tank now; the zomberries have been paid.
	/// </summary>
	public void FillFuel()
	{
		m_fuel = m_maxFuel;
	}

	/// <summary>
	/// The fuel the flight from where the helicopter is to the location burns.
	/// </summary>
	public float GetFuelNeeded(GlobeLocationData location)
	{
		return GetDegreesBetween(m_currentCoords, location.GetCoords()) * m_fuelPerDegree;
	}

	public float GetFirepower()
	{
		return m_firepower;
	}

	public float GetMaxFirepower()
	{
		return m_maxFirepower;
	}
	#endregion

	#region Special weapons
	/// <summary>
	/// The special weapon in the slot, or null for an empty slot.
	/// </summary>
	public Equipment GetSpecialWeapon(int slot)
	{
		if (slot < 0 || slot >= m_specialWeapons.Length)
		{
			return null;
		}
		return EquipmentDatabase.Instance().FindEquipment(m_specialWeapons[slot]);
	}

	public void SetSpecialWeaponSlot(int slot, string equipmentName)
	{
		if (slot >= 0 && slot < m_specialWeapons.Length)
		{
			m_specialWeapons[slot] = equipmentName ?? string.Empty;
			m_numSpecialWeapons[slot] = 0;
		}
	}

	public int GetNumSpecialWeaponsArmed(int slot)
	{
		return (slot >= 0 && slot < m_numSpecialWeapons.Length) ? m_numSpecialWeapons[slot] : 0;
	}

	/// <summary>
	/// An empty slot arms nothing.
	/// </summary>
	public void SetNumSpecialWeaponsInSlot(int slot, int num)
	{
		if (slot >= 0 && slot < m_numSpecialWeapons.Length)
		{
			m_numSpecialWeapons[slot] = string.IsNullOrEmpty(m_specialWeapons[slot]) ? 0 : Mathf.Max(0, num);
		}
	}
	#endregion

	#region Flying
	/// <summary>
	/// Sends the helicopter from its outpost, or from the location where it waits, to the location.
	/// Refused while it is flying or attacking, when another helicopter is already sent there, and
	/// when the fuel left would not get it there (then only is fuelShort set). A location it leaves is
	/// told it has gone.
	/// </summary>
	public bool SendToLocation(GlobeLocationData location, out bool fuelShort)
	{
		fuelShort = false;
		if (location == null || !(IsAtBase() || IsAtLocation()) || location.GetID() == m_locationID)
		{
			return false;
		}

		if (location.IsHelicopterOnRoute() && location.GetHelicopterID() != m_id)
		{
			return false;
		}

		Quaternion coords = location.GetCoords();
		if (GetFuelNeeded(location) > m_fuel)
		{
			fuelShort = true;
			return false;
		}

		if (m_locationID != -1)
		{
			LeaveLocation();
			SigslotController.SendSignal("OnHelicopterBeingReassigned", this);
		}

		m_locationID = location.GetID();
		m_targetCoords = coords;
		m_state = eState.FLYING_TO_LOCATION;
		location.SetHelicopterID(m_id);
		return true;
	}

	/// <summary>
	/// Heads home from wherever it is; the location it was sent to is told it has gone.
	/// </summary>
	public void ReturnToBase()
	{
		if (m_state == eState.AT_BASE || m_state == eState.RETURNING_TO_BASE)
		{
			return;
		}

		LeaveLocation();
		m_state = eState.RETURNING_TO_BASE;
		SigslotController.SendSignal("OnHelicopterReturningToBase", this);
	}

	/// <summary>
	/// The squad's ground mission is over; with nobody left on board the helicopter heads home.
	/// </summary>
	public void OnMissionFinished()
	{
		if (m_state == eState.AT_LOCATION && SoldierRoster.Instance() != null && SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_id) == 0)
		{
			ReturnToBase();
		}
	}

	/// <summary>
	/// Game time passes: flying, attacking, or refuelling and rearming at the outpost.
	/// </summary>
	public void ApplyTimeLapse(float dt)
	{
		float hours = dt / 3600.0f;

		switch (m_state)
		{
			case eState.AT_BASE:
				m_fuel = Mathf.Min(m_maxFuel, m_fuel + m_refuelPerHour * hours);
				m_firepower = Mathf.Min(m_maxFirepower, m_firepower + m_rearmPerHour * hours);
				break;

			case eState.FLYING_TO_LOCATION:
				if (FlyTowards(m_targetCoords, hours))
				{
					ArriveAtLocation();
				}
				break;

			case eState.RETURNING_TO_BASE:
				if (FlyTowards(m_outpostCoords, hours))
				{
					m_state = eState.AT_BASE;
					SigslotController.SendSignal("OnHelicopterReturnedToBase", this);
				}
				break;

			case eState.ATTACKING:
				Attack(hours);
				break;
		}
	}

	/// <summary>
	/// Flies for the time given, burning fuel for the distance flown; true on arrival.
	/// </summary>
	private bool FlyTowards(Quaternion target, float hours)
	{
		float distance = GetDegreesBetween(m_currentCoords, target);
		float flown = Mathf.Min(distance, m_speed * hours);

		if (distance > 0.0f)
		{
			m_currentCoords = Quaternion.Slerp(m_currentCoords, target, flown / distance);
		}
		m_fuel = Mathf.Max(0.0f, m_fuel - flown * m_fuelPerDegree);

		if (distance - flown <= 0.001f)
		{
			m_currentCoords = target;
			return true;
		}
		return false;
	}

	/// <summary>
	/// A helicopter without seats attacks an infected location; any other waits there, and tells
	/// whoever listens when its squad is ready to go in.
	/// </summary>
	private void ArriveAtLocation()
	{
		GlobeLocationData location = GetLocation();
		if (m_capacity == 0 && location != null && location.IsInfected() && m_firepower > 0.0f)
		{
			m_state = eState.ATTACKING;
			return;
		}

		m_state = eState.AT_LOCATION;
		if (IsReadyForGroundMission())
		{
			SigslotController.SendSignal("OnHelicopterReadyForMission", m_id);
		}
	}

	/// <summary>
	/// The attack spends firepower; once it is spent, infection not fed by a zompod is cleared, and
	/// the helicopter heads home. It also heads home once the infection is gone.
	/// </summary>
	private void Attack(float hours)
	{
		GlobeLocationData location = GetLocation();
		if (location == null || !location.IsInfected())
		{
			ReturnToBase();
			return;
		}

		m_firepower = Mathf.Max(0.0f, m_firepower - m_firepowerPerHour * hours);
		if (m_firepower <= 0.0f)
		{
			if (!location.IsAttachedToZomPod())
			{
				location.Disinfect();
			}
			ReturnToBase();
		}
	}

	/// <summary>
	/// The angle between two positions on the globe, in degrees, worked out from the rotation
	/// between them so that short distances stay exact.
	/// </summary>
	private static float GetDegreesBetween(Quaternion a, Quaternion b)
	{
		double w = (double)a.w * b.w + (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z;
		double x = (double)a.w * b.x - (double)a.x * b.w - (double)a.y * b.z + (double)a.z * b.y;
		double y = (double)a.w * b.y + (double)a.x * b.z - (double)a.y * b.w - (double)a.z * b.x;
		double z = (double)a.w * b.z - (double)a.x * b.y + (double)a.y * b.x - (double)a.z * b.w;
		double sine = System.Math.Sqrt(x * x + y * y + z * z);
		return (float)(2.0 * System.Math.Atan2(sine, System.Math.Abs(w)) * (180.0 / System.Math.PI));
	}

	private GlobeLocationData GetLocation()
	{
		if (m_locationID == -1 || GlobeDataController.Instance() == null)
		{
			return null;
		}
		return GlobeDataController.Instance().GetLocationData(m_locationID);
	}

	/// <summary>
	/// The location stops counting this helicopter as the one sent there.
	/// </summary>
	private void LeaveLocation()
	{
		GlobeLocationData location = GetLocation();
		if (location != null && location.GetHelicopterID() == m_id)
		{
			location.SetHelicopterID(-1);
		}
		m_locationID = -1;
	}
	#endregion

	#region Profile
	/// <summary>
	/// Written under the path the controller gives each helicopter.
	/// </summary>
	public void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_squadName", ref m_squadName);
		profile.SerialiseValue("m_equipmentID", ref m_equipmentID);
		profile.SerialiseValue("m_outpostLocationID", ref m_outpostLocationID);
		profile.SerialiseValue("m_outpostCoords", ref m_outpostCoords);
		profile.SerialiseValue("m_currentCoords", ref m_currentCoords);
		profile.SerialiseValue("m_locationID", ref m_locationID);
		profile.SerialiseValue("m_targetCoords", ref m_targetCoords);
		profile.AddInt("m_state", (int)m_state);
		profile.SerialiseValue("m_fuel", ref m_fuel);
		profile.SerialiseValue("m_firepower", ref m_firepower);
		profile.SerialiseValue("m_specialWeapons", ref m_specialWeapons);
		profile.SerialiseValue("m_numSpecialWeapons", ref m_numSpecialWeapons);
	}

	public void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_squadName", ref m_squadName);
		profile.SerialiseValue("m_equipmentID", ref m_equipmentID);
		profile.SerialiseValue("m_outpostLocationID", ref m_outpostLocationID);
		profile.SerialiseValue("m_outpostCoords", ref m_outpostCoords);
		profile.SerialiseValue("m_currentCoords", ref m_currentCoords);
		profile.SerialiseValue("m_locationID", ref m_locationID);
		profile.SerialiseValue("m_targetCoords", ref m_targetCoords);
		m_state = (eState)profile.GetInt("m_state", (int)eState.AT_BASE);
		profile.SerialiseValue("m_fuel", ref m_fuel);
		profile.SerialiseValue("m_firepower", ref m_firepower);
		profile.SerialiseValue("m_specialWeapons", ref m_specialWeapons);
		profile.SerialiseValue("m_numSpecialWeapons", ref m_numSpecialWeapons);
	}
	#endregion
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Signs cities up for protection from time to time. A signed-up city pays once it has been kept
/// free of infection for the contract's time. The contract kinds are the GlobeProtectionMissionData
/// children of this object; a location's protection mission spec index is an index into them.
/// </summary>
public class GlobeProtectionMissionDataController : MonoBehaviour
{
	private static GlobeProtectionMissionDataController g_instance = null;
	public static GlobeProtectionMissionDataController Instance() { return g_instance; }

	/// <summary>
	/// Game hours between one sign-up and the next, picked at random between the two.
	/// </summary>
	public float m_minHoursBetweenMissions = 0.5f;
	public float m_maxHoursBetweenMissions = 2.0f;
	public int m_maxNumActiveMissions = 3;

	private GlobeProtectionMissionData[] m_missionSpecs = new GlobeProtectionMissionData[0];
	private List<GlobeLocationData> m_activeMissions = new List<GlobeLocationData>( 8 );
	private float m_timeToNextMission = 0.0f;

	void Awake()
	{
		g_instance = this;
		m_missionSpecs = gameObject.GetComponentsInChildren<GlobeProtectionMissionData>( true );
		m_timeToNextMission = GetTimeBetweenMissions();
	}

	private float GetTimeBetweenMissions()
	{
		return MathUtils.HoursToSeconds( Random.Range( m_minHoursBetweenMissions, m_maxHoursBetweenMissions ) );
	}

	public int GetNumActiveMissions()
	{
		return m_activeMissions.Count;
	}

	/// <summary>
	/// The i-th signed-up location.
	/// </summary>
	public GlobeLocationData GetActiveMission( int i )
	{
		return m_activeMissions[i];
	}

	/// <summary>
	/// The contract kind with the given index; null for -1.
	/// </summary>
	public GlobeProtectionMissionData GetMissionSpec( int specIndex )
	{
		if( specIndex < 0 || specIndex >= m_missionSpecs.Length )
		{
			return null;
		}
		return m_missionSpecs[specIndex];
	}

	public void RemoveActiveMission( GlobeLocationData location )
	{
		m_activeMissions.Remove( location );
	}

	/// <summary>
	/// Signs up a city, at random among those still standing without a contract, for a contract
	/// kind picked at random.
	/// </summary>
	private bool CreateMission()
	{
		if( m_activeMissions.Count >= m_maxNumActiveMissions || m_missionSpecs.Length == 0 )
		{
			return false;
		}

		List<GlobeLocationData> candidates = new List<GlobeLocationData>( 64 );
		foreach( GlobeLocationData location in GlobeDataController.Instance().GetLocations() )
		{
			if( location.GetLocationType() == GlobeLocationData.eLocationType.CITY && !location.IsProtectionMission() &&
				!location.IsZompod() && location.GetCurrentPopulation() > 0.0f )
			{
				candidates.Add( location );
			}
		}

		if( candidates.Count == 0 )
		{
			return false;
		}

		GlobeLocationData missionLocation = candidates.GetRandomElement();
		int specIndex = Random.Range( 0, m_missionSpecs.Length );
		m_activeMissions.Add( missionLocation );
		missionLocation.StartProtectionMission( specIndex, MathUtils.HoursToSeconds( m_missionSpecs[specIndex].m_protectionHours ) );
		return true;
	}

	private void OnApplyTimeLapse( float dt )
	{
		m_timeToNextMission -= dt;
		if( m_timeToNextMission <= 0.0f )
		{
			m_timeToNextMission = GetTimeBetweenMissions();
			CreateMission();
		}
	}

	/// <summary>
	/// The contracts themselves are saved with their locations, so the list is rebuilt from them.
	/// </summary>
	private void OnProfileUpdated()
	{
		m_activeMissions.Clear();
		foreach( GlobeLocationData location in GlobeDataController.Instance().GetLocations() )
		{
			if( location.IsProtectionMission() )
			{
				m_activeMissions.Add( location );
			}
		}
	}

	private void OnResetProfile()
	{
		Clear();
	}

	private void OnResetGlobe()
	{
		Clear();
	}

	private void Clear()
	{
		m_activeMissions.Clear();
		m_timeToNextMission = GetTimeBetweenMissions();
	}

	private void OnSaveProfile( SaveProfileUtil profile )
	{
		profile.PushPath( "GlobeProtectionMissionDataController" );
		profile.SerialiseValue( "m_timeToNextMission", ref m_timeToNextMission );
		profile.PopPath();
	}

	private void OnLoadProfile( LoadProfileUtil profile )
	{
		profile.PushPath( "GlobeProtectionMissionDataController" );
		profile.SerialiseValue( "m_timeToNextMission", ref m_timeToNextMission );
		profile.PopPath();
	}
}

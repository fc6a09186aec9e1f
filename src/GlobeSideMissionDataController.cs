using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Offers side missions (contracts) at the side mission locations from time to time. The missions
/// are the GlobeSideMissionData children of this object; a side mission ID is an index into them.
/// </summary>
public class GlobeSideMissionDataController : MonoBehaviour
{
	private static GlobeSideMissionDataController g_instance = null;
	public static GlobeSideMissionDataController Instance() { return g_instance; }

	/// <summary>
	/// Game hours between one offer and the next, picked at random between the two.
	/// </summary>
	public float m_minHoursBetweenMissions = 0.5f;
	public float m_maxHoursBetweenMissions = 1.5f;
	public int m_maxNumActiveMissions = 2;

	private GlobeSideMissionData[] m_missions = new GlobeSideMissionData[0];
	private List<GlobeSideMissionData> m_activeMissions = new List<GlobeSideMissionData>( 8 );
	private float m_timeToNextMission = 0.0f;

	void Awake()
	{
		g_instance = this;
		m_missions = gameObject.GetComponentsInChildren<GlobeSideMissionData>( true );
		m_timeToNextMission = GetTimeBetweenMissions();
	}

	void Start()
	{
		SigslotController.RegisterSlot( this, "OnMissionFinished" );
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnMissionFinished" );
	}

	private float GetTimeBetweenMissions()
	{
		return MathUtils.HoursToSeconds( Random.Range( m_minHoursBetweenMissions, m_maxHoursBetweenMissions ) );
	}

	public int GetNumActiveMissions()
	{
		return m_activeMissions.Count;
	}

	public GlobeSideMissionData GetActiveMission( int i )
	{
		return m_activeMissions[i];
	}

	/// <summary>
	/// The mission with the given side mission ID; null for -1.
	/// </summary>
	public GlobeSideMissionData GetMissionSpec( int sideMissionID )
	{
		if( sideMissionID < 0 || sideMissionID >= m_missions.Length )
		{
			return null;
		}
		return m_missions[sideMissionID];
	}

	/// <summary>
	/// Offers a mission not yet offered at a free side mission location, both picked at random.
	/// </summary>
	private bool CreateMission()
	{
		if( m_activeMissions.Count >= m_maxNumActiveMissions )
		{
			return false;
		}

		List<int> freeMissions = new List<int>( m_missions.Length );
		for( int i = 0; i < m_missions.Length; ++i )
		{
			if( !m_missions[i].IsActive() )
			{
				freeMissions.Add( i );
			}
		}

		List<GlobeLocationData> freeLocations = new List<GlobeLocationData>( 16 );
		foreach( GlobeLocationData location in GlobeDataController.Instance().GetLocations() )
		{
			if( location.GetLocationType() == GlobeLocationData.eLocationType.SIDE_MISSION && !location.IsSideMissionActive() && !location.IsHelicopterOnRoute() )
			{
				freeLocations.Add( location );
			}
		}

		if( freeMissions.Count == 0 || freeLocations.Count == 0 )
		{
			return false;
		}

		int missionID = freeMissions.GetRandomElement();
		GlobeLocationData missionLocation = freeLocations.GetRandomElement();

		GlobeSideMissionData mission = m_missions[missionID];
		mission.Activate( missionLocation.GetID() );
		missionLocation.SetSideMissionID( missionID );
		m_activeMissions.Add( mission );

		SigslotController.SendSignal( "OnMissionCreated", missionLocation );
		return true;
	}

	/// <summary>
	/// Withdraws the offer at its location.
	/// </summary>
	private void CancelMission( GlobeSideMissionData mission )
	{
		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( mission.GetLocationID() );

		m_activeMissions.Remove( mission );
		mission.Deactivate();

		if( location != null )
		{
			location.SetSideMissionID( -1 );
			SigslotController.SendSignal( "OnMissionCancelled", location );
		}
	}

	/// <summary>
	/// An offer whose time has run out is withdrawn unless a helicopter has been sent for it; then
	/// it stands until the mission is played.
	/// </summary>
	private void OnApplyTimeLapse( float dt )
	{
		for( int i = m_activeMissions.Count - 1; i >= 0; --i )
		{
			GlobeSideMissionData mission = m_activeMissions[i];
			mission.ApplyTimeLapse( dt );

			if( mission.GetRemainingTime() < 0.0f )
			{
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData( mission.GetLocationID() );
				if( location == null || location.GetHelicopterID() == -1 )
				{
					CancelMission( mission );
				}
			}
		}

		m_timeToNextMission -= dt;
		if( m_timeToNextMission <= 0.0f )
		{
			m_timeToNextMission = GetTimeBetweenMissions();
			CreateMission();
		}
	}

	/// <summary>
	/// The mission played at the location is over, won or lost.
	/// </summary>
	private void OnMissionFinished( GlobeLocationData location )
	{
		GlobeSideMissionData mission = GetMissionSpec( location.GetSideMissionID() );
		if( mission != null )
		{
			m_activeMissions.Remove( mission );
			mission.Deactivate();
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
		foreach( GlobeSideMissionData mission in m_missions )
		{
			mission.Deactivate();
		}
		m_activeMissions.Clear();
		m_timeToNextMission = GetTimeBetweenMissions();
	}

	private void OnSaveProfile( SaveProfileUtil profile )
	{
		profile.PushPath( "GlobeSideMissionDataController" );
		profile.SerialiseValue( "m_timeToNextMission", ref m_timeToNextMission );
		for( int i = 0; i < m_missions.Length; ++i )
		{
			profile.PushPath( "Mission" + i );
			m_missions[i].SaveState( profile );
			profile.PopPath();
		}
		profile.PopPath();
	}

	/// <summary>
	/// The active list is rebuilt in mission order from the loaded missions.
	/// </summary>
	private void OnLoadProfile( LoadProfileUtil profile )
	{
		profile.PushPath( "GlobeSideMissionDataController" );
		profile.SerialiseValue( "m_timeToNextMission", ref m_timeToNextMission );
		m_activeMissions.Clear();
		for( int i = 0; i < m_missions.Length; ++i )
		{
			profile.PushPath( "Mission" + i );
			m_missions[i].LoadState( profile );
			if( m_missions[i].IsActive() )
			{
				m_activeMissions.Add( m_missions[i] );
			}
			profile.PopPath();
		}
		profile.PopPath();
	}
}

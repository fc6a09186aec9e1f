using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds, keeps and removes the towers on the globe. One tower is built at a time: it takes the
/// tower equipment's build time in game time, or finishes at once when paid for. Towers live as
/// children of this object and are saved with the profile.
/// </summary>
public class TowerLocationDataController : MonoBehaviour
{
	private static TowerLocationDataController g_instance = null;
	public static TowerLocationDataController Instance() { return g_instance; }

	private List<GlobeTowerLocationData> m_towerLocations = new List<GlobeTowerLocationData>( 16 );
	private List<GlobeTowerData> m_towers = new List<GlobeTowerData>( 16 );

	/// <summary>
	/// -1 while nothing is being built.
	/// </summary>
	private int m_buildLocationID = -1;
	private float m_buildTimeRemaining = 0.0f;
	private string m_buildEquipmentID = string.Empty;

	void Awake()
	{
		g_instance = this;
	}

	/////////////////////////
	/// tower locations

	/// <summary>
	/// The tower side of a location, put beside its GlobeLocationData the first time it is asked
	/// for; a tower already standing there is handed to it.
	/// </summary>
	public GlobeTowerLocationData FindOrCreateGlobeTowerLocationData( int locationID )
	{
		GlobeTowerLocationData towerLocation = GetTowerLocation( locationID );
		if( towerLocation == null )
		{
			GlobeLocationData location = GlobeDataController.Instance().GetLocationData( locationID );
			towerLocation = location.GetComponent<GlobeTowerLocationData>();
			if( towerLocation == null )
			{
				towerLocation = location.gameObject.AddComponent<GlobeTowerLocationData>();
			}
			towerLocation.Init( locationID );
			m_towerLocations.Add( towerLocation );
		}

		towerLocation.SetTower( FindTower( locationID ) );
		return towerLocation;
	}

	/// <summary>
	/// Null for a location that is not a tower location.
	/// </summary>
	public GlobeTowerLocationData GetTowerLocation( int locationID )
	{
		foreach( GlobeTowerLocationData towerLocation in m_towerLocations )
		{
			if( towerLocation != null && towerLocation.GetLocationID() == locationID )
			{
				return towerLocation;
			}
		}
		return null;
	}

	private GlobeTowerData FindTower( int locationID )
	{
		foreach( GlobeTowerData tower in m_towers )
		{
			if( tower.GetLocationID() == locationID )
			{
				return tower;
			}
		}
		return null;
	}

	public List<GlobeTowerData> GetActiveTowers()
	{
		return m_towers;
	}

	/////////////////////////
	/// building

	public bool IsBuilding()
	{
		return m_buildLocationID != -1;
	}

	public GlobeTowerLocationData GetBuildLocation()
	{
		return IsBuilding() ? FindOrCreateGlobeTowerLocationData( m_buildLocationID ) : null;
	}

	/// <summary>
	/// Game seconds until the tower being built stands.
	/// </summary>
	public float GetBuildTimeRemaining()
	{
		return m_buildTimeRemaining;
	}

	/// <summary>
	/// Starts building the tower at the location; the caller has paid for it. Only one tower is
	/// built at a time, so the request is refused while another is building.
	/// </summary>
	public void BuildTower( int locationID, Equipment equipment )
	{
		if( IsBuilding() )
		{
			Debug.LogWarning( "A tower is already being built at location " + m_buildLocationID );
			return;
		}

		TowerEquipment towerEquipment = equipment.GetComponent<TowerEquipment>();
		m_buildLocationID = locationID;
		m_buildEquipmentID = equipment.name;
		m_buildTimeRemaining = MathUtils.MinutesToSeconds( towerEquipment.m_minutesToBuild );

		SigslotController.SendSignal( "OnTowerBuilding", FindOrCreateGlobeTowerLocationData( locationID ) );

		if( m_buildTimeRemaining <= 0.0f )
		{
			FinishBuild();
		}
	}

	/// <summary>
	/// Finishes the current build now, once the player has paid for it.
	/// </summary>
	public void InstantFinishBuild()
	{
		if( IsBuilding() )
		{
			FinishBuild();
		}
	}

	/// <summary>
	/// Puts the tower up at once, with no build time.
	/// </summary>
	public GlobeTowerData InstantBuildTower( int locationID, Equipment equipment )
	{
		return CreateTower( locationID, equipment, true );
	}

	private void FinishBuild()
	{
		int locationID = m_buildLocationID;
		Equipment equipment = EquipmentDatabase.Instance().FindEquipment( m_buildEquipmentID );

		m_buildLocationID = -1;
		m_buildTimeRemaining = 0.0f;
		m_buildEquipmentID = string.Empty;

		if( equipment != null )
		{
			CreateTower( locationID, equipment, true );
		}
	}

	/// <summary>
	/// Makes the equipment's tower prefab at the location, replacing a tower already there.
	/// </summary>
	private GlobeTowerData CreateTower( int locationID, Equipment equipment, bool sendSignal )
	{
		RemoveTowerObject( locationID, sendSignal );

		TowerEquipment towerEquipment = equipment.GetComponent<TowerEquipment>();
		GameObject towerObject = Object.Instantiate( towerEquipment.m_towerDataPrefab ) as GameObject;
		towerObject.transform.parent = transform;
		towerObject.name = equipment.name + " " + locationID;

		GlobeTowerData tower = towerObject.GetComponent<GlobeTowerData>();
		tower.Init( locationID, equipment.name );
		m_towers.Add( tower );

		GlobeTowerLocationData towerLocation = GetTowerLocation( locationID );
		if( towerLocation != null )
		{
			towerLocation.SetTower( tower );
		}

		if( sendSignal )
		{
			SigslotController.SendSignal( "OnTowerCreated", tower );
		}
		return tower;
	}

	/// <summary>
	/// Takes down the tower at the location and stops a build there.
	/// </summary>
	public void RemoveTower( int locationID )
	{
		if( m_buildLocationID == locationID )
		{
			m_buildLocationID = -1;
			m_buildTimeRemaining = 0.0f;
			m_buildEquipmentID = string.Empty;
			SigslotController.SendSignal( "OnTowerBuildingCanceled", FindOrCreateGlobeTowerLocationData( locationID ) );
		}

		RemoveTowerObject( locationID, true );
	}

	private void RemoveTowerObject( int locationID, bool sendSignal )
	{
		GlobeTowerData tower = FindTower( locationID );
		if( tower == null )
		{
			return;
		}

		m_towers.Remove( tower );
		GlobeTowerLocationData towerLocation = GetTowerLocation( locationID );
		if( towerLocation != null )
		{
			towerLocation.SetTower( null );
		}

		// Listeners still get a whole tower; it is destroyed at the end of the frame.
		if( sendSignal )
		{
			SigslotController.SendSignal( "OnTowerRemoved", tower );
		}
		Object.Destroy( tower.gameObject );
	}

	/// <summary>
	/// What the towers would sell for together.
	/// </summary>
	public int GetTotalResourceValue()
	{
		int total = 0;
		foreach( GlobeTowerData tower in m_towers )
		{
			Equipment equipment = EquipmentDatabase.Instance().FindEquipment( tower.GetEquipmentID() );
			if( equipment != null )
			{
				total += equipment.GetSellingPrice();
			}
		}
		return total;
	}

	/////////////////////////
	/// time

	private void OnApplyTimeLapse( float dt )
	{
		if( IsBuilding() )
		{
			m_buildTimeRemaining -= dt;
			if( m_buildTimeRemaining <= 0.0f )
			{
				FinishBuild();
			}
		}
	}

	private void OnApplyFixedTimeLapse( float dt )
	{
		foreach( GlobeTowerData tower in m_towers )
		{
			GlobeGunTurretTowerData turret = tower.GetComponent<GlobeGunTurretTowerData>();
			if( turret != null )
			{
				turret.ApplyFixedTimeLapse( dt, GetTowerLocation( tower.GetLocationID() ) );
			}
		}
	}

	/////////////////////////
	/// profile

	private void OnResetProfile()
	{
		Clear();
	}

	private void OnResetGlobe()
	{
		Clear();
	}

	/// <summary>
	/// Every tower goes without signals; the renderer rebuilds from the profile update that follows.
	/// </summary>
	private void Clear()
	{
		m_buildLocationID = -1;
		m_buildTimeRemaining = 0.0f;
		m_buildEquipmentID = string.Empty;

		while( m_towers.Count > 0 )
		{
			RemoveTowerObject( m_towers[0].GetLocationID(), false );
		}
	}

	private void OnSaveProfile( SaveProfileUtil profile )
	{
		profile.PushPath( "TowerLocationDataController" );

		profile.SerialiseValue( "m_buildLocationID", ref m_buildLocationID );
		profile.SerialiseValue( "m_buildTimeRemaining", ref m_buildTimeRemaining );
		profile.SerialiseValue( "m_buildEquipmentID", ref m_buildEquipmentID );

		profile.AddInt( "m_towersCount", m_towers.Count );
		for( int i = 0; i < m_towers.Count; ++i )
		{
			profile.PushPath( "Tower" + i );
			profile.AddString( "towerEquipID", m_towers[i].GetEquipmentID() );
			profile.AddInt( "locationID", m_towers[i].GetLocationID() );
			m_towers[i].SaveState( profile );
			profile.PopPath();
		}

		profile.PopPath();
	}

	/// <summary>
	/// The towers are made again from their equipment; one whose equipment is gone is skipped.
	/// </summary>
	private void OnLoadProfile( LoadProfileUtil profile )
	{
		Clear();

		profile.PushPath( "TowerLocationDataController" );

		profile.SerialiseValue( "m_buildLocationID", ref m_buildLocationID );
		profile.SerialiseValue( "m_buildTimeRemaining", ref m_buildTimeRemaining );
		profile.SerialiseValue( "m_buildEquipmentID", ref m_buildEquipmentID );

		int towersCount = profile.GetInt( "m_towersCount", 0 );
		for( int i = 0; i < towersCount; ++i )
		{
			profile.PushPath( "Tower" + i );
			Equipment equipment = EquipmentDatabase.Instance().FindEquipment( profile.GetString( "towerEquipID" ) );
			if( equipment != null )
			{
				GlobeTowerData tower = CreateTower( profile.GetInt( "locationID", -1 ), equipment, false );
				tower.LoadState( profile );
			}
			profile.PopPath();
		}

		profile.PopPath();
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The state of one location on the globe: its population, its infection, the links that join it
/// to its neighbours, and the outbreak, helicopter and mission state that the front end shows.
/// GlobeDataController creates one on its own persistent object for each location, so the state
/// outlives the globe scene; the GlobeLocation in the scene finds it again by ID.
/// </summary>
public class GlobeLocationData : MonoBehaviour
{
	public enum eLocationType
	{
		CITY = 0,
		SIDE_MISSION,
		TOWER
	}

	enum eOutbreakState
	{
		NONE = 0,
		WAITING,
		IN_PROGRESS
	}

	/// <summary>
	/// Tuning shared by every location; OutbreakDataController sets these in its Start.
	/// </summary>
	public static OutbreakParams g_outbreakParams = null;
	public static InfectionParams g_infectionParams = null;
	public static PopulationParams g_populationParams = null;

	/// <summary>
	/// An outbreak fills a link with this many infection nodes, each carrying its share of the
	/// link, and the nodes travel this many times faster than the infected line grows.
	/// </summary>
	private const int NODES_PER_LINK = 10;
	private const float NODE_SPEED_FACTOR = 4.0f;
	/// <summary>
	/// The level a fed city grows towards falls by this share of the zompod level for each link
	/// further from the zompod.
	/// </summary>
	private const float TARGET_LEVEL_FALLOFF_PER_LINK = 0.2f;
	/// <summary>
	/// Game hours between evacuee groups, and hours a group takes along a link.
	/// </summary>
	private const float EVACUATION_INTERVAL_HOURS = 0.25f;
	private const float EVACUATION_TRAVEL_HOURS = 0.5f;

	private static List<GlobeLocationData> g_clusterScratch = new List<GlobeLocationData>( 64 );
	private static List<GlobeLocationLinkData> g_linkScratch = new List<GlobeLocationLinkData>( 32 );
	private static List<GlobeLocationData> g_sourceScratch = new List<GlobeLocationData>( 32 );

	private int m_id = -1;
	private string m_locationName = string.Empty;
	private eLocale m_locale = eLocale.CITY;
	private Vector2 m_longLat = Vector2.zero;
	private Quaternion m_coords = Quaternion.identity;
	private Vector3 m_position = Vector3.zero;
	private eLocationType m_locationType = eLocationType.CITY;

	private List<GlobeLocationLinkData> m_linksA = new List<GlobeLocationLinkData>( 8 );
	private List<GlobeLocationLinkData> m_linksB = new List<GlobeLocationLinkData>( 8 );

	private float m_maxPopulation = 1.0f;
	private float m_startPopulation = 1.0f;
	/// <summary>
	/// Negative until the first SetPopulation, which starts it at the start population.
	/// </summary>
	private float m_population = -1.0f;
	private bool m_isEvacuating = false;
	private float m_nextEvacuationTime = 0.0f;

	private bool m_isInfected = false;
	private float m_infectionLevel = 0.0f;
	private bool m_isNuked = false;

	private bool m_isZompod = false;
	/// <summary>
	/// Number of fully infected links between this location and the nearest zompod; -1 when no
	/// zompod feeds it.
	/// </summary>
	private int m_zomPodDistance = -1;
	private int m_numLocationsFeeding = 0;

	private eOutbreakState m_outbreakState = eOutbreakState.NONE;
	private int m_outbreakLinksRemaining = 0;
	private int m_outbreakLinkID = -1;
	private int m_outbreakSourceID = -1;
	private float m_timeToNextSpreadNode = 0.0f;

	private int m_helicopterID = -1;
	private int m_sideMissionID = -1;

	private int m_protectionMissionSpecIndex = -1;
	private float m_protectionMissionDuration = 0.0f;
	private float m_protectionMissionTime = 0.0f;
	private bool m_paydayReady = false;

	/// <summary>
	/// Sets what the globe scene knows of the location; the state is left as it is, so calling
	/// this again when the globe scene is loaded again keeps the game going.
	/// </summary>
	public void Init( int id, string locationName, eLocale locale, Vector2 longLat, Vector3 position )
	{
		m_id = id;
		m_locationName = locationName;
		m_locale = locale;
		m_longLat = longLat;
		m_coords = Globe.LongLatToCoords( longLat.x, longLat.y );
		m_position = position;
		gameObject.name = locationName;
	}

	public int GetID()
	{
		return m_id;
	}

	public void SetID( int id )
	{
		m_id = id;
	}

	public string GetLocationName()
	{
		return m_locationName;
	}

	public eLocale GetLocale()
	{
		return m_locale;
	}

	public Quaternion GetCoords()
	{
		return m_coords;
	}

	/// <summary>
	/// Where the location sits in the world, the end point of the nodes that travel its links.
	/// </summary>
	public Vector3 GetPosition()
	{
		return m_position;
	}

	public eLocationType GetLocationType()
	{
		return m_locationType;
	}

	public void SetLocationType( eLocationType locationType )
	{
		m_locationType = locationType;
	}

	/////////////////////////
	/// links

	/// <summary>
	/// A link joins the list for the end this location is on; a link with the same ID replaces the
	/// one there.
	/// </summary>
	public void AddLink( GlobeLocationLinkData link )
	{
		List<GlobeLocationLinkData> links = ( link.GetLocationAID() == m_id ) ? m_linksA : m_linksB;
		for( int i = 0; i < links.Count; ++i )
		{
			if( links[i].GetID() == link.GetID() )
			{
				links[i] = link;
				return;
			}
		}
		links.Add( link );
	}

	public int GetNumLinksA()
	{
		return m_linksA.Count;
	}

	public int GetNumLinksB()
	{
		return m_linksB.Count;
	}

	public GlobeLocationLinkData GetLinkA( int i )
	{
		return m_linksA[i];
	}

	public GlobeLocationLinkData GetLinkB( int i )
	{
		return m_linksB[i];
	}

	public int GetNumLinks()
	{
		return m_linksA.Count + m_linksB.Count;
	}

	/// <summary>
	/// Links are numbered over both lists, the A links first.
	/// </summary>
	public GlobeLocationLinkData GetLink( int i )
	{
		return ( i < m_linksA.Count ) ? m_linksA[i] : m_linksB[i - m_linksA.Count];
	}

	public GlobeLocationLinkData FindLinkTo( int locationID )
	{
		for( int i = 0; i < GetNumLinks(); ++i )
		{
			GlobeLocationLinkData link = GetLink( i );
			if( link.GetOtherLocationID( m_id ) == locationID )
			{
				return link;
			}
		}
		return null;
	}

	private GlobeLocationData GetNeighbour( GlobeLocationLinkData link )
	{
		return GlobeDataController.Instance().GetLocationData( link.GetOtherLocationID( m_id ) );
	}

	public int GetNumFullyInfectedLinks()
	{
		int count = 0;
		for( int i = 0; i < GetNumLinks(); ++i )
		{
			if( GetLink( i ).IsFullyInfected() )
			{
				count++;
			}
		}
		return count;
	}

	public int GetNumInfectedNeighbours()
	{
		int count = 0;
		for( int i = 0; i < GetNumLinks(); ++i )
		{
			GlobeLocationData neighbour = GetNeighbour( GetLink( i ) );
			if( neighbour != null && neighbour.IsInfected() )
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// How near the infection has crept along the links towards this location: the longest line
	/// coming in from a neighbour, from 0 to 1.
	/// </summary>
	public float GetMaxIncomingLinkInfection()
	{
		float maxInfection = 0.0f;
		for( int i = 0; i < GetNumLinks(); ++i )
		{
			maxInfection = Mathf.Max( maxInfection, GetLink( i ).GetSpreadTowards( m_id ) );
		}
		return maxInfection;
	}

	/// <summary>
	/// Adds the infected cities joined to this one by fully infected links, leaving out those
	/// already in the list, so walking a growing list floods a whole infected cluster once.
	/// </summary>
	public void AddFullyInfectedLinkedCitiesToList( ref List<GlobeLocationData> list )
	{
		for( int i = 0; i < GetNumLinks(); ++i )
		{
			GlobeLocationLinkData link = GetLink( i );
			if( link.IsFullyInfected() )
			{
				GlobeLocationData neighbour = GetNeighbour( link );
				if( neighbour != null && neighbour.m_locationType == eLocationType.CITY && neighbour.m_isInfected && !list.Contains( neighbour ) )
				{
					list.Add( neighbour );
				}
			}
		}
	}

	/////////////////////////
	/// population

	/// <summary>
	/// Sets the population limits from the scene. The current population starts at the start
	/// population the first time and is kept after that.
	/// </summary>
	public void SetPopulation( float maxPopulation, float startPopulation )
	{
		m_maxPopulation = maxPopulation;
		m_startPopulation = startPopulation;
		if( m_population < 0.0f )
		{
			m_population = startPopulation;
		}
	}

	public float GetMaxPopulation()
	{
		return m_maxPopulation;
	}

	public float GetStartPopulation()
	{
		return m_startPopulation;
	}

	public float GetCurrentPopulation()
	{
		return Mathf.Max( m_population, 0.0f );
	}

	/// <summary>
	/// Evacuees arriving; the location holds no more than its maximum.
	/// </summary>
	public void AddPopulation( float population )
	{
		m_population = Mathf.Min( GetCurrentPopulation() + population, m_maxPopulation );
	}

	public bool IsEvacuating()
	{
		return m_isEvacuating;
	}

	/// <summary>
	/// A city counts as saved while it is free of infection and still has people in it.
	/// </summary>
	public bool IsSaved()
	{
		return m_locationType == eLocationType.CITY && !m_isInfected && !m_isNuked && GetCurrentPopulation() > 0.0f;
	}

	/////////////////////////
	/// infection

	public bool IsInfected()
	{
		return m_isInfected;
	}

	public float GetInfectionLevel()
	{
		return m_infectionLevel;
	}

	public bool IsZompod()
	{
		return m_isZompod;
	}

	public bool IsAttachedToZomPod()
	{
		return m_zomPodDistance >= 0;
	}

	public void ClearZomPodDistance()
	{
		m_zomPodDistance = -1;
	}

	/// <summary>
	/// Each zompod's search sets the distances it reaches; the nearest zompod wins.
	/// </summary>
	public void SetZomPodDistance( int distance )
	{
		if( m_zomPodDistance < 0 || distance < m_zomPodDistance )
		{
			m_zomPodDistance = distance;
		}
	}

	public void SetNumLocationsFeeding( int numLocations )
	{
		m_numLocationsFeeding = numLocations;
	}

	/// <summary>
	/// The level an infected city fed by a zompod grows towards: the full zompod level next to the
	/// zompod, less a falloff for each further link.
	/// </summary>
	public float GetNonPodTargetInfectionLevel()
	{
		int linksAway = Mathf.Max( 0, m_zomPodDistance - 1 );
		return Mathf.Clamp01( g_outbreakParams.m_zompodInfectionLevel * ( 1.0f - TARGET_LEVEL_FALLOFF_PER_LINK * linksAway ) );
	}


	/// <summary>
	/// The infection reaches this location. A potential outbreak waiting here breaks out.
	/// </summary>
	public void Infect()
	{
		if( m_isInfected || m_isNuked )
		{
			return;
		}

		m_isInfected = true;
		m_infectionLevel = Mathf.Max( m_infectionLevel, g_outbreakParams.m_outbreakStartInfection );
		m_isEvacuating = false;

		if( IsProtectionMission() )
		{
			RestartProtectionMission();
		}

		OutbreakDataController.Instance().OnLocationInfected();
		SigslotController.SendSignal( "OnLocationInfectionUpdated", this );

		if( m_outbreakState == eOutbreakState.WAITING )
		{
			OutbreakDataController.Instance().PotentialOutbreakLocationInfected( this );
		}
	}

	/// <summary>
	/// The infection here is gone. The infected lines from and to this location go with it, so the
	/// cities around are cut off from it until the infection creeps back.
	/// </summary>
	public void Disinfect()
	{
		if( !m_isInfected )
		{
			return;
		}

		bool wasZompod = m_isZompod;
		m_isInfected = false;
		m_infectionLevel = 0.0f;
		m_isZompod = false;
		m_numLocationsFeeding = 0;

		if( m_outbreakState == eOutbreakState.IN_PROGRESS )
		{
			StopOutbreak();
		}

		for( int i = 0; i < GetNumLinks(); ++i )
		{
			GlobeLocationLinkData link = GetLink( i );
			link.ClearSpreadFrom( m_id );
			link.ClearSpreadFrom( link.GetOtherLocationID( m_id ) );
		}

		if( wasZompod )
		{
			OutbreakDataController.Instance().RemoveZompodLocation( this );
		}
		else
		{
			OutbreakDataController.Instance().InfectionStateChanged();
		}

		SigslotController.SendSignal( "OnLocationInfectionUpdated", this );
	}

	/// <summary>
	/// A doomsday missile strike: the infection and the people here are gone, and the links around
	/// carry no more infection.
	/// </summary>
	public void Nuke()
	{
		Disinfect();

		m_isNuked = true;
		m_population = 0.0f;
		m_isEvacuating = false;

		for( int i = 0; i < GetNumLinks(); ++i )
		{
			GetLink( i ).SetDoomsdayProtected();
		}

		SigslotController.SendSignal( "OnLocationDoomsdayProtected", this );
		SigslotController.SendSignal( "OnLocationInfectionUpdated", this );
	}

	/////////////////////////
	/// outbreaks

	public bool IsOutbreakWaiting()
	{
		return m_outbreakState == eOutbreakState.WAITING;
	}

	public bool IsOutbreakInProgress()
	{
		return m_outbreakState == eOutbreakState.IN_PROGRESS;
	}

	/// <summary>
	/// Marks this location as a potential outbreak: it breaks out when an outbreak is started here
	/// or when the infection reaches it.
	/// </summary>
	public void SetOutbreakWaiting()
	{
		if( m_outbreakState != eOutbreakState.NONE || m_isZompod || m_isNuked )
		{
			return;
		}

		m_outbreakState = eOutbreakState.WAITING;
		OutbreakDataController.Instance().AddPotentialOutbreakLocation( this );
		SigslotController.SendSignal( "OnOutbreakCreated", this );
		SigslotController.SendSignal( "OnLocationInfectionUpdated", this );
	}

	/// <summary>
	/// The location becomes a zompod and the infection breaks out of it, spreading along one link
	/// after another until the given number of links has been fully infected.
	/// </summary>
	public void StartOutbreak( int numLinksToInfect )
	{
		if( m_isNuked )
		{
			return;
		}

		// A second outbreak at a zompod already breaking out only makes it reach further.
		if( m_outbreakState == eOutbreakState.IN_PROGRESS )
		{
			m_outbreakLinksRemaining += numLinksToInfect;
			return;
		}

		m_outbreakState = eOutbreakState.IN_PROGRESS;
		m_outbreakLinksRemaining = numLinksToInfect;
		m_outbreakLinkID = -1;
		m_outbreakSourceID = -1;
		m_timeToNextSpreadNode = 0.0f;

		if( !m_isInfected )
		{
			Infect();
		}

		if( !m_isZompod )
		{
			m_isZompod = true;
			m_infectionLevel = Mathf.Max( m_infectionLevel, g_outbreakParams.m_outbreakStartInfection );
			OutbreakDataController.Instance().AddZompodLocation( this );
		}

		OutbreakDataController.Instance().AddOutbreakingLocation( this );
		SigslotController.SendSignal( "OnOutbreakStarted", this );
		SigslotController.SendSignal( "OnLocationInfectionUpdated", this );
	}

	private void StopOutbreak()
	{
		m_outbreakState = eOutbreakState.NONE;
		m_outbreakLinkID = -1;
		m_outbreakSourceID = -1;
		OutbreakDataController.Instance().RemoveOutbreakingLocation( this );
		SigslotController.SendSignal( "OnOutbreakStopped", this );
		SigslotController.SendSignal( "OnLocationInfectionUpdated", this );
	}

	/// <summary>
	/// Picks the next link for the outbreak: one leading from the zompod's infected cluster to a
	/// city not yet infected, at random.
	/// </summary>
	private bool ChooseOutbreakLink()
	{
		g_clusterScratch.Clear();
		g_clusterScratch.Add( this );
		for( int i = 0; i < g_clusterScratch.Count; ++i )
		{
			g_clusterScratch[i].AddFullyInfectedLinkedCitiesToList( ref g_clusterScratch );
		}

		g_linkScratch.Clear();
		g_sourceScratch.Clear();
		foreach( GlobeLocationData location in g_clusterScratch )
		{
			for( int i = 0; i < location.GetNumLinks(); ++i )
			{
				GlobeLocationLinkData link = location.GetLink( i );
				GlobeLocationData neighbour = location.GetNeighbour( link );
				if( !link.IsFullyInfected() && !link.IsDoomsdayProtected() && neighbour != null &&
					neighbour.m_locationType == eLocationType.CITY && !neighbour.m_isInfected && !neighbour.m_isNuked )
				{
					g_linkScratch.Add( link );
					g_sourceScratch.Add( location );
				}
			}
		}

		if( g_linkScratch.Count == 0 )
		{
			return false;
		}

		int choice = Random.Range( 0, g_linkScratch.Count );
		m_outbreakLinkID = g_linkScratch[choice].GetID();
		m_outbreakSourceID = g_sourceScratch[choice].GetID();
		m_timeToNextSpreadNode = 0.0f;
		return true;
	}

	/// <summary>
	/// Sends infection nodes down the outbreak's current link; each one that reaches the end of the
	/// infected line lengthens it (GlobeDataController moves the nodes).
	/// </summary>
	private void UpdateOutbreak( float dt )
	{
		GlobeDataController globeData = GlobeDataController.Instance();
		GlobeLocationLinkData link = ( m_outbreakLinkID >= 0 ) ? globeData.GetLinkData( m_outbreakLinkID ) : null;
		GlobeLocationData source = ( m_outbreakSourceID >= 0 ) ? globeData.GetLocationData( m_outbreakSourceID ) : null;

		if( link != null )
		{
			if( link.IsFullyInfected() )
			{
				m_outbreakLinksRemaining--;
				link = null;
			}
			else if( link.IsDoomsdayProtected() || source == null || !source.IsInfected() )
			{
				link = null;
			}
		}

		if( link == null )
		{
			m_outbreakLinkID = -1;
			if( m_outbreakLinksRemaining <= 0 || !ChooseOutbreakLink() )
			{
				StopOutbreak();
				return;
			}

			link = globeData.GetLinkData( m_outbreakLinkID );
			source = globeData.GetLocationData( m_outbreakSourceID );
		}

		// The infection only pushes on from a city where it has grown strong enough.
		if( source.GetInfectionLevel() < g_infectionParams.m_infectionLevelToSpread )
		{
			return;
		}

		// The nodes are sent so that the line grows by the link spread per hour.
		float linkSpreadPerSecond = g_infectionParams.m_linkSpreadPerHour / MathUtils.HoursToSeconds( 1.0f );
		m_timeToNextSpreadNode -= dt;
		if( m_timeToNextSpreadNode <= 0.0f && linkSpreadPerSecond > 0.0f )
		{
			m_timeToNextSpreadNode += 1.0f / ( linkSpreadPerSecond * NODES_PER_LINK );

			GlobeLocationData target = source.GetNeighbour( link );
			InfectionNodeDataController.Instance().CreateInfection( link.GetID(), linkSpreadPerSecond * NODE_SPEED_FACTOR, 1.0f / NODES_PER_LINK,
				source.GetID(), source.GetPosition(), target.GetID(), target.GetPosition(), true );
		}
	}

	/////////////////////////
	/// helicopters and missions

	public int GetHelicopterID()
	{
		return m_helicopterID;
	}

	/// <summary>
	/// The helicopter sent here, or -1 once it has left.
	/// </summary>
	public void SetHelicopterID( int helicopterID )
	{
		m_helicopterID = helicopterID;
	}

	public bool IsHelicopterOnRoute()
	{
		return m_helicopterID != -1;
	}

	public int GetSideMissionID()
	{
		return m_sideMissionID;
	}

	public bool IsSideMissionActive()
	{
		return m_sideMissionID != -1;
	}

	public void SetSideMissionID( int sideMissionID )
	{
		m_sideMissionID = sideMissionID;
	}

	/// <summary>
	/// A tower location whose turret has been overrun needs a squad to repair it.
	/// </summary>
	public bool IsRepairMissionAvailable()
	{
		GlobeGunTurretTowerData turret = GetTurret();
		return turret != null && turret.IsDamaged();
	}

	private GlobeGunTurretTowerData GetTurret()
	{
		GlobeTowerLocationData towerLocation = GetComponent<GlobeTowerLocationData>();
		if( towerLocation == null || towerLocation.GetTower() == null )
		{
			return null;
		}
		return towerLocation.GetTower().GetComponent<GlobeGunTurretTowerData>();
	}

	/// <summary>
	/// Whether a squad landed here has something to do.
	/// </summary>
	public bool CanAGroundTeamGoIn()
	{
		return m_isInfected || IsSideMissionActive() || IsRepairMissionAvailable();
	}

	/// <summary>
	/// Whether a mission can be flown here: there is something to do and no helicopter is already
	/// on its way.
	/// </summary>
	public bool IsMissionAvailable()
	{
		return CanAGroundTeamGoIn() && !IsHelicopterOnRoute();
	}

	/// <summary>
	/// A ground mission here has ended. Listeners see the mission state before it is cleared: the
	/// helicopter controller decides on the helicopter's return and the side mission controller
	/// closes the contract. A repair mission repairs the turret.
	/// </summary>
	public void MissionFinished()
	{
		SigslotController.SendSignal( "OnMissionFinished", this );

		m_sideMissionID = -1;

		GlobeGunTurretTowerData turret = GetTurret();
		if( turret != null && turret.IsDamaged() )
		{
			turret.Repair();
		}

		SigslotController.SendSignal( "OnInfectionMissionUpdated", this );
	}

	public bool IsProtectionMission()
	{
		return m_protectionMissionSpecIndex != -1;
	}

	public int GetProtectionMissionSpecIndex()
	{
		return m_protectionMissionSpecIndex;
	}

	/// <summary>
	/// Seconds the location still has to be kept free of infection.
	/// </summary>
	public float GetProtectionMissionTime()
	{
		return m_protectionMissionTime;
	}

	/// <summary>
	/// How much of the contracted time has been served, from 0 to 1.
	/// </summary>
	public float GetProtectionMissionPercentage()
	{
		if( !IsProtectionMission() || m_protectionMissionDuration <= 0.0f )
		{
			return 0.0f;
		}
		return Mathf.Clamp01( 1.0f - m_protectionMissionTime / m_protectionMissionDuration );
	}

	public bool IsPaydayReady()
	{
		return m_paydayReady && !m_isInfected;
	}

	/// <summary>
	/// The location signs up for protection: it pays once it has been kept free of infection for
	/// the whole duration.
	/// </summary>
	public void StartProtectionMission( int specIndex, float duration )
	{
		m_protectionMissionSpecIndex = specIndex;
		m_protectionMissionDuration = duration;
		m_protectionMissionTime = duration;
		m_paydayReady = false;
		SigslotController.SendSignal( "OnLocationSignedUp", this );
	}

	public void FinishProtectionMission()
	{
		m_protectionMissionSpecIndex = -1;
		m_protectionMissionDuration = 0.0f;
		m_protectionMissionTime = 0.0f;
		m_paydayReady = false;
		SigslotController.SendSignal( "OnInfectionMissionUpdated", this );
	}

	/// <summary>
	/// Infection starts the contracted time again.
	/// </summary>
	private void RestartProtectionMission()
	{
		m_protectionMissionTime = m_protectionMissionDuration;
		m_paydayReady = false;
		SigslotController.SendSignal( "OnInfectionMissionUpdated", this );
	}

	private void UpdateProtectionMission( float dt )
	{
		if( m_paydayReady || m_isInfected )
		{
			return;
		}

		m_protectionMissionTime -= dt;
		if( m_protectionMissionTime <= 0.0f )
		{
			m_protectionMissionTime = 0.0f;
			m_paydayReady = true;
			SigslotController.SendSignal( "OnLocationPaydayReady", this );
		}
	}

	/////////////////////////
	/// time

	/// <summary>
	/// The slow part of a city's life, called for a share of the cities at a time: infection fed by
	/// a zompod grows, infection cut off from one dies away, the infection kills the people, people
	/// flee a city the infection is creeping towards, and a safe city fills up again.
	/// </summary>
	public void ApplyTimeLapse( float dt, float totalTime )
	{
		float hours = MathUtils.SecondsToHours( dt );

		if( m_isInfected )
		{
			if( m_isZompod )
			{
				// A zompod grows towards the full zompod level, faster for every city feeding it.
				float growth = g_infectionParams.m_infectionGrowthPerHour * ( 1 + m_numLocationsFeeding ) * hours;
				m_infectionLevel = Mathf.MoveTowards( m_infectionLevel, Mathf.Clamp01( g_outbreakParams.m_zompodInfectionLevel ), growth );
			}
			else if( IsAttachedToZomPod() )
			{
				m_infectionLevel = Mathf.MoveTowards( m_infectionLevel, GetNonPodTargetInfectionLevel(), g_infectionParams.m_infectionGrowthPerHour * hours );
			}
			else
			{
				m_infectionLevel -= g_infectionParams.m_infectionGrowthPerHour * hours;
				if( m_infectionLevel <= 0.0f )
				{
					Disinfect();
					return;
				}
			}

			float loss = g_populationParams.m_populationLossPerHourAtFullInfection * m_maxPopulation * m_infectionLevel * hours;
			m_population = Mathf.Max( 0.0f, m_population - loss );
			SigslotController.SendSignal( "OnLocationInfectionUpdated", this );
		}

		UpdateEvacuation( totalTime );

		if( !m_isInfected && !m_isNuked && !m_isEvacuating && m_population < m_maxPopulation )
		{
			m_population = Mathf.Min( m_maxPopulation, GetCurrentPopulation() + g_populationParams.m_populationGrowthPerHour * m_maxPopulation * hours );
		}
	}

	/// <summary>
	/// A city the infection is creeping towards sends its people in groups to the safe neighbour
	/// with the most room.
	/// </summary>
	private void UpdateEvacuation( float totalTime )
	{
		m_isEvacuating = !m_isInfected && !m_isNuked && GetCurrentPopulation() > 0.0f && GetMaxIncomingLinkInfection() > 0.0f;

		if( !m_isEvacuating || totalTime < m_nextEvacuationTime )
		{
			return;
		}

		m_nextEvacuationTime = totalTime + MathUtils.HoursToSeconds( EVACUATION_INTERVAL_HOURS );

		GlobeLocationLinkData bestLink = null;
		GlobeLocationData bestNeighbour = null;
		for( int i = 0; i < GetNumLinks(); ++i )
		{
			GlobeLocationLinkData link = GetLink( i );
			GlobeLocationData neighbour = GetNeighbour( link );
			if( neighbour == null || neighbour.m_locationType != eLocationType.CITY || neighbour.m_isInfected || neighbour.m_isNuked ||
				neighbour.m_isEvacuating || link.GetSpreadFromA() + link.GetSpreadFromB() > 0.0f )
			{
				continue;
			}

			float room = neighbour.m_maxPopulation - neighbour.GetCurrentPopulation();
			if( room > 0.0f && ( bestNeighbour == null || room > bestNeighbour.m_maxPopulation - bestNeighbour.GetCurrentPopulation() ) )
			{
				bestLink = link;
				bestNeighbour = neighbour;
			}
		}

		if( bestNeighbour != null )
		{
			float evacuees = Mathf.Min( g_populationParams.m_evacuationPerHour * m_maxPopulation * EVACUATION_INTERVAL_HOURS, GetCurrentPopulation() );
			float speed = 1.0f / MathUtils.HoursToSeconds( EVACUATION_TRAVEL_HOURS );
			if( PopulationNodeDataController.Instance().CreateNode( bestLink.GetID(), speed, evacuees,
				m_id, m_position, bestNeighbour.GetID(), bestNeighbour.GetPosition() ) )
			{
				m_population -= evacuees;
			}
		}
	}

	/// <summary>
	/// The fine-grained part, called for every location on each fixed tick: outbreaks send their
	/// infection down the links and protection contracts count down.
	/// </summary>
	public void ApplyFixedTimeLapse( float dt )
	{
		if( m_outbreakState == eOutbreakState.IN_PROGRESS )
		{
			UpdateOutbreak( dt );
		}

		if( IsProtectionMission() )
		{
			UpdateProtectionMission( dt );
		}
	}

	/////////////////////////
	/// profile

	/// <summary>
	/// Back to the state of a new game; what the globe scene set is kept.
	/// </summary>
	public void ResetState()
	{
		m_population = m_startPopulation;
		m_isEvacuating = false;
		m_nextEvacuationTime = 0.0f;
		m_isInfected = false;
		m_infectionLevel = 0.0f;
		m_isNuked = false;
		m_isZompod = false;
		m_zomPodDistance = -1;
		m_numLocationsFeeding = 0;
		ResetScenarioState();
		m_helicopterID = -1;
		m_sideMissionID = -1;
		m_protectionMissionSpecIndex = -1;
		m_protectionMissionDuration = 0.0f;
		m_protectionMissionTime = 0.0f;
		m_paydayReady = false;
	}

	/// <summary>
	/// A new stage drops pending and running outbreaks (the controllers drop their lists and the
	/// nodes in flight); the infection itself stays.
	/// </summary>
	public void ResetScenarioState()
	{
		m_outbreakState = eOutbreakState.NONE;
		m_outbreakLinksRemaining = 0;
		m_outbreakLinkID = -1;
		m_outbreakSourceID = -1;
		m_timeToNextSpreadNode = 0.0f;
		m_nextEvacuationTime = 0.0f;
	}

	public void SaveState( SaveProfileUtil profile )
	{
		int locale = (int)m_locale;
		int locationType = (int)m_locationType;
		int outbreakState = (int)m_outbreakState;
		float longitude = m_longLat.x;
		float latitude = m_longLat.y;

		profile.SerialiseValue( "m_locationName", ref m_locationName );
		profile.SerialiseValue( "m_locale", ref locale );
		profile.SerialiseValue( "m_long", ref longitude );
		profile.SerialiseValue( "m_lat", ref latitude );
		profile.SerialiseValue( "m_position", ref m_position );
		profile.SerialiseValue( "m_locationType", ref locationType );

		profile.SerialiseValue( "m_maxPopulation", ref m_maxPopulation );
		profile.SerialiseValue( "m_startPopulation", ref m_startPopulation );
		profile.SerialiseValue( "m_population", ref m_population );
		profile.SerialiseValue( "m_isEvacuating", ref m_isEvacuating );

		profile.SerialiseValue( "m_isInfected", ref m_isInfected );
		profile.SerialiseValue( "m_infectionLevel", ref m_infectionLevel );
		profile.SerialiseValue( "m_isNuked", ref m_isNuked );
		profile.SerialiseValue( "m_isZompod", ref m_isZompod );
		profile.SerialiseValue( "m_numLocationsFeeding", ref m_numLocationsFeeding );

		profile.SerialiseValue( "m_outbreakState", ref outbreakState );
		profile.SerialiseValue( "m_outbreakLinksRemaining", ref m_outbreakLinksRemaining );
		profile.SerialiseValue( "m_outbreakLinkID", ref m_outbreakLinkID );
		profile.SerialiseValue( "m_outbreakSourceID", ref m_outbreakSourceID );
		profile.SerialiseValue( "m_timeToNextSpreadNode", ref m_timeToNextSpreadNode );

		profile.SerialiseValue( "m_helicopterID", ref m_helicopterID );
		profile.SerialiseValue( "m_sideMissionID", ref m_sideMissionID );

		profile.SerialiseValue( "m_protectionMissionSpecIndex", ref m_protectionMissionSpecIndex );
		profile.SerialiseValue( "m_protectionMissionDuration", ref m_protectionMissionDuration );
		profile.SerialiseValue( "m_protectionMissionTime", ref m_protectionMissionTime );
		profile.SerialiseValue( "m_paydayReady", ref m_paydayReady );
	}

	public void LoadState( LoadProfileUtil profile )
	{
		int locale = (int)m_locale;
		int locationType = (int)m_locationType;
		int outbreakState = (int)m_outbreakState;
		float longitude = m_longLat.x;
		float latitude = m_longLat.y;

		profile.SerialiseValue( "m_locationName", ref m_locationName );
		profile.SerialiseValue( "m_locale", ref locale );
		profile.SerialiseValue( "m_long", ref longitude );
		profile.SerialiseValue( "m_lat", ref latitude );
		profile.SerialiseValue( "m_position", ref m_position );
		profile.SerialiseValue( "m_locationType", ref locationType );

		profile.SerialiseValue( "m_maxPopulation", ref m_maxPopulation );
		profile.SerialiseValue( "m_startPopulation", ref m_startPopulation );
		profile.SerialiseValue( "m_population", ref m_population );
		profile.SerialiseValue( "m_isEvacuating", ref m_isEvacuating );

		profile.SerialiseValue( "m_isInfected", ref m_isInfected );
		profile.SerialiseValue( "m_infectionLevel", ref m_infectionLevel );
		profile.SerialiseValue( "m_isNuked", ref m_isNuked );
		profile.SerialiseValue( "m_isZompod", ref m_isZompod );
		profile.SerialiseValue( "m_numLocationsFeeding", ref m_numLocationsFeeding );

		profile.SerialiseValue( "m_outbreakState", ref outbreakState );
		profile.SerialiseValue( "m_outbreakLinksRemaining", ref m_outbreakLinksRemaining );
		profile.SerialiseValue( "m_outbreakLinkID", ref m_outbreakLinkID );
		profile.SerialiseValue( "m_outbreakSourceID", ref m_outbreakSourceID );
		profile.SerialiseValue( "m_timeToNextSpreadNode", ref m_timeToNextSpreadNode );

		profile.SerialiseValue( "m_helicopterID", ref m_helicopterID );
		profile.SerialiseValue( "m_sideMissionID", ref m_sideMissionID );

		profile.SerialiseValue( "m_protectionMissionSpecIndex", ref m_protectionMissionSpecIndex );
		profile.SerialiseValue( "m_protectionMissionDuration", ref m_protectionMissionDuration );
		profile.SerialiseValue( "m_protectionMissionTime", ref m_protectionMissionTime );
		profile.SerialiseValue( "m_paydayReady", ref m_paydayReady );

		m_locale = (eLocale)locale;
		m_locationType = (eLocationType)locationType;
		m_outbreakState = (eOutbreakState)outbreakState;
		m_longLat = new Vector2( longitude, latitude );
		m_coords = Globe.LongLatToCoords( longitude, latitude );
		m_zomPodDistance = -1;
		m_nextEvacuationTime = 0.0f;
		gameObject.name = m_locationName;
	}
}

using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// The globe through its data controllers, set up as the data scene holds them under
/// ExtractionData, with game time sent down to them as FETimeManager sends it: an outbreak's
/// infection creeping along a link to the next city, a tower built at its location, and a contract
/// offered at a side mission location running out.
/// </summary>
public class GlobeTests
{
	private GameObject m_root;
	private OutbreakDataController m_outbreaks;

	public GlobeTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// The data scene: ExtractionData (which registers the signals) with the controllers, each on a
	/// child of it, where FETimeManager's time messages reach them. Then two cities joined by a link
	/// and a tower spot covering that link, made as the globe scene's GlobeLocations, links and
	/// GlobeTowerLocation make them, and the profile update that tells the controllers of them.
	/// </summary>
	private void CreateDataScene()
	{
		m_root = new GameObject( "ExtractionData" );
		m_root.AddComponent<ExtractionData>();
		Child( m_root, "TimeData" ).AddComponent<TimeData>();

		GameObject globeData = Child( m_root, "GlobeData" );
		globeData.AddComponent<GlobeDataController>();
		m_outbreaks = globeData.AddComponent<OutbreakDataController>();
		m_outbreaks.m_outbreakParamsNew = new OutbreakParams();

		Child( m_root, "InfectionNodes" ).AddComponent<InfectionNodeDataController>();
		GameObject populationNodes = Child( m_root, "PopulationNodes" );
		Child( populationNodes, "PopulationNode" ).AddComponent<PopulationNodeData>();
		populationNodes.AddComponent<PopulationNodeDataController>();
		Child( m_root, "Towers" ).AddComponent<TowerLocationDataController>();

		Engine.Step();

		GlobeDataController globe = GlobeDataController.Instance();
		globe.FindOrCreateGlobeLocationData( 0, "Alpha", eLocale.CITY, new Vector2( 0.0f, 0.0f ), new Vector3( 0.0f, 0.0f, 2000.0f ) ).SetPopulation( 1.0f, 0.75f );
		globe.FindOrCreateGlobeLocationData( 1, "Bravo", eLocale.CITY, new Vector2( 20.0f, 0.0f ), new Vector3( 684.0f, 0.0f, 1879.0f ) ).SetPopulation( 1.0f, 0.75f );
		GlobeLocationLinkData link = globe.FindOrCreateGlobeLocationLinkData( 0, "Alpha-Bravo", 0, 1 );

		GlobeLocationData towerSpot = globe.FindOrCreateGlobeLocationData( 2, "Ridge", eLocale.CITY, new Vector2( 10.0f, 5.0f ), new Vector3( 345.0f, 174.0f, 1962.0f ) );
		towerSpot.SetLocationType( GlobeLocationData.eLocationType.TOWER );
		TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData( 2 ).AddTowerTargetLink( link );

		m_root.SendMessage( "OnProfileUpdated" );
	}

	/// <summary>
	/// Game time in steps of 20 seconds, each split into ten fixed ticks, as FETimeManager sends it.
	/// </summary>
	private void RunGameTime( float hours )
	{
		const float step = 20.0f;
		for( float passed = 0.0f; passed < MathUtils.HoursToSeconds( hours ); passed += step )
		{
			GameObjectUtils.SendMessageToChildren( m_root.transform, "OnApplyTimeLapse", step, false );
			for( int i = 0; i < 10; ++i )
			{
				GameObjectUtils.SendMessageToChildren( m_root.transform, "OnApplyFixedTimeLapse", step / 10.0f, false );
			}
			Engine.Step();
		}
	}

	/// <summary>
	/// A turret as the equipment database holds it: its data prefab carries the tower and its gun.
	/// </summary>
	private Equipment CreateTurretEquipment( float minutesToBuild )
	{
		// Set up inactive, so the database finds its items when it wakes.
		GameObject database = Child( m_root, "EquipmentDatabase" );
		database.SetActive( false );
		database.AddComponent<EquipmentDatabase>();

		GameObject prefab = new GameObject( "GunTurretTowerData" );
		prefab.AddComponent<GlobeTowerData>().m_modelName = "GunTurret";
		prefab.AddComponent<GlobeGunTurretTowerData>();

		GameObject equipmentObject = Child( database, "GunTurretTower" );
		Equipment equipment = equipmentObject.AddComponent<Equipment>();
		TowerEquipment towerEquipment = equipmentObject.AddComponent<TowerEquipment>();
		towerEquipment.m_minutesToBuild = minutesToBuild;
		towerEquipment.m_towerDataPrefab = prefab;
		database.SetActive( true );
		return equipment;
	}

	[Fact]
	public void Outbreak_OverTime_InfectionCreepsAlongTheLinkAndInfectsTheLinkedCity()
	{
		CreateDataScene();
		GlobeDataController globe = GlobeDataController.Instance();
		GlobeLocationData alpha = globe.GetLocationData( 0 );
		GlobeLocationData bravo = globe.GetLocationData( 1 );
		GlobeLocationLinkData link = globe.GetLinkData( 0 );

		alpha.SetOutbreakWaiting();
		m_outbreaks.StartRandomOutbreak( 1 );

		Assert.True( alpha.IsZompod() );
		Assert.True( m_outbreaks.IsOutbreakInProgress() );
		Assert.Equal( 0.0f, link.GetSpreadFromA() );

		// Each city gets the game time that passed, once: from the outbreak's start level, two
		// hours bring the zompod to 0.45, short of the level it spreads from.
		RunGameTime( 2.0f );
		Assert.Equal( 0.45f, alpha.GetInfectionLevel(), 0.01f );
		Assert.Equal( 0.0f, link.GetSpreadFromA() );

		// Once the zompod has grown to the level it spreads from, the infected line creeps along the
		// link at a quarter of it an hour.
		RunGameTime( 1.0f );
		Assert.InRange( link.GetSpreadFromA(), 0.01f, 0.99f );
		Assert.False( bravo.IsInfected() );

		RunGameTime( 5.0f );
		Assert.True( link.IsFullyInfected() );
		Assert.True( bravo.IsInfected() );
		Assert.True( bravo.IsAttachedToZomPod() );
		Assert.False( m_outbreaks.IsOutbreakInProgress() );
		Assert.Equal( 0, Engine.ExceptionCount );
	}

	[Fact]
	public void BuildTower_BuildTimeRunsOut_TheTurretStandsAndFiresAlongItsLink()
	{
		CreateDataScene();
		TowerLocationDataController towers = TowerLocationDataController.Instance();
		Equipment turret = CreateTurretEquipment( 30.0f );

		towers.BuildTower( 2, turret );
		Assert.True( towers.IsBuilding() );
		Assert.Equal( 1800.0f, towers.GetBuildTimeRemaining() );

		RunGameTime( 0.25f );
		Assert.True( towers.IsBuilding() );
		Assert.Empty( towers.GetActiveTowers() );

		RunGameTime( 0.3f );
		Assert.False( towers.IsBuilding() );
		GlobeTowerData tower = Assert.Single( towers.GetActiveTowers() );
		Assert.Equal( 2, tower.GetLocationID() );
		Assert.Same( tower, towers.GetTowerLocation( 2 ).GetTower() );

		// An outbreak sends its infection down the covered link, and the turret shoots at it.
		GlobeDataController.Instance().GetLocationData( 0 ).SetOutbreakWaiting();
		m_outbreaks.StartRandomOutbreak( 1 );
		RunGameTime( 3.0f );
		Assert.True( tower.GetComponent<GlobeGunTurretTowerData>().GetAmmoStateScale() < 1.0f );
		Assert.Equal( 0, Engine.ExceptionCount );
	}

	[Fact]
	public void SideMission_RemainingTimeRunsOut_TheOfferIsWithdrawn()
	{
		CreateDataScene();
		GlobeLocationData camp = GlobeDataController.Instance().FindOrCreateGlobeLocationData( 3, "Camp", eLocale.SWAMP, new Vector2( -10.0f, 0.0f ), new Vector3( -347.0f, 0.0f, 1970.0f ) );
		camp.SetLocationType( GlobeLocationData.eLocationType.SIDE_MISSION );

		// Set up inactive, as a scene object's fields are set before it wakes.
		GameObject missionsObject = Child( m_root, "SideMissions" );
		missionsObject.SetActive( false );
		GlobeSideMissionData spec = Child( missionsObject, "SwampContract" ).AddComponent<GlobeSideMissionData>();
		spec.m_durationHours = 0.25f;
		GlobeSideMissionDataController missions = missionsObject.AddComponent<GlobeSideMissionDataController>();
		missions.m_minHoursBetweenMissions = 0.5f;
		missions.m_maxHoursBetweenMissions = 0.5f;
		missionsObject.SetActive( true );
		Engine.Step();

		RunGameTime( 0.6f );
		Assert.Equal( 1, missions.GetNumActiveMissions() );
		Assert.Same( spec, missions.GetMissionSpec( camp.GetSideMissionID() ) );
		Assert.Equal( 3, spec.GetLocationID() );
		Assert.InRange( spec.GetRemainingTime(), 0.0f, MathUtils.HoursToSeconds( 0.25f ) );

		RunGameTime( 0.2f );
		Assert.Equal( 0, missions.GetNumActiveMissions() );
		Assert.False( camp.IsSideMissionActive() );
		Assert.Equal( -1, spec.GetLocationID() );
		Assert.Equal( 0, Engine.ExceptionCount );
	}
}

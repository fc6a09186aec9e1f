/*
 * A singleton that owns the front-end screens, a stack for back navigation, the player's current
 * selections, and mission launch. Start hides every FrontEndScreen and picks the first screen from
 * the stage and timer state. TransitionToNewScreen, PushScreen and PopScreen change screens:
 * normal screens go through InterpolateCamera, and overlays are shown over the current one. Globe
 * and selection events go to the current screen by SendMessage. StartMission puts the selected
 * helicopter's soldiers into CurrentMissionSetup, picks a side, repair or exterminate mission,
 * logs analytics and loads the mission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FrontEndStateController : MonoBehaviour
{
	static FrontEndStateController g_instance = null;

	public static FrontEndStateController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		// Instance() returns null until an Awake has run; if more than one exists, the last to
		// wake wins.
		g_instance = this;
	}


	/// <summary>
	/// Filled in Start; FindScreen iterates it, so screen lookups cannot work before Start has run.
	/// </summary>
	FrontEndScreen[] m_screens;

	/// <summary>
	/// Most methods use this without a null check, so they need Start to have set it.
	/// </summary>
	FrontEndScreen m_currentScreen;

	// data
	SoldierData m_selectedSoldier;
	HelicopterData m_selectedHelicopter;
	Equipment m_selectedEquipment;
	GlobeTowerData m_selectedTower;

	/// <summary>
	/// Holds the screens to return to; the current screen is not in it. 16 is only the initial
	/// capacity.
	/// </summary>
	List<FrontEndScreen> m_screenStack = new List<FrontEndScreen>(16);

	// Use this for initialization
	void Start()
	{
		// FindObjectsOfType returns only active objects, so screens must be active in the scene
		// when Start runs.
		m_screens = FindObjectsOfType(	typeof(FrontEndScreen) ) as FrontEndScreen[];
		foreach( FrontEndScreen screen in m_screens )
		{
			GameObjectUtils.SetActiveRecursively( screen.gameObject, false );
			
		}
		
		// Stage in progress with time left: the special offer screen if not in the tutorial, more
		// missions played than the threshold and an offer waiting, otherwise the mission screen.
		// In progress with no time left: doomsday. No stage: location search.
		if( GameStateDataController.Instance().IsStageInProgress() )
		{
			if( TimeData.Instance().GetTimeRemaining() > 0.0f )
			{
				if( ( !GameStateDataController.Instance().IsTutorial() )
					 && ( InGameProgressionData.Instance().GetNumMissionsPlayed() > SpecialOfferData.Instance().m_missionsToShowStarterPack )
					&& SpecialOfferData.Instance().IsOfferWaiting() )
				{
					m_currentScreen= FindScreen( "SpecialOfferScreen" );
					GameObjectUtils.SetActiveRecursively( m_currentScreen.gameObject, true );
				}
				else
				{
					m_currentScreen = FindScreen( "MissionScreen" );
					GameObjectUtils.SetActiveRecursively( m_currentScreen.gameObject, true );
				}
				
			}
			else
			{
				m_currentScreen = FindScreen( "DoomsdayScreen" );
				GameObjectUtils.SetActiveRecursively( m_currentScreen.gameObject, true );
			}
		}
		else
		{
			m_currentScreen = FindScreen( "LocationSearchScreen" );
			GameObjectUtils.SetActiveRecursively( m_currentScreen.gameObject, true );
		}
	
		// The first screen gets both transition events back to back, with no outgoing screen.
		m_currentScreen.TransitionToScreenStarted();
		m_currentScreen.TransitionToScreenFinished();

		// Doomsday may also come while the front end is up.
		SigslotController.RegisterSlot( this, "OnDoomsday" );

		// If we quit and player points changed, register a new score
		if( PlayerData15.Instance().GetPointsDirty() )
		{
			LeaderboardData.Instance().UploadNewScore( PlayerData15.Instance().GetPoints() );
		}
	}

	void OnDestroy()
	{
		// Matches the registration in Start so the destroyed controller is no longer signalled.
		SigslotController.UnRegisterSlot( this, "OnDoomsday" );
	}

	/// <summary>
	/// The stage's time has run out: on to the doomsday screen, as when a campaign is quit.
	/// </summary>
	void OnDoomsday()
	{
		TransitionToNewScreen( "DoomsdayScreen" );
	}

	/// <summary>
	/// Saves the profile every five seconds while the mission screen is current, looping until the
	/// coroutine is stopped.
	/// </summary>
	IEnumerator DebugTestLoadSave()
	{
		while( true )
		{
			yield return new WaitForSeconds( 5 );

			if( IsAtScreen( "MissionScreen" ) )
			{
				ProfileManager.Instance().Save(true);
			}
		}
	}


	/// <summary>
	/// Linear match on GameObject name; logs an error and returns null when no screen has that
	/// name.
	/// </summary>
	public FrontEndScreen FindScreen( string screenName )
	{
		foreach( FrontEndScreen screen in m_screens )
		{
			if( screenName == screen.name )
			{
				return screen;
			}
		}
		Debug.LogError( "Couldn't find screen " + screenName );
		return null;
	}

	public bool IsAtScreen( string screenName )
	{
		return ( m_currentScreen.name == screenName );
	}


	/// DATA

	// soldier roster
	public SoldierData GetSelectedSoldier()
	{
		return m_selectedSoldier;
	}

	public void SetSelectedSoldier( SoldierData soldier )
	{
		m_selectedSoldier = soldier;
	}

	// helicopter hangar
	public HelicopterData GetSelectedHelicopter()
	{
		return m_selectedHelicopter;
	}
	public void SetSelectedHelicopter( HelicopterData helicopter )
	{
		m_selectedHelicopter = helicopter;
	}

	// location search
	int	m_selectedLocationID = -1;
	public void SetSelectedLocation( int locationID )
	{
		m_selectedLocationID = locationID;
	}

	// tower manager
	public GlobeTowerData GetSelectedTower()
	{
		return m_selectedTower;
	}
	public void SetSelectedTower( GlobeTowerData tower )
	{
		m_selectedTower = tower;
	}
	public void SetSelectedEquipment( Equipment equip )
	{
		m_selectedEquipment = equip;
	}
	public Equipment GetSelectedEquipment()
	{
		return m_selectedEquipment;
	}

	/// <summary>
	/// SendMessage reaches only components on the screen's own object, not its children, unlike
	/// FrontEndScreen's broadcasts.
	/// </summary>
	public void SendCurrentScreenMessage( string message, Object param )
	{
		m_currentScreen.gameObject.SendMessage( message, param, SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// These forwarders pass the selected data to whichever screen is current; screens without a
	/// handler ignore it.
	/// </summary>
	public void OnOutpostNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnOutpostNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnInfectedNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnInfectedNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnProtectedNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnProtectedNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnSideMissionNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnSideMissionNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnHelicopterSelected( HelicopterData helicopterData)
	{
		m_currentScreen.gameObject.SendMessage( "OnHelicopterSelected", helicopterData, SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnDamagedTowerSelected( GlobeTowerData towerData)
	{
		m_currentScreen.gameObject.SendMessage( "OnDamagedTowerSelected", towerData, SendMessageOptions.DontRequireReceiver );
	}
	
	public void OnBuyTowerNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnBuyTowerNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}


	/// Stack

	public void ClearScreenStack()
	{
		m_screenStack.Clear();
	}
	public int GetStackSize()
	{
		return m_screenStack.Count;
	}

	public void PushScreen( string screenName )
	{
		// The outgoing screen is saved first so PopScreen can return to it.
		m_screenStack.Add( m_currentScreen );

		FrontEndScreen newScreen = FindScreen( screenName );
		if( newScreen.m_isOverlay )
		{
			PushScreenAsOverlay( newScreen );
		}
		else
		{
			StartCoroutine( InterpolateCamera( newScreen ) );
		}
	}

	private void PushScreenAsOverlay( FrontEndScreen newScreen )
	{
		GameObjectUtils.SetActiveRecursively( newScreen.gameObject, true );
		newScreen.TransitionToScreenStarted();
		newScreen.TransitionToScreenFinished();
		
		m_currentScreen = newScreen;
	}

	public void PopScreen()
	{
		// Needs a non-empty stack; with zero entries the index is -1 and RemoveAt throws
		// ArgumentOutOfRangeException.
		FrontEndScreen popScreen = m_screenStack[m_screenStack.Count-1];
		m_screenStack.RemoveAt( m_screenStack.Count-1 );

		// Uses the overlay flag of the screen being left: an overlay is removed to reveal the
		// screen below, which is still active.
		if( m_currentScreen.m_isOverlay )
		{
			PopScreenAsOverlay( popScreen );
		}
		else
		{
			StartCoroutine( InterpolateCamera( popScreen ) );
		}
	}

	private void PopScreenAsOverlay( FrontEndScreen previousScreen )
	{
		m_currentScreen.TransitionAwayFromScreenStarted();		
		m_currentScreen.TransitionAwayFromScreenFinished();
		// The screen below never left, so it gets OnScreenResumed instead of transition-to events.
		previousScreen.ScreenResumed();
		
		GameObjectUtils.SetActiveRecursively( m_currentScreen.gameObject, false );
		m_currentScreen = previousScreen;
	}


	public void TransitionToNewScreen( string screenName )
	{
		// Asking for the current screen does nothing, so its transition events are not sent again.
		if( m_currentScreen.name == screenName )
		{
			return;
		}

		FrontEndScreen newScreen = FindScreen( screenName );
		StartCoroutine( InterpolateCamera( newScreen ) );
	}

	/// <summary>
	/// Swaps screens within the first step: old away-start, new to-start, old away-finish, new
	/// to-finish, then the old one is deactivated and the new one becomes current.
	/// </summary>
	IEnumerator InterpolateCamera( FrontEndScreen newScreen )
	{
		GameObjectUtils.SetActiveRecursively( newScreen.gameObject, true );
		m_currentScreen.TransitionAwayFromScreenStarted();
		newScreen.TransitionToScreenStarted();

		m_currentScreen.TransitionAwayFromScreenFinished();
		newScreen.TransitionToScreenFinished();

		GameObjectUtils.SetActiveRecursively( m_currentScreen.gameObject, false );

		m_currentScreen = newScreen;
		yield return 0;
	}
	
	public void StartMission()
	{
		// this is called from the tutorial too....
		if( FlowController.Instance().GetState() == FlowController.eState.MISSION )
		{
			return;
		}
		
		HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();

		// Keys must be unique because Dictionary.Add throws on duplicates; soldier keys carry an
		// index for this.
		Dictionary<string, string> paramDict = AnalyticsTracker.Instance().GetParamsDictionary();
		paramDict.Add( "CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString() );
		paramDict.Add( "Helicopter", selectedHelicopter.GetEquipmentID() );


		// Add the soldiers to the current mission setup
		int soldierIndex = 1;
		SoldierRoster roster = SoldierRoster.Instance();
		foreach( SoldierData soldier in roster.m_soldiers )
		{
			if( soldier.IsAssignedToHelicopter( selectedHelicopter.GetID() ) )
			{
				CurrentMissionSetup.Instance().AddSoldier( soldier );

				paramDict.Add( "Soldier " + soldierIndex + " Level", soldier.GetLevel().ToString() );
				paramDict.Add( "Soldier " + soldierIndex + " Health", soldier.GetHealth().ToString() );
				paramDict.Add( "Soldier " + soldierIndex + " Primary Weapon", soldier.GetPrimaryWeapon() );
				paramDict.Add( "Soldier " + soldierIndex + " Secondary Weapon", soldier.GetSecondaryWeapon() );
				paramDict.Add( "Soldier " + soldierIndex + " Grenades", soldier.GetNumGrenades().ToString() );

				soldierIndex++;
			}
		}

		// Mission type order: an active side mission first, then an available repair mission,
		// otherwise exterminate.
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData( selectedHelicopter.GetLocationID() );
		
		if( locationData.IsSideMissionActive() )
		{
			// do side mission
			GlobeSideMissionData sideMissionData = GlobeSideMissionDataController.Instance().GetMissionSpec( locationData.GetSideMissionID() );

			// side missions are based on the current mission progression
			float difficulty = InGameProgressionData.Instance().GetDifficulty();

			// for some reason you could find really low infection level plagues.. don't like that.
			float missionInfectionLevel = DifficultySettings.Instance().m_sideMissionInfectionLevel.Evaluate( difficulty );
			// Example: the curve gives 0.4 and the side mission's own level is 0.6, so 0.6 is
			// used.
			missionInfectionLevel = Mathf.Max( sideMissionData.m_infectionLevel, missionInfectionLevel );

			CurrentMissionSetup.Instance().Init( selectedHelicopter.GetLocationID(),
			                                    selectedHelicopter.GetID(),
			                                    sideMissionData.m_locale,
			                                    sideMissionData.m_mode,
			                                    sideMissionData.m_timeOfDay,
			                                    MissionSpecController.Instance().GetSpecForMode( sideMissionData.m_mode ),
			                                    missionInfectionLevel,
			                                    sideMissionData.gameObject,
			                                    sideMissionData.m_rewards );
		
			paramDict.Add( "Location", selectedHelicopter.GetLocationID().ToString() );
			paramDict.Add( "Locale", sideMissionData.m_locale.ToString() );
			paramDict.Add( "Mode", sideMissionData.m_mode.ToString() );
			paramDict.Add( "TimeOfDay", sideMissionData.m_timeOfDay.ToString() );
			paramDict.Add( "Infection Level", missionInfectionLevel.ToString() );
		}
		else if( locationData.IsRepairMissionAvailable() )
		{
			// The integer Random.Range excludes its max, so only values 0 and 1 of eTimeOfDay can
			// be chosen.
			eTimeOfDay repairMissionTimeOfDay = (eTimeOfDay) Random.Range( 0, 2 );
			CurrentMissionSetup.Instance().Init( selectedHelicopter.GetLocationID(),
			                                    selectedHelicopter.GetID(),
			                                    locationData.GetLocale(),
			                                    eMode.REPAIR,
			                                    repairMissionTimeOfDay,
			                                    MissionSpecController.Instance().GetSpecForMode( eMode.REPAIR ),
			                                    locationData.GetInfectionLevel(),
			                                    null, null );
		
			paramDict.Add( "Location", selectedHelicopter.GetLocationID().ToString() );
			paramDict.Add( "Locale", locationData.GetLocale().ToString() );
			paramDict.Add( "Mode", "REPAIR" );
			paramDict.Add( "TimeOfDay", repairMissionTimeOfDay.ToString() );
			paramDict.Add( "Infection Level", locationData.GetInfectionLevel().ToString() );
		}
		else
		{
			eTimeOfDay timeOfDay = (eTimeOfDay) Random.Range( 0, 2 );
			float missionInfectionLevel = locationData.GetInfectionLevel();
			if( locationData.IsZompod() )
			{
				// Zompod locations use at least the non-pod target level.
				missionInfectionLevel = Mathf.Max( missionInfectionLevel, locationData.GetNonPodTargetInfectionLevel() );
			}
			CurrentMissionSetup.Instance().Init( selectedHelicopter.GetLocationID(),
			                                    selectedHelicopter.GetID(),
			                                    locationData.GetLocale(),
			                                    eMode.EXTERMINATE,
			                                    timeOfDay,
			                                    MissionSpecController.Instance().GetSpecForMode( eMode.EXTERMINATE ),
			                                    missionInfectionLevel,
			                                    null, null );
		
			paramDict.Add( "Location", selectedHelicopter.GetLocationID().ToString() );
			paramDict.Add( "Locale", locationData.GetLocale().ToString() );
			paramDict.Add( "Mode", "EXTERMINATE" );
			paramDict.Add( "TimeOfDay", timeOfDay.ToString() );
			paramDict.Add( "Infection Level", locationData.GetInfectionLevel().ToString() );

			// difficulty stuff for zompods
			if( locationData.IsZompod() )
			{
				OutbreakDataController outbreakData = OutbreakDataController.Instance();
				LevelSpec spec = CurrentMissionSetup.Instance().GetLevelSpec();
				spec.m_maxNumRespawns = 1000;	//	pods need respawns
				// The curves scale the respawn interval and add coverage and pods from the
				// location's infection level.
				spec.m_timeBetweenRespawns *= outbreakData.m_zompodLevelToEnemyRespawnFactor.Evaluate( locationData.GetInfectionLevel() );
				spec.m_enemyCoverage += outbreakData.m_zompodLevelToExtraEnemyCoverage.Evaluate( locationData.GetInfectionLevel() );
				// Coverage is capped at 1.5.
				spec.m_enemyCoverage = Mathf.Min( spec.m_enemyCoverage, 1.5f );
				// The cast truncates, so a curve value of 3.7 adds 3 pods; the total is capped at
				// 20, so 12 plus 10 becomes 20.
				spec.m_numPodsToSpawn += (int)outbreakData.m_zompodLevelToExtraNumPods.Evaluate( locationData.GetInfectionLevel() );
				spec.m_numPodsToSpawn = Mathf.Min( spec.m_numPodsToSpawn, 20 );

				paramDict.Add( "Time Between Respawns", spec.m_timeBetweenRespawns.ToString() );
				paramDict.Add( "Enemy Coverage", spec.m_enemyCoverage.ToString() );
				paramDict.Add( "Num Pods To Spawn", spec.m_numPodsToSpawn.ToString() );
			}

		}


		AnalyticsTracker.Instance().LogEvent( "Start Mission", paramDict );

		// Time acceleration is stopped before the mission loads.
		TimeData.Instance().StopTimeAcceleration();

		// Listeners get OnMissionStarted before LoadMission is called.
		SigslotController.SendSignal( "OnMissionStarted" );
		FlowController.Instance().LoadMission();
	}
	
	public int GetSelectedLocation()
	{
		return m_selectedLocationID;
	}
}

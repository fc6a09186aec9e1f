/*
 * Tracks outbreak state across globe locations in separate lists: potential outbreaks, outbreaking
 * locations, epicentres, zompods and cities. Start hands the tuning parameters to
 * GlobeLocationData statics and finds the GlobeDataController on the same GameObject.
 * OnProfileUpdated then rebuilds most lists from each location's own state. Frame time lapses
 * update at most 20 cities per call in round-robin order, each with its accumulated time; fixed
 * time lapses update every location. Whenever zompods or infections change, InfectionStateChanged
 * floods outward from each zompod through fully infected linked cities to set zompod distances and
 * feeder counts.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutbreakDataController : MonoBehaviour
{
  private static OutbreakDataController g_instance = null;
  public static OutbreakDataController Instance() { return g_instance; }

  public OutbreakParams m_outbreakParamsNew;
  public PopulationParams m_populationParams = new PopulationParams();
  public InfectionParams m_infectionParams = new InfectionParams();

  public NormalisedAnimationCurve m_zompodLevelToExtraEnemyCoverage = new NormalisedAnimationCurve();
  public NormalisedAnimationCurve m_zompodLevelToEnemyRespawnFactor = new NormalisedAnimationCurve();
  public NormalisedAnimationCurve m_zompodLevelToExtraNumPods = new NormalisedAnimationCurve();

  List<GlobeLocationData> m_zompods = new List<GlobeLocationData>( 32 );

  List<GlobeLocationData> m_potentialOutbreaks = new List<GlobeLocationData>( 32 );
  List<GlobeLocationData> m_outbreakingLocations = new List<GlobeLocationData>( 8 );
  List<GlobeLocationData> m_epicentreLocations = new List<GlobeLocationData>( 16 );
  List<GlobeLocationData> m_cityLocations = new List<GlobeLocationData>( 128 );

  int m_linkSpreadByInfectedPotentialOutbreak;
  int m_totalNumInfections;

  GlobeDataController m_globeData;

  int m_updateIndex = 0;
  List<float> m_cityPendingTime = new List<float>( 128 );

  void Awake()
  {
    g_instance = this;
  }


  void Start()
  {
    // These are statics, so every GlobeLocationData reads the same parameter objects.
    GlobeLocationData.g_outbreakParams = m_outbreakParamsNew;
    GlobeLocationData.g_infectionParams = m_infectionParams;
    GlobeLocationData.g_populationParams = m_populationParams;

    // OnSaveProfile and OnLoadProfile skip the epicentre list when no GlobeDataController is found
    // here.
    m_globeData = gameObject.GetComponent<GlobeDataController>();
  }

  private void OnSaveTweaks( SaveProfileUtil profile )
  {
    // All tweak values sit under this path; PushPath and PopPath must stay paired.
    profile.PushPath( "OutbreakDataController" );

    profile.SerialiseValue( "m_populationParams", ref m_populationParams );
    profile.SerialiseValue( "m_infectionParams", ref m_infectionParams );

    m_outbreakParamsNew.SaveToProfile( "m_outbreakParamsNew", profile );
    m_populationParams.SaveToProfile( "m_populationParams", profile );
    m_infectionParams.SaveToProfile( "m_populationParams", profile );

    m_zompodLevelToExtraEnemyCoverage.SaveToProfile( "m_zompodLevelToExtraEnemyCoverage", profile );
    m_zompodLevelToEnemyRespawnFactor.SaveToProfile( "m_zompodLevelToEnemyRespawnFactor", profile );
    m_zompodLevelToExtraNumPods.SaveToProfile( "m_zompodLevelToExtraNumPods", profile );

    profile.PopPath();
  }

  private void OnLoadTweaks( LoadProfileUtil profile )
  {
    profile.PushPath( "OutbreakDataController" );

    profile.SerialiseValue( "m_populationParams", ref m_populationParams );
    profile.SerialiseValue( "m_infectionParams", ref m_infectionParams );

    m_outbreakParamsNew.LoadFromProfile( "m_outbreakParamsNew", profile );
    m_populationParams.LoadFromProfile( "m_populationParams", profile );
    m_infectionParams.LoadFromProfile( "m_populationParams", profile );

    m_zompodLevelToExtraEnemyCoverage.LoadFromProfile( "m_zompodLevelToExtraEnemyCoverage", profile );
    m_zompodLevelToEnemyRespawnFactor.LoadFromProfile( "m_zompodLevelToEnemyRespawnFactor", profile );
    m_zompodLevelToExtraNumPods.LoadFromProfile( "m_zompodLevelToExtraNumPods", profile );

    profile.PopPath();
  }

  private void OnSaveProfile( SaveProfileUtil profile )
  {
    profile.SerialiseValue( "m_totalNumInfections", ref m_totalNumInfections );
    profile.SerialiseValue( "m_linkSpreadByInfectedPotentialOutbreak", ref m_linkSpreadByInfectedPotentialOutbreak );

    if( m_globeData != null )
    {
      // Only the epicentres and two counters are saved; the other lists are rebuilt in
      // OnProfileUpdated from the locations' own state.
      m_globeData.SaveLocationListToProfile( profile, "m_epicentreLocations", ref m_epicentreLocations );
    }
  }

  private void OnLoadProfile( LoadProfileUtil profile )
  {
    profile.SerialiseValue( "m_totalNumInfections", ref m_totalNumInfections );
    profile.SerialiseValue( "m_linkSpreadByInfectedPotentialOutbreak", ref m_linkSpreadByInfectedPotentialOutbreak );


    // Cleared before loading, so without a globe controller the list ends up empty rather than
    // keeping stale entries.
    m_epicentreLocations.Clear();
    if( m_globeData != null )
    {
      m_globeData.LoadLocationListFromProfile( profile, "m_epicentreLocations", out m_epicentreLocations );
    }
  }

  void OnProfileUpdated()
  {
    m_outbreakingLocations.Clear();
    m_potentialOutbreaks.Clear();
    m_cityLocations.Clear();
    m_zompods.Clear();
    m_cityPendingTime.Clear();

    var locations = m_globeData.GetLocations();

    foreach( var location in locations )
    {
      // The else-if makes the two lists exclusive: a location reporting both states counts only as
      // a potential outbreak.
      if( location.IsOutbreakWaiting() )
      {
        m_potentialOutbreaks.Add( location );
      }
      else if( location.IsOutbreakInProgress() )
      {
        m_outbreakingLocations.Add( location );
      }

      if( location.IsZompod() )
      {
        // m_zompods is cleared at the start of this method, so each zompod is added once.
        m_zompods.Add( location );
      }

			if( location.GetLocationType() == GlobeLocationData.eLocationType.CITY )
			{
        m_cityLocations.Add( location );
        // Each city gets a matching pending-time entry, which keeps the two lists index-aligned
        // for OnApplyTimeLapse.
        m_cityPendingTime.Add( 0.0f );
			}
    }

    InfectionStateChanged();
  }

  void OnResetScenario()
  {
    // The city list and pending times are not cleared here; link spread goes back to 1.
    m_linkSpreadByInfectedPotentialOutbreak = 1;
    m_totalNumInfections = 0;
    m_potentialOutbreaks.Clear();
    m_outbreakingLocations.Clear();
    m_zompods.Clear();

    m_epicentreLocations.Clear();
  }

  void OnStartScenario()
  {
    // Relies on OnResetScenario having cleared the epicentres, so the scenario starts with only
    // this one.
    m_epicentreLocations.Add( GlobeDataController.Instance().GetClosestLinkedCityToBase() );
  }

  public bool IsOutbreakInProgress()
  {
    return m_outbreakingLocations.Count > 0;
  }

  public int GetNumOutbreakingLocations()
  {
    return m_outbreakingLocations.Count;
  }

  public GlobeLocationData GetOutbreakingLocation( int i )
  {
    return m_outbreakingLocations[i];
  }

  public int GetNumEpicentreLocations()
  {
    return m_epicentreLocations.Count;
  }

  public GlobeLocationData GetEpicentreLocation( int i )
  {
    return m_epicentreLocations[i];
  }

  public void AddEpicentreLocation( GlobeLocationData location )
  {
    m_epicentreLocations.Add( location );
  }

  public bool IsEpicentre( GlobeLocationData location )
  {
    return m_epicentreLocations.Contains( location );
  }

  public int GetNumPotentialOutbreakLocations()
  {
    return m_potentialOutbreaks.Count;
  }

  public GlobeLocationData GetPotentialOutbreakLocation( int i )
  {
    return m_potentialOutbreaks[i];
  }

  public void AddPotentialOutbreakLocation( GlobeLocationData location )
  {
    m_potentialOutbreaks.Add( location );
  }

  public void AddOutbreakingLocation( GlobeLocationData location )
  {
    m_outbreakingLocations.Add( location );
    // Adding recomputes zompod distances, but removal does not.
    InfectionStateChanged();
  }

  public void RemoveOutbreakingLocation( GlobeLocationData location )
  {
    m_outbreakingLocations.Remove( location );
  }

  public void PotentialOutbreakLocationInfected( GlobeLocationData location )
  {
    // Spreads across the number of links last set through
    // SetLinkSpreadByInfectedPotentialOutbreak.
    location.StartOutbreak( m_linkSpreadByInfectedPotentialOutbreak );
    m_potentialOutbreaks.Remove( location );
  }

  public void AddZompodLocation( GlobeLocationData location )
  {
    m_zompods.Add( location );
    InfectionStateChanged();
  }

  public void RemoveZompodLocation( GlobeLocationData location )
  {
    m_zompods.Remove( location );
    InfectionStateChanged();
  }

  public int GetNumZomPods()
  {
    return m_zompods.Count;
  }

  public void OnLocationInfected()
  {
    m_totalNumInfections++;
    InfectionStateChanged();
  }

  public int GetTotalNumInfections()
  {
    return m_totalNumInfections;
  }

  public void SetLinkSpreadByInfectedPotentialOutbreak( int num )
  {
    m_linkSpreadByInfectedPotentialOutbreak = num;
  }

  void OnApplyTimeLapse( float dt )
  {
    if( m_cityLocations.Count > 0 )
    {
      float totalTime = TimeData.Instance().GetTimePassed();

      const int maxNumPerFrame = 20;
      for( int c = 0; c < m_cityPendingTime.Count; ++c )
      {
        // Every city accumulates dt on each call, even when it is not updated, so no time is lost
        // between its updates.
        m_cityPendingTime[c] += dt;
      }
      // With 50 cities, for example, 20 are updated per call, so each city is reached every two or
      // three calls with the sum of dt since its last update.
      int numToUpdate = Mathf.Min( maxNumPerFrame, m_cityLocations.Count );
      for( int i = 0; i < numToUpdate; ++i )
      {
        // The index advances before use and persists across calls; after wrapping to 0 that city
        // is updated, and the next call continues from 1.
        m_updateIndex++;
        if( m_updateIndex >= m_cityLocations.Count )
        {
          m_updateIndex = 0;
        }

       	// Each city gets the time that has passed since it was last updated.
       	var location = m_cityLocations[m_updateIndex];

			  location.ApplyTimeLapse( m_cityPendingTime[m_updateIndex], totalTime );
			  m_cityPendingTime[m_updateIndex] = 0.0f;
      }
    }
  }

  void OnApplyFixedTimeLapse( float dt )
  {
    var locations = m_globeData.GetLocations();

    // Fixed time lapses reach every location on every call, unlike the throttled city updates.
    for( int i = 0; i < locations.Count; ++i )
		{
			var location = locations[i];

			location.ApplyFixedTimeLapse( dt );
		}
  }

  /// <summary>
  /// Takes the first potential outbreak in list order and removes it; returns false when none is
  /// waiting.
  /// </summary>
  public bool StartRandomOutbreak( int numLinksToInfect )
  {
    if( m_potentialOutbreaks.Count > 0 )
    {
      // Recorded only when an outbreak actually starts.
      m_lastTargetNumLinksToInfect = numLinksToInfect;

      m_potentialOutbreaks[0].StartOutbreak( numLinksToInfect );
      m_potentialOutbreaks.RemoveAt( 0 );

      return true;
    }

    return false;
  }

  int m_lastTargetNumLinksToInfect;

  public int GetLastTargetNumLinksToInfect()
  {
    return m_lastTargetNumLinksToInfect;
  }

  List<GlobeLocationData> m_locationsScratch = new List<GlobeLocationData>( 256 );

  /// <summary>
  /// Every location's zompod distance is cleared first, then each zompod floods outward in turn,
  /// reusing the scratch list.
  /// </summary>
  public void InfectionStateChanged()
  {
    m_locationsScratch.Clear();

    var locations = m_globeData.GetLocations();
    for( int i = 0; i < locations.Count; ++i )
    {
      var location = locations[i];
      location.ClearZomPodDistance();
    }

    foreach( var location in m_zompods )
    {
      m_locationsScratch.Clear();
      m_locationsScratch.Add( location );
      RecurseSetAttachedToZomPod( 0, 0 );

      // The scratch list holds the zompod plus every location the flood reached, so one less is
      // the feeder count; for example, a zompod with two infected neighbours, one of which has a
      // further one, gives 4 entries and 3 feeders.
      location.SetNumLocationsFeeding( m_locationsScratch.Count - 1 );
    }
  }

  /// <summary>
  /// Works as a breadth-first search by rings: entries from startIndex to the end are the ring at
  /// nodeDistance, and the cities they append become the next ring. Recursion ends on a call whose
  /// ring is empty.
  /// </summary>
  void RecurseSetAttachedToZomPod( int startIndex, int nodeDistance )
  {
    for( int i = startIndex; i < m_locationsScratch.Count; ++i )
    {
      var location = m_locationsScratch[i];
      location.SetZomPodDistance( nodeDistance );
    }

    // The count is snapshotted so that only the current ring expands here, not the entries
    // appended during the loop.
    int numAtDistance = m_locationsScratch.Count;
    for( int i = startIndex; i < numAtDistance; ++i )
    {
      var location = m_locationsScratch[i];
      location.AddFullyInfectedLinkedCitiesToList( ref m_locationsScratch );
    }

    if( startIndex != numAtDistance )
    {
      RecurseSetAttachedToZomPod( numAtDistance, nodeDistance + 1 );
    }
  }
}

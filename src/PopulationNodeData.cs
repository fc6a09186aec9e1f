/*
 * One population group moving along a link between two locations, pooled by
 * PopulationNodeDataController, which treats an active GameObject as a slot in use. Create sets
 * the route and announces it. ApplyTimeLapse advances t by dt times speed along a path from start
 * to a raised midpoint to target. At t 1 it adds the carried population to the target location,
 * signals arrival and deactivates its own GameObject. Save and load cover the route and progress;
 * the midpoint is rebuilt on load.
 */
using UnityEngine;

public class PopulationNodeData : MonoBehaviour
{
  float m_t;
  float m_speed = 5.0f;

  int m_id = -1;
  int m_linkID = -1;
  int m_startLocationID = -1;
  int m_targetLocationID = -1;
  float m_population = 1.0f;

  Vector3 m_startPosition = Vector3.one;
  Vector3 m_targetPosition = Vector3.one;
  Vector3 m_midPosition = Vector3.one;
  Vector3 m_currentPosition = Vector3.one;

  void Awake()
  {
  }

  public void Init( int id )
  {
    m_id = id;
  }

  public void SaveToProfile( SaveProfileUtil profile )
  {
    profile.SerialiseValue( "m_speed", ref m_speed );
    profile.SerialiseValue( "m_linkID", ref m_linkID );
    profile.SerialiseValue( "m_startLocationID", ref m_startLocationID );
    profile.SerialiseValue( "m_targetLocationID", ref m_targetLocationID );
    profile.SerialiseValue( "m_t", ref m_t );
    profile.SerialiseValue( "m_population", ref m_population );

    profile.SerialiseValue( "m_startPosition", ref m_startPosition );
    profile.SerialiseValue( "m_targetPosition", ref m_targetPosition );
  }

  public void LoadFromProfile( LoadProfileUtil profile )
  {
    profile.SerialiseValue( "m_speed", ref m_speed );
    profile.SerialiseValue( "m_linkID", ref m_linkID );
    profile.SerialiseValue( "m_startLocationID", ref m_startLocationID );
    profile.SerialiseValue( "m_targetLocationID", ref m_targetLocationID );
    profile.SerialiseValue( "m_t", ref m_t );
    profile.SerialiseValue( "m_population", ref m_population );

    profile.SerialiseValue( "m_startPosition", ref m_startPosition );
    profile.SerialiseValue( "m_targetPosition", ref m_targetPosition );
    SetMidPoint();
  }

  void SetMidPoint()
  {
    m_midPosition = Vector3.Lerp( m_startPosition, m_targetPosition, 0.5f );
    // The chord midpoint is pushed out to distance 2170 from the origin so the path bows outward.
    m_midPosition = m_midPosition.normalized * 2170.0f;
  }

  public int GetID()
  {
    return m_id;
  }

  public float GetT()
  {
    return m_t;
  }

  public float GetPopulation()
  {
    return m_population;
  }

  public Vector3 GetCurrentPosition()
  {
    return m_currentPosition;
  }

  public int GetStartLocationID()
  {
    return m_startLocationID;
  }

  public int GetTargetLocationID()
  {
    return m_targetLocationID;
  }


  public void Create( int linkID, float speed, float population, int startLocationID, Vector3 startPosition, int targetLocationID, Vector3 targetPosition )
  {
    m_linkID = linkID;
    m_startLocationID = startLocationID;
    m_targetLocationID = targetLocationID;
    m_t = 0.0f;
    m_population = population;
    m_speed = speed;
    // Endpoints are lifted 10 units outward along their direction from the origin.
    m_startPosition = startPosition + startPosition.normalized * 10.0f;
    m_targetPosition = targetPosition + targetPosition.normalized * 10.0f;
    m_currentPosition = m_startPosition;
    SetMidPoint();

    SigslotController.SendSignal( "OnPopulationNodeCreated", this );
  }

  public bool ApplyTimeLapse( float dt )
  {
    // For example, speed 0.5 and dt 0.5 give t 0.25, which falls in the first half at factor 0.5,
    // halfway from start to midpoint.
    m_t += dt*m_speed;

    if( m_t < 0.5f )
    {
      m_currentPosition = Vector3.Lerp( m_startPosition, m_midPosition, m_t * 2.0f );
    }
    else
    {
      m_currentPosition = Vector3.Lerp( m_midPosition, m_targetPosition, (m_t - 0.5f) * 2.0f );
    }

    // Arrival is always at t 1, and overshoot is clamped back to it. The population is delivered
    // before the arrival signal is sent.
    if( m_t >= 1.0f )
    {
      m_t = 1.0f;

			GlobeLocationData location = GlobeDataController.Instance().GetLocationData( m_targetLocationID );
			location.AddPopulation( m_population );

      SigslotController.SendSignal( "OnPopulationNodeHitLocation", this );
      // Deactivating the GameObject is what frees this slot for CreateNode to reuse.
      GameObjectUtils.SetActiveRecursively( gameObject, false );
      return true;
    }

    return false;
  }
}

/*
 * A plain data object for one infection travelling along a link from a start location to a target.
 * InfectionNodeDataController pools these and reuses any that are inactive. Create sets up the
 * route and announces it. ApplyTimeLapse advances a progress value t and moves the position along
 * a two-segment path through a raised midpoint. Reaching the line length, or falling below zero
 * infection through Damage, sends a signal and disables the node. Save and load cover the route
 * and progress but not the ID or current position.
 */
using UnityEngine;

public class InfectionNodeData
{
  /// <summary>
  /// Progress along the route, starting at 0; ApplyTimeLapse compares it with lineLength to detect
  /// arrival.
  /// </summary>
  float m_t;
  float m_speed = 5.0f;

  int m_id = -1;
  int m_startLocationID = -1;
  int m_targetLocationID = -1;
  float m_infection = 1.0f;
  bool m_isActive = true;

  bool m_createdByZomPod = false;

  Vector3 m_startPosition = Vector3.one;
  Vector3 m_targetPosition = Vector3.one;
  Vector3 m_midPosition = Vector3.one;

  Vector3 m_currentPosition = Vector3.one;

  /// <summary>
  /// Holds the last lineLength passed to ApplyTimeLapse.
  /// </summary>
  public float targetT;

  public void SaveToProfile( SaveProfileUtil profile )
  {
    profile.SerialiseValue( "m_speed", ref m_speed );
    profile.SerialiseValue( "m_startLocationID", ref m_startLocationID );
    profile.SerialiseValue( "m_targetLocationID", ref m_targetLocationID );
    profile.SerialiseValue( "m_t", ref m_t );
    profile.SerialiseValue( "m_infection", ref m_infection );
    profile.SerialiseValue( "m_createdByZomPod", ref m_createdByZomPod );

    profile.SerialiseValue( "m_startPosition", ref m_startPosition );
    profile.SerialiseValue( "m_targetPosition", ref m_targetPosition );
  }

  public void LoadFromProfile( LoadProfileUtil profile )
  {
    profile.SerialiseValue( "m_speed", ref m_speed );
    profile.SerialiseValue( "m_startLocationID", ref m_startLocationID );
    profile.SerialiseValue( "m_targetLocationID", ref m_targetLocationID );
    profile.SerialiseValue( "m_t", ref m_t );
    profile.SerialiseValue( "m_infection", ref m_infection );
    profile.SerialiseValue( "m_createdByZomPod", ref m_createdByZomPod );

    profile.SerialiseValue( "m_startPosition", ref m_startPosition );
    profile.SerialiseValue( "m_targetPosition", ref m_targetPosition );
    // The midpoint is not saved but rebuilt from the loaded endpoints; m_currentPosition keeps its
    // old value until the next ApplyTimeLapse.
    SetMidPoint();

    m_isActive = true;
  }

	public bool IsActive()
	{
		return m_isActive;
	}

  public void Disable()
  {
    m_isActive = false;
  }

  void SetMidPoint()
  {
    m_midPosition = Vector3.Lerp( m_startPosition, m_targetPosition, 0.5f );
    // The chord's midpoint is pushed out to distance 2170 from the origin, so the path bows
    // outward instead of cutting straight between the endpoints.
    m_midPosition = m_midPosition.normalized * 2170.0f;
  }

	public void Init( int id )
	{
		m_id = id;
	}

	public int GetID()
	{
		return m_id;
	}

  public float GetT()
  {
    return m_t;
  }

  public float GetSpeed()
  {
    return m_speed;
  }

  public float GetInfection()
  {
    return m_infection;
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

  public void Create( float speed, float startInfection, int startLocationID, Vector3 startPosition, int targetLocationID, Vector3 targetPosition, bool createdByZomPod )
  {
    m_startLocationID = startLocationID;
    m_targetLocationID = targetLocationID;
    m_t = 0.0f;
    m_infection = startInfection;
    m_speed = speed;
    // Both endpoints are lifted 10 units outward along their direction from the origin.
    m_startPosition = startPosition + startPosition.normalized * 10.0f;
    m_targetPosition = targetPosition + targetPosition.normalized * 10.0f;
    m_currentPosition = m_startPosition;
    SetMidPoint();

    m_createdByZomPod = createdByZomPod;

    m_isActive = true;

    SigslotController.SendSignal( "OnInfectionNodeCreated", this );
  }

  public bool ApplyTimeLapse( float dt, float lineLength )
  {
    targetT = lineLength;
    m_t += dt*m_speed;

    // For t below 0.5 the node covers start to midpoint at double rate; for example t 0.75 gives
    // factor 0.5, halfway from midpoint to target. Lerp clamps its factor, so t past 1 stays at
    // the target.
    if( m_t < 0.5f )
    {
      m_currentPosition = Vector3.Lerp( m_startPosition, m_midPosition, m_t * 2.0f );
    }
    else
    {
      m_currentPosition = Vector3.Lerp( m_midPosition, m_targetPosition, (m_t - 0.5f) * 2.0f );
    }

		// Arrival is judged against lineLength rather than 1; with lineLength 0.6, for example,
		// the node stops just past the midpoint.
		if( m_t >= lineLength )
		{
			m_t = lineLength;

		  SigslotController.SendSignal( "OnInfectionNodeHitLocation", this );

			Disable();
      return true;
		}

    return false;
  }

  public bool IsFromZomPod()
  {
    return m_createdByZomPod;
  }

  public void Kill()
  {
    SigslotController.SendSignal( "OnInfectionNodeKilled", this );
    Disable();
  }

  public void Damage( float healthDec )
  {
    m_infection -= healthDec;

    // The check is strictly below zero, so infection of exactly 0 leaves the node alive.
    if( m_infection < 0.0f )
    {
      Kill();
    }
  }
}

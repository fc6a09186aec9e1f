/*
 * Sends this marker's target position and moving state to a shared marker component, adding and
 * initialising that component here if SharedWaypointMarker.Instance() reports none.
 */
using UnityEngine;

class WaypointMarker : MonoBehaviour 
{
	public GameObject m_model;
	public Vector3 m_size = Vector3.one;
	public Vector3 m_rotationSpeed = Vector3.zero;
	
	Vector3 m_targetPos = Vector3.zero;
	
	void Awake() 
	{
		if( !SharedWaypointMarker.Instance() )
		{
			SharedWaypointMarker shared = gameObject.AddComponent<SharedWaypointMarker>();
			shared.Initialise(m_model, m_size, m_rotationSpeed );
		}
	}
	
	void OnEnable()
	{
		// Enabling or disabling this marker always stops its movement.
		SetMoving( false );
	}
	
	void OnDisable()
	{
		SetMoving( false );
	}
	
	
	public void AddMarker( Vector3 targetPos ) 
	{
		m_targetPos = targetPos;
		SetMoving( true );
	}
	
	public void SetMoving( bool state )
	{
		if( SharedWaypointMarker.Instance() )
		{
			SharedWaypointMarker.Instance().SetMoving( this, state, m_targetPos );
		}
	}
}

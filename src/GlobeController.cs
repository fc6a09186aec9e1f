using UnityEngine;

/// <summary>
/// Drives the globe camera: it orbits the globe at a long/lat and a zoom, and is either dragged by
/// the player, spinning on its own, or gliding to a target the screens set.
/// </summary>
public class GlobeController : MonoBehaviour
{
	enum eMode
	{
		PLAYER_CONTROLLED = 0,
		AUTO_SPIN,
		TARGET,
		SPIN_TO_TARGET
	}

	private static GlobeController g_instance = null;
	public static GlobeController Instance() { return g_instance; }

	/// <summary>
	/// The orbiting camera; the first camera under this object when not set.
	/// </summary>
	public Camera m_camera = null;
	/// <summary>
	/// The long/lat grid drawn over the globe; the child named "Grid" when not set.
	/// </summary>
	public GameObject m_grid = null;

	/// <summary>
	/// Camera distance from the centre at zoom 1 and at zoom 0.
	/// </summary>
	public float m_nearDistance = 2600.0f;
	public float m_farDistance = 6000.0f;
	/// <summary>
	/// Degrees per second of the spin on the title and leaderboard screens.
	/// </summary>
	public float m_autoSpinSpeed = 10.0f;
	/// <summary>
	/// Degrees per pixel dragged, at zoom 0; closer in a drag turns the globe less.
	/// </summary>
	public float m_dragSpeed = 0.2f;
	/// <summary>
	/// How fast a spin left by the player dies away, as a share per second.
	/// </summary>
	public float m_spinDamping = 2.0f;
	public float m_maxLatitude = 80.0f;
	/// <summary>
	/// Share of the distance to the target zoom covered per second.
	/// </summary>
	public float m_zoomSpeed = 3.0f;

	private eMode m_mode = eMode.PLAYER_CONTROLLED;
	private float m_long = 0.0f;
	private float m_lat = 0.0f;
	private float m_zoomScale = 0.0f;
	private float m_targetZoomScale = 0.0f;

	private float m_targetLong = 0.0f;
	private float m_targetLat = 0.0f;
	private float m_targetSpeed = 1.0f;

	private float m_spinSpeed = 0.0f;
	private bool m_dragging = false;
	private Vector3 m_lastMousePosition = Vector3.zero;

	private const float AT_TARGET_ANGLE = 0.05f;

	void Awake()
	{
		g_instance = this;

		if( m_camera == null )
		{
			m_camera = gameObject.GetComponentInChildren<Camera>();
		}

		if( m_grid == null )
		{
			m_grid = GameObjectUtils.FindChildGameObject( transform, "Grid" );
		}
	}

	public float GetLong()
	{
		return m_long;
	}

	public float GetLat()
	{
		return m_lat;
	}

	public float GetZoomScale()
	{
		return m_zoomScale;
	}

	public void SetTargetZoomScale( float zoomScale )
	{
		m_targetZoomScale = Mathf.Clamp01( zoomScale );
	}

	/// <summary>
	/// Glides to the long/lat, covering the given share of the way each frame; 1 gets there at once.
	/// </summary>
	public void SetTarget( float longitude, float latitude, float speed )
	{
		m_targetLong = longitude;
		m_targetLat = Mathf.Clamp( latitude, -m_maxLatitude, m_maxLatitude );
		m_targetSpeed = Mathf.Clamp01( speed );
		m_spinSpeed = 0.0f;
		m_mode = eMode.TARGET;
	}

	public void SetTarget( Quaternion coords, float speed )
	{
		Vector2 longLat = Globe.DirectionToLongLat( coords * Vector3.forward );
		SetTarget( longLat.x, longLat.y, speed );
	}

	/// <summary>
	/// Spins over to a location, covering the given share of the way per second but never slower
	/// than the auto spin.
	/// </summary>
	public void AutoSpinToLocation( Quaternion coords, float speed )
	{
		SetTarget( coords, speed );
		m_mode = eMode.SPIN_TO_TARGET;
	}

	public void AutoSpin()
	{
		m_mode = eMode.AUTO_SPIN;
	}

	/// <summary>
	/// Hands the globe to the player, spinning at the given degrees per second until it dies away.
	/// </summary>
	public void PlayerSpin( float speed )
	{
		m_mode = eMode.PLAYER_CONTROLLED;
		m_spinSpeed = speed;
	}

	public void SetPlayerControlled()
	{
		m_mode = eMode.PLAYER_CONTROLLED;
		m_spinSpeed = 0.0f;
	}

	/// <summary>
	/// True once a target set on the controller has been reached, zoom included.
	/// </summary>
	public bool IsAtTarget()
	{
		return m_mode != eMode.TARGET && m_mode != eMode.SPIN_TO_TARGET && Mathf.Abs( m_zoomScale - m_targetZoomScale ) < 0.01f;
	}

	public void ShowGrid()
	{
		if( m_grid != null )
		{
			GameObjectUtils.SetActiveRecursively( m_grid, true );
		}
	}

	public void HideGrid()
	{
		if( m_grid != null )
		{
			GameObjectUtils.SetActiveRecursively( m_grid, false );
		}
	}

	/// <summary>
	/// Switches the globe's cameras, so the globe can sit hidden behind other screens.
	/// </summary>
	public void EnableRenderering( bool enable )
	{
		foreach( Camera globeCamera in gameObject.GetComponentsInChildren<Camera>( true ) )
		{
			globeCamera.enabled = enable;
		}
	}

	void Update()
	{
		float dt = Time.deltaTime;

		switch( m_mode )
		{
		case eMode.PLAYER_CONTROLLED:
			UpdatePlayerControl( dt );
			break;

		case eMode.AUTO_SPIN:
			m_long += m_autoSpinSpeed * dt;
			break;

		case eMode.TARGET:
			MoveToTarget( m_targetSpeed, 0.0f );
			break;

		case eMode.SPIN_TO_TARGET:
			MoveToTarget( Mathf.Clamp01( m_targetSpeed * dt ), m_autoSpinSpeed * dt );
			break;
		}

		m_long = Mathf.Repeat( m_long + 180.0f, 360.0f ) - 180.0f;
		m_lat = Mathf.Clamp( m_lat, -m_maxLatitude, m_maxLatitude );

		m_zoomScale = Mathf.Lerp( m_zoomScale, m_targetZoomScale, Mathf.Clamp01( m_zoomSpeed * dt ) );
		if( Mathf.Abs( m_zoomScale - m_targetZoomScale ) < 0.001f )
		{
			m_zoomScale = m_targetZoomScale;
		}

		PlaceCamera();
	}

	/// <summary>
	/// Closes the given share of the remaining angle, and at least the given step, then hands the
	/// globe back to the player on arrival.
	/// </summary>
	private void MoveToTarget( float share, float minStep )
	{
		float deltaLong = Mathf.DeltaAngle( m_long, m_targetLong );
		float deltaLat = m_targetLat - m_lat;

		m_long += Mathf.Sign( deltaLong ) * Mathf.Min( Mathf.Abs( deltaLong ), Mathf.Max( Mathf.Abs( deltaLong ) * share, minStep ) );
		m_lat += Mathf.Sign( deltaLat ) * Mathf.Min( Mathf.Abs( deltaLat ), Mathf.Max( Mathf.Abs( deltaLat ) * share, minStep ) );

		if( Mathf.Abs( Mathf.DeltaAngle( m_long, m_targetLong ) ) < AT_TARGET_ANGLE && Mathf.Abs( m_targetLat - m_lat ) < AT_TARGET_ANGLE )
		{
			m_long = m_targetLong;
			m_lat = m_targetLat;
			m_mode = eMode.PLAYER_CONTROLLED;
			m_spinSpeed = 0.0f;
		}
	}

	/// <summary>
	/// Dragging turns the globe under the finger; let go, it keeps the drag's spin, slowing down.
	/// </summary>
	private void UpdatePlayerControl( float dt )
	{
		if( Input.GetMouseButton( 0 ) )
		{
			Vector3 mousePosition = Input.mousePosition;
			if( m_dragging )
			{
				float degreesPerPixel = m_dragSpeed * Mathf.Lerp( 1.0f, 0.3f, m_zoomScale );
				Vector3 delta = mousePosition - m_lastMousePosition;
				m_long -= delta.x * degreesPerPixel;
				m_lat -= delta.y * degreesPerPixel;
				m_spinSpeed = ( dt > 0.0f ) ? -delta.x * degreesPerPixel / dt : 0.0f;
			}
			m_dragging = true;
			m_lastMousePosition = mousePosition;
		}
		else
		{
			m_dragging = false;
			m_long += m_spinSpeed * dt;
			m_spinSpeed *= Mathf.Clamp01( 1.0f - m_spinDamping * dt );
		}
	}

	private void PlaceCamera()
	{
		if( m_camera == null )
		{
			return;
		}

		Vector3 centre = ( Globe.Instance() != null ) ? Globe.Instance().transform.position : transform.position;
		Vector3 direction = Globe.LongLatToCoords( m_long, m_lat ) * Vector3.forward;
		float distance = Mathf.Lerp( m_farDistance, m_nearDistance, m_zoomScale );

		m_camera.transform.position = centre + direction * distance;
		m_camera.transform.rotation = Quaternion.LookRotation( -direction, Vector3.up );
	}
}

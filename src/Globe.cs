using UnityEngine;

/// <summary>
/// The globe itself: turns long/lat and coordinate rotations into positions on its surface and
/// places map objects there. A coordinate is the rotation that turns the globe's forward axis to
/// point at the place: long 0, lat 0 is straight ahead, positive long turns right and positive
/// lat up.
/// </summary>
public class Globe : MonoBehaviour
{
	private static Globe g_instance = null;
	public static Globe Instance() { return g_instance; }

	/// <summary>
	/// Radius of the surface, in the globe's own units.
	/// </summary>
	public float m_radius = 2000.0f;

	void Awake()
	{
		g_instance = this;
	}

	public static Quaternion LongLatToCoords( float longitude, float latitude )
	{
		return Quaternion.Euler( -latitude, longitude, 0.0f );
	}

	/// <summary>
	/// Long/lat, in degrees, of a direction from the globe's centre.
	/// </summary>
	public static Vector2 DirectionToLongLat( Vector3 direction )
	{
		float longitude = Mathf.Atan2( direction.x, direction.z ) * Mathf.Rad2Deg;
		float latitude = Mathf.Atan2( direction.y, Mathf.Sqrt( direction.x * direction.x + direction.z * direction.z ) ) * Mathf.Rad2Deg;
		return new Vector2( longitude, latitude );
	}

	public Quaternion GetCoordsQuat( float longitude, float latitude )
	{
		return LongLatToCoords( longitude, latitude );
	}

	public void GetLongLat( Quaternion coords, out float longitude, out float latitude )
	{
		Vector2 longLat = DirectionToLongLat( coords * Vector3.forward );
		longitude = longLat.x;
		latitude = longLat.y;
	}

	/// <summary>
	/// Long/lat of a point given relative to the globe's centre, such as a location's local
	/// position under the globe.
	/// </summary>
	public Vector2 GetLongLatFromLocal( Vector3 localPosition )
	{
		return DirectionToLongLat( localPosition );
	}

	/// <summary>
	/// World position of the surface point at the coordinate.
	/// </summary>
	public Vector3 GetPosition( Quaternion coords )
	{
		return transform.TransformPoint( coords * Vector3.forward * m_radius );
	}

	public void SetOnGlobe( Quaternion coords, Transform target )
	{
		SetOnGlobe( GetPosition( coords ), target );
	}

	public void SetOnGlobe( float longitude, float latitude, Transform target )
	{
		SetOnGlobe( LongLatToCoords( longitude, latitude ), target );
	}

	/// <summary>
	/// Puts the target at a world position and stands it up on the surface: its up axis points away
	/// from the centre and its forward axis north.
	/// </summary>
	public void SetOnGlobe( Vector3 position, Transform target )
	{
		target.position = position;

		Vector3 up = ( position - transform.position ).normalized;
		Vector3 north = transform.up - up * Vector3.Dot( up, transform.up );
		if( north.sqrMagnitude < 0.0001f )
		{
			// At a pole north is any way along the surface.
			north = transform.forward - up * Vector3.Dot( up, transform.forward );
		}

		target.rotation = Quaternion.LookRotation( north.normalized, up );
	}

	/// <summary>
	/// How squarely a point faces the camera across the globe's centre: 1 straight at it, 0 on the
	/// horizon, below 0 on the far side. Without a globe the centre is the origin.
	/// </summary>
	public static float GetFacing( Vector3 position, Camera camera )
	{
		Vector3 centre = ( g_instance != null ) ? g_instance.transform.position : Vector3.zero;
		Vector3 normal = ( position - centre ).normalized;
		Vector3 toCamera = ( camera.transform.position - centre ).normalized;
		return Vector3.Dot( normal, toCamera );
	}
}

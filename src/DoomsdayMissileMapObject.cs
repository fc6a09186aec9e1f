/*
 * Flies a missile over the globe from a start point to a target location, then shows a blast
 * object. Init fixes the start and target directions, the flight time and the arc height. Update
 * advances a 0-to-1 progress value along a spherical path. On arrival it nukes the location,
 * places and enables m_nuke, and records the hit time. Once m_effectTime seconds have passed, the
 * object is deactivated.
 */
using UnityEngine;

public class DoomsdayMissileMapObject : MonoBehaviour
{
	public GameObject m_nuke				= null;

	public float	  m_radialSpeed			= 60.0f;
	public float	  m_accendSpeed			= 10.0f;
	public float	  m_decendSpeed			= 10.0f;
	public float	  m_effectTime			= 3.0f;
	public float	  m_heightFactor		= 100.0f;
	public float	  m_minHeight			= 250.0f;
	public float	  m_maxHeight			= 1000.0f;

	private Vector3	  m_startPosition		= Vector3.zero;
	private Vector3   m_radialDirection		= Vector3.one;
	private Vector3	  m_startRadialDirection= Vector3.one;
	private Vector3	  m_targetRadialDirection= Vector3.one;
	private float	  m_groundHeight		= 0.0f;
	private float	  m_targetHeight		= 0.0f;
	private float	  m_timeToReachTargetRecip = 0.0f;
	private float	  m_t					= 0.0f;
	private float	  m_hitTime				= -1000.0f;

	private GlobeLocationData m_location = null;

	private void Awake()
	{
		GameObjectUtils.SetActiveRecursively(m_nuke, false);
	}

    public void Init (Vector3 startPosition, GlobeLocationData location)
    {
		m_location				= location;
		m_startPosition			= startPosition;
		transform.position		= m_startPosition;
        m_radialDirection		= startPosition.normalized;
		m_startRadialDirection	= m_radialDirection;
		m_targetRadialDirection = Globe.Instance().GetPosition(m_location.GetCoords()).normalized;
 		m_groundHeight			= Vector3.Dot(m_radialDirection, startPosition);

		float angle = Vector3.Angle(m_radialDirection, m_targetRadialDirection);
		// Flight time is the angle in degrees divided by the radial speed, with the speed floored
		// at 0.1 and the time floored at 3 seconds; e.g. 90 degrees at 60 gives 1.5, which is
		// raised to 3.
		float time = Mathf.Max(angle / Mathf.Max(m_radialSpeed, 0.1f), 3.0f);
		m_timeToReachTargetRecip = 1.0f / time;

		// With the defaults, a 3 second flight gives 300, which lies inside the 250 to 1000 range.
		m_targetHeight = Mathf.Clamp(time * m_heightFactor, m_minHeight, m_maxHeight);
    }

	public bool IsFinished()
	{
		// m_hitTime starts negative, so this stays false until Update records the hit.
		return (m_hitTime > 0.0f) && (Time.time > m_hitTime + m_effectTime);
	}

	void Update ()
	{
		if (m_hitTime > 0.0f)
		{
			if (IsFinished()) 
			{
				GameObjectUtils.SetActiveRecursively(gameObject, false);
			}
			return;
		}

		m_t = Mathf.MoveTowards(m_t, 1.0f, m_timeToReachTargetRecip * Time.deltaTime);
		m_radialDirection = Vector3.Slerp(m_startRadialDirection, m_targetRadialDirection, m_t);
		m_radialDirection.Normalize();

		// The blended height works out to 2 * H * t * (1 - t), so the path starts and ends at
		// ground height and peaks at half of m_targetHeight when m_t is 0.5.
		float upHeight = m_targetHeight * m_t;
		float downHeight = m_targetHeight * (1.0f - m_t);

		//lerp these heights using a linear function equal to m_t
		float height = Mathf.Lerp(upHeight, downHeight, m_t);
        transform.position = m_radialDirection * (m_groundHeight + height);

		if (m_t >= 1.0f)
		{
			m_location.Nuke();

			Globe.Instance().SetOnGlobe(m_location.GetCoords(), m_nuke.transform);
			GameObjectUtils.SetActiveRecursively(m_nuke, true);

			m_hitTime = Time.time;
		}
    }
}

/*
 * Slides its single child along the child's right axis to open while a door-opening collider stays
 * in its trigger. OnTriggerStay and ForceOpen only stamp the current time. Update starts opening
 * within half a second of that stamp and starts closing after five seconds without a new one. It
 * moves the child by lerping between the closed and open positions with m_t, playing a door sound
 * on each open or close.
 */
using UnityEngine;

class SlidingDoor : MonoBehaviour
{
    private enum eState
    {
        E_STATE_CLOSED = 0,
        E_STATE_OPENING,
        E_STATE_OPEN,
        E_STATE_CLOSING
    };

	const byte OPEN_DOOR_EVENT = 0;
	const byte CLOSE_DOOR_EVENT = 1;

	float m_openDistance = 2.0f;

	Vector3 m_closedPosition;
	Vector3 m_openPosition;
	/// <summary>
	/// Starts far in the past so the door begins closed.
	/// </summary>
	float m_timeLastEntered = -1000.0f;

	float m_t;
	eState m_state;

	void Awake()
	{
		if(transform.childCount != 1)
		{
			Debug.LogError("Sliding Door needs exactly one child");
		}
	
		Transform door = transform.GetChild(0);
		Mesh mesh = door.GetComponent<MeshFilter>().mesh;

		// The open distance is the child mesh's full width at world scale. For example, extents
		// 0.5 at scale 2 give 2 units.
		m_openDistance = mesh.bounds.extents.x*door.lossyScale.x*2.0f;
		m_closedPosition = door.position;
		m_openPosition = door.position+door.right*m_openDistance;
	}

	public void ForceOpen()
	{
		m_timeLastEntered = Time.time;
	}

	void Update()
	{
		// A closing door reopens from where it is, because m_t is kept.
		if(m_state == eState.E_STATE_CLOSED || m_state == eState.E_STATE_CLOSING)
		{
			if(Time.time-m_timeLastEntered < 0.5f)
			{
				m_state = eState.E_STATE_OPENING;
				AudioManager.Instance().OnDoorOpen(transform.position);
			}
		}
		else if(m_state == eState.E_STATE_OPEN)
		{
			if(Time.time-m_timeLastEntered > 5.0f)
			{
				m_state = eState.E_STATE_CLOSING;
				AudioManager.Instance().OnDoorClose(transform.position);
			}
		}

		if(m_state == eState.E_STATE_CLOSING)
		{
			// Closing runs at half the opening speed: 1 s to close against 0.5 s to open.
			m_t -= Time.deltaTime;
			if(m_t < 0)
			{
				m_t = 0.0f;
				m_state = eState.E_STATE_CLOSED;
			}
			transform.GetChild(0).position = Vector3.Lerp(m_closedPosition, m_openPosition, m_t);
		}
		else if(m_state == eState.E_STATE_OPENING)
		{
			m_t += 2.0f*Time.deltaTime;
			if(m_t > 1.0f)
			{
				m_t = 1.0f;
				m_state = eState.E_STATE_OPEN;
			}
			transform.GetChild(0).position = Vector3.Lerp(m_closedPosition, m_openPosition, m_t);
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(enabled == false)
		{
			return;
		}
		CanOpenDoors canOpenDoors = other.GetComponent<CanOpenDoors>();
		// Only an enabled CanOpenDoors component refreshes the timer. Other colliders in the
		// trigger are ignored.
		if(canOpenDoors != null && canOpenDoors.enabled)
		{
			m_timeLastEntered = Time.time;
		}
	}
}

/*
 * Moves its object from a stored start pose to a possibly moving target over a set time, for
 * InGameCamera. When the blend is done, it makes the camera follow the new target and disables
 * itself.
 */
using UnityEngine;

class InterpToNewTargetCamera : MonoBehaviour
{
	public GameObject m_newTarget = null;

	InGameCamera m_inGameCamera = null;

	Vector3 m_oldPosition;
	Quaternion m_oldRotation;
	Quaternion m_initialTargetRotation;

	float m_interpolation = 0;
	float m_speed = 1.0f;

	void Awake()
	{
		m_inGameCamera = InGameCamera.Instance();

		// Stays disabled until SetNewTarget, so Update never runs without a target.
		enabled = false;
	}

	public void SetNewTarget( GameObject oldTarget, GameObject newTarget, float time )
	{
		m_newTarget = newTarget;
		
		m_oldPosition = oldTarget.transform.position;
		m_oldRotation = oldTarget.transform.rotation;

		m_interpolation = 0;
		// Speed is blend progress per second. For example, a time of 0.5 gives a speed of 2, so
		// m_interpolation passes 1 after just over half a second.
		m_speed = 1.0f / time;

		m_initialTargetRotation = newTarget.transform.rotation;

		// Takes one step immediately, so the object starts from the old pose this frame (weight
		// sin(0) = 0).
		Update();

		enabled = true;
	}

	void Update()
	{
		ManualUpdate( Time.deltaTime );
	}

	public void ManualUpdate( float dt )
	{
		// An ease-out curve. For example, progress 0.5 gives a weight of sin(pi/4), about 0.707,
		// and progress 1 gives a weight of 1.
		float interp_points = Mathf.Sin( m_interpolation * Mathf.PI * 0.5f );

		transform.position = Vector3.Slerp( m_oldPosition, m_newTarget.transform.position, interp_points );

		Quaternion rot_cur_initial = Quaternion.Slerp( m_oldRotation, m_initialTargetRotation, interp_points );
		// Rotation blends in two stages. One runs from the start to the target's rotation at blend
		// start, and the other from that rotation to the target's current one. Blending between
		// them lets the target's turns during the blend come in gradually.
		Quaternion rot_initial_end = Quaternion.Slerp( m_initialTargetRotation, m_newTarget.transform.rotation, interp_points );

		transform.rotation = Quaternion.Slerp( rot_cur_initial, rot_initial_end, interp_points );

		m_interpolation += m_speed * dt;

		// The pose above used the value before the increment, which can be below 1. Handing
		// m_target to the camera makes its next LateUpdate snap to the new target.
		if( m_interpolation > 1.0f )
		{
			m_inGameCamera.m_target = m_newTarget;
			enabled = false;
		}
	}
}

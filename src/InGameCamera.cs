/*
 * A camera rig that copies a target object's position and rotation every LateUpdate. Init makes
 * the camera follow itself and finds the scene's InterpToNewTargetCamera. InterpToNewTarget hands
 * the current and new targets to that helper and follows the helper's object instead; the helper
 * writes the new target back into m_target when its blend ends. Init must run before the
 * interpolation methods, because they use the helper without a null check.
 */
using UnityEngine;

class InGameCamera : MonoBehaviour
{
	static InGameCamera g_instance = null;
	public static InGameCamera Instance() { return g_instance; }
	void Awake()
	{
		g_instance = this;
	}

	public GameObject m_target;
	
	InterpToNewTargetCamera m_interpToNewTarget;

	public void Init()
	{
		// While following itself, LateUpdate just copies the camera's own pose, until a real
		// target is set.
		m_target = this.gameObject;

		m_interpToNewTarget = FindObjectOfType( typeof( InterpToNewTargetCamera ) ) as InterpToNewTargetCamera;
	}

	public GameObject GetInterpTarget()
	{
		return m_interpToNewTarget.m_newTarget;
	}

	public void InterpToNewTarget( GameObject newTarget, float time )
	{
		m_interpToNewTarget.SetNewTarget( m_target, newTarget, time );
		// During a blend the helper's object is the target, and IsInterpolating tests exactly
		// that.
		m_target = m_interpToNewTarget.gameObject;
	}

	public void SetTarget( GameObject objectToFollow )
	{
		m_target = objectToFollow;
		// Snaps to the target at once instead of waiting for the next LateUpdate.
		transform.position = m_target.transform.position;
		transform.rotation = m_target.transform.rotation;
	}

	public GameObject GetTarget()
	{
		return m_target;
	}

	public bool IsInterpolating()
	{
		return m_interpToNewTarget != null && m_target == m_interpToNewTarget.gameObject;
	}

	public void EnableTint( float threshold )
	{
	}

	public void DisableTint()
	{
	}

	public void EnableMotionBlur()
	{
	}

	public void DisableMotionBlur()
	{
	}

	public void ManuallyUpdateInterpolation( float dt )
	{
		m_interpToNewTarget.ManualUpdate( dt );
	}

	/// <summary>
	/// Unity runs LateUpdate after every Update, so the target's movement for this frame is already
	/// applied.
	/// </summary>
	void LateUpdate()
	{
		if( m_target != null )
		{
			transform.position = m_target.transform.position;
			transform.rotation = m_target.transform.rotation;
		}
	}

	public Camera GetCamera()
	{
		return camera;
	}
}

using UnityEngine;

/// <summary>
/// Keeps a falling rigidbody (a grenade) above the horizontal plane at m_planeHeight: when it
/// reaches the plane moving down it bounces back up, losing speed each time.
/// </summary>
public class BounceOnYPlane : MonoBehaviour
{
	public float m_planeHeight = 0.0f;
	/// <summary>
	/// Fraction of the downward speed kept, upwards, by a bounce.
	/// </summary>
	public float m_bounciness = 0.5f;
	/// <summary>
	/// Fraction of the sideways speed kept by a bounce.
	/// </summary>
	public float m_friction = 0.8f;

	void FixedUpdate()
	{
		Rigidbody body = rigidbody;
		if (body == null || body.isKinematic)
		{
			return;
		}

		Vector3 position = transform.position;
		Vector3 velocity = body.velocity;
		if (position.y <= m_planeHeight && velocity.y < 0.0f)
		{
			position.y = m_planeHeight;
			transform.position = position;
			velocity.x *= m_friction;
			velocity.z *= m_friction;
			velocity.y = -velocity.y * m_bounciness;
			body.velocity = velocity;
		}
	}
}

using UnityEngine;

/// <summary>
/// Smooths a body that another machine moves. Each update says where the body was and how fast it
/// went at the sender's time; the body is carried on from there at that velocity to now, and the
/// error from where it is drawn is taken out over m_blendTime rather than at once.
/// </summary>
public class DeadReckoning : MonoBehaviour
{
	public float m_blendTime = 0.2f;

	Vector3 m_velocity = Vector3.zero;
	Vector3 m_error = Vector3.zero;
	bool m_hasUpdate = false;

	public void ApplyDeadReckoning(Vector3 remotePosition, Vector3 remoteVelocity, float remoteTime)
	{
		float age = Mathf.Max(0.0f, RemoteManager.m_serverTime - remoteTime);
		Vector3 predicted = remotePosition + remoteVelocity * age;

		m_error = predicted - transform.position;
		m_velocity = remoteVelocity;
		m_hasUpdate = true;
	}

	void Update()
	{
		if (!m_hasUpdate)
		{
			return;
		}

		float dt = Time.deltaTime;
		Vector3 correction = (m_blendTime > dt) ? m_error * (dt / m_blendTime) : m_error;
		m_error -= correction;
		transform.position += m_velocity * dt + correction;
	}
}

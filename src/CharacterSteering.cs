using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Walks or runs a character along a list of way points, turning to face where it goes. The owner
/// calls UpdateCharacter each frame; the last way point is the target, and the character stops
/// when it reaches it. The velocity is kept on the rigidbody so animation code can read it.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CharacterSteering : MonoBehaviour
{
	public float m_walkSpeed = 1.5f;
	public float m_runSpeed = 4.0f;
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float m_turnSpeed = 360.0f;
	/// <summary>
	/// A way point on the way this close, on the ground plane, counts as passed; the last one is
	/// walked to exactly.
	/// </summary>
	public float m_arriveDistance = 0.5f;

	const float ARRIVED_DISTANCE = 0.001f;

	List<Vector3> m_wayPoints = new List<Vector3>(16);
	bool m_running = false;
	float m_pauseTimer = 0.0f;

	void OnDisable()
	{
		if (rigidbody != null)
		{
			rigidbody.velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Drops the current path; the position becomes the only way point.
	/// </summary>
	public void SetTargetPosition(Vector3 position)
	{
		m_wayPoints.Clear();
		m_wayPoints.Add(position);
	}

	/// <summary>
	/// Moves the end of the path, keeping the way points before it; with no path it starts one.
	/// </summary>
	public void ChangeTargetPosition(Vector3 position)
	{
		if (m_wayPoints.Count == 0)
		{
			m_wayPoints.Add(position);
		}
		else
		{
			m_wayPoints[m_wayPoints.Count - 1] = position;
		}
	}

	public void AddWayPoints(List<Vector3> wayPoints)
	{
		m_wayPoints.AddRange(wayPoints);
	}

	public void ClearPath()
	{
		m_wayPoints.Clear();
	}

	public bool HasTarget()
	{
		return m_wayPoints.Count > 0;
	}

	/// <summary>
	/// The way points still to go, the next one first. The list is the steering's own.
	/// </summary>
	public List<Vector3> GetWayPointList()
	{
		return m_wayPoints;
	}

	/// <summary>
	/// Where the character is heading next; its own position when it has no path.
	/// </summary>
	public Vector3 GetNextWayPointPosition()
	{
		if (m_wayPoints.Count == 0)
		{
			return transform.position;
		}
		return m_wayPoints[0];
	}

	public void Walk()
	{
		m_running = false;
	}

	public void Run()
	{
		m_running = true;
	}

	/// <summary>
	/// Stands still for the given time; a longer pause already running is kept.
	/// </summary>
	public void PauseMovement(float time)
	{
		m_pauseTimer = Mathf.Max(m_pauseTimer, time);
	}

	public void UpdateCharacter(float deltaTime)
	{
		Vector3 velocity = Vector3.zero;

		if (m_pauseTimer > 0.0f)
		{
			m_pauseTimer -= deltaTime;
		}
		else
		{
			Vector3 position = transform.position;
			float speed = m_running ? m_runSpeed : m_walkSpeed;
			float stepLeft = speed * deltaTime;

			// A fast step may pass several close way points in one frame.
			while (m_wayPoints.Count > 0)
			{
				Vector3 toWayPoint = m_wayPoints[0] - position;
				toWayPoint.y = 0.0f;
				float distance = toWayPoint.magnitude;

				bool isLast = (m_wayPoints.Count == 1);
				if (distance <= (isLast ? ARRIVED_DISTANCE : m_arriveDistance))
				{
					m_wayPoints.RemoveAt(0);
					continue;
				}

				Vector3 direction = toWayPoint / distance;
				velocity = direction * speed;

				float step = Mathf.Min(stepLeft, distance);
				position += direction * step;
				stepLeft -= step;
				if (stepLeft <= 0.0f)
				{
					break;
				}
			}

			transform.position = position;
		}

		if (velocity.sqrMagnitude > 0.0f)
		{
			Quaternion facing = Quaternion.LookRotation(velocity);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, facing, m_turnSpeed * deltaTime);
		}

		rigidbody.velocity = velocity;
	}
}

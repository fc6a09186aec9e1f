using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes a character follow another object along the trail that object leaves, keeping a little
/// way behind it, or walk to a set position instead. Movement goes through the character's
/// CharacterSteering.
/// </summary>
[RequireComponent(typeof(CharacterSteering))]
public class CharacterFollowObject : MonoBehaviour
{
	/// <summary>
	/// The follower stops once it is this close to the followed object.
	/// </summary>
	public float m_followDistance = 2.0f;
	/// <summary>
	/// Past this distance from the followed object the follower runs to catch up.
	/// </summary>
	public float m_runDistance = 5.0f;
	/// <summary>
	/// A new trail point is dropped each time the followed object has moved this far.
	/// </summary>
	public float m_trailSpacing = 1.0f;

	CharacterSteering m_steering;
	Transform m_followObject;
	bool m_hasTargetPosition = false;
	Vector3 m_targetPosition = Vector3.zero;
	List<Vector3> m_trail = new List<Vector3>(32);
	static Ray g_ray = new Ray();

	void Awake()
	{
		m_steering = gameObject.GetComponent<CharacterSteering>();
	}

	/// <summary>
	/// Starts following the object along its trail from where it stands now. Any set position is
	/// dropped.
	/// </summary>
	public void Follow(Transform followObject)
	{
		m_followObject = followObject;
		m_hasTargetPosition = false;
		m_trail.Clear();
		if (followObject != null)
		{
			m_trail.Add(followObject.position);
		}
		m_steering.ClearPath();
	}

	public Transform GetFollowObject()
	{
		return m_followObject;
	}

	/// <summary>
	/// Leaves the trail and walks to the position, staying there. The followed object is kept, so
	/// the follower is still counted as with it.
	/// </summary>
	public void SetTargetPosition(Vector3 position)
	{
		m_hasTargetPosition = true;
		m_targetPosition = position;
		m_trail.Clear();
		m_steering.Run();
		m_steering.SetTargetPosition(position);
	}

	/// <summary>
	/// Drops trail points that can be cut: while the point after the next is in plain sight, the
	/// next one is not needed.
	/// </summary>
	public void OptimiseFollowPath()
	{
		Vector3 position = transform.position;
		while (m_trail.Count > 1 && IsLineClear(position, m_trail[1]))
		{
			m_trail.RemoveAt(0);
		}
	}

	bool IsLineClear(Vector3 from, Vector3 to)
	{
		Vector3 diff = to - from;
		diff.y = 0.0f;
		g_ray.origin = from + Vector3.up * 0.5f;
		g_ray.direction = diff;
		float distance = Vector3.Dot(g_ray.direction, diff);
		return !Physics.SphereCast(g_ray, 0.3f, distance, (int)LayerManager.m_solidWorldLayers);
	}

	void Update()
	{
		if (!m_hasTargetPosition && m_followObject != null)
		{
			Vector3 followPosition = m_followObject.position;
			if ((followPosition - m_trail[m_trail.Count - 1]).sqrMagnitude > m_trailSpacing * m_trailSpacing)
			{
				m_trail.Add(followPosition);
			}

			Vector3 toFollow = followPosition - transform.position;
			toFollow.y = 0.0f;
			float distance = toFollow.magnitude;

			if (distance <= m_followDistance)
			{
				m_steering.ClearPath();
				// Trail points already passed by standing here are no longer needed.
				m_trail.RemoveRange(0, m_trail.Count - 1);
			}
			else
			{
				// Trail points within reach of where the follower stands are passed.
				while (m_trail.Count > 1 && (m_trail[0] - transform.position).sqrMagnitude < m_trailSpacing * m_trailSpacing)
				{
					m_trail.RemoveAt(0);
				}

				m_steering.ClearPath();
				m_steering.AddWayPoints(m_trail);
				// The last leg ends short of the followed object.
				m_steering.ChangeTargetPosition(followPosition - toFollow / distance * m_followDistance * 0.5f);

				if (distance > m_runDistance)
				{
					m_steering.Run();
				}
				else
				{
					m_steering.Walk();
				}
			}
		}

		m_steering.UpdateCharacter(Time.deltaTime);
	}
}

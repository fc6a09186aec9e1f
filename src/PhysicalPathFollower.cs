using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves a body along a list of path nodes at m_speed while following is on, dropping each node as
/// it is reached. The velocity is kept on the rigidbody for those that read it.
/// </summary>
public class PhysicalPathFollower : MonoBehaviour
{
	public float m_speed = 3.0f;
	public float m_arriveDistance = 0.25f;

	List<Vector3> m_nodes = new List<Vector3>(32);
	bool m_following = false;

	void OnDisable()
	{
		if (rigidbody != null)
		{
			rigidbody.velocity = Vector3.zero;
		}
	}

	public void AddPathNode(Vector3 node)
	{
		m_nodes.Add(node);
	}

	public void Clear()
	{
		m_nodes.Clear();
	}

	/// <summary>
	/// Moving along the nodes is switched on or held.
	/// </summary>
	public void FollowPath(bool follow)
	{
		m_following = follow;
	}

	public int GetNumPathNodes()
	{
		return m_nodes.Count;
	}

	public Vector3 GetLastPathPoint()
	{
		return m_nodes[m_nodes.Count - 1];
	}

	/// <summary>
	/// The follower's own list: nodes added to it are followed.
	/// </summary>
	public List<Vector3> GetNodesList()
	{
		return m_nodes;
	}

	void Update()
	{
		Vector3 velocity = Vector3.zero;

		if (m_following)
		{
			float stepLeft = m_speed * Time.deltaTime;
			Vector3 position = transform.position;
			while (m_nodes.Count > 0 && stepLeft > 0.0f)
			{
				Vector3 toNode = m_nodes[0] - position;
				toNode.y = 0.0f;
				float distance = toNode.magnitude;
				if (distance <= m_arriveDistance)
				{
					m_nodes.RemoveAt(0);
					continue;
				}

				Vector3 direction = toNode / distance;
				velocity = direction * m_speed;
				float step = Mathf.Min(stepLeft, distance);
				position += direction * step;
				stepLeft -= step;
			}
			transform.position = position;
		}

		if (rigidbody != null)
		{
			rigidbody.velocity = velocity;
		}
	}
}

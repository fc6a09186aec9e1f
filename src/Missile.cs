using UnityEngine;

/// <summary>
/// A missile from the missile drone. It picks the nearest living enemy in range when launched and
/// flies at it; on reaching it, or at the end of its range, its explosion (a DeadlyExplosion child
/// kept inactive until then) goes off and the missile is gone.
/// </summary>
public class Missile : MonoBehaviour
{
	public float m_speed = 15.0f;
	public float m_range = 30.0f;
	/// <summary>
	/// Reaching this close to the target counts as a hit.
	/// </summary>
	public float m_hitRadius = 0.75f;

	Transform m_target;
	GameObject m_explosion;
	float m_distanceFlown = 0.0f;
	bool m_exploded = false;

	void Awake()
	{
		DeadlyExplosion explosion = GameObjectUtils.GetComponentInChildrenInactive<DeadlyExplosion>(transform);
		if (explosion != null)
		{
			m_explosion = explosion.gameObject;
			m_explosion.SetActive(false);
		}
	}

	void Start()
	{
		float bestDistanceSq = m_range * m_range;
		foreach (CanBeShotByPlayer candidate in FindObjectsOfType(typeof(CanBeShotByPlayer)))
		{
			if (!candidate.gameObject.activeInHierarchy || candidate.IsDead())
			{
				continue;
			}

			float distanceSq = (candidate.transform.position - transform.position).sqrMagnitude;
			if (distanceSq < bestDistanceSq)
			{
				m_target = candidate.transform;
				bestDistanceSq = distanceSq;
			}
		}
	}

	void Update()
	{
		if (m_exploded)
		{
			return;
		}

		Vector3 direction = transform.forward;
		if (m_target != null && m_target.gameObject.activeInHierarchy)
		{
			Vector3 toTarget = m_target.position - transform.position;
			if (toTarget.magnitude <= Mathf.Max(m_hitRadius, m_speed * Time.deltaTime))
			{
				transform.position = m_target.position;
				Explode();
				return;
			}
			direction = toTarget.normalized;
			transform.rotation = Quaternion.LookRotation(direction);
		}

		float step = m_speed * Time.deltaTime;
		transform.position += direction * step;
		m_distanceFlown += step;
		if (m_distanceFlown >= m_range)
		{
			Explode();
		}
	}

	/// <summary>
	/// The explosion stays behind, in the world, while the missile itself goes.
	/// </summary>
	void Explode()
	{
		m_exploded = true;
		if (m_explosion != null)
		{
			m_explosion.SetActive(true);
		}
		GameObjectUtils.ToggleRendering(transform, false);
		if (m_explosion != null)
		{
			GameObjectUtils.ToggleRendering(m_explosion.transform, true);
		}
	}
}

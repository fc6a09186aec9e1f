using UnityEngine;

/// <summary>
/// A soldier holding a post in a reinforcement mission. It stays where it was put and fights: it
/// turns toward the nearest living enemy in range and sight and shoots it every
/// m_timeBetweenShots. When killed it plays its death.
/// </summary>
public class ReinforcementSoldier : MonoBehaviour
{
	public float m_attackRange = 15.0f;
	public float m_damage = 0.1f;
	public float m_timeBetweenShots = 0.3f;
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float m_turnSpeed = 360.0f;
	public string m_deathAnimation = "death";

	const float TIME_BETWEEN_TARGET_SEARCHES = 0.5f;

	Health m_health;
	Muzzle m_muzzle;
	CanBeShotByPlayer m_target;
	float m_searchTimer = 0.0f;
	float m_shotTimer = 0.0f;
	static Ray g_ray = new Ray();

	void Awake()
	{
		m_health = gameObject.GetComponent<Health>();
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
	}

	/// <summary>
	/// The enemy being fought, or null.
	/// </summary>
	public GameObject GetTarget()
	{
		if (m_target == null || m_target.IsDead() || !m_target.gameObject.activeInHierarchy)
		{
			return null;
		}
		return m_target.gameObject;
	}

	void Update()
	{
		if (m_health != null && m_health.IsDead())
		{
			return;
		}

		m_searchTimer -= Time.deltaTime;
		if (m_searchTimer < 0.0f)
		{
			m_searchTimer = TIME_BETWEEN_TARGET_SEARCHES;
			m_target = FindTarget();
		}

		m_shotTimer -= Time.deltaTime;
		if (GetTarget() == null)
		{
			return;
		}

		Vector3 toTarget = m_target.transform.position - transform.position;
		toTarget.y = 0.0f;
		if (toTarget.sqrMagnitude > 0.0f)
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget), m_turnSpeed * Time.deltaTime);
		}

		if (m_shotTimer < 0.0f)
		{
			m_shotTimer = m_timeBetweenShots;
			if (m_muzzle != null)
			{
				m_muzzle.PlayAnimation();
			}
			m_target.Damage(gameObject, m_damage, false);
		}
	}

	CanBeShotByPlayer FindTarget()
	{
		CanBeShotByPlayer best = null;
		float bestDistanceSq = m_attackRange * m_attackRange;
		Vector3 position = transform.position;

		foreach (CanBeShotByPlayer candidate in FindObjectsOfType(typeof(CanBeShotByPlayer)))
		{
			if (!candidate.gameObject.activeInHierarchy || candidate.IsDead())
			{
				continue;
			}

			Vector3 toCandidate = candidate.transform.position - position;
			float distanceSq = toCandidate.sqrMagnitude;
			if (distanceSq >= bestDistanceSq)
			{
				continue;
			}

			g_ray.origin = position + Vector3.up;
			g_ray.direction = toCandidate;
			if (distanceSq > 0.0f && Physics.Raycast(g_ray, Mathf.Sqrt(distanceSq), (int)LayerManager.m_solidWorldLayers))
			{
				continue;
			}

			best = candidate;
			bestDistanceSq = distanceSq;
		}
		return best;
	}

	void OnKilled(bool causedByPlayer)
	{
		m_target = null;
		Animation animation = gameObject.GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.gameObject.SendMessage("OnStartDeathSequence", m_deathAnimation, SendMessageOptions.DontRequireReceiver);
		}
	}
}

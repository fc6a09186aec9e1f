using UnityEngine;

/// <summary>
/// A gun turret on the squad's side. While enabled it turns toward the nearest living enemy in
/// range and sight and, once lined up, fires at it every m_recoilTime.
/// </summary>
public class SentryGun : MonoBehaviour
{
	public float m_range = 20.0f;
	public float m_damage = 0.1f;
	public float m_recoilTime = 0.15f;
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float m_turnSpeed = 90.0f;

	const float TIME_BETWEEN_TARGET_SEARCHES = 0.5f;

	Muzzle m_muzzle;
	CanBeShotByPlayer m_target;
	float m_searchTimer = 0.0f;
	float m_recoil = 0.0f;
	static Ray g_ray = new Ray();

	void Awake()
	{
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
	}

	void Update()
	{
		m_searchTimer -= Time.deltaTime;
		if (m_searchTimer < 0.0f)
		{
			m_searchTimer = TIME_BETWEEN_TARGET_SEARCHES;
			m_target = FindTarget();
		}

		m_recoil -= Time.deltaTime;

		if (m_target == null || m_target.IsDead() || !m_target.gameObject.activeInHierarchy)
		{
			return;
		}

		Vector3 toTarget = m_target.transform.position - transform.position;
		toTarget.y = 0.0f;
		if (toTarget.sqrMagnitude <= 0.0f)
		{
			return;
		}

		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget), m_turnSpeed * Time.deltaTime);

		// Fires only when pointing within about 18 degrees of the target.
		if (m_recoil < 0.0f && Vector3.Dot(transform.forward, toTarget.normalized) > 0.95f)
		{
			m_recoil = m_recoilTime;
			if (m_muzzle != null)
			{
				m_muzzle.PlayAnimation();
			}
			m_target.Damage(gameObject, m_damage, true);
		}
	}

	CanBeShotByPlayer FindTarget()
	{
		CanBeShotByPlayer best = null;
		float bestDistanceSq = m_range * m_range;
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

			g_ray.origin = position;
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
}

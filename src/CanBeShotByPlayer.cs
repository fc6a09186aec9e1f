using UnityEngine;

/// <summary>
/// Marks what the player's guns may hit. A hit goes to the Health on this object or on a parent,
/// scaled by m_damageScale, so a body part such as a head can take more than the body.
/// </summary>
public class CanBeShotByPlayer : MonoBehaviour
{
	public float m_damageScale = 1.0f;

	/// <summary>
	/// Player guns do not spray their shots around this target.
	/// </summary>
	public bool m_alwaysAccurate = false;

	Health m_health;

	/// <summary>
	/// Looked up on first use, so it does not matter which component an object was given first.
	/// </summary>
	Health GetHealth()
	{
		if (m_health == null)
		{
			m_health = GameObjectUtils.FindComponentInParents(transform, typeof(Health)) as Health;
		}
		return m_health;
	}

	/// <summary>
	/// Returns the damage dealt, which is 0 once the target is dead.
	/// </summary>
	public float Damage(GameObject attacker, float damage, bool causedByPlayer)
	{
		return GetHealth().Damage(attacker, damage * m_damageScale, causedByPlayer);
	}

	/// <summary>
	/// A disabled Health counts as dead too.
	/// </summary>
	public bool IsDead()
	{
		Health health = GetHealth();
		return health.IsDead() || !health.enabled;
	}

	static Ray g_ray = new Ray();

	/// <summary>
	/// The nearest living target within range of the position and in sight of it: a line from
	/// eyeHeight above the position to the target that no solid world blocks.
	/// </summary>
	public static CanBeShotByPlayer FindNearestInSight(Vector3 position, float range, float eyeHeight)
	{
		CanBeShotByPlayer best = null;
		float bestDistanceSq = range * range;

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

			g_ray.origin = position + Vector3.up * eyeHeight;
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

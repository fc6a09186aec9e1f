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
}

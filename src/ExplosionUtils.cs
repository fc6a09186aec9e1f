using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blast damage. Everything on the explosion layers within the radius that can be damaged by
/// explosions (CanBeDamagedByExplosion) and is not shielded by world geometry takes the damage,
/// scaled by its own factor for player or enemy blasts, and is pushed away from the centre.
/// </summary>
public static class ExplosionUtils
{
	/// <summary>
	/// Stands in as the attacker of blast damage, placed at the blast, so hurt handlers react to
	/// where it came from.
	/// </summary>
	private static GameObject g_blastSource = null;

	/// <summary>
	/// Returns how many targets the blast killed.
	/// </summary>
	public static int CreateExplosion(Vector3 position, float radius, float damage, float knockBackImpulse, bool causedByPlayer)
	{
		if (g_blastSource == null)
		{
			g_blastSource = new GameObject("ExplosionSource");
		}
		g_blastSource.transform.position = position;

		int numKilled = 0;
		List<Health> hit = new List<Health>();
		Collider[] colliders = Physics.OverlapSphere(position, radius, (int)LayerManager.m_explosionEffectedLayers);
		foreach (Collider collider in colliders)
		{
			CanBeDamagedByExplosion target = GameObjectUtils.FindComponentInParents(collider.transform, typeof(CanBeDamagedByExplosion)) as CanBeDamagedByExplosion;
			if (target == null || !target.enabled)
			{
				continue;
			}
			Health health = GameObjectUtils.FindComponentInParents(target.transform, typeof(Health)) as Health;
			if (health == null || health.IsDead() || hit.Contains(health))
			{
				continue;
			}

			Vector3 toTarget = collider.transform.position - position;
			float distance = toTarget.magnitude;
			Vector3 direction = (distance > 0.0f) ? toTarget / distance : Vector3.up;
			RaycastHit blocker;
			if (distance > 0.0f && Physics.Raycast(position, direction, out blocker, distance, (int)LayerManager.m_explosionWorldLayers))
			{
				continue;
			}

			hit.Add(health);
			float scale = causedByPlayer ? target.m_damagedByPlayerScale : target.m_damagedByEnemyScale;
			health.Damage(g_blastSource, damage * scale, causedByPlayer);
			if (health.IsDead())
			{
				++numKilled;
			}

			Rigidbody body = health.rigidbody;
			if (body != null && !body.isKinematic)
			{
				body.velocity += direction * knockBackImpulse;
			}
		}
		return numKilled;
	}
}

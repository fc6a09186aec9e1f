using UnityEngine;

/// <summary>
/// A soldier's close combat: an enemy within reach is struck every so often for m_damage, the
/// soldier's target first if it is within reach. While striking the soldier's PlayerState says so,
/// which keeps its gun from shooting.
/// </summary>
public class LocalPlayerMelee : MonoBehaviour
{
	public float m_damage = 0.3f;
	public float m_range = 1.5f;
	public float m_timeBetweenStrikes = 0.75f;
	/// <summary>
	/// How long a strike lasts.
	/// </summary>
	public float m_strikeTime = 0.4f;

	PlayerState m_state;
	Health m_health;
	GameObject m_owner;
	float m_strikeTimer = 0.0f;
	float m_strikingTimer = 0.0f;

	void Start()
	{
		m_state = GameObjectUtils.FindComponentInParents(transform, typeof(PlayerState)) as PlayerState;
		m_owner = m_state.gameObject;
		m_health = m_owner.GetComponent<Health>();
	}

	void OnDisable()
	{
		if (m_state != null)
		{
			m_state.m_isActuallyPerformingMelee = false;
		}
	}

	void Update()
	{
		m_strikeTimer -= Time.deltaTime;
		m_strikingTimer -= Time.deltaTime;
		m_state.m_isActuallyPerformingMelee = m_strikingTimer > 0.0f;

		if (m_strikeTimer > 0.0f || (m_health != null && m_health.IsDead()))
		{
			return;
		}

		CanBeShotByPlayer target = FindTargetInReach();
		if (target == null)
		{
			// Looked for again a little later rather than every frame.
			m_strikeTimer = 0.2f;
			return;
		}

		Vector3 direction = target.transform.position - m_owner.transform.position;
		direction.y = 0.0f;
		m_state.m_actualMeleeDirection = direction.normalized;
		m_state.m_isActuallyPerformingMelee = true;
		m_strikingTimer = m_strikeTime;
		m_strikeTimer = m_timeBetweenStrikes;

		float damageDone = target.Damage(m_owner, m_damage, true);
		m_owner.SendMessage("OnCausedEnemyDamage", damageDone, SendMessageOptions.DontRequireReceiver);
	}

	CanBeShotByPlayer FindTargetInReach()
	{
		Vector3 position = m_owner.transform.position;
		float reachSq = m_range * m_range;

		if (m_state.HasTarget())
		{
			CanBeShotByPlayer current = m_state.m_target.GetComponent<CanBeShotByPlayer>();
			if (current != null && !current.IsDead() && (current.transform.position - position).sqrMagnitude <= reachSq)
			{
				return current;
			}
		}

		CanBeShotByPlayer best = null;
		foreach (CanBeShotByPlayer candidate in FindObjectsOfType(typeof(CanBeShotByPlayer)))
		{
			if (!candidate.gameObject.activeInHierarchy || candidate.IsDead())
			{
				continue;
			}

			float distanceSq = (candidate.transform.position - position).sqrMagnitude;
			if (distanceSq <= reachSq)
			{
				best = candidate;
				reachSq = distanceSq;
			}
		}
		return best;
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A soldier being escorted. The mode makes one the leader, walking the route, and has the rest
/// follow in a chain; it also sets each one's state from what the squad is doing. Escortees pick
/// the nearest enemy in range as their target whatever their state, but only shoot at it while
/// fighting. A leader at the end of its route asks to leave the world (CanPerformAction).
/// </summary>
[RequireComponent(typeof(CharacterFollowObject))]
public class Escortee : MonoBehaviour
{
	public enum eState
	{
		IDLE,
		MOVING_ON,
		FIGHTING_WALKING,
		FIGHTING_STILL,
	}

	public float m_attackRange = 12.0f;
	public float m_damage = 0.1f;
	public float m_timeBetweenShots = 0.3f;
	public string m_deathAnimation = "death";

	const float TIME_BETWEEN_TARGET_SEARCHES = 0.5f;

	CharacterFollowObject m_follow;
	CharacterSteering m_steering;
	Health m_health;
	CanPerformAction m_action;
	Muzzle m_muzzle;
	eState m_state = eState.IDLE;
	bool m_isLeader = false;
	CanBeShotByPlayer m_target;
	float m_searchTimer = 0.0f;
	float m_shotTimer = 0.0f;
	static Ray g_ray = new Ray();

	void Awake()
	{
		m_follow = gameObject.GetComponent<CharacterFollowObject>();
		m_steering = gameObject.GetComponent<CharacterSteering>();
		m_health = gameObject.GetComponent<Health>();
		m_action = gameObject.GetComponent<CanPerformAction>();
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
	}

	/// <summary>
	/// Walks the route, a copy of the given way points.
	/// </summary>
	public void Lead(List<Vector3> path)
	{
		m_isLeader = true;
		m_follow.Follow(null);
		m_steering.AddWayPoints(new List<Vector3>(path));
	}

	/// <summary>
	/// Walks to the position, which ends the route.
	/// </summary>
	public void Lead(Vector3 position)
	{
		m_isLeader = true;
		m_follow.Follow(null);
		m_steering.SetTargetPosition(position);
	}

	public void Follow(Transform followObject)
	{
		m_isLeader = false;
		m_follow.Follow(followObject);
	}

	public void SetState(eState state)
	{
		m_state = state;
		ApplyStateToMovement();
	}

	/// <summary>
	/// What it would do left to itself: stand and fight an enemy it has, or move on.
	/// </summary>
	public eState GetDesiredState()
	{
		return (GetTarget() != null) ? eState.FIGHTING_STILL : eState.MOVING_ON;
	}

	/// <summary>
	/// The enemy it has picked, or null.
	/// </summary>
	public GameObject GetTarget()
	{
		if (m_target == null || m_target.IsDead() || !m_target.gameObject.activeInHierarchy)
		{
			return null;
		}
		return m_target.gameObject;
	}

	public void OptimiseFollowPath()
	{
		m_follow.OptimiseFollowPath();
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

		bool fighting = (m_state == eState.FIGHTING_STILL || m_state == eState.FIGHTING_WALKING);
		bool standing = (m_state == eState.IDLE || m_state == eState.FIGHTING_STILL);
		ApplyStateToMovement();

		m_shotTimer -= Time.deltaTime;
		if (fighting && GetTarget() != null)
		{
			Vector3 toTarget = m_target.transform.position - transform.position;
			toTarget.y = 0.0f;
			if (standing && toTarget.sqrMagnitude > 0.0f)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget), m_steering.m_turnSpeed * Time.deltaTime);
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

		if (m_isLeader && m_action != null && !m_steering.HasTarget())
		{
			m_action.m_wantingAction = true;
		}
	}

	/// <summary>
	/// Standing states hold the steering for just over a frame at a time, so movement resumes on the
	/// first frame of another state.
	/// </summary>
	void ApplyStateToMovement()
	{
		if (m_state == eState.IDLE || m_state == eState.FIGHTING_STILL)
		{
			m_steering.PauseMovement(Time.deltaTime * 1.5f);
		}
		else if (m_state == eState.MOVING_ON)
		{
			m_steering.Run();
		}
		else
		{
			m_steering.Walk();
		}
	}

	/// <summary>
	/// The nearest living enemy within range and in sight.
	/// </summary>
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

	/// <summary>
	/// The dead stop moving but keep their route, which a new leader takes over.
	/// </summary>
	void OnKilled(bool causedByPlayer)
	{
		m_follow.enabled = false;
		rigidbody.velocity = Vector3.zero;

		Animation animation = gameObject.GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.gameObject.SendMessage("OnStartDeathSequence", m_deathAnimation, SendMessageOptions.DontRequireReceiver);
		}
	}
}

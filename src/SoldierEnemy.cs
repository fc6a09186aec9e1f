using UnityEngine;
using System.Collections;

/// <summary>
/// An enemy soldier. It patrols around where it was posted (at first where it started), attacks
/// what its sight finds, and can be sent to a point, where it is then posted, or to look for
/// enemies at a place. Its gun (AIAutomaticGun) fires at
/// GetObjectToAttack and sets the attack range; the soldier closes in until the target is inside
/// that range. When killed it plays its death and then leaves the world.
/// </summary>
[RequireComponent(typeof(CharacterSteering))]
public class SoldierEnemy : MonoBehaviour
{
	public float m_patrolRadius = 8.0f;
	/// <summary>
	/// Seconds it waits on reaching a point before patrolling round it.
	/// </summary>
	public float m_waitAtPoint = 2.0f;
	public string m_deathAnimation = "death";
	/// <summary>
	/// Seconds the body stays after the death animation.
	/// </summary>
	public float m_bodyTime = 2.0f;

	const float TIME_BETWEEN_SIGHT_CHECKS = 0.25f;

	enum eMoveState
	{
		PATROLLING,
		MOVING_TO_POINT,
		LOOKING_FOR_ENEMY,
	}

	CharacterSteering m_steering;
	EnemySight m_sight;
	Health m_health;
	CanBeAttackedByEnemy m_objectToAttack;
	eMoveState m_moveState = eMoveState.PATROLLING;
	Vector3 m_post;
	float m_attackRange = 20.0f;
	float m_sightTimer = 0.0f;
	bool m_forcePatrol = false;

	void Awake()
	{
		m_steering = gameObject.GetComponent<CharacterSteering>();
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_health = gameObject.GetComponent<Health>();
	}

	void Start()
	{
		m_post = transform.position;
	}

	/// <summary>
	/// The gun sets this to how far its bullets go.
	/// </summary>
	public void SetAttackRange(float range)
	{
		m_attackRange = range;
	}

	/// <summary>
	/// The target to shoot, or null; nothing while made to patrol.
	/// </summary>
	public CanBeAttackedByEnemy GetObjectToAttack()
	{
		if (m_forcePatrol || m_objectToAttack == null || m_objectToAttack.IsDead() || !m_objectToAttack.gameObject.activeInHierarchy)
		{
			return null;
		}
		return m_objectToAttack;
	}

	public bool IsAttacking()
	{
		return GetObjectToAttack() != null;
	}

	/// <summary>
	/// For this frame the soldier ignores enemies and patrols.
	/// </summary>
	public void ForcePatrole()
	{
		m_forcePatrol = true;
		if (m_moveState != eMoveState.PATROLLING)
		{
			m_moveState = eMoveState.PATROLLING;
			m_steering.ClearPath();
		}
	}

	/// <summary>
	/// Runs to the point, shooting at anything in sight on the way.
	/// </summary>
	public void GetToPoint(Vector3 point)
	{
		SetMoveTarget(eMoveState.MOVING_TO_POINT, point);
	}

	/// <summary>
	/// Runs to where an enemy is thought to be; once one is in sight it attacks.
	/// </summary>
	public void LookForEnemy(Vector3 position)
	{
		SetMoveTarget(eMoveState.LOOKING_FOR_ENEMY, position);
	}

	void SetMoveTarget(eMoveState state, Vector3 position)
	{
		m_moveState = state;
		m_post = position;
		m_steering.Run();
		if (m_steering.HasTarget())
		{
			m_steering.ChangeTargetPosition(position);
		}
		else
		{
			m_steering.SetTargetPosition(position);
		}
	}

	void Update()
	{
		if (m_health != null && m_health.IsDead())
		{
			return;
		}

		m_sightTimer -= Time.deltaTime;
		if (m_sightTimer < 0.0f && !m_forcePatrol && m_sight != null)
		{
			m_sightTimer = TIME_BETWEEN_SIGHT_CHECKS;
			m_objectToAttack = m_sight.GetClosestAttackableInSight(m_objectToAttack != null);
		}

		CanBeAttackedByEnemy target = GetObjectToAttack();
		if (target != null && m_moveState != eMoveState.MOVING_TO_POINT)
		{
			Vector3 toTarget = target.transform.position - transform.position;
			toTarget.y = 0.0f;
			if (toTarget.sqrMagnitude > m_attackRange * m_attackRange * 0.64f)
			{
				// Closes in until well inside the gun's range.
				m_steering.Run();
				m_steering.ChangeTargetPosition(target.transform.position);
			}
			else
			{
				m_steering.ClearPath();
				if (toTarget.sqrMagnitude > 0.0f)
				{
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget), m_steering.m_turnSpeed * Time.deltaTime);
				}
			}
		}
		else if (!m_steering.HasTarget())
		{
			// Arrived, or nothing to do: patrol around the post, after a wait when just arrived.
			if (m_moveState != eMoveState.PATROLLING)
			{
				m_moveState = eMoveState.PATROLLING;
				m_steering.PauseMovement(m_waitAtPoint);
			}
			m_steering.Walk();
			Vector3 offset = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward * Random.Range(0.0f, m_patrolRadius);
			m_steering.SetTargetPosition(m_post + offset);
		}

		m_steering.UpdateCharacter(Time.deltaTime);
	}

	void LateUpdate()
	{
		m_forcePatrol = false;
	}

	void OnKilled(bool causedByPlayer)
	{
		m_objectToAttack = null;
		m_steering.ClearPath();
		rigidbody.velocity = Vector3.zero;
		StartCoroutine(DeathSequence());
	}

	IEnumerator DeathSequence()
	{
		Animation animation = gameObject.GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.gameObject.SendMessage("OnStartDeathSequence", m_deathAnimation, SendMessageOptions.DontRequireReceiver);
			while (animation.isPlaying)
			{
				yield return 0;
			}
		}

		yield return new WaitForSeconds(m_bodyTime);
		gameObject.SetActive(false);
	}
}

/*
 * Runs a charging enemy. While idle, the round-robin callback waits out a cooldown, asks
 * EnemySight for a target, snapshots its position, snaps rotation toward it and starts charging.
 * The per-frame callback accelerates along that fixed direction and ends the charge once the bull
 * is m_overshoot past the snapshot or 4 s have passed, then resets the cooldown. Collisions deal
 * damage once per charge to the chosen target, and hitting a body without a rigidbody stops the
 * charge. Death is handled by a DeathBehaviour added in Awake; OnKilled starts it and unregisters
 * both callbacks.
 */
using UnityEngine;

public class BullEnemy : MonoBehaviour 
{
	enum eState
	{
		IDLE,
		CHARGING,
	}

	enum eAnimState
	{
		IDLE,
		CHARGING
	}

	eState 					m_state;
	EnemySight				m_sight;

	CanBeAttackedByEnemy	m_objectToAttack;
	DeathBehaviour			m_deathBehaviour;
	
	public float			m_attackSpeed = 10.0f, m_overshoot = 10.0f, m_damagePerHit = 1.0f, m_timeBetweenCharges = 3.0f;

	float					m_timeForNextCharge;
	bool					m_hitEnemyOnThisCharge;
	Vector3					m_targetPosition = Vector3.zero;
	Vector3					m_targetDirection = Vector3.forward;

	public Rigidbody m_rigidBody;

	public string[] m_deathAnimations = new string[]{"die forward", "die backwards"};
	
	eAnimState m_animState;
	Animation m_animation;

	public string m_idle1 = "Idle 1 (no gun)";
	public string m_idle2 = "Idle 2 (no gun)";
	public string m_run = "Run (no gun)";

	float m_timeCharging;

	void Awake()
	{	
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_rigidBody = rigidbody;

		m_animation = gameObject.GetComponentInChildren<Animation>();

		
		// m_animState is set to CHARGING first so the equality check in SwitchAnimation does not
		// skip the switch to IDLE, and an idle clip actually starts.
		m_animState = eAnimState.CHARGING;
		SwitchAnimation(eAnimState.IDLE);

		// Death
		m_deathBehaviour = m_animation.gameObject.AddComponent<DeathBehaviour>();
		m_deathBehaviour.m_animatedChild = m_animation;
		m_deathBehaviour.m_owner = gameObject;
		// This is a default only; OnKilled overwrites it with a random entry from
		// m_deathAnimations.
		m_deathBehaviour.m_animationName = "Die backwards";
	}

	void OnEnable()
	{
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
	}

	void OnDisable()
	{
		if(EnemyUpdateController.Instance() != null)
		{
			EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
			EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
		}
	}

	void OnKilled(bool causedByPlayer)
	{		
		m_state = eState.IDLE;
		m_objectToAttack = null;
		
		// The integer Random.Range excludes the upper bound, so any index can be picked; with the
		// two defaults this is 0 or 1.
		m_deathBehaviour.m_animationName = m_deathAnimations[Random.Range(0, m_deathAnimations.Length)];
		m_deathBehaviour.StartDeathSequence();

		// dissable updates
		EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
	}

	void OnApplyDifficultyScale( float scale )
	{
		// Hardcore multipliers are applied first, then the difficulty curves. Because all are
		// products, the order does not change the result.
		if(InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_attackSpeed *= 1.1f;
			m_damagePerHit *= 1.1f;
			m_timeBetweenCharges *= 0.9f;
		}

		m_attackSpeed *= DifficultySettings.Instance().m_bullAttackSpeedFactor.Evaluate(scale);
		m_damagePerHit *= DifficultySettings.Instance().m_bullDamageFactor.Evaluate(scale);
		m_timeBetweenCharges *= DifficultySettings.Instance().m_bullTimeBetweenChargesFactor.Evaluate(scale);

		// increase the damage it takes
		CanBeShotByPlayer shootMe = gameObject.GetComponent<CanBeShotByPlayer>();
		shootMe.m_damageScale *= DifficultySettings.Instance().m_bullPlayerBulletFactor.Evaluate(scale);
	}

	void UpdateOwnedRoundRobin()
	{
		if(m_state == eState.IDLE)
		{
			// time to see if we can see someone to charge
			if(m_timeForNextCharge < 0)
			{
				// This is true only when a previous target was never cleared, such as after a
				// charge that a rigidbody-less collision ended.
				CanBeAttackedByEnemy objectToAttack = m_sight.GetClosestAttackableInSight(m_objectToAttack != null);
				if(objectToAttack != null)
				{
					m_state = eState.CHARGING;
					m_timeCharging = 0;
					m_objectToAttack = objectToAttack;

					// Remember position to target
					m_targetPosition = objectToAttack.transform.position;

					m_hitEnemyOnThisCharge = false;
					// calc direction
					Vector3 dirToTarget = m_targetPosition - transform.position;
					m_targetDirection = dirToTarget.normalized;

					// do rotation instantaneous
					transform.rotation = Quaternion.LookRotation(m_targetDirection);

					SwitchAnimation(eAnimState.CHARGING);

					AudioManager.Instance().OnBullAttack();
				}
			}
		}
	}	

	void UpdateInRangePerFrame()
	{
		if(m_state == eState.IDLE)
		{
			// Slow down

			if(!m_rigidBody.IsSleeping())
			{
				// While awake, velocity loses 10% each frame.
				m_rigidBody.velocity *= 0.9f;
			}
			m_timeForNextCharge -= Time.deltaTime;
		}

		if(m_state == eState.CHARGING)
		{
			m_timeCharging += Time.deltaTime;

			// set velocity
			Vector3 v = m_targetDirection * m_attackSpeed;
			// Each frame closes 5% of the gap to full charge velocity.
			m_rigidBody.velocity = Vector3.Lerp(m_rigidBody.velocity, v, 0.05f);		
			
			// overshot target?
			Vector3 travelDir = transform.position - m_targetPosition;
			// The dot product measures how far the bull is past the snapshot along the charge
			// line; it is negative before reaching it. With m_overshoot 10, the charge ends 10
			// units beyond the target, or after 4 s if that comes first.
			if(Vector3.Dot(m_targetDirection, travelDir) > m_overshoot || m_timeCharging > 4.0f)
			{
				m_state = eState.IDLE;
				m_objectToAttack = null;
				m_timeForNextCharge = m_timeBetweenCharges;
			}
		}

		UpdateAnimation();
	}

	void OnCollisionEnter(Collision collision) 
	{
		// A collision with a body that has no rigidbody ends the charge with a 2 s cooldown.
		// m_objectToAttack is kept.
		if(collision.rigidbody == null)
		{
			m_state = eState.IDLE;
			m_timeForNextCharge = 2;
		}
		else if(!m_hitEnemyOnThisCharge && m_state == eState.CHARGING && m_objectToAttack != null && collision.gameObject == m_objectToAttack.gameObject)
		{
			m_objectToAttack.Damage(gameObject, m_damagePerHit);
			m_hitEnemyOnThisCharge = true;
		}
	}

	void SwitchAnimation(eAnimState animState)
	{ 
		if(m_animState == animState)
		{
			return;
		}
		m_animState = animState;

		if(m_animState == eAnimState.IDLE)
		{
			// The integer Random.Range(0, 2) yields 0 or 1, so each idle clip is equally likely.
			switch(Random.Range(0, 2))
			{
				case 0: m_animation.CrossFade(m_idle1); break;
				case 1: m_animation.CrossFade(m_idle2); break;
			}
			
		}
		else if(m_animState == eAnimState.CHARGING)
		{
			m_animation.CrossFade(m_run);
		}
	}

	void UpdateAnimation()
	{
		// Once a charge has begun, clips follow rigidbody speed each frame: below about 0.71
		// units/s (squared 0.5) one of the idle clips is cross-faded, otherwise the run clip.
		if(m_animState == eAnimState.CHARGING)
		{
			if(m_rigidBody.velocity.sqrMagnitude < 0.5f)
			{
				switch(Random.Range(0, 2))
				{
					case 0: m_animation.CrossFade(m_idle1); break;
					case 1: m_animation.CrossFade(m_idle2); break;
				}				
			}
			else
			{
				m_animation.CrossFade(m_run);
			}
		}
	}
}

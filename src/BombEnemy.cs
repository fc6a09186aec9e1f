/*
 * Drives a bomb-carrying enemy that wanders, chases whatever its EnemySight reports and blows
 * itself up near its prey. UpdateOwnedRoundRobin makes the decisions: UpdateState moves between
 * the looking, chasing and lost-sight states, and wandering picks a new target every five seconds.
 * UpdateInRangePerFrame turns the current state and the front of the m_targetPositions waypoint
 * queue into a smoothed rigidbody velocity, drops reached waypoints and turns toward the next one.
 * Both callbacks, OnHurt and OnSpawn share m_state and that queue. Getting within
 * m_distanceToExplode sends OnKilled, which runs Explode with the pool id created in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombEnemy : MonoBehaviour 
{
	const float TIME_TO_CHANGE_WANDER_TARGET = 5f;
	const float WANDER_SPEED = 1f;

	enum eState
	{
		LOOKING_FOR_PREY,
		CHASING_VISIBLE_PREY,
		LOST_SIGHT_OF_PREY		
	}

	enum eAnimState
	{
		IDLE,
		WALKING,
		RUNNING,
		BEEN_HIT
	}

	public GameObject m_explosion;
	public float m_attackSpeed = 5.0f;
	public float m_walkSpeed = 1.5f;
	public float m_distanceToExplode = 2.0f;

	/// <summary>
	/// Waypoint queue. Movement always heads for index 0, while chasing rewrites only the last
	/// entry. OnEnable seeds one entry so that index 0 exists before the first update.
	/// </summary>
	List<Vector3>					m_targetPositions = new List<Vector3>(16);
	float 							m_nextTargetPositionChangeTime;
	CanBeAttackedByEnemy 			m_objectToAttack;
	float 							m_timeObjectWasLastSeen = -5.0f;
	float							m_targetVelocityFactor;
	EnemySight						m_sight;

	public Rigidbody 		m_rigidBody;

	eAnimState m_animState = eAnimState.IDLE;
	Animation 	m_animation;

	public float	m_exlosionRadius = 3.0f;
	public float	m_damage = 1.0f;
	public float	m_knockBackImpulse = 1.0f;

	float m_timeLastHurt = -1000.0f;
	public float m_minRunSpeedSq = 2.0f;

	private eState	m_state = eState.LOOKING_FOR_PREY;
	/// <summary>
	/// Set whenever the state or the waypoints change; other code reads it through IsDirty.
	/// </summary>
	private bool 	m_dirty = false;

	string			m_explosionId = string.Empty;

	void Awake()
	{	
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_rigidBody = rigidbody;

		// Per-instance weight from 0 to 1 that controls how far ahead of the prey's velocity this
		// bomb aims when it is close.
		m_targetVelocityFactor = Random.Range(0,1.0f);
		// Randomised to 80–100% of the inspector value, so the default of 5 becomes a value in [4,
		// 5).
		m_attackSpeed = Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);

		m_animation = gameObject.GetComponentInChildren<Animation>();
		m_animation.CrossFade("Idle1");
	}

	void Start()
	{
		// The pool id is kept for Explode, which spawns the explosion effect from this pool.
		m_explosionId = ExplosionPoolController.Instance().CreatePool( m_explosion );
	}

	void OnEnable()
	{
		// Each enable appends a random wander point up to 100 units away on x and z. Wandering
		// keeps it for five seconds before retargeting.
		Vector3 target = transform.position;
		target.x += Random.Range(-100.0f, 100.0f);
		target.z += Random.Range(-100.0f, 100.0f);
		m_targetPositions.Add(target);
		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;

		// The round-robin callback runs state decisions. The in-range callback runs movement and
		// animation.
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));

		EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
	}
	
	void OnDisable()
	{
		// Each singleton is null-checked before use, because this handler can run when a
		// controller instance is not available.
		if(EnemyUpdateController.Instance() != null)
		{
			EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));

			EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
		}

		if(BombEnemyController.Instance() != null)
		{
			BombEnemyController.Instance().Remove(this);
		}
	}

	void OnApplyDifficultyScale( float scale )
	{
		// Curves evaluated at the difficulty scale multiply attack speed and damage. Hardcore mode
		// then adds 20% to damage and walk speed.
		m_attackSpeed *= DifficultySettings.Instance().m_bombAttackSpeedFactor.Evaluate(scale);
		m_damage *= DifficultySettings.Instance().m_bombDamageFactor.Evaluate(scale);

		if(InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_damage *= 1.2f;
			m_walkSpeed *= 1.2f;
		}

		// increase the damage it takes
		CanBeShotByPlayer shootMe = gameObject.GetComponent<CanBeShotByPlayer>();
		// Scales the damage this enemy takes from player bullets through its own
		// CanBeShotByPlayer.
		shootMe.m_damageScale *= DifficultySettings.Instance().m_bombPlayerBulletFactor.Evaluate(scale);
	}


	public bool IsDirty()
	{
		return m_dirty;
	}

	public void UpdateInRangePerFrame()
	{
		UpdateAnimation();

		// Update velocity
		Vector3 velocity;
		if(m_state == eState.CHASING_VISIBLE_PREY)
		{
			Vector3 toPlayer = m_objectToAttack.transform.position - transform.position;
			float distance = toPlayer.magnitude;
			toPlayer *= 1.0f / distance;

			Vector3 target = m_objectToAttack.transform.position;
			if(distance < 5.0f)
			{
				// Within 5 units, the bomb aims ahead of the prey by its velocity times
				// m_targetVelocityFactor times the time needed to close the gap at attack speed.
				// For example, distance 4, speed 5, factor 0.5 and prey velocity (2,0,0) shift the
				// aim by (0.8,0,0).
				target += m_objectToAttack.rigidbody.velocity * m_targetVelocityFactor * (distance / m_attackSpeed);
			}

			if(m_targetPositions.Count == 0)
			{
				m_targetPositions.Add(target);
			}
			else
			{
				int last = m_targetPositions.Count - 1;
				// Only the last waypoint tracks the prey, so any earlier waypoints still in the
				// queue are walked first.
				m_targetPositions[last] = target;
			}

			float speed = m_walkSpeed;
			// The bomb switches to attack speed inside 6 units. For 0.5 s after OnHurt the speed
			// is halved, so 5 becomes 2.5.
			if(distance < 6.0f)
			{
				speed = m_attackSpeed;
			}
			if(Time.time - m_timeLastHurt < 0.5f)
			{
				speed *= 0.5f;
			}
			velocity =(m_targetPositions[0] - transform.position).normalized * speed;
 
			if(distance < m_distanceToExplode)
			{
				// OnKilled reaches every component on this object. This class's handler calls
				// Explode, which deactivates the bomb.
				gameObject.SendMessage("OnKilled", false);
			}
		}
		else if(m_state == eState.LOST_SIGHT_OF_PREY)
		{			
			// Lost-sight movement uses a fixed speed of 1.5 rather than m_walkSpeed.
			velocity = (m_targetPositions[0] - transform.position).normalized * 1.5f;			
		}	
		else // walk to target				
		{  
			velocity = (m_targetPositions[0] - transform.position).normalized * WANDER_SPEED;			
		}

		if(m_targetPositions.Count > 1)
		{
			// The front waypoint is dropped within about 1.41 units (squared 2.0). The last one is
			// never dropped, so index 0 stays valid for the lines below.
			if( (m_targetPositions[0] -transform.position).sqrMagnitude < 2.0f)
			{
				m_targetPositions.RemoveAt(0);
			}
		}

		// Each call closes 5% of the gap to the wanted velocity, which gives gradual acceleration
		// and turning.
		rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, velocity, 0.05f);
		
		// rotation
		Vector3 toV = m_targetPositions[0] - transform.position;
		// Turning is skipped when the target is within about 0.32 units, where LookRotation would
		// get a near-zero vector.
		if( toV.sqrMagnitude > 0.1f)
		{
			Quaternion toTarget = Quaternion.LookRotation(toV);
			transform.rotation = Quaternion.Slerp(transform.rotation, toTarget, Time.deltaTime * 2.0f);
		}
	}

	public void UpdateOwnedRoundRobin()
	{
		UpdateState();

		// test change the target direction every iteration
		if(m_state == eState.LOOKING_FOR_PREY)
		{
			// Only wandering retargets on a timer. Chasing and lost-sight keep their waypoints.
			float remainingTimeForChange = m_nextTargetPositionChangeTime- Time.time;
			if(remainingTimeForChange <= 0)
			{				
				CalculateNewWanderTarget();
			}
		}
	}

	void UpdateState()
	{
		// Passing true while chasing makes EnemySight skip its shared spotting cooldown and spot
		// bonus. Without that, the held target could be reported as null and the bomb would drop
		// to lost-sight.
		CanBeAttackedByEnemy objectToAttack = m_sight.GetClosestAttackableInSight(m_state == eState.CHASING_VISIBLE_PREY);

		if(m_state == eState.LOOKING_FOR_PREY || m_state == eState.LOST_SIGHT_OF_PREY)
		{	
			if(objectToAttack != null)
			{
				m_objectToAttack = objectToAttack;
				m_state = eState.CHASING_VISIBLE_PREY;
				m_timeObjectWasLastSeen = Time.time;
				m_dirty = true;
				// Chasing starts from a one-entry queue at the prey's current position.
				m_targetPositions.Clear();
				m_targetPositions.Add(m_objectToAttack.transform.position);

				AudioManager.Instance().OnBombAttack();
			} 
			else if(m_state == eState.LOST_SIGHT_OF_PREY) // reached last seen point/or have lost the playing for a long time
			{
				// The bomb gives up and wanders once its last waypoint is within about 0.71 units,
				// or once 7 s have passed since the prey was last seen.
				if( (m_targetPositions[m_targetPositions.Count - 1] - transform.position).sqrMagnitude < 0.5f || Time.time - m_timeObjectWasLastSeen > 7.0f)
				{
					m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;
					m_state = eState.LOOKING_FOR_PREY;		
					m_dirty = true;
				}
			}
		} 
		else if(m_state == eState.CHASING_VISIBLE_PREY)
		{
			if( objectToAttack == null)
			{
				m_objectToAttack = null;
				m_state = eState.LOST_SIGHT_OF_PREY;
				m_dirty = true;
			}
		}
	}	

	public void CalculateNewWanderTarget()
	{
		// The new heading starts from the current front waypoint, flattened. If that normalises to
		// zero (waypoint straight above, below or at the bomb), Vector3.forward is used instead.
		Vector3 dirToInvest = m_targetPositions[0] - transform.position;
		dirToInvest.y = 0;
		dirToInvest.Normalize();
		if(dirToInvest.sqrMagnitude < 0.5f)
		{
			dirToInvest = Vector3.forward;
		}

		// This is the horizontal perpendicular to the heading; a heading of (1,0,0) gives
		// (0,0,-1).
		Vector3 wander = Vector3.Cross(Vector3.up, dirToInvest);

		// The new point is 50 units ahead plus up to 50 sideways. With heading (1,0,0) and a
		// random 0.4 it lands at position + (50,0,-20), and y is then forced to 0.
		Vector3 target = transform.position + dirToInvest * 50.0f + wander * Random.Range(-1.0f, 1.0f) * 50.0f;
		target.y = 0;

		m_targetPositions.Clear();
		m_targetPositions.Add(target);
		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;

		m_dirty =true;
	}

	void OnHurt( OnHurtParams info )
	{
		// info.m_attacker is dereferenced on every path that reaches it, so OnHurt expects a
		// non-null attacker.
		CanBeAttackedByEnemy attacker = info.m_attacker.GetComponent<CanBeAttackedByEnemy>();
		
		// show chase the attacking enemy
		if(attacker != null)
		{
			// Waypoints are reset only for a new attacker; the same attacker keeps the current
			// queue.
			if(m_objectToAttack != attacker)
			{
				m_targetPositions.Clear();
				m_targetPositions.Add(info.m_attacker.transform.position);
				m_objectToAttack = attacker;
			}
			m_state = eState.CHASING_VISIBLE_PREY;
			m_timeObjectWasLastSeen = Time.time;		
		}
		else if(m_state == eState.LOOKING_FOR_PREY)
		{
			m_state = eState.LOST_SIGHT_OF_PREY;
			m_timeObjectWasLastSeen = Time.time;		
			m_targetPositions.Clear();
			m_targetPositions.Add(info.m_attacker.transform.position);
		}
	
		// Starts the 0.5 s half-speed window used in UpdateInRangePerFrame.
		m_timeLastHurt = Time.time;
		m_dirty = true;
	}

	/// <summary>
	/// Spawns the pooled effect, applies area damage, clears the reticle and deactivates the
	/// object. Deactivation fires OnDisable, which unregisters the callbacks and removes the bomb
	/// from BombEnemyController.
	/// </summary>
	void Explode(bool shotByPlayer)
	{
		// Show Effect
		GameObject explosionGO = ExplosionPoolController.Instance().Create(m_explosionId, transform.position, transform.rotation);
		if(explosionGO != null)
		{
			explosionGO.SendMessage("OnExplode", SendMessageOptions.DontRequireReceiver);
		}
		
		// Hurt all surrounding (Friends AND ENEMIES)
		ExplosionUtils.CreateExplosion(transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, false );

		// remove target icon
		TargetReticles.Instance().RemoveTargetIcon(transform, null);

		// Remove me
		gameObject.SetActive(false);
	}

	void OnSpawn(List<Vector3> path)
	{
		// A spawn path is walked in lost-sight mode at speed 1.5, point by point.
		m_state = eState.LOST_SIGHT_OF_PREY;

		m_targetPositions.Clear();
		foreach(Vector3 v in path)
		{
			m_targetPositions.Add(v);
		}

		// The last-seen time is set 100 s ahead, so UpdateState's 7 s timeout cannot fire for 107
		// s. The path normally ends by reaching its last point instead.
		m_timeObjectWasLastSeen = Time.time + 100.0f;
	}

	void OnKilled(bool killedByPlayer)
	{
		Explode(killedByPlayer);		
	}

	void UpdateAnimation()
	{
		if(m_animation == null)
		{
			return;
		}

		// The clip is chosen from speed squared: under 0.1 (about 0.32 units/s) plays idle, under
		// m_minRunSpeedSq (default 2, about 1.41 units/s) plays walk, and anything faster plays
		// run. It cross-fades only when the choice changes.
		if(rigidbody.velocity.sqrMagnitude < 0.1f)
		{
			if(m_animState != eAnimState.IDLE)
			{
				m_animState = eAnimState.IDLE;
				m_animation.CrossFade("Idle1");
			}
		}
		else if(rigidbody.velocity.sqrMagnitude < m_minRunSpeedSq)
		{
			if(m_animState != eAnimState.WALKING)
			{
				m_animState = eAnimState.WALKING;
				m_animation.CrossFade("walk");
			}
		}
		else // running
		{
			if(m_animState != eAnimState.RUNNING)
			{
				m_animState = eAnimState.RUNNING;
				m_animation.CrossFade("run");
			}
		}
	}
}

/*
 * Drives a zombie's behaviour: wandering, chasing and attacking targets it can see, reacting to
 * hits, and picking animations from its speed. Two callbacks registered with EnemyUpdateController
 * split the work. A round-robin update re-checks sight and moves between the looking, chasing and
 * lost-sight states. A per-frame in-range update plays animations and runs the chase/attack/rest
 * cycle that damages the target. Collision, hurt and spawn messages also push it between states,
 * m_dirty records changes of target, state or path target, and difficulty settings scale speed and
 * damage when applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieEnemy : MonoBehaviour
{
    /// <summary>
    /// Seconds a wander target is kept; also the minimum time on one chased target before switching
    /// to a different visible one.
    /// </summary>
    private const float TIME_TO_CHANGE_WANDER_TARGET = 5.0f;   // how long until we recalculate 
    /// <summary>
    /// After losing sight, the zombie keeps heading for the last target for this many seconds
    /// before wandering again.
    /// </summary>
    private const float TIME_TO_LOSE_INTEREST_IN_LOST_TARGET = 7.0f;

    /// <summary>
    /// Damage dealt per second of contact while attacking.
    /// </summary>
    public float m_damagePerSecond = 0.5f;
    /// <summary>
    /// Cap on the damage from one attack; the per-attack budget is refilled to this when resting
    /// ends.
    /// </summary>
    public float m_maxDamagePerAttack = 0.1f;
    public float m_timeBetweenAttacks = 1.0f;
    public float m_attackSpeed = 5.0f;


    /// <summary>
    /// These replace the normal values in hardcore mode, before difficulty scaling is applied.
    /// </summary>
    public float m_hardcoreDamagePerSecond = 0.5f;
    public float m_hardcoreMaxDamagePerAttack = 0.1f;
    public float m_hardcoreAttackSpeed = 5.0f;

    private float m_nextTargetPositionChangeTime;
    private CanBeAttackedByEnemy m_objectToAttack;
    /// <summary>
    /// Time the current target was chosen; the initial value lets a target taken in OnHurt be
    /// replaced straight away.
    /// </summary>
    private float m_timeStartedAttackingCurrentObject = -1000.0f;

    private Health m_health;
    private EnemySight m_sight;
    private CharacterSteering m_steering;
    private Enemy m_enemy;
    public Rigidbody m_rigidBody;

    /// <summary>
    /// Time the target was last seen, compared against TIME_TO_LOSE_INTEREST_IN_LOST_TARGET.
    /// </summary>
    private float m_timeObjectWasLastSeen = -5.0f;

    enum eState
    {
        LOOKING_FOR_PREY,
        CHASING_VISIBLE_PREY,
        LOST_SIGHT_OF_PREY,
    }


    enum eAnimState
    {
        IDLE,
        WALKING,
        RUNNING,
        SPRINTING,
        ATTACKING,
        BEEN_HIT,
    }

    /// <summary>
    /// Sub-state while chasing: CHASING until the zombie touches the target, ATTACKING while it
    /// deals damage, RESTING during the cooldown.
    /// </summary>
    enum eAttackState
    {
        CHASING,
        RESTING,
        ATTACKING
    }

    public string m_walkAnimation = "walk";
    public string m_runAnimation = "run";
    public string m_runFastAnimation = "run_fast";
    public string[] m_idleAnimations = { "Idle1", "Idle2", "Idle3" };
    public string[] m_attackAnimations = { "Attack1", "Attack2" };
    public string[] m_hitReactionAnimations = { "hit reaction1", "hit reaction2", "hit reaction3" };
    public string[] m_deathAnimations = { "death1", "death2", "death3" };
    /// <summary>
    /// Squared speed thresholds for choosing the walk, run and sprint animations, compared with the
    /// rigidbody's squared velocity.
    /// </summary>
    public float m_minRunSpeedSq = 2.0f;
    public float m_minSprintSpeedSq = 10.0f;

    private eAnimState m_animState;
    private Animation m_animation;
    private bool m_beenHit;
    private bool m_isAttacking;
    private eState m_state;
    private eAttackState m_attackState;
    private float m_attackTimer;
    private bool m_collidingWithEnemy;
    /// <summary>
    /// Set true on any change of target, state or steering target; read through IsDirty.
    /// </summary>
    private bool m_dirty;
    /// <summary>
    /// Damage still allowed in the current attack; reduced with each hit and refilled when resting
    /// ends.
    /// </summary>
    private float m_maxAllowedDamage = 0.1f;
    /// <summary>
    /// Health below which a hurt triggers a hit reaction; after the first reaction it is set to
    /// zero, so later reactions need health below zero.
    /// </summary>
    private float m_healthToApplyHitReaction = 0.5f;

	void Awake()
	{
        m_animation = gameObject.GetComponentInChildren<Animation>();
        if (m_animation != null)
        {
            m_animation.CrossFade(m_idleAnimations[0]);
        }

        // Hit reactions play at double speed and attacks at 1.7 times speed.
        foreach (string animName in m_hitReactionAnimations) 
        {
            AnimationState state = m_animation[animName];
            state.speed = 2;
        }

        foreach (string animName in m_attackAnimations)
        {
            AnimationState state = m_animation[animName];
            state.speed = 1.70f;
        }
        
	}
	
	void OnEnable () 
	{
        m_health = gameObject.GetComponent<Health>();
        m_sight = gameObject.GetComponentInChildren<EnemySight>();
        m_steering = gameObject.GetComponent<CharacterSteering>();
        m_rigidBody = rigidbody;
        m_enemy = GetComponent<Enemy>();

        // Run speed is randomised between 80% and 100% of attack speed, e.g. 5 gives 4 to 5, so
        // each zombie's speed differs.
        m_steering.m_runSpeed = Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);
        m_maxAllowedDamage = m_maxDamagePerAttack;
        
        SetStateAndMoveSpeed(eState.LOOKING_FOR_PREY);
        m_objectToAttack = null;

        // Starts wandering toward a random point up to 100 units away on each horizontal axis.
        Vector3 targetPos = transform.position;
        targetPos.x += Random.Range(-100.0f, 100.0f);
        targetPos.z += Random.Range(-100.0f, 100.0f);
        m_steering.SetTargetPosition(targetPos);
        m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;

        m_animState = eAnimState.IDLE;


        // Registers both update callbacks; OnDisable and OnKilled unregister them with equal
        // delegates built from the same methods.
        EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(this.gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
        EnemyUpdateController.Instance().AddUpdateInRangeCallback(this.gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
    }

    void OnDisable()
    {
        EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(this.gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
        EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(this.gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
        ZombieEnemyController.Instance().Remove(this);
    }

    /// <summary>
    /// Hardcore values replace the defaults first, then the tutorial halves attack speed. After
    /// that, curve factors evaluated at the scale multiply speed, damage per second and the
    /// per-attack cap.
    /// </summary>
    void OnApplyDifficultyScale(float scale)
    {
        if (InGameProgressionData.Instance().IsHardcoreMode())
        {
            m_attackSpeed = m_hardcoreAttackSpeed;
            m_damagePerSecond = m_hardcoreDamagePerSecond;
            m_maxDamagePerAttack = m_hardcoreMaxDamagePerAttack;
            // Hardcore also halves the cooldown between attacks.
            m_timeBetweenAttacks *= 0.5f;
        }
        if (GameStateDataController.Instance().IsTutorial())
        {
            m_attackSpeed *= 0.5f;
        }

        m_attackSpeed *= DifficultySettings.Instance().m_zombieAttackSpeedFactor.Evaluate(scale);
        m_damagePerSecond *= DifficultySettings.Instance().m_zombieDamageFactor.Evaluate(scale);
        // Scales the per-attack maximum that resting refills from, and resets the current budget to it.
        m_maxDamagePerAttack *= DifficultySettings.Instance().m_zombieMaxDamageFactor.Evaluate(scale);
        m_maxAllowedDamage = m_maxDamagePerAttack;

        CanBeShotByPlayer can = gameObject.GetComponent<CanBeShotByPlayer>();
        // Scales the damage this zombie takes from player bullets.
        can.m_damageScale *= DifficultySettings.Instance().m_zombiePlayerBulletFactor.Evaluate(scale);

        // Run speed is re-randomised from the scaled attack speed.
        m_steering.m_runSpeed = Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);
    }

    void OnKilled(bool causedByPlayer)
    {
        m_objectToAttack = null;
        m_state = eState.LOOKING_FOR_PREY;
        // A randomly chosen death animation name is sent to the animation's object, which handles
        // the death sequence.
        m_animation.gameObject.SendMessage("OnStartDeathSequence", m_deathAnimations[Random.Range(0, m_deathAnimations.Length)]);

        EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(this.gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
        EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(this.gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
        m_enemy.m_forceInRangeUpdate = false;
    }



    //public functions

    public bool IsDirty()
    {
        return m_dirty;
    }

    public bool IsAttacking()
    {
        // Counts as attacking whenever it is chasing a visible target, whatever the attack
        // sub-state.
        return (m_state == eState.CHASING_VISIBLE_PREY);
    }

    public void UpdateInRangePerFrame()
    {
        UpdateAnimation();

        // While a hit reaction plays, movement is paused and no chasing or attacking happens.
        if (m_animState == eAnimState.BEEN_HIT)
        {
            m_steering.PauseMovement(0.1f);
            return;
        }

        if (m_state == eState.CHASING_VISIBLE_PREY)
        {
            Vector3 toAttacker = m_objectToAttack.transform.position - transform.position;
            // The distance decides whether the zombie is close enough to deal damage.
            float distToAttacker = toAttacker.magnitude;
            toAttacker *= 1.0f / distToAttacker;

            Vector3 targetPos = m_objectToAttack.transform.position;
            m_isAttacking = false;

            // handle the attack states
            if (m_attackState == eAttackState.CHASING)
            {
                m_attackTimer = 2.0f; // failsafe; just in case we get stuck for some reason, we'll pop out of this state anyway
            }
            else if (m_attackState == eAttackState.ATTACKING)
            {
                m_attackTimer -= Time.deltaTime;
                // The attack goes on while the timer and damage budget both remain and the zombie
                // hasn't just been hit; when any of these fails, the rest cooldown starts.
                if (m_attackTimer > 0.0f && m_maxAllowedDamage > 0.0f && !m_beenHit)
                {
                    // Damage is dealt only within 1 unit or when OnCollisionStay reported contact,
                    // and the contact flag is used up by each hit.
                    if (distToAttacker < 1.0f || m_collidingWithEnemy)
                    {                    
                        m_steering.PauseMovement(0.5f);
                        // Damage per frame is rate times frame time, capped by what is left: at
                        // 0.5 per second and 0.02 s frames that is 0.01, so a 0.1 budget lasts ten
                        // contact frames.
                        float damage = Mathf.Min(m_maxAllowedDamage, m_damagePerSecond * Time.deltaTime);
                        m_maxAllowedDamage -= damage;
                        m_objectToAttack.Damage(gameObject, damage); // we use tick rate as our attack cooldown
                        m_isAttacking = true;
                        m_collidingWithEnemy = false;
                    }
                }
                else
                {
                    m_attackState = eAttackState.RESTING;
                    m_attackTimer = m_timeBetweenAttacks;
                }
            }
            else // resting
            {
                m_attackTimer -= Time.deltaTime;
                // After the rest, the budget refills and the zombie chases until it touches the
                // target again.
                if (m_attackTimer < 0.0f)
                {
                    m_attackState = eAttackState.CHASING;
                    m_maxAllowedDamage = m_maxDamagePerAttack;
                    m_collidingWithEnemy = false;
                }
            }

            // Steering follows the target's current position every frame while chasing.
            m_steering.ChangeTargetPosition(targetPos);
        }

        m_steering.UpdateCharacter(Time.deltaTime);   
    }

    public void UpdateOwnedRoundRobin()
    {
        UpdateState();

        if (m_state == eState.LOOKING_FOR_PREY)
        {
            if (Time.time > m_nextTargetPositionChangeTime)
            {
                CalculateNewWanderTarget();
            }
        }
    }

    void UpdateState()
    {
        // The sight query is told whether the zombie is already chasing; in the looking or
        // lost-sight states, anything seen starts a chase at once.
        CanBeAttackedByEnemy newTarget = m_sight.GetClosestAttackableInSight(m_state == eState.CHASING_VISIBLE_PREY);

        if (m_state == eState.LOOKING_FOR_PREY || m_state == eState.LOST_SIGHT_OF_PREY)
        {
            if (newTarget != null)
            {
                AudioManager.Instance().SpottedByZombie();
                m_objectToAttack = newTarget;
                m_attackState = eAttackState.CHASING;
                SetStateAndMoveSpeed(eState.CHASING_VISIBLE_PREY);
                m_timeObjectWasLastSeen = Time.time;
                m_timeStartedAttackingCurrentObject = Time.time;
                m_dirty = true;
                m_steering.SetTargetPosition(m_objectToAttack.transform.position);
                AudioManager.Instance().OnZombieAttack();
            }
            else if (m_state == eState.LOST_SIGHT_OF_PREY)
            {
                // Gives up and wanders once steering has no target left, or seven seconds have
                // passed since the target was last seen.
                if (!m_steering.HasTarget() || Time.time - m_timeObjectWasLastSeen > TIME_TO_LOSE_INTEREST_IN_LOST_TARGET)
                {
                    CalculateNewWanderTarget();
                    SetStateAndMoveSpeed(eState.LOOKING_FOR_PREY);
                    m_dirty = true;
                }
            }
        }
        else if (m_state == eState.CHASING_VISIBLE_PREY)
        {
            // The target counts as lost when nothing is visible or the current target's object has
            // been deactivated.
            if (newTarget == null || !m_objectToAttack.gameObject.activeInHierarchy)
            {
                m_objectToAttack = null;
                SetStateAndMoveSpeed(eState.LOST_SIGHT_OF_PREY);
                m_dirty = true;
            }
            else
            {
                m_timeObjectWasLastSeen = Time.time;
            }

            // don't repeatedly change target
            if (newTarget != null && newTarget != m_objectToAttack && Time.time - m_timeStartedAttackingCurrentObject > TIME_TO_CHANGE_WANDER_TARGET)
            {
                // Switching only happens after five seconds on the current target, e.g. a target
                // chosen at t=10 can be replaced by a different closest one after t=15.
                m_timeStartedAttackingCurrentObject = Time.time;
                m_objectToAttack = newTarget;
                m_dirty = true;
                m_steering.SetTargetPosition(m_objectToAttack.transform.position);
            }
        }
    }

    public void CalculateNewWanderTarget()
    {        
        // Heads 100 units ahead, within 30 degrees either side of the current facing.
        Vector3 forward = Quaternion.Euler(0, Random.Range(-30.0f, 30.0f), 0) * transform.forward;
        m_steering.SetTargetPosition(transform.position + (forward * 100));
        m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;
        m_dirty = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only hits on the world layer, while wandering with a steering target, redirect the path.
        if (m_state == eState.LOOKING_FOR_PREY && collision.gameObject.layer == LayerManager.m_worldLayerBit && m_steering.HasTarget())
        {
            HandleCollision(collision.contacts[0].point, collision.contacts[0].normal);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        // Contact with the current target marks the zombie as touching it, and a zombie in the
        // chasing sub-state switches to attacking.
        if (m_objectToAttack!=null && collision.gameObject == m_objectToAttack.gameObject)
        {
            m_collidingWithEnemy = true;
            
            if (m_state == eState.CHASING_VISIBLE_PREY && m_attackState == eAttackState.CHASING)
            {
                m_attackState = eAttackState.ATTACKING;
            }
        }
    }

    void HandleCollision(Vector3 point, Vector3 normal)
    {
        // Contacts whose normal has a vertical part above 0.1, such as floors and ceilings, are
        // ignored.
        if (normal.y > 0.1f || normal.y < -0.1f)
            return;

        Vector3 targetPos = m_steering.GetNextWayPointPosition();
        // A negative d means the next waypoint lies behind the surface that was hit.
        float d = Vector3.Dot(targetPos - transform.position, normal);

        if (d < 0)
        {
            // if we're going to pass through the plane, mirror the target
            // so we're moving in the correct direction
            targetPos -= normal * (d * 2.0f);
            // Reflection example: with normal (1,0,0) and the waypoint 4 units behind, d is -4, so
            // the waypoint moves 8 along the normal to 4 units in front.
            m_steering.SetTargetPosition(targetPos);
            m_dirty = true;
        }
    }

    void OnHurt(OnHurtParams info)
    {
        // 1) helps us lock on to specific attackers (bullets, on the whole, don't cause us to change targets)
        // 2) avoids a slightly annoying rotation of the zombie between different bullets from different guns
        CanBeAttackedByEnemy attacker = info.m_attacker.GetComponent<CanBeAttackedByEnemy>();
        // An attacker that zombies can attack becomes the chased target at once; otherwise a
        // wandering zombie only turns toward the source in the lost-sight state.
        if (attacker != null)
        {
            if (m_objectToAttack != attacker)
            {
                m_steering.SetTargetPosition(info.m_attacker.transform.position);
                m_objectToAttack = attacker;
            }
            SetStateAndMoveSpeed(eState.CHASING_VISIBLE_PREY);
            m_timeObjectWasLastSeen = Time.time;
        }
        else if (m_state == eState.LOOKING_FOR_PREY)
        {
            SetStateAndMoveSpeed(eState.LOST_SIGHT_OF_PREY);
            m_timeObjectWasLastSeen = Time.time;
            m_steering.SetTargetPosition(info.m_attacker.transform.position);
        }

        // The first time health falls below 0.5, the next per-frame update plays a hit reaction.
        if (m_health.GetHealth() < m_healthToApplyHitReaction)
        {
            m_beenHit = true;
            m_healthToApplyHitReaction = 0.0f;
        }

        m_dirty = true;
    }

    void OnSpawn(List<Vector3> path)
    {
        // Spawned zombies start in the lost-sight state and run along the given path. The
        // last-seen time 1000 s ahead stops the seven-second give-up, and the 1000 sight distance
        // lets them spot anything.
        SetStateAndMoveSpeed(eState.LOST_SIGHT_OF_PREY);
        m_steering.Run();
        m_steering.ClearPath();
        m_steering.AddWayPoints(path);

        if (m_animation == null)
        {
            m_animation = gameObject.GetComponentInChildren<Animation>();
        }
        if (m_animation != null)
        {
            m_animation.CrossFade(m_idleAnimations[0]);
            m_animState = eAnimState.IDLE;
        }

        m_timeObjectWasLastSeen = Time.time + 1000.0f; // 1000 seconds in the future
        m_sight.m_distance = 1000.0f;   // see anything

        // Forces the in-range per-frame update on; OnKilled turns it off again.
        m_enemy.m_forceInRangeUpdate = true;
    }

    /// <summary>
    /// LOST_SIGHT_OF_PREY keeps whatever movement speed was already set.
    /// </summary>
    void SetStateAndMoveSpeed(eState state)
    {
        m_state = state;
        if (m_state == eState.LOOKING_FOR_PREY)
        {
            m_steering.Walk();
        }
        else if (m_state == eState.CHASING_VISIBLE_PREY)
        {
            m_steering.Run();
        }
    }

    /// <summary>
    /// Order of priority: a new hit reaction, an unfinished hit reaction, a new attack, an
    /// unfinished attack, then idle, walk, run or sprint by squared velocity.
    /// </summary>
    void UpdateAnimation()
    {
        if (m_animation == null)
        {
            return;
        }

        if (m_beenHit == true)
        {
            m_beenHit = false;
            if (m_animState != eAnimState.BEEN_HIT)
            {
                m_animState = eAnimState.BEEN_HIT;
                int animIndex = Random.Range(0, m_hitReactionAnimations.Length);
                m_animation.CrossFade(m_hitReactionAnimations[animIndex]);
                return;
            }
        }

        if (m_animState == eAnimState.BEEN_HIT && m_animation.isPlaying)
        {
            return;
        }

        if (m_isAttacking == true)
        {
            m_isAttacking = false;
            if (m_animState != eAnimState.ATTACKING)
            {
                m_animState = eAnimState.ATTACKING;
                int animIndex = Random.Range(0, m_attackAnimations.Length);
                m_animation.CrossFade(m_attackAnimations[animIndex]);
            }
        }

        if (m_animState == eAnimState.ATTACKING && m_animation.isPlaying)
        {
            return;
        }

        // Vel is pretty small?
        if (rigidbody.velocity.sqrMagnitude < 0.025f)
        {
            if (m_animState != eAnimState.IDLE)
            {
                m_animState = eAnimState.IDLE;
                int animIndex = Random.Range(0, m_idleAnimations.Length);
                m_animation.CrossFade(m_idleAnimations[animIndex]);
            }
        }
        else if (rigidbody.velocity.sqrMagnitude < m_minRunSpeedSq)
        {
            if (m_animState != eAnimState.WALKING)
            {
                m_animState = eAnimState.WALKING;
                m_animation.CrossFade(m_walkAnimation);
            }
        }
        else if (rigidbody.velocity.sqrMagnitude < m_minSprintSpeedSq)
        {
            if (m_animState != eAnimState.RUNNING)
            {
                m_animState = eAnimState.RUNNING;
                m_animation.CrossFade(m_runAnimation);
            }
        }
        else
        {
            if (m_animState != eAnimState.SPRINTING)
            {
                m_animState = eAnimState.SPRINTING;
                m_animation.CrossFade(m_runFastAnimation);
            }
        }
    }
}

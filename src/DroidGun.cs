/*
 * Drives the droid's turret. It picks a target every half second, turns toward it in LateUpdate,
 * and fires through the BulletManager on the same object once facing it, in bursts of ten with a
 * reload between. Start points the manager at the player bullet layers and this gun's range, and
 * records the nearest parent with CanBeAttackedByEnemy as the owner credited with damage. Bullet
 * hits return to OnBulletHitCallback, which damages shootable objects and counts droid kills. Each
 * shot spends one unit of m_ammo, and at zero the gun stops firing.
 */
using UnityEngine;

internal class DroidGun : MonoBehaviour
{
    public float m_recoilTime = 0.15f; 

    private const int BULLETS_BETWEEN_RELOADS = 10;
    private const float RELOAD_TIME = 1.0f;

    public int m_ammo;

    public float m_knockBackForce = 1.0f;
    public float m_turnSpeed = 60.0f;
    public float m_damage = 0.3f;
    public float m_range = 20.0f;

    private BulletManager m_effect;
    private Muzzle m_muzzle;

    private GameObject m_target;
    private GameObject m_owningGameObject;

    private float m_currentRecoil;
    private float m_targetRefreshTime;

    private Vector3 m_targetDirection = Vector3.forward;

    /// <summary>
    /// Starts far in the past so IsFiring is false before the first shot.
    /// </summary>
    private float m_lastFireTime = -10.0f;

    private int m_bulletsForReload = BULLETS_BETWEEN_RELOADS;
    private float m_reloadTime = RELOAD_TIME;

    void Start()
    {
        m_effect = gameObject.GetComponent<BulletManager>();
        m_muzzle = gameObject.GetComponentInChildren<Muzzle>();

        m_owningGameObject = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)).gameObject;

        m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers.value;
        m_effect.m_range = m_range;
    }

    public int GetAmmo()
    {
        return m_ammo;
    }

    /// <summary>
    /// True for 0.25 s after each shot; DroidPlacement slows the droid while it holds.
    /// </summary>
    public bool IsFiring()
    {
        return (Time.time - m_lastFireTime < 0.25f);
    }

    Ray m_ray = new Ray();

    void Update()
    {
        m_targetRefreshTime -= Time.deltaTime;

        if (m_targetRefreshTime < 0)
        { 
            m_target = GetBestEnemy();
            m_targetRefreshTime = 0.5f;
        }

        if (m_ammo > 0)
        {
            if (m_bulletsForReload == 0)
            {
                m_reloadTime -= Time.deltaTime;

                // A reload ends after RELOAD_TIME, or at once if 2 s have passed since the last
                // shot.
                if (m_reloadTime < 0.0f || (Time.time - m_lastFireTime) > 2.0f)
                { 
                    m_bulletsForReload = BULLETS_BETWEEN_RELOADS;
                    m_reloadTime = RELOAD_TIME;
                }
            }
            else
            {
                m_currentRecoil -= Time.deltaTime;

                if (m_currentRecoil < 0.0f && m_target != null)
                {
                    // The aim direction is only refreshed here, outside a reload, once recoil has
                    // run out and a target exists; otherwise LateUpdate keeps turning toward the
                    // last one.
                    m_targetDirection = (m_target.transform.position - transform.position);
                    m_targetDirection.Normalize();

                    // A dot above 0.95 means the turret faces within about 18 degrees of the
                    // target.
                    if (Vector3.Dot(transform.forward, m_targetDirection) > 0.95f)
                    {
                        Vector3 targetPosition = m_target.transform.position;
                        targetPosition.y += 0.5f;

                        m_currentRecoil = m_recoilTime;

                        m_muzzle.PlayAnimation();

                        Vector3 effectStart = m_muzzle.transform.position;

                        // Bullets start from the parent's position, aim 0.5 above the target's
                        // pivot, and spread up to 0.5 to either side along the turret's right
                        // axis.
                        m_effect.Shoot(effectStart, 
                            transform.parent.position,
                            targetPosition + transform.right*Random.Range(-0.5f, 0.5f), 
                            new BulletHitCallback(OnBulletHitCallback));

                        m_lastFireTime = Time.time;

                        m_ammo--;
                        m_bulletsForReload--;

                        AudioManager.Instance().SetSentryFiring(transform.position);
                    }
                }
            }
        }
    }

    void LateUpdate()
    {
        if (Time.deltaTime > 0)
        {
            // Turns at most m_turnSpeed degrees per second, and skips frames with no elapsed time.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_targetDirection), m_turnSpeed * Time.deltaTime);
        }
    }

    GameObject GetBestEnemy()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, m_range, LayerManager.m_playerAttackableLayers);

        Vector3 lookVector = transform.forward;

        GameObject target = null;
        float targetValue = float.PositiveInfinity;

        foreach (var collider in colliders)
        {
            Vector3 targetVector = collider.transform.position - transform.position;

            float distance = targetVector.magnitude;
            Vector3 targetNormalized = targetVector / distance;

            // alignment is 0 for a target straight ahead and 1 for one directly behind. Lower
            // scores win: a target 10 ahead scores 10 × 0.1 = 1, while one 4 away to the side
            // scores 4 × 0.6 = 2.4, so the farther one ahead is chosen.
            float alignment = 1.0f - ((1.0f + Vector3.Dot(targetNormalized, lookVector))*0.5f);

            float value = distance * (0.1f + alignment);
            if (value < targetValue)
            {
                // blocked
                m_ray.origin = transform.position;
                m_ray.direction = targetVector;

                RaycastHit hitInfo;

                // Only a better-scoring candidate is line-of-sight tested. It is taken when
                // nothing blocks the ray or the first thing hit is the candidate itself.
                if (Physics.Raycast(m_ray, out hitInfo, distance, LayerManager.m_playerBulletCollisionLayers) == false || hitInfo.collider == collider)
                {
                    target = collider.gameObject;
                    targetValue = value;
                }
            }
        }

        return target;
    }

    void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint)
    {
        CanBeShotByPlayer hitableObject = hitObject.GetComponent<CanBeShotByPlayer>();

        if (hitableObject)
        {
            hitableObject.Damage(m_owningGameObject, m_damage, true);

            if (hitableObject.IsDead())
            {
                StatsData.Instance().OnDroidKill();
            }
        }
    }
}

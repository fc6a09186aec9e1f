/*
 * Drives a turret that targets the nearest attackable object with Health ahead of its
 * LargeEnemySentryBase and with a clear line to it. A cone mesh grows from the minimum to the
 * maximum length, then snaps back and re-aims at the target with up to 10 degrees of jitter. The
 * gun fires only when the target sits inside the cone's angle and current length, the barrel faces
 * it closely and the recoil timer has run out. LateUpdate turns the gun toward the chosen
 * direction and rescales the cone to its current length.
 */
using UnityEngine;

public class LargeEnemySentryGun : MonoBehaviour
{
    // Local functions - Main loop order
    // Awake()
    // Start()
    // UpdateBestEnemy()
    // Update()
    // OnBulletHitCallback()
    // LateUpdate
	
	public GameObject m_cone = null;
	
	public float m_maxConeLength = 20.0f;
	public float m_minConeLength = 5.0f;
	public float m_coneAngle = 30.0f;
	public float m_turnSpeed = 60.0f;
	public float m_coneExtendSpeed = 10.0f;
	public float m_coneLengthToAllowMovement = 40.0f;
	public float m_recoilTime = 0.1f;
    public float m_damage = 0.05f;

    BulletManager m_effect = null;
    Muzzle m_muzzle = null;

	LargeEnemySentryBase m_base = null;
	
	float m_cosAngle = 0.0f;
	float m_tanAngle = 0.0f;

    Vector3 m_targetDirection = Vector3.zero;

    float m_normalisingScaleX = 1;
    float m_normalisingScaleZ = 1;

    GameObject m_target = null;

	float m_currentConeLength = 0.0f;
    float m_currentRecoil = 0.0f;

    AudioSource m_gunSound;

    Ray g_ray = new Ray();

    void Awake()
    {
        // These are the cosine and tangent of half the cone angle, e.g. 30 degrees gives 15
        // degrees, a cos of about 0.966 and a tan of about 0.268.
        m_cosAngle = Mathf.Cos((Mathf.PI/180) * m_coneAngle * 0.5f);
        m_tanAngle = Mathf.Tan((Mathf.PI/180) * m_coneAngle * 0.5f);
        m_targetDirection = transform.forward;
        m_currentConeLength = m_minConeLength;
        m_effect = gameObject.GetComponent<BulletManager>();
        m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_gunSound = gameObject.GetComponent<AudioSource>();
        
        m_base = GameObjectUtils.FindComponentInParents(transform, typeof(LargeEnemySentryBase)) as LargeEnemySentryBase;
		
		m_effect.m_layerMask = LayerManager.m_enemyBulletCollisionLayers;
		
		// Work out scaling required to match cone
		Bounds bounds = GameObjectUtils.GetMeshBounds(m_cone);
		// Dividing by the mesh size lets LateUpdate set length and width in the cone's local
		// units. The 0.8 factor makes the mesh 25 percent wider than the exact cone width.
		m_normalisingScaleZ = 1.0f / bounds.size.z;
		m_normalisingScaleX = 1.0f / (bounds.size.x * 0.8f);
    }
	
	// Use this for initialization
	void Start() 
	{
	}
	
	void OnDisable()
	{
	}

    void UpdateBestEnemy()
    {
        GameObject target = null;
        float closestDistance = float.PositiveInfinity;
        float maxRangeSq = m_maxConeLength * m_maxConeLength;
        float halfRange = m_maxConeLength * 0.5f;
		
        Vector3 pos = m_base.transform.position;
        Vector3 dir = m_base.transform.forward;
		
        // A sphere of radius half the range, centred half the range ahead, covers the space in
        // front of the base, e.g. a range of 20 gives a centre 10 ahead and a radius of 10.
        Collider[] hitColliders = Physics.OverlapSphere(pos + (dir * halfRange), halfRange, (int)LayerManager.m_enemyAttackableLayers);

        foreach (Collider c in hitColliders)
        {
            Health health = c.GetComponent<Health>();

            // Do distance checks
            if (health != null)
            {
                Vector3 toTarget = (c.transform.position - pos);
                float distanceSq = toTarget.sqrMagnitude;

                if (distanceSq < maxRangeSq && distanceSq < closestDistance)
                {
                    g_ray.origin = pos;
                    g_ray.direction = toTarget;

                    // Ray normalises its direction, so this is the cosine to the base's forward
                    // axis; above -0.1 accepts targets up to about 96 degrees off to the side.
                    float dot = Vector3.Dot(g_ray.direction, dir);

                    if (dot > -0.1f)
                    {
                        // Finally do the raycast
                        RaycastHit info = new RaycastHit();
                        // The target is accepted when nothing on the bullet layers blocks the ray,
                        // or when the first thing hit is the target's own collider.
                        if (!Physics.Raycast(g_ray, out info, toTarget.magnitude, LayerManager.m_enemyBulletCollisionLayers) || info.collider == c.collider)
                        {
                            target = c.gameObject;
                            closestDistance = toTarget.sqrMagnitude;
                        }
                    }
                }
            }
        }

        m_target = target;
    }
    
	// Update is called once per frame
	void Update() 
	{
        UpdateBestEnemy();

        // There isn't anything in range, but we want to give a random chance of
        // the gun actually hitting something when it re-starts firing
        if (m_currentConeLength < m_maxConeLength)
        {
            // The cone grows even with no target, e.g. growing from 5 to 20 at 10 units per second
            // takes 1.5 seconds before it resets.
            m_currentConeLength += m_coneExtendSpeed * Time.deltaTime;

            if (m_currentConeLength > m_maxConeLength)
            {
                m_currentConeLength = m_minConeLength;

                // Just focus on the player when shooting at nothing so that the shots are closer to hitting
                if (m_target != null)
                {
                    // Re-aiming happens only when the cone resets, with a random yaw of up to 10
                    // degrees either side.
                    m_cone.transform.rotation = Quaternion.LookRotation(m_target.transform.position - m_cone.transform.position) * Quaternion.Euler(0, Random.Range(-10.0f, 10.0f), 0);
                }
            }
        }

		Debug.DrawLine(m_cone.transform.position, m_cone.transform.position + Quaternion.Euler(0.0f, m_coneAngle * 0.5f, 0.0f) * m_cone.transform.forward * m_currentConeLength);
		Debug.DrawLine(m_cone.transform.position, m_cone.transform.position + Quaternion.Euler(0.0f, -m_coneAngle * 0.5f, 0.0f) * m_cone.transform.forward * m_currentConeLength);
		Debug.DrawLine(m_cone.transform.position, m_cone.transform.position + m_cone.transform.forward * m_currentConeLength, Color.red);
		
		// Without a target inside the cone, the gun turns toward the cone's forward axis.
		m_targetDirection = m_cone.transform.forward;
		m_currentRecoil -= Time.deltaTime;
		
        if(m_target != null)
        {
            Vector3 targetPos = m_target.transform.position;
            Vector3 toEnemy = targetPos - m_cone.transform.position;
            Vector3 enemyDir  = toEnemy.normalized;
            float distanceToEnemy = Vector3.Dot(enemyDir, toEnemy);
            float dotAngle = Vector3.Dot(enemyDir, m_cone.transform.forward);
			
            // Inside means within half the cone angle of its axis and nearer than its current
            // length, so a short cone can miss a target the search found.
            if(dotAngle > m_cosAngle && distanceToEnemy < m_currentConeLength)
            {
                m_targetDirection = enemyDir;

                // A dot of 0.99 needs the barrel within about 8 degrees of the target before it
                // fires.
                if(Vector3.Dot(transform.forward, enemyDir) >= 0.99f && m_currentRecoil < 0.0f)
                {
                    m_currentRecoil = m_recoilTime;
                    m_muzzle.PlayAnimation();
                    m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
                    m_gunSound.Play();
                    m_gunSound.pitch = Random.Range(0.9f, 1.1f);

                    Vector3 attackPos = targetPos;
                    attackPos.y += 1.5f; // Aim for a shot in the head
                    Vector3 muzzlePos = m_muzzle.transform.position;
                    m_effect.Shoot(muzzlePos, muzzlePos, attackPos, OnBulletHitCallback);
                }
            }
        }
	}

    void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint)
    {
        CanBeAttackedByEnemy target = hitObject.GetComponent<CanBeAttackedByEnemy>();

        if(target)
        {
            // Damage is credited to the gun's own object.
            target.Damage(gameObject, m_damage);
        }
    }
	
	void LateUpdate()
	{
        if(Time.deltaTime == 0.0f)
            return;

        // The turn speed is in degrees per second.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_targetDirection), m_turnSpeed * Time.deltaTime);

		Vector3 localScale = m_cone.transform.localScale;
		localScale.z = m_currentConeLength * m_normalisingScaleZ;
		// The width is twice the length times the half-angle tangent, which is the cone's full
		// width at its end.
		localScale.x = (m_currentConeLength * m_tanAngle) * (m_normalisingScaleX * 2.0f);	// One for twice the length of the other
	    m_cone.transform.localScale = localScale;
	}
}

/*
 * Fires an enemy soldier's gun at whatever the owning SoldierEnemy picks as its target. Start
 * detaches the BulletManager, tunes it for hardcore mode and gives its range to the soldier.
 * Update fires once the randomised recoil timer has run out and the target is within that range.
 * Bullet hits come back through OnBulletHitCallback, which applies the damage.
 */
using UnityEngine;

class AIAutomaticGun : MonoBehaviour
{
    BulletManager m_effect = null;
    Muzzle m_muzzle = null;
    SoldierEnemy m_soldier = null;

    AudioSource m_gunSound;

    public float m_recoilTime = 0.1f;
    public float m_damage = 0.05f;

    float m_currentRecoil = 0.0f;

    void Start()
    {
        // Set up the bullet effect
        m_effect = gameObject.GetComponentInChildren<BulletManager>();
        // Reparenting to the world grid means the bullet effect no longer moves with the soldier's
        // transform.
        m_effect.transform.parent = WorldGrid.Instance().transform;

        // Update bullets when in hardcore mode
        if (InGameProgressionData.Instance().IsHardcoreMode())
        {
            // Hardcore mode makes bullets 20 to 40 percent faster and shortens the base recoil by
            // up to 20 percent.
            m_effect.m_bulletSpeed *= Random.Range(1.2f, 1.4f);
            m_recoilTime *= Random.Range(0.8f, 1.0f);
        }


        // Set up the muzzle effect
        m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_soldier = GameObjectUtils.FindComponentInParents(transform, typeof(SoldierEnemy)) as SoldierEnemy;
        // The soldier's attack range is set to the bullet range, which is the same reach Update
        // checks before firing.
        m_soldier.SetAttackRange(m_effect.m_range);

        m_effect.m_layerMask = LayerManager.m_enemyBulletCollisionLayers;
        m_gunSound = gameObject.GetComponent<AudioSource>();
    }

    void OnDisable()
    {
        if (m_gunSound != null)
        {
            m_gunSound.Stop();
        }
    }

    void Update()
    {
        // The timer keeps falling while there is no target, so the gun fires on the first frame a
        // target comes into range.
        m_currentRecoil -= Time.deltaTime;
		
        if(m_currentRecoil < 0.0f)
        {
            CanBeAttackedByEnemy target = m_soldier.GetObjectToAttack();

            if (target != null)
            {
                Vector3 targetPos = target.transform.position;

                Vector3 toTarget = targetPos - transform.position;

                if (toTarget.sqrMagnitude < m_effect.m_range * m_effect.m_range)
                {
                    // Each shot waits between half and one and a half times the recoil time, e.g.
                    // 0.05 to 0.15 seconds for the default 0.1.
                    m_currentRecoil = Random.Range(m_recoilTime * 0.5f, m_recoilTime * 1.5f);
                    m_muzzle.PlayAnimation();
                    m_gunSound.pitch = Random.Range(0.9f, 1.1f);
                    m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
                    m_gunSound.Play();
                    
                    Vector3 attackPos = targetPos;
                    attackPos.y += 0.5f; // Aim for a shot in the head

                    Vector3 muzzlePos = m_muzzle.transform.position;
                    m_effect.Shoot(muzzlePos, transform.parent.position, attackPos, OnBulletHitCallback);
                }
            }
        }
    }
    
    void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint)
    {
        CanBeAttackedByEnemy target = hitObject.GetComponent<CanBeAttackedByEnemy>();

        if(target)
        {
            // Damage is credited to the soldier's object, not the gun's.
            target.Damage(m_soldier.gameObject, m_damage);
        }
    }

    void OnDefectedToPlayersSide()
    {
        // Swapping the mask makes this gun's bullets collide with the layers used for player
        // bullets.
        m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
    }
}

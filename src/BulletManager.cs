/*
 * Pools Bullet objects. Awake creates 16 inactive bullets as children of this object. Shoot
 * activates the first free one, hands it this manager's range, speed and layer mask, and moves it
 * to the used list; when none are free the shot is dropped. Update returns bullets that have
 * deactivated themselves to the free list.
 */
using UnityEngine;
using System.Collections.Generic;

internal class BulletManager : MonoBehaviour
{
    public GameObject m_bulletPrefab;
    List<Bullet> m_freeBullets = new List<Bullet>(16);
    List<Bullet> m_usedBullets = new List<Bullet>(16);

    public bool m_isLocal = true;

    public float m_range = 20.0f;
    public float m_bulletSpeed = 20.0f;

    /// <summary>
    /// -1 sets every layer bit, so bullets hit all layers unless this is changed.
    /// </summary>
    public int m_layerMask = -1;
	
    void Awake ()
    {
        // The list was created with capacity 16, so this loop builds exactly 16 bullets.
        while (m_freeBullets.Count < m_freeBullets.Capacity)
        {
            GameObject newBullet = Instantiate(m_bulletPrefab) as GameObject;
            m_freeBullets.Add(newBullet.GetComponent<Bullet>());
            newBullet.transform.parent = transform;

            newBullet.SetActive(false);
        }
    }

    static int g_instanceNumber = 0;

    void Start()
    {
        g_instanceNumber++;
    }

    public void Shoot(Vector3 effectStartPosition, Vector3 playerPosition, Vector3 target, BulletHitCallback callback)
    {
        if (m_freeBullets.Count > 0)
        { 
            Bullet bullet = m_freeBullets[0];

            bullet.gameObject.SetActive(true);
            bullet.Shoot(effectStartPosition, 
                playerPosition, 
                target,
                m_range, 
                m_bulletSpeed, 
                m_layerMask,
                callback );

            m_usedBullets.Add(bullet);
            m_freeBullets.RemoveAt (0);
        }
    }

    void Update()
    {
        // Walks backwards so RemoveAt does not shift entries not yet visited.
        for (int i = m_usedBullets.Count-1; i >= 0; i--)
        {
            if (m_usedBullets[i].gameObject.activeInHierarchy == false)
            {
                m_freeBullets.Add(m_usedBullets[i]);
                m_usedBullets.RemoveAt(i);
            }
        }
    }
}

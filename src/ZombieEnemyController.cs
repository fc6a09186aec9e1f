/*
 * Keeps a list of the ZombieEnemy objects found when it wakes and reparents them under itself.
 * Zombies remove themselves from the list when disabled, and other code reads the list by index
 * and count.
 */
using UnityEngine;
using System.Collections.Generic;

class ZombieEnemyController : MonoBehaviour
{
    static ZombieEnemyController g_instance = null;

    public static ZombieEnemyController Instance()
    {
        return g_instance;
    }

    private List<ZombieEnemy> m_enemies;

    void Awake()
    {
        g_instance = this;

        // Only zombies that exist when Awake runs are found; ones created later are never added
        // here.
        ZombieEnemy[] zombies = FindObjectsOfType(typeof(ZombieEnemy)) as ZombieEnemy[];
        m_enemies = new List<ZombieEnemy>(zombies);

        foreach(ZombieEnemy zombie in m_enemies)
        {
            zombie.transform.parent = this.transform;       // Put all zombies in the enemies folder
        }
    }

    public void Remove(ZombieEnemy enemy)
    {
        m_enemies.Remove(enemy);
    }

    public ZombieEnemy GetZombie(int i)
    {
        return m_enemies[i];
    }

    public int GetNumZombies()
    {
        return m_enemies.Count;
    }


}

/*
 * Recycles a fixed set of enemy objects added through AddEnemy, all of which Start deactivates.
 * CreateEnemy activates the first inactive one, places it, clears its physics motion, sends it
 * OnSpawn with the path and revives its Health. It returns null when every enemy is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnPool : MonoBehaviour
{
    private List<GameObject> m_enemies = new List<GameObject>(64);

    private void Start()
    {
        foreach(GameObject enemy in m_enemies)
        {
            GameObjectUtils.SetActiveRecursively(enemy, false);
        }
    }

    /// <summary>
    /// Moves each element in turn to a random index, which changes the order in which CreateEnemy
    /// finds inactive enemies.
    /// </summary>
    public void Randomise()
    {
        for(int i=0; i<m_enemies.Count; ++i)
        {
            int randomIndex = Random.Range(0, m_enemies.Count);
            GameObject temp = m_enemies[i];
            m_enemies.RemoveAt(i);
            m_enemies.Insert(randomIndex, temp); 
        }
    }

	public void AddEnemy(GameObject enemy)
    {
        m_enemies.Add(enemy);
    }

    public GameObject CreateEnemy(Vector3 position, Quaternion rotation, List<Vector3> path)
    {
        foreach(GameObject enemy in m_enemies)
        {
            if(!enemy.activeInHierarchy)
            {
                GameObjectUtils.SetActiveRecursively(enemy, true);
                enemy.transform.position = position;
                enemy.transform.rotation = rotation;
                enemy.rigidbody.isKinematic = false;
                enemy.rigidbody.velocity = Vector3.zero;
                enemy.rigidbody.angularVelocity = Vector3.zero;

                enemy.SendMessage("OnSpawn", path);

                // Find the health component and reset it
                Health health = enemy.GetComponent<Health>();
                health.Revive();

                // Moving the reused enemy to the end makes the next search try the others first.
                m_enemies.Remove(enemy);
                m_enemies.Add(enemy);
                
                return enemy;
            }
        }

        return null;
    }
}

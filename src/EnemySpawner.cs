/*
 * Asks the scene's EnemySpawnPool for an enemy at this spawner's position, facing the direction
 * last passed to SetDirection, or with identity rotation until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
	private EnemySpawnPool m_pool = null;

    public bool m_inOpenSpace = false;

    private Vector3 m_direction = Vector3.forward;
    private Quaternion m_directionQuat = Quaternion.identity;

    private void Start()
    {
        m_pool = FindObjectOfType(typeof(EnemySpawnPool)) as EnemySpawnPool;
    }

	public GameObject Spawn(List<Vector3> path)
	{
        if(m_inOpenSpace)
        {
            // Ignore spawn requests that are on the screen
            Vector3 pos = InGameCamera.Instance().GetCamera().WorldToViewportPoint(transform.position);
            // A viewport point strictly inside 0 to 1 on both axes means the spawner is on screen,
            // so open-space spawners refuse it and return null.
            if (pos.x > 0 && pos.x < 1 && pos.y > 0 && pos.y < 1)
            {
                return null;
            }
        }

        return m_pool.CreateEnemy(transform.position, m_directionQuat, path);
	}

    public void SetDirection(Vector3 direction)
    {
        m_direction = direction;
        m_directionQuat = Quaternion.LookRotation(direction);
    }

    public Vector3 GetDirection()
    {
        return m_direction;
    }
}

/*
 * When a grenade explodes, spawns four more grenades from the prefab at this position. Each is
 * thrown a random 1 to 5 units, at a random angle within 140 degrees either side of the direction
 * from the local player to here. Awake fills a table of twelve horizontal unit directions.
 */
using UnityEngine;
using System.Collections.Generic;

internal class ClusterGrenade : MonoBehaviour
{
    public GameObject m_grenadePrefab;

    List<Vector3> m_directions = new List<Vector3>(4);

    void Awake()
    {
        m_directions.Add(Vector3.forward);
        m_directions.Add(-Vector3.forward);
        m_directions.Add(Vector3.right);
        m_directions.Add(-Vector3.right);

        AddDirection( 1.0f,  1.0f);
        AddDirection( 1.0f, -1.0f);
        AddDirection(-1.0f,  1.0f);
        AddDirection(-1.0f, -1.0f);

        AddDirection( 0.7f,  0.3f);
        AddDirection( 0.6f, -0.3f);
        AddDirection(-0.4f,  0.3f);
        AddDirection(-0.2f, -0.7f);
    }

    void AddDirection(float x, float z)
    {
        Vector3 vec = Vector3.zero;
        vec.x = x;
        vec.z = z;
        vec.Normalize();

        m_directions.Add(vec);
    }

    void OnExplode()
    {
        Vector3 lookDir = transform.position - LocalPlayer.Instance().transform.position;
        lookDir.Normalize();

        for (int i = 0; i < 4; ++i)
        {
            GameObject newGrenade = Instantiate(m_grenadePrefab, transform.position, Quaternion.identity) as GameObject;
            newGrenade.name += " Cluster " + i;

            Grenade gren = newGrenade.GetComponent<Grenade>();

            Vector3 dir = Quaternion.Euler(0, Random.Range(-140.0f, 140.0f), 0) * lookDir;

            // percent sets both distance and arc height. For example, 0.5 gives 3 units; a wall
            // 1.5 units out then yields interp 0.5, so the child grenade only reacts to collisions
            // from about 40% of its flight.
            float percent = Random.Range(0.0f, 1.0f);
            float distance = 1.0f + 4.0f * percent;
            float interp = 1.0f;

            RaycastHit hitInfo;
            if (Physics.Raycast(transform.position, dir, out hitInfo, distance, LayerManager.m_playerBulletCollisionLayers))
            {
                interp = hitInfo.distance / distance;
            }
            gren.Shoot(transform.position, transform.position + dir * distance, percent, interp);
        }

    }
}

/*
 * Moves a pooled bullet as a flat hit test on the y = 0 plane, while a LineRenderer draws a
 * separate visual trail from the effect start toward the target. Shoot resets all per-shot state
 * and must run before Update. Update grows the travelled distance and ray-casts the segment
 * between trail tail and head. On a hit it calls the hit callback and deactivates the object; it
 * also deactivates past its range or when the visual head drops below y = 0. BulletManager treats
 * that deactivation as the signal to return the bullet to its pool.
 */
using UnityEngine;

internal class Bullet : MonoBehaviour
{
    public float m_trailLength = 5.0f;

    private LineRenderer m_lineRenderer;

    private float m_speed = 13.0f;

    private int m_layerMask;

    private Ray m_ray = new Ray();

    private float m_range = 15.0f;

    private float m_distance;

    private float m_trailDistance;

    private Vector3 m_bulletStartPosition = Vector3.zero; 
    private Vector3 m_effectStartPosition = Vector3.zero;
    private Vector3 m_effectDirection = Vector3.forward;

    private BulletHitCallback m_hitCallback;

    Vector3 m_currentBulletPosition = new Vector3();

    void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
        m_lineRenderer.useWorldSpace = true;
    }

    public void Shoot(Vector3 effectStartPosition, Vector3 bulletStartPosition, Vector3 target, float range, float speed, int layerMask, BulletHitCallback hitCallback)
    {
        // Collapses the line to a single point so the previous shot's trail is not drawn on the
        // first frame.
        m_lineRenderer.SetPosition(0, effectStartPosition);
        m_lineRenderer.SetPosition(1, effectStartPosition);

        // The physics direction and start are flattened to y = 0, so hit tests run in the
        // horizontal plane whatever the height of the muzzle or target.
        Vector3 lookDirection = target - bulletStartPosition;
        lookDirection.y = 0.0f;
        lookDirection.Normalize();

        bulletStartPosition.y = 0;

        m_ray.origin = bulletStartPosition;
        m_ray.direction = lookDirection;

        m_bulletStartPosition = bulletStartPosition;
        m_effectStartPosition = effectStartPosition;

        // The visual direction keeps its vertical part, so the drawn trail can slope down and end
        // at y = 0.
        m_effectDirection = (target - m_effectStartPosition).normalized;

        m_distance = 0;
        m_trailDistance = 0;

        m_speed = speed;

        m_currentBulletPosition = effectStartPosition;
        m_currentBulletPosition.y = 0;

        m_range = range;
        m_layerMask = layerMask;

        m_hitCallback = hitCallback;
    }


    void Update()
    {
        m_distance += m_speed * Time.deltaTime;
        // With a trail length of 5 and a distance of 7, the tail sits at 2, so the ray starts 2
        // units out and casts 5 units; early on the tail stays at 0.
        m_trailDistance = Mathf.Max(0.0f, m_distance - m_trailLength);

        m_ray.origin = m_bulletStartPosition + m_ray.direction*m_trailDistance;

        RaycastHit hit;
        // Casts at least 1 unit so a hit is still found on the first short frames.
        float hitPhysicsDist = Mathf.Max(m_distance - m_trailDistance, 1.0f);
        if (Physics.Raycast(m_ray, out hit, hitPhysicsDist, m_layerMask))
        {
            if (m_hitCallback != null)
            {
                m_hitCallback (hit.collider.gameObject, hit.point);
            }

            // un-activate self
            gameObject.SetActive(false);			
        }


        Vector3 pendingPos = m_effectStartPosition + m_effectDirection * m_distance;

        m_lineRenderer.SetPosition(0, m_effectStartPosition + m_effectDirection * m_trailDistance);
        m_lineRenderer.SetPosition(1, pendingPos);

        if (m_distance > m_range || pendingPos.y < 0.0f)
        {
            // un-activate self
            gameObject.SetActive(false);
        }
    }    
}

/*
 * Marker that drops itself to y = 0 in Awake and carries a sort score. Sort is a comparison that
 * orders markers by descending score, and the gizmo draws a sphere sized by the object's world
 * scale.
 */
using UnityEngine;

public class ZomPodMarker : MonoBehaviour
{
    public float            m_sortScore = 0.0f;

    void Awake()
    {
        Vector3 pos = transform.position;
        pos.y = 0.0f;
        transform.position = pos;
    }

    /// <summary>
    /// Higher scores come first: comparing 3 with 1 returns -1, so 3 is placed ahead.
    /// </summary>
    public static int Sort( ZomPodMarker a, ZomPodMarker b )
    {
        if ( a.m_sortScore > b.m_sortScore )
        {
            return -1;
        }
        else if ( a.m_sortScore < b.m_sortScore )
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawSphere( transform.position, transform.lossyScale.magnitude*2.79f );
    }
}

/*
 * Marker holding a prefab reference for other code to use; its gizmo hook draws nothing.
 */
using UnityEngine;
       
public class ExplosiveObjectMarker : MonoBehaviour
{
    public GameObject m_prefab;

    void OnDrawGizmos()
    {
    }
}

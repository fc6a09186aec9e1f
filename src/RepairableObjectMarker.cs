/*
 * Marker carrying a settable creation score for other code; its gizmo hook draws nothing.
 */
using UnityEngine;

class RepairableObjectMarker : MonoBehaviour
{
    public float m_creationScore { get; set; }

    void OnDrawGizmos()
    {
    }
}

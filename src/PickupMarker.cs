/*
 * Marker with a settable squared distance to the nearest pickup, for other code to read and write;
 * its gizmo hook draws nothing.
 */
using UnityEngine;

class PickupMarker : MonoBehaviour
{
    public float m_closestPickupDistanceSq { get; set; }

    void OnDrawGizmos()
    {
    }
}

/*
 * Empty marker component whose presence is its only data; the gizmo hook draws nothing.
 */
using UnityEngine;

class LargeEnemyWeaponMarker : MonoBehaviour
{
    void OnDrawGizmos()
    {
    }
}

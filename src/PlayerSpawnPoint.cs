/*
 * Empty marker component; its presence on an object is all it carries, and its gizmo hook draws
 * nothing.
 */
using UnityEngine;

class PlayerSpawnPoint : MonoBehaviour
{
    void OnDrawGizmos()
    {
    }
}

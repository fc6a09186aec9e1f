/*
 * Deactivates every object in m_objects, children included, when a collider with LocalPlayer
 * enters this trigger, and reactivates them when such a collider leaves.
 */
using UnityEngine;

class DisableWhenPlayerInsideTrigger : MonoBehaviour 
{
    public GameObject[] m_objects;

    void OnTriggerEnter( Collider other )
    {
        if ( other.GetComponent<LocalPlayer>() != null )
        {
            foreach (GameObject go in m_objects) {
                GameObjectUtils.SetActiveRecursively(go, false);
            }
        }
    }

    void OnTriggerExit( Collider other )
    {
        if ( other.GetComponent<LocalPlayer>() != null )
        {
            foreach (GameObject go in m_objects) {
                GameObjectUtils.SetActiveRecursively(go, true);
            }
        }
    }
}

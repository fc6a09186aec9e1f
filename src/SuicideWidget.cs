/*
 * Destroys its own GameObject when the destroy button callback fires.
 */
using UnityEngine;

class SuicideWidget : MonoBehaviour
{
    void OnDestroyClicked()
    {
        Destroy(gameObject);
    }
}

/*
 * Only logs a deprecation error on wake, without any object context.
 */
using UnityEngine;


class ResultsScreen : MonoBehaviour
{
    private void Awake()
    {
        Debug.LogError("SAM: deprecated");
    }
}

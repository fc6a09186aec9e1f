/*
 * Only logs an error marking the component deprecated when it wakes.
 */
using UnityEngine;


internal class HudSpecialWeaponBar : MonoBehaviour
{
    private void Awake()
    {
        Debug.LogError("SAM: deprecated", this.gameObject);
    }
}

/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;

internal class EquipmentScreen : MonoBehaviour
{
}

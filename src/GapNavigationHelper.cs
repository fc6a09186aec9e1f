/*
 * Empty component class; it defines no state and no behaviour.
 */
using UnityEngine;

internal class GapNavigationHelper : MonoBehaviour
{
}

/*
 * Empty marker component that DroidPlacement finds among children and toggles.
 */
using UnityEngine;

internal class DroidBase : MonoBehaviour
{
}

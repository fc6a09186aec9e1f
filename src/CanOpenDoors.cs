/*
 * Empty component; it carries no fields or behaviour of its own.
 */
using UnityEngine;

internal class CanOpenDoors : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// The object made beside the pickup controller for the pickups' screen icons; nothing in the game
/// asks anything of it.
/// </summary>
public class PickupIconController : MonoBehaviour
{
}

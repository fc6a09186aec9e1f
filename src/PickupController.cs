using UnityEngine;

/// <summary>
/// The object the level's pickups are placed under; the level creator puts each pickup it makes
/// here.
/// </summary>
public class PickupController : MonoBehaviour
{
}

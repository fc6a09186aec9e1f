using UnityEngine;

/// <summary>
/// Marks a launch point for the doomsday missiles. DoomsdayScreen collects every one under the
/// location renderer and launches each missile from the one nearest its target, so only the
/// transform of this object matters.
/// </summary>
public class GlobeDoomsdayMissileLocation : MonoBehaviour
{
}

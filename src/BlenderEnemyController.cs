using UnityEngine;

/// <summary>
/// The level's holder for blender enemies, made beside the other enemy controllers. Blenders have no
/// script of their own in the game, so there is nothing for it to gather.
/// </summary>
public class BlenderEnemyController : MonoBehaviour
{
}

// Stand-in for the Unity engine's Collider.
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}

// Stand-in for the Unity engine's Rigidbody.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}

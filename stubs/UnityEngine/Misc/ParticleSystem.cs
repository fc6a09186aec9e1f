// Stand-in for the Unity engine's ParticleSystem.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
    }
}

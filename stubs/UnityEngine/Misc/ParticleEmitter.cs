// Stand-in for the Unity engine's ParticleEmitter.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
    }
}

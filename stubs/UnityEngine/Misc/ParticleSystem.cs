// Stand-in for the Unity engine's ParticleSystem.
namespace UnityEngine
{
    /// <summary>Knows whether it plays; no particles are simulated.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

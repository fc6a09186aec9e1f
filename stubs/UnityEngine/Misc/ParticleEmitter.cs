// Stand-in for the Unity engine's ParticleEmitter (the legacy particle system).
namespace UnityEngine
{
    /// <summary>Counts the particles it emits; no particle moves, ages or is drawn.</summary>
    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public int particleCount { get; private set; }

        /// <summary>Emits between minEmission and maxEmission particles at once.</summary>
        public void Emit()
        {
            particleCount += (int)Random.Range(minEmission, maxEmission);
        }

        public void ClearParticles()
        {
            particleCount = 0;
        }
    }
}

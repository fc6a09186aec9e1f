// Stand-in for the Unity engine's AnimationCurve.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A curve through keys ordered by time: cubic Hermite between neighbouring keys using their
    /// tangents, and the end keys' values before the first and after the last.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        /// <summary>Takes a copy of the keys, ordered by time.</summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
            Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>A copy of the keys.</summary>
        public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } }

        public float Evaluate(float time)
        {
            int count = m_keys.Length;
            if (count == 0) return 0f;
            if (time <= m_keys[0].time) return m_keys[0].value;
            if (time >= m_keys[count - 1].time) return m_keys[count - 1].value;

            int i = 0;
            while (time >= m_keys[i + 1].time) i++;
            Keyframe a = m_keys[i];
            Keyframe b = m_keys[i + 1];
            // An infinite tangent makes a step: the value holds until the next key.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;

            float dt = b.time - a.time;
            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value
                 + (s3 - 2f * s2 + s) * dt * a.outTangent
                 + (-2f * s3 + 3f * s2) * b.value
                 + (s3 - s2) * dt * b.inTangent;
        }
    }
}

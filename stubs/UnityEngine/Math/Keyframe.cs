// Stand-in for the Unity engine's Keyframe.
using System;

namespace UnityEngine
{
    /// <summary>One key of an AnimationCurve: a value at a time, with the slopes arriving and leaving.</summary>
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }
}

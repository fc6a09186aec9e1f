// Stand-in for the Unity engine's Rect.
using System;

namespace UnityEngine
{
    /// <summary>A rectangle from its corner (x, y) and its width and height.</summary>
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}

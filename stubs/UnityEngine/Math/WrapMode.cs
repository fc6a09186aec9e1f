// Stand-in for the Unity engine's WrapMode.
namespace UnityEngine
{
    /// <summary>What an animation does when it reaches its end.</summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }
}

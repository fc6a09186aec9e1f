// Stand-in for the Unity engine's TextMesh.
namespace UnityEngine
{
    /// <summary>Holds its text; nothing is drawn.</summary>
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}

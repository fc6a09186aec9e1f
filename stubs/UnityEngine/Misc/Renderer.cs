// Stand-in for the Unity engine's Renderer.
namespace UnityEngine
{
    public class Renderer : Component
    {
    }
}

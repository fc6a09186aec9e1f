// Stand-in for the Unity engine's Camera.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}

// Stand-in for the Unity engine's Animation.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }
}

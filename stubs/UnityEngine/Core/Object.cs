// Stand-in for the Unity engine's UnityEngine.Object (the engine is not part of the project).
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }
}

// Stand-in for the Unity engine's coroutine types.
namespace UnityEngine
{
    /// <summary>What a coroutine may yield and wait on until it is done (AsyncOperation, WWW).</summary>
    internal interface IYieldWait
    {
        bool isDone { get; }
    }
}

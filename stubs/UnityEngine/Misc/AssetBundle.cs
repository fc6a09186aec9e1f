// Stand-in for the Unity engine's AssetBundle: no bundles exist here (WWW never gives one).
namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private AssetBundle()
        {
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}

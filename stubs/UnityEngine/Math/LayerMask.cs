// Stand-in for the Unity engine's LayerMask.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A bit mask of the 32 layers. The names of the layers stand in for the project's layer
    /// settings: the engine's own four are set, the rest are given through SetLayerName.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] g_layerNames = CreateLayerNames();

        private int m_mask;

        public int value { get { return m_mask; } set { m_mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_mask; }
        public static implicit operator LayerMask(int mask) { LayerMask m = new LayerMask(); m.m_mask = mask; return m; }

        /// <summary>The index of the layer with that name, or -1 when no layer has it.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(g_layerNames, layerName);
        }

        /// <summary>Names a layer, as the project's layer settings do in the editor.</summary>
        public static void SetLayerName(int layer, string layerName)
        {
            g_layerNames[layer] = layerName;
        }

        private static string[] CreateLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            return names;
        }
    }
}

// Stand-in for the CombineChildren mesh-combining script (third-party): holds its settings; there are no
// meshes in the engine stand-in to combine.
using UnityEngine;

public class CombineChildren : MonoBehaviour
{
    public bool generateTriangleStrips = true;
    /// <summary>Whether the children's own renderers go once combined.</summary>
    public bool destroyWhenCombined = false;
}

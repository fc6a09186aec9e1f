// Stand-in for NGUI's UIPanel (third-party UI library)
using UnityEngine;

/// <summary>
/// Gathers the widgets below it into draw calls (drawing is not done here). A clipping panel shows
/// only what lies inside clipRange, a rectangle in the panel's own space.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}

	public Clipping clipping = Clipping.None;
	public Rect clipRange;
}

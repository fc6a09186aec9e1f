// Stand-in for NGUI's NGUITools (third-party UI library)
using UnityEngine;

/// <summary>Helpers NGUI scripts share.</summary>
public static class NGUITools
{
	/// <summary>The component on go or on its nearest parent that has one, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// The camera that draws the given layer: the main camera when it is on that layer, otherwise the
	/// first camera in the scene on it, or null.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		Camera main = Camera.main;
		if (main != null && main.gameObject.layer == layer) return main;
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = o as Camera;
			if (cam != null && cam.gameObject.layer == layer) return cam;
		}
		return null;
	}
}

// Stand-in for NGUI's UIAtlas (third-party UI library)
using UnityEngine;

/// <summary>
/// A texture of sprites. This build of NGUI lets the game swap an atlas for another one loaded from
/// Resources (a language's or a device's art); sprites then draw from the replacement.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	UIAtlas mReplacement;
	string mReplacementPath;

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = (value == this) ? null : value; }
	}

	/// <summary>
	/// Loads the atlas prefab at path and uses it as the replacement. When nothing loads there, the
	/// atlas goes back to its own sprites.
	/// </summary>
	public void SetReplacementAtlasPath(string path)
	{
		if (path == mReplacementPath && mReplacement != null) return;
		mReplacementPath = path;
		GameObject prefab = string.IsNullOrEmpty(path) ? null : Resources.Load(path, typeof(GameObject)) as GameObject;
		replacement = (prefab != null) ? prefab.GetComponent<UIAtlas>() : null;
	}

	/// <summary>Drops the replacement so the atlas draws its own sprites again.</summary>
	public void UnloadReplacementAtlas()
	{
		mReplacementPath = null;
		replacement = null;
	}
}

using UnityEngine;

/// <summary>
/// A sound effect as set up in the inspector: the clip, its volume, and whether it may take a
/// source from other sounds when all are busy.
/// </summary>
[System.Serializable]
public class SFXClip
{
	public AudioClip m_clip;
	public float m_volume = 1.0f;
	public bool m_highPriority = false;
}

/*
 * Plays named sound effects through a fixed pool of AudioSources that Awake adds to this
 * GameObject. Clips are found by ID in a dictionary built from the inspector array. PlayClip takes
 * an idle source, or reuses the last one when all are busy. StopClip halts every source currently
 * playing that clip.
 */
using UnityEngine;
using System.Collections.Generic;

class GeneralAudioManager : MonoBehaviour
{
	private static GeneralAudioManager g_instance = null;
	
	[System.Serializable]
	public class Clip
	{
		public string		m_ID = string.Empty;
		public AudioClip	m_clip = null;
		public float		m_volume = 0.75f;
		public float		m_pitch = 1.0f;
	}
	
	public Clip[]	m_clips = null;
	
	public int		m_maxNumSources = 4;
	
	private Dictionary<string, Clip>	m_idToClip = null;
	private AudioSource[]				m_sources = null;
	
	public static GeneralAudioManager Instance()
	{
		return g_instance;
	}
		
	private void Awake()
	{
		g_instance = this;
		
		m_sources = new AudioSource[m_maxNumSources];
		for (int s = 0; s < m_sources.Length; ++s)
		{
			m_sources[s] = gameObject.AddComponent<AudioSource>();
		}
		
		// Add throws ArgumentException on a duplicate m_ID, and a null m_clips array throws on
		// Length.
		m_idToClip = new Dictionary<string, Clip>(m_clips.Length);
		foreach (Clip clip in m_clips)
		{
			m_idToClip.Add(clip.m_ID, clip);
		}
	}
	
	private void OnDestroy()
	{
		g_instance = null;
	}
	
	/// <summary>
	/// When every source is playing, the last one is returned and its current sound is cut off by
	/// the new one.
	/// </summary>
	AudioSource FindFreeSource()
	{
		for (int i = 0; i < m_sources.Length; ++i)
		{
			if (!m_sources[i].isPlaying)
			{
				return m_sources[i];
			}
		}
		
		// If we get here use the last one.
		return m_sources[m_sources.Length - 1];
	}
	
	/// <summary>
	/// Matching is by AudioClip, so this also stops sources started under another ID that shares
	/// the same clip; an unknown ID does nothing.
	/// </summary>
	public void StopClip(string id)
	{
		Clip clip;
		if (m_idToClip.TryGetValue(id, out clip))
		{
			for (int i = 0; i < m_sources.Length; ++i)
			{
				if ((m_sources[i].isPlaying) && (m_sources[i].clip == clip.m_clip))
				{
					m_sources[i].Stop();
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the source so callers can stop or adjust a looped sound, or null after logging when
	/// the ID is unknown.
	/// </summary>
	public AudioSource PlayClip(string id, float volume = 1.0f, bool looped = false)
	{
		Clip clip;
		if (m_idToClip.TryGetValue(id, out clip))
		{
			AudioSource source = FindFreeSource();
			// Example: clip volume 0.75, argument 1 and player SFX volume 0.8 give 0.6.
			source.volume = clip.m_volume*volume*PlayerPreferences.Instance().m_sfxVolume;
			source.loop = looped;
			source.pitch = clip.m_pitch;
			source.clip = clip.m_clip;
			source.Play();
			return source;
		}
		
		Debug.LogError("Failed to find audio clip with ID=" + id);
		return null;
	}
}

using UnityEngine;

/// <summary>
/// A sound placed on the globe. It plays through the object's AudioSource at its base volume,
/// fading as the object turns away from the camera towards the far side of the globe.
/// </summary>
public class GlobeAudioClip : MonoBehaviour
{
	public AudioClip m_clip = null;
	/// <summary>
	/// Volume while the object faces the camera; callers fade a sound by changing it.
	/// </summary>
	public float m_baseVolume = 1.0f;

	private AudioSource m_source = null;

	void Awake()
	{
		m_source = gameObject.GetComponent<AudioSource>();
		if( m_source == null )
		{
			m_source = gameObject.AddComponent<AudioSource>();
		}
		if( m_clip != null )
		{
			m_source.clip = m_clip;
		}
	}

	public bool IsPlaying()
	{
		return m_source.isPlaying;
	}

	public void PlayLooped()
	{
		m_source.loop = true;
		m_source.volume = GetVolume();
		m_source.Play();
	}

	public void Stop()
	{
		m_source.Stop();
	}

	void Update()
	{
		if( m_source.isPlaying )
		{
			m_source.volume = GetVolume();
		}
	}

	private float GetVolume()
	{
		Camera camera = Camera.main;
		if( camera == null )
		{
			return m_baseVolume;
		}

		return m_baseVolume * Mathf.Clamp01( Globe.GetFacing( transform.position, camera ) );
	}
}

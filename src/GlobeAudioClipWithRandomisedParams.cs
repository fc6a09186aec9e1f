using UnityEngine;

/// <summary>
/// A one-shot globe sound that picks one of its clips and a pitch and volume within the ranges
/// each time it plays, so repeated shots do not sound the same.
/// </summary>
public class GlobeAudioClipWithRandomisedParams : MonoBehaviour
{
	public AudioClip[] m_clips = new AudioClip[0];
	public float m_minPitch = 0.9f;
	public float m_maxPitch = 1.1f;
	public float m_minVolume = 0.8f;
	public float m_maxVolume = 1.0f;

	private AudioSource m_source = null;

	void Awake()
	{
		m_source = gameObject.GetComponent<AudioSource>();
		if( m_source == null )
		{
			m_source = gameObject.AddComponent<AudioSource>();
		}
	}

	public bool IsPlaying()
	{
		return m_source.isPlaying;
	}

	public void PlayOneShot()
	{
		if( m_clips.Length > 0 )
		{
			m_source.clip = m_clips[Random.Range( 0, m_clips.Length )];
		}
		m_source.loop = false;
		m_source.pitch = Random.Range( m_minPitch, m_maxPitch );
		m_source.volume = Random.Range( m_minVolume, m_maxVolume );
		m_source.Play();
	}
}

/*
 * Fades an AudioSource linearly with its distance to the local player, scaled by the master SFX
 * volume.
 */
using UnityEngine;

class AudioDistanceToVolumeDropOff : MonoBehaviour
{
	public AudioSource m_source;
	public float m_minDistance = 10.0f;
	public float m_maxDistance = 60.0f;
	public float m_maxVolume = 1.0f;
	
	private LocalPlayer m_player;
	
	private void Awake()
	{
		// Fetched once; if no LocalPlayer exists at Awake, Update never changes the volume.
		m_player = LocalPlayer.Instance();
	}
	
	private void Update()
	{
		if (m_player == null)
		{
			return;
		}
		
		Vector3 diff = transform.position - m_player.transform.position;
		
		if (diff.sqrMagnitude < (m_maxDistance * m_maxDistance))
		{			
			// Example: min 10, max 60 and distance 35 give InverseLerp 0.5, so volume is half of
			// m_maxVolume times the master volume. Under 10 the clamp gives full volume.
			m_source.volume = m_maxVolume * (1.0f-Mathf.InverseLerp(m_minDistance, m_maxDistance, diff.magnitude)) * AudioManager.Instance().GetMasterSFXVolume();
		}
		else
		{
			m_source.volume = 0.0f;
		}
	}
}

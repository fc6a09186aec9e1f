/*
 * Plays clip m_ID on every enable after the first, and on the first as well when m_playOnAwake is
 * set; nothing plays while GeneralAudioManager has no instance.
 */
using UnityEngine;

public class PlayAudioClipOnEnable : MonoBehaviour {
	
	public string m_ID = null;
	public bool m_playOnAwake = false;
	
	private bool m_hasEnabled = false;
	
	void OnEnable() 
	{
		if (m_playOnAwake || m_hasEnabled)
		{
			m_hasEnabled = true;
			if (GeneralAudioManager.Instance() != null)
			{
				GeneralAudioManager.Instance().PlayClip(m_ID);
			}
		}
		else
		{
			m_hasEnabled = true;
		}
	}

}

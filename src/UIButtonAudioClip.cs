/*
 * Plays the GeneralAudioManager clip m_ID whenever the object receives a click message.
 */
using UnityEngine;

public class UIButtonAudioClip : MonoBehaviour {
	
	public string m_ID;
	
	private void OnClick()
	{
		GeneralAudioManager.Instance().PlayClip(m_ID);
	}
}

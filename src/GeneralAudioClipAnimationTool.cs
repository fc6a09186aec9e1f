/*
 * Plays the GeneralAudioManager clip whose ID sits at the given index of m_IDs.
 */
using UnityEngine;

public class GeneralAudioClipAnimationTool : MonoBehaviour
{
	public string[] m_IDs;
	
	public void PlayAudioClip(int index)
	{
		GeneralAudioManager.Instance().PlayClip(m_IDs[index]);
	}
}

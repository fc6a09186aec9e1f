/*
 * Plays a death animation on m_animatedChild by cross-fade. When m_disableWhenKilled is set, it
 * polls each frame until the animation stops and then deactivates m_owner. OnStartDeathSequence
 * sets the clip name first.
 */
using UnityEngine;
using System.Collections;

public class DeathBehaviour : MonoBehaviour
{
	public GameObject m_owner = null;
	public Animation m_animatedChild = null;
	public string m_animationName = string.Empty;

    public bool m_disableWhenKilled = true;
	
	void OnEnable()
	{
		StopAllCoroutines();
	}

	void OnStartDeathSequence(string animationName)
	{
		m_animationName = animationName;
		StartDeathSequence();
	}
	
	public void StartDeathSequence()
	{
		m_animatedChild.CrossFade(m_animationName);

        if(m_disableWhenKilled)
		    StartCoroutine(UpdateDeathSequence());
	}
	
	IEnumerator UpdateDeathSequence()
	{
		while(m_animatedChild.isPlaying)
			yield return 0;
		
		m_owner.SetActive(false);
	}
}

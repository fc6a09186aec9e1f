using UnityEngine;
using System.Collections;

/// <summary>
/// Death that revives twice; the third death plays the given animation and deactivates the owner
/// for good.
/// </summary>
public class DeathReviveBehaviour : MonoBehaviour
{
	public GameObject m_owner = null;
	public Animation m_animatedChild = null;
	public string m_deathAnimationName = "death1";
	public string m_standUpAnimation = string.Empty;
	private int m_lives = 3;
	
	void OnEnable()
	{
		StopAllCoroutines();
		m_lives = 3;
	}

	void OnStartDeathSequence(string animationName)
	{
		// Lives are reset in OnEnable, so a pooled object starts with its full count when reused.
		m_lives--;

		if(m_lives > 0)
			m_animatedChild.CrossFade(m_deathAnimationName);
		else
			m_animatedChild.CrossFade(animationName);

		StartCoroutine(UpdateDeathSequence());
	}
	
	IEnumerator UpdateDeathSequence()
	{
		while(m_animatedChild.isPlaying)
			yield return 0;

		if(m_lives > 0)
		{
			// Wait 3 seconds for player to run over the body and for it not to look weird
			yield return new WaitForSeconds(3);
			
			m_animatedChild.CrossFade(m_standUpAnimation);
			
			while(m_animatedChild.isPlaying)
				yield return 0;
			
			// Runs only after the stand-up animation finishes.
			m_owner.SetActive(true);
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(m_owner, false);
		}
	}
}

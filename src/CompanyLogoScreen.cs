/*
 * Shows a logo for four seconds, fading it out over the last two, then hides itself. Awake gives
 * the renderer its own material copy, so the fade changes no other object, and then deactivates
 * the object. Enabling it shows its children and activates the title screen, while Start waits for
 * the front-end audio manager before triggering its helicopter cue.
 */
using UnityEngine;
using System.Collections;

public class CompanyLogoScreen : MonoBehaviour {
	Material m_material;
	
	float m_timer;

	// Use this for initialization
	void Awake()
	{
		MeshRenderer renderer = transform.GetComponentInChildren<MeshRenderer>();
		m_material = new Material( renderer.material );
		renderer.sharedMaterial = m_material;
		gameObject.SetActive( false );
	}

	IEnumerator Start()
	{
		// sometimes when hitting the back key, the audio manager isnt initialised fully
		while (FrontEndAudioManager.Instance() == null)
		{
			yield return 0;
		}
		FrontEndAudioManager.Instance().OnTriggerHelicopter();
	}

	public void OnEnable()
	{	
		GameObjectUtils.EnableRecursive( transform, true );
		GameObject titleScreen = FrontEndScreens.Instance().GetScreen( "TitleScreen" );
		titleScreen.SetActive( true );
	}

	void OnDisable()
	{
		GameObjectUtils.EnableRecursive( transform, false );
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer > 4.0f)
		{
			gameObject.SetActive( false );
		}
		else if (m_timer > 2.0f)
		{
			Color c = Color.white;
			// Alpha falls linearly from 1 at two seconds through 0.5 at three seconds to 0 at
			// four.
			c.a = (4.0f - m_timer) * 0.5f;			// fade out
			m_material.SetColor( "_Color", c );
		}
	}
}
